using System;
using System.Collections.Generic;
using System.Threading;

namespace Mivotor.Pump4000Communication
{
    /// <summary>
    /// What every link to the pump shares: requests wait for the answer that repeats their name,
    /// messages starting with '~' and data packages go to the driver as they come, and the
    /// driver's send queue is worked off from the link's own thread.
    /// </summary>
    public abstract class Pump4000_CommLink : IPump4000_Communication
    {
        const int AnswerTimeoutMs = 5000;
        const int PendingTimeoutMs = 300000;

        readonly object m_lock = new object();
        readonly List<Pump4000ComPackage> m_outstanding = new List<Pump4000ComPackage>();
        readonly Queue<object> m_incoming = new Queue<object>();
        readonly AutoResetEvent m_wakeUp = new AutoResetEvent(false);
        IPump4000_DriverCallbacks m_driver;
        Thread m_worker;
        volatile bool m_running;

        protected Pump4000_CommLink()
        {
            ConnectedWithInstance = ConnectedWith.Nothing;
            EFirmwareDownloadStatus = EFirmwareDownloadStatus.Off;
        }

        public ConnectedWith ConnectedWithInstance { get; protected set; }
        public EFirmwareDownloadStatus EFirmwareDownloadStatus { get; protected set; }
        protected IPump4000_DriverCallbacks Driver { get { return m_driver; } }

        public void Attach(IPump4000_DriverCallbacks driver)
        {
            m_driver = driver;
        }

        public void Detach()
        {
            m_driver = null;
        }

        public void Connect()
        {
            ConnectedWithInstance = ConnectedWith.Nothing;
            m_running = true;
            m_worker = new Thread(Work) { IsBackground = true, Name = GetType().Name };
            m_worker.Start();
            try
            {
                Open();
            }
            catch
            {
                StopWorker();
                throw;
            }
        }

        public void Disconnect()
        {
            StopWorker();
            Close();
            lock (m_lock)
            {
                m_outstanding.Clear();
                m_incoming.Clear();
            }
            ConnectedWithInstance = ConnectedWith.Nothing;
        }

        public void Send(Pump4000ComPackage package)
        {
            if (package == null)
            {
                return;
            }
            lock (m_lock)
            {
                package.SentAt = DateTime.Now;
                m_outstanding.Add(package);
            }
            Dump("Send: '{0:s}'", package.SendString);
            try
            {
                Transmit(package.SendString);
            }
            catch (Exception ex)
            {
                lock (m_lock)
                {
                    m_outstanding.Remove(package);
                }
                Dump("Send failed: {0:s}", ex.Message);
                package.SetFailed(ECommunicationResults.PortError);
                Deliver(package);
            }
        }

        public abstract void PerformDownload(string firmwareFile);

        /// <summary>Opens the transport; the pump starts sending its status.</summary>
        protected abstract void Open();
        protected abstract void Close();
        /// <summary>Writes one request line to the pump.</summary>
        protected abstract void Transmit(string line);

        /// <summary>A text line from the pump.</summary>
        protected void LineReceived(string line)
        {
            lock (m_lock)
            {
                m_incoming.Enqueue(line);
            }
            m_wakeUp.Set();
        }

        /// <summary>A data package from the pump.</summary>
        protected void DataReceived(char[] data)
        {
            lock (m_lock)
            {
                m_incoming.Enqueue(data);
            }
            m_wakeUp.Set();
        }

        protected void Dump(string line, params object[] args)
        {
            IPump4000_DriverCallbacks driver = m_driver;
            if (driver != null)
            {
                driver.DumpWithTime(line, args);
            }
        }

        void StopWorker()
        {
            m_running = false;
            m_wakeUp.Set();
            Thread worker = m_worker;
            m_worker = null;
            if (worker != null && worker != Thread.CurrentThread)
            {
                worker.Join(2000);
            }
        }

        void Work()
        {
            while (m_running)
            {
                m_wakeUp.WaitOne(20);
                while (m_running)
                {
                    object item;
                    lock (m_lock)
                    {
                        if (m_incoming.Count == 0)
                        {
                            break;
                        }
                        item = m_incoming.Dequeue();
                    }
                    try
                    {
                        Dispatch(item);
                    }
                    catch (Exception ex)
                    {
                        Dump("Exception while handling '{0}': {1}", item, ex);
                    }
                }
                CheckTimeouts();
                IPump4000_DriverCallbacks driver = m_driver;
                if (m_running && driver != null)
                {
                    try
                    {
                        driver.TriggerProcessSendQueue();
                    }
                    catch (Exception ex)
                    {
                        Dump("Exception while sending: {0}", ex);
                    }
                }
            }
        }

        void Dispatch(object item)
        {
            char[] data = item as char[];
            if (data != null)
            {
                Deliver(Pump4000ComPackage.FromData(data));
                return;
            }
            string line = ((string)item).TrimEnd('\r', '\n');
            if (line.StartsWith("~"))
            {
                Dump("Status: '{0:s}'", line);
                if (line.StartsWith("~StatusEnd"))
                {
                    ConnectedWithInstance = line.EndsWith("=BootManager") ? ConnectedWith.BootManager : ConnectedWith.RunManager;
                }
                Deliver(Pump4000ComPackage.FromUnsolicited(line));
                return;
            }
            int eq = line.IndexOf('=');
            string id = eq >= 0 ? line.Substring(0, eq) : line;
            Pump4000ComPackage request;
            lock (m_lock)
            {
                request = m_outstanding.Find(p => p.ID == id);
            }
            if (request == null)
            {
                Dump("Answer without request: '{0:s}'", line);
                return;
            }
            request.SetResponse(line);
            if (request.Result != ECommunicationResults.Pending)
            {
                lock (m_lock)
                {
                    m_outstanding.Remove(request);
                }
            }
            Dump("Answer: '{0:s}'", line);
            Deliver(request);
        }

        void CheckTimeouts()
        {
            List<Pump4000ComPackage> expired = new List<Pump4000ComPackage>();
            DateTime now = DateTime.Now;
            lock (m_lock)
            {
                foreach (Pump4000ComPackage package in m_outstanding)
                {
                    int limit = package.Result == ECommunicationResults.Pending ? PendingTimeoutMs : AnswerTimeoutMs;
                    if ((now - package.SentAt).TotalMilliseconds > limit)
                    {
                        expired.Add(package);
                    }
                }
                m_outstanding.RemoveAll(expired.Contains);
            }
            foreach (Pump4000ComPackage package in expired)
            {
                Dump("Timeout: '{0:s}'", package.SendString);
                package.SetFailed(ECommunicationResults.Timeout);
                Deliver(package);
            }
        }

        void Deliver(Pump4000ComPackage package)
        {
            IPump4000_DriverCallbacks driver = m_driver;
            if (driver != null)
            {
                driver.OnSendResponse(package);
            }
        }
    }
}
