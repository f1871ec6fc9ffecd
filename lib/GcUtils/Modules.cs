using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CmHelpers;
using CmHelpers.ConstraintController;
using GcUtils.ConfigurationHelper;
using GcUtils.Defines;
using GcUtils.GcRampHelper;
using Mivotor.Torrerix.Symbols;

namespace GcUtils.Modules
{
    /// <summary>What a GC module reports of its driver: the debug dump.</summary>
    public interface IDriverInfo
    {
        void DumpWithTime(string line, params object[] args);
    }

    /// <summary>A module of a GC driver (oven, inlet, detector...), with its sub-modules and method checks.</summary>
    public interface IGcModule
    {
        IEnumerable<IGcModule> ChildModules { get; }
        IList<IConstraintController> ConstraintControllers { get; }
        IDevice DDKDevice { get; }
        bool IsAcquiring { get; }
        Location Location { get; }
        void Init(IDriverInfo driver, IDevice owner);
        bool Connect();
        bool Disconnect();
        void ExecuteSemanticCheck(IRunContext runContext);
        void ExecuteRunTimeChecks(IRunContext runContext);
        string NotReadyCause();
        bool ReadyForInject();
    }

    /// <summary>A property every GC detector module has: the structure it sits in and its id there.</summary>
    public struct GeneralProperty
    {
        public GeneralProperty(string device, StandardPropertyID id)
            : this()
        {
            Device = device;
            ID = id;
        }

        /// <summary>The structure (below the module's device) that holds the property.</summary>
        public string Device { get; private set; }
        public StandardPropertyID ID { get; private set; }
    }

    /// <summary>The set points of the general GC module structures.</summary>
    public static class GeneralProperties
    {
        public static readonly GeneralProperty Temperature = new GeneralProperty("Temperature", StandardPropertyID.Nominal);
        public static readonly GeneralProperty MakeupFlow = new GeneralProperty("MakeupFlow", StandardPropertyID.Nominal);
        public static readonly GeneralProperty H2Flow = new GeneralProperty("H2Flow", StandardPropertyID.Nominal);
        public static readonly GeneralProperty AirFlow = new GeneralProperty("AirFlow", StandardPropertyID.Nominal);
        public static readonly GeneralProperty AirBottomFlow = new GeneralProperty("AirBottomFlow", StandardPropertyID.Nominal);
        public static readonly GeneralProperty RefFlow = new GeneralProperty("RefFlow", StandardPropertyID.Nominal);
    }

    /// <summary>
    /// Turns the steps a method has for a set point (assignments and ramps) into a GC ramp:
    /// initial value and hold, then per ramp rate, target and hold (up to the method's end).
    /// </summary>
    public class RampHandler
    {
        readonly PropertyConfig m_Config;

        public RampHandler(IProperty nominal, PropertyConfig config, RampAttributes attributes)
        {
            Nominal = nominal;
            m_Config = config;
            Attributes = attributes;
            ExecuteHoldTimeCheckForConstantRamp = true;
        }

        public IProperty Nominal { get; private set; }
        public RampAttributes Attributes { get; private set; }
        /// <summary>Whether the hold time of a method that only holds one value is checked too.</summary>
        public bool ExecuteHoldTimeCheckForConstantRamp { get; set; }

        /// <summary>The ramp of the set point in the method (null when the method does not set it).</summary>
        public Ramp ExtractRampFromRunContext(IRunContext runContext)
        {
            return ExtractRampFromRunContext(runContext, true);
        }

