using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Runtime;


using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Config;

namespace Brimerel.Vanquish.VWD
{

	/// <summary>
	/// The Driver class represents the VWD on the device layer
	/// </summary>
	public class Driver : IVanquish_DriverCallbacks, IVWDDriverInfo, IDriverInfo, IDisposable
    {

        private readonly TracerSingleton m_Tracer = TracerSingleton.Instance;
        internal TracerSingleton Tracer
        {
            get
            {
                return m_Tracer;
            }
        }

        internal bool DownloadingFirmware
        {
            get
            {
                return m_downloadFirmware;
            }
        }

        private string m_DriverID;
        private FileStream m_DemoFile;
        private BinaryWriter m_DemoWriter;

        // input ports

        private IInputPort_Provider[] m_InputPortProvider;

        internal IInputPort_Provider InputPort(uint index)
        {
            // No range check here. GetInputPort returns null instead.
            return m_InputPortProvider[index];
        }

        private bool m_GotNoDumpExceptionYet = true;
        private bool m_GotExceptionLogEntry = false;

        private readonly FirmwareVersionCheck m_FirmwareVersionChecker;

        /// <summary>
        /// true once the full status package has been received
        /// </summary>
        private bool m_HasReceivedFullStatusPackage = false;

        /// <summary>
        /// Locking mechanism for member variables that get accessed from multiple threads
        /// </summary>
        private readonly object m_LockKey = new object();

        /// <summary>
        /// Keeps the resource manager for the error codes
        /// </summary>
        private readonly System.Resources.ResourceManager m_ErrorCodesManager;

        /// <summary>
        /// Keeps the initial config string for later combination with the physical address
        /// </summary>
        private readonly string m_DefaultCfgStr;

        /// <summary>
        /// Keeps a reference to the base driver to get access to driver information specific to the driver types VWD
        /// </summary>
        private readonly IDriver m_BaseDriver;

        /// <summary>
        /// Stores the reference to the DDK
        /// </summary>
        private IDDK m_Ddk;

        /// <summary>
        /// The main device
        /// </summary>
        private MainDevice m_MainDevice;
        internal MainDevice MainDevice
        {
            get { return m_MainDevice; }
        }

        /// <summary>
        /// communication layer
        /// </summary>
        private IVanquish_Communication m_Comm;
        internal IVanquish_Communication Comm
        {
            get { return m_Comm; }
        }

        /// <summary>
        /// avoid double disconnects
        /// </summary>
        private bool m_ForcedDisconnect = false;

        /// <summary>
        /// gets access to the error codes
        /// </summary>
        internal System.Resources.ResourceManager ErrorCodesManager
        {
            get
            {
                return m_ErrorCodesManager;
            }
        }

        /// <summary>
        /// Store the driver configuration 
        /// </summary>
        private VWDConfigurationParser m_ConfigurationParser;

        public string Configuration
        {
            get
            {
                return m_ConfigurationParser.XML;
            }
            set
            {
                // constructs a representation of the configuration from the passed in string
                //
                m_ConfigurationParser = new VWDConfigurationParser(value);
            }
        }

        internal VWDConfigurationParser Cfg
        {
            get
            {
                return m_ConfigurationParser;
            }
        }
        MainDevice IVWDDriverInfo.MainDevice
        {
            get
            {
                return m_MainDevice;
            }
        }
        VWDConfigurationParser IVWDDriverInfo.Cfg
        {
            get
            {
                return m_ConfigurationParser;
            }
        }
    

        /// <summary>
        /// Cast of the BaseDriver to the correct type to allow access to the driver based properties 
        /// </summary>
        public IPortProvidingDriver PortProvidingDriverInterface
        {
            get
            {
                return this.m_BaseDriver as IPortProvidingDriver;
            }
        }

        /// <summary>
        /// USB address of the configured device
        /// </summary>
        public string USBAddress
        {
            get
            {
                return Cfg.USBAddress;
            }
        }

        /// <summary>
        /// Device id of the configured device
        /// </summary>
        public string DeviceID
        {
            get
            {
                return Cfg.DeviceID;
            }
        }

        /// <summary>
        /// gets called to signal if this driver is in debug mode
        /// </summary>
        private bool m_DebugMode = false;

        /// <summary>
        /// signals that the complete status package has been received
        /// </summary>
        private ManualResetEvent m_WaitStatusPackageCompleteHandle = new ManualResetEvent(false);

        /// <summary>
        /// Device search enumerator
        /// </summary>
        private MEnumUsbUdpDevices m_Enumerator = null;

        /// <summary>
        /// config check - keeps usb address of the device to check config for
        /// </summary>
        private string m_onSendReceiveUSBAddress;

        /// <summary>
        /// firmware download - currently running download
        /// </summary>
        private bool m_downloadFirmware = false;

        /// <summary>
        /// config check - true after got all status infos for cfg check
        /// </summary>
        private bool m_bGotAllStatusInfoForCfg = false;
        private VwdActualCfgInfo m_SendReceiveCfgInfo = null;

        public Driver(IDriver baseDriver, string defaultCfgStr, string driverID)
        {
            try
            {
                m_DefaultCfgStr = defaultCfgStr;
                m_BaseDriver = baseDriver;
            
                // build up the configuration from the given configuration string (XML document)
                //
                m_ConfigurationParser = new VWDConfigurationParser(defaultCfgStr);

                // setup the error codes manager to convert device error codes to name strings
                //
                m_ErrorCodesManager = new System.Resources.ResourceManager("Brimerel.Vanquish.VWD.Properties.ErrorMessages", this.GetType().Assembly);

                //config check - init usb address to nothing
                m_onSendReceiveUSBAddress = string.Empty;

                m_FirmwareVersionChecker = new FirmwareVersionCheck("VVWD.hex");

            }
            catch (Exception e)
            {
                // An exception is only dumped, so readonly fields assigned after the failing step
                // stay null.
                DumpWithTime(e.ToString());
            }

            // Set outside the try, so the driver ID is kept even if setup failed.
            this.m_DriverID = driverID;
        }


        /// <summary>
        /// The initialization routine gets called when the driver gets loaded
        /// </summary>
        /// <param name="ddk">the device development context - we get this with init!</param>
        public void Init(IDDK ddk)
        {
            // m_Ddk must be set before OpenDumpFile, whose error path writes to it.
            m_Ddk = ddk;
            Tracer.Logger = ddk.Logger;
            
            this.OpenDumpFile();

            // create the instance of the main device
            m_MainDevice = new MainDevice(this);
           if (MainDevice != null)
           {
               MainDevice.Create(this, this.Cfg.GetDeviceName("MainDevice"));
               Tracer.DumpWithTime("Device name: " + Cfg.GetDeviceName("MainDevice"));
           }
        
        }

        public void Exit()
        {
            this.DumpWithTime("Vanquish_Driver::Exit()");
            Tracer.CloseDumpFile();
        }

