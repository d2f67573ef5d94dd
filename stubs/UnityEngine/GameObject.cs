// Stand-in for UnityEngine's GameObject: hierarchy, tags, layers, activation (Awake on
// activation, as in Unity), components and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObjectRef = this });
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parent;
                return activeSelf && !destroyed && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Unity 3's active: set turns this object alone on or off.</summary>
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value, false); }
        }

        public void SetActive(bool value) { SetActive(value, false); }

        public void SetActiveRecursively(bool value) { SetActive(value, true); }

        void SetActive(bool value, bool recursive)
        {
            List<GameObject> wasInactive = new List<GameObject>();
            CollectInactive(this, wasInactive);
            // Only Awake is sent here, and only to objects that were inactive before; unlike
            // Unity, no OnEnable or OnDisable runs when an object is switched on or off.
            SetFlag(value, recursive);
            // Awake runs only after the whole hierarchy is switched on, so lookups in Awake see it.
            foreach (GameObject go in wasInactive)
                if (go.activeInHierarchy)
                    go.AwakeComponents();
        }

        static void CollectInactive(GameObject go, List<GameObject> list)
        {
            if (!go.activeInHierarchy)
                list.Add(go);
            foreach (Transform child in go.transform.children)
                CollectInactive(child.gameObject, list);
        }

        void SetFlag(bool value, bool recursive)
        {
            activeSelf = value;
            if (recursive)
                foreach (Transform child in transform.children)
                    child.gameObject.SetFlag(value, true);
        }

        internal void AwakeComponents()
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !c.destroyed)
                {
                    mb.awoken = true;
                    Messages.Invoke(mb, "Awake", null);
                }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObjectRef = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour mb)
            {
                mb.awoken = true;
                Messages.Invoke(mb, "Awake", null);
            }
            return c;
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            if (!activeInHierarchy)
                return null;
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return null;
        }


        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            int received = Messages.Send(this, methodName, value);
            if (received == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            int received = Broadcast(methodName, value);
            if (received == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        int Broadcast(string methodName, object value)
        {
            if (!activeInHierarchy)
                return 0;
            int received = Messages.Send(this, methodName, value);
            foreach (Transform child in transform.children.ToArray())
                received += child.gameObject.Broadcast(methodName, value);
            return received;
        }

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name)
        {
            // Compares the whole name only; unlike this stub, Unity also accepts a path with
            // slashes and searches down the hierarchy.
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws for an
            // undefined tag.
            foreach (GameObject go in Engine.objects)
                if (go.tag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }

        internal GameObject Clone(Transform parent)
        {
            // A name that already ends in (Clone) keeps it as it is, whereas Unity appends another
            // (Clone) each time an object is instantiated.
            GameObject copy = new GameObject(name.EndsWith("(Clone)") || parent != null ? name : name + "(Clone)");
            copy.tag = tag;
            copy.layer = layer;
            copy.activeSelf = activeSelf;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
                if (!(c is Transform) && !c.destroyed)
                    copy.components.Add(c.CloneFor(copy));
            foreach (Transform child in transform.children)
                child.gameObject.Clone(copy.transform);
            if (parent == null)
                copy.AwakeTree();
            return copy;
        }

        void AwakeTree()
        {
            if (!activeInHierarchy)
                return;
            AwakeComponents();
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.AwakeTree();
        }

        internal override void DestroyNow()
        {
            if (destroyed)
                return;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyNow();
            // Components are only flagged destroyed; no OnDisable or OnDestroy message is sent,
            // which Unity would send.
            foreach (Component c in components)
                c.destroyed = true;
            transform.SetParent(null, true);
            Engine.objects.Remove(this);
            destroyed = true;
        }
    }
}
