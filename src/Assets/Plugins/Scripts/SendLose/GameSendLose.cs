/*
 * Builds step-report and device-info URLs and queues them on HttpToServer, which sends them in
 * order on its background thread. SendLose reports only codes found in the table set by
 * SetSendLoseDic and adds that code's description. SendDeviceLog adds Main's device fields. Both
 * start from UrlUtil's base arguments and pass through Send, which puts them under the Router
 * syscfg address.
 */
using System.Collections.Generic;
using Assets.Plugins.Scripts.Comlib;
using Assets.Plugins.Scripts.DownUpdate;
using Assets.Plugins.Scripts.Util;

namespace Assets.Plugins.Scripts.SendLose {
    /// <summary>
    /// Step reports to the router server (syscfg Router), sent in order by HttpToServer.
    /// </summary>
    public class GameSendLose {
        /// <summary>
        /// Starts empty, so every code is logged and dropped until SetSendLoseDic runs.
        /// </summary>
        private static Dictionary<string, string> _sendLoseDic = new Dictionary<string, string>();

        public static void SetSendLoseDic(Dictionary<string, string> dic) {
            // The reference is kept, not copied, so later edits to the caller's dictionary change
            // which codes are sent.
            _sendLoseDic = dic;
        }

        /// <summary>
        /// A code that is not in the table is logged and not sent.
        /// </summary>
        public static void SendLose(string code) {
            string desc;
            if (!_sendLoseDic.TryGetValue(code, out desc)) {
                GLog.Warning("lose code not in the table, not sent:" + code);
                return;
            }
            Dictionary<string, string> argv = UrlUtil.GetUrlBaseArgv();
            argv["code"] = code;
            argv["desc"] = desc;
            Send("/client_api/SendLose.php", argv);
        }

        /// <summary>
        /// 设备信息统计
        /// </summary>
        public static void SendDeviceLog(string type) {
            Dictionary<string, string> argv = UrlUtil.GetUrlBaseArgv();
            argv["type"] = type;
            argv["deviceName"] = Main.deviceName;
            argv["operatingSystem"] = Main.operatingSystem;
            argv["systemMemorySize"] = Main.systemMemorySize.ToString();
            argv["resolution"] = Main.resolution;
            Send("/client_api/SendDeviceLog.php", argv);
        }

        private static void Send(string path, Dictionary<string, string> argv) {
            HttpToServer.Instance.Send(UrlUtil.FormatGetUrl(SystemConfig.GetSysCfg("Router") + path, argv));
        }
    }
}
