// Stand-in for the Unity engine: Object, GameObject, Component and Transform (the object tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;
        internal bool isAsset;

        public virtual string name { get => objectName; set => objectName = value ?? string.Empty; }
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) EngineHost.ScheduleDestroy(obj, t); }
        /// <summary>
        /// This marks the root of the object's tree, so passing a child keeps its whole tree. Unity
        /// accepts only root objects here and gives a warning for any other object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        /// <summary>
        /// worldPositionStays is ignored, and the copy gets the same placement as the two-argument
        /// form. In Unity, this flag chooses whether the copy keeps its world placement or its
        /// local placement under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)EngineHost.Clone(original, parent);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)EngineHost.Clone(original, parent);
            Transform t = copy as Transform ?? (copy as GameObject)?.transform ?? (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original) => EngineHost.Clone(original, null);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in EngineHost.AllObjects(false))
            {
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T tc && (c is not Behaviour b || b.enabled)) found.Add(tc);
            }
            return found.ToArray();
        }

        /// <summary>Shallow copy of the fields, used by Instantiate.</summary>
        internal virtual Object CloneShallow() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool kept;
        internal bool awoken;
        /// <summary>
        /// Any string is accepted as a tag here, both on this field and through Component.tag.
        /// Unity throws when a tag is set that is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = types.Any(t => t.Name == "RectTransform");
            Transform own = rect ? (Transform)Activator.CreateInstance(types.First(t => t.Name == "RectTransform")) : new Transform();
            own.gameObject = this;
            components.Add(own);
            transform = own;
            EngineHost.AddRoot(this);
            foreach (Type t in types) if (t.Name != "RectTransform") AddComponent(t);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was != now) EngineHost.ActiveChanged(this, now);
        }


        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type.Name == "RectTransform" && !(transform.GetType() == type))
            {
                var rt = (Transform)Activator.CreateInstance(type);
                rt.CopyFrom(transform);
                rt.gameObject = this;
                components[components.IndexOf(transform)] = rt;
                foreach (Transform child in transform.children) child.parentTransform = rt;
                rt.children.AddRange(transform.children);
                if (transform.parent != null) { int i = transform.parent.children.IndexOf(transform); transform.parent.children[i] = rt; }
                transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.type != null && GetComponent(req.type) == null) AddComponent(req.type);
            EngineHost.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.isAsset) return;
            list.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform c in t.children.ToArray()) Collect(c, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                // Inactive objects on the way up are searched too, because nothing checks
                // activeInHierarchy. Unity's GetComponentInParent skips inactive objects unless
                // its includeInactive overload is used.
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            // The message goes to every live MonoBehaviour even when this object is inactive.
            // Unity does not send messages to inactive objects.
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && mb.InvokeMessage(methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) => EngineHost.Find(name);
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub. Unity throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.AllObjects(false).Where(g => g.tag == tag).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject != null ? gameObject.name : base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string t) => gameObject.tag == t;
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);

        /// <summary>Called on the copy after Instantiate copied the fields; references into the copied tree are mapped.</summary>
        internal virtual void AfterClone(Dictionary<Object, Object> map) { }
    }

    public partial class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        internal Transform parentTransform;
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void CopyFrom(Transform o)
        {
            parentTransform = o.parentTransform;
            localPosition = o.localPosition; localRotation = o.localRotation; localScale = o.localScale;
        }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this); else EngineHost.RemoveRoot(gameObject);
            parentTransform = p;
            if (p != null) { p.children.Add(this); gameObject.isAsset = p.gameObject.isAsset; }
            else EngineHost.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) EngineHost.ActiveChanged(gameObject, nowActive);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 v) => Translate(v, Space.Self);
        public void Translate(Vector3 v, Space space) => position += space == Space.Self ? TransformDirection(v) : v;
        public void Translate(float x, float y, float z, Space space) => Translate(new Vector3(x, y, z), space);
        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(float x, float y, float z, Space space) => Rotate(new Vector3(x, y, z), space);
        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space space)
        {
            if (space == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 up) { Vector3 d = worldPosition - position; if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, up); }

        /// <summary>Child by name, or by a path of names separated by '/'; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
    }

    public enum Space { World, Self }
}
