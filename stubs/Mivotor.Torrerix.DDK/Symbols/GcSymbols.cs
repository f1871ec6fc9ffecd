// Stand-in for the Torrerix DDK (V1): further program steps, run and sequence information and
// symbol kinds the GC drivers (TRACE 1110) use.
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>A step of the method that sends a broadcast to all devices.</summary>
    public interface IBroadcastStep : IProgramStep
    {
        Broadcast Broadcast { get; }
    }
}

namespace Mivotor.Torrerix.Symbols
{
    public delegate void SequenceChangeEventHandler(SequencePreflightEventArgs oldSequence, SequencePreflightEventArgs newSequence);

    /// <summary>
    /// Kinds of symbol values. The names the drivers use for one kind share its value:
    /// floating point, integer (also two-state properties), text, structure.
    /// </summary>
    public enum SymbolType
    {
        Double = 0, DoubleValue = 0, Real = 0, Analog = 0,
        Int = 1, IntegerValue = 1, Integer = 1, Numeric = 1, IntProperty = 1, State = 1,
        String = 2, Text = 2,
        Struct = 3,
    }

    /// <summary>The type of a sample in a sequence.</summary>
    public enum SampleType
    {
        Unknown = 0,
        Sample = 1,
        BlankRun = 2,
        Standard = 3,
        Validate = 4,
        Matrix = 5,
        Spiked = 6,
        Unspiked = 7,
    }

    /// <summary>The sample of the sequence that runs now.</summary>
    public interface ISamplePreflight
    {
        string Name { get; }
        SampleType SampleType { get; }
        /// <summary>Number of the sample in its sequence (from 1).</summary>
        int Number { get; }
        /// <summary>Where the sample is stored ("…/sequence/sample").</summary>
        string LocalUrl { get; }
        IRunContext RunContext { get; }
    }

    /// <summary>The sequence a run belongs to.</summary>
    public interface ISequencePreflight
    {
        string Name { get; }
        ISamplePreflight RunningSample { get; }
    }

    public partial class SequencePreflightEventArgs
    {
        /// <summary>The sequence (null for a run outside a sequence).</summary>
        public ISequencePreflight SequencePreflight { get; set; }
    }

    /// <summary>Asks a device whether two programs of a sequence differ for it.</summary>
    public class CompareProgramEventHandlerArgs : EventArgs
    {
        public CompareProgramEventHandlerArgs(IRunContext first, IRunContext second)
        {
            First = first;
            Second = second;
        }

        public IRunContext First { get; }
        public IRunContext Second { get; }
    }

    public partial interface IDevice
    {
        /// <summary>The sequence moves from one sample to the next.</summary>
        event SequenceChangeEventHandler OnSequenceChange;
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    using Mivotor.Torrerix.Symbols;

    public partial class Device
    {
        public event SequenceChangeEventHandler OnSequenceChange;

        internal void RaiseSequenceChange(SequencePreflightEventArgs oldSequence, SequencePreflightEventArgs newSequence)
        {
            OnSequenceChange?.Invoke(oldSequence, newSequence);
        }
    }
}

namespace Mivotor.Torrerix.Symbols
{
    public partial interface ISymbol
    {
        /// <summary>The symbol above this one (device, structure or command; null at the top).</summary>
        ISymbol Owner { get; }
    }

    public partial interface IProperty
    {
        /// <summary>The property may be ramped in a method (same as RampSyntax).</summary>
        bool IsRampSyntax { get; }
        event SetRampEventHandler OnSetRamp;
        event SetRampEventHandler OnPreflightSetRamp;
    }

    public partial interface IDevice
    {
        /// <summary>Writing any property of the device makes it not ready at once.</summary>
        bool ImmediateNotReady { get; set; }
        /// <summary>A broadcast step of the method is checked.</summary>
        event BroadcastEventHandler OnPreflightBroadcast;
    }

    public partial interface ITypeInt
    {
        IList<KeyValuePair<string, int>> NamedValues { get; }
        /// <summary>When set, only LegalValues may be written.</summary>
        bool EnforceLegalValues { get; set; }
        int[] LegalValues { get; set; }
    }

    public partial interface ITypeDouble
    {
        /// <summary>Only the named values may be written.</summary>
        bool NamedValuesOnly { get; set; }
        bool EnforceLegalValues { get; set; }
    }

    public partial interface IRunContext
    {
        /// <summary>The time in the method the run context stands at (Initial before the first step).</summary>
        RetentionTime ProgramTime { get; }
    }

    /// <summary>A step of the method that waits until all devices reached it.</summary>
    public interface ISyncStep : IProgramStep
    {
    }

    public partial class BroadcastEventArgs
    {
        /// <summary>The method being checked (null when the broadcast happens in a run).</summary>
        public IRunContext RunContext { get; set; }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    using System.Linq;
    using Mivotor.Torrerix.Symbols;

    public partial class Device
    {
        public bool ImmediateNotReady { get; set; }
        public event BroadcastEventHandler OnPreflightBroadcast;
        ISymbol ISymbol.Owner { get { return Owner; } }

        internal void RaisePreflightBroadcast(BroadcastEventArgs args)
        {
            OnPreflightBroadcast?.Invoke(args);
        }
    }

    public partial class Command
    {
        ISymbol ISymbol.Owner { get { return Owner; } }
    }

    public partial class Parameter
    {
        /// <summary>The command the parameter belongs to.</summary>
        public Command Command { get; internal set; }
        ISymbol ISymbol.Owner { get { return Command; } }
    }

    public abstract partial class PropertyBase
    {
        ISymbol ISymbol.Owner { get { return Owner; } }
        public bool IsRampSyntax { get { return RampSyntax; } }
        event SetRampEventHandler IProperty.OnSetRamp { add { RampHandlers(true).Add(value); } remove { RampHandlers(true).Remove(value); } }
        event SetRampEventHandler IProperty.OnPreflightSetRamp { add { RampHandlers(false).Add(value); } remove { RampHandlers(false).Remove(value); } }

        readonly System.Collections.Generic.List<SetRampEventHandler> m_SetRampHandlers = new System.Collections.Generic.List<SetRampEventHandler>();
        readonly System.Collections.Generic.List<SetRampEventHandler> m_PreflightSetRampHandlers = new System.Collections.Generic.List<SetRampEventHandler>();

        System.Collections.Generic.List<SetRampEventHandler> RampHandlers(bool set)
        {
            return set ? m_SetRampHandlers : m_PreflightSetRampHandlers;
        }

        /// <summary>Calls the ramp handlers attached through IProperty.</summary>
        internal void RaiseRampHandlers(bool set, SetRampEventArgs args)
        {
            foreach (SetRampEventHandler handler in RampHandlers(set).ToList())
            {
                handler(args);
            }
        }
    }

    public partial class TypeInt
    {
        public bool EnforceLegalValues { get; set; }
        public int[] LegalValues { get; set; }
    }

    public partial class RunContext
    {
        RetentionTime m_ProgramTime;

        /// <summary>The time in the method the run stands at; Initial until the server sets one.</summary>
        public RetentionTime ProgramTime
        {
            get { return m_ProgramTime ?? new RetentionTime(int.MinValue); }
            set { m_ProgramTime = value; }
        }
    }

    public partial class TypeDouble
    {
        public bool NamedValuesOnly { get; set; }
        public bool EnforceLegalValues { get; set; }
    }
}
