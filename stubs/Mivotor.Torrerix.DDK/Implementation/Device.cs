// Stand-in for the Torrerix DDK (V1): a device in the server's symbol table with its properties,
// commands, audit messages and the events the server raises on it.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Device : IDevice
    {
        private readonly List<PropertyBase> m_properties = new List<PropertyBase>();
        private readonly List<Command> m_commands = new List<Command>();

        public Device(Ddk ddk, string name, string helpText)
        {
            Ddk = ddk;
            Name = name;
            HelpText = helpText;
        }

        public Ddk Ddk { get; }
        public string Name { get; }
        public string HelpText { get; }
        public IDevice Owner { get; private set; }
        public bool DelayTermination { get; set; }
        public int TerminationTimeout { get; set; }

        public IList<PropertyBase> Properties { get { return m_properties; } }
        public IList<Command> Commands { get { return m_commands; } }

        public event BroadcastEventHandler OnBroadcast;
        public event PreflightEventHandler OnPreflightSync;
        public event PreflightEventHandler OnPreflightEnd;
        public event PreflightEventHandler OnTransferPreflightToRun;
        public event BatchPreflightEventHandler OnBatchPreflightEnd;
        public event RuntimeEventHandler OnSync;

        public void SetOwner(IDevice owner)
        {
            Owner = owner;
        }

        public IIntProperty CreateProperty(string name, string helpText, ITypeInt dataType)
        {
            return Add(new IntProperty(this, name, helpText, (TypeInt)dataType));
        }

        public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble dataType)
        {
            return Add(new DoubleProperty(this, name, helpText, (TypeDouble)dataType));
        }

        public IStringProperty CreateProperty(string name, string helpText, ITypeString dataType)
        {
            return Add(new StringProperty(this, name, helpText, (TypeString)dataType));
        }

        public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt dataType)
        {
            IntProperty property = Add(new IntProperty(this, id.ToString(), id.ToString(), (TypeInt)dataType));
            property.StandardID = id;
            return property;
        }

        public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString dataType)
        {
            StringProperty property = Add(new StringProperty(this, id.ToString(), id.ToString(), (TypeString)dataType));
            property.StandardID = id;
            return property;
        }

        public ICommand CreateCommand(string name, string helpText)
        {
            Command command = new Command(this, name, helpText);
            m_commands.Add(command);
            return command;
        }

        public void AuditMessage(AuditLevel level, string text)
        {
            Ddk.AddAuditMessage(this, level, text);
        }

        public PropertyBase FindProperty(string name)
        {
            return m_properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public Command FindCommand(string name)
        {
            return m_commands.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        protected T Add<T>(T property) where T : PropertyBase
        {
            if (FindProperty(property.Name) != null)
            {
                throw new ArgumentException(Name + " already has a property " + property.Name);
            }
            m_properties.Add(property);
            return property;
        }

        internal void RaiseBroadcast(BroadcastEventArgs args) { OnBroadcast?.Invoke(args); }
        internal void RaisePreflightSync(PreflightEventArgs args) { OnPreflightSync?.Invoke(args); }
        internal void RaisePreflightEnd(PreflightEventArgs args) { OnPreflightEnd?.Invoke(args); }
        internal void RaiseTransferPreflightToRun(PreflightEventArgs args) { OnTransferPreflightToRun?.Invoke(args); }
        internal void RaiseBatchPreflightEnd(BatchPreflightEventArgs args) { OnBatchPreflightEnd?.Invoke(args); }
        internal void RaiseSync(RuntimeEventArgs args) { OnSync?.Invoke(args); }
    }
}
