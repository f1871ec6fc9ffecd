/*
 * Drives the driver's send queue on its own thread, asking it to process pending sends every 10 ms
 * until Stop is called. On a failure it audits the error, stops the loop and forces a disconnect.
 * If that reporting itself throws, both exceptions go to the Windows Application event log, and
 * any error there is swallowed.
 */
using System;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD
{
    internal class DemoFileWriter
    {
        private bool m_Keepgoing;
        private readonly VanquishVWD_Communication_Virtual m_Communication;

        public DemoFileWriter(VanquishVWD_Communication_Virtual comm)
        {
            m_Communication = comm;
            m_Keepgoing = true;
        }

        public void Stop()
        {
            m_Keepgoing = false;
        }

        public void FrameSendThread()
        {
            while (m_Keepgoing)
            {
                try
                {
                    m_Communication.Driver.TriggerProcessSendQueue();
                    System.Threading.Thread.Sleep(10);
                }
                catch (Exception ex)
                {
                    try
                    {
                        m_Communication.Driver.AuditMessage(AuditLevel.Error, ex.Message);
                        m_Communication.Driver.AuditMessage(AuditLevel.Debug, Properties.Resources.Exception_writer_thread + ex.StackTrace);
                        // If an audit call above throws first, Stop is never reached, so the loop
                        // keeps retrying.
                        Stop();
                        m_Communication.Driver.TriggerForceDisconnect();
                    }
                    catch (Exception ex2)
                    {
                        try
                        {
                            if (!System.Diagnostics.EventLog.SourceExists("CmDDKHost"))
                            {
                                System.Diagnostics.EventLog.CreateEventSource("CmDDKHost", "Application");
                            }
                            System.Diagnostics.EventLog.WriteEntry("CmDDKHost", ex2.Message + "(Send)" + ex2.StackTrace, System.Diagnostics.EventLogEntryType.Error);
                            System.Diagnostics.EventLog.WriteEntry("CmDDKHost", ex.Message, System.Diagnostics.EventLogEntryType.Error);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }
}
