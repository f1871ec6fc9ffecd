/*
 * Exposes a dual-mode (DC or pulse) electrochemical detector to the DDK as a device with
 * properties and commands, and drives it through a queue of text commands whose comma-separated
 * replies are parsed back into those properties and into the driver's channels. Create builds the
 * symbol tree once. Connect then creates the synchronized send queue and queues the start-up
 * queries. Event handlers, DoPoll and the cleaning timers add commands through TaskSend, and
 * ProcessSendQueue drains them into Driver.Comm. Replies enter at OnTextModeResponse, are
 * dispatched on their leading fields, and most branches end in CalculateReady, which recomputes
 * Ready and NotReadyCauses from autozero, cell-cleaning and temperature state. When acquisition
 * stops, one-shot timers run guard-cell and cell cleaning and then a post-clean interval, keeping
 * the device not ready and delaying termination until the last timer fires; Disconnect queues
 * shutdown commands, drains them and drops the queue.
 */
#region Using Directives

using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Common;
using Mivotor.CouloChemIII.Properties;

using Symbols = Mivotor.Torrerix.Symbols;
using TRACE = System.Diagnostics.Trace;

#endregion Using Directives

namespace Mivotor.CouloChemIII {

  #region CouloChemIII_Main

  /////////////////////////////////////////////////////////////////////////////

  internal class CouloChemIII_Main : IDisposable {

    #region SendTask_S, SendTask_SI, and SendTask_SS

    /////////////////////////////////////////////////////////////////////////////

    private class SendTask_S {
      #region Fields

      /// <summary>
      /// Holds a bare command; ProcessSendQueue sends it with the one-argument Comm.Send overload,
      /// as used for queries such as DC:AUTOZ.
      /// </summary>
      private readonly string m_id;

      #endregion Fields

      #region Construction

      public SendTask_S( string id ) {
        m_id = id;
      }

      #endregion Construction

      #region Properties

      public string ID { get {return m_id;}}

      #endregion Properties
    }

    /////////////////////////////////////////////////////////////////////////////

    private class SendTask_SI {
      #region Fields

      /// <summary>
      /// Command text plus an integer argument, sent through the two-argument Comm.Send overload;
      /// set commands such as DC:GUARD, SYSTEM:CELLS or SYSTEM:HEAT,POWER travel this way.
      /// </summary>
      private readonly string m_id;
      private readonly int    m_value;

      #endregion Fields

      #region Construction

      public SendTask_SI( string id, int value ) {
        m_id    = id;
        m_value = value;
      }

      #endregion Construction

      #region Properties

      public string ID    { get {return m_id;}}
      public int    Value { get {return m_value;}}

      #endregion Properties
    }

    /////////////////////////////////////////////////////////////////////////////

    private class SendTask_SS {
      #region Fields

      /// <summary>
      /// Command text plus a string argument; On_CmdString uses it with an empty value to pass the
      /// user's raw command text to the device.
      /// </summary>
      private readonly string m_id;
      private readonly string m_value;

      #endregion Fields

      #region Construction

      public SendTask_SS( string id, string value ) {
        m_id    = id;
        m_value = value;
      }

      #endregion Construction

      #region Properties

      public string ID    { get {return m_id;}}
      public string Value { get {return m_value;}}

      #endregion Properties
    }

    #endregion SendTask_S, SendTask_SI, and SendTask_SS

    #region Fields

      // Application parameters
    public const int MIN_POTENTIAL        = -2000;      // v-output min, mV
    /// <summary>
    /// Together with MIN_POTENTIAL this bounds every double type made in CreateGuardCellItems, the
    /// guard-cell current included; m_dev_OnBroadcast also reuses the value 2000 as a poll interval
    /// in milliseconds.
    /// </summary>
    public const int MAX_POTENTIAL        =  2000;      // v-output max, mV

      // Torrerix
    private IDDK        m_ddk;                          // DDK
    /// <summary>
    /// Both are assigned in Create; every Create helper and the DDK and Device accessors read them,
    /// so Create has to run before Connect or any handler.
    /// </summary>
    private IDevice     m_dev;                          // device

      // Driver
    private readonly Driver m_driver;

      // Send sequencer
    private Queue       m_SendQueue;                    // queue of tasks

      // Other stuff
    private bool        m_isDisconnecting;              // true if disconnecting

      // Diagnostics
    private IStringProperty m_prop_modelNo;
    /// <summary>
    /// Exposed through DemoFileName; On_DemoFileName stores whatever string is set.
    /// </summary>
    private IStringProperty m_prop_demoFileName;        // demo file name

      // Service Level
    private IIntProperty    m_prop_acqState;            // prop AcqState
    /// <summary>
    /// Time of the last data line, or of the last idle check; CheckDataTimeout compares the current
    /// time against it.
    /// </summary>
    private DateTime        m_mostRecentDataTime;
    /// <summary>
    /// Last state requested through AcqState (0 or 1); RestoreLastAcqOn starts or stops acquisition
    /// from it.
    /// </summary>
    private int             m_last_acqState;            // saved state

      // Data rate deceleration
    private int             m_cntPollThermalOrganizer;  // poll counts for thermal organizer

      // GuardCell
    private IDoubleProperty m_prop_guardCellPotential;  // guard cell potential prop
    /// <summary>
    /// Guard potential saved just before the cleaning potential is sent, so StopGuardCellCleaning
    /// can send it back; null until the first guard cleaning starts.
    /// </summary>
    private double?         m_previous_guardCellPotential;
    private IDoubleProperty m_prop_guardCellCurrent;    // guard cell current prop
    private IIntProperty    m_prop_guardCellClean;      // guard cell cleaning state prop
    private IDoubleProperty m_prop_guardCellCleanPotential;    // guard cell potential during cleaning prop
    private IDoubleProperty m_prop_guardCellCleanDuration;     // guard cell potential cleaning duration prop
    private IDoubleProperty m_prop_postCellCleanDuration;      // cell potential cleaning duration prop

      // Control
    private ICommand        m_cmd_CmdString;            // cmd CmdString
    private IIntProperty    m_prop_ready;               // std prop Ready
    /// <summary>
    /// Raw value from SYSTEM:HEAT,STATUS; CalculateReady treats a negative value as not ready when
    /// waiting for temperature, and 0 also clears the displayed temperature.
    /// </summary>
    private int             m_tempStatus;               // thermal organizer
    private ICommand        m_cmd_Autozero;             // Autozero command
    private bool            m_AutozeroInProgress;       // true if an autozero command has been sent and posted result is outstanding
    private bool            m_CellCleaningInProgress;   // true if cleaning started
    /// <summary>
    /// All five timers are one-shot (period Timeout.Infinite), created by StartCellCleaning and
    /// StartPostCellInterval and released in Dispose; their callbacks run on thread-pool threads,
    /// which is why TaskSend goes through a synchronized queue.
    /// </summary>
    private System.Threading.Timer m_timerG;            // call back timer for guard cell cleaning
    private System.Threading.Timer m_timer1;            // call back timer for cell 1 cleaning
    private System.Threading.Timer m_timer2;            // call back timer for cell 2 cleaning
    private System.Threading.Timer m_timerM;            // call back timer for cell cleaning measure interval
    private System.Threading.Timer m_timerF;            // call back timer for cell cleaning post interval

      // Info
    private IStringProperty m_prop_LastErrorText;       // last error text
    private IIntProperty    m_prop_LastErrorCode;       // last error code
    private IStringProperty m_prop_FirmwareVersion;     // firmware version property
    private IStringProperty m_prop_SerialNumber;        // serial number property
    private IIntProperty    m_prop_CellState;           // Cell on/off property
    private IIntProperty    m_prop_SecondCellState;     // Second cell on/off property
    private IIntProperty    m_prop_guardCellState;      // GuardCell on/off property

      // Data Processing
    private IIntProperty    m_prop_Mode;                // Single/Dual mode
    private IDoubleProperty m_prop_DCR;                 // prop DataCollectionRate

      // Temperature
    private IDoubleProperty m_prop_Temperature;         // current temperature value
    private IIntProperty    m_prop_Temperature_Nominal; // property for setting nominal temperature
    private IIntProperty    m_prop_TempCtrl;            // temperature control off (0), on (1)
    private IIntProperty    m_prop_WaitForTempReady;    // no (0), yes (1)
    private IStringProperty m_prop_NotReadyCauses;      // not ready causes

      // Other
    internal int? m_previousTimestampMs;
    /// <summary>
    /// Minute field of the previous timestamp; TimestampMs counts a wrap when the new minute is
    /// lower, e.g. 59 followed by 0.
    /// </summary>
    internal int? m_previousMinutes;
    /// <summary>
    /// Hour count built from minute wraps; TimestampMs uses it in place of the hour field of the
    /// timestamp.
    /// </summary>
    internal int  m_hours = 0;

    #endregion Fields

    #region Construction

    /// <summary>
    /// Only stores the driver; the DDK, device and all properties are set later by Create.
    /// </summary>
    public
    CouloChemIII_Main( Driver driver ) {
      m_driver = driver;
    }

    #endregion Construction

    #region DDK Events

    // IDdkCreate members

    public void
    Create( IDDK ddk, string deviceName ) {
      // Called once by the DDK; the device is created first because every helper below attaches
      // its properties and commands to it.
      m_ddk = ddk;
      m_dev = m_ddk.CreateDevice( deviceName, Resources.hidECD );
      m_dev.OnBroadcast += new BroadcastEventHandler( m_dev_OnBroadcast );

        // Diagnostics

      ITypeString ts_modelNo = m_ddk.CreateString( 14 );      // "Coulochem III"
      // The model number is a fixed string written at creation, sized to its 13 characters plus
      // one.
      m_prop_modelNo = m_dev.CreateStandardProperty( StandardPropertyID.ModelNo, ts_modelNo );
      m_prop_modelNo.Update ( "Coulochem III" );
      CreateGuardCellItems();
      // Post-clean interval in minutes, 0 to 10 with two decimals and 10 by default;
      // PostCleanDurationSeconds converts it, and it is hidden from the symbol table in pulse
      // mode.
      ITypeDouble td = m_ddk.CreateDouble( 0.0, 10.0, 2);
      td.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Minute);
      m_prop_postCellCleanDuration = m_dev.CreateProperty( "PostCellCleanDuration", Resources.hidPostCellCleanDuration, td );
      m_prop_postCellCleanDuration.Update( (double)10 );
      m_prop_postCellCleanDuration.OnSetProperty += new SetPropertyEventHandler( On_SetPostCellCleanDuration );
      m_prop_postCellCleanDuration.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode();
      // Runs after a batch preflight to warn when the cells are reported off.
      m_dev.OnBatchPreflightEnd += new BatchPreflightEventHandler(Device_OnBatchPreflightEnd);
      CreateSecondCellItems();
      CreateAutozeroItems();
      CreateControlItems();
      CreateDataProcessingItems();
      CreateInfoItems();
      CreateTemperatureItems();
      CreateServiceLevelItems();
    }

    /// <summary>
    /// Changes the driver's poll interval on device-state broadcasts; broadcasts not listed leave
    /// it unchanged.
    /// </summary>
    private void
    m_dev_OnBroadcast( BroadcastEventArgs args ) {
      switch( args.Broadcast ) {
        case Broadcast.ReadySet:
          // Ready set: the poll interval becomes 333 ms.
          Driver.PollIntervalMs = 333;                  // decrease data rate when idle
          break;
        case Broadcast.ReadyClear:
        case Broadcast.PreInit:
        case Broadcast.Online:
        case Broadcast.Offline:
          // Ready cleared, pre-init, online or offline: the interval becomes MAX_POTENTIAL's
          // value, 2000 ms.
          Driver.PollIntervalMs = CouloChemIII_Main.MAX_POTENTIAL;      // high data rate when running
          break;
      }
    }

    private void
    CreateAutozeroItems() {
      // ImmediateNotReady is set on the Autozero command; On_Autozero then holds Ready low through
      // m_AutozeroInProgress until the device reports the autozero has ended.
      m_cmd_Autozero = Device.CreateCommand( "Autozero", Resources.hidAutozero );
      m_cmd_Autozero.OnCommand += new CommandEventHandler( On_Autozero );
      m_cmd_Autozero.ImmediateNotReady = true;
    }

    private void
    CreateControlItems() {
      ITypeString ts;

      // Filled by CalculateReady with the joined not-ready cause texts.
      ts = DDK.CreateString( 257 );
      m_prop_NotReadyCauses = Device.CreateProperty( "NotReadyCauses", Resources.hidNotReadyCauses, ts );
      m_prop_NotReadyCauses.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Normal |
      Symbols.AuditLevel.Diagnostic | Symbols.AuditLevel.Debug;

      ts = DDK.CreateString( 129 );
      // A string of up to 129 characters; the value is read back through DemoFileName.
      m_prop_demoFileName = Device.CreateProperty( "DemoFileName", Resources.demo_file_name, ts );
      m_prop_demoFileName.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Diagnostic | Symbols.AuditLevel.Debug;
        m_prop_demoFileName.OnSetProperty += new SetPropertyEventHandler( On_DemoFileName );
    }

