// Stand-in for the Unity engine: the members that the scripts and the other stand-ins call, and
// Engine, which plays the engine's part for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Unlike Unity, which by default skips inactive objects, this also finds components on
        /// inactive GameObjects.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => Engine.objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name, params Type[] components)
        {
            Engine.objects.Add(this);
            foreach (Type type in components) AddComponent(type);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeSelf) Engine.Enable(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            activeSelf = value;
            foreach (Component c in components.ToArray())
                if (value) Engine.Enable(c); else Engine.Call(c, "OnDisable");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Coroutines here belong to the engine, not the behaviour, so disabling its GameObject
        /// leaves them running; Unity stops them.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class RectTransform : Component { public Vector2 anchoredPosition; }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() => $"({x:0.#}, {y:0.#})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    /// <summary>
    /// The channels are dropped; Unity's Color32 keeps them as r, g, b and a.
    /// </summary>
    public struct Color32 { public Color32(byte r, byte g, byte b, byte a) { } }

    public enum DeviceOrientation { Unknown }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints = new();
        /// <summary>
        /// Only ints, held in memory for the process; Unity's PlayerPrefs also stores floats and
        /// strings and persists them.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Time { public static float deltaTime; }

    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForEndOfFrame { }
    public class Coroutine { }

    public static class Engine
    {
        internal static List<GameObject> objects = new();
        static List<IEnumerator> routines = new();

        // Unity calls the scripts' message methods by name, private ones too.
        internal static void Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);

        internal static void Enable(Component c)
        {
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            Call(c, "OnEnable");
        }

        internal static Coroutine Run(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add(routine); // runs to its first yield at once
            return new Coroutine();
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();

        // A frame: Start where due, Update, then the coroutines.
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in Behaviours()) Call(b, "Update");
            foreach (IEnumerator c in routines.ToArray())
            {
                if (c.Current is WaitForSeconds w && (w.seconds -= seconds) > 0) continue;
                if (!c.MoveNext()) routines.Remove(c);
            }
        }

        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour b in Behaviours()) Call(b, "OnApplicationFocus", focus);
        }

        public static void Clear()
        {
            foreach (GameObject o in objects) { o.destroyed = true; o.components.ForEach(c => { Call(c, "OnDestroy"); c.destroyed = true; }); }
            objects.Clear();
            routines.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// isOn is a plain field: setting it raises no onValueChanged, as Unity's Toggle does.
    /// </summary>
    public class Toggle : MonoBehaviour { public bool isOn; }
}
