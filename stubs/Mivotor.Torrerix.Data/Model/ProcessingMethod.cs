// Stand-in for the Torrerix data model: the processing method's components and peak groups with
// their identification and calibration, and its detection settings, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Common.DataTypes;

namespace Mivotor.Torrerix.Data
{
    public enum CurveFitType { Linear, Quadratic, Cubic, Polynomial, PointToPoint, Exponential, LogLog, CurveFitLinear = Linear }
    public enum CalibrationComputeMode { Ignored, Simple, FixedResponseFactor, Number, NamedGroup }
    public enum CalibrationBaseFunction { ConcentrationLinear, ConcentrationLogInt, LogConcentrationLogInt }
    public enum CalibrationWeight { Constant, ConcentrationSquare, ConecentrationSquarePerArea, OnePerArea_Squared, OnePerStdDev_Squared }
    public enum CalibrationZeroType { OriginAsPoint, ThroughOrigin, ForceZero, Offset }
    public enum IntegrationType { PeakArea, PeakHeight }
    public enum ComponentMatch { Best, First, Nearest }
    public enum RetentionInterpretation { Time, Period }
    public enum WindowInterpretation { Absolute, Retention }
    public enum StandardMethodType { External, Internal }
    public enum InternalStandardType { None, ManualCalibrationISTD }
    public enum PeakGroupEvaluation { SumGroup, AverageGroup }
    public enum PeakGroupType { Named, Time, MultiTime }
    public enum DetectionAlgorithmMode { Cobra, Agile1 }
    public enum DetectionParameterOnOff { Off = 0, On = 1 }
    public enum SmartDetectionParameterName { GroupEventAreaStart, GroupEventAreaEnd, Integration, SpikeRemoval, InhibitIntegrationTime, MinArea, MinHeight, Suppress, Negative, RejectArea, RejectHeight, RejectWidth }
    public enum AtlasDetectionParameterName { None, Width, Threshold, MinArea, MinHeight, MinWidth, MinMinRatio, SpikeRemoval, BaseLine, BaseLineTime, MaxWidth, InhibitIntegrationTime, Integration, Zero, Threshholdstart }

    public class Integration
    {
        public IntegrationType Type { get; set; }
    }

    /// <summary>How a peak or group is calibrated.</summary>
    public class CalibrationType
    {
        private readonly IPeakIdentification m_Owner;
        private IPeakIdentification m_Reference;

        public CalibrationType(IPeakIdentification owner)
        {
            m_Owner = owner;
        }

        public CalibrationComputeMode Mode { get; set; } = CalibrationComputeMode.Simple;
        public CurveFitType CurveFitType { get; set; }
        public DataProperty<double> PolynomOrder { get; } = new DataProperty<double>();
        public DataProperty<double> ManualC0 { get; } = new DataProperty<double>();
        public CalibrationBaseFunction BaseFunction { get; set; }
        public CalibrationWeight Weight { get; set; }
        public CalibrationZeroType ZeroType { get; set; }

        /// <summary>The peak or group whose calibration this one uses. A chain of such references is refused.</summary>
        public IPeakIdentification PeakIdentificationUsedForCalibration
        {
            get { return m_Reference; }
            set
            {
                if (value == m_Owner || value?.CalibrationType.PeakIdentificationUsedForCalibration != null)
                {
                    throw new InvalidOperationException("A calibration cannot refer to a peak that itself refers to another peak.");
                }
                m_Reference = value;
            }
        }

        public override string ToString() => CurveFitType + ", " + Weight + ", " + ZeroType;
    }

    public partial interface IPeakIdentification
    {
        TextProperty Channel { get; }
        Integration Integration { get; }
        CalibrationType CalibrationType { get; }
        DataProperty<double> Factor { get; }
    }

    public class Retention
    {
        public Retention(DataProperty<double> time)
        {
            Time = time;
        }

        /// <summary>The expected retention time (minutes): the component's RetentionTime.</summary>
        public DataProperty<double> Time { get; }
        public RetentionInterpretation Interpretation { get; set; }
        public bool IsReferenceComponent { get; set; }
    }

    public class Window
    {
        public DataProperty<double> Width { get; } = new DataProperty<double>();
        public WindowInterpretation Interpretation { get; set; }
        public ComponentMatch ComponentMatch { get; set; }
    }

