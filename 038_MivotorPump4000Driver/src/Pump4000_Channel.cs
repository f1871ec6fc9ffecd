/*
 * Wraps one configured pump signal as a Torrerix channel. Init reads the channel's name, type,
 * flow, acquisition command and factor from the driver configuration, creates the channel with a
 * value range and unit chosen by type, and hooks its acquisition and preflight events. Acquisition
 * on and data finished send "flow.command=1" or "=0" through the driver's main task, and the
 * callbacks audit failed replies. Incoming data packages are checked for time gaps, optionally
 * low-pass filtered in integer arithmetic and pushed to the channel, with the last sample carried
 * into the next package. Pressure channels tied to a flow also hold offset and factor parameters
 * that status packages refresh. Init must run before Connect and before any data arrives, since
 * the other members use the channel it creates.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using CmHelpers;

namespace Mivotor.Pump4000Driver
{
    // ******************************************************************************************************
    // class Pump4000_Channel
    // ******************************************************************************************************

    internal class Pump4000_Channel : IPump4000_Module
    {
        /// <summary>
        /// The DDK channel created in Init; DDKDevice and Channel both return it, so it is null
        /// until Init has run.
        /// </summary>
        private IChannel m_chl;
        private Pump4000_Driver m_Driver;
        private IPump4000_DriverInfo m_DriverInfo;

        private string m_AttachedFlowName;
        private string m_InternalChannelName;
        private string m_CfgFlowUnitInternalName;
        private string m_channelAcqCommand;
        private string m_channelIDStr;
        /// <summary>
        /// Divisor that turns the configured channel factor into the signal factor; Init chooses it
        /// by channel type.
        /// </summary>
        private double m_stdFactor;
        /// <summary>
        /// Configured factor divided by m_stdFactor; Connect pushes it to the channel's
        /// SignalFactorProperty.
        /// </summary>
        private double m_signalFactor;

        private string m_ChannelName;
        private Pump4000_ChannelTypes m_ChannelType;
        private ITypeDouble m_signalType;
        /// <summary>
        /// Last sample sent to the channel, used as the filter's previous value for the first point
        /// of the next package; null right after acquisition starts.
        /// </summary>
        private int? m_previousValue;
        /// <summary>
        /// Points received since the last acquisition start or data-finished request; it only
        /// appears in the dump log.
        /// </summary>
        private int m_noOfPoints = 0;
        /// <summary>
        /// Time at which the next package should begin, taken from the previous package's start
        /// plus 0.01 s per point; null until the first package after acquisition starts.
        /// </summary>
        private double? m_expectedDataTime = null;
        /// <summary>
        /// Parameters refreshed by OnStatusChange; Init fills it only for pressure channels with an
        /// attached flow.
        /// </summary>
        Queue<IPump4000_Parameter> m_parameterQueue;

        //_pump_Parameters
        private Pump4000_ParameterInt m_paramPressureFactor;
        private Pump4000_ParameterInt m_paramPressureOffset;
        /// <summary>
        /// Filter switch; OnDataPackageReceived filters only when its value is 1, and Init sets it
        /// to 1.
        /// </summary>
        private IIntProperty m_switchFilter;
        /// <summary>
        /// Filter weight from 0.0 to 1.0, scaled by 100 into an integer weight for the filter.
        /// </summary>
        private IDoubleProperty m_filterFactor;

        // **************************************************************************************************
        // Pump4000_Channel
        // **************************************************************************************************
        public Pump4000_Channel(string internalChannelName, string flowUnitInternalName)
        {
            m_InternalChannelName = internalChannelName;
            m_CfgFlowUnitInternalName = flowUnitInternalName;
            this.m_parameterQueue = new Queue<IPump4000_Parameter>();
        }

        // **************************************************************************************************
        // Init
        // **************************************************************************************************
        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver = driver;
            // The cast result is used without a null check, so the driver passed in must implement
            // IPump4000_DriverInfo.
            m_DriverInfo = driver as IPump4000_DriverInfo;

            m_ChannelName = m_DriverInfo.Cfg.ChannelName(m_InternalChannelName);
            m_AttachedFlowName = m_DriverInfo.Cfg.ChannelAttachedFlowInternalName(m_InternalChannelName);
            m_channelIDStr = m_DriverInfo.Cfg.ChannelAttachedChannelID(m_InternalChannelName);
            m_ChannelType = m_Driver.Cfg.ChannelType(m_InternalChannelName);
            m_channelAcqCommand = m_Driver.Cfg.ChannelAcqCommand(m_InternalChannelName);
            CmHelpers.UnitConversion conv = new UnitConversion();
            string resourceString;

            // Each type sets the value range and unit of the signal and its help resource; any
            // other type gets the pressure range with no unit.
            switch (m_ChannelType)
            {
                case Pump4000_ChannelTypes.Upper:
                    m_signalType = m_DriverInfo.DDK.CreateDouble(-10000, 10000, 5);
                    m_signalType.Unit = m_DriverInfo.Cfg.LimitParameter(m_CfgFlowUnitInternalName, "Pressure", "Unit", "bar");
                    resourceString = Properties.Resources.hidUVchannel;
                    break;
                case Pump4000_ChannelTypes.MotorPosition:
                    m_signalType = m_DriverInfo.DDK.CreateDouble(-400, 400, 5);
                    m_signalType.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.UNIT_Step);
                    resourceString = Properties.Resources.hidMotorPositionChannel;
                    break;
                case Pump4000_ChannelTypes.MotorCurrent:
                    m_signalType = m_DriverInfo.DDK.CreateDouble(-200, 200, 5);
                    m_signalType.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.UNIT_Amp);
                    resourceString = Properties.Resources.hidMotorCurrentChannel;
                    break;
                default:
                    m_signalType = m_DriverInfo.DDK.CreateDouble(-10000, 10000, 5);
                    m_signalType.Unit = "";
                    resourceString = Properties.Resources.hidUVchannel;
                    break;
            }

            // A pressure channel whose configured unit converts to base bar gets 1.0 of that unit
            // expressed in base bar; a pressure channel with an unconvertible unit falls through
            // to the last branch and gets 1.
            if (m_ChannelType == Pump4000_ChannelTypes.Upper && conv.PhysUnitIsConvertible(UnitConversion.PhysUnitEnum.UNIT_BaseBAR, conv.PhysUnitFindLatin(m_signalType.Unit)))
            {
                this.m_stdFactor = conv.PhysUnitConvert(conv.PhysUnitFindLatin(m_signalType.Unit), UnitConversion.PhysUnitEnum.UNIT_BaseBAR, 1.0);
            }
            else if (m_ChannelType == Pump4000_ChannelTypes.MotorPosition)
            {
                this.m_stdFactor = 91.02222222222223;
            }
            else if (m_ChannelType == Pump4000_ChannelTypes.MotorCurrent)
            {
                this.m_stdFactor = 13107.2;
            }
            else
            {
                this.m_stdFactor = 1;
            }

            // Example: a configured factor of 1 on a MotorCurrent channel gives 1 / 13107.2, while
            // a factor of 2 on a channel whose stdFactor is 1 stays 2.
            m_signalFactor = m_DriverInfo.Cfg.ChannelFactor(m_InternalChannelName) / this.m_stdFactor;

            // The channel must exist before DDKDevice is used further down, because DDKDevice
            // returns m_chl.
            m_chl = m_DriverInfo.DDK.CreateChannelOnInstrument(m_ChannelName, resourceString, m_signalType, owner.InstrumentMap);
            m_chl.PhysicalQuantity = m_ChannelType.ToString();
            m_chl.SetOwner(owner);
            m_chl.NeedsIntegration = false;

            // Hidden channels log only at Debug level.
            if (m_Driver.Cfg.ChannelIsHidden(m_InternalChannelName))
            {
                m_chl.AuditLevel = AuditLevel.Debug;
            }
            else
            {
                m_chl.AuditLevel = AuditLevel.InfoDebug;
            }

            if (m_ChannelType == Pump4000_ChannelTypes.Upper)
            {
                // Converts a difference of 10.0 in the base pressure unit into the channel's own
                // unit, so the ripple limit follows the configured unit.
                double limitMaxMinDiff = conv.PhysUnitConvertDiff(UnitConversion.PhysUnitEnum.UNIT_BasePRESSURE, conv.PhysUnitFindLatin(m_signalType.Unit), 10.0);

                // calculate pressure ripple according to pump type
                switch (m_Driver.Cfg.PumpDriverType)
                {
                    // Pump4 drivers get smaller ripple thresholds than every other driver type.
                    case Pump4000_DriverTypes.Pump4 : m_chl.CreatePumpRippleCalculator(limitMaxMinDiff, 0.3, 0.1, 5.0, 1); break;
                    default : m_chl.CreatePumpRippleCalculator(limitMaxMinDiff, 3.0, 1.0, 5.0, 1); break;
                }

                m_chl.CreatePressureChannelLinearityCalculator(0.0, 1.0, 4, 0.0, 20.0, 2, 1.0, 1);
            }

            m_chl.StepProperty.AuditLevel = AuditLevel.InfoDebug;
            m_chl.MaxAutoStepProperty.AuditLevel = AuditLevel.InfoDebug;

            // Time step factor and divisor are kept read-only within 1 to 100; On_AcquisitionOn
            // sets both to 1.
            m_chl.TimeStepFactorProperty.DataType.Minimum = 1;
            m_chl.TimeStepFactorProperty.DataType.Maximum = 100;
            m_chl.TimeStepFactorProperty.Writeable = false;

            m_chl.TimeStepDivisorProperty.DataType.Minimum = 1;
            m_chl.TimeStepDivisorProperty.DataType.Maximum = 100;
            m_chl.TimeStepDivisorProperty.Writeable = false;

            // Preflight of a run may switch averaging on, acquisition on starts pump data, data
            // finished sends the =0 command, and the two preflight command handlers and
            // acquisition off do nothing.
            m_chl.OnTransferPreflightToRun += new PreflightEventHandler(On_PreflightToRun);

            m_chl.AcquisitionOnCommand.OnCommand += new CommandEventHandler(On_AcquisitionOn);
            m_chl.AcquisitionOnCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOn);

            m_chl.AcquisitionOffCommand.OnCommand += new CommandEventHandler(On_AcquisitionOff);
            m_chl.AcquisitionOffCommand.OnPreflightCommand += new CommandEventHandler(OnPreflight_AcquisitionOff);

            m_chl.OnDataFinished += new DataFinishedEventHandler(On_DataFinished);

            m_chl.SignalFactorProperty.AuditLevel = AuditLevel.Debug;
            // The limits are applied only if the signal factor's value type is a double type;
            // otherwise it is left as it is.
            ITypeDouble valueTypeTemp = m_chl.SignalFactorProperty.ValueType as ITypeDouble;
            if (null != valueTypeTemp )
            {
                valueTypeTemp.Minimum = 0.001;
                valueTypeTemp.Maximum = 100000.0;
                valueTypeTemp.Digits = 3;
            }
            m_chl.TimeStepFactorProperty.AuditLevel = AuditLevel.Debug;
            m_chl.TimeStepDivisorProperty.AuditLevel = AuditLevel.Debug;
            m_chl.AcquisitionStateProperty.AuditLevel = AuditLevel.Debug;

            m_chl.StepProperty.Update(0.01);
            m_chl.AverageProperty.Update(0);

            // only generate pressure parameter for channels with AttachedFlow
            if (m_ChannelType == Pump4000_ChannelTypes.Upper && !String.IsNullOrEmpty(m_AttachedFlowName))
            {
                // add 2 parameter
                m_paramPressureOffset = new Pump4000_ParameterInt(m_Driver.DDK, this.DDKDevice, "PressureOffset", Properties.Resources.HID_PressOffset, -1000000, 1000000);
                if (m_paramPressureOffset != null)
                {
                    // Each parameter is bound to a symbol named after the attached flow, e.g. flow
                    // "Flow1" gives "Flow1.PressureOffset", and is queued for OnStatusChange.
                    m_paramPressureOffset.InitSymbol(m_Driver, m_AttachedFlowName + ".PressureOffset", AuditLevel.Debug, false);
                    m_parameterQueue.Enqueue(m_paramPressureOffset);
                }

                m_paramPressureFactor = new Pump4000_ParameterInt(m_Driver.DDK, this.DDKDevice, "PressureFactor", Properties.Resources.HID_PressFactor, 1, 1000000);
                if (m_paramPressureFactor != null)
                {
                    m_paramPressureFactor.InitSymbol(m_Driver, m_AttachedFlowName + ".PressureFactor", AuditLevel.Debug, false);
                    m_parameterQueue.Enqueue(m_paramPressureFactor);
                }
            }

            // filter function added
            m_switchFilter = DDKDevice.CreateBooleanProperty("UseFilter", Properties.Resources.HID_SwitchFilter, "Off", "On");
            m_switchFilter.AuditLevel = AuditLevel.Debug;
            m_switchFilter.Writeable = true;
            m_switchFilter.OnSetProperty += new SetPropertyEventHandler(m_switchFilter_OnSetProperty);
            // Filtering is on by default, and the filter factor starts from the channel's
            // configured filter factor.
            m_switchFilter.Update(1);

            m_filterFactor = DDKDevice.CreateProperty("FilterFactor", Properties.Resources.HID_FilterFactor, m_Driver.DDK.CreateDouble(0.0, 1.0, 3));
            m_filterFactor.AuditLevel = AuditLevel.Debug;
            m_filterFactor.Writeable = true;
            m_filterFactor.OnSetProperty += new SetPropertyEventHandler(m_filterFactor_OnSetProperty);
            m_filterFactor.Update(m_Driver.Cfg.ChannelAttachedFilterFactor(m_InternalChannelName));
        }


        /// <summary>
        /// IPump4000_Module.Connect
        /// 1. update original value for those symbol with Original file enabled
        /// </summary>
        public bool Connect()
        {
            // Depends on Init having computed m_signalFactor; each connect also resets the
            // acquisition state to stop.
            m_chl.SignalFactorProperty.Update(m_signalFactor);
            m_chl.AcquisitionStateProperty.Update(0); // 0 means stop
            // Step is restored to 0.01 only when it has no value, so a step set by the user
            // survives reconnects.
            if (!m_chl.StepProperty.Value.HasValue)
            {
                m_chl.StepProperty.Update(0.01);
            }
            return true;
        }

        /// <summary>
        /// IPump4000_Module.Disconnect
        /// </summary>
        /// <returns></returns> 
        public bool Disconnect()
        {
            return true;
        }

        /// <summary>
        /// IPump4000_Module.ReadyForInject
        /// </summary>
        /// <returns></returns> 
        public bool ReadyForInject()
        {
            return true;
        }

        /// <summary>
        /// IPump4000_Module.ModuleName
        /// </summary>
        public string ModuleName()
        {
            // Example: channel "P1" of type Upper gives "Channel__P1__Upper".
            return "Channel__" + m_ChannelName + "__" + m_ChannelType.ToString();
        }

        /// <summary>
        /// IPump4000_Module.DDKDevice
        /// </summary>
        /// <returns></returns> 
        public IDevice DDKDevice
        {
            get
            {
                return m_chl;
            }
        }

        /// <summary>
        /// on status change
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns> 
        public void OnStatusChange(Pump4000ComPackage package)
        {
            // update each parameter item
            foreach (IPump4000_Parameter iParam in m_parameterQueue)
            {
                // Null entries are skipped; each parameter reads its own value from the status
                // package.
                if (iParam != null)
                {
                    iParam.UpdateParameter(package);
                }
            }

        }

        public void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// Rounds the value to the given decimals away from zero and scales it to an integer, e.g.
        /// 2.5 with 1 decimal gives 25; a missing value throws ArgumentException with the resource
        /// message.
        /// </summary>
        private static int Int32FromDoubleEventArgs(Mivotor.Torrerix.Symbols.SetPropertyEventArgs e, int decimals)
        {
            Mivotor.Torrerix.Symbols.SetDoublePropertyEventArgs doubleArgs = e as SetDoublePropertyEventArgs;

            if (!doubleArgs.NewValue.HasValue)
            {
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);
            }

            double value = doubleArgs.NewValue.Value;
            return (int)(Math.Round(value, decimals, MidpointRounding.AwayFromZero) * Math.Pow(10, decimals));
        }

        private void On_AcquisitionOn(CommandEventArgs e)
        {
            // must put here; 
            // do not know as it is a bug 
            // or we do not know the detail staff is some where
            m_chl.TimeStepFactorProperty.Update(1);
            m_chl.TimeStepDivisorProperty.Update(1);

            // Example: flow "Flow1" and command "Acq" give "Flow1.Acq=1"; the reply goes to
            // On_AcquisitionOnCallback.
            string cmd = string.Format("{0:s}.{1:s}=1", m_AttachedFlowName, m_channelAcqCommand);
            Driver.Main.TaskSend(new Pump4000ComPackage(cmd, On_AcquisitionOnCallback));
            // Reset so that the first package of this run is neither filtered against old data nor
            // compared with an old expected time.
            m_previousValue = null;
            m_noOfPoints = 0;
            m_expectedDataTime = null;
        }

        private void On_AcquisitionOff(CommandEventArgs e)
        {
        }

        // Concepts:
        // Old code is simple : data finished : request more data with "Acquisition = 0"
        // But, we found the problem of data lossed : so we have to do something special
        // Data lossed will be partial solved via tagging timestamp in each frame
        // The second is status lossing : occ connected to driver but we can get nothing from driver status just like we removed the cable physically
        // in this situation(status lossing) : "Acquisition = 0" may also failed because it is sent to a dead machine 
        private void On_DataFinished(DataFinishedEventArgs e)
        {
            // Sends the same command with =0, while m_previousValue and m_expectedDataTime are
            // kept, so filtering and gap detection carry on into the next package.
            string cmd = string.Format("{0:s}.{1:s}=0", m_AttachedFlowName, m_channelAcqCommand);
            Driver.Main.TaskSend(new Pump4000ComPackage(cmd, On_DataFinishedCallback));
            m_noOfPoints = 0;
        }

        /// <summary>
        /// Converts the raw bytes to integer samples, logs and checks the package timing,
        /// optionally filters the samples in place and forwards them to the channel.
        /// </summary>
        internal void OnDataPackageReceived(int lowFrame, int highFrame, int timeDiff, byte[] points)
        {
            int[] intArray = Pump4000Utilities.ConvertByteArrayToIntArray(points);

            // Empty or unconvertible packages return early and leave all state unchanged.
            if (intArray == null || intArray.Length == 0)
            {
                return;
            }

            // time of inject inline
            double realDataTime = ((65536.0 * Convert.ToDouble(lowFrame)) + Convert.ToDouble(highFrame)) / 1000.0;
            // Time in seconds is (65536 × lowFrame + highFrame) / 1000, e.g. lowFrame 1 and
            // highFrame 4464 give 70.000 s; the running point count is only logged.
            m_noOfPoints += intArray.Length;
            m_Driver.DumpWithTime("DataPackageT: {0:f3}s, NP: {1:d}, TP: {2:d}", realDataTime, intArray.Length, m_noOfPoints);

            // A start time 0.02 s or more away from the expected one is logged as a loss, but the
            // data is still used. Example: 50 points starting at 70.000 s set the next expected
            // start to 70.500 s, so a next package at 70.600 s is logged.
            if (m_expectedDataTime != null && Math.Abs(m_expectedDataTime.Value - realDataTime) >= 0.02)
            {
                m_Driver.DumpWithTime("DataPackageLoss: Ex {0:f3}s, Real {1:f3}s", m_expectedDataTime.Value, realDataTime);
            }
            m_expectedDataTime = realDataTime + Convert.ToDouble(intArray.Length) * 0.01;

            // low pass filter
            if (1 == m_switchFilter.Value)
            {
                // The weight is the factor times 100, truncated, or 22 when the factor has no
                // value; each output is (w × current + (100 − w) × previous output) / 100, and a
                // remainder of 50 or more rounds up.
                int filterF = m_filterFactor.Value.HasValue ? (int)(m_filterFactor.Value.Value * 100) : 22;
                int swap;

                // The first sample blends with the last sample of the previous package; right
                // after acquisition starts it passes unchanged.
                if (m_previousValue != null)
                {
                    swap = filterF * intArray[0] + (100 - filterF) * m_previousValue.Value;

                   // round to nearest;
                    if (swap % 100 >= 50)
                    {
                        intArray[0] = swap / 100 + 1;
                    }
                    else
                    {
                        intArray[0] = swap / 100;
                    }
                }
                // Works in place, so intArray[i - 1] is already filtered. Example with weight 22,
                // previous 100 and current 200: 22 × 200 + 78 × 100 = 12200, which gives 122.
                for (int i = 1; i < intArray.Length; i++)
                {
                    swap = filterF * intArray[i] + (100 - filterF) * intArray[i - 1];

                    // round to nearest;
                    if (swap % 100 >= 50)
                    {
                        intArray[i] = swap / 100 + 1;
                    }
                    else
                    {
                        intArray[i] = swap / 100;
                    }
                }
            }
            m_chl.UpdateData(0, intArray);
            // Stores the last sample sent, filtered or not, for the next package.
            m_previousValue = intArray[intArray.Length - 1];
        }

        /// <summary>
        /// Before a run, if the program has a step issuing this channel's acquisition-on command
        /// and average is 0, average is set to 1 and logged.
        /// </summary>
        private void On_PreflightToRun(PreflightEventArgs e)
        {
            bool givenCommand = false;

            foreach (IProgramStep step in e.RunContext.ProgramSteps)
            {
                ICommandStep commandStep = step as ICommandStep;
                if (commandStep != null && commandStep.Command == m_chl.AcquisitionOnCommand)
                {
                    givenCommand = true;
                    break;
                }
            }
            if (givenCommand && 0 == m_chl.AverageProperty.Value)
            {
                m_chl.AverageProperty.Update(1);
                m_chl.AverageProperty.LogValue();
            }
        }

        private void OnPreflight_AcquisitionOn(CommandEventArgs e)
        {
        }

        private void OnPreflight_AcquisitionOff(CommandEventArgs e)
        {
        }

        /// <summary>
        /// The Start and Stop resource texts label the command in the error audits.
        /// </summary>
        public void On_AcquisitionOnCallback(Pump4000ComPackage cmd)
        {
            HandleAcqCommandErrors(cmd, Properties.Resources.Start);
        }

        public void On_DataFinishedCallback(Pump4000ComPackage cmd)
        {
            HandleAcqCommandErrors(cmd, Properties.Resources.Stop);
        }

        /// <summary>
        /// Accepts only integer set requests that carry a value; anything else leaves the switch
        /// unchanged.
        /// </summary>
        private void m_switchFilter_OnSetProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs uargs = args as SetIntPropertyEventArgs;
            if (null != uargs)
            {
                if (uargs.NewValue != null)
                {
                    m_switchFilter.Update(uargs.NewValue);
                }
            }
        }

        /// <summary>
        /// Accepts only double set requests that carry a value; anything else leaves the factor
        /// unchanged.
        /// </summary>
        private void m_filterFactor_OnSetProperty(SetPropertyEventArgs args)
        {
            SetDoublePropertyEventArgs uargs = args as SetDoublePropertyEventArgs;
            if (null != uargs)
            {
                if (uargs.NewValue != null)
                {
                    m_filterFactor.Update(uargs.NewValue);
                }
            }
        }

        internal bool isAcqRunning()
        {
            // Any nonzero acquisition state counts as running, and Connect sets it to 0.
            return m_chl.AcquisitionStateProperty.Value != 0;
        }

        /// <summary>
        /// Handle acquisition commmand errors.
        /// </summary>
        /// <param name="cmd">Driver command object</param>
        /// <param name="what">Command name </param>
        private void HandleAcqCommandErrors(Pump4000ComPackage cmd, string what)
        {
            string parserMsg;
            MessageSources source;
            AuditLevel level;

            // ResponseError parses the device reply into a message and audits it together with the
            // sent command; PortError and CommError audit nothing here; any other result audits a
            // generic unknown error.
            switch (cmd.Result)
            {
                case ECommunicationResults.ResponseError:
                    ParseErrorMessage.ParseMessage(cmd.Response, m_Driver.ErrorCodesManager, out parserMsg, out source, out level);
                    DDKDevice.AuditMessage(AuditLevel.Failures, String.Format(Properties.Resources.ErrAcquisitionCommandSegment_F, what, parserMsg));
                    DDKDevice.AuditMessage(AuditLevel.Debug, String.Format("Command was {0:s}", cmd.SendString));
                    break;
                case ECommunicationResults.PortError:
                    break;
                case ECommunicationResults.CommError:
                    break;
                default:
                    DDKDevice.AuditMessage(AuditLevel.Failures, String.Format(Properties.Resources.ErrAcquisitionCommandSegment_F, what, Properties.Resources.UnknownError));
                    DDKDevice.AuditMessage(AuditLevel.Debug, String.Format("Command was {0:s}", cmd.SendString));
                    break;
            }
        }

        internal IChannel Channel
        {
            get
            {
                return m_chl;
            }
        }
        internal Pump4000_Driver Driver
        {
            get
            {
                return m_Driver;
            }
        }
        internal string ChannelID
        {
            get
            {
                if (string.IsNullOrEmpty(m_channelIDStr))
                {
                    return null;
                }
                else
                {
                    return "@" + m_channelIDStr;
                }
            }
        }
    }
}
