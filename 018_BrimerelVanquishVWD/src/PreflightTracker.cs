using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>   A class to examine planned runtime state in a Torrerix program. </summary>
    internal class PreflightTracker
    {
        /// <summary>
        /// The run context is kept for the tracker's lifetime, so every query sees the program
        /// steps of that one context.
        /// </summary>
        private readonly IRunContext m_runContext;

        public PreflightTracker(IRunContext runContext)
        {
            m_runContext = runContext;
        }

        /// <summary>   Precondition value. Note the preconditioned state simulates commands run on the system,
        ///             but not useful for checking against planned runtime state. </summary>
        ///
        /// <param name="intProperty">  The int property. </param>
        ///
        /// <returns>   An int? </returns>
        public int? PreconditionValue(IIntProperty intProperty)
        {
            // Reads the value the run context's precondition reports for the owning device. The
            // value must be an IIntPropertyValue; any other type makes the as-cast null and .Value
            // throws NullReferenceException.
            IDevice device = intProperty.Device;
            IPropertyState propertyState = m_runContext.Precondition(device);
            IPropertyValue propertyValue = propertyState.PropertyValue(intProperty);
            IIntPropertyValue intPropertyValue = propertyValue as IIntPropertyValue;
            return intPropertyValue.Value;
        }

        /// <summary>   Precondition value. Note the preconditioned state simulates commands run on the system,
        ///             but not useful for checking against planned runtime state. </summary>
        ///
        /// <param name="doubleProperty">   The double property. </param>
        ///
        /// <returns>   A double? </returns>
        public double? PreconditionValue(IDoubleProperty doubleProperty)
        {
            // Same as the int overload: the precondition value must be an IDoublePropertyValue, or
            // .Value throws NullReferenceException.
            IDevice device = doubleProperty.Device;
            IPropertyState propertyState = m_runContext.Precondition(device);
            IPropertyValue propertyValue = propertyState.PropertyValue(doubleProperty);
            IDoublePropertyValue intPropertyValue = propertyValue as IDoublePropertyValue;
            return intPropertyValue.Value;
        }

        /// <summary>   Get the current property value, simulating each IPropertyAssignmentStep the assign call stack will
        ///             execute. </summary>
        ///
        /// <param name="intProperty">  The int property. </param>
        ///
        /// <returns>   An int? </returns>
        public int? CurrentValue(IIntProperty intProperty)
        {
            // Starts from the precondition value and lets every matching assignment step replace
            // it in program order, so the last assignment wins. With no matching step, the
            // precondition value is returned unchanged.
            int? ret = PreconditionValue(intProperty);
            foreach (IProgramStep programStep in m_runContext.ProgramSteps)
            {
                IPropertyAssignmentStep propertyAssignmentStepMethod = programStep as IPropertyAssignmentStep;
                if (propertyAssignmentStepMethod != null && propertyAssignmentStepMethod.Property == intProperty)
                {
                    ret = (propertyAssignmentStepMethod.Value as IIntPropertyValue).Value;
                }
            }
            return ret;
        }

        /// <summary>   Get the current property value, simulating each IPropertyAssignmentStep the assign call stack will
        ///             execute. </summary>
        ///
        /// <param name="doubleProperty">   The double property. </param>
        ///
        /// <returns>   A double? </returns>
        public double? CurrentValue(IDoubleProperty doubleProperty)
        {
            // Same rule as the int overload: the precondition value is the start and the last
            // matching assignment wins.
            double? ret = PreconditionValue(doubleProperty);
            foreach (IProgramStep programStep in m_runContext.ProgramSteps)
            {
                IPropertyAssignmentStep propertyAssignmentStepMethod = programStep as IPropertyAssignmentStep;
                if (propertyAssignmentStepMethod != null && propertyAssignmentStepMethod.Property == doubleProperty)
                {
                    ret = (propertyAssignmentStepMethod.Value as IDoublePropertyValue).Value;
                }
            }
            return ret;
        }

        /// <summary>   Get the assigned value of a given property within the current run context. </summary>
        ///
        /// <param name="doubleProperty">   The double property. </param>
        ///
        /// <returns>   A double? </returns>
        public double? AssignedValue(IDoubleProperty doubleProperty)
        {
            // Unlike CurrentValue this starts from null, so null means no step assigns the
            // property. The last matching step wins.
            double? ret = null;
            foreach (IProgramStep programStep in m_runContext.ProgramSteps)
            {
                IPropertyAssignmentStep propertyAssignmentStepMethod = programStep as IPropertyAssignmentStep;
                if (propertyAssignmentStepMethod != null && propertyAssignmentStepMethod.Property == doubleProperty)
                {
                    ret = (propertyAssignmentStepMethod.Value as IDoublePropertyValue).Value;
                }
            }
            return ret;
        }

        /// <summary>   Get most recent property value. </summary>
        ///
        /// <param name="doubleProperty">   The double property. </param>
        ///
        /// <returns>   A double? </returns>
        public double? MruValue(IDoubleProperty doubleProperty)
        {
            // Note: We don't have the ability to call Precondition() with a planned program 
            // and get the planned result we want, so we're going to have to precondition with the current state.
            double? ret = PreconditionValue(doubleProperty);

            // collect most recent assignment to behave like a memento for the property:
            for (int i = 0; i < m_runContext.ProgramSteps.Count; i++)
            {
                // Every program step is visited, so an assignment made in the last step is
                // reflected. With no steps, only the precondition value is
                // returned.
                var propertyAssignmentStepMethod = m_runContext.ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyAssignmentStepMethod != null && propertyAssignmentStepMethod.Property == doubleProperty)
                {
                    ret = (propertyAssignmentStepMethod.Value as IDoublePropertyValue).Value;
                }
            }
            return ret;
        }
    }
}
