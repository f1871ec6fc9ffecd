// Stand-in for the Torrerix data model: an injection with its sample details, signals, processing
// method and imported peak results, kept in memory.
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Data
{
    /// <summary>The kind of sample an injection is.</summary>
    public enum InjectionType
    {
        Unknown,
        Sample,
        Blank,
        Standard
    }

    public partial interface IInjection : IDataItem
    {
        ISequence Parent { get; set; }

        DataProperty<DateTimeOffset> InjectTime { get; }

        TextProperty Position { get; }

        DataProperty<double> Type { get; }

        IList<ISignal> Signals { get; }

        IProcessingMethod ProcessingMethod { get; set; }

        IList<ImportedPeak> Peaks { get; }
    }

    public partial class Injection : IInjection
    {
        private ISequence m_Parent;

        public Injection(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Uri Url => new Uri((m_Parent != null ? m_Parent.Url.ToString() : "torrerix://data") + "/" + Uri.EscapeDataString(Name ?? string.Empty));

        /// <summary>Setting the parent moves the injection to the end of the new sequence's injections.</summary>
        public ISequence Parent
        {
            get { return m_Parent; }
            set
            {
                if (m_Parent == value)
                {
                    return;
                }
                (m_Parent as Sequence)?.InjectionItems.Remove(this);
                m_Parent = value;
                (m_Parent as Sequence)?.InjectionItems.Add(this);
            }
        }

        public DataProperty<DateTimeOffset> InjectTime { get; } = new DataProperty<DateTimeOffset>();

        public TextProperty Position { get; } = new TextProperty();

        public DataProperty<double> Type { get; } = new DataProperty<double>();

        public IList<ISignal> Signals { get; } = new List<ISignal>();

        public IProcessingMethod ProcessingMethod { get; set; }

        public IList<ImportedPeak> Peaks { get; } = new List<ImportedPeak>();
    }

    /// <summary>A value of an item that may be unset; two are equal when their values are.</summary>
    public partial class DataProperty<T> where T : struct
    {
        public T? Value { get; set; }

        public override bool Equals(object obj) => obj is DataProperty<T> other && Nullable.Equals(Value, other.Value);

        public override int GetHashCode() => Value.GetHashCode();

        public override string ToString() => Value.HasValue ? Value.Value.ToString() : string.Empty;
    }

    /// <summary>A text value of an item; two are equal when their texts are.</summary>
    public partial class TextProperty
    {
        public string Value { get; set; }

        public override bool Equals(object obj) => obj is TextProperty other && string.Equals(Value, other.Value, StringComparison.Ordinal);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Value ?? string.Empty;
    }

    /// <summary>A recorded detector signal: its time axis (minutes) and values.</summary>
    public partial interface ISignal
    {
        string Name { get; }

        string Unit { get; }

        double[] Times { get; }

        double[] Values { get; }
    }

    public partial class Signal : ISignal
    {
        public Signal(string name, string unit, double[] times, double[] values)
        {
            if (times.Length != values.Length)
            {
                throw new ArgumentException("A signal needs one time for each value.");
            }
            Name = name;
            Unit = unit;
            Times = times;
            Values = values;
        }

        public string Name { get; }

        public string Unit { get; }

        public double[] Times { get; }

        public double[] Values { get; }
    }

    /// <summary>A peak found by the system the data came from, on one signal (channel) of an injection.</summary>
    public class ImportedPeak
    {
        public string Channel { get; set; }

        public string Name { get; set; }

        public double RetentionTime { get; set; }

        public double Area { get; set; }

        public double Height { get; set; }

        public double Amount { get; set; }
    }
}
