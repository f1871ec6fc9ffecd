using System;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Pump4000Driver
{
    /// <summary>
    /// Provides access to program information from the run context
    /// </summary>
    internal class Pump4000_RunContextInfo
    {
        #region Private Variables

        /// <summary>
        /// GetInitialFlowValue requires this to be non-null.
        /// </summary>
        IRunContext m_runC;

        int? m_pgmStart;
        int? m_pgmEnd;
        #endregion

        #region Constructor, Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public Pump4000_RunContextInfo(IRunContext rc)
        {
            m_runC = rc;
            DeterminePGMTimes();
        }
        #endregion

        #region Public methods

        // Getters
        internal int? PGMStartTime
        {
            get { return m_pgmStart; }
        }

        internal int? PGMEndTime
        {
            get { return m_pgmEnd; }
        }

        private void DeterminePGMTimes()
        {
            m_pgmStart = null;
            m_pgmEnd = null;
            if (m_runC != null)
            {
                foreach (IProgramStep step in m_runC.ProgramSteps)
                {
                    // Int32.MinValue marks a step without a retention time, and such steps are
                    // skipped.
                    if (step.Retention.HundredthSeconds != Int32.MinValue)
                    {
                        // A comparison with a null start or end is false, hence the explicit null
                        // checks. The first timed step only sets the start, so with a single timed
                        // step the end stays null. For example, times 0, 50, 120 give a start of 0
                        // and an end of 120.
                        if (step.Retention.HundredthSeconds < m_pgmStart || m_pgmStart == null)
                        {
                            m_pgmStart = step.Retention.HundredthSeconds;
                        }
                        else if (step.Retention.HundredthSeconds > m_pgmEnd || m_pgmEnd == null)
                        {
                            m_pgmEnd = step.Retention.HundredthSeconds;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get a parameter from the PGM
        /// </summary>
        /// <param name="prop">IProperty to look for</param>
        /// <returns>Whether the IProperty was present in the PGM and its value</returns>
        public int? GetIntParameterFromPGM(IIntProperty prop)
        {
            if (m_runC == null || prop == null)
            {
                return null;
            }

            int? ret;
            ret = null;
            int? shortestRamp;
            shortestRamp = null;

            foreach (IProgramStep step in m_runC.ProgramSteps)
            {
                IPropertyAssignmentStep assStep = step as IPropertyAssignmentStep;
                if (assStep != null)
                {
                    IIntProperty iProp = assStep.Property as IIntProperty;
                    IIntPropertyValue iVal = assStep.Value as IIntPropertyValue;
                    if (step.Retention.HundredthSeconds != Int32.MinValue)
                    {
                        // Only the leading steps whose times never decrease are scanned. For
                        // example, times 0, 0, 10, 5 stop at the step at 5. Untimed steps are
                        // still checked for the property but do not change the order.
                        if (shortestRamp != null && shortestRamp > step.Retention.HundredthSeconds)
                        {
                            break;
                        }
                        shortestRamp = step.Retention.HundredthSeconds;
                    }


                    // Properties are matched by reference, and the last match in the scanned part
                    // wins.
                    if (iVal != null && iProp == prop)
                    {
                        ret = iVal.Value; // There could be more occurrences of this prop. Use the one with the shortest ramp.
                    }
                }
            }

            return ret;
        }

        // First we look in the pgm, if not found, we look at the main parameter
        public int? GetRelevantRunParameterInt(IIntProperty prop)
        {
            int? pgmValue = GetIntParameterFromPGM(prop);

            if (pgmValue == null && prop != null)
            {
                // The current property value is used only during a ready check. Otherwise, a
                // property absent from the program gives null.
                if (prop.Value != null && m_runC != null && m_runC.IsReadyCheck)
                    // Initial Pump Values must be set in RunContext in PreflightCurrentInstrumentConfiguration.
                    // The values are evaluated in the Readycheck of the InjectedRunContext
                {
                    pgmValue = prop.Value.Value;
                }
            }
            return pgmValue;
        }

        /// <summary>
        /// Get a parameter from the PGM
        /// </summary>
        /// <param name="prop">IProperty to look for</param>
        /// <returns>Whether the IProperty was present in the PGM and its value</returns>
        public double? GetDoubleParameterFromPGM(IDoubleProperty prop)
        {
            if (m_runC == null || prop == null)
            {
                return null;
            }

            double? ret;
            ret = null;
            int? shortestRamp;
            shortestRamp = null;

            foreach (IProgramStep step in m_runC.ProgramSteps)
            {
                IPropertyAssignmentStep assStep = step as IPropertyAssignmentStep;
                if (assStep != null)
                {
                    IDoubleProperty iProp = assStep.Property as IDoubleProperty;
                    IDoublePropertyValue iVal = assStep.Value as IDoublePropertyValue;
                    if (step.Retention.HundredthSeconds != Int32.MinValue)
                    {
                        // This uses the same scan rule as GetIntParameterFromPGM: the scan stops
                        // at the first step earlier than the previous timed one.
                        if (shortestRamp != null && shortestRamp > step.Retention.HundredthSeconds)
                        {
                            break;
                        }
                        shortestRamp = step.Retention.HundredthSeconds;
                    }


                    if (iVal != null && iProp == prop)
                    {
                        ret = iVal.Value; // There could be more occurrences of this prop. Use the one with the shortest ramp.
                    }
                }
            }

            return ret;
        }

        // First we look in the pgm, if not found, we look at the main parameter
        public double? GetRelevantRunParameterDouble(IDoubleProperty prop)
        {
            double? pgmValue = GetDoubleParameterFromPGM(prop);

            if (pgmValue == null && prop != null)
            {
                // The current value is used only during a ready check; otherwise the result is
                // null.
                if (prop.Value != null && m_runC != null && m_runC.IsReadyCheck)
                    // Initial Pump Values must be set in RunContext in PreflightCurrentInstrumentConfiguration.
                    // The values are evaluated in the Readycheck of the InjectedRunContext
                {
                    pgmValue = prop.Value.Value;
                }
            }
            return pgmValue;
        }

        /// <summary>
        /// This method returns the IstDoublePropValue of the first entry of the PGM
        /// </summary>
        /// <param name="flowProp"></param>
        /// <returns>If successful, the value of the first entry of the flow, else null</returns>
        public double? GetInitialFlowValue(IDoubleProperty flowProp)
        {
            double? doubleProp;
            doubleProp = null;

            // Takes the first assignment or ramp start for flowProp in step order, and returns
            // null if there is none. An assignment with a non-double value does not stop the
            // search. Every ramp step must have a StartValue.
            foreach (IProgramStep step in m_runC.ProgramSteps)
            {
                var iStep = step as IPropertyAssignmentStep;
                if (iStep != null && iStep.Property == flowProp)
                {
                    var doubPropVal = iStep.Value as IDoublePropertyValue;
                    if (doubPropVal != null)
                    {
                        doubleProp = doubPropVal.Value;
                        break;
                    }
                }

                var ramp = step as IRampStep;
                if (ramp != null)
                {
                    IPropertyValue ppp = ramp.StartValue;
                    if (ramp.StartValue.Property == flowProp)
                    {
                        var doubPropVal = ppp as IDoublePropertyValue;
                        if (doubPropVal != null)
                        {
                            doubleProp = doubPropVal.Value;
                            break;
                        }
                    }
                }
            }

            return doubleProp;
        }
        #endregion
    }
}
