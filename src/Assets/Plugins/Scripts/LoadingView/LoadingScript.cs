/*
 * Draws an immediate-mode GUI loading overlay each frame: textureToDisplay at its own size in the
 * top-left corner, a screen-sized empty box over it, a caption at screen centre and the percentage
 * held in LoadingView.Instance.currentProcess, all on an object kept across scene loads.
 */
using UnityEngine;
using Assets.Plugins.Scripts.Util;
using Assets.Plugins.Scripts.LoadingView;

namespace Assets.Plugins.Scripts.LoadingView
{
public class LoadingScript : MonoBehaviour {

    public Texture2D textureToDisplay;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, textureToDisplay.width, textureToDisplay.height), textureToDisplay);

        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
        GUI.Label(new Rect(Screen.width / 2, Screen.height / 2, 120, 40), "加载中...");
        GUI.Label(new Rect(Screen.width / 2 + 10, Screen.height / 2 + 30, 100, 40), LoadingView.Instance.currentProcess + "%");
    }
}
}
