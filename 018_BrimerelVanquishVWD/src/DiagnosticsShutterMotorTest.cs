/*
 * Defines the shutter motor diagnostic test on top of DiagnosticsBase. It adds two integer
 * properties, the measured steps and the step limit, and attaches each to the module's property
 * queue under a firmware diagnostics token. It also turns a failure bitmask into readable text
 * built from resource strings.
 */
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Modules;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD
{
    internal class DiagnosticsShutterMotorTest : DiagnosticsBase
    {
        internal const string TestNameInPropertyName = "Shutter_Motor";
        internal const string TestNameFWToken = "Shutter";

        private IIntProperty m_prop_Result_Steps;
        private IIntProperty m_prop_Limit_Steps;

        public DiagnosticsShutterMotorTest(IDDK ddk, ModuleDiagnosticsDevice module) :
            base(ddk, module, TestNameInPropertyName)
        {
            // Set up before Create(); CreateTestSpecificProperties appends to this list and needs
            // it non-null.
            _testSpecificProperties = new System.Collections.Generic.List<Mivotor.Torrerix.Symbols.IProperty>();

            Create();
        }

        protected override void CreateTestSpecificProperties()
        {
            // Measured steps may be negative and are bounded to plus or minus 100000, while the
            // limit below is bounded to 0 through int.MaxValue.
            ITypeInt range = DDK.CreateInt(-100000, 100000);
            m_prop_Result_Steps = Device.CreateProperty("Shutter_Motor_Test_Result_Steps", Resources.hid_Shutter_ResultSteps, range);
            m_prop_Result_Steps.Update();
            Module.AttachSymbolToPropertyQueue(new VwdPropertyInt(m_prop_Result_Steps), FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_Result"],
                true);
            // The flags mark the value as per-run, meaningful, important and stored with results;
            // the limit property gets the same set.
            m_prop_Result_Steps.AuditLevel = AuditLevel.PerRun | AuditLevel.Meaningful | AuditLevel.Important | AuditLevel.ResultStorage;
            _testSpecificProperties.Add(m_prop_Result_Steps);

            ITypeInt range2 = DDK.CreateInt(0, int.MaxValue);
            m_prop_Limit_Steps = Device.CreateProperty("Shutter_Motor_Test_Limit_Steps", Resources.hid_Shutter_LimitSteps, range2);
            m_prop_Limit_Steps.Update();
            Module.AttachSymbolToPropertyQueue(new VwdPropertyInt(m_prop_Limit_Steps), FwTokens.DiagnosticsFwToken["Diagnostics_Shutter_Limits"],
                true);
            m_prop_Limit_Steps.AuditLevel = AuditLevel.PerRun | AuditLevel.Meaningful | AuditLevel.Important | AuditLevel.ResultStorage;
            _testSpecificProperties.Add(m_prop_Limit_Steps);
        }

        /// <summary>
        /// Each of bits 24 to 30 adds one resource text, in bit order, and all other bits are
        /// ignored. A null mask makes every masked comparison false, which gives an empty string.
        /// For example, the mask (1&lt;&lt;27)|(1&lt;&lt;30) yields the shutter failure text
        /// followed by the time-out text.
        /// </summary>
        protected override string FailedReasonBitFieldInterpretation(int? failureMask)
        {
            string returnValue = string.Empty;

            if ((failureMask & 1 << 24) == 1 << 24)
                returnValue += Resources.res_Dark_Signal;

            if ((failureMask & 1 << 25) == 1 << 25)
                returnValue += Resources.res_Lamp_Failure;

            if ((failureMask & 1 << 26) == 1 << 26)
                returnValue += Resources.res_General_Hardware_Failure;

            if ((failureMask & 1 << 27) == 1 << 27)
                returnValue += Resources.res_Shutter_Failure;

            if ((failureMask & 1 << 28) == 1 << 28)
                returnValue += Resources.res_Grating_Failure;

            if ((failureMask & 1 << 29) == 1 << 29)
                returnValue += Resources.res_Flow_Cell_Removal_Failure;

            if ((failureMask & 1 << 30) == 1 << 30)
                returnValue += Resources.res_Time_out;

            // Drops the last two characters of the joined text. This is skipped when nothing
            // matched, so an empty result never reaches Remove with a negative index.
            if (returnValue.Length > 0)
                returnValue = returnValue.Remove(returnValue.Length - 2, 2);

            return returnValue;
        }
    }
}
