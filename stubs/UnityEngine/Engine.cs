// Stand-in for the Unity engine's player loop, on simulated, deterministic time. Each frame:
// Start for new scripts, FixedUpdate with a physics step every 0.02 s, Update, Invoke and
// coroutines, LateUpdate, then a scene load if one was asked for. Engine is the host's side: the
// example and the tests register scene builders, load a scene, run time, press keys and reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal const float FixedStep = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static List<Action> posted = new List<Action>();
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static bool loading;
        private static int? sceneToLoad;
        internal static int activeScene;
        internal static double time, fixedTime;
        internal static float deltaTime = FrameTime;
        internal static long frame;
        internal static System.Random random = new System.Random(0);
        internal static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), Application.productName);

        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;
            internal float repeat;
        }

        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every live object of the running scene and those kept across loads.</summary>
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void Register(int buildIndex, Action build) => scenes[buildIndex] = build;

        /// <summary>Destroys everything and starts time again, saving under a new folder.</summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.DestroyTree();
            }
            routines.Clear();
            invocations.Clear();
            posted.Clear();
            pressed.Clear();
            down.Clear();
            sceneToLoad = null;
            time = fixedTime = 0;
            frame = 0;
            random = new System.Random(0);
            QuitRequested = false;
            AudioListener.volume = 1f;
            dataPath = persistentDataPath;
        }

        /// <summary>
        /// Destroys the objects not kept by DontDestroyOnLoad, lets the registered builder make the
        /// scene's objects, then wakes them (Awake) as the engine does after loading.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            if (!scenes.ContainsKey(buildIndex))
            {
                Debug.LogError($"Scene {buildIndex} can't be loaded: it is not in the build");
                return;
            }
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.kept).ToArray())
            {
                go.DestroyTree();
            }
            activeScene = buildIndex;
            loading = true;
            try
            {
                scenes[buildIndex]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray())
            {
                Awaken(go);
            }
        }

        internal static void RequestLoad(int buildIndex) => sceneToLoad = buildIndex;

        /// <summary>Keeps an object and its children out of the running scene, as a prefab asset.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            foreach (Transform t in go.GetComponentsInTree())
            {
                objects.Remove(t.gameObject);
            }
            return go;
        }

        /// <summary>Delivers a key press: Input.GetKeyDown answers it during the next frame.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !QuitRequested; i--)
            {
                Frame();
            }
        }

        /// <summary>Runs an action on the next frame, as a plugin's callback on the main thread.</summary>
        internal static void Post(Action action) => posted.Add(action);

        private static void Frame()
        {
            frame++;
            down = pressed;
            pressed = new HashSet<KeyCode>();
            time += FrameTime;
            StartNew();
            while (fixedTime + FixedStep <= time + 1e-9)
            {
                fixedTime += FixedStep;
                deltaTime = FixedStep;
                Call("FixedUpdate");
                foreach (Rigidbody rb in Live().SelectMany(g => g.components.OfType<Rigidbody>()).ToArray())
                {
                    rb.Step(FixedStep);
                }
            }
            deltaTime = FrameTime;
            StartNew();
            Call("Update");
            foreach (Invocation inv in invocations.ToArray())
            {
                if (!inv.owner)
                {
                    invocations.Remove(inv);
                }
                else if (time >= inv.at - 1e-9)
                {
                    inv.at += inv.repeat;
                    if (inv.repeat <= 0)
                    {
                        invocations.Remove(inv);
                    }
                    Send(inv.owner, inv.method);
                }
            }
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.owner)
                {
                    routines.Remove(c);
                }
                else if (c.Due && routines.Contains(c))
                {
                    c.Step();
                }
            }
            Call("LateUpdate");
            List<Action> actions = posted;
            posted = new List<Action>();
            actions.ForEach(a => Guard("callback", a));
            if (sceneToLoad is int index)
            {
                sceneToLoad = null;
                LoadScene(index);
            }
        }

        private static IEnumerable<GameObject> Live() => objects.ToArray().Where(g => g.activeInHierarchy);

        private static IEnumerable<MonoBehaviour> Scripts() =>
            Live().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray()).Where(m => m && m.enabled && m.gameObject.activeInHierarchy);

        private static void StartNew()
        {
            foreach (MonoBehaviour m in Scripts().Where(m => m.awoken && !m.started))
            {
                m.started = true;
                Send(m, "Start");
            }
        }

        private static void Call(string method)
        {
            foreach (MonoBehaviour m in Scripts().Where(m => m.started))
            {
                if (m && m.enabled && m.gameObject.activeInHierarchy)
                {
                    Send(m, method);
                }
            }
        }

        /// <summary>Awake for each script of an object that is active, once, then for its children.</summary>
        internal static void Awaken(GameObject go)
        {
            if (loading || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!m.awoken && go.activeInHierarchy)
                {
                    m.awoken = true;
                    Send(m, "Awake");
                }
            }
            foreach (Transform child in go.transform)
            {
                Awaken(child.gameObject);
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a script's method found by name, private ones too, as the engine does.</summary>
        internal static void Send(MonoBehaviour target, string method)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, method)] = info;
            }
            if (info != null)
            {
                Guard(type.Name + "." + method, () => info.Invoke(target, null));
            }
        }

        /// <summary>An exception in a script is logged and the loop goes on, as in the engine.</summary>
        internal static T Guard<T>(string where, Func<T> action)
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                Debug.LogError("Exception in " + where + ": " + (e is TargetInvocationException t ? t.InnerException : e));
                return default;
            }
        }

        internal static void Guard(string where, Action action) => Guard(where, () => { action(); return true; });

        private static IEnumerable<Transform> GetComponentsInTree(this GameObject go) =>
            new[] { go.transform }.Concat(go.transform.children.SelectMany(c => c.gameObject.GetComponentsInTree()));
    }
}
