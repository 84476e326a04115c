/*
 * Drives a uGUI loading screen with a progress bar, tips, version text and a scaled background,
 * created under the UIRoot object from a Resources prefab on the first Show. Callers set a target
 * with SetProgress, and a timer registered with EventQueue calls UpdateProgressSelf, which moves
 * the slider toward that target by a fixed step per tick and can creep past it at _autoSpeed. When
 * the bar reaches 1, an end timer calls _Hide, which resets and hides the widgets, clears both
 * timers and the audit flag, then runs the registered end callbacks once. In audit mode, set by
 * SetIncheckState on Android with Main.AUDITING equal to 1, the progress widgets stay hidden and a
 * second background appears once the bar passes half.
 */
using System;
using Assets.Plugins.Scripts;
using Assets.Plugins.Scripts.Comlib;
using Assets.Plugins.Scripts.PlatForm;
using Assets.Plugins.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using Assets.Plugins.Scripts.DownUpdate;

namespace Assets.Plugins.Scripts.Login
{
    public class ApkLoading : Single<ApkLoading>
    {
        GameObject _loading;
        GameObject _centerObj;
        Text _txtProcessNum;
        Text _txtNoUse;
        Text _txtTip;
        Text _txtVersion;
        RawImage _backGround;
        RawImage _backGround2;
        Image _imgProBg;
        UnityEngine.UI.Slider _loadBar;
        GameObject _centerLabel;
        Text _txtCenter;
        Text _txtProcessInfo;
        string _loadBg;
        /// <summary>
        /// Run once by DoCallback when the screen hides; Show replaces it only when given a
        /// non-null action, so otherwise an earlier one is kept.
        /// </summary>
        Action _endCallBackAction;
        bool _waitForEnd;
        /// <summary>
        /// Key of the progress timer; 0 means none is running, and only then does Show register a
        /// new one.
        /// </summary>
        uint _timeKey;
        /// <summary>
        /// Target slider value in 0..1, set by SetProgress.
        /// </summary>
        float _targetPro;
        /// <summary>
        /// Slider increment applied on each UpdateProgressSelf tick.
        /// </summary>
        float _speed;
        /// <summary>
        /// Key of the end timer that calls _Hide; it is nonzero once scheduled, which keeps that
        /// timer from being added twice.
        /// </summary>
        uint _endTimeKey;
        RectTransform _uiRootRect;
        RectTransform _bgRect;
        RectTransform _bg2Rect;
        RectTransform _imgRect;
        /// <summary>
        /// Step used once the bar has caught up with its target; at 0 the bar waits at the target.
        /// </summary>
        float _autoSpeed;
        bool _hasAutoFit;// 标识背景图经过自动适配后，需动态修改图片进度条值时，不再自动设定背景图尺寸。
        /// <summary>
        /// Background fit size, the UI root size plus 10 on each axis, recomputed by UpdateAutoSize
        /// until _hasAutoFit is set.
        /// </summary>
        float _fitWidth;
        float _fitHeight;
        private bool _isAudit = false;
        /// <summary>
        /// 0 means no second background, 1 loaded but hidden, 2 shown after the bar passed 0.5.
        /// </summary>
        private int _loadingbg2State;

        public void SetAutoSpeed(float autoSpeed)
        {
            _autoSpeed = autoSpeed;
        }