    public class StandardMethod
    {
        public StandardMethodType MethodType { get; set; }
        public bool IsISTDComponent { get; set; }
        public InternalStandardType InternalStandardType { get; set; }
        public IComponent AssociatedISTDComponent { get; set; }
    }

    public partial interface IComponent : IPeakIdentification
    {
        ICustomFieldValueCollection CustomFieldValues { get; }
        StandardMethod StandardMethod { get; }
        Retention Retention { get; }
        Window Window { get; }
        TextProperty ConcentrationUnit { get; }
        ICustomFieldValueCollection ConcentrationValues { get; }
        ObjectProperty<List<IPeakGroup>> ReferencedPeakGroups { get; }
        Mivotor.Torrerix.Data.Utilities.ComponentType ComponentType { get; set; }
        void SetSinglePeakGroupReference(string groupName);
    }

    public partial class Component
    {
        private readonly IProcessingMethod m_Method;
        private CalibrationType m_CalibrationType;
        private Retention m_Retention;

        internal Component(string name, IProcessingMethod method, ComponentCollection components) : this(name)
        {
            m_Method = method;
            CustomFieldValues = new CustomFieldValueCollection(components.CustomFieldCollection);
            ConcentrationValues = new CustomFieldValueCollection(components.ConcentrationLevelCollection, f => new ConcentrationLevelValue(f));
        }

        public TextProperty Channel { get; } = new TextProperty();
        public Integration Integration { get; } = new Integration();
        public CalibrationType CalibrationType => m_CalibrationType ?? (m_CalibrationType = new CalibrationType(this));
        public DataProperty<double> Factor { get; } = new DataProperty<double>();
        public ICustomFieldValueCollection CustomFieldValues { get; private set; } = new CustomFieldValueCollection(new CustomFieldCollection());
        public StandardMethod StandardMethod { get; } = new StandardMethod();
        public Retention Retention => m_Retention ?? (m_Retention = new Retention(RetentionTime));
        public Window Window { get; } = new Window();
        public TextProperty ConcentrationUnit { get; } = new TextProperty();
        public ICustomFieldValueCollection ConcentrationValues { get; private set; } = new CustomFieldValueCollection(new CustomFieldCollection());
        public ObjectProperty<List<IPeakGroup>> ReferencedPeakGroups { get; } = new ObjectProperty<List<IPeakGroup>>();
        public Mivotor.Torrerix.Data.Utilities.ComponentType ComponentType { get; set; }

        /// <summary>The name of the one group the component belongs to (set by SetSinglePeakGroupReference).</summary>
        public string SinglePeakGroupName { get; private set; }

        /// <summary>
        /// Makes the group of that name the only group the component belongs to: the method's group of
        /// the name when it has one already, else none (the name is kept).
        /// </summary>
        public void SetSinglePeakGroupReference(string groupName)
        {
            SinglePeakGroupName = groupName;
            IPeakGroup group = m_Method?.PeakGroups.FirstOrDefault(g => g.Name == groupName);
            ReferencedPeakGroups.Value = group == null ? new List<IPeakGroup>() : new List<IPeakGroup> { group };
        }
    }

    /// <summary>A peak group: peaks evaluated together (by name, time window or list of windows).</summary>
    public interface IPeakGroup : IPeakIdentification
    {
        TextProperty Name { get; }
        DataProperty<double> IncludeIdentifiedPeaks { get; }
        DataProperty<double> StartTime { get; }
        DataProperty<double> EndTime { get; }
        PeakGroupEvaluation GroupEvaluation { get; set; }
        PeakGroupType GroupType { get; set; }
    }

    public class PeakGroup : IPeakGroup
    {
        public PeakGroup(string name)
        {
            Name.Value = name;
            CalibrationType = new CalibrationType(this);
        }

        public TextProperty Name { get; } = new TextProperty();
        public TextProperty Channel { get; } = new TextProperty();
        public Integration Integration { get; } = new Integration();
        public CalibrationType CalibrationType { get; }
        public DataProperty<double> Factor { get; } = new DataProperty<double>();
        public DataProperty<double> IncludeIdentifiedPeaks { get; } = new DataProperty<double>();
        public DataProperty<double> StartTime { get; } = new DataProperty<double>();
        public DataProperty<double> EndTime { get; } = new DataProperty<double>();
        public PeakGroupEvaluation GroupEvaluation { get; set; }
        public PeakGroupType GroupType { get; set; }
    }

