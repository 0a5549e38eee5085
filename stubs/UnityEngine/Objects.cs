// Stand-in of the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, as the game's scripts call them. The frame loop is in Engine.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, position, rotation, null);

        public static Object[] FindObjectsOfType(Type type) =>
            Engine.sceneObjects.Where(g => !g.destroyed && g.active).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public static bool operator ==(Object a, Object b) =>
            IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        internal bool template;
        bool activeSelf = true;
        public string tag = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            template = Engine.buildingTemplate;
            Engine.Register(this);
            AddComponentOfType(typeof(Transform));
        }

        public Transform transform => (Transform)components[0];
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();

        public bool active
        {
            get => activeSelf && (transform.parent == null || transform.parent.gameObject.active);
            set => activeSelf = value;
        }
        internal bool ActiveSelf => activeSelf;
        /// <summary>
        /// Only the flag changes here, so no OnEnable or OnDisable runs on the object's scripts; in
        /// Unity, switching an object's activity calls those on its enabled behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public Component GetComponent(string type) =>
            components.FirstOrDefault(c => Engine.IsOfClass(c.GetType(), type));
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();
        /// <summary>
        /// Every object below this one is searched, including inactive ones, unlike Unity, whose
        /// GetComponentsInChildren without an includeInactive argument skips components on inactive
        /// objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component =>
            transform.SelfAndDescendants().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        public Component AddComponent(string className)
        {
            Type type = Engine.FindType(className);
            if (type == null) { Debug.Log("Can't add component because class '" + className + "' doesn't exist!"); return null; }
            return AddComponent(type);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = AddComponentOfType(type);
            Engine.ComponentAdded(c);
            return c;
        }

        internal Component AddComponentOfType(Type type)
        {
            Component c = Engine.NewComponent(type);
            c.gameObject = this;
            components.Add(c);
            Physics.added++;
            return c;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        /// <summary>
        /// Each MonoBehaviour gets the call whether or not the object is active; in Unity, messages
        /// are not sent to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
                Engine.Call(c, methodName, value == null ? Array.Empty<object>() : new[] { value });
        }

        /// <summary>
        /// The whole argument is matched against each object's own name, so a path such as
        /// "Parent/Child" finds nothing here, unlike Unity, which walks slash-separated paths down
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.sceneObjects.FirstOrDefault(g => !g.destroyed && g.active && g.name == name);
        /// <summary>
        /// A tag that no object carries gives an empty array in this stub, even if it was never
        /// defined; Unity throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.sceneObjects.Where(g => !g.destroyed && g.active && g.tag == tag).ToArray();

        /// <summary>
        /// Every primitive gets a box mesh and a BoxCollider here; Unity gives spheres and capsules
        /// their own mesh shapes and colliders, and planes and quads a MeshCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(type.ToString());
            go.AddComponent<MeshRenderer>().material = new Material();
            go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public Transform transform => go.transform;
        public Rigidbody rigidbody => go.rigidbody;
        public Renderer renderer => go.renderer;
        public Collider collider => go.collider;
        public Component GetComponent(string type) => go.GetComponent(type);
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() where T : Component => go.GetComponent<T>();
        public T[] GetComponents<T>() where T : Component => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => go.GetComponentsInChildren<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);

        /// <summary>Called on a clone's component after its fields were copied (engine types copy their own state).</summary>
        internal virtual void CopyFrom(Component original, Func<object, object> remap) { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        /// <summary>
        /// Setting this only stores the flag, so OnEnable or OnDisable never follows; in Unity,
        /// changing enabled on an active object calls them.
        /// </summary>
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool awoken;
        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public class RPC : Attribute { }

    public class Transform : Component, System.Collections.IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
                position = pos; rotation = rot;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        internal Transform parentDirect { set => parentTransform = value; }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
        public System.Collections.IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        internal IEnumerable<Transform> SelfAndDescendants() =>
            new[] { this }.Concat(children.SelectMany(c => c.SelfAndDescendants()));

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }
        public Matrix4x4 localToWorldMatrix =>
            parentTransform == null ? Matrix4x4.TRS(localPosition, localRotation, localScale)
            : parentTransform.localToWorldMatrix * Matrix4x4.TRS(localPosition, localRotation, localScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        /// <summary>Unity 4's old form: a world axis through the object's own position, the angle in radians.</summary>
        public void RotateAround(Vector3 axis, float angle) => rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        /// <summary>Unity 4's old form: an axis in local space, the angle in radians.</summary>
        public void RotateAroundLocal(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
    }
}
