/*
 * Turns an instrument method script into a summary of its timing, acquisition channels and inject
 * volume unit, and lists the steps the symbol hierarchy cannot run. The extension method checks
 * the method and passes its stages and root symbol to the internal overload. That overload first
 * finds the first and last timed points, then collects channels through GetChannels. A second pass
 * assigns acquisition times, adds virtual channels and reads the inject unit; channels left
 * without valid times are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Brimerel.Torrerix.Sdk.Instruments.Symbols;
using Brimerel.Torrerix.Sdk.Interfaces.Data;
using Brimerel.Torrerix.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Torrerix.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Torrerix.Sii.Implementation;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Properties;

namespace Brimerel.Torrerix.Sii.Utilities
{
    public static class Parser
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Parser));

        /// <summary>
        /// Extracts the method properties.
        /// </summary>
        public static ISiiMethodProperties GetMethodProperties(this IInstrumentMethod method)
        {
            try
            {
                // A missing method or a method without a script ends in SiiControlException, which
                // the catch below logs as fatal and rethrows unchanged, rather than in a null
                // result.
                if (method != null && method.Script != null)
                {
                    s_Logger.InfoFormat("Parser:GetMethodProperties for {0}", method.Url);
                    return GetMethodProperties(method.Script.Stages, method.Script.RootSymbol);
                }
                else
                {
                    s_Logger.Error("Get GetMethodProperties failed: method is empty");
                    throw new SiiControlException(Resource.ERR_EmptyMethod);
                }
            }
            catch (Exception e)
            {
                s_Logger.Fatal(e);
                throw;
            }
        }

        /// <summary>
        /// Extracts the method properties.
        /// </summary>
        internal static SiiMethodProperties GetMethodProperties(IStageList stages, ISymbol root)
        {
            // MinValue marks a time that no timed step has set yet; if the script has only initial
            // time steps, both values stay MinValue.
            SiiMethodProperties methodProperties = new SiiMethodProperties {
                StartTime = TimeSpan.MinValue,
                StopTime = TimeSpan.MinValue
            };

            // find start, stop time of method
            foreach (IStage stage in stages)
            {
                // Time steps are visited stage by stage in list order, so StartTime becomes the
                // first non-initial time met and StopTime the last one met, which is the latest
                // only if the times ascend.
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    if (!timeStep.Time.IsInitial)
                    {
                        if (methodProperties.StartTime == TimeSpan.MinValue)
                        {
                            // Seconds are scaled by 1e7 into TimeSpan ticks of 100 ns, so 2.5 s
                            // becomes 25,000,000 ticks; the cast drops any fraction of a tick.
                            methodProperties.StartTime = new TimeSpan((long)(timeStep.Time.Seconds * 1e7));
                        }

                        methodProperties.StopTime = new TimeSpan((long)(timeStep.Time.Seconds * 1e7));
                    }
                }
            }

            var channels2D = new List<MethodChannel2DProperties>();
            var channels3D = new List<MethodChannel3DProperties>();
            // Channels are split into 2D and 3D working lists by Is3DChannel, and reach the result
            // only through the filter after the second pass.
            foreach (IChannel channel in GetChannels(root))
            {
                if (channel.Is3DChannel)
                {
                    channels3D.Add(new MethodChannel3DProperties(channel));
                }
                else
                {
                    channels2D.Add(new MethodChannel2DProperties(channel));
                }
            }

            foreach (IStage stage in stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    // Initial time steps have no time of their own, so their steps take the
                    // method's first timed point as start and its last as stop.
                    TimeSpan start = timeStep.Time.IsInitial ?
                        methodProperties.StartTime :
                        new TimeSpan((long)(timeStep.Time.Seconds * 1e7));

                    TimeSpan stop = timeStep.Time.IsInitial ?
                        methodProperties.StopTime :
                        new TimeSpan((long)(timeStep.Time.Seconds * 1e7));

                    foreach (IStep step in timeStep.Steps)
                    {
                        if (step != null && step.Symbol != null)
                        {
                            foreach (MethodChannel2DProperties channel in channels2D)
                            {
                                // A channel's own acquisition command or the general System.AcqOn
                                // or System.AcqOff applies; the general ones hit every channel at
                                // once, and later matching steps overwrite earlier times, so the
                                // last on or off in script order wins.
                                if (step.Symbol.Path == channel.AcqOnCommand || step.Symbol.Path == "System.AcqOn")
                                {
                                    channel.StartTime = start;
                                }
                                else if (step.Symbol.Path == channel.AcqOffCommand || step.Symbol.Path == "System.AcqOff")
                                {
                                    channel.StopTime = stop;
                                }
                            }

                            foreach (MethodChannel3DProperties channel3D in channels3D)
                            {
                                if (step.Symbol.Path == channel3D.AcqOnCommand || step.Symbol.Path == "System.AcqOn")
                                {
                                    channel3D.StartTime = start;
                                }
                                else if (step.Symbol.Path == channel3D.AcqOffCommand || step.Symbol.Path == "System.AcqOff")
                                {
                                    channel3D.StopTime = stop;
                                }
                            }

                            // A virtual channel is built from the step's Name, Formula, Unit and
                            // Evaluate parameters and goes straight into the result, bypassing the
                            // final filter, with the method's stop time rather than the step's.
                            if (step.Symbol.Name == "VirtualChannel")
                            {
                                string name = step.Parameters["Name"].Expression.ValueAsString;
                                string path = step.Parameters["Formula"].Expression.ToString(0);
                                string unit = step.Parameters["Unit"].Expression.ValueAsString;
                                IExpression evaluate = step.Parameters["Evaluate"].Expression;

                                SiiChannelType type = SiiChannelType.Unknown;
                                // An Evaluate value of exactly 1 gives Counts, any other numeric
                                // value gives Absorbance, and a non-numeric value leaves the type
                                // Unknown.
                                if (evaluate.ValueIsDouble)
                                {
                                    type = evaluate.ValueAsDouble == 1 ? SiiChannelType.Counts : SiiChannelType.Absorbance;
                                }

                                // The formula text is looked up as a symbol path under the root to
                                // find the source channel.
                                ISymbol sourceChannel = root.FindChild(path);
                                methodProperties.Channels2D.Add(new MethodChannel2DProperties(name, sourceChannel, unit, type, start, methodProperties.StopTime));
                            }

                            if (step.StepType == StepType.Command_With_Properties && step.Symbol.Name == "Inject")
                            {
                                // Volume is looked up as a sibling of the Inject command under the
                                // same parent; if it is absent or not a NumericProperty, the unit
                                // is left unchanged.
                                NumericProperty volumeProperty = step.Symbol.Parent.FindChild("Volume") as NumericProperty;
                                
                                // Lacking support for injectors such as:
                                // millilinks injector where volume is in microlinks
                                // or if Volume is a string representing units, eg '20' ul
                                // So the other constraint is that the inject must be from the software vault
                                // for any Volume Unit parsing as the convertible string may not
                                // have the same units.
                                if (volumeProperty != null)
                                {
                                    // Differing units across several inject commands are only
                                    // logged; the unit of the last inject found still overwrites
                                    // the earlier one.
                                    if (methodProperties.InjectVolumeUnit != volumeProperty.CmType.Unit && !string.IsNullOrEmpty(methodProperties.InjectVolumeUnit))
                                    {
                                        s_Logger.Error("Methods with several inject commands and different volume units are not supported");
                                    }

                                    methodProperties.InjectVolumeUnit = volumeProperty.CmType.Unit;
                                    s_Logger.Debug("Found inject command: Volume unit is " + methodProperties.InjectVolumeUnit);
                                }
                            }
                        }
                    }
                }
            }

            foreach (MethodChannel2DProperties channel2D in channels2D)
            {
                // A channel is kept only if its start rose above MinValue and its stop is below
                // MaxValue, so a channel started only by an initial step in a method with no timed
                // steps inherits MinValue and is dropped.
                if (channel2D.StartTime > TimeSpan.MinValue && channel2D.StopTime < TimeSpan.MaxValue)
                {
                    methodProperties.Channels2D.Add(channel2D);
                }
            }

            foreach (MethodChannel3DProperties channel3D in channels3D)
            {
                if (channel3D.StartTime > TimeSpan.MinValue && channel3D.StopTime < TimeSpan.MaxValue)
                {
                    methodProperties.Channels3D.Add(channel3D);
                }
            }

            return methodProperties;
        }
        
        /// <summary>
        /// Extract unsupported steps.
        /// </summary>
        internal static List<IStep> GetIncompatibleMethodSteps(IStageList stages, ISymbol root)
        {
            List<IStep> incompatibleSteps = new List<IStep>();
            foreach (IStage stage in stages)
            {
                foreach (ITimeStep timeStep in stage.TimeSteps)
                {
                    foreach (IStep step in timeStep.Steps)
                    {
                        // Command steps are incompatible only when their symbol path has no match
                        // under the root, every Method_Call step is incompatible, and all other
                        // step types are accepted.
                        switch (step.StepType)
                        {
                            case StepType.Command:
                            case StepType.Command_With_Properties:
                                // Check existence in hierarchy
                                if (null == root.FindChild(step.Symbol.Path))
                                {
                                    incompatibleSteps.Add(step);
                                }
                                break;
                            case StepType.Method_Call:
                                incompatibleSteps.Add(step);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            return incompatibleSteps;
        }

        #region Helpers
        /// <summary>
        /// Walks the symbol tree depth first in child order: channels are collected without looking
        /// inside them, devices are searched recursively, and any other child is skipped together
        /// with its whole subtree.
        /// </summary>
        internal static List<IChannel> GetChannels(ISymbol parent)
        {
            List<IChannel> channels = new List<IChannel>();

            foreach (ISymbol child in parent.Children)
            {
                if (child is IChannel)
                {
                    channels.Add((IChannel)child);
                }
                else if (child is IDevice)
                {
                    channels.AddRange(GetChannels(child));
                }
            }
            return channels;
        }
        #endregion
    }
}
