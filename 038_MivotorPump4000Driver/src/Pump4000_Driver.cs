/*
 * Links the pump communication layer to the host driver kit. It owns the configuration, the
 * communication object and the main device, and routes each package from the pump to the consumer
 * that needs it. Connecting creates an emulated or real link and waits until the pump has sent its
 * whole status block. It then checks model, generation and firmware against the configuration
 * before the main device connects and the clocks are synchronized. Configuration dialogs send
 * small XML requests to OnSendReceive; some are served by thread-pool workers that probe another
 * USB address and collect status values into a Pump4000CfgInfo, coordinated through
 * m_onSendReceiveUSBAddress, m_bGotAllStatusInfoForCfg and the status wait handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Driver {
   /// <summary>
   /// Adapter for presenting the <see cref="Pump4000_Driver"/> to Torrerix.
   /// </summary>
   public sealed class Pump4000_Driver : IPump4000_DriverCallbacks, IPump4000_DriverInfo {
      #region [Private Instance Fields]

      /// <summary>
      /// Audit level used for exception text and stack traces, built with an unchecked cast from a
      /// negative integer rather than taken from a named member.
      /// </summary>
      const AuditLevel DriverErrorAuditLevel = unchecked((AuditLevel)(-64));

      /// <summary>
      /// False until the end of the initial status block has been seen. MyConnect resets it, and
      /// OnSendResponse uses it to tell startup status traffic apart from regular device responses
      /// and from unsolicited error log entries.
      /// </summary>
      bool m_bHasDeterminedConnectedInstance;
      /// <summary>
      /// Host driver object. When it is null, InitPorts creates no stroke or input ports and the
      /// two port interface properties return null.
      /// </summary>
      IDriver m_theBaseDriver;
      /// <summary>
      /// Error-code resource table handed to ParseErrorMessage for unsolicited ErrorLog entries and
      /// for '~Err=!' responses.
      /// </summary>
      System.Resources.ResourceManager m_ErrorCodesManager;

      /// <summary>
      /// Host kit given to Init; used for audit messages, port creation, the server version test
      /// and forced disconnects.
      /// </summary>
      IDDK m_ddk;
      /// <summary>
      /// Created in Init; many members check it (or Main) for null because callbacks and requests
      /// can arrive before Init has run.
      /// </summary>
      Pump4000_MainDevice m_mainDevice;
      /// <summary>
      /// Variant fixed at construction; it decides the firmware file name, the number of flow units
      /// and pump blocks, and the block name suffixes.
      /// </summary>
      PumpModelVariantEnums m_pumpType;
      /// <summary>
      /// Current link; null while disconnected. MyConnect replaces it and MyDisconnect clears it,
      /// and both worker methods treat a non-null value as 'was connected' so they can restore the
      /// previous state.
      /// </summary>
      IPump4000_Communication m_comm;
      /// <summary>
      /// Latch so TriggerForceDisconnect acts only once per connection; MyConnect clears it.
      /// </summary>
      bool m_bForcedDisconnect;
      /// <summary>
      /// Parsed configuration; replaced wholesale by the Configuration setter, so readers always
      /// see a complete parser.
      /// </summary>
      ConfigurationParser m_configuration;
      /// <summary>
      /// Hardware browser kept alive between the begin, poll and end steps of a BrowseForHardware
      /// exchange in OnSendReceive.
      /// </summary>
      MEnumUsbUdpDevices m_enumerator;
      /// <summary>
      /// Version checker bound to the firmware file name chosen in the constructor; MyConnect calls
      /// it outside demo mode.
      /// </summary>
      FirmwareVersionCheck m_fwVersionChecker;
      bool m_debugMode;
      /// <summary>
      /// Append-mode log opened by Init only in debug mode; DumpWithTime writes to it under
      /// m_DumpFileLock and skips writing while it is null.
      /// </summary>
      StreamWriter m_debugFile;
      readonly object m_DumpFileLock = new object();
      /// <summary>
      /// Manual-reset event signalled when the pump has finished its status block. MyConnect resets
      /// it and waits on it, while OnSendResponse and BuildUpConfiguration set it.
      /// </summary>
      EventWaitHandle m_waitStatusPackageCompleteHandle;
      /// <summary>
      /// Left (index 0) and right (index 1) stroke port handlers; the array exists only with a host
      /// driver, InitPorts fills it, and OnSendResponse feeds each device response to every
      /// non-null slot.
      /// </summary>
      Pump4000_PumpStrokePortHandler[] m_pumpStrokePortProvider;
      /// <summary>
      /// Four input port slots indexed by input number minus one; a slot stays null when its input
      /// is disabled in the configuration.
      /// </summary>
      IInputPort_Provider[] m_inputPortProvider;

      /// <summary>
      /// USB address of a pending GetConfig request, so a non-empty value means an answer is being
      /// built. It overrides the configured address in IPump4000_DriverCallbacks.USBAddress and
      /// routes status packages to BuildUpConfiguration. OnSendReceive polls it until a worker
      /// clears it.
      /// </summary>
      string m_onSendReceiveUSBAddress;
      /// <summary>
      /// True while DownloadFirmwareThread runs; Connect and Disconnect refuse to act while it is
      /// set.
      /// </summary>
      bool m_downloadFirmware;

      /// <summary>
      /// True once the GetConfig snapshot is complete, either copied from the live main device or
      /// signalled by '~StatusEnd'. While false, BuildActConfigurationDocument writes only
      /// Error=true.
      /// </summary>
      bool m_bGotAllStatusInfoForCfg;
      Pump4000CfgInfo m_latestCfgInfo;
      /// <summary>
      /// Snapshot of pump properties for a GetConfig answer: model, maximum pressure per flow unit,
      /// flowmeter type and the left and right flowmeter solvent lists.
      /// </summary>
      class Pump4000CfgInfo {
         internal Pump4000_ModelIDs ModelID;
         /// <summary>
         /// Null until reported by a status package or copied from a service flow unit.
         /// </summary>
         internal int? maxPress1, maxPress2;
         /// <summary>
         /// 0 or 1, mapped from the flowmeter board revision in BuildUpConfiguration or copied from
         /// the service flow unit.
         /// </summary>
         internal int m_flowmeterType;
         /// <summary>
         /// Index 0 is the left list, index 1 the right; BuildUpConfiguration stores them
         /// semicolon-separated and without quotes.
         /// </summary>
         internal string[] m_flowmeterSolventList;
         internal Pump4000CfgInfo() {
            ModelID = 0;
            maxPress1 = maxPress2 = null;
            m_flowmeterType = 0;
            m_flowmeterSolventList = new string[2] {"", ""};
         }
         /// <summary>
         /// Decides from the model and the pressure limits whether the answer reports an upgrade.
         /// All bounds are strict, so exactly 50000 or 80000 never qualifies. Example: an
         /// RSstandard with maxPress1 = maxPress2 = 90000 returns true. With only maxPress1 = 90000
         /// and maxPress2 null it returns false, because the remaining clause needs a value
         /// strictly between 50000 and 80000.
         /// </summary>
         internal bool IsUpgrade {
            get {
               if( ModelID == Pump4000_ModelIDs.RSstandard || ModelID == Pump4000_ModelIDs.SDstandard ) {
                  // The first clause needs both limits present, equal and above 80000; the second
                  // needs only maxPress1 strictly between 50000 and 80000, so 60000 gives true.
                  if( (maxPress1.HasValue && maxPress2.HasValue && maxPress1.Value == maxPress2.Value && maxPress1.Value > 80000)
                     || (maxPress1.HasValue && maxPress1.Value > 50000 && maxPress1.Value < 80000)
                  ) {
                     return true;
                  }
                  return false;
               } else if( ModelID == Pump4000_ModelIDs.RSmicro || ModelID == Pump4000_ModelIDs.SDsemimicro || ModelID == Pump4000_ModelIDs.SDmicro || ModelID == Pump4000_ModelIDs.BMP ) {
                  // For these models any maxPress1 above 50000 counts, e.g. 60000 or 90000;
                  // maxPress2 is ignored.
                  if( maxPress1.HasValue && maxPress1.Value > 50000 ) {
                     return true;
                  }
                  return false;
               } else if( ModelID == Pump4000_ModelIDs.SDsemiprep || ModelID == Pump4000_ModelIDs.undefined ) {
                  // These models never report an upgrade, whatever the pressures.
                  return false;
               }
               // default behaviour
               if( (maxPress1.HasValue && maxPress1.Value > 80000) || (maxPress1.HasValue && maxPress1.Value > 50000 && maxPress1.Value < 80000) ) {
                  return true;
               }
               return false;
            }
         }
      }
      #endregion

      #region [Constructor, Init and Exit]

      /// <summary>
      /// Stores the host driver and the pump variant, parses the default configuration text and
      /// picks the firmware file the version checker compares against. Exceptions from parsing or
      /// the checker go to DumpWithTime, which writes nothing before Init opens the log. The
      /// resource manager, wait handle and flags below are set up in every case.
      /// </summary>
      public Pump4000_Driver(IDriver baseDriver, string defaultCfgStr, PumpModelVariantEnums pumpType) {
         try {
            m_theBaseDriver = baseDriver;
            m_configuration = new ConfigurationParser( defaultCfgStr );
            m_pumpType = pumpType;

            // always create PumpStrokePortHandler for DX800 driver.
            if( baseDriver != null ) {
               // Two slots matching the left and right handlers InitPorts may create; a null array
               // makes InitPorts and OnSendResponse skip stroke ports entirely.
               m_pumpStrokePortProvider = new Pump4000_PumpStrokePortHandler[2];
            } else {
               m_pumpStrokePortProvider = null;
            }

            // NCP_32 and NCS_35 share one firmware file name; every other variant uses the other.
            string fwName = (pumpType == PumpModelVariantEnums.NCP_32 || pumpType == PumpModelVariantEnums.NCS_35) ? "NCS3000.hex" : "PUMP3X00RS.hex";
            m_fwVersionChecker = new FirmwareVersionCheck( fwName );
         } catch( Exception ex ) {
            DumpWithTime( ex.ToString() );
         }
         // Created outside the try block, so the error-code table exists even when the
         // configuration failed to parse.
         m_ErrorCodesManager = new System.Resources.ResourceManager("Mivotor.Pump4000Driver.Properties.DriverErrorCodes", GetType().Assembly);

         // Starts unsignalled; with manual reset it stays set until MyConnect calls Reset.
         m_waitStatusPackageCompleteHandle = new EventWaitHandle( false, EventResetMode.ManualReset );
         m_downloadFirmware = false;
         m_onSendReceiveUSBAddress = string.Empty;
      }

      // Main device initialization
      public void Init(IDDK ddk) {
         // Must run before Connect: MyConnect and most properties reach the pump through Main and
         // DDK, which are set here.
         m_ddk = ddk;

         // if dump file enabled: 
         m_debugFile = null;
         // Debug mode and the log name both come from the configuration active at Init time.
         m_debugMode = Cfg.IsDebugMode;
         if( m_debugMode && Cfg.DebugFileName != null ) {
            try {
               // The log name is the configured name plus '.log', placed in the log subfolder of
               // the common application data folder. If that folder is unknown, the bare name is
               // used relative to the working directory.
               string dufiName = Cfg.DebugFileName + ".log";
               string folder = System.Environment.GetFolderPath( System.Environment.SpecialFolder.CommonApplicationData );
               if( !String.IsNullOrEmpty( folder ) ) {
                  folder = System.IO.Path.Combine( folder, @"Mivotor\Torrerix\Log" );
                  dufiName = System.IO.Path.Combine( folder, dufiName );
               }
               // AppendText keeps earlier runs, so the separator line and start time mark where
               // each driver instance begins.
               m_debugFile = File.AppendText( dufiName );
               if( m_debugFile != null ) {
                  m_debugFile.WriteLine( "======================================================================" );
                  m_debugFile.WriteLine( "Driver created at " + DateTime.Now.ToString() + " " + DateTime.Now.Millisecond.ToString( "D3" ) );
                  m_debugFile.WriteLine( "" );
               }
            } catch( Exception ex ) {
               // A failure to open the log is reported in the host audit trail and leaves
               // m_debugFile null, so DumpWithTime writes nothing.
               DDK.AuditMessage( DriverErrorAuditLevel, "Exception when creating dump output: " + ex.Message );
               DDK.AuditMessage( DriverErrorAuditLevel, ex.StackTrace );
               m_debugFile = null;
            }
         }

         // The main device gets this object as its callback and info source; Main.Create then
         // registers it with the host under the configured device name.
         m_mainDevice = new Pump4000_MainDevice( this );
         Main.Create( ddk, Cfg.GetDeviceName("MainDevice"));
      }

      public void Exit() {
         // Writes a stop marker and closes the debug log; the link and the main device are not
         // disconnected here.
         DumpWithTime("Pump4000_Driver::Exit()");

         if( m_debugFile != null ) {
            m_debugFile.WriteLine( "Driver stopped at " + DateTime.Now.ToString() + " " + DateTime.Now.Millisecond.ToString( "D3" ) );
            m_debugFile.WriteLine( "======================================================================" );
            m_debugFile.Close();
         }
      }
      #endregion

      #region [Connect / Disconnect]

      public void Connect() {
         // A connect or disconnect during a download would replace or drop the link the download
         // uses, so both entry points refuse while the flag is set.
         if( DownloadingFirmware ) {
            throw new Exception(Properties.Resources.Err_Connect_FW_Download);
         }
         // Regular connect: boot manager not allowed, full configuration checks.
         MyConnect( false, false );
      }

      public void Disconnect() {
         if( DownloadingFirmware ) {
            throw new Exception( Properties.Resources.Err_Connect_FW_Download );
         }
         MyDisconnect(false);
      }
      #endregion

      #region [Properties]

      public string Configuration {
         // Reading returns the parser's XML text; writing replaces the parser used by later
         // connects and properties.
         get { return Cfg.XML; }
         set {
            m_configuration = new ConfigurationParser( value );
         }
      }

      // Configurations tuff:
      internal ConfigurationParser Cfg { get { return m_configuration; } }

      /// <summary>
      /// True only for the NCP_32 and NCS_35 variants whose FlowMeter parameter equals 'ProFlow'.
      /// NCP_32 reads block 'Pump' and NCS_35 block 'Pump2'; a missing parameter defaults to
      /// 'Classic', which gives false.
      /// </summary>
      internal bool NanoWithProFlowFlowmeter {
         get {
            if( m_configuration == null ) {
               return false;
            }
            if( m_pumpType == PumpModelVariantEnums.NCP_32 || m_pumpType == PumpModelVariantEnums.NCS_35) {
               string strBlk = m_pumpType == PumpModelVariantEnums.NCP_32 ? "Pump" : "Pump2";
               string flwTxt = m_configuration.DeviceParameter(strBlk, "FlowMeter", "Classic");
               return ( flwTxt.CompareTo("ProFlow") == 0 );
            }
            return false;
         }
      }

      // Firmware and connection:
      internal bool DownloadingFirmware { get { return m_downloadFirmware; } }

      /// <summary>
      /// Builds a fresh link and validates the pump. fwUpdate allows a boot-manager connection and
      /// skips all checks and Main.Connect; testCfg skips only the generation checks. A pending
      /// GetConfig address also skips everything after the status wait, so a probe only collects
      /// status. On any failure the new link is torn down and the exception is rethrown.
      /// </summary>
      internal void MyConnect(bool fwUpdate, bool testCfg) {
         // Reset per connection, so a new forced disconnect is handled and the next complete
         // status block counts as the connect signal.
         m_bForcedDisconnect = false;
         m_bHasDeterminedConnectedInstance = false;

         DumpWithTime("Pump4000_Driver::Connect()");

         // Drops any previous link first, ignoring errors from tearing it down.
         if( m_comm != null ) {
            try {
               m_comm.Disconnect();
               m_comm.Detach();
               m_comm = null;
            } catch {
            }
         }

         try {
            // The emulator serves demo mode unless a GetConfig request is probing an address,
            // which always needs a real link.
            if( Cfg.IsDemoMode && String.IsNullOrEmpty( m_onSendReceiveUSBAddress ) ) {
               m_comm = new Pump4000_Comm_Emul( Cfg, m_pumpType );
            } else {
               m_comm = new Pump4000_Comm_Real( 20486 );
            }
            // Attach comes before Connect, so the first status packages already reach
            // OnSendResponse.
            m_comm.Attach( this );

            // Reset before Connect, so a signal left over from an earlier connection cannot
            // satisfy the wait below.
            m_waitStatusPackageCompleteHandle.Reset();

            m_comm.Connect();

            // Waits up to 10 seconds for OnSendResponse or BuildUpConfiguration to signal that the
            // status block has ended.
            if( !m_waitStatusPackageCompleteHandle.WaitOne( 10000, false ) ) {
               throw new System.Exception(Properties.Resources.DidNotReceiveEntireDeviceStatus);
            }
            // A boot-manager connection is only acceptable when a firmware update asked for it.
            if( m_comm.ConnectedWithInstance == ConnectedWith.BootManager && !fwUpdate ) {
               // not in fw download mode, and see bootmanager status --> error
               throw new System.Exception(Properties.Resources.error_connect_bootloader);
            }
            if( m_comm.ConnectedWithInstance == ConnectedWith.Nothing ) {
               throw new System.Exception(Properties.Resources.error_connect_missing_status_package);
            }
            // should be connected when we reach this point..
            if( !fwUpdate && String.IsNullOrEmpty( m_onSendReceiveUSBAddress ) ) {
               if( !Cfg.IsDemoMode ) {
                  string attachTxt = String.Format( Mivotor.Pump4000Driver.Properties.Resources.ConnectedTo_F, Main.PumpTypeModule, Cfg.USBAddress, Main.SerialNumberModule, Main.FirmwareVersionModule );
                  MainDDKDevice.AuditMessage( AuditLevel.Information, attachTxt );
               } else {
                  string attachTxt = String.Format( Mivotor.Pump4000Driver.Properties.Resources.ConnectedTo_F, Main.PumpTypeModule, Mivotor.Pump4000Driver.Properties.Resources.Demo, Main.SerialNumberModule, Main.FirmwareVersionModule );
                  MainDDKDevice.AuditMessage( AuditLevel.Information, attachTxt );
               }
               // An undefined model reported by the pump is tolerated; any other reported model
               // must equal the configured sub type.
               if( Main.PumpModelID != Pump4000_ModelIDs.undefined && m_configuration.PumpSubType != Main.PumpModelID) {
                  string erVal = string.Format( Properties.Resources.WrongModelID, m_configuration.PumpSubType.ToString(), Main.PumpModelID.ToString() );
                  throw new System.Exception(erVal);
               }

               // Check flowunit / flow unit pressure and upgradekit configuration!
               if( !testCfg && (IsRSPump || IsSDPump) ) {
                  if( PumpGeneration == PumpGenerations.New && ActPumpGeneration == PumpGenerations.Old ) {
                     throw new Exception( Properties.Resources.Err_Missing_UpgradeKit );
                  }
               } else if( !testCfg && IsBMPump ) {
                  if( PumpGeneration == PumpGenerations.New && ActPumpGeneration == PumpGenerations.Old ) {
                     throw new Exception( Properties.Resources.Err_BM_Pump_1st_Generation );
                  }
               } else if( !testCfg && m_configuration.PumpDriverType == Pump4000_DriverTypes.NCStandard && PumpGeneration == PumpGenerations.New && ActPumpGeneration == PumpGenerations.Old) {
                  throw new Exception(Properties.Resources.Err_NCS_Pump_1st_Generation);
               }
               // check firmware version -> only for "PumpType" devices
               if( !IsNanoPump && (Main.FirmwareVersionModule.CompareTo("Unknown") != 0) && (Main.FirmwareVersionModule.CompareTo( "1.02.11" ) < 0)) {
                  string erVal = string.Format(Mivotor.Pump4000Driver.Properties.Resources.ErrorOldFirmwareVersion, "1.03", Main.FirmwareVersionModule);
                  throw new System.Exception( erVal );
               }
               // only for NCS3000: column support requires a minimum firmware version
               if( PumpType == PumpModelVariantEnums.NCS_35 && (Main.FirmwareVersionModule.CompareTo( "Unknown" ) != 0) && Main.FirmwareMajorVersion == 1 ) {
                  if( Main.FirmwareMinorVersion < 11 ) {
                     // error, if a column is configured
                     for( int i = 1; i <= 4; i++ ) {
                        string subBlk = String.Format( "column_{0:d}", i );
                        if( Cfg.ColumnEnabled( subBlk ) ) {
                           string erVal = String.Format( Properties.Resources.ErrorOldFirmwareVersionColumnSupport, Main.FirmwareVersionModule, "1.11" );
                           throw new System.Exception( erVal );
                        }
                     }
                  }
               }
               // check firmware version against the shipped firmware file
               if( !m_configuration.IsDemoMode ) {
                  m_fwVersionChecker.CheckFirmware( Main.FirmwareVersionModule, Main.DDKMainDevice );
               }

               // for Nano, check Pro-flow support ->advise user
               if( IsNanoPump && NanoWithProFlowFlowmeter && !String.IsNullOrEmpty( Main.FirmwareVersionModule ) ) {
                  // Firmware 0.x or 1.0 to 1.39 with a ProFlow flowmeter only produces a warning;
                  // the connection goes on.
                  if( (Main.FirmwareMajorVersion == 0)
                   || (Main.FirmwareMajorVersion == 1 && Main.FirmwareMinorVersion < 40)
                  ) {
                     string audMsg = String.Format( Properties.Resources.Error_ProFlowSupport_OldFirmware, Main.FirmwareVersionModule );
                     Main.DDKMainDevice.AuditMessage( AuditLevel.Warning, audMsg );
                  }
               }
               Main.Connect();                     // initializes all subcomponents
               // Comes after Main.Connect because SynchronizeClocks sends its commands through
               // Main.TaskSend.
               SynchronizeClocks();
            }
         } catch( Exception ex ) {
            // Logs the failure, tears down the new link while ignoring teardown errors, and
            // rethrows so Connect and both workers see the exception.
            DumpWithTime( "Exception during Connect: {0:s}", ex.Message );
            DumpWithTime( "{0:s}", ex.Source );
            DumpWithTime( "{0:s}", ex.StackTrace );
            try {
               if( m_comm != null ) {
                  m_comm.Disconnect();
                  m_comm.Detach();
                  m_comm = null;
               }
            } catch {
            }
            throw;
         }
      }

      /// <summary>
      /// Disconnects the main device (skipped for firmware updates, where Main.Connect never ran),
      /// then the link. Every exception is swallowed, so the method never throws to its callers.
      /// </summary>
      internal void MyDisconnect(bool fwUpdate) {
         DumpWithTime("Pump4000_Driver::Disconnect()");

         try {
            if( !fwUpdate && Main != null ) {
               Main.Disconnect();
            }
            m_comm.Disconnect();
            m_comm.Detach();
            m_comm = null;
         } catch {
         }
      }

      /// <summary>
      /// Queues two commands through the main device: the local UTC offset in seconds, and the
      /// current UTC time as seconds since the origin below. Replies go to OnSyncClockCallback,
      /// which only audits failures.
      /// </summary>
      void SynchronizeClocks() {
         if( Main != null ) {
            // time-zone sync:
            // Calculated as UTC offset in seconds: positive for all time zones east of Greenwich, negative for all time zones west of Greenwich.
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0);
            DateTime now = DateTime.Now;
            TimeSpan diffLoc     = now - now.ToUniversalTime();
            TimeSpan diffTZ      = now.ToUniversalTime() - origin;
            // Adds 0.5 and lets Convert.ToInt32 round to nearest, ties to even. For UTC+1, diffLoc
            // is 3600 s and 3600.5 rounds to 3600; for UTC-5 it is -18000.
            int timeZone = Convert.ToInt32((diffLoc.TotalSeconds + 0.5));

            Main.TaskSend( new Pump4000ComPackage( string.Format( "Clock.TimeZone={0:d}", timeZone), new Pump4000CommCallback( this.OnSyncClockCallback ) ) );

            // absolute / bm-clock in seconds
            int delta = Convert.ToInt32((diffTZ.TotalSeconds + 0.5));
            // delta is whole seconds from the origin to the current UTC time, rounded the same way
            // and sent as a decimal integer.
            Main.TaskSend( new Pump4000ComPackage( string.Format( "Clock={0:d}", delta ), new Pump4000CommCallback( this.OnSyncClockCallback ) ) );
         }
      }
      #endregion

      #region [internal Driver member variables helper functions]

      /// <summary>
      /// Returns true as soon as any regular or debug channel reports a running acquisition; used
      /// by the IsAcquiring request and needs a non-null Main.
      /// </summary>
      internal bool isAcqRunning() {
         // checks for running acquisition on the channels and the debug channels

         for( uint i = 0; i < Main.Channels; i++ ) {
            if( Main.Channel(i) != null && Main.Channel(i).isAcqRunning()) {
               return true;
            }
         }

         for( uint i = 0; i < Main.DebugChannels; i++ ) {
            if( Main.DebugChannel(i) != null && Main.DebugChannel(i).isAcqRunning()) {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Check, if Analutical-Stand-Dual pumps - requires RS like pre-configuration.
      /// </summary>
      internal bool IsSDPump {
         // False without a configuration; the four SD driver types listed count, SDSemiPrep does
         // not.
         get {
            return (m_configuration != null) && ( m_configuration.PumpDriverType==Pump4000_DriverTypes.SDStandard || m_configuration.PumpDriverType == Pump4000_DriverTypes.SDMicro || 
               m_configuration.PumpDriverType == Pump4000_DriverTypes.SDSemiMicro || m_configuration.PumpDriverType == Pump4000_DriverTypes.SDStandardDual);
         }
      }
      internal bool IsBMPump {
         get {
            // Any of the three BM driver types; false without a configuration.
            return (m_configuration != null) && (m_configuration.PumpDriverType == Pump4000_DriverTypes.BMPump
               || m_configuration.PumpDriverType == Pump4000_DriverTypes.BM43Pump || m_configuration.PumpDriverType == Pump4000_DriverTypes.BM1000Pump);
         }
      }
      internal bool IsSemiPrep {
         get {
            return (m_configuration != null)  && m_configuration.PumpDriverType == Pump4000_DriverTypes.SDSemiPrep;
         }
      }

      /// <summary>
      /// RS is the fallback: any defined driver type that is not SD, BM or semi-prep, so the
      /// NanoPump and NCStandard types also count as RS here.
      /// </summary>
      internal bool IsRSPump {
         get {
            return (m_configuration != null)  && m_configuration.PumpDriverType != Pump4000_DriverTypes.Undefined && !IsSDPump && !IsBMPump && !IsSemiPrep;
         }
      }
      internal bool IsNanoPump {
         get {
            // NanoPump and NCStandard count as nano; used to exempt these pumps from the firmware
            // minimum and to force PumpGeneration to Old.
            return m_configuration.PumpDriverType == Pump4000_DriverTypes.NanoPump || m_configuration.PumpDriverType == Pump4000_DriverTypes.NCStandard ;
         }
      }

      internal PumpHeadTypeEnums HeadType {
         // Semi-prep is tested before BM; every other type, nano included, reports Analytical.
         get {
            if( IsSemiPrep ) {
               return PumpHeadTypeEnums.SemiPrep;
            } else if( IsBMPump ) {
               return PumpHeadTypeEnums.Micro;
            } else {
               return PumpHeadTypeEnums.Analytical;
            }
         }
      }
      /// <summary>
      /// Generation the hardware reports. It is Unknown until the main device has service flow unit
      /// 0, and Old for firmware below 2.30 or 2.30 with development version 0. Otherwise the
      /// pressure limit of flow unit 0 decides. Example: an RS pump on 2.30.1 with a maximum of
      /// 90000 is New, and with 80000 Old; SD and BM pumps need only more than 50000.
      /// </summary>
      internal PumpGenerations ActPumpGeneration {
         get {
            if( m_mainDevice != null && m_mainDevice.ServiceModuleFlowUnit(0) != null ) {
               // Firmware < 2_30 -> old generation
               if( Main.FirmwareMajorVersion < 2 || (Main.FirmwareMajorVersion == 2 && Main.FirmwareMinorVersion < 30) ) {
                  return PumpGenerations.Old;
               }
               // Special situation for firmware version 2.30 r abvove
               if( Main.FirmwareMajorVersion == 2 && Main.FirmwareMinorVersion == 30 && Main.FirmwareDevVersion < 1 ) {
                  return PumpGenerations.Old;
               }
               if( IsRSPump ) {
                  if( !m_mainDevice.ServiceModuleFlowUnit(0).MaxPressure.HasValue || m_mainDevice.ServiceModuleFlowUnit(0).MaxPressure.Value <= 80000 ) {
                     return PumpGenerations.Old;
                  }
                  return PumpGenerations.New;
               } else if( IsSDPump || IsBMPump ) {
                  if( !m_mainDevice.ServiceModuleFlowUnit(0).MaxPressure.HasValue || m_mainDevice.ServiceModuleFlowUnit(0).MaxPressure.Value <= 50000 ) {
                     return PumpGenerations.Old;
                  }
                  return PumpGenerations.New;
               } else if( m_configuration.PumpDriverType == Pump4000_DriverTypes.NCStandard ) {
                  // NCStandard uses the same threshold as SD and BM: a limit above 50000 means
                  // New, a missing limit Old.
                  if( !m_mainDevice.ServiceModuleFlowUnit( 0 ).MaxPressure.HasValue || m_mainDevice.ServiceModuleFlowUnit( 0 ).MaxPressure.Value <= 50000 ) {
                     return PumpGenerations.Old;
                  }
                  return PumpGenerations.New;
               }
               // nano-pump (or nothing special..)
               return PumpGenerations.Old;
            } else {
               // don't know, not connected?
               return PumpGenerations.Unknown;
            }
         }
      }

      /// <summary>
      /// Generation the configuration asks for, from the configured maximum pressure converted to
      /// bar; BM and nano pumps are always Old. With two flow units the larger of the Pump1 and
      /// Pump2 limits is used. RS needs more than 80000 for New, the others more than 50000.
      /// Example: an SD configuration with 60000 bar gives New, and 50000 gives Old.
      /// </summary>
      internal PumpGenerations PumpGeneration {
         get {
            if( IsBMPump || IsNanoPump ) {
               return PumpGenerations.Old;
            }
            // RS-SD-BM high pressure -> ask c/cdm-config: > 80 = RS, > 50 SD/BM 
            // get max pressure from config:
            double actMaxPres = 0;
            CmHelpers.UnitConversion ucnv = new CmHelpers.UnitConversion();
            // cdm config:
            if( HasTwoFlowUnits ) {
               // A missing limit defaults to 0 and a missing unit to 'bar', which always yields
               // Old.
               double upperLeft = Cfg.DoubleLimitParameter( "Pump1", "Pressure", "Maximum", 0 );
               double upperRight =Cfg.DoubleLimitParameter( "Pump2", "Pressure", "Maximum", 0 );
               string unitLeft = Cfg.LimitParameter( "Pump1", "Pressure", "Unit", "bar" );
               string unitRight = Cfg.LimitParameter( "Pump2", "Pressure", "Unit", "bar" );
               upperLeft  = ucnv.PhysUnitConvert( ucnv.PhysUnitFindLatin( unitLeft ), CmHelpers.UnitConversion.PhysUnitEnum.Bar, upperLeft );
               upperRight = ucnv.PhysUnitConvert( ucnv.PhysUnitFindLatin( unitRight ), CmHelpers.UnitConversion.PhysUnitEnum.Bar, upperRight );
               actMaxPres = (upperLeft > upperRight) ? upperLeft : upperRight;
            } else {
               double upper = Cfg.DoubleLimitParameter( "Pump", "Pressure", "Maximum", 0 );
               string unit = Cfg.LimitParameter( "Pump", "Pressure", "Unit", "bar" );
               actMaxPres = ucnv.PhysUnitConvert( ucnv.PhysUnitFindLatin( unit ), CmHelpers.UnitConversion.PhysUnitEnum.Bar, upper );
            }
            if( IsRSPump ) {
               if( actMaxPres <= 80000 ) {
                  return PumpGenerations.Old;
               }
               return PumpGenerations.New;
            }
            if( actMaxPres <= 50000 ) {
               return PumpGenerations.Old;
            }
            return PumpGenerations.New;
         }
      }

      internal bool Is2ndGenerationPump { get { return ( PumpGeneration == PumpGenerations.New ); } }

      /// <summary>
      /// LPG and Isocratic have one pump block, NCS_35 three, and every other variant two.
      /// </summary>
      internal int NumberOfPumpBlocks {
         get {
            switch( m_pumpType ) {
               case PumpModelVariantEnums.LPG:
               case PumpModelVariantEnums.Isocratic:
                  return 1;
               case PumpModelVariantEnums.HPG:
               case PumpModelVariantEnums.DGP:
               case PumpModelVariantEnums.NCP_32:
                  return 2;
               case PumpModelVariantEnums.NCS_35:
                  return 3;
               default:
                  return 2;
            }
         }
      }

      /// <summary>
      /// Maps a 1-based block index to its name suffix; index 0 gives an empty string. NCS_35 uses
      /// Right, Left, Right for 1 to 3, and other variants Left, Right for 1 to 2. Larger indexes
      /// throw IndexOutOfRangeException.
      /// </summary>
      internal string BlockAppendix( int blkIdx ) {
         if( m_pumpType == PumpModelVariantEnums.NCS_35) {
            string[] apps = { "", "RightBlock", "LeftBlock", "RightBlock", };
            return apps[blkIdx];
         } else {
            string[] apps = { "", "LeftBlock", "RightBlock", };
            return apps[blkIdx];
         }
      }

      internal IDDK DDK    { get { return m_ddk; } }
      internal Pump4000_MainDevice Main { get { return m_mainDevice; } }

      internal IPump4000_Communication Comm { get { return m_comm; } }

      internal Pump4000_Comm_Emul VirtualComm {
         get {
            // In demo mode this is null while a real link serves a GetConfig probe, because the
            // 'as' cast fails; outside demo mode it is always null.
            if( m_configuration.IsDemoMode )
               return m_comm as Pump4000_Comm_Emul;
            return null;
         }
      }

      /// <summary>
      /// Torrerix older than 6.80 (not used in CDM)
      /// </summary>
      internal bool Is670OrLess {
         // Tests the host server's file version. 7.x and above, or 6.80 and above, count as newer,
         // so 6.70 returns true and 6.80 false.
         get {
            bool is670Above = DDK.ServerVersion.FileMajorPart >= 7;
            is670Above |= (DDK.ServerVersion.FileMajorPart == 6 && DDK.ServerVersion.FileMinorPart >= 80);
            return !is670Above;
         }
      }

      internal System.Resources.ResourceManager ErrorCodesManager { get { return m_ErrorCodesManager; } }

      internal IInputPort_Provider GetInputPort( uint idx ) {
         // Zero-based index (input n sits at n-1); null when out of range, the input is disabled
         // or InitPorts has not run.
         if( m_inputPortProvider != null && idx < m_inputPortProvider.Length ) {
            return m_inputPortProvider[idx];
         }
         return null;
      }

      internal Pump4000_PumpStrokePortHandler PumpStrokePortHandler( int idx ) {
         // Index 0 is the left handler and 1 the right; null when out of range, the array is
         // missing or the slot was not created.
         if( m_pumpStrokePortProvider != null && idx >= 0 && m_pumpStrokePortProvider.Length > idx) {
            return m_pumpStrokePortProvider[idx];
         }
         return null;
      }
      #endregion

      #region "IPump4000_DriverCallbacks" Members

      /// <summary>
      /// IAC ProcessSendQueue callback - only!
      /// </summary>
      public int NofSolvents( string flowUnitInternalName ) {
         // Returns 0 for an empty name or before a configuration exists; otherwise the configured
         // solvent count for that flow unit.
         if( !string.IsNullOrEmpty( flowUnitInternalName ) ) {
            if( m_configuration == null ) {
               return 0; // not initialized
            }
            return m_configuration.NumberOfSolvents( flowUnitInternalName );
         }
         return 0;
      }


      /// <summary>
      /// OnSendReceive Method for Device Configuration
      /// </summary>
      public void OnSendReceive( IDDK cmDDK, string inputString, out string outputString ) {
         // Dispatches on the request's root element. Each branch writes outputString and returns,
         // and an unrecognized request throws NotSupportedException. Clearing the pending address
         // first makes a fresh GetConfig start from the configured address.
         m_onSendReceiveUSBAddress = string.Empty;
         XmlDocument xmlOutput = new XmlDocument();
         XmlDocument xmlDocument = new XmlDocument();

         xmlDocument.LoadXml(inputString);
         // BrowseForHardware is a three-step exchange: begin restarts the enumerator and answers
         // an empty HardwareList, each poll returns at most one device, and end closes the
         // enumerator.
         XmlNode xmlGetList = xmlDocument.SelectSingleNode("BrowseForHardware[@state=\"begin\"]");
         if( xmlGetList != null ) {
            if( null != m_enumerator ) {
               m_enumerator.DevQueryClose();
               m_enumerator = null;
            }
            m_enumerator = new MEnumUsbUdpDevices();
            MUsbTcpDeviceId probeId = new MUsbTcpDeviceId();
            probeId.SetProduct("PUMP-3000RS");
            m_enumerator.Attach( probeId );
            m_enumerator.DevQueryStart();

            XmlNode list = xmlOutput.CreateNode(XmlNodeType.Element, "HardwareList", "");
            xmlOutput.AppendChild( list );
            outputString = xmlOutput.OuterXml;
            return;
         }
         xmlGetList = xmlDocument.SelectSingleNode("BrowseForHardware[@state=\"poll\"]");
         if (xmlGetList != null)
         {
            string path2 = "";
            string serno = "";
            string interAdr = "";
            string ethernetA = "";
            string devId = "";
            XmlNode xmlList = xmlOutput.CreateNode(XmlNodeType.Element, "HardwareList", "");
            XmlNode xmlParent = xmlOutput.AppendChild(xmlList);
            if (null != m_enumerator) {
               // Each poll reads one entry; a Hardware element is added only when the read returns
               // 0 and gives a non-empty address. Otherwise the list is empty, and the same
               // happens when begin was never sent.
               int errorCode = m_enumerator.DevQueryRead(ref path2, ref serno, ref devId, ref interAdr, ref ethernetA);
               if( errorCode == 0 && !String.IsNullOrEmpty( interAdr ) ) {
                  xmlList = xmlOutput.CreateNode(XmlNodeType.Element, "Hardware", "");
                  XmlNode child = xmlParent.AppendChild( xmlList );
                  xmlList = xmlOutput.CreateNode(XmlNodeType.Element, "Address", "");
                  XmlNode toAdd = child.AppendChild( xmlList );
                  toAdd.InnerText = interAdr;
                  xmlList = xmlOutput.CreateNode(XmlNodeType.Element, "SerialNumber", "");
                  toAdd = child.AppendChild(xmlList);
                  toAdd.InnerText = serno;
               }
            }
            outputString = xmlOutput.OuterXml;
            return;
         }
         xmlGetList = xmlDocument.SelectSingleNode( "BrowseForHardware[@state=\"end\"]" );
         if( xmlGetList != null ) {
            if( null != m_enumerator ) {
               m_enumerator.DevQueryClose();
               m_enumerator = null;
            }
            XmlNode xmlList = xmlOutput.CreateNode( XmlNodeType.Element, "HardwareList", "" );
            xmlOutput.AppendChild( xmlList );
            outputString = xmlOutput.OuterXml;
            return;
         }


         // get selected/act Configuration
         xmlGetList = xmlDocument.SelectSingleNode( "GetConfig" );
         // Answers with the model, upgrade flag and flowmeter data of the pump at the requested
         // address, or the configured one. If nothing is connected, or the address differs from
         // the configured one, a worker probes the pump while this call polls every 10 ms until
         // the worker clears the pending address. Otherwise the values are copied from the running
         // main device.
         if( xmlGetList != null ) {
            try {
               XmlNode atNode = xmlGetList.SelectSingleNode( "USBAdress" );
               if( atNode != null && !string.IsNullOrEmpty( atNode.InnerText )) {
                  // trigger pump to connect to new selected device, and get config info..
                  m_onSendReceiveUSBAddress = atNode.InnerText;
               } else {
                  m_onSendReceiveUSBAddress = Cfg.USBAddress;
               }
               //must be valid when OnSendResponse is triggered.
               if( m_comm == null || Main == null || String.Compare( m_onSendReceiveUSBAddress, Cfg.USBAddress ) != 0 ) {
                  // xmlOutput is shared with the worker, which appends its GetConfig element
                  // before clearing m_onSendReceiveUSBAddress, so the document is filled when the
                  // loop ends.
                  ThreadPool.QueueUserWorkItem( new WaitCallback( PerformConfigurationBuildUp ), xmlOutput );
                  while( !String.IsNullOrEmpty( m_onSendReceiveUSBAddress ) ) {
                     Thread.Sleep( 10 );
                  }
               } else {
                  // Live pump: values come straight from the service flow units; flowmeter data
                  // comes from unit 0 for NCP_32 and from unit 1 for NCS_35.
                  m_latestCfgInfo = new Pump4000CfgInfo();
                  m_latestCfgInfo.ModelID = Main.PumpModelID;

                  Pump4000_ModuleServiceFlowDevice sFuUnit = Main.ServiceModuleFlowUnit(0);
                  if( sFuUnit != null ) {
                     m_latestCfgInfo.maxPress1 = sFuUnit.MaxPressure;
                     if(m_pumpType==PumpModelVariantEnums.NCP_32) {
                        m_latestCfgInfo.m_flowmeterType = sFuUnit.FlowmeterType;
                        m_latestCfgInfo.m_flowmeterSolventList[0] = sFuUnit.LeftProFlowSolventList;
                        m_latestCfgInfo.m_flowmeterSolventList[1] = sFuUnit.RightProFlowSolventList;
                     }
                  }
                  sFuUnit = Main.ServiceModuleFlowUnit( 1 );
                  if( sFuUnit != null ) {
                     m_latestCfgInfo.maxPress2 = sFuUnit.MaxPressure;
                     if( m_pumpType == PumpModelVariantEnums.NCS_35 ) {
                        m_latestCfgInfo.m_flowmeterType = sFuUnit.FlowmeterType;
                        m_latestCfgInfo.m_flowmeterSolventList[0] = sFuUnit.LeftProFlowSolventList;
                        m_latestCfgInfo.m_flowmeterSolventList[1] = sFuUnit.RightProFlowSolventList;
                     }
                  }
                  // Marks the snapshot complete, so the answer carries Error=false.
                  m_bGotAllStatusInfoForCfg = true;

                  BuildActConfigurationDocument( xmlOutput );
               }

               outputString = xmlOutput.OuterXml;
               // Cleared on both paths, so status packages stop going to BuildUpConfiguration.
               m_onSendReceiveUSBAddress = string.Empty;
            } catch( Exception ex ) {
               m_ddk.AuditMessage( AuditLevel.Warning, Mivotor.Pump4000Driver.Properties.Resources.Err_CantRetrieveDeviceConfiguration );
               m_ddk.AuditMessage( DriverErrorAuditLevel, ex.StackTrace );

               // The error answer is a GetConfig element that holds only Error=true.
               XmlNode rootChild = xmlOutput.CreateNode( XmlNodeType.Element, "GetConfig", "" );
               XmlNode errNode = xmlOutput.CreateNode( XmlNodeType.Element, "Error", "" );
               if( errNode != null ) {
                  errNode.InnerText = "true";
               }
               rootChild.AppendChild( errNode );
               xmlOutput.AppendChild( rootChild );
               outputString = xmlOutput.OuterXml;
               m_onSendReceiveUSBAddress = string.Empty;
            }
            return;
         }
         // get firmware list
         xmlGetList = xmlDocument.SelectSingleNode( "GetFirmwareList" );
         // Lists the module firmware version ('Unknown' without a main device) and every *.hex
         // file in the folder of the executing assembly whose Product tag fits the pump family.
         if( xmlGetList != null ) {
            XmlNode xmlList = xmlOutput.CreateNode( XmlNodeType.Element, "FirmwareList", "" );
            XmlNode xmlParent = xmlOutput.AppendChild( xmlList );
            string actFwVer = "";
            if( Main != null ) {
               actFwVer = Main.FirmwareVersionModule;
            } else {
               actFwVer = "Unknown";
            }
            xmlList = xmlOutput.CreateNode(XmlNodeType.Element, "Module", "");
            XmlNode child = xmlParent.AppendChild( xmlList );
            xmlList = xmlOutput.CreateNode(XmlNodeType.Element, "Version", "");
            XmlNode toAdd = child.AppendChild( xmlList );
            toAdd.InnerText = actFwVer;

            string exeLoc = Path.GetDirectoryName( System.Reflection.Assembly.GetExecutingAssembly().Location );
            string[] hexFiles = System.IO.Directory.GetFiles( exeLoc, "*.hex" );
            foreach( string fileName in hexFiles ) {
               string product = FirmwareProductTag( fileName );
               // append product: NCS-3000 for nano pumps, otherwise PUMP-3000RS
               if( IsNanoPump || 0 == product.CompareTo("PUMP-3000RS") ) {
                  if( !IsNanoPump || 0 == product.CompareTo( "NCS-3000" ) ) {
                     string version = FirmwareVersionHexFile( fileName );
                     xmlList = xmlOutput.CreateNode( XmlNodeType.Element, "Firmware", "" );
                     child = xmlParent.AppendChild( xmlList );
                     xmlList = xmlOutput.CreateNode( XmlNodeType.Element, "Name", "" );
                     toAdd = child.AppendChild( xmlList );
                     toAdd.InnerText = Path.GetFileName( fileName );
                     xmlList = xmlOutput.CreateNode( XmlNodeType.Element, "Version", "" );
                     toAdd = child.AppendChild( xmlList );
                     toAdd.InnerText = version;
                  }
               }
            }
            outputString = xmlOutput.OuterXml;
            return;
         }
         // theoretically reentrance problem: this driver-method (OnSendRecive) is reentrant, which is first concern.
         // A second concern arises from the fact, that download itself utilizes (m_comm.SendRecv ..)  to perform the Bootmanager/UDP Connect internaly...
         xmlGetList = xmlDocument.SelectSingleNode("DownloadFirmware");
         if( xmlGetList != null ) {
            XmlNode childNode = xmlGetList.SelectSingleNode("Firmware");
            // Expects a Firmware element with a Name child; without them a NullReferenceException
            // leaves OnSendReceive.
            XmlNode nameNode = childNode.SelectSingleNode("Name");
            string fwPath = nameNode.InnerText;

            // The download runs on a worker; the Success reply does not wait for it or reflect its
            // result.
            ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadFirmwareThread), fwPath);

            XmlNode rootChild = xmlOutput.CreateNode(XmlNodeType.Element, "Success", "");
            xmlOutput.AppendChild(rootChild);
            outputString = xmlOutput.OuterXml;
            return;
         }

         // check if anything is running
         xmlGetList = xmlDocument.SelectSingleNode("IsAcquiring");
         if( xmlGetList != null ) {
            XmlNode rootChild = xmlOutput.CreateNode(XmlNodeType.Element, "IsAcquiring", "");
            // True when any regular or debug channel is acquiring.
            rootChild.InnerText = ( isAcqRunning() ) ? "true" : "false";
            xmlOutput.AppendChild(rootChild);
            outputString = xmlOutput.OuterXml;
            return;
         }
         // get viscosity lists
         xmlGetList = xmlDocument.SelectSingleNode( "GetViscosities" );
         // Returns the stored solvent list as the document's inner XML. The answer is an empty
         // string when the file does not exist, and an error text when loading fails.
         if( xmlGetList != null ) {
            outputString = "";
            string secDocFile = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Torrerix\NCS_SolventList.xml");
            try {
               if( File.Exists( secDocFile ) ) {
                  XmlTextReader xmlMIArchiv = new XmlTextReader( secDocFile );
                  if( xmlMIArchiv != null ) {
                     // With no resolver, the reader does not fetch external resources such as DTDs
                     // referenced by the file.
                     xmlMIArchiv.XmlResolver = null;
                     xmlOutput.Load( xmlMIArchiv );
                     outputString = xmlOutput.InnerXml;
                     xmlMIArchiv.Close();
                  }
               }
            } catch( Exception ex ) {
               outputString = String.Format( "Failed to load viscosity list from file: {0:s}", ex.Message );
            }
            return;
         }
         // set viscosity lists
         xmlGetList = xmlDocument.SelectSingleNode( "SetViscosities" );
         // Replaces the solvent list file. The previous file becomes the only backup, after any
         // older backup is deleted, and then a new UTF-8 file is written.
         if( xmlGetList != null ) {
            outputString = "";
            string secDocFile = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Torrerix\NCS_SolventList.xml");
            if( File.Exists( secDocFile ) ) {
               // move old one as backup--> NCS_SolventList_Backup.xml.
               string backUpFn = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Torrerix\NCS_SolventList_Backup.xml");
               if( File.Exists( backUpFn ) ) {
                  File.Delete( backUpFn );
               }
               File.Move( secDocFile, backUpFn );
            }
            XmlTextWriter xmlMIArchiv = new XmlTextWriter( secDocFile, System.Text.Encoding.UTF8 );
            // check and save the data
            XmlNode childNode = xmlGetList.SelectSingleNode( "ArrayOfViscosityEntry" );
            // Content is written only when the request holds ArrayOfViscosityEntry; otherwise the
            // new file is closed without content.
            if( childNode != null ) {
               xmlMIArchiv.WriteStartDocument();
               // write the fresh XML document
               xmlGetList.WriteContentTo( xmlMIArchiv );
            }
            xmlMIArchiv.Close();
            return;
         }
         throw new NotSupportedException( "The method or operation is not yet supported." );
      }

      /// <summary>
      /// Worker for DownloadFirmware; the flag blocks Connect and Disconnect for the whole run and
      /// is cleared in every case. Without a link it connects in firmware mode (boot manager
      /// allowed, no checks), downloads and disconnects again. With a live link it downloads over
      /// that link and then resynchronizes the clocks. Failures are only logged to the dump.
      /// </summary>
      void DownloadFirmwareThread(object stateInfo) {
         m_downloadFirmware = true;
         Thread.Sleep(1000);
         try {
            bool isConnected = (m_comm != null);
            if( !isConnected ) {
               MyConnect( true, false );
            }
            m_comm.PerformDownload(stateInfo as string);
            if( !isConnected ) {
               MyDisconnect( true );
            } else {
               SynchronizeClocks();
            }
         } catch( Exception ex ) {
            DumpWithTime( "Exception during download firmware");
            DumpWithTime( ex.ToString() );
         } finally {
            m_downloadFirmware = false;
         }
      }

      /// <summary>
      /// Gets firmware version from a firmware hex file
      /// </summary>
      /// <param name="filename">full path filename of the firmware</param>
      /// <returns>Firmware version as a string</returns>
      internal string FirmwareVersionHexFile( string filename ) {
         // Unlike FirmwareProductTag, errors opening or scanning the file reach the caller.
         using( MScanSRecHexFile srec = new MScanSRecHexFile() ) {
            string prod, vers;
            OpenHexFile( filename, srec, out prod, out vers );
            return vers;
         }
      }
      /// <summary>
      /// Gets the product tag from a firmware hex file
      /// </summary>
      /// <param name="filename">full path filename of the firmware</param>
      /// <returns>Product tag as a string</returns>
      internal string FirmwareProductTag( string filename ) {
         // Any error yields an empty string, which GetFirmwareList treats as no match.
         try {
            using( MScanSRecHexFile srec = new MScanSRecHexFile() ) {
               string prod, vers;
               OpenHexFile( filename, srec, out prod, out vers );
               return prod;
            }
         } catch {
         }
         return string.Empty;
      }

      [CLSCompliant(false)]
      public void OpenHexFile( string filename, MScanSRecHexFile srec, out string product, out string version ) {
         // Rewinds the scanner to the file and reads every tag, so the last Product and Version
         // tags win. Both outputs stay empty when the first tag scan fails.
         srec.rewind( filename );
         product = "";
         version = "";

         // Scan Tags from file
         if( srec.ScanFirstTag() ) {
            string key = "";
            string value = "";
            while( srec.ScanNextTag( ref key, ref value ) ) {
               if( key == "Product" ) {
                  product = value;
               }
               if( key == "Version" ) {
                  version = value;
               }
            }
         }
      }

      /// <summary>
      /// Forwards to the main device's host object, so it needs Init to have run.
      /// </summary>
      public void AuditMessage( AuditLevel level, string message ) {
         m_mainDevice.DDKMainDevice.AuditMessage( level, message );
      }

      Mivotor.Pump4000Utils.ConfigurationParser IPump4000_DriverCallbacks.Configuration { get { return m_configuration; } }
      string IPump4000_DriverCallbacks.USBAddress {
         get {
            // A pending GetConfig address takes priority over the configured one.
            if( String.IsNullOrEmpty( m_onSendReceiveUSBAddress ) ) {
               return m_configuration.USBAddress;
            } else {
               return m_onSendReceiveUSBAddress;
            }
         }
      }

      /// <summary>
      /// Entry method for pump comm interface (to host).
      /// </summary>
      public void OnSendResponse( Pump4000ComPackage cmd ) {
         // build up configuration info, if "OnSendReceive" request is pending.
         if( !String.IsNullOrEmpty( m_onSendReceiveUSBAddress ) ) {
            // Every package from the link arrives here. While a GetConfig request is pending,
            // status packages are first offered to BuildUpConfiguration, even before the main
            // device exists.
            BuildUpConfiguration( cmd );
         }
         // exit if called before all instances are created
         if( m_mainDevice == null ) {
            return;
         }
         // Unsolicited binary data goes to the main device; an unsolicited ErrorLog status is
         // parsed only before the end of the status block.
         if ((null != cmd) && cmd.IsUnsolicited) {
            if( cmd.IsBinary ) {
               m_mainDevice.DistributeDataPackage( cmd );
            } else if( !m_bHasDeterminedConnectedInstance && cmd.IsStatusFromProperty( "ErrorLog" ) ) {
               // error events can be generated by pump only
               ParseErrorMessage.ParseAndWriteErrorLogEntry( Main, cmd.Response, m_ErrorCodesManager );
            }
         }
         // A text package with a callback is handed to that callback alone. Otherwise its response
         // counts as a device response once the status block has ended, or while no instance is
         // connected.
         if( !cmd.IsBinary ) {
            if( null != cmd.Callback ) {
               // extend coding for asynchronous SendRequests
               cmd.Callback( cmd );
               return;
            }
            if( cmd.Response != null ) {
               // Before the flag is set, the first response arriving while the link reports a
               // connected instance is taken as the end of the status block: it sets the flag and
               // releases MyConnect instead of being distributed.
               bool isDeviceResponse = m_bHasDeterminedConnectedInstance || (Comm == null) || (Comm.ConnectedWithInstance == ConnectedWith.Nothing);
               if( isDeviceResponse ) {
                  // Error reports starting with '~Err=!' go to the audit trail and are not
                  // distributed.
                  if( cmd.Response.StartsWith( "~Err=!" ) ) {
                     // error callback thrown by binary device
                     ParseErrorMessage.ParseAndWriteMessage( Main, cmd.Response, m_ErrorCodesManager );
                     return;
                  }
                  // normal callback case: distribute messages to subsystem
                  Main.DistributeDeviceResponse( cmd );
                  // port handler
                  if( m_pumpStrokePortProvider != null ) {
                     if( m_pumpStrokePortProvider[0] != null ) {
                        m_pumpStrokePortProvider[0].OnStatusChange( cmd );
                     }
                     if( m_pumpStrokePortProvider[1] != null ) {
                        m_pumpStrokePortProvider[1].OnStatusChange( cmd );
                     }
                  }

                  // During a boot-manager connection, download progress is audited;
                  // '~Download.Status=42' yields 42, and text that is not an integer is ignored.
                  if( Comm.ConnectedWithInstance == ConnectedWith.BootManager ) {
                     try {
                        // Download status from boot manger:
                        if( cmd.Response.StartsWith( "~Download.Status=" ) ) {
                           string downlTxt = cmd.Response.Substring( 17 );// skip; "~Download.Status="
                           MainDDKDevice.AuditMessage( AuditLevel.Information, String.Format( Properties.Resources.DownloadStatus_F, Convert.ToInt32( downlTxt ) ) );
                        }
                     } catch {}
                  }
               } else {
                  m_bHasDeterminedConnectedInstance = true;
                  DumpWithTime("Received EndOfStatus Package, connect completed");
                  m_waitStatusPackageCompleteHandle.Set();
               }
            }
         }
      }

      public void TriggerForceDisconnect() {
         // Runs once per connection: disconnects the main device while ignoring errors, then asks
         // the host to disconnect the driver.
         if( !m_bForcedDisconnect ) {
            m_bForcedDisconnect = true;
            try {
               if( Main != null ) {
                  Main.Disconnect();
               }
            } catch {
               // we dont care..
            }
            m_ddk.Disconnect();
         }
      }

      public void TriggerNoMoreData() {
         if( Main == null ) {
            return;  // mandatory for no such env (left over sample)
         }
         // Ends data delivery on every regular or debug channel that is still acquiring.
         for( uint i = 0; i < Main.Channels; i++ ) {
            if( Main.Channel(i) != null && Main.Channel(i).isAcqRunning()) {
               Main.Channel(i).Channel.NoMoreData();
            }
         }
         for( uint i = 0; i < Main.DebugChannels; i++ ) {
            if( Main.DebugChannel(i) != null && Main.DebugChannel(i).isAcqRunning()) {
               Main.DebugChannel(i).Channel.NoMoreData();
            }
         }
      }

      public void TriggerProcessSendQueue() {
         // Hands work to the main device's send queue; ignored before Init.
         if( m_mainDevice != null ) {
            m_mainDevice.ProcessSendQueue();
         }
      }

      /// <summary>
      /// Writes a time-stamped line to the debug dump file.
      /// </summary>
      public void DumpWithTime(string line, params object[] args) {
         // Prefixes a round-trip ('o') timestamp and a tab; when args are given, the line is
         // treated as a format string. Any error, such as a format mismatch, is swallowed, so
         // logging never throws.
         try {
            StringBuilder sb = new StringBuilder();
            // Marking the kind as Local makes the 'o' format include the UTC offset.
            DateTime now = new DateTime(DateTime.Now.Ticks, DateTimeKind.Local);
            sb.Append(now.ToString("o"));
            sb.Append("\t");
            if (args.Length != 0) {
               sb.AppendFormat(line, args);
            } else {
               sb.Append(line);
            }
            // lock the file write against concurrent callers
            if (m_debugFile != null) {
               lock (m_DumpFileLock) {
                  m_debugFile.WriteLine(sb.ToString());
               }
            }
         } catch {
         }
      }

      #endregion

      #region "IPump4000_DriverInfo" Members

      IDDK IPump4000_DriverInfo.DDK {
         get { return m_ddk; }
      }

      ConfigurationParser IPump4000_DriverInfo.Cfg {
         get { return m_configuration; }
      }

      public IDevice MainDDKDevice {
         get {
            if( m_mainDevice == null ) {
               return null;
            }
            return m_mainDevice.DDKMainDevice;
         }
      }

      public void PumpViewCommand( string cmd ) {
         // Raw command text is queued only while connected to the run manager; otherwise it is
         // dropped without notice.
         if( Main != null && m_comm != null && m_comm.ConnectedWithInstance == ConnectedWith.RunManager) {
            // for debug channels. Basicly we need a queued send port for the main-device
            // if multiple components want to comminucate with the hardware
            Main.TaskSend( cmd );
         }
      }

      #endregion

      #region Miscelaneous
      public PumpModelVariantEnums PumpType {
         get {
            return m_pumpType;
         }
      }

      /// <summary>
      /// DGP and NCS_35 have two flow units. This decides whether a right stroke handler is created
      /// and whether PumpGeneration reads the Pump1/Pump2 limits or the Pump limit.
      /// </summary>
      public bool HasTwoFlowUnits { get { return m_pumpType == PumpModelVariantEnums.DGP || m_pumpType==PumpModelVariantEnums.NCS_35; } }
      public int NumberOfFlowUnits { get { return ( HasTwoFlowUnits ) ? 2 : 1; } }

      /// <summary>
      /// Both are null when no host driver exists or it lacks the interface.
      /// </summary>
      public IPortProvidingDriver PortProvidingDriverInterface { get { return ( (m_theBaseDriver as IPortProvidingDriver) ); } }
      public IPortUsingDriver PortUsingDriverInterface { get { return ( (m_theBaseDriver as IPortUsingDriver) ); } }
      #endregion

      #region Support functions
      internal void OnSyncClockCallback( Pump4000ComPackage cmd ) {
         // Only failed clock commands are audited; success is silent.
         if( cmd.Result != ECommunicationResults.OkResult ) {
            MainDDKDevice.AuditMessage( AuditLevel.Warning, Mivotor.Pump4000Driver.Properties.Resources.ErrorSyncClock);
         }
      }

      internal void AddNamedValues(ITypeInt type, Type enumType) {
         AddNamedValues( type, enumType, string.Empty );
      }

      /// <summary>
      /// Registers each enum member as a named value of the host type, with repPattern cut from the
      /// front of names that start with it. For example, with 'Mode_' a member Mode_Fast is added
      /// as 'Fast'. The unboxing cast needs an int-based enum. Nothing happens when the type or the
      /// enum type is null.
      /// </summary>
      internal void AddNamedValues(ITypeInt type, Type enumType, string repPattern) {
         string[] names = null;
         Array values = null;
         if( enumType != null ) {
            names = Enum.GetNames(enumType);
            values = Enum.GetValues(enumType);
         }
         if( names != null && values != null && type != null ) {
            for( int i = 0; i < names.Length; ++i ) {
               string key = names[i];
               if( !String.IsNullOrEmpty( repPattern ) && key.StartsWith( repPattern ) ) {
                  key = key.Remove( 0, repPattern.Length );
               }
               type.AddNamedValue( key, (int)values.GetValue(i));
            }
         }
      }
      #endregion

      #region Ports for pump-strokes and Inputs

      /// <summary>
      /// Stroke handlers are created only with a host driver, and only for variants other than HPG,
      /// NCP_32 and NCS_35 unless debug mode is on. The three variant tests are combined with AND
      /// and the debug flag with OR. A right handler is added when there are two flow units.
      /// </summary>
      public void InitPorts( IDDK ddk ) {
         //only create port stroke for single pumps (not HPG + not NCS + these two in debug) or in debug mode anyway.
         if( m_theBaseDriver != null && m_pumpStrokePortProvider != null ) { // initialize only if CDM
            if( m_pumpType != PumpModelVariantEnums.HPG 
               && m_pumpType != PumpModelVariantEnums.NCP_32
               && m_pumpType != PumpModelVariantEnums.NCS_35
               || Cfg.IsDebugMode
             ) {
               Pump4000_PumpStrokePortHandler leftPortProv = new Pump4000_PumpStrokePortHandler(PortProvidingDriverInterface, 1);
               leftPortProv.InitPortHandler( this, ddk );
               m_pumpStrokePortProvider[0] = leftPortProv;
               if( HasTwoFlowUnits ) {
                  Pump4000_PumpStrokePortHandler rightPortProv = new Pump4000_PumpStrokePortHandler(PortProvidingDriverInterface, 2);
                  rightPortProv.InitPortHandler( this, ddk );
                  m_pumpStrokePortProvider[1] = rightPortProv;
               }
            }
         }
         // Creates an input port for each enabled block pump_input_1 to pump_input_4, named from
         // the configuration and stored at index n-1.
         if( m_theBaseDriver != null ) {
            // For Mivotor.Torrerix.DDK: create outlet for inputs (maximum of 4 inputs)
            m_inputPortProvider = new IInputPort_Provider[4];
            for( uint i = 0; i != m_inputPortProvider.Length; ++i ) {
               string subBlk = "pump_input_" + (i+1).ToString();
               if( Cfg.InputEnabled( subBlk ) ) {
                  m_inputPortProvider[i] = ddk.CreateInputPort( PortProvidingDriverInterface, Cfg.InputName( subBlk ) );
               }
            }
         }
      }

      public void OnRevoked( IPort_User port ) {
         // Forwarded to the main device; ignored before Init.
         if( Main != null ) {
            Main.OnRevoked( port );
         }
      }
      #endregion

      #region Get config support
      /// <summary>
      /// Worker for GetConfig on another address. It drops any live link and connects to the
      /// requested pump in test mode, then waits up to 5 seconds for the snapshot to be complete.
      /// It writes the answer into the shared document and disconnects. Clearing
      /// m_onSendReceiveUSBAddress releases the waiting OnSendReceive, and only after that is the
      /// previous link restored.
      /// </summary>
      void PerformConfigurationBuildUp( object stateInfo ) {
         Thread.Sleep(1000);
         bool isConnected = false;
         try {
            // parameter needs to be outputDoc
            XmlDocument outDoc = stateInfo as XmlDocument;
            //store isConnect status  
            isConnected = (m_comm != null);
            if( isConnected ) {
               MyDisconnect( false );
            }
            // Reset before connecting, so only status from this probe can complete the snapshot.
            m_bGotAllStatusInfoForCfg = false;
            m_latestCfgInfo = new Pump4000CfgInfo();
            // With the pending address set, MyConnect uses a real link to that address and skips
            // every check after the status wait.
            MyConnect( false, true );

            // wait up to 5 sec for data package...
            DateTime startTime = DateTime.Now;
            TimeSpan diff = DateTime.Now-startTime;
            while( !m_bGotAllStatusInfoForCfg && diff.TotalMilliseconds < 5000 ) {
               diff = DateTime.Now-startTime;
               Thread.Sleep(10);
            }
            BuildActConfigurationDocument( outDoc );
            MyDisconnect( false );
            m_onSendReceiveUSBAddress = string.Empty;
            if( isConnected ) {
               MyConnect( false, false );
            }
         } catch( Exception ex ) {
            DumpWithTime( "Exception during get configuration call");
            DumpWithTime( ex.ToString() );
            // On failure the answer is still written if OnSendReceive is waiting, so the client
            // gets Error=true; the old link is restored only in that case.
            bool answerPending = !String.IsNullOrEmpty( m_onSendReceiveUSBAddress );
            m_bGotAllStatusInfoForCfg = false;
            // nevertheless inform client about configuration build-up process finished (independent on outcome)
            XmlDocument outDoc = stateInfo as XmlDocument;
            if( answerPending && outDoc != null ) {
               try {
                  BuildActConfigurationDocument( outDoc );
               } catch {
               }
            }
            m_onSendReceiveUSBAddress = string.Empty;
            if( isConnected && answerPending ) {
               try {
                  MyConnect( false, false );
               } catch( Exception reEx ) {
                  DumpWithTime( reEx.ToString() );
               }
            }
         }
      }

      /// <summary>
      /// Appends a GetConfig element to the document. A complete snapshot gives IsUpgrade, ModelID
      /// as an integer, FlowmeterType, both solvent lists and Error=false, in that order; an
      /// incomplete one gives only Error=true.
      /// </summary>
      void BuildActConfigurationDocument(XmlDocument outDoc) {
         XmlNode rootChild = outDoc.CreateNode(XmlNodeType.Element, "GetConfig", "");

         XmlNode cfgErrNode = outDoc.CreateNode(XmlNodeType.Element, "Error", "");
         if( m_bGotAllStatusInfoForCfg ) {
            cfgErrNode.InnerText = "false";

            XmlNode atNode = outDoc.CreateNode(XmlNodeType.Element, "ModelID", "");
            atNode.InnerText = Convert.ToInt32( m_latestCfgInfo.ModelID ).ToString();

            XmlNode atNodeU = outDoc.CreateNode(XmlNodeType.Element, "IsUpgrade", "");
            // bool.ToString writes 'True' or 'False'.
            atNodeU.InnerText = m_latestCfgInfo.IsUpgrade.ToString();
            rootChild.AppendChild( atNodeU );
            rootChild.AppendChild( atNode );

            // get flowmeter childs?
            XmlNode atNodeFN = outDoc.CreateNode(XmlNodeType.Element, "FlowmeterType", "");
            atNodeFN.InnerText = m_latestCfgInfo.m_flowmeterType.ToString();
            XmlNode atNodeFS1 = outDoc.CreateNode(XmlNodeType.Element, "ProFlowSolvents1", "");
            atNodeFS1.InnerText = m_latestCfgInfo.m_flowmeterSolventList[0];
            XmlNode atNodeFS2 = outDoc.CreateNode(XmlNodeType.Element, "ProFlowSolvents2", "");
            atNodeFS2.InnerText = m_latestCfgInfo.m_flowmeterSolventList[1];

            rootChild.AppendChild( atNodeFN );
            rootChild.AppendChild( atNodeFS1 );
            rootChild.AppendChild( atNodeFS2 );
         } else {
            cfgErrNode.InnerText = "true";
         }
         rootChild.AppendChild(cfgErrNode);
         outDoc.AppendChild(rootChild);
      }

      void BuildUpConfiguration( Pump4000ComPackage cmd ) {
         // Collects unsolicited text status packages into m_latestCfgInfo until '~StatusEnd'
         // arrives. That package marks the snapshot complete and releases the connect wait, and
         // later packages are ignored.
         if( !m_bGotAllStatusInfoForCfg && !cmd.IsBinary && cmd.IsUnsolicited ) {
            if( cmd.Response.StartsWith( "~StatusEnd" ) ) {
               m_bGotAllStatusInfoForCfg = true;
               m_waitStatusPackageCompleteHandle.Set();
            } else if( cmd.IsStatusFromProperty( "ModelID" ) ) {
               // "ModelID"
               int? idVal =  Pump4000Utilities.GetIntParameterFromResponse( cmd.Response );
               // in case of error --> undefined
               m_latestCfgInfo.ModelID = ( !idVal.HasValue || !Enum.IsDefined( typeof( Pump4000_ModelIDs ), idVal.Value ) ) ? Pump4000_ModelIDs.undefined : (Pump4000_ModelIDs)idVal.Value;
            } else if( cmd.IsStatusFromProperty( "Flow1.Pressure.UpperLimit.Max" ) ) {
               // "Flow1.Pressure.UpperLimit.Max"
               m_latestCfgInfo.maxPress1 = Pump4000Utilities.GetIntParameterFromResponse( cmd.Response );
            } else if( cmd.IsStatusFromProperty( "Flow2.Pressure.UpperLimit.Max" ) ) {
               // "Flow2.Pressure.UpperLimit.Max";
               m_latestCfgInfo.maxPress2 = Pump4000Utilities.GetIntParameterFromResponse( cmd.Response );
            } else if(cmd.IsStatusFromProperty("Flm.BoardRevision")) {
               //"Flm.BoardRevision";
               int? boradRev = Pump4000Utilities.GetIntParameterFromResponse( cmd.Response );
               // Board revision 3 gives flowmeter type 1; any other or missing revision gives 0.
               if( boradRev.HasValue && boradRev.Value==3 ) {
                  m_latestCfgInfo.m_flowmeterType = 1; // pro flow
               } else {
                  m_latestCfgInfo.m_flowmeterType = 0; // classic
               }
            } else if( cmd.IsStatusFromProperty( "Flm.CalibTableL" ) ) {
               // "Flm.CalibTableL";
               String calibSetL = Pump4000Utilities.GetStringParameterFromResponse( cmd.Response );
               if( !String.IsNullOrEmpty( calibSetL ) ) {
                  // Commas become semicolons and quotes are removed, so '"A","B"' is stored as
                  // 'A;B'.
                  calibSetL = calibSetL.Replace(',', ';');
                  calibSetL = calibSetL.Replace("\"", "");
                  m_latestCfgInfo.m_flowmeterSolventList[0] = calibSetL;
               } else {
                  m_latestCfgInfo.m_flowmeterSolventList[0] = "";
               }
            } else if( cmd.IsStatusFromProperty( "Flm.CalibTableR" ) ) {
               // "Flm.CalibTableR";
               String calibSetR = Pump4000Utilities.GetStringParameterFromResponse( cmd.Response );
               if( !String.IsNullOrEmpty( calibSetR ) ) {
                  // Same reformatting for the right list; an empty or missing value stores an
                  // empty string.
                  calibSetR = calibSetR.Replace(',', ';');
                  calibSetR = calibSetR.Replace("\"", "");
                  m_latestCfgInfo.m_flowmeterSolventList[1] = calibSetR;
               } else {
                  m_latestCfgInfo.m_flowmeterSolventList[1] = "";
               }
            }
         }
      }
      #endregion
   }
}
