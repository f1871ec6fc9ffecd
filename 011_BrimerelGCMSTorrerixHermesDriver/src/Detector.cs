/*
 * Models one detector of a Hermes GC as an acquisition channel plus a set of device properties
 * tied to its location. The constructor sets the channel's time step from the configured sample
 * rate and subscribes to the driver's Connected and StatusUpdate events. On each status update the
 * channel pulls buffered samples through GetData, scales and rounds them to integers, and hands
 * them to the channel; a normal run ends when the GC reports Off. The acquisition on/off hooks
 * record the run context and switch this location's data-channel definition when a
 * baseline-monitoring run starts or stops. The Send_ methods push setpoints to the GC and copy
 * them into the local properties only after the GC accepts them, while UpdateProperties passes
 * incoming parameters for this location to the derived detector.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.Torrerix.Hermes.Driver.Properties;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Torrerix.Hermes.Driver
{
    /// <summary>
    /// Base class representing a Hermes detector channel.
    /// </summary>
    internal abstract partial class DetectorChannel : Brimerel.GCMS.Torrerix.Driver.ChannelBase<HermesDriver>, IHermesDevice
    {
        #region Constructors

        /// <summary>
        /// Construct a new instance.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ddk"></param>
        /// <param name="driver"></param>
        /// <param name="location"></param>
        protected DetectorChannel(String name, IDDK ddk, HermesDriver driver, Brimerel.GCMS.GC.Location location)
            : base(name, ddk, driver)
        {
            // DetectorType starts as the channel name, and ClearProperties later restores this
            // same value after a reset.
            DetectorType = Name;

            // channel properties

            LocationInternal = location;
            // LocationInternal keeps the enum for GC calls and for filtering parameters. Location
            // exposes the same value as an int device property, and ClearProperties writes it back
            // after a reset.
            Location = (int)location;

            // hide a few channel properties because they are updated from the GC firmware

            this.Channel.SignalFactorProperty.Update(1); // this must not be changed

            // The time step is stepFactor/stepDivisor. For every supported rate this equals 100
            // divided by the sample rate, held as a reduced fraction of integers so that rates
            // such as 15 or 120 need no rounding.
            int stepFactor;
            int stepDivisor;

            switch (driver.Configuration.Detector[(int)location].SampleRate)
            {
                // Rate 1 gives the largest step, 100/1, and each larger rate gives a
                // proportionally smaller step.
                case 1:
                    {
                        stepFactor = 100;
                        stepDivisor = 1;
                        break;
                    }
                case 2:
                    {
                        stepFactor = 50;
                        stepDivisor = 1;
                        break;
                    }
                case 5:
                    {
                        stepFactor = 20;
                        stepDivisor = 1;
                        break;
                    }
                case 10:
                    {
                        stepFactor = 10;
                        stepDivisor = 1;
                        break;
                    }
                // Example: rate 15 gives 20/3, because 100 / 15 = 6.67 = 20 / 3.
                case 15:
                    {
                        stepFactor = 20;
                        stepDivisor = 3;
                        break;
                    }
                case 25:
                    {
                        stepFactor = 4;
                        stepDivisor = 1;
                        break;
                    }
                case 30:
                    {
                        stepFactor = 10;
                        stepDivisor = 3;
                        break;
                    }
                case 50:
                    {
                        stepFactor = 2;
                        stepDivisor = 1;
                        break;
                    }
                case 60:
                    {
                        stepFactor = 5;
                        stepDivisor = 3;
                        break;
                    }
                case 100:
                    {
                        stepFactor = 1;
                        stepDivisor = 1;
                        break;
                    }
                case 120:
                    {
                        // Rates above 100 give a divisor larger than the factor: 100 / 120 = 0.833
                        // = 5 / 6.
                        stepFactor = 5;
                        stepDivisor = 6;
                        break;
                    }
                case 200:
                    {
                        stepFactor = 1;
                        stepDivisor = 2;
                        break;
                    }
                case 240:
                    {
                        // Rate 240 gives the largest divisor in the table: 100 / 240 = 5 / 12.
                        stepFactor = 5;
                        stepDivisor = 12;
                        break;
                    }
                case 300:
                    {
                        stepFactor = 1;
                        stepDivisor = 3;
                        break;
                    }
                default:
                    {
                        // Any rate not listed, including 0, throws here, so the channel cannot be
                        // constructed for that configuration.
                        throw new Exception(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_UnsupportedSampleRate);
                    }
            }

            // The range 1..100 is set before the value is written. Every factor and divisor in the
            // table lies inside it: the largest factor is 100 for rate 1 and the largest divisor
            // is 12 for rate 240.
            this.Channel.TimeStepFactorProperty.DataType.Minimum = 1;
            this.Channel.TimeStepFactorProperty.DataType.Maximum = 100;
            ((IProperty) this.Channel.TimeStepFactorProperty).Writeable = false;
            // Writeable is cleared before the value is written, so this step comes only from the
            // table above.
            this.Channel.TimeStepFactorProperty.Update(stepFactor);

            this.Channel.TimeStepDivisorProperty.DataType.Minimum = 1;
            this.Channel.TimeStepDivisorProperty.DataType.Maximum = 100;
            ((IProperty) this.Channel.TimeStepDivisorProperty).Writeable = false;
            // The divisor follows the same order as the factor: set the range, lock it, then write
            // the value.
            this.Channel.TimeStepDivisorProperty.Update(stepDivisor);

            // device properties

            GCParams = new List<Param>();
            // Both lists start empty and back the IHermesDevice members of this channel.
            GCStaticParams = new List<Param>();

            // event handlers

            driver.Connected += Driver_Connected;
            // Connected clears this location's baseline data-channel definition, and StatusUpdate
            // drives data reading and the end of a run.
            driver.StatusUpdate += Driver_StatusUpdate;
        }

        /// <summary>
        /// Signal type (Front, Back, AuxLeft, AuxRight) position.
        /// </summary>
        public Brimerel.GCMS.GC.Location LocationInternal { get; private set; }

        #endregion

        #region Channel Properties

        /// <summary>
        /// Acquisition state.
        /// </summary>
        public virtual AcquisitionState AcquisitionState
        {
            get
            {
                // The state is stored as an int in the channel property and cast to the enum on
                // each read; Driver_StatusUpdate and GetData compare against it.
                return (AcquisitionState)Channel.AcquisitionStateProperty.Value;
            }
            protected set
            {
                Channel.AcquisitionStateProperty.Update((int)value);
            }
        }

        /// <summary>
        /// This detector's only signal.
        /// </summary>
        public virtual double? Signal
        {
            get
            {
                // The signal is read and written through the IDoubleProperty view; ClearProperties
                // sets it to null through this setter.
                return ((IDoubleProperty)Channel.SignalProperty).Value;
            }
            protected set
            {
                ((IDoubleProperty)Channel.SignalProperty).Update(value);
            }
        }

        #endregion

        #region Device Properties

        /// <summary>
        /// Detector location.
        /// </summary>
        [IntProperty("HelpText_Detector_Location", false, 0, 3, new string[]{ "Location_Front", "Location_Back", "Location_AuxRight", "Location_AuxLeft"})]
        public int? Location
        {
            get
            {
                // Each device property below reads and writes a named property through
                // GetXProperty/UpdateProperty with the matching Prop_ key. The values are
                // nullable, and ClearProperties sets most of them to null.
                return GetIntProperty(Prop_Location);
            }
            protected set
            {
                UpdateProperty(Prop_Location, value);
            }
        }

        /// <summary>
        /// Detector type.
        /// </summary>
        [StringProperty("HelpText_Detector_DetectorType", false, 3)]
        public string DetectorType
        {
            get
            {
                return GetStringProperty(Prop_DetectorType);
            }
            protected set
            {
                UpdateProperty(Prop_DetectorType, value);
            }
        }

        /// <summary>
        /// Detector firmware version.
        /// </summary>
        [StringProperty("HelpText_Detector_FirmwareVersion", false, 8, AuditLevel = AuditLevel.Change)]
        public string FirmwareVersion
        {
            get
            {
                return GetStringProperty(Prop_FirmwareVersion);
            }
            protected set
            {
                UpdateProperty(Prop_FirmwareVersion, value);
            }
        }

        /// <summary>
        /// Device serial number.
        /// </summary>
        [StringProperty("HelpText_Detector_SerialNumber", false, 12, AuditLevel = AuditLevel.Change)]
        public string SerialNumber
        {
            get
            {
                return GetStringProperty(Prop_SerialNumber);
            }
            protected set
            {
                UpdateProperty(Prop_SerialNumber, value);
            }
        }

        /// <summary>
        /// GC manifold temperature.
        /// </summary>
        [DoubleProperty("HelpText_Detector_ManifoldTemperature", false, 0.0, 450.0, 1, UnitResource = "Unit_Celsius", AuditLevel = AuditLevel.Change)]
        public double? ManifoldTemperature
        {
            get
            {
                return GetDoubleProperty(Prop_ManifoldTemperature);
            }
            protected set
            {
                UpdateProperty(Prop_ManifoldTemperature, value);
            }
        }

        /// <summary>
        /// Detector temperature.
        /// </summary>
        [DoubleProperty("HelpText_Detector_Temperature", false, 0.0, 450.0, 1, UnitResource = "Unit_Celsius")]
        public double? Temperature
        {
            get
            {
                return GetDoubleProperty(Prop_Temperature);
            }
            protected set
            {
                UpdateProperty(Prop_Temperature, value);
            }
        }

        /// <summary>
        /// Detector temperature control flag.
        /// </summary>
        [BoolProperty("HelpText_Detector_TemperatureCtrl", true, "Bool_Off", "Bool_On", AuditLevel = AuditLevel.Acquisition)]
        public bool? TemperatureCtrl
        {
            get
            {
                return GetBoolProperty(Prop_TemperatureCtrl);
            }
            protected set
            {
                UpdateProperty(Prop_TemperatureCtrl, value);
            }
        }

        /// <summary>
        /// Detector temperature setpoint.
        /// </summary>
        [DoubleProperty("HelpText_Detector_TemperatureSet", true, 0.0, 450.0, 1, UnitResource = "Unit_Celsius", AuditLevel = AuditLevel.Acquisition)]
        public double? TemperatureSet
        {
            get
            {
                return GetDoubleProperty(Prop_TemperatureSet);
            }
            protected set
            {
                UpdateProperty(Prop_TemperatureSet, value);
            }
        }

        /// <summary>
        /// Air flow value. Not present in NPD or TCD.
        /// </summary>
        [DoubleProperty("HelpText_Detector_AirFlow", false, 5.0, 500.0, 1, UnitResource = "Unit_MilPerMinute")]
        public double? AirFlow
        {
            get
            {
                return GetDoubleProperty(Prop_AirFlow);
            }
            protected set
            {
                UpdateProperty(Prop_AirFlow, value);
            }
        }

        /// <summary>
        /// Air flow control flag. Not present in NPD or TCD.
        /// </summary>
        [BoolProperty("HelpText_Detector_AirFlowCtrl", true, "Bool_Off", "Bool_On", AuditLevel = AuditLevel.Acquisition)]
        public bool? AirFlowCtrl
        {
            get
            {
                return GetBoolProperty(Prop_AirFlowCtrl);
            }
            protected set
            {
                UpdateProperty(Prop_AirFlowCtrl, value);
            }
        }

        /// <summary>
        /// Air flow setpoint. Not present in NPD or TCD.
        /// </summary>
        [DoubleProperty("HelpText_Detector_AirFlowSet", true, 5.0, 500.0, 1, UnitResource = "Unit_MilPerMinute", AuditLevel = AuditLevel.Acquisition)]
        public double? AirFlowSet
        {
            get
            {
                return GetDoubleProperty(Prop_AirFlowSet);
            }
            protected set
            {
                UpdateProperty(Prop_AirFlowSet, value);
            }
        }

        /// <summary>
        /// Hydrogen flow value. Only present in FID and FPD.
        /// </summary>
        [DoubleProperty("HelpText_Detector_HydrogenFlow", false, 1.0, 100.0, 1, UnitResource = "Unit_MilPerMinute")]
        public double? HydrogenFlow
        {
            get
            {
                return GetDoubleProperty(Prop_HydrogenFlow);
            }
            protected set
            {
                UpdateProperty(Prop_HydrogenFlow, value);
            }
        }

        /// <summary>
        /// Hydrogen flow control flag. Only present in FID and FPD.
        /// </summary>
        [BoolProperty("HelpText_Detector_HydrogenFlowCtrl", true, "Bool_Off", "Bool_On", AuditLevel = AuditLevel.Acquisition)]
        public bool? HydrogenFlowCtrl
        {
            get
            {
                return GetBoolProperty(Prop_HydrogenFlowCtrl);
            }
            protected set
            {
                UpdateProperty(Prop_HydrogenFlowCtrl, value);
            }
        }

        /// <summary>
        /// Hydrogen flow setpoint. Only present in FID and FPD.
        /// </summary>
        [DoubleProperty("HelpText_Detector_HydrogenFlowSet", true, 1.0, 100.0, 1, UnitResource = "Unit_MilPerMinute", AuditLevel = AuditLevel.Acquisition)]
        public double? HydrogenFlowSet
        {
            get
            {
                return GetDoubleProperty(Prop_HydrogenFlowSet);
            }
            protected set
            {
                UpdateProperty(Prop_HydrogenFlowSet, value);
            }
        }

        /// <summary>
        /// Make-up gas flow value.
        /// </summary>
        [DoubleProperty("HelpText_Detector_MakeupGasFlow", false, 1.0, 50.0, 1, UnitResource = "Unit_MilPerMinute")]
        public double? MakeupGasFlow
        {
            get
            {
                return GetDoubleProperty(Prop_MakeupGasFlow);
            }
            protected set
            {
                UpdateProperty(Prop_MakeupGasFlow, value);
            }
        }

        /// <summary>
        /// Make-up gas flow control flag.
        /// </summary>
        [BoolProperty("HelpText_Detector_MakeupGasFlowCtrl", true, "Bool_Off", "Bool_On", AuditLevel = AuditLevel.Acquisition)]
        public bool? MakeupGasFlowCtrl
        {
            get
            {
                return GetBoolProperty(Prop_MakeupGasFlowCtrl);
            }
            protected set
            {
                UpdateProperty(Prop_MakeupGasFlowCtrl, value);
            }
        }

        /// <summary>
        /// Make-up gas flow setpoint.
        /// </summary>
        [DoubleProperty("HelpText_Detector_MakeupGasFlowSet", true, 1.0, 50.0, 1, UnitResource = "Unit_MilPerMinute", AuditLevel = AuditLevel.Acquisition)]
        public double? MakeupGasFlowSet
        {
            get
            {
                return GetDoubleProperty(Prop_MakeupGasFlowSet);
            }
            protected set
            {
                UpdateProperty(Prop_MakeupGasFlowSet, value);
            }
        }

        /// <summary>
        /// Send Detector temperature control flag to the GC.
        /// </summary>
        [SendProperty("TemperatureCtrl")]
        public void Send_TemperatureCtrl(bool value)
        {
            // Each Send_ method follows one pattern: build a parameter for this detector's
            // location, send it, and copy the value into the local property only if SendParams
            // returns true. On failure the property keeps its old value and a warning names the
            // property.
            var p = new DetMethod_TemperatureOn(LocationInternal) { Value = value };
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector temperature control to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_TemperatureCtrl));
                return;
            }
            // Because the local property is written only after the send succeeds, it reflects what
            // the GC accepted.
            TemperatureCtrl = value;
        }

        /// <summary>
        /// Send Detector temperature setpoint to the GC.
        /// </summary>
        [SendProperty("TemperatureSet")]
        public void Send_TemperatureSet(double value)
        {
            // The double is taken as degrees Celsius and wrapped with Temperature.FromCelsius for
            // the GC; the local property keeps the raw Celsius number.
            var p = new DetMethod_TemperatureSet(LocationInternal) { Value = Brimerel.GCMS.Data.PhysicalQuantity.Temperature.FromCelsius(value)};
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector temperature to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_TemperatureSet));
                return;
            }
            TemperatureSet = value;
        }

        /// <summary>
        /// Send Detector air flow control flag to the GC.
        /// </summary>
        [SendProperty("AirFlowCtrl")]
        public void Send_AirFlowCtrl(bool value)
        {
            var p = new DetMethod_AirFlowOn(LocationInternal) { Value = value };
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector air flow control to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_AirFlowCtrl));
                return;
            }
            AirFlowCtrl = value;
        }

        /// <summary>
        /// Send Detector air flow setpoint to the GC.
        /// </summary>
        [SendProperty("AirFlowSet")]
        public void Send_AirFlowSet(double value)
        {
            // Flow setpoints are wrapped with VolumeFlow.FromMilPerMinute before sending; the
            // hydrogen and make-up gas setters do the same. The local property keeps the raw
            // number.
            var p = new DetMethod_AirFlowSet(LocationInternal) { Value = VolumeFlow.FromMilPerMinute(value) };
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector air flow to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_AirFlowSet));
                return;
            }
            AirFlowSet = value;
        }

        /// <summary>
        /// Send Detector hydrogen flow control flag to the GC.
        /// </summary>
        [SendProperty("HydrogenFlowCtrl")]
        public void Send_HydrogenFlowCtrl(bool value)
        {
            var p = new DetMethod_HydrogenFlowOn(LocationInternal) { Value = value };
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector hydrogen flow control to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_HydrogenFlowCtrl));
                return;
            }
            HydrogenFlowCtrl = value;
        }

        /// <summary>
        /// Send Detector hydrogen flow setpoint to the GC.
        /// </summary>
        [SendProperty("HydrogenFlowSet")]
        public void Send_HydrogenFlowSet(double value)
        {
            var p = new DetMethod_HydrogenFlowSet(LocationInternal) { Value = VolumeFlow.FromMilPerMinute(value) };
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector hydrogen flow to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_HydrogenFlowSet));
                return;
            }
            HydrogenFlowSet = value;
        }

        /// <summary>
        /// Send Detector make-up gas flow control flag to the GC.
        /// </summary>
        [SendProperty("MakeupGasFlowCtrl")]
        public void Send_MakeupGasFlowCtrl(bool value)
        {
            var p = new DetMethod_MakeupFlowOn(LocationInternal) { Value = value };
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector make-up gas flow control to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_MakeupGasFlowCtrl));
                return;
            }
            MakeupGasFlowCtrl = value;
        }

        /// <summary>
        /// Send Detector make-up gas flow setpoint to the GC.
        /// </summary>
        [SendProperty("MakeupGasFlowSet")]
        public void Send_MakeupGasFlowSet(double value)
        {
            var p = new DetMethod_MakeupFlowSet(LocationInternal) { Value = VolumeFlow.FromMilPerMinute(value) };
            if (!Driver.GC.SendParams(p))
            {
                // cannot send detector make-up gas flow to gc
                Device.AuditMessage(AuditLevel.Warning, String.Format(Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendProperty, Prop_MakeupGasFlowSet));
                return;
            }
            MakeupGasFlowSet = value;
        }

        #endregion Device Properties

        #region Private Methods

        /// <summary>
        /// Run context of the current acquisition.
        /// </summary>
        protected IRunContext RunContext { get; private set; }

        /// <summary>
        /// This runs on each driver connection and clears this location's data-channel definition,
        /// so the GC starts without a baseline channel for this detector. Its result is ignored, so
        /// a failure here is not reported.
        /// </summary>
        private void Driver_Connected(Object sender, EventArgs e)
        {
            EnableBaselineMonitoring(false);
        }

        /// <summary>
        /// This handles every status update. Data is read first, so samples buffered before an Off
        /// status still reach the channel before NoMoreData is called.
        /// </summary>
        private void Driver_StatusUpdate(Object sender, StatusUpdateEventArgs e)
        {
            // always check for data if we are acquiring
            if (IsAcquiring)
                GetData();

            // Baseline runs are never ended from here. For a normal run that is triggered or
            // acquiring, any status whose GC state is Off leads to NoMoreData.
            if (!IsBaselineMonitor(RunContext))
            {
                if ((AcquisitionState == AcquisitionState.Triggered) || (AcquisitionState == AcquisitionState.Acquiring))
                {
                    if (e.Status.State == GCState.Off)
                    {
                        // Once NoMoreData is signalled, the AcquisitionState checks above decide
                        // whether later Off statuses trigger it again.
                        Channel.NoMoreData();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the GC read fails. An empty read, or a read while the channel is
        /// Idle, counts as success with nothing passed on.
        /// </summary>
        public bool GetData()
        {
            // read the data from the firmware's buffer
            float[] data;
            int numSamples;
            // Reads the samples buffered for this location. The array length, not numSamples, sets
            // how many samples are converted.
            if (!Driver.GC.GetData((int)LocationInternal, out data, out numSamples))
            {
                return false;
            }

            // A null or empty array passes nothing to the channel and still returns true.
            if (data == null || data.Length == 0)
            {
                return true;
            }

            // Samples read while Idle are dropped rather than handed to the channel.
            if (AcquisitionState == AcquisitionState.Idle)
            {
                return true;
            }

            int[] signalData = new int[data.Length];

            // Samples are divided by the signal factor. The constructor fixes that factor at 1, so
            // samples keep their scale. Value.Value requires the property to hold a value.
            double factor = 1 / Channel.SignalFactorProperty.Value.Value;

            for (int i = 0; i < data.Length; i++)
            {
                double a = data[i] * factor;

                // Clamping keeps the value inside the Int32 range, because Convert.ToInt32 throws
                // OverflowException for doubles outside it. For example, 3.0e9 becomes 2147483647.
                if (a > Int32.MaxValue)
                    a = Int32.MaxValue;
                else if (a < Int32.MinValue)
                    a = Int32.MinValue;

                // Convert.ToInt32 rounds to the nearest integer and sends halves to the even
                // neighbour: 2.5 becomes 2, 3.5 becomes 4, and -1.6 becomes -2.
                signalData[i] = Convert.ToInt32(a);
            }

            // The whole converted block goes to the channel in one call.
            Channel.UpdateData(0, signalData);

            return true;
        }

        /// <summary>
        /// Return true if the named property applies to this detector.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected override bool QueryAddProperty(String name)
        {
            // Properties in the air, hydrogen and make-up gas groups are added only when the
            // derived detector reports that flow. For example, a detector whose HasAirFlow is
            // false gets none of AirFlow, AirFlowCtrl or AirFlowSet.
            switch (name)
            {
                case Prop_AirFlow :
                case Prop_AirFlowCtrl :
                case Prop_AirFlowSet :
                    return HasAirFlow;

                case Prop_HydrogenFlow :
                case Prop_HydrogenFlowCtrl :
                case Prop_HydrogenFlowSet :
                    return HasHydrogenFlow;

                case Prop_MakeupGasFlow :
                case Prop_MakeupGasFlowCtrl :
                case Prop_MakeupGasFlowSet :
                    return HasMakeupGasFlow;

                // Any other name, including Temperature, Location and the identity properties,
                // returns true.
                default :
                    return true;
            }
        }

        /// <summary>
        /// This is called when acquisition starts - either normal or baseline.
        /// </summary>
        protected override void OnAcquisitionOn(CommandEventArgs args)
        {
            // With no arguments or no run context the method returns before calling the base, so
            // neither RunContext nor the base acquisition state changes.
            if (args == null || args.RunContext == null)
                return;

            // RunContext is stored so that Driver_StatusUpdate can tell a baseline run from a
            // normal one on later status updates.
            RunContext = args.RunContext;

            // A failure to enable baseline monitoring is only audited; the acquisition still
            // starts through the base call.
            if (IsBaselineMonitor(args.RunContext))
            {
                if (!EnableBaselineMonitoring(true))
                    Device.AuditMessage(AuditLevel.Warning, Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendCommand);
            }

            // The base call comes after the GC has been switched, so the base sees the acquisition
            // start once the data channel is set.
            base.OnAcquisitionOn(args);
        }

        /// <summary>
        /// This is called when acquisition stops - either normal or baseline.
        /// </summary>
        protected override void OnAcquisitionOff(CommandEventArgs args)
        {
            // Null arguments skip the whole stop path, including the base call, leaving RunContext
            // as it was.
            if (args == null || args.RunContext == null)
                return;

            // The field is cleared first, but the baseline check below uses the context carried in
            // args, so it still sees the run that is ending.
            RunContext = null;

            if (IsBaselineMonitor(args.RunContext))
            {
                if (!EnableBaselineMonitoring(false))
                    Device.AuditMessage(AuditLevel.Warning, Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources.Error_SendCommand);
            }

            // The base is called even when disabling baseline monitoring failed; that failure is
            // only audited.
            base.OnAcquisitionOff(args);
        }

        /// <summary>
        /// Reads all four data-channel definitions, changes only the slot for this detector's
        /// location, and writes all four back, so other locations keep their current definitions.
        /// Enabling picks a fixed definition per location; disabling sets None. The method returns
        /// false at the first GC call that fails, and earlier calls are not undone, so the
        /// definitions may be set while the sample rates are not.
        /// </summary>
        private bool EnableBaselineMonitoring(bool enable)
        {
            DataChannelDefinition frontDef = default(DataChannelDefinition), backDef = default(DataChannelDefinition), auxRightDef = default(DataChannelDefinition), auxLeftDef = default(DataChannelDefinition);
            if (!Driver.GC.GetDataChannelDefinitions(out frontDef, out backDef, out auxRightDef, out auxLeftDef))
                return false;

            // A location outside the four cases changes no slot, and the unchanged definitions are
            // written back.
            switch (LocationInternal)
            {
                case Brimerel.GCMS.GC.Location.Front :
                    // Each location maps to its own fixed definition when enabled, so enabling
                    // Front touches only frontDef.
                    frontDef = enable ? DataChannelDefinition.Fast_Signals : DataChannelDefinition.None;
                    break;

                case Brimerel.GCMS.GC.Location.Back :
                    backDef = enable ? DataChannelDefinition.Chromatogram_Traces : DataChannelDefinition.None;
                    break;

                case Brimerel.GCMS.GC.Location.AuxRight :
                    auxRightDef = enable ? DataChannelDefinition.Intensity : DataChannelDefinition.None;
                    break;

                case Brimerel.GCMS.GC.Location.AuxLeft :
                    auxLeftDef = enable ? DataChannelDefinition.Auxiliary_Input1 : DataChannelDefinition.None;
                    break;
            }

            if (!Driver.GC.SetDataChannelDefinitions(frontDef, backDef, auxRightDef, auxLeftDef))
                return false;

            if (enable)
            {
                // rate may be low so force it up - note this may not be what the user wants
                if (!Driver.GC.SetSampleRates(10, 10, 10, 10))
                    return false;
            }

            // Disabling leaves the sample rates as they are.
            return true;
        }

        #endregion Private Methods

        #region IHermesDevice

        /// <summary>
        /// The list is created empty in the constructor. The private setter lets callers change the
        /// list contents but not replace the list.
        /// </summary>
        public IList<Param> GCParams { get; private set; }

        public IList<Param> GCStaticParams { get; private set; }

        /// <summary>
        /// Resets the device properties to empty values but restores Location and DetectorType to
        /// their constructor values, so the channel keeps its identity after a reset. The flow
        /// groups are touched only when the detector has them, matching the properties that
        /// QueryAddProperty admits.
        /// </summary>
        public virtual void ClearProperties()
        {
            Signal = null;
            Location = (int)LocationInternal;
            DetectorType = Name;
            // The identity strings are reset to String.Empty rather than null.
            FirmwareVersion = String.Empty;
            SerialNumber = String.Empty;
            ManifoldTemperature = null;
            Temperature = null;
            TemperatureCtrl = null;
            TemperatureSet = null;

            // Skipping absent groups avoids writing properties that QueryAddProperty never added
            // for this detector.
            if (HasAirFlow)
            {
                AirFlow = null;
                AirFlowCtrl = null;
                AirFlowSet = null;
            }

            if (HasHydrogenFlow)
            {
                HydrogenFlow = null;
                HydrogenFlowCtrl = null;
                HydrogenFlowSet = null;
            }

            if (HasMakeupGasFlow)
            {
                MakeupGasFlow = null;
                MakeupGasFlowCtrl = null;
                MakeupGasFlowSet = null;
            }
        }

        /// <summary>
        /// Takes a list that may cover several locations and applies only the parameters for this
        /// detector that carry a value; each one goes to the derived class's UpdateProperty(Param).
        /// A null list throws when enumerated.
        /// </summary>
        public void UpdateProperties(IList<Param> list)
        {
            foreach (Param param in list)
            {
                // Parameters for other locations, or without a value, are skipped and leave the
                // current properties unchanged.
                if (param.Location == LocationInternal && param.HasValue)
                    UpdateProperty(param);
            }
        }

        #endregion IHermesDevice
    }

    /// <summary>
    /// Event data for the StatusUpdate event; Driver_StatusUpdate reads Status.State to detect the
    /// GC switching Off.
    /// </summary>
    public class StatusUpdateEventArgs : EventArgs
    {
        public StatusUpdateEventArgs(HermesStatus status)
        {
            Status = status;
        }

        public HermesStatus Status { get; private set; }
    }
}
