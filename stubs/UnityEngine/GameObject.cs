// Stand-in for Unity: GameObject (a node of the scene tree holding components; SetActive sends Awake/OnEnable/OnDisable).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        bool m_activeSelf = true;
        internal bool m_asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = (Transform)createComponent(typeof(Transform));
            StandIn.register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            // A destroyed object reports false here; in Unity, reading this property of a
            // destroyed object throws.
            get { return m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        internal void setActiveRaw(bool value) { m_activeSelf = value; }
        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            StandIn.refreshTree(this);
        }

        // Creates the component object with its owner already set, so field initialisers may use it.
        internal Component createComponent(Type type)
        {
            Component created = null;
            Component.s_owner = this;
            try { created = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) { throw e.InnerException ?? e; }
            finally { Component.s_owner = null; }
            created.m_gameObject = this;
            m_components.Add(created);
            StandIn.added(created);
            return created;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.Name);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (need != null && GetComponent(need) == null && need != type) AddComponent(need);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_transform)) return m_transform;
                Transform old = m_transform;
                var t = (Transform)createComponent(type);
                m_components.Remove(t);
                m_components[m_components.IndexOf(old)] = t;
                t.takeOver(old);
                m_transform = t;
                return t;
            }
            Component c = createComponent(type);
            if (!StandIn.loading) Serialization.fillNulls(c, false);
            if (c is MonoBehaviour mb) StandIn.refresh(mb);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c) && c.isAlive) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return m_components.Where(c => c.isAlive && c is T).Cast<T>().ToArray(); }

        internal IEnumerable<GameObject> subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform ch in m_transform.m_children.ToArray())
                foreach (GameObject g in ch.gameObject.subtree(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return subtree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }
}
