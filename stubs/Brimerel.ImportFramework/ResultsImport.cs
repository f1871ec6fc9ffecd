// Stand-in for the import framework's results object model: the import of an injection's results,
// chromatogram by chromatogram (peaks, groups, baselines, calibrations, additional values). A
// committed chromatogram import is stored with the chromatogram (ImportedResults, under its source)
// and its peaks are added to the injection's imported peaks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.ImportFramework.BaseImportFramework;
using Brimerel.ImportFramework.BaseImportFramework.Interfaces;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.RawData;

namespace Brimerel.ImportFramework.BaseImportFramework
{
    public enum ImportCategory { Peak, Additional_values, LibrarySearchHit, PeakLibrarySearch, IdentificationSet, Response }

    public enum DataType { String, Numeric, CustomNumericType, Double }

    public static class BaseImportSupport
    {
        /// <summary>"name(argument)": the name of a value of a parametrised variable.</summary>
        public static string BuildName(string name, string argument) => name + "(" + argument + ")";
    }
}

namespace Brimerel.ImportFramework.BaseImportFramework.BaseImportTypes
{
    /// <summary>A value stored with an imported item: its category, variable name and value.</summary>
    public class AdditionalValue
    {
        public AdditionalValue(ImportCategory category, string name, object value)
        {
            Category = category;
            Name = name;
            Value = value;
        }

        public ImportCategory Category { get; }

        public string Name { get; }

        public object Value { get; }
    }

    /// <summary>The description of a report variable the imported values are shown under.</summary>
    public class AdditionalValueMetaData
    {
        public ImportCategory Category { get; set; }
        public string Id { get; set; }
        public string Header { get; set; }
        public string Name { get; set; }
        public string UnitExpression { get; set; }
        public string Format { get; set; }
        public DataType DataType { get; set; }
        public string ReportVariable { get; set; }
        public IList<string> Arguments { get; set; }
        public Type ParametersType { get; set; }
    }
}

namespace Brimerel.ImportFramework.BaseImportFramework.Interfaces
{
    using Brimerel.ImportFramework.BaseImportFramework.BaseImportTypes;

    [Flags]
    public enum PeakTypes { None = 0, FrontRider = 1, TailRider = 2, Skimmed = 4 }

    public enum CalibrationPointsUsed { PointSetUnknown, AllPoints }

    public interface IAdditionalValueCollection : IEnumerable<AdditionalValue>
    {
        void Add(ImportCategory category, string name, object value);
    }

    public class AdditionalValueCollection : List<AdditionalValue>, IAdditionalValueCollection
    {
        public void Add(ImportCategory category, string name, object value)
        {
            Add(new AdditionalValue(category, name, value));
        }
    }

    public interface IAdditionalValueMetaDataCollection : IEnumerable<AdditionalValueMetaData>
    {
        IList<string> CreateArgs(string[] arguments);

        void Add(ImportCategory category, string id, string header, string name, string unit, string format, DataType type);

        void Add(ImportCategory category, string id, string header, string name, string unit, string format, DataType type, string reportVariable, IList<string> arguments = null, Type parametersType = null, object parameterArguments = null, int minimum = 1, int maximum = 1);

        void Add(ImportCategory category, string id, string header, string name, string unit, string format, DataType type, Type parametersType, object parameterArguments = null, int minimum = 1, int maximum = 1);
    }

    public class AdditionalValueMetaDataCollection : List<AdditionalValueMetaData>, IAdditionalValueMetaDataCollection
    {
        public IList<string> CreateArgs(string[] arguments) => new List<string>(arguments);

        public void Add(ImportCategory category, string id, string header, string name, string unit, string format, DataType type)
        {
            Add(category, id, header, name, unit, format, type, (string)null);
        }

        public void Add(ImportCategory category, string id, string header, string name, string unit, string format, DataType type, string reportVariable, IList<string> arguments = null, Type parametersType = null, object parameterArguments = null, int minimum = 1, int maximum = 1)
        {
            if (this.Any(m => m.Category == category && m.Id == id))
            {
                throw new ArgumentException("The variable '" + id + "' of " + category + " is already described.");
            }
            Add(new AdditionalValueMetaData { Category = category, Id = id, Header = header, Name = name, UnitExpression = unit, Format = format, DataType = type, ReportVariable = reportVariable, Arguments = arguments, ParametersType = parametersType });
        }

