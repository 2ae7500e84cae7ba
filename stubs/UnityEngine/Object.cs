// Stand-in for Unity: UnityEngine.Object (names, destroyed objects compare == null, Instantiate, Destroy).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        internal bool m_destroyPending;
        string m_name = "";
        static int s_nextId;
        readonly int m_id = ++s_nextId;

        public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }

        internal virtual bool isAlive { get { return !m_destroyed; } }

        static bool dead(Object o) { return (object)o == null || !o.isAlive; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = dead(a), bn = dead(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !dead(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && dead(this); }
        public override int GetHashCode() { return m_id; }
        /// <summary>
        /// Gives the type's simple name, as in "Ball (Rigidbody)"; Unity puts the full type name,
        /// as in "Ball (UnityEngine.Rigidbody)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.clone(original, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.clone(original, Tuple.Create(position, rotation));
        }
        public static Object Instantiate(Object original) { return Cloner.clone(original, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (dead(obj)) return;
            if (t > 0f) StandIn.destroyLater(obj, Time.time + t);
            else { obj.m_destroyPending = true; StandIn.destroyAtEndOfFrame(obj); }
        }
        [Obsolete("use Object.Destroy")] public static void DestroyObject(Object obj) { Destroy(obj); }
        /// <summary>
        /// No asset check here; Unity refuses to destroy an asset unless the call passes
        /// allowDestroyingAssets as true.
        /// </summary>
        public static void DestroyImmediate(Object obj) { if (!dead(obj)) StandIn.destroyNow(obj); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in StandIn.allObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