        /// <summary>
        /// Connect to the device
        /// </summary>
        public void Connect()
        {
            // Re-arms the one-time audit report of dump failures for this connect.
            m_GotNoDumpExceptionYet = true;
            if (this.DownloadingFirmware)
            {
                // Firmware update running, No connect request from CDS during firmware update
                throw new Exception(Properties.Resources.Err_Connect_FW_Download);
            }

            // Reset so that only exception log entries from this connect trigger the warning
            // below.
            m_GotExceptionLogEntry = false;

            this.MyConnect(false, false);

            if (m_GotExceptionLogEntry)
            {
                this.MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Message, Properties.Resources.Warn_ExceptionLogEntries);
            }
        }

        /// <summary>
        /// Disconnect from the device
        /// </summary>
        public void Disconnect()
        {
            if (this.DownloadingFirmware)
            {
                // Firmware update running, No connect request from CDS during firmware update
                throw new Exception(Properties.Resources.Err_Connect_FW_Download);
            }

            this.MyDisconnect(false);
        }

        /// <summary>
        /// find and release a potential former communication instance
        /// </summary>
        private void ResetCommunicationLayer()
        {
            if (m_Comm != null)
            {
                try
                {
                    // An exception from Disconnect or Detach is swallowed and leaves m_Comm set.
                    m_Comm.Disconnect();
                    m_Comm.Detach();
                    m_Comm = null;
                }
                catch { }
            }
        }

