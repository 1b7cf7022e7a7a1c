// Stand-in for the Unity engine (UnityEngine), not the engine itself: objects, components, the
// frame loop, Invoke, coroutines, input and settings, with only what the project's scripts call
// and what the start needs to drive them. Written from the scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        internal bool destroyed;
        public string name;
        public HideFlags hideFlags;

        // A destroyed object compares equal to null and tests false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        internal Object Copy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj, float t = 0) => Engine.doomed.Add((obj, Time.time + t));
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>
        /// Unlike Unity, which can also clone a component and return the copy's component, this
        /// stub casts the original to GameObject, so passing a component throws
        /// InvalidCastException.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject go = Engine.Clone((GameObject)(Object)original, null);
            go.transform.position = position;
            go.transform.rotation = rotation;
            if (go.InScene) Engine.AwakeTree(go);
            return (T)(Object)go;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.SceneObjects().SelectMany(go => go.components.Prepend<Object>(go)).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true, asset;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this, name = name };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        /// <summary>For the host: an asset such as a prefab, kept out of the scene.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        internal bool IsAsset => transform.root.gameObject.asset;
        /// <summary>Active and part of the scene, not an asset.</summary>
        internal bool InScene => activeInHierarchy && !IsAsset;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            List<Behaviour> live = Engine.Behaviours(this).Where(b => b.Live).ToList();
            active = value;
            if (!value) live.ForEach(b => Engine.Disable(b, true));
            else if (InScene && !Engine.loading) Engine.AwakeTree(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.Where(c => c.gameObject.active)
                .SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            // The editor saves public strings as "", never null.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.FieldType == typeof(string) && f.GetValue(c) == null) f.SetValue(c, "");
            components.Add(c);
            if (InScene && !Engine.loading) Engine.Awake(c);
            return c;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool started;
        internal bool Live => isEnabled && awoken && !destroyed && gameObject.InScene;
        /// <summary>
        /// This stub never sends OnEnable, neither here when enabled turns true nor from
        /// SetActive(true); Unity calls OnEnable in both cases.
        /// </summary>
        public bool enabled
        {
            get => isEnabled;
            set { if (!value && Live) Engine.Disable(this, false); isEnabled = value; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        /// <summary>
        /// A yielded nested Coroutine is not waited on in this stub: Resume stores neither a wait
        /// time nor an operation for it, so the outer routine continues the next frame, while Unity
        /// waits until the nested routine finishes.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { Engine.Resume(new Engine.Routine { owner = this, body = routine }); return new Coroutine(); }
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>Reparenting keeps the world pose.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position; Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p; rotation = r;
            }
        }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            // In this stub, world position ignores every parent's localScale; Unity applies the
            // parent's scale as well, so child positions under a scaled parent differ from
            // Unity's.
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public void LookAt(Vector3 target, Vector3 worldUp)
        {
            if ((target - position).magnitude > 0) rotation = Quaternion.LookRotation(target - position, worldUp);
        }
        public void LookAt(Vector3 target) => LookAt(target, Vector3.up);
    }

    /// <summary>
    /// The frame loop the host calls: Start, FixedUpdate and the physics step, Update, due Invokes
    /// and coroutines, then destruction and scene loads at the end of the frame.
    /// </summary>
    public static class Engine
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float until; public AsyncOperation op; public int frame; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        internal static bool loading;
        static int frameCount;

        public static void Frame(float dt)
        {
            frameCount++;
            // Unlike Unity, where fixedDeltaTime is a set interval (0.02 by default) that
            // timeScale does not change, this stub sets it to each frame's scaled step.
            Time.deltaTime = Time.fixedDeltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (Behaviour b in LiveBehaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            if (Time.deltaTime > 0)
            {
                // This stub sends FixedUpdate and steps physics exactly once per frame, and skips
                // both at time scale zero; Unity may run zero or several fixed steps in a frame.
                foreach (Behaviour b in LiveBehaviours()) if (b.Live) Send(b, "FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            foreach (Behaviour b in LiveBehaviours()) if (b.Live && b.started) Send(b, "Update");
            foreach (var call in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.owner) Send(call.owner, call.method);
            }
            foreach (Routine r in routines.ToList())
                if (r.frame < frameCount && Time.time >= r.until && (r.op == null || r.op.isDone)) Resume(r);
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
            Input.keysDown.Clear();
            Input.inputString = "";
            SceneManagement.SceneManager.EndFrame();
        }

        /// <summary>Clears the objects, timers, input, pads and settings of a run, for a new one.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(DestroyNow);
            doomed.Clear(); invokes.Clear(); routines.Clear();
            Time.time = 0; Time.timeScale = 1;
            PlayerPrefs.values.Clear();
            Input.joystickNames.Clear();
            Application.quitRequested = false;
            SystemInfo.supportsImageEffects = true;
            Screen.SetResolution(1280, 720, false);
            QualitySettings.SetQualityLevel(3);
            QualitySettings.vSyncCount = 1;
            XInputDotNetPure.GamePad.Reset();
            SceneManagement.SceneManager.Reset();
        }

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => g.InScene).ToList();
        static List<Behaviour> LiveBehaviours() => objects.SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.Live).ToList();
        internal static IEnumerable<Behaviour> Behaviours(GameObject go) =>
            go.components.OfType<Behaviour>().Concat(go.transform.children.SelectMany(c => Behaviours(c.gameObject)));

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (c is Behaviour b) Send(b, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.active) return;
            foreach (Component c in go.components.ToList()) Awake(c);
            foreach (Transform child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        internal static void Disable(Behaviour b, bool stopRoutines)
        {
            if (stopRoutines) routines.RemoveAll(r => r.owner == b);
            Send(b, "OnDisable");
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b.Live) Disable(b, true);
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject go = new GameObject(parent == null ? source.name + "(Clone)" : source.name) { tag = source.tag, active = source.active };
            go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)c.Copy();
                copy.gameObject = go;
                copy.awoken = false;
                if (copy is Behaviour b) b.started = false;
                go.components.Add(copy);
            }
            foreach (Transform child in source.transform.children) Clone(child.gameObject, go.transform);
            return go;
        }

        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            try
            {
                if (!r.body.MoveNext()) return;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            r.frame = frameCount;
            r.until = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            r.op = r.body.Current as AsyncOperation;
            routines.Add(r);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message method found up the class chain, whatever its access.</summary>
        internal static void Send(Component target, string method, params object[] args)
        {
            if (!messages.TryGetValue((target.GetType(), method), out MethodInfo m))
                messages[(target.GetType(), method)] = m = FindMessage(target.GetType(), method, args.Length);
            if (m == null) return;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, a script's exception is logged and the frame goes on.
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + m.DeclaringType.Name + "." + method + ")");
            }
        }

        static MethodInfo FindMessage(Type type, string method, int arguments)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == arguments);
                if (m != null) return m;
            }
            return null;
        }

        internal static void SendToObject(GameObject go, string method, object arg)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) if (b.awoken) Send(b, method, arg);
        }
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class UnityException : Exception { }

    public static class Time
    {
        public static float deltaTime, fixedDeltaTime, time, timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host ends when it reads it.</summary>
        public static bool quitRequested;
        public static void Quit() => quitRequested = true;
        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.InBuild(levelName);
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, Assembly.GetEntryAssembly().GetName().Name + "_Data");
    }

    public enum KeyCode { Backspace, Delete, Return, BackQuote, UpArrow }

    /// <summary>Keys down this frame and the text typed this frame, set by the host.</summary>
    public static class Input
    {
        public static string inputString = "";
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly List<string> joystickNames = new List<string>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static string[] GetJoystickNames() => joystickNames.ToArray();
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static bool fullScreen;
        /// <summary>
        /// This stub always returns these three sizes; Unity returns the modes the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int level = 3;
        public static int vSyncCount = 1;
        public static string[] names => (string[])levels.Clone();
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class SystemInfo { public static bool supportsImageEffects = true; }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// These draw nothing in this stub; Unity draws gizmos in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
