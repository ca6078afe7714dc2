// Stand-in for the Unity engine (UnityEngine.dll): scene objects, components and their messages,
// enough for the project's scripts to run outside Unity. It renders nothing. Engine.cs holds the
// part that only the host drives: frames, level loads, pause and quit, and the Resources registry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Scene objects are GameObjects that register with Engine when built for the scene and hold an
    /// ordered component list whose first entry is their Transform; components reach their object,
    /// name and siblings through it. Destroying an object marks it so the overloaded equality reads
    /// it as null, and a GameObject destroys its children and components before itself.
    /// </summary>
    public class Object
    {
        private string m_Name = string.Empty;
        internal bool destroyed;

        public string name { get { return getName(); } set { setName(value); } }

        internal virtual string getName() { return m_Name; }
        internal virtual void setName(string value) { m_Name = value; }

        /// <summary>
        /// Destroys at once: OnDestroy runs now and the object compares equal to null from here on.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                obj.destroy();
        }

        internal virtual void destroy() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go == null)
                return;
            while (go.transform.parent != null)
                go = go.transform.parent.gameObject;
            go.persistent = true;
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            // Unity also clones components and other objects; this stub throws for anything but a
            // GameObject.
            if (go == null)
                throw new NotSupportedException("Instantiate takes a GameObject here");
            return Engine.instantiate(go);
        }

        /// <summary>
        /// Components of the type on active objects in the scene, as an array of that element type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.sceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component))
                        found.Add(component);
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; ++i)
                result.SetValue(found[i], i);
            return (Object[])result;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = isNull(x), yNull = isNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object obj) { return !isNull(obj); }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        private static bool isNull(Object obj) { return ReferenceEquals(obj, null) || obj.destroyed; }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;
        internal bool inScene;
        internal bool persistent;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            tag = "Untagged";
            Transform t = new Transform();
            t.attach(this);
            m_Components.Add(t);
            if (inScene)
                Engine.register(this);
        }

        public string tag { get; set; }
        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal List<Component> components { get { return m_Components; } }

        public void SetActive(bool value)
        {
            // Deactivating only clears the flag here: no OnDisable message is sent, unlike Unity,
            // which sends OnDisable to the behaviours that become inactive.
            m_ActiveSelf = value;
            if (value)
                Engine.wake(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            }
            Component component = addComponent(type);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && inScene && activeInHierarchy)
                Engine.awake(behaviour);
            return component;
        }

        internal Component addComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.attach(this);
            m_Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_Components)
            {
                if (component is T)
                    return (T)(object)component;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                    return component;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component component in go.m_Components)
            {
                if (component is T)
                    found.Add((T)(object)component);
            }
            foreach (Transform child in go.transform.children)
                collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.sceneObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                    return go;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.sceneObjects())
            {
                if (go.activeInHierarchy && go.name == name)
                    return go;
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>
        /// Calls the method of that name on every behaviour of this object, as Unity does.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in m_Components.ToArray())
            {
                if (component is MonoBehaviour)
                    Engine.send(component, methodName, value);
            }
        }

        internal override void destroy()
        {
            if (destroyed)
                return;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.destroy();
            foreach (Component component in m_Components.ToArray())
                component.destroy();
            transform.parent = null;
            destroyed = true;
            Engine.unregister(this);
        }
    }

    public class Component : Object
    {
        private GameObject m_GameObject;

        internal void attach(GameObject go) { m_GameObject = go; }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        internal override string getName() { return m_GameObject.name; }
        internal override void setName(string value) { m_GameObject.name = value; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        internal override void destroy()
        {
            // Unity reports an error when a Transform is destroyed on its own; here the call just
            // returns, and a Transform is removed only while its GameObject is being destroyed.
            if (destroyed || this is Transform && !m_GameObject.destroyed)
                return;
            MonoBehaviour behaviour = this as MonoBehaviour;
            if (behaviour != null && behaviour.awoken)
                Engine.send(behaviour, "OnDestroy", null);
            m_GameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        /// <summary>
        /// Setting enabled only stores the flag in this stub; Unity sends OnEnable or OnDisable
        /// when it changes.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield now; Engine.Frame steps it on after Update.
        /// </summary>
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Engine.startCoroutine(this, routine);
        }
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// An orthographic camera at its transform. It renders nothing.
    /// </summary>
    public class Camera : Behaviour
    {
        public float depth;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>
        /// Always the screen size here, even with a targetTexture set; in Unity a camera with a
        /// target texture uses that texture's size.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float halfWidth = orthographicSize * pixelWidth / pixelHeight;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f * pixelWidth,
                               (local.y / orthographicSize + 1f) * 0.5f * pixelHeight, local.z);
        }

        /// <summary>
        /// Draws nothing: the target's pixels stay blank.
        /// </summary>
        public void Render() { }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfWidth = orthographicSize * pixelWidth / pixelHeight;
            Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * halfWidth,
                                        (position.y / pixelHeight * 2f - 1f) * orthographicSize, position.z);
            return transform.TransformPoint(local);
        }
    }

    public class Transform : Component
    {
        private Transform m_Parent;
        private readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal List<Transform> children { get { return m_Children; } }

        /// <summary>
        /// As in Unity, setting the parent keeps the world position, rotation and scale.
        /// </summary>
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                if (m_Parent != null)
                    m_Parent.m_Children.Remove(this);
                m_Parent = value;
                if (m_Parent == null)
                {
                    localPosition = worldPosition;
                    localRotation = worldRotation;
                    localScale = worldScale;
                    return;
                }
                m_Parent.m_Children.Add(this);
                localPosition = m_Parent.InverseTransformPoint(worldPosition);
                localRotation = Quaternion.Inverse(m_Parent.rotation) * worldRotation;
                Vector3 parentScale = m_Parent.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_Parent != null)
                point = m_Parent.InverseTransformPoint(point);
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text) { m_Text = text; }

        public string text { get { return m_Text; } }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAs : Attribute
    {
        public FormerlySerializedAs(string oldName) { }
    }
}
