// One test a job (../shared/JOBS.md), then the rules they rest on, driven by the example's host.
using System;
using System.Collections.Generic;
using System.Linq;
using SupportLibrary;
using SupportLibrary.Physics;
using UnityEngine;
using UnityEngine.XR;
using Varwin;
using Varwin.PlatformAdapter;
using Xunit;
using static Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share static state (ProjectData, InputAdapter.Instance, connected devices, running
/// behaviours), so parallel runs are disabled and each test sets the globals it relies on.
/// </summary>
public class JobTests
{
    [Fact]
    public void J1_CollisionsOnlyInDesktopEditor()
    {
        (ProjectData.GameMode, ProjectData.PlatformMode) = (GameMode.Edit, PlatformMode.Desktop);
        var body = Object();
        var child = Object(body.transform).AddComponent<Rigidbody>();
        var detection = body.AddComponent<EditorOnlyCollisionDetection>();
        Assert.True(child.detectCollisions);
        ProjectData.GameMode = GameMode.View;
        detection.OnSwitchMode(GameMode.View, GameMode.Edit);
        Assert.False(child.detectCollisions);
        ProjectData.GameMode = GameMode.Edit;
        detection.OnSwitchMode(GameMode.Edit, GameMode.View);
        Assert.True(child.detectCollisions);
    }

    [Fact]
    public void J2_WheelTurnedByGrabbingHand()
    {
        var events = new List<string>();
        var wheel = Wheel(2, events);
        var hand = Grab(wheel);
        // The value is the angle over 2 × 360. 45/720 = 0.0625 prints as "0.063", and 90/720 =
        // 0.125.
        Swing(hand, 45, 90);
        Assert.Equal(90, wheel.CurrentWheelAngle, 2);
        Assert.Equal(new[] { "0.063", "0.125" }, events);
        Assert.Equal(90, Degrees(wheel.ValveWheelVisual.rotation));
        // The kernel moves 0.01 along y per full turn, so 90 degrees gives 0.0025. J3 and the free
        // wheel give 0.0125 and -0.00083 by the same rate.
        Assert.Equal(0.0025f, wheel.WheelKernel.localPosition.y, 5);
        wheel.OnGrabEnd();
        // After release, the hand moving on to 180 must leave the wheel at 90 degrees, with the
        // wheel's own transform turned to match.
        Swing(hand, 180);
        Assert.Equal(90, wheel.CurrentWheelAngle, 2);
        Assert.Equal(90, Degrees(wheel.transform.rotation));
    }

    [Fact]
    public void WheelStopsAtZeroAndAtAllTurns_UnlessTurnsAreZero()
    {
        var events = new List<string>();
        var wheel = Wheel(1, events);
        var hand = Grab(wheel);
        // With one turn, going to -30 clamps at the 0 stop and fires "left".
        Swing(hand, -30);
        Assert.Equal((0f, "left"), (wheel.CurrentWheelAngle, events[0]));
        // SetWheelState(1) puts the wheel at 360. Events are cleared so events[0] below is the one
        // fired by the swing.
        wheel.SetWheelState(1);
        events.Clear();
        // The hand moves from -30 to 0, a 30-degree turn that would reach 390. It clamps at the
        // 360 stop and fires "right".
        Swing(hand, 0);
        Assert.Equal((360f, "right"), (wheel.CurrentWheelAngle, events[0]));
        // Zero turns means no stops, so the angle goes negative.
        var free = Wheel(0, events);
        Grab(free, hand);
        Swing(hand, -30);
        Assert.Equal(-30, free.CurrentWheelAngle, 2);
        Assert.Equal(-0.00083f, free.WheelKernel.localPosition.y, 5);
        // The wheel is built inactive with only a visual, then activated. The test expects it to
        // move to the visual's position even though no kernel is set.
        var noKernel = Object(active: false).AddComponent<ValveWheelBehaviour>();
        noKernel.ValveWheelVisual = Object().transform;
        noKernel.ValveWheelVisual.position = new Vector3(0, 1, 0);
        noKernel.gameObject.SetActive(true);
        Assert.Equal(1, noKernel.transform.position.y);
    }

    [Fact]
    public void J3_WheelSetFromCode()
    {
        var wheel = Wheel(2, new List<string>());
        wheel.SetWheelState(0.625f);
        // 0.625 × 720 = 450 degrees. The visual shows 450 - 360 = 90, and the kernel sits at
        // 450/360 × 0.01 = 0.0125.
        Assert.Equal(450, wheel.CurrentWheelAngle, 2);
        Assert.Equal(90, Degrees(wheel.ValveWheelVisual.rotation));
        Assert.Equal(0.0125f, wheel.WheelKernel.localPosition.y, 5);
        wheel.CurrentValue = 0.25f;
        Assert.Equal((180f, 0.25f), (wheel.CurrentWheelAngle, wheel.CurrentValue));
    }

    [Fact]
    public void J4_WaitForNodePresence()
    {
        bool? outside = null, connected = null, missing = null;
        ProjectData.PlatformMode = PlatformMode.Desktop;
        // The desktop callback fires inside StartCoroutine, so the result can be asserted on the
        // next line.
        Runner().StartCoroutine(XRUtils.WaitForNodePresence(XRNode.LeftHand, found => outside = found));
        Assert.False(outside);
        ProjectData.PlatformMode = PlatformMode.Vr;
        Runner().StartCoroutine(XRUtils.WaitForNodePresence(XRNode.LeftHand, found => connected = found));
        // A 1 s timeout is 10 frames. After 5 frames nothing is reported, and the 7 frames after
        // the connect take the total to 12, past the timeout.
        Runner().StartCoroutine(XRUtils.WaitForNodePresence(XRNode.GameController, found => missing = found, 1));
        Frames(5);
        Assert.Equal(((bool?)null, (bool?)null), (connected, missing));
        InputDevices.Connect(XRNode.LeftHand);
        Frames(7);
        Assert.Equal(((bool?)true, (bool?)false), (connected, missing));
    }

    [Fact]
    public void J5_RigLookUps()
    {
        var rig = Rig();
        var bone = HandMesh(rig.LeftHand.Transform);
        Assert.Equal(new[] { rig.LeftHand, rig.RightHand, rig.Head, rig.Rig }.Select(n => n.Transform),
            new[] { XRNode.LeftHand, XRNode.RightHand, XRNode.Head, XRNode.TrackingReference }.Select(XRUtils.GetNodeTransform));
        Assert.Throws<ArgumentOutOfRangeException>(() => XRUtils.GetNodeTransform(XRNode.GameController));
        Assert.Same(bone, XRUtils.GetHandRootBone(XRNode.LeftHand));
        Assert.Null(XRUtils.GetHandRootBone(XRNode.RightHand));
    }

    [Fact]
    public void J6_WaitForHandObjects()
    {
        // Cleared because earlier tests leave a rig in InputAdapter.Instance.
        InputAdapter.Instance = null;
        var controller = Start(XRUtils.WaitForHandNodeHandGameObjectPresence(XRNode.RightHand));
        Frames(2);
        Assert.False(controller());
        var hand = Rig().RightHand.Transform;
        var mesh = Start(XRUtils.WaitForHandNodeGameObjectPresence(XRNode.RightHand));
        // While the hand node is inactive, neither wait may finish.
        hand.gameObject.SetActive(false);
        Frames(2);
        Assert.False(controller() || mesh());
        hand.gameObject.SetActive(true);
        HandMesh(hand);
        Frames(2);
        Assert.True(controller() && mesh());
        // The exception is thrown at Start, because the first step of the routine runs at once.
        Assert.Throws<ArgumentOutOfRangeException>(() => Start(XRUtils.WaitForHandNodeHandGameObjectPresence(XRNode.Head)));
    }

    [Fact]
    public void J7_IsObjectIsAList()
    {
        Assert.Equal(new[] { true, true, true, false, false }, new object[] { new[] { 1 }, new List<int>(), "text", 5, null }.Select(TypesUtils.IsObjectIsAList));
    }

    [Fact]
    public void J8_ShuffleInPlace()
    {
        var list = Enumerable.Range(0, 20).ToList();
        // With 20 elements, a shuffle leaves the order unchanged only once in 20! runs. Sorting
        // then shows no element was lost or repeated.
        Assert.Same(list, list.Shuffle());
        Assert.NotEqual(Enumerable.Range(0, 20), list);
        Assert.Equal(Enumerable.Range(0, 20), list.Order());
    }

    [Fact]
    public void J9_GetComponentFromDynamic()
    {
        var holder = Object();
        var body = holder.AddComponent<Rigidbody>();
        Assert.Null(TypesUtils.GetComponentFromDynamic<Rigidbody>(null));
        Assert.Same(body, TypesUtils.GetComponentFromDynamic<Rigidbody>(body));
        Assert.Same(holder, TypesUtils.GetComponentFromDynamic<GameObject>(new Wrapper(holder)));
        Assert.Same(body, TypesUtils.GetComponentFromDynamic<Rigidbody>(new Wrapper(holder)));
        Assert.Same(body, TypesUtils.GetComponentFromDynamic<Rigidbody>(holder));
        Assert.Null(TypesUtils.GetComponentFromDynamic<SkinnedMeshRenderer>(holder));
        Assert.Null(TypesUtils.GetComponentFromDynamic<Transform>(body));
        Assert.Null(TypesUtils.GetComponentFromDynamic<Rigidbody>(5));
    }
}
