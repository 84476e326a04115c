/*
 * Builds signed query URLs for the game's web API from config values, and wraps WebHttp GET calls
 * with retries. Request arguments start from GetUrlBaseArgv, and callers add their own.
 * FormatGetUrl sorts the arguments, escapes them into the query, and appends a timestamp plus an
 * MD5 signature over the raw pairs. Success and final-error callbacks are passed to
 * Single<MainDriver>.Instance.Invoke rather than called directly. It also reads the local IP and
 * MAC addresses.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using UnityEngine;
using LitJson;
using Assets.Plugins.Scripts.Comlib;
using Assets.Plugins.Scripts.PlatForm;
using Assets.Plugins.Scripts.DownUpdate;

namespace Assets.Plugins.Scripts.Util {
    public class UrlUtil {
        public UrlUtil() {

        }

        public static void CheckAndroidAddChannelParam(Dictionary<string, string> dict) {
            string packTypeStr = SystemConfig.GetSysCfg("PackType");
            int packType = 0;
            if (!string.IsNullOrEmpty(packTypeStr)) {
                // A missing PackType counts as 0; a present value must be an integer.
                packType = int.Parse(packTypeStr);
            }
            string channel = PlatFormInfo.GetGameChannelId();
            // Only pack type 2 with a non-empty channel gets a prefix, e.g. channel "42" becomes
            // "sub_42"; otherwise the raw channel is used. Add throws if the dictionary already
            // has a channelID key.
            if (packType == 2 && !string.IsNullOrEmpty(channel)) {
                dict.Add("channelID", "sub_" + channel);
            } else {
                dict.Add("channelID", channel);
            }
        }

        /// <summary>
        /// 创建首次可以打开的更新地址
        /// </summary>
        /// <returns></returns>
        public static string GetUpdateUrl() {
            // Requires SystemConfig to be initialized. The Router value is the base to which the
            // fixed client_api path is appended.
            string updateUrl = SystemConfig.GetSysCfg("Router");
            Dictionary<string, string> urlArgvPairLs = GetUrlBaseArgv();
            string apkVersion = SystemConfig.AppVersion.ToString();
            string resVersion = SystemConfig.ResVersion.ToString();
            urlArgvPairLs.Add("apkVersion", apkVersion);
            urlArgvPairLs.Add("resVersion", resVersion);
            CheckAndroidAddChannelParam(urlArgvPairLs);
            return FormatGetUrl(updateUrl + "/client_api/GetAgentConfig.php", urlArgvPairLs);
        }

        /// <summary>
        /// 构建请求基础参数
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetUrlBaseArgv() {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            // Agent and platform names may come from either config source, while the game name and
            // oid come only from the shipped config. Missing values become empty strings.
            string agentName = SystemConfig.GetAllCfg("AgentName");
            string pfName = SystemConfig.GetAllCfg("PfName");
            string gameName = SystemConfig.GetSysCfg("GameNameEn");
            string oid = SystemConfig.GetSysCfg("OID");

            ret["agentName"] = agentName;
            ret["pfName"] = pfName;
            ret["gameName"] = gameName;
            ret["deviceID"] = SystemConfig.deviceId;
            ret["oid"] = oid;
            return ret;
        }
        /// <summary>
		/// 构建请求基础参数(没有deviceID)
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetUrlBaseArgvSpec() {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            string agentName = SystemConfig.GetAllCfg("AgentName");
            string pfName = SystemConfig.GetAllCfg("PfName");
            string gameName = SystemConfig.GetSysCfg("GameNameEn");

            ret["agentName"] = agentName;
            ret["pfName"] = pfName;
            ret["gameName"] = gameName;
            return ret;
        }

        public static void AsynGet(string url, Action<JsonData> action, Action error = null) {
            // tryTime is captured by both lambdas, so it counts failures across every attempt of
            // this one request.
            int tryTime = 0;
            Action<JsonData> callBack = (json) => {
                Single<MainDriver>.Instance.Invoke(() => { action(json); });
            };
            Action errorAction = null;
            // errorAction is declared first so the lambda can pass itself as the error handler of
            // the retry. The first and second failures each retry, and the third calls error, so
            // at most three requests are made.
            errorAction = () => {
                tryTime += 1;
                if (tryTime < 3) {
                    WebHttp.AsynHttpGet(url, callBack, errorAction);
                } else {
                    if (error != null) {
                        Single<MainDriver>.Instance.Invoke(error);
                    }
                }
            };
            WebHttp.AsynHttpGet(url, callBack, errorAction);
        }

        public static void AsynGetString(string url, Action<string> action, Action error = null) {
            int tryTime = 0;
            Action<string> callBack = (str) => {
                Single<MainDriver>.Instance.Invoke(() => { action(str); });
            };
            Action errorAction = null;
            errorAction = () => {
                tryTime += 1;
                if (tryTime < 3) {
                    WebHttp.AsynHttpGetString(url, callBack, errorAction);
                } else {
                    if (error != null) {
                        Single<MainDriver>.Instance.Invoke(error);
                    }
                }
            };
            WebHttp.AsynHttpGetString(url, callBack, errorAction);
        }

        public static string FormatGetUrl(string url, Dictionary<string, string> argvLs) {
            string time = TimeUtil.TimeStamp();
            // The signing text starts with a fixed prefix and the timestamp; each argument then
            // adds "#key|value".
            string md5Str = "Router:CLIENT_API:YOUR_CLIENT_API_KEY#" + time;

            string httpStr = url + "?";
            List<string> keyLs = FileUtils.ToList<string>(argvLs.Keys);
            // Keys are sorted so the query and the signature follow a fixed order, whatever the
            // dictionary order. For example, {b=2, a=1} gives "?a=1&b=2" and signing text ending
            // in "#a|1#b|2".
            keyLs.Sort();
            for (int i = 0; i < keyLs.Count; i++) {
                string key = keyLs[i];
                string value = argvLs[key];
                if (i == 0) {
                    // The query gets escaped pairs, while the signature uses the raw key and
                    // value.
                    httpStr = httpStr + WWW.EscapeURL(key) + "=" + WWW.EscapeURL(value);
                } else {
                    httpStr = httpStr + "&" + WWW.EscapeURL(key) + "=" + WWW.EscapeURL(value);
                }
                md5Str = md5Str + "#" + key + "|" + value;
            }

            md5Str = Md5Util.CreateMd5(md5Str);
            // time and md5 are appended after the sorted pairs. With no arguments the URL reads
            // "url?&time=...&md5=...".
            httpStr = httpStr + "&time=" + time + "&md5=" + md5Str;
            GLog.Info("=======build http str : " + httpStr);
            return httpStr;
        }

        /// <summary>
        /// 获取本机IP
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIp() {
            string HostName = Dns.GetHostName(); //得到主机名
            IPHostEntry IpEntry = Dns.GetHostEntry(HostName);
            // Returns the last address that the DNS lookup lists for the host name.
            return IpEntry.AddressList[IpEntry.AddressList.Length - 1] + "";
        }

        /// <summary>
        /// 获取Mac地址
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress() {
            string strMac = string.Empty;
            NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in nis) {
                // Only the first interface is read because the loop breaks at once. With no
                // interfaces the result stays empty.
                strMac = ni.GetPhysicalAddress() + "";
                break;
            }
            return strMac;
        }
    }
}
