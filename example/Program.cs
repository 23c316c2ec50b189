// The start: does the host's part for each job and prints what the code in src/ computes.
using System;
using System.Collections.Generic;
using SupportLibrary;
using SupportLibrary.Physics;
using UnityEngine;
using UnityEngine.XR;
using Varwin;
using Varwin.Consts;
using Varwin.PlatformAdapter;
using static Host;

Console.WriteLine("J1 collisions only in the desktop editor");
var body = Object();
var bodies = new[] { body.AddComponent<Rigidbody>(), Object(body.transform).AddComponent<Rigidbody>() };
var detection = body.AddComponent<EditorOnlyCollisionDetection>();
void Collisions(string when) => Console.WriteLine($"  {when}: {bodies[0].detectCollisions}, {bodies[1].detectCollisions}");
Collisions("desktop edit mode");
ProjectData.GameMode = GameMode.Preview;
detection.OnSwitchMode(GameMode.Preview, GameMode.Edit);
Collisions("after switch to Preview");
ProjectData.GameMode = GameMode.Edit;
detection.OnSwitchMode(GameMode.Edit, GameMode.Preview);
Collisions("after switch back to Edit");

Console.WriteLine("J2 valve wheel turned by a grabbing hand (2 turns)");
var events = new List<string>();
var wheel = Wheel(2, events);
var hand = Object();
void Show(string when)
{
    Console.WriteLine($"  {when}: angle {wheel.CurrentWheelAngle:0.##}, value {wheel.CurrentValue:0.###}, events [{string.Join(" ", events)}], " +
        $"visual {Degrees(wheel.ValveWheelVisual.rotation)} deg, kernel {wheel.WheelKernel.localPosition}, wheel {Degrees(wheel.transform.rotation)} deg");
    events.Clear();
}
Swing(hand, 0);
wheel.OnGrabStart(new GrabingContext { GameObject = hand });
Swing(hand, 30, 60, 90);
Show("hand swung 90 deg");
Swing(hand, 30, -30, -60);
Show("hand swung back 150 deg, past the left stop");
Swing(hand, 30, 120, 210, 300, 390, 480, 570, 660, 750);
Show("hand swung on 810 deg, past the right stop");
Swing(hand, 720);
Show("hand swung back 30 deg");
wheel.OnGrabEnd();
Swing(hand, 0, 90);
Show("released, hand moved on");

Console.WriteLine("J3 valve wheel set from code");
wheel.SetWheelState(0.625f);
Show("SetWheelState(0.625)");
wheel.CurrentValue = 1;
Show("CurrentValue = 1");

Console.WriteLine("J4 wait for an XR device");
void Wait(string what, XRNode node, float timeout) =>
    Runner().StartCoroutine(XRUtils.WaitForNodePresence(node, found => Console.WriteLine($"  {what}: {found}"), timeout));
ProjectData.PlatformMode = PlatformMode.Desktop;
Wait("desktop, at once", XRNode.LeftHand, 1);
ProjectData.PlatformMode = PlatformMode.Vr;
Wait("VR, right hand connected after 3 frames", XRNode.RightHand, 1);
Wait("VR, head never connected, timeout 0.5 s", XRNode.Head, 0.5f);
Frames(3);
InputDevices.Connect(XRNode.RightHand);
Frames(5);

Console.WriteLine("J5 player rig look-ups");
var rig = Rig();
var bone = HandMesh(rig.LeftHand.Transform);
Console.WriteLine($"  nodes: left {XRUtils.GetNodeTransform(XRNode.LeftHand) == rig.LeftHand.Transform}, right {XRUtils.GetNodeTransform(XRNode.RightHand) == rig.RightHand.Transform}, " +
    $"head {XRUtils.GetNodeTransform(XRNode.Head) == rig.Head.Transform}, tracking reference {XRUtils.GetNodeTransform(XRNode.TrackingReference) == rig.Rig.Transform}");
try { XRUtils.GetNodeTransform(XRNode.GameController); }
catch (ArgumentOutOfRangeException e) { Console.WriteLine($"  GameController: {e.GetType().Name}"); }
Console.WriteLine($"  left root bone is the mesh's: {XRUtils.GetHandRootBone(XRNode.LeftHand) == bone}; right root bone: {XRUtils.GetHandRootBone(XRNode.RightHand)?.ToString() ?? "null"}");

Console.WriteLine("J6 wait for the hand objects");
var meshDone = Start(XRUtils.WaitForHandNodeGameObjectPresence(XRNode.RightHand));
Frames(2);
Console.WriteLine($"  right hand mesh, none yet: done {meshDone()}");
HandMesh(rig.RightHand.Transform);
Frames(2);
Console.WriteLine($"  right hand mesh added: done {meshDone()}");
InputAdapter.Instance = null;
var controllerDone = Start(XRUtils.WaitForHandNodeHandGameObjectPresence(XRNode.LeftHand));
Frames(2);
Console.WriteLine($"  left controller, no rig: done {controllerDone()}");
rig = Rig();
rig.LeftHand.Transform.gameObject.SetActive(false);
Frames(2);
Console.WriteLine($"  left controller inactive: done {controllerDone()}");
rig.LeftHand.Transform.gameObject.SetActive(true);
Frames(2);
Console.WriteLine($"  left controller active: done {controllerDone()}");
try { Start(XRUtils.WaitForHandNodeHandGameObjectPresence(XRNode.Head)); }
catch (ArgumentOutOfRangeException e) { Console.WriteLine($"  Head: {e.GetType().Name}"); }

Console.WriteLine("J7 is a value a list");
foreach (var value in new object[] { new[] { 1, 2 }, new List<int>(), "text", 5, null })
    Console.WriteLine($"  {value?.GetType().Name ?? "null"}: {TypesUtils.IsObjectIsAList(value)}");

Console.WriteLine("J8 shuffle a list");
var list = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
Console.WriteLine($"  same instance {ReferenceEquals(list.Shuffle(), list)}: {string.Join(" ", list)}");

Console.WriteLine("J9 Unity object from a dynamic value");
var holder = Object();
var rigidbody = holder.AddComponent<Rigidbody>();
var wrapper = new Wrapper(holder);
string Name(UnityEngine.Object found) => found == holder ? "the GameObject" : found == rigidbody ? "its Rigidbody" : found?.ToString() ?? "null";
Console.WriteLine($"  null as Rigidbody: {Name(TypesUtils.GetComponentFromDynamic<Rigidbody>(null))}");
Console.WriteLine($"  Rigidbody as Rigidbody: {Name(TypesUtils.GetComponentFromDynamic<Rigidbody>(rigidbody))}");
Console.WriteLine($"  Wrapper as GameObject: {Name(TypesUtils.GetComponentFromDynamic<GameObject>(wrapper))}");
Console.WriteLine($"  Wrapper as Rigidbody: {Name(TypesUtils.GetComponentFromDynamic<Rigidbody>(wrapper))}");
Console.WriteLine($"  GameObject as Rigidbody: {Name(TypesUtils.GetComponentFromDynamic<Rigidbody>(holder))}");
Console.WriteLine($"  GameObject as SkinnedMeshRenderer: {Name(TypesUtils.GetComponentFromDynamic<SkinnedMeshRenderer>(holder))}");
Console.WriteLine($"  Rigidbody as Transform: {Name(TypesUtils.GetComponentFromDynamic<Transform>(rigidbody))}");
Console.WriteLine($"  5 as Rigidbody: {Name(TypesUtils.GetComponentFromDynamic<Rigidbody>(5))}");
