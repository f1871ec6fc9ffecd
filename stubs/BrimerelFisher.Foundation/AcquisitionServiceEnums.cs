// Stands in for the enums of the Foundation acquisition service contract assembly
// (Brimerel.Interfaces.AcquisitionService_V1). Members the code names come first; the rest
// only give the wire formats more than one value.
namespace Brimerel.Interfaces.AcquisitionService_V1
{
    public enum BracketType
    {
        Unspecified,
        None,
        Open,
        Overlapped,
        NonOverlapped
    }

    public enum DeviceOperatingMode
    {
        On,
        Off,
        Standby
    }

    public enum BarcodeErrorAction
    {
        Continue,
        SkipSample,
        StopSequence
    }

    public enum SampleType
    {
        Unknown,
        Blank,
        Standard,
        QualityControl
    }

    public enum SampleStatus
    {
        Pending,
        Running,
        Completed,
        Failed
    }

    public enum BarcodeStatus
    {
        NotRead,
        Matched,
        Mismatched
    }

    public enum ExchangeType
    {
        Event,
        Request,
        Response
    }
}
