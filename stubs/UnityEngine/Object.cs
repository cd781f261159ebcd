// Stand-in for the Unity engine: objects, components, game objects and transforms.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name;

        public virtual string name { get => _name; set => _name = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aLive = !(a is null) && !a.destroyed;
            bool bLive = !(b is null) && !b.destroyed;
            if (!aLive || !bLive) return aLive == bLive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the object's game object with its children and components into the scene. Fields
        /// that point into the original's own hierarchy point into the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject root = GameObject.Copy(source, null, copies);
            root.name = source.name + "(Clone)";
            root.transform.position = position;
            root.transform.rotation = rotation;

            var components = copies.Values.OfType<Component>().Where(c => !(c is Transform)).ToList();
            foreach (Component component in components)
            {
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        if (value is Object obj && copies.TryGetValue(obj, out Object copy))
                            field.SetValue(component, copy);
                        else if (value is Material material)
                            field.SetValue(component, new Material { color = material.color });
                    }
                }
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
            {
                Engine.Call(behaviour, "Awake");
            }
            return (T)copies[original];
        }

        /// <summary>
        /// Destroys the object at the end of the frame, or once the delay in scaled seconds has passed.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null) Engine.Destroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject gameObject) gameObject.DestroyNow();
            else if (obj is Component component) component.DestroyNow();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.LiveObjects().SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        internal Component CloneTo(GameObject gameObject)
        {
            var copy = (Component)MemberwiseClone();
            copy._gameObject = gameObject;
            if (copy is MonoBehaviour behaviour) behaviour.started = false;
            return copy;
        }

        internal void DestroyNow()
        {
            destroyed = true;
            _gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now; the frames go on with it until it ends or the
        /// object is destroyed.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { Owner = this, Body = routine });
        }

        /// <summary>
        /// Calls the named method, private too, after the delay and then at the rate, in scaled seconds.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Invokes.Add(new Engine.Invoke { Owner = this, Method = methodName, Next = Time.time + time, Rate = repeatRate });
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        private bool _active = true;

        public Transform transform { get; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _active;
        internal bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// A new object joins the active scene.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { _gameObject = this };
            components.Add(transform);
            Engine.Scene.Add(this);
        }

        public void SetActive(bool value) => _active = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// For the host: adds a component; its Awake runs at once on an object of the scene.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { _gameObject = this };
            components.Add(component);
            if (!isPrefab && component is MonoBehaviour behaviour) Engine.Call(behaviour, "Awake");
            return component;
        }

        /// <summary>
        /// For the host: calls the named method on each script of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Call(behaviour, methodName, value);
            }
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(o => o.tag == tag).ToArray();
        }

        internal static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { tag = source.tag, _active = source._active };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.Attach(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component clone = component.CloneTo(copy);
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        /// <summary>
        /// Destroys the object with its children: from then on it is null to the scripts.
        /// </summary>
        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.DestroyNow();
            }
            destroyed = true;
            foreach (Component component in components) component.destroyed = true;
            transform.Attach(null);
            Engine.Scene.Remove(this);
        }

        internal void MarkPrefab()
        {
            isPrefab = true;
            Engine.Scene.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.MarkPrefab();
        }
    }

    public enum Space
    {
        World
    }

    /// <summary>
    /// Position is kept as an offset from the parent, so children move with their parent; rotation
    /// and scale are the object's own.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        private Transform _parent;

        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        /// <summary>
        /// A new parent keeps the world position; a child of a prefab leaves the scene with it.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 world = position;
                Attach(value);
                position = world;
                if (value != null && value.gameObject.isPrefab) gameObject.MarkPrefab();
            }
        }

        public Vector3 forward => Vector3.From(System.Numerics.Vector3.Transform(new System.Numerics.Vector3(0, 0, 1), rotation.N));

        internal void Attach(Transform parent)
        {
            _parent?.children.Remove(this);
            _parent = parent;
            _parent?.children.Add(this);
        }

        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction);
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void Translate(Vector3 translation, Space relativeTo) => position = position + translation;
    }
}
