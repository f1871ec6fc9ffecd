/*
 * Marks a class, possibly several times, with a status identifier string that is stored unchanged
 * and read back through InternalId.
 */
using System;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class StatusAttribute : Attribute
    {
        private string m_internalId;

        public string InternalId
        {
            get { return m_internalId; }
        }

        public StatusAttribute(string internalId)
        {
            m_internalId = internalId;
        }
    }
}
