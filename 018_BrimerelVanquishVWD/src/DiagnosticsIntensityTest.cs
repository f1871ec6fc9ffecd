/*
 * Defines the symbols for an intensity diagnostic and fills the status ones from the diagnostic's
 * response. At construction it creates configuration, failure and failure-reason symbols plus four
 * groups of per-band values: reference averages, reference limits, measurement averages and
 * measurement limits. Each band value is attached to a firmware token at a fixed index with a
 * scale factor, so the module's property queue can fill it. When a response arrives,
 * AnalyzeTestStatus reads three zero-terminated parameters (the reference failure mask, the
 * overall failure mask and the lamp configuration mask) and turns each into readable text. The
 * sixth band is 500-750 nm or 500-900 nm depending on Module.Driver.Cfg.IsCType, and both symbol
 * creation and failure text follow that flag.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Modules;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Diagnostics test is to test the instrument and responds back with intensity test evaluation
    /// </summary>
    internal class DiagnosticsIntensityTest : DiagnosticsBase
    {
        #region Internal Constants
        /// <summary>
        /// Passed to the base constructor as the test name for this diagnostic's properties.
        /// </summary>
        internal const String TestNameInPropertyName = "Intensity";
        /// <summary>
        /// Holds the same text as TestNameInPropertyName but is kept as a separate constant, so the
        /// two can be changed independently.
        /// </summary>
        internal const String TestNameFWToken = "Intensity";
        #endregion // Internal Constants

        #region privateMembers
        /// <summary>
        /// Factor calculated and applied while applying data to the properties
        /// </summary>
        private const Int32 FactorResultsProperty = 100;
        /// <summary>
        /// Factor passed when attaching the twelve limit symbols, six reference and six
        /// measurement. The twelve result-average symbols are attached with FactorResultsProperty
        /// (100) instead, so changing either constant affects only its own group.
        /// </summary>
        private const Int32 FactorLimitsProperty = 10;
        #endregion

        #region Intensity Test Symbols

        /// <summary>
        /// Failure bitmask for the intensity test with the reference spectrum data acquired
        /// </summary>
        private IIntProperty m_prop_Intensity_Test_Failures_Reference;

        /// <summary>
        /// Failure reason for the Intensity test with the reference spectrum data acquired
        /// </summary>
        private IStringProperty m_prop_Intensity_Test_Failed_Reason_Reference;

        /// <summary>
        /// Configuration setting UVLamp, VISLamp, both
        /// </summary>
        private IStringProperty m_prop_Intensity_Test_Configuration;

        /// <summary>
        /// Configuration setting as an integer value with same configuration names as in test configuration
        /// </summary>
        private IIntProperty m_prop_Intensity_Test_Configuration_Value;

        /// <summary>
        /// Reference Intensity test result at 190-210nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Ref_Avg_190_210nm;

        /// <summary>
        /// Reference intensity test result at 210-250nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Ref_Avg_210_250nm;

        /// <summary>
        /// Reference intensity test result at 250-300nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Ref_Avg_250_300nm;

        /// <summary>
        /// Reference intensity test result at 300-400nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Ref_Avg_300_400nm;

        /// <summary>
        /// Reference intensity test result at 400-500nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Ref_Avg_400_500nm;

        /// <summary>
        /// Reference intensity test result at 500-750nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Ref_Avg_500_750nm;

        /// <summary>
        /// Reference intensity test result at 500-900nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Ref_Avg_500_900nm;

        /// <summary>
        /// Reference limit for Intensity test result at 190-210nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Ref_190_210nm;

        /// <summary>
        /// Reference limit for Intensity test result at 210-250nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Ref_210_250nm;

        /// <summary>
        /// Reference limit for Intensity test result at 250-300nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Ref_250_300nm;

        /// <summary>
        /// Reference limit for Intensity test result at 300-400nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Ref_300_400nm;

        /// <summary>
        /// Reference limit for Intensity test result at 400-500nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Ref_400_500nm;

        /// <summary>
        /// Reference limit for Intensity test result at 500-750nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Ref_500_750nm;

        /// <summary>
        /// Reference limit for Intensity test result at 500-900nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Ref_500_900nm;

        /// <summary>
        /// Measurement intensity test result at 190-210nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Meas_Avg_190_210nm;

        /// <summary>
        /// Measurement intensity test result at 210-250nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Meas_Avg_210_250nm;

        /// <summary>
        /// Measurement intensity test result at 250-300nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Meas_Avg_250_300nm;

        /// <summary>
        /// Measurement intensity test result at 300-400nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Meas_Avg_300_400nm;

        /// <summary>
        /// Measurement intensity test result at 400-500nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Meas_Avg_400_500nm;

        /// <summary>
        /// Measurement intensity test result at 500-750nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Meas_Avg_500_750nm;

        /// <summary>
        /// Measurement intensity test result at 500-900nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Result_Meas_Avg_500_900nm;

        /// <summary>
        /// Measurement limit for Intensity test result at 190-210nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Meas_190_210nm;

        /// <summary>
        /// Measurement limit for Intensity test result at 210-250nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Meas_210_250nm;

        /// <summary>
        /// Measurement limit for Intensity test result at 250-300nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Meas_250_300nm;

        /// <summary>
        /// Measurement limit for Intensity test result at 300-400nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Meas_300_400nm;

        /// <summary>
        /// Measurement limit for Intensity test result at 400-500nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Meas_400_500nm;

        /// <summary>
        /// Measurement limit for Intensity test result at 500-750nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Meas_500_750nm;

        /// <summary>
        /// Measurement limit for Intensity test result at 500-900nm.
        /// </summary>
        private IDoubleProperty m_prop_Intensity_Limits_Meas_500_900nm;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for Intensity Test
        /// </summary>
        /// <param name="ddk">DDK to access chrom symbol system</param>
        /// <param name="module">ModuleDiagnosticsDevice</param>
        public DiagnosticsIntensityTest(IDDK ddk, ModuleDiagnosticsDevice module) : base(ddk, module, TestNameInPropertyName)
        {
            // CreateTestSpecificProperties and its four helpers add every symbol they build to
            // this list. It is therefore assigned before Create() is called, and each instance
            // starts with its own empty list.
            _testSpecificProperties = new System.Collections.Generic.List<IProperty>();
            Create();
        }
        #endregion

        #region Overridden methods
        /// <summary>
        /// Analyze the test status and update failure reference property and failed reason reference accordingly.
        /// Update the respective test symbols, such as failure reason, test failure and configuration value
        /// </summary>
        /// <param name="packageResponse">Diagnostic Response packet</param>
        protected override void AnalyzeTestStatus(String packageResponse)
        {
            // Parameter 4 of the response is the reference failure mask. ParseInt32 returns a
            // nullable value; when it is null, every lifted & comparison in
            // FailedReasonBitFieldInterpretation is false, so the reason text comes back empty.
            Int32? testMask = VanquishVWDUtils.ParseInt32(VanquishUtilities.GetStringParameterFromResponse(packageResponse, 4,
                VanquishUtilities.StringEncodingMode.ZeroTerminated));
            var failedReason = FailedReasonBitFieldInterpretation(testMask);
            // The reference mask and its text go only to the two reference-specific symbols
            // created in CreateTestSpecificProperties.
            m_prop_Intensity_Test_Failures_Reference.Update(testMask);
            m_prop_Intensity_Test_Failed_Reason_Reference.Update(failedReason);

            // Parameter 5 is the overall failure mask. testMask and failedReason are reused, and
            // the result is written to m_prop_Test_Failures and m_prop_Test_Failed_Reason, which
            // this class updates but does not create.
            testMask = VanquishVWDUtils.ParseInt32(VanquishUtilities.GetStringParameterFromResponse(packageResponse, 5,
                VanquishUtilities.StringEncodingMode.ZeroTerminated));
            failedReason = FailedReasonBitFieldInterpretation(testMask);
            // The same bit interpretation is applied to both masks, so a bit means the same fault
            // in the reference text and in the overall text.
            m_prop_Test_Failures.Update(testMask);
            m_prop_Test_Failed_Reason.Update(failedReason);

            // Parameter 6, the lamp configuration mask, is handled last by SetConfiguration. The
            // failure texts above do not use it; their stray-light check reads the driver
            // configuration instead.
            SetConfiguration(packageResponse);
        }

        /// <summary>
        /// Analyze the failure bits and interprets them into human readable failure reasons and return back the instance
        /// </summary>
        /// <param name="failureMask">Failure reason bit fields</param>
        /// <returns>Human readble failed reason instance</returns>
        protected override String FailedReasonBitFieldInterpretation(Int32? failureMask)
        {
            // Texts are appended in a fixed order (bands, stray light, then hardware faults), so
            // the result reads in that order whatever the order of bits in the mask.
            String failedReason = String.Empty;

            // Bits 8 to 13 (0x3F00) stand for the six wavelength bands. When all six are set, a
            // single full-spectrum text replaces the six band texts. For example, 0x3F00 yields
            // only res_Full_Spectrum, while 0x0300 yields the 190-210 text followed by the 210-250
            // text.
            if ((failureMask & 0x3F00) == 0x3F00)
            {
                failedReason += Properties.Resources.res_Full_Spectrum;
            }
            else
            {
                if ((failureMask & 0x0100) == 0x0100)
                {
                    // Bits 8 to 12 map one to one to the first five bands, from 190-210 nm up to
                    // 400-500 nm, the same order as indexes 0 to 4 in the Create helpers.
                    failedReason += Properties.Resources.res_190_210;
                }
                if ((failureMask & 0x0200) == 0x0200)
                {
                    failedReason += Properties.Resources.res_210_250;
                }
                if ((failureMask & 0x0400) == 0x0400)
                {
                    failedReason += Properties.Resources.res_250_300;
                }
                if ((failureMask & 0x0800) == 0x0800)
                {
                    failedReason += Properties.Resources.res_300_400;
                }
                if ((failureMask & 0x1000) == 0x1000)
                {
                    failedReason += Properties.Resources.res_400_500;
                }
                // Bit 13 (0x2000) names the sixth band, whose range depends on IsCType: 500-750 nm
                // when true, 500-900 nm otherwise. This matches the symbol created for index 5 in
                // each Create helper.
                if (Module.Driver.Cfg.IsCType)
                {
                    if ((failureMask & 0x2000) == 0x2000)
                    {
                        failedReason += Properties.Resources.res_500_750;
                    }
                }
                else
                {
                    if ((failureMask & 0x2000) == 0x2000)
                    {
                        failedReason += Properties.Resources.res_500_900;
                    }
                }
            }
            // Stray-light bits 16 (0x10000) and 17 (0x20000) are reported only when the driver
            // configuration has a VIS lamp; otherwise they are ignored even if set. These two bits
            // are tested whether or not the full-spectrum case applied.
            if (Module.Driver.Cfg.IsVISLampConfigured())
            {
                if ((failureMask & 0x10000) == 0x10000)
                {
                    // The band text is inserted into the res_Stray_light_violation format, so the
                    // same band resources serve both plain band failures and stray-light failures.
                    failedReason += String.Format(Properties.Resources.res_Stray_light_violation, Properties.Resources.res_190_210);
                }
                if ((failureMask & 0x20000) == 0x20000)
                {
                    failedReason += String.Format(Properties.Resources.res_Stray_light_violation, Properties.Resources.res_210_250);
                }
            }
            // Bits 24 to 30 each add one fault text independently of the band bits. For example,
            // 0x3F00 | 0x2000000 gives the full-spectrum text followed by the lamp-failure text.
            // Bits 0 to 7, 14, 15, 18 to 23 and 31 add nothing.
            if ((failureMask & 0x1000000) == 0x1000000)
            {
                failedReason += Properties.Resources.res_Dark_Signal;
            }
            if ((failureMask & 0x2000000) == 0x2000000)
            {
                failedReason += Properties.Resources.res_Lamp_Failure;
            }
            if ((failureMask & 0x4000000) == 0x4000000)
            {
                failedReason += Properties.Resources.res_General_Hardware_Failure;
            }
            if ((failureMask & 0x8000000) == 0x8000000)
            {
                failedReason += Properties.Resources.res_Shutter_Failure;
            }
            if ((failureMask & 0x10000000) == 0x10000000)
            {
                failedReason += Properties.Resources.res_Grating_Failure;
            }
            if ((failureMask & 0x20000000) == 0x20000000)
            {
                failedReason += Properties.Resources.res_Flow_Cell_Removal_Failure;
            }
            if ((failureMask & 0x40000000) == 0x40000000)
            {
                failedReason += Properties.Resources.res_Time_out;
            }
            // Each appended text is treated as ending in a two-character separator, and the last
            // one is cut so the result does not end with it. An empty result, as for mask 0 or a
            // null mask, is returned unchanged.
            if(failedReason.Length > 0)
            {
                // For example, two band bits give two appended texts; only the trailing two
                // characters of the second text are removed, and the separator between the two
                // texts stays.
                failedReason = failedReason.Remove(failedReason.Length - 2, 2);
            }
            return failedReason;
        }
        #endregion // Overidden methods

        #region Diagnostics tests
        /// <summary>
        /// Creates the intensity tests specific symbols
        /// </summary>
        protected override void CreateTestSpecificProperties()
        {
            #region Test configuration
            // Holds the raw lamp configuration mask from parameter 6, within 0 to 65535. This
            // symbol and the next pass an empty second argument, where the failure symbols below
            // pass resource texts.
            ITypeInt configurationValueType = DDK.CreateInt(0, 65535);
            m_prop_Intensity_Test_Configuration_Value = Device.CreateProperty("Intensity_Test_Configuration_Value", String.Empty, configurationValueType);
            // The integer value gets importance levels 4 to 6, while the text form below also gets
            // Importance3. The reference failure mask and its reason text follow the same pattern.
            m_prop_Intensity_Test_Configuration_Value.AuditLevel = AuditLevel.Off | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            _testSpecificProperties.Add(m_prop_Intensity_Test_Configuration_Value);

            // The readable lamp configuration text written by SetConfiguration, limited to 64
            // characters.
            ITypeString configurationType = DDK.CreateString(64);
            m_prop_Intensity_Test_Configuration = Device.CreateProperty("Intensity_Test_Configuration", String.Empty, configurationType);
            m_prop_Intensity_Test_Configuration.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            _testSpecificProperties.Add(m_prop_Intensity_Test_Configuration);
            #endregion

            #region Intensity
            // The reference failure mask and its reason text reuse FailureType and
            // FailedReasonType from the base class. AnalyzeTestStatus fills them from parameter 4
            // of each response.
            m_prop_Intensity_Test_Failures_Reference = Device.CreateProperty("Intensity_Test_Failures_ref", Properties.Resources.hidIntensity_Reference_Test_Failures, FailureType);
            m_prop_Intensity_Test_Failures_Reference.AuditLevel = AuditLevel.Off | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            _testSpecificProperties.Add(m_prop_Intensity_Test_Failures_Reference);

            m_prop_Intensity_Test_Failed_Reason_Reference = Device.CreateProperty("Intensity_Test_Failed_Reason_Ref", Properties.Resources.hidIntensityTestReferenceFailedReason, FailedReasonType);
            m_prop_Intensity_Test_Failed_Reason_Reference.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            _testSpecificProperties.Add(m_prop_Intensity_Test_Failed_Reason_Reference);

            // Both double types span 0 to Double.MaxValue and carry the Count unit. They differ
            // only in the last CreateDouble argument: 1 for the two limit groups and 2 for the two
            // result-average groups.
            CmHelpers.UnitConversion unitConverter = new CmHelpers.UnitConversion();
            ITypeDouble CountType = DDK.CreateDouble(0.0, Double.MaxValue, 1);
            CountType.Unit = unitConverter.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Count);
            ITypeDouble CountType2 = DDK.CreateDouble(0.0, Double.MaxValue, 2);
            CountType2.Unit = unitConverter.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Count);

            // The four groups are created in this order, each with six band symbols. All use the
            // same pattern and differ only in firmware token, scale factor and double type. A new
            // band would have to be added to all four helpers and to the bit interpretation.
            CreateIntensityTestResultRefAvgProperties(CountType2);
            CreateIntensityTestLimitsRefProperties(CountType);
            CreateIntensityTestResultMeasAvgProperties(CountType2);
            CreateIntensityTestLimitsMeasProperties(CountType);

            #endregion
        }

        /// <summary>
        /// Create Reference Intensity Test Result properties
        /// </summary>
        /// <param name="countType">Double type </param>
        private void CreateIntensityTestResultRefAvgProperties(ITypeDouble countType)
        {
            m_prop_Intensity_Result_Ref_Avg_190_210nm = Device.CreateProperty("Intensity_Test_Result_Ref_Avg_190_210nm", String.Empty, countType);
            m_prop_Intensity_Result_Ref_Avg_190_210nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            // Each band symbol is wrapped in VwdPropertyDouble and attached to the module's
            // property queue under the Diagnostics_Intensity_Result_Ref_Avg token. The index
            // argument selects the band in the order 190-210, 210-250, 250-300, 300-400, 400-500,
            // then the sixth band, and FactorResultsProperty (100) is passed for all six.
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Ref_Avg_190_210nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"], 0, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Ref_Avg_190_210nm);

            m_prop_Intensity_Result_Ref_Avg_210_250nm = Device.CreateProperty("Intensity_Test_Result_Ref_Avg_210_250nm", String.Empty, countType);
            m_prop_Intensity_Result_Ref_Avg_210_250nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            // Index 1 of the same token is the 210-250 nm band; indexes must stay in step with the
            // band named in each symbol.
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Ref_Avg_210_250nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"], 1, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Ref_Avg_210_250nm);

            m_prop_Intensity_Result_Ref_Avg_250_300nm = Device.CreateProperty("Intensity_Test_Result_Ref_Avg_250_300nm", String.Empty, countType);
            m_prop_Intensity_Result_Ref_Avg_250_300nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Ref_Avg_250_300nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"], 2, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Ref_Avg_250_300nm);

            m_prop_Intensity_Result_Ref_Avg_300_400nm = Device.CreateProperty("Intensity_Test_Result_Ref_Avg_300_400nm", String.Empty, countType);
            m_prop_Intensity_Result_Ref_Avg_300_400nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Ref_Avg_300_400nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"], 3, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Ref_Avg_300_400nm);

            m_prop_Intensity_Result_Ref_Avg_400_500nm = Device.CreateProperty("Intensity_Test_Result_Ref_Avg_400_500nm", String.Empty, countType);
            m_prop_Intensity_Result_Ref_Avg_400_500nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Ref_Avg_400_500nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"], 4, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Ref_Avg_400_500nm);

            // Only one of the two sixth-band symbols is created, chosen by IsCType, and both use
            // index 5. The other field stays null for the life of the object, so any code touching
            // the sixth-band fields has to check the same flag.
            if (Module.Driver.Cfg.IsCType)
            {
                m_prop_Intensity_Result_Ref_Avg_500_750nm = Device.CreateProperty("Intensity_Test_Result_Ref_Avg_500_750nm", String.Empty, countType);
                m_prop_Intensity_Result_Ref_Avg_500_750nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Ref_Avg_500_750nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"], 5, true, false, FactorResultsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Result_Ref_Avg_500_750nm);
            }
            else
            {
                m_prop_Intensity_Result_Ref_Avg_500_900nm = Device.CreateProperty("Intensity_Test_Result_Ref_Avg_500_900nm", String.Empty, countType);
                m_prop_Intensity_Result_Ref_Avg_500_900nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                // Same token and index 5 as the 500-750 nm branch; only the symbol name and field
                // differ.
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Ref_Avg_500_900nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Ref_Avg"], 5, true, false, FactorResultsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Result_Ref_Avg_500_900nm);
            }
        }

        /// <summary>
        /// Create Reference Intensity Test Limits properties
        /// </summary>
        /// <param name="countType">Double type </param>
        private void CreateIntensityTestLimitsRefProperties(ITypeDouble countType)
        {
            m_prop_Intensity_Limits_Ref_190_210nm = Device.CreateProperty("Intensity_Test_Limits_Ref_190_210nm", String.Empty, countType);
            m_prop_Intensity_Limits_Ref_190_210nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            // Same index layout as the reference averages, but under the
            // Diagnostics_Intensity_Ref_Limits token, with FactorLimitsProperty (10) and the
            // one-argument double type.
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Ref_190_210nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"], 0, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Ref_190_210nm);

            m_prop_Intensity_Limits_Ref_210_250nm = Device.CreateProperty("Intensity_Test_Limits_Ref_210_250nm", String.Empty, countType);
            m_prop_Intensity_Limits_Ref_210_250nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Ref_210_250nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"], 1, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Ref_210_250nm);

            m_prop_Intensity_Limits_Ref_250_300nm = Device.CreateProperty("Intensity_Test_Limits_Ref_250_300nm", String.Empty, countType);
            m_prop_Intensity_Limits_Ref_250_300nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Ref_250_300nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"], 2, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Ref_250_300nm);

            m_prop_Intensity_Limits_Ref_300_400nm = Device.CreateProperty("Intensity_Test_Limits_Ref_300_400nm", String.Empty, countType);
            m_prop_Intensity_Limits_Ref_300_400nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Ref_300_400nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"], 3, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Ref_300_400nm);

            m_prop_Intensity_Limits_Ref_400_500nm = Device.CreateProperty("Intensity_Test_Limits_Ref_400_500nm", String.Empty, countType);
            m_prop_Intensity_Limits_Ref_400_500nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Ref_400_500nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"], 4, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Ref_400_500nm);

            // Same IsCType choice for the sixth reference limit; index 5 belongs to whichever band
            // is created.
            if (Module.Driver.Cfg.IsCType)
            {
                m_prop_Intensity_Limits_Ref_500_750nm = Device.CreateProperty("Intensity_Test_Limits_Ref_500_750nm", String.Empty, countType);
                m_prop_Intensity_Limits_Ref_500_750nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Ref_500_750nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"], 5, true, false, FactorLimitsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Limits_Ref_500_750nm);
            }
            else
            {
                m_prop_Intensity_Limits_Ref_500_900nm = Device.CreateProperty("Intensity_Test_Limits_Ref_500_900nm", String.Empty, countType);
                m_prop_Intensity_Limits_Ref_500_900nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Ref_500_900nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Ref_Limits"], 5, true, false, FactorLimitsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Limits_Ref_500_900nm);
            }
        }

        /// <summary>
        /// Create Measurement Intensity Test Result properties
        /// </summary>
        /// <param name="countType">Double type </param>
        private void CreateIntensityTestResultMeasAvgProperties(ITypeDouble countType)
        {
            m_prop_Intensity_Result_Meas_Avg_190_210nm = Device.CreateProperty("Intensity_Test_Result_Meas_Avg_190_210nm", String.Empty, countType);
            m_prop_Intensity_Result_Meas_Avg_190_210nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            // The measurement averages mirror the reference averages under the
            // Diagnostics_Intensity_Result_Meas_Avg token, keeping indexes 0 to 5 and
            // FactorResultsProperty.
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Meas_Avg_190_210nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"], 0, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Meas_Avg_190_210nm);

            m_prop_Intensity_Result_Meas_Avg_210_250nm = Device.CreateProperty("Intensity_Test_Result_Meas_Avg_210_250nm", String.Empty, countType);
            m_prop_Intensity_Result_Meas_Avg_210_250nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Meas_Avg_210_250nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"], 1, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Meas_Avg_210_250nm);

            m_prop_Intensity_Result_Meas_Avg_250_300nm = Device.CreateProperty("Intensity_Test_Result_Meas_Avg_250_300nm", String.Empty, countType);
            m_prop_Intensity_Result_Meas_Avg_250_300nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Meas_Avg_250_300nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"], 2, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Meas_Avg_250_300nm);

            m_prop_Intensity_Result_Meas_Avg_300_400nm = Device.CreateProperty("Intensity_Test_Result_Meas_Avg_300_400nm", String.Empty, countType);
            m_prop_Intensity_Result_Meas_Avg_300_400nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Meas_Avg_300_400nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"], 3, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Meas_Avg_300_400nm);

            m_prop_Intensity_Result_Meas_Avg_400_500nm = Device.CreateProperty("Intensity_Test_Result_Meas_Avg_400_500nm", String.Empty, countType);
            m_prop_Intensity_Result_Meas_Avg_400_500nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Meas_Avg_400_500nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"], 4, true, false, FactorResultsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Result_Meas_Avg_400_500nm);

            // Same IsCType choice for the sixth measurement average, so exactly one of the two
            // fields is set.
            if (Module.Driver.Cfg.IsCType)
            {
                m_prop_Intensity_Result_Meas_Avg_500_750nm = Device.CreateProperty("Intensity_Test_Result_Meas_Avg_500_750nm", String.Empty, countType);
                m_prop_Intensity_Result_Meas_Avg_500_750nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Meas_Avg_500_750nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"], 5, true, false, FactorResultsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Result_Meas_Avg_500_750nm);
            }
            else
            {
                m_prop_Intensity_Result_Meas_Avg_500_900nm = Device.CreateProperty("Intensity_Test_Result_Meas_Avg_500_900nm", String.Empty, countType);
                m_prop_Intensity_Result_Meas_Avg_500_900nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Result_Meas_Avg_500_900nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Result_Meas_Avg"], 5, true, false, FactorResultsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Result_Meas_Avg_500_900nm);
            }
        }

        /// <summary>
        /// Create Measurement Intensity Test Limits properties
        /// </summary>
        /// <param name="countType">Double type </param>
        private void CreateIntensityTestLimitsMeasProperties(ITypeDouble countType)
        {
            m_prop_Intensity_Limits_Meas_190_210nm = Device.CreateProperty("Intensity_Test_Limits_Meas_190_210nm", String.Empty, countType);
            m_prop_Intensity_Limits_Meas_190_210nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            // The measurement limits mirror the reference limits under the
            // Diagnostics_Intensity_Meas_Limits token, keeping indexes 0 to 5 and
            // FactorLimitsProperty.
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Meas_190_210nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"], 0, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Meas_190_210nm);

            m_prop_Intensity_Limits_Meas_210_250nm = Device.CreateProperty("Intensity_Test_Limits_Meas_210_250nm", String.Empty, countType);
            m_prop_Intensity_Limits_Meas_210_250nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Meas_210_250nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"], 1, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Meas_210_250nm);

            m_prop_Intensity_Limits_Meas_250_300nm = Device.CreateProperty("Intensity_Test_Limits_Meas_250_300nm", String.Empty, countType);
            m_prop_Intensity_Limits_Meas_250_300nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Meas_250_300nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"], 2, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Meas_250_300nm);

            m_prop_Intensity_Limits_Meas_300_400nm = Device.CreateProperty("Intensity_Test_Limits_Meas_300_400nm", String.Empty, countType);
            m_prop_Intensity_Limits_Meas_300_400nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Meas_300_400nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"], 3, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Meas_300_400nm);

            m_prop_Intensity_Limits_Meas_400_500nm = Device.CreateProperty("Intensity_Test_Limits_Meas_400_500nm", String.Empty, countType);
            m_prop_Intensity_Limits_Meas_400_500nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
            Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Meas_400_500nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"], 4, true, false, FactorLimitsProperty, false);
            _testSpecificProperties.Add(m_prop_Intensity_Limits_Meas_400_500nm);

            // Same IsCType choice for the sixth measurement limit; the unchosen field stays null.
            if (Module.Driver.Cfg.IsCType)
            {
                m_prop_Intensity_Limits_Meas_500_750nm = Device.CreateProperty("Intensity_Test_Limits_Meas_500_750nm", String.Empty, countType);
                m_prop_Intensity_Limits_Meas_500_750nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Meas_500_750nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"], 5, true, false, FactorLimitsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Limits_Meas_500_750nm);
            }
            else
            {
                m_prop_Intensity_Limits_Meas_500_900nm = Device.CreateProperty("Intensity_Test_Limits_Meas_500_900nm", String.Empty, countType);
                m_prop_Intensity_Limits_Meas_500_900nm.AuditLevel = AuditLevel.Off | AuditLevel.Importance3 | AuditLevel.Importance4 | AuditLevel.Importance5 | AuditLevel.Importance6;
                Module.AttachSymbolToPropertyQueue(new VwdPropertyDouble(m_prop_Intensity_Limits_Meas_500_900nm), FwTokens.DiagnosticsFwToken["Diagnostics_Intensity_Meas_Limits"], 5, true, false, FactorLimitsProperty, false);
                _testSpecificProperties.Add(m_prop_Intensity_Limits_Meas_500_900nm);
            }
        }

        /// <summary>
        /// Set the configuration type with the help of the response packet.
        /// Finally it updates the configuration symbols accordingly.
        /// </summary>
        /// <param name="packageResponse">Diagnostic Response packet</param>
        private void SetConfiguration(String packageResponse)
        {
            // Stays empty when neither lamp bit is set or the parameter does not parse. In that
            // case the text symbol is updated to an empty string, while the value symbol receives
            // the raw mask.
            var configurationString = String.Empty;
            // Parameter 6 is read with the same zero-terminated decoding as the two failure masks.
            Int32? testMask = VanquishVWDUtils.ParseInt32(VanquishUtilities.GetStringParameterFromResponse(packageResponse, 6,
                VanquishUtilities.StringEncodingMode.ZeroTerminated));
            // Bit 0 means UV lamp and bit 1 means VIS lamp. The checks run in this order and each
            // later match overwrites the earlier text: mask 1 gives UV, mask 2 gives VIS, and mask
            // 3 passes all three tests and ends as the combined UV-VIS text.
            if ((testMask & 0x0001) == 0x0001)
            {
                configurationString = Properties.Resources.res_UVLamp;
            }
            if ((testMask & 0x0002) == 0x0002)
            {
                configurationString = Properties.Resources.res_VISLamp;
            }
            // This check has to come last: moving it earlier would let the single-lamp tests
            // overwrite the combined text for mask 3.
            if ((testMask & 0x0003) == 0x0003)
            {
                configurationString = Properties.Resources.res_UVVISLamp;
            }
            // The value symbol gets the whole mask, including bits the text ignores. For example,
            // mask 7 is stored as 7 with the UV-VIS text.
            m_prop_Intensity_Test_Configuration_Value.Update(testMask);
            m_prop_Intensity_Test_Configuration.Update(configurationString);
        }
        #endregion
    }
}
