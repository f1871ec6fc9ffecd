// Stand-in for the Torrerix DDK (V1): commands and their parameters. The server checks the
// parameter values it is given and calls the driver's OnCommand handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Parameter : IParameter
    {
        public Parameter(string name, string helpText, IDataType dataType)
        {
            Name = name;
            HelpText = helpText;
            DataType = dataType;
        }

        public string Name { get; }
        public string HelpText { get; }
        public IDataType DataType { get; }
        public bool Required { get; set; }

        /// <summary>Checks a value text against the parameter's data type.</summary>
        public bool TryParse(string text, out IParameterValue value, out string error)
        {
            value = null;
            TypeInt ti = DataType as TypeInt;
            TypeDouble td = DataType as TypeDouble;
            TypeString ts = DataType as TypeString;
            if (ti != null)
            {
                int i;
                if (!ti.TryParse(text, out i, out error)) return false;
                value = new IntParameterValue(this, i);
            }
            else if (td != null)
            {
                double d;
                if (!td.TryParse(text, out d, out error)) return false;
                value = new DoubleParameterValue(this, d);
            }
            else
            {
                if (!ts.TryParse(text, out error)) return false;
                value = new StringParameterValue(this, text);
            }
            return true;
        }
    }

    public partial class Command : ICommand
    {
        private readonly List<Parameter> m_parameters = new List<Parameter>();

        public Command(Device owner, string name, string helpText)
        {
            Device = owner;
            Name = name;
            HelpText = helpText;
        }

        public Device Device { get; }
        public IDevice Owner { get { return Device; } }
        public string Name { get; }
        public string HelpText { get; }
        public AuditLevel AuditLevel { get; set; }
        public bool ImmediateNotReady { get; set; }

        public IList<Parameter> Parameters
        {
            get { return m_parameters; }
        }

        public string Path
        {
            get { return Device.Name + "." + Name; }
        }

        /// <summary>What the DDK itself does before the driver's handlers (e.g. acquisition on).</summary>
        internal Action<CommandEventArgs> DdkActionBefore { get; set; }

        /// <summary>What the DDK itself does after the driver's handlers (e.g. acquisition off).</summary>
        internal Action<CommandEventArgs> DdkActionAfter { get; set; }

        public event CommandEventHandler OnCommand;
        public event CommandEventHandler OnPreflightCommand;

        public IParameter AddParameter(string name, string helpText, IDataType dataType)
        {
            Parameter parameter = new Parameter(name, helpText, dataType) { Command = this };
            m_parameters.Add(parameter);
            return parameter;
        }

        public IParameter FindParameter(string name)
        {
            return m_parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Reads "Name=value" arguments into parameter values; checks required ones.</summary>
        public bool TryParseArguments(IEnumerable<string> arguments, out Dictionary<IParameter, IParameterValue> values, out string error)
        {
            values = new Dictionary<IParameter, IParameterValue>();
            error = null;
            foreach (string argument in arguments)
            {
                int eq = argument.IndexOf('=');
                IParameter parameter = eq > 0 ? FindParameter(argument.Substring(0, eq).Trim()) : null;
                if (parameter == null)
                {
                    error = Path + " has no parameter '" + argument + "'";
                    return false;
                }
                IParameterValue value;
                if (!((Parameter)parameter).TryParse(argument.Substring(eq + 1), out value, out error))
                {
                    error = Path + " " + parameter.Name + ": " + error;
                    return false;
                }
                values[parameter] = value;
            }
            foreach (Parameter parameter in m_parameters.Where(p => p.Required))
            {
                if (!values.ContainsKey(parameter))
                {
                    error = Path + " needs parameter " + parameter.Name;
                    return false;
                }
            }
            return true;
        }

        internal void Raise(CommandEventArgs args)
        {
            DdkActionBefore?.Invoke(args);
            OnCommand?.Invoke(args);
            DdkActionAfter?.Invoke(args);
        }

        internal void RaisePreflight(CommandEventArgs args)
        {
            OnPreflightCommand?.Invoke(args);
        }
    }
}
