// Stands in for the Foundation platform's AcquisitionSample and AcquisitionSampleCollection data
// types: one row of an acquisition sequence and the list of them.
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Interfaces.AcquisitionService_V1;

namespace BrimerelFisher.Foundation.Data
{
    [Serializable]
    public class AcquisitionSample : ICloneable
    {
        /// <summary>
        /// Number of user text slots a sample has.
        /// </summary>
        public const int MaxNumOfSampleCustomFields = 20;

        public AcquisitionSample()
        {
            Id = Guid.NewGuid();
            UserText = Enumerable.Repeat(string.Empty, MaxNumOfSampleCustomFields).ToArray();
        }

        public Guid Id { get; set; }
        public string SampleId { get; set; }
        public string SampleName { get; set; }
        public SampleType SampleType { get; set; }
        public SampleStatus Status { get; set; }
        public double SampleVolume { get; set; }
        public double SampleWeight { get; set; }
        public string Barcode { get; set; }
        public BarcodeStatus BarcodeStatus { get; set; }
        public string CalibrationFileName { get; set; }
        public string Comment { get; set; }
        public string Vial { get; set; }
        public double DilutionFactor { get; set; }
        public double InjectionVolume { get; set; }
        public bool IsShutDownMethod { get; set; }
        public bool IsStartUpMethod { get; set; }
        public string InstrumentMethodFileName { get; set; }
        public double IstdAmount { get; set; }
        public string Level { get; set; }
        public string Path { get; set; }
        public string ProcessingMethodFileName { get; set; }
        public string RawFileName { get; set; }
        public string RawFileNameFull { get; set; }
        public int Revision { get; set; }
        public bool RequiresRun { get; set; }
        public bool RequiresInjection { get; set; }
        public bool RequiresAcquisition { get; set; }
        public bool HasError { get; set; }

        /// <summary>
        /// The sample's custom texts, MaxNumOfSampleCustomFields slots written by index.
        /// </summary>
        public string[] UserText { get; private set; }

        public object Clone()
        {
            var clone = (AcquisitionSample)MemberwiseClone();
            clone.UserText = (string[])UserText.Clone();
            return clone;
        }
    }

    [Serializable]
    public class AcquisitionSampleCollection : List<AcquisitionSample>, ICloneable
    {
        /// <summary>
        /// A new collection holding a clone of every sample.
        /// </summary>
        public object Clone()
        {
            var clone = new AcquisitionSampleCollection();
            foreach (var sample in this)
            {
                clone.Add((AcquisitionSample)sample.Clone());
            }
            return clone;
        }
    }
}
