/*
 * Shows one shared alert panel and routes its button clicks to callbacks supplied by the caller.
 * Show builds the panel from a prefab on first use and stores the handlers. It then shows either a
 * single center button or a sure/cancel pair. OnClickBtn hides the panel and runs the matching
 * handler. It then clears the handlers unless that handler opened a new alert. All callers share
 * one pair of handler fields, so a second Show before a click replaces the first caller's
 * callbacks.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Assets.Plugins.Scripts.Util;

namespace Assets.Plugins.Scripts.Login
{
    public class SystemAlert : Single<SystemAlert>
    {
        GameObject _alert;
        Text _centerLabel;
        Button _btnSure;
        Button _btnCancel;
        Button _btnCenter;
        Text _btnSureLabel;
        Text _btnCancelLabel;
        Text _btnCenterLabel;
        bool _isShowing = false;

        Action _sureHandler;
        Action _cancelHandler;

        /// <summary>
        /// Short form: onlySure keeps its default of true, so only the center button appears,
        /// labeled with label, and there is no cancel handler.
        /// </summary>
        public void Show(string msg, Action sure = null, string label = "确定")
        {
            Show(msg, sure, null, label, "取消");
        }

        /// <summary>
        /// onlySure true shows only Btn_Center, which takes sureLabel's text; false shows Btn_Sure
        /// and Btn_Cancel with their own labels. For example, Show("Quit?", a, b, "Yes", "No",
        /// false) shows Yes and No, which run a and b.
        /// </summary>
        public void Show(string msg, Action sure, Action cancel, string sureLabel = "确定", string cancelLabel = "取消", bool onlySure = true, TextAnchor align=TextAnchor.MiddleCenter)
        {
            // Set on every call so OnClickBtn can tell whether the handler it just ran reopened
            // the alert.
            _isShowing = true;

            // The panel is created once and reused by every later Show.
            if (_alert == null)
            {
                CreateAlert();
            }

            _alert.gameObject.SetActive(true);
            _alert.transform.SetAsLastSibling();
            // Each show sets the local z to -10000, replacing the zero position that CreateAlert
            // set.
            _alert.gameObject.transform.localPosition = new Vector3(0, 0, -10000);
            _sureHandler = sure;
            _cancelHandler = cancel;

            // Whenever the config holds a gmUrl, it is appended to the message on its own line.
            if (SystemConfig.gmUrl != string.Empty)
            {
                msg = msg + "\n" + SystemConfig.gmUrl;
            }

            _centerLabel.text = msg;
            _centerLabel.alignment = align;
            _btnSure.gameObject.SetActive(!onlySure);
            _btnCancel.gameObject.SetActive(!onlySure);
            _btnCenter.gameObject.SetActive(onlySure );

            _btnSureLabel.text = sureLabel;
            _btnCancelLabel.text = cancelLabel;
            _btnCenterLabel.text = sureLabel;
        }

        /// <summary>
        /// Does nothing if the panel was never created; passing false keeps the handlers, which
        /// OnClickBtn relies on.
        /// </summary>
        public void Hide(bool needClearCallBack = true)
        {
            if (_alert != null)
            {
                _alert.gameObject.SetActive(false);
                if (needClearCallBack)
                {
                    _sureHandler = null;
                    _cancelHandler = null;
                }
            }
        }
        

        void CreateAlert()
        {
            // Loads the prefab from Resources and parents it under the scene object named
            // "UIRoot", with neutral position, scale and rotation.
            _alert = GameObject.Instantiate(Resources.Load("FirstRes/UI/SystemAlert/SystemAlert")) as GameObject;
            if (_alert != null)
            {
                _alert.transform.SetParent(GameObject.Find("UIRoot").transform);
                _alert.transform.localPosition = Vector3.zero;
                _alert.transform.localScale = Vector3.one;
                _alert.transform.localEulerAngles = Vector3.zero;

                _centerLabel = GameObjectUtil.GetChildComponent(_alert.transform, "Txt_Center", "Text") as Text;
                _btnSure = GameObjectUtil.GetChildComponent(_alert.transform, "Btn_Sure", "Button") as Button;
                _btnCancel = GameObjectUtil.GetChildComponent(_alert.transform, "Btn_Cancel", "Button") as Button;
                _btnCenter = GameObjectUtil.GetChildComponent(_alert.transform, "Btn_Center", "Button") as Button;
                _btnSureLabel = GameObjectUtil.GetChildComponent(_alert.transform, "TxtSure", "Text") as Text;
                _btnCancelLabel = GameObjectUtil.GetChildComponent(_alert.transform, "TxtCancel", "Text") as Text;
                _btnCenterLabel = GameObjectUtil.GetChildComponent(_alert.transform, "TxtCenter", "Text") as Text;

                // The listeners are added only here, and this runs only while _alert is null, so
                // each button gets exactly one listener.
                _btnSure.onClick.AddListener(() => { OnClickBtn(_btnSure.gameObject); });
                _btnCancel.onClick.AddListener(() => { OnClickBtn(_btnCancel.gameObject); });
                _btnCenter.onClick.AddListener(() => { OnClickBtn(_btnCenter.gameObject); });
            }
        }

        void OnClickBtn(GameObject obj)
        {
            _isShowing = false;
            // The alert is hidden first with callbacks kept. They are cleared after the handler
            // runs, so each click fires at most once, unless the handler showed a new alert,
            // whose handlers stay.
            Hide(false);
            // Btn_Sure and Btn_Center both run the sure handler; any other button runs the cancel
            // handler.
            if (obj == _btnSure.gameObject || obj == _btnCenter.gameObject)
            {
                if (_sureHandler != null)
                {
                    _sureHandler();
                }
            }
            else
            {
                if (_cancelHandler != null)
                {
                    _cancelHandler();
                }
            }


            if (!_isShowing)
            {
                _sureHandler = null;
                _cancelHandler = null;
            }
        }
    }
}
