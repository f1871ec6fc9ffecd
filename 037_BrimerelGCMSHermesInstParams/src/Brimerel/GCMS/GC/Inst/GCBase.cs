/*
 * Implements the host side of a framed binary command protocol to a gas chromatograph over TCP;
 * subclasses supply only the number of detector channels. Every public command method builds its
 * payload and calls one of three Execute overloads. Each overload locks the shared InstIO, sends
 * one frame and then reads one reply, expecting either an acknowledgement or a data packet. A
 * frame is a header byte, a big-endian 16-bit length, two command bytes, optional data and a
 * 16-bit additive checksum. Any failed send or failed receive closes the connection, nulls InstIO
 * and raises Disconnected. Commands only return false until Connect succeeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Brimerel.GCMS.IO;
using Brimerel.GCMS.Properties;

namespace Brimerel.GCMS.GC.Inst
{
    /// <summary>
    /// The value sent as cmd1, the first command byte of each frame. Most of these are ASCII
    /// characters; the 0x80 and higher values are extended commands. Aliases share a value with
    /// another name, so formatting such a value, as the trace lines do, may print either name.
    /// </summary>
    public enum CommandID : byte
    {
        // Binary commands
        SendConfig                = (byte)'2',  //0x32
        SendMethodGroups          = (byte)'3',  //0x33
        SendParamGroups           = (byte)'5',  //0x35
        GetConfig                 = (byte)'B',  //0x42
        GetMethodGroups           = (byte)'C',  //0x43
        GetParamGroups            = (byte)'E',  //0x45
        GetStatus                 = (byte)'`',  //0x60
        GetData                   = (byte)'a',  //0x61
        GetScreen                 = (byte)'b',  //0x62
        GetVersion                = (byte)'d',  //0x64
        GetTraceRunLog            = (byte)'e',  //0x65
        SetSampleRates            = (byte)'f',  //0x66
        SendKeyPress              = (byte)'g',  //0x67
        SetDataChannelDefinitions = (byte)'h',  //0x68
        SetKeypadLock             = (byte)'i',  //0x69
        ResetDataPointers         = (byte)'j',  //0x6A
        GetPowerLineFrequency     = (byte)'k',  //0x6B
        SetChannelTableDefinition = (byte)'l',  //0x6C
        SendAutosamplerCommand    = (byte)'m',  //0x6D
        SendEPCCommand            = (byte)'n',  //0x6E
        SetEPCLock                = (byte)'o',  //0x6F
        StartRun                  = (byte)'p',  //0x70
        StopRun                   = (byte)'q',  //0x71
        StartAcquisition          = (byte)'r',  //0x72
        StopAcquisition           = (byte)'s',  //0x73

        // Hyphenated 'AutoMax' additional commands
        GetSampleRates            = (byte)0x80,
        GetDataChannelDefinitions = (byte)0x81,
        GetDataLevels             = (byte)0x82,

        // Hyphenated 'Hermes' additional commands
        SetValve                  = (byte)0x83,
        SetStandardMaintItem      = (byte)0x90,
        GetStandardMaintItem      = (byte)0x91,
        AppendCustomMaintItem     = (byte)0x92,
        GetCustomMaintItem        = (byte)0x93,
        ClearCustomMaintItem      = (byte)0x94,
        GetHermesRunLog           = (byte)0x95,
        ClearStandardMaintItem    = (byte)0x96,

        // Other names for the commands above
        GetRunLog                 = GetHermesRunLog,
        GetDataChannelDefinition  = GetDataChannelDefinitions,
        SetDataChannelDefinition  = SetDataChannelDefinitions,

        // Reads back the data levels of a channel bank, reads and sets the valve/relay controls
        CheckData                 = (byte)0x84,
        GetControls               = (byte)0x85,
        SetControls               = (byte)0x86,

        DebugTest                 = (byte)0xFF
    }

    /// <summary>
    /// Data channels 1 to 4 occupy bits 1 to 4; 0x01 has no name.
    /// </summary>
    [Flags]
    public enum GCFlags : byte
    {
        None = 0x00,
        DataChannel1 = 0x02,
        DataChannel2 = 0x04,
        DataChannel3 = 0x08,
        DataChannel4 = 0x10
    }

    /// <summary>
    /// Describes what a data channel carries, and is sent or read as one byte per channel by
    /// SetDataChannelDefinitions and GetDataChannelDefinitions. The later names are aliases of
    /// DetectorA, DetectorB, AuxDetectorA and AuxDetectorB. For example, Fast_Signals and
    /// DetectorFront both send 1.
    /// </summary>
    public enum DataChannelDefinition : byte
    {
        None = 0,
        DetectorA = 1,
        DetectorB = 2,
        DetectorC = 3,
        OvenTemperatureSetpoint = 4,
        OvenTemperatureActual = 5,
        MilError = 6,
        PPA = 7,
        ProcError = 8,
        OvenDerivative = 9,
        AmbientTemperatureActual = 10, 
        OvenCryo = 11,
        ExhaustDoorSetting = 12,
        RawAC = 13,
        ACVolts = 14,
        ACCompensation = 15,
        DACChangeTemperature = 16,
        OvenPercentPower = 17,
        AuxDetectorA = 18,
        AuxDetectorB = 19,
        DetectorFront = DataChannelDefinition.DetectorA,
        DetectorBack = DataChannelDefinition.DetectorB,
        AuxDetectorRight = DataChannelDefinition.AuxDetectorA,
        AuxDetectorLeft = DataChannelDefinition.AuxDetectorB,
        InletDetector1 = DataChannelDefinition.DetectorA,
        InletDetector2 = DataChannelDefinition.DetectorB,
        AuxDetectorR = DataChannelDefinition.AuxDetectorA,
        AuxDetectorL = DataChannelDefinition.AuxDetectorB,
        Fast_Signals = DataChannelDefinition.DetectorA,
        Chromatogram_Traces = DataChannelDefinition.DetectorB,
        Intensity = DataChannelDefinition.AuxDetectorA,
        Auxiliary_Input1 = DataChannelDefinition.AuxDetectorB
    }

    /// <summary>
    /// The code byte that follows a '?' error header in a reply. Receive casts it and keeps it in
    /// InstError even when the value has no name here.
    /// </summary>
    public enum ErrorID : byte
    {
        None = 0x00,
        BadChannel = 0x01,
        BadConfigurationNumber = 0x02,
        BadMethodNumber = 0x03,
        BadDetectorType = 0x04,
        BadInletType = 0x05,
        Running = 0x06,
        UnknownCommand = 0x07,
        DetectorMismatch = 0x08,
        BadDetectorGas = 0x09,
        BadCarrierGas = 0x0A,
        BadOvenCryogenics = 0x0B,
        BadDetectorTemperature = 0x0C,
        BadOvenInitialTemperature = 0x0D,
        BadOvenRampTemperature = 0x0E,
        BadOvenPostRunTemperature = 0x0F,
        BadInletTemperature = 0x10,
        BadInletEvaporationTemperature = 0x11,
        BadInletTransferTemperature = 0x12,
        BadInletCleaningTemperature = 0x13,
        BadMethodFormat = 0x14,
        BadSampleRates = 0x15,
        BadNumTimedEvents = 0x16,
        BadEventTime = 0x17,
        BadDetectorLocation = 0x18,
        BadDetectorEventType = 0x19,
        EventGainTCDOnly = 0x1A,
        EventPolarityTCDOnly = 0x1B,
        EventSourceNPDOnly = 0x1C,
        EventLampStatusPIDOnly = 0x1D,
        EventLampCurrentPIDOnly = 0x1E,
        BadEventValveNumber = 0x1F,
        BadEventValveType = 0x20,
        BadEventValvePosition = 0x21,
        BadExternalEventNum = 0x22,
        BadPTVCryogenicsEnable = 0x23,
        EventAutoAdjustNPDOnly = 0x24,
        BadPTVRamp = 0x25,
        OvenDRHMismatch = 0x26,
        BadOvenDRHBlockTemperature = 0x27,
        BadOvenDRHInitialTemperature = 0x28,
        BadOvenDRHRampTemperature = 0x29,
        BadOvenDRHTime = 0x2A,
        BadGC2DModulationTime = 0x2B,
        BadGC2DDelayTime = 0x2C,
        GC2DMismatch = 0x2D,
        UnknownParamID = 0x30,
        UnknownGroupID = 0x31,
        ParamValueOutOfRange = 0x32,
        BadDataBufferLength = 0x33
    }

    /// <summary>
    /// Sent as the cmd2 byte of SendKeyPress, with an empty payload.
    /// </summary>
    public enum KeyPress : byte
    {
        Start = (byte)'W',
        PrepRun = (byte)'_',
        Stop = (byte)'g',
        BackOvenStart = (byte)'b',
        BackOvenStop = (byte)'c',
        PostRunStop = (byte)'h'
    }

    /// <summary>
    /// The outcome of one Receive call. Only Acknowledge and Data count as success, and which of
    /// the two is accepted depends on the Execute overload. Every other value makes Execute return
    /// false.
    /// </summary>
    public enum ReceiveStatus : int
    {
        Acknowledge = 0,
        Data = 1,
        NotConnected = 2,
        InstError = 3,
        ChecksumFail = 4,
        IOError = 5,
        CommandMismatch = 6
    }

    /// <summary>
    /// Derived classes supply MaxDetectorChannels. They may also override Connect, Disconnect,
    /// GetData, Send, Receive and the two event hooks. Because the InstIO setter is protected, a
    /// subclass can install another transport.
    /// </summary>
    public abstract class GCBase : IDisposable
    {
        #region Private Variables

        /// <summary>
        /// The largest data payload Send accepts. A full frame adds 7 bytes (header, length, cmd1,
        /// cmd2, checksum), so it can reach 2055 bytes.
        /// </summary>
        private const int MaxPacketSize = 2048;
        /// <summary>
        /// The first byte of every frame. '!' starts a packet carrying a length, command bytes and
        /// data, in either direction. '*' is an acknowledgement followed by the echoed cmd1. '?' is
        /// an error followed by an ErrorID byte.
        /// </summary>
        private enum MessageHeader : byte
        {
            Command = (byte)'!',
            Acknowledge = (byte)'*',
            Error = (byte)'?'
        }

        #endregion
        #region Constructor / Destructor

        public GCBase()
        {
            InstError = ErrorID.None;
        }

        /// <summary>
        /// The finalizer calls Dispose(false), which skips Disconnect, so an instance that was
        /// never disposed is only marked disposed and its connection is not closed here.
        /// </summary>
        ~GCBase()
        {
            Dispose(false);
        }

        #endregion
        #region Properties

        /// <summary>
        /// This event is raised when the instrument is connected.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// This event is raised when the instrument is disconnected.
        /// </summary>
        public event EventHandler Disconnected;

        public bool IsDisposed
        {
            get;
            private set;
        }

        public bool IsConnected
        {
            // Does not implicitly create a Read/Writable object or IO Connection to the instrument
            get { return (InstIO != null && InstIO.IsConnected); }
        }

        /// <summary>
        /// Holds the last error code the instrument reported. It is set only when a '?' reply
        /// arrives and is not reset by later successful commands, so a stale value can remain.
        /// </summary>
        public ErrorID InstError
        {
            get;
            private set;
        }

        /// <summary>
        /// The upper bound for GetData: its channel argument must be 0 to MaxDetectorChannels - 1.
        /// </summary>
        protected abstract int MaxDetectorChannels { get; }

        /// <summary>
        /// The transport shared by every command and also the object all locks are taken on. It is
        /// null before Connect and after Disconnect.
        /// </summary>
        protected IInstIO InstIO
        {
            get; set;
        }
        #endregion
        #region Base Methods

        /// <summary>
        /// Connect to GC using TCP/IP
        /// </summary>
        /// <param name="timeout"></param>
        public virtual void Connect(IPAddress address, int port, TimeSpan timeout)
        {
            // Object is disposed, throw new exception...
            if (IsDisposed) throw new ObjectDisposedException(null);
            // Calling Connect while already connected keeps the existing transport and ignores the
            // new address and timeout.
            if (IsConnected) return;
            
            // configure IO and connect
            InstIO = new TCPInstIO(address, port);
            InstIO.ReceiveTimeout = timeout;
            InstIO.Open();

            // If Open returns without a connection, no startup commands are sent and no event
            // fires. InstIO stays assigned, but IsConnected stays false.
            if (!IsConnected) return;

            OnConnected();
        }

        /// <summary>
        /// When the object is disposed or not connected, this returns early. The finally block
        /// still nulls InstIO in that case, and Disconnected is not raised. Send and Receive call
        /// this while Execute already holds the lock on InstIO; the lock is re-entrant on the same
        /// thread, so that nested lock does not block.
        /// </summary>
        public virtual void Disconnect()
        {
            try
            {
                if (IsDisposed || !IsConnected) 
                    return;

                // Need to lock the transport IO for this operation
                lock (InstIO)
                {
                    InstIO.Close();   
                }
            }
            finally
            {
                // In a finally block to ensure that InstIO is nulled out in the event that Close() throws an exception
                InstIO = null;
            }          

            // Reached only after a real Close, so Disconnected handlers see InstIO already null
            // and IsConnected false.
            OnDisconnected();
        }

        #endregion
        #region Command Methods

        /// <summary>
        /// Command: Get GC status. Full or short.
        /// </summary>
        /// <param name="full"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool GetStatus(bool full, out byte[] status)
        {
            // Second byte 0x02 asks for the full status and 0x00 for the short one. The reply
            // bytes are returned raw; nothing here parses them.
            return Execute(CommandID.GetStatus, (byte)(full ? 0x02 : 0x00), null, out status);
        }

        /// <summary>
        /// Command: Get data buffer 
        /// </summary>
        /// <param name="channel">0=Datachannel1, 1=Datachannel2, 2=Datachannel3, 3=Datachannel4</param>
        /// <param name="data"></param>
        /// <returns></returns>
        public virtual bool GetData(int channel, out int[] data, out int index)
        {
            // Validation throws instead of returning false, and it happens before the connection
            // state is checked.
            if (channel < 0 || channel >= MaxDetectorChannels)
               throw new ArgumentException(Resources.Error_InvalidChannelNumber);

            data = null;
            index = -1;

            // Channels are numbered from 1 on the wire, so channel 0 goes out as cmd2 = 1.
            byte cmd = (byte)(channel + 1);
            byte[] packet;
            if (!Execute(CommandID.GetData, cmd, null, out packet))
                return false;

            // No data?
            if (packet == null || packet.Length == 0)
                return true;

            // First int32 is the buffer index
            index = BigEndianBitConverter.ToInt32(packet, 0);

            // Parse out the ints
            int count = (packet.Length - 4) / 4;
            // The first four bytes hold the buffer index; the rest are big-endian int32 samples. A
            // 14-byte packet gives an index plus (14 - 4) / 4 = 2 samples, and its last 2 bytes
            // are dropped. An empty payload returns true earlier, with data null and index -1.
            data = new int[count];
            for (int i = 0; i < count; i++)
            {
                data[i] = BigEndianBitConverter.ToInt32(packet, (i * 4) + 4);
            }

            return true;
        }

        /// <summary>
        /// Command: Get sample rates.
        /// </summary>
        /// <param name="rate1"></param>
        /// <param name="rate2"></param>
        /// <param name="rate3"></param>
        /// <returns></returns>
        public bool GetSampleRates(out int rate1, out int rate2, out int rate3)
        {
            // Expects exactly six bytes holding three big-endian int16 rates. Any other length
            // returns false with all three rates left at 0. Zero replies are then replaced by 10.
            rate1 = rate2 = rate3 = 0;

            byte[] packet;
            if (!Execute(CommandID.GetSampleRates, 0, null, out packet) ||
                packet == null || packet.Length != 6)
                return false;

            rate1 = BigEndianBitConverter.ToInt16(packet, 0);
            rate2 = BigEndianBitConverter.ToInt16(packet, 2);
            rate3 = BigEndianBitConverter.ToInt16(packet, 4);

            // Some versions of the firmware will return this if the data 
            // channel hasn't been configured.
            if (rate1 == 0 ) rate1 = 10;
            if (rate2 == 0 ) rate2 = 10;
            if (rate3 == 0 ) rate3 = 10;

            return true;
        }

        /// <summary>
        /// Command: Set sample rates
        /// </summary>
        /// <param name="rate1"></param>
        /// <param name="rate2"></param>
        /// <param name="rate3"></param>
        /// <returns></returns>
        public bool SetSampleRates(int rate1, int rate2, int rate3)
        {
            // The casts keep only the low 16 bits, so a rate of 70000 (0x11170) is sent as 4464
            // (0x1170).
            byte[] packet = new byte[6];
            BigEndianBitConverter.PutInt16((short)rate1, packet, 0);
            BigEndianBitConverter.PutInt16((short)rate2, packet, 2);
            BigEndianBitConverter.PutInt16((short)rate3, packet, 4);

            return Execute(CommandID.SetSampleRates, 0, packet);
        }

        /// <summary>
        /// Command: Get data channel definitions.
        /// </summary>
        /// <param name="chan1"></param>
        /// <param name="chan2"></param>
        /// <param name="chan3"></param>
        /// <returns></returns>
        public bool GetDataChannelDefinitions(out DataChannelDefinition chan1, out DataChannelDefinition chan2, out DataChannelDefinition chan3)
        {
            // Expects exactly three bytes, one per channel. Each byte is cast without checking, so
            // a value outside the enum comes back as a bare number.
            chan1 = chan2 = chan3 = DataChannelDefinition.None;

            byte[] packet;
            if (!Execute(CommandID.GetDataChannelDefinitions, 0, null, out packet) ||
                packet == null || packet.Length != 3)
                return false;

            chan1 = (DataChannelDefinition)packet[0];
            chan2 = (DataChannelDefinition)packet[1];
            chan3 = (DataChannelDefinition)packet[2];

            return true;
        }

        /// <summary>
        /// Command: Send key press
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool SendKeyPress(KeyPress key)
        {
            // An empty array and null behave the same in Send: a 7-byte frame with no data.
            return Execute(CommandID.SendKeyPress, (byte)key, new byte[0]);
        }

        /// <summary>
        /// Command: Set data channel definitions
        /// </summary>
        /// <param name="chan1"></param>
        /// <param name="chan2"></param>
        /// <param name="chan3"></param>
        /// <returns></returns>
        public bool SetDataChannelDefinitions(DataChannelDefinition chan1, DataChannelDefinition chan2, DataChannelDefinition chan3)
        {
            return Execute(CommandID.SetDataChannelDefinitions, 0, new byte[] { (byte)chan1, (byte)chan2, (byte)chan3 });
        }

        /// <summary>
        /// Command: Set keypad lock.
        /// </summary>
        /// <param name="on"></param>
        /// <returns></returns>
        public bool SetKeypadLock(bool on)
        {
            // 0x01 turns the lock on and 0x00 turns it off; OnConnected sends off on every
            // connect.
            return Execute(CommandID.SetKeypadLock, (byte)(on ? 0x01 : 0x00), new byte[0]);
        }

        /// <summary>
        /// Command: Reset data pointers.
        /// </summary>
        /// <returns></returns>
        public bool ResetDataPointers()
        {
            // Uses the overload with no payload, which sends cmd2 0x00 and succeeds only on an
            // acknowledgement.
            return Execute(CommandID.ResetDataPointers);
        }

        /// <summary>
        /// Command: Get power line frequency.
        /// </summary>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public bool GetPowerLineFrequency(out int frequency)
        {
            // Stays 60 when the command fails or the reply is not exactly one byte; otherwise the
            // reply byte, 0 to 255, replaces it.
            frequency = 60;

            byte[] packet;
            if (!Execute(CommandID.GetPowerLineFrequency, 0, null, out packet) ||
                packet == null || packet.Length != 1)
                return false;

            frequency = packet[0];
            return true;
        }

        /// <summary>
        /// Command: Send Autosampler Command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public bool SendAutosamplerCommand(byte[] command, out byte[] response)
        {
            response = null;

            // The command must be exactly six bytes; null or any other length throws before
            // anything is sent. The reply payload is returned unparsed.
            if (command == null || command.Length != 6)
                throw new Exception(Resources.Error_InvalidAutosamplerCommand);

            if (!Execute(CommandID.SendAutosamplerCommand, 0, command, out response))
                return false;

            return true;
        }

        /// <summary>
        /// Command: Start Run.
        /// </summary>
        /// <returns></returns>
        public bool StartRun()
        {
            return Execute(CommandID.StartRun);
        }

        /// <summary>
        /// Command: Stop Run.
        /// </summary>
        /// <returns></returns>
        public bool StopRun()
        {
            return Execute(CommandID.StopRun);
        } 

        /// <summary>
        /// Command: Start Acquisition.
        /// </summary>
        /// <returns></returns>
        public bool StartAcquisition()
        {
            return Execute(CommandID.StartAcquisition);
        }

        /// <summary>
        /// Command: Stop Acquisition.
        /// </summary>
        /// <returns></returns>
        public bool StopAcquisition()
        {
            return Execute(CommandID.StopAcquisition);
        }

        /// <summary>
        /// Command: Get Data Levels
        /// </summary>
        /// <param name="level1"></param>
        /// <param name="level2"></param>
        /// <param name="level3"></param>
        /// <returns></returns>
        public bool GetDataLevels(out int level1, out int level2, out int level3)
        {
            // Expects exactly 12 bytes: three big-endian int32 levels at offsets 0, 4 and 8. Any
            // other length leaves all three at 0 and returns false.
            level1 = level2 = level3 = 0;

            byte[] packet;
            if (!Execute(CommandID.GetDataLevels, 0, null, out packet) ||
                packet == null || packet.Length != 12)
                return false;
            level1 = BigEndianBitConverter.ToInt32(packet, 0);
            level2 = BigEndianBitConverter.ToInt32(packet, 4);
            level3 = BigEndianBitConverter.ToInt32(packet, 8);
            return true;
        }

        #endregion
        #region Low-level Message Methods

        /// <summary>
        /// Runs inside Connect once the transport is open, and sends three full command round
        /// trips. Their results are ignored, so Connected is raised even if they fail. If one of
        /// them hits an I/O error, Disconnect runs, the remaining commands return false, and
        /// Disconnected is raised before Connected.
        /// </summary>
        protected virtual void OnConnected()
        {
            StopAcquisition();
            ResetDataPointers();
            SetKeypadLock(false);

            if (Connected != null)
                Connected(this, new EventArgs());
        }

        protected virtual void OnDisconnected()
        {
            if (Disconnected != null)
                Disconnected(this, new EventArgs());
        }

        /// <summary>
        /// For commands without cmd2 or a payload. It succeeds only on an acknowledgement that
        /// echoes cmd1; a data packet in reply counts as failure.
        /// </summary>
        protected bool Execute(CommandID cmd1)
        {
            // Execute command if connected
            if (!IsConnected)
                return false;

            // Lock transceiver and issue command
            lock (InstIO)
            {
                // The lock is held across both Send and Receive, so another thread's command
                // cannot slip between this request and its reply.
                if (Send(cmd1) == false)
                {
                    Trace.WriteLine(string.Format("GCBase: Error sending command {0}.", cmd1));
                    return false;
                }

                var receiveStatus = Receive(cmd1);
                if (receiveStatus != ReceiveStatus.Acknowledge)
                {
                    Trace.WriteLine(string.Format("GCBase: Error receiving response to command {0} - {1}.", cmd1, receiveStatus));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For commands whose data goes out in the request. The reply must be an acknowledgement
        /// echoing cmd1; a data reply makes this return false.
        /// </summary>
        protected bool Execute(CommandID cmd1, byte cmd2, params byte[] data)
        {
            // Execute command if connected
            if (!IsConnected)
                return false;

            // Lock transceiver and issue command
            lock (InstIO)
            {
                if (Send(cmd1, cmd2, data) == false)
                {
                    Trace.WriteLine(string.Format("GCBase: Error sending command {0}, {1:X2}.", cmd1, cmd2));
                    return false;
                }

                var receiveStatus = Receive(cmd1, cmd2);
                if (receiveStatus != ReceiveStatus.Acknowledge)
                {
                    Trace.WriteLine(string.Format("GCBase: Error receiving response to command {0}, {1:X2} - {2}.", cmd1, cmd2, receiveStatus));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Succeeds only when a '!' packet arrives whose command bytes match cmd1 and cmd2 and
        /// whose checksum is correct. The result then holds the payload after the two command
        /// bytes, which may be empty. An acknowledgement or error reply returns false with the
        /// result null.
        /// </summary>
        protected bool Execute(CommandID cmd1, byte cmd2, byte[] data, out byte[] result)
        {
            result = null;

            // Execute command if connected
            if (!IsConnected)
                return false;

            // Lock transceiver and issue command
            lock (InstIO)
            {
                if (Send(cmd1, cmd2, data) == false)
                {
                    Trace.WriteLine(string.Format("GCBase: Error sending command {0}, {1:X2}.", cmd1, cmd2));
                    return false;
                }

                var receiveStatus = Receive(cmd1, cmd2, out result);
                if (receiveStatus != ReceiveStatus.Data)
                {
                    Trace.WriteLine(string.Format("GCBase: Error receiving response to data command {0}, {1:X2} - {2}.", cmd1, cmd2, receiveStatus));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs before every send and drains whatever the transport has already received, so a late
        /// or stray reply cannot be read as the answer to the new command. Leftover bytes are
        /// traced. With five or more bytes, it reads them as a frame: the length from bytes 1 and
        /// 2, cmd1 and cmd2 from bytes 3 and 4. It also writes them as hex, 16 per line, to a new
        /// file in the temp folder named with the time to the millisecond.
        /// </summary>
        private void ClearReceiveBuffer()
        {
            byte[] garbage = InstIO.ReceiveAll();
            if (garbage != null && garbage.Length > 0)
            {
                string extraMessage;
                if (garbage.Length < 5)
                {
                    extraMessage = String.Format("GCBase: {0} - Unexpected data received.", DateTime.Now);
                }
                else
                {
                    // Bytes 1 and 2 form a big-endian length: 00 05 gives 5.
                    int msgLength = (garbage[1] << 8) + garbage[2];
                    extraMessage = String.Format("GCBase: {0}, Cmd1 x{1:X2}, Cmd2 x{2:X2}, Len {3} - Unexpected data received.",
                        DateTime.Now, garbage[3], garbage[4], msgLength);
                }

                Trace.WriteLine(extraMessage);

                string extraFileName = "GCBase_Extra_{0}.txt";
                DateTime now = DateTime.Now;
                using (StreamWriter writer = File.CreateText(Path.Combine(Path.GetTempPath(), string.Format(extraFileName, now.ToString("yyyy-MM-dd.HH-mm-ss.fff")))))
                {
                    for (int k = 0; k < garbage.Length; k++)
                    {
                        writer.Write("{0:X2} ", garbage[k]);
                        if (k % 16 == 15)
                        {
                            writer.WriteLine();
                        }
                    }
                }
            }
        }

        private bool Send(CommandID cmd1)
        {
            return Send(cmd1, 0x00, new byte[0]);
        }

        /// <summary>
        /// Builds the frame in this order: '!', a big-endian int16 count of the bytes from cmd1
        /// through the data (dataSize + 2), cmd1, cmd2, the data, and then the checksum. For
        /// example, StartRun with no data sends 21 00 02 70 00 00 70.
        /// </summary>
        protected virtual bool Send(CommandID cmd1, byte cmd2, params byte[] data)
        {
            if (!IsConnected)
            {
                Trace.WriteLine("GCBase: Unable to send command - not connected.");
                return false;
            }

            ClearReceiveBuffer();

            int dataSize = ((data != null) ? data.Length : 0);
            // An oversized payload throws instead of returning false. The exception leaves
            // Execute, and the lock statement releases the lock.
            if (dataSize > MaxPacketSize)
                throw new ArgumentException(Resources.Error_DataPacketSize);

            int packetSize = dataSize + 7;
            int bytesToRead = dataSize + 2;
            byte[] packet = new byte[packetSize];
            packet[0] = (byte)MessageHeader.Command;
            BigEndianBitConverter.PutInt16((short)bytesToRead, packet, 1);
            packet[3] = (byte)cmd1;
            packet[4] = cmd2;

            if (data != null && data.Length > 0)
                Array.Copy(data, 0, packet, 5, data.Length);

            // The checksum covers bytesToRead bytes starting at index 3: the command bytes and the
            // data, but not the header or the length field. It fills the last two bytes of the
            // frame.
            BigEndianBitConverter.PutUInt16(CalcChecksum(packet, 3, bytesToRead), packet, packetSize - 2);
            bool success = InstIO.Send(packet);
            if (!success)
            {
                Trace.WriteLine(string.Format("GCBase: Send command {0} failed, closing connection.", cmd1));
                // A failed write tears down the connection, so every later command returns false
                // until Connect is called again.
                Disconnect();
            }
            return success;
        }

        private ReceiveStatus Receive(CommandID cmd)
        {
            return Receive(cmd, 0x00); // No data to return, so no more work needed
        }

        /// <summary>
        /// Any payload is discarded; its arrival is only traced.
        /// </summary>
        private ReceiveStatus Receive(CommandID cmd1, byte cmd2)
        {
            byte[] packet;
            var receiveStatus = Receive(cmd1, cmd2, out packet); // No data to return, so no more work needed
            Trace.WriteLineIf(packet != null, string.Format("GCBase: Received data for command {0}, {1:X2} when none was expected.", cmd1, cmd2));
            return receiveStatus;
        }

        /// <summary>
        /// Reads a reply field by field. For a data packet it reads the length, the body and the
        /// checksum before judging the packet, so a mismatched or corrupt packet leaves no bytes
        /// behind for the next command. A short or missing read, or an unknown header byte, throws
        /// inside the try. The catch turns that into a disconnect and an IOError result.
        /// </summary>
        protected virtual ReceiveStatus Receive(CommandID cmd1, byte cmd2, out byte[] data)
        {
            data = null;

            // Did the caller forget to connect?
            if (!IsConnected)
            {
                Trace.WriteLine("GCBase: Unable to receive - not connected.");
                return ReceiveStatus.NotConnected;
            }

            ReceiveStatus retval;
            try
            {
                // Read in the header character
                byte[] packet = InstIO.Receive(1);
                if (packet == null || packet.Length < 1)
                    throw new Exception(Resources.Error_NoHeaderByte);

                // Parse it...
                switch ((MessageHeader)packet[0])
                {
                    // Only cmd1 is echoed in an acknowledgement, so cmd2 is not compared. An
                    // acknowledgement for the same cmd1 with a different cmd2 is accepted.
                    case MessageHeader.Acknowledge: // Got an Acknowledgement...
                        // Read in the Cmd1 ID
                        packet = InstIO.Receive(1);
                        if (packet == null || packet.Length < 1)
                            throw new Exception(Resources.Error_NoCommandAck);

                        retval = (packet[0] == (byte)cmd1) ? ReceiveStatus.Acknowledge : ReceiveStatus.CommandMismatch;
                        break;

                    case MessageHeader.Error: // Got an Error from the instrument...
                        // Read in the Cmd1 ID
                        packet = InstIO.Receive(1);
                        if (packet == null || packet.Length < 1)
                            throw new Exception(Resources.Error_NoCommandAck);

                        // The byte after '?' is treated as the error code and is not compared with
                        // cmd1.
                        InstError = (ErrorID)packet[0];
                        Trace.WriteLine(string.Format("GCBase: Error code received - (0x{0:X}) '{0}'", InstError));
                        retval = ReceiveStatus.InstError;
                        break;

                    case MessageHeader.Command: // Got a command with data...
                        // Read in the number of bytes remaining in the packet length
                        packet = InstIO.Receive(2);
                        if (packet == null || packet.Length < 2)
                            throw new Exception(Resources.Error_NoPacketLength);

                        // The length counts cmd1, cmd2 and the payload but not the checksum, as
                        // Send writes it. For example, 00 0A means 2 command bytes plus 8 data
                        // bytes.
                        int packetLength = BigEndianBitConverter.ToInt16(packet, 0);

                        // Read in the entire command packet
                        packet = InstIO.Receive(packetLength);
                        // A body of fewer than two bytes cannot hold cmd1 and cmd2.
                        if (packet == null || packet.Length < 2)
                            throw new Exception(Resources.Error_NoCommandBytes);

                        if (packet.Length < packetLength)
                            throw new Exception(Resources.Error_InsufficientPacketData);

                        // Verify the checksum
                        byte[] checksumBytes = InstIO.Receive(2);
                        if (checksumBytes == null || checksumBytes.Length < 2)
                            throw new Exception(Resources.Error_NoChecksum);

                        ushort checksum = BigEndianBitConverter.ToUInt16(checksumBytes, 0);

                        // The command bytes are checked before the checksum, so a corrupt packet
                        // whose command bytes also differ reports CommandMismatch.
                        if (packet[0] != (byte)cmd1 || packet[1] != cmd2)
                        {
                            retval = ReceiveStatus.CommandMismatch;
                        }
                        else if (checksum != CalcChecksum(packet, 0, packetLength))
                        {
                            retval = ReceiveStatus.ChecksumFail;
                        }
                        else
                        {
                            // The payload excludes the two command bytes, so a packetLength of 2
                            // yields an empty, non-null array.
                            data = new byte[packetLength - 2];
                            Array.Copy(packet, 2, data, 0, packetLength - 2);
                            retval = ReceiveStatus.Data;
                        }
                        break;

                    default:
                        throw new Exception(Resources.Error_UnknownHeader);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from InstIO, closes the connection and raises
                // Disconnected before IOError is returned to Execute.
                Trace.WriteLine("GCBase: Serious error encountered receiving data, closing connection - " + ex.Message);
                Disconnect();
                retval = ReceiveStatus.IOError;
            }
            return retval;
        }

        /// <summary>
        /// Returns the plain sum of the bytes, kept to the low 16 bits. Bytes FF FF 03 sum to
        /// 0x0201. Three hundred bytes of 0xFF sum to 76500, which wraps to 76500 - 65536 = 10964
        /// (0x2AD4).
        /// </summary>
        private ushort CalcChecksum(byte[] buffer, int start, int length)
        {
            uint checksum = 0;
            for (int i = start; i < start + length; i++)
            {
                checksum += buffer[i];
            }
            return (ushort)(checksum & 0xFFFF);
        }

        #endregion
        #region IDisposable Implementations

        /// <summary>
        /// Runs only once. With disposing true it disconnects first, raising Disconnected if
        /// connected. Once the object is disposed, Connect throws ObjectDisposedException and every
        /// command returns false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed) 
                return;

            // Dispose of managed resources only if called from Dispose()
            if (disposing)
            {
                Disconnect();
            }

            IsDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running Dispose(false) after an explicit Dispose.
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
