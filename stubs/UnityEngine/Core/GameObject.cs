// Stand-in for Unity's UnityEngine.GameObject: name, tag, layer, activity, scene and components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int sceneHandle;
        private bool active = true;
        private string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            sceneHandle = Engine.SceneForNewObject();
            Engine.Register(this);
            if (withTransform) Attach(new Transform());
        }

        public Transform transform => components.Count > 0 ? (Transform)components[0] : null;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool isStatic { get; set; }

        public string tag
        {
            get => tagName;
            // Any string is accepted here, and null becomes Untagged, unlike Unity, which throws a
            // UnityException for a tag that is not defined.
            set => tagName = value ?? "Untagged";
        }

        public bool CompareTag(string tag) => tagName == tag;

        public Scene scene => SceneManager.SceneFromHandle(sceneHandle);

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                    if (!t.go.active) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            if (value)
            {
                active = true;
                if (activeInHierarchy) Engine.Activated(this);
            }
            else
            {
                bool was = activeInHierarchy;
                List<GameObject> subtree = was ? Engine.ActiveSubtree(this) : null;
                active = false;
                if (was) Engine.Deactivated(subtree);
            }
        }

        internal void SetActiveRaw(bool value) { active = value; }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Engine.Register(c);
        }

        // Components ---------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return RectTransform.Replace(transform);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && req != type && GetComponent(req) == null) AddComponent(req);
            // DisallowMultipleComponent is not checked, so a second instance is added anyway,
            // unlike Unity, which refuses it and logs an error.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Serialization.FillEmpty(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var go in Subtree(includeInactive))
            {
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Subtree(includeInactive).SelectMany(go => go.components.Where(c => !c.destroyed).OfType<T>()).ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parentT)
            {
                if (!t.go.activeInHierarchy) continue;
                var c = t.go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy) list.AddRange(t.go.GetComponents<T>());
            return list.ToArray();
        }

        // This object and its descendants, depth first; inactive ones only when asked.
        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var go in child.go.Subtree(includeInactive))
                    yield return go;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.AllObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains('/') ? Transform.PathMatches(go.transform, name.TrimStart('/')) : go.name == name) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// An undefined tag here just finds nothing and gives null, whereas Unity throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.AllObjects.FirstOrDefault(g => g.activeInHierarchy && g.tagName == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllObjects.Where(g => g.activeInHierarchy && g.tagName == tag).ToArray();

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName);
    }
}
