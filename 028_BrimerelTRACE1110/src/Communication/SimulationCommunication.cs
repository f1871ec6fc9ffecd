/*
 * Simulates the instrument link entirely in memory: raw command bytes are classified by protocol
 * and answered with locally built replies, and nothing is sent to hardware. The GC state reported
 * to status queries is worked out from three timestamps: the run start (set by the IC start
 * command or by a synchro start), the run length (set through PrepareDemoRun) and the last
 * command-cache change (set through the cache's OnCommandSet event). ADC data packets are read
 * from the demo file per board, and only while acquisition is on and the next packet is due. A
 * static lock serialises the send, command and state queries, but the acquisition start/stop
 * methods and GetLastReply do not take it. PrepareDemoRun should be called before a run starts;
 * otherwise the run length stays 0 ms and the Running state never lasts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brimerel.TRACE1110.Utils;

namespace Brimerel.TRACE1110.Communication
{
    /// <summary>
    /// Mock implementation for the communication with the instrument allowing simulation.
    /// </summary>
    [Localizable(false)]
    internal class SimulationCommunication : ICommunicationLayer
    {
        #region Member data

        /// <summary>
        /// Used both as the retry limit in SendCommand and as a window in seconds, for the Waiting
        /// state and in the synchro-start delay.
        /// </summary>
        private const int WAITING = 5;
        /// <summary>
        /// PREREADY + INJECT gives a 20 second window: the state is PreReady for that long after a
        /// run ends or a command is set, once the Waiting window has passed.
        /// </summary>
        private const int PREREADY = 10;
        private const int INJECT = 10;

        /// <summary>
        /// Static, so every instance of this class shares the same lock.
        /// </summary>
        private static readonly object s_MyLock = new object();

        /// <summary>
        /// Holds the acquisition start time for each key, and DateTime.MaxValue means acquisition
        /// is off. Keys come from channel numbers (StartAcquisition, synchro handlers) and from
        /// adjusted board numbers (HandleGetAdcData).
        /// </summary>
        private readonly Dictionary<int, DateTime> m_TimesAcqOn = new Dictionary<int, DateTime>();

        private readonly TRACE1110Driver m_Driver;
        private readonly Protocol m_Protocol;
        private bool m_IsOpen;

        private readonly CommandCache m_CommandCache;

        /// <summary>
        /// MinValue keeps the elapsed time since the last command set far outside the Waiting and
        /// PreReady windows until the first set happens.
        /// </summary>
        private DateTime m_TimeCommmandSet = DateTime.MinValue;
        /// <summary>
        /// MaxValue means no run is scheduled; GcState maps this to an end time of MinValue, so the
        /// state cannot be Running.
        /// </summary>
        private DateTime m_TimeStartRun = DateTime.MaxValue;

        /// <summary>
        /// Demo File providing the demo data.
        /// </summary>
        private DemoFile m_DemoFile;

        /// <summary>
        /// How long the simlulated program takes to finish from ready to ready.
        /// </summary>
        private int m_PgmRunTimeInMs;

        /// <summary>
        /// Last command's reply
        /// </summary>
        private byte[] m_LastReply;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulationCommunication"/> class.
        /// </summary>
        internal SimulationCommunication(TRACE1110Driver driver, Protocol protocol, CommandCache commandCache) :
            base()
        {
            m_Driver = driver;
            m_Protocol = protocol;
            m_CommandCache = commandCache;
            // Each value set in the cache restarts the Waiting/PreReady windows in GcState.
            m_CommandCache.OnCommandSet += m_CommandCache_OnCommandSet;

            m_DemoFile = new DemoFile(driver.DemoFilePath);
            // The demo acquisition is also reinitialised on each acquisition start, synchro start
            // and GC start.
            m_DemoFile.InitDemoAcquisition();

            m_DemoFile.AddFileDetailsToAuditTrail(m_Driver.DDK);
        }

        private void m_CommandCache_OnCommandSet()
        {
            // Local time, the same clock used by every other time comparison here.
            m_TimeCommmandSet = DateTime.Now;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Opens the connection to the hardware. 
        /// </summary>
        /// <returns>
        /// <c>true</c> if the connection could be opened, otherwise <c>false</c>.
        /// </returns>
        public bool Connect()
        {
            lock (s_MyLock)
            {
                m_IsOpen = true;
            }

            return true;
        }

        /// <summary>
        /// Closes the connection to the hardware.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the connection has been closed successfully, otherwise <c>false</c>.
        /// </returns>
        public bool Disconnect()
        {
            lock (s_MyLock)
            {
                m_IsOpen = false;
            }

            return true;
        }

        /// <summary>
        /// Sends the received bytes from the instrument.
        /// </summary>
        /// <param name="lineToSend">The line to send.</param>
        /// <param name="reply">The reply.</param>
        public void SendReceive(byte[] lineToSend, out byte[] reply)
        {
            lock (s_MyLock)
            {
                DoSendReceive(lineToSend, out reply);
            }
        }

        /// <summary>
        /// Gets the new value of a command's output property.
        /// </summary>
        /// <param name="cmdName">Name of the cmd.</param>
        /// <param name="outArgs">The out args.</param>
        /// <param name="valueName">The name of the value.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool GetOutputValue(string cmdName, Dictionary<string, double> outArgs,
                                   string valueName, out double value)
        {
            lock (s_MyLock)
            {
                // Stays NaN when there is no protocol or the protocol lookup fails to set it.
                value = double.NaN;

                if (m_Protocol != null)
                {
                    return m_Protocol.GetOutputValue(cmdName, outArgs, valueName, out value);
                }

                return false;
            }
        }

        /// <summary>
        /// Determines whether the connection to the instrument has been established.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the connection has been established, otherwise <c>false</c>.
        /// </returns>
        public bool IsOpen()
        {
            lock (s_MyLock)
            {
                return m_IsOpen;
            }
        }

        /// <summary>
        /// Sends a command to the instrument via the protocol class.
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        /// <param name="inputParameter">The input parameter.</param>
        /// <param name="outArgs">The output arguments.</param>
        /// <returns>
        /// <c>true</c> if the execution could be performed, otherwise <c>false</c>.
        /// </returns>
        public bool SendCommand(string commandName, Dictionary<string, double> inputParameter, out Dictionary<string, double> outArgs)
        {
            // Callers get null outArgs whenever the method returns false before any reply is
            // parsed.
            outArgs = null;
            lock (s_MyLock)
            {
                //Check if protocol has been initialized
                if (m_Protocol == null)
                {
                    return false;
                }

                var command = m_Protocol.BuildCommand(commandName, inputParameter);
                if (command == null)
                {
                    return false;
                }

                // Up to WAITING (5) send/parse attempts are made; outArgs holds the result of the
                // last parse, whether it succeeded or not.
                var attempt = 0;
                bool success;
                var reply = new byte[0];

                do
                {
                    DoSendReceive(command.RawCommand, out reply);
                    success = m_Protocol.ParseCommandResponse(command, reply, out outArgs);
                    if (!success)
                    {
                        attempt++;
                    }
                }
                while (success == false && attempt < WAITING);

                if (success)
                {
                    // A failed command leaves the previous successful reply in place.
                    m_LastReply = reply;
                }

                return success;
            }
        }

        /// <summary>
        /// Returns the raw bytes of the last reply
        /// </summary>
        /// <returns>received raw data</returns>
        public byte[] GetLastReply()
        {
            // Not locked; returns the stored array itself.
            return m_LastReply;
        }

        /// <summary>
        /// Sends the command and gets the value of one of its output properties.
        /// </summary>
        /// <returns></returns>
        public bool GetParameterValue(string command, string propertyName,
                                      Dictionary<string, double> inputParameter, out double value)
        {
            value = double.NaN;

            Dictionary<string, double> outArgs;
            // SendCommand and GetOutputValue each take the lock separately, so other calls can run
            // between the two.
            if (SendCommand(command, inputParameter, out outArgs))
            {
                return GetOutputValue(command, outArgs, propertyName, out value);
            }

            return false;
        }


        /// <summary>
        /// Stops the acquisition.
        /// </summary>
        /// <returns></returns>
        public bool StopAcquisition(int channel)
        {
            // MaxValue is the "off" marker that HandleGetAdcData tests for.
            m_TimesAcqOn[channel] = DateTime.MaxValue;

            return true;
        }

        /// <summary>
        /// Starts the acquisition.
        /// </summary>
        /// <returns></returns>
        public bool StartAcquisition(int channel)
        {
            // Restarting the demo acquisition means data is served from the start of the demo
            // file, timed from now.
            m_DemoFile.InitDemoAcquisition();
            m_TimesAcqOn[channel] = DateTime.Now;

            return true;
        }

        /// <summary>
        /// Prepares the demo run.
        /// </summary>
        /// <param name="runtimePgmInMin">The runtime PGM in MIN.</param>
        public void PrepareDemoRun(double runtimePgmInMin)
        {
            // Rounded up to whole milliseconds; for example, 1.5 min gives 1.5 * 60 * 1000 = 90000
            // ms.
            m_PgmRunTimeInMs = (int)Math.Ceiling(runtimePgmInMin * 60.0 * 1000);
        }

        /// <summary>
        /// Returns the acquisition rate for a specific channel.
        /// </summary>
        public short GetAcqRate(byte channel)
        {
            return m_DemoFile.GetAcqRate(channel);
        }

        /// <summary>
        /// Resets the synchro start flag.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        public bool ResetSynchroStart(int channel)
        {
            HandleResetSynchroStart((byte)channel);
            return true;
        }

        #endregion Public methods

        #region Private

        /// <summary>
        /// Elapsed time since the run start, but only inside the run window; before the start,
        /// after the end, or with no run, it is zero. Example: a run started 30 s ago with a run
        /// length of 60000 ms gives 30 s.
        /// </summary>
        private TimeSpan CurrentRetentionTime
        {
            get
            {
                var currentRetentionTime = TimeSpan.FromSeconds(0);

                if (DateTime.Now > m_TimeStartRun &&
                    DateTime.Now < m_TimeStartRun + TimeSpan.FromMilliseconds(m_PgmRunTimeInMs))
                {
                    currentRetentionTime = DateTime.Now - m_TimeStartRun;
                }

                return currentRetentionTime;
            }
        }

        private Protocol.FirmwareGCState GcState
        {
            get
            {
                // With no run scheduled, the end time becomes MinValue, so the Running test fails
                // and the time since the end is too large for either window.
                var timeEndRun = m_TimeStartRun == DateTime.MaxValue ?
                    DateTime.MinValue : m_TimeStartRun + TimeSpan.FromMilliseconds(m_PgmRunTimeInMs);
                var timeNow = DateTime.Now;

                // Checked in priority order. Example: with a run started at T and a run length of
                // 60 s, the state is Running from T to T+60, Waiting up to T+65, PreReady up to
                // T+80, then Ready. A command set at S also gives Waiting until S+5 and PreReady
                // until S+20. The lower bounds are strict, so a zero difference does not count.
                if (timeNow >= m_TimeStartRun && timeNow <= timeEndRun)
                {
                    return Protocol.FirmwareGCState.Running; 
                }
                else if ((timeNow - timeEndRun > TimeSpan.Zero && timeNow - timeEndRun <= TimeSpan.FromSeconds(WAITING)) ||
                    (timeNow - m_TimeCommmandSet > TimeSpan.Zero && timeNow - m_TimeCommmandSet <= TimeSpan.FromSeconds(WAITING)))
                {
                    return Protocol.FirmwareGCState.Waiting;
                }
                else if ((timeNow - timeEndRun > TimeSpan.Zero && timeNow - timeEndRun <= TimeSpan.FromSeconds(PREREADY + INJECT)) || 
                    (timeNow - m_TimeCommmandSet > TimeSpan.Zero && timeNow - m_TimeCommmandSet <= TimeSpan.FromSeconds(PREREADY + INJECT)))
                {
                    return Protocol.FirmwareGCState.PreReady;
                }
                else
                {
                    return Protocol.FirmwareGCState.Ready;
                }
            }
        }

        /// <summary>
        /// Simulates the instrument's reply to the line to send.
        /// </summary>
        /// <param name="lineToSend">The line to send.</param>
        /// <param name="reply">The reply.</param>
        private void DoSendReceive(byte[] lineToSend, out byte[] reply)
        {
            var protocolType = Protocol.CommandProtocol(lineToSend);
            // Replies to unknown protocols are a single zero byte.
            reply = new byte[1];
            if (protocolType != Protocol.ProtocolType.UnknownProtocol)
            {
                // The error reply is the default; it is replaced below only when the command
                // passes validation.
                switch (protocolType)
                {
                    case Protocol.ProtocolType.ICProtocol:
                        m_Protocol.NewICErrorReply(out reply);
                        break;
                    case Protocol.ProtocolType.DDAProtocol:
                        m_Protocol.NewDDAErrorReply(out reply);
                        break;
                }

                // Invalid commands are neither logged nor handled, so the caller gets the error
                // reply.
                if (m_Protocol.IsCommandValid(lineToSend))
                {
                    m_Driver.DumpWithTime("<S>" + Protocol.ByteToHex(lineToSend));

                    switch (protocolType)
                    {
                        case Protocol.ProtocolType.ICProtocol:
                            // Byte 1 holds the command code and byte 2 holds its argument
                            // (detector or channel).
                            switch (lineToSend[1])
                            {
                                case (byte)Protocol.FirmwareCommandCodeIC.IC_GETGCSTATUS:
                                    HandleGCStatus(out reply);
                                    break;
                                case (byte)Protocol.FirmwareCommandCodeIC.IC_INITDETRCIG:
                                    HandleFIDIgnition(lineToSend[2]);
                                    m_Protocol.NewICSuccessReply(out reply);
                                    break;
                                case (byte)Protocol.FirmwareCommandCodeIC.IC_SETINITIALEV:
                                    HandleGCStart();
                                    m_Protocol.NewICSuccessReply(out reply);
                                    break;
                                default:
                                    // Every other IC command is answered from the command cache,
                                    // which is given the current retention time.
                                    m_CommandCache.ProcessSendReceive(lineToSend, out reply, CurrentRetentionTime);
                                    break;
                            }
                            break;

                        case Protocol.ProtocolType.DDAProtocol:
                            // The success reply built here is kept for the other DDA commands;
                            // GETADCDATA replaces it.
                            m_Protocol.NewDDASuccessReply(lineToSend, out reply);

                            switch (lineToSend[1])
                            {
                                case (byte)Protocol.CommandIdDDA.STARTDATAACQUI:
                                    // StartAcquisition does not lock on its own; here it runs
                                    // inside the caller's lock.
                                    StartAcquisition(ChannelFrom32(lineToSend[2]));
                                    break;
                                case (byte)Protocol.CommandIdDDA.GETADCDATA:
                                    HandleGetAdcData(lineToSend, out reply);
                                    break;
                                case (byte)Protocol.CommandIdDDA.SETUPSYNCHROSTART:
                                    HandleSetSynchroStart(ChannelFrom32(lineToSend[2]));
                                    break;
                                case (byte)Protocol.CommandIdDDA.RESETSYNCHROSTART:
                                    HandleResetSynchroStart(ChannelFrom32(lineToSend[2]));
                                    break;
                            }
                            break;
                    }

                    m_Driver.DumpWithTime("<R>" + Protocol.ByteToHex(reply));
                }
            }
        }

        /// <summary>
        /// Maps a channel byte to channel 1 or 2 and returns 0 for anything else. Example: 51 or
        /// '=' gives 1, 52 or '&gt;' gives 2, 'A' gives 0.
        /// </summary>
        private byte ChannelFrom32(byte note32)
        {
            switch (note32)
            {
                case 32 + 19: // '3'
                case (byte)'=':
                    return 1;

                case 32 + 20: // '4'
                case (byte)'>':
                    return 2;
            }
            return 0;
       }

        private void HandleResetSynchroStart(byte channel)
        {
            // Clears both the channel's acquisition and the scheduled run, so GcState stops
            // reporting Running because of this run.
            m_TimesAcqOn[channel] = m_TimeStartRun = DateTime.MaxValue;
        }

        private void HandleSetSynchroStart(byte channel)
        {
            m_DemoFile.InitDemoAcquisition();
            // The run and the acquisition are scheduled 10 + 10 + 5 = 25 s ahead. Until then the
            // elapsed acquisition time for that key is negative.
            m_TimesAcqOn[channel] = m_TimeStartRun = DateTime.Now + TimeSpan.FromSeconds(PREREADY + INJECT + WAITING);
        }

        private void HandleGCStart()
        {
            m_DemoFile.InitDemoAcquisition();
            // An IC start begins the run at once, and its length is the value last set by
            // PrepareDemoRun.
            m_TimeStartRun = DateTime.Now;
        }

        /// <summary>
        /// Handles the GC status.
        /// </summary>
        /// <param name="reply">The reply.</param>
        private void HandleGCStatus(out byte[] reply)
        {
            m_Protocol.NewICSuccessReply(out reply);
            // The state byte goes at index 2, and the checksum at index 10 is recomputed because
            // the payload changed.
            reply[2] = (byte)GcState;
            reply[10] = m_Protocol.CalcICChecksum(reply);
        }

        private void HandleFIDIgnition(byte detectorNo)
        {
          // Records in the cache that the flame is lit for this detector, so later flame-status
          // queries answered from the cache reflect the ignition.
          byte fidFlameCode = m_Protocol.GetCommand("GETDETFIDFLAME").CommandCode;
          m_CommandCache.UpdateValue(fidFlameCode, 1, 0, detectorNo);
        }

        /// <summary>
        /// Handles the get adc data.
        /// </summary>
        /// <param name="linetoSend">The linetoSend.</param>
        /// <param name="reply">The reply.</param>
        private void HandleGetAdcData(byte[] linetoSend, out byte[] reply)
        {
            // Board numbers from 30 upward are shifted down; for example, 31 becomes board 1.
            byte board = linetoSend[2];
            if (board >= 30)
            {
                board -= 30;
            }

            // A board with no entry counts as off, with an elapsed time of TimeSpan.MinValue.
            var acOn = m_TimesAcqOn.ContainsKey(board) ? m_TimesAcqOn[board] < DateTime.MaxValue : false;
            var timeAcqOn = m_TimesAcqOn.ContainsKey(board) ? DateTime.Now - m_TimesAcqOn[board] : TimeSpan.MinValue;
            // The demo file numbers channels from 1, so board 0 reads demo channel 1.
            var nextPacketDue = m_DemoFile.NextPacketDue((byte)(board + 1));
            if (acOn && (nextPacketDue <= timeAcqOn))
            {
                var rawData = m_DemoFile.ReadData((byte)(board + 1));

                // The layout is a 10-byte header, then the data, then the checksum and ETX.
                // Example: 6 data bytes give an 18-byte reply with data at 10–15, the checksum at
                // 16 and ETX at 17.
                reply = new byte[12 + rawData.Length];
                Array.Copy(rawData, 0, reply, 10, rawData.Length);
                reply[0] = (byte)Protocol.DDA_STX;
                reply[1] = (byte)Protocol.CommandIdDDA.GETADCDATA;
                reply[2] = board;
                reply[7] = (byte)(Protocol.PayloadDelayDDA + Protocol.PayloadIntegrationDDA);

                // Count of 3-byte groups in the data; 6 bytes gives 2.
                reply[9] = (byte)(rawData.Length / 3);
                reply[reply.Length - 2] = m_Protocol.CalcDDAChecksum(reply);
                reply[reply.Length - 1] = (byte)Protocol.DDA_ETX;
                return;
            }
            else
            {
                reply = new byte[12];
                reply[0] = (byte)Protocol.DDA_STX;
                reply[1] = (byte)Protocol.CommandIdDDA.GETADCDATA;
                // With no packet, a status flag is merged into the board byte: warming when
                // acquisition is on but no packet is due yet, and calibration when acquisition is
                // off.
                reply[2] = (byte)(board | (acOn ? (byte)Protocol.ADCDATA.ADCWARMING :  (byte)Protocol.ADCDATA.ADCCALIBARTION));
                reply[reply.Length - 2] = m_Protocol.CalcDDAChecksum(reply);
                reply[reply.Length - 1] = (byte)Protocol.DDA_ETX;
            }
        }

        #endregion
    }
}
