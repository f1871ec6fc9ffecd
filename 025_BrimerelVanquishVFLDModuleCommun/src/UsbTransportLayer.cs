/*
 * Carries newline-terminated ASCII text lines between a formatter and a USB device reached through
 * MUsbTcpComm. Connect reads the Product, ModuleAddress and dump options, opens the device and
 * then starts a high-priority reader thread, while ForwardMessage writes each outgoing line on the
 * caller's thread. The reader thread polls the device, rebuilds lines at '\n' and hands each one
 * through ProcessFrame to Previous.MessageReceived. Write, connect and disconnect failures and
 * most read failures end in Cleanup, which stops the reader, closes the device and dump files and
 * passes the reason to Previous.OnDisconnect.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Concurrent;
using Brimerel.Vanquish.VFLD.ModuleCommunication.Properties;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
    /// <summary>
    /// Previous has to be linked before Connect, because ProcessFrame and Cleanup call it without a
    /// null check, and either can run as soon as the reader thread starts or a step fails.
    /// </summary>
    internal class UsbTransportLayer : BaseTransportLayer
    {
        /// <summary>
        /// Device handle, created anew by each Connect; the reader thread reads from it while
        /// callers write to it through ForwardMessage.
        /// </summary>
        private MUsbTcpComm m_comm;
        private UsbReader m_reader;
        private Thread m_readerThread;
        /// <summary>
        /// Size of rxFrame in the reader: a line that reaches this many bytes without a '\n' is
        /// discarded instead of letting the buffer grow.
        /// </summary>
        private const int MAX_FRAME_LENGTH = 16184; // #101278723 avoid endless growing read buffer in case of syncing problem

        /// <summary>
        /// Both are read from the ModuleAddress and Product options in Connect and feed the device
        /// id, the reader thread name and the error texts.
        /// </summary>
        private string m_address2;
        private string m_product;
        /// <summary>
        /// Dump writers for outgoing and incoming lines; null means dumping is off, and each dump
        /// helper checks for that before touching the writer.
        /// </summary>
        private StreamWriter m_fileSentMessages = null;
        internal StreamWriter m_fileReceivedMessages = null;
        /// <summary>
        /// Dump folder from the DumpDirectory option; it is reset to null on each Connect, so a
        /// value from an earlier connection never enables dumping.
        /// </summary>
        private String m_tracePath;

        /// <summary>
        /// Receive loop that runs on the thread started by Connect. The loop runs while m_keepgoing
        /// stays true. The flag is cleared by Stop, which is called from Disconnect, from Cleanup
        /// or from the loop's own error handling, and it is also cleared directly when the device
        /// is found closed.
        /// </summary>
        internal class UsbReader
        {
            private bool m_keepgoing;
            private UsbTransportLayer m_comm;

            public UsbReader(UsbTransportLayer comm)
            {
                m_comm = comm;
                m_keepgoing = true;
            }

            /// <summary>
            /// Only clears the flag and returns at once. The loop notices it after its current read
            /// pass, so a caller that must wait has to join the thread, as Disconnect does.
            /// </summary>
            public void Stop()
            {
                m_keepgoing = false;
            }

            /// <summary>
            /// Reads whatever the device has into readBuffer and appends the bytes to rxFrame. At
            /// each '\n' it turns the collected bytes into a string for ProcessFrame. Exceptions
            /// are sorted by type into paths that keep reading and paths that stop and run Cleanup.
            /// </summary>
            public void FrameReadThread()
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;
                string text;
                // Its full length is passed as the maximum for every Read call. It is only a
                // landing area: the bytes are copied out of it in the same pass.
                byte[] readBuffer = new byte[158720];
                EventManager eventManagerInstance = EventManager.GetInstance();

                // rxFrame and expandingBufferIndex persist across Read calls, so a line split over
                // several reads is rebuilt. For example, reads returning "AB" and then "C\n" give
                // the single line "ABC".
                byte[] rxFrame = new byte[MAX_FRAME_LENGTH];
                int expandingBufferIndex = 0;
                // Set after a 'more data' SEH error. The next line completed after that is dropped
                // instead of being passed to ProcessFrame, and then the flag clears.
                bool lastResponseNotFollowed = false;
                while (m_keepgoing)
                {
                    try
                    {
                        bool goon;
                        // The inner loop reads again at once as long as the last pass completed at
                        // least one line. A pass that completes no line falls out to the 10 ms
                        // sleep below.
                        do
                        {
                            goon = false;
                            UInt32 bytesRead = 0;

                            try
                            {
                                // A bytesRead of zero is treated as no data, which leads to the
                                // open-state check and the wait below.
                                m_comm.Comm.Read(readBuffer, (uint) readBuffer.GetLength(0), ref bytesRead);
                            }
                            catch (Exception e)
                            {
                                // Logs the failed read to the received dump and rethrows, so the
                                // outer handlers below choose between continuing and cleaning up.
                                m_comm.WriteDumpLineReceived("Exception in m_comm.Comm.Read: " +
                                                             bytesRead.ToString() + " max length: " + 158720.ToString());
                                throw e;
                            }
                            if (bytesRead == 0)
                            {
                                // A closed device ends the outer loop after this pass; the wait
                                // below still runs once.
                                if (!m_comm.Comm.IsOpen())
                                {
                                    m_keepgoing = false;
                                }

                                if (!m_comm.Comm.WaitForIO(10))
                                {
                                    try
                                    {
                                        // warn in 15 seconds if no response is available
                                        m_comm.Comm.WarnNoResponse(15000); 
                                    }
                                    catch (SEHException e)
                                    {
                                        // An SEHException from the warning call is only reported,
                                        // and reading carries on.
                                        text = CommunicationHelper.FormatString(Resources.Exception_occurred,
                                            e.Message, e.StackTrace);

                                        eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                            "ErrorReadingMessage",
                                            AuditMessageLevel.Service, text));
                                    }
                                }
                            }
                            // store data in expanding buffer
                            for (UInt32 x = 0; x < bytesRead; x++)
                            {
                                // Copies one byte at a time out of readBuffer. An exception here
                                // is written to the received dump and rethrown.
                                byte tmpByte = 0;
                                try
                                {
                                    tmpByte = readBuffer[x];
                                }
                                catch (Exception e)
                                {
                                    m_comm.WriteDumpLineReceived("KannNichSein ");
                                    throw e;
                                }
                                // rxFrame is full and still has no '\n'. The partial line is
                                // reported to the dump and as an audit event, and the index is
                                // reset. The break skips the rest of this read. For example, after
                                // 16184 bytes without '\n', the next byte lands here and is itself
                                // dropped.
                                if (expandingBufferIndex >= MAX_FRAME_LENGTH)
                                {
                                    // #101278723 avoid endless growing read buffer in case of syncing problem
                                    text = "Spurious package, frame length exceeded. Index: " + expandingBufferIndex.ToString()
                                        + " Len:" + MAX_FRAME_LENGTH.ToString();
                                    m_comm.WriteDumpLineReceived(text);
                                    eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                        "ErrorReadingMessage",
                                        AuditMessageLevel.Service, text));

                                    expandingBufferIndex = 0;
                                    break;
                                }
                                rxFrame[expandingBufferIndex] = tmpByte;
                                expandingBufferIndex++;


                                // A '\n' completes a line. It has already been stored in rxFrame,
                                // so the terminator is part of the bytes decoded below.
                                if (tmpByte == '\n')
                                {
                                    // Decodes all of rxFrame, including stale bytes from earlier,
                                    // longer lines, then cuts at the first '\n'. That '\n' is the
                                    // terminator just stored, because the current line held no
                                    // earlier one. For example, after "HELLO\n", a new line "HI\n"
                                    // leaves "HI\nLO\n" in the buffer, and the cut yields "HI".
                                    // Bytes above 127 decode as '?'.
                                    string response = new System.Text.ASCIIEncoding().GetString(rxFrame);
                                    response = response.Remove(response.IndexOf('\n'));

                                    // Drops exactly one line after the 'more data' error, then
                                    // resumes normal processing.
                                    if (lastResponseNotFollowed)
                                    {
                                        lastResponseNotFollowed = false;
                                    }
                                    else
                                    {
                                        m_comm.ProcessFrame(response);
                                    }

                                    // Resetting the index starts the next line at rxFrame[0], and
                                    // goon makes the inner loop read again without sleeping.
                                    expandingBufferIndex = 0;
                                    goon = true;
                                }
                            }
                        } while (m_keepgoing & goon);

                        // Pause between polling rounds when the last pass completed no line or the
                        // device was found closed.
                        Thread.Sleep(10);
                    }
                    catch (NotSupportedException ex)
                    {
                        // no usb device attached
                        try
                        {
                            // Treated as no device attached: the loop is stopped first, the cause
                            // is dumped, and Cleanup(ReadFailure) closes the device and reports
                            // upward. A NotSupportedException rethrown by ProcessFrame also lands
                            // here.
                            Stop();
                            m_comm.WriteDumpLineReceived(
                                string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   NotSupportedException: {1} {2}",
                                    DateTime.Now, ex.Message, ex.StackTrace));
                            m_comm.Cleanup(DisconnectReasonType.ReadFailure);
                        }
                        catch (Exception ex2)
                        {
                            // A failure while cleaning up is only reported; the loop has already
                            // been stopped.
                            text = CommunicationHelper.FormatString(Resources.Exception_occurred, ex2.Message,
                                ex2.StackTrace);
                            eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                "ErrorReadingMessage",
                                AuditMessageLevel.Service, text));
                        }
                    }
                    catch (SEHException ex)
                    {
                        // Device has been detached

                        try
                        {
                            // The SEH error is dumped first, then handled by the error code of its
                            // inner ExternalException.
                            m_comm.WriteDumpLineReceived(
                                string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   SEHException: {1} {2}", DateTime.Now,
                                    ex.Message, ex.StackTrace));

                            // 0x000000EA == 234 == more data
                            ExternalException externalException = ex.InnerException as ExternalException;
                            // This code is treated as recoverable. A warning and a service event
                            // are raised, no Cleanup runs, the loop keeps going, and the next
                            // completed line is dropped.
                            if (externalException != null && externalException.ErrorCode == 234)
                            {
                                // Raise a warning about the overrun of the read buffers
                                eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "",
                                        AuditMessageLevel.Warning, ex.Message));

                                text = CommunicationHelper.FormatString(Resources.Exception_occurred, ex.Message,
                                    ex.StackTrace);
                                eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                    "ErrorReadingMessage",
                                    AuditMessageLevel.Service, text));

                                // try to continue by ignoring the exception
                                lastResponseNotFollowed = true;
                            }
                            else
                            {
                                // Any other SEH error is taken as a detached device. Abort and
                                // service events are raised, the loop is stopped, and
                                // Cleanup(ReadFailure) notifies the layers above.
                                eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "",
                                    AuditMessageLevel.Abort, ex.Message));

                                text = CommunicationHelper.FormatString(Resources.SEHException_reader_thread,
                                    ex.Message, ex.StackTrace);
                                eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                    "ErrorReadingMessage",
                                    AuditMessageLevel.Service, text));

                                Stop();
                                m_comm.Cleanup(DisconnectReasonType.ReadFailure);
                            }
                        }
                        catch (Exception ex2)
                        {
                            // If this handling itself fails, the failure is raised as abort and
                            // service events. The loop is stopped only if Stop was reached before
                            // the failure.
                            eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "",
                                AuditMessageLevel.Abort, ex2.Message));

                            text = CommunicationHelper.FormatString(Resources.Exception_occurred, ex2.Message,
                                ex2.StackTrace);
                            eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                "ErrorHandlingException",
                                AuditMessageLevel.Service, text));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is reported, dumped and followed by
                        // Cleanup(ReadFailure). This branch does not call Stop itself, but Cleanup
                        // stops the transport's m_reader, which is this reader, so the loop still
                        // ends.
                        text = CommunicationHelper.FormatString(Resources.Exception_occurred, ex.Message,
                            ex.StackTrace);
                        eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                            "ErrorReadingMessage",
                            AuditMessageLevel.Service, text));

                        try
                        {
                            m_comm.WriteDumpLineReceived(
                                string.Format(
                                    "{0:yyyy/MM/dd - HH:mm:ss.fffffff}   Exception within exception handling: {1} {2}",
                                    DateTime.Now, ex.Message, ex.StackTrace));
                            m_comm.Cleanup(DisconnectReasonType.ReadFailure);
                        }
                        catch (Exception ex2)
                        {
                            // A failure of the dump write or of Cleanup above is only reported.
                            text = CommunicationHelper.FormatString(Resources.Exception_occurred, ex2.Message,
                                ex2.StackTrace);
                            eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                "ErrorHandlingException",
                                AuditMessageLevel.Service, text));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the nested reader the device handle for reading and for the open-state and wait
        /// checks.
        /// </summary>
        internal MUsbTcpComm Comm => m_comm;
        /// <summary>
        /// Separate locks for the sent and received dump writers, because dump lines and closes can
        /// come from the reader thread and from caller threads at the same time.
        /// </summary>
        private object m_syncSentMessages = new object();
        private object m_syncReceivedMessages = new object();

        /// <summary>
        /// Default constructor
        /// </summary>
        public UsbTransportLayer()
        {
        }

        /// <summary>
        /// Open the USB connection to the external device
        /// </summary>
        /// <returns>true on success</returns>
        public override bool Connect()
        {
            // Either returns true or throws. On any failure it reports the error, runs
            // Cleanup(ConnectFailure) and throws a new Exception with the formatted text, so false
            // is never returned.
            bool status = false;
            string text = "";
            m_tracePath = null;

            // A missing key keeps the value from an earlier Connect, and a value that is not a
            // string becomes null through the as cast.
            if (m_options.ContainsKey("Product"))
            {
                m_product = m_options["Product"] as string;
            }

            if (m_options.ContainsKey("ModuleAddress"))
            {
                m_address2 = m_options["ModuleAddress"] as string;
            }
            if (m_options.ContainsKey("DumpDirectory"))
            {
                m_tracePath = m_options["DumpDirectory"] as string;
            }

            try
            {
                // Dumping is on only when the Dump option prints as "True" and a dump folder is
                // given. A bool true or the string "True" qualifies; the string "true" does not.
                // Each Connect creates both files anew in that folder.
                if (m_options.ContainsKey("Dump") && m_options["Dump"]?.ToString() == "True" && !String.IsNullOrEmpty(m_tracePath))
                {
                    m_fileReceivedMessages = new StreamWriter(Path.Combine(m_tracePath, "ReceivedMessages.txt"));
                    m_fileSentMessages = new StreamWriter(Path.Combine(m_tracePath, "SentMessages.txt"));
                }
                else
                {
                    m_fileReceivedMessages = null;
                    m_fileSentMessages = null;
                }
            }
            catch (Exception e)
            {
                // A failure while opening the dump files is only reported as an error event, and
                // connecting goes on.
                text = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message, e.StackTrace);
                EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                    "DumpCommunication", AuditMessageLevel.Error, text));
            }

            try
            {
                MUsbTcpDeviceId deviceId = new MUsbTcpDeviceId();
                deviceId.SetProduct(m_product);
                deviceId.SetAddress2(m_address2);

                m_comm = new MUsbTcpComm();
                
                // Open
                m_reader = new UsbReader(this);
                m_readerThread = new Thread(m_reader.FrameReadThread);
                m_readerThread.Name = m_product + ".UsbTansportLayer.ReaderThread";

                m_comm.Open(deviceId);
                m_comm.SelectNormCfg();
               
                m_readerThread.Start();

                status = true;
                text = CommunicationHelper.FormatString(Resources.successfully_connected_to_external_device,
                    m_address2);

                EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage, "",
                    AuditMessageLevel.Expert, text));
            }
            catch (SEHException sehe)
            {
                // A failed connect is reported, cleaned up with ConnectFailure (which also
                // notifies Previous) and rethrown as a plain Exception carrying the formatted
                // text.
                text = CommunicationHelper.FormatString(Resources.failure_during_connecting_to_external_device,
                m_product, m_address2, sehe.Message);

                EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                    "ErrorOnConnect", AuditMessageLevel.Service,
                    text));

                Cleanup(DisconnectReasonType.ConnectFailure);

                throw new Exception(text);
            }
            catch (Exception e)
            {
                text = CommunicationHelper.FormatString(Resources.failure_during_connecting_to_external_device,
                    m_product, m_address2, e.Message);

                EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                    "ErrorOnConnect", AuditMessageLevel.Service,
                    text));

                Cleanup(DisconnectReasonType.ConnectFailure);

                throw new Exception(text);
            }

            return status;
        }

        /// <summary>
        /// Disconnect the USB connection to the external device
        /// </summary>
        public override bool Disconnect()
        {
            // Stops the reader, waits for its thread and closes both dump files. Errors are
            // traced, passed to Cleanup(DisconnectFailure) and rethrown as a new Exception with
            // the formatted text.
            bool status = false;

            try
            {
                Trace.WriteLine("stopping reader thread");
                m_reader.Stop();

                // Joining is skipped when Disconnect runs on the reader thread itself, because
                // that thread cannot end while it waits on its own Join.
                if (object.ReferenceEquals(Thread.CurrentThread, m_readerThread) == false && m_readerThread != null)
                {
                    // Waits up to 10 s for the loop to notice the cleared flag. If the thread has
                    // not ended, it is aborted and given another 10 s, and the outcome is only
                    // traced.
                    if (false == m_readerThread.Join(10 * 1000))
                    {
                        Trace.WriteLine("killing reader thread");
                        m_readerThread.Abort();
                        if (false == m_readerThread.Join(10 * 1000))
                        {
                            Trace.WriteLine("reader thread didn't stop");
                        }
                        else
                        {
                            Trace.WriteLine("reader thread stopped after killing");
                        }
                    }
                    else
                    {
                        Trace.WriteLine("reader thread stopped");
                    }
                }

                // The close helpers set each writer to null, so the later Cleanup finds nothing
                // left to close.
                CloseDumpFileReceived();
                CloseDumpFileSent();
                status = true;
            }
            catch (SEHException e)
            {
                Trace.WriteLine("Exception during disconnect" + e.StackTrace);
                string text = CommunicationHelper.FormatString(Resources.failure_during_disconnecting_from_external_device, m_address2, e.Message);
                Cleanup(DisconnectReasonType.DisconnectFailure);
                throw new Exception(text);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception during disconnect" + e.StackTrace);
                string text = CommunicationHelper.FormatString(Resources.failure_during_disconnecting_from_external_device, m_address2, e.Message);
                Cleanup(DisconnectReasonType.DisconnectFailure);
                throw new Exception(text);
            }
            finally
            {
                // Runs on every path, including after a catch block has already called Cleanup, so
                // the device is closed and Previous is told the reason.
                Cleanup(DisconnectReasonType.Request);
            }

            return status;
        }

        /// <summary>
        /// False until Connect has created the device handle; after that it reports the handle's
        /// own open state.
        /// </summary>
        public override bool IsConnected()
        {
            bool status = false;
            if (m_comm != null)
            {
                status = m_comm.IsOpen();
            }
            return status;
        }

        /// <summary>
        /// Called by the formatter.
        /// </summary>
        /// <param name="text">The message</param>
        /// <param name="header">Optional header data</param>
        /// <returns>
        /// <see cref="TransactionStatus.Forwarded"/> if the message could be sent,
        /// <see cref="TransactionStatus.Disconnected"/> if the transport layer is disconnected,
        /// <see cref="TransactionStatus.Aborted"/> if an error occurred.
        /// </returns>
        public override TransactionStatus ForwardMessage(string text, Dictionary<string, string> header)
        {
            // Sends one line synchronously on the caller's thread. A short write only raises an
            // error event and still returns Forwarded. Any exception closes the transport through
            // Cleanup(WriteFailure) and returns Disconnected; Aborted is never returned here.
            try
            {
                Trace.WriteLine("(" + DateTime.Now.Ticks.ToString() + ") " + "Send: " + text);
                // The '\n' terminator is appended here, matching the reader, which splits incoming
                // data at '\n'. ASCIIEncoding turns characters outside ASCII into '?'.
                text += "\n";
                byte[] data = new ASCIIEncoding().GetBytes(text);
                UInt32 bytesWritten = 0;

                m_comm.Write(data, (UInt32)data.GetLength(0), ref bytesWritten);
                // Compares the reported count with the full encoded length. For example, sending
                // "PING" writes "PING\n" and expects 5 bytes.
                if (bytesWritten != data.GetLength(0))
                {
                    EventManager eventManagerInstance = EventManager.GetInstance();
                    string txt = Resources.eos_send_couldNotWriteAllBytes;
                    eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                        "ExceptionDuringSendMessage",
                        AuditMessageLevel.Error, txt));
                }

                // The dumped text already ends with the appended '\n', so each entry is followed
                // by an empty line in the file.
                if (m_fileSentMessages != null)
                {
                    WriteDumpLineSent(
                        string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   sent: {1}", DateTime.Now, text));
                }
            }
            catch (SEHException e)
            {
                Trace.WriteLine("Exception during ForwardMessage" + e.StackTrace);
                WriteDumpLineSent(
                    string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   Exception {1}", DateTime.Now, e.Message));

                // Any write exception closes the whole transport, including stopping the reader,
                // before Disconnected is returned.
                Cleanup(DisconnectReasonType.WriteFailure);

                return TransactionStatus.Disconnected;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception during PostMessage" + e.StackTrace);
                WriteDumpLineSent(
                    string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   Exception {1}", DateTime.Now, e.Message));

                Cleanup(DisconnectReasonType.WriteFailure);

                return TransactionStatus.Disconnected;
            }

            return TransactionStatus.Forwarded;
        }

        /// <summary>
        /// Teardown used by Connect, Disconnect, ForwardMessage and the reader's failure handlers.
        /// It clears the reader flag without joining the thread and closes the device. It then
        /// writes the reason as the last line of each dump file before closing it, because after
        /// closing, writes find a null writer and do nothing. Finally it reports to Previous.
        /// </summary>
        private void Cleanup(DisconnectReasonType reason)
        {
            m_reader.Stop();
            m_comm.Close();

            WriteDumpLineReceived(
                string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   Disconnect reason: {1}", DateTime.Now, reason));
            CloseDumpFileReceived();
            m_fileReceivedMessages = null;

            WriteDumpLineSent(
                string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   Disconnect reason: {1}", DateTime.Now, reason));
            CloseDumpFileSent();
            m_fileSentMessages = null;

            // Called last, after the device and files are closed. The base formatter passes the
            // reason on to its own Previous.
            Previous.OnDisconnect(reason);
        }

        /// <summary>
        /// Runs on the reader thread for each completed line. It dumps the line when dumping is on
        /// and passes it to the formatter with a null header.
        /// </summary>
        private void ProcessFrame(string response)
        {
            try
            {
                if (m_fileReceivedMessages != null)
                {
                    WriteDumpLineReceived(string.Format("{0:yyyy/MM/dd - HH:mm:ss.fffffff}   response: {1}",
                        DateTime.Now, response));
                }

                Previous.MessageReceived(response, null);
            }
            catch (NotSupportedException)
            {
                // need to throw to escape reading thread
                throw;
            }
            catch (SEHException e)
            {
                // Other exceptions from the formatter are reported as service events and
                // swallowed, so a failing handler does not stop the reader.
                EventManager eventManagerInstance = EventManager.GetInstance();

                string txt = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message, e.StackTrace);
                eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                    "ExceptionDuringReceivingMessage",
                    AuditMessageLevel.Service, txt));
            }
            catch (Exception e)
            {
                EventManager eventManagerInstance = EventManager.GetInstance();

                string txt = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message, e.StackTrace);
                eventManagerInstance.RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                    "ExceptionDuringReceivingMessage",
                    AuditMessageLevel.Service, txt));
            }
        }

        /// <summary>
        /// Writes one line under the received-dump lock. A null writer or a null line is ignored,
        /// and a write error is reported but leaves the writer in place for later lines.
        /// </summary>
        private void WriteDumpLineReceived(string line)
        {
            lock (m_syncReceivedMessages)
            {
                if (m_fileReceivedMessages != null)
                {
                    if (line != null)
                    {
                        try
                        {
                            m_fileReceivedMessages.WriteLine(line);
                            return;
                        }
                        catch (Exception e)
                        {
                            string text = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message,
                                e.StackTrace);
                            EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                "DumpCommunication", AuditMessageLevel.Error, text));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes under the same lock so no write can interleave. The field is set to null even
        /// when Close throws, which turns later writes into no-ops.
        /// </summary>
        private void CloseDumpFileReceived()
        {
            lock (m_syncReceivedMessages)
            {
                if (m_fileReceivedMessages != null)
                {
                    try
                    {
                        m_fileReceivedMessages.Close();
                    }
                    catch (Exception e)
                    {
                        string text = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message,
                            e.StackTrace);
                        EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                            "DumpCommunication", AuditMessageLevel.Error, text));
                    }

                    m_fileReceivedMessages = null;
                }
            }
        }

        /// <summary>
        /// Same pattern as WriteDumpLineReceived, for the sent-dump writer and its own lock.
        /// </summary>
        private void WriteDumpLineSent(string line)
        {
            lock (m_syncSentMessages)
            {
                if (m_fileSentMessages != null)
                {
                    if (line != null)
                    {
                        try
                        {
                            m_fileSentMessages.WriteLine(line);
                            return;
                        }
                        catch (Exception e)
                        {
                            string text = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message,
                                e.StackTrace);
                            EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                                "DumpCommunication", AuditMessageLevel.Error, text));
                        }
                    }
                }
            }
        }

        private void CloseDumpFileSent()
        {
            lock (m_syncSentMessages)
            {
                if (m_fileSentMessages != null)
                {
                    try
                    {
                        m_fileSentMessages.Close();
                    }
                    catch (Exception e)
                    {
                        string text = CommunicationHelper.FormatString(Resources.Exception_occurred, e.Message,
                            e.StackTrace);
                        EventManager.GetInstance().RaiseEvent(new CommunicationEvent(Communication.AuditMessage,
                            "DumpCommunication", AuditMessageLevel.Error, text));
                    }

                    m_fileSentMessages = null;
                }
            }
        }
    }
}