        /// <summary>
        /// loadBg is stored only when the screen is created, so later calls keep the first name.
        /// Each call re-activates the screen, makes it the last sibling so it draws above the
        /// others, reloads the named background or falls back to login_bg, and rescales it.
        /// </summary>
        public void Show(string loadBg = "", Action endAction = null)
        {
            if (_loading == null)
            {
                _loadBg = loadBg;
                CreateApkLoading();
                // Returns when the prefab did not load as a GameObject.
                if (_loading == null) return;
                ShowRandomTip();
            }
            if (_loading == null) return;
            _loading.SetActive(true);

            var pos = _loading.transform.localPosition;
            pos.z = -20000f;
            _loading.transform.SetAsLastSibling();
            _loading.transform.localPosition = pos;
            if (!string.IsNullOrEmpty(_loadBg))
            {
                var tempTexture = _backGround.texture;
                _backGround.texture = (Texture2D)Resources.Load("FirstRes/Texture/" + _loadBg);
                Resources.UnloadAsset(tempTexture);
            }
            else if (_backGround.texture == null)
            {
                _backGround.texture = (Texture2D)Resources.Load("FirstRes/Texture/login_bg");
            }
            UpdateAutoSize();

            if (endAction != null)
            {
                _endCallBackAction = endAction;
            }
            if (_timeKey == 0)
            {
                // Starts the ticking only if it is not already running, so repeated Show calls do
                // not stack timers.
                _timeKey = EventQueue.AddTimer(0, 30, UpdateProgressSelf);
            }
            _waitForEnd = false;
            // This check comes after UpdateAutoSize, so the frozen fit size applies from the next
            // Show on.
            if (_txtProcessInfo.text == "加载配置")
            {
                _hasAutoFit = true;
            }
        }

        /// <summary>
        /// Sets the target the timer animates toward and spreads the distance over 30 ticks: going
        /// from 0.2 to 0.8 gives a step of 0.02 per tick. A target below the current value gives a
        /// step of 0, so the bar never moves back unless immediate is true, which sets the slider
        /// and label at once. Rates outside 0..1 are clamped.
        /// </summary>
        public void SetProgress(float rate, bool immediate = false)
        {
            if (_loading != null)
            {
                // The first call after _Hide turns back on the widgets that _Hide turned off,
                // unless audit mode keeps them hidden.
                if (!_loadBar.gameObject.activeSelf && _isAudit == false)
                {
                    _loadBar.gameObject.SetActive(true);
                    _imgProBg.gameObject.SetActive(true);
                    _imgProBg.gameObject.SetActive(true);
                    _txtNoUse.gameObject.SetActive(true);
                    _txtTip.gameObject.SetActive(true);
                    _txtProcessInfo.gameObject.SetActive(true);
                }
                _targetPro = Mathf.Clamp01(rate);
                _speed = (_targetPro - _loadBar.value) / 30;
                _speed = Math.Max(0, _speed);
                if (immediate)
                {
                    _loadBar.value = _targetPro;
                    _txtProcessNum.text = Mathf.RoundToInt(_loadBar.value * 100) + "%";
                }
            }
        }

        public void SetLoadLabel(string str)
        {
            if (_loading != null)
            {
                _txtProcessInfo.text = str;
            }
        }

        /// <summary>
        /// Unloads the current background texture and ignores any exception; the RawImage keeps its
        /// reference.
        /// </summary>
        public void ReleaseTexture()
        {
            try
            {
                Resources.UnloadAsset(_backGround.texture);
            }
            catch (Exception)
            {

            }
        }

        public void ShowCenterLabel(string msg)
        {
            if (_centerLabel != null)
            {
                _centerLabel.gameObject.SetActive(true);
                _txtCenter.text = msg;
            }
        }

        public void HideCenterLabel()
        {
            if (_centerLabel != null)
            {
                _centerLabel.gameObject.SetActive(false);
                _txtCenter.text = string.Empty;
            }
        }

        public void SetProgressImmediate(float rate)
        {
            SetProgress(rate, true);
        }

        public void SetNoUseInfoShow(bool tag)
        {
            _txtNoUse.gameObject.SetActive(tag);
        }

        public void SetClientVersion()
        {
            // With AppVersion 3 and ResVersion 12 the text after the prefix reads 0.3.12.
            _txtVersion.text = string.Format("版本号 0.{0}.{1}", SystemConfig.AppVersion, SystemConfig.ResVersion);
            _txtVersion.gameObject.SetActive(true);
        }

