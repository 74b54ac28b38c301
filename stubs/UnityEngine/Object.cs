// Stand-in for the Unity engine's objects, components, hierarchy, instantiation and player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return (!a || !b) ? (!a && !b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>
        /// In this stub destruction happens at once and sends no OnDisable or OnDestroy. Unity
        /// defers Destroy to the end of the frame and calls those messages. A destroyed GameObject
        /// is also unparented here right away.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                go.transform.SetParent(null, false);
                go.MarkDestroyed();
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            copy.transform.SetParent(parent, false);
            if (place)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            copy.name = source.name + "(Clone)";
            if (PlayerLoop.Loaded && copy.activeInHierarchy) PlayerLoop.Wake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // Copies what Unity would serialize: every field of an engine type, public and [SerializeField]
        // fields of a script; object references inside the copied tree point at the copy.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(from);
                    Type ft = f.FieldType;
                    if (ft.IsValueType || ft == typeof(string)) f.SetValue(to, v);
                    else if (v is Object o) f.SetValue(to, map.TryGetValue(o, out var m) ? m : o);
                    else if (!engine && v != null && ft.IsSerializable && !ft.IsArray) f.SetValue(to, memberwiseClone.Invoke(v, null));
                    else if (v is Array a)
                    {
                        var na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out var me)) na.SetValue(me, i);
                        f.SetValue(to, na);
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] Transform ownTransform;
        internal bool activeSelf_ = true;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = new RectTransform();
            Attach(ownTransform);
            PlayerLoop.All.Add(this);
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelf_; } internal set { activeSelf_ = value; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = ownTransform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelf_) return false;
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            if (PlayerLoop.Loaded && was != activeInHierarchy)
            {
                if (value) PlayerLoop.Wake(this);
                else PlayerLoop.Sleep(this);
            }
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (PlayerLoop.Loaded && activeInHierarchy) PlayerLoop.Enable(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
            {
                if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>The object at a path of names from a root, such as "Gui/MainMenu"; inactive ones too.</summary>
        public static GameObject Find(string path)
        {
            // Unity's GameObject.Find returns only active objects, unlike this one.
            string[] names = path.Split('/');
            foreach (var go in PlayerLoop.All)
            {
                if (go.transform.parent != null || go.name != names[0]) continue;
                Transform t = go.transform;
                for (int i = 1; i < names.Length && t != null; i++) t = t.Find(names[i]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components)
            {
                if (c is T t) list.Add(t);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, while Unity's GetComponentInParent skips them by
            // default.
            for (Transform t = ownTransform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            foreach (var child in transform.children.ToArray()) child.gameObject.MarkDestroyed();
            PlayerLoop.All.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: setting it calls neither OnEnable nor OnDisable, as Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator root;
        internal float resumeTime;
        internal bool done;

        // Runs until the next yield; false once finished.
        internal bool Step()
        {
            if (Time.time < resumeTime) return true;
            if (!root.MoveNext())
            {
                done = true;
                return false;
            }
            // Only WaitForSeconds delays here. Any other yielded value, including a nested
            // IEnumerator or Coroutine, resumes on the next frame, while Unity waits for a nested
            // coroutine to finish.
            if (root.Current is WaitForSeconds w) resumeTime = Time.time + w.seconds;
            return true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { root = routine };
            if (c.Step()) coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines)
            {
                if (c.root == routine) c.done = true;
            }
            coroutines.RemoveAll(c => c.root == routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines) c.done = true;
            coroutines.Clear();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed frame length: each RunFrame advances both clocks by it, where Unity measures
        /// real time.
        /// </summary>
        public static float deltaTime = 0.05f;
        public static float time;
        public static float realtimeSinceStartup;
    }

    /// <summary>Stand-in only: the part of the Unity player that runs frames and calls the script messages.</summary>
    public static class PlayerLoop
    {
        internal static List<GameObject> All = new List<GameObject>();
        internal static bool Loaded;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Forgets every object and resets the clock, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (var go in All.ToArray()) go.MarkDestroyed();
            Loaded = false;
            Time.time = Time.realtimeSinceStartup = 0;
        }

        /// <summary>One frame: Awake and OnEnable of new behaviours, Start, Update, coroutines, LateUpdate.</summary>
        public static void RunFrame()
        {
            if (!Loaded)
            {
                Loaded = true;
                foreach (var go in All.ToArray())
                {
                    if (go.transform.parent == null && go.activeInHierarchy) Wake(go);
                }
            }
            var behaviours = Active();
            foreach (var b in behaviours)
            {
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
            foreach (var b in behaviours)
            {
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "Update");
            }
            foreach (var b in behaviours)
            {
                if (!b.gameObject.activeInHierarchy) continue;
                foreach (var c in b.coroutines.ToArray())
                {
                    if (!c.done && !c.Step()) b.coroutines.Remove(c);
                }
            }
            foreach (var b in behaviours)
            {
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, "LateUpdate");
            }
            Input.EndFrame();
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.deltaTime;
        }

        /// <summary>Sends a message such as OnApplicationPause or OnApplicationQuit to every active behaviour.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (var b in Active()) Call(b, message, args);
        }

        static List<MonoBehaviour> Active()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b) list.Add(b);
                }
            }
            return list;
        }

        internal static void Wake(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Enable(c);
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Wake(child.gameObject);
            }
        }

        internal static void Enable(Component c)
        {
            if (!(c is MonoBehaviour b) || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Sleep(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    b.StopAllCoroutines();
                    // OnDisable is sent even to behaviours whose enabled is false, which Unity
                    // does not do.
                    Call(b, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
            }
        }

        static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == name && candidate.GetParameters().Length == args.Length) m = candidate;
                    }
                }
                methods[key] = m;
            }
            if (m == null || b.destroyed) return null;
            // An exception from a message reaches the caller of RunFrame or SendToAll and ends the
            // frame there, while Unity logs it and goes on with the other scripts.
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException x)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(x.InnerException).Throw();
                return null;
            }
        }
    }
}
