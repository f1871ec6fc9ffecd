using System.Collections.Generic;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer
{
    /// <summary>
    /// Specifies where the definition of a object is coming from
    /// </summary>
    public enum OriginClass
    {
        /// <summary>
        /// This member is used, when an object is defined from the driver
        /// </summary>
        Driver,

        /// <summary>
        /// This member is used, when an object is defined implicitly by a user
        /// </summary>
        User,

        /// <summary>
        /// This member is used, when an object is defined by a connected fluidics device
        /// </summary>
        ConnectFluidicsDevice
    }

    /// <summary>
    /// Specifies a given ports direction
    /// </summary>
    public enum PortDirection
    {
        /// <summary>
        /// The port recieves a fluid stream
        /// </summary>
        In,
        /// <summary>
        /// The port emits a fluid stream
        /// </summary>
        Out,
        /// <summary>
        /// The port can recieves and emit a fluid stream
        /// </summary>
        Both
    }

    /// <summary>
    /// This interface describes all properties of a capillary
    /// </summary>
    ///
    /// <example>
    /// <code>
    /// ICapillary capillary;
    /// //...
    /// </code>
    /// </example>
    public interface ICapillary
    {
        /// <summary>
        /// Indicates whether this volume can be found within the device or somewhere outside
        /// Can be <see cref="OriginClass.Driver"/> or <see cref="OriginClass.User"/>
        /// </summary>
        OriginClass Origin { get; }
        /// <summary>
        /// The capillarie's name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// A read-only string that externally identifies this instance
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// The volume of the capillari
        /// </summary>
        double? Volume { get; }

        /// <summary>
        /// Specifies how often a capillary can be used without
        /// any volume changes or signal degradation
        /// </summary>
        int MaxUsageCount { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a connection between two <see cref="IPort">ports</see>.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all connections of the fluidic description
    /// foreach(IConnection connection in fluidicDescription.Connections)
    /// {
    ///     //...
    /// }
    /// </code>
    /// </example>
    public interface IConnection
    {
        /// <summary>
        /// Indicates whether this volume can be found within the device or somewhere outside
        /// Can be <see cref="OriginClass.Driver"/> or <see cref="OriginClass.User"/>
        /// </summary>
        OriginClass Origin { get; }
        /// <summary>
        /// The port, where this tube starts
        /// </summary>
        IPort From { get; }

        /// <summary>
        /// The port, where this tube ends
        /// </summary>
        IPort To { get; }
       
        /// <summary>
        /// The capillary that is used to establish the connection
        /// </summary>
        ICapillary UsedCapillary { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a chromatography column
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all columns of the fluidic description
    /// foreach(IColumn column in fluidicDescription.Columns)
    /// {
    ///     //...
    /// }
    /// </code>
    /// </example>
    public interface IColumn : IFluidicsObject, IPropertySymbolLink, IDeviceSymbolLink, IFirmwareTokenLink
    {
        /// <summary>
        /// The inbound port of this column
        /// </summary>
        IPort InPort { get; }

        /// <summary>
        /// The outbound port of this column
        /// </summary>
        IPort OutPort { get; }

        /// <summary>
        /// The volume of the column
        /// </summary>
        double? Volume { get; }
    }

    /// <summary>
    /// This interface describes all commn properties and methods
    /// of a composition port
    /// </summary>
    /// <example>
    /// <code>
    /// foreach(var unit in fluidicDescription.FlowUnits)
    /// {
    ///     foreach(var port in unit.Ports.Where(p => p is ICompositionPort))
    ///     {
    ///         //...
    ///     }
    /// }
    /// </code>
    /// </example>
    public interface ICompositionPort : IPort, IPropertySymbolLink, IDeviceSymbolLink
    {
        /// <summary>
        /// Indicates whether this port is the first in the pair, or the second.
        /// </summary>
        bool IsRemainingPart { get; }

        /// <summary>
        /// Represents the port output relative to the sampler valve of an IC system
        /// </summary>
        double? ConstantRatio { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a the device representation of a detector.
    /// </summary>
    /// <example>
    /// <code>
    /// // description of a detector component from a FluidicDescription
    /// "TagetList" : [{ 
    ///     "Name": "DX_FlowDetector_In",
    ///     "FluidicOut": "DX_FlowDetector_Out",
    ///     "FluidicIn": "DX_FlowDetector_In", 
    ///     "Type": "Detector",
    ///     ...}]
    /// 
    /// //This would be the appropriate port object within the detector {@link #DX_FlowDetector_In}
    /// "TargetList":[{
    ///     "Name":"DX_FlowDetector_In",
    ///     "FluidicSpeed":20.0,
    ///     "Directions":"In",
    ///     "FluidicNodeType":null,
    ///     "ContainerCapacity":0.0,
    ///     "ContainerLocationName":null,
    ///     "NomPosition":[4.2,3.6,3.95]
    ///}]
    /// </code>
    /// </example>
    public interface IDetector : IFluidicsObject, IFirmwareTokenLink, IDeviceSymbolLink
    {
        /// <summary>
        /// The inbound port of this detector
        /// </summary>
        IPort InPort { get; }

        /// <summary>
        /// The outbound port of this detector
        /// </summary>
        IPort OutPort { get; }
    }

    /// <summary>
    /// This interface describes properties and methods of a device, that provides a "dynamic association"
    /// between a fluidic object and the driver path of its device.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all flow units of the fluidic description
    /// foreach(IFlowUnit flowUnit in fluidicDescription.FlowUnits)
    /// {
    ///     // Requesting the driver path of the given flow unit
    ///     Console.WriteLine(flowUnit.DevicePath);
    /// }
    /// </code>
    /// </example>
    public interface IDeviceSymbolLink
    {
        /// <summary>
        /// The driver path, where the actual device can comunicate with
        /// </summary>
        string DevicePath { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a the device representation for waste.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all drains of the fluidic description
    /// foreach(IDrain drain in fluidicDescription.Drains)
    /// {
    ///     //...
    /// }
    /// </code>
    /// </example>
    public interface IDrain : IFluidicsObject, IFirmwareTokenLink, IDeviceSymbolLink
    {
        /// <summary>
        /// The inbound port of this drain
        /// </summary>
        IPort InPort { get; }
    }

    /// <summary>
    /// This interface describes properties and methods of a device, that provides a "dynamic association"
    /// between a fluidic port property and the firmware.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all flow units of the fluidic description
    /// foreach(IFlowUnit flowUnit in fluidicDescription.FlowUnits)
    /// {
    ///     // Requesting the token to indicate the given flow unit to the firmware
    ///     Console.WriteLine(flowUnit.FirmwareToken);
    /// }
    /// </code>
    /// </example>
    public interface IFirmwareTokenLink : IDeviceSymbolLink
    {
        /// <summary>
        /// The token to indicate this object to the firmware
        /// </summary>
        Token FirmwareToken { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a the device representation of a flow source.
    /// Usually a isocratic or binary pump.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all flow units of the fluidic description
    /// foreach(IFlowUnit flowUnit in fluidicDescription.FlowUnits)
    /// {
    ///     //...
    /// }
    /// </code>
    /// </example>
    public interface IFlowUnit : IFluidicsObject, IFirmwareTokenLink, IDeviceSymbolLink
    {
        /// <summary>
        ///  The outbound port of this flow unit
        /// </summary>
        IPort OutPort { get; }
    }

    /// <summary>
    /// This class encapsulates the base class for all
    /// fluidic objects that are defined in a
    /// <see cref="FluidicDescription"/>
    /// </summary>
    public interface IFluidicsObject
    {
        /// <summary>
        /// Indicates whether this fluidic object can be found within the device or somewhere outside
        /// </summary>
        /// <returns><see cref="OriginClass.Driver"/> if the object is defined in the device, <see cref="OriginClass.User"/> if it is a user defined object</returns>
        OriginClass Origin { get; }

        /// <summary>
        /// The name of this object
        /// </summary>
        string Name { get; }

        /// <summary>
        /// A read-only string that externally identifies this instance
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// The serial number of this object
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// All ports of this object
        /// </summary>
        IEnumerable<IPort> Ports { get; }

        /// <summary>
        /// Indicates whether there is a path within this object, from a given port 
        /// <paramref name="from">to another</paramref>
        /// </summary>
        /// <param name="from">You can query the containing ports via <see cref="Ports"/>
        /// to get all available ports</param>
        /// <param name="to">You can query the containing ports via <see cref="Ports"/>
        /// to get all available ports</param>
        /// <returns>True, if there is a path from a given port to another</returns>
        /// <example>
        /// <code>
        /// // firstPortObject and anotherPortObject are instances of IPort
        /// if(samplerValve.HasPath(firstPortObject, anotherPortObject))
        /// {
        ///     Console.WriteLine("firstPortObject can established a connection to anotherPortObject within the sampler valve");
        /// }
        /// </code>
        /// </example>
        bool HasPath(IPort from, IPort to);

        /// <summary>
        /// This method returns the volume between a given port.
        /// If one of the given port instances belongs to an object which has no volume at all (e.g. a valve),
        /// then <code>null</code> will be returned
        /// </summary>
        /// <param name="from">One of the ports, where you want to compare</param>
        /// <param name="to">One of the ports, where you want to compare</param>
        /// <returns>Null, if the ports are not within this object, a instance of double, if the ports are within the object</returns>
        double? VolumeBetween(IPort from, IPort to);
    }

    /// <summary>
    /// This interface describes a groove, that connects two ports of a valve
    /// </summary>
    public interface IGroove
    {
        /// <summary>
        /// This is the name of a connection between to ports
        /// </summary>
        /// <remarks>
        /// For valves the name of the groove indicates the port names.
        /// E.g. if you have a direct connection between the ports C1 and C3,
        /// the name of the direct connection would be C1-to-C3.
        /// </remarks>
        string First { get; }

        /// <summary>
        /// This is the name of a connection between to ports
        /// </summary>
        /// <remarks>
        /// For valves the name of the groove indicates the port names.
        /// E.g. if you have a direct connection between the ports C1 and C3,
        /// the name of the direct connection would be C1-to-C3.
        /// </remarks>
        string Second { get; }

        /// <summary>
        /// Volume of the connection between two ports
        /// </summary>
        double? Volume { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a the device representation of a syringe or piston
    /// </summary>
    /// <example>
    /// <code>
    /// // description of a plunger component from a FluidicDescription
    /// "TagetList" : [{ 
    ///     "Name": "DX_flushing_waste",
    ///     "FluidicOut": "Flush",
    ///     "FluidicIn": "MainWaste", 
    ///     "Type": "Piston",
    ///     ...}]
    /// 
    /// //This would be the appropriate port object within the plunger {@link #DX_flushing_waste}
    /// DX_flushing_waste:{
    ///    "Name":"DX_flushing_waste",
    ///    "Property": "pump_position",
    ///    "NomPosition":[0.0,0.0,1.18],
    ///    "ConstantVolume":null,
    ///    "Type":"Piston",
    ///    "TargetList": [{
    ///       "Name":"MainWaste",
    ///       "FluidicSpeed":0.0,
    ///       "Directions":"In",
    ///       "FluidicNodeType":null,
    ///       "ConstantRatio":null,
    ///       "NomPosition":[0.0,-0.2,1.18]
    ///    },
    ///    {
    ///       "Name":"Flush",
    ///       "FluidicSpeed":0.0,
    ///       "Directions":"Out",
    ///       "FluidicNodeType":null,
    ///       "ConstantRatio":null,
    ///       "NomPosition":[15.9,0.0,1.18]
    ///       }],
    ///       "FirmwareToken":["Syringe", "DX_flushing_waste"]
    ///  }
    /// </code>
    /// </example>
    public interface IPlunger : IFluidicsObject, IPropertySymbolLink, IDeviceSymbolLink, IFirmwareTokenLink
    {
        /// <summary>
        /// The inbound port of this syringe
        /// </summary>
        IPort InPort { get; }

        /// <summary>
        /// The outbound port of this syringe
        /// </summary>
        IPort OutPort { get; }
        /// <summary>
        /// The volume of the syringe
        /// </summary>
        double? ConstantVolume { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a port.
    /// </summary>
    /// <example>
    /// <code>
    /// IPort sourceInPort;
    /// //...
    /// </code>
    /// </example>
    public interface IPort
    {
        /// <summary>
        /// The object this port belongs to
        /// </summary>
        IFluidicsObject Owner { get; }

        /// <summary>
        /// The port's name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// A read-only string that externally identifies this instance
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// The direction, whether this port can recieve or emit a fluid stream
        /// </summary>
        /// <see cref="PortDirection"/>
        PortDirection Direction { get; }
    }

    /// <summary>
    /// This interface describes properties and methods of a device, that provides a "dynamic association"
    /// between a fluidic object and a device property.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all flow units of the fluidic description
    /// foreach(IFlowUnit flowUnit in fluidicDescription.FlowUnits)
    /// {
    ///     Console.WriteLine(flowUnit.PropertyName);
    /// }
    /// </code>
    /// </example>
    public interface IPropertySymbolLink : IDeviceSymbolLink
    {
        /// <summary>
        /// The odata schema id, the current value can be retrieved from
        /// </summary>
        string PropertyName { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a the device representation of a flow source.
    /// (e.g. a simle ic pump)
    /// </summary>
    public interface ISource : IFluidicsObject, IFirmwareTokenLink, IDeviceSymbolLink
    {
        /// <summary>
        /// The outbound port of this source
        /// </summary>
        IPort OutPort { get; }
    }

    /// <summary>
    /// A splitter is a splitting element that creates a flow
    /// from bypass to waste where the flow is reduced esspecially
    /// on low flow rates
    /// </summary>
    public interface ISplitter : IFluidicsObject
    {
        /// <summary>
        /// The inbound port of this splitter
        /// </summary>
        IPort InPort { get; }
    }

    /// <summary>
    /// This interface describes all commn properties and methods
    /// of a splitter port
    /// </summary>
    /// <example>
    /// <code>
    /// foreach(var unit in fluidicDescription.FlowUnits)
    /// {
    ///     foreach(var port in unit.Ports.Where(p => p is ISplitPort))
    ///     {
    ///         //...
    ///     }
    /// }
    /// </code>
    /// </example>
    public interface ISplitPort : IPort, IPropertySymbolLink, IDeviceSymbolLink
    {
        /// <summary>
        /// Indicates whether this port is the first in the pair, or the second.
        /// </summary>
        bool IsRemainingPart { get; }

        /// <summary>
        /// Represents the port output relative to the sampler valve of an IC system
        /// </summary>
        double? ConstantRatio { get; }
    }

    /// <summary>
    /// This interface describes all properties and methods
    /// of a tee.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all tees of the fluidic description
    /// foreach(ITee tee in fluidicDescription.Tees)
    /// {
    ///     //...
    /// }
    /// </code>
    /// </example>
    public interface ITee : IFluidicsObject
    {
        /// <summary>
        /// The first inbound port of this tee
        /// </summary>
        IPort InPort1 { get; }

        /// <summary>
        /// The second inbound port of this tee
        /// </summary>
        IPort InPort2 { get; }

        /// <summary>
        /// The only outbound port of this tee
        /// </summary>
        IPort OutPort { get; }
    }

    /// <summary>
    /// This interface describes proporties and methods of a device, that
    /// can be switched into different states at runtime.
    /// </summary>
    /// <example>
    /// <code>
    /// //Get all valves of the fluidic description
    /// foreach(IValve valve in fluidicDescription.Valves)
    /// {
    ///     // print out all valve states
    ///     foreach(string state in valve.States)
    ///     {
    ///         Console.WriteLine("Found State "+ state);
    ///     }
    ///     
    /// }
    /// </code>
    /// </example>
    public interface IValve : IFluidicsObject, IPropertySymbolLink, IDeviceSymbolLink, IFirmwareTokenLink
    {
        /// <summary>
        /// Represents all states this valve can be switched into
        /// </summary>
        /// <remarks>
        /// Not all states are available for all valves.
        /// Each <see cref="IValve">valve</see> component is different and therefore
        /// the reagent stream will behave different.
        /// </remarks>
        IEnumerable<string> States { get; }

        /// <summary>
        /// If a valve is switched into a different state,
        /// the reagent stream will behave different.
        /// A groove indicates a more direct connection between
        /// to ports. At a lower pressure, the fluid will
        /// take this path.
        /// </summary>
        /// <remarks>
        /// This indicates that the fluid may use a shorted connection
        ///  from one port to another (e.g. from C1 to C2) depending
        /// on the pressure.
        /// </remarks>
        Dictionary<string, List<IGroove>> Grooves { get; }
    }
}
