// Stand-in for the Torrerix DDK (V1): the server's side of the run data the GC-MS drivers use:
// method blobs and run phases on the run context, device attributes and sample aborts (recorded
// and audited), the instrument map.
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class RunContext
    {
        private readonly List<BlobFE> m_blobs = new List<BlobFE>();

        public IList<BlobFE> BlobData { get { return m_blobs; } }
        public bool IsExecution { get; set; }
        public bool IsPowerFailure { get; set; }
    }

    public partial class Device
    {
        private readonly Dictionary<AttributeCategory, string> m_textAttributes = new Dictionary<AttributeCategory, string>();

        public IDictionary<AttributeCategory, string> TextAttributes { get { return m_textAttributes; } }

        /// <summary>The reason of the last sample abort, or null.</summary>
        public string AbortReason { get; private set; }

        public void AbortSample(string reason)
        {
            AbortReason = reason;
            AuditMessage(AuditLevel.Abort, "Sample aborted: " + reason);
        }

        public void AddAttribute(AttributeCategory category, string value)
        {
            m_textAttributes[category] = value;
        }
    }

    public partial class Ddk
    {
        /// <summary>Timebase 1 unless the server is told otherwise.</summary>
        public long? InstrumentMap { get; set; } = 1;
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Channel
    {
        private DoubleProperty m_signal;

        public IProperty SignalProperty
        {
            get
            {
                if (m_signal == null)
                {
                    m_signal = Add(new DoubleProperty(this, "Signal", "Current signal value", SignalType));
                    m_signal.Writeable = false;
                }
                return m_signal;
            }
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Ddk
    {
        private readonly List<BlobFE> m_methodBlobs = new List<BlobFE>();

        /// <summary>The driver data the instrument method of the next preflight or run holds.</summary>
        public IList<BlobFE> MethodBlobs { get { return m_methodBlobs; } }

        /// <summary>When set, preflight and run treat the method as a sample's (pre-execution check, execution).</summary>
        public bool SampleRun { get; set; }

        private void PrepareRunContext(RunContext runContext)
        {
            foreach (BlobFE blob in m_methodBlobs)
            {
                runContext.BlobData.Add(blob);
            }
            if (SampleRun)
            {
                runContext.IsSample = true;
                runContext.IsManual = false;
                runContext.IsPreExecCheck = true;
                runContext.IsExecution = true;
            }
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Ddk
    {
        /// <summary>Another program's XML service request to the driver (IDriverGenericXmlRequest).</summary>
        public string GenericXmlRequest(string input)
        {
            IDriverGenericXmlRequest driver = Driver as IDriverGenericXmlRequest;
            if (driver == null)
            {
                throw new NotSupportedException("The driver answers no XML requests.");
            }
            string output;
            driver.OnGenericXmlRequest(this, input, out output);
            return output;
        }
    }
}
