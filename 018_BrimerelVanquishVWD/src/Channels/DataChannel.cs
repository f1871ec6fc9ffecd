/*
 * Wraps one detector recording channel (reference, measurement or temperature) as a DDK channel
 * and relays its acquisition between the run and the driver's main device. Construction only
 * stores names, factors and the DDK object. Init then reads the channel's configuration, creates
 * the DDK channel with its hidden properties and wires the acquisition and preflight handlers, so
 * Init must run before Connect, StorePoint or any handler, since they all use m_chl. During a run,
 * preflight adjusts averaging and step, acquisition on asks the main device to start this channel,
 * and data finished stops it, while the main device pushes raw values in through StorePoint.
 * m_DebugCountWrittenData is shared by these handlers and StorePoint to limit tracing of stored
 * points.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CE=Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD.Channels
{
    /// <summary>
    /// A DataChannel represents a recording channel on the VWD. It can be reference, measurement or temperature channel.
    /// </summary>
    internal class DataChannel : IVanquish_Module
    {
        private readonly string m_Quantity;
        private readonly string m_HelpText;
        private readonly string m_SignalUnit;
        private readonly IDDK m_Ddk;
        private CE.AuditLevel m_AuditLevel;
        private string m_DeviceName;
        private CE.IDoubleProperty m_PropertyAverage;
        private CE.ICommand m_CommandAverageClear;
        /// <summary>
        /// Trace state for StorePoint: 0 to 19 counts points already traced after Connect or
        /// acquisition on, and 20 stops tracing; -1 (acquisition off) and -2 (data finished) each
        /// trace one more point and then become -99, which stays silent.
        /// </summary>
        private int m_DebugCountWrittenData = 0;

        private CE.IChannel m_chl;
        private IVWDDriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink;

        private readonly string m_InternalChannelName;

        /// <summary>
        /// ID of the channel like "@1"
        /// </summary>
        private string m_channelIDStr;

        /// <summary>
        /// Divisor applied to the configured factor in Init: 1, or 100 for temperature channels.
        /// </summary>
        private double m_stdFactor = 1;
        private double m_signalFactor;
        private int m_signalDigits;
        private string m_ChannelName;
        private VWD_ChannelTypes m_ChannelType;
        private CE.ITypeDouble m_signalType;
        private readonly Driver m_Driver;

        /// <summary>
        /// Number of the channel 1 - 5 for VF-D60 depending from hardware
        /// </summary>
        private readonly uint m_ChannelId;

        /// <summary>
        /// One-element buffer reused by every StorePoint call, so each UpdateDataEx call hands over
        /// exactly one point.
        /// </summary>
        private readonly DataPointInt64[] m_Data = new DataPointInt64[1];
        private readonly Queue<IVanquish_Property> m_ParameterQueue;

        private DateTime m_latestBaseTimeReset;

        /// <summary>
        /// Create an instance of a VWD channel.
        /// </summary>
        /// <remarks>
        /// At this stage no DDK objects are available, so some materials are not determined in this call. It's just a basis constructor.
        /// </remarks>
        public DataChannel(Driver driver, string internalChannelName, uint channel_id)
        {
            // Leaves m_Ddk and the display settings unset; Init calls m_Ddk, so a channel that
            // will be initialized needs the longer constructor below.
            m_Driver = driver;
            m_ChannelId = channel_id;
            m_InternalChannelName = internalChannelName;
            m_ParameterQueue = new Queue<IVanquish_Property>();
        }

        /// <summary>
        /// Create an instance of a VWD channel.
        /// </summary>
        public DataChannel(Driver driver, string internalChannelName, uint channel_id,
                           IDDK ddk, // for channel display name we have a DDK object
                           string deviceName, string signalUnit, string helpText, double signalFactor, string quantity,
                           CE.AuditLevel level)
            : this(driver, internalChannelName, channel_id)
        {
            m_Ddk = ddk;

            m_HelpText = helpText;
            m_SignalUnit = signalUnit;
            m_signalFactor = signalFactor;

            m_AuditLevel = level;
            m_Quantity = quantity;

            m_DeviceName = deviceName;
        }

        /// <summary>
        /// Init the VWD channel.
        /// </summary>
        /// <param name="driver">driver</param>
        /// <param name="commLink">communication link</param>
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, CE.IDevice owner)
        {
            // The driver must implement IVWDDriverInfo; otherwise the cast yields null and the
            // configuration lookups below throw.
            m_DriverInfo = driver as IVWDDriverInfo;
            m_CommLink = commLink;
            // Name, attached ID, type and digits all come from the configuration, keyed by the
            // internal channel name.
            m_ChannelName = m_DriverInfo.Cfg.ChannelName(m_InternalChannelName);
            m_channelIDStr = m_DriverInfo.Cfg.ChannelAttachedChannelID(m_InternalChannelName);
            m_ChannelType = m_DriverInfo.Cfg.ChannelType(m_InternalChannelName);
            m_signalDigits = m_DriverInfo.Cfg.ChannelDigits(m_InternalChannelName);

            m_stdFactor = 1;
            if( m_ChannelType == VWD_ChannelTypes.Temperature )
            {
                m_stdFactor = 100;
            }
            // Temperature factors are scaled down by 100: a configured factor of 0.5 gives 0.005
            // for a temperature channel and stays 0.5 for the others.
            m_signalFactor = m_DriverInfo.Cfg.ChannelFactor(m_InternalChannelName) / m_stdFactor;

            // Signal values may span the whole int range and are shown with the configured number
            // of digits.
            m_signalType = m_Ddk.CreateDouble(int.MinValue, int.MaxValue, m_signalDigits);
            m_signalType.Unit = m_SignalUnit;
            m_chl = m_DriverInfo.DDK.CreateChannelOnInstrument(m_ChannelName, // display name (Channel: <this>)
                                                               m_HelpText,
                                                               m_signalType,
                                                               owner.InstrumentMap);

            m_chl.PhysicalQuantity = m_Quantity;
            m_chl.SetOwner(owner);
            m_chl.NeedsIntegration = false;
            // Adding the Display flag keeps the channel out of the user's view, as the comments
            // below note; visible channels get only System and Access.
            if( m_DriverInfo.Cfg.ChannelIsHidden(m_InternalChannelName) )
            {
                m_chl.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display;
            }
            else
            {
                m_chl.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access;
            }

            // Reference and measurement channels are always hidden, overriding the choice above.
            // The stored firmware channel is zero-based: channel ID 1 is stored as
            // MappedToFirmwareChannel=0;.
            if( m_ChannelType == VWD_ChannelTypes.Reference || m_ChannelType == VWD_ChannelTypes.Measurement )
            {
                // store ID/address in channel to work with it in method fileprovider to access acqQualifier when using multiple detectors
                m_chl.StoreAdditionalInformation("MappedToFirmwareChannel=" + (m_ChannelId - 1).ToString(CultureInfo.InvariantCulture) + ";");
                m_chl.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display; // not visible to user
            }

            // Temperature channels get a hidden InternalName property of T plus the channel
            // number, e.g. T2 for channel 2.
            if( m_ChannelType == VWD_ChannelTypes.Temperature )
            {
                var typeStr = m_DriverInfo.DDK.CreateString(3);
                var stToHide = m_chl.CreateProperty("InternalName", "", typeStr);
                stToHide.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display;
                stToHide.Update(string.Format("T{0}", m_ChannelId));
            }

            m_chl.StepProperty.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display;
            m_chl.MaxAutoStepProperty.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display;
            // From here run events route into this class: preflight to run, acquisition on and off
            // with their preflights, and the end of data.
            m_chl.OnTransferPreflightToRun += OnPreflightToRun;
            m_chl.AcquisitionOnCommand.OnCommand += On_AcquisitionOn;
            m_chl.AcquisitionOnCommand.OnPreflightCommand += OnPreflightAcquisitionOn;
            m_chl.AcquisitionOffCommand.OnCommand += On_AcquisitionOff;
            m_chl.AcquisitionOffCommand.OnPreflightCommand += OnPreflightAcquisitionOff;
            m_chl.OnDataFinished += On_DataFinished;

            m_chl.SignalFactorProperty.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display;

            m_chl.TimeStepFactorProperty.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display; // not visible to user
            m_chl.TimeStepDivisorProperty.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display; // not visible to user
            m_chl.AcquisitionStateProperty.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display; // not visible to user

            m_chl.StepProperty.Update(1.0);// initialize with 1 Hz -> 50 Hz
            m_chl.AverageProperty.Update(0);// Average off

            // show more digits in AverageValue
            var VerySmallDecimals = m_Ddk.CreateDouble(Int64.MinValue, Int64.MaxValue, 8);
            VerySmallDecimals.Unit = m_signalType.Unit;
            m_PropertyAverage = m_chl.CreateProperty("AverageValue", Resources.hidAverage, VerySmallDecimals);
            m_PropertyAverage.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display; // not visible to user
            m_PropertyAverage.ExcludeFromSymbolTable = true;
            m_CommandAverageClear = m_chl.CreateCommand("AverageClear", Resources.HID_Average_Clear);
            m_CommandAverageClear.OnCommand += OnAverageClear;
            m_CommandAverageClear.AuditLevel = CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display; // not visible to user
            m_CommandAverageClear.ExcludeFromSymbolTable = true;
        }

        /// <summary>
        /// Handler of the AverageClear command: the shown average returns to zero.
        /// </summary>
        private void OnAverageClear(CE.CommandEventArgs e)
        {
            m_PropertyAverage.Update(0.0);
        }

        /// <summary>
        /// Overwrite virtual connect method. Connect the channel.
        /// </summary>
        public bool Connect()
        {
            // Restarts trace counting, publishes the factor computed in Init and marks acquisition
            // as off; it always reports success.
            m_DebugCountWrittenData = 0;
            m_chl.SignalFactorProperty.Update(m_signalFactor);
            m_chl.AcquisitionStateProperty.Update(0);

            return true;
        }

        /// <summary>
        /// Overwrite virtual disconnect method. Disconnect the channel.
        /// </summary>
        public bool Disconnect()
        {
            m_DebugCountWrittenData = 0;
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            // Builds an identifier from name and type, e.g. a measurement channel named UV_VIS_1
            // gives Channel__UV_VIS_1__Measurement.
            return "Channel__" + m_ChannelName + "__" + m_ChannelType.ToString();
        }

        public CE.IDevice DDKDevice => m_chl;
        public void OnStatusChange(VanquishCommPackage package)
        {
            // Passes each status package to every queued property, skipping null entries.
            foreach (var parameter in m_ParameterQueue)
            {
                parameter?.UpdateParameter(package);
            }

        }

        public void OnRevoked(IPort_User port)
        {
        }

        /// <summary>
        /// A channel has no child modules; callers get null, not an empty sequence.
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules => null;

        /// <summary>
        /// Only optical channels (reference or measurement) check the shutter before starting.
        /// Trace counting restarts so the first 20 stored points are traced, time scaling is reset
        /// to 1/1, and the main device is asked to start this channel at the command's retention
        /// time.
        /// </summary>
        private void On_AcquisitionOn(CE.CommandEventArgs e)
        {
            if( m_ChannelType == VWD_ChannelTypes.Reference || m_ChannelType == VWD_ChannelTypes.Measurement )
            {
                m_Driver.MainDevice.CheckShutterOpenAtStartOfAcquisition(e.RunContext, m_chl);

            }

            TracerSingleton.Instance.DumpWithTime("-- " + m_chl.Name + "On_AcquisitionOn");
            m_DebugCountWrittenData = 0;
            m_chl.TimeStepFactorProperty.Update(1);
            m_chl.TimeStepDivisorProperty.Update(1);
            m_Driver.MainDevice.StartChannel(e.RetentionTime, this);
        }

        private void On_AcquisitionOff(CE.CommandEventArgs e)
        {
            TracerSingleton.Instance.DumpWithTime("-- " + m_chl.Name + "On_AcquisitionOff");
            // Marks the stop so StorePoint traces exactly one more point.
            m_DebugCountWrittenData = -1;
        }

        private void On_DataFinished(CE.DataFinishedEventArgs e)
        {
            // Data is finished, so the main device stops feeding this channel; -2 lets StorePoint
            // trace one last point.
            m_Driver.MainDevice.StopChannel(this);
            TracerSingleton.Instance.DumpWithTime("-- " + m_chl.Name + "On_DataFinished");
            m_DebugCountWrittenData = -2;
        }

        /// <summary>
        /// Scans the program for this channel's acquisition-on command and for any assignment to
        /// its Step property. Only if the channel is started does it turn Average from Off to
        /// Sliding and, when the program sets no step, derive one as 1 divided by the DCR reported
        /// by the main device.
        /// </summary>
        private void OnPreflightToRun(CE.PreflightEventArgs e)
        {
            m_latestBaseTimeReset = DateTime.Now;

            bool anyChannelStarted = false;
            bool stepInitialized = false;
            foreach (var progStep in e.RunContext.ProgramSteps)
            {
                CE.ICommandStep cmdStep = progStep as CE.ICommandStep;
                if( cmdStep != null )
                {
                    if( cmdStep.Command == m_chl.AcquisitionOnCommand )
                    {
                        anyChannelStarted = true;
                    }
                }

                CE.IPropertyAssignmentStep assignStep = progStep as CE.IPropertyAssignmentStep;
                if( assignStep != null )
                {
                    if( assignStep.Value.Property == m_chl.StepProperty )
                    {
                        stepInitialized = true;
                    }
                }
            }

            if( anyChannelStarted )
            {
                // set Average = Sliding if Average = Off because DCR = 50 Hz would make this channel unusable otherwise
                if( m_chl.AverageProperty.Value == 0 )
                {
                    m_chl.AverageProperty.Update(1);// Average = Sliding
                    m_chl.AverageProperty.LogValue();
                }

                if( !stepInitialized )
                {
                    // Example: a DCR of 50 gives a step of 0.02, so 2 is compared with 100 for the
                    // initial step of 1.0, and the step is updated and logged. Steps are compared
                    // in truncated hundredths, so 0.025 and 0.02 (both 2) count as equal and cause
                    // no update.
                    var dcr = m_Driver.MainDevice.Preflight_DCR(e.RunContext);
                    double? step = 1.0 / dcr;
                    if( step != null )
                    {
                        int newstepAsInt = (int)(step.Value * 100);
                        if( newstepAsInt != (int)(m_chl.StepProperty.Value.Value * 100) )
                        {
                            m_chl.StepProperty.Update(step.Value);
                            m_chl.StepProperty.LogValue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Warns when the program's step exceeds 1 divided by the DCR: with a DCR of 10 the
        /// recommended step is 0.1, so a step of 0.5 warns; nothing is checked if either value is
        /// null. A manual run also warns when the acquisition state is not zero, and then the main
        /// device runs its busy-before-run preflight.
        /// </summary>
        private void OnPreflightAcquisitionOn(CE.CommandEventArgs e)
        {
            double? dcr = m_Driver.MainDevice.Preflight_DCR(e.RunContext);
            double? recommendedStep = 1.0 / dcr;
            var tracker = new PreflightTracker(e.RunContext);

            var step = tracker.AssignedValue(m_chl.StepProperty);
            if( step != null && recommendedStep != null && step > recommendedStep )
            {
                // AuditLevel.Warning => yellow triangle, not blocking
                m_chl.AuditMessage(CE.AuditLevel.Warning, Resources.recommended_Step);
            }

            var acq_Status = tracker.CurrentValue(m_Driver.MainDevice.PropertyAcqState.Property);
            // HW checks if it can be changeed
            if( acq_Status != 0 && e.RunContext.IsManual )
            {
                // AuditLevel.Warning => yellow triangle, not blocking
                m_chl.AuditMessage(CE.AuditLevel.Warning, Resources.Err_Cannot_change_nof_channels_while_acq);
            }
            m_Driver.MainDevice.PreexecPreflightBusyBeforeRun(e);
        }

        private void OnPreflightAcquisitionOff(CE.CommandEventArgs e)
        {
            // In demo mode the channel's data ends at the acquisition-off preflight through
            // NoMoreData.
            if( m_Driver.Cfg.IsDemoMode )
            {
                m_chl.NoMoreData();
            }
        }

        public void OnAcquisitionOnCallback(VanquishCommPackage cmd)
        {
            // Reports failures of the acquisition-on command, naming it with the Start resource.
            HandleAcqCommandErrors(cmd, Resources.Start);
        }

        /// <summary>
        /// Converts milliseconds to the point's time by multiplying by one million, in long
        /// arithmetic so large times do not overflow int: 1500 ms becomes 1,500,000,000. The value
        /// is forwarded as a single point, and tracing follows m_DebugCountWrittenData.
        /// </summary>
        internal void StorePoint(int timeStampMs, long chlData)
        {
            double signal = chlData;

            m_Data[0] = new DataPointInt64(timeStampMs * 1000L * 1000L, (long)signal);
            if( !double.IsNaN(m_Data[0].Data) && !double.IsInfinity(m_Data[0].Data) )
            {
                m_chl.UpdateDataEx(m_Data);
                // Counts 0 to 19 trace the first 20 points after a start; once the count reaches
                // 20, nothing more is traced.
                if( m_DebugCountWrittenData >= 0 && m_DebugCountWrittenData < 20 )
                {
                    TracerSingleton.Instance.DumpWithTime(m_chl.Name + " - StorePoint " + m_DebugCountWrittenData + " timeStampMs: " +
                                                          timeStampMs);
                    m_DebugCountWrittenData++;
                }

                // -1 and -2 trace one point each and then switch to -99, which matches none of
                // these branches.
                if( m_DebugCountWrittenData == -1 )
                {
                    TracerSingleton.Instance.DumpWithTime(m_chl.Name + " - StorePoint " + m_DebugCountWrittenData + " timeStampMs: " +
                                                          timeStampMs);
                    m_DebugCountWrittenData = -99;
                }

                if( m_DebugCountWrittenData == -2 )
                {
                    TracerSingleton.Instance.DumpWithTime(m_chl.Name + " - StorePoint " + m_DebugCountWrittenData + " timeStampMs: " +
                                                          timeStampMs);
                    m_DebugCountWrittenData = -99;
                }
            }
            else
            {
                TracerSingleton.Instance.DumpWithTime(m_chl.Name + " NaN=" + double.IsNaN(m_Data[0].Data) + " IsInfinity=" + double.IsInfinity(m_Data[0].Data));
            }
        }

        internal bool IsAcqRunning()
        {
            // Any nonzero acquisition state counts as running.
            bool isOn = (m_chl.AcquisitionStateProperty.Value.Value != 0);
            return isOn;
        }

        internal CE.IChannel Channel => m_chl;

        internal string ChannelID
        {
            get
            {
                if( string.IsNullOrEmpty(m_channelIDStr) )
                {
                    return null;
                }

                return "@" + m_channelIDStr;
            }
        }

        /// <summary>
        /// Classifies the command's result. A communication error is parsed against the firmware
        /// error list and reported as an error with its error code, plus a hidden audit with the
        /// sent command. OK and unacknowledged results stay silent. Any other result is reported
        /// with the unknown-error text and the sent command.
        /// </summary>
        private void HandleAcqCommandErrors(VanquishCommPackage cmd, string what)
        {
            string errorCode = null, errorMsg = null;
            CE.AuditLevel level = default(CE.AuditLevel);
            switch( VanquishVWDUtils.RecalculateResultVanquishCommPackage(cmd) )
            {
                case ECommunicationResults.COMMUNICATION_ERROR:
                    ParseErrorMessage.ParseMessage(cmd.Response,
                                                   m_CommLink.FirmwareErrorList,
                                                   out errorCode,
                                                   out errorMsg,
                                                   out level);
                    DDKDevice.AuditMessage(CE.AuditLevel.Error,
                                                  string.Format(Resources.ErrAcquisitionCommandIntensitySegment_F,
                                                                what, errorCode));
                    DDKDevice.AuditMessage(CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display,
                                                  string.Format("Command was {0}", cmd.SendString));
                    break;

                case ECommunicationResults.COMMUNICATION_OK:
                    break;

                case ECommunicationResults.NOT_ACKNOWLETGDED:
                    break;

                default:
                    DDKDevice.AuditMessage(CE.AuditLevel.Error,
                                                  string.Format(Resources.ErrAcquisitionCommandIntensitySegment_F,
                                                                what, Resources.UnknownError));
                    DDKDevice.AuditMessage(CE.AuditLevel.System | CE.AuditLevel.Access | CE.AuditLevel.Display,
                                                  string.Format("Command was {0}", cmd.SendString));
                    break;
            }
        }
    }
}
