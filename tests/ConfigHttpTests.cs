/*
 * Tests SystemConfig, WebHttp, UrlUtil, Md5Util, TimeUtil and the report senders against
 * LocalServer instances that answer by path through Answer. Config tests write a syscfg through
 * World.Config, call SystemConfig.Init, save extended values, then call Init again to see what
 * survives and which source wins. HTTP tests check the shape of each result: JSON or null, text or
 * empty, true or false, or the result callback against the error callback. The last tests check
 * the signed update URL, and that reports wait until HttpToServer starts and then arrive in order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Assets.Plugins.Scripts;
using Assets.Plugins.Scripts.DownUpdate;
using Assets.Plugins.Scripts.SendLose;
using Assets.Plugins.Scripts.Util;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Config, HTTP, signed URLs and reports, against servers of the tests' own on 127.0.0.1.</summary>
public class ConfigHttpTests
{
    /// <summary>
    /// Maps a request path to the body to send, and gives null for any other path, such as /fail;
    /// the tests expect the client to treat those requests as failed.
    /// </summary>
    static string Answer(HttpListenerRequest request)
    {
        switch (request.Url.AbsolutePath)
        {
            case "/json": return "{\"a\":1}";
            case "/empty": return string.Empty;
            case "/bad": return "{bad";
            // Sends the posted body back so the post tests can check what was sent, including
            // non-ASCII text.
            case "/echo": return new StreamReader(request.InputStream).ReadToEnd();
            default: return null;
        }
    }

    [Fact]
    public void ExtConfigIsReadAgainByTheNextInitAndSysConfigComesFirst()
    {
        World.Fresh();
        string cfg = World.Config("ResVersion", "3");
        SystemConfig.Init(cfg);
        SystemConfig.Account = "player";
        SystemConfig.SaveExtCfg("AgentName", "ext agent");
        SystemConfig.SaveExtCfg("ServerID", "7");
        SystemConfig.SaveNoticeCheck(1);
        SystemConfig.SaveResVersion("5");

        // The second Init is expected to reload what the saves above wrote to the ext config, so
        // Account, ServerID, the notice state and ResVersion come back from it.
        SystemConfig.Init(cfg);
        Assert.Equal("player", SystemConfig.Account);
        Assert.Equal("1", SystemConfig.GetExtCfg("ShowNoticeState"));
        // AgentName was also saved to the ext config, but GetAllCfg is expected to give the syscfg
        // value, so syscfg wins for a key it holds.
        Assert.Equal("standalone", SystemConfig.GetAllCfg("AgentName"));
        Assert.Equal("7", SystemConfig.ServerID);
        Assert.Equal(5, SystemConfig.ResVersion);
        // The larger ResVersion is expected to win: the saved 5 beat syscfg's 3 above, and a saved
        // 2 loses to 3 here.
        SystemConfig.SaveResVersion("2");
        Assert.Equal(3, SystemConfig.ResVersion);
    }

    [Fact]
    public void BrokenExtConfigIsDeletedAndFirstInstallIsFlaggedOncePerAgentAndPf()
    {
        World.Fresh();
        string cfg = World.Config();
        SystemConfig.Init(cfg);
        // IsFirstInstall is expected to be true on the first Init for an agent and PfNum, false on
        // the next Init, and true again once PfNum changes to 2.
        Assert.True(SystemConfig.IsFirstInstall);
        SystemConfig.Init(cfg);
        Assert.False(SystemConfig.IsFirstInstall);
        SystemConfig.Init(World.Config("PfNum", "2"));
        Assert.True(SystemConfig.IsFirstInstall);

        // An ext config that is not valid JSON is expected to be deleted by Init, which then
        // starts with an empty Account.
        File.WriteAllText(SystemConfig.ExtSyscfgPath, "{broken");
        SystemConfig.Init(cfg);
        Assert.False(File.Exists(SystemConfig.ExtSyscfgPath));
        Assert.Equal(string.Empty, SystemConfig.Account);
    }

    [Fact]
    public void ExtResPathMovesTheResourcesOnlyInDebugMode()
    {
        World.Fresh();
        // ResPath from the ext config is ignored unless syscfg has DebugMode true; then the
        // resource path becomes ResPath plus android/resoutput.
        File.WriteAllText(SystemConfig.ExtSyscfgPath, "{\"ResPath\":\"/dev/res\"}");
        SystemConfig.Init(World.Config());
        Assert.Equal(Path.Combine(Application.persistentDataPath, "res"), SystemConfig.OutsideResPath);
        SystemConfig.Init(World.Config("DebugMode", "true"));
        Assert.Equal("/dev/res/android/resoutput", SystemConfig.OutsideResPath);
    }

    [Fact]
    public void HttpGetGivesJsonOrNullOnEmptyFailedOrBadAnswers()
    {
        using (var server = new LocalServer(Answer))
        {
            // HttpGet gives null for /empty, /bad and /fail alike. HttpGetString gives empty text
            // for a failed request instead.
            Assert.Equal(1, (int)WebHttp.HttpGet(server.Root + "/json")["a"]);
            Assert.Equal("{\"a\":1}", WebHttp.HttpGetString(server.Root + "/json"));
            Assert.Null(WebHttp.HttpGet(server.Root + "/empty"));
            Assert.Null(WebHttp.HttpGet(server.Root + "/bad"));
            Assert.Null(WebHttp.HttpGet(server.Root + "/fail"));
            Assert.Equal(string.Empty, WebHttp.HttpGetString(server.Root + "/fail"));
        }
    }

    [Fact]
    public void AsyncGetsCallTheResultOrTheError()
    {
        using (var server = new LocalServer(Answer))
        {
            // The callbacks may run on other threads, so results go through a blocking collection,
            // and each next() waits up to 15 seconds for one.
            var got = new BlockingCollection<string>();
            Action error = () => got.Add("error");
            Func<string> next = () =>
            {
                string result;
                Assert.True(got.TryTake(out result, 15000));
                return result;
            };
            WebHttp.AsynHttpGet(server.Root + "/json", json => got.Add("json " + json["a"]), error);
            Assert.Equal("json 1", next());
            // An answer that does not parse as JSON goes to the error callback, never to the JSON
            // callback.
            WebHttp.AsynHttpGet(server.Root + "/bad", json => got.Add("json"), error);
            Assert.Equal("error", next());
            WebHttp.AsynHttpGetString(server.Root + "/json", text => got.Add(text), error);
            Assert.Equal("{\"a\":1}", next());
            WebHttp.AsynHttpGetString(server.Root + "/fail", text => got.Add("text " + text), error);
            Assert.Equal("error", next());
            WebHttp.AsynHttpGetWin(server.Root + "/json", json => got.Add("json " + json["a"]), error);
            Assert.Equal("json 1", next());
            WebHttp.AsynHttpGetWin(server.Root + "/fail", json => got.Add("json"), error);
            Assert.Equal("error", next());
        }
    }

    [Fact]
    public void PostIsTrueOnlyWhenAnsweredAndReturnsTheBody()
    {
        using (var server = new LocalServer(Answer))
        {
            // HttpPost is expected to be true only when the server answers; the non-ASCII
            // character checks that the body keeps its encoding through the echo.
            Assert.True(WebHttp.HttpPost(server.Root + "/echo", "{\"a\":\"中\"}"));
            Assert.False(WebHttp.HttpPost(server.Root + "/fail", "{}"));
            // HttpPostReturn is expected to give the server's body, here the echoed form text, and
            // empty text on failure.
            Assert.Equal("a=中", WebHttp.HttpPostReturn(server.Root + "/echo", "a=中", false));
            Assert.Equal(string.Empty, WebHttp.HttpPostReturn(server.Root + "/fail", "a=1", false));
        }
    }

    [Fact]
    public void UpdateUrlIsSortedEscapedAndSigned()
    {
        World.Fresh();
        // A pfName with a space and an & tests the escaping. The URL is expected to carry a+b%26c,
        // while the signed string uses the raw value.
        SystemConfig.Init(World.Config("PfName", "a b&c"));
        string url = UrlUtil.GetUpdateUrl();
        // The parameters are expected in name order, with time and md5 last. The two groups
        // capture the time stamp and the 32-character signature.
        var match = Regex.Match(url, "^http://127.0.0.1:8090/client_api/GetAgentConfig.php\\?agentName=standalone&apkVersion=1&channelID=1" +
            "&deviceID=[^&]+&gameName=game&oid=1&pfName=a\\+b%26c&resVersion=1&time=(\\d+)&md5=(\\w{32})$");
        Assert.True(match.Success, url);
        // The signature is the MD5 of a '#'-joined string: a fixed prefix, the captured time, then
        // each parameter as name|value in the same order, unescaped.
        string signed = "Router:CLIENT_API:YOUR_CLIENT_API_KEY#" + match.Groups[1] + "#agentName|standalone#apkVersion|1#channelID|1#deviceID|" +
            SystemConfig.deviceId + "#gameName|game#oid|1#pfName|a b&c#resVersion|1";
        Assert.Equal(Md5Util.CreateMd5(signed), match.Groups[2].Value);

        // PackType 2 is expected to prefix channelID with sub_, giving sub_1.
        SystemConfig.Init(World.Config("PackType", "2"));
        var argv = new Dictionary<string, string>();
        UrlUtil.CheckAndroidAddChannelParam(argv);
        Assert.Equal("sub_1", argv["channelID"]);
        Assert.True(IPAddress.TryParse(UrlUtil.GetLocalIp(), out IPAddress ip));
        Assert.NotNull(UrlUtil.GetMacAddress());
    }

    [Fact]
    public void AsynGetDeliversOnMainDriverLoopAndGivesUpAfterThreeTries()
    {
        using (var server = new LocalServer(Answer))
        {
            World.Fresh();
            JsonData got = null;
            // The request is expected to go out at once while the callback waits for frames. After
            // one request and a 200 ms pause, got is still null until World.Until runs the loop.
            UrlUtil.AsynGet(server.Root + "/json", json => got = json);
            Assert.True(SpinWait.SpinUntil(() => server.Requests.Length == 1, 10000));
            Thread.Sleep(200);
            Assert.Null(got);
            World.Until(() => got != null);

            bool failed = false;
            // A path the server does not answer is expected to be tried three times before the
            // error callback runs.
            UrlUtil.AsynGetString(server.Root + "/fail", text => { }, () => failed = true);
            World.Until(() => failed);
            Assert.Equal(3, server.Requests.Count(r => r == "/fail"));
        }
    }

    [Fact]
    public void Md5AndTimeStamps()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "abc");
        // All three routes are expected to give the same lower-case hex digest of "abc": from the
        // string, from a file holding it, and from the digest bytes through FormatMd5. A missing
        // file gives null.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Util.CreateMd5("abc"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Util.BuildFileMd5(file));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Util.FormatMd5(Md5Util.CreateMd5(Encoding.UTF8.GetBytes("abc"))));
        Assert.Null(Md5Util.BuildFileMd5(file + ".missing"));

        // The stamp is Unix time, whatever the local time zone.
        long expected = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Assert.InRange(long.Parse(TimeUtil.TimeStamp()), expected - 2, expected + 2);
        // 86400 seconds is one day after the Unix epoch; ConvertToDateTime is expected to return
        // that instant in local time.
        Assert.Equal(TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 2)), TimeUtil.ConvertToDateTime("86400"));
    }

    [Fact]
    public void ReportsWaitForStartThenReachTheServerInOrder()
    {
        using (var server = new LocalServer(Answer))
        {
            World.Fresh();
            SystemConfig.Init(World.Config("Router", server.Root));
            // Reports made before HttpToServer starts are expected to wait: 200 ms later the
            // server has still seen none.
            LoseCodeFirstConst.InitLoseConst();
            GameSendLose.SetSendLoseDic(LoseCodeFirstConst.loseConstDic);
            GameSendLose.SendDeviceLog("1");
            GameSendLose.SendLose("10101");
            GameSendLose.SendLose("99999");
            // An action that throws inside DoFunc is expected to report 10102 and 10104 but not
            // 10103. Together with 99999 being dropped, that makes four requests in all.
            FunctionUtil.DoFunc(() => { throw new InvalidOperationException("step failed"); }, "10102", "10103", "10104");
            Thread.Sleep(200);
            Assert.Empty(server.Requests);

            HttpToServer.Instance.Start();
            // After the four reports arrive, the extra 200 ms checks that no fifth report follows.
            Assert.True(SpinWait.SpinUntil(() => server.Requests.Length == 4, 10000));
            Thread.Sleep(200);
            var reports = server.Requests;
            Assert.Equal(4, reports.Length);
            Assert.StartsWith("/client_api/SendDeviceLog.php?", reports[0]);
            Assert.Contains("&type=1&", reports[0]);
            Assert.Equal(new[] { "10101", "10102", "10104" }, reports.Skip(1).Select(r => Regex.Match(r, "^/client_api/SendLose.php\\?.*code=(\\d+)").Groups[1].Value));
            // The first SendLose report is expected to carry the description for 10101 from the
            // dictionary built by InitLoseConst.
            Assert.Contains("desc=资源打补丁提示", reports[1]);
        }
    }
}
