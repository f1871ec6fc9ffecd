using System.Collections.Generic;
using GcUtils;
using Mivotor.Torrerix.Symbols;
using GcRampHelper = GcUtils.GcRampHelper;
using GcUtils.Defines;
using GcUtils.Modules;

namespace Brimerel.TRACE1110.Utils
{
    internal class RampInfo
    {
        /// <summary>
        /// Null until a ramp is assigned.
        /// </summary>
        internal GcUtils.GcRampHelper.Ramp Ramp;
    }

    internal class TRACERunContext
    {
        /// <summary>
        /// Created on first access through PressureRampInfos.
        /// </summary>
        private Dictionary<Location, RampInfo> m_PressureRampInfos;

        /// <summary>
        /// Sets the size of Acquisition, one slot per channel.
        /// </summary>
        public const int ChannelCount = 3;

        /// <summary>
        /// is dictionary with key for Device and value list of Instructions
        /// </summary>
        internal Dictionary<ISymbol, List<InstrumentInstruction>> TimedEventParameters;

        /// <summary>
        /// Instrument acquisition information per channel.
        /// </summary>
        internal readonly AcqInfo[] Acquisition = new AcqInfo[ChannelCount];

        /// <summary>
        /// List of properites to be written directly to the system.
        /// </summary>
        public List<KeyValuePair<IProperty, double>> Properties;

        /// <summary>
        /// Gets or sets the OvenRamp.
        /// </summary>
        internal GcUtils.GcRampHelper.Ramp OvenRamp { get; set; }

        /// <summary>
        /// Gets or sets the PtvTemperatureRamp.
        /// </summary>
        internal GcUtils.GcRampHelper.Ramp PtvTemperatureRamp { get; set; }

        /// <summary>
        /// Gets or sets the InitialOvenTemperature.
        /// </summary>
        internal double? InitialOvenTemperature { get; set; }

        /// <summary>
        /// Gets or sets the RunContext.
        /// </summary>
        internal IRunContext RunContext { get; set; }

        /// <summary>
        /// Gets or sets the ContainsInjectBlankRunCommand.
        /// </summary>
        internal bool ContainsInjectBlankRunCommand { get; set; }

        /// <summary>
        /// Gets or sets the ContainsInjectCommand.
        /// </summary>
        internal bool ContainsInjectCommand { get; set; }

        /// <summary>
        /// Gets or sets the InstrumentInstructionList.
        /// </summary>
        internal List<InstrumentInstruction> InstrumentInstructionList { get; set; }

        /// <summary>
        /// Returns a value only for a ramp made of a single constant step. A null ramp, a ramp with
        /// several steps or a non-constant step gives null.
        /// </summary>
        internal double? GetInitialConstValueFromRamp(GcRampHelper.Ramp ramp)
        {
            double? retVal = null;
            if (ramp != null && ramp.RampSteps != null && ramp.RampSteps.Count == 1 && ramp.RampSteps[0].IsConstant)
            {
                retVal = ramp.RampSteps[0].TargetValue;
            }

            return retVal;
        }

        private Dictionary<Location, RampInfo> PressureRampInfos
        {
            get
            {
                return m_PressureRampInfos ??
                       (m_PressureRampInfos = new Dictionary<Location, RampInfo>(2));
            }
        }

        /// <summary>
        /// There is one RampInfo per location. The instance returned is the one stored, so setting
        /// its Ramp updates the context.
        /// </summary>
        internal RampInfo GetOrCreatePressureRampInfo(Location loc)
        {
            if (PressureRampInfos.ContainsKey(loc))
            {
                return PressureRampInfos[loc];
            }

            RampInfo ri = new RampInfo();
            PressureRampInfos.Add(loc, ri);

            return ri;
        }
        /// <summary>
        /// A null symbol or instruction is ignored. Lists are created per symbol on demand and keep
        /// call order.
        /// </summary>
        internal void AddToTimeEventParameter(ISymbol symbol, InstrumentInstruction instruction)
        {
            if (symbol == null || instruction == null)
            {
                return;
            }
            if (TimedEventParameters == null)
            {
                TimedEventParameters = new Dictionary<ISymbol, List<InstrumentInstruction>>();
            }

            if (!TimedEventParameters.ContainsKey(symbol))
            {
                TimedEventParameters.Add(symbol, new List<InstrumentInstruction>());
            }

            TimedEventParameters[symbol].Add(instruction);
        }


        internal struct AcqInfo
        {
            /// <summary>
            /// Value indicating whether acquisition is active or not.
            /// </summary>
            public bool AcqOn { get; set; }

            /// <summary>
            ///  The acquisition rate.
            /// </summary>
            public short AcqRate { get; set; }
        }

        /// <summary>
        /// Keyed by symbol using the symbol's own equality.
        /// </summary>
        internal readonly Dictionary<ISymbol, TimedEventMethod> TimedEventMethods =
            new Dictionary<ISymbol, TimedEventMethod>();
    }
}