        /// <summary>
        /// Do the device layer independent connect processing
        /// </summary>
        internal void MyConnect(bool fwUpdate, bool testCfg)
        {
            //allow new disconnect reaction
            m_ForcedDisconnect = false;
            // Status handling in OnSendResponse starts over for every connect.
            m_HasReceivedFullStatusPackage = false;
            if (!testCfg)
            {
                m_bGotAllStatusInfoForCfg = false;
            }

            this.DumpWithTime("Vanquish_Driver::Connect()");

            this.ResetCommunicationLayer();

            try
            {
                // create the instance of the vanquish communication layer
                // pass the initial data to the communication layer
                //
                VanquishVWD_PseudoDriver sendReceiveCfgDriver = null;
                // Demo mode uses the virtual layer only when no config check is running. A config
                // check always talks to real hardware.
                if (Cfg.IsDemoMode && string.IsNullOrEmpty(m_onSendReceiveUSBAddress))
                {
                    m_Comm = new VanquishVWD_Communication_Virtual(Cfg, this);

                    // attach the call backs
                    m_Comm.Attach((IVanquish_DriverCallbacks)this);
                }
                else if (testCfg && !Cfg.USBAddress.Equals(m_onSendReceiveUSBAddress))
                {
                    m_Comm = new Vanquish_Comm_Real(Cfg.PumpViewID);

                    // attach the call backs
                    sendReceiveCfgDriver = new VanquishVWD_PseudoDriver(m_DefaultCfgStr, m_onSendReceiveUSBAddress, m_WaitStatusPackageCompleteHandle, m_SendReceiveCfgInfo);
                    m_Comm.Attach((IVanquish_DriverCallbacks)sendReceiveCfgDriver);
                }
                else
                {
                    m_Comm = new Vanquish_Comm_Real(Cfg.PumpViewID);

                    // attach the call backs
                    m_Comm.Attach((IVanquish_DriverCallbacks)this);
                }

                if (this.MainDevice != null)
                {
                    this.MainDevice.PreConnectReset();
                }
             
                // hide stale handle from previous connect
                m_WaitStatusPackageCompleteHandle.Reset();

                //-----------------
                // Connect
                //-----------------  
                m_Comm.Connect();

                // Waits 30 s under a debugger and 10 s otherwise. A timeout is tolerated only when
                // the config-check flags report complete status information. Otherwise the connect
                // fails.
                if (!m_WaitStatusPackageCompleteHandle.WaitOne(System.Diagnostics.Debugger.IsAttached ? 30000 : 10000, false))
                {
                    // This is a temporary workaround for old firmwares - for the config checker we do not need any firmware support - that is why we test this here !
                    if ( !m_bGotAllStatusInfoForCfg || (sendReceiveCfgDriver != null && !sendReceiveCfgDriver.GotAllStatusInfo()) )
                    {
                        // Driver not switching into remote control - did not received device info
                        throw new Exception(Properties.Resources.DidNotReceiveEntireDeviceStatus);
                    }
                }

                if ((MainDevice!=null) && MainDevice.ModuleControl.NotReadyCauses.Contains("Locked"))
                {
                    throw new Exception(Brimerel.Vanquish.VWD.Properties.Resources.Error_ModuleIsLocked);
                }


                // Carries the results from the pseudo driver back into this driver, where
                // BuildActualConfigDocument reads them.
                if (sendReceiveCfgDriver != null)
                {
                    m_bGotAllStatusInfoForCfg = sendReceiveCfgDriver.GotAllStatusInfo();
                    m_SendReceiveCfgInfo = sendReceiveCfgDriver.GetSendReceiveCfgInfo();
                }

               //---------------------------------------------
                // Check Communications connection status 
                //----------------------------

                // Fail connect if connection is to the bootloader
                if (this.Comm.ConnectedWithInstance == ConnectedWith.Bootloader && !fwUpdate)
                {
                    // Fail Connect request since Bootloader is running on the instrument
                    throw new Exception(Brimerel.Vanquish.VWD.Properties.Resources.error_connect_bootloader);
                }

                if (this.Comm.ConnectedWithInstance == ConnectedWith.CommmunicationDownNoFwMessages)
                {
                    throw new Exception(Properties.Resources.error_connect_missing_status_package);
                }

				// During a firmware download the model check, the firmware check and the main
				// device connect are all skipped.
				if (!fwUpdate && this.MainDevice != null)
				{	
					// Check the model selector setting against the configuration
					
					// This checks to see if the configured ModelType which correspond to the 
					// module specific Model Selector value equals the the ModelType from 
					// the module firmware.
					string reason;
					if (!m_MainDevice.ModuleInfo.IsFirmwareModelTypeEqualToConfiguredModelType(out reason))
					{
						throw new Exception(reason);
					}


                    string connectionOKMessage = string.Format(Properties.Resources.Message_ConnectedTo_F, this.Cfg.DeviceID, this.Cfg.USBAddress, MainDevice.SerialNumberModule, MainDevice.FirmwareVersionModule);
					MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Information, connectionOKMessage);
					           
					// Check the Firmware versions of the module against the values in the firmware list
					m_FirmwareVersionChecker.CheckFirmware(MainDevice.FirmwareVersionModule, MainDevice.DDKMainDevice);

					// Ensure that the user can't used an unsupported model selector setting.
					if (!testCfg && 
                        Cfg.ModelSelector != 1 &&
                        Cfg.ModelSelector != 0)
					{
						throw new Exception(Properties.Resources.Err_This_ModelSelector_Is_NotSupported);
					}

					// connect and announce the device to the instrument
					
					MainDevice.Connect();
				
				}
            }
            catch (Exception e)              
            {
                DumpWithTime("Exception during Connect: {0}", e.Message);
                DumpWithTime("{0}", e.Source);
                DumpWithTime("{0}", e.StackTrace);

                // The communication layer is torn down before rethrowing, so the next connect
                // starts from a fresh instance. The bare throw keeps the original stack trace.
                this.ResetCommunicationLayer();

                throw;
            }
        }

        /// <summary>
        /// Do the device layer independent disconnect processing
        /// </summary>
        internal void MyDisconnect(bool fwUpdate)
        {
            try
            {
                // Disconnect the device from the instrument
                if (!fwUpdate && this.MainDevice != null)
                {
                    this.MainDevice.Disconnect();
                }

                this.ResetCommunicationLayer();
            }
            catch { }
        }


        /// <summary>
        /// Open the dump file if in debug mode and if the DebugFileName is not empty 
        /// </summary>
        public void OpenDumpFile()
        {
            m_DebugMode =  Cfg.IsDebugMode;
            if (m_DebugMode && !string.IsNullOrEmpty(Cfg.DebugFileName))
            {
                try
                {
                    // open the file and append everything we write using the DumpWithTime method
                    Tracer.CreateDumpFile(Cfg.DebugFileName, true);
                }
                catch (Exception e)
                {
                    m_Ddk.AuditMessage(AuditLevel.FatalError, "Exception when creating dump output: " + e.Message);
                    m_Ddk.AuditMessage(AuditLevel.FatalError, e.StackTrace);
                }
            }
        }
  
        public void CloseDumpFile()
        {
            Tracer.CloseDumpFile();
        }

        /// <summary>
        /// Get access to the DDK
        /// </summary>
        public IDDK DDK     // do not change the capitalization since this is the name expected from the code library
        {
            get
            {
                return m_Ddk;
            }
        }

        /// <summary>
        /// Get access to the DDK MainDevice interface
        /// </summary>
        public IDevice DDKMainDevice     // do not change the capitalization since this is the name expected from the code library
        {
            get
            {
                return m_MainDevice.DDKMainDevice;
            }
        }

        /// <summary>
        /// Get access to the device id for this driver
        /// </summary>
        public string DriverID
        {
            get
            {
                return m_DriverID;
            }
        }

        /// <summary>
        /// Write the given fault information with time to the dump file / debug output
        /// </summary>
        /// <param name="line">the dump string pattern</param>
        /// <param name="args">arguments for the dump string</param>
        public void DumpWithTime(string line, params object[] args)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                // With no arguments the line is appended as is. Braces in exception text are then
                // not read as format items.
                if (args.Length > 0)
                {
                    builder.AppendFormat(line, args);
                }
                else
                {
                    builder.Append(line);
                }
                Tracer.DumpWithTime(builder.ToString());
            }
            catch (Exception e)
            {
                // failing writing dump output ~> try write to audit trail
                // but only once since this is likely to throw exception again
                if (m_GotNoDumpExceptionYet)
                {
                    m_Ddk.AuditMessage(AuditLevel.FatalError, "Exception while writing dump output: " + e.Message);
                    m_Ddk.AuditMessage(AuditLevel.FatalError, e.StackTrace);
                    // After one audit report, later dump failures are ignored until the next
                    // Connect resets the latch.
                    m_GotNoDumpExceptionYet = false; // irreparable
                }
            }
        }

        /// <summary>
        /// Audit message with module specific label
        /// </summary>
        /// <param name="level">Audit Message Level</param>
        /// <param name="message">message to be written</param>
        public void AuditMessage(AuditLevel level, string message)
        {
			if (this.MainDevice != null && this.MainDevice.DDKMainDevice != null)
			{
                this.MainDevice.DDKMainDevice.AuditMessage(level, message);	
			}
           
        }

        /// <summary>
        /// Get product and version of a binary srec hex file
        /// </summary>
        /// <param name="filename">name of the hex file to read</param>
        /// <param name="srec">initialized instance for access to the hex file</param>
        /// <param name="product">parameter to store the product name tag in</param>
        /// <param name="version">parameter to store the version number tag in</param>
        public void OpenHexFile(string filename, MScanSRecHexFile srec, out string product, out string version)
        {
            srec.rewind(filename);                                                  // open and scan hex file
            product = "";
            version = "";
            // Product and version stay empty when the file has no tags. A repeated tag keeps its
            // last value.
            if (srec.ScanFirstTag())
            {
                string name = "";
                string content = "";
                while (srec.ScanNextTag(ref name, ref content))
                                {
                    if (name == "Product")
                    {
                        product = content;
                    }
                    if (name == "Version")
                    {
                        version = content;
                    }
                }
            }
        }

        /// <summary>
        /// Front end window activation request by the driver.
        /// </summary>
        public bool ActivatePumpView
        {
            get
            {
                // The driver never requests front-end window activation.
                return false;
            }
        }

        /// <summary>
        /// Invokes the OnSendResponse delegate that was set previously to let the C# DDK consumer code know about a particular response
        /// </summary>
        /// <param name="cmd">the command package that triggered this call</param>
        public void OnSendResponse(VanquishCommPackage cmd)
        {
            OnSendResponse(cmd, 0);
        }

        public void OnSendResponse(VanquishCommPackage cmd, int timestampDemoFileLoopOffsetMs)
        {
            // config check ?
            if (!string.IsNullOrEmpty(m_onSendReceiveUSBAddress) && (m_SendReceiveCfgInfo != null))
            {
                BuildActualConfigInfo(cmd);
            }

            // normal operation

            if (MainDevice == null)
            {
                return;
            }

            // Runs for every package. A "~Run=OK" response opens the demo file and a "~Stop=OK"
            // response closes it, before the data is recorded.
            OpenCloseDemoFileForWriting(cmd);

            if (cmd != null && cmd.IsUnsolicited)
            {
                if (cmd.IsBinary)
                {
                    WriteBinaryResponseToDemoFile(cmd);

                    // Distribute the data package to the data acquisition device(s)
                    m_MainDevice.DistributeDataPackage(cmd, timestampDemoFileLoopOffsetMs);
                }
                else if (!m_HasReceivedFullStatusPackage && cmd.IsStatusFromProperty("ErrorLog"))
                {
                    // Device could be in error state, make sure we pick up the entries
                    ParseErrorMessage.ParseAndWriteErrorLogEntry(MainDevice, cmd.Response);
                }
                else if (!m_HasReceivedFullStatusPackage)
                {
                    // Exception log entries received before the full status package has been received
                    // are written and flagged, so a single hint is given after connect

                    if (cmd.IsStatusFromProperty("ExceptionLog") || cmd.IsStatusFromProperty("ExceptionLog.Register") || cmd.IsStatusFromProperty("ExceptionLog.Stacks"))
                    {
                        // This flag makes Connect emit a single audit hint after connecting.
                        m_GotExceptionLogEntry = true;
                        ParseErrorMessage.ParseAndWriteExceptionLogEntry(MainDevice, cmd.Response);
                    }
                }
            }

            if (!cmd.IsBinary)
            {
                if (cmd.Callback != null)
                {
                    // Setting responses are recorded before the callback runs.
                    WriteFilteredResponseToDemoFile(cmd);

                    cmd.Callback(cmd);
                }
                else if (cmd.Response != null)
                {
                    if (m_HasReceivedFullStatusPackage || Comm == null || Comm.ConnectedWithInstance == ConnectedWith.CommmunicationDownNoFwMessages)
                    {
                        // parse and write a message if instrument returned an error code
                        if (cmd.Response.StartsWith("~Err=!") || cmd.Response.StartsWith("~Error=!") || cmd.Response.StartsWith("~Warning=!") || cmd.Response.StartsWith("~Message=!"))
                        {
                            bool gotDataPackage;
                            VwdParseErrorMessage.ParseAndWriteMessage(MainDevice, cmd.Response, out gotDataPackage);
                        }
                        else
                        {
                            WriteFilteredResponseToDemoFile(cmd);

                            DistributeDeviceResponse(cmd);

                            // Is the module in bootloader mode and Firmware Download Status request return status
                            if (Comm.ConnectedWithInstance == ConnectedWith.Bootloader)
                            {
                                try
                                {
                                    if (cmd.Response.StartsWith("~Download.Status="))
                                    {
                                        // The prefix "~Download.Status=" is 17 characters long, so
                                        // only the numeric status is left. A non-numeric value
                                        // throws and is swallowed.
                                        string tmp = cmd.Response.Substring(17);
                                        this.MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Information,
                                           string.Format(Properties.Resources.DownloadStatus_F, Convert.ToInt32(tmp)));
                                    }
                                }
                                catch { };
                            }
                        }  
                    }
                    else
                    {
                        // Until the full status package has arrived, and while communication is
                        // up, each response without a callback is a value of that package. The
                        // end marker sets the flag and releases the WaitOne in MyConnect. Later
                        // responses go through the branch above.
                        DistributeDeviceResponse(cmd);
                        if (cmd.Response.StartsWith("~StatusEnd") || cmd.Response.StartsWith("~Firmware=OK"))
                        {
                            m_HasReceivedFullStatusPackage = true;
                            this.DumpWithTime("Received EndOfStatus Package, connect completed");
                            this.m_WaitStatusPackageCompleteHandle.Set();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forced Disconnect: aim to heal cds "cds stuck at "stop system""
        /// <para>want to disconnect the device from the instrument configuration before cds remarks "device unplugged"</para>
        /// <para>driver disconnect event will not work since cds ignores disconnect calls at this moment</para>
        /// <para>so the vwd should disconnect by himself</para>
        /// </summary>
        public void TriggerForceDisconnect()
        {
            // Only the first call after a connect acts. MyConnect re-arms it.
            if (!m_ForcedDisconnect)
            {
                m_ForcedDisconnect = true;

                try
                {
                    if (this.MainDevice != null)
                    {
                        MainDevice.Disconnect();
                    }
                    else
                    {
                        // Disconnect throws during a firmware download, and the catch below
                        // absorbs that.
                        this.Disconnect();
                    }
                }
                catch { };

                if (m_Ddk != null)
                {
                    m_Ddk.Disconnect();
                }
            }
        }

        /// <summary>
        /// Signal batch end
        /// </summary>
		public void TriggerNoMoreData()
		{
			if (MainDevice == null)
			{
				return;
			}

            MainDevice.NoMoreData();
		}

        /// <summary>
        /// Trigger pump view to send more commands
        /// </summary>
        public void TriggerProcessSendQueue()
        {
            if (MainDevice != null)
            {
                MainDevice.ProcessSendQueue();
            }
        }

        /// <summary>
        /// Sends command provided as argument to the device connected to the USB address
        /// defined in the instrument configuration.
        /// </summary>
        /// <param name="cmd">the command to send to the device</param>
        public void PumpViewCommand(string cmd)
        {
            // Commands are sent only while the layer is connected to the PumpView instance.
            if (MainDevice != null && m_Comm != null &&
                m_Comm.ConnectedWithInstance == ConnectedWith.PumpView)
            {
                MainDevice.TaskSend(cmd);
            }
        }

        /// <summary>
        /// Get the firmware error list.
        /// </summary>
        public System.Resources.ResourceManager FirmwareErrorList
        {
            get
            {
                return m_ErrorCodesManager;
            }
        }

        /// <summary>
        /// Get device for source specified
        /// </summary>
        /// <param name="source">source name to obtain device for</param>
        /// <returns>device object</returns>
        public IDevice GetDeviceFromSource(string source)
        {
            // Every source name maps to the main device.
            return m_MainDevice.DDKMainDevice;
        }


        /// <summary>
        /// Synchronous send / receive requests: hardware browsing, configuration check and firmware download
        /// </summary>
        /// <param name="cmDDK">Interface to send audit message</param>
        /// <param name="inputString">XML document to populate with the list of hardware</param>
        /// <param name="outputString">XML document that contains the list of hardware</param>
        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            // prepare the XML document for default returns
            outputString = null;

            // default: probably no device config check is running
            m_onSendReceiveUSBAddress = string.Empty;

            // load the input information as XML document
            XmlDocument responseDoc = new XmlDocument();

            XmlNode rootNode=responseDoc.CreateNode(XmlNodeType.Element, "SendReceiveResponse", "");
            responseDoc.AppendChild(rootNode);

            XmlDocument inputDoc = new XmlDocument();
            inputDoc.LoadXml(inputString);

            // ------------------------------------
            // identify the call by in the request
            // ------------------------------------
            
            // ##### begin device enumeration #####
            XmlNode node = inputDoc.SelectSingleNode("BrowseForHardware[@state=\"begin\"]");
            // Begin drops any enumerator left from an earlier browse before starting a new query.
            if (node != null)
            {
                ReleaseEnumerator();

                // start of enumeration
                m_Enumerator = new MEnumUsbUdpDevices();
                MUsbTcpDeviceId deviceId = new MUsbTcpDeviceId();
                deviceId.SetProduct("VVWD");
                m_Enumerator.Attach(deviceId);
                m_Enumerator.DevQueryStart();

                XmlNode hardwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "HardwareList", "");
                rootNode.AppendChild(hardwareListNode);

                outputString = responseDoc.OuterXml;
                return;
            }

            // ##### poll device enumeration #####
            node = inputDoc.SelectSingleNode("BrowseForHardware[@state=\"poll\"]");
            if (node != null)
            {
                // device parameter results
                string dummyId = "";
                string serialNumber = "";
                string fwVersion = "";
                string swVersion = "";
                string usbAddress = "";

                // prepare hardware list xml result doument 
                XmlNode hardwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "HardwareList", "");
                XmlNode newNode = rootNode.AppendChild(hardwareListNode);

                // Each poll reads at most one device, and only a zero result adds an entry.
                // Devices without a USB address are left out, and the list then comes back empty.
                if (m_Enumerator != null && m_Enumerator.DevQueryRead(ref dummyId, ref serialNumber, ref fwVersion, ref swVersion, ref usbAddress) == 0)
                {
                    if (!string.IsNullOrEmpty(usbAddress))  // USB
                    {
                        // add hardware to hardware list
                        hardwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Hardware", "");
                        XmlNode hardwareNode = newNode.AppendChild(hardwareListNode);

                        hardwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Address", "");
                        XmlNode usbAdressNode = hardwareNode.AppendChild(hardwareListNode);
                        usbAdressNode.InnerText = usbAddress;

                        hardwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "SerialNumber", "");
                        XmlNode serialNumberNode = hardwareNode.AppendChild(hardwareListNode);
                        serialNumberNode.InnerText = serialNumber;
                    }
                }

                outputString = responseDoc.OuterXml;
                return;
            }

            // ##### end device enumeration #####
            node = inputDoc.SelectSingleNode("BrowseForHardware[@state=\"end\"]");
            if (node != null)
            {
                ReleaseEnumerator();

                XmlNode hardwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "HardwareList", "");
                rootNode.AppendChild(hardwareListNode);

                outputString = responseDoc.OuterXml;
                return;
            }            

            // ##### config check (get device config values) #####
            node = inputDoc.SelectSingleNode("GetConfig");
            if (node != null)
            {
                // get the USB address for the new device
                XmlNode newDeviceUsbAddressNode = node.SelectSingleNode("USBAdress");
                // The element name is matched exactly as spelled. Without it the address stays
                // empty.
                if (newDeviceUsbAddressNode != null && !string.IsNullOrEmpty(newDeviceUsbAddressNode.InnerText))
                {
                    m_onSendReceiveUSBAddress = newDeviceUsbAddressNode.InnerText;
                }

                // A fresh connect is needed when nothing is connected or a different address is
                // asked for. Otherwise the values are read from the live main device.
                if ( this.m_Comm == null || this.MainDevice == null || string.Compare(m_onSendReceiveUSBAddress, this.Cfg.USBAddress) != 0 )
                {
                    // try to connect with the device with this address an get all information needed
                    ThreadPool.QueueUserWorkItem(new WaitCallback(PerformConfigurationBuildUp), responseDoc);

                    // wait until the call back to return
                    while (!String.IsNullOrEmpty(m_onSendReceiveUSBAddress))
                    {
                        Thread.Sleep(10);
                    }
                }
                else
                {
                    m_SendReceiveCfgInfo = new VwdActualCfgInfo(MainDevice);
                    m_bGotAllStatusInfoForCfg = true;
                    BuildActualConfigDocument(responseDoc);
                }

                // return the values from the xml file
                outputString = responseDoc.OuterXml;
                // Clearing the address stops later responses from being handled as config-check
                // data.
                m_onSendReceiveUSBAddress = string.Empty;
                return;
            }

            // ##### firmware check (get firmware version from the module) #####
            node = inputDoc.SelectSingleNode("GetFirmwareList");
            if (node != null)
            {
                // response xml part "firmware list"
                XmlNode firmwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "FirmwareList", "");
                XmlNode newFirmwareListNode = rootNode.AppendChild(firmwareListNode);

                string Current_Firmware_Version;
                if (this.MainDevice != null)
                {
                    Current_Firmware_Version = this.MainDevice.FirmwareVersionModule;
                }
                else
                {
                    Current_Firmware_Version = "Unknown";
                }

                // add module to firmware list
                firmwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Module", "");
                XmlNode moduleNode = newFirmwareListNode.AppendChild(firmwareListNode);

                firmwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Version", "");
                XmlNode moduleVersionNode = moduleNode.AppendChild(firmwareListNode);
                moduleVersionNode.InnerText = Current_Firmware_Version;

                // create list of "update package" files in same folder as dll
                System.Collections.Generic.List<string> HexFiles = new System.Collections.Generic.List<string>(System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "*.hex"));

                foreach (string hexFile in HexFiles)
                {
                    // Only hex files whose product tag matches the tag searched for during
                    // enumeration are listed. FirmwareProductTag returns an empty string for
                    // unreadable files, so those are skipped.
                    if (FirmwareProductTag(hexFile).CompareTo("VVWD") == 0)
                    {
                        // Unlike FirmwareProductTag, this does not catch, so a read error here
                        // propagates out of OnSendReceive.
                        string version = FirmwareVersionHexFile(hexFile);

                        firmwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Firmware", "");
                        XmlNode firmwareNode = newFirmwareListNode.AppendChild(firmwareListNode);

                        firmwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Name", "");
                        XmlNode fileNode = firmwareNode.AppendChild(firmwareListNode);
                        fileNode.InnerText = Path.GetFileName(hexFile);

                        firmwareListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Version", "");
                        XmlNode versionNode = firmwareNode.AppendChild(firmwareListNode);
                        versionNode.InnerText = version;
                    }
                }


                // return the values from the firmware list
                outputString = responseDoc.OuterXml;
                return;
            }

            // ##### start firmware download #####
            node = inputDoc.SelectSingleNode("DownloadFirmware");
            if (node != null)
            {
                // Throws if the Firmware or Name element is missing.
                string filename = node.SelectSingleNode("Firmware").SelectSingleNode("Name").InnerText;

                // Start download in new thread!
                // cause always same download function VS. device is switched to boot loader so comm
                // layer needs to be switched, more efficient to do all inside thread
                ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadFirmwareThread), filename);

                // set "success" 
                XmlNode successNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Success", "");
                rootNode.AppendChild(successNode);

                // return the values from the xml file
                outputString = responseDoc.OuterXml;
                return;
            }

            // ##### quring potential firmware download ok #####
            node = inputDoc.SelectSingleNode("IsFirmwareDownloadPossible");
            if (node != null)
            {
                XmlNode root = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "IsFirmwareDownloadPossible", "");

                XmlNode resultNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Result", "");
                XmlNode failReasonNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "FailReason", "");

                if (this.MainDevice != null && this.MainDevice.IsAcqRunning())
                {
                    resultNode.InnerText = "false";
                    // FailReason 0 means an acquisition is running. FailReason 1 means a download
                    // is already in progress.
                    failReasonNode.InnerText = Convert.ToString(0);
                }
                else if (m_downloadFirmware)
                {
                    resultNode.InnerText = "false";
                    failReasonNode.InnerText = Convert.ToString(1);
                }
                else
                {
                    resultNode.InnerText = "true";
                    failReasonNode.InnerText = "";
                }

                root.AppendChild(resultNode);
                root.AppendChild(failReasonNode);
                rootNode.AppendChild(root);

                // return the values from the xml file
                outputString = responseDoc.OuterXml;
                return;
            } 
            
            // ##### get virtual mode files (*.vvwd) #####
            node = inputDoc.SelectSingleNode("GetVirtualModeFiles");
            if (node != null)
            {
                // response xml part "file list"
                XmlNode fileListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "VirtualModeFiles", "");
                XmlNode fileNodes = rootNode.AppendChild(fileListNode);

                // create list of "virtual mode" files in same folder as dll
                System.Collections.Generic.List<string> virtualModeFiles = new System.Collections.Generic.List<string>(System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "*.vvwd"));

                foreach (string filename in virtualModeFiles)
                {
                    // set update package file node
                    fileListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "File", "");
                    XmlNode fileNode = fileNodes.AppendChild(fileListNode);

                    fileListNode = (XmlNode)responseDoc.CreateNode(XmlNodeType.Element, "Name", "");
                    XmlNode fileNameNode = fileNode.AppendChild(fileListNode);
                    fileNameNode.InnerText = Path.GetFileName(filename);
                }

                outputString = responseDoc.OuterXml;
                return;
            }

            // ##### no more valid package #####
            throw new NotSupportedException("The method or operation is not yet supported.");
        }

        internal void OnSyncClockCallback(VanquishCommPackage cmd)
        {
            ECommunicationResults cmdResult = VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd);
            if (cmdResult != ECommunicationResults.CmdResult_Ok)
            {
                this.MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning, Properties.Resources.ErrorSyncClock);
            }
        }

        /// <summary>
        /// Synchronize time information: take UTC offset and current time and set it to the device
        /// </summary>
        private void SynchronizeClocks()
        {
            if (this.MainDevice != null)
            {
                // TimeZone Offset
                int utcOffset = Convert.ToInt32(VanquishUtilities.GetUTCOffsetInSeconds() + 0.5);
                // Both values go out as whole seconds. A non-OK result only raises an audit
                // warning in OnSyncClockCallback.
                this.MainDevice.TaskSend(new VanquishCommPackage(string.Format("Clock.TimeZone={0:d}", utcOffset),
                    OnSyncClockCallback));
                
				// Update Device ClockTime
                int currentUTCSecs = Convert.ToInt32(VanquishUtilities.SecondsSinceTimeReference + 0.5);
                this.MainDevice.TaskSend(new VanquishCommPackage(string.Format("Clock={0:d}", currentUTCSecs),
                    OnSyncClockCallback));
            }
        }

        private void DownloadFirmwareThread(object stateInfo)
        {
            // Set before anything else so that Connect and Disconnect throw and
            // IsFirmwareDownloadPossible reports a running download for the whole duration.
            m_downloadFirmware = true;
            Thread.Sleep(1000);         // do not change, CDS Problem!!!

            try
            {
                bool alreadyConnected = Comm != null;

                // start download, prepare the driver for this call
                if (alreadyConnected == false)
                {
                    // Connecting in firmware-update mode accepts a module in its bootloader and
                    // skips the module checks.
                    this.MyConnect(true, false);
                }

                // start download
                m_Comm.PerformDownload(stateInfo as string);

                if (alreadyConnected == true)
                {
                    // restore parameters like unsolicited time!!!
                    if (MainDevice != null)
                    {
                        // A download while connected changes device settings, so the feature
                        // capabilities are sent again before the clocks are synchronized.
                        MainDevice.SetFeatureCapabilities();
                    }
                }

                // cleanup the driver
                if (alreadyConnected == false)
                {
                    // Disconnecting with fwUpdate true leaves the main device untouched and only
                    // drops the communication layer.
                    this.MyDisconnect(true);
                }
                else
                {
                    // sync clocks after firmware update
                    SynchronizeClocks();
                }
            }
            catch (Exception e)
            {
                // Download failures go only to the dump output, not to the audit trail.
                this.DumpWithTime("Exception during download firmware");
                this.DumpWithTime(e.ToString());
            }
            finally
            {
                // release lock
                m_downloadFirmware = false;
            }
        }

        internal string FirmwareVersionHexFile(string filename)
        {
            using (MScanSRecHexFile srec = new MScanSRecHexFile())
            {
                // product tag
                string product = "";  

                // version tag
                string version = "";

                // scan file
                OpenHexFile(filename, srec, out product, out version);

                return version;
            }
        }

        internal string FirmwareProductTag(string filename)
        {
            try
            {
                using (MScanSRecHexFile srec = new MScanSRecHexFile())
                {
                    // product tag
                    string product = "";

                    // version tag
                    string version = "";

                    // scan file
                    OpenHexFile(filename, srec, out product, out version);

                    return product;
                }
            }
            catch { }
            return string.Empty;
        }

        internal void DistributeDeviceResponse(VanquishCommPackage package)
        {
            if (MainDevice != null)
            {
                m_MainDevice.DistributeDeviceResponse(package);
            }
        }

        /// <summary>
        /// Add names and values for an ITypeInt from an enum type
        /// </summary>
        /// <param name="type">the ITypeInt from the symbol table or null</param>
        /// <param name="enumType">type of the Enum</param>
        internal void AddNamedValues(ITypeInt type, Type enumType)
        {
            AddNamedValues(type, enumType, string.Empty);
        }

        /// <summary>
        /// Add names and values for an ITypeInt from an enum type with a substitution pattern to remove
        /// </summary>
        /// <param name="type">the ITypeInt from the symbol table or null</param>
        /// <param name="enumType">type of the Enum</param>
        /// <param name="repPattern">string that is removed from the names of the enum entries</param>
        internal void AddNamedValues(ITypeInt type, Type enumType, string repPattern)
        {
            // populate the enum value list
            string[] names = null;
            Array values = null;
            if (enumType != null)
            {
                // Enum.GetNames and Enum.GetValues return entries in the same order, so index n
                // pairs a name with its value.
                names = Enum.GetNames(enumType);
                values = Enum.GetValues(enumType);
            }
            // add names and values
            if (names != null && values != null && type != null)
            {
                for (int n = 0; n < names.Length; n++)
                {
                    string name = names[n];
                    // For example, the pattern "Mode_" turns "Mode_Fast" into "Fast". Names
                    // without the prefix are kept unchanged.
                    if (!string.IsNullOrEmpty(repPattern) && name.StartsWith(repPattern))
                    {
                        name = name.Remove(0, repPattern.Length);
                    }
                    // The unboxing cast requires an enum whose underlying type is int.
                    type.AddNamedValue(name, (int)values.GetValue(n));
                }
            }
        }

        /// <summary>
        /// Build up valid configuration for new device for cds config
        /// </summary>
        /// <param name="outDoc">output XML document</param>
        private void BuildActualConfigDocument(XmlDocument outDoc)
        {
            XmlNode getConfigNode = (XmlNode)outDoc.CreateNode(XmlNodeType.Element, "GetConfig", "");
            XmlNode errorNode = (XmlNode)outDoc.CreateNode(XmlNodeType.Element, "Error", "");
            XmlNode modelNode = (XmlNode)outDoc.CreateNode(XmlNodeType.Element, "Model", "");
            XmlNode modelTypeNode = (XmlNode)outDoc.CreateNode(XmlNodeType.Element, "ModelType", "");
            XmlNode UVLampNode = (XmlNode)outDoc.CreateNode(XmlNodeType.Element, "UVLamp", "");
            XmlNode VISLampNode = (XmlNode)outDoc.CreateNode(XmlNodeType.Element, "VISLamp", "");
            XmlNode DACBoardNode = (XmlNode)outDoc.CreateNode(XmlNodeType.Element, "DACBoard", "");

            modelNode.InnerText = "";
            modelTypeNode.InnerText = "";
            UVLampNode.InnerText = "";
            VISLampNode.InnerText = "";
            DACBoardNode.InnerText = "";

            // On incomplete information the five value elements stay empty and only Error differs.
            if (m_bGotAllStatusInfoForCfg == true)
            {
                errorNode.InnerText = "false";
                modelNode.InnerText = m_SendReceiveCfgInfo.Model;
                modelTypeNode.InnerText = m_SendReceiveCfgInfo.ModelType;
                UVLampNode.InnerText = m_SendReceiveCfgInfo.UVLamp;
                VISLampNode.InnerText = m_SendReceiveCfgInfo.VISLamp;
                DACBoardNode.InnerText = m_SendReceiveCfgInfo.DACBoard;
            }
            else
            {
                errorNode.InnerText = "true";
            }

            getConfigNode.AppendChild(modelNode);
            getConfigNode.AppendChild(modelTypeNode);
            getConfigNode.AppendChild(UVLampNode);
            getConfigNode.AppendChild(VISLampNode);
            getConfigNode.AppendChild(DACBoardNode);
            getConfigNode.AppendChild(errorNode);

            // Appends to the existing document element, so the caller must have created the root
            // node already.
            outDoc.DocumentElement.AppendChild(getConfigNode);
        }

        internal bool GotAllStatusInfo()
        {
            return m_bGotAllStatusInfoForCfg;
        }

        private void ReleaseEnumerator()
        {
            // Locked because request threads and the config-check thread both release the
            // enumerator.
            lock (m_LockKey)
            {
                if (m_Enumerator != null)
                {
                    m_Enumerator.DevQueryClose();
                    m_Enumerator = null;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for GetConfig. There is only one communication layer, so an
        /// existing connection is closed first and restored afterwards.
        /// </summary>
        private void PerformConfigurationBuildUp(object stateInfo)
        {
            // release pending enumerator, avoid not released at next device finding
            ReleaseEnumerator();

            // wait a little to get broken enumeration correctly released
            Thread.Sleep(1000);

            try
            {
                XmlDocument doc = stateInfo as XmlDocument;

                bool alreadyConnected = Comm != null;

                if (alreadyConnected == true)
                {
                    MyDisconnect(false);
                }

                m_bGotAllStatusInfoForCfg = false;
                m_SendReceiveCfgInfo = new VwdActualCfgInfo(null);

                MyConnect(false, true);

                // wait complete status package information to return success, but maximal 10 seconds
                DateTime _startTime = DateTime.Now;
                TimeSpan _delta = DateTime.Now - _startTime;
                double _maxMilliSeconds = 10000;

                // Polls every 10 ms for at most 10 s. If the flag is still false, the document is
                // built with Error set to "true" and empty values.
                while (!m_bGotAllStatusInfoForCfg && (_delta.TotalMilliseconds < _maxMilliSeconds))
                {
                    _delta = DateTime.Now - _startTime;
                    Thread.Sleep(10);
                };

                BuildActualConfigDocument(doc);

                MyDisconnect(false);

                // reset callback value for disconnect with new config check
                m_onSendReceiveUSBAddress = string.Empty;

                if (alreadyConnected == true)
                {
                    MyConnect(false, false);
                }
            }
            catch (Exception e)
            {
                this.DumpWithTime("Exception during get configuration call");
                this.DumpWithTime(e.ToString());

                m_bGotAllStatusInfoForCfg = false;

                //try to build up document anyway
                XmlDocument doc = stateInfo as XmlDocument;
                if (doc != null)
                {
                    try
                    {
                        BuildActualConfigDocument(doc);
                    }
                    catch { }
                }

                // reset callback value for disconnect with new config check
                m_onSendReceiveUSBAddress = string.Empty;
            }
        }

        private void BuildActualConfigInfo(VanquishCommPackage cmd)
        {
            // in config check 
            if (!m_bGotAllStatusInfoForCfg)
            {
                // Only unsolicited text packages carry configuration, and collection stops once it
                // is complete.
                if (!cmd.IsBinary && cmd.IsUnsolicited)
                {
                    // The two prefixes are matched case-insensitively, and either one ends
                    // collection. Setting the handle releases the WaitOne in MyConnect.
                    if (cmd.Response.StartsWith("~StatusEnd", true, CultureInfo.InvariantCulture) ||
                        cmd.Response.StartsWith("~Firmware=OK", true, CultureInfo.InvariantCulture))
                    {
                        if (m_SendReceiveCfgInfo != null)
                        {
                            m_SendReceiveCfgInfo.UpdateConfig(cmd);
                        }
                        // This logs the value before it is set, so it always shows false.
                        Trace.WriteLine(MethodBase.GetCurrentMethod().Name + "   m_bGotAllStatusInfoForCfg =  " + m_bGotAllStatusInfoForCfg.ToString());
                        m_bGotAllStatusInfoForCfg = true;
                        m_WaitStatusPackageCompleteHandle.Set();
                    }
                    else
                    {
                        if (m_SendReceiveCfgInfo != null)
                        {
                            m_SendReceiveCfgInfo.UpdateConfig(cmd);
                        }
                    }
                }
            }
        }

        private void OpenCloseDemoFileForWriting(VanquishCommPackage package)
        {
            // is writing demo mode enabled?
            if (Cfg.DemoModeState != "write" || string.IsNullOrEmpty(Cfg.DemoFile))
            {
                // no, exit
                return;
            }
 
            string strippedResponse = package.Response;
            // Handles responses with a four-character prefix before the '~'. For example
            // "abcd~Run=OK " becomes "~Run=OK".
            if (strippedResponse.Length>=5 && strippedResponse[4]=='~')
            {
                strippedResponse = strippedResponse.Remove(0, 4).Trim();
            }

            if (strippedResponse == "~Run=OK")
            {
                // close previous file, if any
                if (m_DemoWriter != null)
                {
                    m_DemoWriter.Close();
                    m_DemoWriter = null;
                }

                if (m_DemoFile != null)
                {
                    m_DemoFile.Close();
                    m_DemoFile = null;
                }

                // An empty name opens no file. The writer then stays null and all record writes
                // are skipped until the next run.
                string demoFileName = this.Cfg.DemoFilePath(this.MainDevice.DemoFileName);

                // open new demo file, if requested
                if (!string.IsNullOrEmpty(demoFileName))
                {
                    if (File.Exists(demoFileName))
                    {
                        string overwriteMsg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.overwriting_demo_file, demoFileName);
                        this.MainDevice.Device.AuditMessage(AuditLevel.Information, overwriteMsg);
                    }
                    // FileMode.Create truncates an existing file, which is why an overwrite is
                    // audited first.
                    m_DemoFile = new FileStream(demoFileName, FileMode.Create);
                    m_DemoWriter = new BinaryWriter(m_DemoFile);

                    string writingFileMsg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Message_writing_demo_file, demoFileName);
                    this.MainDevice.Device.AuditMessage(AuditLevel.Information, writingFileMsg);

                    // These header records store the acquisition settings at the start of each
                    // file.
                    WriteTextResponseToDemoFile("~ADC.Mode=" + this.MainDevice.ADCMode);
                    // The data rate is stored in tenths of a hertz and the response time in
                    // milliseconds. For example, 2.5 Hz is written as 25 and 0.5 s as "500,100".
                    WriteTextResponseToDemoFile("~DataRate=" + (int)(this.MainDevice.DataCollectionRateHz * 10));
                    WriteTextResponseToDemoFile("~ResponseTime=" + (int)(this.MainDevice.ResponseTimeS * 1000) + "," + 100);
                }
            }
            else if (strippedResponse == "~Stop=OK")
            {
                if (m_DemoWriter != null)
                {
                    m_DemoWriter.Close();
                    m_DemoWriter = null;
                }

                if (m_DemoFile != null)
                {
                    this.MainDevice.Device.AuditMessage(AuditLevel.Information, Properties.Resources.Message_Closing_demo_file);
                    m_DemoFile.Close();
                    m_DemoFile = null;
                }
            }
        }

        private void WriteFilteredResponseToDemoFile(VanquishCommPackage package)
        {
            if (Cfg.DemoModeState != "write" || String.IsNullOrEmpty(Cfg.DemoFile))
            {
                // no, exit
                return;
            }

            string response = package.Response;
            if (response.Length >= 5 && response[4] == '~')
            {
                response = response.Remove(0, 4).Trim();
            }
            // Only ADC, data rate and calibration settings go into the demo file.
            if ((response.StartsWith("~ADC.Mode")) ||
                (response.StartsWith("~ADC.Rate")) ||
                (response.StartsWith("~ADC.Gain")) ||
                (response.StartsWith("~ADC.Averages")) ||
                (response.StartsWith("~DataRate")) ||
                (response.StartsWith("~Calibration")))
            {
                WriteTextResponseToDemoFile(response);
            }
        }

        private void WriteResponseToDemoFile(VanquishCommPackage package)
        {
            // is writing demo mode enabled?
            if (Cfg.DemoModeState != "write" || String.IsNullOrEmpty(Cfg.DemoFile))
            {
                // no, exit
                return;
            }

            // write response to demo file
            string strippedResponse = package.Response;
            if (strippedResponse.Length >= 5 && strippedResponse[4] == '~')
            {
                strippedResponse = strippedResponse.Remove(0, 4).Trim();
            }

            if (strippedResponse != "~Run=OK" && strippedResponse != "~Stop=OK")
            {
                WriteTextResponseToDemoFile(strippedResponse);
            }
        }

        internal void WriteBinaryResponseToDemoFile(VanquishCommPackage package)
        {
            // is writing demo mode enabled?
            if (Cfg.DemoModeState != "write" || string.IsNullOrEmpty(Cfg.DemoFile))
            {
                // no, exit
                return;
            }

            // write binary data to demo file
            if (m_DemoWriter != null)
            {
                // A binary record is a DateTime.ToBinary timestamp (Int64), then the byte count as
                // Int32, then the raw data package bytes.
                m_DemoWriter.Write(DateTime.Now.ToBinary());
                m_DemoWriter.Write(package.DataPackage.Length);
                m_DemoWriter.Write(package.DataPackage);
            }
        }

        internal void WriteTextResponseToDemoFile(string response)
        {
            // is writing demo mode enabled?
            if (Cfg.DemoModeState != "write" || string.IsNullOrEmpty(Cfg.DemoFile))
            {
                // no, exit
                return;
            }

            // write response to demo file
            if (m_DemoWriter != null)
            {
                m_DemoWriter.Write(DateTime.Now.ToBinary());
                // A text record is a DateTime.ToBinary timestamp (Int64), then the response length
                // negated, then the string itself. BinaryWriter.Write(string) adds its own length
                // prefix. Binary records store a positive byte count in the same slot, so a
                // negative value marks text.
                m_DemoWriter.Write(-response.Length);
                m_DemoWriter.Write(response);
            }
        }

        #region IDisposable Members VWD

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // disposed flag for Dispose(bool disposing)
        private bool disposed = false;

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">dispose managed objects</param>
        protected void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources
                    if (m_DemoWriter != null)
                    {
                        // The writer is closed before the file stream it wraps.
                        m_DemoWriter.Close();
                    }
                    if (m_DemoFile != null)
                    {
                        m_DemoFile.Dispose();
                    }

                    if (m_MainDevice != null)
                    {
                        m_MainDevice.Dispose();
                    }
                }
            }
            // Set whether disposing is true or false, so resources are released at most once.
            disposed = true;
        }

        #endregion

        ///<summary>
        /// Init Input Ports
        /// </summary>
        public void InitPorts(IDDK ddk)
        {
            // create the ports
            if (m_BaseDriver != null)
            {
                // There are two slots, keyed "vvwd_input_1" and "vvwd_input_2". A disabled input
                // leaves its slot null.
                m_InputPortProvider = new IInputPort_Provider[2];
                for (uint i = 0; i != m_InputPortProvider.Length; ++i)
                {
                    string inputKey = "vvwd_input_" + (i + 1).ToString();
                    if (Cfg.InputEnabled(inputKey))
                    {
                        m_InputPortProvider[i] = ddk.CreateInputPort(this.PortProvidingDriverInterface, Cfg.InputName(inputKey));
                    }


                }
            }
        }

        internal IInputPort_Provider GetInputPort(uint idx)
        {
            // Returns null before InitPorts, for an index out of range, or for a disabled input.
            if ((m_InputPortProvider != null) && (idx < m_InputPortProvider.Length))
            {
                return m_InputPortProvider[idx];
            }
            else
            {
                return null;
            }
        }
    }
}
