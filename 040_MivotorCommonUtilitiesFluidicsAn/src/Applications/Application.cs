using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer.Applications
{
    /// <summary>
    /// This interface is the base for all applications. All applications must have a 
    /// human readable name and a reference to the fluidic description they rely on.
    /// </summary>
    public interface IApplicationInfo
    {
        string Name
        {
            get;
        }

        FluidicDescription FluidicDescription
        {
            get;
        }
    }

    /// <summary>
    /// This class encapsulates the required components for a <see cref="IApplicationInfo"/>
    /// of type <see cref="InverseGradientInfo"/>.
    /// </summary>
    public class InverseGradientInfo : IApplicationInfo
    {
        /// <summary>
        /// The name of the application.
        /// </summary>
        /// <value>Always "InverseGradient"</value>
        public string Name
        {
            // Must stay equal to the "InverseGradient" key registered in ApplicationDetector,
            // because DetectApplication looks applications up by that string.
            get { return "InverseGradient"; }
        }

        /// <summary>
        /// This is the <see cref="IFlowUnit"/> of the analytical pump.
        /// </summary>
        public IFlowUnit AnalyticalPumpFlowUnit { get; internal set; }

        /// <summary>
        /// This is the <see cref="IFlowUnit"/> of the inverse gradient pump.
        /// </summary>
        public IFlowUnit InverseGradientFlowUnit { get; internal set; }

        /// <summary>
        /// This is the <see cref="IDetector"/> which is used to perform the
        /// inverse gradient methodology.
        /// </summary>
        public IDetector Detector { get; internal set; }

        /// <summary>
        /// This component is the <see cref="ITee"/> which is required to
        /// connect the <see cref="Detector"/>, the <see cref="AnalyticalPumpFlowUnit"/>
        /// and the <see cref="InverseGradientFlowUnit"/>.
        /// </summary>
        public ITee UsedTee { get; set; }

        /// <summary>
        /// This component is required to connect the <see cref="AnalyticalPumpFlowUnit"/>
        /// to the <see cref="InverseGradientFlowUnit"/>.
        /// </summary>
        public IValve SamplerValve { get; internal set; }

        /// <summary>
        /// This the reference to the fluidics description the application relies on.
        /// </summary>
        public FluidicDescription FluidicDescription { get; set; }
    }

    /// <summary>
    /// This class encapsulates the required components for a <see cref="IApplicationInfo"/>
    /// of type <see cref="TandemInfo"/>.
    /// </summary>
    public class TandemInfo : IApplicationInfo
    {
        /// <summary>
        /// The name of the application.
        /// </summary>
        /// <value>Always "Tandem"</value>
        public string Name
        {
            // Must stay equal to the "Tandem" key registered in ApplicationDetector.
            get { return "Tandem"; }
        }

        /// <summary>
        /// This is the <see cref="IFlowUnit"/> of the analytical pump.
        /// </summary>
        public IFlowUnit AnalyticalPumpFlowUnit { get; set; }

        /// <summary>
        /// This is the <see cref="IFlowUnit"/> of the reconditioning pump.
        /// </summary>
        public IFlowUnit ReconditioningPumpFlowUnit { get; set; }

        /// <summary>
        /// This the reference to the fluidics description the application relies on.
        /// </summary>
        public FluidicDescription FluidicDescription { get; set; }
    }

    /// <summary>
    /// This result of the application detection
    /// </summary>
    public class DetectApplicationResult
    {
        /// <summary>
        /// A collection of <see cref="IApplicationInfo"/> that was
        /// detected in a fluidic description
        /// </summary>
        public IList<IApplicationInfo> DetectedApplications { get; set; }

        /// <summary>
        /// Create an empty <see cref="DetectApplicationResult"/>
        /// </summary>
        /// <returns>The result indicating that no Application could be detected</returns>
        public static DetectApplicationResult Empty()
        {
            // An empty array instead of null lets callers enumerate the result directly. Because
            // the array has a fixed size, calling Add or Remove on it throws
            // NotSupportedException.
            return new DetectApplicationResult { DetectedApplications = new IApplicationInfo[0] };
        }
    }

    internal static class FluidicsAnalyzerExtensions
    {
        /// <summary>
        /// Tries the valve state tuples in order and returns the first non-null info. Select is
        /// lazy, so FirstOrDefault stops after the first match and later tuples are never applied
        /// to the analyzer. Returns null if the sequence is empty or no tuple yields the
        /// application. The same analyzer is reused for every attempt, so each function must set
        /// the valve states it depends on.
        /// </summary>
        public static IApplicationInfo TryGetApplicationInfo(this FluidicsAnalyzer analyzer,
            ApplicationDetector.GetApplicationFunc getApplicationFunc,
            IEnumerable<IList<ValveState>> valvePositionTuples)
        {
            return valvePositionTuples.Select(tuple => getApplicationFunc.Invoke(analyzer, tuple)).FirstOrDefault(info => info != null);
        }
    }
}