    private void CreateServiceLevelItems() {
      ITypeInt ti;
      // AcqState is both a user input (On_AcqState starts or stops acquisition) and a status echo
      // updated from DC:DATA,SET and PULSE:DATA,SET replies.
      ti = DDK.CreateInt  ( 0, 1 );
      ti.AddNamedValue( "Stopped", 0 );
      ti.AddNamedValue( "Running", 1 );
      m_prop_acqState = Device.CreateProperty( "AcqState", Resources.hidAcqState, ti );
      m_prop_acqState.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Debug;
      m_prop_acqState.OnSetProperty += new SetPropertyEventHandler( On_AcqState );

      // Lets a user send any command text; the single String parameter must be given.
      m_cmd_CmdString = Device.CreateCommand( "CmdString", Resources.hidCmdString );
      m_cmd_CmdString.OnCommand += new CommandEventHandler( On_CmdString );
      m_cmd_CmdString.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Debug;

      ITypeString ts_str = DDK.CreateString( 256 );
      IParameter p_string = m_cmd_CmdString.AddParameter( "String", Resources.hidString, ts_str );
      p_string.Required = true;
    }

    private void
    CreateDataProcessingItems() {
      ITypeInt ti;

      // Mode is display only: it is set once from the configuration as 0 for DC or 1 for pulse and
      // has no set handler.
      ti = m_ddk.CreateInt( 0, 1 );
      ti.AddNamedValue( "DC", 0 );
      ti.AddNamedValue( "Pulse", 1 );
      m_prop_Mode = Device.CreateProperty( "Mode", Resources.hidMode, ti );
      m_prop_Mode.AuditLevel = Symbols.AuditLevel.Diagnostic | Symbols.AuditLevel.Serious |
      Symbols.AuditLevel.Debug;
      // Any configuration that is not DC mode is shown as Pulse.
      m_prop_Mode.Update ( Driver.Cfg.IsDcMode() ? 0 : 1 );

      Device.OnPreflightEnd += new PreflightEventHandler( On_PreflightEnd );
      Device.OnTransferPreflightToRun += new PreflightEventHandler( On_PreflightToRun );

      // The range 2..60 with no decimals is narrowed to six legal rates; CheckDCR audits any other
      // value met during preflight.
      ITypeDouble td = m_ddk.CreateDouble( 2.0, 60.0, 0 );
      double[] legalDcrs = { 2.0, 5.0, 10.0, 20.0, 30.0, 60.0 };
      td.LegalValues = legalDcrs;
      for (int i=0; i<legalDcrs.GetLength(0); i++) {
        // Each legal rate is also registered as a named value with an empty name.
        td.AddNamedValue("", (double)legalDcrs.GetValue(i));
      }
      td.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.SamplingRate);
      m_prop_DCR = Device.CreateProperty( "Data_Collection_Rate", Resources.hidData_Collection_Rate, td );
      // Default rate 10 until a DC:DATA,SET or PULSE:DATA,SET reply or On_DCR changes it.
      m_prop_DCR.Update ( 10.0 );
      m_prop_DCR.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Normal |
      Symbols.AuditLevel.Debug;
      // On_DCR refuses changes while acquisition runs.
      m_prop_DCR.OnSetProperty += new SetPropertyEventHandler( On_DCR );
    }

    private void
    CreateInfoItems() {
        // Standard Ready property, 0 or 1; CalculateReady is the only place that rewrites it after
        // this initial 1.
        ITypeInt    ti_ready = m_ddk.CreateInt( 0, 1 );
        ti_ready.AddNamedValue( "NotReady", 0 );
        ti_ready.AddNamedValue( "Ready", 1 );
        m_prop_ready = m_dev.CreateStandardProperty( StandardPropertyID.Ready, ti_ready );
        // The device starts out ready until a cause appears.
        m_prop_ready.Update ( 1 );
        ITypeString ts_firmwareVersion = m_ddk.CreateString( 9 );       // length of "01.23.xx"
        m_prop_FirmwareVersion = Device.CreateProperty( "FirmwareVersion", Resources.hidFirmwareVersion, ts_firmwareVersion );
        m_prop_FirmwareVersion.AuditLevel = Symbols.AuditLevel.Diagnostic | Symbols.AuditLevel.Serious |
        Symbols.AuditLevel.Debug;
        ITypeString ts_serialNumber = m_ddk.CreateString( 17 );     // length of "AA-123456-0101234"
        m_prop_SerialNumber = Device.CreateStandardProperty( StandardPropertyID.Serial, ts_serialNumber );
        m_prop_SerialNumber.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Normal | Symbols.AuditLevel.Debug;

      ITypeInt ti = m_ddk.CreateInt  ( 0, 1 );
      ti.AddNamedValue( "Off", 0 );
      ti.AddNamedValue( "On", 1 );
      // CellState is echoed from SYSTEM:CELLS, DC:CELLS, PULSE:CELLS and the status bit words;
      // On_SetCellState turns the requested value into commands.
      m_prop_CellState = Device.CreateProperty( "CellState", Resources.hidCellState, ti );
      m_prop_CellState.OnSetProperty += new SetPropertyEventHandler( On_SetCellState );

      ITypeString ts_lastErrorText = m_ddk.CreateString( 256 );
      m_prop_LastErrorText = Device.CreateProperty( "LastErrorText", Resources.hidLastErrorText, ts_lastErrorText );
      m_prop_LastErrorText.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Debug;

      // The error code property covers 0..5400, the range of codes ParseError accepts.
      ITypeInt ti_lastErrorCode = m_ddk.CreateInt( 0, 5400 );
      m_prop_LastErrorCode = Device.CreateProperty( "LastErrorCode", Resources.hidLastErrorCode, ti_lastErrorCode );
      m_prop_LastErrorCode.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Debug;
    }

    private void
    CreateGuardCellItems() {

      ITypeInt ti;

      // Every guard-cell item below is hidden from the symbol table in pulse mode or when no guard
      // cell is configured.
      ti = m_ddk.CreateInt  ( 0, 1 );
      ti.AddNamedValue( "Off", 0 );
      ti.AddNamedValue( "On", 1 );
      m_prop_guardCellState = Device.CreateProperty( "GuardCell", Resources.hidGuardCell, ti );
      m_prop_guardCellState.Update((int)1);
      // Starts as On; DC status replies overwrite it from bit 0x04 of their fifth field.
      m_prop_guardCellState.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode() || !this.Driver.Cfg.IsGuardCellConfigured();

      ITypeDouble td = m_ddk.CreateDouble( MIN_POTENTIAL , MAX_POTENTIAL , 0 );
      td.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.MilliVoltDC);
      m_prop_guardCellPotential = Device.CreateProperty( "GuardCellPotential", Resources.hidGuardCellPotential, td );
      m_prop_guardCellPotential.Update ( 0 );
      m_prop_guardCellPotential.OnSetProperty += new SetPropertyEventHandler( On_SetGuardCellPotential );
      m_prop_guardCellPotential.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode() || !this.Driver.Cfg.IsGuardCellConfigured();

      // The guard current reuses the potential bounds, -2000..2000, with a nanoampere unit, and is
      // only written by status parsing.
      td = m_ddk.CreateDouble( MIN_POTENTIAL , MAX_POTENTIAL , 0 );
      td.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.NanoAmpereDC); ;
      m_prop_guardCellCurrent = Device.CreateProperty( "GuardCellCurrent", Resources.hidGuardCellCurrent, td );
      m_prop_guardCellCurrent.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Normal | Symbols.AuditLevel.Diagnostic;
      m_prop_guardCellCurrent.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode() || !this.Driver.Cfg.IsGuardCellConfigured();

      ti = m_ddk.CreateInt  ( 0, 1 );
      ti.AddNamedValue( "Off", 0 );
      ti.AddNamedValue( "On", 1 );
      // GuardCellClean enables the guard step of StartCellCleaning; off by default.
      m_prop_guardCellClean = Device.CreateProperty( "GuardCellClean", Resources.hidGuardCellClean, ti );
      m_prop_guardCellClean.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Normal | Symbols.AuditLevel.Diagnostic;
      m_prop_guardCellClean.Update( 0 );
      m_prop_guardCellClean.OnSetProperty += new SetPropertyEventHandler( On_SetGuardCellClean );
      m_prop_guardCellClean.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode() || !this.Driver.Cfg.IsGuardCellConfigured();

      td = m_ddk.CreateDouble( MIN_POTENTIAL , MAX_POTENTIAL , 0 );
      td.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.MilliVoltDC);
      m_prop_guardCellCleanPotential = m_dev.CreateProperty( "GuardCellCleanPotential", Resources.hidGuardCellCleanPotential, td );
      m_prop_guardCellCleanPotential.Update ( 0 );
      m_prop_guardCellCleanPotential.OnSetProperty += new SetPropertyEventHandler( On_SetGuardCellCleanPotential );
      m_prop_guardCellCleanPotential.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode() || !this.Driver.Cfg.IsGuardCellConfigured();

      // Guard cleaning time in seconds, 1.0 to 120.0 with one decimal; StartGuardCellCleaning
      // returns it as the guard timer delay.
      td = m_ddk.CreateDouble( 1.0, 120.0, 1);
      td.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Second);
      m_prop_guardCellCleanDuration = Device.CreateProperty( "GuardCellCleanDuration", Resources.hidGuardCellCleanDuration, td );
      m_prop_guardCellCleanDuration.Update ( (double)1 );
      m_prop_guardCellCleanDuration.OnSetProperty += new SetPropertyEventHandler( On_SetGuardCellCleanDuration );
      m_prop_guardCellCleanDuration.ExcludeFromSymbolTable = Driver.Cfg.IsPulseMode() || !this.Driver.Cfg.IsGuardCellConfigured();
    }

    private void
    CreateSecondCellItems() {
      ITypeInt ti;
      // NotUsed/Used mirror DC:CHAN 1 and 2; hidden when no second cell is configured or in pulse
      // mode.
      ti = DDK.CreateInt( 0, 1 );
      ti.AddNamedValue( "NotUsed", 0 );
      ti.AddNamedValue( "Used", 1 );
      m_prop_SecondCellState = Device.CreateProperty( "SecondCell", Resources.hidSecondCell, ti );
      m_prop_SecondCellState.OnSetProperty += new SetPropertyEventHandler( On_SetSecondCellState );
      m_prop_SecondCellState.Update (1);
      // The Update above runs before ExcludeFromSymbolTable is set, so the initial Used value is
      // set regardless of configuration.
      m_prop_SecondCellState.ExcludeFromSymbolTable = !Driver.Cfg.IsSecondCellConfigured() || Driver.Cfg.IsPulseMode();
    }

    private void CreateTemperatureItems() {
      ITypeInt itmp;
      // Each temperature item is hidden when no thermal organizer is configured, and the three
      // settable ones mark the device not ready at once when changed.
      itmp = DDK.CreateInt(0, 1);
      itmp.AddNamedValue("Off", 0);
      itmp.AddNamedValue("On", 1);
      m_prop_TempCtrl = Device.CreateProperty("TempCtrl", Resources.hidTempCtrl, itmp);
      m_prop_TempCtrl.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Diagnostic;
      m_prop_TempCtrl.Update(1);
      m_prop_TempCtrl.OnSetProperty += new SetPropertyEventHandler(On_SetTempCtrl);
      m_prop_TempCtrl.ExcludeFromSymbolTable = !Driver.Cfg.IsThermalOrganizerConfigured();
      m_prop_TempCtrl.ImmediateNotReady = true;

      // WaitForTempReady chooses whether CalculateReady takes temperature into account at all.
      itmp = DDK.CreateInt(0, 1);
      itmp.AddNamedValue("No", 0);
      itmp.AddNamedValue("Yes", 1);
      m_prop_WaitForTempReady = Device.CreateProperty("WaitForTempReady", Resources.hidWaitForTempReady, itmp);
      m_prop_WaitForTempReady.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Diagnostic;
      m_prop_WaitForTempReady.Update(1);    // temperature sub system ready is required
      m_prop_WaitForTempReady.OnSetProperty += new SetPropertyEventHandler(On_SetWaitForTempReady);
      m_prop_WaitForTempReady.ExcludeFromSymbolTable = !Driver.Cfg.IsThermalOrganizerConfigured();
      m_prop_WaitForTempReady.ImmediateNotReady = true;

      /* temperature is capable of 10.0 .. 60.0 C */
      ITypeDouble td;
      // Read-only actual temperature, fed by SYSTEM:HEAT,DISPLAY and set to null when
      // SYSTEM:HEAT,STATUS reports 0.
      td = DDK.CreateDouble(10.0, 60.0, 1);
      td.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.DegreeCelsius); ;
      m_prop_Temperature = Device.CreateProperty("Temperature", Resources.hidTemperature, td);
      m_prop_Temperature.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Diagnostic;
      m_prop_Temperature.ExcludeFromSymbolTable = !Driver.Cfg.IsThermalOrganizerConfigured();

      // nominal temperature 15..60 C
      itmp = DDK.CreateInt(15, 60);
      itmp.Unit = PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.DegreeCelsius); ;
      m_prop_Temperature_Nominal = Device.CreateProperty("TemperatureNominal", Resources.hidTemperature_Nominal, itmp);
      m_prop_Temperature_Nominal.AuditLevel = Symbols.AuditLevel.Serious | Symbols.AuditLevel.Diagnostic;
      // Nominal default 32 C; On_SetTemperature_Nominal sends new values and the SYSTEM:HEAT,TEMP
      // reply writes them back.
      m_prop_Temperature_Nominal.Update(32);
      m_prop_Temperature_Nominal.OnSetProperty += new SetPropertyEventHandler(On_SetTemperature_Nominal);
      m_prop_Temperature_Nominal.ExcludeFromSymbolTable = !Driver.Cfg.IsThermalOrganizerConfigured();
      m_prop_Temperature_Nominal.ImmediateNotReady = true;

    }

    #endregion DDK Events

    #region Send and receive

    /// <summary>
    /// Must run before any TaskSend, since TaskSend drops commands while the queue is null; the
    /// queue is wrapped with Queue.Synchronized because handlers and timer threads enqueue while
    /// ProcessSendQueue dequeues.
    /// </summary>
    internal void
    Connect() {
      m_SendQueue = Queue.Synchronized( new Queue() );    // set up sends
      m_isDisconnecting = false;                          // we are connecting

        // Initial Setting For Acquisition State
      m_prop_acqState.Update(0);
      // Both the displayed and the remembered acquisition state start as stopped on each connect.
      m_last_acqState = 0;

        // Data rate decleration
      m_cntPollThermalOrganizer = 0;

      // general information

      TaskSend( "SYSTEM:REMOTE,VERSION" );
      // The version query comes first so a serial number mismatch aborts the connection before
      // later queries matter; the status reply then checks self-test state and installed modules.
      TaskSend( "SYSTEM:STATUS"         );
      TaskSend( "SYSTEM:SELFTEST"       );
      TaskSend( "SYSTEM:REMOTE,NORM" );
      // NORM and LOCK are each queried first and then set to 1, and DISPLAY is set to 0; the NORM
      // reply with -1 aborts the connection.
      TaskSend( "SYSTEM:REMOTE,NORM",   1  );
      TaskSend( "SYSTEM:REMOTE,LOCK"    );
      TaskSend( "SYSTEM:REMOTE,LOCK",   1  );
      TaskSend( "SYSTEM:REMOTE,DISPLAY",0  );
      TaskSend( "SYSTEM:CELLS"          );

      // relays
      // offset: n-1
      TaskSend( "SYSTEM:CONTACT,1"      );
      // One query per relay; each reply's index is shifted down by one before it reaches
      // Driver.Relay.
      TaskSend( "SYSTEM:CONTACT,2"      );
      TaskSend( "SYSTEM:CONTACT,3"      );
      TaskSend( "SYSTEM:CONTACT,4"      );
      TaskSend( "SYSTEM:CONTACT,5"      );

      // thermal control
      if( Driver.Cfg.IsThermalOrganizerConfigured() ) {
        // Reads nominal temperature, actual temperature, status and heater power so CalculateReady
        // has all four inputs.
        TaskSend( "SYSTEM:HEAT,TEMP"      );
        TaskSend( "SYSTEM:HEAT,DISPLAY"   );
        TaskSend( "SYSTEM:HEAT,STATUS"    );
        TaskSend( "SYSTEM:HEAT,POWER"     );
      }

      // DC stuff
      if( Driver.Cfg.IsDcMode() ) {
        // DC mode: the module is switched on and status enabling is set to 0, then status, channel
        // count, guard, cells, autozero, data settings and channel 1 settings are read.
        TaskSend( "DC:RUN",           1  );
        TaskSend( "DC:STATUS,ENABLE", 0  );
        TaskSend( "DC:FETCH,STATUS"      );

        TaskSend( "DC:CHAN"              );
        TaskSend( "DC:GUARD"             );
        TaskSend( "DC:CELLS"             );
        TaskSend( "DC:AUTOZ"             );
        TaskSend( "DC:DATA,SET"          );

        TaskSend( "DC:POTL1"             );
        TaskSend( "DC:RANGE1"            );
        TaskSend( "DC:FILTER1"           );
        TaskSend( "DC:OFFSET1"           );
        TaskSend( "DC:OUTPUT1"           );

        // Channel 2 settings are only read when a second cell is configured.
        if( Driver.Cfg.IsSecondCellConfigured() ) {
          TaskSend( "DC:POTL2"             );
          TaskSend( "DC:RANGE2"            );
          TaskSend( "DC:FILTER2"           );
          TaskSend( "DC:OFFSET2"           );
          TaskSend( "DC:OUTPUT2"           );
        }
      }

      // pulse stuff
      if( Driver.Cfg.IsPulseMode() ) {
        // Pulse mode mirrors the DC start-up: run, set status enabling to 0, fetch status, then
        // download the full waveform and read setpoints, acquisition delay, range, filter, offset,
        // output, cells and data settings.
        TaskSend( "PULSE:RUN",           1      );
        TaskSend( "PULSE:STATUS,ENABLE", 0      );
        TaskSend( "PULSE:FETCH,STATUS"          );
        TaskSend( "PULSE:DOWNLOAD"              );

        TaskSend( "PULSE:SETPOINT,1"            );
        TaskSend( "PULSE:SETPOINT,2"            );
        TaskSend( "PULSE:SETPOINT,3"            );
        TaskSend( "PULSE:SETPOINT,4"            );
        TaskSend( "PULSE:ACQ,1"                 );
        TaskSend( "PULSE:RANGE"                 );
        TaskSend( "PULSE:FILTER"                );
        TaskSend( "PULSE:OFFSET"                );
        TaskSend( "PULSE:OUTPUT"                );
        TaskSend( "PULSE:CELLS"                 );
        TaskSend( "PULSE:DATA,SET"              );
      }

      // Clears any autozero state left from an earlier session so Ready is not held low by it.
      m_AutozeroInProgress = false;
    }

    ////////////////////////////////

    internal void
    CheckDataTimeout() {
      // Reports a data stall at most once per two minutes: the reference time is reset after each
      // report and kept current while idle, so timing starts when acquisition starts.
      if ( Driver.IsAcqRunning() ) {
        int maxTimeout = 2;      // minutes
        // With maxTimeout 2, a gap of 2.5 minutes since the last data line triggers the error and
        // ends the run through Driver.NoMoreData.
        bool triggerTimeout = (System.DateTime.Now - m_mostRecentDataTime).TotalMinutes > maxTimeout;
        if ( triggerTimeout ) {
          string errMsg = string.Format(CultureInfo.InvariantCulture, Resources.err_data_timeout, maxTimeout);
          Device.AuditMessage( Symbols.AuditLevel.Error, errMsg );
          Driver.NoMoreData();
          m_mostRecentDataTime = System.DateTime.Now;
        }
      }
      else {
        m_mostRecentDataTime = System.DateTime.Now;
      }
    }

    ////////////////////////////////

   internal void
    DoPoll() {
      // No polling once Disconnect has started, so no new queries are added to the shutdown
      // sequence.
      if( m_isDisconnecting )
        return;


      if( Driver.Cfg.IsPulseMode() ) {
        TaskSend( "PULSE:FETCH,STATUS" );
      }

      if( Driver.Cfg.IsDcMode() ) {
        TaskSend( "DC:FETCH,STATUS"    );
        // The autozero query is repeated on each poll so the DC:AUTOZ reply can clear
        // m_AutozeroInProgress once the device reports 0.
        TaskSend( "DC:AUTOZ"           );
      }

      PollThermalOrganizerStatus();
    }

    ////////////////////////////////

    private void
    PollThermalOrganizerStatus() {
      // Post-increment makes the first call (count 0) send, then every tenth call; at a 333 ms
      // poll interval that is every 3.33 s, at 2000 ms every 20 s.
      if ( ((m_cntPollThermalOrganizer++) % 10) == 0 && Driver.Cfg.IsThermalOrganizerConfigured() ) {
        TaskSend( "SYSTEM:HEAT,DISPLAY"  );
      }
    }

    ////////////////////////////////
    internal void AbortConnect( string message ) {
      // Audits the reason, then empties and drops the queue; afterwards TaskSend discards commands
      // and ProcessSendQueue and Disconnect skip their work.
      Device.AuditMessage( Symbols.AuditLevel.Error, message );
      m_SendQueue.Clear();
      m_SendQueue = null;
    }

    internal void
    Disconnect() {
      // The flag is set first so DoPoll and StartCellCleaning stop adding work while shutdown
      // commands are queued.
      m_isDisconnecting = true;                       // immediately tell everyone we want
      if( m_SendQueue != null ) {                     // if not already terminating...
        if( Driver.Cfg.IsPulseMode() ) {
          TaskSend( "PULSE:STATUS,ENABLE", 0 );       // ask to stop polling
          TaskSend( "PULSE:RUN",           0 );       // we're done with the pulse module
        }
        if( Driver.Cfg.IsDcMode() ) {                    // if DC stuff
          TaskSend( "DC:STATUS,ENABLE", 0 );          // ask to stop DC polling
          TaskSend( "DC:RUN",           0 );          // we're done with the DC module
        }
        TaskSend( "SYSTEM:CELLS", 0 );
        TaskSend( "SYSTEM:REMOTE,LOCK", 0 );    // this command unlock front panel
        TaskSend( "SYSTEM:REMOTE,NORM", 0 );        // return unit to local control

        // Drains the queue, pausing a second after each pass, until it is empty; the queue is then
        // set to null so later TaskSend calls do nothing.
        while( m_SendQueue.Count > 0 ) {             // while something is still in the queue...
          ProcessSendQueue();                       // ...service it
          Thread.Sleep( 1000 );                     // ...give it time
        }
        m_SendQueue = null;                       // terminate the send queue
      }
    }

    /////////////////////////////////////////////////////////////////////////
    #region CouloChemIII_Main.OnTextModeResponse

    public void
    OnTextModeResponse( string response ) {
      // Any parse failure other than NotSupportedException is logged as an unknown response at
      // Status level and otherwise ignored, so one bad reply does not stop processing.
      try {
        ParseResponse( response );
      } catch( NotSupportedException ) {                        // bubble up
        throw;
      } catch {                                                 // ignore failures
        // This also catches the FormatException thrown for unknown keywords and unknown error
        // codes, and index or number parse errors from short or malformed replies.
        string logMessage = string.Format(Resources.unknown_response, response);
        Device.AuditMessage( Symbols.AuditLevel.Status, logMessage );
      }
    }

    #endregion CouloChemIII_Main.OnTextModeResponse

    /////////////////////////////////////////////////////////////////////////
    #region ParseResponse

    private void
    ParseResponse( string response ) {
      // Only trailing newlines are stripped; other whitespace stays in the fields.
      response = response.TrimEnd( '\n' );
      // Error replies are tied to the ID of the last command sent, which ParseError uses in its
      // audit text and to cancel an autozero.
      if( response.StartsWith( "ERROR" ) ) {
        ParseError( response, Driver.Comm.LastID() );
      } else {
        ParsePropertyUpdate( response );
      }
    }

    #endregion ParseResponse

    /////////////////////////////////////////////////////////////////////////
    #region ParsePropertyUpdate

    #pragma warning disable 162
    #pragma warning disable 219

    private void
    ParsePropertyUpdate( string response ) {
      // Module, node and sub-node arrive as separate comma fields, so e.g. eval[0] is "SYSTEM",
      // eval[1] "REMOTE" and eval[2] "VERSION", and values follow from index 2 or 3.
      string[] eval = response.Split( ',' );

      // Any unknown keyword at any level throws FormatException, which OnTextModeResponse reports
      // as an unknown response.
      switch( eval[0] ) {                               // device

        case "SYSTEM": {                                // top level tree for whole device

          switch( eval[1] ) {                           // first node

            /////////////////////////////
            case "REMOTE": {            // "SYSTEM:REMOTE"
              switch( eval[2] ) {
                case "VERSION": {       // "SYSTEM:REMOTE,VERSION"
                                        // "r1, 2, 000-000, 01.23.30, single, Dec 17 2012 at 00:50:08, 120XD-00-130922-05"
                  m_prop_FirmwareVersion.Update ( eval[3].Trim( '"' ) );
                  // Firmware comes from field 3 with its quotes removed and the serial number from
                  // field 6.
                  m_prop_SerialNumber   .Update ( eval[6] );
                  // verify serial number before further processing take place
                  if ( !Driver.Cfg.NeedsEmulator && (Driver.Cfg.UsbSerialNumber != eval[6]) ) {
                    // Outside emulation, a serial number differing from the configured USB serial
                    // aborts the connection with both values in the message.
                    string message = String.Format(CultureInfo.InvariantCulture, Resources.SN_unexpected, Driver.Cfg.UsbSerialNumber, eval[6]);
                    Driver.AbortConnect( message );
                  }
                  break;
                }
                case "NORM": {          // "SYSTEM:REMOTE,NORM"
                  // A value of -1 means the unit could not be put under remote control, and the
                  // connection is aborted.
                  int error = int.Parse( eval[3] );
                  if ( error == -1) {
                    Driver.AbortConnect( Resources.Cant_connect );
                  }
                  break;
                }
                case "LOCK": {          // "SYSTEM:REMOTE,LOCK"
                  // Do nothing. The command just lock the front panel keys.
                  break;
                }
                case "DISPLAY": {       // "SYSTEM:REMOTE,DISPLAY"
                                        // just a response for device display change
                  break;
                }
                default: {
                  throw new System.FormatException();
                }
              }
              break;
            }

            /////////////////////////////
            case "STATUS": {            // "SYSTEM:STATUS,99" or "SYSTEM:STATUS,1 to 199"
              // Self-test codes 1-90 and 101-190 (running), 99 and 199 abort the connection; 999
              // and 1000 only add a note, and any other value falls through to the subsystem and
              // module checks.
              int status = int.Parse( eval[2] );
              if ( (status >=   1) && (status <=  90) ) {
                string errMsg1 = String.Format(CultureInfo.InvariantCulture, Resources.err_SelftestRunning, status);
                Driver.AbortConnect( errMsg1 );
                break;
              }
              if ( (status >= 101) && (status <= 190) ) {
                string errMsg2 = String.Format(CultureInfo.InvariantCulture, Resources.err_SelftestRunning, status);
                Driver.AbortConnect( errMsg2 );
                break;
              }
              if ( status == 99 ) {
                Driver.AbortConnect( Resources.msg_SelftestCompleted );
                break;
              }
              if ( status == 199 ) {
                Driver.AbortConnect( Resources.err_SelftestFailed );
                break;
              }
              if ( status == 999 ) {
                Device.AuditMessage( Symbols.AuditLevel.Note, Resources.msg_SelftestSkipped );
              } else if ( status == 1000) {
                Device.AuditMessage( Symbols.AuditLevel.Note, Resources.msg_SelftestCompleted );
              }


              // Subsystem codes 3, 9 and 101 abort and return at once; codes not listed are
              // ignored.
              switch( int.Parse( eval[3] ) ) {              // subsystem status
                case 1:     // basic unit function has failed
                case 2:     // basic unit function has failed
                  break;
                case 3: {   // zero calibrat_ion of the DAC of a channel has failed
                  Driver.AbortConnect( Resources.err_ZeroCalibration );
                  return;
                }
                case 4:     // must be 0
                case 5:     // must be 0
                case 8:     // must be 1
                  break;
                case 9: {   // DC and pulse modules are configured differently
                  Driver.AbortConnect( Resources.err_LocalEdit );
                  return;
                }
                case 101: { // operating mode of the instrument is local value
                  Driver.AbortConnect( Resources.err_LocalRun );
                  return;
                }
              }

              // Field 7 is a module bit mask: 1 DC, 2 pulse, 4 thermal organizer; e.g. 5 has DC
              // and thermal but no pulse, so a pulse configuration aborts while a DC one proceeds.
              int modules = int.Parse( eval[7] );
              if ( ((modules & 1) == 0) && Driver.Cfg.IsDcMode() ) {
                Driver.AbortConnect( Resources.DC_configured );
                break;
              }
              if ( ((modules & 2) == 0) && Driver.Cfg.IsPulseMode() ) {
                Driver.AbortConnect( Resources.Pulse_configured );
                break;
              }
              if ( ( (modules & 4) == 0) && Driver.Cfg.IsThermalOrganizerConfigured() ) {
                // A thermal organizer mismatch in either direction is only audited and does not
                // abort.
                Device.AuditMessage( Symbols.AuditLevel.Status, Resources.TO_configured  );
              }
              if ( ( (modules & 4) == 4) && !Driver.Cfg.IsThermalOrganizerConfigured() ) {
                Device.AuditMessage( Symbols.AuditLevel.Status, Resources.TO_not_configured  );
              }
              break;
            }

            /////////////////////////////
            case "SELFTEST":    break;  // SYSTEM:SELFTEST - do nothing for this command

            /////////////////////////////
            case "CELLS": {            // "SYSTEM:CELLS"
              int value = int.Parse( eval[2] );
              m_prop_CellState.Update ( value );
              break;
            }

            /////////////////////////////
            case "HEAT": {              // SYSTEM:HEAT
              switch( eval[2] ) {
                case "TEMP": {          // SYSTEM:HEAT,TEMP
                  // The nominal temperature is taken as an integer, and readiness is recomputed
                  // because it is compared with the actual temperature.
                  int temp   = int.Parse( eval[3] );
                  m_prop_Temperature_Nominal.Update( temp );
                  CalculateReady();
                  break;
                }
                case "DISPLAY": {       // SYSTEM:HEAT,DISPLAY
                  // Parsed with the invariant culture, so a decimal point is expected whatever the
                  // local settings.
                  double value = this.ParseDouble(eval[3]);
                  m_prop_Temperature.Update( value );
                  CalculateReady();
                  break;
                }
                case "STATUS": {        // SYSTEM:HEAT,STATUS
                  // Status 0 also clears the actual temperature to null, which skips the
                  // temperature difference test in CalculateReady.
                  m_tempStatus = int.Parse (eval[3] );
                  if (m_tempStatus == 0)
                    m_prop_Temperature.Update( null );
                  CalculateReady();
                  break;
                }
                case "POWER": {      // SYSTEM:HEAT,POWER
                  int value = int.Parse( eval[3] );
                  m_prop_TempCtrl.Update( value );
                  CalculateReady();
                  break;
                }
                default: {
                  throw new System.FormatException();
                }
              }
              break;
            }

            /////////////////////////////
            case "CONTACT": {           // SYSTEM:CONTACT
              // Reply indices start at 1 and are shifted down by one, so "1" addresses
              // Driver.Relay(0); relays that are not present are skipped.
              uint index = uint.Parse( eval[2] ) - 1;
              int value  = int.Parse( eval[3] );
              if ( Driver.Relay(index) != null ) Driver.Relay(index).State = value;
              break;
            }

            default: {
              throw new System.FormatException();
            }
          }
          break;
        }

        ///////////////////////////////////////////////////////////////////////
        //
        //  DC module
        //
        /////////////////////////////////////////////////////////////////////
        case "DC": {                                    // DC module

          switch( eval[1] ) {
            /////////////////////////////
            case "CHAN": {              // DC:CHAN
              // 1 means one channel (second cell not used) and 2 means two channels; other values
              // are ignored.
              int value  = int.Parse( eval[2] );
              if ( value == 1 ) m_prop_SecondCellState.Update ( 0 ); // Not used
              if ( value == 2 ) m_prop_SecondCellState.Update ( 1 ); // Used
              break;
            }

            /////////////////////////////
            case "GUARD": {             // DC:GUARD
              // While cleaning runs, the guard potential is also logged, recording the cleaning
              // potential and its restore.
              m_prop_guardCellPotential.Update ( (int)int.Parse( eval[2] ) );
              if (m_CellCleaningInProgress)
                m_prop_guardCellPotential.LogValue();
              break;
            }

            /////////////////////////////
            case "CELLS": {             // DC:CELLS
              int value = int.Parse( eval[2] );
              m_prop_CellState.Update ( value );
              break;
            }

            /////////////////////////////
            case "RUN":         break;  // DC:RUN         - do nothing for this command
            /////////////////////////////
            case "AUTOZ": {             // DC:AUTOZ
              // 0 ends the autozero; 1, 2 and 3 all keep it in progress; anything else throws
              // FormatException.
              switch( int.Parse( eval[2] ) ) {
                case 0:
                  m_AutozeroInProgress=false;
                  break;
                case 1:
                  m_AutozeroInProgress=true;  //Autozeroing is initiated
                  break;
                case 2:
                  m_AutozeroInProgress=true;  //Autozeroing is in progress
                  break;
                case 3:
                  m_AutozeroInProgress=true;  //Compensation is in progress
                  break;
                default:
                  throw new System.FormatException();
              }
              CalculateReady();
              break;
            }

            /////////////////////////////
            case "DATA": {              // DC:DATA
              if ( eval[2] == "SET" ) {
                // A SET reply reports acquisition on or off in field 3; other DATA lines are
                // measurement points handled below.
                int dataState = int.Parse( eval[3] );
                if ( dataState != 0 ) {
                  m_prop_acqState.Update ( 1 );
                  Device.DelayTermination = true;
                } else {
                  // Only a Running-to-Stopped change starts cell cleaning, which sets
                  // DelayTermination itself; a stop while already stopped clears DelayTermination
                  // directly.
                  if ( m_prop_acqState.Value != null && m_prop_acqState.Value == 1 ) {
                    StartCellCleaning();
                    m_prop_acqState.Update ( 0 );
                  } else {
                    m_prop_acqState.Update ( 0 );
                    Device.DelayTermination = false;
                  }
                }
                CalculateReady();

                // The same field 3 is then mapped to a rate: 1..6 give 2, 5, 10, 20, 30 and 60,
                // e.g. "3" gives 10.0; 0 or any other value leaves DCR untouched.
                double? dcr = null;
                switch( int.Parse( eval[3] ) ) {              // new DCR value
                  case 1:   dcr = 2.0;   break;
                  case 2:   dcr = 5.0;   break;
                  case 3:   dcr = 10.0;  break;
                  case 4:   dcr = 20.0;  break;
                  case 5:   dcr = 30.0;  break;
                  case 6:   dcr = 60.0;  break;
                }
                if ( dcr == null ) break;                   // invalid entry
                m_prop_DCR.Update ( dcr );                  // save new value
                break;
              }
              // A data point refreshes the stall timer used by CheckDataTimeout before the values
              // are stored.
              m_mostRecentDataTime = System.DateTime.Now;
              ParseDcDataStream( eval );
              break;
            }

            /////////////////////////////
            case "STATUS": {            // DC:STATUS
              switch( eval[2] ) {
                case "ENABLE": {        // DC:STATUS,ENABLE
                  // Enable or disable Async. polling for different devices
                  break;
                }
                default: {
                  // Any STATUS sub-node other than ENABLE is an asynchronous status line;
                  // ParseDcAsyncStatus tells single from dual by field count.
                  ParseDcAsyncStatus( eval );
                  break;
                }
              }
              break;
            }

            /////////////////////////////
            case "FETCH": {             // DC:FETCH
              switch( eval[2] ) {
                case "STATUS": {        // DC:FETCH,STATUS
                  // FETCH sub-nodes other than STATUS are ignored without error.
                  ParseDcFetchStatus( eval );
                  break;
                }
              }
              break;
            }

            /////////////////////////////
            case "POTL1": {             // DC:POTL1
              // Potential settings for a channel that does not exist are dropped; the potential is
              // logged while cleaning so the changes are kept.
              if (null != Driver.Channel (0) )
              {
              Driver.Channel(0).Potential = (int)int.Parse( eval[2] );
              if (m_CellCleaningInProgress)
                Driver.Channel(0).LogPotential();
              }

              break;
            }

            /////////////////////////////
            case "POTL2": {             // DC:POTL2
              if (null != Driver.Channel (1) )
              {
              Driver.Channel(1).Potential = (int)int.Parse( eval[2] );
              if (m_CellCleaningInProgress)
                Driver.Channel(1).LogPotential();
              }

              break;
            }

            /////////////////////////////
            // Do not need to compute noise and dead volume as long as we set the unit manually,
            // however now it is only set to 2 ranges
            case "RANGE1": {            // DC:RANGE1
              if (null != Driver.Channel (0) )
              {
              // The gain range is stored as received; no noise or dead-volume values are derived
              // from it.
              Driver.Channel(0).GainRangeDC = int.Parse( eval[2] );
              }
              break;
            }

            /////////////////////////////
            case "RANGE2": {            // DC:RANGE2
              if (null != Driver.Channel (1) )
              {
              Driver.Channel(1).GainRangeDC = int.Parse( eval[2] );
              }
              break;
            }

            /////////////////////////////
            case "FILTER1": {           // DC:FILTER1
              double filter;
              // Only the low four bits choose the filter: codes 0..6 map to 0, 0.2, 0.5, 1, 2, 5
              // and 10, e.g. "18" gives 18 & 15 = 2, so 0.5; codes 7..15 throw.
              switch( int.Parse( eval[2] ) & 0x0F ) {                 // allow full
                case  0:        filter =  0.0;    break;
                case  1:        filter =  0.2;    break;
                case  2:        filter =  0.5;    break;
                case  3:        filter =  1.0;    break;
                case  4:        filter =  2.0;    break;
                case  5:        filter =  5.0;    break;
                case  6:        filter = 10.0;    break;
                default:
                  throw new System.FormatException();
              }
              // The filter code is validated before the channel check, so a bad code throws even
              // when channel 1 is absent.
              if (null != Driver.Channel (0) )
                Driver.Channel(0).FilterConstantDC = filter;
              break;
            }

            /////////////////////////////
            case "FILTER2": {           // DC:FILTER2
              double filter;
              switch( int.Parse( eval[2] ) & 0x0F ) {                 // allow full
                case  0:        filter =  0.0;    break;
                case  1:        filter =  0.2;    break;
                case  2:        filter =  0.5;    break;
                case  3:        filter =  1.0;    break;
                case  4:        filter =  2.0;    break;
                case  5:        filter =  5.0;    break;
                case  6:        filter = 10.0;    break;
                default:
                  throw new System.FormatException();
              }
              if (null != Driver.Channel (1) )
                Driver.Channel(1).FilterConstantDC = filter;
              break;
            }

            /////////////////////////////
            case "OFFSET1": {           // DC:OFFSET1
              if (null != Driver.Channel (0) )
              {
              Driver.Channel(0).OffsetDC = (int)int.Parse( eval[2] );
              }
              break;
            }

            /////////////////////////////
            case "OFFSET2": {           // DC:OFFSET2
              if (null != Driver.Channel (1) )
              {
              Driver.Channel(1).OffsetDC = (int)int.Parse( eval[2] );
              }
              break;
            }

            /////////////////////////////
            case "OUTPUT1": {           // DC:OUTPUT1
              double outputVoltage;
              // Codes 0..3 give -1, -0.1, 0.1 and 1 volts; the sign later decides whether
              // ParseDcDataStream negates this channel's data.
              switch( int.Parse( eval[2] ) ) {
                case 0:  outputVoltage = -1.0;    break;
                case 1:  outputVoltage = -0.1;    break;
                case 2:  outputVoltage = 0.1;     break;
                case 3:  outputVoltage = 1.0;     break;
                default:
                  // Unlike the pulse output reply, an unknown DC output code falls back to 1.0
                  // without error.
                  outputVoltage = 1.0 ;    break;
              }
              if (null != Driver.Channel (0) )
              {
                Driver.Channel(0).OutputVoltageDC = outputVoltage;
              }
              break;
            }

            /////////////////////////////
            case "OUTPUT2": {           // DC:OUTPUT2
              double outputVoltage;
              switch( int.Parse( eval[2] ) ) {
                case 0:  outputVoltage = -1.0;    break;
                case 1:  outputVoltage = -0.1;    break;
                case 2:  outputVoltage = 0.1;     break;
                case 3:  outputVoltage = 1.0;     break;
                default:
                  outputVoltage = 1.0 ;    break;
              }
              if (null != Driver.Channel (1) )
              {
                Driver.Channel(1).OutputVoltageDC = outputVoltage;
              }
              break;
            }

            /////////////////////////////
            default: {
              // An unknown DC node throws FormatException, reported as an unknown response.
              throw new System.FormatException();
            }
          }
          break;
        }

        ///////////////////////////////////////////////////////////////////////
        //
        //  Pulse module
        //
        /////////////////////////////////////////////////////////////////////
        case "PULSE": {                                 // pulse module

          switch( eval[1] ) {

        /////////////////////////////////////////////////////////////////
        //
        //  Setpoint
        //
        /////////////////////////////////////////////////////////////////

            /////////////////////////////
            case "SETPOINT": {          // PULSE:SETPOINT
              // Setpoint replies are only checked for a valid index 1..4; their values are not
              // used.
              switch( eval[2] ) {
                case "1":  break;
                case "2":  break;
                case "3":  break;
                case "4":  break;
                default:  throw new System.FormatException();
              }
              break;
            }

        /////////////////////////////////////////////////////////////////
        //
        //  Acquisition delay
        //
        /////////////////////////////////////////////////////////////////

            /////////////////////////////
            case "ACQ": {               // PULSE:ACQ
              switch( eval[2] ) {
                // Only acquisition channel 1 is accepted; its delay goes to channel 0.
                case "1": {             // PULSE:ACQ,1
                  if (null != Driver.Channel (0) )
                    Driver.Channel(0).AcquisitionDelay = int.Parse( eval[3] );
                  break;
                }
                default:  throw new System.FormatException();
              }
              break;
            }

            /////////////////////////////
            // Do not need to compute noise and dead volume as long as we set the unit manually,
            // however now it is only set to 2 ranges
            case "RANGE": {             // PULSE:RANGE
              if (null != Driver.Channel (0) )
              {
                Driver.Channel(0).GainRangePulse = int.Parse( eval[2] );
              }
              break;
            }

            /////////////////////////////
            case "FILTER": {            // PULSE:FILTER
              if (null != Driver.Channel (0) )
                Driver.Channel(0).FilterConstantPulse = int.Parse( eval[2] );
              break;
            }

            /////////////////////////////
            case "OFFSET": {            // PULSE:OFFSET
              if (null != Driver.Channel (0) )
              {
                Driver.Channel(0).OffsetPulse = (int)int.Parse( eval[2] );
              }
              break;
            }

            /////////////////////////////
            case "OUTPUT": {            // PULSE:OUTPUT
              double outputVoltage;
              // Codes 0..3 give -1, -0.1, 0.1 and 1 volts; any other code throws before the
              // channel is touched.
              switch( int.Parse( eval[2] ) ) {
                case  0:        outputVoltage = -1.0;        break;
                case  1:        outputVoltage = -0.1;        break;
                case  2:        outputVoltage =  0.1;        break;
                case  3:        outputVoltage =  1.0;        break;
                default:
                  throw new System.FormatException();
              }
              if (null != Driver.Channel (0) )
                Driver.Channel(0).OutputVoltagePulse = outputVoltage;
              break;
            }

            /////////////////////////////
            case "CELLS": {             // PULSE:CELLS
              int value = int.Parse( eval[2] );
              m_prop_CellState.Update ( value );
              break;
            }

            /////////////////////////////
            case "RUN":         break;  // PULSE:RUN      - do nothing for this command
            case "AUTOZ":       break;  // PULSE:AUTOZ

            /////////////////////////////
            case "DATA": {              // PULSE:DATA
              // Same on/off handling as the DC branch but with no cell cleaning: a stop always
              // clears AcqState and DelayTermination.
              if ( eval[2] == "SET" ) {
                int dataState = int.Parse( eval[3] );
                if ( dataState != 0 ) {
                  m_prop_acqState.Update ( 1 );
                  Device.DelayTermination = true;
                } else {
                  m_prop_acqState.Update ( 0 );
                  Device.DelayTermination = false;
                }
                CalculateReady();

                double? dcr = null;
                // Field 3 is mapped to a rate as in the DC branch; e.g. "6" gives 60.0, and 0
                // leaves DCR unchanged.
                switch( int.Parse( eval[3] ) ) {              // new DCR value
                  case 1:   dcr =  2.0;  break;
                  case 2:   dcr =  5.0;  break;
                  case 3:   dcr = 10.0;  break;
                  case 4:   dcr = 20.0;  break;
                  case 5:   dcr = 30.0;  break;
                  case 6:   dcr = 60.0;  break;
                }
                if ( dcr == null ) break;                   // invalid entry
                m_prop_DCR.Update ( dcr );                  // save new value
                break;
              }
              m_mostRecentDataTime = System.DateTime.Now;
              ParsePulseDataStream( eval );
              break;
            }

            /////////////////////////////
            case "STATUS": {            // PULSE:STATUS
              switch( eval[2] ) {
                case "ENABLE": {        // PULSE:STATUS,ENABLE
                  // Enable or disable Async. polling for different devices
                  break;
                }
                default: {
                  ParsePulseStatus( eval );
                  break;
                }
              }
              break;
            }

            /////////////////////////////
            case "FETCH": {             // PULSE:FETCH
              switch( eval[2] ) {
                case "STATUS": {        // PULSE:FETCH,STATUS
                  ParsePulseFetchStatus( eval );
                  break;
                }
              }
              break;
            }

            /////////////////////////////
            case "DOWNLOAD": {          // PULSE:DOWNLOAD
              double outputVoltage;
              // The output code in field 16 is validated first, so a bad code throws before any
              // waveform value is written.
              switch( int.Parse( eval[16] ) ) {
                case  0:   outputVoltage = -1.0;  break;
                case  1:   outputVoltage = -0.1;  break;
                case  2:   outputVoltage =  0.1;  break;
                case  3:   outputVoltage =  1.0;  break;
                default: throw new System.FormatException();
              }
              if (null != Driver.Channel (0) )
              {
                // Fields 6..9 hold the four pulse widths, 10..13 the four potentials, then delay,
                // gain, output code, offset and filter in 14..18.
                Driver.Channel(0).E1PulseWidth      = int.Parse( eval[ 6] );
                Driver.Channel(0).E2PulseWidth      = int.Parse( eval[ 7] );
                Driver.Channel(0).E3PulseWidth      = int.Parse( eval[ 8] );
                Driver.Channel(0).E4PulseWidth      = int.Parse( eval[ 9] );

                Driver.Channel(0).E1Potential       = int.Parse( eval[10] );
                Driver.Channel(0).E2Potential       = int.Parse( eval[11] );
                Driver.Channel(0).E3Potential       = int.Parse( eval[12] );
                Driver.Channel(0).E4Potential       = int.Parse( eval[13] );

                Driver.Channel(0).AcquisitionDelay  = int.Parse( eval[14] );
                Driver.Channel(0).GainRangePulse    = int.Parse( eval[15] );
                Driver.Channel(0).OutputVoltagePulse= outputVoltage;
                Driver.Channel(0).OffsetPulse       = int.Parse( eval[17] );
                Driver.Channel(0).FilterConstantPulse= (int)int.Parse( eval[18] );
              }
              break;
            }

            /////////////////////////////
            default:
              throw new System.FormatException();
          }
          break;
        }

        ///////////////////////////////////////////////////////////////////////
        //
        //  Anything else
        //
        /////////////////////////////////////////////////////////////////////
        default: {
          // An unknown module keyword throws FormatException, reported as an unknown response.
          throw new System.FormatException();
        }
      }
    }

    #pragma warning restore 219
    #pragma warning restore 162

    #endregion ParsePropertyUpdate

    /////////////////////////////////////////////////////////////////////////
    #region ParseDcDataStream

    private void
    ParseDcDataStream( string[] resp ) {
      // Field 2 is the timestamp and field 3 the first channel's value; the demo offset from
      // Driver.Comm is added to the timestamp before storing.
      int timestampMs = TimestampMs( resp[2] );
      timestampMs += Driver.Comm.DemoOffsetMs();
      System.Diagnostics.Trace.WriteLine( string.Format(CultureInfo.CurrentCulture, "DC,DATA(timeStampMs)\t{0}", timestampMs) );

      double signalQ = ParseDouble( resp[3] );
      // A negative output voltage on the channel flips the sign, so a reading of 120 is stored as
      // -120 when the output is -1 V.
      if ( (Driver.Channel(0) != null) && (Driver.Channel(0).OutputVoltageDC < 0.0) ) {
        signalQ *= -1;
      }
      if ( Driver.Channel(0) != null ) Driver.Channel(0).StorePoint( timestampMs, signalQ );

      // A fifth field carries the second channel's value, stored with the same timestamp and its
      // own sign rule.
      if( resp.Length > 4 ) {                                   // if dual will contain (0) 0 (1) date (2) mm:ss.sss (3) value
        double signalR = ParseDouble( resp[4] );
        if ( (Driver.Channel(1) != null) && (Driver.Channel(1).OutputVoltageDC < 0.0) ) {
          signalR *= -1;
        }
        if ( Driver.Channel(1) != null ) Driver.Channel(1).StorePoint( timestampMs, signalR );
      }

      // Inject Another fake signal for Emulation Mode
        if ( (Driver.Cfg.NeedsEmulator) && (Driver.Channel(1) != null) ) {
          // In emulation the second channel is also fed 95 percent of the first channel's value,
          // e.g. 100 gives 95, after any real second-channel point.
          Driver.Channel(1).StorePoint( timestampMs, signalQ*0.95 );
        }
    }

    #endregion ParseDcDataStream
    /////////////////////////////////////////////////////////////////////////
    #region ParsePulseDataStream

    private void
    ParsePulseDataStream( string[] resp ) {
      // Pulse data has a single channel; the sign follows the pulse output voltage rather than the
      // DC one.
      int timestampMs = TimestampMs( resp[2] );
      timestampMs += Driver.Comm.DemoOffsetMs();
      System.Diagnostics.Trace.WriteLine( string.Format(CultureInfo.CurrentCulture, "PULSE,DATA(timeStampMs)\t{0}", timestampMs) );

      double signalQ = ParseDouble( resp[3] );
      if ( (Driver.Channel(0) != null) && (Driver.Channel(0).OutputVoltagePulse < 0.0) ) {
        signalQ *= -1;
      }
      if ( Driver.Channel(0) != null ) Driver.Channel(0).StorePoint( timestampMs, signalQ );
    }

    #endregion ParsePulseDataStream

    /////////////////////////////////////////////////////////////////////////
    #region ParseDouble

    private double
    ParseDouble( string resp ) {
      // Invariant culture with sign, decimal point, exponent, thousands separators and surrounding
      // spaces allowed, so " -1.5E+02" parses to -150.
      double value = double.Parse( resp, NumberStyles.AllowLeadingWhite
                                       | NumberStyles.AllowTrailingWhite
                                       | NumberStyles.AllowLeadingSign
                                       | NumberStyles.AllowDecimalPoint
                                       | NumberStyles.AllowThousands
                                       | NumberStyles.AllowExponent,
                                       CultureInfo.InvariantCulture );
      return value;
    }

    #endregion ParseDouble

    /////////////////////////////////////////////////////////////////////////
    #region TimestampMs

    private int
    TimestampMs( string response ) {
      // The timestamp is padded on the left to eight hex digits: two for hours, two for minutes,
      // four added directly as milliseconds.
      response = response.PadLeft( 8, '0' );
      string hh = response.Substring( 0, 2 );
      string mm = response.Substring( 2, 2 );
      string ss = response.Substring( 4, 4 );
      int    hhValue    = int.Parse( hh, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture );
      int    mmValue    = int.Parse( mm, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture );
      int    ssValue    = int.Parse( ss, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture );
      // For "00051A2B": hours 0, minutes 5, last part 6699, so 5*60*1000 + 6699 = 306699; this
      // value is only compared with the previous one for the backwards warning.
      int    timestampMs= ((hhValue*60 + mmValue)*60)*1000 + ssValue;
      if( m_previousTimestampMs != null && timestampMs < m_previousTimestampMs ) {
        string warning = string.Format(CultureInfo.InvariantCulture, Resources.warn_timestamp, response, m_previousTimestampMs.Value, timestampMs);
        Device.AuditMessage( Symbols.AuditLevel.Serious | Symbols.AuditLevel.Debug, warning );
      }
      m_previousTimestampMs = timestampMs;

      // A lower minute than the previous one counts as a new hour, e.g. 59 then 0 increments
      // m_hours and audits a wrap warning.
      if( m_previousMinutes != null && mmValue < m_previousMinutes ) {
        // hours cannot be added to the result since the clock doesn't reset to 00:00:00
        ++m_hours;
        string warning = string.Format(CultureInfo.InvariantCulture, Resources.warn_minutewrap, response, m_previousMinutes.Value, mmValue, m_hours );
        Device.AuditMessage( Symbols.AuditLevel.Serious | Symbols.AuditLevel.Debug, warning );
      }
      m_previousMinutes = mmValue;

      // The returned time uses the wrap counter in place of the hour field: after one wrap, minute
      // 0 with last part 500 gives 3600000 + 500 = 3600500.
      int result = (((m_hours*60 + mmValue)*60))*1000 + ssValue;
      return result;
    }

    #endregion TimestampMs

    /////////////////////////////////////////////////////////////////////////
    #region ParseDcFetchStatus

    private void
    ParseDcFetchStatus( string[] resp ) {
      // The leading "DC" field is dropped so the fetched reply lines up with an asynchronous
      // status line, both having "STATUS" at index 1.
      string[] parameters = new string[resp.Length - 1];
      Array.Copy( resp, 1, parameters, 0, parameters.Length );

      // 14 fields mean single-channel status and 21 dual; any other count throws FormatException.
      if( parameters.Length == 14 ) {
        ParseDcStatusSingle( parameters );
        return;
      }

      if( parameters.Length == 21 ) {
        ParseDcStatusDual( parameters );
        return;
      }

      throw new System.FormatException();
    }

    #endregion ParseDcFetchStatus

    /////////////////////////////////////////////////////////////////////////
    #region ParseDcAsyncStatus

    private void
    ParseDcAsyncStatus( string[] resp ) {
      // Asynchronous lines are used as they are; the same 14/21 field counts pick the single or
      // dual layout.
      if( resp.Length == 14 ) {
        ParseDcStatusSingle( resp );
        return;
      }

      if( resp.Length == 21 ) {
        ParseDcStatusDual( resp );
        return;
      }

      throw new System.FormatException();
    }

    #endregion ParseDcAsyncStatus

    /////////////////////////////////////////////////////////////////////////
    #region ParseDcStatusSingle

    private void
    ParseDcStatusSingle( string[] resp ) {
      byte b;

      // Bits 0x01, 0x02 and 0x04 of field 2 drive input ports 0, 1 and 2, e.g. "5" sets ports 0
      // and 2 and clears 1; values over 255 fail byte.Parse.
      b = byte.Parse( resp[2] );
      bool b2 = ( b & 0x01 ) == 0x01;
      Driver.InputPort(0).Update ( b2 );
      bool b3 = ( b & 0x02 ) == 0x02;
      Driver.InputPort(1).Update ( b3 );
      bool b4 = ( b & 0x04 ) == 0x04;
      Driver.InputPort(2).Update ( b4 );

      ////

      b = byte.Parse( resp[4] );
      // Field 4 carries the guard-cell state in bit 0x04 and the cell power state in bit 0x08.
      bool b5 = ( b & 0x04 ) == 0x04;
      bool b6 = ( b & 0x08 ) == 0x08;
      m_prop_guardCellState.Update ( b5 ? 1 : 0 );
      m_prop_CellState.Update ( b6 ? 1 : 0 );

      ////

      int v;
      
      // Guard potential and guard current follow in fields 5 and 6 and are written even when the
      // guard cell is not configured.
      v = int.Parse( resp[5] );
      m_prop_guardCellPotential.Update ( v );

      v = int.Parse( resp[6] );
      m_prop_guardCellCurrent.Update ( v );

      int i;
      i = int.Parse( resp[7] );
      if ( Driver.Channel(0) != null ) Driver.Channel(0).GainRangeDC = i;

      i = int.Parse( resp[8] );       // Potential 1
      if ( Driver.Channel(0) != null ) Driver.Channel(0).Potential = i;

      double d;

      // The status filter codes use their own table: 0..5 give 0.2 through 10 and 6 gives 0, e.g.
      // code 6 turns the filter off.
      i = int.Parse( resp[10] ) & 0x0F;
      switch( i ) {                                 // filter 1
        case 0:           d =  0.2;               break;
        case 1:           d =  0.5;               break;
        case 2:           d =  1.0;               break;
        case 3:           d =  2.0;               break;
        case 4:           d =  5.0;               break;
        case 5:           d = 10.0;               break;
        case 6:           d =  0.0;               break;
        default:
          throw new System.FormatException();
      }
      if ( Driver.Channel(0) != null ) Driver.Channel(0).FilterConstantDC = d;
      CalculateReady();
    }

    #endregion ParseDcStatusSingle

    /////////////////////////////////////////////////////////////////////////
    #region ParseDcStatusDual

    private void
    ParseDcStatusDual( string[] resp ) {
      byte b;
      // The dual layout shares the port, state and guard fields with the single one and then gives
      // each channel its own gain, potential and filter.
      b = byte.Parse( resp[2] );
      bool b2 = ( b & 0x01 ) == 0x01;
      Driver.InputPort(0).Update ( b2 );
      bool b3 = ( b & 0x02 ) == 0x02;
      Driver.InputPort(1).Update ( b3 );
      bool b4 = ( b & 0x04 ) == 0x04;
      Driver.InputPort(2).Update ( b4 );

      ////

      b = byte.Parse( resp[4] );
      bool b5 = ( b & 0x04 ) == 0x04;
      bool b6 = ( b & 0x08 ) == 0x08;
      m_prop_guardCellState.Update ( b5 ? 1 : 0 );
      m_prop_CellState.Update ( b6 ? 1 : 0 );

      ////

      int v;

      v = int.Parse( resp[5] );
      m_prop_guardCellPotential.Update ( v );

      v = int.Parse( resp[6] );
      m_prop_guardCellCurrent.Update ( v );

      int i;
      i = int.Parse( resp[7] );
      if ( Driver.Channel(0) != null ) Driver.Channel(0).GainRangeDC = i;

      // Gains are in fields 7 and 8, potentials in 9 and 10, filters in 13 and 14; each is written
      // only to a channel that exists.
      i = int.Parse( resp[8] );
      if ( Driver.Channel(1) != null ) Driver.Channel(1).GainRangeDC = i;

      i = int.Parse( resp[9] );           // Potential 1
      if ( Driver.Channel(0) != null ) Driver.Channel(0).Potential = i;

      i = int.Parse( resp[10] );          // Potential 2
      if ( Driver.Channel(1) != null ) Driver.Channel(1).Potential = i;

      double d;
      // Each filter field is masked to four bits and then mapped through the same table as the
      // single layout.
      i = int.Parse( resp[13] ) & 0x0F;
      switch( i ) {                                 // filter 1
        case 0:           d =  0.2;               break;
        case 1:           d =  0.5;               break;
        case 2:           d =  1.0;               break;
        case 3:           d =  2.0;               break;
        case 4:           d =  5.0;               break;
        case 5:           d = 10.0;               break;
        case 6:           d =  0.0;               break;
        default:
          throw new System.FormatException();
      }
      if ( Driver.Channel(0) != null ) Driver.Channel(0).FilterConstantDC = d;
      i = int.Parse( resp[14] ) & 0x0F;
      switch( i ) {                                 // filter 2
        case 0:           d =  0.2;               break;
        case 1:           d =  0.5;               break;
        case 2:           d =  1.0;               break;
        case 3:           d =  2.0;               break;
        case 4:           d =  5.0;               break;
        case 5:           d = 10.0;               break;
        case 6:           d =  0.0;               break;
        default:
          throw new System.FormatException();
      }
      if ( Driver.Channel(1) != null ) Driver.Channel(1).FilterConstantDC = d;
      CalculateReady();
    }

    #endregion ParseDcStatusDual

    /////////////////////////////////////////////////////////////////////////
    #region ParsePulseFetchStatus

    private void
    ParsePulseFetchStatus( string[] resp ) {
      // The leading "PULSE" field is dropped so the fetched reply matches the asynchronous pulse
      // status layout.
      string[] parameters = new string[resp.Length - 1];
      Array.Copy( resp, 1, parameters, 0, parameters.Length );

      ParsePulseStatus( parameters );
    }

    #endregion ParsePulseFetchStatus

    /////////////////////////////////////////////////////////////////////////
    #region ParsePulseStatus

    private void
    ParsePulseStatus( string[] resp ) {
      byte b;

      // In pulse status the input port bits come from field 3 rather than field 2.
      b = byte.Parse( resp[3] );
      bool b2 = ( b & 0x01 ) == 0x01;
      Driver.InputPort(0).Update ( b2 );
      bool b3 = ( b & 0x02 ) == 0x02;
      Driver.InputPort(1).Update ( b3 );
      bool b4 = ( b & 0x04 ) == 0x04;
      Driver.InputPort(2).Update ( b4 );

      ////
      int w;
      // Field 5 is parsed as hex and bit 0x0200 gives the cell power state, e.g. "0200" means on
      // and "01FF" off.
      w = int.Parse( resp[5], System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture );
      bool b5 = (w & 0x0200) == 0x0200;
      m_prop_CellState.Update ( b5 ? 1 : 0 );

      ////

      if( Driver.Channel(0) != null ) {
        int i;
        // The waveform fields 6..18 are read only when channel 0 exists; without it the reply
        // updates only ports and cell state.
        i = int.Parse( resp[ 6] );
        Driver.Channel(0).E1PulseWidth      = i;
        i = int.Parse( resp[ 7] );
        Driver.Channel(0).E2PulseWidth      = i;
        i = int.Parse( resp[ 8] );
        Driver.Channel(0).E3PulseWidth      = i;
        i = int.Parse( resp[ 9] );
        Driver.Channel(0).E4PulseWidth      = i;
        i = int.Parse( resp[10] );
        Driver.Channel(0).E1Potential       = i;
        i = int.Parse( resp[11] );
        Driver.Channel(0).E2Potential       = i;
        i = int.Parse( resp[12] );
        Driver.Channel(0).E3Potential       = i;
        i = int.Parse( resp[13] );
        Driver.Channel(0).E4Potential       = i;
        i = int.Parse( resp[14] );
        Driver.Channel(0).AcquisitionDelay  = i;
        i = int.Parse( resp[15] );
        Driver.Channel(0).GainRangePulse    = i;
        i = int.Parse( resp[16] );
        Driver.Channel(0).FilterConstantPulse = i;
        double d;
        i = int.Parse( resp[17] );
        // The output code is checked after the earlier fields are already written, so a bad code
        // leaves those changes in place and throws.
        switch( i ) {
          case  0:        d = -1.0;        break;
          case  1:        d = -0.1;        break;
          case  2:        d =  0.1;        break;
          case  3:        d =  1.0;        break;
          default:
            throw new System.FormatException();
        }
        Driver.Channel(0).OutputVoltagePulse= d;
        i = int.Parse( resp[18] );
        Driver.Channel(0).OffsetPulse       = i;
      }
      CalculateReady();
    }

    #endregion ParsePulseStatus

    /////////////////////////////////////////////////////////////////////////
    #region ParseError

    private void
    ParseError( String response, String propertyID ) {
      // An error reply carries the numeric code in field 1 and the quoted device text in field 2.
      string[] parameters   = response.Split( ',' );                                     // parse _error message
      int      code         = int.Parse( parameters[1] );
      string   errorMessage = parameters[2].Trim( '"' );
      string   errorCode    = String.Format(CultureInfo.InvariantCulture, "errCode{0}", code);
      // A resource named "errCode" plus the number, e.g. errCode900, replaces the device text when
      // one exists.
      string localizedErrorMessage = Resources.ResourceManager.GetString(errorCode, Resources.Culture);
      if (null == localizedErrorMessage) {
        // there was not a localized string so just use the non-localized one in the response string.  
        localizedErrorMessage = errorMessage;
      }
      Symbols.AuditLevel level = Symbols.AuditLevel.Error;
      // Codes 1 and 2 are audited as warnings and the listed codes as errors; any other code
      // throws before the audit, so the last-error properties are not updated for it.
      switch ( code ) {
        case 1:     // input command can not be accepted because it was omitted or unknown
        case 2:     // input command can not be accepted because of a parameter mismatch (type or range)
          level = Symbols.AuditLevel.Warning;
          break;
        case 900:   // not ready because SYST:REM,LOCK command doesn't have chance to be executed
        case 901:   // DCircuit was not activated before pulsed operation
        case 1500:  // saving to non-volatile memory failed
        case 1910:  // electrometer for DC-amperometry output carries an out-of-bound value
        case 2910:  // electrometer for pulsed amperometry carries an out-of-bound value
        case 3900:  // auto-zeroing of electrometers for DC-amperometry was not completed
        case 5400: {// anunexpected error occurred
          break;
        }
        default:  throw new System.FormatException( Resources.unknown_error_code );
      }
      string text = string.Format(CultureInfo.CurrentCulture,"{0} [{1}]", localizedErrorMessage, propertyID);
      Device.AuditMessage( level, text );

      // The last-error properties keep the most recent error only.
      ErrorText = localizedErrorMessage;
      ErrorCode = code;

      // An error answering either autozero command ends the autozero so Ready is not held low
      // forever.
      switch ( propertyID ) {
        case "DC:AUTOZ": {
          m_AutozeroInProgress=false;
          break;
        }
        case "PULSE:AUTOZ": {
          m_AutozeroInProgress=false;
          break;
        }
      }
      CalculateReady();
    }

    #endregion ParseError

    #endregion Send and receive

    #region Internal Properties

    internal IDDK DDK {
      get {return m_ddk;}
    }

    internal IDevice Device {
      get {return m_dev;}
    }

    internal Driver Driver {
      get {return m_driver;}
    }

    internal string DemoFileName {
      get {return m_prop_demoFileName.Value;}
    }

    /// <summary>
    /// Evaluates DCR as it would stand at the current point of a run context, using a
    /// PreflightTracker over that context.
    /// </summary>
    internal double? Preflight_DCR (IRunContext rc)
    {
      PreflightTracker tracker = new PreflightTracker( rc );
      return tracker.CurrentValue( m_prop_DCR );
    }

    internal double DCR {
      // Reading this while DCR has no value throws, because the nullable value is unwrapped
      // directly.
      get {return m_prop_DCR.Value.Value;}
    }

    internal string FirmwareVersionModule {
      get {
        // Returns an empty string when the property is missing or unset, so callers never get
        // null.
        if( m_prop_FirmwareVersion == null )    return "";
        if( m_prop_FirmwareVersion.Value == null)    return "";
        return m_prop_FirmwareVersion.Value;
      }
    }

    internal bool
    AutozeroInProgress {
      get {return m_AutozeroInProgress;}
    }

    #endregion Internal Properties

    #region Private Properties

    /// <summary>
    /// Write-only shortcuts used by ParseError to fill the last-error properties.
    /// </summary>
    private string ErrorText {
      set {m_prop_LastErrorText.Update( value );}
    }

    private int ErrorCode {
      set {m_prop_LastErrorCode.Update( value );}
    }

    #endregion Private Properties

    #region Helper Methods
    // The following for getting input Argument from Object SetPropertyInventArgs

    /////////////////////////////////////////////////////////////////////////

    private static int Int32FromIntEventArgs( SetPropertyEventArgs e ) {
        // A null new value raises ArgumentException; a set value is cast straight to int.
        SetIntPropertyEventArgs e_int = e as SetIntPropertyEventArgs;
        if ( e_int.NewValue == null ) { // we can do nothing - throw if value is null
          throw new System.ArgumentException( Resources.ae_internalError_expressionHasUndefinedValue );
        }
        int int32_value = (int)e_int.NewValue;
        return int32_value;
    }

    /// <summary>
    /// A null new value raises ArgumentException; otherwise the double is returned unchanged.
    /// </summary>
    private static double DoubleFromDoubleEventArgs( SetPropertyEventArgs e ) {
      SetDoublePropertyEventArgs e_double = e as SetDoublePropertyEventArgs;
      if ( e_double.NewValue == null ) { // we can do nothing - throw if value is null
        throw new System.ArgumentException( Resources.ae_internalError_expressionHasUndefinedValue );
      }
      double doubleValue = (double)( e_double.NewValue );
      return doubleValue;
    }

    private static int
    Int32FromDoubleEventArgs( SetPropertyEventArgs e, int decimals ) {
      // Returns the value scaled to an integer with the given number of decimals: 12.34 with 1
      // decimal rounds to 12.3 and becomes 123; with 0 decimals 12.5 becomes 13, since midpoints
      // round away from zero.
      SetDoublePropertyEventArgs e_double = e as SetDoublePropertyEventArgs;
      if ( e_double.NewValue == null ) { // we can do nothing - throw if value is null
        throw new System.ArgumentException( Resources.ae_internalError_expressionHasUndefinedValue );
      }
      double doubleValue = (double)( e_double.NewValue );
      doubleValue = System.Math.Round( doubleValue, decimals, MidpointRounding.AwayFromZero );
      doubleValue = doubleValue * System.Math.Pow( 10, decimals );
      int  int32_value = (int)doubleValue;
      return int32_value;
    }

    #endregion Helper Methods

    #region Event Handling

    void
    On_SetSecondCellState( SetPropertyEventArgs e ) {
      // NotUsed sends DC:CHAN 1 and Used sends DC:CHAN 2; the property itself is updated from the
      // DC:CHAN reply.
      if ( Int32FromIntEventArgs(e) == 0 ) TaskSend( "DC:CHAN", 1);
      if ( Int32FromIntEventArgs(e) == 1 ) TaskSend( "DC:CHAN", 2);
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_DCR( SetPropertyEventArgs e ) {
      // DCR cannot change while acquiring; the request is only audited and the old rate stays.
      if ( Driver.IsAcqRunning() ) {
        Device.AuditMessage( Symbols.AuditLevel.Status, Resources.warn_CannotChangeDCR );
        return;
      }
      // After the update the driver recomputes its interval settings from the new rate.
      m_prop_DCR.Update ( DoubleFromDoubleEventArgs( e ) );
      Driver.SetDcrIntervalProperties();
    }

    /////////////////////////////////////////////////////////////////////////

    private void On_SetTemperature_Nominal( SetPropertyEventArgs e )
    {
      // The nominal property is not updated here; the SYSTEM:HEAT,TEMP reply writes it back.
      int temperature = Int32FromIntEventArgs( e );
      TaskSend( "SYSTEM:HEAT,TEMP", temperature );
      // Also update th power to enable the temperature control if it was off before.
      if (m_prop_TempCtrl.Value != null && m_prop_TempCtrl.Value == 0) {
        // Setting a nominal temperature while control is off also switches the heater on, and the
        // change is shown and logged at once.
        TaskSend( "SYSTEM:HEAT,POWER", 1 );
        m_prop_TempCtrl.Update(1);
        m_prop_TempCtrl.LogValue();
      }
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_SetTempCtrl( SetPropertyEventArgs e ) {
      // Only sends the new power state; the property follows the SYSTEM:HEAT,POWER reply.
      int value = Int32FromIntEventArgs  ( e );
      TaskSend( "SYSTEM:HEAT,POWER", value );
    }

    /////////////////////////////////////////////////////////////////////////

    private void On_SetWaitForTempReady( SetPropertyEventArgs e )
    {
      // Handled locally: the value is stored and readiness recomputed at once, without any device
      // command.
      int value = Int32FromIntEventArgs(e);
      m_prop_WaitForTempReady.Update(value);
      CalculateReady();
    }

    /////////////////////////////////////////////////////////////////////////

    internal bool WaitForTempReady()
    {
        // Only a value of exactly 1 means wait; null counts as not waiting.
        if (m_prop_WaitForTempReady.Value != null)
        {
          if (m_prop_WaitForTempReady.Value == 1)
            return true;                        // we want to wait for temperature ready
        }
        return false;                           // we don't care about temperature readyness
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_DemoFileName( SetPropertyEventArgs e ) {
      // The name is stored as given; nothing is sent to the device.
      SetStringPropertyEventArgs e_str = e as SetStringPropertyEventArgs;
      m_prop_demoFileName.Update( e_str.NewValue );             // use resultant state
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_AcqState( SetPropertyEventArgs e ) {
      // Any value other than 1 counts as a stop request.
      if ( Int32FromIntEventArgs( e )  == 1 ) m_last_acqState = 1; else m_last_acqState = 0;
      RestoreLastAcqOn();
    }

    /////////////////////////////////////////////////////////////////////////
    private void
    RestoreLastAcqOn() {
      // Acquisition itself is started or stopped by the driver.
      if ( m_last_acqState == 1 ) {
        Driver.StartAcq();
      } else {
        Driver.StopAcq();
      }
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_SetCellState( SetPropertyEventArgs e ) {
        // 0 sends the system-wide off command; 1 sends the cells-on command of the configured
        // module; other values send nothing.
        int value = Int32FromIntEventArgs( e );
        if( value == 0 ) {                                  // if kill...
            TaskSend( "SYSTEM:CELLS", 0 );                  // kill the cell power
        }
        if( value == 1 ) {                                  // if activate...
            if( Driver.Cfg.IsDcMode() ) {
                TaskSend( "DC:CELLS", 1 );                  // activate cell power
            }
            if( Driver.Cfg.IsPulseMode() ) {
                TaskSend( "PULSE:CELLS", 1 );               // activate cell power
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_SetGuardCellPotential( SetPropertyEventArgs e ) {

      // The potential is rounded to whole millivolts before sending; the property follows the
      // DC:GUARD reply.
      TaskSend( "DC:GUARD", Int32FromDoubleEventArgs( e, 0 ) );
    }

    private void
    On_SetGuardCellClean( SetPropertyEventArgs e ) {
      // The cleaning settings are stored locally and only read when StartCellCleaning runs.
      m_prop_guardCellClean.Update( Int32FromIntEventArgs( e ) );
    }

    private void
    On_SetGuardCellCleanPotential( SetPropertyEventArgs e ) {
      m_prop_guardCellCleanPotential.Update( DoubleFromDoubleEventArgs( e ) );
    }

    private void
    On_SetGuardCellCleanDuration( SetPropertyEventArgs e ) {
        m_prop_guardCellCleanDuration.Update( DoubleFromDoubleEventArgs( e ) );
    }

    private void
    On_SetPostCellCleanDuration( SetPropertyEventArgs e ) {
        m_prop_postCellCleanDuration.Update( DoubleFromDoubleEventArgs( e ) );
    }

    /////////////////////////////////////////////////////////////////////////

    void
    On_CmdString( CommandEventArgs e ) {
      // The raw text goes to the device as the command ID with an empty string argument.
      IStringParameterValue paramValue = e.ParameterValue( m_cmd_CmdString.FindParameter( "String" ) ) as IStringParameterValue;
      string strValue = paramValue.Value;
      TaskSend( strValue, "" );
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_Autozero( CommandEventArgs e ) {
      // A second request during a running autozero is ignored.
      if (m_AutozeroInProgress) return;	// autozero command is not valid while autozero completion process is still running 
      m_AutozeroInProgress=true;
      CalculateReady();
      // In pulse mode no completion reply is awaited, so the flag is cleared right after queuing.
      if ( Driver.Cfg.IsPulseMode() ) {
        TaskSend( "PULSE:AUTOZ" );
        m_AutozeroInProgress=false;
      }
      if ( Driver.Cfg.IsDcMode() ) {
        // In DC mode the start command is followed by a status query; the flag stays set until a
        // DC:AUTOZ reply of 0 or an error clears it.
        TaskSend( "DC:AUTOZ", 1  );
        TaskSend( "DC:AUTOZ"  );
        m_AutozeroInProgress=true;
      }
      CalculateReady();
    }

    /////////////////////////////////////////////////////////////////////////

    private bool[]
    PreflightHasAcqOn( PreflightEventArgs e ) {
      // Index 0 is set when an AcqOn step belongs to channel 0's device and index 1 for channel
      // 1's; missing channels stay false.
      bool[]     hasAcqOn = new bool[2] { false, false };
      foreach( IProgramStep step in e.RunContext.ProgramSteps ) {   // for each program step...
        ICommandStep commandStep = step as ICommandStep;
        if ( commandStep != null ) {
          if( commandStep.Command.Name  == "AcqOn" ) {                  // ...if we find "AcqOn"...
              for (uint i=0; i<hasAcqOn.GetLength(0); i++) {
                if( Driver.Channel(i) != null && commandStep.Command.Owner.Equals(Driver.Channel(i).Device) ) { // ...if command is for us...
                  hasAcqOn[i] = true;                                     // ...we want to communicate
                }
              }
            // continue checking other AcqOn commands in the method
          }
        }
      }
      return hasAcqOn;
    }

    /////////////////////////////////////////////////////////////////////////

    private bool
    PreflightHasAnyAcqOn( PreflightEventArgs e ) {
      // True when either channel is started anywhere in the program.
      bool[] anyAcqOn = PreflightHasAcqOn(e);
      return (anyAcqOn[0] || anyAcqOn[1]);
    }

    /////////////////////////////////////////////////////////////////////////

    private bool
    PreflightHasMultiAcqOn( PreflightEventArgs e ) {
      // True when channel 1 is started, which selects the two-channel setup.
      bool[] multiAcqOn = PreflightHasAcqOn(e);
      return (multiAcqOn[1]);
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_PreflightToRun( PreflightEventArgs e ) {
      // In DC mode, just before the run, the channel count is set from the program: two if channel
      // 1 acquires, one otherwise; nothing is sent when no AcqOn step is present.
      if( Driver.Cfg.IsDcMode() ) {
        if ( PreflightHasAnyAcqOn(e) ) {
          if ( PreflightHasMultiAcqOn(e) ) {
            TaskSend( "DC:CHAN", 2 );
          } else {
            TaskSend( "DC:CHAN", 1 );
          }
        }
      }
    }

    //....................................

    private void
    Device_OnBatchPreflightEnd( BatchPreflightEventArgs args ) {
      // Only an audit at Status level; the batch is not stopped when the cells are off.
      if ( m_prop_CellState.Value != null && m_prop_CellState.Value == 0) {
        Device.AuditMessage( Symbols.AuditLevel.Status, Resources.err_cells_off_batch_start  );
      }
    }

    //....................................

    private void
    StartCellCleaning() {
      // Starts guard and cell cleaning at the same time and arms one-shot timers that end each
      // cleaning and, after the longest one, start the post-clean interval.
      double longestCleanDuration = 0;

      // While disconnecting, no cleaning starts and the longest duration stays 0, so the device is
      // marked not cleaning.
      if ( !m_isDisconnecting ) {
        m_CellCleaningInProgress = true;
        CalculateReady();
        double guardCleanDuration = StartGuardCellCleaning();
        longestCleanDuration = Math.Max(longestCleanDuration, guardCleanDuration);

        double cell1Duration = 0;
        if ( Driver.Channel(0) != null ) {
          cell1Duration = Driver.Channel(0).StartCellCleaning();
          longestCleanDuration = Math.Max(longestCleanDuration, cell1Duration);
        }

        double cell2Duration = 0;
        if ( Driver.Channel(1) != null ) {
          cell2Duration = Driver.Channel(1).StartCellCleaning();
          longestCleanDuration = Math.Max(longestCleanDuration, cell2Duration);
        }

        // Durations are seconds and the timers take milliseconds; a zero duration arms no timer.
        if ( guardCleanDuration > 0 ) {
          m_timerG = new System.Threading.Timer( new TimerCallback( StopGuardCellCleaning ), this, (int)(guardCleanDuration * 1000.0) , Timeout.Infinite );
        }
        if ( cell1Duration > 0 ) {
          m_timer1 = new System.Threading.Timer( new TimerCallback( StopCell1Cleaning ), this, (int)(cell1Duration * 1000.0) , Timeout.Infinite );
        }
        if ( cell2Duration > 0 ) {
          m_timer2 = new System.Threading.Timer( new TimerCallback( StopCell2Cleaning ), this, (int)(cell2Duration * 1000.0) , Timeout.Infinite );
        }
        if ( longestCleanDuration > 0 ) {
          // results of every cleaning need to be posted before starting post cell cleaning

          m_timerM = new System.Threading.Timer( new TimerCallback( StartPostCellInterval ), this, (int)(longestCleanDuration * 1000.0) , Timeout.Infinite );
        }
      }

      // With nothing to clean, Ready and DelayTermination are released at once; otherwise
      // EndPostCellInterval releases them.
      m_CellCleaningInProgress = longestCleanDuration > 0;
      CalculateReady();
      Device.DelayTermination = m_CellCleaningInProgress;
      // Allows time for cleaning, the post interval and 5 spare seconds: guard 30 s, cell 45 s and
      // 10 post minutes give 45 + 600 + 5 = 650.
      Device.TerminationTimeout = (int)(longestCleanDuration + PostCleanDurationSeconds() + 5);
    }

    private double
    StartGuardCellCleaning() {
        // Guard cleaning runs only when the guard cell is on, cleaning is enabled and the duration
        // is above zero; with no cleaning potential set it also returns 0.
        if ( m_prop_guardCellState.Value != null && m_prop_guardCellState.Value == 1
          && m_prop_guardCellClean.Value != null && m_prop_guardCellClean.Value == 1 // clean enabled
          && m_prop_guardCellCleanDuration.Value != null && m_prop_guardCellCleanDuration.Value > 0) {
            if (m_prop_guardCellCleanPotential.Value != null) {
              // The current guard potential is saved before the cleaning potential is sent, so the
              // timer callback can restore it.
              m_previous_guardCellPotential = m_prop_guardCellPotential.Value.Value;
              Device.AuditMessage( Symbols.AuditLevel.Note, Resources.starting_gcc);
              TaskSend("DC:GUARD",(int)m_prop_guardCellCleanPotential.Value);
              return m_prop_guardCellCleanDuration.Value.Value;
          }
        }
        return 0;
    }

    private void
    StopGuardCellCleaning(Object state) {
        // Runs on a timer thread; nothing is sent when no potential was saved.
        if (m_previous_guardCellPotential != null) {
              TaskSend("DC:GUARD",(int)m_previous_guardCellPotential);
              Device.AuditMessage( Symbols.AuditLevel.Note, Resources.stopped_gcc);
        }
    }

    private void
    StopCell1Cleaning(Object state) {
      // Each channel ends its own cleaning when its timer fires; a channel removed meanwhile is
      // skipped.
      if ( Driver.Channel(0) != null ) {
        Driver.Channel(0).StopCellCleaning();
      }
    }

    private void
    StopCell2Cleaning(Object state) {
      if ( Driver.Channel(1) != null ) {
        Driver.Channel(1).StopCellCleaning();
      }
    }

    /// <summary>
    /// Converts the post-clean minutes to seconds, e.g. 2.5 gives 150; an unset value gives 0.
    /// </summary>
    private double PostCleanDurationSeconds() {
      double totalMinutes = 0;
      if ( m_prop_postCellCleanDuration.Value != null ) {
        totalMinutes = m_prop_postCellCleanDuration.Value.Value;
      }
      return totalMinutes*60;
    }

    private void
    StartPostCellInterval(Object state) {
      // Runs when the longest cleaning ends; with a post time the final timer waits one extra
      // second, e.g. 10 minutes gives 601000 ms.
      double totalSeconds = PostCleanDurationSeconds();
      if (totalSeconds > 0) {
        Device.AuditMessage( Symbols.AuditLevel.Note, Resources.starting_pcc);
        // With a zero post time the interval ends at once through the same method.
        m_timerF = new System.Threading.Timer( new TimerCallback( EndPostCellInterval ), this, (int)((totalSeconds+1) * 1000.0) , Timeout.Infinite );
      }
      else {
        EndPostCellInterval(state);
      }
    }

    private void
    EndPostCellInterval(Object state) {
      // Final step of the cleaning sequence: cleaning ends, Ready is recomputed and termination
      // may proceed.
      Device.AuditMessage( Symbols.AuditLevel.Note, Resources.ending_pcc);
      m_CellCleaningInProgress = false;
      CalculateReady();
      Device.DelayTermination = false;
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    On_PreflightEnd( PreflightEventArgs e ) {
        // Checks run only for programs that start acquisition; starting channel 1 selects the dual
        // check, otherwise the single check.
        if ( PreflightHasAnyAcqOn( e ) ) {
            CheckDeviceReady( e );
            if ( PreflightHasMultiAcqOn( e ) ) {
                CheckDualMode( e );
            } else {
                CheckSingleMode( e );
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////

    private void CheckDeviceReady(PreflightEventArgs e)
    {
        
    }

    /// <summary>
    /// Checks the data rate each time an AcqOn step is reached while tracking DCR assignments
    /// through the program.
    /// </summary>
    private void
    CheckDualMode( PreflightEventArgs e ) {
      // A ready check starts from DCR's precondition value; otherwise tracking starts from null,
      // so an AcqOn before any DCR assignment is reported as not checkable.
      double? previousValue = null;
      if ( e.RunContext.IsReadyCheck == true ) {
        PreflightTracker tracker = new PreflightTracker( e.RunContext );
        previousValue = tracker.PreconditionValue( m_prop_DCR );
      }

      // Steps are walked in program order, so only DCR assignments before an AcqOn affect the
      // value checked for it.
      foreach( IProgramStep step in e.RunContext.ProgramSteps ) {   // for each program step...
        ICommandStep commandStep = step as ICommandStep;
        if ( commandStep != null ) {
          if( commandStep.Command.Name  == "AcqOn" ) {            // ...if we find "AcqOn"...
              CheckDCR( previousValue );
            // continue checking other AcqOn commands in the method
          }
        }
        // An assignment without a fixed value stops the whole check with a not-checkable message.
        IPropertyAssignmentStep propStep = step as IPropertyAssignmentStep;
        if ( propStep != null ) {
          if (propStep.Property == m_prop_DCR) {
            IPropertyValue value = propStep.Value;
            IDoublePropertyValue doubleValue = value as IDoublePropertyValue;
            if (doubleValue.Value == null) {
              Device.AuditMessage( Symbols.AuditLevel.Status, Resources.Cannot_perform_ready_check );
              return;
            } else {
              previousValue = doubleValue.Value;

            }
          }
        }
      }
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    CheckSingleMode( PreflightEventArgs e ) {
      // Like CheckDualMode, but only the first AcqOn is checked, together with every DCR
      // assignment made after it.
      double? previousValue = null;
      if ( e.RunContext.IsReadyCheck == true ) {
        PreflightTracker tracker = new PreflightTracker( e.RunContext );
        previousValue = tracker.PreconditionValue( m_prop_DCR );
      }

      bool channel1AcqOn = false;
      foreach( IProgramStep step in e.RunContext.ProgramSteps ) {   // for each program step...
        ICommandStep commandStep = step as ICommandStep;
        if ( commandStep != null ) {
          if( commandStep.Command.Name  == "AcqOn" ) {            // ...if we find "AcqOn"...
            // E.g. DCR 10, AcqOn, DCR 7: the AcqOn checks 10 and passes, and the later assignment
            // checks 7 and audits the recommended rates.
            if ( !channel1AcqOn ) {
              CheckDCR( previousValue );
            }
            channel1AcqOn = true;
            // continue checking other AcqOn commands in the method
          }
        }
        IPropertyAssignmentStep propStep = step as IPropertyAssignmentStep;
        if ( propStep != null ) {
          if (propStep.Property == m_prop_DCR) {
            IPropertyValue value = propStep.Value;
            IDoublePropertyValue doubleValue = value as IDoublePropertyValue;
            if (doubleValue.Value == null) {
              Device.AuditMessage( Symbols.AuditLevel.Status, Resources.Cannot_perform_ready_check );
              return;
            } else {
              previousValue = doubleValue.Value;
              if (channel1AcqOn) {
                CheckDCR( previousValue );
              }
            }
          }
        }
      }
    }

    /////////////////////////////////////////////////////////////////////////

    private void
    CheckDCR( double? currentDCR ) {
      // Only audits at Status level; the run itself is not blocked by either message.
      if (currentDCR == null ) {
        Device.AuditMessage( Symbols.AuditLevel.Status, Resources.Cannot_perform_ready_check );
        return;
      }
      if ( currentDCR != 2 &&
           currentDCR != 5 &&
           currentDCR != 10 &&
           currentDCR != 20 &&
           currentDCR != 30 &&
           currentDCR != 60 ) {

        Device.AuditMessage( Symbols.AuditLevel.Status, Resources.recommended_DCRs );
        return;
      }
    }

    //#############################

    internal void ProcessSendQueue() {
        // Drains until empty, or until the queue is dropped by AbortConnect or Disconnect during
        // the drain; each task matches exactly one of the three types.
        while( m_SendQueue != null && m_SendQueue.Count > 0 ) {      // while there are items...
            object task = m_SendQueue.Dequeue();                     // ...get one
            SendTask_S  _S  = task as SendTask_S;                    // ...partition it apart
            SendTask_SI _SI = task as SendTask_SI;
            SendTask_SS _SS = task as SendTask_SS;
            // The task type picks the Comm.Send overload: no argument, integer argument or string
            // argument.
            if( _S  != null ) {
                Driver.Comm.Send( _S.ID );
            }
            if( _SI != null ) {
                Driver.Comm.Send( _SI.ID, _SI.Value );
            }
            if( _SS != null ) {
                Driver.Comm.Send( _SS.ID, _SS.Value );
            }
        }
    }

    #endregion Event Handling

    /////////////////////////////////////////////////////////////////////////

    internal void
    CalculateReady() {
      // Recomputes Ready from scratch on every call, collecting one cause text per active reason.
      StringBuilder notReadyCauses = new StringBuilder();

      bool isReady = true;

      // Cleaning and autozero each add their own cause.
      if ( m_CellCleaningInProgress ) {
        notReadyCauses.Append(Resources.nrc4);
        isReady = false;
      }

      if ( m_AutozeroInProgress ) {
        notReadyCauses.Append(Resources.nrc5);
        isReady = false;
      }

      // Temperature matters only with a thermal organizer configured and WaitForTempReady set; a
      // negative status and a large temperature difference can each add the same cause text.
      if ( Driver.Cfg.IsThermalOrganizerConfigured() ) {
        if ( WaitForTempReady() && m_tempStatus < 0 ) {
          notReadyCauses.Append(Resources.nrc6);
          isReady = false;
        }

        if ( WaitForTempReady()) {
          if (m_prop_TempCtrl.Value != null) {
            if (m_prop_TempCtrl.Value == 1) {
              if (m_prop_Temperature.Value != null && m_prop_Temperature_Nominal.Value != null) {
                  // More than 2 degrees off nominal blocks Ready: 29.5 against 32 differs by 2.5,
                  // while 30.5 differs by 1.5 and passes.
                  if (System.Math.Abs(m_prop_Temperature.Value.Value - m_prop_Temperature_Nominal.Value.Value) > 2.0) {
                    notReadyCauses.Append(Resources.nrc6);
                    isReady = false;
                  }
              }
            }
          }
        }
      }

      // Drops the final two characters of the joined causes before publishing; an empty builder is
      // left alone so Remove never gets a negative start.
      if (notReadyCauses.Length > 0) {
        notReadyCauses.Remove(notReadyCauses.Length - 2, 2);
      }
      m_prop_NotReadyCauses.Update(notReadyCauses.ToString());
      // Ready is 1 only when no cause was found.
      m_prop_ready.Update ( isReady ? 1 : 0 );
    }

    #region SendSequencer

    //-----------------------------------------------------------------------
    internal void
    TaskSend( String id ) {
      // Each overload queues one task while the queue exists; before Connect, after AbortConnect
      // or after Disconnect the command is silently dropped.
      if( m_SendQueue != null ) {
        m_SendQueue.Enqueue( new SendTask_S( id ) );
      }
    }

    //-----------------------------------------------------------------------
    internal void
    TaskSend( String id, int value ) {
      // Used for set commands with a numeric argument, such as DC:CHAN, DC:GUARD or
      // SYSTEM:HEAT,TEMP.
      if( m_SendQueue != null ) {
        m_SendQueue.Enqueue( new SendTask_SI( id, value ) );
      }
    }

    //-----------------------------------------------------------------------
    internal void
    TaskSend( String id, string value ) {
      if( m_SendQueue != null ) {
        m_SendQueue.Enqueue( new SendTask_SS( id, value ) );
      }
    }

    #endregion SendSequencer

    #region IDisposable Members

    /// <summary>
    /// Disposing stops any pending cleaning timers, so their callbacks no longer fire; each field
    /// is cleared so a repeated Dispose does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if ( disposing ) {
        // Free managed resources
        if ( m_timerG != null ) {m_timerG.Dispose(); m_timerG = null;}
        if ( m_timer1 != null ) {m_timer1.Dispose(); m_timer1 = null;}
        if ( m_timer2 != null ) {m_timer2.Dispose(); m_timer2 = null;}
        if ( m_timerM != null ) {m_timerM.Dispose(); m_timerM = null;}
        if ( m_timerF != null ) {m_timerF.Dispose(); m_timerF = null;}
      }
    }

    /// <summary>
    /// Standard dispose pattern: the managed timers are released and finalization is suppressed.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }                                                         // end of class CouloChemIII_Main

  #endregion CouloChemIII_Main

}                                                           // end of namespace Mivotor.CouloChemIII