        public void Add(ImportCategory category, string id, string header, string name, string unit, string format, DataType type, Type parametersType, object parameterArguments = null, int minimum = 1, int maximum = 1)
        {
            Add(category, id, header, name, unit, format, type, null, null, parametersType, parameterArguments, minimum, maximum);
        }
    }

    public interface IImportedLibrarySearchResult
    {
        double MatchId { get; set; }
        string LibNameId { get; set; }
        string SpectrumTitle { get; set; }
        string SpectrumCommentId { get; set; }
    }

    public interface IRiderBaseline
    {
        DataPoint Start { get; }
        DataPoint End { get; }
    }

    public interface IImportedPeakDescription
    {
        DataPoint Left { get; }
        DataPoint Right { get; }
        double TotalArea { get; set; }
        double TotalHeight { get; set; }
        DataPoint? Left50PercentPoint { get; set; }
        DataPoint? Right50PercentPoint { get; set; }
        DataPoint? LeftTangent { get; set; }
        DataPoint? RightTangent { get; set; }
        double LeftTangentSlope { get; set; }
        double RightTangentSlope { get; set; }
        string PeakName { get; set; }
        DataPoint? ApexPoint { get; set; }
        PeakTypes Type { get; set; }
        IRiderBaseline RiderBaseline { get; set; }
        string CalibrationReference { get; set; }
        IImportedLibrarySearchResult CreateLibrarySearchHitResult();
        void AddLibrarySearchResult(IImportedLibrarySearchResult result);
    }

    public class CalibrationPoint
    {
        public DataPoint Point { get; set; }
        public double Weight { get; set; }
    }

    public class CalibrationAxis
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public string Label { get; set; }
        public string Unit { get; set; }
        public string Quantity { get; set; }
    }

    public interface IImportedCalibrationResult
    {
        string PeakName { get; set; }
        CalibrationPointsUsed PointSetUsed { get; set; }
        IEnumerable<CalibrationPoint> DirectPoints { get; }
        void AddDirectCalibrationPoint(DataPoint point, double weight);
        CalibrationAxis XAxis { get; }
        CalibrationAxis YAxis { get; }
        double Coeff0 { get; set; }
        double Coeff1 { get; set; }
        double Coeff2 { get; set; }
        double Coeff3 { get; set; }
        double Coeff4 { get; set; }
        double Coeff5 { get; set; }
        double Coeff6 { get; set; }
        CurveFitType FitType { get; set; }
        bool ForceZero { get; set; }
        bool LogLinear { get; set; }
        double StandardError { get; set; }
        int Order { get; set; }
        IAdditionalValueCollection AdditionalData { get; }
    }

    /// <summary>The results of one chromatogram being imported.</summary>
    public interface IChromatogramImport : IDisposable
    {
        IAdditionalValueMetaDataCollection AdditionalValueMetaData { get; }
        IImportedPeakDescription CreatePeakDescription(DataPoint left, DataPoint right);
        void AddPeak(IImportedPeakDescription peak);
        void AddGroup(string name, string calibrationReference);
        IImportedCalibrationResult CreateCalibrationResult();
        /// <summary>Adds the calibration and returns the id peaks refer to it by.</summary>
        string AddCalibrationResult(IImportedCalibrationResult result);
        IRiderBaseline CreateRiderBaseline(DataPoint end, DataPoint start);
        void Commit();
    }

    public interface IChromatogramImportData
    {
        void AddBaseline(DataPoint end, DataPoint start);
    }
}

namespace Brimerel.ImportFramework.ImportedResultsFramework
{
    using Brimerel.ImportFramework.BaseImportFramework.BaseImportTypes;
    using Brimerel.ImportFramework.BaseImportFramework.Interfaces;

    public static class NumericConstants
    {
        public const string GeneralFormat = "G";
    }

