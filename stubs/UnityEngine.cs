// Stand-in for the Unity engine (UnityEngine): a plain engine in one process, with no renderer. The host
// (example/) builds the scenes and prefabs in code and drives the frame loop with Engine.Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// `stubs/UnityEngine.cs`: a public field marked NonSerialized is still picked up here, unlike
    /// Unity. Any value type counts too, where Unity needs a custom struct to be marked
    /// Serializable.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public override string ToString() { return $"{name} ({GetType().Name})"; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        // Clones the whole hierarchy as the engine does: only serialized fields are copied, references into the
        // cloned hierarchy point at the clone's parts, and Awake/OnEnable run once the clone is in place.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList()) { if (pair.Key is Component c) { CopyFields(c, (Component)pair.Value, map); } }
            clone.transform.parent = parent;
            clone.activeSelf = source.activeSelf;
            Engine.Refresh(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, activeSelf = false };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parent = go.transform;
                childCopy.activeSelf = child.gameObject.activeSelf;
            }
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var t = f.FieldType;
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (marked && !f.IsInitOnly && (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray || IsList(t))) { yield return f; }
                }
            }
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Func<object, object> remap = v => v is Object o && map.TryGetValue(o, out var c) ? c : v;
            foreach (var f in SerializedFields(from.GetType()))
            {
                object value = f.GetValue(from);
                if (value is Array a)
                {
                    var copy = Array.CreateInstance(f.FieldType.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) { copy.SetValue(remap(a.GetValue(i)), i); }
                    value = copy;
                }
                else if (value is IList list)
                {
                    var copy = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (var item in list) { copy.Add(remap(item)); }
                    value = copy;
                }
                f.SetValue(to, remap(value));
            }
        }

        public static void Destroy(Object obj)
        {
            // Destroying a component or any object other than a GameObject does nothing in this
            // stub, unlike Unity, which removes it. A GameObject is marked destroyed and dropped
            // from the live list at once, where Unity waits until after the current Update loop.
            if (!(obj is GameObject go) || go.destroyed) { return; }
            go.transform.parent = null;
            foreach (var t in go.transform.Subtree()) { t.gameObject.destroyed = true; }
            Engine.Refresh(go);
            Engine.objects.RemoveAll(o => o.destroyed);
        }

        public static void DontDestroyOnLoad(Object target) { ((target as GameObject) ?? ((Component)target).gameObject).kept = true; }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy { get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            foreach (var f in SerializedFields(typeof(T)).Where(f => f.GetValue(c) == null && (f.FieldType.IsArray || IsList(f.FieldType))))
            {
                f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            }
            Attach(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy); }
        /// <summary>
        /// A tag that is not defined just gives null in this stub, unlike Unity, which throws for
        /// an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        internal bool awake;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Finds a method by name as the engine finds its messages: private ones and base classes' included.
        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) { return m; }
            for (var t = type; m == null && t != null; t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return methods[(type, name)] = m;
        }

        // An exception in a message is logged and the frame goes on, as in the engine.
        internal void Send(string message, params object[] args)
        {
            try { Method(GetType(), message)?.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool isOn, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; Engine.Refresh(gameObject); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable runs on the new instance in this stub, unlike Unity's
        /// CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Transform : Component
    {
        public Vector3 localPosition, localEulerAngles;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        internal IEnumerable<Transform> Subtree() { return children.SelectMany(c => c.Subtree()).Prepend(this); }

        /// <summary>
        /// Only the y angle turns positions and directions in this stub, unlike Unity, which
        /// applies the full rotation and scale. Turn also rounds sine and cosine to six places.
        /// </summary>
        float Yaw { get { return (parent == null ? 0 : parent.Yaw) + localEulerAngles.y; } }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            float c = (float)Math.Round(Math.Cos(degrees * Math.PI / 180), 6), s = (float)Math.Round(Math.Sin(degrees * Math.PI / 180), 6);
            return new Vector3(v.x * c + v.z * s, v.y, v.z * c - v.x * s);
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Turn(localPosition, parent.Yaw); }
            set { localPosition = parent == null ? value : Turn(value - parent.position, -parent.Yaw); }
        }

        public Vector3 right { get { return TransformDirection(Vector3.right); } }
        public Vector3 TransformDirection(Vector3 direction) { return Turn(direction, Yaw); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        internal static long frame;
        /// <summary>
        /// deltaTime stays Engine.Step in every message in this stub. In Unity, outside
        /// FixedUpdate, it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.Step; } }
        public static double timeAsDouble { get { return frame * (double)Engine.Step; } }
        public static float time { get { return (float)timeAsDouble; } }
    }

    // The host's side of the engine: the frame loop, the list of live objects and the reset between runs.
    public static class Engine
    {
        public const float Step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, long frame, double time)> coroutines = new List<(MonoBehaviour, IEnumerator, long, double)>();

        // Brings Awake, OnEnable and OnDisable in line with what is active and enabled under this object.
        internal static void Refresh(GameObject go)
        {
            bool on = go.activeInHierarchy;
            foreach (var c in go.components.ToList())
            {
                if (on && !c.awake) { c.awake = true; c.Send("Awake"); }
                if (!on && c is MonoBehaviour m) { coroutines.RemoveAll(r => r.owner == m); }
                if (c is Behaviour b && b.isOn != (on && b.enabled))
                {
                    b.isOn = !b.isOn;
                    b.Send(b.isOn ? "OnEnable" : "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList()) { Refresh(child.gameObject); }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext()) { coroutines.Add(Wait(owner, routine)); }
        }

        static (MonoBehaviour, IEnumerator, long, double) Wait(MonoBehaviour owner, IEnumerator routine)
        {
            var wait = routine.Current as WaitForSeconds;
            return (owner, routine, Time.frame + 1, Time.timeAsDouble + (wait?.seconds ?? 0) - 1e-6);
        }

        static void Broadcast(string message)
        {
            foreach (var b in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToList())
            {
                if (!b.isOn) { continue; }
                if (message == "Start") { if (b.started) { continue; } b.started = true; }
                b.Send(message);
            }
        }

        // One frame: Start, FixedUpdate, the physics step, Update, coroutines, LateUpdate, then the network's updates.
        // A coroutine ends when its object goes inactive or is destroyed.
        public static void Frame()
        {
            Time.frame++;
            Broadcast("Start");
            Broadcast("FixedUpdate");
            Physics.Simulate();
            Broadcast("Update");
            foreach (var c in coroutines.ToList())
            {
                if (Time.frame < c.frame || Time.timeAsDouble < c.time || !coroutines.Remove(c)) { continue; }
                try { if (c.routine.MoveNext()) { coroutines.Add(Wait(c.owner, c.routine)); } }
                catch (Exception e) { Debug.LogError(e); }
            }
            Broadcast("LateUpdate");
            Mirror.NetworkServer.UpdateSyncVars();
        }

        public static void Run(float seconds, Action eachFrame = null)
        {
            for (int i = 0; i < Math.Round(seconds / Step); i++)
            {
                eachFrame?.Invoke();
                Frame();
            }
        }

        // A fresh engine and network, as when the program starts.
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            Time.frame = 0;
            Physics.pairs.Clear();
            SceneManager.Reset();
            InputSystem.InputAction.enabledActions.Clear();
            Mirror.NetworkServer.Reset();
        }
    }

    // The part the engine's deserializer plays when it loads a scene or prefab: private serialized fields.
    public static class Serialized
    {
        static FieldInfo Field(object target, string field) { return Object.SerializedFields(target.GetType()).First(f => f.Name == field); }
        public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }
        public static T Get<T>(object target, string field) { return (T)Field(target, field).GetValue(target); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene active;
        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        // Destroys the root objects not kept by DontDestroyOnLoad; the host builds the new scene on sceneLoaded.
        public static void LoadScene(string name)
        {
            // The old scene is removed and the new one announced within this call, unlike Unity,
            // where LoadScene completes in the next frame.
            foreach (var go in Engine.objects.Where(o => o.transform.parent == null && !o.kept).ToList()) { Object.Destroy(go); }
            active = new Scene { name = name };
            sceneLoaded?.Invoke(active);
        }

        internal static void Reset()
        {
            active = default;
            sceneLoaded = null;
        }
    }
}
