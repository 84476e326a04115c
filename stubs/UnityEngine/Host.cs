// Stand-in for the Unity player's frame loop (the host, not rebuilt): Start before a behaviour's first
// Update, Update and OnGUI each frame, coroutines stepped each frame, and what they yield (WWW, bundle
// requests) done when its work is done. Exceptions are logged and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Where Resources.Load reads from; dataPath/Resources when not set.</summary>
        public static string resourcesPath { get; set; }

        public static void Frame()
        {
            foreach (var b in Behaviours())
            {
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
                Call(b, "Update");
            }
            foreach (var routine in routines.ToArray())
                if (!routine.Step()) routines.Remove(routine);
            foreach (var b in Behaviours()) Call(b, "OnGUI");
        }

        /// <summary>Runs frames until done() holds; false when timeoutMs passes first.</summary>
        public static bool RunUntil(Func<bool> done, int timeoutMs)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.ElapsedMilliseconds > timeoutMs) return false;
                Frame();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>Destroys every object of the scene and stops every coroutine.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.scene.ToArray()) Object.DestroyImmediate(go);
            routines.Clear();
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return GameObject.scene.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>().ToArray())
                .Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);
        }

        internal static void Call(MonoBehaviour b, string method)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try
            {
                m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (co.Step()) routines.Add(co);
            return co;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour _owner;
        readonly IEnumerator _routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        /// <summary>False once the routine has ended, failed or lost its owner.</summary>
        internal bool Step()
        {
            if (_owner == null) return false;
            var wait = _routine.Current as AsyncOperation;
            if (wait != null && !wait.isDone) return true;
            try
            {
                return _routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Task work;

        public bool isDone { get { return work.IsCompleted; } }
    }

    /// <summary>Fetches a URL (http or file) on a worker thread; text is empty when that fails.</summary>
    public class WWW : AsyncOperation
    {
        public WWW(string url)
        {
            work = Task.Run(() =>
            {
                try
                {
                    return new WebClient().DownloadData(url);
                }
                catch (WebException)
                {
                    return new byte[0];
                }
            });
        }

        public string text { get { return Encoding.UTF8.GetString(((Task<byte[]>)work).Result); } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    /// <summary>A bundle file here stands for one TextAsset holding the file's bytes.</summary>
    public class AssetBundle : Object
    {
        readonly byte[] _bytes;

        AssetBundle(byte[] bytes) { _bytes = bytes; }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest { work = Task.Run(() => File.Exists(path) ? new AssetBundle(File.ReadAllBytes(path)) : null) };
        }

        public Object[] LoadAllAssets() { return new Object[] { new TextAsset(_bytes) }; }

        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get { return ((Task<AssetBundle>)work).Result; } }
    }
}
