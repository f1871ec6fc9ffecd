// Stands in for the TOFDS host's shared-object base (GlobalObject.SharedObject): an object the
// application could share between processes by remoting. Here it always runs standalone: there
// is no proxy, calls run on the object itself and fired events are raised on it directly.
using System;
using System.Collections.Generic;

namespace Norrato.TOFDS.GlobalObject
{
    public abstract class SharedObject : IDisposable
    {
        /// <summary>True when this instance forwards to a shared instance elsewhere; never here.</summary>
        protected bool m_isProxy;
        protected readonly List<string> m_hosts;
        protected readonly string m_name;
        private readonly List<string> m_eventQueues = new List<string>();
        private bool m_shared;

        protected SharedObject(List<string> hosts, string name)
        {
            m_hosts = hosts ?? new List<string>();
            m_name = name;
            m_isProxy = false;
        }

        /// <summary>Registers an event that proxies would receive.</summary>
        protected void AddEventQueue(string sEvent)
        {
            if (!m_eventQueues.Contains(sEvent))
                m_eventQueues.Add(sEvent);
        }

        /// <summary>Offers the object to other processes; standalone, it is only marked shared.</summary>
        protected void Quicken()
        {
            m_shared = true;
        }

        /// <summary>Keeps the object to this process.</summary>
        protected void Standalone()
        {
            m_shared = false;
        }

        public bool IsShared { get { return m_shared; } }

        /// <summary>Calls a member of the shared instance; standalone, the member of this object.</summary>
        protected object InvokeProxy(bool bAsync, string sMember, object[] args)
        {
            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (sMember.StartsWith("get_"))
                return GetType().GetProperty(sMember.Substring(4), flags).GetValue(this, null);
            if (sMember.StartsWith("set_"))
            {
                GetType().GetProperty(sMember.Substring(4), flags).SetValue(this, args[0], null);
                return null;
            }
            return GetType().GetMethod(sMember, flags).Invoke(this, args);
        }

        /// <summary>Sends an event to the proxies. With none, nothing is sent.</summary>
        protected void InvokeFireEvent(string sEvent, object[] args)
        {
            if (m_isProxy && m_eventQueues.Contains(sEvent))
                RaiseEvent(sEvent, args);
        }

        /// <summary>Raises a relayed event on a proxy.</summary>
        protected virtual void RaiseEvent(string sEvent, object[] arrParams)
        {
        }

        protected void CloseProxy()
        {
            m_shared = false;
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
