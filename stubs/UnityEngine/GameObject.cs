// Stand-in for the Unity engine (GameObject, Component, Behaviour, MonoBehaviour): Unity is not on
// this machine, so this plain version lets the project's scripts run. Not a rebuild of Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Attach(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
            all.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>Adds what [RequireComponent] asks for first; serializable class fields are never null.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null)
                    AddComponent(r.type);
            var c = Attach(type);
            foreach (var f in Serialization.Fields(c.GetType()))
                if (f.GetValue(c) == null && f.FieldType.IsSerializable && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            (c as Behaviour)?.Sync();
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// Unity's GetComponentInParent skips inactive GameObjects; this stub checks every ancestor
        /// whether it is active or not.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found)
                    return found;
            return default;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Refresh();
        }

        /// <summary>This object and every descendant, depth first.</summary>
        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.ToArray().SelectMany(c => c.gameObject.Tree()));

        internal void Refresh()
        {
            foreach (var b in Tree().SelectMany(g => g.components).OfType<Behaviour>().ToList())
                b.Sync();
        }

        internal void Send(string message, params object[] args)
        {
            foreach (var b in components.OfType<Behaviour>().ToList())
                if (b.live) b.Send(message, args);
        }

        /// <summary>Copies the hierarchy; references inside it point at the copies.</summary>
        internal GameObject Copy(Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var copy = Shell(this, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component source && !(source is Transform))
                    Serialization.CopyFields(source, pair.Value, map);
            copy.name = name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.Refresh();
            return copy;
        }

        static GameObject Shell(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType()) { activeSelf = source.activeSelf };
            map[source] = go;
            foreach (var c in source.components)
                map[c] = c is Transform ? go.transform : go.Attach(c.GetType());
            go.transform.CopyPose(source.transform);
            if (parent != null) go.transform.Adopt(parent);
            foreach (var child in source.transform.children)
                Shell(child.gameObject, go.transform, map);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, live, started;

        public bool enabled { get => m_Enabled; set { m_Enabled = value; Sync(); } }
        public bool isActiveAndEnabled => live;

        /// <summary>Awake once active, then OnEnable or OnDisable as the object and component turn on and off.</summary>
        internal void Sync()
        {
            if (destroyed) return;
            if (gameObject.activeInHierarchy && !awoken) { awoken = true; Send("Awake"); }
            bool want = !destroyed && m_Enabled && gameObject.activeInHierarchy;
            if (want && !live) { live = true; Send("OnEnable"); }
            else if (!want && live) { live = false; Send("OnDisable"); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>A message is a method of that name on the class or a base class, at any access level.</summary>
        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                messages[key] = method;
            }
            try { method?.Invoke(this, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Player.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Player.invokes.RemoveAll(i => i.target == this && i.method == methodName);
    }

    /// <summary>Unity's rule for what is saved and copied: public or [SerializeField] instance fields.</summary>
    internal static class Serialization
    {
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            // An object of a class not marked Serializable is handed to the copy as the same
            // instance, so the original and the clone share it. Unity does not serialize such
            // fields, so its Instantiate leaves the clone's field at the value its own
            // construction gives.
            if (type.IsValueType || !type.IsSerializable) return value;
            var instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
