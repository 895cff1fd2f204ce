// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) and UnityEditor.Events.UnityEventTools.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // A listener kept with its target object and method name, so that Instantiate can point it at the copy.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;
        public Object objectArgument;
        public string argumentKind;

        public void Invoke(object[] eventArgs)
        {
            if (target == null)
                return;
            MethodInfo method = FindMethod(target.GetType());
            if (method == null)
                return;
            object[] args;
            if (hasArgument)
            {
                object argument = argumentKind == "int" ? (object)intArgument : argumentKind == "float" ? floatArgument
                    : argumentKind == "string" ? stringArgument : argumentKind == "bool" ? (object)boolArgument : objectArgument;
                args = new[] { argument };
            }
            else
                args = method.GetParameters().Length == 0 ? new object[0] : eventArgs;
            method.Invoke(target, args);
        }

        /// <summary>
        /// This matches a method by name and, when an argument is set, by count of one, taking the
        /// first hit from the most derived type up and never checking parameter types; with no
        /// argument, any arity matches. Unity's PersistentCall resolves the method by its exact
        /// argument types.
        /// </summary>
        private MethodInfo FindMethod(Type type)
        {
            int count = hasArgument ? 1 : -1;
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && (count < 0 || m.GetParameters().Length == count))
                        return m;
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> listeners;

        private List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }

        protected void AddDelegate(Delegate call) { if (call != null) Listeners.Add(call); }
        protected void RemoveDelegate(Delegate call) { Listeners.Remove(call); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        public int GetPersistentEventCount() { return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count; }

        public void AddPersistentCall(PersistentCall call)
        {
            if (m_PersistentCalls == null)
                m_PersistentCalls = new List<PersistentCall>();
            m_PersistentCalls.Add(call);
        }

        // A listener's exception reaches the caller as itself, not wrapped by reflection.
        protected void InvokeAll(params object[] args)
        {
            try
            {
                if (m_PersistentCalls != null)
                    foreach (PersistentCall call in m_PersistentCalls.ToArray())
                        call.Invoke(args);
                foreach (Delegate call in Listeners.ToArray())
                    call.DynamicInvoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine;
    using UnityEngine.Events;

    // Persistent listeners survive Instantiate: their target inside the copied tree becomes the copy's.
    public static class UnityEventTools
    {
        private static PersistentCall Make(Delegate call)
        {
            Object target = call.Target as Object;
            if (target == null)
                throw new ArgumentException("A persistent listener needs a method of a UnityEngine.Object.");
            return new PersistentCall { target = target, methodName = call.Method.Name };
        }

        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.AddPersistentCall(Make(call)); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.AddPersistentCall(Make(call)); }

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            PersistentCall c = Make(call); c.hasArgument = true; c.argumentKind = "int"; c.intArgument = argument; unityEvent.AddPersistentCall(c);
        }

        public static void AddFloatPersistentListener(UnityEventBase unityEvent, UnityAction<float> call, float argument)
        {
            PersistentCall c = Make(call); c.hasArgument = true; c.argumentKind = "float"; c.floatArgument = argument; unityEvent.AddPersistentCall(c);
        }

        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument)
        {
            PersistentCall c = Make(call); c.hasArgument = true; c.argumentKind = "string"; c.stringArgument = argument; unityEvent.AddPersistentCall(c);
        }

        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument)
        {
            PersistentCall c = Make(call); c.hasArgument = true; c.argumentKind = "bool"; c.boolArgument = argument; unityEvent.AddPersistentCall(c);
        }

        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : Object
        {
            PersistentCall c = Make(call); c.hasArgument = true; c.argumentKind = "object"; c.objectArgument = argument; unityEvent.AddPersistentCall(c);
        }
    }
}
