/*
 * Exposes one device counter as a DDK struct whose Value is the counter's current reading minus
 * its reading at the last reset, both taken from status packages and divided by the configured
 * factor. Init must run before OnStatusChange, because it creates the properties that status
 * updates write to. Unless the driver reports Is670OrLess, Init also adds writable warning and
 * upper-limit properties; each batch preflight then compares Value against them and audits a
 * message when one is crossed. A reset command sends the running user's name to the device and
 * reports failed replies through a callback.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Communication;
using CmHelpers;

namespace Mivotor.Pump4000Driver
{
    internal class Pump4000_ModuleLimitStruct : IPump4000_Module
    {
        private Pump4000_Driver m_Driver;
        private Pump4000_MainDevice m_MainDevice;
        private IDevice m_DDKDevice;

        /// <summary>
        /// Filled in Init; every status package is handed to each queued parameter in
        /// OnStatusChange.
        /// </summary>
        private Queue<IPump4000_Parameter> m_parameterQueue;
        private PerformanceCounterConfig m_perfCounterCfg;

        // constructor variables
        private ITypeDouble                 m_symbolType;
        private AuditLevel                  m_level;

        // symbols
        private IStruct                     m_struct;
        private IDoubleProperty             m_prop_Value;
        private Pump4000_ParameterDouble    m_prop_Warning;
        private Pump4000_ParameterDouble    m_prop_Limit;

        private Pump4000_ParameterString    m_prop_ChangeDate;
        private ICommand                    m_cmd_Done;

        /// <summary>
        /// Scaled reading at the last reset, null until its status arrives or when the response
        /// carries no integer.
        /// </summary>
        private double? m_valueLastReset;
        /// <summary>
        /// Scaled current reading; Value is published only while both this and m_valueLastReset are
        /// known.
        /// </summary>
        private double? m_currentValue;

        #region private
        /// <summary>
        /// Null-safe accessors, but Init reads m_Driver.DDK directly, so Init needs a non-null
        /// driver.
        /// </summary>
        private IDDK           DDK             { get { return (m_Driver == null) ? (null) : (m_Driver.DDK); } }
        private ConfigurationParser Cfg { get { return (m_Driver == null) ? (null) : (m_Driver.Cfg); } }
        #endregion // private
        private IDevice MainDDKDevice { get { return (m_MainDevice == null) ? (null) : (m_MainDevice.DDKMainDevice); } }

        #region constructor
        internal Pump4000_ModuleLimitStruct(Pump4000_MainDevice mainDevice, 
                                                PerformanceCounterConfig counterCfg, 
                                                AuditLevel level, 
                                                ITypeDouble symbolType)
        {
            m_MainDevice        = mainDevice;
            m_symbolType        = symbolType;
            m_level             = level;
            m_perfCounterCfg    = counterCfg;
            m_parameterQueue    = new Queue<IPump4000_Parameter>();
        }
        #endregion

        public void Init(Pump4000_Driver driver, IDevice owner)
        {
            m_Driver        = driver;
            m_DDKDevice     = owner;

            ITypeDouble typeDbl = m_symbolType;
            // Same range, digits and unit as the value type, plus the named value "Off" for 0; a
            // limit of 0 therefore shows as Off, and OnBatchPreflightEnd ignores limits that are
            // not above 0.
            ITypeDouble ctrUsedDbl = m_Driver.DDK.CreateDouble(m_symbolType.Minimum.Value, m_symbolType.Maximum.Value, m_symbolType.Digits);
            ctrUsedDbl.Unit = m_symbolType.Unit;
            ctrUsedDbl.AddNamedValue("Off", 0);

            // Read-only string property of length 12 holding the last change date, shown in minute
            // resolution.
            var dateTimeProp    = m_DDKDevice.CreateProperty(m_perfCounterCfg.lastDateName, m_perfCounterCfg.lastDateHelp, DDK.CreateString(12));
            dateTimeProp.Writeable = false;
            dateTimeProp.AuditLevel = m_level;
            
            m_prop_ChangeDate = new Pump4000_ParameterString(dateTimeProp, owner);
            if (m_prop_ChangeDate != null)
            {
                m_prop_ChangeDate.InitSymbol(m_Driver, "<T>" + m_perfCounterCfg.structInternalName, 0, m_level, true);
                m_parameterQueue.Enqueue(m_prop_ChangeDate);
                AttachCMPredPerformanceAttributes.AddDateFormatAttribute(m_prop_ChangeDate.Property, EDateFormat.FormatUsingDateTimeMinute);
            }

            m_struct            = owner.CreateStruct(m_perfCounterCfg.structName, m_perfCounterCfg.structHelp);
            m_prop_Value        = m_struct.CreateStandardProperty(StandardPropertyID.Value, typeDbl);
            m_prop_Value.HelpText = m_perfCounterCfg.structHelp;
            m_prop_Value.Writeable = false;
            m_prop_Value.AuditLevel = m_level;
            AttachCMPredPerformanceAttributes.AddCounterTypeAttribute(m_prop_Value, m_perfCounterCfg.type);
            // Reading the struct itself returns Value.
            m_struct.DefaultGetProperty = m_prop_Value;

            // On devices where Is670OrLess is true, m_prop_Warning and m_prop_Limit stay null, and
            // the batch preflight check is skipped.
            if (!m_Driver.Is670OrLess)
            {
                var prop_Warning = m_struct.CreateStandardProperty(StandardPropertyID.WarningLimit, ctrUsedDbl);
                prop_Warning.Writeable = true;
                var prop_Limit = m_struct.CreateStandardProperty(StandardPropertyID.UpperLimit, ctrUsedDbl);
                prop_Limit.Writeable = true;

                m_prop_Warning = new Pump4000_ParameterDouble(prop_Warning, m_DDKDevice, 0, m_perfCounterCfg.factor);
                m_prop_Warning.InitSymbol(driver, m_perfCounterCfg.structInternalName, 5, m_level, false);
                m_parameterQueue.Enqueue(m_prop_Warning);
                // Any preflight change to either limit checks that the user may change performance
                // limits.
                m_prop_Warning.PreflightValueToUpdate += new ValueUpdatedEventHandler(PerfLimits_PreflightValueToUpdate);

                m_prop_Limit = new Pump4000_ParameterDouble(prop_Limit, m_DDKDevice, 0, m_perfCounterCfg.factor);
                m_prop_Limit.InitSymbol(driver, m_perfCounterCfg.structInternalName, 6, m_level, false);
                m_parameterQueue.Enqueue(m_prop_Limit);
                m_prop_Limit.PreflightValueToUpdate += new ValueUpdatedEventHandler(PerfLimits_PreflightValueToUpdate);
            }

            m_cmd_Done          = m_DDKDevice.CreateCommand(m_perfCounterCfg.resetCmdName, m_perfCounterCfg.resetCmdHelp);
            m_cmd_Done.OnCommand += new CommandEventHandler(OnServiceDoneCommand);
            m_cmd_Done.OnPreflightCommand += new CommandEventHandler(OnPreflightServiceDoneCommand);

            // Limit evaluation happens once, when a batch preflight ends.
            m_DDKDevice.OnBatchPreflightEnd += new BatchPreflightEventHandler(OnBatchPreflightEnd);
        }

        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        /// <summary>
        /// Returns an empty name; Connect, Disconnect and ReadyForInject always report success.
        /// </summary>
        public string ModuleName()
        {
            return "";
        }

        public IDevice DDKDevice
        {
            get
            {
                return m_DDKDevice;
            }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            // All queued parameters update themselves first, whichever property the package
            // reports.
            foreach (IPump4000_Parameter p in m_parameterQueue)
            {
                if (p != null)
                    p.UpdateParameter(package);
            }

            // A status from the struct's own property carries the reset reading; a status from the
            // checked property carries the current reading. Packages from other properties only
            // refresh the queued parameters and republish Value from the stored readings.
            if (package.IsStatusFromProperty(m_perfCounterCfg.structInternalName))
            {
                // Takes the integer at index 3 of the response; for example, a raw 5000 with
                // factor 1000 gives 5.
                int? tmpVal = Pump4000Utilities.GetIntParameterFromResponse(package.Response, 3);
                m_valueLastReset = tmpVal == null ? new double?() : tmpVal.Value / m_perfCounterCfg.factor;
            }
            else if (package.IsStatusFromProperty(m_perfCounterCfg.checkedPropertyInternalName))
            {
                int? cyclesVal = Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                m_currentValue = (cyclesVal == null) ? new double?() : cyclesVal.Value / m_perfCounterCfg.factor;
            }

            // For example, a current reading of 12 and a reset reading of 5 publish 7; if either
            // reading is missing, Value is cleared to null.
            if (m_currentValue != null && m_valueLastReset != null)
            {
                m_prop_Value.Update(m_currentValue - m_valueLastReset);
            }
            else
                m_prop_Value.Update(null);

        }

        public void OnRevoked(IPort_User port)
        {

        }

        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            if (!m_Driver.Is670OrLess && m_prop_Value != null && m_prop_Value.Value != null)
            {
                // Maintenance counters are crossed when they rise above a limit; every other
                // counter type has its sign flipped so that falling below a limit triggers. For
                // example, a value of 80 against a limit of 100 gives -80 > -100, which counts as
                // crossed.
                double dirFactor = (m_perfCounterCfg.type == PredPerfCounterType.MaintenanceCounter) ? (+1) : (-1);
                // A null or non-positive upper limit disables both checks, because the warning
                // check is nested inside this one.
                if (m_prop_Limit != null &&
                    m_prop_Limit.Property.Value != null &&
                    m_prop_Limit.Property.Value > 0)
                {
                    if (dirFactor * m_prop_Value.Value > dirFactor * m_prop_Limit.Property.Value)
                    {
                        string errorMsg = string.Format(
                            Properties.Resources.PF_PredPerf_Counter_Error_Limit, 
                            m_perfCounterCfg.structName,
                            m_prop_Value.Value.ToString() + " " + m_prop_Value.DataType.Unit,
                            m_prop_Limit.Property.Value.ToString() + " " + m_prop_Value.DataType.Unit, 
                            m_perfCounterCfg.wearPart);
                        m_DDKDevice.AuditMessage(AuditLevel.Warning, errorMsg);
                        // Only one message per batch: once the upper limit is crossed, the warning
                        // limit is not checked. Both messages are audited at Warning level.
                        return;
                    }
                    if (m_prop_Warning != null &&
                        m_prop_Warning.Property.Value != null &&
                        m_prop_Warning.Property.Value > 0 &&
                        dirFactor * m_prop_Value.Value > dirFactor * m_prop_Warning.Property.Value)
                    {
                        string errorMsg = string.Format(
                            Properties.Resources.PF_PredPerf_Counter_Warn_Limit, 
                            m_perfCounterCfg.structName,
                            m_prop_Value.Value.ToString() + " " + m_prop_Value.DataType.Unit,
                            m_prop_Warning.Property.Value.ToString() + " " + m_prop_Value.DataType.Unit, 
                            m_perfCounterCfg.wearPart);
                        m_DDKDevice.AuditMessage(AuditLevel.Warning, errorMsg);
                    }
                }
            }
        }

        private void OnPreflightServiceDoneCommand(CommandEventArgs args)
        {
            // The reset is only announced as a warning during preflight and never blocked here.
            string auditMessage = string.Format(Properties.Resources.PF_Warn_ResetCounterCommand, m_perfCounterCfg.structName);

            m_DDKDevice.AuditMessage(AuditLevel.Warning, auditMessage);
        }

        private void PerfLimits_PreflightValueToUpdate(object sender, ValueUpdatedEventArgs args)
        {
            CheckChangeLimitPrivileges(args.RunContext.UserInfo);
        }

        private void OnServiceDoneCommand(CommandEventArgs args)
        {
            // The user name, wrapped in double quotes, is the only parameter; the send is
            // asynchronous and the outcome arrives in OnServiceDoneCommandCallback.
            Pump4000ComPackage package = new Pump4000ComPackage(mCommand: m_perfCounterCfg.resetCmdInternalName,
                                                mParams: "\"" + args.RunContext.UserInfo.Name + "\"",
                                                mCallback: OnServiceDoneCommandCallback);
            m_MainDevice.TaskSend(package);
        }

        private void OnServiceDoneCommandCallback(Pump4000ComPackage package)
        {
            if (package != null)
            {
                // Only failures are reported, and a null package is ignored. The message defaults
                // to UnknownResponse at Error level; an ActorError reply is parsed to supply the
                // message, its source and the level instead.
                if (package.Result != ECommunicationResults.ComOK)
                {
                    var level = AuditLevel.Error;
                    string message = Properties.Resources.UnknownResponse;
                    MessageSources messageSource = MessageSources.generic;
                    if (package.Result == ECommunicationResults.ActorError)
                        ParseErrorMessage.ParseMessage(package.Response, m_Driver.ErrorCodesManager, out message, out messageSource, out level);
                    m_DDKDevice.AuditMessage(level, string.Format(Properties.Resources.Error_Reset_LimitCounter, m_perfCounterCfg.wearPart, message));
                }
            }
        }

        private void CheckChangeLimitPrivileges(IUserInfo ui)
        {
            if (!ui.MayChangePerformanceLimit)
            {
                // An Abort-level audit message is raised when the user lacks the right to change
                // performance limits.
                m_DDKDevice.AuditMessage(AuditLevel.Abort, string.Format(Properties.Resources.PF_Error_NoUserRights_LimitChange, ui.Name));
            }
        }
    }

}
