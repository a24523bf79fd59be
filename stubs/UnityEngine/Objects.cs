// Stand-in of the Unity engine (not the engine): objects, components, transforms and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b && this == b;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o)
        {
            // Only a GameObject is destroyed here; destroying a component does nothing, unlike
            // Unity, which removes that component at the end of the frame.
            if (o is GameObject g) EngineLoop.todestroy.Add(g);
        }

        public static void DontDestroyOnLoad(Object o)
        {
            if (o is GameObject g) g.kept = true;
        }

        // A copy of the object, its children and their components; its MonoBehaviours then wake.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject original is copied; a component original gives null from the cast,
            // unlike Unity, which clones the component's whole object and returns the matching
            // component on the copy.
            GameObject copy = Copy(original as GameObject, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            EngineLoop.Wake();
            return copy as T;
        }

        static GameObject Copy(GameObject o, Transform parent)
        {
            GameObject c = new GameObject(o.name);
            c.activeSelf = o.activeSelf;
            c.transform.parentraw = parent;
            c.transform.localPosition = o.transform.localPosition;
            c.transform.localRotation = o.transform.localRotation;
            c.transform.localScale = o.transform.localScale;
            foreach (Component k in o.components.Skip(1)) c.Attach(k.CopyTo(c));
            foreach (Transform t in o.transform) Copy(t.gameObject, c.transform);
            return c;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static Object FindObjectOfType(Type type) => Active().FirstOrDefault(type.IsInstanceOfType);

        public static T[] FindObjectsOfType<T>() where T : Object => Active().OfType<T>().ToArray();

        static IEnumerable<Component> Active() => EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components);
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform => (Transform)components[0];
        public override string name { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            EngineLoop.objects.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            EngineLoop.Wake();
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            EngineLoop.Wake();
        }

        // Only active objects are found.
        public static GameObject Find(string name) => EngineLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// A shallow copy: fields that point at objects inside the original hierarchy still point
        /// at the original, unlike Unity, which points them at the matching parts of the clone.
        /// </summary>
        internal virtual Component CopyTo(GameObject g) => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Not read anywhere in this stub, so a disabled behaviour still gets Start, Update and
        /// OnGUI, unlike Unity, which skips them while enabled is false.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override Component CopyTo(GameObject g)
        {
            MonoBehaviour m = (MonoBehaviour)base.CopyTo(g);
            m.awoken = m.started = false;
            return m;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = this };
            if (c.Step()) EngineLoop.coroutines.Add(c);
            return c;
        }

        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Awake, Start, Update and OnGUI are private in the scripts, so they are found by name, once a type.
        internal void Call(string method)
        {
            if (!methods.TryGetValue((GetType(), method), out MethodInfo m))
                methods[(GetType(), method)] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m == null) return;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogError(GetType().Name + "." + method + ": " + e.InnerException); }
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float until;

        // Runs to the next yield; false once the routine has ended.
        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            // Any yield other than WaitForSeconds, including a nested Coroutine, waits a single
            // frame here, unlike Unity, where yielding a Coroutine waits until it has finished.
            until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentraw;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal Vector3 lossyScale => parentraw is null ? localScale : Vector3.Scale(parentraw.lossyScale, localScale);

        public Transform parent
        {
            get => parentraw;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentraw = value;
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get => parentraw is null ? localPosition : parentraw.position + parentraw.rotation * Vector3.Scale(parentraw.lossyScale, localPosition);
            set
            {
                if (parentraw is null) { localPosition = value; return; }
                Vector3 s = parentraw.lossyScale;
                Vector3 l = Quaternion.Inverse(parentraw.rotation) * (value - parentraw.position);
                localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentraw is null ? localRotation : parentraw.rotation * localRotation;
            set => localRotation = parentraw is null ? value : Quaternion.Inverse(parentraw.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 localEulerAngles => localRotation.eulerAngles;

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void Translate(Vector3 v) => position = position + rotation * v;
        public Vector3 TransformDirection(Vector3 v) => rotation * v;

        public IEnumerator GetEnumerator() =>
            EngineLoop.objects.Where(g => !g.destroyed && ReferenceEquals(g.transform.parentraw, this)).Select(g => g.transform).ToList().GetEnumerator();
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    // The engine's frame loop, run by the host program: waking, Start, Update, coroutines, physics,
    // OnGUI, then the destroys and the scene load asked for during the frame.
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> todestroy = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool building, waking;

        // Clears the world: every object, coroutine, input and network state.
        public static void Reset()
        {
            objects.Clear();
            todestroy.Clear();
            coroutines.Clear();
            SceneManager.pending = null;
            Time.time = 0;
            Input.Reset();
            Networking.NetworkTransport.Shutdown();
        }

        // Creates objects with their Awake held back until all of them exist, as a scene loads.
        public static void Build(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            Wake();
        }

        // Awake once for each MonoBehaviour of an active object, in the order the objects were made.
        internal static void Wake()
        {
            if (building || waking) return;
            waking = true;
            try
            {
                for (bool more = true; more;)
                {
                    more = false;
                    foreach (MonoBehaviour m in Live())
                        if (!m.awoken && m.gameObject.activeInHierarchy)
                        {
                            m.awoken = more = true;
                            m.Call("Awake");
                        }
                }
            }
            finally { waking = false; }
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour m in Live())
                if (!m.started && m.awoken && m.gameObject.activeInHierarchy)
                {
                    m.started = true;
                    m.Call("Start");
                }
            foreach (MonoBehaviour m in Live())
                if (m.started && m.gameObject.activeInHierarchy) m.Call("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (c.owner.destroyed) coroutines.Remove(c);
                else if (Time.time >= c.until && !c.Step()) coroutines.Remove(c);
            Rigidbody.Step();
            GUI.labels.Clear();
            foreach (MonoBehaviour m in Live())
                if (m.started && m.gameObject.activeInHierarchy) m.Call("OnGUI");
            foreach (GameObject g in todestroy.ToList()) Remove(g);
            todestroy.Clear();
            Screen.Apply();
            SceneManager.Load();
            Input.Next();
        }

        internal static void Remove(GameObject g)
        {
            foreach (Transform t in g.transform) Remove(t.gameObject);
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            objects.Remove(g);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        // The host registers a builder for each scene name.
        public static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;

        public static void LoadScene(string name, LoadSceneMode mode) => pending = name;

        // Done at the end of the frame: every object not kept is destroyed, then the scene is built and wakes.
        internal static void Load()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject g in EngineLoop.objects.ToList())
                if (g.transform.parent is null && !g.kept) EngineLoop.Remove(g);
            // A scene name with no registered builder throws KeyNotFoundException here, unlike
            // Unity, which logs an error and loads nothing.
            EngineLoop.Build(builders[name]);
        }
    }
}
