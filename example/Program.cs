// Does Unity's part and no more: sets the stand-in's paths, builds the scene (UIRoot with a RectTransform
// and a CanvasScaler, a GameObject with Main) and runs frames until the game library's TorviDor has
// started, or 30 seconds have passed.
// Usage: Example.exe <dataPath, the client's Assets folder> <persistentDataPath>
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static int Main(string[] args)
    {
        Application.dataPath = Path.GetFullPath(args[0]);
        Application.persistentDataPath = Path.GetFullPath(args[1]);
        var uiRoot = new GameObject("UIRoot", typeof(RectTransform), typeof(CanvasScaler));
        uiRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        var main = new GameObject("Main");
        main.AddComponent<Assets.Plugins.Scripts.Main>();
        bool added = Host.RunUntil(() => main.GetComponent("TorviDor") != null, 30000);
        Host.Frame();
        if (!added) Console.WriteLine("TorviDor was not added in time");
        return added ? 0 : 1;
    }
}
