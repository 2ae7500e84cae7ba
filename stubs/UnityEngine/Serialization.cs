// Stand-in for Unity: the serializer's rules (which fields are serialized, never-null values, blank wired references) and Object.Instantiate cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly Assembly s_engine = typeof(Object).Assembly;

#pragma warning disable SYSLIB0050 // FieldAttributes.NotSerialized is how [NonSerialized] shows
        internal static bool isSerializedField(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && isSerializableType(f.FieldType);
        }
#pragma warning restore SYSLIB0050

        internal static bool isSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && isElement(t.GetElementType());
            if (isList(t)) return isElement(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == s_engine) return true;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
        static bool isElement(Type t) { return !t.IsArray && !isList(t) && isSerializableType(t); }
        internal static bool isList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool isPlainClass(Type t) { return t.IsClass && t != typeof(string) && !t.IsArray && !isList(t) && !typeof(Object).IsAssignableFrom(t); }

        // Serialized fields of a script or [Serializable] class, base classes included, down to the engine's own bases.
        internal static IEnumerable<FieldInfo> serializedFields(Type type)
        {
            var levels = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                levels.Add(t);
            levels.Reverse();
            return levels.SelectMany(t => t.GetFields(Declared)).Where(isSerializedField);
        }

        internal static object newInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- never-null rules ----
        internal static void fillNulls(Component c, bool fillReferences) { fill(c, c, fillReferences, 0); }

        static void fill(object target, Component owner, bool fillReferences, int depth)
        {
            // Stops at nesting depth 7 and leaves deeper fields as they are; Unity's serializer
            // goes down to a depth of 10.
            if (depth > 7) return;
            foreach (FieldInfo f in serializedFields(target.GetType()))
            {
                if (s_written.Contains((target, f.Name))) continue;
                Type t = f.FieldType;
                // The inspector cannot wire a hidden field, so a scene or prefab leaves its references None.
                bool wire = fillReferences && !f.IsDefined(typeof(HideInInspector), true);
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (isList(t) || isPlainClass(t)) v = newInstance(t);
                    else if (wire) v = blank(owner, f.Name, t, depth);
                    if (v == null) continue;
                    f.SetValue(target, v);
                }
                if (!(v is IList list)) { if (isPlainClass(t)) fill(v, owner, fillReferences, depth + 1); continue; }
                Type el = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (wire && list.Count == 0 && typeof(Object).IsAssignableFrom(el))
                {
                    // An empty list of references in a blank prefab gets one blank element.
                    object one = blank(owner, f.Name, el, depth);
                    if (one == null) continue;
                    if (t.IsArray) { var a = Array.CreateInstance(el, 1); a.SetValue(one, 0); f.SetValue(target, a); }
                    else list.Add(one);
                }
                if (!isPlainClass(el)) continue;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == null) list[i] = newInstance(el);
                    fill(list[i], owner, fillReferences, depth + 1);
                }
            }
        }

        internal static readonly HashSet<GameObject> s_blanks = new HashSet<GameObject>();
        /// <summary>Fields set by a placeholder's text while it loads (owner, field name): the rules leave them as written.</summary>
        internal static readonly HashSet<(object, string)> s_written = new HashSet<(object, string)>();

        // A blank child named after the field carrying the wanted component (an existing child of that name is used).
        // A reference to a script type that an ancestor carries (any type, inside a blank child) points at that
        // ancestor, as a back reference would; blanks nest at most two deep, so that cycles of types end.
        static object blank(Component owner, string fieldName, Type t, int depth)
        {
            if (owner == null || owner.gameObject == null) return null;
            bool isGo = t == typeof(GameObject);
            if (!isGo && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)) return null;
            int nesting = 0;
            for (Transform a = owner.transform; a != null && s_blanks.Contains(a.gameObject); a = a.parent) nesting++;
            if (!isGo && !typeof(Transform).IsAssignableFrom(t) && (nesting > 0 || t.Assembly != typeof(Object).Assembly))
                for (Transform a = owner.transform.parent; a != null; a = a.parent)
                    if (a.gameObject.GetComponent(t) is Component up) return up;
            Transform child = owner.transform.Find(fieldName);
            if (child == null && nesting >= 2) return null;
            GameObject go;
            if (child != null) go = child.gameObject;
            else
            {
                go = new GameObject(fieldName);
                s_blanks.Add(go);
                go.m_asset = owner.gameObject.m_asset;
                if (go.m_asset) StandIn.unregister(go);
                go.transform.SetParent(owner.transform, false);
            }
            if (isGo) return go;
            Component c = go.GetComponent(t);
            if (c != null) return c;
            c = go.AddComponent(t);
            if (c != null) fill(c, c, true, depth + 1);
            return c;
        }
    }

    internal static class Cloner
    {
        static readonly object NotCopied = new object();

        internal static Object clone(Object original, Tuple<Vector3, Quaternion> posRot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null) return cloneAsset(original);

            var map = new Dictionary<Object, Object>();
            StandIn.beginLoading();
            GameObject root;
            try
            {
                root = cloneTree(srcRoot, map);
                root.name = srcRoot.name + "(Clone)";
                foreach (var kv in map.ToList())
                    if (kv.Key is Component sc) copyFields(sc, (Component)kv.Value, map);
                // A root clone stands at the given place, else where the original stands in the world.
                root.transform.SetParent(null, false);
                root.transform.position = posRot != null ? posRot.Item1 : srcRoot.transform.position;
                root.transform.rotation = posRot != null ? posRot.Item2 : srcRoot.transform.rotation;
            }
            finally { StandIn.endLoading(); }
            foreach (Object o in map.Values) if (o is Component c && !(c is Transform)) Serialization.fillNulls(c, false);
            StandIn.refreshTree(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject cloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.setActiveRaw(src.activeSelf);
            go.layer = src.layer;
            go.tag = src.tag;
            foreach (Component c in src.m_components)
            {
                if (!c.isAlive) continue;
                Component d;
                if (c is Transform t)
                {
                    d = go.AddComponent(c.GetType());
                    ((Transform)d).copyLocal(t);
                }
                else d = go.createComponent(c.GetType());
                map[c] = d;
            }
            foreach (Transform ch in src.transform.m_children)
                if (ch.isAlive) cloneTree(ch.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void copyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
            {
                bool engine = t.Assembly == Serialization.s_engine;
                foreach (FieldInfo f in t.GetFields(Serialization.Declared))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (!engine && !Serialization.isSerializedField(f)) continue;
                    object v = copyValue(f.GetValue(src), map, 0);
                    if (v != NotCopied) f.SetValue(dst, v);
                }
            }
            if (src is RectTransform rs)
            {
                var rd = (RectTransform)dst;
                rd.anchorMin = rs.anchorMin; rd.anchorMax = rs.anchorMax; rd.pivot = rs.pivot; rd.sizeDelta = rs.sizeDelta;
            }
        }

        static object copyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 10) return NotCopied;
            if (v is Array a)
            {
                Type el = t.GetElementType();
                if (a.Rank != 1 || !Serialization.isSerializableType(el)) return NotCopied;
                var r = Array.CreateInstance(el, a.Length);
                for (int i = 0; i < a.Length; i++) { object e = copyValue(a.GetValue(i), map, depth + 1); r.SetValue(e == NotCopied ? null : e, i); }
                return r;
            }
            if (Serialization.isList(t))
            {
                if (!Serialization.isSerializableType(t.GetGenericArguments()[0])) return NotCopied;
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) { object c = copyValue(e, map, depth + 1); r.Add(c == NotCopied ? null : c); }
                return r;
            }
            if (!Serialization.isSerializableType(t)) return NotCopied;
            object n = Serialization.newInstance(t);
            foreach (FieldInfo f in Serialization.serializedFields(t))
            {
                object c = copyValue(f.GetValue(v), map, depth + 1);
                if (c != NotCopied) f.SetValue(n, c);
            }
            return n;
        }

        static Object cloneAsset(Object original)
        {
            // A shallow copy, so arrays, lists and nested serializable objects are shared between
            // the original and the copy, while Unity's Instantiate of an asset gives the copy its
            // own serialized data.
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
