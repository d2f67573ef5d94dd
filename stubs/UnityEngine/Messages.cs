// Stand-in for Unity's message dispatch: a method is found by name on the script's class or a
// base (any access, the most derived wins), with no parameter or one; an exception in it is
// logged and counted, and the caller goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo[] found))
                return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        list.Add(m);
                if (list.Count > 0)
                    break;
            }
            return cache[(type, name)] = list.ToArray();
        }

        /// <summary>With a value: the one-parameter method that takes it, else the one without; with none: the one without, else the other.</summary>
        static MethodInfo Pick(MethodInfo[] methods, object value)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                    none = m;
                else if (value == null || ps[0].ParameterType.IsInstanceOfType(value) || (ps[0].ParameterType.IsPrimitive && value is IConvertible))
                    one = m;
            }
            if (value == null)
                return none ?? one;
            return one ?? none;
        }

        /// <summary>Calls the method on the behaviour; returns whether it had one.</summary>
        internal static bool Invoke(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Pick(Methods(target.GetType(), name), value);
            if (m == null)
                return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (value == null)
                    args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
                else
                    args = new object[] { pt.IsInstanceOfType(value) ? value : Convert.ChangeType(value, pt) };
            }
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static int Send(GameObject go, string name, object value)
        {
            int received = 0;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed && Invoke(mb, name, value))
                    received++;
            return received;
        }
    }
}
