using System;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>
    /// What the typed property bases share: the firmware parameter the DDK property is bound to
    /// (name and, for a list parameter, the position in the list), the link that sends to the
    /// module, and the events raised when the server writes the property and when the module
    /// reports a value.
    /// </summary>
    public abstract class Vanquish_Property : IVanquish_Property
    {
        protected IVanquish_CommunicationLink m_CommLink;
        /// <summary>The firmware parameter; empty for a property with no firmware counterpart.</summary>
        protected string m_InternalName = string.Empty;
        /// <summary>Position in a list parameter ("Name=v0,v1,…"); -1 for a single value.</summary>
        protected int m_IndexInList = -1;
        protected bool m_ignoreUnsolicitedErrPackages;
        /// <summary>A timeout after a set counts as accepted.</summary>
        protected bool m_ignoreCorrupt;
        protected bool m_useRounding;
        /// <summary>The firmware reports a time ("h:mm:ss" or a date) instead of a number.</summary>
        protected bool m_isTime;

        /// <summary>The module reported a value (or answered a set with it).</summary>
        public event ValueUpdatedEventHandler ValueUpdated;
        /// <summary>The server writes a value; raised before the value is sent to the module.</summary>
        public event ValueUpdatedEventHandler ValueToUpdate;
        /// <summary>A method written by the server is checked (preflight) and sets this value.</summary>
        public event ValueUpdatedEventHandler PreflightValueToUpdate;

        public string InternalSymbolName { get { return m_InternalName; } }

        public bool IgnoreErrorPackages
        {
            get { return m_ignoreUnsolicitedErrPackages; }
            set { m_ignoreUnsolicitedErrPackages = value; }
        }

        public bool IgnoreCorrupt
        {
            get { return m_ignoreCorrupt; }
            set { m_ignoreCorrupt = value; }
        }

        public bool UseRounding
        {
            get { return m_useRounding; }
            set { m_useRounding = value; }
        }

        public bool IsTime
        {
            get { return m_isTime; }
            set { m_isTime = value; }
        }

        protected abstract IProperty BaseProperty { get; }

        protected void Bind(IVanquish_CommunicationLink link, string firmwareName, int index, bool isReadOnly)
        {
            m_CommLink = link;
            m_InternalName = firmwareName;
            m_IndexInList = index;
            // "<T>Name": the parameter's values are times ("h:mm:ss") or dates
            m_isTime = firmwareName != null && firmwareName.StartsWith("<T>", StringComparison.Ordinal);
            BaseProperty.Writeable = !isReadOnly;
        }

        protected void OnValueUpdated(ValueUpdatedEventArgs e)
        {
            ValueUpdated?.Invoke(this, e);
        }

        /// <summary>Hooks the server's writes: preflight checks, then the value to send.</summary>
        protected void HookSetProperty()
        {
            BaseProperty.OnSetProperty += OnServerSetProperty;
            BaseProperty.OnPreflightSetProperty += OnServerPreflightSetProperty;
        }

        private void OnServerSetProperty(SetPropertyEventArgs args)
        {
            ValueUpdatedEventArgs e = ArgsOf(args);
            if (e == null)
            {
                return;
            }
            ValueToUpdate?.Invoke(this, e);
            SendFromServer(args);
        }

        private void OnServerPreflightSetProperty(SetPropertyEventArgs args)
        {
            ValueUpdatedEventArgs e = ArgsOf(args);
            if (e != null)
            {
                PreflightValueToUpdate?.Invoke(this, e);
            }
        }

        /// <summary>The new value of a server write as event data; null when it has none.</summary>
        protected abstract ValueUpdatedEventArgs ArgsOf(SetPropertyEventArgs args);
        protected abstract void SendFromServer(SetPropertyEventArgs args);

        public abstract bool UpdateParameter(VanquishCommPackage package);

        internal static void AddEnumNames(ITypeInt type, Type enumType)
        {
            foreach (object value in Enum.GetValues(enumType))
            {
                type.AddNamedValue(Enum.GetName(enumType, value), Convert.ToInt32(value));
            }
        }
    }

    /// <summary>
    /// An integer property bound to a firmware parameter: firmware = (value + offset) * factor.
    /// The module's reports update it; a write of the server is sent and the answer taken.
    /// </summary>
    public class Vanquish_PropertyInt : Vanquish_Property
    {
        protected IIntProperty m_MyProperty;
        protected int m_Factor = 1;
        protected int m_Offset;

        public Vanquish_PropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max)
            : this(cmDDK, parentDevice, name, helpString, level, min, max, null)
        {
        }

        public Vanquish_PropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max, string unit)
        {
            ITypeInt type = cmDDK.CreateInt(min, max);
            if (!string.IsNullOrEmpty(unit))
            {
                type.Unit = unit;
            }
            Create(parentDevice, name, helpString, level, type);
        }

        public Vanquish_PropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max, string unit, int[] enumValues)
        {
            ITypeInt type = cmDDK.CreateInt(min, max);
            if (!string.IsNullOrEmpty(unit))
            {
                type.Unit = unit;
            }
            foreach (int value in enumValues)
            {
                type.AddNamedValue(value.ToString(System.Globalization.CultureInfo.InvariantCulture), value);
            }
            Create(parentDevice, name, helpString, level, type);
        }

        public Vanquish_PropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int min, int max, string unit, Type enumType)
        {
            ITypeInt type = cmDDK.CreateInt(min, max);
            if (!string.IsNullOrEmpty(unit))
            {
                type.Unit = unit;
            }
            AddEnumNames(type, enumType);
            Create(parentDevice, name, helpString, level, type);
        }

        public Vanquish_PropertyInt(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, Type enumType)
        {
            int min = int.MaxValue, max = int.MinValue;
            foreach (object value in Enum.GetValues(enumType))
            {
                min = Math.Min(min, Convert.ToInt32(value));
                max = Math.Max(max, Convert.ToInt32(value));
            }
            ITypeInt type = cmDDK.CreateInt(min, max);
            AddEnumNames(type, enumType);
            Create(parentDevice, name, helpString, level, type);
        }

        /// <summary>Wraps a property created elsewhere.</summary>
        public Vanquish_PropertyInt(IIntProperty prop)
        {
            m_MyProperty = prop;
            HookSetProperty();
        }

        private void Create(IDevice parentDevice, string name, string helpString, AuditLevel level, ITypeInt type)
        {
            m_MyProperty = parentDevice.CreateProperty(name, helpString, type);
            m_MyProperty.AuditLevel = level;
            HookSetProperty();
        }

        public IIntProperty Property { get { return m_MyProperty; } }
        protected override IProperty BaseProperty { get { return m_MyProperty; } }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, bool isReadOnly)
        {
            Bind(link, firmwareName, -1, isReadOnly);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, int index, bool isReadOnly)
        {
            Bind(link, firmwareName, index, isReadOnly);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, bool isReadOnly, int offset, int factor)
        {
            InitSymbol(link, firmwareName, -1, isReadOnly, offset, factor);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, int index, bool isReadOnly, int offset, int factor)
        {
            Bind(link, firmwareName, index, isReadOnly);
            m_Offset = offset;
            m_Factor = factor == 0 ? 1 : factor;
        }

        public override bool UpdateParameter(VanquishCommPackage package)
        {
            if (string.IsNullOrEmpty(m_InternalName) || package == null || !package.HasResponse || !package.IsStatusFromProperty(m_InternalName))
            {
                return false;
            }
            if (package.IsErrorFromProperty(m_InternalName))
            {
                if (!m_ignoreUnsolicitedErrPackages)
                {
                    ParseErrorMessage.ParseAndWriteMessage(m_CommLink, package.Response);
                }
                return m_IndexInList == -1;
            }
            int? raw = VanquishUtilities.GetIntParameterFromResponse(package.Response, Math.Max(0, m_IndexInList));
            if (raw != null)
            {
                int value = raw.Value / m_Factor - m_Offset;
                m_MyProperty.Update(value);
                OnValueUpdated(new ValueUpdatedEventArgsInt(value, null, package.IsUnsolicited));
            }
            return m_IndexInList == -1;
        }

        public virtual void SendNewValue(int value)
        {
            if (m_CommLink == null || string.IsNullOrEmpty(m_InternalName))
            {
                m_MyProperty.Update(value);
                return;
            }
            string text = ((value + m_Offset) * m_Factor).ToString(System.Globalization.CultureInfo.InvariantCulture);
            m_CommLink.TaskSend(new VanquishCommPackage(m_InternalName, new string(',', Math.Max(0, m_IndexInList)) + text, OnSetIntParameterCallback));
        }

        /// <summary>The answer to a set: the value the module took, or its error in the audit trail.</summary>
        public virtual void OnSetIntParameterCallback(VanquishCommPackage cmd)
        {
            if (cmd.Result == ECommunicationResults.Error)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
            }
            else if (cmd.Result == ECommunicationResults.OK && cmd.IsStatusFromProperty(m_InternalName))
            {
                int? raw = VanquishUtilities.GetIntParameterFromResponse(cmd.Response, Math.Max(0, m_IndexInList));
                if (raw != null)
                {
                    m_MyProperty.Update(raw.Value / m_Factor - m_Offset);
                    OnValueUpdated(new ValueUpdatedEventArgsInt(raw.Value / m_Factor - m_Offset, null, false));
                }
            }
        }

        protected override ValueUpdatedEventArgs ArgsOf(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs a = args as SetIntPropertyEventArgs;
            return a == null || !a.NewValue.HasValue ? null : new ValueUpdatedEventArgsInt(a.NewValue.Value, m_MyProperty.Value, false) { RunContext = args.RunContext };
        }

        protected override void SendFromServer(SetPropertyEventArgs args)
        {
            SendNewValue(((SetIntPropertyEventArgs)args).NewValue.Value);
        }
    }

    /// <summary>A double property bound to a firmware parameter (an integer there): firmware = factor * (value + offset).</summary>
    public abstract class Vanquish_PropertyDouble : Vanquish_Property
    {
        protected IDoubleProperty m_MyProperty;
        protected double m_Factor = 1;
        protected double m_Offset;

        protected Vanquish_PropertyDouble(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, double min, double max, int digits, string unit)
        {
            Create(cmDDK, parentDevice, name, helpString, level, min, max, digits, unit);
        }

        protected Vanquish_PropertyDouble(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, double min, double max, int digits, string unit, double[] enumValues)
        {
            ITypeDouble type = Create(cmDDK, parentDevice, name, helpString, level, min, max, digits, unit);
            type.LegalValues = enumValues;
        }

        protected Vanquish_PropertyDouble(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, double min, double max, int digits, string unit, Type enumType)
        {
            ITypeDouble type = Create(cmDDK, parentDevice, name, helpString, level, min, max, digits, unit);
            foreach (object value in Enum.GetValues(enumType))
            {
                type.AddNamedValue(Enum.GetName(enumType, value), Convert.ToDouble(value));
            }
        }

        protected Vanquish_PropertyDouble(IDoubleProperty prop)
        {
            m_MyProperty = prop;
            HookSetProperty();
        }

        private ITypeDouble Create(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, double min, double max, int digits, string unit)
        {
            ITypeDouble type = cmDDK.CreateDouble(min, max, digits);
            if (!string.IsNullOrEmpty(unit))
            {
                type.Unit = unit;
            }
            m_MyProperty = parentDevice.CreateProperty(name, helpString, type);
            m_MyProperty.AuditLevel = level;
            HookSetProperty();
            return type;
        }

        public IDoubleProperty Property { get { return m_MyProperty; } }
        protected override IProperty BaseProperty { get { return m_MyProperty; } }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, bool isReadOnly)
        {
            Bind(link, firmwareName, -1, isReadOnly);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, int index, bool isReadOnly)
        {
            Bind(link, firmwareName, index, isReadOnly);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, bool isReadOnly, double offset, double factor)
        {
            InitSymbol(link, firmwareName, -1, isReadOnly, offset, factor);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, int index, bool isReadOnly, double offset, double factor)
        {
            Bind(link, firmwareName, index, isReadOnly);
            m_Offset = offset;
            m_Factor = factor == 0 ? 1 : factor;
        }

        public abstract void SendNewValue(double value);
        protected abstract void OnSetDoubleParameterCallback(VanquishCommPackage cmd);

        protected override ValueUpdatedEventArgs ArgsOf(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs a = args as SetDoublePropertyEventArgs;
            return a == null || !a.NewValue.HasValue ? null : new ValueUpdatedEventArgsDouble(a.NewValue.Value, m_MyProperty.Value, false) { RunContext = args.RunContext };
        }

        protected override void SendFromServer(SetPropertyEventArgs args)
        {
            SendNewValue(((SetDoublePropertyEventArgs)args).NewValue.Value);
        }
    }

    /// <summary>A string property bound to a firmware parameter (sent in quotes, encoded as the mode says).</summary>
    public abstract class Vanquish_PropertyString : Vanquish_Property
    {
        protected IStringProperty m_MyProperty;
        protected VanquishUtilities.StringEncodingMode m_EncodingMode = VanquishUtilities.StringEncodingMode.NoEscapeEncoding;

        protected Vanquish_PropertyString(IDDK cmDDK, IDevice parentDevice, string name, string helpString, AuditLevel level, int length)
        {
            m_MyProperty = parentDevice.CreateProperty(name, helpString, cmDDK.CreateString(length));
            m_MyProperty.AuditLevel = level;
            HookSetProperty();
        }

        protected Vanquish_PropertyString(IStringProperty prop)
        {
            m_MyProperty = prop;
            HookSetProperty();
        }

        public IStringProperty Property { get { return m_MyProperty; } }
        protected override IProperty BaseProperty { get { return m_MyProperty; } }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, bool isReadOnly)
        {
            Bind(link, firmwareName, -1, isReadOnly);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, int index, bool isReadOnly)
        {
            Bind(link, firmwareName, index, isReadOnly);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, bool isReadOnly, VanquishUtilities.StringEncodingMode encodingMode)
        {
            InitSymbol(link, firmwareName, -1, isReadOnly, encodingMode);
        }

        public void InitSymbol(IVanquish_CommunicationLink link, string firmwareName, int index, bool isReadOnly, VanquishUtilities.StringEncodingMode encodingMode)
        {
            Bind(link, firmwareName, index, isReadOnly);
            m_EncodingMode = encodingMode;
        }

        public abstract void SendNewValue(string value);
        protected abstract void OnSetStringParameterCallback(VanquishCommPackage cmd);

        protected override ValueUpdatedEventArgs ArgsOf(SetPropertyEventArgs args)
        {
            SetStringPropertyEventArgs a = args as SetStringPropertyEventArgs;
            return a == null ? null : new ValueUpdatedEventArgsString(a.NewValue, m_MyProperty.Value, false) { RunContext = args.RunContext };
        }

        protected override void SendFromServer(SetPropertyEventArgs args)
        {
            SendNewValue(((SetStringPropertyEventArgs)args).NewValue);
        }
    }
}
