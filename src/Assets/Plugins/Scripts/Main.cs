/*
 * Bootstraps the client from one scene object. Start records device info, adds a black background
 * camera and picks the canvas match mode from the aspect ratio. It then waits for the system
 * config to load. The config callback sets up logging, platform info, error codes, the server
 * connection and device reporting, and removes stale resources. It then starts the update check.
 * Update ticks MainDriver and EventQueue every frame. The static getters read platform and agent
 * identity. They prefer SDK-supplied values whenever REAL_PFNUM is nonzero.
 */
using Assets.Plugins.Scripts;
using Assets.Plugins.Scripts.Comlib;
using Assets.Plugins.Scripts.DownUpdate;
using Assets.Plugins.Scripts.Login;
using Assets.Plugins.Scripts.PlatForm;
using Assets.Plugins.Scripts.SendLose;
using Assets.Plugins.Scripts.TxBugly;
using Assets.Plugins.Scripts.Util;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace Assets.Plugins.Scripts
{
    /// <summary>
    /// Startup chain: config loads asynchronously, then OnSysCfgComplete, then the update check,
    /// then LoadGameStart, which attaches the loaded Assets.Script.TorviDor type to this object.
    /// </summary>
    public class Main : MonoBehaviour
    {
        public static int APP_ID = 0;      //换包修改appid和appKey
        public static string APP_SECRET = "YOUR_APP_SECRET";//换包修改appid和appKey

        public static GameObject uiRoot;
        public static string clientIp = string.Empty;
        public static bool homeResume = false;

        public static int REAL_PFNUM = 0;           //真正渠道ID
        public static string REAL_PFNAME = string.Empty;
        public static int REAL_AGENTID = 0;         //用最新打包渠道标记
        public static string REAL_AGENTNAME = string.Empty;
        public static int UPF_NUM = 0;              //通行证平台PfNum
        public static int AUDITING = 0;             //审核标记

        public static string deviceName = string.Empty; //设备名称
        public static string operatingSystem = string.Empty;
        public static int systemMemorySize = 0;          //系统内存大小(MB)
        public static string resolution = string.Empty; //屏幕分辨率
        void Awake()
        {
            GLog.Info("***********************game_start***********************");
            GLog.Info("Application.streamingAssetsPath:" + Application.streamingAssetsPath);
            GLog.Info("Application.persistentDataPath:" + Application.persistentDataPath);
            GLog.Info("********************************************************");
        }

        // Use this for initialization
        void Start()
        {
            InitSystemInfo();
            CreateBackgroundCamera();
            uiRoot = GameObject.Find("UIRoot");

            CanvasScaler canvasS = uiRoot.GetComponent<CanvasScaler>();

            // Wider than about 16:9 matches height: 2340x1080 gives 2.17, so 1 is used; 1920x1080
            // gives 1.777, so 0 matches width.
            canvasS.matchWidthOrHeight = (Screen.width * 1f / Screen.height) > 1.78f ? 1 : 0 ;
            
            // Every step that reads SystemConfig waits for this coroutine, which calls
            // OnSysCfgComplete when the config has loaded.
            StartCoroutine(SystemConfig.AsyncLoadCfg(OnSysCfgComplete));
            
            FunctionUtil.DoFunc(TxBugly.TxBugly.Instance.Start);
        }

        void InitSystemInfo()
        {
            deviceName = SystemInfo.deviceName;
            operatingSystem = SystemInfo.operatingSystem;
            systemMemorySize = SystemInfo.systemMemorySize;
            resolution = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
        }
        void CreateBackgroundCamera()
        {
            // A cullingMask of 0 draws no layers, so this camera only clears the screen to black.
            // Depth -10 puts it before cameras of higher depth, and DontDestroyOnLoad keeps it
            // across scene loads.
            GameObject go = new GameObject("BackgoundCamera");
            DontDestroyOnLoad(go);
            Camera camera = go.AddComponent<Camera>();
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = new Color(0, 0, 0, 1);
            camera.cullingMask = 0;
            camera.orthographic = true;
            camera.orthographicSize = 1;
            camera.farClipPlane = 10.0f;
            camera.nearClipPlane = -10.0f;
            camera.depth = -10;

        }
        void OnSysCfgComplete()
        {
            FirstSchemeUtils.InitScheme(this);

            FunctionUtil.DoFunc(ShowLoadingView);
            
            ApkLoading.Instance.SetClientVersion();
            // Outside debug builds, logging is limited to info, warning, error and exception
            // levels.
            if (!SystemConfig.IsDebug)
            {
                GLog.SetLogLevel(LogLevel.Info | LogLevel.Warning | LogLevel.Error | LogLevel.Except);
            }
            FunctionUtil.DoFunc(PlatFormInfo.IniPlatInfo);

            //初始化错误码
            LoseCodeFirstConst.InitLoseConst();
            // Must follow InitLoseConst, because it hands over the dictionary that call fills.
            GameSendLose.SetSendLoseDic(LoseCodeFirstConst.loseConstDic);
            
            //开启服务器
            FunctionUtil.DoFunc(HttpToServer.Instance.Start);

            //统计登录平台入口显示的设备信息
            GameSendLose.SendDeviceLog("1");

            //资源打补丁提示
            GameSendLose.SendLose("10101");

            FunctionUtil.DoFunc(SetGameParam);
                
            FunctionUtil.DoFunc(DelOldRes, "10102", "10103", "10104");

            FirstiOSUtil.Init();

            // Continues the chain into the update check once every setup step above has run.
            GameInitComplete();
        }
        

        //删除旧版本资源
        private void DelOldRes()
        {
            string keyStr = "ResVersion";
            // If the stored ResVersion is empty, nothing is deleted. Otherwise both values must
            // parse as integers. For example, a config of 5 against a stored 3 deletes, and an
            // equal or lower config keeps the files.
            string playerResVersion = SystemConfig.GetExtCfg(keyStr);
            if (string.IsNullOrEmpty(playerResVersion))
            {
                return;
            }
            string configVersion = SystemConfig.GetSysCfg(keyStr);
            //账号资源对应打包资源删掉
            if (int.Parse(configVersion) > int.Parse(playerResVersion))
            {
                // In AppType "1" the whole outside resource folder is removed; otherwise only
                // resoutput.ab and the config, code, luascript and ui folders go.
                bool isAB = SystemConfig.GetSysCfg("AppType") == "1"; //ab模式
                //新增ab模式
                if (isAB)
                {
                    DelDir(SystemConfig.OutsideResPath);
                }
                else
                {
                    //删除旧资源
                    string outSidePath = SystemConfig.OutsideResPath + "/resoutput.ab";
                    if (File.Exists(outSidePath))
                    {
                        File.Delete(outSidePath);
                    }
                    DelDir(SystemConfig.OutsideResPath + "/config");
                    DelDir(SystemConfig.OutsideResPath + "/code");
                    DelDir(SystemConfig.OutsideResPath + "/luascript");
                    DelDir(SystemConfig.OutsideResPath + "/ui");
                }
            }
        }

        private void DelDir(string dir)
        {
            if (Directory.Exists(dir))
            {
                // Recursive delete, so the folder's subfolders and files go with it.
                Directory.Delete(dir, true);
            }
        }

        private void GameInitComplete()
        {
            FunctionUtil.DoFunc(CheckUpdate, "10201", string.Empty, "10205");           
        }

        void CheckUpdate()
        {
            // The editor skips the router lookup and moves straight on.
            if (Application.isEditor)
            {
                UpdateComplete();
            }
            else
            {
                RouterManager.Instance.GetRouterInfo(UpdateComplete);
            }
        }


        void UpdateComplete()
        {
            GLog.Info("GameInit UpdateComplete");
            // While auditing is 1, all logging is turned off after the update check.
            if (Main.AUDITING == 1)
            {
                GLog.SetLogLevel(LogLevel.None);
            }
            ApkLoading.Instance.SetAutoSpeed(0.0008f);
            ApkLoading.Instance.SetIncheckState();

            ApkLoading.Instance.ShowProgress(GetLoadingStr("初始化游戏配置"), 0.01f);
            FunctionUtil.DoFunc(LoadGameStart, "10407");
        }


        /// <summary>
        /// Drives the per-frame loop of MainDriver and the event queue for the whole run.
        /// </summary>
        void Update()
        {
            MainDriver.Instance.Loop();
            EventQueue.Tick();
        }

        private void LoadGameStart()
        {
            ApkLoading.Instance.ShowProgress(GetLoadingStr("初始化主程序"), 0.02f);

            GLog.Info("TorviDorLib Path:" + SystemConfig.briviriaGameLib);

            SimpleLoadAbRes.Instance.Init(this, SystemConfig.OutsideResPath);

            // On iPhone, IL2CPP or macOS, the game type is resolved and attached at once. Other
            // platforms load the DLLs first and attach it in the load callback.
            if (Application.platform == RuntimePlatform.IPhonePlayer || SystemConfig.IsIL2CPP() || Application.platform == RuntimePlatform.OSXPlayer)
            {
                AssemblyLoader.Instance.InitAssembleForIos();
                Type type = AssemblyLoader.Instance.GetDefType("Assets.Script.TorviDor");
                this.gameObject.AddComponent(type);
            }
            else   
            {
                AssemblyLoader.Instance.LoadDlls(() =>
                {
                    GLog.Info("--->dll load complete");

                    Type type = AssemblyLoader.Instance.GetDefType("Assets.Script.TorviDor");
                    this.gameObject.AddComponent(type);
                });
            }
        }
        
        //平台Pf
        public static int GetPfNum()
        {
            //SDK返回的Pf
            if (REAL_PFNUM != 0)
            {
                return REAL_PFNUM;
            }
            //渠道包的本身Pf
            string val = SystemConfig.GetSysCfg("PfNum");
            // An empty PfNum in the config gives 0; otherwise the value is converted with
            // Convert.ToInt32.
            return string.IsNullOrEmpty(val) ? 0 : Convert.ToInt32(val);
        }
        
        public static string GetPfName()
        {
            //SDK返回的PfName
            if (REAL_PFNUM != 0)
            {
                // A nonzero REAL_PFNUM selects REAL_PFNAME even if that name is still empty.
                return REAL_PFNAME;
            }
            return SystemConfig.GetSysCfg("PfName");
        }


        //渠道ID
        public static int GetAgentId()
        {
            //优先判断SDK返回的Pf
            if ( REAL_PFNUM != 0 )
            {
                return REAL_AGENTID;
            }
            //考虑SDK下载外网包的情况
            string val = SystemConfig.AgentID;
            // With no SDK platform and an empty AgentID, the agent id falls back to 1.
            return string.IsNullOrEmpty(val) ? 1 : Convert.ToInt32(val);
        }

        /// <summary>
        /// 获得渠道包名称
        /// </summary>
        /// <returns></returns>
        public static string GetAgentName()
        {
            // As in the other getters, REAL_PFNUM, not the agent id, decides between the SDK value
            // and the config value.
            if ( REAL_PFNUM != 0 )
            {
                return REAL_AGENTNAME;
            }

            return SystemConfig.GetAllCfg("AgentName");
        }

        private string GetLoadingStr(string loadingStr)
        {
            // An iPhone build under audit shows loading steps with empty text.
            if (Application.platform == RuntimePlatform.IPhonePlayer && Main.AUDITING == 1)
            {
                return string.Empty;
            }
            return loadingStr;
        }

        private void ShowLoadingView()
        {
            ApkLoading.Instance.Show(string.Empty);
        }

        private void SetGameParam()
        {
            // Keeps the screen awake and caps rendering at 30 frames per second.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // True after the app resumes, false while it is paused.
            homeResume = !pauseStatus;
        }
    }
}
