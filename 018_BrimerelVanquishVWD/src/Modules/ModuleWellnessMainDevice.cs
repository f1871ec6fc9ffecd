/*
 * Builds a wellness sub-device under the main DDK device. It holds properties and commands for
 * operating hours, service and qualification intervals, UV and VIS lamp timers and counters,
 * exposure times, and filter and grating movement counts. Init creates everything and binds most
 * properties to firmware symbols through AttachSymbolToPropertyQueue, which adds them to
 * m_ParameterQueue. OnStatusChange passes each incoming package to every queued property, parses
 * TimerLimits packages into the lamp warning and limit properties, and then forwards the package
 * to child modules. User writes and commands pass privilege checks before packages are sent over
 * m_CommLink, and the BatchPreflightBegin methods compare stored dates with today and audit
 * warnings. Init must run first, because it creates both queues and the DDK objects the other
 * members use.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using System.Globalization;

using Mivotor.Torrerix;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.Symbols.Extensions;

using Brimerel.Vanquish.Utils;
using CmHelpers;


namespace Brimerel.Vanquish.VWD.Modules {
   /// <summary>
   /// Implements IVanquish_Module for the wellness data. Connect, Disconnect, OnStatusChange and
   /// OnRevoked iterate the queues without a null check, so they must not be called before Init has
   /// created the queues.
   /// </summary>
   internal class ModuleWellnessMainDevice : IVanquish_Module {
      private const bool ReadOnly = true;
      /// <summary>
      /// Passed as the ignoreErrorPackages argument of AttachSymbolToPropertyQueue. Properties
      /// bound with it get IgnoreErrorPackages set to true.
      /// </summary>
      private const bool DoNotParseErrorReplies = true;

      //-----------------------------------------------------------------------------
      private const string _SYM_OPERATING_HOURS = "OperatingHours";
      /// <summary>
      /// The two timer symbols read the same "&lt;T&gt;Timer.System" package, at field indices 0
      /// and 1.
      /// </summary>
      private const string _SYM_POWER_ON_TIME = "PowerOnTime";
      //-----------------------------------------------------------------------------
      IVWDDriverInfo m_DriverInfo;
      /// <summary>
      /// Link used to send every command package, and handed to InitSymbol so each bound property
      /// can exchange data through it.
      /// </summary>
      IVanquish_CommunicationLink m_CommLink;
      /// <summary>
      /// Created in Init as "&lt;main device name&gt;_Wellness". It owns all properties, structs
      /// and commands of this class, and most audit messages here are written to it.
      /// </summary>
      IDevice m_DDKMainWellnessDevice;
      /// <summary>
      /// Owner passed to Init. It becomes the owner of the wellness device.
      /// </summary>
      IDevice m_owner;
      /// <summary>
      /// Child modules. Connect, Disconnect, OnStatusChange, OnRevoked and ChildModules forward to
      /// or yield each entry, and Connect, Disconnect, OnStatusChange and OnRevoked skip null
      /// entries.
      /// </summary>
      Queue<IVanquish_Module> m_ModuleQueue;
      /// <summary>
      /// Every firmware-bound property, in the order Init enqueued it. OnStatusChange offers each
      /// package to all of them, and GetListFWPropertiesMappedToVanquishProperties reads their
      /// symbol names from here.
      /// </summary>
      Queue<IVanquish_Property> m_ParameterQueue;

      /// <summary>
      /// Hour-based system timers. The first uses one decimal, the second two.
      /// </summary>
      VwdPropertyDouble m_prop_OperatingHours, m_prop_PowerOnTime;

      /// <summary>
      /// Qualification data. Date and operator are read-only, while interval, warning and grace are
      /// writable day counts with 0 shown as "None".
      /// </summary>
      VwdPropertyString m_prop_LastQualificationDate;
      VwdPropertyString m_prop_LastQualificationOperator;
      VwdPropertyInt m_prop_QualificationInterval;
      VwdPropertyInt m_prop_QualificationWarningPeriod;
      VwdPropertyInt m_prop_QualificationGracePeriod;
      /// <summary>
      /// Sends "ExceptionLog.Clear". Its result is audited by ExceptionLogClearCallback.
      /// </summary>
      ICommand m_cmd_ExceptionLogClear;
      /// <summary>
      /// Sends "Qualification.Done" with the encoded user name, but only for users allowed to
      /// approve qualification.
      /// </summary>
      ICommand m_cmd_QualificationDone;

      /// <summary>
      /// Service data. It has no grace period, so BatchPreflightBegin_ServiceInterval only tells
      /// apart past-due and warning.
      /// </summary>
      VwdPropertyString m_prop_LastServiceDate;
      VwdPropertyInt m_prop_ServiceInterval;
      VwdPropertyInt m_prop_ServiceWarningPeriod;
      /// <summary>
      /// Sends "Service.Done" with no privilege check.
      /// </summary>
      ICommand m_cmd_ServiceDone;

      /// <summary>
      /// Optics operation time in seconds. It is bound to the whole "&lt;T&gt;Optics.Timer" package
      /// (index -1).
      /// </summary>
      VwdPropertyDouble m_prop_OpticsTimer;      
      VwdPropertyInt m_prop_UVLampChangesOfModule;
      VwdPropertyInt m_prop_UVLampChangesOfLamp;
      VwdPropertyString m_prop_LastUVLampChangeDate;
      /// <summary>
      /// Internal members are readable by other types in the assembly. Here: UV lamp time of the
      /// previous lamp, read from index 3 of "&lt;T&gt;UVLamp.LampChange".
      /// </summary>
      internal VwdPropertyDouble m_prop_PreviousUVLampOperationTime;
      /// <summary>
      /// Current UV lamp operation time in seconds. It is the default property of the
      /// UVLampOperationTime struct.
      /// </summary>
      internal VwdPropertyDouble m_prop_UVLampOperationTime;
      VwdPropertyDouble m_prop_UVLampOnTime;
      /// <summary>
      /// UV warning threshold in seconds, with 0 meaning "Off". It is not in m_ParameterQueue and
      /// is set only by the TimerLimits parsers, its response handler and the initial Update(0.0).
      /// </summary>
      internal VwdPropertyDouble m_prop_UVLampOperationTimeWarning;
      /// <summary>
      /// UV hard limit in seconds, with 0 meaning "Off". It is kept up to date the same way as the
      /// warning.
      /// </summary>
      internal VwdPropertyDouble m_prop_UVLampOperationTimeLimit;
      VwdPropertyInt m_prop_UVLampIgnitions;
      /// <summary>
      /// Current ignition trial number, range 1 to 5.
      /// </summary>
      VwdPropertyInt m_prop_UVLampIgnitionCurrentTrials;
      VwdPropertyInt m_prop_UVLampIgnitionFailures;

      /// <summary>
      /// VIS lamp counterparts of the UV fields above, built with the same layout of symbols and
      /// indices.
      /// </summary>
      VwdPropertyString m_prop_LastVISLampChangeDate;
      VwdPropertyInt m_prop_VISLamp_LampChangesOfModule;
      VwdPropertyInt m_prop_VISLamp_LampChangesOfLamp;
      /// <summary>
      /// Internal: current VIS lamp operation time, the default property of the
      /// VISLampOperationTime struct.
      /// </summary>
      internal VwdPropertyDouble m_prop_VISLampOperationTime;
      VwdPropertyDouble m_prop_VISLampOnTime;
      /// <summary>
      /// VIS warning and limit thresholds. They are kept out of m_ParameterQueue and updated by the
      /// TimerLimits parsers, like their UV twins.
      /// </summary>
      internal VwdPropertyDouble m_prop_VISLampOperationTimeWarning;
      internal VwdPropertyDouble m_prop_VISLampOperationTimeLimit;
      VwdPropertyInt m_prop_VISLampIgnitions;
      VwdPropertyInt m_prop_VISLampIgnitionCurrentTrials;
      VwdPropertyInt m_prop_VISLampIgnitionFailures;
      VwdPropertyDouble m_prop_PreviousVISLampOperationTime;

      /// <summary>
      /// Totals read from index 1 of the "VISLamp.Status" and "UVLamp.Status" packages, next to the
      /// ignition failures at index 0.
      /// </summary>
      VwdPropertyInt m_prop_VIS_TotalError;
      VwdPropertyInt m_prop_UV_TotalError;

      /// <summary>
      /// Exposure times in seconds, each bound to a whole timer package and hidden from the symbol
      /// table when the matching lamp is not configured.
      /// </summary>
      VwdPropertyDouble m_prop_OpticsUVExposureTime;
      VwdPropertyDouble m_prop_OpticsVISExposureTime;
      VwdPropertyDouble m_prop_CellUVExposureTime;
      VwdPropertyDouble m_prop_CellVISExposureTime;

      /// <summary>
      /// Movement counters for the shutter and grating. Each pair shares one package: the MS value
      /// is at index 0 and the PR value at index 1.
      /// </summary>
      VwdPropertyDouble m_prop_Optics_MSF;
      VwdPropertyDouble m_prop_Optics_PRF;
      VwdPropertyDouble m_prop_Optics_MSG;
      VwdPropertyDouble m_prop_Optics_PRG;

      //-----------------------------------------------------------------------------
      #region General Methods
      private IDDK DDK  {
         get {
            // Returns null when m_DriverInfo is null, which happens when Init received a
            // driverInfo that does not implement IVWDDriverInfo. In that case the first DDK call
            // in Init throws NullReferenceException.
            return (m_DriverInfo == null) ? null : m_DriverInfo.DDK;
         }
      }
      //------------------------------------------------------------------------
      private IDevice MainDDKDevice {
         get {
            // Null under the same condition as DDK. Init reads its Name to build the wellness
            // device name, and DDKDevice returns this device.
            return (m_DriverInfo == null) ? null : m_DriverInfo.DDKMainDevice;
         }
      }
      //------------------------------------------------------------------------
      public void Init(IDriverInfo driverInfo, IVanquish_CommunicationLink commLink, IDevice owner) {
         // The "as" cast yields null for a driverInfo of another type, and every later
         // m_DriverInfo use in Init depends on it.
         m_DriverInfo = driverInfo as IVWDDriverInfo;
         m_CommLink = commLink;
         m_owner = owner;
         // New empty queues on each call, so a second Init drops whatever an earlier call had
         // queued.
         m_ModuleQueue = new Queue<IVanquish_Module>();
         m_ParameterQueue = new Queue<IVanquish_Property>();

         // Supplies the localized unit names for hour, day, second and count units used below.
         CmHelpers.UnitConversion unitConversion = new CmHelpers.UnitConversion();
         
         ITypeDouble typeTimeScaled = DDK.CreateDouble(0.0, 3650.0, 0);
         typeTimeScaled.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmDay); 

         // Name example: a main device named "VWD" gives a wellness device named "VWD_Wellness".
         m_DDKMainWellnessDevice = DDK.CreateDevice(MainDDKDevice.Name + "_Wellness", Properties.Resources.HID_MainWellnessDevice);
         m_DDKMainWellnessDevice.SetOwner(owner);
         // eCommunications is the audit level used for most objects created here. The hidden
         // counters below use eDescription instead.
         m_DDKMainWellnessDevice.AuditLevel = AuditLevel.eCommunications;

         //-----------------------------------------------------------------------------
         // OperatingHours/PowerOnTime
         m_prop_OperatingHours = new VwdPropertyDouble(m_DriverInfo.DDK, m_DDKMainWellnessDevice, _SYM_OPERATING_HOURS, Properties.Resources.HID_OperatingHours, AuditLevel.eCommunications, 0.0, 1000000.0, 1, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmHour));
         // VwdPropertyDouble is checked for null here, before InitSymbol is called on it.
         if (m_prop_OperatingHours != null) {
            // Binds to index 0 of "<T>Timer.System" as read-only, with minimum 0.0 and factor
            // 3600.0. The seconds-based lamp timers below pass the same 3600 factor.
            m_prop_OperatingHours.InitSymbol(commLink, "<T>Timer.System", 0, ReadOnly, 0.0, 3600.0);
            // Enqueued directly, not through AttachSymbolToPropertyQueue. IgnoreErrorPackages and
            // ExcludeFromSymbolTable therefore keep whatever value VwdPropertyDouble gives them.
            m_ParameterQueue.Enqueue(m_prop_OperatingHours);

            // Tells predictive-performance consumers to show this value as elapsed hours.
            // PowerOnTime below uses elapsed days while keeping the hour unit.
            AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(m_prop_OperatingHours.Property, EIntervalFormat.eElapsedHours);
         }
         m_prop_PowerOnTime = new VwdPropertyDouble(m_DriverInfo.DDK, m_DDKMainWellnessDevice, _SYM_POWER_ON_TIME, Properties.Resources.HID_PowerOnTime, AuditLevel.eCommunications, 0.0, 1000000.0, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmHour));
         if (m_prop_PowerOnTime != null) {
            // Same package as OperatingHours, second field.
            m_prop_PowerOnTime.InitSymbol(commLink, "<T>Timer.System", 1, ReadOnly, 0.0, 3600.0);
            m_ParameterQueue.Enqueue(m_prop_PowerOnTime);

            AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(m_prop_PowerOnTime.Property, EIntervalFormat.eElapsedDays);
         }




         #region DDK

         m_cmd_ExceptionLogClear = m_DDKMainWellnessDevice.CreateCommand("ExceptionLogClear", Properties.Resources.HID_ExceptionLogClear);
         // The command is wired only when CreateCommand returned an object. The handler sends the
         // clear package and reports the result through ExceptionLogClearCallback.
         if (m_cmd_ExceptionLogClear != null) {
            m_cmd_ExceptionLogClear.AuditLevel = AuditLevel.eCommunications;
            m_cmd_ExceptionLogClear.OnCommand += OnExceptionLogClear;
         }
         //------------------------------------------------------------------------
         m_cmd_ServiceDone = m_DDKMainWellnessDevice.CreateCommand("ServiceDone", Properties.Resources.hidServiceDone);
         // OnCommand sends "Service.Done". The preflight handler only audits a reset notice, at
         // eModification level.
         m_cmd_ServiceDone.AuditLevel = AuditLevel.eCommunications;
         m_cmd_ServiceDone.OnCommand += On_ServiceDone;
         m_cmd_ServiceDone.OnPreflightCommand += OnPreflight_ServiceDone;

         // Struct that groups last service date, interval and warning period. Its default get
         // property is set to the date at the end of this block.
         IStruct ServiceInfo = m_DDKMainWellnessDevice.CreateStruct("Service", Properties.Resources.info_service);
         ServiceInfo.AuditLevel = AuditLevel.eCommunications;

         // Day range 0 to 3650. Naming 0 "None" lets users turn the service check off, and
         // BatchPreflightBegin_ServiceInterval returns early on 0.
         ITypeInt ServiceInterval = DDK.CreateInt(0, 3650);
         ServiceInterval.AddNamedValue("None", 0);
         ServiceInterval.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmDay);

         ITypeInt ServiceWarningPeriod = DDK.CreateInt(0, 3650);
         ServiceWarningPeriod.AddNamedValue("None", 0);
         ServiceWarningPeriod.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmDay);

         // Date strings are limited to 25 characters.
         ITypeString dInstrumentStatusLogRecord = (ITypeString)DDK.CreateString(25);

         (m_prop_OperatingHours.Property as IAttributeDefinition).AddSmall(unchecked((short)0x0132), '\u0003');

         // Standard property for the last service date on the Service struct.
         IStringProperty p = ServiceInfo.CreateStandardProperty(StandardPropertyID.eInfoIQDate, dInstrumentStatusLogRecord);
         p.AuditLevel = AuditLevel.eCommunications;
         (p as IAttributeDefinition).AddSmall(unchecked((short)0x0131), '\u0001'); 
         m_prop_LastServiceDate = new VwdPropertyString(p);
         // Read-only binding to index 0 of "<T>Service". Error packages are not ignored and the
         // date stays in the symbol table.
         AttachSymbolToPropertyQueue(m_prop_LastServiceDate,"<T>Service",0, ReadOnly, false, false);
         // Writable interval. The preflight handler audits an error for users without the
         // performance-limit privilege.
         IIntProperty pInfoServiceInterval = ServiceInfo.CreateStandardProperty(StandardPropertyID.eInfoIQInterval, ServiceInterval);
         pInfoServiceInterval.AuditLevel = AuditLevel.eCommunications;
         pInfoServiceInterval.OnPreflightSetProperty += OnPreflightChangePerformanceLimit;
         (pInfoServiceInterval as IAttributeDefinition).AddSmall(unchecked((short)0x0132), '\u0002');
   
         m_prop_ServiceInterval = new VwdPropertyInt(pInfoServiceInterval); 
         // Registers 0 for replacement by an asterisk. The response parsers use the same 0 for a
         // "*" field coming back.
         m_prop_ServiceInterval.ReplaceValueByAsterix(0);
         // The write reply is parsed by OnResponseServiceInterval, which expects six fields and
         // takes field 4.
         m_prop_ServiceInterval.ValueResponseHandler += new VanquishCommandCallback(OnResponseServiceInterval);
         // Writable (isReadOnly false) binding at index 4 of "Service", the same field
         // OnResponseServiceInterval reads back.
         AttachSymbolToPropertyQueue(m_prop_ServiceInterval, "Service", 4, false);
         // ValueToUpdate throws when the user lacks MayChangePerformanceLimit, and the exception
         // goes to whatever raised the event.
         m_prop_ServiceInterval.ValueToUpdate += OnCheckChangePerformanceLimitPrivileges;

         // Warning period in days, bound writable at index 5 of "Service". It has no response
         // handler of its own.
         IIntProperty p2 = ServiceInfo.CreateStandardProperty(StandardPropertyID.eInfoIQIntervalWarning, ServiceWarningPeriod);
         p2.AuditLevel = AuditLevel.eCommunications;
         p2.OnPreflightSetProperty += OnPreflightChangePerformanceLimit;
         (p2 as IAttributeDefinition).AddSmall(unchecked((short)0x0132), '\0'); 
         m_prop_ServiceWarningPeriod = new VwdPropertyInt(p2);
         AttachSymbolToPropertyQueue(m_prop_ServiceWarningPeriod, "Service", 5, false);
         m_prop_ServiceWarningPeriod.ValueToUpdate += OnCheckChangePerformanceLimitPrivileges;

         // Reading the Service struct itself returns the last service date.
         ServiceInfo.DefaultGetProperty = m_prop_LastServiceDate.Property;

         //----------------------------------------------------------------------------

         m_cmd_QualificationDone = m_DDKMainWellnessDevice.CreateCommand("QualificationDone", Properties.Resources.hidQualificationDone);
         // OnCommand checks MayApproveQualification before sending. The preflight handler audits
         // either a reset notice or a privilege error.
         m_cmd_QualificationDone.AuditLevel = AuditLevel.eCommunications;
         m_cmd_QualificationDone.OnCommand += OnQualificationDone;
         m_cmd_QualificationDone.OnPreflightCommand += OnPreflightQualificationDone;

         // Qualification struct: date, operator, interval, warning period and grace period.
         IStruct QualificationInfo = m_DDKMainWellnessDevice.CreateStruct("Qualification", Properties.Resources.info_qual);
         QualificationInfo.AuditLevel = AuditLevel.eCommunications;

         // Operator names are limited to 31 characters.
         ITypeString QualifiedOperator = (ITypeString)DDK.CreateString(31);

         // Qualification interval in days, 0 to 3650, with 0 named "None".
         // BatchPreflightBegin_QualificationInterval skips all checks for 0.
         ITypeInt InstIQDate = DDK.CreateInt(0, 3650);
         InstIQDate.AddNamedValue("None", 0);
         InstIQDate.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmDay);

         // Grace period in days after the due date. Past due date plus grace, batches are audited
         // as expired.
         ITypeInt InstIQGracePeriod = DDK.CreateInt(0, 3650);
         InstIQGracePeriod.AddNamedValue("None", 0);
         InstIQGracePeriod.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmDay);

         // Warning period in days before the due date.
         ITypeInt InstIQWarningPeriod = DDK.CreateInt(0, 3650);
         InstIQWarningPeriod.AddNamedValue("None", 0);
         InstIQWarningPeriod.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmDay);
         
         ITypeString dInstrumentDate = (ITypeString)DDK.CreateString(25);

         // Standard property for the last qualification date.
         IStringProperty pdt = QualificationInfo.CreateStandardProperty(StandardPropertyID.eInfoIQDate, dInstrumentDate);
         pdt.AuditLevel = AuditLevel.eCommunications;
         (pdt as IAttributeDefinition).AddSmall(unchecked((short)0x0131), '\u0001');
         m_prop_LastQualificationDate = new VwdPropertyString(pdt);               
         // Read-only binding at index 0 of "<T>Qualification". An empty value makes
         // BatchPreflightBegin_QualificationInterval return early.
         AttachSymbolToPropertyQueue(m_prop_LastQualificationDate, "<T>Qualification", 0, ReadOnly, false, false);
         // Operator of the last qualification, read-only at index 2 of "Qualification".
         IStringProperty pqo = QualificationInfo.CreateStandardProperty(StandardPropertyID.eInfoIQOperator, QualifiedOperator);
         pqo.AuditLevel = AuditLevel.eCommunications;
         m_prop_LastQualificationOperator = new VwdPropertyString(pqo);
         AttachSymbolToPropertyQueue(m_prop_LastQualificationOperator,"Qualification", 2, ReadOnly, false, false);
         // OnResponseLastQualificationOperator splits the reply on commas, takes field 2 and trims
         // and UTF-7-unescapes it. The reply must therefore have at least three fields.
         m_prop_LastQualificationOperator.ValueResponseHandler += new VanquishCommandCallback(OnResponseLastQualificationOperator);
         IIntProperty p2a = QualificationInfo.CreateStandardProperty(StandardPropertyID.eInfoIQInterval, InstIQDate);
         p2a.AuditLevel = AuditLevel.eCommunications;
         // Writes to the qualification settings are checked against
         // MayChangeQualificationInterval, not the performance-limit privilege.
         p2a.OnPreflightSetProperty += OnPreflight_ChangeQualificationInterval;
         (p2a as IAttributeDefinition).AddSmall(unchecked((short)0x0132), '\u0002');
         m_prop_QualificationInterval = new VwdPropertyInt(p2a);
         m_prop_QualificationInterval.ReplaceValueByAsterix(0);
         // The reply must have exactly seven comma-separated fields, or a FormatException is
         // thrown. Field 4 becomes the interval, and "*" maps to 0 ("None").
         m_prop_QualificationInterval.ValueResponseHandler += new VanquishCommandCallback(OnResponseQualificationInterval);
         // Writable binding at index 4 of "Qualification", the field the response handler reads.
         AttachSymbolToPropertyQueue(m_prop_QualificationInterval, "Qualification", 4, false);
         // ValueToUpdate throws for users without MayChangeQualificationInterval.
         m_prop_QualificationInterval.ValueToUpdate += OnCheckChangeQualificationIntervalPrivileges;
         IIntProperty p2b = QualificationInfo.CreateStandardProperty(StandardPropertyID.eInfoIQIntervalWarning, InstIQWarningPeriod);
         p2b.AuditLevel = AuditLevel.eCommunications;
         p2b.OnPreflightSetProperty += OnPreflight_ChangeQualificationInterval;
         (p2b as IAttributeDefinition).AddSmall(unchecked((short)0x0132), '\0');
         // Warning period, bound writable at index 5 of "Qualification". It has no response
         // handler.
         m_prop_QualificationWarningPeriod = new VwdPropertyInt(p2b);

         AttachSymbolToPropertyQueue(m_prop_QualificationWarningPeriod, "Qualification", 5, false);
         m_prop_QualificationWarningPeriod.ValueToUpdate += OnCheckChangeQualificationIntervalPrivileges;
         IIntProperty p2c = QualificationInfo.CreateStandardProperty(StandardPropertyID.eInfoIQIntervalGrace, InstIQGracePeriod);
         p2c.AuditLevel = AuditLevel.eCommunications;
         p2c.OnPreflightSetProperty += OnPreflight_ChangeQualificationInterval;
         (p2c as IAttributeDefinition).AddSmall(unchecked((short)0x0132), '\0'); 
         // Grace period, bound writable at index 6 of "Qualification".
         m_prop_QualificationGracePeriod = new VwdPropertyInt(p2c);
         AttachSymbolToPropertyQueue(m_prop_QualificationGracePeriod, "Qualification", 6, false);
         m_prop_QualificationGracePeriod.ValueToUpdate += OnCheckChangeQualificationIntervalPrivileges;
         // Reading the Qualification struct itself returns the last qualification date.
         QualificationInfo.DefaultGetProperty = m_prop_LastQualificationDate.Property;
         #endregion
         #region OpticsTimer
         //-----------------------------------------------------------------------------
         // OpticsOperationTime (hidden in UI)
         m_prop_OpticsTimer = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "OpticsOperationTime", Properties.Resources.hidOpticsOperationTime, AuditLevel.eDescription, 0.0, 1000000, 0, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Index -1 selects the whole-package InitSymbol overload. Factor 3600, errors not
         // ignored, and hidden from the symbol table when no VIS lamp is configured.
         AttachSymbolToPropertyQueue(m_prop_OpticsTimer, "<T>Optics.Timer", -1, ReadOnly, !m_DriverInfo.Cfg.IsVISLampConfigured(), 3600, false);
        #endregion
        #region UVLamp
         //------------------------------------------------------------------------
         // UVLampChangesOfModule (hidden in UI)
         m_prop_UVLampChangesOfModule = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "CountUVLampChangeOfModule", Properties.Resources.hidCountUVLampChangeOfModule, AuditLevel.eDescription, 0, int.MaxValue);
         // UV entries are hidden from the symbol table when the configuration has no UV lamp. They
         // are still bound and queued, so packages still update them.
         AttachSymbolToPropertyQueue(m_prop_UVLampChangesOfModule, "UVLamp.LampChange", 0, ReadOnly, !m_DriverInfo.Cfg.IsUVLampConfigured());
         //------------------------------------------------------------------------
         // UVLampChangesOfLamp (hidden in UI)
         m_prop_UVLampChangesOfLamp = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "CountUVLampChangeOfLamp", Properties.Resources.hidCountUVLampChangeOfLamp, AuditLevel.eDescription, 0, 65535);
         // Index 1 of "UVLamp.LampChange", range 0 to 65535, factor 1. Error replies for this
         // package are ignored.
         AttachSymbolToPropertyQueue(m_prop_UVLampChangesOfLamp, "UVLamp.LampChange", 1, ReadOnly,!m_DriverInfo.Cfg.IsUVLampConfigured(), 1, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // UVLampChangeDate (hidden in UI)
         m_prop_LastUVLampChangeDate = new VwdPropertyString(DDK, m_DDKMainWellnessDevice, "LastUVLampChangeDate", Properties.Resources.hidLastUVLampChangeDate, AuditLevel.eCommunications, 25);
         // String at index 2 of the same change package. No factor argument, since the string
         // overload has none.
         AttachSymbolToPropertyQueue(m_prop_LastUVLampChangeDate, "<T>UVLamp.LampChange", 2, ReadOnly,!m_DriverInfo.Cfg.IsUVLampConfigured(), DoNotParseErrorReplies);

         //------------------------------------------------------------------------
         // PreviousUVLampOperationTime (hidden in UI)
         m_prop_PreviousUVLampOperationTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "PreviousUVLampOperationTime", Properties.Resources.hidPreviousUVLampOperationTime, AuditLevel.eCommunications, 0.0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Seconds value at index 3 with factor 3600, the same factor the other time symbols use.
         AttachSymbolToPropertyQueue(m_prop_PreviousUVLampOperationTime, "<T>UVLamp.LampChange", 3, ReadOnly, !m_DriverInfo.Cfg.IsUVLampConfigured(), 3600, DoNotParseErrorReplies);

         //------------------------------------------------------------------------
         IStruct UVLampOperationTimeInfo = m_DDKMainWellnessDevice.CreateStruct("UVLampOperationTime", Properties.Resources.hidUVLampOperationTime);
         // The struct groups the UV value, warning and limit. Hiding the struct when no UV lamp is
         // configured hides all three together.
         UVLampOperationTimeInfo.AuditLevel = AuditLevel.eCommunications;
         UVLampOperationTimeInfo.ExcludeFromSymbolTable = !m_DriverInfo.Cfg.IsUVLampConfigured();
         UVLampOperationTimeInfo.HelpText = Properties.Resources.hidUVLampOperationTime;
         (UVLampOperationTimeInfo as IAttributeDefinition).AddSmall(unchecked((short)0x0130), '\0');

         // The operation time keeps two decimals. Warning and limit use whole seconds, which
         // matches the handlers truncating to int before sending.
         ITypeDouble dUVLampOperationTimeRange = DDK.CreateDouble(0.0, 40000.0, 2);
         dUVLampOperationTimeRange.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond);
         ITypeDouble dUVLampOperationTimeWarningRange = DDK.CreateDouble(0.0, 40000.0, 0);
         // "Off" names 0. The write handlers turn 0 into "*" in the package, and the parsers turn
         // "*" back into 0.
         dUVLampOperationTimeWarningRange.AddNamedValue("Off", 0.0);
         dUVLampOperationTimeWarningRange.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond);
         ITypeDouble dUVLampOperationTimeLimitRange = DDK.CreateDouble(0.0, 40000.0, 0);
         dUVLampOperationTimeLimitRange.AddNamedValue("Off", 0.0);
         dUVLampOperationTimeLimitRange.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond);

         // Lamp operation time, a standard property of the struct.
         IDoubleProperty p3 = UVLampOperationTimeInfo.CreateStandardProperty(StandardPropertyID.eInfoLampOperationTimeValue, dUVLampOperationTimeRange);
         p3.AuditLevel = AuditLevel.eCommunications;
         m_prop_UVLampOperationTime = new VwdPropertyDouble(p3);
         // Bound at index 0 of "<T>UVLamp.Timer" with factor 3600. It is passed false for
         // exclusion because the struct above already controls visibility.
         AttachSymbolToPropertyQueue(m_prop_UVLampOperationTime, "<T>UVLamp.Timer", 0, ReadOnly, false, 3600, false);
         m_prop_UVLampOperationTime.Property.HelpText = Properties.Resources.hidUVLampOperationTimeValue;

         // LampOperationTimeWarning (not shown in UI)
         IDoubleProperty p4 = UVLampOperationTimeInfo.CreateStandardProperty(StandardPropertyID.eInfoLampOperationTimeWarning, dUVLampOperationTimeWarningRange);
         p4.AuditLevel = AuditLevel.eCommunications;
         // OnSetProperty sends the new warning to the firmware only for users with
         // MayChangePerformanceLimit, and otherwise audits an error.
         p4.OnSetProperty += OnUvLampOperationTimeWarning;
         p4.OnPreflightSetProperty += OnPreflightChangePerformanceLimit;
         m_prop_UVLampOperationTimeWarning = new VwdPropertyDouble(p4);
         // Handles the reply to this property's own request by parsing parameter 0 with ParseTime.
         m_prop_UVLampOperationTimeWarning.ValueResponseHandler += new VanquishCommandCallback(OnResponseUvLampOperationTimeWarning);
         m_prop_UVLampOperationTimeWarning.Property.HelpText = Properties.Resources.hidLampOperationTimeWarning_OverwriteStandard;

         // LampOperationTimeLimit (not shown in UI)
         IDoubleProperty p6 = UVLampOperationTimeInfo.CreateStandardProperty(StandardPropertyID.eInfoLampOperationTimeLimit, dUVLampOperationTimeLimitRange);
         p6.AuditLevel = AuditLevel.eCommunications;
         // Limit writes go through OnUvLampOperationTimeLimit, which addresses field 1 of
         // "UVLamp.TimerLimits".
         p6.OnSetProperty += OnUvLampOperationTimeLimit;
         p6.OnPreflightSetProperty += OnPreflightChangePerformanceLimit;
         m_prop_UVLampOperationTimeLimit = new VwdPropertyDouble(p6);
         // Parses parameter 1 of the reply, the limit position in the TimerLimits layout.
         m_prop_UVLampOperationTimeLimit.ValueResponseHandler += new VanquishCommandCallback(OnResponseUvLampOperationTimeLimit);
         m_prop_UVLampOperationTimeLimit.Property.HelpText = Properties.Resources.hidLampOperationTimeLimit_OverwriteStandard;

         // Reading the struct itself returns the operation time.
         UVLampOperationTimeInfo.DefaultGetProperty = p3;

         // Starts warning and limit at 0 ("Off") until a TimerLimits package reports real values.
         m_prop_UVLampOperationTimeWarning.Property.Update(0.0);
         m_prop_UVLampOperationTimeLimit.Property.Update(0.0);

         //------------------------------------------------------------------------
         // UVLampOnTime (hidden in UI)
         ITypeDouble ItypeTimeNs2 = DDK.CreateDouble(0, 1000000.0, 2);

         ItypeTimeNs2.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond);
         // UV lamp on-time in seconds, two decimals.
         m_prop_UVLampOnTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "UVLampOnTime", Properties.Resources.hidUvLampOnTime, AuditLevel.eCommunications, 0.0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Index 1 of "<T>UVLamp.Timer", next to the operation time at index 0. Error replies are
         // ignored.
         AttachSymbolToPropertyQueue(m_prop_UVLampOnTime, "<T>UVLamp.Timer", 1, ReadOnly, !m_DriverInfo.Cfg.IsUVLampConfigured(), 3600, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // UVLampIgnitions (hidden in UI)
         m_prop_UVLampIgnitions = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "UVLampIgnitions", Properties.Resources.hidUvLampIgnitions, AuditLevel.eCommunications, 0, int.MaxValue);
         // Index 0 of "UVLamp.Ignition" with defaults: factor 1, errors not ignored.
         AttachSymbolToPropertyQueue(m_prop_UVLampIgnitions, "UVLamp.Ignition", 0, ReadOnly,!m_DriverInfo.Cfg.IsUVLampConfigured());
         //------------------------------------------------------------------------
         // UVLampIgnitionCurrentTrials (hidden in UI)
         m_prop_UVLampIgnitionCurrentTrials = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "UVLampIgnitionCurrentTrials", Properties.Resources.hidUvLampIgnitionCurrentTrials, AuditLevel.eDescription, 1, 5);
         // Index 1 of the same ignition package, range 1 to 5, error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_UVLampIgnitionCurrentTrials, "UVLamp.Ignition", 1, ReadOnly,!m_DriverInfo.Cfg.IsUVLampConfigured(), 1, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // UVLampIgnitionFailures (hidden in UI)
         m_prop_UVLampIgnitionFailures = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "UVLampIgnitionFailures", Properties.Resources.hidUvLampIgnitionFailures, AuditLevel.eDescription, 0, 1000000);
         // Index 0 of "UVLamp.Status". UV_TotalError reads index 1 of the same package.
         AttachSymbolToPropertyQueue(m_prop_UVLampIgnitionFailures, "UVLamp.Status", 0, ReadOnly,!m_DriverInfo.Cfg.IsUVLampConfigured());
         #endregion

         #region VIS
         //------------------------------------------------------------------------
         // VISLampChangesOfModule (hidden in UI)
         m_prop_VISLamp_LampChangesOfModule = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "CountVISLampChangeOfModule", Properties.Resources.hidCountVISLampChangeOfModule, AuditLevel.eDescription, 0, int.MaxValue);
         // VIS entries mirror the UV block. They are hidden from the symbol table when no VIS lamp
         // is configured.
         AttachSymbolToPropertyQueue(m_prop_VISLamp_LampChangesOfModule, "VISLamp.LampChange", 0, ReadOnly, !m_DriverInfo.Cfg.IsVISLampConfigured());
         //------------------------------------------------------------------------
         // LampChangesOfLamp (hidden in UI)
         m_prop_VISLamp_LampChangesOfLamp = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "CountVISLampChangeOfLamp", Properties.Resources.hidCountVISLampChangeOfLamp, AuditLevel.eDescription, 0, 65535);
         // Index 1 of "VISLamp.LampChange", 0 to 65535, error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_VISLamp_LampChangesOfLamp, "VISLamp.LampChange", 1, ReadOnly,!m_DriverInfo.Cfg.IsVISLampConfigured(), 1, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // VISLampChangeDate (hidden in UI)
         m_prop_LastVISLampChangeDate = new VwdPropertyString(DDK, m_DDKMainWellnessDevice, "LastVISLampChangeDate", Properties.Resources.hidLastVISLampChangeDate, AuditLevel.eCommunications, 25);
         // Index 2 of "<T>VISLamp.LampChange", as a string of at most 25 characters.
         AttachSymbolToPropertyQueue(m_prop_LastVISLampChangeDate, "<T>VISLamp.LampChange", 2, ReadOnly, !m_DriverInfo.Cfg.IsVISLampConfigured(), DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // PreviousVISLampOperationTime (hidden in UI)
         m_prop_PreviousVISLampOperationTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "PreviousVISLampOperationTime", Properties.Resources.hidPreviousVISLampOperationTime, AuditLevel.eCommunications, 0.0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Index 3 with factor 3600, error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_PreviousVISLampOperationTime, "<T>VISLamp.LampChange", 3, ReadOnly, !m_DriverInfo.Cfg.IsVISLampConfigured(), 3600, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         IStruct VISLampOperationTimeInfo = m_DDKMainWellnessDevice.CreateStruct("VISLampOperationTime", Properties.Resources.hidVISLampOperationTime);
         VISLampOperationTimeInfo.AuditLevel = AuditLevel.eCommunications;
         // Hides the VIS value, warning and limit together when no VIS lamp is configured.
         VISLampOperationTimeInfo.ExcludeFromSymbolTable = !m_DriverInfo.Cfg.IsVISLampConfigured();
         (VISLampOperationTimeInfo as IAttributeDefinition).AddSmall(unchecked((short)0x0130), '\0');

         // Same ranges as the UV struct: 0 to 40000 s, two decimals for the value and whole
         // seconds for warning and limit.
         var dVISLampOperationTimeRange = DDK.CreateDouble(0.0, 40000, 2);
         dVISLampOperationTimeRange.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond);
         ITypeDouble dVISLampOperationTimeWarningRange = DDK.CreateDouble(0.0, 40000, 0);

         dVISLampOperationTimeWarningRange.AddNamedValue("Off", 0.0);
         dVISLampOperationTimeWarningRange.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond);
         ITypeDouble dVISLampOperationTimeLimitRange = DDK.CreateDouble(0.0, 40000, 0);
         dVISLampOperationTimeLimitRange.AddNamedValue("Off", 0.0);
         dVISLampOperationTimeLimitRange.Unit = unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond);

         IDoubleProperty p7 = VISLampOperationTimeInfo.CreateStandardProperty(StandardPropertyID.eInfoLampOperationTimeValue, dVISLampOperationTimeRange);
         p7.AuditLevel = AuditLevel.eCommunications;
         m_prop_VISLampOperationTime = new VwdPropertyDouble(p7);
         // Index 0 of "<T>VISLamp.Timer", factor 3600. Visibility comes from the struct.
         AttachSymbolToPropertyQueue(m_prop_VISLampOperationTime, "<T>VISLamp.Timer", 0, ReadOnly, false, 3600, false);
         m_prop_VISLampOperationTime.Property.HelpText = Properties.Resources.hidVISLampOperationTimeValue;

         // VISLampOperationTimeWarning (not shown in UI)
         IDoubleProperty p8 = VISLampOperationTimeInfo.CreateStandardProperty(StandardPropertyID.eInfoLampOperationTimeWarning, dVISLampOperationTimeWarningRange);
         p8.AuditLevel = AuditLevel.eCommunications;
         // Sends the VIS warning after the same privilege check as the UV handler.
         p8.OnSetProperty += OnVisLampOperationTimeWarning;
         p8.OnPreflightSetProperty += OnPreflightChangePerformanceLimit;
         m_prop_VISLampOperationTimeWarning = new VwdPropertyDouble(p8);
         // Reads parameter 0 of the reply.
         m_prop_VISLampOperationTimeWarning.ValueResponseHandler += new VanquishCommandCallback(OnResponseVisLampOperationTimeWarning);
         m_prop_VISLampOperationTimeWarning.Property.HelpText = Properties.Resources.hidLampOperationTimeWarning_OverwriteStandard;

         //Property VISLampOperationTimeLimit
         IDoubleProperty p10 = VISLampOperationTimeInfo.CreateStandardProperty(StandardPropertyID.eInfoLampOperationTimeLimit, dVISLampOperationTimeLimitRange);
         p10.AuditLevel = AuditLevel.eCommunications;
         // Sends field 1 of "VISLamp.TimerLimits".
         p10.OnSetProperty += OnVisLampOperationTimeLimit;
         p10.OnPreflightSetProperty += OnPreflightChangePerformanceLimit;
         m_prop_VISLampOperationTimeLimit = new VwdPropertyDouble(p10);
         // Reads parameter 1 of the reply.
         m_prop_VISLampOperationTimeLimit.ValueResponseHandler += new VanquishCommandCallback(OnResponseVisLampOperationTimeLimit);
         m_prop_VISLampOperationTimeLimit.Property.HelpText = Properties.Resources.hidLampOperationTimeLimit_OverwriteStandard;

         // Reading the VIS struct returns the operation time.
         VISLampOperationTimeInfo.DefaultGetProperty = p7;

         // Start at "Off" until firmware values arrive.
         m_prop_VISLampOperationTimeWarning.Property.Update(0.0);
         m_prop_VISLampOperationTimeLimit.Property.Update(0.0);

         //------------------------------------------------------------------------
         // VISLampOnTime (hidden in UI)
         m_prop_VISLampOnTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "VISLampOnTime", Properties.Resources.hidVISLampOnTime, AuditLevel.eCommunications, 0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Index 1 of "<T>VISLamp.Timer", error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_VISLampOnTime, "<T>VISLamp.Timer", 1, ReadOnly, !m_DriverInfo.Cfg.IsVISLampConfigured(), 3600, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // VISLampIgnitions (hidden in UI)
         m_prop_VISLampIgnitions = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "VISLampIgnitions", Properties.Resources.hidVISLampIgnitions, AuditLevel.eCommunications, 0, int.MaxValue);
         // Index 0 of "VISLamp.Ignition".
         AttachSymbolToPropertyQueue(m_prop_VISLampIgnitions, "VISLamp.Ignition", 0, ReadOnly,!m_DriverInfo.Cfg.IsVISLampConfigured());
         //------------------------------------------------------------------------
         // VISLampIgnitionCurrentTrials (hidden in UI)
         m_prop_VISLampIgnitionCurrentTrials = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "VISLampIgnitionCurrentTrials", Properties.Resources.hidVisLampIgnitionCurrentTrials, AuditLevel.eDescription, 1, 5);
         // Trial number 1 to 5 at index 1, error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_VISLampIgnitionCurrentTrials, "VISLamp.Ignition", 1, ReadOnly,!m_DriverInfo.Cfg.IsVISLampConfigured(), 1, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // VISLampIgnitionFailures (hidden in UI)
         m_prop_VISLampIgnitionFailures = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "VISLampIgnitionFailures", Properties.Resources.hidVISLampIgnitionFailures, AuditLevel.eDescription, 0, 1000000);
         // Index 0 of "VISLamp.Status". VIS_TotalError reads index 1.
         AttachSymbolToPropertyQueue(m_prop_VISLampIgnitionFailures, "VISLamp.Status", 0, ReadOnly,!m_DriverInfo.Cfg.IsVISLampConfigured());
        #endregion
        #region ExposureTime
         //------------------------------------------------------------------------
         // OpticsUVExposureTime (hidden in UI)
         m_prop_OpticsUVExposureTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "OpticsUVExposureTime", Properties.Resources.hidOpticsUVExposureTime, AuditLevel.eDescription, 0.0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Whole-package binding (index -1) with factor 3600. Hidden when no UV lamp is
         // configured.
         AttachSymbolToPropertyQueue(m_prop_OpticsUVExposureTime, "<T>Optics.UV.Timer", -1, ReadOnly,!m_DriverInfo.Cfg.IsUVLampConfigured(), 3600, false);

         //------------------------------------------------------------------------
         // OpticsVISExposureTime (hidden in UI)
         m_prop_OpticsVISExposureTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "OpticsVISExposureTime", Properties.Resources.hidOpticsVISExposureTime, AuditLevel.eDescription, 0.0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // VIS optics exposure, hidden when no VIS lamp is configured.
         AttachSymbolToPropertyQueue(m_prop_OpticsVISExposureTime,"<T>Optics.VIS.Timer",-1, ReadOnly,!m_DriverInfo.Cfg.IsVISLampConfigured(), 3600, false);
         //------------------------------------------------------------------------
         // CellUVExposureTime (hidden in UI)
         m_prop_CellUVExposureTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "CellUVExposureTime", Properties.Resources.hidCellUVExposureTime, AuditLevel.eDescription, 0.0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Flow cell UV exposure, whole package, factor 3600.
         AttachSymbolToPropertyQueue(m_prop_CellUVExposureTime, "<T>FlowCell.UV.Timer", -1, ReadOnly,!m_DriverInfo.Cfg.IsUVLampConfigured(), 3600, false);
         //------------------------------------------------------------------------
         // CellVISExposureTime (hidden in UI)
         m_prop_CellVISExposureTime = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "CellVISExposureTime", Properties.Resources.hidCellVISExposureTime, AuditLevel.eDescription, 0.0, 1000000, 2, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmSecond));
         // Flow cell VIS exposure, whole package, factor 3600.
         AttachSymbolToPropertyQueue(m_prop_CellVISExposureTime,"<T>FlowCell.VIS.Timer",-1, ReadOnly,!m_DriverInfo.Cfg.IsVISLampConfigured(), 3600, false);
         #endregion
         #region MonoPit
         //------------------------------------------------------------------------
         // Optics_MSF - Filter Position Changes (MoveSF)
         m_prop_Optics_MSF = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "FilterPositionChanges", Properties.Resources.hidFilterPositionChanges, AuditLevel.eDescription, 0.0, 4294967295, 0, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmCounts));
         // Counts up to 4294967295 (2^32 - 1) are stored in a double because that range does not
         // fit in an int. Index 0 of "Shutter.ChangeCount", always visible, factor 1.
         AttachSymbolToPropertyQueue(m_prop_Optics_MSF, "Shutter.ChangeCount",0, ReadOnly,false, 1, false);
         //------------------------------------------------------------------------
         // Optics_PRF - Filter Shutter Operations (MovePRF)
         m_prop_Optics_PRF = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "FilterMovements", Properties.Resources.hidFilterMovements, AuditLevel.eDescription, 0.0, 4294967295, 0, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmCount));
         // Index 1 of the same package. Only this second field ignores error replies.
         AttachSymbolToPropertyQueue(m_prop_Optics_PRF,"Shutter.ChangeCount", 1, ReadOnly, false, 1, DoNotParseErrorReplies);
         //------------------------------------------------------------------------
         // Optics_MSG - Grating Position Changes (MoveSG)
         m_prop_Optics_MSG = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "GratingPositionChanges", Properties.Resources.hidGratingPositionChanges, AuditLevel.eDescription, 0.0, 4294967295, 0, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmCounts));
         // Index 0 of "Grating.ChangeCount", errors not ignored.
         AttachSymbolToPropertyQueue(m_prop_Optics_MSG,"Grating.ChangeCount",0, ReadOnly, false, 1, false);
         //------------------------------------------------------------------------
         // Optics_PRG - Grating Shutter Operations (MovePRG) 
         m_prop_Optics_PRG = new VwdPropertyDouble(DDK, m_DDKMainWellnessDevice, "GratingMovements", Properties.Resources.hidGratingMovements, AuditLevel.eDescription, 0.0, 4294967295, 0, unitConversion.PhysUnitName(UnitConversion.PhysUnitEnum.eCmCycles));
         // Index 1 of "Grating.ChangeCount", error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_Optics_PRG,"Grating.ChangeCount", 1, ReadOnly, false, 1, DoNotParseErrorReplies);
         #endregion
        //------------------------------------------------------------------------
        // VIS_TotalError (hidden in UI)
         m_prop_VIS_TotalError = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "VisLamp_TotalError", Properties.Resources.hidVisLamp_TotalError, AuditLevel.eDescription, 0, int.MaxValue);
         // Index 1 of "VISLamp.Status", error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_VIS_TotalError, "VISLamp.Status", 1, ReadOnly, !m_DriverInfo.Cfg.IsVISLampConfigured(), 1, DoNotParseErrorReplies);

         //------------------------------------------------------------------------
         // UV_TotalError (hidden in UI)
         m_prop_UV_TotalError = new VwdPropertyInt(DDK, m_DDKMainWellnessDevice, "UvLamp_TotalError", Properties.Resources.hidUvLamp_TotalError, AuditLevel.eDescription, 0, int.MaxValue);
         // Index 1 of "UVLamp.Status", error replies ignored.
         AttachSymbolToPropertyQueue(m_prop_UV_TotalError, "UVLamp.Status", 1, ReadOnly, !m_DriverInfo.Cfg.IsUVLampConfigured(), 1, DoNotParseErrorReplies);
      }
      //------------------------------------------------------------------------
      public bool Connect() { 
         // Connects each non-null child. The results of module.Connect are discarded.
         foreach (IVanquish_Module module in m_ModuleQueue) {
            if (module != null) {
               module.Connect();
            }
         }
         // Reports success whatever the children returned.
         return true;
      }
      //------------------------------------------------------------------------
      public bool Disconnect()  {
         // Disconnects each non-null child. Their results are not checked.
         foreach (IVanquish_Module module in m_ModuleQueue) {
            if (module != null) {
               module.Disconnect();
            }
         }
         return true; 
      }
      //------------------------------------------------------------------------
      public bool ReadyForInject() { return true; }
      //------------------------------------------------------------------------
      public string ModuleName() { return ""; }
      //------------------------------------------------------------------------
      public IDevice DDKDevice { 
         // Returns the main device, not the wellness device. Audits made through DDKDevice
         // therefore land on the main device, while the rest go to m_DDKMainWellnessDevice.
         get { return MainDDKDevice; } 
      }
      //------------------------------------------------------------------------
      public void OnStatusChange(VanquishCommPackage package) {
         // Every package goes to every queued property. Each property's UpdateParameter decides
         // whether the package matches its symbol.
         foreach (IVanquish_Property parameter in m_ParameterQueue) {
            if (null != parameter) {
               parameter.UpdateParameter(package);
            }
         }         
         // The firmware id is compared exactly, with string.Equals.
         string pkgName = VanquishVWDUtils.GetFirmwareIdFromPackage(package);         
         // TimerLimits packages carry warning and limit together. Parsing them here keeps the two
         // lamp threshold properties in step, since those properties are not in m_ParameterQueue.
         if (pkgName.Equals("UVLamp.TimerLimits")) {
            OnResponseUvLampTimerLimits(package);
         }
         if (pkgName.Equals("VISLamp.TimerLimits")) {
            OnResponseVisLampTimerLimits(package);
         }

         // Children get the package after this module's own properties have been updated.
         foreach (IVanquish_Module module in m_ModuleQueue) {
            if (module != null) {
               module.OnStatusChange(package);
            }
         }
      }

      public void OnRevoked(IPort_User port) {
          // Forwards the port revocation to each non-null child.
          foreach (var module in m_ModuleQueue) {
              if (module != null) {
                  module.OnRevoked(port);
              }
          }
      }
      //------------------------------------------------------------------------
      public IEnumerable<IVanquish_Module> ChildModules {
         get {
            // Before Init the queue is null and the sequence is empty. Entries are yielded lazily,
            // in queue order.
            if (m_ModuleQueue != null) {
               foreach (IVanquish_Module subModule in m_ModuleQueue) {
                  yield return subModule;
               }
            }
         }
      }
      //------------------------------------------------------------------------
      #endregion
      private void OnUvLampOperationTimeWarning(SetPropertyEventArgs e) {
         // Writes without MayChangePerformanceLimit send nothing and only audit an error on the
         // main device.
         if (e.RunContext.UserInfo.MayChangePerformanceLimit) {
            VanquishCommPackage cmd;
            // A value of 0 is the "Off" named value, sent as "*," so the firmware clears the
            // warning.
            if (VanquishVWDUtils.DoubleFromDoubleEventArgs(e) == 0) { // corresponds to setting the "Off" value
               cmd = new VanquishCommPackage("UVLamp.TimerLimits", "*,");
            }
            else {// we pass the desired value in seconds as truncated to integer value
               // Truncates to whole seconds. For example, 1234.7 is sent as "1234," in field 0,
               // and the trailing comma leaves the limit field empty.
               cmd = new VanquishCommPackage("UVLamp.TimerLimits", ((int)VanquishVWDUtils.DoubleFromDoubleEventArgs(e)) + ",");
            }
            // TaskSend sends the package. The reply comes back through OnStatusChange as a
            // TimerLimits package.
            m_CommLink.TaskSend(cmd);

         } else {
            DDKDevice.AuditMessage(AuditLevel.eError, Properties.Resources.privilege_performance_limits);
         }
      }
      //------------------------------------------------------------------------
      private void OnUvLampOperationTimeLimit(SetPropertyEventArgs e) {
         if (e.RunContext.UserInfo.MayChangePerformanceLimit) {
            VanquishCommPackage cmd;
            // The limit uses the indexed package constructor at field 1, with "*" for "Off".
            if (0 == VanquishVWDUtils.DoubleFromDoubleEventArgs(e)) { // corresponds to setting the "Off" value
               cmd = new VanquishCommPackage("UVLamp.TimerLimits", 1, "*"); 
               m_CommLink.TaskSend(cmd);

            } else { 
               // we pass the desired value in seconds as truncated to integer value
               cmd = new VanquishCommPackage("UVLamp.TimerLimits", 1, (int)VanquishVWDUtils.DoubleFromDoubleEventArgs(e)); 
               m_CommLink.TaskSend(cmd);
            }
            
         } else {
            DDKDevice.AuditMessage(AuditLevel.eError, Properties.Resources.privilege_performance_limits);
         }
      }
      //------------------------------------------------------------------------
      private void OnResponseUvLampTimerLimits(VanquishCommPackage cmd) {
         // The result is recalculated from the package instead of read from cmd.Result. Neither
         // success nor error leaves the properties unchanged.
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         if (result == ECommunicationResults.eSuccess) {
            // The original response string is eg "<START>UVLamp.TimerLimits:1,60,<END>" 
            // or perhaps "<START>UVLamp.TimerLimits:1, ,<END>" in case the original command was "UVLamp.TimerLimits ?" (i.e. current limits are sent)
            // we split the response string into a vector of substrings just after the colon and delimited by the comma and process the two substrings independently:
            string[] substringAfterCOLONSplitByCOMMA = VanquishVWDUtils.GetResponseStringFromResponse(cmd.Response).Split(',');
            // Field 0 is the warning and field 1 the limit. A "*" field becomes 0, which shows as
            // "Off". For example, after-colon text "3600,7200," gives warning 3600 and limit 7200.
            double? warning_time_s, limit_time_s;
            warning_time_s = VanquishVWDUtils.ParseInt32(substringAfterCOLONSplitByCOMMA[0], _doNotParseAsterix: "*", _asterixValue: 0);
            limit_time_s = VanquishVWDUtils.ParseInt32(substringAfterCOLONSplitByCOMMA[1], _doNotParseAsterix: "*", _asterixValue: 0);

            // Both properties are updated from the same reply, so they stay consistent.
            m_prop_UVLampOperationTimeWarning.Property.Update(warning_time_s);
            m_prop_UVLampOperationTimeLimit.Property.Update(limit_time_s);

         } else if (result == ECommunicationResults.eError) {
            // Error replies are decoded and written out through ParseAndWriteMessage, and the
            // properties keep their values.
            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
         }     
      }
      //------------------------------------------------------------------------
      private void OnResponseQualificationInterval(VanquishCommPackage cmd) {
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         if (result == ECommunicationResults.eSuccess) {
            // The original response string is eg "<START>Qualification.Interval:2020-12-31,2020-11-14,2020-11-30,1,30,7,7<END>" 
            // or eg "<START>Qualification.Interval:Expired,*,None,,*,*,*<END>" if the interval is specified as "None"
            // or perhaps "<START>Qualification.Interval:*,*,None,,*,*,*<END>" in case the original command was "Qualification.Interval ?" (i.e. current settings are sent)
            // we split the response string into a vector of substrings just after the colon and delimited by the comma and process the items independently:
            string[] substringAfterCOLONSplitByCOMMA = VanquishVWDUtils.GetResponseStringFromResponse(cmd.Response).Split(',');
            // Exactly seven fields are required, and any other count throws FormatException.
            if (substringAfterCOLONSplitByCOMMA.Length != 7) {
               throw new FormatException();
            }
            // Field 4 holds the interval in days. For example, "a,b,c,1,30,7,7" gives 30, and "*"
            // gives 0 ("None").
            int? value4 = VanquishVWDUtils.ParseInt32(substringAfterCOLONSplitByCOMMA[4], _doNotParseAsterix: "*", _asterixValue: 0);
           
            m_prop_QualificationInterval.Property.Update(value4);
            
         } else if (result == ECommunicationResults.eError) {
            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
         }     
      }
      //------------------------------------------------------------------------
      private void OnResponseServiceInterval(VanquishCommPackage cmd) {
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         if (result == ECommunicationResults.eSuccess) {
            // we split the response string into a vector of substrings just after the colon and delimited by the comma and process the items independently:
            string[] substringAfterCOLONSplitByCOMMA = VanquishVWDUtils.GetResponseStringFromResponse(cmd.Response).Split(',');
            // Service replies must have exactly six fields, or FormatException is thrown.
            if (substringAfterCOLONSplitByCOMMA.Length != 6) {
               throw new FormatException();
            }
            // Field 4 is the service interval in days, with "*" mapped to 0 ("None").
            int? value4 = VanquishVWDUtils.ParseInt32(substringAfterCOLONSplitByCOMMA[4], _doNotParseAsterix: "*", _asterixValue: 0);

            m_prop_ServiceInterval.Property.Update(value4);

         } else if (result == ECommunicationResults.eError) {
            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
         } 
      }
      //------------------------------------------------------------------------
      private void OnVisLampOperationTimeWarning(SetPropertyEventArgs e) {
         // Same flow as the UV warning handler, addressing "VISLamp.TimerLimits".
         if (e.RunContext.UserInfo.MayChangePerformanceLimit) {
            VanquishCommPackage cmd;
            // 0.0 is the "Off" value and is sent as "*,".
            if (0.0 == VanquishVWDUtils.DoubleFromDoubleEventArgs(e)) { // corresponds to setting the "Off" value
               cmd = new VanquishCommPackage("VISLamp.TimerLimits", "*,");
            }
            else {// we pass the desired value in seconds
               // Truncated to whole seconds and placed in field 0.
               cmd = new VanquishCommPackage("VISLamp.TimerLimits", ((int)VanquishVWDUtils.DoubleFromDoubleEventArgs(e)) + ",");
            }
            m_CommLink.TaskSend(cmd);

         } else {
            DDKDevice.AuditMessage(AuditLevel.eError, Properties.Resources.privilege_performance_limits);
         }
      }
      //------------------------------------------------------------------------
      private void OnVisLampOperationTimeLimit(SetPropertyEventArgs e) {
         // Same flow as the UV limit handler, field 1 of "VISLamp.TimerLimits".
         if (e.RunContext.UserInfo.MayChangePerformanceLimit) {
            VanquishCommPackage cmd;
            if (0.0 == VanquishVWDUtils.DoubleFromDoubleEventArgs(e)) { // corresponds to setting the "Off" value
               cmd = new VanquishCommPackage("VISLamp.TimerLimits", 1, "*");
               m_CommLink.TaskSend(cmd);
            }
            else {// we pass the desired value in seconds as truncated to integer value
               // For example, 3600.5 s is sent as 3600 at field 1.
               cmd = new VanquishCommPackage("VISLamp.TimerLimits", 1, (int)VanquishVWDUtils.DoubleFromDoubleEventArgs(e));
               m_CommLink.TaskSend(cmd);
            }

         }
         else {
            DDKDevice.AuditMessage(AuditLevel.eError, Properties.Resources.privilege_performance_limits);
         }
      }
      //------------------------------------------------------------------------
      private void OnResponseUvLampOperationTimeWarning(VanquishCommPackage cmd) {
         // Result codes other than success and error fall through the switch, so nothing is done
         // for them.
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         switch (result) {
            case ECommunicationResults.eSuccess: {
                  // Takes parameter 0 of the reply and parses it as a time with ParseTime, unlike
                  // the TimerLimits parsers, which use ParseInt32.
                  string substringAfterCOLONSplitByCOMMA = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 0);
                  m_prop_UVLampOperationTimeWarning.Property.Update(VanquishVWDUtils.ParseTime(substringAfterCOLONSplitByCOMMA));
                  break;
               }
            case ECommunicationResults.eError: {
                  ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                  break;
               }
         }
      }
      //------------------------------------------------------------------------
      private void OnResponseVisLampOperationTimeWarning(VanquishCommPackage cmd) {
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         switch (result) {
            case ECommunicationResults.eSuccess: {
                  // VIS counterpart: parameter 0 becomes the VIS warning.
                  string substringAfterCOLONSplitByCOMMA = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 0);
                  m_prop_VISLampOperationTimeWarning.Property.Update(VanquishVWDUtils.ParseTime(substringAfterCOLONSplitByCOMMA));
                  break;
               }
            case ECommunicationResults.eError: {
                  ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                  break;
               }
         }
      }
      //------------------------------------------------------------------------
      private void OnResponseUvLampOperationTimeLimit(VanquishCommPackage cmd) {
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         switch (result) {
            case ECommunicationResults.eSuccess: {
                  // The original response string is eg "<START>UVLamp.TimerLimits:1,60,<END>" 
                  // or perhaps "<START>UVLamp.TimerLimits:1, ,<END>" in case the original command was "UVLamp.TimerLimits ?" (i.e. current limits are sent)
                  // we split the response string into a vector of substrings just after the colon and delimited by the comma and process the two substrings independently:
                  string substringAfterCOLONSplitByCOMMA = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 1);
                  m_prop_UVLampOperationTimeLimit.Property.Update(VanquishVWDUtils.ParseTime(substringAfterCOLONSplitByCOMMA));
                  break;
               }
            case ECommunicationResults.eError: {
                  ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                  break;
               }
         }
      }
      //------------------------------------------------------------------------
      private void OnResponseVisLampOperationTimeLimit(VanquishCommPackage cmd) {
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         switch (result) {
            case ECommunicationResults.eSuccess: {
                  //The original response string is eg "<START>UVLamp.TimerLimits:1,60,<END>" 
                  //or perhaps "<START>UVLamp.TimerLimits:1, ,<END>" in case the original command was "UVLamp.TimerLimits ?" (i.e. current limits are sent)
                  //we split the response string into a vector of substrings just after the colon and delimited by the comma and process the two substrings independently:
                  string substringAfterCOLONSplitByCOMMA = VanquishUtilities.GetStringParameterFromResponse(cmd.Response, 1);
                  m_prop_VISLampOperationTimeLimit.Property.Update(VanquishVWDUtils.ParseTime(substringAfterCOLONSplitByCOMMA));
                  break;
               }
            case ECommunicationResults.eError: {
                  ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
                  break;
               }
         }
      }
      //------------------------------------------------------------------------
      private void OnResponseVisLampTimerLimits(VanquishCommPackage cmd) {
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         if (result == ECommunicationResults.eSuccess) {
            // The original response string is eg "<START>UVLamp.TimerLimits:1,60,<END>" 
            // or perhaps "<START>UVLamp.TimerLimits:1, ,<END>" in case the original command was "UVLamp.TimerLimits ?" (i.e. current limits are sent)
            // we split the response string into a vector of substrings just after the colon and delimited by the comma and process the two substrings independently:
            string[] substringAfterCOLONSplitByCOMMA = VanquishVWDUtils.GetResponseStringFromResponse(cmd.Response).Split(',');
            double? warning_time_s, limit_time_s;
            warning_time_s = VanquishVWDUtils.ParseInt32(substringAfterCOLONSplitByCOMMA[0], _doNotParseAsterix: "*", _asterixValue: 0);
            limit_time_s = VanquishVWDUtils.ParseInt32(substringAfterCOLONSplitByCOMMA[1], _doNotParseAsterix: "*", _asterixValue: 0);

            // Both VIS thresholds are updated together from one reply.
            m_prop_VISLampOperationTimeWarning.Property.Update(warning_time_s);
            m_prop_VISLampOperationTimeLimit.Property.Update(limit_time_s);

         } else if (result == ECommunicationResults.eError) {
            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
         }
      }
      //------------------------------------------------------------------------
      #region PrivilegeManagement and OnSetProperty and OnPreflight Handler
      private void CheckChangePerformanceLimitPrivileges(IUserInfo userInfo) {
         // Throws a plain Exception that carries the localized privilege message. Callers either
         // let it propagate or catch it and audit it.
         if (!userInfo.MayChangePerformanceLimit) {
            throw new Exception(Properties.Resources.privilege_performance_limits);
         }
      }
      /// <summary>
      /// ValueToUpdate handler. The exception is not caught here, so it reaches whoever raised the
      /// value update.
      /// </summary>
      private void OnCheckChangePerformanceLimitPrivileges(object sender, ValueUpdatedEventArgs args) {
         this.CheckChangePerformanceLimitPrivileges(args.RunContext.UserInfo);
      }
      //------------------------------------------------------------------------
      private void OnPreflightChangePerformanceLimit(SetPropertyEventArgs args) { // used with SetProperty()
         // Preflight variant: the exception is caught and its message is audited as an error on
         // the wellness device, not rethrown.
         try {
            this.CheckChangePerformanceLimitPrivileges(args.RunContext.UserInfo);
         } catch (Exception exception) {
            m_DDKMainWellnessDevice.AuditMessage(AuditLevel.eError, exception.Message);
         }
      }
      //------------------------------------------------------------------------
      private void CheckChangeQualificationIntervalPrivileges(IUserInfo userInfo) {
         // Same pattern as the performance-limit check, but tied to
         // MayChangeQualificationInterval.
         if (!userInfo.MayChangeQualificationInterval) {
            throw new Exception(Properties.Resources.privilege_qualification_intervals);
         }
      }
      /// <summary>
      /// Lets the qualification privilege exception propagate out of the ValueToUpdate event.
      /// </summary>
      private void OnCheckChangeQualificationIntervalPrivileges(object sender, ValueUpdatedEventArgs args) {
         this.CheckChangeQualificationIntervalPrivileges(args.RunContext.UserInfo);
      }
      //------------------------------------------------------------------------
      private void OnPreflight_ChangeQualificationInterval(SetPropertyEventArgs args) { // used with SetProperty()
         // Catches the privilege exception and turns it into an error audit message.
         try {
            this.CheckChangeQualificationIntervalPrivileges(args.RunContext.UserInfo);
         } catch (Exception exception) {
            m_DDKMainWellnessDevice.AuditMessage(AuditLevel.eError, exception.Message);
         }
      }
      //------------------------------------------------------------------------
      #endregion

      //------------------------------------------------------------------------
      private void OnResponseLastQualificationOperator(VanquishCommPackage cmd) {
         ECommunicationResults result = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
         if (result == ECommunicationResults.eSuccess) {
            // The original response string is eg "<START>Qualification.Done:2020-12-31,<Last Qualified Operator>,<END>" 
            // or perhaps "<START>Qualification.Done:2020-12-31<END>"
            // We split the response string into a vector of substrings just after the colon and delimited by the comma.
            string substringAfterCOLONSplitByCOMMA = VanquishVWDUtils.TrimAndUnescapeUTF7(VanquishVWDUtils.GetResponseStringFromResponse(cmd.Response).Split(',')[2]);

            m_prop_LastQualificationOperator.Property.Update(substringAfterCOLONSplitByCOMMA);

         } else if (result == ECommunicationResults.eError) {
            ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
         }     
      }
      //------------------------------------------------------------------------
      #region QualificationDone and ServiceDone
      private void OnQualificationDone(CommandEventArgs e) {
         // Only users with MayApproveQualification trigger a package. Others get an error audit.
         if (e.RunContext.UserInfo.MayApproveQualification) {
            // Replacing caron by separate escape sequences "\c" "\!U+" "010D" "\!-"
            string useridToSend = VanquishUtilities.EncodeString(e.RunContext.UserInfo.Name, VanquishUtilities.StringEncodingMode.eUTF7);
            // The encoded name is wrapped in double quotes. A user "Ann" is sent as "\"Ann\"".
            m_CommLink.TaskSend(new VanquishCommPackage("Qualification.Done", "\"" + useridToSend + "\""));
         } else {
            m_DDKMainWellnessDevice.AuditMessage(AuditLevel.eError, Properties.Resources.privilege_approve_qualification);
         }
      }
      //------------------------------------------------------------------------
      private void OnPreflightQualificationDone(CommandEventArgs e) {   // used with DoCommand()
         // Audits a counter-reset notice for allowed users, and a privilege error otherwise.
         if (e.RunContext.UserInfo.MayApproveQualification) {
            m_DDKMainWellnessDevice.AuditMessage(AuditLevel.eModification, Properties.Resources.reset_counter_values);
         } else {
            m_DDKMainWellnessDevice.AuditMessage(AuditLevel.eError, Properties.Resources.privilege_approve_qualification);
         }
      }
      private void OnPreflight_ServiceDone(CommandEventArgs e) {
         // Audits the reset notice only. Service.Done has no privilege check.
         m_DDKMainWellnessDevice.AuditMessage(AuditLevel.eModification, Properties.Resources.reset_counter_values);
      }

      private void On_ServiceDone(CommandEventArgs e) {
         // The package carries no arguments and no callback.
         m_CommLink.TaskSend(new VanquishCommPackage("Service.Done"));
      }
      #endregion

      /// <summary>
      /// Collects each distinct InternalSymbolName from m_ParameterQueue in first-seen order.
      /// Properties that share a symbol name add it only once.
      /// </summary>
      internal ArrayList GetListFWPropertiesMappedToVanquishProperties() {
         ArrayList listProperties = new ArrayList();
         foreach (IVanquish_Property property in m_ParameterQueue) {
            if (!listProperties.Contains(property.InternalSymbolName)) {
               listProperties.Add(property.InternalSymbolName);
            }
         }
         return listProperties;
      }

      private void OnExceptionLogClear(CommandEventArgs args) {
         // The callback audits success, or decodes the firmware error.
         m_CommLink.TaskSend(new VanquishCommPackage("ExceptionLog.Clear", new VanquishCommandCallback(ExceptionLogClearCallback)));
      }

      /// <summary>
      /// Success is audited at eModification. On error, the reply is decoded against the firmware error
      /// list and the source module's prefix is put before the message in the failure text.
      /// </summary>
      public void ExceptionLogClearCallback(VanquishCommPackage cmd) {
         try {
            // Uses cmd.Result as is, without the RecalculateResultVanquishCommPackage step the
            // response handlers use.
            ECommunicationResults result = cmd.Result;
            switch (result) {
               case ECommunicationResults.eSuccess:
                  m_DDKMainWellnessDevice.AuditMessage(AuditLevel.eModification, Properties.Resources.Message_ExceptionLogCleared);
                  break;

               case ECommunicationResults.eError: {
                     string errorNameInstrument;
                     string errorMessage;
                     AuditLevel auditLevel;
                     // Decodes the reply against the link's firmware error list. This yields the
                     // message text, the instrument error name and the audit level to use.
                     ParseErrorMessage.ParseMessage(cmd.Response, m_CommLink.FirmwareErrorList, out errorMessage, out errorNameInstrument, out auditLevel);
                     // The prefix is looked up from the error's source name and put before the
                     // message.
                     string moduleprefix = m_CommLink.GetPrefixFromSource(errorNameInstrument);
                     m_DDKMainWellnessDevice.AuditMessage(auditLevel, string.Format(Properties.Resources.Error_ExceptionLogClearedFailed, (moduleprefix + errorMessage)));
                     break;
                  }
            }
         } catch {
         }
      }
      //------------------------------------------------------------------------
      internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName, bool isReadOnly = ReadOnly, bool excludeFromSymbolTable = false) {
         // Convenience overload: whole-package binding (index -1), factor 1, error packages not
         // ignored.
         int index = -1;
         AttachSymbolToPropertyQueue(property, firmwareProtocolName, index, isReadOnly, excludeFromSymbolTable, 1, false);
      }
      //------------------------------------------------------------------------
      internal void AttachSymbolToPropertyQueue(VwdPropertyDouble property, string firmwareProtocolName, int index = -1, bool isReadOnly = ReadOnly, bool excludeFromSymbolTable = false, int factor = 1, bool ignoreErrorPackages = false) {
         // Every double binding uses minimum 0.
         int minimum = 0;
         if (null != property) {
            // The ignore flag is set before InitSymbol, and exclusion is set after it.
            property.IgnoreErrorPackages = ignoreErrorPackages;
            // A non-negative index selects one field of the package. Index -1 binds the whole
            // package value.
            if (index >= 0) {
               property.InitSymbol(m_CommLink, firmwareProtocolName, index, isReadOnly, minimum, factor);
            } else {
               property.InitSymbol(m_CommLink, firmwareProtocolName, isReadOnly, minimum, factor);
            }
            property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
            // Enqueuing is what makes OnStatusChange feed packages to this property.
            m_ParameterQueue.Enqueue(property);
         }
      }
      //------------------------------------------------------------------------
      internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName, bool isReadOnly = ReadOnly, bool excludeFromSymbolTable = false) {
         // Int convenience overload with the same defaults as the double one.
         int index = -1;
         AttachSymbolToPropertyQueue(property, firmwareProtocolName, index, isReadOnly, excludeFromSymbolTable, 1, false);
      }
      //------------------------------------------------------------------------
      internal void AttachSymbolToPropertyQueue(VwdPropertyInt property, string firmwareProtocolName, int index = -1, bool isReadOnly = ReadOnly, bool excludeFromSymbolTable = false, int factor = 1, bool ignoreErrorPackages = false) {
         int minimum = 0;
         if (null != property) {
            // For ints, exclusion and the ignore flag are both set before InitSymbol.
            property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
            property.IgnoreErrorPackages = ignoreErrorPackages;
            // The index selects the field overload, as in the double version.
            if (index >= 0) {
               property.InitSymbol(m_CommLink, firmwareProtocolName, index, isReadOnly, minimum, factor);
            } else {
               property.InitSymbol(m_CommLink, firmwareProtocolName, isReadOnly, minimum, factor);
            }
            m_ParameterQueue.Enqueue(property);
         }
      }
      //------------------------------------------------------------------------
      internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName, bool isReadOnly = ReadOnly, bool excludeFromSymbolTable = false) {
         // String convenience overload: whole package, errors not ignored.
         int index = -1;
         AttachSymbolToPropertyQueue(property, firmwareProtocolName, index, isReadOnly, excludeFromSymbolTable, false);
      }
      //------------------------------------------------------------------------
      internal void AttachSymbolToPropertyQueue(VwdPropertyString property, string firmwareProtocolName, int index = -1, bool isReadOnly = ReadOnly, bool excludeFromSymbolTable = false, bool ignoreErrorPackages = false) {
         // The string overload passes no minimum or factor to InitSymbol.
         if (null != property) {
            property.IgnoreErrorPackages = ignoreErrorPackages;
            property.Property.ExcludeFromSymbolTable = excludeFromSymbolTable;
            if (index >= 0) {
               property.InitSymbol(m_CommLink, firmwareProtocolName, index, isReadOnly);
            } else {
               property.InitSymbol(m_CommLink, firmwareProtocolName, isReadOnly);
            }
            m_ParameterQueue.Enqueue(property);
         }
      }
      //------------------------------------------------------------------------
      internal bool BatchPreflight_MayOverrideQualification(BatchPreflightEventArgs args) {
         // Every run context in the batch must allow overriding qualification: the emergency
         // program, the power-failure program and each entry. One refusal returns false.
         if (args.BatchPreflight.EmergencyProgramPreflight != null) {
            if (!args.BatchPreflight.EmergencyProgramPreflight.RunContext.UserInfo.MayOverrideQualification) {
               return false;
            }
         }
         if (args.BatchPreflight.PowerFailureProgramPreflight != null) {
            if (!args.BatchPreflight.PowerFailureProgramPreflight.RunContext.UserInfo.MayOverrideQualification) {
               return false;
            }
         }
         foreach (IBatchEntryPreflight entryPreflight in args.BatchPreflight.Entries) {
            if (!entryPreflight.RunContext.UserInfo.MayOverrideQualification) {
               return false;
            }
         }
         // A batch with no entries and neither program also returns true.
         return true;
      }
      //------------------------------------------------------------------------
      internal void BatchPreflightBegin_QualificationInterval(BatchPreflightEventArgs args) {
         // With no last qualification date the check is skipped.
         if (string.IsNullOrEmpty(m_prop_LastQualificationDate.Property.Value)) {
            return;
         }
         // Both dates are whole day numbers from the VanquishVWDUtils helpers, so the comparisons
         // below are in days.
         int nowInDays = VanquishVWDUtils.NowAsDays();
         int lastQualificationInDays = VanquishVWDUtils.IsoAsDays(m_prop_LastQualificationDate.Property.Value);
         // The due date is last qualification plus interval. It is computed before the
         // interval-zero check below.
         string dueDateAsString = VanquishVWDUtils.DaysAsString(lastQualificationInDays + m_prop_QualificationInterval.Property.Value);
         // An interval of 0 ("None") disables all qualification messages.
         if (m_prop_QualificationInterval.Property.Value == 0) {
            return;
         }
         // Example with last day 1000, interval 30, grace 7 and warning 7: expired when today >
         // 1037, in grace when 1030 < today <= 1037, and warning when 1023 < today <= 1030.
         if (nowInDays > lastQualificationInDays + m_prop_QualificationInterval.Property.Value + m_prop_QualificationGracePeriod.Property.Value) { // currently we are past the grace period
            // Expired batches are audited at eModification when every run context may override,
            // and at eError otherwise.
            if (BatchPreflight_MayOverrideQualification(args)) {
               string msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.predperf_qual_interval_expired_privilege, dueDateAsString);
               DDKDevice.AuditMessage(AuditLevel.eModification, msg);
            } else {
               string msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.predperf_qual_interval_expired, dueDateAsString);
               DDKDevice.AuditMessage(AuditLevel.eError, msg);
            }
         } else if (nowInDays > lastQualificationInDays + m_prop_QualificationInterval.Property.Value) { // currently we are in the grace period
            // Arguments are the due date and the days left in grace. For example, today 1034 gives
            // 1037 - 1034 = 3.
            string msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.predperf_qual_interval_grace, dueDateAsString, (lastQualificationInDays + m_prop_QualificationInterval.Property.Value + m_prop_QualificationGracePeriod.Property.Value - nowInDays));
            DDKDevice.AuditMessage(AuditLevel.eModification, msg);
         } else if (nowInDays > lastQualificationInDays + m_prop_QualificationInterval.Property.Value - m_prop_QualificationWarningPeriod.Property.Value) { // currently we are in the warning period
            // Arguments are days until due and the due date, in the opposite order from the grace
            // message.
            string msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.predperf_qual_interval_warn, lastQualificationInDays + m_prop_QualificationInterval.Property.Value - nowInDays, dueDateAsString);
            DDKDevice.AuditMessage(AuditLevel.eModification, msg);
         }
         // Otherwise we are not yet in the warning period
      }
      //------------------------------------------------------------------------
      internal void BatchPreflightBegin_ServiceInterval(BatchPreflightEventArgs args) {
         // With no last service date the service check is skipped.
         if (string.IsNullOrEmpty(m_prop_LastServiceDate.Property.Value)) {
            return;
         }
         int nowInDays = VanquishVWDUtils.NowAsDays();
         int lastServiceInDays = VanquishVWDUtils.IsoAsDays(m_prop_LastServiceDate.Property.Value);
         // The due date is computed before the zero-interval check, as in the qualification
         // method.
         string dueDateAsString = VanquishVWDUtils.DaysAsString(lastServiceInDays + m_prop_ServiceInterval.Property.Value);
         // A service interval of 0 ("None") disables the check.
         if (m_prop_ServiceInterval.Property.Value == 0) {
            return;
         }
         // There is no grace period and both messages use eModification. Example with last day
         // 2000, interval 180, warning 14: past due when today > 2180, warning when 2166 < today
         // <= 2180.
         if (nowInDays > lastServiceInDays + m_prop_ServiceInterval.Property.Value) { // currently we are past the due date
            string msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.predperf_service_interval_expired, dueDateAsString);
            DDKDevice.AuditMessage(AuditLevel.eModification, msg);
         } else if (nowInDays > lastServiceInDays + m_prop_ServiceInterval.Property.Value - m_prop_ServiceWarningPeriod.Property.Value) { // currently we are in the warning period
            // The message receives days left until due, then the due date. For example, today 2170
            // gives 10 days.
            string msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.predperf_service_interval_warn, lastServiceInDays + m_prop_ServiceInterval.Property.Value - nowInDays, dueDateAsString);
            DDKDevice.AuditMessage(AuditLevel.eModification, msg);
         }
      }
   }
}
