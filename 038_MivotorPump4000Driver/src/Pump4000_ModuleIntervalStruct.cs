/*
 * Models one service or qualification interval counter of the pump as a Torrerix struct under an
 * owner device. The struct holds the last reset date, an optional operator, warning, limit and
 * grace-period values, and an optional reset command. HasOperator and HasGrace must be set between
 * construction and Init, because Init reads them to decide which properties to create; each
 * parameter object it creates goes into a queue that OnStatusChange feeds with every incoming
 * package. OnStatusChange also parses the struct's own status reply to keep the last reset time in
 * reference seconds. At the end of a batch preflight, that time and the limit, warning and grace
 * values decide whether a warning, an error or nothing is audited. Privilege checks guard limit
 * changes and the reset command, which sends a command through the main device and audits a
 * failing reply.
 */
using System;

using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK;
using Mivotor.Pump4000Communication;
using Mivotor.Pump4000Utils;
using Mivotor.Pump4000Driver.Properties;
using System.Collections.Generic;
using CmSymbols;
using CmHelpers;

namespace Mivotor.Pump4000Driver
{
    #region Pump_ModuleIntervalStruct
    /// <summary>
    /// Provides methods to manage Pump interval counters and properties
    /// </summary>
    internal class Pump4000_ModuleIntervalStruct : IPump4000_Module
    {
        #region Driver core

        /// <summary>
        /// Set only by Init, so the DDK and Cfg accessors below yield null until Init has run.
        /// </summary>
        private Pump4000_Driver m_Driver;
        /// <summary>
        /// DDK interface of the driver
        /// </summary>
        private Mivotor.Torrerix.DDK.IDDK DDK
        {
            get
            {
                if (this.m_Driver == null)
                {
                    return null;
                }
                else
                {
                    return this.m_Driver.DDK;
                }
            }
        }

        /// <summary>
        /// Pump instance used by the driver, containing all relevant static data for this instance
        /// </summary>
        private Pump4000_MainDevice m_MainDevice;

        /// <summary>
        /// Configuration of the pump
        /// </summary>
        private ConfigurationParser Cfg
        {
            get
            {
                if (this.m_Driver == null)
                {
                    return null;
                }
                else
                {
                    return this.m_Driver.Cfg;
                }
            }
        }

        /// <summary>
        /// Holds each parameter object Init creates, in creation order, so that OnStatusChange can
        /// hand every incoming package to all of them; it is empty until Init.
        /// </summary>
        private Queue<IPump4000_Parameter> m_parameterQueue;

        #endregion

        #region Torrerix Symbols

        /// <summary>
        /// Main device of this module
        /// </summary>
        private IDevice m_DDKDevice;

        /// <summary>
        /// Main DDK device of the pump, used to issue commands on command 
        /// </summary>
        private IDevice MainDDKDevice
        {
            get
            {
                if (this.m_MainDevice == null)
                {
                    return null;
                }
                else
                {
                    return this.m_MainDevice.DDKMainDevice;
                }
            }
        }
        
        #region Struct configuration

        /// <summary>
        /// Configuration of this interval counter
        /// </summary>
        private PerformanceIntervalConfig m_perfCounterCfg;

        /// <summary>
        /// Typelimitations of the performance limits
        /// </summary>
        private ITypeDouble m_limitSymbolType;

        /// <summary>
        /// Audit level of this module and its properties
        /// </summary>
        private Torrerix.Symbols.AuditLevel m_level;

        /// <summary>
        /// Torrerix struct of the DDK interface
        /// </summary>
        private IStruct m_struct;
        /// <summary>
        /// Property of the struct returning the date of the last interval reset
        /// </summary>
        private IStringProperty m_prop_LastDate;

        /// <summary>
        /// Property of the struct to change warning limit
        /// </summary>
        private Pump4000_ParameterDouble m_prop_Warning;