    public static class Utility
    {
        /// <summary>"name(a,b)": the name of a value of a variable with several arguments.</summary>
        public static string BuildName(string name, string[] arguments) => name + "(" + string.Join(",", arguments) + ")";
    }

    /// <summary>The import of an injection's results: chromatogram result sets, kept until Commit.</summary>
    public interface IInjectionImport : IDisposable
    {
        IChromatogramImport CreateChromatogramResultSet(IChromatogram chromatogram, string source);
        void Commit();
    }

    public static class InjectionImportExtensions
    {
        public static IInjectionImport CreateImportInterface(this IInjection injection) => new InjectionImport(injection);
    }

    internal sealed class InjectionImport : IInjectionImport
    {
        private readonly IInjection m_Injection;
        private readonly List<ChromatogramImport> m_Committed = new List<ChromatogramImport>();
        private bool m_Disposed;

        public InjectionImport(IInjection injection)
        {
            m_Injection = injection;
        }

        public IChromatogramImport CreateChromatogramResultSet(IChromatogram chromatogram, string source)
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(nameof(InjectionImport));
            }
            if (chromatogram == null || chromatogram.Injection != m_Injection)
            {
                throw new ArgumentException("The chromatogram is not one of the injection's.");
            }
            return new ChromatogramImport(chromatogram, source, m_Committed);
        }

        /// <summary>Stores the committed chromatogram results with their chromatograms and the injection's peaks.</summary>
        public void Commit()
        {
            foreach (ChromatogramImport import in m_Committed)
            {
                import.Chromatogram.ImportedResults[import.Source] = import;
                foreach (ImportedPeakDescription peak in import.Peaks)
                {
                    m_Injection.Peaks.Add(new ImportedPeak
                    {
                        Channel = import.Chromatogram.Signal?.Name,
                        Name = peak.PeakName,
                        RetentionTime = peak.ApexPoint?.X ?? (peak.Left.X + peak.Right.X) / 2,
                        Area = peak.TotalArea,
                        Height = peak.TotalHeight,
                        Amount = peak.Values.Where(v => v.Name == "amount").Select(v => Convert.ToDouble(v.Value, CultureInfo.InvariantCulture)).FirstOrDefault(),
                    });
                }
            }
            m_Committed.Clear();
        }

        public void Dispose()
        {
            m_Disposed = true;
        }
    }

    public sealed class ImportedPeakDescription : IImportedPeakDescription, IAdditionalValueCollection
    {
        private readonly AdditionalValueCollection m_Values = new AdditionalValueCollection();

        internal ImportedPeakDescription(DataPoint left, DataPoint right)
        {
            if (right.X < left.X)
            {
                throw new ArgumentException("A peak cannot end before it starts.");
            }
            Left = left;
            Right = right;
        }

        public DataPoint Left { get; }
        public DataPoint Right { get; }
        public double TotalArea { get; set; }
        public double TotalHeight { get; set; }
        public DataPoint? Left50PercentPoint { get; set; }
        public DataPoint? Right50PercentPoint { get; set; }
        public DataPoint? LeftTangent { get; set; }
        public DataPoint? RightTangent { get; set; }
        public double LeftTangentSlope { get; set; }
        public double RightTangentSlope { get; set; }
        public string PeakName { get; set; }
        public DataPoint? ApexPoint { get; set; }
        public PeakTypes Type { get; set; }
        public IRiderBaseline RiderBaseline { get; set; }
        public string CalibrationReference { get; set; }
        public List<IImportedLibrarySearchResult> LibrarySearchResults { get; } = new List<IImportedLibrarySearchResult>();
        public IEnumerable<AdditionalValue> Values => m_Values;

        public IImportedLibrarySearchResult CreateLibrarySearchHitResult() => new LibrarySearchResult();

        public void AddLibrarySearchResult(IImportedLibrarySearchResult result) => LibrarySearchResults.Add(result);

        public void Add(ImportCategory category, string name, object value) => m_Values.Add(category, name, value);

        public IEnumerator<AdditionalValue> GetEnumerator() => m_Values.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        private sealed class LibrarySearchResult : IImportedLibrarySearchResult
        {
            public double MatchId { get; set; }
            public string LibNameId { get; set; }
            public string SpectrumTitle { get; set; }
            public string SpectrumCommentId { get; set; }
        }
    }

    public sealed class ImportedCalibrationResult : IImportedCalibrationResult
    {
        private readonly List<CalibrationPoint> m_Points = new List<CalibrationPoint>();

        public string Id { get; internal set; }
        public string PeakName { get; set; }
        public CalibrationPointsUsed PointSetUsed { get; set; }
        public IEnumerable<CalibrationPoint> DirectPoints => m_Points;
        public void AddDirectCalibrationPoint(DataPoint point, double weight) => m_Points.Add(new CalibrationPoint { Point = point, Weight = weight });
        public CalibrationAxis XAxis { get; } = new CalibrationAxis();
        public CalibrationAxis YAxis { get; } = new CalibrationAxis();
        public double Coeff0 { get; set; }
        public double Coeff1 { get; set; }
        public double Coeff2 { get; set; }
        public double Coeff3 { get; set; }
        public double Coeff4 { get; set; }
        public double Coeff5 { get; set; }
        public double Coeff6 { get; set; }
        public CurveFitType FitType { get; set; }
        public bool ForceZero { get; set; }
        public bool LogLinear { get; set; }
        public double StandardError { get; set; }
        public int Order { get; set; }
        public IAdditionalValueCollection AdditionalData { get; } = new AdditionalValueCollection();
    }

    public sealed class ChromatogramImport : IChromatogramImport, IChromatogramImportData
    {
        private readonly List<ChromatogramImport> m_CommitTo;

        internal ChromatogramImport(IChromatogram chromatogram, string source, List<ChromatogramImport> commitTo)
        {
            Chromatogram = chromatogram;
            Source = source;
            m_CommitTo = commitTo;
        }

        public IChromatogram Chromatogram { get; }
        public string Source { get; }
        public IAdditionalValueMetaDataCollection AdditionalValueMetaData { get; } = new AdditionalValueMetaDataCollection();
        public List<ImportedPeakDescription> Peaks { get; } = new List<ImportedPeakDescription>();
        public List<KeyValuePair<string, string>> Groups { get; } = new List<KeyValuePair<string, string>>();
        public List<ImportedCalibrationResult> Calibrations { get; } = new List<ImportedCalibrationResult>();
        public List<KeyValuePair<DataPoint, DataPoint>> Baselines { get; } = new List<KeyValuePair<DataPoint, DataPoint>>();

        public IImportedPeakDescription CreatePeakDescription(DataPoint left, DataPoint right) => new ImportedPeakDescription(left, right);

        public void AddPeak(IImportedPeakDescription peak) => Peaks.Add((ImportedPeakDescription)peak);

        public void AddGroup(string name, string calibrationReference) => Groups.Add(new KeyValuePair<string, string>(name, calibrationReference));

        public IImportedCalibrationResult CreateCalibrationResult() => new ImportedCalibrationResult();

        public string AddCalibrationResult(IImportedCalibrationResult result)
        {
            ImportedCalibrationResult calibration = (ImportedCalibrationResult)result;
            calibration.Id = "cal" + (Calibrations.Count + 1).ToString(CultureInfo.InvariantCulture);
            Calibrations.Add(calibration);
            return calibration.Id;
        }

        public IRiderBaseline CreateRiderBaseline(DataPoint end, DataPoint start) => new RiderBaseline(start, end);

        public void AddBaseline(DataPoint end, DataPoint start) => Baselines.Add(new KeyValuePair<DataPoint, DataPoint>(start, end));

        /// <summary>Hands the results to the injection import, which stores them on its Commit.</summary>
        public void Commit()
        {
            if (!m_CommitTo.Contains(this))
            {
                m_CommitTo.Add(this);
            }
        }

        public void Dispose()
        {
        }

        private sealed class RiderBaseline : IRiderBaseline
        {
            public RiderBaseline(DataPoint start, DataPoint end)
            {
                Start = start;
                End = end;
            }

            public DataPoint Start { get; }
            public DataPoint End { get; }
        }
    }
}
