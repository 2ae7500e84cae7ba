// Stand-in for Unity: the player loop (scene roots, messages found by name, frames, deferred Destroy) and the host-facing controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        static string s_projectRoot;
        static int s_loading;
        internal static int s_frame;
        static readonly List<GameObject> s_roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The checkout root: the folder holding Game.csproj above the program or the working folder.</summary>
        public static string projectRoot
        {
            get { return s_projectRoot ?? (s_projectRoot = findRoot(AppContext.BaseDirectory) ?? findRoot(Environment.CurrentDirectory) ?? Environment.CurrentDirectory); }
            set { s_projectRoot = value; }
        }
        static string findRoot(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return d.FullName;
            return null;
        }

        /// <summary>The fixed Time.deltaTime step of one frame (seconds).</summary>
        public static float frameTime { get; set; } = 1f / 30f;
        /// <summary>Set by Application.Quit().</summary>
        public static bool quitRequested { get; set; }
        /// <summary>Exceptions thrown out of messages and coroutines (Unity logs them and goes on).</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();
        static Dictionary<FieldInfo, object[]> s_staticTables;
        static readonly List<FieldInfo> s_singletons = new List<FieldInfo>();

        internal static bool loading { get { return s_loading > 0; } }
        internal static void beginLoading() { s_loading++; }
        internal static void endLoading() { s_loading--; }

        /// <summary>Destroys everything and clears input, time and quit state.</summary>
        public static void reset()
        {
            foreach (GameObject go in s_roots.ToArray()) destroyNow(go);
            s_roots.Clear(); s_behaviours.Clear(); s_destroyQueue.Clear(); s_timedDestroy.Clear();
            exceptions.Clear();
            quitRequested = false;
            Time.reset();
            Input.reset();
            Resources.clearCache();
            // Unity reloads the scripts' domain when play starts again: the game's singletons start over, and its static
            // tables (dictionaries, lists) hold again what their initializers put in them (kept from the first reset).
            if (s_staticTables == null)
            {
                s_staticTables = new Dictionary<FieldInfo, object[]>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Game"))
                    foreach (Type t in a.GetTypes().Where(t => !t.ContainsGenericParameters))
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (f.IsLiteral) continue;
                            if (f.FieldType == t && !f.IsInitOnly) s_singletons.Add(f);
                            else if (typeof(ICollection).IsAssignableFrom(f.FieldType) && f.GetValue(null) is ICollection c)
                            {
                                var l = new List<object>();
                                if (c is IDictionary d) foreach (DictionaryEntry e in d) l.Add(e); else foreach (object o in c) l.Add(o);
                                // The snapshot keeps the same element objects, not copies, so
                                // changes made to those objects during play survive the refill.
                                s_staticTables[f] = l.ToArray();
                            }
                        }
            }
            // Only fields typed as their own class are nulled, and only the collections
            // snapshotted at the first reset are refilled; other statics such as counters, flags,
            // arrays and readonly instances keep what the last run left, whereas a Unity domain
            // reload runs every static initializer again.
            foreach (FieldInfo f in s_singletons) f.SetValue(null, null);
            foreach (var kv in s_staticTables)
            {
                object c = kv.Key.GetValue(null);
                if (c is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in kv.Value) d[e.Key] = e.Value; }
                else if (c is IList l && !(c is Array)) { l.Clear(); foreach (object o in kv.Value) l.Add(o); }
            }
        }

        /// <summary>Builds objects from placeholder text as scene objects: all are made and wired first, then Awake/OnEnable.</summary>
        public static GameObject loadPlaceholder(string text) { return Placeholder.load(text, false); }

        /// <summary>Every live scene object, depth first from the scene roots.</summary>
        public static IEnumerable<GameObject> allObjects()
        {
            return s_roots.ToArray().Where(g => g.isAlive).SelectMany(g => g.subtree(true)).ToList();
        }

        /// <summary>The active object whose name, or path, ends with the given text.</summary>
        public static GameObject findActive(string nameOrPathSuffix)
        {
            var all = allObjects().Where(g => g.activeInHierarchy).ToList();
            return all.FirstOrDefault(g => g.name == nameOrPathSuffix)
                ?? all.FirstOrDefault(g => ("/" + pathOf(g)).EndsWith("/" + nameOrPathSuffix.TrimStart('/')))
                ?? all.FirstOrDefault(g => pathOf(g).EndsWith(nameOrPathSuffix));
        }

        public static string pathOf(GameObject go)
        {
            if ((object)go == null) return "";
            Transform p = go.transform.parent;
            return p == null ? go.name : pathOf(p.gameObject) + "/" + go.name;
        }

        /// <summary>OnApplicationQuit to every script.</summary>
        public static void quit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (mb.isAlive && !mb.gameObject.m_asset) send(mb, "OnApplicationQuit");
        }

        public static void pressKey(KeyCode k) { Input.press(k); }
        public static void touch(Vector2 screenPos) { Input.touchAt(screenPos); }

        public static void frames(int n) { for (int i = 0; i < n; i++) frame(); }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines and Destroy, then time and input advance.</summary>
        public static void frame()
        {
            s_frame++;
            foreach (var kv in s_timedDestroy.ToArray())
                if (Time.time >= kv.Value - 1e-5f) { s_timedDestroy.Remove(kv); Object.Destroy(kv.Key); }
            foreach (MonoBehaviour mb in live())
                if (mb.m_onEnabled && !mb.m_started) { mb.m_started = true; send(mb, "Start"); }
            // FixedUpdate is never sent and no physics step runs, whereas Unity runs both before
            // Update.
            foreach (MonoBehaviour mb in live()) if (mb.m_onEnabled && mb.m_started) send(mb, "Update");
            foreach (MonoBehaviour mb in live()) foreach (Coroutine co in mb.m_coroutines.ToArray()) co.resume(false);
            foreach (MonoBehaviour mb in live()) if (mb.m_onEnabled && mb.m_started) send(mb, "LateUpdate");
            // OnGUI is sent once a frame with no GUI event, whereas Unity calls it at least twice
            // a frame, once for each event such as Layout and Repaint.
            foreach (MonoBehaviour mb in live()) if (mb.m_onEnabled) send(mb, "OnGUI");
            foreach (MonoBehaviour mb in live()) foreach (Coroutine co in mb.m_coroutines.ToArray()) co.resume(true);
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                destroyNow(o);
            }
            s_behaviours.RemoveAll(mb => !mb.isAlive);
            Time.advance(frameTime);
            Input.advance();
        }
        static List<MonoBehaviour> live()
        {
            return s_behaviours.Where(mb => mb.isAlive && !mb.gameObject.m_asset && mb.gameObject.activeInHierarchy).ToList();
        }

        // ---- registration and object tree ----
        internal static void register(GameObject go)
        {
            if (s_loading > 0 && Placeholder.s_asset) go.m_asset = true;
            else s_roots.Add(go);
        }
        internal static void unregister(GameObject go) { s_roots.Remove(go); }
        internal static void added(Component c) { if (c is MonoBehaviour mb) s_behaviours.Add(mb); }
        internal static void reparented(GameObject go)
        {
            if (go.m_asset) return;
            s_roots.Remove(go);
            if (go.transform.parent == null) s_roots.Add(go);
        }
        internal static int rootIndex(GameObject go) { return s_roots.IndexOf(go); }
        internal static void setRootIndex(GameObject go, int index)
        {
            if (!s_roots.Remove(go)) return;
            s_roots.Insert(Math.Max(0, Math.Min(index, s_roots.Count)), go);
        }

        // ---- messages ----
        internal static MethodInfo findMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            return s_methods[key] = found;
        }

        internal static void send(Component c, string message)
        {
            MethodInfo m = findMethod(c.GetType(), message, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, null);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { report(e.InnerException ?? e); }
        }
        internal static void report(Exception e)
        {
            exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        // Sends Awake / OnEnable / OnDisable as the script's object becomes active or inactive.
        internal static void refresh(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (s_loading > 0 || go is null || go.m_asset) return;
            if (mb.isAlive && go.activeInHierarchy && !mb.m_awoken)
            {
                mb.m_awoken = true;
                send(mb, "Awake");
            }
            bool run = mb.isAlive && go.activeInHierarchy && mb.m_awoken;
            if (run && mb.enabled && !mb.m_onEnabled) { mb.m_onEnabled = true; send(mb, "OnEnable"); }
            else if ((!run || !mb.enabled) && mb.m_onEnabled) { mb.m_onEnabled = false; send(mb, "OnDisable"); }
            if (!mb.isAlive || !go.activeInHierarchy) mb.StopAllCoroutines();
        }
        internal static void refreshTree(GameObject root)
        {
            if (s_loading > 0 || root.m_asset) return;
            foreach (GameObject g in root.subtree(true).ToList())
                foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToList()) refresh(mb);
        }

        // ---- destroy ----
        internal static void destroyAtEndOfFrame(Object o) { if (!s_destroyQueue.Contains(o)) s_destroyQueue.Add(o); }
        internal static void destroyLater(Object o, float when) { s_timedDestroy.Add(new KeyValuePair<Object, float>(o, when)); }

        internal static void destroyNow(Object o)
        {
            if ((object)o == null || o.m_destroyed) return;
            if (o is GameObject go)
            {
                var tree = go.subtree(true).ToList();
                foreach (GameObject g in tree)
                    foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToList())
                        if (mb.m_onEnabled) { mb.m_onEnabled = false; send(mb, "OnDisable"); }
                foreach (GameObject g in tree)
                    foreach (MonoBehaviour mb in g.m_components.OfType<MonoBehaviour>().ToList())
                        if (mb.m_awoken) send(mb, "OnDestroy");
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_components) { c.m_destroyed = true; if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); } }
                    g.m_destroyed = true;
                }
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                s_roots.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying a Transform is not allowed"); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_onEnabled) { mb.m_onEnabled = false; send(mb, "OnDisable"); }
                    if (mb.m_awoken) send(mb, "OnDestroy");
                    mb.StopAllCoroutines();
                }
                c.m_destroyed = true;
                c.gameObject?.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }
    }
}