        /// <summary>
        /// Property of the struct to change performance limit
        /// </summary>
        private Pump4000_ParameterDouble m_prop_Limit;

        /// <summary>
        /// internal storage of the last date of this counter reset
        /// </summary>
        private int? m_internalLastDate;

        /// <summary>
        /// Property of the struct to change grace period after limit
        /// </summary>
        private Pump4000_ParameterDouble m_prop_GracePeriod;

        #endregion

        #region Service done command
        /// <summary>
        /// Property of the struct for operator id
        /// </summary>
        private Pump4000_ParameterString m_prop_Operator;

        /// <summary>
        /// Command to reset interval counter
        /// </summary>
        private ICommand m_cmd_Done;

        /// <summary>
        /// True for modules with operator property
        /// </summary>
        private bool m_bHasOperator = false;
        /// <summary>
        /// True for module with reset grace period
        /// </summary>
        private bool m_bHasGrace = false;
        /// <summary>
        /// True if the module is qualification device
        /// </summary>
        private bool m_bIsQualification = false;
        /// <summary>
        /// True if the limits are read only
        /// </summary>
        private bool m_bLimitsReadOnly;

        #endregion

        #endregion

        /// <summary>
        /// True for modules with operator property
        /// </summary>
        internal bool HasOperator
        {
            get
            {
                return this.m_bHasOperator;
            }
            // Init is the only reader, so this has an effect only when set between construction
            // and Init.
            set
            {
                this.m_bHasOperator = value;
            }
        }
        /// <summary>
        /// True for module with reset grace period
        /// </summary>
        internal bool HasGrace
        {
            get
            {
                return this.m_bHasGrace;
            }
            // Init is the only reader, so it must be set before Init; it decides both whether the
            // grace property exists and how an exceeded limit is judged.
            set
            {
                this.m_bHasGrace = value;
            }
        }
        /// <summary>
        /// True if the module is qualification device
        /// </summary>
        internal bool IsQualification
        {
            get
            {
                return this.m_bIsQualification;
            }
            // Read at each privilege check, reset preflight and reset command, so a change takes
            // effect at once.
            set
            {
                this.m_bIsQualification = value;
            }
        }




        /// <summary>
        /// Tracks one service or qualification interval as a Torrerix struct: the last reset
        /// date, an optional operator, warning, limit and grace period, and an optional reset
        /// command.
        /// </summary>
        internal Pump4000_ModuleIntervalStruct(Pump4000_MainDevice mainDevice, PerformanceIntervalConfig counterCfg, AuditLevel level, ITypeDouble limitType)
        {
            // The main device is kept for TaskSend when the reset command runs; the driver itself
            // arrives only later through Init.
            this.m_MainDevice = mainDevice;
            this.m_limitSymbolType = limitType;
            this.m_level = level;
            this.m_perfCounterCfg = counterCfg;

            this.m_parameterQueue = new Queue<IPump4000_Parameter>();

            this.m_bHasOperator = false;
            this.m_bHasGrace = false;
            this.m_bIsQualification = false;
            // Read-only limits make the warning and limit properties non-writable in Init, and
            // leave the preflight privilege handler off all three interval values.
            this.m_bLimitsReadOnly =! counterCfg.canUpdateLimits;
        }


        #region IPump4000_Module implementation

