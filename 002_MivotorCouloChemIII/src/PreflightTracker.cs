/*
 * Looks up instrument property values through the run context. Precondition values come from the
 * precondition of the device that owns the property. Current and assigned values are found by
 * scanning the program steps for property assignments. CurrentValue starts from the precondition
 * value and lets assignments override it, while AssignedValue starts from null and only reports
 * assignments. Integer and double properties each get their own overloads with the same logic.
 */
using System.Diagnostics.CodeAnalysis;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.CouloChemIII;

/// <summary>
/// Keeps track of the assigned and preconditioned property values off all
/// property assignments related to the instrument. It simplifies access to the
/// values by avoiding casting and reduces the number of null reference checks
/// by returning either a valid off object or null.
/// </summary>
internal class PreflightTracker(IRunContext runContext)
{
    public int? PreconditionValue(IIntProperty intProperty)
    {
        // The precondition is fetched per device, so the property must know the device it belongs
        // to.
        IDevice device = intProperty.Device;
        IIntPropertyValue propertyValue =
            runContext.Precondition(device).PropertyValue(intProperty) as IIntPropertyValue;

        return propertyValue.Value;
    }

    public double? PreconditionValue(IDoubleProperty doubleProperty)
    {
        IDevice device = doubleProperty.Device;
        IDoublePropertyValue propertyValue =
            runContext.Precondition(device).PropertyValue(doubleProperty) as IDoublePropertyValue;

        return propertyValue.Value;
    }

    public int? CurrentValue(IIntProperty intProperty)
    {
        int? preconditionValue = PreconditionValue(intProperty);
        // The scan runs through every step without breaking early, so the last assignment wins.
        // For example, a precondition of 5 followed by steps assigning 7 and then 9 yields 9.
        foreach (IProgramStep programStep in runContext.ProgramSteps)
        {
            IPropertyAssignmentStep assignment = programStep as IPropertyAssignmentStep;
            // Steps that are not assignments are skipped. Properties are matched by reference
            // identity, because == on interface-typed operands compares references.
            if (assignment is not null && assignment.Property == intProperty)
            {
                IIntPropertyValue propertyValue = assignment.Value as IIntPropertyValue;
                preconditionValue = propertyValue.Value;
            }
        }

        return preconditionValue;
    }

    public double? CurrentValue(IDoubleProperty doubleProperty)
    {
        // Same as the integer overload: the precondition value is the starting point, and any
        // later assignment replaces it.
        double? preconditionValue = PreconditionValue(doubleProperty);
        foreach (IProgramStep programStep in runContext.ProgramSteps)
        {
            IPropertyAssignmentStep assignment = programStep as IPropertyAssignmentStep;
            if (assignment is not null && assignment.Property == doubleProperty)
            {
                IDoublePropertyValue propertyValue = assignment.Value as IDoublePropertyValue;
                preconditionValue = propertyValue.Value;
            }
        }

        return preconditionValue;
    }

    public double? AssignedValue(IDoubleProperty doubleProperty)
    {
        // This starts at null rather than the precondition value. A property that no step assigns
        // returns null even when its precondition has a value.
        double? assignedValue = null;
        foreach (IProgramStep programStep in runContext.ProgramSteps)
        {
            IPropertyAssignmentStep assignment = programStep as IPropertyAssignmentStep;
            if (assignment is not null && assignment.Property == doubleProperty)
            {
                IDoublePropertyValue propertyValue = assignment.Value as IDoublePropertyValue;
                assignedValue = propertyValue.Value;
            }
        }

        return assignedValue;
    }
}