        /// <summary>
        /// The ramp of the set point in the method; with convertToDeviceUnit the values and rates
        /// are given in the device's unit instead of the user's.
        /// </summary>
        public Ramp ExtractRampFromRunContext(IRunContext runContext, bool convertToDeviceUnit)
        {
            if (runContext == null || runContext.ProgramSteps == null || Nominal == null)
            {
                return null;
            }
            var steps = runContext.ProgramSteps
                .Where(s => (s is IPropertyAssignmentStep && ((IPropertyAssignmentStep)s).Property == Nominal)
                    || (s is IRampStep && ((IRampStep)s).Property == Nominal))
                .OrderBy(s => s.RetentionTime.HundredthSeconds).ToList();
            if (steps.Count == 0)
            {
                return null;
            }
            double factor = 1.0;
            if (convertToDeviceUnit && m_Config != null)
            {
                var conversion = new UnitConversion();
                if (m_Config.UserDefinedUnit != m_Config.DeviceUnit && conversion.PhysUnitIsConvertible(m_Config.UserDefinedUnit, m_Config.DeviceUnit))
                {
                    factor = conversion.PhysUnitConvert(m_Config.UserDefinedUnit, m_Config.DeviceUnit, 1.0);
                }
            }

            var ramp = new Ramp();
            double segmentEnd = 0.0;
            foreach (IProgramStep step in steps)
            {
                double time = step.RetentionTime.Minutes;
                var rampStep = step as IRampStep;
                RampStep segment;
                if (rampStep != null)
                {
                    double start = PreflightHelper.ValueOf(rampStep.StartValue) ?? (ramp.RampSteps.Count > 0 ? ramp.RampSteps.Last().TargetValue / factor : 0.0);
                    double end = PreflightHelper.ValueOf(rampStep.EndValue) ?? start;
                    double duration = rampStep.Duration != null ? rampStep.Duration.Minutes : 0.0;
                    if (ramp.RampSteps.Count == 0)
                    {
                        ramp.RampSteps.Add(new RampStep { StartTime = time, TargetValue = start * factor });
                        segmentEnd = time;
                    }
                    segment = new RampStep
                    {
                        StartTime = time,
                        Rate = duration > 0.0 ? Math.Abs(end - start) * factor / duration : 0.0,
                        TargetValue = end * factor,
                    };
                    CloseHold(ramp, time, ref segmentEnd);
                    ramp.RampSteps.Add(segment);
                    segmentEnd = time + duration;
                }
                else
                {
                    double? value = PreflightHelper.ValueOf(((IPropertyAssignmentStep)step).Value);
                    if (!value.HasValue)
                    {
                        continue;
                    }
                    if (ramp.RampSteps.Count > 0 && Math.Abs(ramp.RampSteps.Last().TargetValue - value.Value * factor) < 1e-9)
                    {
                        continue;
                    }
                    CloseHold(ramp, time, ref segmentEnd);
                    ramp.RampSteps.Add(new RampStep { StartTime = time, TargetValue = value.Value * factor });
                    segmentEnd = time;
                }
            }
            double methodEnd = runContext.ProgramSteps.Select(s => s.RetentionTime.Minutes).DefaultIfEmpty(0.0).Max();
            CloseHold(ramp, methodEnd, ref segmentEnd);
            return ramp;
        }

        static void CloseHold(Ramp ramp, double time, ref double segmentEnd)
        {
            if (ramp.RampSteps.Count > 0)
            {
                ramp.RampSteps.Last().HoldTime = Math.Max(0.0, time - segmentEnd);
                segmentEnd = Math.Max(segmentEnd, time);
            }
        }
    }

    /// <summary>
    /// The common part of a controlled zone (a temperature or a pressure): its structure's
    /// properties (Nominal, Value, Ready, UpperLimit, the controller), its limits from the
    /// configuration, its ramp checks and readiness.
    /// </summary>
    public abstract class ControlledZoneModule : IGcModule
    {
        readonly List<IGcModule> m_ChildModules = new List<IGcModule>();
        readonly List<IConstraintController> m_ConstraintControllers = new List<IConstraintController>();
        readonly PropertyConfig m_Config;
        readonly bool m_SupportsRamp;
        readonly bool m_SupportsDescendingRamp;
        IDevice m_Owner;
        IStruct m_Struct;
        IDriverInfo m_Driver;

        protected ControlledZoneModule(PropertyConfig config, bool supportsRamp, bool supportsDescendingRamp, RampAttributes rampAttributes)
        {
            m_Config = config;
            m_SupportsRamp = supportsRamp;
            m_SupportsDescendingRamp = supportsDescendingRamp;
            RampAttributes = rampAttributes;
        }

