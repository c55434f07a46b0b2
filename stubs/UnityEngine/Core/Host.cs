// Stand-in only (no Unity counterpart): the engine's host loop. It keeps the live objects, runs
// frames (Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, destroys), loads
// the scenes that the player registers, and holds the player's mouse and held keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(Object target, float at)> toDestroy = new List<(Object, float)>();
        private static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        private static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> kept = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static Vector3 lastMousePosition;
        private static int deferDepth;
        private static (string name, AsyncOperation op, bool async)? pendingScene;

        internal static string ActiveSceneName = "";
        internal static bool Deferring
        {
            get { return deferDepth > 0; }
        }

        /// <summary>The folder behind Application.persistentDataPath.</summary>
        public static string DataPath { get; set; } = Path.GetFullPath("userdata");

        private static Vector3 mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        /// <summary>
        /// The mouse position in screen pixels (the player's `point` command); it starts at the
        /// middle of the screen.
        /// </summary>
        public static Vector3 MousePosition
        {
            get { return mousePosition; }
            set
            {
                mousePosition = value;
                MouseMoves++;
            }
        }

        /// <summary>How many times the mouse was moved.</summary>
        internal static int MouseMoves { get; private set; }

        /// <summary>How far the mouse moved since the frame before (the mouse's delta control).</summary>
        public static Vector2 MouseDelta { get; private set; }

        public static bool QuitRequested { get; internal set; }

        public static bool IsHeld(string name)
        {
            return held.Contains(name) || kept.Contains(name);
        }

        public static bool AnyHeld
        {
            get { return held.Count > 0 || kept.Count > 0; }
        }

        /// <summary>Holds a key or input action down for the next frame.</summary>
        public static void Hold(string name)
        {
            held.Add(name);
        }

        /// <summary>Holds a key or input action down until it is released (the player's `hold` and `release`).</summary>
        public static void Keep(string name, bool down)
        {
            if (down)
            {
                kept.Add(name);
            }
            else
            {
                kept.Remove(name);
            }
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes[name] = (buildIndex, build);
        }

        internal static string SceneName(int buildIndex)
        {
            return scenes.First(s => s.Value.index == buildIndex).Key;
        }

        /// <summary>Builds objects as a scene file would: values are set before Awake and OnEnable run.</summary>
        public static void Build(Action build)
        {
            deferDepth++;
            int from = objects.Count;
            try
            {
                build();
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0)
            {
                foreach (GameObject go in objects.Skip(from).ToList())
                {
                    if (go.activeInHierarchy)
                    {
                        foreach (Component c in go.components.ToList())
                        {
                            Lifecycle.Wake(c);
                        }
                    }
                }
            }
        }

        /// <summary>Keeps a prefab: outside every scene and never active there; its copies take its own active state.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefabAsset = true;
            go.sceneName = null;
            Changed();
            return go;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            Changed();
        }

        private static int version;
        private static int cachedVersion = -1;
        private static List<GameObject> activeObjects;
        private static List<Object> activeObjectsAndComponents;

        /// <summary>Counts the changes of what is active, enabled, parented or alive (caches compare it).</summary>
        internal static int Version
        {
            get { return version; }
        }

        /// <summary>Called on every change of what is active, enabled, parented or alive.</summary>
        internal static void Changed()
        {
            version++;
        }

        private static void Refresh()
        {
            if (cachedVersion == version)
            {
                return;
            }
            activeObjects = objects.Where(g => g.activeInHierarchy && InScene(g)).ToList();
            activeObjectsAndComponents = new List<Object>();
            foreach (GameObject g in activeObjects)
            {
                activeObjectsAndComponents.Add(g);
                activeObjectsAndComponents.AddRange(g.components.Where(c => c && (!(c is Behaviour b) || b.isEnabled)));
            }
            cachedVersion = version;
        }

        internal static IEnumerable<GameObject> Roots()
        {
            return objects.Where(g => !g.destroyed && g.transform.parent == null && !g.isPrefabAsset && g.sceneName != null).ToList();
        }

        private static bool InScene(GameObject g)
        {
            return !g.destroyed && !g.transform.root.gameObject.isPrefabAsset && g.transform.root.gameObject.sceneName != null;
        }

        internal static IEnumerable<GameObject> SceneGameObjects(bool includeInactive)
        {
            if (!includeInactive)
            {
                Refresh();
                return activeObjects;
            }
            return objects.Where(InScene).ToList();
        }

        internal static IEnumerable<Object> SceneObjects(bool includeInactive)
        {
            if (!includeInactive)
            {
                Refresh();
                return activeObjectsAndComponents;
            }
            return AllSceneObjects();
        }

        private static IEnumerable<Object> AllSceneObjects()
        {
            foreach (GameObject g in SceneGameObjects(true))
            {
                yield return g;
                foreach (Component c in g.components.ToList())
                {
                    if (c)
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            toDestroy.Add((target, Time.time + delay));
        }

        internal static void DestroyNow(Object target)
        {
            Changed();
            if (target is GameObject go)
            {
                foreach (Transform t in go.transform.Subtree().Reverse().ToList())
                {
                    DestroyOne(t.gameObject);
                }
                go.transform.SetParent(null, false);
            }
            else if (target is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject. Unity instead refuses
                // to destroy a Transform component and logs an error.
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
                Changed();
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void DestroyOne(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            Changed();
            objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            if (c.awoken && c.gameObject.activeInHierarchy && c is Behaviour b && b.isEnabled)
            {
                Lifecycle.Call(c, "OnDisable");
            }
            if (c.awoken)
            {
                Lifecycle.Call(c, "OnDestroy");
            }
            c.destroyed = true;
            Changed();
        }

        private static List<MonoBehaviour> Running()
        {
            Refresh();
            return activeObjects
                .SelectMany(g => g.components.OfType<MonoBehaviour>())
                .Where(b => b.isEnabled && !b.destroyed)
                .ToList();
        }

        private static void Each(string message, List<MonoBehaviour> list)
        {
            foreach (MonoBehaviour b in list)
            {
                if (b.isActiveAndEnabled && !b.destroyed && Lifecycle.Has(b, message))
                {
                    Lifecycle.Call(b, message);
                }
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                Frame();
            }
        }

        private static void Frame()
        {
            Time.Advance();
            MouseDelta = MousePosition - lastMousePosition;
            lastMousePosition = MousePosition;
            // Behaviours that a Start creates or enables get their Start in the same frame too.
            List<MonoBehaviour> starting;
            while ((starting = Running().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour b in starting)
                {
                    if (b.isActiveAndEnabled && !b.started)
                    {
                        b.started = true;
                        Lifecycle.Call(b, "Start");
                    }
                }
            }
            List<MonoBehaviour> running = Running().Where(b => b.started).ToList();
            // FixedUpdate runs exactly once per frame here, just before Update. Unity's player
            // loop runs it on a fixed timestep, so it can run zero or several times in one frame.
            Each("FixedUpdate", running);
            Each("Update", running);
            foreach (MonoBehaviour b in AllBehaviours())
            {
                foreach (Coroutine c in b.coroutines.ToList())
                {
                    c.Step();
                }
                RunInvokes(b);
            }
            Each("LateUpdate", running);
            foreach (MonoBehaviour b in AllBehaviours())
            {
                foreach (Coroutine c in b.coroutines.Where(c => c.AtEndOfFrame).ToList())
                {
                    c.Step(true);
                }
            }
            foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToList())
            {
                toDestroy.Remove(d);
                DestroyNow(d.target);
            }
            ProgressSceneLoad();
            held.Clear();
        }

        private static List<MonoBehaviour> AllBehaviours()
        {
            Refresh();
            return activeObjects.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();
        }

        private static void RunInvokes(MonoBehaviour b)
        {
            foreach (PendingInvoke inv in b.invokes.Where(i => i.At <= Time.time).ToList())
            {
                if (inv.Rate >= 0f)
                {
                    inv.At += Math.Max(inv.Rate, Time.deltaTime);
                }
                else
                {
                    b.invokes.Remove(inv);
                }
                Lifecycle.Call(b, inv.Method);
            }
        }

        internal static AsyncOperation RequestScene(string name, bool async)
        {
            AsyncOperation op = new AsyncOperation();
            pendingScene = (name, op, async);
            return op;
        }

        private static void ProgressSceneLoad()
        {
            if (pendingScene == null)
            {
                return;
            }
            var (name, op, async) = pendingScene.Value;
            // An async load gains 0.3 progress at each frame end, up to 0.9. A synchronous load
            // jumps straight to 0.9. So, with activation allowed, a synchronous load finishes at
            // the end of the frame that requested it, and an async one finishes at the third frame
            // end it sees. Unity's progress follows the real loading work instead.
            op.progress = async ? Math.Min(0.9f, op.progress + 0.3f) : 0.9f;
            if (op.progress < 0.9f || !op.allowSceneActivation)
            {
                return;
            }
            pendingScene = null;
            LoadNow(name);
            op.Complete();
        }

        private static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var entry))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Scene old = SceneManager.GetActiveScene();
            foreach (GameObject root in Roots().Where(r => r.sceneName != DontDestroyScene).ToList())
            {
                DestroyNow(root);
            }
            if (old.IsValid())
            {
                SceneManager.RaiseUnloaded(old);
            }
            ActiveSceneName = name;
            Changed();
            Time.SceneLoaded();
            Build(entry.build);
            Scene now = SceneManager.GetActiveScene();
            SceneManager.RaiseLoaded(old, now);
        }

        /// <summary>Destroys every object and forgets the loaded scene, the held keys and time (for a new run).</summary>
        public static void Reset()
        {
            Changed();
            foreach (GameObject go in objects.ToList())
            {
                DestroyOne(go);
            }
            objects.Clear();
            toDestroy.Clear();
            held.Clear();
            kept.Clear();
            pendingScene = null;
            ActiveSceneName = "";
            QuitRequested = false;
            MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            lastMousePosition = MousePosition;
            MouseDelta = Vector2.zero;
            Time.Reset();
        }

        /// <summary>
        /// Ends the run as the engine does when the application quits: OnApplicationQuit to each
        /// active behaviour, then every object is destroyed (OnDisable, OnDestroy).
        /// </summary>
        public static void Quit()
        {
            Each("OnApplicationQuit", Running());
            foreach (GameObject root in Roots().ToList())
            {
                DestroyNow(root);
            }
        }

        internal sealed class PendingInvoke
        {
            public PendingInvoke(string method, float at, float rate)
            {
                Method = method;
                At = at;
                Rate = rate;
            }

            public string Method { get; }
            public float At { get; set; }
            public float Rate { get; }
        }
    }
}
