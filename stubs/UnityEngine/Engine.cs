// Not part of Unity's API: the stand-in's own player loop, which the start and the tests drive.
// Each frame: pending Starts, FixedUpdate, the physics step, Update, LateUpdate, coroutines,
// animations, audio, delayed Destroys, then the keys' down and up flags clear.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

        /// <summary>Exceptions logged by callbacks, messages and coroutines since the last Reset.</summary>
        public static int ExceptionCount { get; internal set; }

        /// <summary>Destroys every object and clears time, keys and counters, for a new run.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                go.DestroyNow();
            objects.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Time.time = 0f;
            Input.Clear();
            Physics.Clear();
            ExceptionCount = 0;
        }

        internal static void DestroyLater(Object obj, float when)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, when));
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && mb.enabled && mb.awoken && !mb.destroyed)
                            list.Add(mb);
            return list;
        }

        static void Call(string method)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Messages.Invoke(mb, method, null);
        }

        /// <summary>Runs one frame of 0.02 s.</summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started)
                {
                    mb.started = true;
                    Messages.Invoke(mb, "Start", null);
                }
            Call("FixedUpdate");
            Physics.Step(Time.fixedDeltaTime);
            Call("Update");
            Call("LateUpdate");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                    co.done = true;
                else if (!co.done)
                    co.Step();
            }
            coroutines.RemoveAll(co => co.done);
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is Animation anim)
                            anim.Advance(Time.deltaTime);
                        else if (c is AudioSource source)
                            source.Advance(Time.deltaTime);
                    }
            foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
                if (pending.Value <= Time.time)
                {
                    pendingDestroys.Remove(pending);
                    Object.Destroy(pending.Key);
                }
            Input.EndFrame();
        }
    }
}
