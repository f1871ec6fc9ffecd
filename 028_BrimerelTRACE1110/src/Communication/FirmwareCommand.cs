using System.Collections.Generic;

namespace Brimerel.TRACE1110.Communication
{
    //
    // Summary:
    //
    //All Firmware commands will be saved in this container class.
    //
    internal class FirmwareCommand
    {
        //
        // Summary:
        //  The command code. I.e. 1 for IDN...
        internal byte CommandCode { get; set; }

        //
        // Summary:
        //  Indicates whether the command uses I/C protocol or old protocol.
        internal bool ICProtocol { get; set; }

        //
        // Summary:
        //  Contains an Input parameter list. Whole tokens can be used mixed with float values.
        internal Dictionary<string, string> Inputs;

        //
        // Summary:
        //   Output parameter list, order defines the order of the return value.
        internal Dictionary<string, string> Outputs;

        //
        // Summary:
        //  Creates a new instance of Firmware Command.
        internal FirmwareCommand()
        {
            // The dictionaries are created once. Reset and the Clear methods empty them in place,
            // so anyone holding a reference sees the change.
            Inputs = new Dictionary<string, string>();
            Outputs = new Dictionary<string, string>();
        }

        //
        // Summary:
        //   Resets the instance for recycling.
        internal void Reset()
        {
            // RawCommand is left as it is.
            CommandCode = 0;
            ICProtocol = false;
            Inputs.Clear();
            Outputs.Clear();
        }

        //
        // Summary:
        //   Adds an Input parameter to the list.
        internal bool AddInputParameter(string paramName, string formula)
        {
            bool addable = false;
            // The first formula for a name wins. A duplicate returns false and keeps the existing
            // entry.
            if (!Inputs.ContainsKey(paramName))
            {
                Inputs[paramName] = formula;
                addable = true;
            }
            return addable;
        }

        //
        // Summary:
        //   Adds an Output parameter to the list.
        internal bool AddOutputParameter(string paramName, string formula)
        {
            bool addable = false;
            // Same rule as inputs: a duplicate name returns false and keeps the first formula.
            if (!Outputs.ContainsKey(paramName))
            {
                Outputs[paramName] = formula;
                addable = true;
            }
            return addable;
        }

        //
        // Summary:
        //   Clears all Input Parameters.
        internal void ClearInputParameters()
        {
            Inputs.Clear();
        }

        //
        // Summary:
        //   Clears all Output Parameters.
        internal void ClearOutputParameters()
        {
            Outputs.Clear();
        }

        //
        // Summary:
        //  Gets the raw command used for the Firmware.
        //
        // Value:
        //  The raw command.
        internal byte[] RawCommand { get; set; }
    }
}
