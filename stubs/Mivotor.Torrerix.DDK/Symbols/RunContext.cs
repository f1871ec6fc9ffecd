// Stand-in for the Torrerix DDK (V1) run context: the instrument method (program steps and the
// precondition) the server hands to preflight handlers.
using System.Collections.Generic;

namespace Mivotor.Torrerix.Symbols
{
    public interface IPropertyValue
    {
        IProperty Property { get; }
    }

    public interface IIntPropertyValue : IPropertyValue
    {
        int? Value { get; }
    }

    public interface IDoublePropertyValue : IPropertyValue
    {
        double? Value { get; }
    }

    public interface IStringPropertyValue : IPropertyValue
    {
        string Value { get; }
    }

    public interface IParameterValue
    {
        IParameter Parameter { get; }
    }

    public interface IIntParameterValue : IParameterValue
    {
        int? Value { get; }
    }

    public interface IDoubleParameterValue : IParameterValue
    {
        double? Value { get; }
    }

    public interface IStringParameterValue : IParameterValue
    {
        string Value { get; }
    }

    public partial interface IProgramStep
    {
        RetentionTime RetentionTime { get; }
    }

    public interface IPropertyAssignmentStep : IProgramStep
    {
        IProperty Property { get; }
        IPropertyValue Value { get; }
    }

    public interface ICommandStep : IProgramStep
    {
        ICommand Command { get; }
        IParameterValue ParameterValue(IParameter parameter);
    }

    public interface IProgramSteps : IEnumerable<IProgramStep>
    {
        int Count { get; }
        IProgramStep this[int index] { get; }
    }

    /// <summary>
    /// The property values of one device as they stand before the method starts.
    /// </summary>
    public interface IPropertyState
    {
        IPropertyValue PropertyValue(IProperty property);
    }

    public partial interface IRunContext
    {
        /// <summary>True when the method is checked before it is run (e.g. at batch start).</summary>
        bool IsReadyCheck { get; }
        IProgramSteps ProgramSteps { get; }
        IPropertyState Precondition(IDevice device);
    }
}
