/*
 * Tests the asset-bundle loader, the effect components and the singleton base under the Host frame
 * loop. The bundle test writes a three-byte file named ui.ab but asks for "UI", so the loader is
 * expected to match that name to the file. It expects those same bytes back, then a null result
 * and a logged failure for a missing name. The effect test checks which calls a detach object
 * passes on to components under its link. The singleton test counts OnDestroy calls.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Plugins.Scripts.Util;
using UnityEngine;
using Xunit;

/// <summary>Asset bundles, the effect components and the singleton.</summary>
public class AssetEffectTests
{
    /// <summary>
    /// Records each call it receives as text so the test can compare their order and arguments; 3f
    /// prints as "3" through the float's default ToString.
    /// </summary>
    class EffectProbe : NcEffectBehaviour
    {
        public readonly List<string> Calls = new List<string>();

        public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime) { Calls.Add("speed " + fSpeedRate + " " + bRuntime); }

        public override void OnSetActiveRecursively(bool bActive) { Calls.Add("active " + bActive); }
    }

    class Counted : Single<Counted>
    {
        /// <summary>
        /// Static, so it counts across every Counted instance in the run; the test's expected 1
        /// assumes nothing else destroys a Counted first.
        /// </summary>
        public static int destroyed;

        public void OnDestroy() { destroyed++; }
    }

    [Fact]
    public void LoadResourceCallsBackWithTheBundleOrNull()
    {
        World.Fresh();
        string root = Path.Combine(Application.persistentDataPath, "res");
        Directory.CreateDirectory(root);
        File.WriteAllBytes(Path.Combine(root, "ui.ab"), new byte[] { 1, 2, 3 });
        SimpleLoadAbRes.Instance.Init(new GameObject("Loader").AddComponent<MonoBehaviour>(), root);

        Object[] got = null;
        bool done = false;
        // The bundle is read on a worker thread, so the callback only runs once frames step the
        // loader's coroutine, and the test waits for done.
        SimpleLoadAbRes.Instance.LoadResource("UI", objs => { got = objs; done = true; });
        World.Until(() => done);
        Assert.Equal(new byte[] { 1, 2, 3 }, SimpleLoadAbRes.TransAbToByte(got));

        done = false;
        SimpleLoadAbRes.Instance.LoadResource("missing.ab", objs => { got = objs; done = true; });
        World.Until(() => done);
        Assert.Null(got);
        Assert.True(World.Logged("Load Ab failed"));
    }

    [Fact]
    public void DetachObjectPassesRuntimeSpeedAndActivationToItsLink()
    {
        World.Fresh();
        var link = new GameObject("Link");
        var child = new GameObject("Child");
        child.transform.SetParent(link.transform);
        var probe = child.AddComponent<EffectProbe>();
        var detach = NcDetachObject.Create(new GameObject("Effect"), link);

        // Only the runtime speed change (bRuntime true) is expected to reach the probe; the call
        // with 2 and false leaves no record.
        detach.OnUpdateEffectSpeed(2f, false);
        detach.OnUpdateEffectSpeed(3f, true);
        detach.OnSetActiveRecursively(false);
        Assert.Equal(new[] { "speed 3 True", "active False" }, probe.Calls);
        Assert.False(link.activeSelf);
        // With a null link, deactivating is expected not to throw.
        NcDetachObject.Create(new GameObject("Unlinked"), null).OnSetActiveRecursively(false);

        var doomed = new GameObject("Doomed");
        doomed.AddComponent<NcDontActive>();
        // Adding NcDontActive is expected to destroy its object at once; == null uses Unity's
        // Object equality, which treats a destroyed object as null.
        Assert.True(doomed == null);
    }

    [Fact]
    public void DestroyInstanceCallsOnDestroyAndTheNextInstanceIsNew()
    {
        // Instance is created on first read; after DestroyInstance, OnDestroy has run once and the
        // next read gives a different object.
        var first = Counted.Instance;
        Counted.DestroyInstance();
        Assert.Equal(1, Counted.destroyed);
        Assert.NotSame(first, Counted.Instance);
    }
}
