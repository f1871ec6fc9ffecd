/*
 * Describes one queued injection: volume, position, method name, status, type and a
 * caller-supplied tag. It also gives the method's properties and the steps that make the method
 * incompatible.
 */
using System.Collections.Generic;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
namespace Brimerel.Torrerix.Sii.Interfaces
{
    public interface ISiiInjection
    {
        string Id { get; }

        ValueUnitPair Volume { get; }

        string Position { get; }

        string MethodName { get; }

        SiiInjectionStatus Status { get; }

        SiiInjectionType Type { get; }

        object Tag { get; }

        ISiiMethodProperties GetMethodProperties();

        /// <summary>
        /// A flag paired with GetIncompatibleMethodSteps, which returns the offending steps.
        /// </summary>
        bool IsMethodCompatible { get; }
        List<IStep> GetIncompatibleMethodSteps();
        
    }
}