        /// <summary>
        /// ddk set up of this module
        /// </summary>
        public void Init(Pump4000_Driver driver, Mivotor.Torrerix.Symbols.IDevice owner)
        {
            // The driver is stored first because the DDK accessor used below goes through it;
            // owner becomes the device that holds the struct and the reset command.
            this.m_Driver = driver;

            this.m_DDKDevice = owner;

            ITypeString t_LastDate = DDK.CreateString(12);

            // standard limit type with "None" entry
            ITypeDouble t_IntervalSeconds = this.m_Driver.DDK.CreateDouble(this.m_limitSymbolType.Minimum.Value, this.m_limitSymbolType.Maximum.Value, this.m_limitSymbolType.Digits);
            t_IntervalSeconds.Unit = this.m_limitSymbolType.Unit;
            t_IntervalSeconds.AddNamedValue("None", 0.0);

            // struct and property creation
            this.m_struct = owner.CreateStruct(this.m_perfCounterCfg.structName, this.m_perfCounterCfg.structHelp);
            // The last reset date is read-only and is the struct's default get property, so
            // reading the struct yields this date; only status replies in OnStatusChange fill it.
            this.m_prop_LastDate = this.m_struct.CreateStandardProperty(StandardPropertyID.LastServiceDate, t_LastDate);
            this.m_prop_LastDate.HelpText = this.m_perfCounterCfg.structHelp;
            this.m_prop_LastDate.Writeable = false;
            this.m_prop_LastDate.AuditLevel = this.m_level;

            AttachCMPredPerformanceAttributes.AddDateFormatAttribute(this.m_prop_LastDate, EDateFormat.DATE_TIME_FORMAT);

            this.m_struct.AuditLevel = this.m_level;
            this.m_struct.DefaultGetProperty = this.m_prop_LastDate;

            // The operator property exists only when HasOperator was set before Init, and like the
            // other parameters it is queued to receive status packages.
            if (m_bHasOperator)
            {
                IStringProperty t_Op = this.m_struct.CreateStandardProperty(StandardPropertyID.LastServiceOperator, DDK.CreateString(32));
                m_prop_Operator = new Pump4000_ParameterString(t_Op,m_DDKDevice);
                if (m_prop_Operator != null)
                {
                    m_prop_Operator.InitSymbol(this.m_Driver, this.m_perfCounterCfg.structInternalName, 2, this.m_level, true);
                    this.m_parameterQueue.Enqueue(m_prop_Operator);
                }
            }
                
            // With Is670OrLess true, no warning, limit or grace properties are created and their
            // fields stay null; OnBatchPreflightEnd skips its check on the same flag.
            if (m_Driver.Is670OrLess == false)
                {
                IDoubleProperty t_Warn = this.m_struct.CreateStandardProperty(StandardPropertyID.HintLimit, t_IntervalSeconds);
                t_Warn.Writeable = !m_bLimitsReadOnly;
                CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(t_Warn, CmHelpers.EIntervalFormat.HMS);
                // The preflight privilege handler is attached only to writable limits, whereas
                // ValueToUpdate below is hooked in every case.
                if (t_Warn.Writeable)
                {
                    t_Warn.OnPreflightSetProperty += OnPreflightChangeIntervalSettings;
                }

                IDoubleProperty t_Lim = this.m_struct.CreateStandardProperty(StandardPropertyID.Limit, t_IntervalSeconds);
                t_Lim.Writeable = !m_bLimitsReadOnly;
                CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(t_Lim, CmHelpers.EIntervalFormat.HMS_Unlimited);
                if (t_Lim.Writeable)
                {
                    t_Lim.OnPreflightSetProperty += OnPreflightChangeIntervalSettings;
                }

                // The configured factor is also what OnBatchPreflightEnd uses to turn elapsed
                // seconds into the units of these values.
                this.m_prop_Warning = new Pump4000_ParameterDouble(t_Warn, m_DDKDevice, 0, this.m_perfCounterCfg.factor);
                m_prop_Warning.InitSymbol(driver, m_perfCounterCfg.structInternalName, 5, m_level, m_bLimitsReadOnly);
                this.m_parameterQueue.Enqueue(m_prop_Warning);
                this.m_prop_Warning.ValueToUpdate += OnCheckChangeIntervalPrivileges;

                this.m_prop_Limit = new Pump4000_ParameterDouble(t_Lim, m_DDKDevice, 0, this.m_perfCounterCfg.factor);
                m_prop_Limit.InitSymbol(driver, m_perfCounterCfg.structInternalName, 6, m_level, m_bLimitsReadOnly);
                this.m_parameterQueue.Enqueue(m_prop_Limit);
                this.m_prop_Limit.ValueToUpdate += OnCheckChangeIntervalPrivileges;

                // The grace period shares the limit's value type; without it an exceeded limit
                // only ever yields a warning at preflight.
                if (m_bHasGrace)
                {
                    IDoubleProperty t_Grace = this.m_struct.CreateStandardProperty(StandardPropertyID.GracePeriod, t_IntervalSeconds);
                    m_prop_GracePeriod = new Pump4000_ParameterDouble(t_Grace, m_DDKDevice, 0, this.m_perfCounterCfg.factor);
                    m_prop_GracePeriod.InitSymbol(driver, m_perfCounterCfg.structInternalName, 4, m_level, m_bLimitsReadOnly);
                    this.m_parameterQueue.Enqueue(m_prop_GracePeriod);

                    CmHelpers.AttachCMPredPerformanceAttributes.AddIntervalFormatAttribute(t_Grace, CmHelpers.EIntervalFormat.HMS);

                    if (!m_bLimitsReadOnly)
                    {
                        t_Grace.OnPreflightSetProperty += OnPreflightChangeIntervalSettings;
                    }
                    m_prop_GracePeriod.ValueToUpdate += OnCheckChangeIntervalPrivileges;
                }
            }

            // The reset command is created only when a name is configured, so m_cmd_Done may stay
            // null.
            if (!String.IsNullOrEmpty(m_perfCounterCfg.resetCmdName))
            {
                this.m_cmd_Done = m_DDKDevice.CreateCommand(m_perfCounterCfg.resetCmdName, m_perfCounterCfg.resetCmdHelp);
                this.m_cmd_Done.OnCommand += OnServiceDoneCommand;
                this.m_cmd_Done.OnPreflightCommand += OnPreflightServiceDoneCommand;
            }

            // Subscribed in every case, so the interval check runs at the end of every batch
            // preflight on the owner device.
            m_DDKDevice.OnBatchPreflightEnd += OnBatchPreflightEnd;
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

        public string ModuleName()
        {
            // Returns an empty name, since this module creates no device of its own and DDKDevice
            // returns the owner passed to Init.
            return "";
        }

        /// <summary>
        /// DDK device
        /// </summary>
        public IDevice DDKDevice
        {
            get
            {
                return this.m_DDKDevice;
            }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            // check for property status update
            foreach (IPump4000_Parameter p in this.m_parameterQueue)
            {
                // Each queued parameter receives every package and decides for itself whether the
                // package concerns it.
                if(p != null)
                    p.UpdateParameter(package);
            }

            // this struct has no response format, so we have to check manually if the package is meant for us
            if (package.IsStatusFromProperty(this.m_perfCounterCfg.structInternalName))
            {
                // check received format for valid date and time value
                string[] t_symbols = Pump4000Utilities.GetStringParametersFromResponse(package.Response);

                // The first returned field is read as the last reset time in reference seconds,
                // the same scale as Pump4000Utilities.SecondsSinceTimeReference used at preflight.
                if (m_prop_LastDate != null)
                {
                    // Any exception while reading, converting or formatting the first field is
                    // swallowed; a failure before the conversion finishes keeps the previous
                    // stored date.
                    try
                    {
                        if (!String.IsNullOrEmpty(t_symbols[0]))
                        {
                            // The raw number is stored before the display text, so the preflight
                            // check still has it if formatting the date throws.
                            this.m_internalLastDate = Convert.ToInt32(t_symbols[0]);
                            this.m_prop_LastDate.Update(Pump4000Utilities.GetDateFormatFromString(t_symbols[0]));                      
                        }
                    }
                    catch
                    { // no date set yet or faulty
                    }
                }
            }
        }

        public void OnRevoked(Mivotor.Torrerix.DDK.IPort_User port)
        {
            
        }


        /// <summary>
        /// called during preflight of properties (sequence or instrument setup)
        /// </summary>
        private void OnPreflightChangeIntervalSettings(SetPropertyEventArgs args)
        {
            try
            {
                // During preflight a missing right becomes an Error audit message instead of an
                // exception leaving the handler.
                CheckChangeIntervalPrivileges(args.RunContext.UserInfo);
            }
            catch (Exception ex)
            {
                this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Error, ex.Message);
            }
        }

