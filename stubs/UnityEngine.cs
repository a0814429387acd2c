// Stand-in for the Unity engine, which cannot be had here (no registry serves a runnable one). It
// holds only the members that the game's scripts, the console host (examples/Play) and the tests
// call, and a frame loop that runs the scripts as the engine would. Nothing is drawn or heard, and
// there is no physics: the host delivers collisions and triggers through SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>A copy of the original's object, named "name(Clone)", with its tag, added to the scene.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
        {
            var copy = new GameObject(original.gameObject.name + "(Clone)") { tag = original.gameObject.tag };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy.GetComponent<T>();
        }
    }

    public sealed class GameObject : Object
    {
        public string name, tag = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() where T : Component => transform as T ?? components.OfType<T>().FirstOrDefault();

        /// <summary>A Transform, such as the RectTransform of a UI object, takes the place of the one there.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform place) transform = place; else components.Add(component);
            if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
            return component;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeSelf && o.name == name);

        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>()) Engine.Call(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeSelf;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        private Vector3 local;
        public Transform parent;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>Kept relative to the parent, so that a child rides with it. Nothing parented turns.</summary>
        public Vector3 position
        {
            get => parent == null ? local : parent.position + local;
            set => local = parent == null ? value : value - parent.position;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 localEulerAngles { set => rotation = Quaternion.Euler(value.x, value.y, value.z); }

        /// <summary>Along the world's axes: the truck never turns, so its own axes are the same.</summary>
        public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
        public void Rotate(float x, float y, float z) => rotation *= Quaternion.Euler(x, y, z);
    }

    public class RectTransform : Transform { }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>In degrees; turns about z first, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z) => Turn(0, 1, 0, y) * Turn(1, 0, 0, x) * Turn(0, 0, 1, z);

        private static Quaternion Turn(float ax, float ay, float az, float degrees)
        {
            float half = degrees * MathF.PI / 360, s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        /// <summary>The angles that Euler takes, each in 0..360.</summary>
        public Vector3 eulerAngles => new Vector3(
            Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
            Degrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

        private static float Degrees(float radians) => (radians * 180 / MathF.PI + 360) % 360;
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)MathF.Round(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        /// <summary>max is left out.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>The frame's time as the host steps it.</summary>
        public static float unscaledDeltaTime { get; internal set; }
        public static float deltaTime => unscaledDeltaTime * timeScale;
        /// <summary>Scaled time since the program started, which WaitForSeconds counts in.</summary>
        public static float time { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        /// <summary>The phone's tilt, set by the host.</summary>
        public static Vector3 acceleration;
        /// <summary>Set by the host; it is down for the next frame only.</summary>
        public static KeyCode? keyDown;
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
    }

    /// <summary>Kept in memory while the program runs.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> saved = new Dictionary<string, int>();
        public static int GetInt(string key) => saved.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => saved[key] = value;
        public static void DeleteAll() => saved.Clear();
    }

    public static class Application
    {
        internal static int? next;
        public static int loadedLevel { get; internal set; }
        /// <summary>Carried out at the end of the frame.</summary>
        public static void LoadLevel(int index) => next = index;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>No sound is played here: pitch and volume are only kept.</summary>
    public class AudioSource : Behaviour
    {
        public float pitch = 1, volume = 1;
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioClip : Object { }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation { }

    public class HideInInspector : Attribute { }

    public static class Debug
    {
        /// <summary>The player log: standard error.</summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>
    /// The engine's own part, which the host drives: the scene's objects, the frame step and the
    /// loading of scenes, which the host's builder makes.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<(IEnumerator routine, float wake)> waiting = new List<(IEnumerator, float)>();
        public static Action<int> sceneBuilder;

        /// <summary>The scene's objects go, and the builder makes scene index.</summary>
        public static void Load(int index)
        {
            objects.Clear();
            behaviours.Clear();
            waiting.Clear();
            Application.next = null;
            Application.loadedLevel = index;
            sceneBuilder(index);
        }

        /// <summary>
        /// Start, once, on each enabled behaviour of an active object that has not had it, in the
        /// order they were added. A frame begins with it; the host calls it before it hands on a
        /// button or a collision, which the engine delivers inside a frame.
        /// </summary>
        public static void StartAll()
        {
            foreach (var behaviour in behaviours.Where(b => b.isActiveAndEnabled && !b.started).ToList())
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
        }

        /// <summary>
        /// One frame: StartAll, then Update on each started behaviour that is still enabled and
        /// active; then the coroutines whose wait has run out; then a level load.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            StartAll();
            foreach (var behaviour in behaviours.Where(b => b.started).ToList())
            {
                if (behaviour.isActiveAndEnabled) Call(behaviour, "Update");
            }
            Time.time += Time.deltaTime;
            foreach (var due in waiting.Where(w => w.wake <= Time.time).ToList())
            {
                waiting.Remove(due);
                Run(due.routine);
            }
            Input.keyDown = null;
            if (Application.next is int next) Load(next);
        }

        /// <summary>Runs the coroutine to its next yield.</summary>
        internal static void Run(IEnumerator routine)
        {
            if (routine.MoveNext()) waiting.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        /// <summary>A script's method found by name, private or public, as the engine does.</summary>
        internal static void Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
        }
    }
}
