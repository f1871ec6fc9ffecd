namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
    /// <summary>
    /// This interface describes all properties and methods
    /// of a the device representation of a column oven.
    /// An oven holds no flow path of its own.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all ovens of the fluidic description
    /// foreach(IOven oven in fluidicDescription.Ovens)
    /// {
    ///     //...
    /// }
    /// </code>
    /// </example>
    public interface IOven : IFluidicsObject, IFirmwareTokenLink, IDeviceSymbolLink
    {
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a connector (a union joining two or more capillaries without volume).
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all connectors of the fluidic description
    /// foreach(IConnector connector in fluidicDescription.Connectors)
    /// {
    ///     //...
    /// }
    /// </code>
    /// </example>
    public interface IConnector : IFluidicsObject, IFirmwareTokenLink, IDeviceSymbolLink
    {
    }
}