        public RampAttributes RampAttributes { get; private set; }
        public RampHandler RampHandler { get; private set; }
        public IProperty Nominal { get; private set; }
        public IProperty ValueProperty { get; private set; }
        public IProperty ReadyProperty { get; private set; }
        public IProperty UpperLimitProperty { get; private set; }
        public IProperty LowerLimitProperty { get; private set; }
        /// <summary>The controller of the zone (on/off), when the structure has one.</summary>
        public IProperty ControllerProperty { get; private set; }

        public IEnumerable<IGcModule> ChildModules { get { return m_ChildModules; } }
        public IList<IConstraintController> ConstraintControllers { get { return m_ConstraintControllers; } }
        public IDevice DDKDevice { get { return m_Owner; } }
        public bool IsAcquiring { get { return false; } }
        public Location Location { get { return Location.None; } }

        public void Init(IDriverInfo driver, IDevice owner)
        {
            Init(driver, owner, null);
        }

        /// <summary>Takes the zone's properties from its structure (the owner's when none is given).</summary>
        public void Init(IDriverInfo driver, IDevice owner, IStruct zone)
        {
            m_Driver = driver;
            m_Owner = owner;
            m_Struct = zone;
            IDevice holder = (IDevice)zone ?? owner;
            if (holder == null)
            {
                return;
            }
            Nominal = (zone != null ? zone.DefaultSetProperty : null) ?? holder.FindProperty("Nominal");
            ValueProperty = (zone != null ? zone.DefaultGetProperty : null) ?? holder.FindProperty("Value");
            ReadyProperty = holder.FindProperty("Ready");
            UpperLimitProperty = holder.FindProperty("UpperLimit");
            LowerLimitProperty = holder.FindProperty("LowerLimit");
            ControllerProperty = holder.FindProperty("Control");
            if (m_SupportsRamp && Nominal != null)
            {
                RampHandler = new RampHandler(Nominal, m_Config, RampAttributes);
            }
        }

        /// <summary>Writes the configured limits to the limit properties and to the set point's range.</summary>
        public void ApplyDefaultValuesToLimitProperties(PropertyConfig config)
        {
            if (config == null)
            {
                return;
            }
            Update(UpperLimitProperty, config.UpperLimit);
            Update(LowerLimitProperty, config.LowerLimit);
            var nominal = Nominal as IDoubleProperty;
            if (nominal != null && nominal.DataType != null && config.UpperLimit > config.LowerLimit)
            {
                nominal.DataType.Minimum = config.LowerLimit;
                nominal.DataType.Maximum = config.UpperLimit;
            }
        }

        static void Update(IProperty property, double value)
        {
            var doubleProperty = property as IDoubleProperty;
            if (doubleProperty != null)
            {
                doubleProperty.Update(value);
            }
            var intProperty = property as IIntProperty;
            if (intProperty != null)
            {
                intProperty.Update((int)Math.Round(value));
            }
        }

        public bool Connect()
        {
            return m_ChildModules.All(m => m.Connect());
        }

        public bool Disconnect()
        {
            return m_ChildModules.All(m => m.Disconnect());
        }

        public void ExecuteSemanticCheck(IRunContext runContext)
        {
            CheckRamp(runContext);
        }

        public void ExecuteRunTimeChecks(IRunContext runContext)
        {
            CheckRamp(runContext);
        }

        void Report(string format, params object[] args)
        {
            string text = string.Format(CultureInfo.InvariantCulture, format, args);
            if (m_Owner != null)
            {
                m_Owner.AuditMessage(AuditLevel.Error, text);
            }
            if (m_Driver != null)
            {
                m_Driver.DumpWithTime(text);
            }
        }

        string ZoneName
        {
            get { return PreflightHelper.BuildQualifiedSymbolName(Nominal, null); }
        }

