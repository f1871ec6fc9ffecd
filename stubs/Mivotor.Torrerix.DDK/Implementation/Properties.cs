// Stand-in for the Torrerix DDK (V1): properties. They keep their value, report changes to the
// server, check what the server writes against their data type and pass it to the driver's
// OnSetProperty handlers.
using System;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public abstract partial class PropertyBase : IProperty
    {
        protected readonly object m_lock = new object();

        protected PropertyBase(Device device, string name, string helpText)
        {
            Owner = device;
            Name = name;
            HelpText = helpText;
            Writeable = true;
        }

        public Device Owner { get; }
        public IDevice Device { get { return Owner; } }
        public string Name { get; }
        public string HelpText { get; }
        public AuditLevel AuditLevel { get; set; }
        public bool ExcludeFromSymbolTable { get; set; }
        public bool ImmediateNotReady { get; set; }
        public bool Writeable { get; set; }
        public StandardPropertyID? StandardID { get; internal set; }

        /// <summary>Set for the channel's standard properties: the DDK stores what the server writes.</summary>
        internal bool ManagedByDdk { get; set; }

        public event SetPropertyEventHandler OnSetProperty;
        public event SetPropertyEventHandler OnPreflightSetProperty;

        public string Path
        {
            get { return Owner.Name + "." + Name; }
        }

        public abstract DataTypeBase Type { get; }
        public abstract string ValueText { get; }
        public abstract IPropertyValue CurrentValue();

        /// <summary>Checks a written text and turns it into the event arguments for the handlers.</summary>
        internal abstract bool TryParse(string text, IRunContext runContext, out SetPropertyEventArgs args, out IPropertyValue value, out string error);

        internal abstract void Store(SetPropertyEventArgs args);

        /// <summary>True when the server may write the property.</summary>
        internal bool AcceptsWrites
        {
            get { return Writeable && (OnSetProperty != null || ManagedByDdk); }
        }

        internal void RaiseSet(SetPropertyEventArgs args)
        {
            SetPropertyEventHandler handler = OnSetProperty;
            if (handler != null)
            {
                handler(args);
            }
            else
            {
                Store(args);
            }
        }

        internal void RaisePreflightSet(SetPropertyEventArgs args)
        {
            OnPreflightSetProperty?.Invoke(args);
        }

        public void LogValue()
        {
            Owner.AuditMessage(AuditLevel == AuditLevel.None ? AuditLevel.Normal : AuditLevel, Path + " = " + ValueText);
        }

        protected void Changed(string oldText)
        {
            Owner.Ddk.OnPropertyChanged(this, oldText);
        }
    }

    public partial class IntProperty : PropertyBase, IIntProperty
    {
        private readonly TypeInt m_type;
        private int? m_value;

        public IntProperty(Device device, string name, string helpText, TypeInt type)
            : base(device, name, helpText)
        {
            m_type = type;
        }

        public int? Value { get { lock (m_lock) { return m_value; } } }
        public ITypeInt DataType { get { return m_type; } }
        public override DataTypeBase Type { get { return m_type; } }
        public override string ValueText { get { return m_type.Format(Value); } }

        public void Update(int? value)
        {
            string oldText;
            lock (m_lock)
            {
                if (m_value == value)
                {
                    return;
                }
                oldText = m_type.Format(m_value);
                m_value = value;
            }
            Changed(oldText);
            if (StandardID == StandardPropertyID.Ready)
            {
                Owner.Ddk.Broadcast(value == 1 ? Broadcast.ReadySet : Broadcast.ReadyClear);
            }
        }

        public override IPropertyValue CurrentValue()
        {
            return new IntPropertyValue(this, Value);
        }

        internal override bool TryParse(string text, IRunContext runContext, out SetPropertyEventArgs args, out IPropertyValue value, out string error)
        {
            args = null;
            value = null;
            int parsed;
            if (!m_type.TryParse(text, out parsed, out error))
            {
                return false;
            }
            args = new SetIntPropertyEventArgs(this, runContext, parsed);
            value = new IntPropertyValue(this, parsed);
            return true;
        }

        internal override void Store(SetPropertyEventArgs args)
        {
            Update(((SetIntPropertyEventArgs)args).NewValue);
        }
    }

    public partial class DoubleProperty : PropertyBase, IDoubleProperty
    {
        private readonly TypeDouble m_type;
        private double? m_value;

        public DoubleProperty(Device device, string name, string helpText, TypeDouble type)
            : base(device, name, helpText)
        {
            m_type = type;
        }

        public double? Value { get { lock (m_lock) { return m_value; } } }
        public ITypeDouble DataType { get { return m_type; } }
        public override DataTypeBase Type { get { return m_type; } }
        public override string ValueText { get { return m_type.Format(Value); } }

        public void Update(double? value)
        {
            string oldText;
            lock (m_lock)
            {
                if (m_value == value)
                {
                    return;
                }
                oldText = m_type.Format(m_value);
                m_value = value;
            }
            Changed(oldText);
        }

        public override IPropertyValue CurrentValue()
        {
            return new DoublePropertyValue(this, Value);
        }

        internal override bool TryParse(string text, IRunContext runContext, out SetPropertyEventArgs args, out IPropertyValue value, out string error)
        {
            args = null;
            value = null;
            double parsed;
            if (!m_type.TryParse(text, out parsed, out error))
            {
                return false;
            }
            args = new SetDoublePropertyEventArgs(this, runContext, parsed);
            value = new DoublePropertyValue(this, parsed);
            return true;
        }

        internal override void Store(SetPropertyEventArgs args)
        {
            Update(((SetDoublePropertyEventArgs)args).NewValue);
        }
    }

    public partial class StringProperty : PropertyBase, IStringProperty
    {
        private readonly TypeString m_type;
        private string m_value;

        public StringProperty(Device device, string name, string helpText, TypeString type)
            : base(device, name, helpText)
        {
            m_type = type;
        }

        public string Value { get { lock (m_lock) { return m_value; } } }
        public ITypeString DataType { get { return m_type; } }
        public override DataTypeBase Type { get { return m_type; } }
        public override string ValueText { get { return m_type.Format(Value); } }

        public void Update(string value)
        {
            string oldText;
            lock (m_lock)
            {
                if (m_value == value)
                {
                    return;
                }
                oldText = m_type.Format(m_value);
                m_value = value;
            }
            Changed(oldText);
        }

        public override IPropertyValue CurrentValue()
        {
            return new StringPropertyValue(this, Value);
        }

        internal override bool TryParse(string text, IRunContext runContext, out SetPropertyEventArgs args, out IPropertyValue value, out string error)
        {
            args = null;
            value = null;
            if (!m_type.TryParse(text, out error))
            {
                return false;
            }
            args = new SetStringPropertyEventArgs(this, runContext, text);
            value = new StringPropertyValue(this, text);
            return true;
        }

        internal override void Store(SetPropertyEventArgs args)
        {
            Update(((SetStringPropertyEventArgs)args).NewValue);
        }
    }
}
