// Stand-in for the Torrerix DDK (V1) symbols the GC-MS drivers use: the driver data stored with an
// instrument method (blobs), the run context's phases, a channel's acquisition state, device
// attributes and aborting the running sample.
using System.Collections.Generic;

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>A piece of driver data stored with the instrument method under a key.</summary>
    public class BlobFE
    {
        private readonly string m_key;
        private readonly byte[] m_data;

        public BlobFE(string key, byte[] data)
        {
            m_key = key;
            m_data = data;
        }

        public string Key() { return m_key; }
        public byte[] Data() { return m_data; }
    }

    /// <summary>How far a channel is in its acquisition.</summary>
    public enum AcquisitionState
    {
        Idle = 0,
        Triggered = 1,
        Acquiring = 2,
        // Names the GC drivers (TRACE 1110) use
        Active = Acquiring, WaitingForRemoteStart = Triggered,
        FinishPrint = 3,
    }

    /// <summary>The slots of device attributes the server stores with the data.</summary>
    public enum AttributeCategory
    {
        Attr_1 = 1, Attr_2, Attr_3, Attr_4, Attr_5, Attr_6, Attr_7, Attr_8, Attr_9, Attr_10,
        Attr_11, Attr_12, Attr_13, Attr_14, Attr_15, Attr_16, Attr_17, Attr_18, Attr_19, Attr_20,
    }

    public partial interface IRunContext
    {
        /// <summary>The driver data stored with the instrument method.</summary>
        IList<BlobFE> BlobData { get; }
        /// <summary>The method is being run (not only checked).</summary>
        bool IsExecution { get; }
        bool IsPowerFailure { get; }
    }

    public partial interface IDevice
    {
        /// <summary>Aborts the running sample with the reason given.</summary>
        void AbortSample(string reason);
        /// <summary>Stores a text attribute of the device under a category.</summary>
        void AddAttribute(AttributeCategory category, string value);
    }
}

namespace Mivotor.Torrerix.Symbols
{
    public partial interface IChannel
    {
        /// <summary>The channel's current signal value (shown, not recorded).</summary>
        IProperty SignalProperty { get; }
    }
}
