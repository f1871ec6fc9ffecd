using System;
using System.Collections.Generic;

using Brimerel.GCMS.Services;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// A named method or sample parameter value with its unit.
    /// </summary>
    public class DataValue
    {
        public DataValue()
        {
        }

        public DataValue(string name, object value, string unit)
        {
            Name = name;
            Value = value;
            Unit = unit;
        }

        public string Name { get; set; }
        public object Value { get; set; }
        public string Unit { get; set; }

        public DataValue Clone()
        {
            return new DataValue(Name, Value, Unit);
        }
    }

    /// <summary>
    /// The rows of the data system's sequence from which a batch is prepared, one entry per row in
    /// each list.
    /// </summary>
    public class SequenceInfo
    {
        public SequenceInfo()
        {
            RowNumbers = new List<int>();
            InstrumentMethodFiles = new List<string>();
            InstrumentMethodData = new List<byte[]>();
            Vials = new List<string>();
            InjectionVolumes = new List<double>();
            BlankRun = new List<bool>();
        }

        public List<int> RowNumbers { get; set; }
        public List<string> InstrumentMethodFiles { get; set; }
        /// <summary>Serialized TriPlusIIMethodData of each row.</summary>
        public List<byte[]> InstrumentMethodData { get; set; }
        public List<string> Vials { get; set; }
        public List<double> InjectionVolumes { get; set; }
        public List<bool> BlankRun { get; set; }

        /// <summary>
        /// Appends one row.
        /// </summary>
        public void AddRow(int rowNumber, string methodFile, byte[] methodData, string vial, double injectionVolume, bool blankRun)
        {
            RowNumbers.Add(rowNumber);
            InstrumentMethodFiles.Add(methodFile);
            InstrumentMethodData.Add(methodData);
            Vials.Add(vial);
            InjectionVolumes.Add(injectionVolume);
            BlankRun.Add(blankRun);
        }
    }

    /// <summary>
    /// Result of one vial of an offline run or a barcode read.
    /// </summary>
    public class SampleResultInfo
    {
        public string Vial { get; set; }
        public string Barcode { get; set; }
        public int Injections { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// State of the sampler's scheduler as GetStatus2 reports it.
    /// </summary>
    public enum VirInstStatus2
    {
        NotConnected = 0,
        Idle = 1,
        Running = 2,
        Paused = 3,
        Error = 4
    }

    /// <summary>
    /// Local settings of the virtual instrument: where the sampler is and how it is run.
    /// </summary>
    public class TriPlusIIConfigurationData
    {
        public TriPlusIIConfigurationData()
        {
            IPAddress = "127.0.0.1";
            TCPPort = 64000;
            IsExtractInjectionVolumeFromMethod = true;
        }

        public string IPAddress { get; set; }
        public int TCPPort { get; set; }
        public Definitions.eTriPlusType TriPlusType { get; set; }
        public Definitions.eInstrumentMode InstrumentMode { get; set; }
        public Definitions.eErrorHandleMode ErrorHandleMode { get; set; }
        public bool IsReadBarcode { get; set; }
        /// <summary>True: the injection volume comes from the method; false: from the sequence row.</summary>
        public bool IsExtractInjectionVolumeFromMethod { get; set; }
    }
}
