// Stand-in for the Unity engine and its XR devices, which can't run here: only what src/ calls,
// plus the host's handles (Engine.Frame, InputDevices.Connect, UnityEvent.AddListener).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Only null is false here and == is not overloaded. In Unity a destroyed object also tests
    /// false and compares equal to null.
    /// </summary>
    public class Object { public static implicit operator bool(Object o) => !ReferenceEquals(o, null); }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        internal readonly List<Stack<IEnumerator>> routines = new();
        private bool _awake;

        /// <summary>
        /// Unity's StartCoroutine returns a Coroutine, and on an inactive object it logs an error
        /// and does not start the routine. This stub runs it regardless.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (Engine.Step(stack)) routines.Add(stack);
        }

        internal void Message(string name) => GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void Enable()
        {
            if (!_awake) { _awake = true; Message("Awake"); }
            Message("OnEnable");
        }
    }

    /// <summary>The engine's player loop: the host runs each frame.</summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> Behaviours = new();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var active = Behaviours.FindAll(b => b.gameObject.activeInHierarchy);
            active.ForEach(b => b.Message("Update"));
            foreach (var behaviour in active)
                foreach (var routine in behaviour.routines.ToArray())
                    if (!Step(routine)) behaviour.routines.Remove(routine);
        }

        // Runs a coroutine to its next wait; a yielded IEnumerator (WaitUntil too) is waited out first.
        internal static bool Step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) stack.Pop();
                else if (top.Current is IEnumerator inner) stack.Push(inner);
                else return true;
            }
            return false;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject()
        {
            transform = new Transform { gameObject = this };
            _components.Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Behaviours.Add(behaviour);
                if (activeInHierarchy) behaviour.Enable();
            }
            return component;
        }

        public void SetActive(bool value)
        {
            var was = activeInHierarchy;
            // Deactivating calls nothing here, whereas Unity calls OnDisable on each behaviour
            // that becomes inactive.
            activeSelf = value;
            if (!was && activeInHierarchy)
                foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>())
                    if (behaviour.gameObject.activeInHierarchy) behaviour.Enable();
        }

        /// <summary>
        /// Inactive children are searched too. Unity's GetComponentInChildren and
        /// GetComponentsInChildren skip inactive objects unless asked to include them.
        /// </summary>
        private IEnumerable<Component> All() => _components.Concat(transform.children.SelectMany(c => c.gameObject.All()));
        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => All().OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => All().OfType<T>().ToArray();
    }

    // Scale is always one; setting the parent keeps the local position and rotation.
    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform _parent;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            // Unity's parent setter keeps the world position and rotation by default, not the
            // local ones.
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }

        public Vector3 position
        {
            get => parent ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
    }

    public class Rigidbody : Component { public bool detectCollisions { get; set; } = true; }

    public class SkinnedMeshRenderer : Component { public Transform rootBone { get; set; } }

    public static class Time { public static float deltaTime { get; internal set; } }

    public sealed class WaitUntil : IEnumerator
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) => _predicate = predicate;
        public bool MoveNext() => !_predicate();
        public object Current => null;
        public void Reset() { }
    }

    public static class Mathf { public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value)); }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 V => new(x, y, z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.V + b.V);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.V - b.V);
        public static Vector3 operator *(Vector3 a, float d) => new(a.V * d);
        public float magnitude => V.Length();
        public Vector3 normalized => magnitude > 1e-5f ? new(V / magnitude) : default;
        private static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a.V, b.V);
        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 normal) => vector - normal * (Dot(vector, normal) / Dot(normal, normal));

        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            var lengths = from.magnitude * to.magnitude;
            if (lengths < 1e-10f) return 0f;
            var angle = MathF.Acos(Math.Clamp(Dot(from, to) / lengths, -1f, 1f)) * 180f / MathF.PI;
            return Dot(axis, new Vector3(N.Vector3.Cross(from.V, to.V))) < 0f ? -angle : angle;
        }

        public override string ToString() => $"({x:0.####}, {y:0.####}, {z:0.####})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        private Quaternion(N.Quaternion q) { x = q.X; y = q.Y; z = q.Z; w = q.W; }
        private N.Quaternion Q => new(x, y, z, w);

        public static Quaternion identity => new(N.Quaternion.Identity);
        public static Quaternion AngleAxis(float angle, Vector3 axis) => new(N.Quaternion.CreateFromAxisAngle(axis.normalized.V, angle * MathF.PI / 180f));
        public static Quaternion Inverse(Quaternion q) => new(N.Quaternion.Inverse(q.Q));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.Q * b.Q);
        public static Vector3 operator *(Quaternion q, Vector3 v) => new(N.Vector3.Transform(v.V, q.Q));
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action _listeners;
        public void AddListener(Action listener) => _listeners += listener;
        public void Invoke() => _listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private Action<T0> _listeners;
        public void AddListener(Action<T0> listener) => _listeners += listener;
        public void Invoke(T0 arg) => _listeners?.Invoke(arg);
    }
}

namespace UnityEngine.XR
{
    public enum XRNode { Head, LeftHand, RightHand, GameController, TrackingReference }

    public struct InputDevice { public bool isValid { get; internal set; } }

    // No device is connected until the host connects one at its node.
    public static class InputDevices
    {
        private static readonly HashSet<XRNode> Connected = new();

        public static InputDevice GetDeviceAtXRNode(XRNode node) => new() { isValid = Connected.Contains(node) };

        public static void Connect(XRNode node, bool connected = true)
        {
            if (connected) Connected.Add(node); else Connected.Remove(node);
        }
    }
}
