// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.EventSystems): only the
// members the game's scripts call. It keeps the live objects in memory and sends the scripts their messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnApplicationQuit, OnDestroy) by name, as Unity does; Host plays
// the part of Unity's player loop. Nothing is rendered.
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
        public string name { get; set; }

        // As in Unity, an object counts as true only while it lives.
        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static Object FindObjectOfType(Type type) { return Host.LiveComponents().FirstOrDefault(type.IsInstanceOfType); }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Host.LiveComponents().OfType<T>().ToArray(); }

        public static void DontDestroyOnLoad(Object target) {
            Host.kept.Add(target is Component ? ((Component)target).gameObject : (GameObject)target);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; private set; }

        public GameObject(string name = "New Game Object") {
            this.name = name;
            transform = Add(new Transform());
            Host.objects.Add(this);
        }

        /// <summary>
        /// As in Unity, the new component gets its Awake and then its OnEnable at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = Add(new T());
            // Unity's serializer never leaves a serialized field of a [Serializable] class null.
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                if (serialized && field.FieldType.IsDefined(typeof(SerializableAttribute)) && field.GetValue(component) == null
                    && field.FieldType.GetConstructor(Type.EmptyTypes) != null) {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            Host.Send(component, "Awake");
            Host.Send(component, "OnEnable");
            return component;
        }

        T Add<T>(T component) where T : Component {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Calls the named method of this component once time seconds have passed.
        /// </summary>
        public void Invoke(string methodName, float time) {
            Host.invokes.Add((this, methodName, Host.time + time));
        }

        /// <summary>
        /// Runs the routine to its first yield now, then one step each frame while this component lives.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) Host.coroutines.Add((this, routine));
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials { get; set; } = new Material[0];
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
    }

    public class GUITexture : Component
    {
    }

    public class WaitForFixedUpdate
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) {
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception.Message); }
    }

    public static class Mathf
    {
        // Math.Round takes halves to the even integer, as Unity's RoundToInt does.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Sends OnApplicationQuit to every live component, then destroys every object, as Unity does when the player closes.
        /// </summary>
        public static void Quit() {
            foreach (Component component in Host.LiveComponents()) Host.Send(component, "OnApplicationQuit");
            Host.Destroy(Host.objects);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static string[] pressed = new string[0];

        public static bool GetButtonDown(string buttonName) { return pressed.Contains(buttonName); }
    }

    /// <summary>
    /// The stand-in's player loop, which the host program drives in Unity's place.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        internal static float time;

        /// <summary>
        /// Runs one frame of deltaTime seconds in which the named buttons were pressed: Start (once), Update, the
        /// Invokes that are due, one step of each coroutine, LateUpdate.
        /// </summary>
        public static void RunFrame(float deltaTime, params string[] buttons) {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            Input.pressed = buttons;
            // A coroutine started in this frame takes its next step in the next one.
            var running = coroutines.ToList();
            foreach (Component component in LiveComponents()) {
                if (started.Add(component)) Send(component, "Start");
            }
            foreach (Component component in LiveComponents()) Send(component, "Update");
            foreach (var invoke in invokes.Where(i => i.time <= time).ToList()) {
                invokes.Remove(invoke);
                Send(invoke.target, invoke.method);
            }
            foreach (var coroutine in running) {
                if (!coroutine.owner || !coroutine.routine.MoveNext()) coroutines.Remove(coroutine);
            }
            foreach (Component component in LiveComponents()) Send(component, "LateUpdate");
            Input.pressed = new string[0];
        }

        internal static List<Component> LiveComponents() { return objects.SelectMany(o => o.components).ToList(); }

        internal static void Send(Component component, string message) {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (component && method != null) method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void Destroy(IEnumerable<GameObject> gone) {
            foreach (GameObject gameObject in gone.ToList()) {
                foreach (Component component in gameObject.components) {
                    Send(component, "OnDestroy");
                    component.destroyed = true;
                    started.Remove(component);
                }
                gameObject.destroyed = true;
                objects.Remove(gameObject);
                kept.Remove(gameObject);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string path { get; internal set; }
    }

    public static class SceneManager
    {
        static string loadedScene = string.Empty;

        public static Scene GetSceneAt(int index) { return new Scene { path = loadedScene }; }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad; the host then builds the new scene's objects.
        /// </summary>
        public static void LoadScene(string sceneName) {
            Host.Destroy(Host.objects.Where(o => !Host.kept.Contains(o)));
            loadedScene = sceneName;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class StandaloneInputModule : MonoBehaviour
    {
        public bool forceModuleActive;
    }
}
