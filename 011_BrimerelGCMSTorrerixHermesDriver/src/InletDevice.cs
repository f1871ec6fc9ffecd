/*
 * Exposes one GC inlet, at the front or back location, as typed device properties, send handlers
 * and commands built on HermesDeviceBase. Each property reads and writes a base-class value under
 * a Prop_ string key, and its setter is protected, so only code in this class hierarchy changes
 * it. User writes reach the Send_ handlers. Each handler converts the number to a physical
 * quantity, sends it through Driver.GC for this inlet's location, and copies it into the property
 * only when the send succeeds. Instrument data arrives as a Param list in UpdateProperties, which
 * handles the column and leak-check kinds here and passes every other kind for this location to
 * the derived inlet's UpdateProperty. The constructor has to run first, because it fixes the
 * location that every handler and command uses.
 */
using System;
using System.Collections.Generic;
using Brimerel.GCMS.Torrerix.Driver;
using Mivotor.Torrerix.DDK;
using Brimerel.GCMS.Hermes.Inst.Params;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Sti;
using Brimerel.GCMS.Torrerix.Sti.GC;
using Brimerel.GCMS.Torrerix.Hermes.Driver.Properties;
using Brimerel.GCMS.Data.PhysicalQuantity;
using SharedFifo;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.ExtensionMethods;
using Brimerel.GCMS.Common;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
  /// <summary>
  /// Abstract base for inlet devices. Every property whose attribute has true as its second
  /// argument has a matching Send_ handler below, and no property with false has one. The false
  /// ones are therefore written only from code: the constructor, UpdateProperties, ClearProperties
  /// or a derived class.
  /// </summary>
  internal abstract class InletDevice : HermesDeviceBase
  {
    #region Properties

    /// <summary>
    /// Location property.
    /// </summary>
    public Brimerel.GCMS.GC.Location LocationInternal { get; private set; }

    /// <summary>
    /// Location property wrapper for 
    /// chromatography driver Location property.
    /// </summary>
    [IntProperty("HelpText_Inlet_Location", false, 0, 1, new string[] 
    { 
      "Location_Front", 
      "Location_Back" 
    })]
    public int? Location
    {
      // Read under Prop_Location. The constructor stores (int)LocationInternal here, and the
      // attribute's range of 0 to 1 lines up with its two names, Location_Front and Location_Back.
      get { return GetIntProperty(Prop_Location); }
      // Protected like the setter of every attribute-tagged property in this class. After
      // construction, only this hierarchy can rewrite the shown location.
      protected set { UpdateProperty(Prop_Location, value); }
    }

    /// <summary>
    /// InletType property.
    /// </summary>
    [StringProperty("HelpText_Inlet_InletType", false, 8)]
    public string InletType
    {
      // Holds the device name that the constructor copies from base.Name. ClearProperties leaves
      // it as it is.
      get { return GetStringProperty(Prop_InletType); }
      protected set { UpdateProperty(Prop_InletType, value); }
    }

    /// <summary>
    /// FirmwareVersion property wrapper for 
    /// ChromatographyDriver's ModuleFirmwareVersion.
    /// </summary>
    [StringProperty("HelpText_Inlet_FirmwareVersion", false, 8,
      AuditLevel = AuditLevel.AuditLevelCalibration)]
    public string FirmwareVersion
    {
      // ClearProperties resets it to an empty string rather than null. No other assignment in this
      // class writes it.
      get { return GetStringProperty(Prop_FirmwareVersion); }
      protected set { UpdateProperty(Prop_FirmwareVersion, value); }
    }

    /// <summary>
    /// SerialNumber property wrapper for 
    /// ChromatographyDriver's ModuleSerialNumber.
    /// </summary>
    [StringProperty("HelpText_Inlet_SerialNumber", false, 12,
      AuditLevel = AuditLevel.AuditLevelCalibration)]
    public string SerialNumber
    {
      // Handled like FirmwareVersion: ClearProperties empties it, and nothing else in this class
      // assigns it.
      get { return GetStringProperty(Prop_SerialNumber); }
      protected set { UpdateProperty(Prop_SerialNumber, value); }
    }

    /// <summary>
    /// Temperature property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_Temperature", false, 0, 400, 1,
      UnitResource = "Unit_Celsius")]
    public double? Temperature
    {
      // Reported temperature in the Unit_Celsius unit. No branch of UpdateProperties reads it, so
      // instrument values can only reach it through derived code, which is why Prop_Temperature is
      // protected.
      get { return GetDoubleProperty(Prop_Temperature); }
      protected set { UpdateProperty(Prop_Temperature, value); }
    }

    /// <summary>
    /// TemperatureCtrl property.
    /// </summary>
    [BoolProperty("HelpText_Inlet_TemperatureCtrl", true, "Bool_Off", "Bool_On",
      AuditLevel = AuditLevel.AuditLevelPerformance)]
    public bool? TemperatureCtrl
    {
      // Written only after Send_TemperatureCtrl sends InletMethod_TemperatureOn successfully, so a
      // failed send leaves the previous state displayed.
      get { return GetBoolProperty(Prop_TemperatureCtrl); }
      protected set { UpdateProperty(Prop_TemperatureCtrl, value); }
    }

    /// <summary>
    /// TemperatureSet property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_TemperatureSet", true, 0, 400, 1,
      UnitResource = "Unit_Celsius", AuditLevel = AuditLevel.AuditLevelPerformance)]
    public double? TemperatureSet
    {
      // Set point in degrees Celsius. Send_TemperatureSet wraps it with Temperature.FromCelsius
      // before sending, so 250 goes out as a 250 °C quantity and 250 is stored back here.
      get { return GetDoubleProperty(Prop_TemperatureSet); }
      protected set { UpdateProperty(Prop_TemperatureSet, value); }
    }

    /// <summary>
    /// Carrier_Mode property wrapper for CarrierMode parameter.
    /// </summary>
    [IntProperty("HelpText_Inlet_Carrier_Mode", true, 0, 2, new string[] 
    { 
      "CarrierMode_Unknown", 
      "CarrierMode_Flow", 
      "CarrierMode_Pressure" 
    })]
    public int? Carrier_Mode
    {
      // Attribute index for the three names listed. Send_Carrier_Mode accepts only values that
      // cast to CarrierModeStatus.Flow or CarrierModeStatus.Pressure.
      get { return GetIntProperty(Prop_Carrier_Mode); }
      protected set { UpdateProperty(Prop_Carrier_Mode, value); }
    }

    /// <summary>
    /// Carrier_Pressure property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_Carrier_Pressure", false, 0.01, 1000.0, 1)]
    public double? Carrier_Pressure
    {
      // Its attribute has no UnitResource. Instead, the constructor gives it pressure units
      // through Driver.SetPressurePropertyUnits, with MinCarrierPressure and 1000.0 as limits.
      get { return GetDoubleProperty(Prop_Carrier_Pressure); }
      protected set { UpdateProperty(Prop_Carrier_Pressure, value); }
    }

    /// <summary>
    /// Carrier_PressureCtrl property.
    /// </summary>
    [BoolProperty("HelpText_Inlet_Carrier_PressureCtrl", true, "Bool_Off", "Bool_On",
      AuditLevel = AuditLevel.AuditLevelPerformance)]
    public bool? Carrier_PressureCtrl
    {
      // Stored after a successful InletMethod_PressureOn send.
      get { return GetBoolProperty(Prop_Carrier_PressureCtrl); }
      protected set { UpdateProperty(Prop_Carrier_PressureCtrl, value); }
    }

    /// <summary>
    /// Carrier_PressureSet property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_Carrier_PressureSet", true, 0.01, 1000.0, 1, 
      AuditLevel = AuditLevel.AuditLevelPerformance)]
    public double? Carrier_PressureSet
    {
      // Kept in the user's pressure unit. Send_Carrier_PressureSet converts it with
      // Driver.FromUserPressure before sending, and the constructor sets its unit limits the same
      // way as Carrier_Pressure.
      get { return GetDoubleProperty(Prop_Carrier_PressureSet); }
      protected set { UpdateProperty(Prop_Carrier_PressureSet, value); }
    }

    /// <summary>
    /// Carrier_Flow property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_Carrier_Flow", false, 0.001, 100.0, 3,
      UnitResource = "Unit_MilPerMinute")]
    public double? Carrier_Flow
    {
      // Reported flow in the unit that VolumeFlow.FromMilPerMinute takes. No handler or branch in
      // this class writes it apart from ClearProperties.
      get { return GetDoubleProperty(Prop_Carrier_Flow); }
      protected set { UpdateProperty(Prop_Carrier_Flow, value); }
    }

    /// <summary>
    /// Carrier_FlowCtrl property.
    /// </summary>
    [BoolProperty("HelpText_Inlet_Carrier_FlowCtrl", true, "Bool_Off", "Bool_On",
      AuditLevel = AuditLevel.AuditLevelPerformance)]
    public bool? Carrier_FlowCtrl
    {
      // Stored after a successful InletMethod_ColumnFlowOn send.
      get { return GetBoolProperty(Prop_Carrier_FlowCtrl); }
      protected set { UpdateProperty(Prop_Carrier_FlowCtrl, value); }
    }

    /// <summary>
    /// Carrier_FlowSet property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_Carrier_FlowSet", true, 0.001, 100.0, 3,
      UnitResource = "Unit_MilPerMinute", AuditLevel = AuditLevel.AuditLevelPerformance)]
    public double? Carrier_FlowSet
    {
      // Send_Carrier_FlowSet sends VolumeFlow.FromMilPerMinute(value) and keeps the plain double
      // only when the send succeeds.
      get { return GetDoubleProperty(Prop_Carrier_FlowSet); }
      protected set { UpdateProperty(Prop_Carrier_FlowSet, value); }
    }

    /// <summary>
    /// SplitFlow property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_SplitFlow", false, 0, 1250, 1,
      UnitResource = "Unit_MilPerMinute")]
    public double? SplitFlow
    {
      // Reported split flow. Like Carrier_Flow, it has no sender and no branch in
      // UpdateProperties.
      get { return GetDoubleProperty(Prop_SplitFlow); }
      protected set { UpdateProperty(Prop_SplitFlow, value); }
    }

    /// <summary>
    /// SplitFlowCtrl property.
    /// </summary>
    [BoolProperty("HelpText_Inlet_SplitFlowCtrl", true, "Bool_Off", "Bool_On",
      AuditLevel = AuditLevel.AuditLevelPerformance)]
    public bool? SplitFlowCtrl
    {
      // Stored after a successful InletMethod_SplitFlowOn send.
      get { return GetBoolProperty(Prop_SplitFlowCtrl); }
      protected set { UpdateProperty(Prop_SplitFlowCtrl, value); }
    }

    /// <summary>
    /// SplitFlowSet property.
    /// </summary>
    [DoubleProperty("HelpText_Inlet_SplitFlowSet", true, 5, 12500, 1,
      UnitResource = "Unit_MilPerMinute", AuditLevel = AuditLevel.AuditLevelPerformance)]
    public double? SplitFlowSet
    {
      // Send_SplitFlowSet converts the number through VolumeFlow.FromMilPerMinute, the same way as
      // Carrier_FlowSet.
      get { return GetDoubleProperty(Prop_SplitFlowSet); }
      protected set { UpdateProperty(Prop_SplitFlowSet, value); }
    }

    /// <summary>
    /// Column_MeasuredID property.
    /// </summary>
    [DoubleProperty("HelpText_Column_MeasuredID", false, 0.050, 0.999, 3,
      UnitResource = "Unit_Millimeter", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_MeasuredID
    {
      // Set only by UpdateProperties, which turns a measured diameter of zero or less into null.
      // For example, 0.0 mm displays as empty, while 0.25 mm displays as 0.25.
      get { return GetDoubleProperty(Prop_Column_MeasuredID); }
      protected set { UpdateProperty(Prop_Column_MeasuredID, value); }
    }

    /// <summary>
    /// Column_NominalID property.
    /// </summary>
    [DoubleProperty("HelpText_Column_NominalID", true, 0.050, 0.999, 3,
      UnitResource = "Unit_Millimeter", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_NominalID
    {
      // Uses millimetres in both directions: Send_Column_NominalID builds
      // Length.FromMillimeters(value), and UpdateProperties reads Value.Millimeters.
      get { return GetDoubleProperty(Prop_Column_NominalID); }
      protected set { UpdateProperty(Prop_Column_NominalID, value); }
    }

    /// <summary>
    /// Column_Length property.
    /// </summary>
    [DoubleProperty("HelpText_Column_Length", true, 0.01, 200, 2,
      UnitResource = "Unit_Meter", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_Length
    {
      // Uses metres in both directions, through Length.FromMeters and Value.Meters.
      get { return GetDoubleProperty(Prop_Column_Length); }
      protected set { UpdateProperty(Prop_Column_Length, value); }
    }

    /// <summary>
    /// Column_FilmThickness property.
    /// </summary>
    [DoubleProperty("HelpText_Column_FilmThickness", true, 0, 20, 2,
      UnitResource = "Unit_Micrometer", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_FilmThickness
    {
      // Uses micrometres in both directions, through Length.FromMicrometers and Value.Micrometers.
      get { return GetDoubleProperty(Prop_Column_FilmThickness); }
      protected set { UpdateProperty(Prop_Column_FilmThickness, value); }
    }

    /// <summary>
    /// Column_PreColumnPresent property.
    /// </summary>
    [BoolProperty("HelpText_Column_PreColumnPresent", true, "Bool_No", "Bool_Yes",
      AuditLevel = AuditLevel.AuditLevelCalibration)]
    public bool? Column_PreColumnPresent
    {
      // A plain bool that is sent and read back unchanged through the Column_PreColumnPresent
      // param.
      get { return GetBoolProperty(Prop_Column_PreColumnPresent); }
      protected set { UpdateProperty(Prop_Column_PreColumnPresent, value); }
    }

    /// <summary>
    /// Column_PreColumnNominalID property.
    /// </summary>
    [DoubleProperty("HelpText_Column_PreColumnNominalID", true, 0.050, 0.999, 3,
      UnitResource = "Unit_Millimeter", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_PreColumnNominalID
    {
      // Same millimetre round trip as Column_NominalID, using its own Column_PreColumnNominalID
      // param.
      get { return GetDoubleProperty(Prop_Column_PreColumnNominalID); }
      protected set { UpdateProperty(Prop_Column_PreColumnNominalID, value); }
    }

    /// <summary>
    /// Column_PreColumnLength property.
    /// </summary>
    [DoubleProperty("HelpText_Column_PreColumnLength", true, 0.01, 200, 2,
      UnitResource = "Unit_Meter", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_PreColumnLength
    {
      // Same metre round trip as Column_Length, using Column_PreColumnLength.
      get { return GetDoubleProperty(Prop_Column_PreColumnLength); }
      protected set { UpdateProperty(Prop_Column_PreColumnLength, value); }
    }

    /// <summary>
    /// Column_PostColumnPresent property.
    /// </summary>
    [BoolProperty("HelpText_Column_PostColumnPresent", true, "Bool_No", "Bool_Yes",
      AuditLevel = AuditLevel.AuditLevelCalibration)]
    public bool? Column_PostColumnPresent
    {
      // A bool round trip, mirroring Column_PreColumnPresent for the post-column.
      get { return GetBoolProperty(Prop_Column_PostColumnPresent); }
      protected set { UpdateProperty(Prop_Column_PostColumnPresent, value); }
    }

    /// <summary>
    /// Column_PostColumnNominalID property.
    /// </summary>
    [DoubleProperty("HelpText_Column_PostColumnNominalID", true, 0.050, 0.999, 3,
      UnitResource = "Unit_Millimeter", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_PostColumnNominalID
    {
      // Millimetres both ways, through Column_PostColumnNominalID.
      get { return GetDoubleProperty(Prop_Column_PostColumnNominalID); }
      protected set { UpdateProperty(Prop_Column_PostColumnNominalID, value); }
    }

    /// <summary>
    /// Column_PostColumnLength property.
    /// </summary>
    [DoubleProperty("HelpText_Column_PostColumnLength", true, 0.01, 200, 2,
      UnitResource = "Unit_Meter", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? Column_PostColumnLength
    {
      // Metres both ways, through Column_PostColumnLength.
      get { return GetDoubleProperty(Prop_Column_PostColumnLength); }
      protected set { UpdateProperty(Prop_Column_PostColumnLength, value); }
    }

    /// <summary>
    /// Column_Status property.
    /// </summary>
    [IntProperty("HelpText_Column_Status", false, 0, 13, new string [] 
    { 
      "ColumnStatus_Idle",
      "ColumnStatus_ColumnEvalRunning",
      "ColumnStatus_EnteredFlowTooLow",
      "ColumnStatus_EnteredFlowTooHigh", 
      "ColumnStatus_ColumnEvalAborted", 
      "ColumnStatus_CannotStart", 
      "ColumnStatus_PressureNotReached", 
      "ColumnStatus_ColumnEvalTimeout",
      "ColumnStatus_WaitMeasuredFlow",
      "ColumnStatus_LeakCheckRunning",
      "ColumnStatus_LeakCheckWaiting",
      "ColumnStatus_LeakDetected",
      "ColumnStatus_LeakCheckAborted",
      "ColumnStatus_Success",
    },
      AuditLevel = AuditLevel.AuditLevelCalibration)]
    public int? Column_Status
    {
      // Set only by UpdateProperties, from the Column_ColumnEvalLeakCheckStatus value cast to int.
      // The attribute lists fourteen names for 0 through 13, and these cover states of both column
      // evaluation and leak checking, which the commands below start and stop.
      get { return GetIntProperty(Prop_Column_Status); }
      protected set { UpdateProperty(Prop_Column_Status, value); }
    }

    #region Leak Check properties

    /// <summary>
    /// LeakCheck_PressureSet property.
    /// </summary>
    [DoubleProperty("HelpText_LeakCheck_PressureSet", true, 5.0, 1000.0, 1, 
      AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? LeakCheck_PressureSet
    {
      // Its limits equal MinLeakCheckPressure and MaxLeakCheckPressure, which the constructor
      // passes to Driver.SetPressurePropertyUnits. The value leaves through FromUserPressure and
      // returns through ToUserPressure.
      get { return GetDoubleProperty(Prop_LeakCheck_PressureSet); }
      protected set { UpdateProperty(Prop_LeakCheck_PressureSet, value); }
    }

    /// <summary>
    /// LeakCheck_AllowedPressureDrop property.
    /// </summary>
    [DoubleProperty("HelpText_LeakCheck_AllowedPressureDrop", true, 0.0, 1000.0, 1, 
      AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? LeakCheck_AllowedPressureDrop
    {
      // The range of 0 to 1000 matches MinLeakCheckPressureDrop and MaxLeakCheckPressureDrop, and
      // the value uses the same user-pressure conversion in both directions.
      get { return GetDoubleProperty(Prop_LeakCheck_AllowedPressureDrop); }
      protected set { UpdateProperty(Prop_LeakCheck_AllowedPressureDrop, value); }
    }

    /// <summary>
    /// LeakCheck_Timeout property.
    /// </summary>
    [DoubleProperty("HelpText_LeakCheck_Timeout", true, 1, 10, 1,
      UnitResource = "Unit_Minutes", AuditLevel = AuditLevel.AuditLevelCalibration)]
    public double? LeakCheck_Timeout
    {
      // A double count of minutes. For example, 2.5 goes out as TimeSpan.FromMinutes(2.5), which
      // is 2 min 30 s, and comes back through TotalMinutes as 2.5.
      get { return GetDoubleProperty(Prop_LeakCheck_Timeout); }
      protected set { UpdateProperty(Prop_LeakCheck_Timeout, value); }
    }


    #endregion Leak Check properties

    #endregion Properties

    #region Device inits

    /// <summary>
    /// The base constructor runs first with HermesDeviceType.Inlet. After that, this body fixes the
    /// location, sets pressure units and the two identity properties, and adds the column
    /// parameters to GCParams.
    /// </summary>
    public InletDevice( string name, IDDK ddk, HermesDriver driver,
      Brimerel.GCMS.GC.Location location )
      : base( name, ddk, driver, HermesDeviceType.Inlet )
    {
      // Has to come before the Location assignment below, which casts this value to int.
      LocationInternal = location;

      // Driver sets the units of the four pressure properties instead of an attribute
      // UnitResource. Each maximum passed here equals its attribute's maximum of 1000.
      IDoubleProperty property = GetProperty<IDoubleProperty>( Prop_Carrier_Pressure );
      Driver.SetPressurePropertyUnits( property, MinCarrierPressure, 1000.0 );

      property = GetProperty<IDoubleProperty>( Prop_Carrier_PressureSet );
      Driver.SetPressurePropertyUnits( property, MinCarrierPressure, 1000.0 );

      // Uses 5 and 1000, the same range the LeakCheck_PressureSet attribute declares.
      property = GetProperty<IDoubleProperty>( Prop_LeakCheck_PressureSet );
      Driver.SetPressurePropertyUnits( property, MinLeakCheckPressure, MaxLeakCheckPressure );

      property = GetProperty<IDoubleProperty>( Prop_LeakCheck_AllowedPressureDrop );
      Driver.SetPressurePropertyUnits( property, MinLeakCheckPressureDrop, 
        MaxLeakCheckPressureDrop );

      // InletType mirrors the name given to the base device.
      InletType = base.Name;
      // Enum value cast to int, which must fall within the attribute's range of 0 to 1.
      Location = (int)LocationInternal;

      // Adds one param of each column and leak-check kind, all bound to this location. These are
      // the same types that UpdateProperties matches, with Column_ColumnEvalLeakCheckStatus
      // feeding Column_Status.
      GCParams.Add( new Column_MeasuredID( location ) );
      GCParams.Add( new Column_NominalID( location ) );
      GCParams.Add( new Column_Length( location ) );
      GCParams.Add( new Column_FilmThickness( location ) );
      GCParams.Add( new Column_PreColumnPresent( location ) );
      GCParams.Add( new Column_PreColumnNominalID( location ) );
      GCParams.Add( new Column_PreColumnLength( location ) );
      GCParams.Add( new Column_PostColumnPresent( location ) );
      GCParams.Add( new Column_PostColumnNominalID( location ) );
      GCParams.Add( new Column_PostColumnLength( location ) );
      GCParams.Add( new Column_ColumnEvalLeakCheckStatus( location ) );
      GCParams.Add( new Column_LeakCheckPressureSet( location ) );
      GCParams.Add( new Column_LeakCheckAllowedPressureDrop( location ) );
      GCParams.Add( new Column_LeakCheckTimeout( location ) );
    }

    #endregion Device inits

    #region Constants

    /// <summary>
    /// Leak-check limits for SetPressurePropertyUnits. They repeat the ranges written in the
    /// LeakCheck attributes, so a change here should also be made there.
    /// </summary>
    private const double MinLeakCheckPressure = 5;
    private const double MaxLeakCheckPressure = 1000;
    private const double MinLeakCheckPressureDrop = 0;
    private const double MaxLeakCheckPressureDrop = 1000;

    /// <summary>
    /// Property keys. Each string selects the base-class value that its property reads and writes,
    /// and each SendProperty attribute below uses the same literal to route writes to its handler.
    /// </summary>
    private const string Prop_Location = "Location";
    private const string Prop_InletType = "InletType";
      
    /// <summary>
    /// Protected, unlike the other keys, so derived inlets can read and write the temperature
    /// values, which no branch here handles.
    /// </summary>
    protected const string Prop_Temperature = "Temperature";
    protected const string Prop_TemperatureCtrl = "TemperatureCtrl";
    protected const string Prop_TemperatureSet = "TemperatureSet";

    /// <summary>
    /// Carrier keys. Only Carrier_Mode, PressureCtrl, PressureSet, FlowCtrl and FlowSet have
    /// senders; Carrier_Pressure and Carrier_Flow are reported values only.
    /// </summary>
    private const string Prop_Carrier_Mode = "Carrier_Mode";
    private const string Prop_Carrier_Pressure = "Carrier_Pressure";
    private const string Prop_Carrier_PressureCtrl = "Carrier_PressureCtrl";
    private const string Prop_Carrier_PressureSet = "Carrier_PressureSet";
    private const string Prop_Carrier_Flow = "Carrier_Flow";
    private const string Prop_Carrier_FlowCtrl = "Carrier_FlowCtrl";
    private const string Prop_Carrier_FlowSet = "Carrier_FlowSet";

    private const string Prop_SplitFlow = "SplitFlow";
    private const string Prop_SplitFlowCtrl = "SplitFlowCtrl";
    private const string Prop_SplitFlowSet = "SplitFlowSet";

    /// <summary>
    /// Column and leak-check keys. Apart from Column_MeasuredID and Column_Status, each has both a
    /// sender and a branch in UpdateProperties.
    /// </summary>
    private const string Prop_Column_NominalID = "Column_NominalID";
    private const string Prop_Column_MeasuredID = "Column_MeasuredID";
    private const string Prop_Column_Length = "Column_Length";
    private const string Prop_Column_FilmThickness = "Column_FilmThickness";
    private const string Prop_Column_PreColumnPresent = "Column_PreColumnPresent";
    private const string Prop_Column_PreColumnNominalID = "Column_PreColumnNominalID";
    private const string Prop_Column_PreColumnLength = "Column_PreColumnLength";
    private const string Prop_Column_PostColumnPresent = "Column_PostColumnPresent";
    private const string Prop_Column_PostColumnNominalID = "Column_PostColumnNominalID";
    private const string Prop_Column_PostColumnLength = "Column_PostColumnLength";
    private const string Prop_LeakCheck_PressureSet = "LeakCheck_PressureSet";
    private const string Prop_LeakCheck_AllowedPressureDrop = "LeakCheck_AllowedPressureDrop";
    private const string Prop_LeakCheck_Timeout = "LeakCheck_Timeout";
    private const string Prop_Column_Status = "Column_Status";

    #endregion Constants

    #region Methods to implement

    /// <summary>
    /// Receives each param from UpdateProperties that belongs to this location, has a value and
    /// matches none of the column or leak-check types checked there. Temperature, Carrier_Pressure,
    /// Carrier_Flow, SplitFlow and their set points have no branch in UpdateProperties, so
    /// instrument values for them can only arrive through this hook or other derived code.
    /// </summary>
    protected abstract void UpdateProperty( Param param );

    #endregion Methods to implement

    #region Property senders

    /// <summary>
    /// TemperatureCtrl Recopy Handler.
    /// </summary>
    /// <param name="value"> New state </param>
    [SendProperty( "TemperatureCtrl" )]
    public void Send_TemperatureCtrl( bool value )
    {
      // Every Send_ handler follows the same steps. It builds the param for LocationInternal, sets
      // its value, and sends it. If the send returns false, it audits Error_SendProperty with the
      // property key and returns before the property is touched.
      InletMethod_TemperatureOn p = new InletMethod_TemperatureOn( LocationInternal );
      p.Value = value;

      // On failure, TemperatureCtrl keeps its last stored value, so the display does not show a
      // state whose send failed.
      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_TemperatureCtrl ) );
        return;
      }

      // Stores the requested value rather than one read back from the GC. A later instrument
      // update may replace it.
      TemperatureCtrl = value;
    }

    /// <summary>
    /// TemperatureSet Recopy Handler.
    /// </summary>
    /// <param name="value"> New value </param>
    [SendProperty( "TemperatureSet" )]
    public void Send_TemperatureSet( double value )
    {
      InletMethod_TemperatureSet p = new InletMethod_TemperatureSet( LocationInternal );
      // The user enters degrees Celsius, and the param carries a Temperature quantity.
      p.Value = Brimerel.GCMS.Data.PhysicalQuantity.Temperature.FromCelsius( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_TemperatureSet ) );
        return;
      }

      TemperatureSet = value;
    }
    
    /// <summary>
    /// Carrier_Mode Recopy Handler.
    /// </summary>
    /// <param name="value"> New state </param>
    [SendProperty( "Carrier_Mode" )]
    public void Send_Carrier_Mode( int value )
    {
      // Turns the property's int into the CarrierMode that the GC param takes. Only two of the
      // three listed states can be sent.
      CarrierMode mode;

      switch( (CarrierModeStatus)value )
      {
        case CarrierModeStatus.Flow:
          mode = CarrierMode.Flow;
          break;

        case CarrierModeStatus.Pressure:
          mode = CarrierMode.Pressure;
          break;

        // Any value that is not the Flow or Pressure member is audited as invalid, using its
        // ToStringMsg text. Nothing is sent and Carrier_Mode stays unchanged.
        default:
          Device.AuditMessage( AuditLevel.AuditLevelError,
            string.Format( Resources.Error_PropertyValueInvalid, Prop_Carrier_Mode,
            ( (CarrierModeStatus)value ).ToStringMsg() ) );
          return;
      }

      InletMethod_CarrierMode p = new InletMethod_CarrierMode( LocationInternal );
      p.Value = mode;

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_SendProperty, Prop_Carrier_Mode ) );
        return;
      }

      // Stores the original int, not the CarrierMode, so the property keeps its own attribute
      // numbering.
      Carrier_Mode = value;
    }

    /// <summary>
    /// Carrier_PressureCtrl Recopy Handler.
    /// </summary>
    /// <param name="value"> New state </param>
    [SendProperty( "Carrier_PressureCtrl" )]
    public void Send_Carrier_PressureCtrl( bool value )
    {
      InletMethod_PressureOn p = new InletMethod_PressureOn( LocationInternal );
      p.Value = value;

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Carrier_PressureCtrl ) );
        return;
      }

      Carrier_PressureCtrl = value;
    }

    /// <summary>
    /// Carrier_PressureSet Recopy Handler.
    /// </summary>
    /// <param name="value"> New value </param>
    [SendProperty( "Carrier_PressureSet" )]
    public void Send_Carrier_PressureSet( double value )
    {
      InletMethod_PressureSet p = new InletMethod_PressureSet( LocationInternal );
      // FromUserPressure converts the number typed in the user's pressure unit into the quantity
      // the param carries. UpdateProperties uses ToUserPressure for the reverse on leak-check
      // values.
      p.Value = Driver.FromUserPressure( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Carrier_PressureSet ) );
        return;
      }

      // Kept in the user's unit, the same number that the user entered.
      Carrier_PressureSet = value;
    }

    /// <summary>
    /// Carrier_FlowCtrl Recopy Handler.
    /// </summary>
    /// <param name="value"> New state </param>
    [SendProperty( "Carrier_FlowCtrl" )]
    public void Send_Carrier_FlowCtrl( bool value )
    {
      // Same send-then-store pattern as Send_Carrier_PressureCtrl, but using
      // InletMethod_ColumnFlowOn.
      InletMethod_ColumnFlowOn p = new InletMethod_ColumnFlowOn( LocationInternal );
      p.Value = value;

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_SendProperty, Prop_Carrier_FlowCtrl ) );
        return;
      }

      Carrier_FlowCtrl = value;
    }

    /// <summary>
    /// Carrier_FlowSet Recopy Handler.
    /// </summary>
    /// <param name="value"> New value </param>
    [SendProperty( "Carrier_FlowSet" )]
    public void Send_Carrier_FlowSet( double value )
    {
      InletMethod_ColumnFlowSet p = new InletMethod_ColumnFlowSet( LocationInternal );
      // For example, 1.2 becomes VolumeFlow.FromMilPerMinute(1.2), and 1.2 is stored after a
      // successful send.
      p.Value = VolumeFlow.FromMilPerMinute( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_SendProperty, Prop_Carrier_FlowSet ) );
        return;
      }

      Carrier_FlowSet = value;
    }

    /// <summary>
    /// SplitFlowCtrl Recopy Handler.
    /// </summary>
    /// <param name="value"> New state </param>
    [SendProperty( "SplitFlowCtrl" )]
    public void Send_SplitFlowCtrl( bool value )
    {
      InletMethod_SplitFlowOn p = new InletMethod_SplitFlowOn( LocationInternal );
      // The bool is passed through unchanged.
      p.Value = value;

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_SendProperty, Prop_SplitFlowCtrl ) );
        return;
      }

      SplitFlowCtrl = value;
    }

    /// <summary>
    /// SplitFlowSet Recopy Handler.
    /// </summary>
    /// <param name="value"> New value </param>
    [SendProperty( "SplitFlowSet" )]
    public void Send_SplitFlowSet( double value )
    {
      InletMethod_SplitFlowSet p = new InletMethod_SplitFlowSet( LocationInternal );
      // Same unit conversion as Send_Carrier_FlowSet. For example, 50 becomes
      // FromMilPerMinute(50).
      p.Value = VolumeFlow.FromMilPerMinute( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_SendProperty, Prop_SplitFlowSet ) );
        return;
      }

      SplitFlowSet = value;
    }

    /// <summary>
    /// Nominal ID in millimetres. For example, 0.25 becomes Length.FromMillimeters(0.25).
    /// Column_MeasuredID has no sender, because it is only reported.
    /// </summary>
    [SendProperty( "Column_NominalID" )]
    public void Send_Column_NominalID( double value )
    {
      Column_NominalID p = new Column_NominalID( LocationInternal );
      p.Value = Length.FromMillimeters( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_NominalID ) );
        return;
      }

      Column_NominalID = value;
    }

    /// <summary>
    /// Column length in metres. For example, 30 becomes Length.FromMeters(30).
    /// </summary>
    [SendProperty( "Column_Length" )]
    public void Send_Column_Length( double value )
    {
      Column_Length p = new Column_Length( LocationInternal );
      p.Value = Length.FromMeters( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_Length ) );
        return;
      }

      Column_Length = value;
    }

    /// <summary>
    /// Film thickness in micrometres. For example, 0.25 becomes Length.FromMicrometers(0.25).
    /// </summary>
    [SendProperty( "Column_FilmThickness" )]
    public void Send_Column_FilmThickness( double value )
    {
      Column_FilmThickness p = new Column_FilmThickness( LocationInternal );
      p.Value = Length.FromMicrometers( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_FilmThickness ) );
        return;
      }

      Column_FilmThickness = value;
    }

    /// <summary>
    /// Flags whether a pre-column is fitted. The bool is sent unchanged.
    /// </summary>
    [SendProperty( "Column_PreColumnPresent" )]
    public void Send_Column_PreColumnPresent( bool value )
    {
      Column_PreColumnPresent p = new Column_PreColumnPresent( LocationInternal );
      p.Value = value;

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_PreColumnPresent ) );
        return;
      }

      Column_PreColumnPresent = value;
    }

    /// <summary>
    /// Pre-column ID, converted from millimetres like the main column's nominal ID.
    /// </summary>
    [SendProperty( "Column_PreColumnNominalID" )]
    public void Send_Column_PreColumnNominalID( double value )
    {
      Column_PreColumnNominalID p = new Column_PreColumnNominalID( LocationInternal );
      p.Value = Length.FromMillimeters( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_PreColumnNominalID ) );
        return;
      }

      Column_PreColumnNominalID = value;
    }

    /// <summary>
    /// Pre-column length in metres, converted with Length.FromMeters.
    /// </summary>
    [SendProperty( "Column_PreColumnLength" )]
    public void Send_Column_PreColumnLength( double value )
    {
      Column_PreColumnLength p = new Column_PreColumnLength( LocationInternal );
      p.Value = Length.FromMeters( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_PreColumnLength ) );
        return;
      }

      Column_PreColumnLength = value;
    }

    /// <summary>
    /// Post-column flag, sent unchanged in the same way as the pre-column flag.
    /// </summary>
    [SendProperty( "Column_PostColumnPresent" )]
    public void Send_Column_PostColumnPresent( bool value )
    {
      Column_PostColumnPresent p = new Column_PostColumnPresent( LocationInternal );
      p.Value = value;

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_PostColumnPresent ) );
        return;
      }

      Column_PostColumnPresent = value;
    }

    /// <summary>
    /// Post-column ID in millimetres.
    /// </summary>
    [SendProperty( "Column_PostColumnNominalID" )]
    public void Send_Column_PostColumnNominalID( double value )
    {
      Column_PostColumnNominalID p = new Column_PostColumnNominalID( LocationInternal );
      p.Value = Length.FromMillimeters( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_PostColumnNominalID ) );
        return;
      }

      Column_PostColumnNominalID = value;
    }

    /// <summary>
    /// Post-column length in metres.
    /// </summary>
    [SendProperty( "Column_PostColumnLength" )]
    public void Send_Column_PostColumnLength( double value )
    {
      Column_PostColumnLength p = new Column_PostColumnLength( LocationInternal );
      p.Value = Length.FromMeters( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_Column_PostColumnLength ) );
        return;
      }

      Column_PostColumnLength = value;
    }

    /// <summary>
    /// LeakCheck_PressureSet Recopy Handler.
    /// </summary>
    /// <param name="value"> New value </param>
    [SendProperty( "LeakCheck_PressureSet" )]
    public void Send_LeakCheck_PressureSet( double value )
    {
      Column_LeakCheckPressureSet p = new Column_LeakCheckPressureSet( LocationInternal );
      // Converted through the user's pressure unit, like the carrier pressure set point.
      p.Value = Driver.FromUserPressure( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_SendProperty, Prop_LeakCheck_PressureSet ) );
        return;
      }

      LeakCheck_PressureSet = value;
    }

    /// <summary>
    /// LeakCheck_AllowedPressureDrop Recopy Handler.
    /// </summary>
    /// <param name="value"> New value </param>
    [SendProperty( "LeakCheck_AllowedPressureDrop" )]
    public void Send_LeakCheck_AllowedPressureDrop( double value )
    {
      Column_LeakCheckAllowedPressureDrop p = 
        new Column_LeakCheckAllowedPressureDrop( LocationInternal );
      // The allowed drop uses the same user-pressure conversion as the leak-check set point.
      p.Value = Driver.FromUserPressure( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_SendProperty, Prop_LeakCheck_AllowedPressureDrop ) );
        return;
      }

      LeakCheck_AllowedPressureDrop = value;
    }

    /// <summary>
    /// LeakCheck_Timeout Recopy Handler.
    /// </summary>
    /// <param name="value"> New value </param>
    [SendProperty( "LeakCheck_Timeout" )]
    public void Send_LeakCheck_Timeout( double value )
    {
      Column_LeakCheckTimeout p = new Column_LeakCheckTimeout( LocationInternal );

      // TimeSpan.FromMinutes accepts fractions, so the attribute's range of 1 to 10 covers 60 s to
      // 600 s.
      p.Value = TimeSpan.FromMinutes( value );

      if( !Driver.GC.SendParams( p ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_SendProperty, Prop_LeakCheck_Timeout ) );
        return;
      }

      LeakCheck_Timeout = value;
    }

    #endregion Property senders

    #region Commands

    /// <summary>
    /// Asks the GC to start column evaluation at this inlet's location. The bool result is the only
    /// check made here, and the run's states appear among Column_Status's names.
    /// </summary>
    [Command( "HelpText_Command_StartColumnEval", AuditLevel = AuditLevel.AuditLevelCalibration )]
    public void StartColumnEval()
    {
      // A false return is audited with Error_CommandFail and the command name. None of the four
      // commands changes a property in either case.
      if( !Driver.GC.StartColumnEvaluation( LocationInternal ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_CommandFail, "StartColumnEval" ) );
        return;
      }
    }

    /// <summary>
    /// Stops a column evaluation at the same location, with the same failure audit.
    /// </summary>
    [Command( "HelpText_Command_StopColumnEval", AuditLevel = AuditLevel.AuditLevelCalibration )]
    public void StopColumnEval()
    {
      if( !Driver.GC.StopColumnEvaluation( LocationInternal ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError, 
          string.Format( Resources.Error_CommandFail, "StopColumnEval" ) );
        return;
      }
    }

    /// <summary>
    /// Starts a leak check that uses the LeakCheck_ values already sent. Progress names such as
    /// LeakCheckRunning and LeakDetected belong to Column_Status.
    /// </summary>
    [Command( "HelpText_Command_StartLeakCheck", AuditLevel = AuditLevel.AuditLevelCalibration )]
    public void StartLeakCheck()
    {
      if( !Driver.GC.StartLeakCheck( LocationInternal ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_CommandFail, "StartLeakCheck" ) );
        return;
      }
    }

    /// <summary>
    /// Stops the leak check at this location. A failed call is audited and nothing else happens.
    /// </summary>
    [Command( "HelpText_Command_StopLeakCheck", AuditLevel = AuditLevel.AuditLevelCalibration )]
    public void StopLeakCheck()
    {
      if( !Driver.GC.StopLeakCheck( LocationInternal ) )
      {
        Device.AuditMessage( AuditLevel.AuditLevelError,
          string.Format( Resources.Error_CommandFail, "StopLeakCheck" ) );
        return;
      }
    }

    #endregion Commands

    #region Parameter management

    /// <summary>
    /// Clears all  properties.
    /// </summary>
    public override void ClearProperties()
    {
      // Strings are reset to empty and nullable values to null, so nothing stale stays on display.
      // Location and InletType, which the constructor sets, are kept.
      FirmwareVersion = string.Empty;
      SerialNumber = string.Empty;
      Temperature = null;
      TemperatureCtrl = null;
      TemperatureSet = null;
      Carrier_Pressure = null;
      Carrier_PressureCtrl = null;
      Carrier_PressureSet = null;
      Carrier_Flow = null;
      Carrier_FlowCtrl = null;
      Carrier_FlowSet = null;
      SplitFlow = null;
      SplitFlowCtrl = null;
      SplitFlowSet = null;
      Column_MeasuredID = null;
      Column_NominalID = null;
      Column_Length = null;
      Column_FilmThickness = null;
      Column_PreColumnPresent = null;
      Column_PreColumnNominalID = null;
      Column_PreColumnLength = null;
      Column_PostColumnPresent = null;
      Column_PostColumnNominalID = null;
      Column_PostColumnLength = null;
      Column_Status = null;
      LeakCheck_PressureSet = null;
      LeakCheck_AllowedPressureDrop = null;
      LeakCheck_Timeout = null;
    }

    /// <summary>
    /// Walks the list once. Each param for this location that has a value is tested against the
    /// column and leak-check types in turn. The first match sets its property, and continue skips
    /// the remaining checks. A param that matches nothing goes to UpdateProperty. An empty list
    /// changes nothing.
    /// </summary>
    public override void UpdateProperties( IList<Param> list )
    {
      foreach( var param in list )
      {
        // Params for the other inlet and params without a value are skipped. A missing value
        // therefore never clears a property here; only ClearProperties does that.
        if( param.Location == LocationInternal &&
            param.HasValue )
        {
          if( param is Column_MeasuredID )
          {
            double nominalId = ( param as Column_MeasuredID ).Value.Millimeters;

            // The cast to double? lets the conditional combine a double with null. A measured
            // value of zero or less shows as empty.
            Column_MeasuredID = ( nominalId > 0 ) ? (double?)nominalId : null;

            continue;
          }

          if( param is Column_NominalID )
          {
            // Unlike the measured ID, the nominal ID is stored even when it is zero.
            Column_NominalID = ( param as Column_NominalID ).Value.Millimeters;

            continue;
          }

          if( param is Column_Length )
          {
            Column_Length = ( param as Column_Length ).Value.Meters;

            continue;
          }

          if( param is Column_FilmThickness )
          {
            Column_FilmThickness = ( param as Column_FilmThickness ).Value.Micrometers;

            continue;
          }

          if( param is Column_PreColumnPresent )
          {
            Column_PreColumnPresent = ( param as Column_PreColumnPresent ).Value;

            continue;
          }

          if( param is Column_PreColumnNominalID )
          {
            Column_PreColumnNominalID = ( param as Column_PreColumnNominalID ).Value.Millimeters;

            continue;
          }

          if( param is Column_PreColumnLength )
          {
            Column_PreColumnLength = ( param as Column_PreColumnLength ).Value.Meters;

            continue;
          }

          if( param is Column_PostColumnPresent )
          {
            Column_PostColumnPresent = ( param as Column_PostColumnPresent ).Value;

            continue;
          }

          if( param is Column_PostColumnNominalID )
          {
            Column_PostColumnNominalID = ( param as Column_PostColumnNominalID ).Value.Millimeters;

            continue;
          }

          if( param is Column_PostColumnLength )
          {
            Column_PostColumnLength = ( param as Column_PostColumnLength ).Value.Meters;

            continue;
          }

          if( param is Column_ColumnEvalLeakCheckStatus )
          {
            // The status enum is cast to int and stored as it is, so its numbering has to match
            // the fourteen names on Column_Status.
            Column_Status = (int)( param as Column_ColumnEvalLeakCheckStatus ).Value;

            continue;
          }

          if( param is Column_LeakCheckPressureSet )
          {
            // ToUserPressure takes the whole param and returns the number in the user's pressure
            // unit. It is the reverse of FromUserPressure in Send_LeakCheck_PressureSet.
            LeakCheck_PressureSet = Driver.ToUserPressure( param as Column_LeakCheckPressureSet );
            continue;
          }

          if( param is Column_LeakCheckAllowedPressureDrop )
          {
            // Same conversion as LeakCheck_PressureSet, applied to the allowed drop.
            LeakCheck_AllowedPressureDrop = Driver.ToUserPressure( 
              param as Column_LeakCheckAllowedPressureDrop );
            continue;
          }

          if( param is Column_LeakCheckTimeout )
          {
            // TotalMinutes keeps fractions. For example, a 90 s timeout shows as 1.5.
            LeakCheck_Timeout = ( param as Column_LeakCheckTimeout ).Value.TotalMinutes;
            continue;
          }

          // Reached only when no branch above matched, so the derived inlet handles the remaining
          // kinds for this location.
          UpdateProperty( param );
        }
      }
    }

    #endregion Parameter management
  }
}
