using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.Utilities.FluidicsAnalyzer.Applications
{
    /// <summary>
    /// This interface describes all properties and methods
    /// that are required to detect all or a specific application
    /// </summary>
    public interface IApplicationDetector
    {
        /// <summary>
        /// This method will search all possible applications in a given fluidic description
        /// </summary>
        /// <param name="description">The fluidic description, there will be searched for potential applications</param>
        /// <returns>The result of the application detection action</returns>
        /// <exception cref="ArgumentNullException">Thrown, if <paramref name="description"/> is null</exception>
        DetectApplicationResult DetectApplications(FluidicDescription description);

        /// <summary>
        /// This method will determine whether the specified application can be found in the given fluidic description
        /// </summary>
        /// <param name="description">The fluidic description, there will be searched for the specific application</param>
        /// <param name="applicationName">The name of the application, for example, "Tandem" or "InverseGradient"</param>
        /// <returns>The detected application, or null, if the specified application could not be detected within the fluidic description</returns>
        /// <exception cref="ArgumentNullException">Thrown, if <paramref name="description"/> is null</exception>
        /// <exception cref="ArgumentException">Thrown, if <paramref name="applicationName"/> is null or empty</exception>
        /// <exception cref="FluidicsAnalyzerException">Thrown, when <paramref name="applicationName"/> contains a unknown application name</exception>
        IApplicationInfo DetectApplication(FluidicDescription description, string applicationName);
    }

    /// <summary>
    /// This class is the base class for application detection.
    /// </summary>
    ///
    /// <example>
    /// <code>
    /// //When there is no specific application serached for
    /// var detector = new ApplicationDetector();
    /// 
    /// var result = detector.DetectApplications(description);
    /// 
    /// //in this case the tandem application is required for analysis
    /// var tandemInfo = detector.DetectApplication(description, "Tandem");
    /// </code>    /// 
    /// </example>
    ///
    internal class ApplicationDetector : IApplicationDetector
    {
        #region Fields and properties

        /// <summary>
        /// Keys are the only names DetectApplication accepts. The default string comparer is
        /// ordinal and case-sensitive, so "tandem" is rejected as unknown.
        /// </summary>
        private readonly IDictionary<string, GetApplicationFunc> m_GetApplicationFunctions;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Constructor of the application detector, that registers all
        /// applications which can be detected.
        /// </summary>
        public ApplicationDetector()
        {
            m_GetApplicationFunctions = new Dictionary<string, GetApplicationFunc>
            {
                {"Tandem", GetTandemInfo},
                {"InverseGradient", GetInverseGradientInfo}
            };
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Builds one analyzer and one set of valve state tuples and shares them across all
        /// registered applications. Each application appears at most once, taken from the first
        /// tuple that supports it, and the list is empty if none is found. The list order follows
        /// dictionary enumeration, which is not guaranteed.
        /// </summary>
        public DetectApplicationResult DetectApplications(FluidicDescription description)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }

            // The argument check stays outside the try, so ArgumentNullException reaches the
            // caller unwrapped. Everything inside is rethrown as FluidicsAnalyzerException.
            try
            {
                var valvePositionTuples = description.GetValveStateTuples();
                var analyzer = new FluidicsAnalyzer(description);
                // ToList forces evaluation inside the try. A lazy query would run after the
                // return, and its exceptions would escape the wrapping.
                var detectedApplications = m_GetApplicationFunctions.Values
                    .Select(func => analyzer.TryGetApplicationInfo(func, valvePositionTuples))
                    .Where(info => info != null)
                    .ToList();

                return new DetectApplicationResult { DetectedApplications = detectedApplications };
            }
            catch (Exception e)
            {
                throw new FluidicsAnalyzerException("An error occured while detecting a fluidics application", e);
            }
        }

        public IApplicationInfo DetectApplication(FluidicDescription description, string applicationName)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }
            if (string.IsNullOrEmpty(applicationName))
            {
                throw new ArgumentException("applicationName");
            }

            GetApplicationFunc func;
            // Unknown names are rejected before the try, so this exception is not wrapped a second
            // time.
            if (!m_GetApplicationFunctions.TryGetValue(applicationName, out func))
            {
                throw new FluidicsAnalyzerException("Unknown application name");
            }

            try
            {
                var valvePositionTuples = description.GetValveStateTuples();
                // Null when no valve state tuple yields the requested application.
                return new FluidicsAnalyzer(description).TryGetApplicationInfo(func, valvePositionTuples);
            }
            catch (Exception e)
            {
                throw new FluidicsAnalyzerException("An error occured while detecting a fluidics application", e);
            }
        }
        #endregion

        #region Private methods

        #region Applications
        /// <summary>
        /// Needs an inject valve and exactly two flow units. The analytical pump is the one with a
        /// path to the sampler valve, and the other becomes the reconditioning pump. If both reach
        /// it, the first in FlowUnits wins.
        /// </summary>
        private TandemInfo GetTandemInfo(FluidicsAnalyzer analyzer, IEnumerable<ValveState> valveStateTuple)
        {
            var samplerValve = analyzer.Description.GetInjectValve();
            if (samplerValve == null)
            {
                return null;
            }
            var flowUnits = analyzer.Description.FlowUnits.ToList();
            if (flowUnits.Count != 2)
            {
                return null;
            }
            IFlowUnit analyticalPump = null;
            IFlowUnit reconditioningPump = null;
            analyzer.SetValveStates(valveStateTuple);
            if (analyzer.HasPathBetween(flowUnits[0].OutPort, samplerValve))
            {
                analyticalPump = flowUnits[0];
                reconditioningPump = flowUnits[1];
            }
            else if (analyzer.HasPathBetween(flowUnits[1].OutPort, samplerValve))
            {
                analyticalPump = flowUnits[1];
                reconditioningPump = flowUnits[0];
            }
            else
            {
                return null;
            }
            // Besides the sampler valve, at least one further valve with exactly two states must
            // exist.
            if (analyzer.Description.Valves.Where(v => v != samplerValve && v.States.Count() == 2).ToList().Count == 0)
            {
                return null;
            }
            // Column paths depend on valve positions, so they are checked only after this tuple's
            // states are applied.
            analyzer.SetValveStates(valveStateTuple);
            if (analyzer.Description.Columns.FirstOrDefault(c => analyzer.HasPathBetween(samplerValve, c.InPort)) == null)
            {
                return null;
            }

            if (analyzer.Description.Columns.FirstOrDefault(c => analyzer.HasPathBetween(reconditioningPump, c.InPort)) == null)
            {
                return null;
            }
            return new TandemInfo { AnalyticalPumpFlowUnit = analyticalPump, ReconditioningPumpFlowUnit = reconditioningPump, FluidicDescription = analyzer.Description };
        }

        /// <summary>
        /// Applies the tuple's valve states first, so every path check below sees this combination.
        /// </summary>
        private IApplicationInfo GetInverseGradientInfo(FluidicsAnalyzer analyzer, IEnumerable<ValveState> valvePositionTuple)
        {
            analyzer.SetValveStates(valvePositionTuple);

            var samplerValve = analyzer.Description.GetInjectValve();
            if (samplerValve == null)
            {
                return null;
            }

            IFlowUnit analyticalPumpFlowUnit = null;
            IFlowUnit inverseGradientFlowUnit = null;
            IDetector usedDetector = null;
            ITee usedTee = null;

            // Tees are tried in description order and the first that qualifies is used. It needs a
            // detector downstream of its out port and exactly two flow units feeding that port,
            // one of which also reaches the sampler valve.
            foreach (var tee in analyzer.Description.Tees.Where(t => analyzer.HasPathBetween(samplerValve, t)))
            {
                // Overwritten on each tee. It is only returned together with the pumps and tee set
                // in the same iteration before the break.
                usedDetector = analyzer.Description.Detectors.FirstOrDefault(d => analyzer.HasPathBetween(tee.OutPort, d.InPort));
                if (usedDetector == null)
                {
                    continue;
                }
                var flowUnits = analyzer.Description.FlowUnits.Where(s => analyzer.HasPathBetween(s.OutPort, tee.OutPort)).ToList();
                if (flowUnits.Count == 2)
                {
                    if (analyzer.HasPathBetween(flowUnits[0].OutPort, samplerValve))
                    {
                        analyticalPumpFlowUnit = flowUnits[0];
                        inverseGradientFlowUnit = flowUnits[1];
                        usedTee = tee;
                        break;
                    }

                    if (analyzer.HasPathBetween(flowUnits[1].OutPort, samplerValve))
                    {
                        analyticalPumpFlowUnit = flowUnits[1];
                        inverseGradientFlowUnit = flowUnits[0];
                        usedTee = tee;
                        break;
                    }
                }
            }

            // Both pumps are assigned together, so this also covers the case where no tee
            // qualified.
            if (analyticalPumpFlowUnit == null || inverseGradientFlowUnit == null)
            {
                return null;
            }

            return new InverseGradientInfo { AnalyticalPumpFlowUnit = analyticalPumpFlowUnit, InverseGradientFlowUnit = inverseGradientFlowUnit, Detector = usedDetector, SamplerValve = samplerValve, FluidicDescription = analyzer.Description, UsedTee = usedTee };
        }

        private IEnumerable<IApplicationInfo> GetAllInfos(FluidicsAnalyzer analyzer, IEnumerable<IList<ValveState>> valvePositionTuples)
        {
            return m_GetApplicationFunctions.Values.Select(func => analyzer.TryGetApplicationInfo(func, valvePositionTuples))
                .Where(info => info != null);
        }
        #endregion
        #endregion

        #region Delegates
        /// <summary>
        /// Returns null when the application is not found for the given valve states.
        /// Implementations may change the analyzer's valve states.
        /// </summary>
        internal delegate IApplicationInfo GetApplicationFunc(FluidicsAnalyzer analyzer, IEnumerable<ValveState> valvePositionTuple);
        #endregion
    }
}
