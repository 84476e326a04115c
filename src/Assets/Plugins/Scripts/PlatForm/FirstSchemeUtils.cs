using System;
using Assets.Plugins.Scripts.Util;
using UnityEngine;

namespace Assets.Plugins.Scripts.PlatForm {
    public class FirstSchemeUtils {
        /// <summary>
        /// The query pairs of the URL the app was opened with go into the ext config.
        /// </summary>
        public static void InitScheme(MonoBehaviour mono) {
            string url = Application.absoluteURL;
            int start = url.IndexOf('?');
            if (start < 0) {
                return;
            }
            foreach (string pair in url.Substring(start + 1).Split('&')) {
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2) {
                    SystemConfig.SaveExtCfg(Uri.UnescapeDataString(kv[0]), Uri.UnescapeDataString(kv[1]));
                }
            }
        }
    }
}