        /// <summary>
        /// 立即关闭updateloading，无过渡。
        /// </summary>
        public void Hide()
        {
            _Hide();
        }

        /// <summary>
        /// 随机提示显示。
        /// </summary>
        public void ShowRandomTip()
        {
            // A new System.Random is built on each call, and every entry of tipArr is equally
            // likely.
            var rd = new System.Random();
            SetTipLabel(LoadingTipConst.tipArr[rd.Next(LoadingTipConst.tipArr.Length)]);
        }

        public void SetTipLabel(string str)
        {
            // In audit mode on Android the tip is always emptied, even before the screen exists.
            if (Application.platform == RuntimePlatform.Android && Main.AUDITING == 1)
            {
                _txtTip.text = string.Empty;
                return;
            }
            if (_loading != null)
            {
                _txtTip.text = str;
            }
        }

        public void ShowProgress(string msg, float curProgress, Action endAction = null)
        {
            // Show runs first so the widgets exist before the label and target are set; the empty
            // background name matters only on first creation, when login_bg is used if the
            // background has no texture.
            Show(string.Empty, endAction);
            SetLoadLabel(msg);
            SetProgress(curProgress);
        }

        /// <summary>
        /// 更新加载背景图
        /// </summary>
        public void UpdateLoadingBg(Texture2D tex)
        {
            if (null != _backGround)
                _backGround.texture = tex;
        }

        /// <summary>
        /// The stored callback runs alongside the other end callback the next time _Hide runs.
        /// </summary>
        public void UpdateLoadingBg(Texture2D tex, Action endCallbackDynaUpdate)
        {
            UpdateLoadingBg(tex);
            this._endCallbackDynaUpdate = endCallbackDynaUpdate;
        }

        private Action _endCallbackDynaUpdate;

        // 设定送审相关状态
        public void SetIncheckState()
        {
            // ClearTimeKey resets this flag at every hide, so audit mode lasts only until the next
            // hide; the widgets cached by CreateApkLoading must already exist.
            _isAudit = Application.platform == RuntimePlatform.Android && Main.AUDITING == 1;

            _imgProBg.gameObject.SetActive(!_isAudit);
            _loadBar.gameObject.SetActive(!_isAudit);
            _txtNoUse.gameObject.SetActive(!_isAudit);
            _txtTip.gameObject.SetActive(!_isAudit);
            _txtProcessInfo.gameObject.SetActive(!_isAudit);
            ShowLoadingBg2();
        }

        public void ShowLoadingBg2()
        {
            if (_isAudit)
            {
                // The texture is assigned but kept inactive, and UpdateProgressSelf reveals it
                // when the bar reaches half.
                Texture2D tex2 = PlatFormInfo.GetJavaTexture2D("loading_bg2", 1334, 750);
                if (tex2 != null)
                {
                    _backGround2.texture = tex2;
                    _backGround2.gameObject.SetActive(false);
                    _loadingbg2State = 1;
                }
            }
        }

