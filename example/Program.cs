// The start: does the host's part for each job and prints what the code in src/ computes.
using System;
using System.Collections.Generic;
using SupportLibrary;
using SupportLibrary.Physics;
using UnityEngine;
using UnityEngine.XR;
using Varwin;
using Varwin.PlatformAdapter;
using static Host;
using static System.Console;

// Indents each result line by two spaces under its job's heading.
static void Say(string text) => WriteLine("  " + text);

WriteLine("J1 collisions only in the desktop editor");
var body = Object();
// One Rigidbody sits on the detecting object and one on a child, so the print shows both the
// object's own body and a child body.
var bodies = new[] { body.AddComponent<Rigidbody>(), Object(body.transform).AddComponent<Rigidbody>() };
var detection = body.AddComponent<EditorOnlyCollisionDetection>();
void Collisions(string when) => Say($"{when}: {bodies[0].detectCollisions}, {bodies[1].detectCollisions}");
Collisions("desktop edit mode");
// The global mode is set before OnSwitchMode is called, so ProjectData and the arguments (new mode
// first, old mode second) agree, as after a real switch.
ProjectData.GameMode = GameMode.Preview;
detection.OnSwitchMode(GameMode.Preview, GameMode.Edit);
Collisions("after switch to Preview");
ProjectData.GameMode = GameMode.Edit;
detection.OnSwitchMode(GameMode.Edit, GameMode.Preview);
Collisions("after switch back to Edit");

WriteLine("J2 valve wheel turned by a grabbing hand (2 turns)");
var events = new List<string>();
var wheel = Wheel(2, events);
// Prints the wheel's state, then clears the event list, so each print shows only the events fired
// since the previous one.
void Show(string when)
{
    Say($"{when}: angle {wheel.CurrentWheelAngle:0.##}, value {wheel.CurrentValue:0.###}, events [{string.Join(" ", events)}], " +
        $"visual {Degrees(wheel.ValveWheelVisual.rotation)} deg, kernel {wheel.WheelKernel.localPosition}, wheel {Degrees(wheel.transform.rotation)} deg");
    events.Clear();
}
// Grab puts the hand at angle 0 before OnGrabStart, so the hand's starting direction is the
// wheel's starting direction.
var hand = Grab(wheel);
// Each angle takes one 0.1 s frame, at radius 0.3 around z, so the hand turns 30 degrees per frame
// here.
Swing(hand, 30, 60, 90);
Show("hand swung 90 deg");
// From 90 the hand goes back to -60, in steps of 60 and 30 degrees. No step comes near 180
// degrees, where the direction of a turn between two frames could no longer be told.
Swing(hand, 30, -30, -60);
Show("hand swung back 150 deg, past the left stop");
// From -60 the first step is 90 degrees, then 90 per frame up to 750, which is 810 degrees in all.
// That is past the 720-degree right stop of two turns.
Swing(hand, 30, 120, 210, 300, 390, 480, 570, 660, 750);
Show("hand swung on 810 deg, past the right stop");
Swing(hand, 720);
Show("hand swung back 30 deg");
wheel.OnGrabEnd();
// The hand keeps moving after OnGrabEnd, so the next line shows whether the released wheel still
// follows it.
Swing(hand, 0, 90);
Show("released, hand moved on");

WriteLine("J3 valve wheel set from code");
// With 2 turns, J3's test expects 0.625 to give 0.625 × 720 = 450 degrees, which shows as a
// 90-degree visual.
wheel.SetWheelState(0.625f);
Show("SetWheelState(0.625)");
// By the tests' scale, where 0.25 gives 180 degrees, a value of 1 is 720 degrees for two turns.
wheel.CurrentValue = 1;
Show("CurrentValue = 1");

WriteLine("J4 wait for an XR device");
// Each wait runs on its own runner and prints only when its callback fires, which may be frames
// later.
void Wait(string what, XRNode node, float timeout) =>
    Runner().StartCoroutine(XRUtils.WaitForNodePresence(node, found => Say($"{what}: {found}"), timeout));
// In desktop mode J4's test expects the callback with false at once, during StartCoroutine.
ProjectData.PlatformMode = PlatformMode.Desktop;
Wait("desktop, at once", XRNode.LeftHand, 1);
ProjectData.PlatformMode = PlatformMode.Vr;
// The right hand connects after Frames(3). A 1 s timeout is 10 frames of 0.1 s, so the connection
// comes in time.
Wait("VR, right hand connected after 3 frames", XRNode.RightHand, 1);
// 0.5 s is five frames. The 3 + 5 frames run below take this wait past its timeout.
Wait("VR, head never connected, timeout 0.5 s", XRNode.Head, 0.5f);
Frames(3);
InputDevices.Connect(XRNode.RightHand);
Frames(5);

