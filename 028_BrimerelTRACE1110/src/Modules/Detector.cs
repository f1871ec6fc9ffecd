/*
 * Adapts one configured detector to the Torrerix DDK. Create builds either an acquisition channel
 * or a plain device, fills its symbol tables and variables, and hooks the channel's acquisition
 * on/off, preflight, broadcast and data-finished events to the handlers below. At method download,
 * GetMethodParameters appends stop-acquisition, acquisition-frequency and synchro-start
 * instructions, and SetDataCollectionRate derives the time step and the expected point count.
 * While acquisition is on, a periodic data request feeds float packets through OnGetData and
 * SendDataToDdk into the channel, and CheckDataAcquisition ends or aborts the run by counting down
 * wait counters. Create must run before Init, because AddConstraintControllers reads Channel and
 * m_DcrProperty. ResetAcquisitionParameters returns the shared counters and flags to their idle
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using GcUtils.Modules;

using Brimerel.TRACE1110.Properties;
using Brimerel.TRACE1110.Utils;
using TRACE1110Utils;

using CmHelpers.CommunicationUtils;
using CmSymbols = Mivotor.Torrerix.Symbols;
using ErrorMessages = Brimerel.TRACE1110.Properties.ErrorMessages;
using GcHelper = Brimerel.TRACE1110.Utils.General;
using GcModules = GcUtils.Modules;
using GcUtils.ConfigurationHelper;

namespace Brimerel.TRACE1110.Modules
{
    /// <summary>
    /// One instance exists per configured detector. Its fields carry acquisition state between DDK
    /// callbacks that arrive at different times: preflight, method download, command execution and
    /// data delivery.
    /// </summary>
    internal class Detector : TRACEModule
    {
        #region Attributes
        /// <summary>
        /// Start value of m_WaitForDetectorIsRunning. CheckDataAcquisition lets this many calls
        /// pass while the channel waits for remote start and the detector is not running, then
        /// reports an abort.
        /// </summary>
        private const int MaxRetriesForDetectorRunning = 20;

        /// <summary>
        /// Null when the constructor gets a null config. Create, HelpText selection and the check
        /// methods read it directly, so a Detector that will be created needs a non-null config.
        /// </summary>
        private readonly TRACE1110DetectorConfig m_DetectorConfig = null;
        private IDDK m_DDK = null;
        private SymbolTable m_SymbolTable = null;
        private EnvironmentVariables m_EnvVariables = null;
        private CmHelpers.CommunicationUtils.ITimedRequest m_PeriodicDataRequest = null;
        /// <summary>
        /// GetMethodParameters sets this to Int32.MaxValue, or to 3 when the stop-immediately
        /// command is in the method. CheckDataAcquisition decrements it once per call in
        /// FinishPrint after the run is done, and calls NoMoreData when it reaches 0.
        /// </summary>
        private int m_WaitForDataCount = 0;
        /// <summary>
        /// Counts down in CheckDataAcquisition while the channel is in WaitingForRemoteStart and
        /// the detector is not running. Acquisition on, method download and reset all restore it to
        /// MaxRetriesForDetectorRunning.
        /// </summary>
        private int m_WaitForDetectorIsRunning = MaxRetriesForDetectorRunning;
        /// <summary>
        /// The Data_Collection_Rate property. Create fetches it only for detectors that can
        /// acquire, so it stays null for plain devices. Each null-guarded use depends on that.
        /// </summary>
        private IIntProperty m_DcrProperty = null;
        private IChannel m_Channel = null;
        /// <summary>
        /// Set by SetDataCollectionRate from the AcqOn/AcqOff retention times and the rate. Zero
        /// means unknown and turns off the shortfall check in Detector_OnDataFinished.
        /// </summary>
        public int ExpectedNumberOfDataPoints { get; set; }
        private IDevice m_Owner = null;
        /// <summary>
        /// Set true on acquisition on. Cleared by StopGettingData and ResetAcquisitionParameters.
        /// Broadcast handling and RestartAcquiringData act only while it is true.
        /// </summary>
        private bool m_IsAcquiring = false;
        /// <summary>
        /// Copied from the run context in GetMethodParameters. SynchroStartNotToBeUsed reads it
        /// both at download and again when acquisition goes on.
        /// </summary>
        private bool m_ContainsInjectCommand = false;
        private bool m_ContainsInjectBlankRunCommand = false;
        /// <summary>
        /// True only when the method contains the driver's stop-acquisition-immediately command. It
        /// shortens the FinishPrint wait to three checks and suppresses the not-enough-points
        /// error.
        /// </summary>
        private bool m_StopAcquisitionImmediatelyAtAcqOff = false;
        /// <summary>
        /// Unsigned count of points passed to the channel since the last acquisition on. Compared
        /// with ExpectedNumberOfDataPoints when data finishes.
        /// </summary>
        private UInt32 m_DataPointsDelivered = 0;
        /// <summary>
        /// Stays at the enum default when the constructor receives a null config. CheckFlameStatus
        /// skips its checks when it is ChannelNumber.None.
        /// </summary>
        private readonly ChannelNumber m_ChannelNumber;

        #endregion

        #region Constants

        /// <summary>
        /// Module name handed to both symbol factories in Create and used in their failure
        /// messages.
        /// </summary>
        public readonly string Module = "Detector";

        #endregion

        #region Construction

        /// <summary>
        /// Keeps the config and its channel number only when cfg is non-null. With a null cfg both
        /// fields stay at their defaults and no exception is thrown.
        /// </summary>
        public Detector(TRACE1110Driver driver, TRACE1110DetectorConfig cfg)
            : base(driver)
        {
            if (cfg != null)
            {
                m_DetectorConfig = cfg;
                if (m_DetectorConfig == null)
                {
                    throw new ArgumentException("DetectorConfig should be of type TRACE1110DetectorConfig");
                }

                m_ChannelNumber = cfg.ChannelNumber;
            }
        }

        #endregion

        #region Properties
        internal TRACE1110DetectorConfig DetectorConfig
        {
            get { return m_DetectorConfig; }
        }
        #endregion

        #region Private and protected functions

        // DCR = DataCollectionRate
        protected void SetTimeStepAndDivisor(int dcr)
        {
            // Maps the rate to a time-step factor and divisor. In every listed case factor /
            // divisor equals 100 / dcr: 15 gives 20/3, 120 gives 5/6 and 240 gives 5/12. Both
            // start at -1, so an unlisted rate changes neither channel property.
            int factor = -1;
            int divisor = -1;

            switch (dcr)
            {
                case 1:
                    factor = 100;
                    divisor = 1;
                    break;
                case 2:
                    factor = 50;
                    divisor = 1;
                    break;
                case 5:
                    factor = 20;
                    divisor = 1;
                    break;
                case 10:
                    factor = 10;
                    divisor = 1;
                    break;
                case 15:
                    factor = 20;
                    divisor = 3;
                    break;
                case 25:
                    factor = 4;
                    divisor = 1;
                    break;
                case 30:
                    factor = 10;
                    divisor = 3;
                    break;
                case 50:
                    factor = 2;
                    divisor = 1;
                    break;
                case 60:
                    factor = 5;
                    divisor = 3;
                    break;
                case 100:
                    factor = 1;
                    divisor = 1;
                    break;
                case 120:
                    factor = 5;
                    divisor = 6;
                    break;
                case 200:
                    factor = 1;
                    divisor = 2;
                    break;
                case 240:
                    factor = 5;
                    divisor = 12;
                    break;
                case 300:
                    factor = 1;
                    divisor = 3;
                    break;
                // For an unlisted rate, an UnknownDcr error is audited only if an owner was given
                // to Create. Factor and divisor stay at -1.
                default:
                    if (m_Owner != null)
                    {
                        m_Owner.AuditMessage(AuditLevel.Error,
                            string.Format(CultureInfo.InvariantCulture, ErrorMessages.UnknownDcr, dcr));
                    }
                    break;
            }

            // Plain devices have no channel, so nothing is updated or logged for them.
            if (m_Channel != null)
            {
                // Each property is updated separately, and only with a positive value.
                // Read-only-to-users time-step properties keep their previous values for an
                // unknown rate.
                if (divisor > 0)
                {
                    m_Channel.TimeStepDivisorProperty.Update(divisor);
                }
                if (factor > 0)
                {
                    m_Channel.TimeStepFactorProperty.Update(factor);
                } if (Driver != null)
                {
                    // This log line is written whenever a channel exists, including the
                    // unknown-rate case, where it shows -1 for both values.
                    Driver.DumpWithTime(
                        string.Format(CultureInfo.InvariantCulture,
                                      "{0} TimeStepDivisorProperty:{1}, TimeStepFactorProperty:{2}",
                                      m_Channel.Name, divisor, factor));
                }
            }
            
        }



        // stopGettingData is called in Detector_OnDataFinished, Broadcast_Terminate
        private void StopGettingData()
        {
            // Ends data polling. The timed request is cancelled, the channel is deregistered from
            // GcMain, and the acquiring flag drops. The request reference is kept and is later
            // replaced by Detector_OnAcquisitionOn or RestartAcquiringData.
            if (m_PeriodicDataRequest != null)
            {
                m_PeriodicDataRequest.Cancel();
            }

            if (Driver.GcMain != null)
            {
                // Mirrors the registration made with true in Detector_OnAcquisitionOn.
                Driver.GcMain.RegisterChannelForDataAcquisition(Channel, false, this);
            }

            m_IsAcquiring = false;
        }

        // resetAcqParameters is called in Detector_OnDataFinished, Broadcast_Terminate
        private void ResetAcquisitionParameters()
        {
            // Returns all per-run counters and flags to their idle values. After this,
            // m_WaitForDataCount is 0, so a later FinishPrint check with a completed run would
            // call NoMoreData at once.
            m_WaitForDetectorIsRunning = MaxRetriesForDetectorRunning;
            m_WaitForDataCount = 0;
            ExpectedNumberOfDataPoints = 0;
            m_StopAcquisitionImmediatelyAtAcqOff = false;
            m_IsAcquiring = false;
        }



        protected virtual bool IsManualAcquisition(IRunContext context)
        {
            // True only for a manual execution that is not a sample. A null context yields false.
            return (context != null) && context.IsExecution && context.IsManual && !context.IsSample;
        }

        protected virtual void SendDataToDdk(float[] data)
        {
            // Null and empty packets are dropped without a log entry.
            if ((data == null) || (data.Length == 0))
            {
                return;
            }


            // Data that arrives before acquisition is active, or after the channel has gone idle,
            // is logged and discarded, so it does not count toward m_DataPointsDelivered.
            if ((m_Channel == null) ||
                ((m_Channel != null) && (ChannelAcquisitionState == AcquisitionState.Idle)))
            {
                if (Driver != null)
                {
                    Driver.DumpWithTime( "Data package received but throwing away data because acquisitionState==Idle");
                }

                return;
            }


            int[] integerdata = new int[data.Length];
            // Values are divided by the channel's signal factor so that value * SignalFactor
            // reproduces the measurement. With Digits 3, Create sets SignalFactor to 0.01, giving
            // factor 100, and a reading of 1.234 is sent as 123.
            double factor = 1;
            // check if the signal is in a different scale than microVolt; if so correct the measured value by translating it into microVolt
            // Signal Factor: measured value * 10^-6 = value in microVolt; i.e. SignalFactor = 1E-06
            if (Channel != null)
            {
                if (Channel.SignalFactorProperty.Value != null)
                {
                    if (Channel.SignalFactorProperty.Value != null)
                    {
                        factor = factor / Channel.SignalFactorProperty.Value.Value;
                    }
                }
            }
            // The exact the value sent to Torrerix is: signalValue = value * SignalFactorProperty

            // round floats and convert them to ints and send them to torrerix
            for (int i = 0; i < data.Length; i++)
            {
                double singleData = data[i] * factor;

                // Clamping first keeps Convert.ToInt32 from throwing OverflowException on very
                // large scaled readings.
                if (singleData > int.MaxValue)
                {
                    singleData = int.MaxValue;
                }
                else if (singleData < int.MinValue)
                {
                    singleData = int.MinValue;
                }

                // Convert.ToInt32 on a double rounds to the nearest integer and sends exact halves
                // to the even neighbour: 122.5 becomes 122 and 123.5 becomes 124.
                integerdata[i] = Convert.ToInt32(singleData);
            }

            // The whole packet goes to the channel in one call. The delivered count then grows by
            // its length, and Detector_OnDataFinished compares that count with
            // ExpectedNumberOfDataPoints.
            Channel.UpdateData(0, integerdata);
            m_DataPointsDelivered += (uint)integerdata.Length;
        }


        private bool IsRealDetectorThatCanAcquireData(int index)
        {
            // Both parts must hold. The installed config at this index must satisfy the type
            // condition, and the detector must be assigned a channel. Create evaluates this twice,
            // once to pick channel or device and once to decide whether the rate property is
            // required.
            return Driver.PropSymbolFactory.SymbolConditionSatisfied("InstalledDetectorConfigs[x].Type==FID,TCD,FPD,NPD,ECD,DID,PID", index)
            && (m_DetectorConfig.ChannelNumber != ChannelNumber.None);
        }

        /// <summary>
        /// Creates a SignalType based on Brimerel.GcUtils.ConfigurationHelper.SIGNAL
        /// </summary>
        /// <param name="ddk"> the ddk</param>
        /// <returns> a SignalType </returns>
        private ITypeDouble CreateSignalType(IDDK ddk)
        {

            // NaN limits are first replaced by the float range and written back into the config.
            // Each limit is then mapped through Factor and Offset. Limits 0 and 1000 with Factor 2
            // and Offset 5 give 5 and 2005.
            if (m_DetectorConfig != null && m_DetectorConfig.SignalConfig != null)
            {
                if (double.IsNaN(m_DetectorConfig.SignalConfig.LowerLimit))
                {
                    m_DetectorConfig.SignalConfig.LowerLimit = float.MinValue;
                }
                if (double.IsNaN(m_DetectorConfig.SignalConfig.UpperLimit))
                {
                    m_DetectorConfig.SignalConfig.UpperLimit = float.MaxValue;
                }
                double signalLower = m_DetectorConfig.SignalConfig.LowerLimit * m_DetectorConfig.SignalConfig.Factor +
                                     m_DetectorConfig.SignalConfig.Offset;
                double signalUpper = m_DetectorConfig.SignalConfig.UpperLimit * m_DetectorConfig.SignalConfig.Factor +
                                     m_DetectorConfig.SignalConfig.Offset;
                // Scaling can push the limits past float range. The lower bound is clamped only
                // from below and the upper only from above.
                if (signalLower < float.MinValue)
                {
                    signalLower = float.MinValue;
                }
                if (signalUpper > float.MaxValue)
                {
                    signalUpper = float.MaxValue;
                }
                return ddk.CreateDouble(signalLower, signalUpper, m_DetectorConfig.SignalConfig.Digits);
            }

            return ddk.CreateDouble(float.MinValue, float.MaxValue, m_DetectorConfig.SignalConfig.Digits);
        }

        private static string EPCString(bool hasEPC)
        {
            // The EPC help fragment is added only for detectors with EPC. Otherwise an empty
            // string fills that format slot.
            if (hasEPC)
            {
                return PropertyHelpText.HID_EPC;
            }

            return string.Empty;
        }

        private static string HelpText(GcUtils.Defines.DetectorType type, bool hasEPC)
        {
            // Each known type fills the common HID_DetectorDevice template with its own fragment
            // plus the EPC fragment. Any other type gets an empty help text.
            switch (type)
            {
                case GcUtils.Defines.DetectorType.PID:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_PID, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.ECD:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_ECD, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.FID:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_FID, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.FPD:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_FPD, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.MS:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_MS, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.MZ:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_METHANIZER, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.NPD:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_NPD, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.DID:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_DID, EPCString(hasEPC));
                    }
                case GcUtils.Defines.DetectorType.TCD:
                    {
                        return string.Format(PropertyHelpText.HID_DetectorDevice, PropertyHelpText.HID_TCD, EPCString(hasEPC));
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }

        #endregion

        internal IDevice Create(IDDK cmDDK, string name, IDevice owner, int index)
        {
            // Returns the created device, or null when property or command symbols cannot be
            // created, or when an acquiring detector has no Data_Collection_Rate value.
            m_DDK = cmDDK;
            if (IsRealDetectorThatCanAcquireData(index))
            {

                // Only this branch creates a channel with a signal type. The else branch creates a
                // device with no channel, so m_Channel stays null and all channel-guarded code is
                // skipped for it.
                ITypeDouble signalType = CreateSignalType(m_DDK);
                // The configured unit's name is parsed case-insensitively into PhysUnitEnum.
                // Enum.Parse throws ArgumentException when no member matches.
                CmHelpers.UnitConversion.PhysUnitEnum enumVal =
                    (CmHelpers.UnitConversion.PhysUnitEnum) Enum.Parse(
                        typeof (CmHelpers.UnitConversion.PhysUnitEnum), m_DetectorConfig.SignalConfig.DeviceUnit.ToString(),
                        true);
                // UNKNOWN uses the config's own unit name, or an empty unit when that name is
                // null. Every other unit takes its standard name.
                signalType.Unit = enumVal == CmHelpers.UnitConversion.PhysUnitEnum.UNKNOWN
                                  ? m_DetectorConfig.SignalConfig.UnknownUnitName ?? string.Empty
                                  : CmHelpers.UnitConversionEx.PhysUnitName(enumVal);


                Device = cmDDK.CreateChannel(name,
                                             HelpText(
                                                 m_DetectorConfig.Type,
                                                 m_DetectorConfig.HasEpc),
                                             signalType);
                // A non-channel result from CreateChannel leaves m_Channel null, and every channel
                // setup step below is skipped.
                m_Channel = (Device as IChannel);
                if (m_Channel != null)
                {
                    // Starts at 1 and is then replaced by 10^-(Digits-1) when a signal config
                    // exists. Digits 1 gives 1, and Digits 4 gives 0.001. SendDataToDdk divides by
                    // this value.
                    m_Channel.SignalFactorProperty.Update(1);
                    if ((DetectorConfig != null) && (DetectorConfig.SignalConfig != null))
                    {
                        Channel.SignalFactorProperty.Update(Math.Pow(10, -(DetectorConfig.SignalConfig.Digits - 1)));
                    }
                    if (Driver != null)
                    {
                        Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture,
                                                 "{0}  SignalFactorProperty:{1}", name,
                                                 m_Channel.SignalFactorProperty.Value));
                    }
                    // Locked after the driver has written it, so users cannot change the scaling
                    // that SendDataToDdk relies on.
                    m_Channel.SignalFactorProperty.Writeable = false;
                    // disable these properties - they are set by the driver depending on the DCR.
                    m_Channel.TimeStepFactorProperty.Writeable = false;
                    m_Channel.TimeStepDivisorProperty.Writeable = false;

                    // These subscriptions connect the DDK command and run lifecycle to the
                    // handlers below. Detector_OnAcquisitionOn starts polling, and
                    // Detector_OnDataFinished or a terminating broadcast stops it.
                    m_Channel.AcquisitionOnCommand.OnCommand += Detector_OnAcquisitionOn;
                    m_Channel.AcquisitionOnCommand.OnPreflightCommand += Detector_OnPreflightAcquisitionOn;
                    m_Channel.AcquisitionOffCommand.OnCommand += Detector_OnAcquisitionOff;
                    m_Channel.OnDataFinished += Detector_OnDataFinished;
                    m_Channel.OnBroadcast += Detector_OnBroadcast;
                    m_Channel.OnPreflightBegin += Detector_OnPreflightBegin;
                    m_Channel.OnTransferPreflightToRun += OnTranferPreflightToRun;
                    // Step, average and max-auto-step changes are audited only at debug and local
                    // levels. Average is forced to 0 at creation.
                    m_Channel.StepProperty.AuditLevel = AuditLevel.Debug | AuditLevel.Local;
                    m_Channel.AverageProperty.AuditLevel = AuditLevel.Debug | AuditLevel.Local;
                    m_Channel.AverageProperty.Update(0);
                    m_Channel.MaxAutoStepProperty.AuditLevel = AuditLevel.Debug | AuditLevel.Local;
                }
            }
            else
            {

                Device = cmDDK.CreateDevice(name,
                                            HelpText(
                                                m_DetectorConfig.Type,
                                                m_DetectorConfig.HasEpc));
            }


            Device.ImmediateNotReady = true;// ready== not a command pending, 
            Device.AuditLevel = AuditLevel.Debug | AuditLevel.PreflightCheck | AuditLevel.Locked | AuditLevel.Local;
            if (owner != null)
            {
                // The owner is set only when given. m_Owner is stored regardless and is later used
                // to look up WaitFor properties and for unknown-rate audits.
                Device.SetOwner(owner);
            }
            m_Owner = owner;

            // Property symbols are created before command symbols. A failure in either returns
            // null, although Device has already been assigned.
            if (!Driver.PropSymbolFactory.CreateSymbols(Device, Module, index))
            {
                Driver.DumpWithTime( string.Format(CultureInfo.InvariantCulture,
                    "Symbol table creation (properties) failed for module \"{0}\".", Module));

                return null;
            }

            if (!Driver.CmdSymbolFactory.CreateSymbols(Device, Module, index))
            {
                Driver.DumpWithTime( string.Format(CultureInfo.InvariantCulture, "Symbol table creation (commands) failed for module \"{0}\".", Module));

                return null;
            }

            // Symbol table and environment variables are fetched only after symbol creation
            // succeeded.
            m_SymbolTable = Driver.GetOrCreateSymbolTableForDevice(Device);
            m_EnvVariables = Driver.GetOrCreateEnvironmentVariablesForDevice(Device);

            if (IsRealDetectorThatCanAcquireData(index))
            {
                // An acquiring detector cannot work without a rate value, so Create fails. Its
                // preflight hook keeps the run context's acquisition rate in step with method
                // assignments.
                m_DcrProperty = Driver.GetProperty(Device, string.Empty, "Data_Collection_Rate") as IIntProperty;
                if (m_DcrProperty == null || (m_DcrProperty.Value == null))
                {
                    return null;
                }
                m_DcrProperty.OnPreflightSetProperty += OnPreflightDataCollectionRate;
            }

            // Detector numbers are one-based: index 0 becomes DetectorNo 1.
            Driver.SetVariableValue(Device, "DetectorNo", index + 1);
            Driver.SetVariableValue(Device, "Temperature.DetectorNo", index + 1);

            // Each flow's EPC number comes from the property symbol of the same name and is copied
            // into a device variable.
            Driver.SetVariableValue(Device, "AirFlow.EPCNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "AirFlowEPC"));

            Driver.SetVariableValue(Device, "H2Flow.EPCNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "H2FlowEPC"));

            Driver.SetVariableValue(Device, "MakeupFlow.EPCNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "MakeupFlowEPC"));

            Driver.SetVariableValue(Device, "RefFlow.EPCNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "RefFlowEPC"));

            Driver.SetVariableValue(Device, "AirBottomFlow.EPCNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "AirBottomFlowEPC"));

            Driver.SetVariableValue(Device, "AirTopFlow.EPCNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "AirTopFlowEPC"));

            Driver.SetVariableValue(Device, "MethzerTemperature.DetectorNo", index + 1);

            Driver.SetVariableValue(Device, "MethzerH2Flow.EPCNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "MethzerH2FlowEPC"));

            Driver.SetVariableValue(Device, "ChannelNo",
                                    Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "ChannelNo") - 1);
                // -1 for Zero base index

            Driver.SetVariableValue(Device, "AirFlow.GasType", 6.0);
            // The air and hydrogen gas types are fixed codes. The makeup and reference types are
            // taken from their own property symbols.
            Driver.SetVariableValue(Device, "AirBottomFlow.GasType", 6.0);
            Driver.SetVariableValue(Device, "AirTopFlow.GasType", 6.0);
            Driver.SetVariableValue(Device, "H2Flow.GasType", 3.0);
            Driver.SetVariableValue(Device, "MakeupFlow.GasType",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "MakeupGasType"));
            Driver.SetVariableValue(Device, "RefFlow.GasType",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "RefGasType"));
            Driver.SetVariableValue(Device, "MethzerH2Flow.GasType", 3.0);
            Driver.SetVariableValue(Device, "Ignition", 1.0);
            Driver.SetVariableValue(Device, "DetectorAmplifier", 0.0);

            // The source temperature uses the heater index symbol as its aux number.
            Driver.SetVariableValue(Device, "SourceTemperature.AuxNo",
                Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "HeaterIndex"));

            // A value of -1 means no methanizer location. Otherwise the location enum's name must
            // end in a digit, which then replaces the index+1 written earlier: a name ending in 2
            // sets MethzerTemperature.DetectorNo to 2. A name without a final digit keeps index+1.
            int methzerLocation = Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "MethzerLocation");
            if (methzerLocation != -1)
            {
                string detectorNo = ((GcUtils.Defines.Location) methzerLocation).ToString();
                if (int.TryParse(detectorNo.Substring(detectorNo.Length - 1, 1), NumberStyles.Integer,
                                 CultureInfo.InvariantCulture,
                                 out methzerLocation))
                {
                    Driver.SetVariableValue(Device, "MethzerTemperature.DetectorNo", methzerLocation);
                }
            }
            
            return Device;
        }



        protected virtual void OnGetData(CmHelpers.CommunicationUtils.IRequest dataRequest)
        {
            // This callback runs for each periodic data request. Only successful responses whose
            // data is a float array reach SendDataToDdk. Error responses are logged, and a null
            // request or result is ignored without a log entry.
            if (dataRequest != null && dataRequest.Result != null)
            {
                var response = dataRequest.Result as TRACE1110Driver.RequestResponse;
                if (response != null && response.HasError == false)
                {
                    if (response.RequestedData != null)
                    {
                        var data = response.RequestedData as float[];
                        if (data != null)
                        {
                            SendDataToDdk(data);
                        }
                    }
                }
                else
                {
                    if (Driver != null)
                    {
                        Driver.DumpWithTime( "OnGetData has negative response. Throwing away package");
                    }
                }
            }
        }

        private bool ChannelNumberIsValid(int channelNo)
        {
            // Zero-based channel indices 0 to 2 are accepted. Any other index skips every read and
            // write of ctx.Acquisition and rc.Acquisition.
            return (channelNo >= 0) && (channelNo < 3);
        }

        private bool IsGCRunning()
        {
            // Poll-more-regularly properties are read for all devices first, and the run state is
            // refreshed only when that read reports success. A missing state machine counts as not
            // running.
            bool isRunning = false;
            if (Driver.GetPropertiesForUsageForAllDevices(PropertySymbolDefinition.Usage.PollMoreRegularly))
            {
                Driver.UpdateBasedOnRunState();
            }
            if ((Driver.GcMain.StateMachine != null) && Driver.GcMain.StateMachine.IsRunning)
            {
                isRunning = true;
            }
            return isRunning;
        }

        private int DetectorChannelNumber()
        {
            // Reads the one-based ChannelNo symbol. IsDetectorRunning subtracts 1, so symbol 1
            // queries channel 0.
            return Driver.PropSymbolFactory.GetValueForPropertySymbol(Device, "", "ChannelNo");
        }


        private bool IsDetectorRunning()
        {
            return Driver.IsChannelRunning(DetectorChannelNumber() - 1);
        }


        protected virtual void Detector_OnAcquisitionOn(CommandEventArgs args)
        {
            // Counters are reset before the argument check, so even a call without a run context
            // marks the detector as acquiring.
            m_WaitForDetectorIsRunning = MaxRetriesForDetectorRunning;
            m_IsAcquiring = true;
            m_DataPointsDelivered = 0;

            if ((args == null) || (args.RunContext == null))
            {
                return;
            }

            // The manual flag makes CheckDataAcquisition skip all its checks until acquisition off
            // or a terminating broadcast clears it.
            if (IsManualAcquisition(args.RunContext))
            {
                IsRunningManualAcquisition = true;
            }

            if (Driver.GcMain != null)
            {
                Driver.GcMain.RegisterChannelForDataAcquisition(Channel, true, this);
            }
            // Polling is (re)created here. Any previous request reference is overwritten without
            // being cancelled by this method.
            m_PeriodicDataRequest =
                Driver.CreateAndAddGetDataRequest(Location, OnGetData) as CmHelpers.CommunicationUtils.ITimedRequest;
            // Without synchro start, acquisition starts now if the GC is running or the run is
            // manual. Otherwise the detector is queued in DetectorsPendingStartAcquisition. With
            // synchro start nothing is started here, and CheckDataAcquisition watches for the
            // detector to begin running.
            if (SynchroStartNotToBeUsed(args.RunContext))
            {
                if (IsGCRunning() || IsManualAcquisition(args.RunContext))
                {
                    Driver.StartAcquisition(this);
                }
                else
                {
                    Driver.GcMain.DetectorsPendingStartAcquisition.Add(this);
                }
            }
        }


        protected virtual void Detector_OnAcquisitionOff(CommandEventArgs args)
        {
            if ((args == null) || (args.RunContext == null))
            {
                return;
            }

            // Logs the expected, delivered and driver-received point counts, with the received
            // count indexed by Location. Polling is not stopped here. That is done by
            // Detector_OnDataFinished, a terminating broadcast or CheckDataAcquisition.
            Channel.AuditMessage(AuditLevel.Debug|AuditLevel.Local, string.Format(Resources.AcquisitionOffMessage, ExpectedNumberOfDataPoints, m_DataPointsDelivered));
            Channel.AuditMessage(AuditLevel.Debug | AuditLevel.Local, string.Format(Resources.AcqOffDataPointsReceivedMessage, ExpectedNumberOfDataPoints,
                Driver.DataPointsReceived[(int)Location]));
            if (IsManualAcquisition(args.RunContext))
            {
                if (IsRunningManualAcquisition)
                {
                    IsRunningManualAcquisition = false;
                }
            }
            if (Channel != null)
            {
                // Only logs that the driver will stop immediately. The actual stop is driven by
                // the reduced m_WaitForDataCount in CheckDataAcquisition.
                if (m_StopAcquisitionImmediatelyAtAcqOff)
                {
                        Channel.AuditMessage(AuditLevel.Debug|AuditLevel.Immediate, Resources.DriverStopsAcquisitionImmediately);
                }
            }
        }


        protected virtual void Detector_OnPreflightAcquisitionOn(CommandEventArgs args)
        {
            // Reads args.RunContext without a null check. Flame warnings come first, then the
            // channel's acquisition-on flag is recorded in the TRACE run context.
            CheckFlameStatus(args.RunContext);
            var ctx = args.RunContext.CustomData as TRACERunContext;
            if (ctx != null)
            {
                int index = Driver.GetZeroBasedChannelIndexForDetectorLocation(Location);
                if (ChannelNumberIsValid(index))
                {
                    ctx.Acquisition[index].AcqOn = true;
                }
            }
        }


        protected virtual void Detector_OnPreflightBegin(PreflightEventArgs args)
        {
            // Seeds the run context with the current rate at preflight start. A later rate
            // assignment in the method overwrites it through OnPreflightDataCollectionRate.
            if (m_DcrProperty != null)
            {
                if (m_DcrProperty.Value != null)
                {
                    var ctx = args.RunContext.CustomData as TRACERunContext;
                    if (ctx != null)
                    {
                        int index = Driver.GetZeroBasedChannelIndexForDetectorLocation(Location);
                        if (ChannelNumberIsValid(index))
                        {
                            ctx.Acquisition[index].AcqRate = (short)m_DcrProperty.Value;
                        }
                    }
                }
            }
        }

        protected virtual void OnTranferPreflightToRun(PreflightEventArgs args)
        {
            // Pushes the rate decided during preflight back into the property when it differs from
            // the current value, so the property matches what was planned for the run.
            var ctx = args.RunContext.CustomData as TRACERunContext;
            int index = Driver.GetZeroBasedChannelIndexForDetectorLocation(Location);
            if (ChannelNumberIsValid(index))
            {
                if (m_DcrProperty.Value != ctx.Acquisition[index].AcqRate)
                {
                    m_DcrProperty.Update(ctx.Acquisition[index].AcqRate);
                    if (Driver.IsDemoModeActive)
                    {
                        m_DcrProperty.LogValue(); // Otherwise the PSF calls a Validation routine  for all properties to get the right value of the AutoZero property 
                                                  // which calls OnPreflightDataCollectionRate and further m_DcrProperty.Update() that is not allowed in this structure! 
                    }
                }
            }
        }
     

        private void OnPreflightDataCollectionRate(SetPropertyEventArgs args)
        {
            if (args != null)
            {
                // Non-int arguments, a missing TRACE context or a rate without a value are
                // ignored.
                var dcrArgs = args as SetIntPropertyEventArgs;
                var ctx = args.RunContext.CustomData as TRACERunContext;
                if ((dcrArgs != null) && (ctx != null))
                {
                    if (dcrArgs.NewValue.HasValue)
                    {
                        int index = Driver.GetZeroBasedChannelIndexForDetectorLocation(Location);
                        if (ChannelNumberIsValid(index))
                        {
                            // In demo mode the demo rate takes precedence. It is written only when
                            // it differs from the assigned value, and the assigned value itself is
                            // never stored.
                            if (Driver.IsDemoModeActive)
                            {
                                short acqRate = Driver.GetDemoModeAcqRate((byte)index);
                                if ((short)dcrArgs.NewValue != acqRate)
                                {
                                    ctx.Acquisition[index].AcqRate = acqRate;
                                }
                                return;
                            }
                            ctx.Acquisition[index].AcqRate = (short)dcrArgs.NewValue;
                        }
                    }
                }
            }
        }

        protected virtual void Detector_OnDataFinished(DataFinishedEventArgs args)
        {
            
            if (Driver != null)
            {
                // The delivered count is logged and audited before polling stops and before the
                // counters are reset below.
                Driver.DumpWithTime(string.Format("OnDataFinishedCalled. Channel: {0}, Delivered data points: {1}", DetectorChannelNumber(), m_DataPointsDelivered));
            }
            Channel.AuditMessage(AuditLevel.Debug | AuditLevel.Local, string.Format(Resources.DataPointsDeliveredMessage, ExpectedNumberOfDataPoints, m_DataPointsDelivered));

            StopGettingData();
            // Three points of shortfall are tolerated. With 600 expected, 597 delivered passes
            // (597 + 3 is not below 600) but 596 reports NotEnoughDataPoints. The check is skipped
            // when the count is unknown (0) or when stopping immediately was requested.
            if ((ExpectedNumberOfDataPoints > 0) && (m_DataPointsDelivered+3 < ExpectedNumberOfDataPoints) && 
                (!m_StopAcquisitionImmediatelyAtAcqOff))
            {
                Channel.AuditMessage(AuditLevel.Error, ErrorMessages.NotEnoughDataPoints);

                Driver.DumpWithTime(string.Format(CultureInfo.InvariantCulture,"ExpectedNumberOfDataPoints: {0}, m_DataPointsDelivered: {1}",ExpectedNumberOfDataPoints, m_DataPointsDelivered));
            }
            // Reset runs last because the shortfall check above still needs
            // ExpectedNumberOfDataPoints and the stop-immediately flag.
            ResetAcquisitionParameters();
        }


        private void Detector_OnBroadcast(BroadcastEventArgs args)
        {
            Broadcast bc = args.Broadcast;
            // Only terminate, emergency and power-failure broadcasts end data delivery. NoMoreData
            // is sent only if acquisition was running, and the manual flag is cleared in every one
            // of these cases.
            if (bc == Broadcast.TerminateRun ||
                bc == Broadcast.Emergency ||
                bc == Broadcast.PowerFailure)
            {
                if (IsAcquiring)
                {
                    StopGettingData();
                    Channel.NoMoreData();
                    ResetAcquisitionParameters();
                }
                IsRunningManualAcquisition = false;
            }
        }


        internal IChannel Channel
        {
            get { return m_Channel; }
        }

        internal AcquisitionState ChannelAcquisitionState
        {
            // Plain devices, and channels whose state has no value, report Idle. SendDataToDdk
            // therefore drops data for them.
            get
            {
                if (m_Channel != null)
                {
                    if (m_Channel.AcquisitionStateProperty.Value != null)
                    {
                        return (AcquisitionState) m_Channel.AcquisitionStateProperty.Value;
                    }
                }

                return AcquisitionState.Idle;
            }
        }

        /// <summary>
        /// Set by a manual acquisition on. Cleared by acquisition off in a manual context or by a
        /// terminating broadcast.
        /// </summary>
        internal bool IsRunningManualAcquisition { get; private set; }

        // Attention: this behaviour is very different than QP and ISQ.
        // Here it is used to write the traffic lights in the driver states window "Single" or "Running".
        public override bool IsAcquiring
        {
            get { return m_IsAcquiring; }
        }


        private bool SetDataCollectionRate(TRACERunContext rc)
        {
            // A missing context or rate property is not an error, and preflight goes on.
            if (rc == null || rc.RunContext == null || m_DcrProperty == null)
            {
                return true;
            }

            // A rate assigned in the method takes precedence over the property's current value.
            int? dcr = CmHelpers.PreflightHelper.GetPropertyValueAsInt(rc.RunContext, m_DcrProperty);
            if (dcr == null)
            {
                dcr = m_DcrProperty.Value;
            }

            if (dcr != null)
            {
                int index = Driver.GetZeroBasedChannelIndexForDetectorLocation(Location);
                if (ChannelNumberIsValid(index))
                {
                    // The time step is set from the chosen rate, or from the demo rate in demo
                    // mode. The chosen value is then recorded as the context's acquisition rate.
                    if (Driver != null && !Driver.IsDemoModeActive)
                    {
                        SetTimeStepAndDivisor((int)dcr);
                    }
                    else if (Driver != null && Driver.IsDemoModeActive)
                    {
                        dcr = Driver.GetDemoModeAcqRate((byte)index);
                        SetTimeStepAndDivisor((int)dcr);
                    }
                    rc.Acquisition[index].AcqRate = (short)dcr;

                    // added for CM6 and MaldiAPI chromatogram display support
                    var stepProp = CmHelpers.PreflightHelper.GetPropertyValueAsDouble(rc.RunContext, Channel.StepProperty);
                    // Without a step assignment in the method, the step becomes 1/rate: rate 10
                    // gives 0.1, and rate 25 gives 0.04.
                    if (stepProp == null)
                    {
                        Channel.StepProperty.Update(1.0 / (int)dcr);
                        Channel.StepProperty.LogValue();
                    }

                    var commandSteps = CmHelpers.PreflightHelper.GetCommandSteps(rc.RunContext, new List<ICommand>
                                                                                                     {
                                                                                                         Channel.
                                                                                                             AcquisitionOnCommand
                                                                                                         ,
                                                                                                         Channel.
                                                                                                             AcquisitionOffCommand
                                                                                                     });
                    if (commandSteps != null)
                    {
                        double acqOnMinutes = 0;
                        double acqOffMinutes = 0;
                        // If several steps match the same command, the last one's retention time
                        // is used.
                        foreach (var cmdStep in commandSteps)
                        {
                            if (cmdStep != null)
                            {
                                if (cmdStep.Command == Channel.AcquisitionOnCommand)
                                {
                                    acqOnMinutes = cmdStep.Retention.Minutes;
                                }
                            }
                            if (cmdStep != null)
                            {
                                if (cmdStep.Command == Channel.AcquisitionOffCommand)
                                {
                                    acqOffMinutes = cmdStep.Retention.Minutes;
                                }
                            }
                        }
                        // AcqOn at 0 and AcqOff at 10 gives 10 minutes. Ceiling of 600 is 600, and
                        // times rate 10 that gives 6000 expected points. A negative difference
                        // leaves the expected count at the 0 set by GetMethodParameters, which
                        // turns the shortfall check off.
                        double diffMinutes = acqOffMinutes - acqOnMinutes;
                        if (diffMinutes >= 0)
                        {
                            int numberOfDataPointsPerMinute = (int)(Math.Ceiling(diffMinutes*60));
                            ExpectedNumberOfDataPoints = (int) (numberOfDataPointsPerMinute*dcr);
                        }
                    }
                }
            }


            return true; // continue preflight to run
        }

        internal void RestartAcquiringData()
        {
            // Replaces the periodic request with a fresh one only while acquiring. The old request
            // is not cancelled by this method.
            if (IsAcquiring)
            {
                m_PeriodicDataRequest =
                    Driver.CreateAndAddGetDataRequest(Location, OnGetData) as CmHelpers.CommunicationUtils.ITimedRequest;
            }
        }     

        private static IEnumerable<int> GetNamedValues(IIntProperty property)
        {
            // The iterator is lazy, so named values are read each time a controller enumerates
            // AllowedEnumValues. A null property yields an empty sequence.
            if (property != null)
            {
                foreach (var item in property.DataType.NamedValues)
                {
                    yield return item.Value;
                }
            }
        }

        private bool SynchroStartNotToBeUsed(IRunContext rc)
        {
            // Synchro start is skipped for emergency runs, for methods without an inject command,
            // and for blank-run injects on a blank-run sample. The running sample is read only
            // when the blank-run flag is set.
            return rc.IsEmergency || (!m_ContainsInjectCommand) ||
                   (m_ContainsInjectBlankRunCommand &&
                    (Driver.GcMain.SequencePreflight.RunningSample.SampleType == SampleType.BlankRun));
        }

        /// <summary>
        /// Checks the state of the data acquisition
        /// </summary>
        public void CheckDataAcquisition()
        {
            // Manual acquisitions are not supervised here.
            if (!IsRunningManualAcquisition)
            {
                bool detectorDriverIsRunning = IsDetectorRunning();

                if (ChannelAcquisitionState == AcquisitionState.FinishPrint)
                {
                    // After the run completes, or when stopping immediately, each call in
                    // FinishPrint decrements the counter until it is 0. With the value 3, three
                    // calls decrement it and the fourth ends acquisition through NoMoreData.
                    if (Driver.GcMain.StateMachine.RunHasCompleted || m_StopAcquisitionImmediatelyAtAcqOff)
                    {
                        if (m_WaitForDataCount == 0)
                        {
                            Channel.NoMoreData();
                            ResetAcquisitionParameters();
                            return;
                        }
                        m_WaitForDataCount--;
                    }
                }


                // The channel is still active but the detector channel has stopped, so the run is
                // aborted and the counters are reset. Polling is not cancelled here.
                if ((ChannelAcquisitionState == AcquisitionState.Active) && (detectorDriverIsRunning == false))
                {
                    Driver.GcMain.ReportAuditMessage(AuditLevel.Abort,
                                                ErrorMessages.GCStoppedButAcquisitionNotFinished, Channel);
                    ResetAcquisitionParameters();
                }
                if ((ChannelAcquisitionState == AcquisitionState.WaitingForRemoteStart) &&
                    (detectorDriverIsRunning == false))
                {
                    // Detectors queued for a pending start are not timed out. Others are counted
                    // down from MaxRetriesForDetectorRunning, and once the counter is 0 an abort
                    // is reported on every further call.
                    if (Driver.GcMain.DetectorsPendingStartAcquisition.Contains(this) == false)
                    {
                        if (m_WaitForDetectorIsRunning > 0)
                        {
                            m_WaitForDetectorIsRunning--;
                        }
                        else
                        {
                            if (m_WaitForDetectorIsRunning == 0)
                            {
                                // If the GC state machine is running, the detector itself failed
                                // to acquire. Otherwise the GC run never started.
                                if (Driver.GcMain.StateMachine.IsRunning)
                                {
                                    if (Driver.GcMain != null)
                                    {
                                        Driver.GcMain.ReportAuditMessage(AuditLevel.Abort,
                                                                    ErrorMessages.DetectorNotAcquiring,
                                                                    Channel);
                                    }
                                    else
                                    {
                                        Channel.AuditMessage(AuditLevel.Abort, ErrorMessages.DetectorNotAcquiring);
                                    }
                                }
                                else
                                {
                                    Driver.GcMain.ReportAuditMessage(AuditLevel.Abort,
                                                                     ErrorMessages.GCRunFailedToStart);
                                }
                            }
                        }
                    }
                }
            }
        }


        public override bool GetMethodParameters(List<InstrumentInstruction> methodParameters, TRACERunContext rc)
        {
            // Resets the expected count and remote-start retries for every download. The rest of
            // the method runs only when a run context exists.
            ExpectedNumberOfDataPoints = 0;
            m_WaitForDetectorIsRunning = MaxRetriesForDetectorRunning;

            base.GetMethodParameters(methodParameters, rc);


            if (rc != null && rc.RunContext != null)
            {
                int index = Driver.GetZeroBasedChannelIndexForDetectorLocation(Location);
                if (ChannelNumberIsValid(index))
                {
                    // AcqOn is recorded from whether the acquisition-on command appears in the
                    // method. The inject flags are kept for SynchroStartNotToBeUsed.
                    rc.Acquisition[index].AcqOn =
                        CmHelpers.PreflightHelper.IsUsed(rc.RunContext, Channel.AcquisitionOnCommand);
                    m_ContainsInjectCommand = rc.ContainsInjectCommand;

                    m_ContainsInjectBlankRunCommand = rc.ContainsInjectBlankRunCommand;
                    if (rc.Acquisition[index].AcqOn)
                    {
                        // The first instruction for an acquiring channel sends STOP ACQUISITION
                        // with ChannelNo set to the zero-based channel index.
                        var stopAcqDef = new PropertySymbolDefinition(
                            "StopAcquisition",
                            string.Empty,
                            AuditLevel.Debug | AuditLevel.PreflightCheck | AuditLevel.Local,
                            true,
                            string.Empty,
                            false,
                            null,
                            null,
                            0,
                            2,
                            string.Empty,
                            string.Empty,
                            PropertySymbolDefinition.Usage.None,
                            string.Empty,
                            "STOP ACQUISITION",
                            "ChannelNo",
                            PropertySymbolDefinition.Usage.SendWithMethodDownload,
                            0);


                        methodParameters.Add(new InstrumentInstruction(
                                                 Device,
                                                 stopAcqDef,
                                                 index,
                                                 String.Empty,
                                                 0.0
                                                 ));

                        // The command text embeds the channel index, so index 1 gives SET
                        // ACQUISITION FREQUENCY CHANNEL 1. The value sent is the context's
                        // acquisition rate.
                        string cmdAcqFreqChannelDefaultSetValue = "SET ACQUISITION FREQUENCY CHANNEL " + index.ToString(CultureInfo.InvariantCulture);
                        var acqFreqDef = new PropertySymbolDefinition(
                            "AcquisitionFrequency",
                            string.Empty,
                            AuditLevel.Debug | AuditLevel.PreflightCheck | AuditLevel.Local,
                            true,
                            string.Empty,
                            false,
                            null,
                            null,
                            1.0,
                            60.0,
                            0,
                            "Hz",
                            false,
                            string.Empty,
                            string.Empty,
                            PropertySymbolDefinition.Usage.None,
                            string.Empty,
                            cmdAcqFreqChannelDefaultSetValue,
                            "Frequency",
                            PropertySymbolDefinition.Usage.SendWithMethodDownload,
                            10);


                        methodParameters.Add(new InstrumentInstruction(
                                                 Device,
                                                 acqFreqDef,
                                                 rc.Acquisition[index].AcqRate,
                                                 String.Empty,
                                                 0.0
                                                 ));



                        // The channel gets either RESET SYNCHRO START or SET SYNCHRO START,
                        // decided by the same rule Detector_OnAcquisitionOn uses to start
                        // acquisition directly.
                        if (SynchroStartNotToBeUsed(rc.RunContext))
                        {
                            var syncStartdef = new PropertySymbolDefinition(
                                "ResetSynchroStart",
                                string.Empty,
                                AuditLevel.Debug | AuditLevel.PreflightCheck | AuditLevel.Local,
                                true,
                                string.Empty,
                                false,
                                null,
                                null,
                                0.0,
                                2.0,
                                0,
                                string.Empty,
                                false,
                                string.Empty,
                                string.Empty,
                                PropertySymbolDefinition.Usage.None,
                                string.Empty,
                                "RESET SYNCHRO START",
                                "ChannelNo",
                                PropertySymbolDefinition.Usage.SendWithMethodDownload,
                                0.0);


                            methodParameters.Add(new InstrumentInstruction(
                                                     Device,
                                                     syncStartdef,
                                                     index,
                                                     String.Empty,
                                                     0.0
                                                     ));
                        }
                        else
                        {
                            var syncStartdef = new PropertySymbolDefinition(
                                "SetSynchroStart",
                                string.Empty,
                                AuditLevel.Debug | AuditLevel.PreflightCheck | AuditLevel.Local,
                                true,
                                string.Empty,
                                false,
                                null,
                                null,
                                0.0,
                                2.0,
                                0,
                                string.Empty,
                                false,
                                string.Empty,
                                string.Empty,
                                PropertySymbolDefinition.Usage.None,
                                string.Empty,
                                "SET SYNCHRO START",
                                "ChannelNo",
                                PropertySymbolDefinition.Usage.SendWithMethodDownload,
                                0.0);
                            // The set-synchro path sends the driver's power-line frequency first,
                            // then the synchro-start instruction itself.
                            methodParameters.Add(new InstrumentInstruction(Device, null, 0, "Frequency",
                                                                           Driver.PowerLineFrequency));
                            methodParameters.Add(new InstrumentInstruction(
                                                     Device,
                                                     syncStartdef,
                                                     index,
                                                     String.Empty,
                                                     0.0
                                                     ));
                        }

                        // The rate, time step and expected point count are fixed after the
                        // acquisition instructions have been appended.
                        if (!SetDataCollectionRate(rc))
                        {
                            return false;
                        }
                    }
                }
                // These defaults are applied whenever a run context exists, even for channels that
                // are not acquiring.
                m_WaitForDataCount = Int32.MaxValue;
                m_StopAcquisitionImmediatelyAtAcqOff = false;
                if ((Driver != null) && (Driver.GcMain != null)
                    && (Driver.GcMain.StopAcqusitionImmediatelyAtAcqOffCmd != null))
                {
                    // Any non-null step of the stop-immediately command switches to the short
                    // wait. The loop stops at the first one.
                    IEnumerable<ICommandStep> cmdSteps = CmHelpers.PreflightHelper.GetCommandSteps(rc.RunContext,
                                                  Driver.GcMain.
                                                      StopAcqusitionImmediatelyAtAcqOffCmd);
                    if (cmdSteps != null)
                    {
                        foreach (var commandStep in cmdSteps)
                        {
                            if (commandStep != null)
                            {
                                // still 3 wait cycles to get possible buffered data and then stop immediately with 
                                // last valid data point. The wait cycles are checked in CheckDataAcquisition
                                m_WaitForDataCount = 3;
                                m_StopAcquisitionImmediatelyAtAcqOff = true;
                                break;
                            }
                        }
                    }
                }

            }
            return true;
        }


        public override void Init(GcModules.IDriverInfo driver, IDevice owner)
        {
            // Controllers are added after base initialisation. They depend on Channel and
            // m_DcrProperty, which Create sets.
            base.Init(driver, owner);
            AddConstraintControllers();
        }

        public override void ExecuteSemanticCheck(IRunContext runContext)
        {
            // Semantic and run-time checks run the same gas, flame and locked-property checks
            // after the base checks.
            base.ExecuteSemanticCheck(runContext);
            CheckGasFlowAndFlameSettings(runContext);
            CheckDisallowedProperties(runContext);
        }

        public override void ExecuteRunTimeChecks(IRunContext runContext)
        {
            base.ExecuteRunTimeChecks(runContext);
            CheckGasFlowAndFlameSettings(runContext);
            CheckDisallowedProperties(runContext);
        }

        private void CheckDisallowedProperty(IRunContext rc, string propertyName)
        {
            IProperty prop = Driver.GetProperty(Device, string.Empty, propertyName);
            if (prop != null)
            {
                // Only manual ready, pre-execution and semantic checks are affected. Any
                // assignment of the property there is reported as an error naming it.
                if (rc.IsManual)
                {
                    if (rc.IsReadyCheck || rc.IsPreExecCheck || rc.IsSemanticCheck)
                    {
                        var assignments = CmHelpers.PreflightHelper.GetPropertyAssignmentSteps(rc, prop);
                        if (assignments.Any() && rc.IsManual)
                        {
                            Device.AuditMessage(AuditLevel.Error,
                                                string.Format(ErrorMessages.PropertyCannotBeChanged, propertyName));
                        }
                    }
                }
            }
        }

        private void CheckDisallowedProperties(IRunContext rc)
        {
            // Only TCD detectors lock these two properties.
            if (m_DetectorConfig.Type == GcUtils.Defines.DetectorType.TCD)
            {
                CheckDisallowedProperty(rc, "BridgeVoltage");
                CheckDisallowedProperty(rc, "Polarity");
            }
        }

        private void CheckFlameStatus(IRunContext rc)
        {
            // Runs only when a FlameIgnite command exists and the detector has a channel. A
            // semantic check warns when the method does not ignite the flame.
            var cmdFlame = Driver.GetCommand(Device, "FlameIgnite");
            if (cmdFlame != null)
            {
                if (m_ChannelNumber != ChannelNumber.None)
                {
                    var flameStatusProp = Driver.GetProperty(Device, string.Empty, "FlameStatus") as IIntProperty;
                    if (rc.IsSemanticCheck)
                    {
                        if (!CmHelpers.PreflightHelper.IsUsed(rc, cmdFlame))
                        {
                            Device.AuditMessage(AuditLevel.Warning, Resources.Warning_FlameIgniteMissing);
                        }
                    }
                    else if (rc.IsReadyCheck || rc.IsPreExecCheck)
                    {
                        // Ready and pre-execution checks warn about a missing ignite only when the
                        // flame status is unknown or reads 0.
                        if (flameStatusProp == null || (flameStatusProp.Value != null && flameStatusProp.Value == 0))
                        {
                            if (!CmHelpers.PreflightHelper.IsUsed(rc, cmdFlame))
                            {
                                Device.AuditMessage(AuditLevel.Warning, Resources.Warning_FlameIgniteMissing);
                            }
                        }
                    }
                }
            }
        }

        private void AddConstraintControllers()
        {
            // Collects the properties that must have their steps ready for download. The final
            // controller receives this list after every type-specific addition.
            var constantPropertyList = new List<IProperty>();


            if (Channel != null)
            {
                // Acquisition on and off may each appear only once per channel.
                CmHelpers.ConstraintController.AcqOnAcqOffCountController acqOnOffController = new CmHelpers.ConstraintController.AcqOnAcqOffCountController(Channel);
                acqOnOffController.AcqOnAcqOffOnlyOncePerChannel = true;
                ConstraintControllers.Add(acqOnOffController);

                CmHelpers.ConstraintController.AcqOnTimeController acqOnTimeController = new CmHelpers.ConstraintController.AcqOnTimeController(Channel);
                // Acquisition on must fall between retention 0 and 5. Violations outside manual
                // execution raise the AcqOnOnlyAtTimeZero error.
                acqOnTimeController.SetAllowedRange(new RetentionTime(0), new RetentionTime(5));
                acqOnTimeController.FailOnManualExecution = false;
                acqOnTimeController.ConstraintCheckFailed += AcqOnTimeConstraintCheckFailed;
                ConstraintControllers.Add(acqOnTimeController);

                // Warns when the rate property changes while acquisition is running.
                var constantPropController =
                    new CmHelpers.ConstraintController.ConstantPropertyDuringAcquisitionController(Channel,
                                                                                                   m_DcrProperty);
                constantPropController.AuditLevel = AuditLevel.Warning;
                ConstraintControllers.Add(constantPropController);

                // The dependency is added in both directions, so acquisition on and the rate
                // property each warn when the other is missing. Emergency, power-failure and
                // manual runs are exempt.
                var depDcr = new CmHelpers.ConstraintController.DependentSymbolController(Channel.AcquisitionOnCommand,
                                                                                          m_DcrProperty)
                                 {
                                     FailOnEmergency = false,
                                     FailOnPowerFailure = false,
                                     FailOnManualExecution = false,
                                     AuditLevel = AuditLevel.Warning
                                 };
                ConstraintControllers.Add(depDcr);

                depDcr = new CmHelpers.ConstraintController.DependentSymbolController(m_DcrProperty,
                                                                                      Channel.AcquisitionOnCommand)
                             {
                                 FailOnEmergency = false,
                                 FailOnPowerFailure = false,
                                 FailOnManualExecution = false,
                                 AuditLevel = AuditLevel.Warning
                             };
                ConstraintControllers.Add(depDcr);


                // The rate joins the download list only when it exists. Its values are restricted
                // to the named values of its data type.
                if (m_DcrProperty != null)
                {
                    constantPropertyList.Add(m_DcrProperty);
                }
                var dcrValidController = new CmHelpers.ConstraintController.ValidEnumValueController<int>(m_DcrProperty)
                                             {AllowedEnumValues = GetNamedValues(m_DcrProperty)};
                ConstraintControllers.Add(dcrValidController);

                // Acquisition on depends on the main oven temperature, reported at error level.
                var oven = Driver.GetProperty(Driver.MainOvenDevice.Device, GeneralProperties.Temperature.Device, GeneralProperties.Temperature.ID) as IDoubleProperty;
                if (oven != null)
                {
                    var depOven = new CmHelpers.ConstraintController.DependentSymbolController(Channel.AcquisitionOnCommand,
                                                                                          oven)
                    {
                        FailOnEmergency = false,
                        FailOnPowerFailure = false,
                        FailOnManualExecution = false,
                        AuditLevel = AuditLevel.Error
                    };
                    ConstraintControllers.Add(depOven);
                }
            }
           
            // The detector temperature and the owner's WaitForDetTempReady are linked only when
            // both exist. A failure triggers the WaitForDetTempReady warning handler.
            var temp = Driver.GetProperty(Device, GeneralProperties.Temperature.Device, GeneralProperties.Temperature.ID);
            var waitForDetTempReady = Driver.GetProperty(m_Owner, string.Empty, "WaitForDetTempReady") as IIntProperty;
            if (temp != null && waitForDetTempReady != null)
            {
                CmHelpers.ConstraintController.ControllerSetPointConstraintController detTempConstraintController =
                    new CmHelpers.ConstraintController.ControllerSetPointConstraintController(waitForDetTempReady, temp);
                detTempConstraintController.FailOnManualExecution = false;
                detTempConstraintController.FailOnSampleExecution = true;
                detTempConstraintController.FailOnSemanticCheck = true;
                detTempConstraintController.AuditLevel = AuditLevel.Warning;
                detTempConstraintController.ErrorReportingDevice = Device;
                detTempConstraintController.ConstraintCheckFailed += WaitForDetTempConstraintCheckFailed;
                ConstraintControllers.Add(detTempConstraintController);
                constantPropertyList.Add(temp);
                constantPropertyList.Add(waitForDetTempReady);
            }


            // The detector range must be one of its named values and is also included in the
            // download list.
            var detRange = Driver.GetProperty(Device, string.Empty, "DetectorRange") as IIntProperty;
            if (detRange != null)
            {
                constantPropertyList.Add(detRange);
                var validRangeController = new CmHelpers.ConstraintController.ValidEnumValueController<int>(detRange)
                                               {AllowedEnumValues = GetNamedValues(detRange)};
                ConstraintControllers.Add(validRangeController);
            }

            if (m_DetectorConfig != null)
            {
                // FID and FPD share flame-related controllers, and TCD adds its own. Other types
                // add nothing here.
                switch (m_DetectorConfig.Type)
                {
                    case GcUtils.Defines.DetectorType.FID:
                    case GcUtils.Defines.DetectorType.FPD:
                        AddFidAndFpdConstraintControllers(constantPropertyList);
                        break;
                    case GcUtils.Defines.DetectorType.TCD:
                        AddTcdConstraintControllers(constantPropertyList);
                        break;
                }
            }

            // This is built last because ToArray copies the list at this point. Properties added
            // afterwards would not be checked on entering or leaving GC enable and disable states.
            var depController = new CmHelpers.ConstraintController.PropertyStepsReadyForDownloadController(
                new Collection<Broadcast> { Broadcast.EnterGcEnableState, Broadcast.ExitGcDisableState },
                constantPropertyList.ToArray())
            {
                FailOnManualExecution = false,
                FailOnSampleExecution = true,
                FailOnSemanticCheck = true
            };
            ConstraintControllers.Add(depController);
        }

        private void AddFidAndFpdConstraintControllers(List<IProperty> constantPropertyList)
        {
            var cmdFlame = Driver.GetCommand(Device, "FlameIgnite");

            // Flame ignite requires the owner's WaitForFlameReady to be assigned the value 1.
            // Failures outside manual execution raise the WaitForFlameReady warning.
            var waitForFlame = Driver.GetProperty(m_Owner, string.Empty, "WaitForFlameReady");
            if (waitForFlame != null && cmdFlame != null)
            {
                var conditions = new Dictionary<IProperty, object[]>();
                conditions.Add(waitForFlame, new object[] { 1 });

                var flameIgniteDepController =
                    new CmHelpers.ConstraintController.DependentSymbolController(cmdFlame, conditions)
                        {
                            AuditLevel = AuditLevel.Warning
                        };
                flameIgniteDepController.ConstraintCheckFailed += WaitForFlameReadyConstraintCheckFailed;
                flameIgniteDepController.FailOnManualExecution = false;
                flameIgniteDepController.FailOnSampleExecution = true;
                flameIgniteDepController.FailOnSemanticCheck = true;
                flameIgniteDepController.ErrorReportingDevice = Device;
                ConstraintControllers.Add(flameIgniteDepController);
                constantPropertyList.Add(waitForFlame);
            }



            var temperatures = new List<IProperty>(3);
            // With EPC, the hydrogen, air and makeup flows join the download list when they exist.
            if (m_DetectorConfig.HasEpc)
            {
                var epcH2Flow = Driver.GetProperty(Device, GeneralProperties.H2Flow.Device, GeneralProperties.H2Flow.ID);
                if (epcH2Flow != null)
                {
                    constantPropertyList.Add(epcH2Flow);
                }

                var epcAirFlow = Driver.GetProperty(Device, GeneralProperties.AirFlow.Device, GeneralProperties.AirFlow.ID);
                if (epcAirFlow != null)
                {
                    constantPropertyList.Add(epcAirFlow);
                }

                var epcMakeupFlow = Driver.GetProperty(Device, GeneralProperties.MakeupFlow.Device, GeneralProperties.MakeupFlow.ID);
                if (epcMakeupFlow != null)
                {
                    constantPropertyList.Add(epcMakeupFlow);
                }
            }


            if (cmdFlame != null)
            {
                // The temperature property of this Device is the only entry placed in the
                // temperatures list.
                var ovenTemp = Driver.GetProperty(Device, GeneralProperties.Temperature.Device, GeneralProperties.Temperature.ID);
                if (ovenTemp != null)
                {
                    temperatures.Add(ovenTemp);
                }
                // Each temperature is paired with 0.0 for the incompatibility controller, which
                // warns alongside flame ignite at sample and semantic checks.
                var props = new List<KeyValuePair<IProperty, object>>();
                foreach (var temperature in temperatures)
                {
                    props.Add(new KeyValuePair<IProperty, object>(temperature, 0.0));
                }

                var incompatTemps = new CmHelpers.ConstraintController.IncompatiblePropertiesController(cmdFlame, props.ToArray())
                {
                    FailOnManualExecution = false,
                    FailOnSampleExecution = true,
                    FailOnSemanticCheck = true,
                    AuditLevel = AuditLevel.Warning,
                    MessageSpecificGeneral = Resources.Warning_IncompatibleAssignmentsSpecificGeneral
                };
                ConstraintControllers.Add(incompatTemps);



                // Flame ignite also depends on the temperature properties being assigned.
                var depTemp = new CmHelpers.ConstraintController.DependentSymbolController(cmdFlame, temperatures.ToArray())
                {
                    AuditLevel = AuditLevel.Warning
                };
                ConstraintControllers.Add(depTemp);



                if (Channel != null)
                {
                    // Acquisition on and flame ignite each warn when the other is missing from the
                    // method.
                    var acqOnDepFlame = new CmHelpers.ConstraintController.DependentSymbolController(
                        Channel.AcquisitionOnCommand, cmdFlame)
                                            {
                                                AuditLevel = AuditLevel.Warning
                                            };
                    ConstraintControllers.Add(acqOnDepFlame);
                    var flameDepAcqOn = new CmHelpers.ConstraintController.DependentSymbolController(cmdFlame,
                                                                                                     Channel.
                                                                                                         AcquisitionOnCommand)
                                            {
                                                AuditLevel = AuditLevel.Warning
                                            };
                    ConstraintControllers.Add(flameDepAcqOn);
                }
            }
        }

        private void AddTcdConstraintControllers(List<IProperty> constantPropertyList)
        {
            // With EPC, a TCD keeps its makeup flow and MaximumCurrent in the download list.
            // Without EPC nothing is added.
            if (m_DetectorConfig.HasEpc)
            {
                var epcMakeupFlow = Driver.GetProperty(Device, GeneralProperties.MakeupFlow.Device, GeneralProperties.MakeupFlow.ID);
                if (epcMakeupFlow != null)
                {
                    constantPropertyList.Add(epcMakeupFlow);
                }

                var tcdMaxCurrent = Driver.GetProperty(Device, string.Empty, "MaximumCurrent");
                if (tcdMaxCurrent != null)
                {
                    constantPropertyList.Add(tcdMaxCurrent);
                }
            }
        }


        private void WaitForDetTempConstraintCheckFailed(object sender, CmHelpers.ConstraintController.ConstraintFailedEventArgs e)
        {
            // Shared handler for a failed detector-temperature constraint. It posts a warning on
            // this device.
            Device.AuditMessage(AuditLevel.Warning, Resources.Warning_WaitForDetTempReadyIsMissing);
        }

        private void WaitForFlameReadyConstraintCheckFailed(object sender, CmHelpers.ConstraintController.ConstraintFailedEventArgs e)
        {
            Device.AuditMessage(AuditLevel.Warning, Resources.Warning_WaitForFlameReadyIsMissing);
        }

        private void AcqOnTimeConstraintCheckFailed(object sender, CmHelpers.ConstraintController.ConstraintFailedEventArgs e)
        {
            Device.AuditMessage(AuditLevel.Error, ErrorMessages.AcqOnOnlyAtTimeZero);
        }

        private void CheckGasFlowAndFlameSettings(IRunContext runContext)
        {
            if (runContext != null)
            {
                // Runs only for sample runs and semantic checks. Flow values come from method
                // assignments, and flame status is read only during ready and pre-execution
                // checks.
                if (runContext.IsSample || runContext.IsSemanticCheck)
                {
                    var epcH2Flow = Driver.GetProperty(Device, GeneralProperties.H2Flow.Device, GeneralProperties.H2Flow.ID);
                    var epcAirFlow = Driver.GetProperty(Device, GeneralProperties.AirFlow.Device, GeneralProperties.AirFlow.ID);
                    var epcAirBottomFlow = Driver.GetProperty(Device, GeneralProperties.AirBottomFlow.Device, GeneralProperties.AirBottomFlow.ID);
                    var epcMakeupFlow = Driver.GetProperty(Device, GeneralProperties.MakeupFlow.Device, GeneralProperties.MakeupFlow.ID);
                    var epcRefFlow = Driver.GetProperty(Device, GeneralProperties.RefFlow.Device, GeneralProperties.RefFlow.ID);
                    var waitForDetGasFlowReady = Driver.GetProperty(m_Owner, string.Empty, "WaitForDetGasFlowReady");
                    var flameStatusProp = Driver.GetProperty(Device, string.Empty, "FlameStatus") as IIntProperty;
                    var ignitionCommand = Driver.GetCommand(Device, "FlameIgnite");

                    int? valueAirFlow = null;
                    int? valueAirBottomFlow = null;
                    int? valueH2Flow = null;
                    int? flameOn = null;

                    if (epcAirFlow != null)
                    {
                        valueAirFlow = CmHelpers.PreflightHelper.GetPropertyValueAsInt(runContext, epcAirFlow);
                    }

                    if (epcAirBottomFlow != null)
                    {
                        valueAirBottomFlow = CmHelpers.PreflightHelper.GetPropertyValueAsInt(runContext, epcAirBottomFlow);
                    }

                    if (epcH2Flow != null)
                    {
                        valueH2Flow = CmHelpers.PreflightHelper.GetPropertyValueAsInt(runContext, epcH2Flow);
                    }

                    if (flameStatusProp != null)
                    {
                        if (runContext.IsReadyCheck || runContext.IsPreExecCheck)
                        {
                            flameOn = flameStatusProp.Value;
                        }
                    }
                    var ignitionSteps = CmHelpers.PreflightHelper.GetCommandSteps(runContext, ignitionCommand);

                    bool isFlameOn = false;
                    // The flame counts as on if the method contains any ignite step. Failing that,
                    // it counts as on if the live flame status is 1.
                    if (ignitionSteps != null)
                    {
                        if (ignitionSteps.Any())
                        {
                            isFlameOn = true;
                        }
                    }

                    if ((flameOn.HasValue) && (isFlameOn == false))
                    {
                        isFlameOn = flameOn.Value == 1;
                    }

                    
                    // Each flow produces one of two warnings: set above 0 while the flame is off
                    // (only if an ignite command exists), or set to 0 while the flame is on. An H2
                    // flow of 40 with no ignite and status 0 warns.
                    if (valueAirFlow != null && valueAirFlow > 0 && isFlameOn == false && ignitionCommand != null)
                    {
                        Device.AuditMessage(AuditLevel.Warning, Resources.Warning_AirFlowSetButFlameOff);
                    }
                    if (valueAirFlow != null && valueAirFlow == 0 && isFlameOn)
                    {
                        Device.AuditMessage(AuditLevel.Warning, Resources.Warning_AirFlowSetToOffButFlameIgnite);
                    }
                    if (valueAirBottomFlow  != null && valueAirBottomFlow > 0 && isFlameOn == false && ignitionCommand != null)
                    {
                        Device.AuditMessage(AuditLevel.Warning, Resources.Warning_AirBottomFlowSetButFlameOff);
                    }
                    if (valueAirBottomFlow != null && valueAirBottomFlow == 0 && isFlameOn)
                    {
                        Device.AuditMessage(AuditLevel.Warning, Resources.Warning_AirBottomFlowSetToOffButFlameIgnite);
                    }

                    if (valueH2Flow != null && valueH2Flow > 0 && isFlameOn == false && ignitionCommand != null)
                    {
                        Device.AuditMessage(AuditLevel.Warning, Resources.Warning_H2FlowSetButFlameOff);
                    }
                    if (valueH2Flow != null && valueH2Flow == 0 && isFlameOn)
                    {
                        Device.AuditMessage(AuditLevel.Warning, Resources.Warning_H2FlowSetToOffButFlameIgnite);
                    }

                    if (waitForDetGasFlowReady != null)
                    {
                        // Warns when WaitForDetGasFlowReady is unassigned or 0 while any hydrogen,
                        // air, makeup or reference flow is assigned in the method.
                        var value = CmHelpers.PreflightHelper.GetPropertyValueAsInt(runContext, waitForDetGasFlowReady);
                        if (value == null || value == 0)
                        {
                            if (valueH2Flow != null || valueAirFlow != null || (epcMakeupFlow != null && CmHelpers.PreflightHelper.IsUsed(runContext, epcMakeupFlow)) || (epcRefFlow != null && CmHelpers.PreflightHelper.IsUsed(runContext, epcRefFlow)))
                            {
                                Device.AuditMessage(AuditLevel.Warning, Resources.Warning_WaitForDetGasFlowReadyIsMissing);
                            }
                        }
                    }
                }
            }
        }
    }
}
