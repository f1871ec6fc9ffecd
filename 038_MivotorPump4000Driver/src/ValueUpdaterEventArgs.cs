/*
 * Event argument classes carry a run context and an unsolicited flag. The int, string and double
 * subclasses each add a NewValue. Every value is set once in the constructor and exposed only
 * through read-only getters.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member

using System;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Base class
    /// </summary>
    public class ValueUpdatedEventArgs : EventArgs
    {
        private IRunContext m_rc;
        /// <summary>
        /// Stored exactly as passed; nothing here gives it any further meaning.
        /// </summary>
        private bool m_unsolicited;

        public IRunContext RunContext
        {
            get { return m_rc; }
        }
        public bool Unsolicited
        {
            get { return m_unsolicited; }
        }

        /// <summary>
        /// A null run context is stored as given, without any check.
        /// </summary>
        public ValueUpdatedEventArgs(IRunContext rc, bool unsolicited)
        {
            m_rc = rc;
            m_unsolicited = unsolicited;
        }
    }

    /// <summary>
    /// int version
    /// </summary>
    public class ValueUpdatedEventArgsInt : ValueUpdatedEventArgs
    {
        private int m_newValue;

        public int NewValue
        {
            get { return m_newValue; }
        }

        /// <summary>
        /// Passes the context and flag to the base class, then keeps the new value.
        /// </summary>
        public ValueUpdatedEventArgsInt(int newVal, IRunContext rc, bool unsolicited) : base(rc, unsolicited)
        {
            m_newValue = newVal;
        }
    }
    /// <summary>
    /// string version
    /// </summary>
    public class ValueUpdatedEventArgsString : ValueUpdatedEventArgs
    {
        private string m_newValue;

        public string NewValue
        {
            get { return m_newValue; }
        }

        /// <summary>
        /// A null string is stored as given and returned as null by NewValue.
        /// </summary>
        public ValueUpdatedEventArgsString(string newVal, IRunContext rc, bool unsolicited)
            : base(rc, unsolicited)
        {
            m_newValue = newVal;
        }
    }


    /// <summary>
    /// double version
    /// </summary>
    public class ValueUpdatedEventArgsDouble : ValueUpdatedEventArgs
    {
        private double m_newValue;

        public double NewValue
        {
            get { return m_newValue; }
        }

        public ValueUpdatedEventArgsDouble(double newVal, IRunContext rc, bool unsolicited)
            : base(rc, unsolicited)
        {
            m_newValue = newVal;
        }
    }
}