        void CreateApkLoading()
        {
            // The instance is placed under the object named UIRoot with zero local position and
            // unit scale.
            _loading = UnityEngine.Object.Instantiate(Resources.Load("FirstRes/UI/APKLoading/ApkLoading")) as GameObject;
            if (_loading != null)
            {
                _loading.transform.SetParent(GameObject.Find("UIRoot").transform);
                _loading.transform.localPosition = Vector3.zero;
                _loading.transform.localScale = Vector3.one;

                _centerLabel = _loading.transform.GetChildObjByName("CenterLabel");
                _backGround = _loading.transform.GetChildComponent("Tex_Bg", "RawImage") as RawImage;

                _backGround2 = _loading.transform.GetChildComponent("Tex_Bg2", "RawImage") as RawImage;
                _loadBar = _loading.transform.GetChildComponent("ProBar", "Slider") as UnityEngine.UI.Slider;
                // Disabling the Slider component stops user input on it, while code still sets its
                // value.
                _loadBar.enabled = false;
                _txtCenter = _loading.transform.GetChildComponent("Txt_Center", "Text") as Text;
                _txtProcessNum = _loading.transform.GetChildComponent("Txt_ProcessNum", "Text") as Text;
                _txtProcessInfo = _loading.transform.GetChildComponent("Txt_ProcessInfo", "Text") as Text;
                _txtNoUse = _loading.transform.GetChildComponent("Txt_NoUse", "Text") as Text;
                _txtTip = _loading.transform.GetChildComponent("Txt_Tip", "Text") as Text;
                _txtVersion = _loading.transform.GetChildComponent("Txt_Version", "Text") as Text;
                _txtVersion.gameObject.SetActive(false);
                _imgProBg = _loading.transform.GetChildComponent("ImgProBg", "Image") as Image;

                _uiRootRect = Main.uiRoot.GetComponent<RectTransform>();
                _bgRect = _backGround.gameObject.GetComponent<RectTransform>();
                _bg2Rect = _backGround2.gameObject.GetComponent<RectTransform>();
                _imgRect = _imgProBg.gameObject.GetComponent<RectTransform>();

                // The prefab's own texture is kept here so it can be unloaded after the
                // platform-provided background, if any, replaces it.
                var tempTexture = _backGround.texture;

                var tex = PlatFormInfo.GetJavaTexture2D("loading_bg", 1334, 750);
                if (tex != null)
                {
                    _backGround.texture = tex;
                }
                Resources.UnloadAsset(tempTexture);
                // The new screen starts hidden and reset; _Hide also runs any end callback already
                // registered.
                _Hide();
            }
        }

