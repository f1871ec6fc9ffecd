using System;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Acquisition
{
    // Run info associates a message with a particular sequence and sample
    [Serializable]
    public abstract class RunInfo
    {
        protected RunInfo()
        {
            SequenceId = Guid.Empty;
            SampleId = Guid.Empty;
        }

        protected RunInfo(Guid sequenceId, Guid sampleId)
        {
            SequenceId = sequenceId;
            SampleId = sampleId;
        }

        public Guid SequenceId { get; private set; }

        public Guid SampleId { get; private set; }
    }

    [Serializable]
    public class DeviceEventInfo : RunInfo
    {
        public DeviceEventInfo(DateTime timeStamp, Guid instanceId, PeerType originatorType, Guid messageType, string messageBody) : base()
        {
            TimeStamp = timeStamp;
            InstanceId = instanceId;
            OriginatorType = originatorType;
            MessageType = messageType;
            MessageBody = messageBody;

            IsDuringRun = false;
        }

        public DeviceEventInfo(DateTime timeStamp, Guid instanceId, PeerType originatorType, Guid messageType, Guid sequenceId, Guid sampleId, string messageBody) : base(sequenceId, sampleId)
        {
            TimeStamp = timeStamp;
            InstanceId = instanceId;
            OriginatorType = originatorType;
            MessageType = messageType;
            MessageBody = messageBody;

            IsDuringRun = true;
        }

        public DateTime TimeStamp { get; set; }
        public Guid InstanceId { get; set; }
        public PeerType OriginatorType { get; set; }
        public Guid MessageType { get; set; }
        public string MessageBody { get; set; }
        public bool IsDuringRun { get; set; }
    }

    // used for sending device status changes from TmoDevMsgDispatcher to ClientMsg, 
    // not exposed to 3rd party client
    [Serializable]
    public class DeviceStatusInfo : DeviceInfo
    {
        public DeviceStatusInfo(DeviceInfo device, DeviceStatus status) : base(device)
        {
            Status = status;
        }

        #region dot net 4.0
        public string SerializedWcfDataContract
        {
            get
            {
                DataContractDeviceStatusInfo dcdsi = new DataContractDeviceStatusInfo
                {
                    Name = Name,
                    DeviceType = DeviceType,
                    Description = Description,
                    Status = Status,
                    IsError = IsError,
                    IsDetached = IsDetached
                };

                return DataContractSerializationHelper.ToXml(dcdsi);
            }
        }
        #endregion dot net 4.0

        public DeviceStatus Status { get; private set; }

        public bool IsError => (Status == DeviceStatus.NotConnected ||
                                Status == DeviceStatus.Error ||
                                Status == DeviceStatus.ServerFailed);

        public bool IsDetached => Status == DeviceStatus.ServerFailed;
    }
}
