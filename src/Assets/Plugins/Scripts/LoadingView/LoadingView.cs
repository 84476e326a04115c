/*
 * Keeps one loading-screen object built from the Resources prefab named LoadingView, along with a
 * percentage, currentProcess, that LoadingScript reads when it draws. Show creates the object once
 * and reuses it afterwards, and SetProcess stores progress and hides the screen at 100.
 */
using Assets.Plugins.Scripts.Util;
using UnityEngine;

namespace Assets.Plugins.Scripts.LoadingView
{
    ///<summary>
    ///加载界面。
    ///单例模式
    ///</summary>
    public class LoadingView : Single<LoadingView>
    {
        public int currentProcess;
        /// <summary>
        /// 加载界面显示。
        /// </summary>
        private GameObject _loadingView;

        public void Show()
        {
            if (_loadingView == null)
            {
                Object prefab = Resources.Load("LoadingView", typeof(GameObject));
                _loadingView = Object.Instantiate(prefab) as GameObject;
            }

            currentProcess = 0;
            if (_loadingView != null)
            {
                _loadingView.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            if (_loadingView)
            {
                _loadingView.gameObject.SetActive(false);
            }
        }

        public void SetProcess(int process)
        {
            this.currentProcess = process;

            // Only exactly 100 hides the view; 99 or 101 leave it shown.
            if (process == 100)
            {
                Hide();
            }
        }
    }
}
