/*
 * Replays a recorded demo file into the driver as if the responses came from the instrument, on a
 * polling thread that stops only through Stop or a fatal error. The stream starts with an Int64
 * time, and each frame is an Int32 length, then its payload, then the Int64 binary time of the
 * next frame. All reader and timing state lives in the shared comm object and is only touched
 * under its lock. When the stream ends, it rewinds and shifts later frame times by a loop offset
 * so replay repeats endlessly.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD
{
    internal class DemoFileReader
    {
        /// <summary>
        /// Cleared only by Stop; ends the outer polling loop after the current pass.
        /// </summary>
        private bool m_keepgoing;
        /// <summary>
        /// When false, the inner loop plays at most one due frame per 10 ms tick; the outer loop
        /// keeps running.
        /// </summary>
        private bool m_readingEnabled;
        private readonly VanquishVWD_Communication_Virtual m_comm;
        private readonly Driver m_driverFull;

        public DemoFileReader(VanquishVWD_Communication_Virtual comm, Driver driverFull)
        {
            m_comm = comm;
            m_keepgoing = true;
            m_readingEnabled = true;
            m_driverFull = driverFull;
        }

        public bool ReadingEnabled
        {
            set
            {
                m_readingEnabled = value;
            }
        }

        public void Stop()
        {
            m_keepgoing = false;
            m_readingEnabled = false;
        }

        public void FrameReadThread()
        {
            while (m_keepgoing)
            {
                try
                {
                    lock (m_comm)
                    {
                        if (m_comm.DemoReader != null && m_comm.DemoRead)
                        {
                            bool doneReading;
                            do
                            {
                                doneReading = false;
                                // A frame is due once wall time since read mode began passes its
                                // offset from the first frame. For example, a frame stamped 3 s
                                // after the first plays once 3 s have elapsed.
                                if ((DateTime.Now - m_comm.ReadModeStartTime) > (m_comm.DemoCurrentFrameTime - m_comm.DemoFirstFrameTime))
                                {
                                    int dataLength = m_comm.DemoReader.ReadInt32();
                                    // A negative length marks an ASCII string frame, a positive
                                    // one marks that many chars, and zero has no payload but still
                                    // advances the timing.
                                    if (dataLength < 0)
                                    {
                                        //ASCII
                                        string data = m_comm.DemoReader.ReadString();
                                        VanquishCommPackage rcPackage = new Brimerel.Vanquish.Utils.VanquishCommPackage(data);
                                        Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, @"virtual data:  response)	{0}", data));
                                        m_comm.Driver.OnSendResponse(rcPackage);
                                    }
                                    else if (dataLength != 0)
                                    {
                                        //Binary
                                        char[] binaryData = m_comm.DemoReader.ReadChars(dataLength);
                                        VanquishCommPackage rcPackage = new Brimerel.Vanquish.Utils.VanquishCommPackage();
                                        rcPackage.DataPackage = binaryData;
                                        // The loop offset goes along in milliseconds, so 62 s is
                                        // sent as 62000.
                                        m_driverFull.OnSendResponse(rcPackage, (int)m_comm.DemoLoopOffset.TotalMilliseconds);
                                    }

                                    TimeSpan lastSavedFrameTime = m_comm.DemoCurrentFrameTime - m_comm.DemoFirstFrameTime;
                                    //next frame
                                    try
                                    {
                                        // Reading the next time also checks that more frames
                                        // remain. Later passes add the loop offset so their times
                                        // keep increasing.
                                        m_comm.DemoCurrentFrameTime = DateTime.FromBinary(m_comm.DemoReader.ReadInt64()) + m_comm.DemoLoopOffset;
                                    }
                                    catch (EndOfStreamException)
                                    {
                                        // For example, if the last frame was 60 s after the first,
                                        // the offset becomes 62 s.
                                        m_comm.DemoLoopOffset = lastSavedFrameTime
                                                            + new TimeSpan(0, 0, 2); //we add 2 sec here so that odd and even timeframes don't overlap.
                                        m_comm.DemoReader.BaseStream.Seek(0, SeekOrigin.Begin);
                                        // Skips the leading Int64. The current frame time is left
                                        // unchanged, so the first frame of the new pass is already
                                        // due and plays at once.
                                        m_comm.DemoReader.ReadInt64();
                                    }
                                    doneReading = m_readingEnabled;
                                }
                            } while (doneReading); //we read data as long as the next frame hasn't changed time
                        }
                    }
                    Thread.Sleep(10);
                }
                catch (EndOfStreamException ex)
                {
                    // A truncated frame ends the demo data without stopping the thread.
                    m_comm.Driver.AuditMessage(AuditLevel.Warning, ex.Message);
                    m_comm.Driver.TriggerNoMoreData();
                    m_comm.CleanupDemoReader();
                }
                catch (Exception ex)
                {
                    m_comm.Driver.AuditMessage(AuditLevel.Error, ex.Message);
                    m_comm.Driver.AuditMessage(AuditLevel.Debug, Properties.Resources.Exception_reader_thread + ex.StackTrace);
                    Stop();
                    m_comm.Driver.TriggerForceDisconnect();
                }
            }
        }
    }
}
