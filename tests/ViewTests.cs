/*
 * Tests the loading screens and the alert by finding their objects by name after Show and reading
 * the widgets under them. ApkLoading is expected to move its bar toward the set progress over
 * frames, write the percent, and run its end callback when progress reaches one. SystemAlert shows
 * either a centre button or a sure and cancel pair, and runs the matching handler once.
 * LoadingView is checked to run frames without exceptions and to hide when its process reaches
 * 100.
 */
using System.Linq;
using Assets.Plugins.Scripts;
using Assets.Plugins.Scripts.LoadingView;
using Assets.Plugins.Scripts.Login;
using Assets.Plugins.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The loading screens and the alert, built from their prefabs under UIRoot.</summary>
public class ViewTests
{
    [Fact]
    public void ApkLoadingProgressesNeverBackwardsThenHidesAndEndsOnce()
    {
        World.Fresh();
        SystemConfig.Init(World.Config());
        int ended = 0;
        // The end callback shows the screen again with its own end callback.
        ApkLoading.Instance.Show(string.Empty, () => { ended++; ApkLoading.Instance.Show(string.Empty, () => ended += 10); });
        var screen = GameObject.Find("ApkLoading");
        var bar = World.Child<Slider>(screen, "ProBar");
        var percent = World.Child<Text>(screen, "Txt_ProcessNum");
        // Tex_Bg gets its texture from a .png resource, whose width Resources reads big-endian
        // from bytes 16 to 19 of the file.
        Assert.Equal(1334, World.Child<RawImage>(screen, "Tex_Bg").texture.width);

        ApkLoading.Instance.SetProgress(0.5f);
        // SetProgress is expected to move the bar over frames, not at once, so the test waits. The
        // percent text is the bar value times 100, rounded.
        World.Until(() => bar.value >= 0.5f);
        Assert.Equal(Mathf.RoundToInt(bar.value * 100) + "%", percent.text);
        float reached = bar.value;
        // A lower target must not pull the bar back: after 200 ms it still holds the value it had
        // reached.
        ApkLoading.Instance.SetProgress(0.2f);
        World.For(200);
        Assert.Equal(reached, bar.value);

        // SetProgressImmediate is expected to set the bar and the text without waiting for frames.
        ApkLoading.Instance.SetProgressImmediate(0.8f);
        Assert.Equal("80%", percent.text);
        ApkLoading.Instance.SetProgress(1f);
        // Reaching 1 runs the end callback once. That callback calls Show again, which keeps the
        // screen active and resets the text to 0%. Hide then runs the new end callback, so ended
        // is 1 + 10 = 11.
        World.Until(() => ended > 0);
        World.For(300);
        Assert.Equal(1, ended);
        Assert.True(screen.activeSelf);
        Assert.Equal("0%", percent.text);
        ApkLoading.Instance.Hide();
        Assert.Equal(11, ended);
    }

    [Fact]
    public void ApkLoadingLabelsAuditAndRebuildAfterDispose()
    {
        World.Fresh();
        SystemConfig.Init(World.Config("AppVersion", "3"));
        var loading = ApkLoading.Instance;
        loading.Show();
        var screen = GameObject.Find("ApkLoading");
        loading.SetClientVersion();
        loading.ShowCenterLabel("wait");
        loading.SetProgress(0.1f);
        // The version text is expected to be a fixed prefix followed by 0.3.1, built from
        // AppVersion 3.
        Assert.Equal("版本号 0.3.1", World.Child<Text>(screen, "Txt_Version").text);
        Assert.Equal("wait", World.Child<Text>(screen, "Txt_Center").text);
        Assert.True(World.Child(screen, "CenterLabel").activeSelf);
        Assert.True(World.Child(screen, "ProBar").activeSelf);
        Assert.Contains(World.Child<Text>(screen, "Txt_Tip").text, LoadingTipConst.tipArr);

        // On Android with AUDITING 1, the in-check state is expected to hide the bar, its
        // background and the tip. Later SetTipLabel and SetProgress calls leave the tip empty.
        Application.platform = RuntimePlatform.Android;
        Main.AUDITING = 1;
        loading.SetIncheckState();
        loading.SetTipLabel("tip");
        loading.SetProgress(0.5f);
        Assert.Equal(new[] { false, false, false }, new[] { "ProBar", "ImgProBg", "Txt_Tip" }.Select(n => World.Child(screen, n).activeSelf));
        Assert.Equal(string.Empty, World.Child<Text>(screen, "Txt_Tip").text);

        bool bgEnded = false;
        var tex = new Texture2D(2, 2);
        // UpdateLoadingBg sets the texture at once. Its callback is expected not to run when
        // Dispose destroys the screen first.
        loading.UpdateLoadingBg(tex, () => bgEnded = true);
        Assert.Same(tex, World.Child<RawImage>(screen, "Tex_Bg").texture);
        loading.Dispose();
        Assert.True(screen == null);
        Assert.False(bgEnded);
        // Show after Dispose is expected to build a fresh screen from the prefab, with the centre
        // label hidden again.
        loading.Show();
        Assert.NotNull(GameObject.Find("ApkLoading"));
        Assert.False(World.Child(GameObject.Find("ApkLoading"), "CenterLabel").activeSelf);
    }