    public interface IPeakGroupCollection : IList<IPeakGroup>
    {
        /// <summary>A new group of the name (not yet in the collection).</summary>
        IPeakGroup CreatePeakGroup(string name);
    }

    internal class PeakGroupCollection : List<IPeakGroup>, IPeakGroupCollection
    {
        public IPeakGroup CreatePeakGroup(string name) => new PeakGroup(name);
    }

    public interface IComponentCollection : IList<IComponent>
    {
        /// <summary>The concentration levels (one per standard): their short name is the level's name.</summary>
        ConcentrationLevelCollection ConcentrationLevelCollection { get; }

        ICustomFieldCollection CustomFieldCollection { get; }

        /// <summary>Adds a new component and returns it.</summary>
        object AddNew();
    }

    public class ConcentrationLevelCollection : CustomFieldCollection
    {
        public void Add(string name, string reference)
        {
            Add(new CustomField(reference, name, name, new TypeNumeric()));
        }
    }

    internal class ComponentCollection : List<IComponent>, IComponentCollection
    {
        private readonly IProcessingMethod m_Method;

        public ComponentCollection(IProcessingMethod method)
        {
            m_Method = method;
        }

        public ConcentrationLevelCollection ConcentrationLevelCollection { get; } = new ConcentrationLevelCollection();

        public ICustomFieldCollection CustomFieldCollection { get; } = new CustomFieldCollection();

        public object AddNew()
        {
            Component component = new Component("Component " + (Count + 1), m_Method, this);
            Add(component);
            return component;
        }
    }

    public interface ISmartDetectionSetting
    {
        SmartDetectionParameterName ParameterName { get; set; }
        DataProperty<double> RetentionTime { get; }
        DataProperty<double> ParameterValue { get; }
        TextProperty Channel { get; }
    }

    public class SmartDetectionSetting : ISmartDetectionSetting
    {
        public SmartDetectionParameterName ParameterName { get; set; }
        public DataProperty<double> RetentionTime { get; } = new DataProperty<double>();
        public DataProperty<double> ParameterValue { get; } = new DataProperty<double>();
        public TextProperty Channel { get; } = new TextProperty();
    }

    public class SmartDetection
    {
        public IList<ISmartDetectionSetting> SmartDetectionSettings { get; } = new List<ISmartDetectionSetting>();
    }

    public interface IAtlasDetectionSetting
    {
        AtlasDetectionParameterName ParameterName { get; set; }
        DataProperty<double> RetentionTime { get; }
        DataProperty<double> ParameterValue { get; }
        TextProperty Channel { get; }
    }

    internal class AtlasDetectionSetting : IAtlasDetectionSetting
    {
        public AtlasDetectionParameterName ParameterName { get; set; }
        public DataProperty<double> RetentionTime { get; } = new DataProperty<double>();
        public DataProperty<double> ParameterValue { get; } = new DataProperty<double>();
        public TextProperty Channel { get; } = new TextProperty();
    }

    public class AtlasDetectionSettingCollection : List<IAtlasDetectionSetting>
    {
        /// <summary>A new setting, not yet in the collection.</summary>
        public IAtlasDetectionSetting CreateNew() => new AtlasDetectionSetting();
    }

    public class AtlasDetection
    {
        public AtlasDetectionSettingCollection AtlasDetectionSettings { get; } = new AtlasDetectionSettingCollection();
    }

    public partial interface IProcessingMethod
    {
        TextProperty Title { get; }
        IPeakGroupCollection PeakGroups { get; }
        SmartDetection SmartDetection { get; }
        AtlasDetection AtlasDetection { get; }
        DetectionAlgorithmMode DetectionAlgorithm { get; set; }
    }

    public partial class ProcessingMethod
    {
        private IComponentCollection m_Components;

        public ProcessingMethod(string name, ISequence parent) : this(name)
        {
            Parent = parent;
        }

        public TextProperty Title { get; } = new TextProperty();
        public IPeakGroupCollection PeakGroups { get; } = new PeakGroupCollection();
        public SmartDetection SmartDetection { get; } = new SmartDetection();
        public AtlasDetection AtlasDetection { get; } = new AtlasDetection();
        public DetectionAlgorithmMode DetectionAlgorithm { get; set; }
    }
}

namespace Mivotor.Torrerix.Data.Utilities
{
    /// <summary>What a component of a processing method stands for.</summary>
    public enum ComponentType { Peak, Group }
}
