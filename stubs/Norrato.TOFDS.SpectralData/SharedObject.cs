// Stands in for the TOFDS host's shared-object base (GlobalObject.SharedObject): an object the
// application shares by name on a host (by remoting, between its parts and processes). Here the
// sharing is within the process: the instance that offers itself (Quicken) is the shared one for
// its name and hosts, and every instance of that name and hosts that has not opened a connection
// of its own (Quicken or Standalone) is its proxy: its calls run on the shared instance and the
// events the shared instance fires are raised on it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Norrato.TOFDS.GlobalObject
{
    public abstract class SharedObject : IDisposable
    {
        private static readonly object s_lock = new object();
        private static readonly Dictionary<string, SharedObject> s_shared = new Dictionary<string, SharedObject>();
        private static readonly List<WeakReference> s_instances = new List<WeakReference>();

        /// <summary>True when this instance forwards to the shared instance of its name.</summary>
        protected bool m_isProxy;
        protected readonly List<string> m_hosts;
        protected readonly string m_name;
        private readonly List<string> m_eventQueues = new List<string>();
        private readonly string m_key;
        private bool m_shared;
        private bool m_ownConnection;

        protected SharedObject(List<string> hosts, string name)
        {
            m_hosts = hosts ?? new List<string>();
            m_name = name;
            m_key = name + "@" + string.Join(";", m_hosts.ToArray());
            lock (s_lock)
            {
                s_instances.RemoveAll(w => !w.IsAlive);
                s_instances.Add(new WeakReference(this));
                m_isProxy = s_shared.ContainsKey(m_key);
            }
        }

        /// <summary>The other live instances of this name and hosts.</summary>
        private List<SharedObject> Others()
        {
            List<SharedObject> others = new List<SharedObject>();
            foreach (WeakReference w in s_instances)
            {
                SharedObject o = w.Target as SharedObject;
                if (o != null && o != this && o.m_key == m_key)
                    others.Add(o);
            }
            return others;
        }

        /// <summary>Registers an event that proxies receive.</summary>
        protected void AddEventQueue(string sEvent)
        {
            if (!m_eventQueues.Contains(sEvent))
                m_eventQueues.Add(sEvent);
        }

        /// <summary>Offers the object: it becomes the shared instance and the instances without a connection of their own its proxies.</summary>
        protected void Quicken()
        {
            lock (s_lock)
            {
                m_shared = true;
                m_ownConnection = true;
                m_isProxy = false;
                s_shared[m_key] = this;
                foreach (SharedObject o in Others())
                {
                    if (!o.m_ownConnection)
                        o.m_isProxy = true;
                }
            }
        }

        /// <summary>Keeps the object to itself: it works on its own connection.</summary>
        protected void Standalone()
        {
            lock (s_lock)
            {
                Withdraw();
                m_ownConnection = true;
                m_isProxy = false;
            }
        }

        /// <summary>Stops offering this instance; its proxies are left without a shared instance.</summary>
        private void Withdraw()
        {
            SharedObject shared;
            if (s_shared.TryGetValue(m_key, out shared) && shared == this)
            {
                s_shared.Remove(m_key);
                foreach (SharedObject o in Others())
                    o.m_isProxy = false;
            }
            m_shared = false;
        }

        public bool IsShared { get { return m_shared; } }

        /// <summary>Calls a member of the shared instance (this one when it is not a proxy).</summary>
        protected object InvokeProxy(bool bAsync, string sMember, object[] args)
        {
            SharedObject target = this;
            if (m_isProxy)
            {
                lock (s_lock)
                {
                    if (!s_shared.TryGetValue(m_key, out target))
                        return null;
                }
            }
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (sMember.StartsWith("get_"))
                return target.GetType().GetProperty(sMember.Substring(4), flags).GetValue(target, null);
            if (sMember.StartsWith("set_"))
            {
                target.GetType().GetProperty(sMember.Substring(4), flags).SetValue(target, args[0], null);
                return null;
            }
            args = args ?? new object[0];
            foreach (MethodInfo method in target.GetType().GetMethods(flags))
            {
                if (method.Name == sMember && Fits(method.GetParameters(), args))
                    return method.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, sMember);
        }

        private static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
                return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (type.IsByRef)
                    type = type.GetElementType();
                if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        /// <summary>Sends an event to the proxies of the shared instance.</summary>
        protected void InvokeFireEvent(string sEvent, object[] args)
        {
            List<SharedObject> proxies = new List<SharedObject>();
            lock (s_lock)
            {
                if (!m_shared)
                    return;
                foreach (SharedObject o in Others())
                {
                    if (o.m_isProxy && o.m_eventQueues.Contains(sEvent))
                        proxies.Add(o);
                }
            }
            foreach (SharedObject proxy in proxies)
                proxy.RaiseEvent(sEvent, args);
        }

        /// <summary>Raises a relayed event on a proxy.</summary>
        protected virtual void RaiseEvent(string sEvent, object[] arrParams)
        {
        }

        /// <summary>A proxy lets go of the shared instance; the shared instance stops being offered.</summary>
        protected void CloseProxy()
        {
            lock (s_lock)
            {
                if (m_isProxy)
                    m_isProxy = false;
                else
                    Withdraw();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