    [Fact]
    public void SystemAlertShowsOneOrTwoButtonsWithGmUrl()
    {
        World.Fresh();
        string said = null;
        SystemAlert.Instance.Show("first", () => said = "sure");
        var alert = GameObject.Find("SystemAlert");
        // Show with one handler uses only the centre button, with a fixed label. Clicking it runs
        // the handler and hides the alert.
        Assert.Equal(new[] { false, false, true }, new[] { "Btn_Sure", "Btn_Cancel", "Btn_Center" }.Select(n => World.Child(alert, n).activeSelf));
        Assert.Equal("确定", World.Child<Text>(alert, "TxtCenter").text);
        World.Click(alert, "Btn_Center");
        Assert.Equal("sure", said);
        Assert.False(alert.activeSelf);

        SystemConfig.gmUrl = "http://gm";
        // With two handlers and two labels, the sure and cancel buttons show instead, and a set
        // gmUrl is added to the message after a newline.
        SystemAlert.Instance.Show("second", () => said = "sure", () => said = "cancel", "是", "否", false);
        Assert.Equal("second\nhttp://gm", World.Child<Text>(alert, "Txt_Center").text);
        Assert.Equal(new[] { true, true, false }, new[] { "Btn_Sure", "Btn_Cancel", "Btn_Center" }.Select(n => World.Child(alert, n).activeSelf));
        World.Click(alert, "Btn_Cancel");
        Assert.Equal("cancel", said);
    }

    [Fact]
    public void SystemAlertClickRunsItsHandlerOnceAndHideDropsHandlersUnlessKept()
    {
        World.Fresh();
        int sure = 0;
        SystemAlert.Instance.Show("msg", () => sure++);
        var alert = GameObject.Find("SystemAlert");
        World.Click(alert, "Btn_Center");
        // The second click finds the handler already used, so sure stays 1.
        World.Click(alert, "Btn_Center");
        Assert.Equal(1, sure);

        SystemAlert.Instance.Show("msg", () => sure++);
        // Hide(false) keeps the handler, so a later click still runs it, and sure becomes 2; plain
        // Hide below drops it.
        SystemAlert.Instance.Hide(false);
        World.Click(alert, "Btn_Center");
        Assert.Equal(2, sure);

        SystemAlert.Instance.Show("msg", () => sure++);
        SystemAlert.Instance.Hide();
        World.Click(alert, "Btn_Center");
        Assert.Equal(2, sure);

        // A handler that opens a new alert keeps that alert's handler.
        SystemAlert.Instance.Show("msg", () => SystemAlert.Instance.Show("next", () => sure += 10));
        // The handler's own Show leaves the alert active with the new handler, so the second click
        // adds 10: 2 + 10 = 12.
        World.Click(alert, "Btn_Center");
        Assert.True(alert.activeSelf);
        World.Click(alert, "Btn_Center");
        Assert.Equal(12, sure);
    }

    [Fact]
    public void LoadingViewDrawsThePercentEachFrameUntilHundred()
    {
        World.Fresh();
        LoadingView.Instance.Show();
        var view = GameObject.Find("LoadingView");
        Assert.Equal(0, LoadingView.Instance.currentProcess);
        LoadingView.Instance.SetProcess(40);
        // Two frames give the view's per-frame methods a chance to run. No exception may be
        // logged, and currentProcess stays 40.
        Host.Frame();
        Host.Frame();
        Assert.Empty(World.Exceptions);
        Assert.Equal(40, LoadingView.Instance.currentProcess);
        Assert.True(view.activeSelf);
        // SetProcess(100) is expected to hide the view at once, without another frame.
        LoadingView.Instance.SetProcess(100);
        Assert.False(view.activeSelf);
    }
}
