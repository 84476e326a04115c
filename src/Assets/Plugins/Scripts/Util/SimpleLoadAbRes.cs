/*
 * Loads asset bundles asynchronously and hands their assets to a callback. Init stores the
 * coroutine host and the root directory in static fields, so it must run before LoadResource.
 * LoadResource starts AsyncLoad on that host. AsyncLoad resolves the path through GetResUrl, loads
 * every asset, releases the bundle and logs the elapsed milliseconds.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Assets.Plugins.Scripts.Comlib;
using UnityEngine;

namespace Assets.Plugins.Scripts.Util {

    class SimpleLoadAbRes : Single<SimpleLoadAbRes> {

        private static string _resRootDir = string.Empty;
        private static MonoBehaviour _mono = null;

        public SimpleLoadAbRes() {
            
        }

        public void Init(MonoBehaviour mono, string resRootDir) {
            _mono = mono;
            _resRootDir = resRootDir;
        }

        public void LoadResource(string abName,Action<UnityEngine.Object[]> callBack = null) {
            _mono.StartCoroutine(AsyncLoad(abName,callBack));
        }

        public IEnumerator AsyncLoad(string abName, Action<UnityEngine.Object[]> callBack) {
			Stopwatch sp = new Stopwatch();
			sp.Start();
            string abUrl = GetResUrl(abName);
            var abcr = AssetBundle.LoadFromFileAsync(abUrl);
            yield return abcr;
            UnityEngine.Object[] objs = null;
            if ((abcr != null) && (abcr.assetBundle != null)) {
                objs = abcr.assetBundle.LoadAllAssets();
                // Unload(false) frees the bundle itself but keeps the loaded objects alive for the
                // callback.
                abcr.assetBundle.Unload(false);
            }
            else {
                GLog.Error("可能不存在或者ab有问题 Load Ab failed:" + abUrl);
            }
			sp.Stop();
			GLog.Info(abName+"====== cost:"+sp.ElapsedMilliseconds);
            // On a failed load the callback still runs and receives null.
            if (callBack != null) {
                callBack.Invoke(objs);
            }
        }

        private static string GetRealAbName(string abName) {
            // Adds the extension unless it is already exactly ".ab", e.g. "Hero" becomes
            // "Hero.ab". The comparison is case-sensitive.
            if ((Path.GetExtension(abName) == ".ab")) {
                return abName;
            }
            return abName + ".ab";
        }

        public static string GetResUrl(string resName) {
            resName = GetRealAbName(resName);
            string resUrl = _resRootDir + "/" + resName.ToLower();
            // Prefers the file under the root directory. If that file is missing, it falls back to
            // a path built from Application.dataPath. The name is lowercased in both cases.
            if (!File.Exists(resUrl)) {
                resUrl = Application.dataPath + "!assets/" + resName.ToLower();
            }
            return resUrl;
        }

        public static byte[] TransAbToByte(UnityEngine.Object[] ls) {
            // Only the first object is used, and it must be a TextAsset; otherwise the error is
            // logged and null is returned.
            TextAsset ta = ls[0] as TextAsset;
            if (ta != null) {
                return ta.bytes;
            }
            GLog.Error("Tran ab to ByteArr fail");
            return null;
        }

    }
}
