// Stand-in for the Torrerix DDK (V1) event arguments and handler delegates the server raises on
// the driver's symbols.
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Symbols
{
    public delegate void SetPropertyEventHandler(SetPropertyEventArgs args);
    public delegate void CommandEventHandler(CommandEventArgs args);
    public delegate void PreflightEventHandler(PreflightEventArgs args);
    public delegate void BatchPreflightEventHandler(BatchPreflightEventArgs args);
    public delegate void BroadcastEventHandler(BroadcastEventArgs args);
    public delegate void RuntimeEventHandler(RuntimeEventArgs args);
    public delegate void DataFinishedEventHandler(DataFinishedEventArgs args);

    public partial class SetPropertyEventArgs : EventArgs
    {
        public SetPropertyEventArgs(IProperty property, IRunContext runContext)
        {
            Property = property;
            RunContext = runContext;
        }

        public IProperty Property { get; }
        /// <summary>The method being checked, in preflight; null when the property is set directly.</summary>
        public IRunContext RunContext { get; }
    }

    public class SetIntPropertyEventArgs : SetPropertyEventArgs
    {
        public SetIntPropertyEventArgs(IProperty property, IRunContext runContext, int? newValue)
            : base(property, runContext)
        {
            NewValue = newValue;
        }

        public int? NewValue { get; }
    }

    public partial class SetDoublePropertyEventArgs : SetPropertyEventArgs
    {
        public SetDoublePropertyEventArgs(IProperty property, IRunContext runContext, double? newValue)
            : base(property, runContext)
        {
            NewValue = newValue;
        }

        public double? NewValue { get; }
    }

    public class SetStringPropertyEventArgs : SetPropertyEventArgs
    {
        public SetStringPropertyEventArgs(IProperty property, IRunContext runContext, string newValue)
            : base(property, runContext)
        {
            NewValue = newValue;
        }

        public string NewValue { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        private readonly IDictionary<IParameter, IParameterValue> m_values;

        public CommandEventArgs(ICommand command, IRunContext runContext, RetentionTime retentionTime,
            IDictionary<IParameter, IParameterValue> values)
        {
            Command = command;
            RunContext = runContext;
            RetentionTime = retentionTime;
            m_values = values ?? new Dictionary<IParameter, IParameterValue>();
        }

        public ICommand Command { get; }
        public IRunContext RunContext { get; }
        public RetentionTime RetentionTime { get; }

        /// <summary>The value given for the parameter, or null when the caller left it out.</summary>
        public IParameterValue ParameterValue(IParameter parameter)
        {
            IParameterValue value;
            return parameter != null && m_values.TryGetValue(parameter, out value) ? value : null;
        }
    }

    public class PreflightEventArgs : EventArgs
    {
        public PreflightEventArgs(IRunContext runContext)
        {
            RunContext = runContext;
        }

        public IRunContext RunContext { get; }
    }

    public partial class BatchPreflightEventArgs : EventArgs
    {
        public BatchPreflightEventArgs(IList<IRunContext> runContexts)
        {
            RunContexts = runContexts;
        }

        /// <summary>One run context per sample of the batch.</summary>
        public IList<IRunContext> RunContexts { get; }
    }

    public partial class BroadcastEventArgs : EventArgs
    {
        public BroadcastEventArgs(Broadcast broadcast)
        {
            Broadcast = broadcast;
        }

        public Broadcast Broadcast { get; }
    }

    public class RuntimeEventArgs : EventArgs
    {
        public RuntimeEventArgs(RetentionTime retentionTime)
        {
            RetentionTime = retentionTime;
        }

        public RetentionTime RetentionTime { get; }
    }

    public class DataFinishedEventArgs : EventArgs
    {
        public DataFinishedEventArgs(IChannel channel)
        {
            Channel = channel;
        }

        public IChannel Channel { get; }
    }
}
