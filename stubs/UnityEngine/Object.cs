// Stand-in for the game engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform, Coroutine): only the members the game's scripts call.
// Not the engine rebuilt; the frame loop that drives it is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;

        public string name { get; set; }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_Destroyed); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only the name is returned here; Unity's ToString adds the type name in parentheses after
        /// it.
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>
        /// Destruction takes effect at once here, whereas Unity defers it until after the current
        /// Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && !c.m_Destroyed) c.DestroyComponent();
            else if (!ReferenceEquals(obj, null)) obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        // Only prefabs that the host registered can be instantiated: the copy is built anew by the
        // prefab's builder, not cloned field by field.
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            GameObject prefab = original as GameObject;
            if (prefab == null || prefab.m_Builder == null)
            {
                throw new NotSupportedException("only registered prefabs can be instantiated: " + original);
            }
            var go = new GameObject(prefab.name + "(Clone)");
            if (parent != null) go.transform.SetParent(parent, instantiateInWorldSpace);
            prefab.m_Builder(go);
            return go as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Action<GameObject> m_Builder;
        internal bool m_KeepOnLoad;
        private bool m_Active = true;

        public string tag { get; set; } = "Untagged";

        public Transform transform { get; }

        public GameObject gameObject { get { return this; } }

        // The unwritten scenes do not say which objects are UI, so every object carries a
        // RectTransform (a Transform with the UI's size and anchored position).
        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            Host.s_Roots.Add(transform);
        }

        // A prefab held by Resources: not in any scene, built by its builder on Instantiate.
        internal GameObject(string name, Action<GameObject> builder)
        {
            this.name = name;
            m_Builder = builder;
            transform = new RectTransform();
            transform.m_GameObject = this;
        }

        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            if (value && activeInHierarchy) Host.AwakeTree(this);
        }

        /// <summary>
        /// An undefined tag just compares unequal here; Unity reports an error for a tag that is
        /// not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Host.s_Behaviours.Add(mb);
                if (activeInHierarchy) Host.Awake(mb);
            }
            return c;
        }

        // An engine type that the object lacks is added blank, as the unwritten scene would hold
        // it; the game's own scripts are never made this way.
        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
            {
                if (c is T t && !c.m_Destroyed) return t;
            }
            // Unity returns null here instead of adding a component.
            if (IsEngineType(typeof(T)) && !typeof(T).IsAbstract) return (T)(object)AddComponent(typeof(T));
            return default(T);
        }

        internal static bool IsEngineType(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Component).Assembly
                && !typeof(MonoBehaviour).IsAssignableFrom(type);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            // If nothing active is found, the fallback still returns this object's own component,
            // even when it is inactive, or adds a blank engine one; Unity returns null.
            T[] found = GetComponentsInChildren<T>(includeInactive);
            if (found.Length > 0) return found[0];
            return GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components)
            {
                if (c is T t && !c.m_Destroyed) list.Add(t);
            }
            foreach (var child in go.transform.m_Children)
            {
                Collect(child.gameObject, list, includeInactive);
            }
        }

        // Calls the named method, private ones too, on every script of this object.
        public void SendMessage(string methodName, object value = null)
        {
            // No check for an inactive object is made here; Unity does not send messages to
            // inactive objects.
            foreach (var c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.m_Destroyed) Host.Send(mb, methodName, new[] { value });
            }
        }

        // The first object whose names match the path's last segments; a path that matches nothing
        // makes a blank object there, under the longest part of the path that exists.
        public static GameObject Find(string name)
        {
            // Unity returns null when nothing matches instead of making objects.
            string[] parts = name.Trim('/').Split('/');
            for (int n = parts.Length; n > 0; n--)
            {
                foreach (var go in Host.AllObjects())
                {
                    if (Matches(go.transform, parts, n)) return n == parts.Length ? go : go.transform.Make(parts, n).gameObject;
                }
            }
            return new GameObject(parts[0]).transform.Make(parts, 1).gameObject;
        }

        private static bool Matches(Transform t, string[] parts, int count)
        {
            for (int i = count - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.gameObject.name != parts[i]) return false;
            }
            return true;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in Host.AllObjects())
            {
                if (go.tag == tag) return go;
            }
            // When nothing matches, this creates an object named and tagged after the tag; Unity
            // returns null, and throws for a tag that is not defined.
            return new GameObject(tag) { tag = tag };
        }

        internal void DestroyTree()
        {
            if (m_Destroyed) return;
            foreach (var child in transform.m_Children.ToArray()) child.gameObject.DestroyTree();
            foreach (var c in m_Components.ToArray()) c.DestroyComponent();
            m_Destroyed = true;
            if (transform.parent != null) transform.parent.m_Children.Remove(transform);
            Host.s_Roots.Remove(transform);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public string tag { get { return m_GameObject.tag; } }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }

        internal virtual void DestroyComponent()
        {
            m_Destroyed = true;
            m_GameObject.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag here; Unity calls OnEnable or OnDisable when it changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // No check for an inactive owner is made here; Unity refuses to start a coroutine on
            // an inactive object and logs an error.
            var c = new Coroutine(this, routine);
            c.Step();
            if (!c.m_Done) Host.s_Coroutines.Add(c);
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            Host.s_Invokes.Add(new Host.Invocation { target = this, method = methodName, at = Time.time + time });
        }

        internal override void DestroyComponent()
        {
            bool wasAwoken = m_Awoken;
            base.DestroyComponent();
            if (wasAwoken) Host.Send(this, "OnDestroy");
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour m_Owner;
        private readonly IEnumerator m_Routine;
        private object m_Waiting;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }

        internal bool Alive { get { return !m_Done && m_Owner != null && m_Owner.gameObject.activeInHierarchy; } }

        // Waits for a nested coroutine to finish; anything else (null, a download) waits one frame.
        internal void Step()
        {
            if (m_Waiting is Coroutine c && !c.m_Done) return;
            if (!m_Routine.MoveNext())
            {
                m_Done = true;
                (m_Routine as IDisposable)?.Dispose();
                return;
            }
            m_Waiting = m_Routine.Current;
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return m_Parent; } }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Host.s_Roots.Remove(this);
            m_Parent = newParent;
            if (newParent != null) newParent.m_Children.Add(this);
            else Host.s_Roots.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public void SetAsFirstSibling() { Siblings().Remove(this); Siblings().Insert(0, this); }

        public void SetAsLastSibling() { Siblings().Remove(this); Siblings().Add(this); }

        private List<Transform> Siblings() { return m_Parent != null ? m_Parent.m_Children : Host.s_Roots; }

        // A child path that matches nothing makes blank objects for the rest of it.
        public Transform Find(string n)
        {
            // Unity returns null for a path that matches nothing.
            return Make(n.Split('/'), 0);
        }

        internal Transform Make(string[] parts, int from)
        {
            Transform t = this;
            for (int i = from; i < parts.Length; i++)
            {
                Transform next = t.m_Children.Find(c => c.gameObject.name == parts[i]);
                if (next == null)
                {
                    next = new GameObject(parts[i]).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Plain stored values here; in Unity they are derived from the anchors and local position,
        /// and setting them changes those.
        /// </summary>
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
    }
}
