/*
 * Publishes one instrument diagnostic test (intensity, grating motor or shutter motor) as device
 * properties and commands, and drives its run through firmware messages. Subclasses call Create
 * once, which builds the shared properties before the test-specific ones, and then supply the
 * failure-mask text. A run starts in On_Test_Run, which sends a firmware package whose replies
 * arrive in DiagnosticsCallback; that callback stops the DDK diagnostics session and clears the
 * running command. Separately, OnStatusChange feeds unsolicited status and firmware-availability
 * messages into the result, timestamp, failure and availability properties. Availability and
 * not-available reasons are each merged from a firmware part and an instrument-controller part.
 */
using Brimerel.Vanquish.Utils;
using System;
using Brimerel.Vanquish.VWD.Properties;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.DiagnosticsV2;
using Brimerel.Vanquish.VWD.Modules;
using Brimerel.Vanquish.VWD;
using Mivotor.Torrerix.Symbols;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using CmHelpers;
using Brimerel.Vanquish.Communication;
using Mivotor.Torrerix.Symbols.Extensions;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Base class for one diagnostic test. The test name given to the constructor becomes the
    /// prefix of every property and command symbol it creates, for example
    /// "Grating_Motor_Test_Run".
    /// </summary>
    internal abstract class DiagnosticsBase
    {
        #region Properties

        /// <summary>
        /// Test name as passed to the constructor. It is used as the symbol prefix and as the
        /// switch key in GetLocalizedTestName and GetFirmwareTokenOfTest.
        /// </summary>
        protected string m_DiagnosticTestName = null;

        /// <summary>
        /// Firmware name of the test, for example "Grating" for "Grating_Motor". It is inserted
        /// into every FwTokens key as "Diagnostics_&lt;token&gt;_...".
        /// </summary>
        private readonly string m_DiagnosticTestFirmwareToken = null;
        /// <summary>
        /// Localized display name put into the help texts of the properties. It is empty for a test
        /// name that GetFirmwareTokenOfTest does not know.
        /// </summary>
        private readonly string m_ResourceNameTest = null;

        /// <summary>
        /// Attribute id and value that are added to the last-execution property in
        /// CreateCommonPropertyCommands.
        /// </summary>
        const short CatPredPerfDateFormat = 305;
        const char DfAsDate = (char)0x1;

        // Status Properties and Disagnostics_TestName
        private IIntProperty m_prop_TestAvailability = null;
        /// <summary>
        /// Availability as reported by the firmware. Calculate_Test_Availability combines it with
        /// the instrument-controller value into m_prop_TestAvailability.
        /// </summary>
        private IIntProperty m_prop_TestAvailabilityFirmware = null;
        /// <summary>
        /// Availability set by the client through OnSetProperty. It can veto the test even when the
        /// firmware reports Yes.
        /// </summary>
        private IIntProperty m_prop_TestAvailabilityInstrumentController = null;

        /// <summary>
        /// Combined not-available text, built by Calculate_Test_NotAvailableReasons from the two
        /// properties below.
        /// </summary>
        private IStringProperty m_prop_TestNotAvailableReasons = null;
        /// <summary>
        /// Firmware part of the reasons, decoded from the firmware bit mask in
        /// TestNotAvailableReasons_StatusChanged.
        /// </summary>
        private IStringProperty m_prop_TestNotAvailableReasonsFirmware = null;
        /// <summary>
        /// Instrument-controller part of the reasons, written by the client through OnSetProperty.
        /// </summary>
        private IStringProperty m_prop_TestNotAvailableReasonsInstrumentController = null;

        /// <summary>
        /// Comment and operator are filled from firmware messages. The last execution time comes
        /// from the status response or is stamped locally when a running test is aborted on
        /// disconnect.
        /// </summary>
        private IStringProperty m_prop_Test_Comment = null;
        private IStringProperty m_prop_Test_Last_Execution = null;
        private IStringProperty m_prop_Test_Operator = null;

        /// <summary>
        /// Command that overrides a failed result. Its Comment parameter is required and is
        /// forwarded to the firmware together with the user name.
        /// </summary>
        private ICommand m_cmd_Test_OverrideFailure = null;
        private IStringParameter m_cmd_Test_OverrideFailure_Comment = null;

        /// <summary>
        /// Yes/No flag that mirrors whether the run command is the active command. Only the
        /// RunningDiagnosticsCommand setter writes it.
        /// </summary>
        private IIntProperty m_prop_Test_Running = null;

        /// <summary>
        /// Command of the active run, or null when idle. DiagnosticsInProgress is derived from it.
        /// </summary>
        private ICommand m_RunningDiagnosticsCommand = null;

        /// <summary>
        /// Every assignment also refreshes m_prop_Test_Running, so it needs Create to have run
        /// first. The flag is Yes only when the assigned command is m_cmd_Test_Run; assigning null
        /// or any other command sets it to No.
        /// </summary>
        private ICommand RunningDiagnosticsCommand
        {
            get
            {
                return m_RunningDiagnosticsCommand;
            }

            set
            {
                m_RunningDiagnosticsCommand = value;
                m_prop_Test_Running.Update((m_RunningDiagnosticsCommand == m_cmd_Test_Run ? (int)TestRunning.Yes : (int)TestRunning.No));
            }
        }

        /// <summary>
        /// Failure mask and its text, written by AnalyzeTestStatus. They are protected so that
        /// subclasses can update them too.
        /// </summary>
        protected IIntProperty m_prop_Test_Failures = null;

        protected IStringProperty m_prop_Test_Failed_Reason = null;

        /// <summary>
        /// String type of up to 200 characters for failed-reason properties. It is assigned in
        /// CreateCommonPropertyCommands, so subclasses can only use it after that step.
        /// </summary>
        protected ITypeString FailedReasonType
        {
            get;
            private set;
        }

        /// <summary>
        /// Integer type limited to 0..int.MaxValue for failure-mask properties. It is also assigned
        /// in CreateCommonPropertyCommands.
        /// </summary>
        protected ITypeInt FailureType
        {
            get;
            private set;
        }

        /// <summary>
        /// True from On_Test_Run until the callback, or Disconnect, resets the running command.
        /// </summary>
        protected bool DiagnosticsInProgress
        {
            get
            {
                return (m_RunningDiagnosticsCommand != null);
            }
        }

        protected IDevice Device
        {
            get
            {
                return Module.Device;
            }
        }

        protected IDDK DDK
        {
            get;
            private set;
        }

        protected ModuleDiagnosticsDevice Module
        {
            get;
            private set;
        }

        /// <summary>
        /// Result of the last run. The firmware fills it through the _Status token binding, and
        /// GetTestResult and the preflight check read it.
        /// </summary>
        private IIntProperty m_prop_Test_Result = null;

        private ICommand m_cmd_Test_Run = null;
        private IParameter m_cmd_Test_Run_Comment = null;

        /// <summary>
        /// Properties that Logging writes after the common ones. A subclass must assign this list
        /// before any run ends, because LogTestSpecificProperties enumerates it without a null
        /// check.
        /// </summary>
        protected IList<IProperty> _testSpecificProperties = null;

        #endregion

        #region Constructors...

        /// <summary>
        /// Only stores the references and resolves the firmware token and resource name; no
        /// properties exist until Create is called.
        /// </summary>
        protected DiagnosticsBase(IDDK ddk, ModuleDiagnosticsDevice module, string DiagnosticTestName)
        {
            m_DiagnosticTestName = DiagnosticTestName;

            GetFirmwareTokenOfTest(m_DiagnosticTestName, out m_DiagnosticTestFirmwareToken, out m_ResourceNameTest);

            Module = module;
            DDK = ddk;
        }

        /// <summary>
        /// The common properties come first because they assign FailureType and FailedReasonType,
        /// which test-specific properties may build on.
        /// </summary>
        protected void Create()
        {
            CreateCommonPropertyCommands();
            CreateTestSpecificProperties();
        }

        protected abstract void CreateTestSpecificProperties();


        #endregion

        #region Callbacks...

        /// <summary>
        /// Dispatches a firmware status message by comparing it with this test's tokens. Packages
        /// without a response are ignored. For "Grating_Motor" the keys are
        /// "Diagnostics_Grating_Status" and "Diagnostics_Grating_AvailabilityFirmware".
        /// </summary>
        internal void OnStatusChange(VanquishCommPackage package)
        {
            if ((package == null) || !(package.HasResponse))
            {
                return;
            }

            // The status response supplies both the execution time (parameters 1 and 2) and the
            // failure mask (parameter 4).
            if (package.IsStatusFromProperty(FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken + "_Status"]))
            {
                SetLastExecutionTime(package.Response);
                AnalyzeTestStatus(package.Response);
            }
            else if (package.IsStatusFromProperty(FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken + "_AvailabilityFirmware"]))
            {
                // Parameter 1 holds the not-ready bit mask; it is parsed into an int? before
                // decoding.
                string valueString = package.Response.GetStringParameterFromResponse(1);
                this.TestNotAvailableReasonsFirmware_StatusChanged(VanquishVWDUtils.ParseInt32(valueString));
            }
        }

        #endregion

        #region Internal methods...

        /// <summary>
        /// Called when the connection is lost. A run in progress is reported to the DDK as Aborted
        /// and logged, and the firmware is told to abort. The test is then always marked
        /// unavailable with the disconnected reason.
        /// </summary>
        internal void Disconnect()
        {
            if (DiagnosticsInProgress)
            {
                var testResult = m_prop_Test_Result;
                var testLastExec = m_prop_Test_Last_Execution;
                // Result, logging and Stop are skipped if either property does not exist yet. The
                // running command and the busy flag are still cleared.
                if ((testResult != null) && (testLastExec != null))
                {
                    testResult.Update((int)Result.Aborted);
                    Logging();
                    // Stop must run while RunningDiagnosticsCommand still holds the command; it is
                    // cleared two lines below.
                    DDK.Diagnostics.Stop(Result.Aborted, RunningDiagnosticsCommand);
                    // Stamps the abort time locally as ISO 8601 with offset, for example
                    // "2021-03-04T10:05:00+01:00", because no status message will report it.
                    testLastExec.Update(string.Format("{0:yyyy-MM-ddTHH:mm:sszzz}", DateTimeOffset.Now));
                }
                RunningDiagnosticsCommand = null;
                Module.BusyStateController.SetBusy(BusyFlag.DiagnosticsInProgress, false);
                Module.Driver.MainDevice.TaskSend("Diagnostics.Abort");
            }

            m_prop_TestAvailability.Update((int)TestAvailability.No);
            m_prop_TestNotAvailableReasons.Update(Resources.DiagnosticTestNotAvailDisconnected);
        }

        /// <summary>
        /// Writes an audit error if the last result is Failed and a warning if it is Aborted. Any
        /// other result or a null value produces no message.
        /// </summary>
        internal void ReadyCheck()
        {
            if (m_prop_Test_Result.Value != null && m_prop_Test_Result.Value == (short)Result.Failed)
            {
                Device.AuditMessage(AuditLevel.Error, string.Format(Resources.Diagnostic_test_failed, GetLocalizedTestName()));
            }

            if (m_prop_Test_Result.Value != null && m_prop_Test_Result.Value == (short)Result.Aborted)
            {
                Device.AuditMessage(AuditLevel.Warning, string.Format(Resources.Diagnostic_test_aborted, GetLocalizedTestName()));
            }
        }

        #endregion

        #region Private methods...

        /// <summary>
        /// Returns an empty string for a test name other than the three known ones.
        /// </summary>
        private string GetLocalizedTestName()
        {
            string testName;
            switch (m_DiagnosticTestName)
            {
                case "Intensity":
                    testName = Resources.DiagnosticsTestNameIntensity;
                    break;
                case "Grating_Motor":
                    testName = Resources.DiagnosticsTestNameGratingMotor;
                    break;
                case "Shutter_Motor":
                    testName = Resources.DiagnosticsTestNameShutterMotor;
                    break;
                default:
                    testName = string.Empty;
                    break;
            }

            return testName;
        }

        /// <summary>
        /// Creates the shared symbols for this test and binds several of them to firmware tokens,
        /// so that firmware messages update them. Every symbol name is the test name plus a fixed
        /// suffix.
        /// </summary>
        private void CreateCommonPropertyCommands()
        {
            ITypeInt typeTestAvailability = DDK.CreateInt(0, 1);
            typeTestAvailability.AddNamedValue("No", (int)TestAvailability.No);
            typeTestAvailability.AddNamedValue("Yes", (int)TestAvailability.Yes);

            ITypeString typeTestNotAvailableReasons = DDK.CreateString(200);

            // In demo mode the firmware availability binding is created with managed set to false;
            // the other bindings pass true.
            bool managed = !Module.Driver.Cfg.IsDemoMode;

            m_prop_TestAvailabilityFirmware = Device.CreateProperty(m_DiagnosticTestName + "_Test_AvailabilityFirmware",
                string.Format(Resources.hid_Test_Availability, m_ResourceNameTest), typeTestAvailability);
            m_prop_TestAvailabilityFirmware.AuditLevel = AuditLevel.Service;
            // Both availability sources start at Yes, so the combined value starts at Yes until
            // one of them reports No.
            m_prop_TestAvailabilityFirmware.Update((int)TestAvailability.Yes);
            var prop_TestAvailabilityFirmware = new VwdPropertyInt(m_prop_TestAvailabilityFirmware);
            // The wrapper's ValueUpdated event recomputes the combined availability whenever the
            // firmware value changes.
            prop_TestAvailabilityFirmware.ValueUpdated += new ValueUpdatedEventHandler(prop_TestAvailabilityFirmware_ValueUpdated);

            Module.AttachSymbolToPropertyQueue(prop_TestAvailabilityFirmware, FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken + "_AvailabilityFirmware"],
                0, managed, false, 1, false);

            m_prop_TestNotAvailableReasonsFirmware = Device.CreateProperty(m_DiagnosticTestName + "_Test_NotAvailableReasonsFirmware",
                string.Format(Resources.hid_Test_NotAvailableReasons, m_ResourceNameTest), typeTestNotAvailableReasons);
            m_prop_TestNotAvailableReasonsFirmware.AuditLevel = AuditLevel.Service;
            m_prop_TestNotAvailableReasonsFirmware.Update("");

            m_prop_TestAvailabilityInstrumentController = Device.CreateProperty(m_DiagnosticTestName + "_Test_AvailabilityInstrumentController",
                string.Format(Resources.hid_Test_Availability, m_ResourceNameTest), typeTestAvailability);
            m_prop_TestAvailabilityInstrumentController.Update((int)TestAvailability.Yes);
            m_prop_TestAvailabilityInstrumentController.AuditLevel = AuditLevel.Service;
            // The client writes this value. The handler stores the value and then recomputes
            // availability.
            m_prop_TestAvailabilityInstrumentController.OnSetProperty += m_prop_TestAvailabilityInstrumentController_OnSetProperty;

            m_prop_TestAvailability = Device.CreateProperty(m_DiagnosticTestName + "_Test_Availability",
                string.Format(Resources.hid_Test_Availability, m_ResourceNameTest), typeTestAvailability);
            m_prop_TestAvailability.Update((int)TestAvailability.Yes);
            m_prop_TestAvailability.AuditLevel = AuditLevel.Normal;

            m_prop_TestNotAvailableReasons = Device.CreateProperty(m_DiagnosticTestName + "_Test_NotAvailableReasons",
                string.Format(Resources.hid_Test_NotAvailableReasons, m_ResourceNameTest), typeTestNotAvailableReasons);
            m_prop_TestNotAvailableReasons.AuditLevel = AuditLevel.Expert;

            m_prop_TestNotAvailableReasonsInstrumentController = Device.CreateProperty(m_DiagnosticTestName + "_Test_NotAvailableReasonsInstrumentController",
                string.Format(Resources.hid_Test_NotAvailableReasons, m_ResourceNameTest), typeTestNotAvailableReasons);
            m_prop_TestNotAvailableReasonsInstrumentController.AuditLevel = AuditLevel.Service;
            // The client writes this text. The handler stores the text and then recomputes the
            // combined reasons.
            m_prop_TestNotAvailableReasonsInstrumentController.OnSetProperty += m_prop_TestNotAvailableReasonsInstrumentController_OnSetProperty;

            // The 64-character string type is shared by the comment property and the Comment
            // parameters of both commands.
            ITypeString commentString64 = DDK.CreateString(64);
            m_prop_Test_Comment = Device.CreateProperty(m_DiagnosticTestName + "_Test_Comment",
                string.Format(Resources.hidTestComment, m_ResourceNameTest), commentString64);
            m_prop_Test_Comment.AuditLevel = AuditLevel.Normal;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyString(m_prop_Test_Comment), FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken + "_Comment"],
                -1, true, false, false, VanquishUtilities.StringEncodingMode.UTF8);

            m_cmd_Test_OverrideFailure = Device.CreateCommand(m_DiagnosticTestName + "_Test_Override_Failure",
                string.Format(Resources.hidTest_Override_Failure, m_ResourceNameTest));
            m_cmd_Test_OverrideFailure.OnCommand += On_TestOverrideFailure;
            m_cmd_Test_OverrideFailure.OnPreflightCommand += On_PreflightTestOverrideFailure;
            m_cmd_Test_OverrideFailure.AuditLevel = AuditLevel.Expert;

            m_cmd_Test_OverrideFailure_Comment = m_cmd_Test_OverrideFailure.AddParameter("Comment", string.Format(Resources.hidTestComment, m_ResourceNameTest), commentString64);
            // An override cannot be issued without a comment.
            m_cmd_Test_OverrideFailure_Comment.Required = true;

            m_cmd_Test_Run = Device.CreateCommand(m_DiagnosticTestName + "_Test_Run",
                string.Format(Resources.hid_Test_Run, m_DiagnosticTestName));
            m_cmd_Test_Run.OnCommand += On_Test_Run;
            m_cmd_Test_Run_Comment = m_cmd_Test_Run.AddParameter("Comment", string.Format(Resources.hidTestComment, m_ResourceNameTest), commentString64);
            // Marks the run command as a diagnostics start command through CmHelpers, using the
            // localized test name.
            CmHelpers.AttachCMDiagnosticsAttributes.AddStartCommandAttribute(m_cmd_Test_Run, m_ResourceNameTest, false);

            ITypeInt typeTestRunning = DDK.CreateInt(0, 1);
            typeTestRunning.AddNamedValue("No", (int)TestRunning.No);
            typeTestRunning.AddNamedValue("Yes", (int)TestRunning.Yes);
            m_prop_Test_Running = Device.CreateProperty(m_DiagnosticTestName + "_Test_Running",
                string.Format(Resources.hidTest_Running, m_ResourceNameTest), typeTestRunning);
            m_prop_Test_Running.AuditLevel = AuditLevel.Normal;

            // Result range -1..2 with named values. The initial value is OperationNotAllowed,
            // which GetTestResult and DiagnosticsCallback treat as "no usable result".
            ITypeInt typeTestResult = DDK.CreateInt(-1, 2);
            typeTestResult.AddNamedValue("Failed", (int)Result.Failed);
            typeTestResult.AddNamedValue("Aborted", (int)Result.Aborted);
            typeTestResult.AddNamedValue("Passed", (int)Result.Passed);
            typeTestResult.AddNamedValue("FailureOverridden", (int)Result.FailureOverridden);
            m_prop_Test_Result = Device.CreateProperty(m_DiagnosticTestName + "_Test_Result",
                string.Format(Resources.hid_Test_Result, m_ResourceNameTest), typeTestResult);
            m_prop_Test_Result.AuditLevel = AuditLevel.Normal;
            m_prop_Test_Result.Update((int)Result.OperationNotAllowed);

            // Test_Result and Test_Operator below are both bound to the _Status token, with 0 and
            // 3 as the third argument.
            Module.AttachSymbolToPropertyQueue(new VwdPropertyInt(m_prop_Test_Result),
                FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken + "_Status"], 0, true, false, 1, false);

            ITypeString typeLastExec = DDK.CreateString(25);

            m_prop_Test_Last_Execution = Device.CreateProperty(m_DiagnosticTestName + "_Test_Last_Execution",
                string.Format(Resources.hid_Test_Last_Execution, m_ResourceNameTest), typeLastExec);
            m_prop_Test_Last_Execution.AuditLevel = AuditLevel.Normal;
            // The date-format attribute is added only if the created property implements
            // IAttributeDefinition; otherwise the property has no such attribute.
            IAttributeDefinition lastExecAttributes = m_prop_Test_Last_Execution as IAttributeDefinition;
            if (lastExecAttributes != null)
            {
                lastExecAttributes.AddSmall(CatPredPerfDateFormat, DfAsDate);
            }

            ITypeString typeOperator = DDK.CreateString(31);

            m_prop_Test_Operator = Device.CreateProperty(m_DiagnosticTestName + "_Test_Operator",
                string.Format(Resources.hid_Test_Operator, m_ResourceNameTest), typeOperator);
            m_prop_Test_Operator.Update(string.Empty);
            Module.AttachSymbolToPropertyQueue(new VwdPropertyString(m_prop_Test_Operator), FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken + "_Status"], 3, true, false, false, VanquishUtilities.StringEncodingMode.UTF8);

            FailedReasonType = DDK.CreateString(200);
            FailureType = DDK.CreateInt(0, int.MaxValue);

            // The Intensity test publishes its failure properties under "_Meas" names, for example
            // "Intensity_Test_Failures_Meas"; the other tests use "Grating_Motor_Test_Failures"
            // style.
            string interpol = m_DiagnosticTestName == "Intensity" ? "_Test_Failures_Meas" : "_Test_Failures";

            m_prop_Test_Failures = Device.CreateProperty(m_DiagnosticTestName + interpol,
                string.Format(Resources.hid_Test_Failures, m_ResourceNameTest), FailureType);
            m_prop_Test_Failures.AuditLevel = AuditLevel.Service;

            interpol = m_DiagnosticTestName == "Intensity" ? "_Test_Failed_Reason_Meas" : "_Test_Failed_Reason";

            m_prop_Test_Failed_Reason = Device.CreateProperty(m_DiagnosticTestName + interpol,
                string.Format(Resources.hidTestFailedReason, m_ResourceNameTest), FailedReasonType);
            m_prop_Test_Failed_Reason.AuditLevel = AuditLevel.Expert;
        }

        /// <summary>
        /// Turns the firmware not-ready mask into a comma-separated text of localized reasons. Only
        /// bits 0 to 30 are tested. For a mask of 5, bits 0 and 2 look up
        /// "DiagnosticsNotReady_Bit0" and "DiagnosticsNotReady_Bit2" and join them with ", ". A bit
        /// without a resource string uses DiagnosticsNotReady_Unknown formatted with the bit index.
        /// </summary>
        private void TestNotAvailableReasonsFirmware_StatusChanged(int? newValue)
        {
            // For null or 0 the text is cleared here. The loop then appends nothing, so the same
            // empty text is written again before the combined reasons are recomputed.
            if ((newValue == null) || (newValue == 0))
            {
                m_prop_TestNotAvailableReasonsFirmware.Update("");
            }

            var sb = new StringBuilder();
            for (int i = 0; i < 31; i++)
            {
                int testVal = 1 << i;
                // With a null mask the lifted & yields null, so the comparison is false and no bit
                // matches.
                if ((newValue & testVal) == testVal)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    string resName = string.Format("DiagnosticsNotReady_Bit{0}", i);
                    string resString = Resources.ResourceManager.GetString(resName, Resources.Culture);
                    if (string.IsNullOrEmpty(resString))
                    {
                        resString = string.Format(Resources.DiagnosticsNotReady_Unknown, i);
                    }
                    sb.Append(resString);
                }
            }

            m_prop_TestNotAvailableReasonsFirmware.Update(sb.ToString());

            Calculate_Test_NotAvailableReasons();
        }

        private void prop_TestAvailabilityFirmware_ValueUpdated(object sender, ValueUpdatedEventArgs args)
        {
            Calculate_Test_Availability();
        }

        private void m_prop_TestAvailabilityInstrumentController_OnSetProperty(SetPropertyEventArgs args)
        {
            m_prop_TestAvailabilityInstrumentController.Update(((SetIntPropertyEventArgs)args).NewValue);

            Calculate_Test_Availability();
        }

        private void m_prop_TestNotAvailableReasonsInstrumentController_OnSetProperty(SetPropertyEventArgs args)
        {
            m_prop_TestNotAvailableReasonsInstrumentController.Update(((SetStringPropertyEventArgs)args).NewValue);

            Calculate_Test_NotAvailableReasons();
        }

        /// <summary>
        /// The test is Yes only when both sources are non-null and neither is No. A missing value
        /// on either side counts as No.
        /// </summary>
        private void Calculate_Test_Availability()
        {
            if (m_prop_TestAvailabilityInstrumentController.Value != null && m_prop_TestAvailabilityFirmware.Value != null)
            {
                m_prop_TestAvailability.Update((m_prop_TestAvailabilityInstrumentController.Value.Value == (int)TestAvailability.No ||
                    m_prop_TestAvailabilityFirmware.Value.Value == (int)TestAvailability.No) ? (int)TestAvailability.No : (int)TestAvailability.Yes);
            }
            else
            {
                m_prop_TestAvailability.Update((int)TestAvailability.No);
            }
        }

        /// <summary>
        /// Joins the firmware and controller texts with "," only when both are non-empty. Firmware
        /// "A" and controller "B" give "A,B"; an empty firmware text and controller "B" give just
        /// "B".
        /// </summary>
        private void Calculate_Test_NotAvailableReasons()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(m_prop_TestNotAvailableReasonsFirmware.Value);
            if (!(string.IsNullOrEmpty(m_prop_TestNotAvailableReasonsFirmware.Value) || string.IsNullOrEmpty(m_prop_TestNotAvailableReasonsInstrumentController.Value)))
            {
                sb.Append("," + m_prop_TestNotAvailableReasonsInstrumentController.Value);
            }
            else
            {
                sb.Append(m_prop_TestNotAvailableReasonsInstrumentController.Value);
            }
            m_prop_TestNotAvailableReasons.Update(sb.ToString());
        }

        /// <summary>
        /// Completion callback of the start package sent by On_Test_Run. Started sets the busy
        /// flag, failure or success ends the run, and any other result is ignored.
        /// </summary>
        private void DiagnosticsCallback(VanquishCommPackage cmd)
        {
            ECommunicationResults result = cmd.RecalculateResultVanquishCommPackage();
            VanquishVWD_BusyState busyState = VanquishVWD_BusyState.GetSingletonInstance();
            if (result == ECommunicationResults.ComFailed)
            {
                ParseErrorMessage.ParseAndWriteMessage(Module.CommLink, cmd.Response);

                // If the busy flag was never set, the test never reported a start, so the DDK
                // session is stopped with OperationNotAllowed. Otherwise the run is treated as
                // ended and stopped with whatever result is currently stored.
                if (!busyState.IsBusy(BusyFlag.DiagnosticsInProgress))
                {
                    DDK.Diagnostics.Stop(Result.OperationNotAllowed, RunningDiagnosticsCommand);
                }
                else
                {
                    busyState.SetBusy(BusyFlag.DiagnosticsInProgress, false);
                    Logging();
                    DDK.Diagnostics.Stop(GetTestResult(), RunningDiagnosticsCommand);
                }
                RunningDiagnosticsCommand = null;
            }
            else if (result == ECommunicationResults.ComStarted)
            {
                busyState.SetBusy(BusyFlag.DiagnosticsInProgress, true);
            }
            else if (result == ECommunicationResults.ComSuccessful)
            {
                // A success reply arriving before the status has set a defined result returns here
                // with the run still active. The DDK session and the busy flag stay untouched
                // until a later callback with a usable result.
                Result res = GetTestResult();

                if (res == Result.OperationNotAllowed)
                {
                    return;
                }

                Logging();
                DDK.Diagnostics.Stop(res, RunningDiagnosticsCommand);
                RunningDiagnosticsCommand = null;
                busyState.SetBusy(BusyFlag.DiagnosticsInProgress, false);
            }
        }

        /// <summary>
        /// Sends the override request to the firmware with the payload "comment","user". Both
        /// values are quoted by the helpers below.
        /// </summary>
        private void On_TestOverrideFailure(CommandEventArgs e)
        {
            var testComment = GetTestComment(e, this.m_cmd_Test_OverrideFailure_Comment);
            var userName = GetCurrentUserName(e);

            // Call override failure command
            Module.Driver.MainDevice.TaskSend(FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken + "_OverrideFailure"],
                testComment + "," + userName);
        }

        /// <summary>
        /// Pre-execution check only. An override of a Failed result needs the
        /// MayOverrideFailedDiagnostics privilege. Any other result, for example Passed, produces
        /// an error that names the test and the current result.
        /// </summary>
        private void On_PreflightTestOverrideFailure(CommandEventArgs args)
        {
            if (args.RunContext.IsPreExecCheck)
            {
                if (m_prop_Test_Result.Value != null && m_prop_Test_Result.Value == (short)Result.Failed)
                {
                    if (!args.RunContext.UserInfo.MayOverrideFailedDiagnostics)
                    {
                        Device.AuditMessage(AuditLevel.Error, Resources.Err_Missing_Privilege_To_Override_Result);
                    }
                }
                else
                {
                    // If no result exists yet, the message is formatted with an empty result text.
                    string resultText = string.Empty;
                    if (m_prop_Test_Result.Value != null)
                    {
                        resultText += ((Result)m_prop_Test_Result.Value.Value).ToString();
                    }

                    var messageError = string.Format(Resources.Err_Cannot_Override_Diagnostic_Result, m_DiagnosticTestName, resultText);

                    Device.AuditMessage(AuditLevel.Error, messageError);
                }
            }
        }

        /// <summary>
        /// Response parameters 1 and 2 hold the time and the time zone. Both are decoded as
        /// GreyChromText and combined by ParseTimeT into the last-execution value.
        /// </summary>
        protected void SetLastExecutionTime(string packageResponse)
        {
            var time = packageResponse.GetStringParameterFromResponse(1, VanquishUtilities.StringEncodingMode.GreyChromText);
            var timezone = packageResponse.GetStringParameterFromResponse(2, VanquishUtilities.StringEncodingMode.GreyChromText);
            var value = VanquishUtilities.ParseTimeT(time, timezone);
            m_prop_Test_Last_Execution.Update(value);
        }

        /// <summary>
        /// Parameter 4 of the status response is the failure bit mask. It is stored as a number and
        /// passed to the subclass to build the reason text. A parse result of null is passed on as
        /// null.
        /// </summary>
        protected virtual void AnalyzeTestStatus(string packageResponse)
        {
            var paramString = packageResponse.GetStringParameterFromResponse(4, VanquishUtilities.StringEncodingMode.GreyChromText);
            var failureMask = VanquishVWDUtils.ParseInt32(paramString);
            var failedReason = FailedReasonBitFieldInterpretation(failureMask);
            m_prop_Test_Failures.Update(failureMask);
            m_prop_Test_Failed_Reason.Update(failedReason);
        }

        protected abstract string FailedReasonBitFieldInterpretation(int? failureMask);

        private enum TestAvailability
        {
            No = 0,
            Yes = 1
        }

        private enum TestRunning
        {
            No = 0,
            Yes = 1
        }

        /// <summary>
        /// Starts a run only if the shared busy flag is clear; otherwise it writes an audit error.
        /// Before sending, it registers start information with the DDK, refreshes the progress, and
        /// sets the running command, which flips Test_Running to Yes. The reply is handled in
        /// DiagnosticsCallback.
        /// </summary>
        private void On_Test_Run(CommandEventArgs e)
        {
            // Check if test is not already running
            if (!VanquishVWD_BusyState.GetSingletonInstance().IsBusy(BusyFlag.DiagnosticsInProgress))
            {
                DDK.Diagnostics.AddStartInformation(Module.Driver.MainDevice.SerialNumberModule, string.Empty, e.Command);

                Module.UpdateDiagnosticsProgress();
                RunningDiagnosticsCommand = e.Command;

                string userName = GetCurrentUserName(e);
                string testComment = GetTestComment(e, m_cmd_Test_Run_Comment);

                // Create the command 
                var cmdStartTest = new VanquishCommPackage(FwTokens.DiagnosticsFwToken["Diagnostics_" + m_DiagnosticTestFirmwareToken],
                    testComment + "," + userName, DiagnosticsCallback);

                // Add command to the multi task send
                Module.Driver.MainDevice.TaskSend(cmdStartTest);
            }
            else
            {
                Device.AuditMessage(AuditLevel.Error, "Diagnostic Test in Progress. Cannot start another test.");
            }
        }

        /// <summary>
        /// Returns the comment parameter UTF-8 encoded and wrapped in double quotes. A missing or
        /// non-string value becomes an empty quoted string, so the firmware payload always has a
        /// comment field.
        /// </summary>
        private static string GetTestComment(CommandEventArgs e, IParameter commentParameter)
        {
            var testCommentParameterValue = e.ParameterValue(commentParameter) as IStringParameterValue;
            var testComment = testCommentParameterValue != null ? testCommentParameterValue.Value : string.Empty;
            testComment = "\"" + VanquishUtilities.EncodeString(testComment, VanquishUtilities.StringEncodingMode.UTF8) + "\"";
            return testComment;
        }

        /// <summary>
        /// Quotes the current user's UTF-8 encoded name in the same way as the comment.
        /// </summary>
        private static string GetCurrentUserName(CommandEventArgs e)
        {
            return "\"" + VanquishUtilities.EncodeString(e.RunContext.UserInfo.Name, VanquishUtilities.StringEncodingMode.UTF8) + "\"";
        }

        /// <summary>
        /// Maps the public test name to its firmware token and display name; "Shutter_Motor", for
        /// example, gives "Shutter". An unknown name keeps itself as the token and gets an empty
        /// display name.
        /// </summary>
        private static void GetFirmwareTokenOfTest(string testName, out string firmwareTokenTest, out string resourceNameTest)
        {
            // Init
            firmwareTokenTest = testName;
            // The defaults are set first so that both out parameters are assigned on every path,
            // including names not in the switch.
            resourceNameTest = string.Empty;

            switch (testName)
            {
                case "Intensity":
                    firmwareTokenTest = "Intensity";
                    resourceNameTest = Resources.DiagnosticsTestNameIntensity;
                    return;
                case "Grating_Motor":
                    firmwareTokenTest = "Grating";
                    resourceNameTest = Resources.DiagnosticsTestNameGratingMotor;
                    return;
                case "Shutter_Motor":
                    firmwareTokenTest = "Shutter";
                    resourceNameTest = Resources.DiagnosticsTestNameShutterMotor;
                    return;
            }
        }

        /// <summary>
        /// Returns the stored result if it is a defined Result value. A null or undefined value
        /// maps to OperationNotAllowed.
        /// </summary>
        private Result GetTestResult()
        {
            if (m_prop_Test_Result.Value != null)
            {
                if (Enum.IsDefined(typeof(Result), m_prop_Test_Result.Value.Value))
                {
                    return (Result)m_prop_Test_Result.Value.Value;
                }
            }
            return Result.OperationNotAllowed;
        }

        /// <summary>
        /// Writes the common values first and the subclass's values second, both once per ended
        /// run.
        /// </summary>
        private void Logging()
        {
            LogGeneralProperties();
            LogTestSpecificProperties();
        }

        private void LogGeneralProperties()
        {
            m_prop_Test_Operator.LogValue();
            m_prop_Test_Comment.LogValue();
            m_prop_Test_Result.LogValue();
            m_prop_Test_Failures.LogValue();
            m_prop_Test_Failed_Reason.LogValue();
            // The last-execution time is logged in the device's local date-time format, not as the
            // raw stored string.
            m_prop_Test_Last_Execution.LogTimeInDateTimeLocalFormat(Module.Device);
        }

        protected void LogTestSpecificProperties()
        {
            foreach (var prop in _testSpecificProperties)
            {
                prop.LogValue();
            }
        }
        #endregion
    }
}
