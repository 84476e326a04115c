/*
 * Adds Main to a GameObject and runs the whole start-up through Host.RunUntil, with a LocalServer
 * as the router, or a port with no server behind it. The first test copies the test assembly into
 * the resources folder as assembly-csharp.ab, so a bundle of that name exists. It expects TorviDor
 * on the object, the gmUrl from the config answer and the report codes in order. The second test
 * starts with older saved resources and an unreachable router, and checks the cleanup and the
 * alert that retries.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Plugins.Scripts;
using Assets.Plugins.Scripts.Util;
using UnityEngine;
using Xunit;

/// <summary>The start job: Main under the stand-in frame loop, from syscfg.json to TorviDor.</summary>
public class StartTests
{
    static GameObject StartMain()
    {
        var main = new GameObject("Main");
        main.AddComponent<Main>();
        return main;
    }

    [Fact]
    public void StartReachesTorviDorAndReportsEachStepInOrder()
    {
        // Only GetAgentConfig.php gets a real answer, with auditing 0 and a gmUrl; every report
        // gets an empty JSON object.
        using (var router = new LocalServer(r => r.Url.AbsolutePath.EndsWith("GetAgentConfig.php") ? "{\"auditing\":0,\"gmUrl\":\"gm\"}" : "{}"))
        {
            World.Fresh();
            World.Config("Router", router.Root);
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "res"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly-CSharp.dll"), Path.Combine(Application.persistentDataPath, "res", "assembly-csharp.ab"));

            var main = StartMain();

            Assert.True(Host.RunUntil(() => World.Logged("TorviDor started"), 20000));
            Assert.NotNull(main.GetComponent("TorviDor"));
            Assert.Equal("gm", SystemConfig.gmUrl);
            // Each report becomes "device <type>" or its lose code, and the config request is left
            // out, so the order of steps can be compared.
            Func<string[]> reports = () => router.Requests.Where(r => !r.Contains("GetAgentConfig"))
                .Select(r => r.Contains("SendDeviceLog") ? "device " + Regex.Match(r, "type=(\\d+)").Groups[1] : Regex.Match(r, "code=(\\d+)").Groups[1].Value).ToArray();
            Assert.True(Host.RunUntil(() => reports().Length >= 6, 10000));
            Assert.Equal(new[] { "device 1", "10101", "10102", "10103", "10201", "10407" }, reports());
            Assert.Empty(World.Exceptions);
        }
    }

    [Theory]
    [InlineData("1")]
    [InlineData("0")]
    public void WithoutRouterOldResourcesGoAndTheAlertRetries(string appType)
    {
        World.Fresh();
        // Nothing listens on the FreePort port, so every router request fails. The syscfg
        // ResVersion 2 is newer than the 1 saved in extcfg.json.
        World.Config("Router", "http://127.0.0.1:" + LocalServer.FreePort(), "ResVersion", "2", "AppType", appType);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "extcfg.json"), "{\"ResVersion\":\"1\"}");
        string res = Path.Combine(Application.persistentDataPath, "res");
        Directory.CreateDirectory(Path.Combine(res, "config"));
        Directory.CreateDirectory(Path.Combine(res, "other"));
        File.WriteAllText(Path.Combine(res, "resoutput.ab"), string.Empty);

        var main = StartMain();

        Assert.True(Host.RunUntil(() => GameObject.Find("SystemAlert") != null, 20000));
        // The newer ResVersion is expected to remove resoutput.ab and the config folder before the
        // alert appears.
        Assert.False(File.Exists(Path.Combine(res, "resoutput.ab")));
        Assert.False(Directory.Exists(Path.Combine(res, "config")));
        // AppType 1 removes the whole resource folder, any other only the old resources in it.
        Assert.Equal(appType != "1", Directory.Exists(Path.Combine(res, "other")));

        var alert = GameObject.Find("SystemAlert");
        // Clicking the centre button hides the alert at once. The start is expected to try again
        // and show a new alert, and never reach TorviDor.
        World.Click(alert, "Btn_Center");
        Assert.Null(GameObject.Find("SystemAlert"));
        Assert.True(Host.RunUntil(() => GameObject.Find("SystemAlert") != null, 20000));
        Assert.Null(main.GetComponent("TorviDor"));
    }
}
