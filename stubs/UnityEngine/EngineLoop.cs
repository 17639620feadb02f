// Stand-in for Unity's player loop and scene bookkeeping: frames, MonoBehaviour messages, coroutines, Invoke, Instantiate/Destroy, scene loads, views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // What the host calls (stand-in only; not a Unity API).
    public static class EngineLoop
    {
        public static Action<string> SceneBuilder;
        public static bool QuitRequested;
        public static void SetFolders(string persistentDataPath, string streamingAssetsPath, string dataRoot)
        {
            Directory.CreateDirectory(persistentDataPath);
            Application.s_persistent = persistentDataPath;
            Application.s_streaming = streamingAssetsPath;
            Core.s_dataRoot = dataRoot;
        }
        public static void Frame() => Core.Frame();
        // A fresh engine for the next game: every object gone (no game code runs), no coroutines, invokes or loads; time, input, scene, assets anew.
        public static void Reset() => Core.Reset();
        public static void ApplicationPause(bool paused) => Core.AppPause(paused);
        // The app ends as a phone ends it: each live script hears OnApplicationPause(true), then OnApplicationQuit.
        public static void ApplicationQuit() { Core.AppPause(true); Core.Message("OnApplicationQuit"); QuitRequested = true; }
        public static IEnumerable<GameObject> Roots => Core.s_objects.Where(g => !g.m_destroyed && g.transform.parent == null).ToList();
        public static GameObject BuildView(string viewPath) => Core.BuildView(viewPath, false);
    }

    internal interface ITick { void Tick(); }

    internal sealed class Invocation { public MonoBehaviour m_owner; public string m_method; public float m_at, m_rate; }

    internal static class Core
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static bool s_building;
        internal static string s_dataRoot = ".", s_sceneName = "";
        static readonly List<MonoBehaviour> s_live = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_destroys = new List<(Object, float)>();
        static readonly List<(string scene, AsyncOperation op, int frame)> s_loads = new List<(string, AsyncOperation, int)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        static Dictionary<string, Type> s_types;

        internal static void Reset()
        {
            foreach (GameObject g in s_objects) { g.m_destroyed = true; foreach (Component c in g.m_components) c.m_destroyed = true; }
            foreach (MonoBehaviour b in s_live) b.m_live = false;
            s_objects.Clear(); s_live.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroys.Clear(); s_loads.Clear();
            s_sceneName = "";
            Time.Reset(); Input.Reset(); Resources.Reset(); Physics.Reset();
        }

        // ---- frame ----
        internal static void Frame()
        {
            Time.Step();
            foreach (MonoBehaviour b in s_live.ToArray())
                if (b.m_live && !b.m_started) { b.m_started = true; Call(b, "Start"); }
            // FixedUpdate, the trigger checks and WaitForFixedUpdate coroutines run exactly once
            // in every frame where time advanced, however long that frame was. Unity instead runs
            // as many fixed steps as fit into the elapsed time, which can be none or several in
            // one frame.
            if (Time.deltaTime > 0f) { Message("FixedUpdate"); Physics.Triggers(); Resume(Coroutine.Kind.Fixed); }
            Message("Update");
            foreach (GameObject g in s_objects.ToArray())
                if (!g.m_destroyed && g.activeInHierarchy) foreach (Component c in g.m_components.ToArray()) if (c is ITick t) t.Tick();
            Resume(Coroutine.Kind.Frame);
            RunInvokes();
            Message("LateUpdate");
            Message("OnGUI");
            Resume(Coroutine.Kind.EndOfFrame);
            var destroys = s_destroys.ToArray();
            s_destroys.Clear();
            foreach (var d in destroys) if (d.at < 0f || d.at <= Time.time) DestroyNow(d.obj); else s_destroys.Add(d);
            foreach (var l in s_loads.ToArray())
                if (l.op == null || (l.frame < Time.frameCount && l.op.allowSceneActivation)) { s_loads.Remove(l); LoadNow(l.scene); l.op?.Finish(); }
            Input.EndFrame();
        }

        internal static void Message(string name)
        {
            foreach (MonoBehaviour b in s_live.ToArray())
                if (b.m_live && b.m_started) Call(b, name);
        }

        internal static MethodInfo FindMethod(Type t, string name, bool oneArg) => FindMethod(t, name, oneArg ? 1 : 0);
        // argCount 0: parameterless only; 1: prefer one parameter, else parameterless.
        static MethodInfo FindMethod(Type t, string name, int argCount)
        {
            var key = (t, name, argCount);
            if (s_methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
            {
                var ms = k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == name).ToArray();
                m = (argCount == 1 ? ms.FirstOrDefault(x => x.GetParameters().Length == 1) : null) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
            }
            return s_methods[key] = m;
        }

        static object Invoke(Object target, MethodInfo m, object arg)
        {
            try
            {
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m == null || b.m_destroyed) return;
            if (Invoke(b, m, null) is IEnumerator e) StartCoroutine(b, e, null);
        }

        internal static bool Send(GameObject g, string name, object value)
        {
            bool found = false;
            foreach (Component c in g.m_components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.m_destroyed) continue;
                MethodInfo m = FindMethod(b.GetType(), name, 1);
                if (m == null) continue;
                found = true;
                Invoke(b, m, value);
            }
            return found;
        }

        internal static void AppPause(bool paused)
        {
            foreach (MonoBehaviour b in s_live.ToArray())
            {
                MethodInfo m = FindMethod(b.GetType(), "OnApplicationPause", 1);
                if (m != null && b.m_live) Invoke(b, m, paused);
            }
        }

        // ---- life ----
        internal static void Live(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_destroyed) return;
            if (!b.m_awoken) { b.m_awoken = true; Call(b, "Awake"); if (b.m_destroyed || !b.m_go.activeInHierarchy) return; }
            if (b.enabled && !b.m_live) { b.m_live = true; s_live.Add(b); Call(b, "OnEnable"); }
        }

        static void Unlive(MonoBehaviour b)
        {
            if (!b.m_live) return;
            b.m_live = false;
            s_live.Remove(b);
            Call(b, "OnDisable");
        }

        static IEnumerable<GameObject> Tree(GameObject g, bool selfActiveOnly)
        {
            yield return g;
            foreach (Transform ch in g.transform.m_children.ToArray())
                if (!selfActiveOnly || ch.gameObject.m_activeSelf)
                    foreach (GameObject x in Tree(ch.gameObject, selfActiveOnly)) yield return x;
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!go.m_inScene) return;
            foreach (GameObject g in Tree(go, true).ToList())
                foreach (Component c in g.m_components.ToArray())
                {
                    if (nowActive) Live(c);
                    else if (c is MonoBehaviour b) { Unlive(b); StopCoroutines(b, x => true); }
                }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.enabled) { if (b.m_go != null && b.m_go.m_inScene && b.m_go.activeInHierarchy) Live(b); }
            else Unlive(b);
        }

        internal static void Enter(GameObject go)
        {
            var all = Tree(go, false).ToList();
            foreach (GameObject g in all) if (!g.m_inScene) { g.m_inScene = true; s_objects.Add(g); }
            foreach (GameObject g in all)
                if (!g.m_destroyed && g.activeInHierarchy) foreach (Component c in g.m_components.ToArray()) Live(c);
        }

        // ---- destroy ----
        internal static void Destroy(Object o, float t)
        {
            if (Object.IsNull(o)) return;
            s_destroys.Add((o, t > 0f ? Time.time + t : -1f));
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
            if (o is Component c)
            {
                if (c is MonoBehaviour b) { Unlive(b); if (b.m_awoken) Call(b, "OnDestroy"); }
                Kill(c);
                c.m_go.m_components.Remove(c);
                return;
            }
            if (!(o is GameObject go)) { o.m_destroyed = true; return; }
            var all = Tree(go, false).ToList();
            foreach (GameObject g in all) foreach (Component x in g.m_components.ToArray()) if (x is MonoBehaviour b) Unlive(b);
            foreach (GameObject g in all) foreach (Component x in g.m_components.ToArray()) if (x is MonoBehaviour b && b.m_awoken && !b.m_destroyed) Call(b, "OnDestroy");
            foreach (GameObject g in all)
            {
                foreach (Component x in g.m_components) Kill(x);
                g.m_destroyed = true;
                if (g.m_inScene) s_objects.Remove(g);
            }
            go.transform.m_parent?.m_children.Remove(go.transform);
        }

        static void Kill(Component c)
        {
            c.m_destroyed = true;
            if (c is MonoBehaviour b) { StopCoroutines(b, x => true); s_invokes.RemoveAll(i => i.m_owner == b); }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (b.m_go == null || !b.m_go.m_inScene || !b.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = b, m_root = routine, m_method = method };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour b, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_coroutines.ToArray()) if (c.m_owner == b && which(c)) { c.m_done = true; s_coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            c.m_frame = Time.frameCount;
            while (!c.m_done)
            {
                if (c.m_owner.m_destroyed) { c.m_done = true; break; }
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_done = true; break; }
                if (!more)
                {
                    c.m_stack.Pop();
                    if (c.m_stack.Count == 0) c.m_done = true;
                    continue;
                }
                object y = top.Current;
                c.m_wait = y;
                switch (y)
                {
                    case CustomYieldInstruction _: c.m_kind = Coroutine.Kind.Custom; return;
                    case IEnumerator nested: c.m_stack.Push(nested); continue;
                    case WaitForSeconds w: c.m_kind = Coroutine.Kind.Seconds; c.m_until = Time.time + w.m_seconds; return;
                    case WaitForEndOfFrame _: c.m_kind = Coroutine.Kind.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.m_kind = Coroutine.Kind.Fixed; return;
                    case Coroutine _: c.m_kind = Coroutine.Kind.Routine; return;
                    case AsyncOperation _: c.m_kind = Coroutine.Kind.Async; return;
                    default: c.m_kind = Coroutine.Kind.Frame; return;
                }
            }
            s_coroutines.Remove(c);
        }

        static void Resume(Coroutine.Kind phase)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done) continue;
                bool ready;
                if (phase != Coroutine.Kind.Frame) ready = c.m_kind == phase;
                else if (c.m_frame >= Time.frameCount) ready = false;
                else switch (c.m_kind)
                {
                    case Coroutine.Kind.Frame: ready = true; break;
                    case Coroutine.Kind.Seconds: ready = Time.time >= c.m_until; break;
                    case Coroutine.Kind.Custom: ready = !((CustomYieldInstruction)c.m_wait).keepWaiting; break;
                    case Coroutine.Kind.Routine: ready = ((Coroutine)c.m_wait).m_done; break;
                    case Coroutine.Kind.Async: ready = ((AsyncOperation)c.m_wait).isDone; break;
                    default: ready = false; break;
                }
                if (ready) Step(c);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate)
            => s_invokes.Add(new Invocation { m_owner = b, m_method = name, m_at = Time.time + time, m_rate = rate });

        static void RunInvokes()
        {
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.m_at > Time.time || !s_invokes.Contains(i)) continue;
                if (i.m_rate >= 0f) i.m_at += Math.Max(i.m_rate, 0.0001f); else s_invokes.Remove(i);
                if (i.m_owner.m_destroyed) { s_invokes.Remove(i); continue; }
                MethodInfo m = FindMethod(i.m_owner.GetType(), i.m_method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.m_owner.GetType().Name + "." + i.m_method + " couldn't be called.");
                else Invoke(i.m_owner, m, null);
            }
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { Object o = original.CloneShallow(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            s_building = true;
            try
            {
                root = CloneTree(src, map);
                foreach (var kv in map) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
                root.name = src.name + "(Clone)";
                Transform rt = root.transform, st = src.transform;
                if (pose != null)
                {
                    if (parent != null) rt.SetParent(parent, false);
                    rt.position = pose.Value.pos; rt.rotation = pose.Value.rot;
                }
                else if (parent != null && !worldStays) rt.SetParent(parent, false);
                else
                {
                    rt.position = st.position; rt.rotation = st.rotation;
                    if (parent != null) rt.SetParent(parent, true);
                }
            }
            finally { s_building = false; }
            if (!root.m_inScene && (parent == null || parent.gameObject.m_inScene)) Enter(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag, m_activeSelf = src.m_activeSelf };
            map[src] = g; map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component n;
                try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (MissingMethodException) { n = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(c.GetType()); }
                g.Attach(n);
                if (c is Behaviour sb) ((Behaviour)n).enabled = sb.enabled;
                map[c] = n;
            }
            foreach (Transform ch in src.transform.m_children)
            {
                if (ch.m_destroyed) continue;
                GameObject cg = CloneTree(ch.gameObject, map);
                cg.transform.m_parent = g.transform;
                g.transform.m_children.Add(cg.transform);
            }
            return g;
        }

        static bool Copied(FieldInfo f) => !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.Name.StartsWith("<")) && Serializable(f.FieldType);

        static bool Serializable(Type t)
        {
            // Every struct counts here, and CopyValue copies it whole, whether or not its type is
            // [Serializable]. Unity serializes only built-in value types and structs marked
            // [Serializable], and it leaves other struct fields at their defaults on a copy.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Copied(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object r) ? r : o;
                case string _: return v;
                case Array a:
                    {
                        Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                        return n;
                    }
                case IList l when v.GetType().IsGenericType:
                    {
                        var n = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object x in l) n.Add(CopyValue(x, map, depth));
                        return n;
                    }
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (depth >= 7) return null;
            object d;
            try { d = Activator.CreateInstance(t, true); } catch (MissingMethodException) { d = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, d, map, depth + 1);
            return d;
        }

        // ---- types, views, scenes ----
        internal static Type FindType(string name)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                if (s_types == null || pass == 1)
                {
                    s_types = new Dictionary<string, Type>();
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type[] ts;
                        try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                        foreach (Type t in ts)
                            if (typeof(Component).IsAssignableFrom(t))
                            {
                                if (!s_types.ContainsKey(t.Name)) s_types[t.Name] = t;
                                s_types[t.FullName.Replace('+', '.')] = t;
                            }
                    }
                }
                if (s_types.TryGetValue(name, out Type found)) return found;
            }
            return null;
        }

        internal static GameObject BuildView(string viewPath, bool asset)
        {
            string file = Path.Combine(s_dataRoot, "Views", viewPath + ".txt");
            if (!File.Exists(file)) return null;
            GameObject root;
            var links = new List<(Component c, MemberInfo m, string path)>();
            s_building = true;
            try
            {
                root = new GameObject(Path.GetFileName(viewPath));
                foreach (string raw in File.ReadAllLines(file))
                {
                    string[] tok = raw.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tok.Length == 0 || tok[0].StartsWith("#")) continue;
                    Transform t = root.transform;
                    foreach (string part in tok[0].Split('/'))
                    {
                        if (part.Length == 0 || part == ".") continue;
                        Transform next = t.Find(part);
                        if (next == null) { next = new GameObject(part).transform; next.m_parent = t; t.m_children.Add(next); }
                        t = next;
                    }
                    for (int i = 1; i < tok.Length; i++)
                    {
                        // "inactive": the object starts inactive, as saved in the scene or prefab;
                        if (tok[i] == "inactive") { t.gameObject.m_activeSelf = false; continue; }
                        // "Type" adds the component; "Type.field=value" also sets one of its plain fields or properties
                        // (a Vector3 as x,y,z: "Transform.localPosition=0,-0.5,0"); "Type.field=@path" links it to the view's object at path (its GameObject, Transform or component of the field's type).
                        int eq = tok[i].IndexOf('='), dot = eq < 0 ? -1 : tok[i].LastIndexOf('.', eq);
                        string typeName = dot < 0 ? tok[i] : tok[i].Substring(0, dot);
                        // "Type.member.field=value" sets a field of the component's asset in that member (an AudioSource's clip: its length), made blank and named after the object.
                        Type ct = FindType(typeName);
                        string assetField = null;
                        if (ct == null && typeName.Contains('.')) { assetField = typeName.Substring(typeName.LastIndexOf('.') + 1); ct = FindType(typeName.Substring(0, typeName.LastIndexOf('.'))); }
                        if (ct == null) { Debug.LogWarning("View " + viewPath + ": no component type " + typeName); continue; }
                        Component c = t.gameObject.GetComponent(ct) ?? t.gameObject.AddComponent(ct);
                        if (dot < 0) continue;
                        object target = c;
                        MemberInfo am = assetField == null ? null : (MemberInfo)ct.GetField(assetField) ?? ct.GetProperty(assetField);
                        if (am != null && (target = am is FieldInfo af ? af.GetValue(c) : ((PropertyInfo)am).GetValue(c)) == null)
                        {
                            var o = (Object)Activator.CreateInstance(MemberType(am), true);
                            o.name = t.gameObject.name;
                            SetMember(c, am, target = o);
                        }
                        string field = tok[i].Substring(dot + 1, eq - dot - 1), v = tok[i].Substring(eq + 1);
                        MemberInfo m = target == null ? null : (MemberInfo)target.GetType().GetField(field) ?? target.GetType().GetProperty(field);
                        if (m == null) Debug.LogWarning("View " + viewPath + ": no field " + tok[i]);
                        else if (v.StartsWith("@")) links.Add((c, m, v.Substring(1)));
                        else
                        {
                            Type vt = MemberType(m);
                            float[] xyz = vt == typeof(Vector3) ? v.Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray() : null;
                            SetMember(target, m, vt.IsEnum ? Enum.Parse(vt, v) : xyz != null ? new Vector3(xyz[0], xyz[1], xyz[2]) : Convert.ChangeType(v, vt, System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                foreach (var l in links)
                {
                    Transform at = l.path.Trim('.', '/').Length == 0 ? root.transform : root.transform.Find(l.path);
                    Type ft = MemberType(l.m);
                    object value = at == null ? null : ft == typeof(GameObject) ? at.gameObject : ft == typeof(Transform) ? at : (object)at.GetComponent(ft);
                    if (value == null) Debug.LogWarning("View " + viewPath + ": no " + ft.Name + " at " + l.path);
                    else SetMember(l.c, l.m, value);
                }
            }
            finally { s_building = false; }
            if (!asset) Enter(root);
            return root;
        }

        static Type MemberType(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
        static void SetMember(object target, MemberInfo m, object value)
        {
            if (m is FieldInfo f) f.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
        }

        internal static void RequestLoad(string scene, AsyncOperation op)
        {
            s_loads.Add((scene, op, Time.frameCount));
            if (op != null) op.m_load = scene;
        }

        static void LoadNow(string scene)
        {
            foreach (GameObject g in s_objects.ToArray())
                if (!g.m_destroyed && g.transform.m_parent == null && !g.m_keep) DestroyNow(g);
            s_sceneName = scene;
            EngineLoop.SceneBuilder?.Invoke(scene);
        }
    }
}
