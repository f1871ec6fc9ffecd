/*
 * Runs a DCR, response time and peak width consistency check once acquisition is on, and writes
 * each validation warning returned by the main device to its audit trail.
 * CheckDcrResponseTimePeakWidth checks three things first: the three tracked values are set, at
 * least one wavelength entry is enabled, and the FoundFirstAcqOn flag is true. It then passes any
 * errors to AuditTrailValidationErrors, which maps each code to a resource text and appends the
 * caller's message tail. The two flags are properties that the caller sets and reads.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.VWD
{
    internal class ControllerCheckDcrResponseTime
    {
        /// <summary>
        /// Must be set by the caller before CheckDcrResponseTimePeakWidth does anything; this class
        /// never sets or clears it.
        /// </summary>
        internal bool FoundFirstAcqOn { get; set; }
        
        /// <summary>
        /// Set true whenever a check produced at least one validation error; it is never read or
        /// cleared here, so it stays true until the caller resets it.
        /// </summary>
        internal bool IssuedErrorOnce { get; set; }

        private readonly MainDevice m_MainDevice;

        internal ControllerCheckDcrResponseTime(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        internal void CheckDcrResponseTimePeakWidth(TrackedProperties trackedProperties, string errorMessageTail)
        {
            if (trackedProperties.Dcr != null)
            {
                if (trackedProperties.ResponseTime != null)
                {
                    if (trackedProperties.PeakWidth != null)
                    {
                        // Validation runs only when some wavelength entry is enabled; with an
                        // empty or all-disabled table the count is 0 and nothing is audited.
                        if (CountChannelsWithAcqOn(trackedProperties) > 0 && FoundFirstAcqOn == true)
                        {
                            List<ValidationError> errorList = m_MainDevice.ValidateDCR_ResponseTime(
                                trackedProperties.Dcr, trackedProperties.ResponseTime, trackedProperties.PeakWidth);
                            if (errorList.Count > 0)
                            {
                                AuditTrailValidationErrors(errorList, errorMessageTail);
                                IssuedErrorOnce = true;
                            }
                        }
                    }
                }
            }
        }

        internal void AuditTrailValidationErrors(List<ValidationError> errorList, string errorMessageTail)
        {
            string errorText = string.Empty;
            // Starting value only; a level is passed on only after one of the cases below has
            // assigned a real level together with the text.
            AuditLevel auditLevel = (AuditLevel)(-1);
            bool issueErr = true;
            foreach (var item in errorList)
            {
                switch (item)
                {
                    case ValidationError.Warning_Err_RT_DCR_mismatch_small:
                        errorText = Properties.Resources.Err_RT_DCR_mismatch_small;
                        auditLevel = AuditLevel.Warning;
                        break;
                    case ValidationError.Warning_Err_RT_DCR_mismatch_exceed:
                        auditLevel = AuditLevel.Warning;
                        errorText = Properties.Resources.Err_RT_DCR_mismatch_exceed;
                        break;
                    case ValidationError.Warning_Err_RT_short:
                        auditLevel = AuditLevel.Warning;
                        errorText = Properties.Resources.Err_RT_short;
                        break;
                    case ValidationError.Warning_Err_RT_long:
                        auditLevel = AuditLevel.Warning;
                        errorText = Properties.Resources.Err_RT_long;
                        break;
                    case ValidationError.Warning_Err_DCR_low:
                        auditLevel = AuditLevel.Warning;
                        errorText = Properties.Resources.Err_DCR_low;
                        break;
                    case ValidationError.Warning_Err_DCR_high:
                        auditLevel = AuditLevel.Warning;
                        errorText = Properties.Resources.Err_DCR_high;
                        break;
                    // Codes outside these six have no text mapping and are not audited.
                    default:
                        issueErr = false;
                        break;
                }
                if (issueErr)
                {
                    m_MainDevice.DDKMainDevice.AuditMessage(auditLevel, errorText + errorMessageTail);
                }
            }
        }

        private int CountChannelsWithAcqOn(TrackedProperties trackedProperties)
        {
            int chanSelected = 0;
            foreach (DcrCalculation.EntryWavelength entry in trackedProperties.WavelengthsTable)
            {
                if (entry.IsEnabled)
                {
                    chanSelected++;
                }
            }
            return chanSelected;
        }
    }
}
