// Stand-in for the Unity engine: the player loop (this stand-in's own entry point), the scene and
// resource registries that a host fills, scene loading, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Queue<(string obj, string method, string arg)> hostMessages = new Queue<(string, string, string)>();
        static readonly List<Task> pendingTasks = new List<Task>();
        static int building;
        static (string name, AsyncOperation op)? pendingScene;
        internal static string activeScene = string.Empty;

        /// <summary>Exceptions thrown by the project's code inside messages and coroutines.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Called after physics is due in a frame (trigger messages from overlaps).</summary>
        public static Action PhysicsStep;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;
        /// <summary>The longest a frame waits for the web requests in flight.</summary>
        public static int NetworkWaitMilliseconds = 15000;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Registers an asset for Resources.Load; a GameObject becomes a prefab outside every scene.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go) MakeAsset(go);
            resources[path] = asset;
        }
        static void MakeAsset(GameObject go)
        {
            RemoveRoot(go);
            foreach (GameObject g in Tree(go)) g.isAsset = true;
        }

        /// <summary>Queues a message from the native host, delivered at the start of the next frame.</summary>
        public static void UnitySendMessage(string obj, string method, string arg) { lock (hostMessages) hostMessages.Enqueue((obj, method, arg)); }
        /// <summary>Web requests in flight; a frame waits for them, so a reply comes within one frame of game time.</summary>
        internal static void Track(Task t) { lock (pendingTasks) pendingTasks.Add(t); }

        /// <summary>Clears the world, the time and the input (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); destroyQueue.Clear(); hostMessages.Clear(); pendingTasks.Clear(); Exceptions.Clear();
            pendingScene = null; activeScene = string.Empty; QuitRequested = false; building = 0;
            Time.Reset(); Input.Reset();
        }

        /// <summary>Loads a registered scene at once (the first scene of a run).</summary>
        public static void LoadFirstScene(string name) { DoLoadScene(name); }

        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }
        public static void RunSeconds(float seconds) => RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / Time.frameStep)));

        /// <summary>One frame of the player loop.</summary>
        public static void Step()
        {
            WaitNetwork();
            (string, string, string)[] messages;
            lock (hostMessages) { messages = hostMessages.ToArray(); hostMessages.Clear(); }
            foreach (var (obj, method, arg) in messages)
            {
                GameObject go = GameObject.Find(obj);
                if (go) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            }
            Time.Advance();
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, right after Start. Unity instead runs
            // it zero or more times per frame to keep pace with its fixed timestep.
            ForEachBehaviour("FixedUpdate");
            PhysicsStep?.Invoke();
            ForEachBehaviour("Update");
            foreach (MonoBehaviour mb in ActiveBehaviours(false)) mb.RunInvokes();
            RunCoroutines(false);
            ForEachBehaviour("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            if (pendingScene is (string name, AsyncOperation op))
            {
                pendingScene = null;
                DoLoadScene(name);
                op.doneCheck = () => true;
            }
        }

        static void WaitNetwork()
        {
            Task[] tasks;
            lock (pendingTasks) { tasks = pendingTasks.ToArray(); pendingTasks.Clear(); }
            if (tasks.Length > 0) { try { Task.WaitAll(tasks, NetworkWaitMilliseconds); } catch (AggregateException) { } }
        }

        internal static void ReportException(Exception e, Object where, string method)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception in " + where?.GetType().Name + "." + method + ": " + e);
        }

        // ---------- object tree ----------
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform.children.ToArray())
                foreach (GameObject g in Tree(c.gameObject)) yield return g;
        }

        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            foreach (GameObject r in roots.ToArray())
                foreach (GameObject g in Tree(r))
                    if (!g.destroyed && (includeInactive || g.activeInHierarchy)) yield return g;
        }

        /// <summary>Active object by name, or by a path "a/b" where the first part is a root when it starts with '/'.</summary>
        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!name.Contains('/')) return AllObjects(false).FirstOrDefault(g => g.name == name);
            string[] parts = name.TrimStart('/').Split('/');
            IEnumerable<GameObject> starts = name.StartsWith("/") ? roots.Where(r => r.activeInHierarchy && r.name == parts[0]) : AllObjects(false).Where(g => g.name == parts[0]);
            foreach (GameObject s in starts)
            {
                Transform t = parts.Length == 1 ? s.transform : s.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        static List<MonoBehaviour> ActiveBehaviours(bool includeDisabled) =>
            AllObjects(false).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => !m.destroyed && m.awoken && (includeDisabled || m.enabled)).ToList();

        static void ForEachBehaviour(string message)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours(false))
                if (!mb.destroyed && mb.enabled && mb.started && mb.gameObject.activeInHierarchy) mb.InvokeMessage(message, null);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours(false))
                if (!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) { mb.started = true; mb.InvokeMessage("Start", null); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours(true))
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (!c.done && !mb.destroyed && mb.gameObject.activeInHierarchy && c.Ready(endOfFrame)) c.Advance();
        }

        // ---------- lifecycle ----------
        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            mb.InvokeMessage("Awake", null);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.InvokeMessage("OnEnable", null);
        }

        internal static void ComponentAdded(Component c)
        {
            if (building > 0 || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            Awaken(mb);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building > 0) return;
            foreach (GameObject g in Tree(go).ToArray())
            {
                if (g != go && !g.activeSelf) continue;
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (nowActive && g.activeInHierarchy)
                    {
                        if (!mb.awoken) Awaken(mb);
                        else if (mb.enabled) mb.InvokeMessage("OnEnable", null);
                    }
                    else if (!nowActive)
                    {
                        if (mb.awoken && mb.enabled) mb.InvokeMessage("OnDisable", null);
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        /// <summary>Awake and OnEnable for every active behaviour of the trees, after their values are set.</summary>
        static void AwakenTrees(IEnumerable<GameObject> tops)
        {
            foreach (GameObject top in tops.ToArray())
                foreach (GameObject g in Tree(top).ToArray())
                    if (g.activeInHierarchy)
                        foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray()) Awaken(mb);
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        static void RunDestroys()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.at > Time.time + 1e-4f) continue;
                destroyQueue.Remove(entry);
                if (entry.obj) DestroyNow(entry.obj);
            }
        }

        /// <summary>
        /// Destroying a Transform falls through to the last branch, which only marks that Transform
        /// destroyed and leaves its GameObject and the other components in place. Unity refuses to
        /// destroy a Transform and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (GameObject g in Tree(go).Reverse().ToArray()) DestroyComponents(g);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                RemoveRoot(go);
                foreach (GameObject g in Tree(go).ToArray()) g.destroyed = true;
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponents(GameObject g) { foreach (Component c in g.components.ToArray()) DestroyComponent(c); }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) mb.InvokeMessage("OnDisable", null);
                if (mb.awoken) mb.InvokeMessage("OnDestroy", null);
                mb.StopAllCoroutines();
                mb.CancelInvoke();
            }
            c.destroyed = true;
        }

        // ---------- scenes ----------
        internal static AsyncOperation RequestScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                Console.Error.WriteLine("Scene '" + name + "' is not registered");
                return null;
            }
            var op = new AsyncOperation { doneCheck = () => false };
            pendingScene = (name, op);
            return op;
        }

        static void DoLoadScene(string name)
        {
            foreach (GameObject r in roots.ToArray()) if (!r.kept) DestroyNow(r);
            foreach (var e in destroyQueue.ToArray()) if (!e.obj) destroyQueue.Remove(e);
            activeScene = name;
            var before = new HashSet<GameObject>(roots);
            building++;
            try { scenes[name](); }
            finally { building--; }
            AwakenTrees(roots.Where(r => !before.Contains(r)));
        }

        // ---------- instantiate ----------
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneShallow();
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try { copy = CopyTree(source, map); }
            finally { building--; }
            foreach (var pair in map.ToArray())
                if (pair.Value is Component comp) { MapFields(comp, map); comp.AfterClone(map); }
            copy.isAsset = false;
            foreach (GameObject g in Tree(copy)) g.isAsset = false;
            copy.transform.parentTransform = null;
            AddRoot(copy);
            if (parent != null) copy.transform.SetParent(parent, false);
            AwakenTrees(new[] { copy });
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = (GameObject)src.CloneShallow();
            go.components = new List<Component>();
            go.kept = false; go.awoken = false;
            map[src] = go;
            foreach (Component c in src.components)
            {
                var copy = (Component)c.CloneShallow();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb) { mb.awoken = false; mb.started = false; mb.coroutines = new List<Coroutine>(); mb.invokes = new List<MonoBehaviour.InvokeEntry>(); }
                if (copy is Transform t) { t.children = new List<Transform>(); go.transform = t; }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>References to objects inside the copied tree point to their copies, as the engine does.</summary>
        static void MapFields(Component comp, Dictionary<Object, Object> map)
        {
            // Every instance field is walked, private ones included, whether or not it would be
            // serialized. So references in fields that Unity leaves out of Instantiate, such as
            // private fields without SerializeField, are remapped to the copies here too, while
            // Unity copies and remaps only serialized fields.
            for (Type t = comp.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    object value = f.GetValue(comp);
                    if (value is Object original && map.TryGetValue(original, out Object mapped)) f.SetValue(comp, mapped);
                    else if (value is UnityEngine.Events.UnityEventBase ev) f.SetValue(comp, ev.Copy());
                    else if (value is IList list && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        var mappedList = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list) mappedList.Add(item is Object itemObject && map.TryGetValue(itemObject, out Object itemCopy) ? itemCopy : item);
                        f.SetValue(comp, mappedList);
                    }
                    else if (value is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var mappedArray = (Array)arr.Clone();
                        for (int i = 0; i < mappedArray.Length; i++) if (mappedArray.GetValue(i) is Object itemObject && map.TryGetValue(itemObject, out Object itemCopy)) mappedArray.SetValue(itemCopy, i);
                        f.SetValue(comp, mappedArray);
                    }
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
        /// <summary>The scene is swapped at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);
        /// <summary>
        /// The mode is ignored, so an Additive load still destroys every root not marked kept, just
        /// as a Single load does. Unity keeps the loaded scene's objects and adds the new scene
        /// beside them.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.RequestScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.RequestScene(sceneName);
        /// <summary>
        /// As with LoadScene above, Additive is ignored and the new scene replaces the current
        /// objects, unlike Unity's additive load.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineHost.RequestScene(sceneName);
    }
}
