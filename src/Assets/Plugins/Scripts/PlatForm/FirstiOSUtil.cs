using Assets.Plugins.Scripts.Util;
using UnityEngine;

namespace Assets.Plugins.Scripts.PlatForm {
    public class FirstiOSUtil {
        /// <summary>
        /// On iOS the idfa comes from the device. The device build is not part of this project, so
        /// there is none to read and idfa stays empty.
        /// </summary>
        public static void Init() {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SystemConfig.idfa = string.Empty;
            }
        }
    }
}