WriteLine("J5 player rig look-ups");
// Rig also sets InputAdapter.Instance, which the XRUtils look-ups below read.
var rig = Rig();
// Only the left hand gets a skinned mesh, so the right root bone look-up has no mesh to find.
var bone = HandMesh(rig.LeftHand.Transform);
Say($"nodes: left {XRUtils.GetNodeTransform(XRNode.LeftHand) == rig.LeftHand.Transform}, right {XRUtils.GetNodeTransform(XRNode.RightHand) == rig.RightHand.Transform}, " +
    $"head {XRUtils.GetNodeTransform(XRNode.Head) == rig.Head.Transform}, tracking reference {XRUtils.GetNodeTransform(XRNode.TrackingReference) == rig.Rig.Transform}");
// The rig has no node for GameController, and J5's test expects this exception.
try { XRUtils.GetNodeTransform(XRNode.GameController); }
catch (ArgumentOutOfRangeException e) { Say($"GameController: {e.GetType().Name}"); }
Say($"left root bone is the mesh's: {XRUtils.GetHandRootBone(XRNode.LeftHand) == bone}; right root bone: {XRUtils.GetHandRootBone(XRNode.RightHand)?.ToString() ?? "null"}");

WriteLine("J6 wait for the hand objects");
// This wait starts while J5's rig is still in InputAdapter.Instance. The instance is cleared only
// before the controller wait.
var meshDone = Start(XRUtils.WaitForHandNodeGameObjectPresence(XRNode.RightHand));
InputAdapter.Instance = null;
var controllerDone = Start(XRUtils.WaitForHandNodeHandGameObjectPresence(XRNode.LeftHand));
// Runs two frames before reading the flags, so each wait has had a chance to step after the
// change.
void Done(string when) { Frames(2); Say($"{when}: right hand mesh wait done {meshDone()}, left controller wait done {controllerDone()}"); }
Done("no mesh, no rig");
// The mesh goes under the earlier rig's right hand. A new rig then replaces InputAdapter.Instance,
// and its left hand is set inactive.
HandMesh(rig.RightHand.Transform);
rig = Rig();
rig.LeftHand.Transform.gameObject.SetActive(false);
Done("mesh added, rig with the left controller inactive");
rig.LeftHand.Transform.gameObject.SetActive(true);
Done("left controller active");
// The exception surfaces at Start, because the routine's first step runs inside StartCoroutine.
try { Start(XRUtils.WaitForHandNodeHandGameObjectPresence(XRNode.Head)); }
catch (ArgumentOutOfRangeException e) { Say($"Head: {e.GetType().Name}"); }

WriteLine("J7 is a value a list");
// J7's test expects true for the array, the list and the string, and false for 5 and null.
foreach (var value in new object[] { new[] { 1, 2 }, new List<int>(), "text", 5, null })
    Say($"{value?.GetType().Name ?? "null"}: {TypesUtils.IsObjectIsAList(value)}");

WriteLine("J8 shuffle a list");
var list = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
// The test checks that Shuffle returns the same list, still holding the same elements.
Say($"same instance {ReferenceEquals(list.Shuffle(), list)}: {string.Join(" ", list)}");

WriteLine("J9 Unity object from a dynamic value");
var holder = Object();
var rigidbody = holder.AddComponent<Rigidbody>();
var wrapper = new Wrapper(holder);
// Unity objects are matched by reference here, and anything else is named by ToString.
string Name(UnityEngine.Object found) => found == holder ? "the GameObject" : found == rigidbody ? "its Rigidbody" : found?.ToString() ?? "null";
void Resolve<T>(string what, object value) where T : UnityEngine.Object => Say($"{what}: {Name(TypesUtils.GetComponentFromDynamic<T>(value))}");
Resolve<Rigidbody>("null as Rigidbody", null);
Resolve<Rigidbody>("Rigidbody as Rigidbody", rigidbody);
// The tests expect a Wrapper to resolve to its GameObject, and to that GameObject's Rigidbody when
// a Rigidbody is asked for.
Resolve<GameObject>("Wrapper as GameObject", wrapper);
Resolve<Rigidbody>("Wrapper as Rigidbody", wrapper);
Resolve<Rigidbody>("GameObject as Rigidbody", holder);
// The holder has no SkinnedMeshRenderer, so the tests expect null here.
Resolve<SkinnedMeshRenderer>("GameObject as SkinnedMeshRenderer", holder);
// The tests expect null, even though the Rigidbody's GameObject has a Transform.
Resolve<Transform>("Rigidbody as Transform", rigidbody);
Resolve<Rigidbody>("5 as Rigidbody", 5);
