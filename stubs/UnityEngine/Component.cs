// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour: the shortcuts the scripts
// use, messages, and coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef.transform; } }

        public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }

        public Renderer renderer { get { return gameObjectRef.renderer; } }
        public Rigidbody rigidbody { get { return gameObjectRef.rigidbody; } }
        public Collider collider { get { return gameObjectRef.collider; } }
        public Animation animation { get { return gameObjectRef.animation; } }
        public ConstantForce constantForce { get { return gameObjectRef.constantForce; } }

        public T GetComponent<T>() where T : class { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T GetComponentInChildren<T>() where T : class { return gameObjectRef.GetComponentInChildren<T>(); }

        public void SendMessage(string methodName) { gameObjectRef.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectRef.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { gameObjectRef.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { gameObjectRef.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectRef.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { gameObjectRef.BroadcastMessage(methodName, value, options); }

        /// <summary>
        /// A shallow copy, unlike Unity's Instantiate: fields that point at objects or components
        /// inside the copied hierarchy still point at the originals, not the copies, and the copy
        /// shares reference-type field values such as lists with the original.
        /// </summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObjectRef = owner;
            if (copy is MonoBehaviour mb)
            {
                mb.awoken = false;
                mb.started = false;
            }
            return copy;
        }

        internal override void DestroyNow()
        {
            destroyed = true;
            gameObjectRef.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it sends no OnEnable or OnDisable, as Unity does for a
        /// MonoBehaviour.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine to its first yield now; the engine resumes it on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(co);
            // Whatever the routine yields is ignored: Engine.Frame resumes it on the next frame
            // after LateUpdate, while Unity waits out WaitForSeconds or a nested coroutine first.
            co.Step();
            return co;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;

        internal void Step()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
