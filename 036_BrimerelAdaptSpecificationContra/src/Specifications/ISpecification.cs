/*
 * Members every specification class exposes for identity, type naming and action checks.
 */
using System;

namespace Brimerel.Adapt.Specification.Contracts.Specifications
{
    public interface ISpecification
    {
        string Id { get; set; }
        string Type { get; }
        string TypeName { get; }
        string ValidateAction();
    }
}
