// Stand-in for Unity: the loader of blank placeholder prefabs/scenes (what Unity's asset files are here).
//
// Placeholder format: plain text, one object a line, children indented deeper than their parent.
//   # a comment
//   Root: ComponentA, ComponentB partId=12 stateName=Idle_Front
//     ChildName: ComponentC text="two words"
//       GrandChild
//     Hidden: Text active=false
// - "Name" alone is an object with no components but its Transform; "Name: A, B" gives it components,
//   looked up by class name (simple or full) in every loaded assembly (the game's types are in "Game").
//   RectTransform may be named as a component; children of a RectTransform object get one too.
// - field=value sets a field or settable property of the nearest component named before it that has
//   it (else of any component on the object); "field.sub=value" a field of a [Serializable] value in a field
//   ("list.0.sub=value": of element 0 of a List<> of them, added when missing).
//   The serialization rules below leave a field that the text sets as it is ("list=" stays an empty list). Values: numbers, true/false, enum names, strings (quote
//   them when they hold spaces), "x,y[,z]" for vectors, "r,g,b[,a]" for colours, "a,b,c" for
//   arrays/lists of scalars, "1,2;3,4" for arrays/lists of vectors or colours. An asset-typed field
//   (Sprite, AudioClip, Material, ...) takes Resources path "Icons/Apple" if that exists, else a blank
//   asset of that name; a Component/GameObject-typed field given a path without "@" takes the prefab at that
//   Resources path (a scene's reference to a prefab asset), and nothing ("field=") is None. "@path" refers to another object by path below this object ("@Frame/Text"),
//   "@/path" from the placeholder's root, "@." to the object itself; a Component-typed field takes
//   that object's component of the field's type. Lists of references: "@a,@b". A UnityEvent field (a Button's
//   onClick...) takes persistent listeners as Unity's inspector sets them: "@/Canvas/Panel:LoginManager.Open", several
//   comma separated; "GameObject.method" names a method of the object itself.
// - Object keys (when no component has such a field): active=false, layer=N, tag=T.
// After building, Unity's serialization rules are applied: serialized strings/arrays/lists/[Serializable]
// values are never null, and Component/GameObject references left empty (not [HideInInspector] ones) are wired to blank children named
// after the field (an existing child of that name is used). Scene loads then get Awake/OnEnable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class Placeholder
    {
        internal static bool s_asset;
        static int s_depth; // prefabs load while a scene's fields are assigned
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        class Pending { public GameObject go; public Component comp; public string key, value; }

        internal static GameObject load(string text, bool asset)
        {
            bool wasAsset = s_asset;
            s_asset = asset;
            s_depth++;
            StandIn.beginLoading();
            var roots = new List<GameObject>();
            try
            {
                var stack = new List<KeyValuePair<int, GameObject>>();
                var pending = new List<Pending>();
                foreach (string raw in text.Replace("\r", "").Split('\n'))
                {
                    string line = raw.TrimEnd();
                    string body = line.TrimStart();
                    if (body.Length == 0 || body.StartsWith("#")) continue;
                    int indent = line.Length - body.Length;
                    while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
                    GameObject parent = stack.Count > 0 ? stack[stack.Count - 1].Value : null;
                    GameObject go = buildLine(body, parent, pending);
                    if (parent == null) roots.Add(go);
                    stack.Add(new KeyValuePair<int, GameObject>(indent, go));
                }
                foreach (Pending p in pending) assign(p, roots);
                foreach (GameObject root in roots)
                    foreach (GameObject g in root.subtree(true).ToList())
                        foreach (Component c in g.m_components.ToList())
                            if (!(c is Transform)) Serialization.fillNulls(c, true);
                Serialization.s_blanks.Clear();
            }
            finally
            {
                StandIn.endLoading(); s_asset = wasAsset;
                if (--s_depth == 0) Serialization.s_written.Clear();
            }
            if (!asset) foreach (GameObject root in roots) StandIn.refreshTree(root);
            return roots.FirstOrDefault();
        }

        static GameObject buildLine(string body, GameObject parent, List<Pending> pending)
        {
            int colon = body.IndexOf(':');
            string name = (colon < 0 ? body : body.Substring(0, colon)).Trim();
            var go = new GameObject(name);
            if (parent != null)
            {
                if (parent.transform is RectTransform) go.AddComponent<RectTransform>();
                go.transform.SetParent(parent.transform, false);
            }
            Component last = null;
            if (colon < 0) return go;
            foreach (string token in tokens(body.Substring(colon + 1)))
            {
                int eq = token.IndexOf('=');
                if (eq < 0)
                {
                    foreach (string cn in token.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Type t = findType(cn.Trim());
                        if (t == null) { Debug.LogError("Placeholder: no component type " + cn); continue; }
                        last = go.GetComponent(t) ?? go.AddComponent(t);
                    }
                }
                else pending.Add(new Pending { go = go, comp = last, key = token.Substring(0, eq), value = unquote(token.Substring(eq + 1)) });
            }
            return go;
        }

        static IEnumerable<string> tokens(string s)
        {
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char ch in s)
            {
                if (ch == '"') quoted = !quoted;
                if (char.IsWhiteSpace(ch) && !quoted) { if (sb.Length > 0) yield return sb.ToString(); sb.Clear(); }
                else sb.Append(ch);
            }
            if (sb.Length > 0) yield return sb.ToString();
        }
        static string unquote(string v) { return v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"' ? v.Substring(1, v.Length - 2).Replace("\\n", "\n") : v; }

        internal static Type findType(string name)
        {
            if (s_types.TryGetValue(name, out Type t)) return t;
            t = search(name);
            if (t == null)
            {
                // The game's assembly (and those it uses, GAF...) may not be loaded yet when nothing has touched their types.
                try { foreach (AssemblyName n in Assembly.Load(new AssemblyName("Game")).GetReferencedAssemblies()) Assembly.Load(n); }
                catch (System.IO.IOException) { }
                t = search(name);
            }
            if (t != null) s_types[name] = t;
            return t;
        }
        static Type search(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                Type t = types.FirstOrDefault(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name));
                if (t != null) return t;
            }
            return null;
        }

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static void assign(Pending p, List<GameObject> roots)
        {
            var order = new List<Component>();
            if (p.comp != null) order.Add(p.comp);
            order.AddRange(p.go.m_components.Where(c => c != p.comp));
            int dot = p.key.LastIndexOf('.');
            foreach (Component c in order)
            {
                if (dot > 0)
                {
                    // "pose.front=...": a field of a [Serializable] value held in a field of the component.
                    object owner = c;
                    foreach (string k in p.key.Substring(0, dot).Split('.')) owner = owner == null ? null : owner is IList l && int.TryParse(k, out int i) ? element(l, i) : fieldOf(owner.GetType(), k)?.GetValue(owner);
                    FieldInfo nf = owner == null ? null : fieldOf(owner.GetType(), p.key.Substring(dot + 1));
                    if (nf != null) { nf.SetValue(owner, parse(p.value, nf.FieldType, p.go, roots)); Serialization.s_written.Add((owner, nf.Name)); return; }
                    continue;
                }
                for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                {
                    FieldInfo f = t.GetField(p.key, Members | BindingFlags.DeclaredOnly);
                    if (f != null && !f.IsStatic) { f.SetValue(c, parse(p.value, f.FieldType, p.go, roots)); Serialization.s_written.Add((c, f.Name)); return; }
                    PropertyInfo pr = t.GetProperty(p.key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (pr != null && pr.CanWrite) { pr.SetValue(c, parse(p.value, pr.PropertyType, p.go, roots)); return; }
                }
            }
            switch (p.key)
            {
                case "active": p.go.setActiveRaw(bool.Parse(p.value)); return;
                case "layer": p.go.layer = int.Parse(p.value); return;
                case "tag": p.go.tag = p.value; return;
            }
            Debug.LogError("Placeholder: no field " + p.key + " on " + p.go.name);
        }

        // Element i of a List<> of [Serializable] values, added (with those before it) when the list is shorter.
        static object element(IList list, int i)
        {
            while (list.Count <= i) list.Add(Serialization.newInstance(list.GetType().GetGenericArguments()[0]));
            return list[i];
        }

        static FieldInfo fieldOf(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                if (t.GetField(name, Members | BindingFlags.DeclaredOnly) is FieldInfo f && !f.IsStatic) return f;
            return null;
        }

        static object parse(string v, Type t, GameObject at, List<GameObject> roots)
        {
            if (t.IsArray || Serialization.isList(t))
            {
                Type el = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                bool composite = el == typeof(Vector2) || el == typeof(Vector3) || el == typeof(Color);
                string[] parts = v.Length == 0 ? new string[0] : composite ? v.Split(';') : v.Split(',');
                IList list = t.IsArray ? Array.CreateInstance(el, parts.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < parts.Length; i++)
                {
                    object e = parse(parts[i].Trim(), el, at, roots);
                    if (t.IsArray) list[i] = e; else list.Add(e);
                }
                return list;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t))
            {
                // Persistent listeners: "@path:Component.method[,@path:Component.method]" (GameObject.method for the object's own).
                var ev = (Events.UnityEventBase)Activator.CreateInstance(t);
                foreach (string call in v.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int colon = call.LastIndexOf(':'), dot = call.LastIndexOf('.');
                    var go = colon > 0 && dot > colon ? (GameObject)parse(call.Substring(0, colon).Trim(), typeof(GameObject), at, roots) : null;
                    string typeName = dot > colon ? call.Substring(colon + 1, dot - colon - 1) : "";
                    Object target = go == null ? null : typeName == "GameObject" ? go : (Object)(findType(typeName) is Type ct ? go.GetComponent(ct) : null);
                    if (target == null) Debug.LogError("Placeholder: no listener target " + call + " below " + at.name);
                    else ev.addPersistentListener(target, call.Substring(dot + 1));
                }
                return ev;
            }
            if (v.StartsWith("@"))
            {
                string path = v.Substring(1);
                Transform target = path == "." ? at.transform
                    : path.StartsWith("/") ? roots.Select(r => r.transform.Find(path.Substring(1)) ?? (r.name == path.Substring(1) ? r.transform : null)).FirstOrDefault(x => x != null)
                    : at.transform.Find(path);
                if (target == null) { Debug.LogError("Placeholder: no object at " + v + " below " + at.name); return null; }
                return t == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(t);
            }
            if (typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
                return Resources.Load(v, t) ?? blankAsset(t, v);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.Length == 0) return null; // "field=": None
                Object prefab = Resources.Load(v, t);
                if (prefab == null) Debug.LogError("Placeholder: no prefab " + v + " with " + t.Name);
                return prefab;
            }
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) return v;
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(bool)) return bool.Parse(v);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
            {
                float[] f = v.Split(',').Select(x => float.Parse(x, inv)).ToArray();
                if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
                return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
            }
            return Convert.ChangeType(v, t, inv);
        }

        static Object blankAsset(Type t, string name)
        {
            Object o = t == typeof(Sprite) ? Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f))
                : t == typeof(Material) ? new Material(Shader.Find(name))
                : t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null ? null : (Object)Activator.CreateInstance(t);
            if (o != null) o.name = name;
            return o;
        }
    }
}
