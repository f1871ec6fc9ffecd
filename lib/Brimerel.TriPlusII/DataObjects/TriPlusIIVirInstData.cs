using System;
using System.Collections.Generic;

using Brimerel.GCMS.Services;
using Ctc.Palplus.Integration.Driver.DataExchange;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// What the instrument manager knows of the sampler: status, versions and the sample batch.
    /// </summary>
    public class TriPlusIIVirInstData
    {
        public TriPlusIIVirInstData()
        {
            eStatus = VirInstStatus.NotConnected;
            StatusMessage = "";
            Version = new VersionInfo();
            SampleInfo = new SampleInfo();
        }

        public VirInstStatus eStatus { get; set; }
        public string StatusMessage { get; set; }
        public VersionInfo Version { get; private set; }
        public SampleInfo SampleInfo { get; private set; }
    }

    public class VersionInfo
    {
        public string FWVersion { get; set; }
        public string HWVersion { get; set; }
    }

    /// <summary>
    /// The batch of samples downloaded to the sampler and the state of the sequence run.
    /// </summary>
    public class SampleInfo
    {
        public SampleInfo()
        {
            SampleDef = new SampleDefinition();
            Reset();
        }

        public SampleDefinition SampleDef { get; private set; }
        public int Repetition { get; set; }
        public bool IsExclusive { get; set; }
        public bool IsMHEMethod { get; set; }
        public bool IsHasErrorInSequenceRun { get; set; }
        public bool IsNotInSequenceRun { get; set; }
        public bool IsPreviousSampleInjected { get; set; }
        public bool IsPreviousSampleDone { get; set; }
        public bool IsRunningBatch { get; set; }
        public bool IsOfflineCommand { get; set; }
        public bool IsRunOfflineForXcaliburSequence { get; set; }
        public string LastRunError { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Clears the batch and the run flags; the last run error stays for the status.
        /// </summary>
        public void Reset()
        {
            SampleDef.Reset();
            Repetition = 1;
            IsExclusive = false;
            IsMHEMethod = false;
            IsHasErrorInSequenceRun = false;
            IsNotInSequenceRun = true;
            IsPreviousSampleInjected = false;
            IsPreviousSampleDone = false;
            IsRunningBatch = false;
            IsOfflineCommand = false;
            IsRunOfflineForXcaliburSequence = false;
            ErrorMessage = "";
        }
    }

    public class SampleDefinition
    {
        public SampleDefinition()
        {
            SampleValueList = new List<SampleValue>();
        }

        public List<SampleValue> SampleValueList { get; private set; }

        public int Count
        {
            get { return SampleValueList.Count; }
        }

        public void Reset()
        {
            SampleValueList.Clear();
        }
    }

    /// <summary>
    /// One vial of the batch. SequenceRow is the sequence row its next injection belongs to.
    /// </summary>
    public class SampleValue
    {
        public int SequenceRow { get; set; }
        public string VialID { get; set; }
        public string ScriptName { get; set; }
        public bool HasSampleParams { get; set; }
        public IDictionary<string, DataValue> MethodParameters { get; set; }
        public ParameterCollection SampleParameterCollection { get; set; }
        /// <summary>Injections done of this vial.</summary>
        public int Done { get; set; }
    }
}
