// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        /// <summary>
        /// A destroyed object does not Equals(null) here, unlike Unity, whose Equals follows the
        /// same null rules as ==.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name, while Unity appends the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Clone(source, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (!Engine.building)
            {
                // Awake runs on every copied MonoBehaviour even when the copy is inactive, unlike
                // Unity, which calls Awake only on active objects.
                foreach (var c in map.Values.OfType<MonoBehaviour>().ToList())
                {
                    Engine.Call(c, "Awake");
                }
            }
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag, activeSelf = source.activeSelf };
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (var child in source.transform.children.ToList())
            {
                Clone(child.gameObject, go.transform, map);
            }
            return go;
        }

        // Public and [SerializeField] fields are copied as a scene file would store them; references
        // into the original's hierarchy point at the copy.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields holding nested [Serializable] classes are not copied, unlike Unity,
                    // so in the clone they keep the values their constructor gives.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsStored(f.FieldType))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        static bool IsStored(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && IsStored(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsStored(t.GetGenericArguments()[0]));

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out var copy) ? copy : o;
            }
            if (value is IList list && !value.GetType().IsValueType)
            {
                var copy = value is Array a ? (IList)Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                {
                    if (copy is Array) copy[i] = Remap(list[i], map);
                    else copy.Add(Remap(list[i], map));
                }
                return copy;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Engine.All<T>().ToArray();
    }

    public enum FindObjectsSortMode { None }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal bool prefab;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes: no OnEnable or OnDisable is called, unlike Unity.
            activeSelf = value;
        }

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => !o.destroyed && o.name == name && o.activeInHierarchy);

        internal T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = Attach((Component)Activator.CreateInstance(type, true));
            // Awake is called even on an inactive GameObject, unlike Unity, which waits until the
            // object becomes active.
            if (!Engine.building && !prefab && c is MonoBehaviour mb)
            {
                Engine.Call(mb, "Awake");
            }
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are included, unlike Unity, whose default skips inactive GameObjects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.Where(c => !c.destroyed).OfType<T>()
                .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public T GetComponentInParent<T>()
        {
            var found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it calls no OnEnable or OnDisable, unlike Unity's property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.Resume(coroutine);
            return coroutine;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class ScriptableObject : Object
    {
    }
}
