namespace BrimerelFisher.Foundation.Acquisition
{
    using System;
    using System.Linq;

    /// <summary>
    /// RunEventInfo class provides all the event related information needed by the client application.
    /// </summary>
    [Serializable]
    public class RunEventInfo : RunInfo
    {
        /// <summary>
        /// Initializes a new instance of the RunEventInfo class
        /// </summary>
        /// <param name="runEvent">The Run Event which has been triggered</param>
        /// <param name="isError">Indicates whether is an error event or not</param>
        /// <param name="failedDeviceNames">List of the device names, which cause an event to trigger an error</param>
        public RunEventInfo(RunEvent runEvent, bool isError, string[] failedDeviceNames)
        {
            this.RunEvent = runEvent;
            this.IsError = isError;
            this.FailedDeviceNames = failedDeviceNames;
            this.InstrumentMessage = null;
        }

        /// <summary>
        /// Initializes a new instance of the RunEventInfo class.
        /// This is used for the user action event that require user action from the user and provides an instrument message
        /// </summary>
        /// <param name="runEvent">The Run Event which has been triggered</param>
        /// <param name="isError">Indicates whether is an error event or not</param>
        /// <param name="failedDeviceNames">List of the device names, which cause an event to trigger an error</param>
        /// <param name="instrumentMessage">instrument message</param>
        public RunEventInfo(RunEvent runEvent, bool isError, string[] failedDeviceNames, InstrumentMessage instrumentMessage)
        {
            this.RunEvent = runEvent;
            this.IsError = isError;
            this.FailedDeviceNames = failedDeviceNames;
            this.InstrumentMessage = instrumentMessage;
        }

        /// <summary>
        /// Initializes a new instance of the RunEventInfo class
        /// </summary>
        /// <param name="runEvent">The Run Event which has been triggered</param>
        /// <param name="isError">Indicates whether is an error event or not</param>
        /// <param name="sequenceId">local sequence id</param>
        /// <param name="sampleId">local sample id</param>
        /// <param name="failedDeviceNames">List of the device names, which cause an event to trigger an error</param>
        public RunEventInfo(RunEvent runEvent, bool isError, Guid sequenceId, Guid sampleId, string[] failedDeviceNames)
            : base(sequenceId, sampleId)
        {
            this.RunEvent = runEvent;
            this.IsError = isError;
            this.FailedDeviceNames = failedDeviceNames;
            this.InstrumentMessage = null;
        }

        /// <summary>
        /// Initializes a new instance of the RunEventInfo class.
        /// This is used for the user action event that require user action from the user and provides an instrument message
        /// </summary>
        /// <param name="runEvent">The Run Event which has been triggered</param>
        /// <param name="isError">Indicates whether is an error event or not</param>
        /// <param name="sequenceId">local sequence id</param>
        /// <param name="sampleId">local sample id</param>
        /// <param name="failedDeviceNames">List of the device names, which cause an event to trigger an error</param>
        /// <param name="instrumentMessage">instrument message</param>
        public RunEventInfo(RunEvent runEvent, bool isError, Guid sequenceId, Guid sampleId, string[] failedDeviceNames, InstrumentMessage instrumentMessage)
            : base(sequenceId, sampleId)
        {
            this.RunEvent = runEvent;
            this.IsError = isError;
            this.FailedDeviceNames = failedDeviceNames;
            this.InstrumentMessage = instrumentMessage;
        }

        /// <summary>
        /// Gets the RunEvent value which was triggered.
        /// </summary>
        public RunEvent RunEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the event, which has been triggered was an error or not.
        /// </summary>
        public bool IsError
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the failed device names returned by the Acquisition Service.  Returned Event information is sent to all the devices for event information
        /// and cause of action to recover from that event.
        /// </summary>
        public string[] FailedDeviceNames
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the instrument message which caused the event. This instrument message will be sent to user to request user intervention.
        /// </summary>
        public InstrumentMessage InstrumentMessage 
        {
            get;
            private set;
        }
    }
}
