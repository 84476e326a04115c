using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Plugins.Scripts;
using Assets.Plugins.Scripts.DownUpdate;
using Assets.Plugins.Scripts.LoadingView;
using Assets.Plugins.Scripts.Login;
using Assets.Plugins.Scripts.Util;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test's own world under the stand-in host: a new temp folder holding dataPath (with its
/// syscfg.json) and persistentDataPath, Resources read from src/Assets/Resources, and UIRoot as Main
/// makes it. The log is kept for the test to read.
/// </summary>
static class World
{
    public static readonly string Repo = FindRepo();
    public static readonly List<string> Log = new List<string>();
    public static readonly List<string> Exceptions = new List<string>();

    static World()
    {
        Application.logMessageReceived += (condition, stack, type) =>
        {
            lock (Log)
            {
                Log.Add(condition);
                if (type == LogType.Exception) Exceptions.Add(condition + "\n" + stack);
            }
        };
    }

    static string FindRepo()
    {
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "src", "Assets"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }

    public static void Fresh()
    {
        Host.Reset();
        Single<ApkLoading>.DestroyInstance();
        Single<SystemAlert>.DestroyInstance();
        Single<LoadingView>.DestroyInstance();
        Single<HttpToServer>.DestroyInstance();
        var root = Path.Combine(Path.GetTempPath(), "client-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Assets", "StreamingAssets"));
        Directory.CreateDirectory(Path.Combine(root, "persistent"));
        Application.dataPath = Path.Combine(root, "Assets");
        Application.persistentDataPath = Path.Combine(root, "persistent");
        Application.platform = RuntimePlatform.LinuxPlayer;
        Host.resourcesPath = Path.Combine(Repo, "src", "Assets", "Resources");
        Main.AUDITING = 0;
        SystemConfig.gmUrl = string.Empty;
        lock (Log)
        {
            Log.Clear();
            Exceptions.Clear();
        }
        var uiRoot = new GameObject("UIRoot", typeof(RectTransform), typeof(CanvasScaler));
        uiRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        Main.uiRoot = uiRoot;
    }

    /// <summary>Writes syscfg.json: the shipped one with these keys and values changed. Gives its text.</summary>
    public static string Config(params string[] pairs)
    {
        var cfg = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Repo, "src", "Assets", "StreamingAssets", "syscfg.json")));
        for (int i = 0; i < pairs.Length; i += 2) cfg[pairs[i]] = pairs[i + 1];
        File.WriteAllText(SystemConfig.SyscfgPath, cfg.ToJson());
        return cfg.ToJson();
    }

    public static bool Logged(string text)
    {
        lock (Log) return Log.Any(l => l.Contains(text));
    }

    /// <summary>Runs frames doing what Main.Update does, until done() holds or 15 s pass.</summary>
    public static void Until(Func<bool> done)
    {
        Assert.True(Host.RunUntil(() =>
        {
            MainDriver.Instance.Loop();
            EventQueue.Tick();
            return done();
        }, 15000));
    }

    /// <summary>Runs such frames for ms milliseconds.</summary>
    public static void For(int ms)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        Until(() => clock.ElapsedMilliseconds >= ms);
    }

    public static GameObject Child(GameObject root, string name) { return root.transform.GetChildObjByName(name); }

    public static T Child<T>(GameObject root, string name) where T : Component
    {
        return root.transform.GetChildComponent(name, typeof(T).Name) as T;
    }

    public static void Click(GameObject root, string button) { Child<Button>(root, button).onClick.Invoke(); }
}

/// <summary>
/// An HTTP server of the test's own on 127.0.0.1 and a free port. answer gives the body for a request,
/// null for a 500. Each request's path and decoded query is kept in order. Dispose stops it.
/// </summary>
sealed class LocalServer : IDisposable
{
    readonly HttpListener _listener = new HttpListener();
    readonly List<string> _requests = new List<string>();
    public readonly string Root = "http://127.0.0.1:" + FreePort();

    public LocalServer(Func<HttpListenerRequest, string> answer)
    {
        _listener.Prefixes.Add(Root + "/");
        _listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); } catch (Exception) { return; }
                lock (_requests) _requests.Add(WebUtility.UrlDecode(context.Request.Url.PathAndQuery));
                string body = answer(context.Request);
                if (body == null) context.Response.StatusCode = 500;
                else
                {
                    var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    public string[] Requests { get { lock (_requests) return _requests.ToArray(); } }

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Dispose() { _listener.Close(); }
}
