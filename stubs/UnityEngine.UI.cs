// Stand-in for the Unity engine's UI, events, event system and scene manager (UnityEngine.UI,
// UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement), not the engine
// itself: the members the project's scripts call, and the scene registry the host fills.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour { public Color color = Color.white; }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { }
    public class Button : Behaviour { public UnityEvent onClick = new UnityEvent(); }
    public class Toggle : Behaviour { public bool isOn; }

    public class Slider : Behaviour
    {
        float current;
        public float minValue, maxValue = 1;
        public float value { get => current; set => current = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int chosen;
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        /// <summary>Choosing an entry shows its text in the caption.</summary>
        public int value
        {
            get => chosen;
            // The value is stored as given, whereas Unity clamps it to the option range and raises
            // onValueChanged.
            set { chosen = value; if (captionText && chosen < options.Count) captionText.text = options[chosen].text; }
        }
        public void AddOptions(List<OptionData> added) { options.AddRange(added); value = chosen; }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current;
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void Awake() => current = this;
        // At start, with nothing selected, the first selected object takes the selection.
        void Start() { if (!currentSelectedGameObject) currentSelectedGameObject = firstSelectedGameObject; }
    }
}

namespace UnityEngine.SceneManagement
{
    using System.Linq;

    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>The host registers each scene with the method that builds its objects.</summary>
    public static class SceneManager
    {
        static readonly List<(Scene scene, Action build)> scenes = new List<(Scene, Action)>();
        static Scene active;
        static (Scene scene, Action build, AsyncOperation op)? pending;

        public static void Register(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.scene.name == name);
            scenes.Add((new Scene { name = name, buildIndex = buildIndex }, build));
        }

        public static Scene GetActiveScene() => active;
        internal static bool InBuild(string name) => scenes.Exists(s => s.scene.name == name);
        public static void LoadScene(string name) => Queue(scenes.FindIndex(s => s.scene.name == name), name, null);
        public static void LoadScene(int buildIndex) => Queue(scenes.FindIndex(s => s.scene.buildIndex == buildIndex), buildIndex.ToString(), null);
        public static AsyncOperation LoadSceneAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Queue(scenes.FindIndex(s => s.scene.name == name), name, op);
            return op;
        }

        static void Queue(int index, string name, AsyncOperation op)
        {
            if (index < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            else pending = (scenes[index].scene, scenes[index].build, op);
        }

        internal static void Reset() { pending = null; active = default; }

        /// <summary>At the end of a frame: the loaded scene's objects give way to the new scene's.</summary>
        internal static void EndFrame()
        {
            if (pending == null) return;
            var (scene, build, op) = pending.Value;
            pending = null;
            foreach (GameObject go in Engine.objects.Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(go);
            Engine.loading = true;
            build();
            Engine.loading = false;
            active = scene;
            foreach (GameObject go in Engine.objects.Where(g => g.transform.parent == null && !g.IsAsset).ToList()) Engine.AwakeTree(go);
            if (op != null) op.isDone = true;
        }
    }
}
