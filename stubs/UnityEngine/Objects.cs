// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour (hierarchy, components, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
    }

    public class Object
    {
        internal bool m_destroyed;
        string m_name;
        public virtual string name { get => m_name ?? ""; set => m_name = value; }
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal Object CloneShallow() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => Core.Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Core.Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Core.Clone(original, parent, worldPositionStays, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Core.Clone(original, null, false, (position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Core.Clone(original, parent, false, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Core.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Core.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Core.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Core.Clone(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Core.Clone(original, parent, false, (position, rotation));
        public static void Destroy(Object obj) => Core.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Core.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Core.DestroyNow(obj);
        /// <summary>
        /// The flag is ignored here; Unity refuses to destroy an asset with an error unless this
        /// flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Core.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_keep = true;
        }
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in Core.s_objects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
            }
            // As in Unity, the array is of the asked type, so callers may cast it to T[].
            Array a = Array.CreateInstance(type, list.Count);
            list.ToArray().CopyTo(a, 0);
            return (Object[])a;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_inScene, m_keep;
        readonly Transform m_transform;
        /// <summary>
        /// Any int is accepted here; Unity keeps layers within 0 to 31 and reports an error for
        /// other values.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string may be set or compared as a tag here; Unity throws when setting a tag that is
        /// not in its tag list and logs an error when comparing one.
        /// </summary>
        public string tag = "Untagged";
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform);
            if (!Core.s_building) { m_inScene = true; Core.s_objects.Add(this); }
            foreach (Type t in components) AddComponent(t);
        }
        internal void Attach(Component c) { c.m_go = this; m_components.Add(c); }
        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;
        public void SetActive(bool value)
        {
            if (value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) Core.ActiveChanged(this, !was);
        }

        /// <summary>
        /// Nothing here stops a second Transform or a repeated component from being added; Unity
        /// refuses a second Transform, since each GameObject has exactly one, and honours
        /// DisallowMultipleComponent.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            Attach(c);
            if (m_inScene && activeInHierarchy) Core.Live(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) { Type t = Core.FindType(type); return t == null ? null : GetComponent(t); }
        public Component[] GetComponents(Type type) => m_components.Where(c => type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => m_components.OfType<T>().ToArray();
        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform ch in m_transform.m_children.ToArray())
                foreach (GameObject g in ch.gameObject.Subtree(includeInactive)) yield return g;
        }
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => Subtree(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => Subtree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Subtree(includeInactive).SelectMany(g => g.m_components.OfType<T>()).ToArray();
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
                if (t.gameObject.activeInHierarchy) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (GameObject go in Core.s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (slash < 0) { if (go.name == path && (!name.StartsWith("/") || go.transform.m_parent == null)) return go; continue; }
                if (go.transform.m_parent != null || go.name != path.Substring(0, slash)) continue;
                Transform t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Core.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject g in Subtree(false).ToArray()) any |= Core.Send(g, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver on " + name);
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = m_transform; t != null; t = t.m_parent) any |= Core.Send(t.gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver on " + name);
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go?.transform;
        public override string name { get => m_go?.name; set { if (m_go != null) m_go.name = value; } }
        public string tag { get => m_go.tag; set => m_go.tag = value; }
        public bool CompareTag(string t) => m_go.CompareTag(t);
        public Component GetComponent(Type type) => m_go.GetComponent(type);
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public Component GetComponent(string type) => m_go.GetComponent(type);
        public Component[] GetComponents(Type type) => m_go.GetComponents(type);
        public T[] GetComponents<T>() => m_go.GetComponents<T>();
        public Component GetComponentInChildren(Type type) => m_go.GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_go.GetComponentInChildren(type, includeInactive);
        public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_go.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type) => m_go.GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_go.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_go.GetComponentsInChildren<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_go.GetComponentInParent(type);
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => m_go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => m_go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_go.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_go.BroadcastMessage(methodName, parameter, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.SendMessageUpwards(methodName, value, options);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_lp, m_ls = Vector3.one;
        Quaternion m_lr = Quaternion.identity;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (p != null) { gameObject.m_keep = false; if (p.gameObject.m_inScene && !gameObject.m_inScene && !Core.s_building) Core.Enter(gameObject); }
            if (was != gameObject.activeInHierarchy) Core.ActiveChanged(gameObject, !was);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here; Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_children.FirstOrDefault(c => !c.m_destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);

        public Vector3 localPosition { get => m_lp; set => m_lp = value; }
        public Quaternion localRotation { get => m_lr; set => m_lr = value; }
        public Vector3 localScale { get => m_ls; set => m_ls = value; }
        public Vector3 localEulerAngles { get => m_lr.eulerAngles; set => m_lr = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_ls : Vector3.Scale(m_parent.lossyScale, m_ls);
        public Vector3 position
        {
            get => m_parent == null ? m_lp : m_parent.TransformPoint(m_lp);
            set => m_lp = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_lr : m_parent.rotation * m_lr;
            set => m_lr = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public void Rotate(Vector3 euler) => m_lr = m_lr * Quaternion.Euler(euler);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => m_lr = m_lr * Quaternion.AngleAxis(angle, axis);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Core.EnabledChanged(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_live, m_started;
        public Coroutine StartCoroutine(IEnumerator routine) => Core.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Core.FindMethod(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name); return null; }
            return Core.StartCoroutine(this, (IEnumerator)m.Invoke(this, value != null ? new[] { value } : null), methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Core.StopCoroutines(this, c => c.m_root == routine);
        public void StopCoroutine(Coroutine routine) => Core.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Core.StopCoroutines(this, c => c.m_method == methodName);
        public void StopAllCoroutines() => Core.StopCoroutines(this, c => true);
        public void Invoke(string methodName, float time) => Core.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Core.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Core.s_invokes.RemoveAll(i => i.m_owner == this);
        public void CancelInvoke(string methodName) => Core.s_invokes.RemoveAll(i => i.m_owner == this && i.m_method == methodName);
        public bool IsInvoking() => Core.s_invokes.Any(i => i.m_owner == this);
        public bool IsInvoking(string methodName) => Core.s_invokes.Any(i => i.m_owner == this && i.m_method == methodName);
    }
}