        /// <summary>Checks the method's ramp against the ramp attributes: ramps, rates, hold and total times.</summary>
        void CheckRamp(IRunContext runContext)
        {
            if (RampHandler == null)
            {
                return;
            }
            Ramp ramp = RampHandler.ExtractRampFromRunContext(runContext, false);
            if (ramp == null || ramp.RampSteps.Count == 0)
            {
                return;
            }
            bool constant = ramp.IsRampConstant();
            if (RampAttributes.MaxRampNo.HasValue && ramp.RampSteps.Count - 1 > RampAttributes.MaxRampNo.Value)
            {
                Report("{0}: the method has {1} ramps, the instrument takes {2}.", ZoneName, ramp.RampSteps.Count - 1, RampAttributes.MaxRampNo.Value);
            }
            for (int i = 1; i < ramp.RampSteps.Count; i++)
            {
                RampStep step = ramp.RampSteps[i];
                bool descending = step.TargetValue < ramp.RampSteps[i - 1].TargetValue;
                if (descending && !m_SupportsDescendingRamp && !step.IsConstant)
                {
                    Report("{0}: ramp {1} goes down; the instrument only ramps upwards.", ZoneName, i);
                }
                double maximum = descending && RampAttributes.CoolingRateMax > 0 ? RampAttributes.CoolingRateMax : RampAttributes.RateMaximum;
                if (maximum > 0 && step.Rate > maximum + RampAttributes.RateEpsilon)
                {
                    Report("{0}: the rate {1} of ramp {2} is above the maximum {3}.", ZoneName, step.Rate, i, maximum);
                }
            }
            if (!constant || ExecuteHoldTimeCheck)
            {
                foreach (RampStep step in ramp.RampSteps)
                {
                    if (RampAttributes.IsoTimeMax > 0 && step.HoldTime > RampAttributes.IsoTimeMax + RampAttributes.IsoTimeEpsilon)
                    {
                        Report("{0}: the hold time {1} min is above the maximum {2} min.", ZoneName, step.HoldTime, RampAttributes.IsoTimeMax);
                    }
                }
            }
            if (!constant && RampAttributes.TotalTimeMax > 0 && ramp.TotalTime > RampAttributes.TotalTimeMax + RampAttributes.TotalTimeEpsilon)
            {
                Report("{0}: the ramp takes {1} min, the instrument allows {2} min.", ZoneName, ramp.TotalTime, RampAttributes.TotalTimeMax);
            }
        }

        bool ExecuteHoldTimeCheck
        {
            get { return RampHandler.ExecuteHoldTimeCheckForConstantRamp; }
        }

        /// <summary>The reason the zone is not ready (empty when it is ready or switched off).</summary>
        public string NotReadyCause()
        {
            double? controller = PreflightHelper.CurrentValueOf(ControllerProperty);
            if (controller.HasValue && controller.Value == 0)
            {
                return string.Empty;
            }
            double? ready = PreflightHelper.CurrentValueOf(ReadyProperty);
            if (ready.HasValue && ready.Value == 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} is not ready.", m_Struct != null ? PreflightHelper.BuildQualifiedSymbolName(m_Struct, null) : ZoneName);
            }
            return string.Empty;
        }

        public bool ReadyForInject()
        {
            return string.IsNullOrEmpty(NotReadyCause());
        }
    }

    /// <summary>A temperature zone (oven, inlet, PTV): see ControlledZoneModule.</summary>
    public class TemperatureModule : ControlledZoneModule
    {
        public TemperatureModule(PropertyConfig config, bool supportsRamp, bool supportsCoolingRamp, RampAttributes rampAttributes)
            : base(config, supportsRamp, supportsCoolingRamp, rampAttributes)
        {
        }

        public IProperty TemperatureNominal { get { return Nominal; } }
    }

    /// <summary>A pressure zone (inlet carrier pressure): see ControlledZoneModule.</summary>
    public class PressureModule : ControlledZoneModule
    {
        public PressureModule(PropertyConfig config, bool supportsRamp, bool supportsDescendingRamp, RampAttributes rampAttributes)
            : base(config, supportsRamp, supportsDescendingRamp, rampAttributes)
        {
        }

        public IProperty PressureNominal { get { return Nominal; } }
    }
}
