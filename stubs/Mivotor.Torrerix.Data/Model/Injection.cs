// Stand-in for the Torrerix data model: the injection's sample details, custom field values and its
// import interface (chromatogram results).
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Data
{
    /// <summary>The sample type values the Type property of an injection holds.</summary>
    public enum SampleType
    {
        Unknown = 0,
        Sample = 1,
        Blank = 2,
        Standard = 3,
        QualityControl = 4,
    }

    /// <summary>The run state values the Status property of an injection holds.</summary>
    public enum InjectionStatus
    {
        Pending = 0,
        Ready = 1,
        Running = 2,
        Complete = 3,
        Cancelled = 4,
    }

    public partial interface IInjection
    {
        TextProperty ConcentrationLevel { get; }

        DataProperty<double> InjectVolume { get; }

        DataProperty<double> Status { get; }

        DataProperty<double> DilutionFactor { get; }

        TextProperty ReplicateId { get; }

        ICustomFieldValueCollection CustomFieldValues { get; }

        /// <summary>The chromatograms of the injection's signals, with their imported results.</summary>
        IList<IChromatogram> Chromatograms { get; }
    }

    public partial class Injection
    {
        private CustomFieldValueCollection m_CustomFieldValues;

        /// <summary>A new injection at the end of the sequence.</summary>
        public Injection(string name, ISequence parent) : this(name)
        {
            Parent = parent;
        }

        public TextProperty ConcentrationLevel { get; } = new TextProperty();

        public DataProperty<double> InjectVolume { get; } = new DataProperty<double>();

        public DataProperty<double> Status { get; } = new DataProperty<double>();

        public DataProperty<double> DilutionFactor { get; } = new DataProperty<double>();

        public TextProperty ReplicateId { get; } = new TextProperty();

        /// <summary>One value per custom field of the sequence's injections.</summary>
        public ICustomFieldValueCollection CustomFieldValues
        {
            get
            {
                if (m_CustomFieldValues == null)
                {
                    m_CustomFieldValues = new CustomFieldValueCollection(Parent?.Injections.CustomFields as CustomFieldCollection ?? new CustomFieldCollection());
                }
                return m_CustomFieldValues;
            }
        }

        public IList<IChromatogram> Chromatograms { get; } = new List<IChromatogram>();
    }

    /// <summary>The chromatogram of a signal: the results imported for it.</summary>
    public interface IChromatogram
    {
        IInjection Injection { get; }

        ISignal Signal { get; }

        /// <summary>The result sets imported for the chromatogram (by the system they came from).</summary>
        IDictionary<string, object> ImportedResults { get; }
    }

    public class Chromatogram : IChromatogram
    {
        public Chromatogram(ISignal signal, IInjection injection)
        {
            Signal = signal;
            Injection = injection;
        }

        public IInjection Injection { get; }

        public ISignal Signal { get; }

        public IDictionary<string, object> ImportedResults { get; } = new Dictionary<string, object>();
    }

    public partial interface ISignal
    {
        IChromatogram Chromatogram { get; }
    }

    public partial class Signal
    {
        private IChromatogram m_Chromatogram;

        /// <summary>The signal the reader reads (times in minutes), added to the injection's signals.</summary>
        public Signal(Mivotor.Torrerix.RawData.NativeSignalReader reader, IInjection injection)
            : this(reader.Metadata?.ChannelName ?? "Signal", reader.Metadata?.SignalAxis?.Unit ?? string.Empty, reader.Times, reader.Values)
        {
            Metadata = reader.Metadata;
            m_Chromatogram = new Chromatogram(this, injection);
            injection.Signals.Add(this);
            injection.Chromatograms.Add(m_Chromatogram);
        }

        public Mivotor.Torrerix.RawData.SignalMetadata Metadata { get; }

        public IChromatogram Chromatogram => m_Chromatogram ?? (m_Chromatogram = new Chromatogram(this, null));
    }

    /// <summary>A spectral field (3D data) of an injection, written by a SpectralFieldWriter.</summary>
    public class SpectralField
    {
        public SpectralField(Mivotor.Torrerix.RawData.SpectralFieldWriter writer, IInjection injection)
        {
            Metadata = writer.Metadata;
            Spectra = writer.Spectra;
            Injection = injection;
            (injection as Injection)?.SpectralFields.Add(this);
        }

        public Mivotor.Torrerix.RawData.SpectralFieldMetadata Metadata { get; }

        public IList<KeyValuePair<Mivotor.Torrerix.RawData.SpectrumMetadata, Mivotor.Torrerix.RawData.DataPointList>> Spectra { get; }

        public IInjection Injection { get; }
    }

    public partial class Injection
    {
        public IList<SpectralField> SpectralFields { get; } = new List<SpectralField>();
    }

    /// <summary>What the data items share.</summary>
    public static class DataItem
    {
        /// <summary>The lowest data format version every Torrerix version reads.</summary>
        public const int CommonMinimumTypeVersion = 1;
    }
}