        /// <summary>
        /// called during preflight of interval properties (sequence or instrument setup)
        /// </summary>
        private void OnCheckChangeIntervalPrivileges(object sender, ValueUpdatedEventArgs evArgs)
        {
            // Here the exception from CheckChangeIntervalPrivileges is not caught and propagates
            // to the code that raised ValueToUpdate.
            CheckChangeIntervalPrivileges(evArgs.RunContext.UserInfo);
        }

        /// <summary>
        /// check wether the user may change any interval limit value
        /// </summary>
        private void CheckChangeIntervalPrivileges(Mivotor.Torrerix.Symbols.IUserInfo ui)
        {
            // IsQualification chooses which single right is checked: a service interval needs
            // MayChangePerformanceLimit and a qualification interval needs
            // MayChangeQualificationInterval, and the message names the user.
            if (!this.m_bIsQualification &&!ui.MayChangePerformanceLimit)
                throw new Exception(string.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Error_NoUserRights_LimitChange, ui.Name));

            if (this.m_bIsQualification &&!ui.MayChangeQualificationInterval )
                throw new Exception(string.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Error_NoUserRights_IntervalChange, ui.Name));
        }

        /// <summary>
        /// check all relavant property values of this struct during preflight checks to check interval status
        /// </summary>
        private void OnBatchPreflightEnd(BatchPreflightEventArgs args)
        {
            // Matches Init: with Is670OrLess true there are no limit properties to check.
            if (m_Driver.Is670OrLess == false)
            {
                if (this.m_prop_Limit != null)
                {
                    if (this.m_prop_Limit.Property.Value.HasValue)
                    {
                        // A missing limit or a limit of 0, shown as "None", disables the check, as
                        // does a missing or non-positive last reset time.
                        if (this.m_prop_Limit.Property.Value.Value > 0)
                        {
                            // check only if last date is valid
                            if (this.m_internalLastDate.HasValue && this.m_internalLastDate.Value > 0)
                            {
                                // seconds since last reset in s
                                int diffSeconds = Pump4000Utilities.SecondsSinceTimeReference - this.m_internalLastDate.Value;

                                // seconds until service (if above zero, else negative)
                                double untilService = this.m_prop_Limit.Property.Value.Value - ((double)diffSeconds) / this.m_perfCounterCfg.factor;
                                // With factor 1, limit 1000, last reset 5000 and current reference
                                // time 5800, diffSeconds is 800, untilService is 200, and the next
                                // service falls at 5000 + 1000 = 6000, formatted as a date.
                                string nextServiceDate = Pump4000Utilities.GetDateFormatFromReferenceSeconds(this.m_internalLastDate.Value + Convert.ToInt32(this.m_prop_Limit.Property.Value.Value * this.m_perfCounterCfg.factor));

                                // Elapsed time beyond the limit, such as 1300 against 1000, is the
                                // exceeded case; otherwise only the warning window is tested.
                                if (((double)diffSeconds) / this.m_perfCounterCfg.factor > this.m_prop_Limit.Property.Value.Value)
                                {
                                    // performance limit exceeded
                                    if (this.m_bHasGrace == false) // warning
                                    {                                        
                                        // Without a grace period an exceeded limit is audited as a
                                        // warning, never as an error.
                                        string t_msg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Warn_TimeCounter_LimitExceeded, m_perfCounterCfg.serviceIdentifier, nextServiceDate);
                                        this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Warning, t_msg);
                                    }
                                    else
                                    { 
                                        // grace period: error and after this is exceeded: failed preflight check
                                        if (m_prop_GracePeriod != null)
                                        {
                                            // If the grace property is missing or has no value,
                                            // control falls through to the grace-exceeded handling
                                            // below.
                                            if (m_prop_GracePeriod.Property.Value.HasValue)
                                            {
                                                // check grace period status
                                                if (((double)diffSeconds) / this.m_perfCounterCfg.factor > this.m_prop_Limit.Property.Value.Value )
                                                {
                                                    // Inside limit plus grace the result is still a
                                                    // warning; with limit 1000, grace 500 and 1300
                                                    // elapsed, untilService is -300 and untilFail is
                                                    // 200.
                                                    if (((double)diffSeconds) / this.m_perfCounterCfg.factor <= this.m_prop_Limit.Property.Value.Value + this.m_prop_GracePeriod.Property.Value.Value)
                                                    {
                                                        // grace period time left
                                                        double untilFail = untilService + this.m_prop_GracePeriod.Property.Value.Value;

                                                        string t_msg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Warn_TimeCounter_LimitExceededGrace, m_perfCounterCfg.serviceIdentifier, nextServiceDate, untilFail);
                                                        if (!String.IsNullOrEmpty(this.m_perfCounterCfg.additionalMessage))
                                                        {
                                                            t_msg += this.m_perfCounterCfg.additionalMessage;
                                                        }
                                                        this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Warning, t_msg);
                                                        // Returning here skips the override and error
                                                        // handling below.
                                                        return;
                                                    }
                                                }
                                            }
                                        }

                                        // grace exceeded
                                        bool mayOverrideQualification = false;
                                        // Only the user of the first batch entry decides the
                                        // override, and any null link in this chain leaves it
                                        // false.
                                        if (args != null)
                                        {
                                            if (args.BatchPreflight != null)
                                            {
                                                if (args.BatchPreflight.Entries != null)
                                                {
                                                    if (args.BatchPreflight.Entries.Count > 0)
                                                    {
                                                        if (args.BatchPreflight.Entries[0] != null)
                                                        {
                                                            if (args.BatchPreflight.Entries[0].RunContext != null)
                                                            {
                                                                if (args.BatchPreflight.Entries[0].RunContext.UserInfo != null)
                                                                {
                                                                    mayOverrideQualification = args.BatchPreflight.Entries[0].RunContext.UserInfo.MayOverrideQualification;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // A user who may override qualification gets a warning
                                        // that names them instead of the error.
                                        if (mayOverrideQualification)
                                        {
                                            string t_msgOverride = String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Warn_TimeCounter_LimitExceeded_Override,
                                                m_perfCounterCfg.serviceIdentifier, nextServiceDate, args.BatchPreflight.Entries[0].RunContext.UserInfo.Name);
                                            if (!String.IsNullOrEmpty(this.m_perfCounterCfg.additionalMessage))
                                            {
                                                t_msgOverride += this.m_perfCounterCfg.additionalMessage;
                                            }
                                            // this message shows up during batch preflight if the setting is MayOverride
                                            this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Warning, t_msgOverride);
                                            return;
                                        }

                                        // Past the grace period, or with no grace value, and
                                        // without override, an Error audit message is raised.
                                        string t_msgErr = String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Err_TimeCounter_LimitExceeded, m_perfCounterCfg.serviceIdentifier, nextServiceDate);
                                        if (!String.IsNullOrEmpty(this.m_perfCounterCfg.additionalMessage))
                                        {
                                            t_msgErr += this.m_perfCounterCfg.additionalMessage;
                                        }
                                        this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Error, t_msgErr);
                                        return;
                                    }
                                }
                                else
                                { 
                                    // check warning
                                    if( m_prop_Warning != null)
                                    {
                                        // A missing or zero warning value turns off the advance
                                        // notice.
                                        if (m_prop_Warning.Property.Value.HasValue)
                                        {
                                            // check warning expired
                                            if (m_prop_Warning.Property.Value.Value > 0)
                                            {
                                                // The warning window is measured back from the
                                                // limit: with limit 1000 and warning 300, elapsed
                                                // time above 700 triggers it, and at 800 elapsed the
                                                // message reports 200 left.
                                                if ( ((double)diffSeconds) / this.m_perfCounterCfg.factor > this.m_prop_Limit.Property.Value.Value - this.m_prop_Warning.Property.Value.Value)
                                                {
                                                    string t_msg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Warn_TimeCounter_Warning, m_perfCounterCfg.serviceIdentifier, untilService, nextServiceDate);
                                                    this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Warning, t_msg);
                                                }
                                            }
                                        }
                                    }                            
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// called during preflight of service done command
        /// </summary>
        private void OnPreflightServiceDoneCommand(CommandEventArgs args)
        {
            // level of message only warning
            if (!this.m_bIsQualification || args.RunContext.UserInfo.MayApproveQualification)
            {
                // Service resets, and qualification resets by a user with MayApproveQualification,
                // only get a warning that the counter will be reset; other users get an error
                // naming them.
                string t_msg = String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Warn_ResetCounterCommand, m_perfCounterCfg.structName);
                this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Warning, t_msg);
            }
            else
            {
                this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Error, String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Error_NoUserRights_ApproveQualification, args.RunContext.UserInfo.Name));
            }
        }

        /// <summary>
        /// called by torrerix if service done command is pressed
        /// </summary>
        private void OnServiceDoneCommand(CommandEventArgs args)
        {
            if (!this.m_bIsQualification || args.RunContext.UserInfo.MayApproveQualification)
            {
                // The user's name goes in double quotes as the command parameter; the callback
                // only reports failures, and the stored last date changes only through later
                // status replies in OnStatusChange.
                Pump4000ComPackage t_pack = new Pump4000ComPackage(this.m_perfCounterCfg.resetCmdInternalName, "\"" + args.RunContext.UserInfo.Name + "\"", OnServiceDoneCommandCallback);
                // Sent through the main device passed to the constructor, not through the owner
                // given to Init.
                this.m_MainDevice.TaskSend(t_pack);
            }
            else
            {
                // Same rule as the preflight: a qualification reset by a user without approval
                // right sends nothing.
                this.m_DDKDevice.AuditMessage(Torrerix.Symbols.AuditLevel.Error, String.Format(Mivotor.Pump4000Driver.Properties.Resources.PF_Error_NoUserRights_ApproveQualification, args.RunContext.UserInfo.Name));
            }
        }

        /// <summary>
        /// callback of service done command
        /// </summary>
        private void OnServiceDoneCommandCallback(Pump4000ComPackage package)
        {
            // A null package or a successful result is not reported.
            if (package != null)
            {
                // evaluate message from package
                if (package.Result != ECommunicationResults.Success)
                {
                    Torrerix.Symbols.AuditLevel level = Torrerix.Symbols.AuditLevel.Error;
                    string message = Mivotor.Pump4000Driver.Properties.Resources.UnknownResponse;
                    MessageSources msgSource = MessageSources.generic;
                    // Only a pump module error is parsed with the driver's error code manager,
                    // which supplies the message, source and level; any other failure keeps Error
                    // level and the unknown-response text.
                    if( package.Result == ECommunicationResults.PumpModuleError )
                    {
                        ParseErrorMessage.ParseMessage(package.Response, this.m_Driver.ErrorCodesManager, out message, out msgSource, out level);
                    }

                    // The audit message names the struct and the reason for the failed reset.
                    this.m_DDKDevice.AuditMessage(level, String.Format(Mivotor.Pump4000Driver.Properties.Resources.Error_Reset_IntervalCounter, m_perfCounterCfg.structName, message));
                }
            }
        }

        #endregion
    }
    #endregion
}
