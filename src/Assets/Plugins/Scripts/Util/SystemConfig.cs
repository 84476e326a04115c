/*
 * Holds the app's configuration from two JSON sources: the shipped syscfg.json and a writable
 * extcfg.json in persistent data. AsyncLoadCfg reads the shipped file and passes its text to Init.
 * Init parses both documents, detects a first install, reads flags, and then derives paths and
 * switches in InitConfig. Every getter that reads config needs Init to have run first. Lookups
 * return an empty string for absent keys, and GetAllCfg prefers the shipped value. Changes made
 * through SaveExtCfg(key, value) stay in memory and reach disk only when the parameterless
 * SaveExtCfg runs.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Plugins.Scripts.Comlib;
using Assets.Plugins.Scripts.PlatForm;

namespace Assets.Plugins.Scripts.Util {
    [Beebyte.Obfuscator.Skip]
    /// <summary>
    /// syscfg.json管理的配置,GetAllCfg 取值优先级:sys_cfg>ext_cfg
    /// </summary>
    public class SystemConfig {
        // app 的版本号
        private static int _appVersion = 0;
        private static LitJson.JsonData _sysCfgJd;
        public static string gmUrl = string.Empty;
        public static string briviriaGameLib = "Assembly-CSharp";
        private static LitJson.JsonData _extCfgJd;
        /// <summary>
        /// Set by each in-memory change and cleared after a write, so SaveExtCfg() skips the write
        /// when nothing changed.
        /// </summary>
        private static bool _isNeedWriteCfg = false;
        public static readonly string FirstLib = "Assembly-CSharp-firstpass";
		public static string briviriaGameLibForIos = "Assembly-CSharp";
        public static string briviriaUILib = "BriviriaUI";
        public static string toluaLib = "ToLuaLib";
        /// <summary>
        /// These device values are read from SystemInfo once, when the class is first initialized.
        /// </summary>
        public static string deviceId = SystemInfo.deviceUniqueIdentifier;
        public static string ssVersion = SystemInfo.operatingSystem;
        public static string mMachine = SystemInfo.deviceModel;
        public static string macAddress = string.Empty;
        public static string ipAddress = string.Empty;
        public static string idfa = string.Empty;
        public static string resStaticAddr = string.Empty;
        private static bool _isDebug = false;
		public static string gameLib = "GameLib";
		private static string _outsideResPath = string.Empty;
        private static bool _isFirstInstall = false;
        public static int AppVersion {
            get { return _appVersion; }
        }

        /// <summary>
        /// 是否为首次安装启动游戏
        /// </summary>
        public static bool IsFirstInstall {
            get { return _isFirstInstall; }
        }

        public static int ResVersion {
            get {
                string key = "ResVersion";
                string extVresStr = GetExtCfg(key);
                // With no ext value the shipped value is returned; otherwise the larger wins. For
                // example, shipped 5 with ext 7 gives 7, and shipped 5 with ext 3 gives 5. Both
                // values must parse as integers.
                if (string.IsNullOrEmpty(extVresStr)) {
                    return int.Parse(GetSysCfg(key));
                }

                int apkRes = int.Parse(GetSysCfg(key));
                int extRes = int.Parse(extVresStr);
                return extRes > apkRes ? extRes : apkRes;
            }
        }

        /// <summary>
        /// 账户信息，存于ext配置
        /// </summary>
        public static string Account {
            get { return GetExtCfg("Account"); }
            set { SaveExtCfg("Account", value); }
        }

        /// <summary>
        /// 服务器ID,系统config优先
        /// </summary>
        public static string ServerID {
            get { return GetAllCfg("ServerID"); }
        }

        /// <summary>
        /// 代理ID，系统config优先
        /// </summary>
        public static string AgentID {
            get { return GetAllCfg("AgentID"); }
        }

        /// <summary>
        /// 角色ID，系统配置优先
        /// </summary>
        public static string RoleId {
            get { return GetAllCfg("RoleID"); }
        }

        public static bool IsDebug {
            get { return _isDebug; }
        }

        public static string OutsideResPath {
            get { return _outsideResPath; }
        }

        /// <summary>
        /// 角色列表中角色信息的配置文件，不可更改
        /// </summary>
        public static string RoleInfoLsFile {
            get { return Path.Combine(Application.streamingAssetsPath, "roleServer.xml"); }
        }

		/// <summary>
		/// app自带的syscfg存储路径
		/// </summary>
		public static string SyscfgPath {
			get { return Path.Combine(Application.streamingAssetsPath, "syscfg.json"); }
		}

		/// <summary>
		/// 热更新的syscfg存储路径
		/// </summary>
		public static string ExtSyscfgPath {
			get { return Path.Combine(Application.persistentDataPath, "extcfg.json"); }
		}

        /// <summary>
        /// 日志存放路径
        /// </summary>
        public static string LogPath {
            get { return Path.Combine(Application.persistentDataPath, "logs"); }
        }

        public static string DownPath {
            get { return Path.Combine(Application.persistentDataPath, "patch"); }
        }

        /// <summary>
        /// 社区语音临时存储文件夹
        /// </summary>
        public static string VoicePath {
            get { return Path.Combine(Application.persistentDataPath, "voiceTemp"); }
        }
        /// <summary>
        /// 自定义头像存储文件夹
        /// </summary>
        public static string CustomHeadPath {
            get { return Path.Combine(Application.persistentDataPath, "Heads"); }
        }

        /// <summary>
        /// 数据存储或读取路径
        /// </summary>
        public static string RootPath {
            // Ends with a slash so callers can append a file name directly.
            get { return Application.persistentDataPath + "/"; }
        }

        /// <summary>
        /// Only InitResPath assigns this and ConfigPath, and only when debug mode is on and an ext
        /// ResPath is present.
        /// </summary>
        public static string LuaFilePath {
            get; private set;
        }

        public static string ConfigPath {
            get; private set;
        }

        public static bool IsResFromAB {
            get { return _isResFromAb; }
        }

        public static bool IsLuaFromAb { get; private set; }
        public static bool IsCfgFromAb { get; private set; }

        public static int LogLv {
            get {
                return _logLv;
            }
        }

        static bool _isResFromAb = false;
        /// <summary>
        /// Stays 1 until InitLogLevel runs.
        /// </summary>
        static int _logLv = 1;

        public static IEnumerator AsyncLoadCfg(Action callBack) {
            GLog.Info("初始化系统配置syscfg.json");

			string fileLoadPath = SyscfgPath;
			GLog.Info("==dddd==>"+fileLoadPath);
            string content;

            // A path with a URL scheme cannot be read with the File APIs, so it is fetched through
            // WWW and the coroutine waits for the download.
            if (fileLoadPath.Contains("://")) {
                GLog.Info("====>"+fileLoadPath);
				WWW www = new WWW(fileLoadPath);
				yield return www;
                content = www.text;
            } else {
				GLog.Info("==ddddxxx==>"+fileLoadPath);
                if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    // On iOS the shipped file is stored encoded. Its bytes go through
                    // FileUtils.Decode with 10, are turned into text with the default encoding,
                    // and are then passed to FileUtils.decodeBase64s.
                    byte[] res = File.ReadAllBytes(fileLoadPath);
                    byte[] decodeBytes = FileUtils.Decode(res, 10);
                    string decodeStr = System.Text.Encoding.Default.GetString(decodeBytes);
                    content = FileUtils.decodeBase64s(decodeStr);
                } else {
                    content = File.ReadAllText(fileLoadPath);
                }
            }
            Init(content);
            // callBack is invoked without a null check, so a callback must be supplied.
            callBack();
        }

        public static void Init(string syscfg) {
            _sysCfgJd = LitJson.JsonMapper.ToObject(syscfg);
            if (File.Exists(ExtSyscfgPath)) {
                // An unreadable or malformed ext file is deleted and replaced by an empty
                // document, so a bad file does not block startup.
                try {
                    string extCfg = File.ReadAllText(ExtSyscfgPath);
                    _extCfgJd = LitJson.JsonMapper.ToObject(extCfg);
                } catch (Exception) {
                    File.Delete(ExtSyscfgPath);
                    _extCfgJd = new LitJson.JsonData();
                }
            } else {
                // Assigned before AgentID is read, because AgentID falls back to the ext document
                // through GetAllCfg.
                _extCfgJd = new LitJson.JsonData();

                //缺少配置则为首次更新
                string agentId = AgentID;
                string pfNum = GetSysCfg("PfNum");
                // The flag key combines AgentID and PfNum, e.g. agent "a1" and pf "7" give
                // "a1_7_isFirstInstall". The check runs only when no ext file exists. The flag is
                // saved at once, so later launches read 1.
                string installFlag = agentId + "_" + pfNum + "_isFirstInstall";
                _isFirstInstall = PlayerPrefs.GetInt(installFlag, 0) == 0;
                if (_isFirstInstall) {
                    PlayerPrefs.SetInt(installFlag, 1);
                    PlayerPrefs.Save();
                }
            }
            // Only the exact lowercase string "true" turns these on.
            isIL2CPP = GetSysCfg("isil2cpp") == "true";
            _isDebug = GetSysCfg("DebugMode") == "true";
            _appVersion = Convert.ToInt32(GetSysCfg("AppVersion"));
            InitConfig();
        }

        static void InitConfig() {
            InitResPath();
            InitLogLevel();
            InitResFromAb();
            InitCfgFromAb();
            InitLuaFromAb();
        }

        static void InitResPath() {
            string testpath = GetExtCfg("ResPath");
            // Outside debug mode, or without an ext ResPath, resources come from the persistent
            // "res" folder. Otherwise all three paths hang off the ResPath root, and GetPlatForm
            // names the resource folder.
            if (string.IsNullOrEmpty(testpath) ||
                !IsDebug) {
                _outsideResPath = Path.Combine(Application.persistentDataPath, "res");
            } else {
                _outsideResPath = testpath + "/" + GetPlatForm() + "/resoutput";
                LuaFilePath = testpath + "/luascript/luascript";
                ConfigPath = testpath + "/config/config";
            }
        }

        public static string GetPlatForm() {
            // Returns "android" on every platform.
            return "android";
        }

        static void InitLogLevel() {
            // An absent or empty LogLevel keeps 1; a present value must be an integer string.
            string logStr = GetAllCfg("LogLevel");
            if (string.IsNullOrEmpty(logStr)) {
                _logLv = 1;
                return;
            }
            _logLv = Convert.ToInt32(logStr);
        }

        static void InitResFromAb() {
            string resFromAb = GetExtCfg("ResFromAB");
            // An absent value or "true" means loading from asset bundles; any other value, such as
            // "false", turns it off. The Lua and config switches below follow the same rule.
            if (string.IsNullOrEmpty(resFromAb) || resFromAb == "true") {
                _isResFromAb = true;
            } else {
                _isResFromAb = false;
            }
        }

        static void InitLuaFromAb() {
            string luaFromAb = GetExtCfg("LuaFromAB");
            if (string.IsNullOrEmpty(luaFromAb) || luaFromAb == "true") {
                IsLuaFromAb = true;
            } else {
                IsLuaFromAb = false;
            }
        }

        static void InitCfgFromAb() {
            string cfgFromAb = GetExtCfg("CfgFromAB");
            if (string.IsNullOrEmpty(cfgFromAb) || cfgFromAb == "true") {
                IsCfgFromAb = true;
            } else {
                IsCfgFromAb = false;
            }
        }


        public static string GetAllCfg(string key) {
            // An empty shipped value counts as absent, so the ext value is used, e.g. shipped ""
            // and ext "12" yield "12". If both are absent the result is an empty string.
            string ret = GetSysCfg(key);
            if (string.IsNullOrEmpty(ret)) {
                return GetExtCfg(key);
            }
            return ret;
        }

        public static string GetSysCfg(string key) {
            // JsonData is cast to IDictionary to test for the key before indexing; the value's
            // ToString gives its text form.
            if (((IDictionary)_sysCfgJd).Contains(key)) {
                return _sysCfgJd[key].ToString();
            }
            return string.Empty;
        }

        public static string GetExtCfg(string key) {
            if (((IDictionary)_extCfgJd).Contains(key)) {
                return _extCfgJd[key].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 更新Res版本记录
        /// </summary>
        /// <param name="newVersion"></param>
        public static void SaveResVersion(string newVersion) {
            SaveExtCfg("ResVersion", newVersion);
            // Writes to disk immediately after recording the new version.
            SaveExtCfg();
        }

        public static void SaveNoticeCheck(int noticeState) {
            SaveExtCfg("ShowNoticeState", noticeState.ToString());
            DateTime today = DateTime.Today;
            // Packs today's local date as a yyyymmdd integer: the year times 10000, plus the month
            // times 100, plus the day.
            int date = today.Year * 10000 + today.Month * 100 + today.Day;
            SaveExtCfg("NoticeLimitTime", date.ToString());
            SaveExtCfg();
        }

        public static void SaveExtCfg(string key, string value) {
            _isNeedWriteCfg = true;
            // Only updates memory; nothing is persisted until the parameterless SaveExtCfg runs.
            _extCfgJd[key] = value;
        }

        public static void SaveExtCfg() {
            if (_isNeedWriteCfg) {
                string content = _extCfgJd.ToJson();
                // Overwrites the whole ext file with the current document.
                File.WriteAllText(ExtSyscfgPath, content);
                _isNeedWriteCfg = false;
            }
        }

        private static bool isIL2CPP = false;

        public static bool IsIL2CPP() {
            return isIL2CPP;
        }
    }
}
