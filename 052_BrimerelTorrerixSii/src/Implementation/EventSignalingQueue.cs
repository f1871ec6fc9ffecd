/*
 * Runs posted actions one at a time, in posting order, on a single background thread. Post puts
 * the action in a concurrent queue and then releases a semaphore. The worker waits on either the
 * exit event or the semaphore, and it dequeues and runs one action for each semaphore count.
 * Exceptions from an action are logged and the loop carries on. Dispose sets the exit event, and
 * the worker stops at its next wait even when actions are still queued.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using log4net;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Utilities;

namespace Brimerel.Torrerix.Sii.Implementation
{
    /// <summary>
    /// Calls sii instrument callbacks in sequence using an internal worker thread. 
    /// This avoids concurrent callbacks which are not supported by Torrerix. 
    /// And releases instrument queue thread to sii instrument immediately.
    /// </summary>
    internal class EventSignalingQueue : IDisposable
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(EventSignalingQueue));
        private readonly InstrumentConfiguration m_Config;
        private bool m_Disposed = false;
        /// <summary>
        /// The count starts at 0 and rises by one for each posted action, so each wakeup matches
        /// exactly one queued item.
        /// </summary>
        private readonly Semaphore m_QueueSemaphore = new Semaphore(0, int.MaxValue);
        private readonly ManualResetEvent m_ExitWorkerThreadEvent = new ManualResetEvent(false);
        private readonly ConcurrentQueue<Action> m_Actions = new ConcurrentQueue<Action>();

        public EventSignalingQueue(InstrumentConfiguration config)
        {
            m_Config = config;
            var workerThread = new Thread(Worker) {IsBackground = true, Name = $"EventSignallingQueue for {m_Config.InstrumentName}"};
            workerThread.Start();
        }

        private void Worker()
        {
            Util.SetLog4NetThreadContext(m_Config);
            s_Logger.Debug("Worker thread created.");

            // WaitAny returns the lowest index among signalled handles, so the exit event at index
            // 0 takes precedence over pending work.
            var waitHandles = new WaitHandle[] { m_ExitWorkerThreadEvent, m_QueueSemaphore };

            // The loop only continues while the semaphore (index 1) was the handle that fired.
            while (WaitHandle.WaitAny(waitHandles) == 1)
            {
                try
                {
                    Action action;
                    m_Actions.TryDequeue(out action);
                    if (null != action)
                        action();
                }
                catch (Exception e)
                {
                    s_Logger.Fatal(e);
                }
            }

            s_Logger.Debug("Exiting worker thread.");
        }

        public void Post(Action action)
        {
            // The action is enqueued before the release, so a worker woken by that release finds
            // an item to dequeue.
            m_Actions.Enqueue(action);
            m_QueueSemaphore.Release();
        }

        public void Dispose()
        {
            if (!m_Disposed)
            {
                // The flag makes only the first Dispose signal the worker; later calls do nothing
                // more.
                m_Disposed = true;
                m_ExitWorkerThreadEvent.Set();
            }

            GC.SuppressFinalize(this);
        }
    }
}
