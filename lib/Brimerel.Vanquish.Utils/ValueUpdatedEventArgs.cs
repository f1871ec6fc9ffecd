using System;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.Utils
{
    public delegate void ValueUpdatedEventHandler(object sender, ValueUpdatedEventArgs args);

    /// <summary>
    /// A property got a new value from the module: the value, the value before and whether the
    /// module sent it by itself (true) or as the answer to a set (false).
    /// </summary>
    public abstract class ValueUpdatedEventArgs : EventArgs
    {
        protected ValueUpdatedEventArgs(bool isUnsolicited)
        {
            IsUnsolicited = isUnsolicited;
        }

        public bool IsUnsolicited { get; private set; }
        /// <summary>The run context of the server's write; null for values the module reported.</summary>
        public IRunContext RunContext { get; set; }
        public abstract object NewValueObject { get; }
    }

    public class ValueUpdatedEventArgsInt : ValueUpdatedEventArgs
    {
        public ValueUpdatedEventArgsInt(int newValue, int? oldValue, bool isUnsolicited)
            : base(isUnsolicited)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        public int NewValue { get; private set; }
        public int? OldValue { get; private set; }
        public override object NewValueObject { get { return NewValue; } }
    }

    public class ValueUpdatedEventArgsDouble : ValueUpdatedEventArgs
    {
        public ValueUpdatedEventArgsDouble(double newValue, double? oldValue, bool isUnsolicited)
            : base(isUnsolicited)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        public double NewValue { get; private set; }
        public double? OldValue { get; private set; }
        public override object NewValueObject { get { return NewValue; } }
    }

    public class ValueUpdatedEventArgsString : ValueUpdatedEventArgs
    {
        public ValueUpdatedEventArgsString(string newValue, string oldValue, bool isUnsolicited)
            : base(isUnsolicited)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        public string NewValue { get; private set; }
        public string OldValue { get; private set; }
        public override object NewValueObject { get { return NewValue; } }
    }
}
