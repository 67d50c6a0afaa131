// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: only the members that
// src/, the start and the tests call. Objects live in one scene, values are stored as set, and
// time moves only when the host steps the frame loop (PlayerLoop).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        private static readonly List<GameObject> scene = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// The first active object of that name, or null.
        /// </summary>
        public static GameObject Find(string name)
        {
            return scene.Find(gameObject => gameObject.activeSelf && gameObject.name == name);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Every component of type T in the scene, on shown and hidden objects alike.
        /// </summary>
        internal static IEnumerable<T> ComponentsInScene<T>()
        {
            return scene.SelectMany(gameObject => gameObject.components.OfType<T>());
        }

        internal static void ClearScene()
        {
            scene.Clear();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;
    }

    public class Behaviour : Component
    {
        public virtual bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public void SetParent(Transform parent)
        {
            this.parent = parent;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 vector && this == vector;

        public override int GetHashCode() => (x, y, z).GetHashCode();

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public class Material : Object
    {
    }

    public class MeshRenderer : Component
    {
        private Material[] slots = new Material[0];

        /// <summary>
        /// Reading gives a new array each time, as Unity does, so a caller's copy is a snapshot.
        /// </summary>
        public Material[] materials
        {
            get => (Material[])slots.Clone();
            set => slots = (Material[])value.Clone();
        }

        /// <summary>
        /// The first slot.
        /// </summary>
        public Material material
        {
            get => slots[0];
            set => slots[0] = value;
        }
    }

    public class BoxCollider : Behaviour
    {
    }

    public class Animator : Behaviour
    {
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public static class Time
    {
        /// <summary>
        /// One frame is 1/64 s, a binary fraction, so frame times add up without rounding.
        /// </summary>
        public static float deltaTime => 1f / 64;

        /// <summary>
        /// Seconds since the start, in whole frames.
        /// </summary>
        public static float time { get; internal set; }
    }

    /// <summary>
    /// The host's side of the engine: Unity runs the frame loop and loads scenes itself; here the
    /// start and the tests do it. Tasks and tweens run on this loop, and on no wall-clock timer.
    /// </summary>
    public static class PlayerLoop
    {
        private static readonly List<Func<bool>> updates = new List<Func<bool>>();
        private static float until;

        /// <summary>
        /// Starts an empty scene: objects, entities, listeners, tasks and tweens are all dropped.
        /// </summary>
        public static void NewScene()
        {
            GameObject.ClearScene();
            updates.Clear();
        }

        /// <summary>
        /// Runs frames until the given seconds have passed, each update once a frame.
        /// </summary>
        public static void Step(float seconds)
        {
            for (until += seconds; Time.time < until; )
            {
                Time.time += Time.deltaTime;
                foreach (Func<bool> update in updates.ToArray())
                {
                    if (!update())
                    {
                        updates.Remove(update);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the update every frame from the next one on, until it returns false.
        /// </summary>
        internal static void Add(Func<bool> update)
        {
            updates.Add(update);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        /// <summary>
        /// Removes every listener equal to the call: same method on the same target.
        /// </summary>
        public void RemoveListener(UnityAction call)
        {
            calls.RemoveAll(listener => listener == call);
        }

        /// <summary>
        /// Calls the listeners registered when it starts, as Unity does.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }
}

// NormalRunDeviceData.cs names these namespaces; none of their types is used.
namespace UnityEngine.EventSystems { }
namespace UnityEngine.InputSystem { }
namespace UnityEngine.UI { }
