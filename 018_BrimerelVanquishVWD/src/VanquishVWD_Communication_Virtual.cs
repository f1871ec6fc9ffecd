/*
 * Simulates the detector's communication link in memory: no device is involved, and commands
 * passed to Send are answered by building response strings and queuing them in m_ResponseQueue. A
 * one-shot 200 ms timer, re-armed after each run, drains that queue into the driver's
 * OnSendResponse, and a second timer keeps asking the driver to process its own send queue. Device
 * state lives in m_Parameters, a table of VWDDemoParameter entries built by the constructor from
 * fixed tables plus configuration-dependent entries. Attach must come before Connect, because
 * Connect starts the timers that call the driver and creates the demo reader that Run and Stop
 * use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Timers;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Communication;
using Brimerel.Vanquish.Communication.Event.EventArgs;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.VWD.Helpers;
using Brimerel.Vanquish.VWD.Properties;
using Timer = System.Timers.Timer;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Fake link that implements IVanquish_Communication. Send first runs a chain of special
    /// handlers (run, stop, scan, lamps, diagnostics, locking). Anything they do not claim falls
    /// through to a generic get/set against the parameter table. Every answer reaches the driver
    /// only later, through the response timer, and never inside the Send call.
    /// </summary>
    class VanquishVWD_Communication_Virtual : IVanquish_Communication
    {
        /// <summary>
        /// Set to DateTime.Now, together with LastSebPackageTime, at the moment a Run command opens
        /// the demo file. It is internal, so other classes in the assembly can read the start of
        /// the current read session.
        /// </summary>
        internal DateTime ReadModeStartTime;
        /// <summary>
        /// Read-only stream opened by CheckForCommandRun with FileShare.Read. CleanupDemoReader
        /// closes it and sets it to null under lock(this). It is null whenever no demo file is
        /// open.
        /// </summary>
        private FileStream m_DemoFile;
        /// <summary>
        /// BinaryReader over m_DemoFile. CheckForCommandRun consumes the first Int64 of the file as
        /// the first frame time, so anyone reading frames from it starts just after that 8-byte
        /// header.
        /// </summary>
        internal BinaryReader DemoReader;
        /// <summary>
        /// Both this and DemoCurrentFrameTime are set from the Int64 header via DateTime.FromBinary
        /// when a demo file is opened, so they are equal until something else advances the current
        /// frame time.
        /// </summary>
        internal DateTime DemoFirstFrameTime;
        internal DateTime DemoCurrentFrameTime;
        /// <summary>
        /// Reset to a zero TimeSpan each time Run opens a demo file.
        /// </summary>
        internal TimeSpan DemoLoopOffset;
        /// <summary>
        /// True only after Run has opened a demo file successfully. Connect and CleanupDemoReader
        /// clear it, so a reconnect never inherits a read session from an earlier connection.
        /// </summary>
        internal bool DemoRead;
        /// <summary>
        /// Created fresh on every Connect with this instance and the full driver. Run and
        /// CleanupDemoReader switch its ReadingEnabled off while the file is swapped or closed, so
        /// it is needed before either of those can run.
        /// </summary>
        private DemoFileReader m_Reader;
        /// <summary>
        /// Thread that runs m_Reader.FrameReadThread. Connect creates it every time but starts it
        /// only when the configuration is in "read" demo mode and names a demo file.
        /// </summary>
        private Thread m_ReaderThread;
        private DateTime LastSebPackageTime;

        /// <summary>
        /// Callback sink set by Attach. Both timer handlers and Send use it without a null check,
        /// so Attach has to run before Connect enables the timers.
        /// </summary>
        private IVanquish_DriverCallbacks m_Driver;
        internal IVanquish_DriverCallbacks Driver => m_Driver;

        /// <summary>
        /// Full driver object. It is handed to DemoFileReader, and CheckForCommandRun reads its
        /// MainDevice.DemoFileName to locate the demo file.
        /// </summary>
        private readonly Driver m_DriverFull;

        /// <summary>
        /// FIFO shared by replies and unsolicited messages, so the driver sees messages in the
        /// order they were queued. For example, SendBusy followed by SendOk always arrives as busy
        /// first, then OK. The initial capacity of 32 is only a starting size; the queue grows as
        /// needed.
        /// </summary>
        private readonly Queue<VanquishCommPackage> m_ResponseQueue;
        private readonly Timer m_ResponseTimer;
        private readonly Timer m_SendTimer;
        /// <summary>
        /// Becomes true only in OnResponseTimerElapsed, when a delivered response contains
        /// "~Firmware=OK" or "~StatusEnd". Connect and Disconnect set it back to false. It drives
        /// the firmware download status, ConnectedWithInstance and both 5-second timers.
        /// </summary>
        private bool m_Connected;
        private readonly VWDConfigurationParser m_ConfigurationParser;
        /// <summary>
        /// Holds VWDDemoParameter entries in insertion order. The order decides the sequence of the
        /// Connect replay, and lookups by id always return the first match.
        /// </summary>
        private readonly ArrayList m_Parameters;
        /// <summary>
        /// Captured when a diagnostics simulation starts, then reused in the status lines sent by
        /// the override, abort and normal-end paths. Before any run they are null, and string
        /// concatenation turns null into an empty field.
        /// </summary>
        private string m_SecondsSinceEpoch;
        private string m_UTCOffsetInSeconds;
        /// <summary>
        /// Set by Diagnostics_TestRun before the simulation thread starts. It is cleared by
        /// Diagnostics.Abort, by an override command, or at the end of a normal run. The simulation
        /// loop checks it before every progress step, and a set flag makes new run requests answer
        /// "busy".
        /// </summary>
        private bool m_diagnosticsRunning;
        /// <summary>
        /// Latest diagnostics simulation thread, kept so that Diagnostics.Abort can Join it.
        /// </summary>
        private Thread m_simulationThread;
        private readonly Timer m_doorTimer;
        /// <summary>
        /// Door value that the door timer cycles through 0, 1, 2, 3 and back to 0.
        /// </summary>
        private int m_door;
        private readonly Timer m_systemStatusTimer;
        /// <summary>
        /// Last value written to "System.Status" by the system status timer.
        /// </summary>
        private uint m_systemStatus;

        // Constructor
        public VanquishVWD_Communication_Virtual(VWDConfigurationParser cfg, Driver fullDriver)
        {
            // Both link timers run every 200 ms with AutoReset off. Each handler re-enables its
            // own timer at its end, so a handler never overlaps with itself, and the next tick
            // comes about 200 ms after the previous handler finished.
            m_DriverFull = fullDriver;
            m_ResponseTimer = new Timer(200.0);
            m_ResponseTimer.Elapsed += OnResponseTimerElapsed;
            m_ResponseTimer.AutoReset = false;

            m_SendTimer = new Timer(200.0);
            m_SendTimer.Elapsed += OnSendTimerElapsed;
            m_SendTimer.AutoReset = false;

            // 5 * 1000 gives a 5000 ms interval. Like the status timer below, it is one-shot and
            // re-armed by its own handler.
            m_doorTimer = new Timer(5 * 1000);
            m_doorTimer.Elapsed += m_doorTimer_Elapsed;
            m_doorTimer.AutoReset = false;

            m_systemStatusTimer = new Timer(5 * 1000);
            m_systemStatusTimer.Elapsed += m_systemStatusTimer_Elapsed;
            m_systemStatusTimer.AutoReset = false;

            // Responses pile up here between timer ticks. Blocking handlers such as Stop can add
            // several entries before the next drain.
            m_ResponseQueue = new Queue<VanquishCommPackage>(32);

            m_Connected = false;
            m_ConfigurationParser = cfg;

            // The common table goes in first and the not-at-connect entries second. Everything
            // added below comes after them, so FindDemoParameter searches the common ids first.
            m_Parameters = new ArrayList();
            m_Parameters.AddRange(m_CommonParameters);
            m_Parameters.AddRange(m_NotAtConnectParameters);

            string modelID;
            string modelSelectorInfo;
            // One string serves two purposes: "3" when the DAC board is configured and "0"
            // otherwise. It becomes the value of "AnalogOut.Available".
            string vanquishBoxConfigured = cfg.IsDACBoardConfigured() ? "3" : "0";
            string featureCapabilities;
            // The dual-channel setting chooses between two fixed sets of Model, Model.Selector and
            // Feature.Capabilities values. All three are added as single-value parameters sent at
            // connect.
            if (cfg.IsDualChannelDetector)
            {
                modelID = "\"VC-D40-A\"";
                modelSelectorInfo = "0,1,1";
                featureCapabilities = "0x0";
            }
            else
            {
                modelID = "\"VF-D40-A\"";
                modelSelectorInfo = "1,1,1";
                featureCapabilities = "0x1";
            }

            m_Parameters.Add(new VWDDemoParameter("Model", modelID));
            m_Parameters.Add(new VWDDemoParameter("Model.Selector", modelSelectorInfo));
            m_Parameters.Add(new VWDDemoParameter("AnalogOut.Available", vanquishBoxConfigured));
            m_Parameters.Add(new VWDDemoParameter("Feature.Capabilities", featureCapabilities));

            // "LinkID.Rx.InjSync" exists only with the DAC board. Without it, a command with that
            // id finds no parameter and gets the plain OK from the end of Send.
            if (cfg.IsDACBoardConfigured())
            {
                m_Parameters.Add(new VWDDemoParameter("LinkID.Rx.InjSync", "*"));
            }

            if (cfg.IsUVLampConfigured())
            {
                // A configured UV lamp gets five descriptive values and a "UVLamp" value of "1".
                // An unconfigured one gets five "*" placeholders and "*". Both variants keep five
                // entries, so a generic multi-value set behaves the same way either way.
                m_Parameters.Add(new VWDDemoParameter("Info.UVLamp",
                    new[] { "\"AG9814\"", "\"Hamamatsu\"", "\"6074.0000\"", "1416830789", "47779" }));
                m_Parameters.Add(new VWDDemoParameter("UVLamp", "1"));
            }
            else
            {
                m_Parameters.Add(new VWDDemoParameter("Info.UVLamp", new[] { "*", "*", "*", "*", "*" }));
                m_Parameters.Add(new VWDDemoParameter("UVLamp", "*"));
            }

            // Same pattern as the UV lamp: a configured VIS lamp gets fixed info and "1", and
            // otherwise every field is "*".
            if (cfg.IsVISLampConfigured())
            {
                m_Parameters.Add(new VWDDemoParameter("Info.VISLamp",
                    new[] { "\"484634007\"", "\"Fischer\"", "\"6074.2000\"", "1415186367", "0" }));
                m_Parameters.Add(new VWDDemoParameter("VISLamp", "1"));
            }
            else
            {
                m_Parameters.Add(new VWDDemoParameter("Info.VISLamp", new[] { "*", "*", "*", "*", "*" }));
                m_Parameters.Add(new VWDDemoParameter("VISLamp", "*"));
            }

        }

        // Implementation of IVanquish_Communication:

        public void Attach(IVanquish_DriverCallbacks drv)
        {
            // Only stores the callback sink. Nothing is started until Connect.
            m_Driver = drv;
        }

        /// <summary>
        /// Does nothing; the callback reference from Attach stays in place.
        /// </summary>
        public void Detach()
        {
        }

        /// <summary>
        /// Starts a simulated session. It clears any previous read mode, starts the two link
        /// timers, and queues the whole connect replay. That replay is every SendAtConnect
        /// parameter, then the error log, then "~Firmware=OK". The response timer later delivers
        /// these in that order and flips m_Connected when it reaches the firmware line. The door
        /// and system status timers are explicitly disabled here.
        /// </summary>
        public void Connect()
        {
            // clean hangover in <read> mode
            DemoRead = false;

            m_Connected = false;

            m_ResponseTimer.Enabled = true;
            m_SendTimer.Enabled = true;
            m_doorTimer.Enabled = false;
            m_systemStatusTimer.Enabled = false;

            // trigger Connect sequence: send a number of answers
            foreach (VWDDemoParameter param in m_Parameters)
            {
                if (!param.SendAtConnect)
                {
                    continue;
                }
                // Joins the stored values with commas, quoting each one when SendAsString is set.
                // For example, Wavelengths becomes "~Wavelengths=2300,2500,3300,5200" and LockedBy
                // becomes "~LockedBy=\"\"". Unlike SendUnsolicited(param), this path appends no
                // trailing newline.
                var value2SendStringBuilder = new StringBuilder();
                for (var index = 0; index < param.CurrentValues.Length; index++)
                {
                    if (param.SendAsString)
                    {
                        value2SendStringBuilder.Append("\"" + param.CurrentValues[index] + "\"");
                    }
                    else
                    {
                        value2SendStringBuilder.Append(param.CurrentValues[index]);
                    }
                    if (index != param.CurrentValues.Length - 1)
                    {
                        value2SendStringBuilder.Append(',');
                    }
                }
                var value2Send = value2SendStringBuilder.ToString();
                var response = string.Format("~{0}={1}", param.UsbId, value2Send);
                SendUnsolicited(response);
            }

            // Error log lines are queued after all parameters and before the firmware line, so the
            // driver sees them while still unconnected.
            foreach (string errLogEntry in m_ErrorLogEntries)
            {
                SendUnsolicited(errLogEntry);
            }

            // Must be queued last. When OnResponseTimerElapsed dequeues it, m_Connected becomes
            // true, and every connect message queued before it has already been handed to the
            // driver by then.
            SendUnsolicited("~Firmware=OK\n");

            // activate reader for demo read files
            m_Reader = new DemoFileReader(this, m_DriverFull);
            // The reader and its thread are built on every Connect, so m_Reader is never null
            // after the first Connect even when the thread is not started. Run and Stop rely on
            // that when they toggle ReadingEnabled.
            m_ReaderThread = new Thread(m_Reader.FrameReadThread)
            {
                Name = "Brimerel.Vanquish.VWD.VanquishVWD_Communication_Virtual.ReaderThread"
            };
            if ((m_ConfigurationParser.DemoModeState == "read") && !string.IsNullOrEmpty(m_ConfigurationParser.DemoFile))
            {
                m_ReaderThread.Start();
            }
        }

        /// <summary>
        /// Stops the two link timers and the door timer, then throws away every response not yet
        /// delivered. It marks the link unconnected and asks the demo reader to stop, if one was
        /// ever created.
        /// </summary>
        public void Disconnect()
        {
            m_ResponseTimer.Enabled = false;
            m_SendTimer.Enabled = false;

            m_doorTimer.Enabled = false;

            // Undelivered answers are dropped, not flushed, so the driver never sees a reply
            // queued just before the disconnect.
            while (m_ResponseQueue.Count > 0)
            {
                m_ResponseQueue.Dequeue();
            }

            m_Connected = false;

            if (m_Reader != null)
            {
                m_Reader.Stop();
            }
        }

        /// <summary>
        /// Reports Successful whenever connected and None otherwise. PerformDownload never changes
        /// this.
        /// </summary>
        public EFirmwareDownloadStatus EFirmwareDownloadStatus
        {
            get
            {
                if (!m_Connected)
                {
                    return EFirmwareDownloadStatus.None;
                }
                return EFirmwareDownloadStatus.Successful;
            }
        }

        /// <summary>
        /// FirmwareBase once the connect replay has been delivered, None before that or after
        /// Disconnect.
        /// </summary>
        public ConnectedWith ConnectedWithInstance
        {
            get
            {
                if (!m_Connected)
                {
                    return ConnectedWith.None;
                }
                return ConnectedWith.FirmwareBase;
            }
        }

        // Communication methods:

        private void InternalUpdate(string paramID, string value)
        {
            // Overwrites only the first value of every parameter whose id matches, and sends
            // nothing. A null or empty id matches nothing.
            foreach (VWDDemoParameter param in m_Parameters)
            {
                if (!string.IsNullOrEmpty(paramID) && paramID.CompareTo(param.UsbId) == 0)
                {
                    param.CurrentValues[0] = value;
                }
            }
        }

        /// <summary>
        /// Writes one slot of every matching parameter. An index below zero or past the stored
        /// values is ignored without error. With send set, each updated parameter is queued as an
        /// unsolicited "~id=values\n" line.
        /// </summary>
        private void InternalUpdate(string paramID, string value, int index, bool send)
        {
            foreach (VWDDemoParameter param in m_Parameters)
            {
                if (!string.IsNullOrEmpty(paramID) && paramID.CompareTo(param.UsbId) == 0)
                {
                    if ((index >= 0) && (param.CurrentValues.Length > index))
                    {
                        param.CurrentValues[index] = value;
                        if (send)
                        {
                            SendUnsolicited(param);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lock sets "LockedBy" to "USB-" plus the command value, and Unlock clears it. Because
        /// LockedBy is quoted, a value of 3 goes out as ~LockedBy="USB-3". The update is queued
        /// before the OK. SendParameterUpdate needs "LockedBy" in the table, and the common table
        /// provides it.
        /// </summary>
        private bool HandleLockingCommands(VanquishCommPackage cmd)
        {
            if (cmd.ID == "Lock")
            {
                SendParameterUpdate("LockedBy", $"USB-{cmd.Value}");
                SendOk(cmd);
                return true;
            }

            if (cmd.ID == "Unlock")
            {
                SendParameterUpdate("LockedBy", "");
                SendOk(cmd);
                return true;
            }

            return false;
        }

        /// <summary>
        /// AutoZero queues busy, blocks the calling thread for 1 s, then queues OK. The timer runs
        /// on its own thread, so the busy answer can reach the driver while this call is still
        /// sleeping.
        /// </summary>
        private bool CheckForCommandAutozero(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, "AutoZero", StringComparison.Ordinal) == 0)
            {
                SendBusy(cmd);
                // simulate a lengthy operation here
                Thread.Sleep(1000);
                SendOk(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same busy, wait, OK pattern as AutoZero, with a 2 s block.
        /// </summary>
        private bool CheckForCommandDarkCurrent(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, "DarkCurrent", StringComparison.Ordinal) == 0)
            {
                SendBusy(cmd);
                // simulate a lengthy operation here
                Thread.Sleep(2000);
                SendOk(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same busy, wait, OK pattern, with a 2 s block.
        /// </summary>
        private bool CheckForCommandHold(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, "Hold", StringComparison.Ordinal) == 0)
            {
                SendBusy(cmd);
                // simulate a lengthy operation here
                Thread.Sleep(2000);
                SendOk(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Continue is answered with OK at once and changes no state.
        /// </summary>
        private bool CheckForCommandContinue(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, "Continue", StringComparison.Ordinal) == 0)
            {
                SendOk(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the query form containing "Grating=*" is handled here. After busy and a 10 s block
        /// it answers "&lt;index&gt;~Grating=1234" and leaves the table's Grating value untouched.
        /// Other Grating commands fall through to the generic set in Send.
        /// </summary>
        private bool CheckForPropertyGrating(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("Grating") && cmd.SendString.Contains("Grating=*"))
            {
                SendBusy(cmd);
                // simulate a lengthy operation
                Thread.Sleep(10000);
                SendResponse(cmd, cmd.CommandIndexStr + "~" + cmd.ID + "=1234");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shutter query: busy, a 10 s block, then "&lt;index&gt;~Shutter=-1". The table's Shutter
        /// values stay as they were.
        /// </summary>
        private bool CheckForPropertyShutter(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("Shutter") && cmd.SendString.Contains("Shutter=*"))
            {
                SendBusy(cmd);
                // simulate a lengthy operation
                Thread.Sleep(10000);
                SendResponse(cmd, cmd.CommandIndexStr + "~" + cmd.ID + "=-1");
                return true;
            }
            return false;
        }

        /// <summary>
        /// A Wavelengths set whose string has no comma is answered with busy plus an echo of the
        /// sent string, and the table is not updated. A set that lists several wavelengths contains
        /// commas and goes to the generic multi-value path in Send.
        /// </summary>
        private bool CheckForPropertyWavelengths(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("Wavelengths") && cmd.SendString.Contains("Wavelengths=") && !cmd.SendString.Contains(","))
            {
                SendBusy(cmd);
                SendEcho(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Switching the VIS lamp answers "&lt;index&gt;~VISLamp=.,0" or ".,1" at once, blocks 10
        /// s, then echoes the sent string. The "0" test is made first, so any string containing
        /// "VISLamp=0" counts as off. The table's VISLamp value is not changed.
        /// </summary>
        private bool CheckForPropertyVisLamp(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("VISLamp") && (cmd.SendString.Contains("VISLamp=1") || (cmd.SendString.Contains("VISLamp=0"))))
            {
                string response;
                if (cmd.SendString.Contains("VISLamp=0"))
                {
                    response = cmd.CommandIndexStr + "~" + cmd.ID + "=.,0";
                }
                else
                {
                    response = cmd.CommandIndexStr + "~" + cmd.ID + "=.,1";
                }

                SendResponse(cmd, response);
                // simulate a lengthy operation
                Thread.Sleep(10000);
                SendEcho(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Switching off answers ".,0" and blocks 10 s before the echo. Switching on answers ".,1",
        /// then sends five "UVLamp.Msg" countdown messages from 5 down to 1 with 5 s between them,
        /// then blocks 10 s before the echo. In total, switching on holds the calling thread about
        /// 35 s.
        /// </summary>
        private bool CheckForPropertyUvLamp(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("UVLamp") && (cmd.SendString.Contains("UVLamp=1") || (cmd.SendString.Contains("UVLamp=0"))))
            {
                string response;
                if (cmd.SendString.Contains("UVLamp=0"))
                {
                    response = cmd.CommandIndexStr + "~" + cmd.ID + "=.,0";
                    SendResponse(cmd, response);
                }
                else
                {
                    response = cmd.CommandIndexStr + "~" + cmd.ID + "=.,1";
                    SendResponse(cmd, response);

                    // simulate a lengthy operation
                    Thread.Sleep(5000);
                    // A new parameter object is built for each message, so the table's own
                    // UVLamp.Msg entry keeps its default text.
                    SendUnsolicited(new VWDDemoParameter ("UVLamp.Msg",
                        ("!lamp,0,7042,\"Lamp cooling down - re-ignition in 5 min. Code 7042.\",I,5")));
                    Thread.Sleep(5000);
                    SendUnsolicited(new VWDDemoParameter ("UVLamp.Msg",
                        ("!lamp,0,7042,\"Lamp cooling down - re-ignition in 4 min. Code 7042.\",I,4")));
                    Thread.Sleep(5000);
                    SendUnsolicited(new VWDDemoParameter ("UVLamp.Msg",
                        ("!lamp,0,7042,\"Lamp cooling down - re-ignition in 3 min. Code 7042.\",I,3")));
                    Thread.Sleep(5000);
                    SendUnsolicited(new VWDDemoParameter ("UVLamp.Msg",
                        ("!lamp,0,7042,\"Lamp cooling down - re-ignition in 2 min. Code 7042.\",I,2")));
                    Thread.Sleep(5000);
                    SendUnsolicited(new VWDDemoParameter ("UVLamp.Msg",
                        ("!lamp,0,7042,\"Lamp cooling down - re-ignition in 1 min. Code 7042.\",I,1")));

                }

                Thread.Sleep(10000);
                SendEcho(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a demo read session. It disables the reader, closes any previous file under
        /// lock(this), resolves the path from the main device's demo file name, and opens the file.
        /// It then reads the first Int64 as the first frame time and sets DemoRead. OK is queued
        /// whether or not the file could be opened.
        /// </summary>
        private bool CheckForCommandRun(VanquishCommPackage cmd)
        {
            if (cmd.ID.Equals("Run"))
            {
                m_Reader.ReadingEnabled = false;
                lock (this)
                {
                    // CleanupDemoReader takes lock(this) again inside this lock. C# Monitor locks
                    // are re-entrant, so the nested lock succeeds on the same thread. It also
                    // re-enables ReadingEnabled before the new file is opened.
                    CleanupDemoReader();

                    var demoFilePath = m_ConfigurationParser.DemoFilePath(m_DriverFull.MainDevice.DemoFileName);

                    // An empty path logs this error and the next one as well, because File.Exists
                    // returns false for an empty path. No file is opened and DemoRead stays false.
                    if (string.IsNullOrEmpty(demoFilePath))
                    {
                        var dbg = string.Format(CultureInfo.CurrentCulture, Resources.Error_no_Demofile_name_given);
                        Driver.AuditMessage(AuditLevel.Error, dbg);
                    }
                    if (!File.Exists(demoFilePath))
                    {
                        var dbg = string.Format(CultureInfo.CurrentCulture, Resources.Error_no_Demofile_exists, demoFilePath);
                        Driver.AuditMessage(AuditLevel.Error, dbg);
                    }
                    else
                    {
                        m_DemoFile = new FileStream(demoFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                        DemoReader = new BinaryReader(m_DemoFile);

                        var dbg = string.Format(CultureInfo.CurrentCulture, Resources.Reading_from_demo_file, demoFilePath);
                        Driver.AuditMessage(AuditLevel.Normal, dbg);

                        // Both start times share one DateTime.Now, and the frame timestamps come
                        // from DateTime.FromBinary of the file's first eight bytes. The current
                        // frame time starts equal to the first frame time, and the loop offset
                        // starts at zero.
                        ReadModeStartTime = LastSebPackageTime = DateTime.Now;
                        DemoCurrentFrameTime = DemoFirstFrameTime = DateTime.FromBinary(DemoReader.ReadInt64());
                        DemoLoopOffset = new TimeSpan(0);

                        DemoRead = true;
                    }
                }
                SendOk(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes any open demo file and clears DemoRead, then holds the calling thread for 10 s
        /// before queuing OK.
        /// </summary>
        private bool CheckForCommandStop(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, "Stop", StringComparison.Ordinal) == 0)
            {
                CleanupDemoReader();

                Thread.Sleep(10000);
                SendOk(cmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A reference (baseline) or sample scan is answered busy, then its points over Scan.Range
        /// (0.1 nm), one per nm, in data packages of 20 points, then the OK. The simulated lamp
        /// falls off with the wavelength, and only the sample scan sees a sample: 0.5 AU at 254 nm,
        /// a Gaussian 10 nm wide. Frame time and checksum are sent as 0. Entries are big-endian:
        /// time offset, wavelength, averaged points, channel 0 with 10 ms integration, measurement,
        /// reference, absorbance x 1e8.
        /// </summary>
        private bool CheckForCommandScan(VanquishCommPackage cmd)
        {
            if (!cmd.ID.Equals("Run.ReferenceScan") && !cmd.ID.Equals("Run.Scan"))
            {
                return false;
            }

            // Scan.Range must exist and hold two integers. int.Parse re-reads the stop value on
            // every iteration, and a non-numeric value (for example "*" from a generic set) throws
            // FormatException.
            SendBusy(cmd);
            var range = FindDemoParameter("Scan.Range").CurrentValues;
            var payload = new List<byte>();
            // With the default range of 2200 to 3600 in steps of 10, the loop produces 141 points.
            // The first 140 go out in 7 packages of 20 points, and the last point at 3600 goes
            // alone in an eighth package.
            for (var wavelength = int.Parse(range[0]); wavelength <= int.Parse(range[1]); wavelength += 10)
            {
                // Traced values: absorbance is 0.5 at 2540, and at 2640 it is 0.5 times e to the
                // minus 1, about 0.184. The reference scan always uses 0.
                var absorbance = cmd.ID.Equals("Run.Scan") ? 0.5 * Math.Exp(-Math.Pow((wavelength - 2540) / 100.0, 2)) : 0.0;
                // Traced values: about 2,307,800 counts at 2200 (4,000,000 times e to the minus
                // 0.55) and about 1,626,300 counts at 3600.
                var reference = (long)(4000000 * Math.Exp(-wavelength / 4000.0));
                foreach (long field in new long[] { 0, wavelength, 1, 10 })
                {
                    // Each of the four short fields is written as two bytes, high byte first, and
                    // casting to byte keeps only the low 8 bits. For example, 2540 is written as
                    // 0x09 then 0xEC.
                    payload.AddRange(new[] { (byte)(field >> 8), (byte)field });
                }
                // Measurement is the reference scaled by 10 to the minus absorbance, so at the
                // peak it is about 0.316 times the reference. The last field is absorbance times
                // 1e8, which is 50,000,000 at the peak.
                foreach (long field in new[] { (long)(reference * Math.Pow(10, -absorbance)), reference, (long)(absorbance * 1e8) })
                {
                    // Each long field keeps only its low 32 bits, most significant byte first.
                    // Each point therefore takes 4 times 2 plus 3 times 4, which is 20 bytes.
                    payload.AddRange(new[] { (byte)(field >> 24), (byte)(field >> 16), (byte)(field >> 8), (byte)field });
                }
                // 20 points times 20 bytes is 400 bytes, the flush size. The second test flushes
                // the final partial package when the next step would pass the stop value.
                if ((payload.Count == 20 * 20) || (wavelength + 10 > int.Parse(range[1])))
                {
                    // The "@" prefix makes SendUnsolicited store the text as a DataPackage
                    // character array and not as a Response.
                    SendUnsolicited("@ASC" + "00000000" + "0000" + Convert.ToBase64String(payload.ToArray()));
                    payload.Clear();
                }
            }
            SendOk(cmd);
            return true;
        }

        /// <summary>
        /// Clears the running flag and then joins the simulation thread. The thread checks the flag
        /// at most one second later, so its abort messages and its own OK are queued before this
        /// command's OK. With no simulation thread ever started, the join is skipped.
        /// </summary>
        private bool CheckForCommandDiagnosticsAbort(VanquishCommPackage cmd)
        {
            if (!string.Equals(cmd.ID, "Diagnostics.Abort", StringComparison.Ordinal))
            {
                return false;
            }

            SendBusy(cmd);
            m_diagnosticsRunning = false;
            m_simulationThread?.Join();
            SendOk(cmd);

            return true;
        }

        /// <summary>
        /// Matches only when the package id is exactly "Interlink.Info=1". It then queues a generic
        /// message with code 996 and an OK.
        /// </summary>
        private bool CheckForCommandInterlinkInfo(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, "Interlink.Info=1", StringComparison.Ordinal) != 0)
            {
                return false;
            }

            SendUnsolicited("~Message=!generic,0,996" +
                            ",\" VVWD-SimulationMode; Node id: *; Features: 0xE \"");
            SendOk(cmd);
            return true;
        }

        /// <summary>
        /// Echoes the command, then reports availability from the first integer that
        /// GetIntParameterFromResponse takes from the sent string. A value above zero gives
        /// "1,0x0", and anything else gives "0,0x04". The stored table entry for this token is not
        /// changed.
        /// </summary>
        private bool CheckForPropertyIntensityAvailability(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_AvailabilityFirmware"],
                    StringComparison.Ordinal) != 0)
            {
                return false;
            }

            SendEcho(cmd);
            string textToReport;
            if (Brimerel.Vanquish.Utils.VanquishUtilities.GetIntParameterFromResponse(cmd.SendString, 0) > 0)
            {
                textToReport = "1,0x0";
            }
            else
            {
                textToReport = "0,0x04";
            }

            SendUnsolicited("~"
                            + cmd.ID
                            + "="
                            + textToReport);
            return true;
        }

        /// <summary>
        /// Same scheme as the intensity availability check. The only difference is that a value of
        /// zero or less reports "0,0x10".
        /// </summary>
        private bool CheckForPropertyGratingAvailability(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, FwTokens.DiagnosticsFwToken["Diagnostics_Grating_AvailabilityFirmware"],
                    StringComparison.Ordinal)
                != 0)
            {
                return false;
            }

            SendEcho(cmd);

            string textToReport;
            if (Brimerel.Vanquish.Utils.VanquishUtilities.GetIntParameterFromResponse(cmd.SendString, 0) > 0)
            {
                textToReport = "1,0x0";
            }
            else
            {
                textToReport = "0,0x10";
            }

            SendUnsolicited("~"
                            + cmd.ID
                            + "="
                            + textToReport);
            return true;
        }

        /// <summary>
        /// Same scheme again, with "0,0x108" reported for a value of zero or less.
        /// </summary>
        private bool CheckForPropertyShutterAvailability(VanquishCommPackage cmd)
        {
            if (string.Compare(cmd.ID, FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_AvailabilityFirmware"],
                    StringComparison.Ordinal)
                != 0)
            {
                return false;
            }

            SendEcho(cmd);

            string textToReport;
            if (Vanquish.Utils.VanquishUtilities.GetIntParameterFromResponse(cmd.SendString, 0) > 0)
            {
                textToReport = "1,0x0";
            }
            else
            {
                textToReport = "0,0x108";
            }

            SendUnsolicited("~"
                            + cmd.ID
                            + "="
                            + textToReport);
            return true;
        }

        /// <summary>
        /// Maps the three diagnostics command ids to "Intensity", "Shutter" or "Grating", and any
        /// other id to an empty string. Callers build token keys from the result, for example
        /// "Diagnostics_Shutter_Status", so the names must match the keys in
        /// FwTokens.DiagnosticsFwToken.
        /// </summary>
        private string DiagnosticFWTestName(VanquishCommPackage cmd)
        {
            string fwTestName;

            if (string.Compare(cmd.ID, "Diagnostics.Intensity", StringComparison.Ordinal) == 0)
            {
                fwTestName = "Intensity";
            }
            else if (string.Compare(cmd.ID, "Diagnostics.Shutter", StringComparison.Ordinal) == 0)
            {
                fwTestName = "Shutter";
            }
            else if (string.Compare(cmd.ID, "Diagnostics.Grating", StringComparison.Ordinal) == 0)
            {
                fwTestName = "Grating";
            }
            else
            {
                return string.Empty;
            }

            return fwTestName;
        }

        /// <summary>
        /// Handles the three diagnostics ids by clearing the running flag and splitting the value
        /// as "comment,username". For a value of "note,user1" it sends "~&lt;comment
        /// token&gt;=note" and "~&lt;status token&gt;=2,&lt;secs&gt;,&lt;offset&gt;,user1,*,*,*",
        /// then OK. Split always returns at least one element, so an empty value gives an empty
        /// comment and username.
        /// </summary>
        private bool CheckForCommandDiagnosticsOverrideFailure(VanquishCommPackage cmd)
        {
            string fwTestName = DiagnosticFWTestName(cmd);
            if (string.IsNullOrEmpty(fwTestName))
            {
                return false;
            }

            var commentToken = FwTokens.DiagnosticsFwToken[
                string.Format("Diagnostics_" + fwTestName + "_Comment")];
            var statusToken = FwTokens.DiagnosticsFwToken[
                string.Format("Diagnostics_" + fwTestName + "_Status")];

            m_diagnosticsRunning = false;

            string[] parameters = cmd.Value.Split(',');
            var comment = parameters.Length > 0 ? parameters[0] : string.Empty;
            var username = parameters.Length > 1 ? parameters[1] : string.Empty;

            SendUnsolicited("~"
                            + commentToken
                            + "="
                            + comment);
            SendUnsolicited("~"
                            + statusToken
                            + "="
                            + 2.ToString() + "," + m_SecondsSinceEpoch + "," + m_UTCOffsetInSeconds + "," + username + ",*,*,*");

            SendOk(cmd);
            return true;
        }

        /// <summary>
        /// Matches the same three ids as the override handler, which runs just before it in Send,
        /// and starts a simulated test run with the command value as "comment,username".
        /// </summary>
        private bool CheckForCommandDiagnosticTestRun(VanquishCommPackage cmd)
        {
            string fwTestName = DiagnosticFWTestName(cmd);
            if (string.IsNullOrEmpty(fwTestName))
            {
                return false;
            }

            Diagnostics_TestRun(cmd, cmd.Value, fwTestName);
            return true;
        }

        /// <summary>
        /// While a run is active, the request gets a "device is busy" reply with code 15 and
        /// nothing starts. The flag is set before the thread is created, so a second request that
        /// arrives before the thread begins is already rejected.
        /// </summary>
        internal void Diagnostics_TestRun(VanquishCommPackage cmd, string commandParameter, string fwTestName)
        {
            if (m_diagnosticsRunning)
            {
                SendResponse(cmd,
                    $"~Diagnostics.{fwTestName}=!generic,2" +
                    ",15,\"Command rejected - device is busy. Code 15.\"");

                return;
            }

            m_diagnosticsRunning = true;
            string[] parameters = commandParameter.Split(',');
            var comment = parameters.Length > 0 ? parameters[0] : string.Empty;
            var username = parameters.Length > 1 ? parameters[1] : string.Empty;
            m_simulationThread = new Thread(() =>
                    Simulate_Diagnostics_TestRun(cmd, fwTestName, comment, username));
            m_simulationThread.Start();
        }

        /// <summary>
        /// Runs on its own thread. It queues busy, a status line with the username in its fourth
        /// field, and the comment, then records the time. Progress goes 0, 10, ... 100, which is 11
        /// lines one second apart, so a normal run takes about 11 s. The flag is checked before
        /// every step. When it is cleared, the abort variant is sent and the method returns without
        /// reaching the normal-end path.
        /// </summary>
        internal void Simulate_Diagnostics_TestRun(VanquishCommPackage cmd, string fwTestName, string comment, string username)
        {
            SendBusy(cmd);

            SendUnsolicited("~"
                            + FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Status"]
                            + "=*,*,*," + username + ",*");

            SendUnsolicited("~"
                            + FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Comment"]
                            + "=" + comment);

            m_SecondsSinceEpoch = SecondsSinceEpoch();
            m_UTCOffsetInSeconds = Brimerel.Vanquish.Utils.VanquishUtilities.GetUTCOffsetInSeconds().ToString();

            for (int x = 0; x <= 100; x += 10)
            {
                if (!m_diagnosticsRunning)
                {
                    SimulateAbortCase(cmd, fwTestName, username);
                    return;
                }

                SendUnsolicited("~Diagnostics.ExecutionStatus"
                                + "=" + (x).ToString());
                Thread.Sleep(1000);
            }
            SimulateNonAbortCase(cmd, fwTestName, username);
        }

        /// <summary>
        /// Normal end: a status line with a leading 1 (pass) plus fixed result and limit values for
        /// the named test, then OK to the original command. The running flag is cleared only after
        /// that OK is queued, so a new run request can still be rejected as busy until then.
        /// </summary>
        private void SimulateNonAbortCase(VanquishCommPackage cmd, string fwTestName, string username)
        {
            switch (fwTestName)
            {
                case "Intensity":
                {
                    // Intensity Reference results
                    string valuesToReport;
                    // The last status field for Intensity comes from the configured lamps (see
                    // GetConfigurationForIntensityStatus). The two zeros before it are fixed.
                    string intensityFailedMask = GetConfigurationForIntensityStatus();
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"] + "=" +
                                         "1,2,3,4,5,6,7";
                        SendUnsolicited("~" + valuesToReport);
                    }

                    // Intensity Reference limits
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"] + "=" +
                                         "8,9,10,11,12,13";
                        SendUnsolicited("~" + valuesToReport);

                    }

                    // Intensity Measure results
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"] + "=" +
                                         "1,2,3,4,5,6,7";
                        SendUnsolicited("~" + valuesToReport);

                    }

                    // Intensity Measured limits
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"] + "=" +
                                         "8,9,10,11,12,13";
                        SendUnsolicited("~" + valuesToReport);

                    }

                    // Intensity status
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Status"] + "=" +
                                         (1).ToString() + "," + m_SecondsSinceEpoch + "," + m_UTCOffsetInSeconds + ","
                                         + username
                                         + ",0,0," + intensityFailedMask;
                        SendUnsolicited("~" + valuesToReport);
                    }
                    break;
                }

                // Shutter and Grating send a status line ending in ",0", then their limits, then
                // their result.
                case "Shutter":
                {
                    string valuesToReport;
                    // Shutter result
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Status"] + "=" +
                                         (1).ToString() + "," + m_SecondsSinceEpoch + "," + m_UTCOffsetInSeconds + "," +
                                         username + ",0";
                        SendUnsolicited("~" + valuesToReport);
                    }
                    // Shutter limits
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Limits"] + "=" +
                                         "0";
                        SendUnsolicited("~" + valuesToReport);

                    }

                    // Shutter result
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Result"] + "=" +
                                         "0";
                        SendUnsolicited("~" + valuesToReport);
                    }
                }
                    break;

                case "Grating":
                {
                    string valuesToReport;
                    // Grating result
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Status"] + "=" +
                                         (1).ToString() + "," + m_SecondsSinceEpoch + "," + m_UTCOffsetInSeconds + "," +
                                         username + ",0";
                        SendUnsolicited("~" + valuesToReport);
                    }
                    // Grating limits
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Limits"] + "=" +
                                         "0,1,2";
                        SendUnsolicited("~" + valuesToReport);

                    }

                    // Grating result
                    {
                        valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + fwTestName + "_Result"] + "=" +
                                         "0,1,2,3,4";
                        SendUnsolicited("~" + valuesToReport);
                    }
                }
                    break;
            }
            SendOk(cmd);
            m_diagnosticsRunning = false;
        }

        /// <summary>
        /// Abort end: a status line with a leading 0. Shutter and Grating also get "*" limits and
        /// results, while Intensity gets the status line only. Every test then receives "*"
        /// progress, an "Aborted. Code 16." message on its own diagnostics token, and an OK to the
        /// original run command.
        /// </summary>
        private void SimulateAbortCase(VanquishCommPackage cmd, string testName, string username)
        {
            switch (testName)
            {
                case "Intensity":
                {
                    var intensityFailedMask = GetConfigurationForIntensityStatus();
                    {
                        var valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName + "_Status"] + "="
                                             +
                                             (0).ToString() + "," + m_SecondsSinceEpoch + "," + m_UTCOffsetInSeconds + "," +
                                             username
                                             + ",0,0," + intensityFailedMask;
                        SendUnsolicited("~" + valuesToReport);
                    }  
                    break;
                }
                case "Shutter":
                {
                    // Shutter result
                    {
                        var valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName + "_Status"] 
                                             + "=" +
                                             (0).ToString() + "," + m_SecondsSinceEpoch + "," + m_UTCOffsetInSeconds + "," +
                                             username + ",0";
                        SendUnsolicited("~" + valuesToReport);
                    }
                    // Shutter limits
                    {
                        var valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName + "_Limits"] + "=" +
                                             "*";
                        SendUnsolicited("~" + valuesToReport);

                    }

                    // Shutter result
                    {
                        var valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName + "_Result"] + "=" +
                                             "*";
                        SendUnsolicited("~" + valuesToReport);
                    }
                }
                    break;

                case "Grating":
                {
                    // Grating result
                    {
                        var valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName + "_Status"] + "=" +
                                             (0).ToString() + "," + m_SecondsSinceEpoch + "," + m_UTCOffsetInSeconds + "," +
                                             username + ",0";
                        SendUnsolicited("~" + valuesToReport);
                    }
                    // Grating limits
                    {
                        var valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName + "_Limits"] + "=" +
                                             "*,*,*";
                        SendUnsolicited("~" + valuesToReport);

                    }

                    // Grating result
                    {
                        var valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName + "_Result"] + "=" +
                                             "*,*,*,*,*";
                        SendUnsolicited("~" + valuesToReport);
                    }
                }
                    break;
            }

            {
                SendUnsolicited("~Diagnostics.ExecutionStatus"
                                + "=" + "*");
            }

            {
                // The key "Diagnostics_" plus the test name, such as "Diagnostics_Grating", must
                // exist in the token table, or the dictionary lookup fails.
                string valuesToReport = FwTokens.DiagnosticsFwToken["Diagnostics_" + testName] +
                                        "=!diagnostics,0,16,\"Aborted. Code 16.\"";
                SendUnsolicited("~" + valuesToReport);
            }

            SendOk(cmd);
        }

        /// <summary>
        /// Maps the configured lamps to a fixed string: both lamps give "0x3", only VIS gives
        /// "0x2", only UV gives "0x1", and neither gives "0x0". The single &amp; evaluates both
        /// bools, which gives the same result as &amp;&amp; here.
        /// </summary>
        private string GetConfigurationForIntensityStatus()
        {
            var intensityFailedMask = "0x0";

            var vVisLamp = m_ConfigurationParser.IsVISLampConfigured();
            var vUvLamp = m_ConfigurationParser.IsUVLampConfigured();

            if ((vUvLamp) & (vVisLamp))
            {
                intensityFailedMask = "0x3";
            }
            else if (vVisLamp)
            {
                intensityFailedMask = "0x2";
            }
            else if (vUvLamp)
            {
                intensityFailedMask = "0x1";
            }

            return intensityFailedMask;
        }

        /// <summary>
        /// Text form of SecondsSinceTimeReference, taken at the moment of the call.
        /// </summary>
        private static string SecondsSinceEpoch()
        {
            return Brimerel.Vanquish.Utils.VanquishUtilities.SecondsSinceTimeReference.ToString();
        }

        /// <summary>
        /// Every handler in the chain is called, because |= on bool does not short-circuit. One
        /// package can therefore trigger several handlers in this order. The generic table lookup
        /// runs only when none of them claimed the package. Many handlers sleep, so Send can block
        /// the caller for seconds.
        /// </summary>
        public void Send(VanquishCommPackage cmd)
        {
            m_Driver.DumpWithTime("S: <{0:s}>", cmd.SendString);

            var isHandled = false;

            // Check little key-commands here:
            isHandled |= CheckForCommandRun(cmd);

            isHandled |= CheckForCommandStop(cmd);

            isHandled |= CheckForCommandScan(cmd);

            isHandled |= CheckForCommandHold(cmd);

            isHandled |= CheckForCommandAutozero(cmd);

            isHandled |= CheckForCommandDarkCurrent(cmd);

            isHandled |= CheckForCommandContinue(cmd);

            isHandled |= CheckForPropertyGrating(cmd);

            isHandled |= CheckForPropertyShutter(cmd);

            isHandled |= CheckForPropertyUvLamp(cmd);

            isHandled |= CheckForPropertyVisLamp(cmd);

            isHandled |= CheckForPropertyWavelengths(cmd);

            isHandled |= CheckForCommandDiagnosticsAbort(cmd);

            isHandled |= CheckForCommandDiagnosticsOverrideFailure(cmd);

            isHandled |= CheckForCommandDiagnosticTestRun(cmd);

            isHandled |= CheckForPropertyIntensityAvailability(cmd);

            isHandled |= CheckForPropertyGratingAvailability(cmd);

            isHandled |= CheckForPropertyShutterAvailability(cmd);

            isHandled |= CheckForCommandInterlinkInfo(cmd);

            isHandled |= HandleLockingCommands(cmd);

            if (isHandled)
            {
                return;
            }

            // If no special action performed yet, then check for standard responses:
            foreach (VWDDemoParameter param in m_Parameters)
            {
                // Wellness entries whose reset command equals cmd.ID get their timestamps
                // refreshed and queued as unsolicited. The loop keeps going after such a match, so
                // the same command can also hit a normal parameter further on.
                var wellnessParam = param as VWDDemoWellnessTimeParameter;
                if ((wellnessParam != null) && (wellnessParam.TriggerChange(cmd.ID)))
                {
                    // the wellness parameter shall be triggered
                    isHandled = true;
                    SendUnsolicited(param);
                }

                // Only the first parameter whose id equals cmd.ID is used, because both the query
                // and set branches break out of the loop.
                if (!string.IsNullOrEmpty(cmd.ID) && cmd.ID.CompareTo(param.UsbId) == 0)
                {
                    isHandled = true;
                    // A command without "=" is a query. The reply is the sent string, "=", and the
                    // stored values, so a sent string of "Scan.Range" gets "Scan.Range=2200,3600"
                    // back.
                    if (!cmd.SendString.Contains("="))
                    {
                        SendResponse(cmd, CollectResponse(cmd, param));
                        break;
                    }

                    if (param.GenSepOKAnswer)
                    {
                        SendResponse(cmd, cmd.ID + "=OK");
                    }

                    // A single-value entry stores cmd.Value whole, even if it contains commas. A
                    // comma list sent to an entry like "*,*,*,*,*,*,*" therefore replaces that one
                    // string.
                    if (param.CurrentValues.Length == 1)
                    {
                        param.CurrentValues[0] = cmd.Value;
                        if (!param.GenSepOKAnswer)
                        {
                            SendResponse(cmd, cmd.SendString);
                        }
                        else
                        {
                            SendUnsolicited(string.Format("~{0}={1}", cmd.ID, cmd.Value));
                        }
                    }
                    else
                    {
                        string usbInterfaceValues = "=";
                        if (!string.IsNullOrEmpty(cmd.SendString) && cmd.SendString.Contains("="))
                        {
                            // Values after the first '=' are split on commas. Empty entries keep
                            // the old value. With Scan.Range at {2200,3600}, "Scan.Range=,3500"
                            // stores {2200,3500} and replies "<index>~Scan.Range=2200,3500". More
                            // entries than stored values would run the index past the array and
                            // throw.
                            int idx = 1 + (cmd.SendString.IndexOf('='));
                            var newValues = cmd.SendString.Substring(idx).Split(',');
                            for (var index = 0; index < newValues.Length; index++)
                            {
                                if (!string.IsNullOrEmpty(newValues[index]))
                                {
                                    param.CurrentValues[index] = newValues[index];
                                }

                                usbInterfaceValues += param.CurrentValues[index];
                                if (index < newValues.Length - 1)
                                {
                                    usbInterfaceValues += ",";
                                }
                            }
                        }

                        if (!param.GenSepOKAnswer)
                        {
                            SendResponse(cmd, cmd.CommandIndexStr + "~" + cmd.ID + usbInterfaceValues);
                        }
                        else
                        {
                            SendUnsolicited(param);
                        }
                    }
                    break;
                }
            }

            // A command that no handler and no table entry claimed still gets a plain OK, so the
            // driver always receives an answer.
            if (!isHandled)
            {
                SendOk(cmd);
            }
        }

        /// <summary>
        /// Always "unknown"; the file name is ignored.
        /// </summary>
        public string FirmwareVersionHexFile(string filename)
        {
            return "unknown";
        }

        /// <summary>
        /// Does nothing; no download takes place in the simulation.
        /// </summary>
        public void PerformDownload(string filename)
        {
        }

        // Internal methods
        internal void CleanupDemoReader()
        {
            // Disables frame reading, then, under lock(this), clears DemoRead and closes the
            // reader and the file. BinaryReader.Close also closes its stream, and a second Close
            // on the FileStream is allowed. The closing message is logged only when a file was
            // open. Reading is re-enabled at the end even though no file remains open, and
            // m_Reader must already exist, which Connect ensures.
            m_Reader.ReadingEnabled = false;
            lock (this)
            {
                DemoRead = false;
                if (DemoReader != null)
                {
                    DemoReader.Close();
                    DemoReader = null;
                }
                if (m_DemoFile != null)
                {
                    Driver.AuditMessage(AuditLevel.Normal, Resources.Message_Closing_demo_file);
                    m_DemoFile.Close();
                    m_DemoFile = null;
                }
            }
            m_Reader.ReadingEnabled = true;
        }

        /// <summary>
        /// Builds the sent string, "=", and each value followed by a comma (quoted when
        /// SendAsString is set), then removes the last character to drop the trailing comma. For
        /// LockedBy with an empty value the result is the sent string plus ="".
        /// </summary>
        private string CollectResponse(VanquishCommPackage cmd, VWDDemoParameter param)
        {
            var resultString = new StringBuilder(cmd.SendString + "=");
            foreach (var responseValue in param.CurrentValues)
            {
                if (param.SendAsString)
                {
                    resultString.Append("\"" + responseValue + "\",");
                }
                else
                {
                    resultString.Append(responseValue + ",");
                }
            }
            resultString.Remove(resultString.Length - 1, 1);
            return resultString.ToString();
        }

        /// <summary>
        /// Same joining rule without the prefix. For Grating.ZeroOrder it returns "381,375,376",
        /// and for a quoted empty LockedBy it returns "\"\"".
        /// </summary>
        private string CollectResponse(VWDDemoParameter param)
        {
            var resultString = new StringBuilder();
            foreach (var responseValue in param.CurrentValues)
            {
                if (param.SendAsString)
                {
                    resultString.Append("\"" + responseValue + "\",");
                }
                else
                {
                    resultString.Append(responseValue + ",");
                }
            }
            resultString.Remove(resultString.Length - 1, 1);
            return resultString.ToString();
        }

        /// <summary>
        /// Sets Response on the caller's own package and enqueues that same object by reference. If
        /// the same cmd gets a second SendResponse before the timer drains the first, both queue
        /// slots point to one object holding the latest Response.
        /// </summary>
        private void SendResponse(VanquishCommPackage cmd, string response)
        {
            cmd.Response = response;
            m_ResponseQueue.Enqueue(cmd);
        }

        private void SendEcho(VanquishCommPackage cmd)
        {
            SendResponse(cmd, cmd.SendString);
        }

        /// <summary>
        /// Works on a new package built from cmd, so the busy entry is a separate queue item from
        /// the one that SendOk or SendEcho later fills on cmd itself. The text is cut at the first
        /// '=' and "=.\n" is appended, so "Grating=*" becomes "Grating=.\n" and "AutoZero" becomes
        /// "AutoZero=.\n".
        /// </summary>
        private void SendBusy(VanquishCommPackage cmd)
        {
            var busyCmd = new VanquishCommPackage(cmd);
            var busyResponse = busyCmd.SendString;
            if (busyCmd.SendString.Contains("="))
            {
                busyResponse = busyCmd.SendString.Substring(0, busyCmd.SendString.IndexOf('='));
            }
            busyResponse += "=.\n";
            SendResponse(busyCmd, busyResponse);
        }

        /// <summary>
        /// Cuts the sent string at the first '=' and appends "=OK\n". For example,
        /// "Scan.Range=,3500" becomes "Scan.Range=OK\n".
        /// </summary>
        private void SendOk(VanquishCommPackage cmd)
        {
            string response = cmd.SendString;
            if (cmd.SendString.Contains("="))
            {
                response = response.Substring(0, cmd.SendString.IndexOf('='));
            }
            response += "=OK\n";
            SendResponse(cmd, response);
        }

        /// <summary>
        /// Wraps text in a new package with no command. Text starting with '@' is stored as a
        /// character-array data package, and anything else as a Response. The text must not be
        /// empty, because its first character is read.
        /// </summary>
        private void SendUnsolicited(string response)
        {
            var cmd = new VanquishCommPackage();
            if (response[0] != '@')
            {
                cmd.Response = response;
            }
            else
            {
                cmd.DataPackage = response.ToCharArray();
            }
            m_ResponseQueue.Enqueue(cmd);
        }

        private void SendUnsolicited(VWDDemoParameter param)
        {
            // Example: Door with value 2 queues "~Door=2\n".
            var response = string.Format("~{0}={1}\n", param.UsbId, CollectResponse(param));
            SendUnsolicited(response);
        }

        /// <summary>
        /// The token must be in the table. FindDemoParameter returns null for an unknown id, and
        /// the next line would then fail.
        /// </summary>
        private void SendParameterUpdate(string firmwareToken, string newVal)
        {
            var param = FindDemoParameter(firmwareToken);
            param.CurrentValues[0] = newVal;
            SendUnsolicited(param);
        }

        /// <summary>
        /// Linear search in insertion order that returns the first entry whose id compares equal.
        /// It returns null when the list is empty or nothing matches.
        /// </summary>
        private VWDDemoParameter FindDemoParameter(string usbID)
        {
            if ((m_Parameters != null) && (m_Parameters.Count > 0))
            {
                foreach (VWDDemoParameter param in m_Parameters)
                {
                    if (param.UsbId.CompareTo(usbID) == 0)
                    {
                        return param;
                    }
                }
                return null;
            }
            return null;
        }

        // Simulation members (timer, send queues)

        private void OnSendTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Asks the driver to process its outgoing queue about every 200 ms. Exceptions are
            // traced and swallowed so the re-arm below always runs; the timer is one-shot, so a
            // skipped re-arm would stop the send loop for good.
            try
            {
                m_Driver.TriggerProcessSendQueue();
            }
            catch (Exception exceptionObj)
            {
                Trace.TraceInformation("Exception while performing Demo Send: {0}", exceptionObj.ToString());
            }
            m_SendTimer.Enabled = true;
        }

        private void OnResponseTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Drains everything queued when the tick starts, plus anything added during the
                // drain. If an exception interrupts the loop, the entries not yet dequeued stay
                // for the next tick.
                while (m_ResponseQueue.Count > 0)
                {
                    var cmdPkg = m_ResponseQueue.Dequeue();

                    if (cmdPkg != null)
                    {
                        // The connected flag is set before the matching package goes to the
                        // driver, so the driver already sees a connected link when it handles
                        // "~Firmware=OK".
                        if (cmdPkg.Response.Contains("~Firmware=OK") || (cmdPkg.Response.Contains("~StatusEnd")))
                        {
                            m_Connected = true;
                        }

                        m_Driver.DumpWithTime("R: <{0:s}>", cmdPkg.Response);
                        m_Driver.OnSendResponse(cmdPkg);
                    }
                }
            }
            catch (Exception exceptionObj)
            {
                Trace.TraceInformation("Exception while performing Simulation Mode response: {0}", exceptionObj.ToString());
            }
            m_ResponseTimer.Enabled = true;
        }

        /// <summary>
        /// Every 5 s while connected, advances the door value and queues it, wrapping from 3 back
        /// to 0. Starting from 0, the ticks send 1, 2, 3, 0, 1, and so on.
        /// </summary>
        private void m_doorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (m_Connected)
                {
                    var doorParam = FindDemoParameter("Door");
                    m_door++;
                    if (m_door >= 4)
                    {
                        m_door = 0;
                    }
                    doorParam.CurrentValues[0] = string.Format("{0}", m_door);
                    SendUnsolicited(doorParam);
                }
            }
            catch (Exception exceptionObj)
            {
                Trace.TraceInformation("Exception while performing oven temp update: {0}", exceptionObj.ToString());
            }
            m_doorTimer.Enabled = true;
        }

        /// <summary>
        /// Writes the decimal form of 0x7FFFFFFF, "2147483647", into System.Status, replacing the
        /// table's hex text "0x7FFFFFFF", and queues it while connected.
        /// </summary>
        private void m_systemStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (m_Connected)
                {
                    var statusParam = FindDemoParameter("System.Status");
                    m_systemStatus = 0x7FFFFFFF;
                    statusParam.CurrentValues[0] = string.Format("{0}", m_systemStatus);
                    SendUnsolicited(statusParam);
                }
            }
            catch (Exception exceptionObj)
            {
                Trace.TraceInformation("Exception while system status update: {0}", exceptionObj.ToString());
            }
            m_systemStatusTimer.Enabled = true;
        }

        /// <summary>
        /// One simulated firmware parameter: its id, its current values, and three flags.
        /// SendAtConnect includes it in the Connect replay, GenSepOKAnswer selects a separate "=OK"
        /// reply on set, and SendAsString quotes each value when answering. The short constructors
        /// default to sent at connect, no separate OK, and no quoting.
        /// </summary>
        private class VWDDemoParameter
        {
            internal string UsbId;
            internal string[] CurrentValues;
            internal bool SendAtConnect;
            internal bool GenSepOKAnswer;
            internal bool SendAsString;

            internal VWDDemoParameter(string usbID, string defValue) : this(usbID, defValue, true, false)
            {
            }

            internal VWDDemoParameter(string usbID, string defValue, bool sendConnect, bool sepOKAnswer) : this(usbID, defValue,
                sendConnect, sepOKAnswer, false)
            {
            }

            internal VWDDemoParameter(string usbID, string defValue, bool sendConnect, bool sepOKAnswer, bool sendAsString)
            {
                UsbId = usbID;
                // A single default value becomes a one-element array, which is why a comma list
                // given here stays one value.
                CurrentValues = new string[1];
                CurrentValues[0] = defValue;
                SendAtConnect = sendConnect;
                GenSepOKAnswer = sepOKAnswer;
                SendAsString = sendAsString;
            }

            internal VWDDemoParameter(string usbID, string[] defValues) : this(usbID, defValues, true, false)
            {
            }

            internal VWDDemoParameter(string usbID, string[] defValues, bool sendConnect, bool sepOKAnswer) : this(usbID,
                defValues, sendConnect, sepOKAnswer, false)
            {
            }

            internal VWDDemoParameter(string usbID, string[] defValues, bool sendConnect, bool sepOKAnswer, bool sendAsString)
            {
                UsbId = usbID;
                // The caller's array itself is stored, not a copy, so changes made through
                // CurrentValues show up in that array.
                CurrentValues = defValues;
                SendAtConnect = sendConnect;
                GenSepOKAnswer = sepOKAnswer;
                SendAsString = sendAsString;
            }
        }

        /// <summary>
        /// Parameter whose first and fourth values hold timestamps. They start 864000 below
        /// SecondsSinceTimeReference and move to the current value when a command equal to the
        /// reset command arrives. Both updates are skipped unless the entry has at least five
        /// values.
        /// </summary>
        private class VWDDemoWellnessTimeParameter : VWDDemoParameter
        {
            private readonly string m_ResetCmd;

            internal VWDDemoWellnessTimeParameter(string usbID, string resetCmd, string[] defValues) : base(usbID, defValues)
            {
                m_ResetCmd = resetCmd;
                if ((CurrentValues != null) && (CurrentValues.Length > 4))
                {
                    CurrentValues[0] = (Brimerel.Vanquish.Utils.VanquishUtilities.SecondsSinceTimeReference - 864000).ToString();
                    CurrentValues[3] = (Brimerel.Vanquish.Utils.VanquishUtilities.SecondsSinceTimeReference - 864000).ToString();
                }
            }

            /// <summary>
            /// Returns true only on a non-empty reset command that matches exactly and at least
            /// five values. Send then queues the updated entry as unsolicited.
            /// </summary>
            internal bool TriggerChange(string changeCmd)
            {
                if (!string.IsNullOrEmpty(m_ResetCmd) && (m_ResetCmd.CompareTo(changeCmd) == 0) && (CurrentValues != null) && (CurrentValues.Length > 4))
                {
                    CurrentValues[0] = Brimerel.Vanquish.Utils.VanquishUtilities.SecondsSinceTimeReference.ToString();
                    CurrentValues[3] = Brimerel.Vanquish.Utils.VanquishUtilities.SecondsSinceTimeReference.ToString();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Queued in this order during Connect, after the parameter replay and before
        /// "~Firmware=OK".
        /// </summary>
        private readonly string[] m_ErrorLogEntries = new string[]
        {
            "~ErrorLog=1,0,1,0,0,0,0,Flow2,0,4113,\"Selftest failed because pressure is out of range. Code 4113.\""
        };

        /// <summary>
        /// Both entries are built with SendAtConnect false, so they are left out of the Connect
        /// replay. They can still be queried and set through the generic path in Send.
        /// </summary>
        private readonly VWDDemoParameter[] m_NotAtConnectParameters = new VWDDemoParameter[]
        {
            new VWDDemoParameter("UVLamp.Msg",
                "!lamp,0,7042,\"Lamp cooling down - re-ignition in 5 min. Code 7042.\",I,5", false, false),
            new VWDDemoParameter("VISLamp.Msg",
                "!lamp,0,7042,\"Lamp cooling down - re-ignition in 5 min. Code 7042.\",I,5", false, false)
        };
        /// <summary>
        /// Every entry here is sent at connect in this order. Some ids are also used directly by
        /// code in this class and must stay present: Scan.Range by the scan handler, Door and
        /// System.Status by the timers, and LockedBy by the locking commands. LockedBy is the only
        /// quoted entry in the table.
        /// </summary>
        private readonly VWDDemoParameter[] m_CommonParameters = new VWDDemoParameter[]
        {
            new VWDDemoParameter("Digital.In.Update", "250"), // default is 250
            new VWDDemoParameter("Channel.FrameType", "3"),
            new VWDDemoParameter("RawData.Filtered", "0"),
            new VWDDemoParameter("Scan.Timing", "100"),
            new VWDDemoParameter("Scan.Speed", "2"),
            new VWDDemoParameter("Scan.SOSuppression", "1"),
            new VWDDemoParameter("DataRate.Max", "2500"),
            new VWDDemoParameter("Standby", "0"),
            new VWDDemoParameter("Demo", "0x00000000"),
            new VWDDemoParameter("Intensity.Report", "0"),
            new VWDDemoParameter("Grating.Intensity", new[] { "*", "*" }),
            new VWDDemoParameter("Filter.Type", "3"),
            new VWDDemoParameter("Wavelengths", new[] { "2300", "2500", "3300", "5200" }),
            new VWDDemoParameter("Wavelengths.Value", new[] { "2301", "2502", "3303", "5204" }),
            new VWDDemoParameter("Wavelengths.Active", "0x00000000"),
            new VWDDemoParameter("Grating.Mode", "0"),
            new VWDDemoParameter("Debug.SignalOffset", new[] { "0", "0" }),
            new VWDDemoParameter("Grating.Offset", "-34"),
            new VWDDemoParameter("Grating.Status", "3"),
            new VWDDemoParameter("Grating.AccTable", "0"),
            new VWDDemoParameter("Grating.ZeroOrder", new[] { "381", "375", "376" }),
            new VWDDemoParameter("Grating.ZeroOrder.Factory", new[] { "415", "395", "376", "423", "0", "412" }),
            new VWDDemoParameter("Grating.ZeroOrder.Difference", new[] { "42", "43", "42" }),
            new VWDDemoParameter("Grating.Constants.Factory", new[] { "4178", "18000" }), // defValues.Start
            new VWDDemoParameter("Grating.Constants", new[] { "4201", "18000" }), // defValues.Stop
            new VWDDemoParameter("Grating.DAlphaDiff.Factory", "0"),
            new VWDDemoParameter("Grating.DAlphaDiff", "0"),
            new VWDDemoParameter("Grating.ZeroOrder.Limits", new[] { "0", "25" }),
            new VWDDemoParameter("Grating.DirectionalApproach", "*"),
            new VWDDemoParameter("Grating.FixedCurrent", "0"),
            new VWDDemoParameter("Shutter.Status", "3"),

            new VWDDemoParameter("ADC.OverloadLimit", "819200"),
            new VWDDemoParameter("ADC.Range", "0"),
            new VWDDemoParameter("ADC.Heater", "1"),

            new VWDDemoParameter("System.Status", "0x7FFFFFFF"),
            new VWDDemoParameter("Lamp.PowerDown", "0"),
            new VWDDemoParameter("Lamp.PowerDown.Check", "1"), // FPGA Rev010
            new VWDDemoParameter("LampSupply.Type", "1"),

            new VWDDemoParameter("OneWire.Sensor.Supply", "\"000006111ED7\""),
            new VWDDemoParameter("OneWire.Sensor.Optics", "\"0000053B1E9F\""),
            new VWDDemoParameter("OneWire.Sensor.Ambient", "\"000005B78277\""),
            new VWDDemoParameter("OneWire.EEPROM.Main", "\"000001EA6D6F\""),
            new VWDDemoParameter("OneWire.EEPROM.Optics", "\"000001AA29E3\""),
            new VWDDemoParameter("OneWire.EEPROM.UV", "\"000001BC6D2F\""),
            new VWDDemoParameter("OneWire.EEPROM.VIS", "\"000001C351E3\""),
            new VWDDemoParameter("OneWire.EEPROM.FlowCell", "\"0000005C30D1\""),

            new VWDDemoParameter("Temperature.Supply", "393"),
            new VWDDemoParameter("Temperature.Optics", "289"),
            new VWDDemoParameter("Temperature.Ambient", "255"),
            new VWDDemoParameter("CPU.DDR2.Desc", new[] { "250", "4" }),
            new VWDDemoParameter("Usb.Speed", "1"),
            new VWDDemoParameter("Buzzer.Volume", "0"),

            new VWDDemoParameter("LedBar.Status", "2"),
            new VWDDemoParameter("LedBar.ForceColor", "0"),
            new VWDDemoParameter("LedBar.Brightness", "100"),

            new VWDDemoParameter("Alarm", "0"),
            new VWDDemoParameter("Service.Code", "0"),
            new VWDDemoParameter("Service.Challenge", "0"),

            new VWDDemoParameter("CpuBoardRevision", "2"),
            new VWDDemoParameter("ModuleRevision", "\"1\""),
            new VWDDemoParameter("FpLibVersion", "\"SIM:12345678\""),
            new VWDDemoParameter("FWVersion", "\"00.00.00-a\""),
            new VWDDemoParameter("HardwareRevision", "0"),
            new VWDDemoParameter("BoardID", "5"),
            new VWDDemoParameter("Serial", "\"SimulationMode\""),
            new VWDDemoParameter("BackupMemory.Status", new[] { "0", "0", "1" }),
            new VWDDemoParameter("FPGAVersion", new[] { "\"0.00.24\"" }),

            new VWDDemoParameter("Timer.System", new[] { "222:50:00", "3:30:00" }),
            new VWDDemoParameter("Timer.Standby", "0:00:00"),
            new VWDDemoParameter("Clock.TimeZone", "7200"),

            new VWDDemoParameter("Feature.Security", "0x0000FFFF"),

            new VWDDemoParameter("Info.System",
                new[] { "\"PROTO3\"", "1417117892" }),
            new VWDDemoParameter("System.Data",
                new[]
                //                  version    serialnumber method     vendorname productname canbeused systemtimer standbytimer nofSachets
                {
                    "\"\"", "\"\"", "\"\"", "\"\"", "\"\"", "0", "209:00:00", "0:00:00", "328"
                }),
            new VWDDemoParameter("UVLamp.Status",
                //                whitelamp Ignitions  Timer           NofLampChanges  LastLampChangeDateInSec LastIgnitionInSec lastLampReadingInmW
                new[] { "1", "1", "2930", "533", "3", "42770", "428" }), // 428 / 0x1AC
            new VWDDemoParameter("VISLamp.Status", new[] { "0", "2", "1009", "538", "4", "0", "282" }),
            new VWDDemoParameter("Info.Optics", new[] { "\"\"", "\"\"", "0", "1" }),
            new VWDDemoParameter("Optics.Status", "523"),
            new VWDDemoParameter("Optics.Timer", "3:30:00"),
            new VWDDemoParameter("Optics.UV.Timer", "3:30:00"),
            new VWDDemoParameter("Optics.VIS.Timer", "3:30:00"),

            new VWDDemoParameter("Info.FlowCell",
                new[]
                {
                    // flowcellname/desc flowcellpartnumber flowcellinfo   flowcellOLed0 flowcellOLed1 type flowcellVolume  headPressureLimit boreDiameter lightConductConst shearStressConst maxRefractiveIndexDiff surfArea guardColVolume
                    "\"4414/D012\"", "\"6077.0250\"", "\"std.analytical\"", "\"SST\"", "0x00", "10000", "11000", "120",
                    "100", "50", "120", "70"
                }),
            new VWDDemoParameter("FlowCell.Status", new[] { "*", "*", "*" }),
            new VWDDemoParameter("FlowCell.Timer", "3:30:00"),
            new VWDDemoParameter("FlowCell.UV.Timer", "3:30:00"),
            new VWDDemoParameter("FlowCell.VIS.Timer", "3:30:00"),
            new VWDDemoParameter("FlowCell.ChangeCount", new[] { "11", "6" }),

            new VWDDemoParameter("UVLamp.Timer", new[] { "3:30:00", "1:50:00" }),
            new VWDDemoParameter("UVLamp.Ignition", new[] { "9", "1" }),
            new VWDDemoParameter("UVLamp.LampChange", new[] { "6", "1", "173", "0:08:00", "0" }),
            new VWDDemoParameter("UVLamp.AutoOn", "1"),
            new VWDDemoParameter("UVLamp.Desc",
                new[] { "15", "209", "110", "0", "5" }),
            new VWDDemoParameter("UVLamp.OpVoltage", "0"),
            new VWDDemoParameter("UVLamp.TimerLimits", new[] { "1111", "2222" }),

            new VWDDemoParameter("VISLamp.Timer", new[] { "3:30:00", "1:50:00" }),
            new VWDDemoParameter("VISLamp.Ignition", new[] { "12", "1" }),
            new VWDDemoParameter("VISLamp.LampChange", new[] { "4", "0", "*", "*", "*" }),
            new VWDDemoParameter("VISLamp.AutoOn", "0"),
            new VWDDemoParameter("VISLamp.TimerLimits", new[] { "3333", "4444" }),

            new VWDDemoParameter("Temperature.LampHouse", "286"),
            new VWDDemoParameter("Temperature.Cooling", "287"),

            new VWDDemoParameter("ADC.Mode.Default", "4"),
            new VWDDemoParameter("ADC.Gain", "*"),
            new VWDDemoParameter("ADC.Mode", new[] { "-1", "4" }),
            new VWDDemoParameter("ADC.Mode.Multi", new[] { "4", "4", "4", "4" }),
            new VWDDemoParameter("ADC.Integration.Multi", new[] { "10", "10", "10", "10" }),
            new VWDDemoParameter("ADC.Rate", "100"), // 5.99 us bei 1000Hz, 5.96us
            new VWDDemoParameter("ADC.Averages", "1"), // Mittelwertbildung
            new VWDDemoParameter("ADC.Integration", "10"), // Zeitdauer Zeitkonstante
            new VWDDemoParameter("ADC.Test.Results", new[] { "217850", "39687", "5489" }),

            // never existing in FP lib

            new VWDDemoParameter("DataRate", "10"),
            new VWDDemoParameter("DataScale", "1"),
            new VWDDemoParameter("DebugFrame.Rate", "-1"),
            new VWDDemoParameter("Debug.SpectrumProcessTime", new[] { "0", "0", "0" }), // 3x
            new VWDDemoParameter("ResponseTime", new[] { "2000", "200" }),

            new VWDDemoParameter("AutoZero.Auto", "1"),
            new VWDDemoParameter("AutoZero.Intensity", "1"),
            new VWDDemoParameter("AutoZero.DarkDelay", "0"), // 0 for not using external sync
            new VWDDemoParameter("ExtSync.PreTrigger", "*"), // Value in milliseconds
            new VWDDemoParameter("DarkCurrent.Mode", "1"),
            new VWDDemoParameter("StrayLightCorrection", new[] { "0", "0", "0" }), // 3x
            new VWDDemoParameter("Scan.Range", new[] { "2200", "3600" }), // defValues.Start, Stop,
            new VWDDemoParameter("DarkCurrent.Measurement",
                new[] { "3906", "-921", "1000" }), // defValues.Start, Stop, StdDev
            new VWDDemoParameter("DarkCurrent.Reference",
                new[] { "3910", "-79", "989" }), // defValues.Start, Stop, StdDev

            new VWDDemoParameter("FrameFIFO.Filling", "0"),

            new VWDDemoParameter("Debug.SendTime", "0"),

            new VWDDemoParameter("AutoZero.Append", "0"),
            new VWDDemoParameter("PeakDetect.Algorithm", new[] { "0", "1" }),
            new VWDDemoParameter("PeakDetect.Limits", new[] { "100", "2", "1", "*" }),
            new VWDDemoParameter("PeakDetect.Result", new[] { "*", "*", "*", "*", "*" }),
            new VWDDemoParameter("Wavelengths.Holmium", new[] { "36094", "41802", "53652", "*", "*" }),
            new VWDDemoParameter("Validation.Limits", new[] { "20", "2", "0", "102", "1", "1" }),
            new VWDDemoParameter("Validation.Result", new[] { "*", "*", "*", "*", "*", "*" }),
            new VWDDemoParameter("Validation.Result.Reference", new[] { "*", "*", "*", "*", "*", "*" }),
            new VWDDemoParameter("Validation.Result.DAlpha", new[] { "*", "*", "*", "*", "*" }),

            new VWDDemoParameter("Calibration.Limits", new[] { "100", "2", "0", "50", "100", "10", "965", "400", "15" }),
            new VWDDemoParameter("Calibration.DAlphaLimits", new[] { "20", "3", "1", "5000" }),
            new VWDDemoParameter("List.Intensity.Reference",
                new[] { "*", "*", "*", "*", "*", "*", "*", "*", "*", "*" }),
            new VWDDemoParameter("List.Intensity", new[] { "*", "*", "*", "*", "*", "*", "*", "*", "*", "*" }),
            new VWDDemoParameter("Channels.Intensity.Reference", new[] { "*", "*", "*", "*" }),
            new VWDDemoParameter("Channels.Intensity", new[] { "*", "*", "*", "*" }),
            new VWDDemoParameter("UVLamp.Intensity", new[] { "*", "*" }),
            new VWDDemoParameter("VISLamp.Intensity", new[] { "*", "*" }),
            new VWDDemoParameter("Wavelength.Intensity", new[] { "*", "*", "*" }),
            new VWDDemoParameter("Fan.System.Desc", new[] { "70", "24", "300" }),
            new VWDDemoParameter("Fan.System.PIDCtrl", new[] { "5000", "100", "0" }),
            new VWDDemoParameter("Fan.System.Target", new[] { "4002", "0" }),
            new VWDDemoParameter("Fan.System.MinPower", "30"),
            new VWDDemoParameter("Fan.LampHouse.Desc", new[] { "80", "12", "109" }),
            new VWDDemoParameter("Fan.LampHouse.PIDCtrl", new[] { "5000", "100", "0" }),
            new VWDDemoParameter("Fan.Cooling.Target", new[] { "*", "1" }),
            new VWDDemoParameter("Fan.LampHouse.Rot.PIDCtrl", new[] { "3000", "5000", "0" }),
            new VWDDemoParameter("Fan.LampHouse.Rot.Target", new[] { "1", "1" }),
            new VWDDemoParameter("Fan.LampHouse.PIDCtrl.Compensation", new[] { "0", "80", "138" }),
            new VWDDemoParameter("Shutter", new[] { "1", "-1" }),
            new VWDDemoParameter("Shutter.ChangeCount", new[] { "534", "9826" }),

            new VWDDemoParameter("Grating", "2302"), // ? = 2200
            new VWDDemoParameter("Grating.Position", new[] { "0x210", "0x210" }),
            new VWDDemoParameter("Grating.ChangeCount", new[] { "537", "9743" }),

            new VWDDemoParameter("AnalogOut.Range", new[] { "*", "*" }), // 3 bytes
            new VWDDemoParameter("AnalogOut.Resolution", new[] { "1000000", "1000000" }),
            new VWDDemoParameter("AnalogOut.Offset", new[] { "30", "30" }), // or 0xffffff for used externally

            new VWDDemoParameter("AnalogOut.Channel.Map", new[] { "0", "1" }),
            new VWDDemoParameter("AnalogOut.Direct", new[] { "*", "*" }),
            new VWDDemoParameter("AnalogOut.Mode", new[] { "1", "1" }),

            new VWDDemoParameter("Temp.Cooling.PIDCtrl", new[] { "5000", "100", "0" }),
            new VWDDemoParameter("Lamphouse.Target", new[] { "*", "1" }), // LAMPHOUSE_GET | LAMPHOUSE_SET
            new VWDDemoParameter("Temp.Cooling.Desc", new[] { "-50", "100" }),

            new VWDDemoParameter("AutoTarget.Mode", "1"), // mode
            new VWDDemoParameter("AutoTarget.InitVal", "500"), // intensity target
            new VWDDemoParameter("AutoTarget.Difference", new[] { "130", "110", "170" }), // difference Start | Stop | Delta
            new VWDDemoParameter("AutoTarget.StatDiff", new[] { "20", "0" }),
            new VWDDemoParameter("AutoTarget.Measure", new[] { "120", "10", "15", "80" }), // poll intensity, measure, measureTime, AveragingTime
            new VWDDemoParameter("AutoTarget.Status", "*"),
            new VWDDemoParameter("TempCtrl.Mode", new[] { "1", "120", "0" }), // TempCtrl.Mode - 0 |1, TimeStampSend, TempCtrl.Debug
            new VWDDemoParameter("Door", "0"),

            new VWDDemoParameter("Leak", "0"),
            new VWDDemoParameter("LeakSensor.Mode", "1"),
            new VWDDemoParameter("LeakSensor.Timing", new[] { "180", "10", "600" }), // Time, ApplyTimeout, AirTimeout
            new VWDDemoParameter("LeakSensor.Configuration",
                new[] { "120", "80", "0", "15" }), // Counts, Threshold, SettlingTime, NofMeas
            new VWDDemoParameter("LeakSensor.CalibOffset", "-118"), // Calib offset

            new VWDDemoParameter("Keys", "0"),
            new VWDDemoParameter("Qualification", new[] { "*", "*", "\"\"", "*", "*", "*", "*" }),
            new VWDDemoParameter("Service", new[] { "*", "*", "\"\"", "*", "*", "*" }),

            new VWDDemoParameter("Digital.In.State", new[] { "1", "1" }),
            new VWDDemoParameter("Digital.Out", new[] { "0", "0" }),

            new VWDDemoParameter("BackupManagerCryptoVersion","1"),
            new VWDDemoParameter("BackupMemIsReplacementPart", "0"),

            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_AvailabilityFirmware"],
                new[]{"1", "0x0"}),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"],
                "*,*,*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"],
                "*,*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"],
                "*,*,*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"],
                "*,*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Status"],
                "*,*,*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Comment"],
                "*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_AvailabilityFirmware"],
                new[]{"1", "0x0"}),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_Limits"],
                "*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_Result"],
                "*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_Status"],
                "*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_Comment"],
                "*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Grating_AvailabilityFirmware"],
                new[]{"1", "0x0"}),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Limits"],
                "*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Result"],
                "*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Status"],
                "*,*,*,*,*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_Grating_Comment"],
                "*"),
            new VWDDemoParameter(FwTokens.DiagnosticsFwToken["Diagnostics_ExecutionStatus"],
                "*"),
            new VWDDemoParameter("LockedBy", "", true, false, true),
            new VWDDemoParameter("Driver.Status", "0")
        };
    }
}