        /// <summary>
        /// Scales the 1334x750 background to cover the UI root while keeping its aspect. On screens
        /// wider than 1.78 the width is fitted: a 2340x1080 root gives fitWidth 2350, a scale of
        /// about 1.762 and a height of 1321. Otherwise the height is fitted: a 1920x1080 screen
        /// (1.777) with a matching root gives fitHeight 1090, a scale of about 1.453 and a width of
        /// 1939. The progress-bar background takes the same width.
        /// </summary>
        void UpdateAutoSize()
        {
            if (!_hasAutoFit)
            {
                _fitWidth = (_uiRootRect.sizeDelta.x) + 10;
                _fitHeight = (_uiRootRect.sizeDelta.y) + 10;
            }
            float scaleRate = 1;
            if ((Screen.width * 1f) / Screen.height > 1.78f) //fit rect
            {
                scaleRate = _fitWidth / 1334;
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Convert.ToInt32(_fitWidth));
                _bg2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Convert.ToInt32(_fitWidth));
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Convert.ToInt32(750 * scaleRate));
                _bg2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Convert.ToInt32(750 * scaleRate));
                _imgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Convert.ToInt32(_fitWidth));
            }
            else
            {
                scaleRate = _fitHeight / 750;
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Convert.ToInt32(1334 * scaleRate));
                _bg2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Convert.ToInt32(1334 * scaleRate));
                _bgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Convert.ToInt32(_fitHeight));
                _bg2Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Convert.ToInt32(_fitHeight));
                _imgRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Convert.ToInt32(1334 * scaleRate));
            }
        }

        string GetRandomTipTextureName()
        {
            var arr = new[]{"loading_lxdl","loading_schl","loading_scsb"};
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the index
            // runs from 0 to 2.
            return arr[UnityEngine.Random.Range(0,arr.Length)];
        }

        /// <summary>
        /// Called on each progress timer tick. With _autoSpeed above zero the bar creeps past its
        /// target, but it stops between 0.95 and 1 while the target is below 1: with _autoSpeed
        /// 0.001 and a target of 0.9, it reaches 0.9, creeps to 0.95 and waits until SetProgress(1)
        /// gives a new step of 0.05/30.
        /// </summary>
        void UpdateProgressSelf()
        {
            if (_autoSpeed > 0.000001f && (_loadBar.value >= 0.95) && (_loadBar.value < 1.0f) && _targetPro < 1.0f)
            {
                _speed = 0;
            }
            else
            {
                _loadBar.value += _speed;
                if (_loadBar.value >= _targetPro)
                {
                    _speed = _autoSpeed;
                }
            }

            // The label is rounded to a whole percent, so 0.456 shows 46%.
            _txtProcessNum.text = Mathf.RoundToInt(_loadBar.value * 100) + "%";
            if (_loadBar.value >= 1f && _endTimeKey == 0)
            {
                // Reaching full schedules _Hide through one end timer. _Hide clears both timers.
                _endTimeKey = EventQueue.AddTimer(100, 0, _Hide);
            }

            // Reveals the second background once, moving the state from 1 to 2.
            if (_loadingbg2State == 1 && _loadBar.value >= 0.5f)
            {
                _backGround2.gameObject.SetActive(true);
                _loadingbg2State = 2;
            }
        }

        /// <summary>
        /// Every hide goes through here, whether from Hide, the end timer or screen creation. The
        /// widgets are reset before the callbacks run, so a callback can call Show again and get a
        /// fresh screen.
        /// </summary>
        public void _Hide()
        {
            if (_loading != null)
            {
                _loading.SetActive(false);
                _loadBar.gameObject.SetActive(false);
                _centerLabel.gameObject.SetActive(false);
                _loadBar.value = 0;
                _txtProcessNum.text = "0%";
                _txtProcessInfo.text = string.Empty;
                _loadBar.gameObject.SetActive(false);
                _backGround2.gameObject.SetActive(false);
                _imgProBg.gameObject.SetActive(false);
                _txtNoUse.gameObject.SetActive(false);
                _txtTip.gameObject.SetActive(false);
                _txtProcessInfo.gameObject.SetActive(false);
            }
            ClearTimeKey();
            DoCallback();
        }

        /// <summary>
        /// Each callback is cleared before it runs, so it fires once per registration, and one that it
        /// registers again stays.
        /// </summary>
        private void DoCallback()
        {
            if (_endCallBackAction != null)
            {
                Action endAction = _endCallBackAction;
                _endCallBackAction = null;
                endAction();
            }
            
            if (_endCallbackDynaUpdate != null)
            {
                Action endCallbackDynaUpdate = _endCallbackDynaUpdate;
                _endCallbackDynaUpdate = null;
                endCallbackDynaUpdate();
            }
        }

        /// <summary>
        /// Destroys the screen without running the end callbacks. Unity treats the destroyed object
        /// as null, so a later Show builds a new one.
        /// </summary>
        public void Dispose()
        {
            if (_loading != null)
            {
                _loading.SetActive(false);
                GameObject.DestroyImmediate(_loading);
            }
            ClearTimeKey();
        }

        /// <summary>
        /// Also resets the target, the step, the second-background state and the audit flag, so the
        /// next Show after a hide starts from a clean state.
        /// </summary>
        void ClearTimeKey()
        {
            EventQueue.DelTimer(_timeKey);
            EventQueue.DelTimer(_endTimeKey);
            _timeKey = 0;
            _endTimeKey = 0;
            _speed = 0;
            _targetPro = 0;
            _loadingbg2State = 0;
            _isAudit = false;
        }
    }

    /// <summary>
    /// Tip lines that ShowRandomTip chooses from.
    /// </summary>
    class LoadingTipConst
    {
        public static string[] tipArr = new string[]
        {
            "世界BOSS会掉落珍稀角色装备",
            "VIP4开启专属个人BOSS，掉落珍品装备",
            "装备寻宝是仙戒、仙镯的重要产出途径",
            "主宰之路可获取大量角色经验",
            "离线也能获取大量经验",
        };
    }
}
