using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CmHelpers.CommunicationUtils
{
    /// <summary>Called with the request after it was executed (its Result is set).</summary>
    public delegate void ResponseReceived(IRequest request);

    /// <summary>A piece of work for the dispatcher: its parameters and, once done, its result.</summary>
    public interface IRequest
    {
        object[] Parameters { get; }
        object Result { get; set; }
        bool IsCancelled { get; }
        void Cancel();
    }

    /// <summary>A request that runs at a due time, once or periodically.</summary>
    public interface ITimedRequest : IRequest
    {
        DateTime DueTime { get; }
        TimeSpan Interval { get; }
        bool IsPeriodic { get; }
        event EventHandler<TimedRequestDelayedEventArgs> Delayed;
    }

    /// <summary>
    /// Raised when a timed request comes due later than its tolerance allows. Execute decides
    /// whether the late execution still takes place (a periodic request then waits for its next
    /// due time).
    /// </summary>
    public class TimedRequestDelayedEventArgs : EventArgs
    {
        public TimedRequestDelayedEventArgs(TimeSpan delay)
        {
            Delay = delay;
            Execute = true;
        }

        public TimeSpan Delay { get; }
        public bool Execute { get; set; }
    }

    /// <summary>Executes requests: in the order they come due, one after another or in parallel.</summary>
    public interface IRequestDispatcher : IDisposable
    {
        bool ExecuteRequestInParallel { get; set; }
        void Start(string threadName, ThreadPriority priority);
        /// <summary>Stops the worker thread; with wait, waits up to timeoutMs for it to end.</summary>
        void Stop(bool wait, int timeoutMs);
        void AddPackageToStorage(IRequest request);
        /// <summary>Removes all requests that did not run yet.</summary>
        void ClearAllRequest();
        /// <summary>Cancels all requests, also those being executed.</summary>
        void AbortAllRequest();
    }

    /// <summary>
    /// A request executed by a delegate at a due time (start + first delay), then every interval
    /// when periodic. A request later than its tolerance raises Delayed.
    /// </summary>
    public class TimedRequest : ITimedRequest
    {
        readonly Action<IRequest> m_Execute;
        readonly ResponseReceived m_ResponseReceived;
        volatile bool m_Cancelled;

        public TimedRequest(Action<IRequest> execute, ResponseReceived responseReceived, object[] parameters,
            TimeSpan tolerance, TimeSpan firstDelay, TimeSpan interval, bool isPeriodic)
        {
            m_Execute = execute;
            m_ResponseReceived = responseReceived;
            Parameters = parameters;
            Tolerance = tolerance;
            Interval = interval;
            IsPeriodic = isPeriodic;
            DueTime = DateTime.UtcNow + firstDelay;
        }

        public object[] Parameters { get; }
        public object Result { get; set; }
        public TimeSpan Tolerance { get; }
        public TimeSpan Interval { get; }
        public bool IsPeriodic { get; }
        public DateTime DueTime { get; internal set; }
        public bool IsCancelled { get { return m_Cancelled; } }

        public event EventHandler<TimedRequestDelayedEventArgs> Delayed;

        public void Cancel()
        {
            m_Cancelled = true;
        }

        /// <summary>
        /// Moves a periodic request to its next due time and tells whether it is to run now
        /// (a late run may be refused through Delayed).
        /// </summary>
        internal bool Prepare(DateTime now)
        {
            bool execute = true;
            TimeSpan delay = now - DueTime;
            if (delay > Tolerance && Delayed != null)
            {
                var args = new TimedRequestDelayedEventArgs(delay);
                Delayed(this, args);
                execute = args.Execute;
            }
            if (IsPeriodic)
            {
                DueTime = DueTime + Interval;
                if (DueTime < now)
                {
                    // missed periods are not caught up in a burst
                    DueTime = now + Interval;
                }
            }
            return execute && !m_Cancelled;
        }

        /// <summary>Executes the request and hands the result to the response delegate.</summary>
        internal void Execute()
        {
            Result = null;
            if (m_Execute != null)
            {
                m_Execute(this);
            }
            if (!m_Cancelled && m_ResponseReceived != null)
            {
                m_ResponseReceived(this);
            }
        }
    }

    /// <summary>
    /// A worker thread that runs timed requests when they come due: serially in due order, or
    /// each on the thread pool when ExecuteRequestInParallel is set. Periodic requests stay
    /// until cancelled.
    /// </summary>
    public class TimedRequestDispatcher : IRequestDispatcher
    {
        readonly object m_Lock = new object();
        readonly List<IRequest> m_Requests = new List<IRequest>();
        readonly AutoResetEvent m_Wake = new AutoResetEvent(false);
        Thread m_Thread;
        volatile bool m_Stop;

        public bool ExecuteRequestInParallel { get; set; }

        public void Start(string threadName, ThreadPriority priority)
        {
            lock (m_Lock)
            {
                if (m_Thread != null)
                {
                    return;
                }
                m_Stop = false;
                m_Thread = new Thread(WorkerLoop) { Name = threadName, Priority = priority, IsBackground = true };
                m_Thread.Start();
            }
        }

        public void Stop(bool wait, int timeoutMs)
        {
            Thread thread;
            lock (m_Lock)
            {
                thread = m_Thread;
                m_Thread = null;
                m_Stop = true;
            }
            m_Wake.Set();
            if (wait && thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(timeoutMs);
            }
        }

        public void AddPackageToStorage(IRequest request)
        {
            if (request == null)
            {
                return;
            }
            lock (m_Lock)
            {
                m_Requests.Add(request);
            }
            m_Wake.Set();
        }

        public void ClearAllRequest()
        {
            lock (m_Lock)
            {
                m_Requests.Clear();
            }
        }

        public void AbortAllRequest()
        {
            lock (m_Lock)
            {
                foreach (IRequest request in m_Requests)
                {
                    request.Cancel();
                }
                m_Requests.Clear();
            }
        }

        public void Dispose()
        {
            Stop(true, 2000);
            AbortAllRequest();
        }

        static DateTime DueOf(IRequest request)
        {
            var timed = request as ITimedRequest;
            return timed != null ? timed.DueTime : DateTime.MinValue;
        }

        void WorkerLoop()
        {
            while (!m_Stop)
            {
                IRequest next = null;
                TimeSpan wait = TimeSpan.FromMilliseconds(500);
                lock (m_Lock)
                {
                    m_Requests.RemoveAll(r => r.IsCancelled);
                    if (m_Requests.Count > 0)
                    {
                        next = m_Requests.OrderBy(DueOf).First();
                        TimeSpan untilDue = DueOf(next) - DateTime.UtcNow;
                        if (untilDue > TimeSpan.Zero)
                        {
                            wait = untilDue < wait ? untilDue : wait;
                            next = null;
                        }
                        else
                        {
                            var timed = next as ITimedRequest;
                            if (timed == null || !timed.IsPeriodic)
                            {
                                m_Requests.Remove(next);
                            }
                        }
                    }
                }
                if (next == null)
                {
                    m_Wake.WaitOne(wait);
                    continue;
                }
                var timedRequest = next as TimedRequest;
                if (timedRequest == null || !timedRequest.Prepare(DateTime.UtcNow))
                {
                    continue;
                }
                if (ExecuteRequestInParallel)
                {
                    ThreadPool.QueueUserWorkItem(_ => timedRequest.Execute());
                }
                else
                {
                    timedRequest.Execute();
                }
            }
        }
    }
}
