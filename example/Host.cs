// The host's part, as the engine and the platform would do it: builds objects, runs frames and
// coroutines. The example and the tests both use it.
using System;
using System.Collections;
using System.Collections.Generic;
using SupportLibrary;
using UnityEngine;
using UnityEngine.Events;
using Varwin.PlatformAdapter;

public static class Host
{
    public static GameObject Object(Transform parent = null, bool active = true)
    {
        var gameObject = new GameObject();
        gameObject.transform.parent = parent;
        gameObject.SetActive(active);
        return gameObject;
    }

    public static void Frames(int count)
    {
        for (var i = 0; i < count; i++) Engine.Frame(0.1f);
    }

    public static MonoBehaviour Runner() => Object().AddComponent<MonoBehaviour>();

    /// <summary>Runs the routine as a coroutine; done is set once it has ended.</summary>
    public static Func<bool> Start(IEnumerator routine)
    {
        var done = false;
        IEnumerator Then() { yield return routine; done = true; }
        Runner().StartCoroutine(Then());
        return () => done;
    }

    /// <summary>Hands in a player rig: both hands and the head under the rig root.</summary>
    public static PlayerNodes Rig()
    {
        var rig = Object().transform;
        ControllerNode Node() => new() { Transform = Object(rig).transform };
        var nodes = new PlayerNodes { Rig = new() { Transform = rig }, LeftHand = Node(), RightHand = Node(), Head = Node() };
        InputAdapter.Instance = new() { PlayerController = new() { Nodes = nodes } };
        return nodes;
    }

    /// <summary>Puts a skinned mesh under the hand and gives back its root bone.</summary>
    public static Transform HandMesh(Transform hand)
    {
        var renderer = Object(hand).AddComponent<SkinnedMeshRenderer>();
        return renderer.rootBone = Object(renderer.transform).transform;
    }

    /// <summary>A wheel turning around z at the origin, its visual and kernel beside it, set up inactive as a scene is.</summary>
    public static ValveWheelBehaviour Wheel(int turns, List<string> events)
    {
        var valve = Object().transform;
        var wheelObject = Object(valve, false);
        var wheel = wheelObject.AddComponent<ValveWheelBehaviour>();
        wheel.ValveWheelVisual = Object(valve).transform;
        wheel.WheelKernel = Object(valve).transform;
        wheel.Axis = new Vector3(0, 0, 1);
        wheel.KernelAxis = new Vector3(0, 1, 0);
        wheel.NumberOfTurns = turns;
        wheel.OnReachedLeft = new UnityEvent();
        wheel.OnReachedLeft.AddListener(() => events.Add("left"));
        wheel.OnReachedRight = new UnityEvent();
        wheel.OnReachedRight.AddListener(() => events.Add("right"));
        wheel.OnValueChanged = new UnityEvent<float>();
        wheel.OnValueChanged.AddListener(value => events.Add($"{value:0.###}"));
        wheelObject.SetActive(true);
        return wheel;
    }

    /// <summary>The platform's grab: a hand at angle 0 takes hold of the wheel.</summary>
    public static GameObject Grab(ValveWheelBehaviour wheel, GameObject hand = null)
    {
        hand ??= Object();
        Swing(hand, 0);
        wheel.OnGrabStart(new Varwin.Consts.GrabingContext { GameObject = hand });
        return hand;
    }

    /// <summary>Moves the hand round the wheel's axis to each angle, a frame at each.</summary>
    public static void Swing(GameObject hand, params float[] degrees)
    {
        foreach (var angle in degrees)
        {
            hand.transform.position = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1)) * new Vector3(0.3f, 0, 0);
            Frames(1);
        }
    }

    /// <summary>The angle of a rotation, in degrees from 0 to 360.</summary>
    public static float Degrees(Quaternion rotation) => MathF.Round(2 * MathF.Acos(Math.Clamp(rotation.w, -1f, 1f)) * 180 / MathF.PI, 2);
}
