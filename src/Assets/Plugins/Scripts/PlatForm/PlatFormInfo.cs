using Assets.Plugins.Scripts.Util;
using UnityEngine;

namespace Assets.Plugins.Scripts.PlatForm {
    public class PlatFormInfo {
        /// <summary>
        /// 本机网络信息
        /// </summary>
        public static void IniPlatInfo() {
            SystemConfig.macAddress = UrlUtil.GetMacAddress();
            SystemConfig.ipAddress = UrlUtil.GetLocalIp();
            Main.clientIp = SystemConfig.ipAddress;
        }

        public static string GetGameChannelId() {
            return Main.GetAgentId().ToString();
        }

        /// <summary>
        /// On Android the image comes from the app's Java side. That side belongs to the device build,
        /// which is not part of this project, so no image is found on any platform.
        /// </summary>
        public static Texture2D GetJavaTexture2D(string name, int width, int height) {
            return null;
        }
    }
}
