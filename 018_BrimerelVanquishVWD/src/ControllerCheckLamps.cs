/*
 * Checks the method's enabled wavelengths against which lamps are configured and which lamps the
 * tracked state reports as on, and writes at most one audit message per call. CheckLamps reduces
 * the enabled wavelength entries to a minimum, a maximum and a flag for any value in (345, 670]
 * nm, then picks a rule set by the UV/VIS configuration combination. Each message kind has its own
 * issued-once flag, so a given message is written at most once until ResetFlagsErrorIssuedOnce
 * clears all five. CheckLampsIfPropertiesChangedAndFirstAcqOn is the gated entry point, driven by
 * the two flags the caller sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Vanquish.VWD;
using Brimerel.Vanquish.VWD.Config;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.VWD
{
    internal class ControllerCheckLamps
    {
        internal bool FoundFirstAcqOn { get; set; }

        /// <summary>
        /// Set by the caller when a lamp-relevant parameter changes; cleared by
        /// CheckLampsIfPropertiesChangedAndFirstAcqOn when it runs the check.
        /// </summary>
        internal bool FoundChangedParamInfluencingLamps { get; set; }

        private readonly IDevice m_DdkMainDevice;
        private readonly VWDConfigurationParser m_ConfigurationParser;

        /// <summary>
        /// One flag per audit message; once true, the matching message is suppressed until
        /// ResetFlagsErrorIssuedOnce.
        /// </summary>
        private bool m_IssuedErrorOnce_Err_Any_Lamp_must_be_configured_for_Acq;
        private bool m_IssuedErrorOnce_Err_UV_lamp_must_be_on_smaller_345_nm;
        private bool m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq;
        private bool m_IssuedErrorOnce_Warn_VIS_lamp_should_be_on_greater_670_nm;
        private bool m_IssuedErrorOnce_Message_Both_lamps_should_be_on_between_345_670_nm;

        private MainDevice m_MainDevice;

        internal ControllerCheckLamps(MainDevice mainDevice)
        {
            m_DdkMainDevice = mainDevice.DDKMainDevice;
            m_ConfigurationParser = mainDevice.Driver.Cfg;
            m_MainDevice = mainDevice;
        }

        internal void CheckLampsIfPropertiesChangedAndFirstAcqOn(TrackedProperties trackedProperties, string errorMessageTail)
        {
            // The change flag is cleared before checking, so a repeat call does nothing until the
            // caller reports another change; while acquisition is not yet on the flag is kept, and
            // the check runs on the first call after FoundFirstAcqOn becomes true.
            if (FoundChangedParamInfluencingLamps && FoundFirstAcqOn)
            {
                FoundChangedParamInfluencingLamps = false;
                CheckLamps(trackedProperties, errorMessageTail);
            }
        }

        internal void CheckLamps(TrackedProperties trackedProperties, string errorMessageTail)
        {
            int? uvLampState = trackedProperties.UvLampState;
            int? visLampState = trackedProperties.VisLampState;
            List<DcrCalculation.EntryWavelength> wavelengthsTable = trackedProperties.WavelengthsTable;

            // Get min and max wavelength of enabled channels

            uint acq_count = 0;
            foreach (DcrCalculation.EntryWavelength aEntry in wavelengthsTable)
            {
                if (aEntry.IsEnabled == true)
                {
                    acq_count++;
                }
            }
            // No enabled entry means no acquisition to check, so no message is written.
            if (acq_count < 1) // is there at least one acq in method
            {
                return;
            }

            // Seeded inverted so any enabled value moves them; if every enabled entry has a null
            // Value they stay at MaxWavelength and 190, and the between flag stays false.
            double min_wl = m_MainDevice.MaxWavelength; // start with max WL of hardware
            double max_wl = 190;
            bool isEnabledWlBetween345670 = false;

            foreach (DcrCalculation.EntryWavelength aEntry in wavelengthsTable)
            {
                if (aEntry.IsEnabled == true && aEntry.Value != null)
                {
                    min_wl = Math.Min(min_wl, (double)aEntry.Value);
                    max_wl = Math.Max(max_wl, (double)aEntry.Value);
                    if (isEnabledWlBetween345670 == false)
                    {
                        // Lower bound is exclusive and upper inclusive: 345 does not count, 670
                        // does.
                        if (aEntry.Value <= 670 && aEntry.Value > 345)
                        {
                            isEnabledWlBetween345670 = true;
                        }
                    }
                }
            }

            string errorMessage;
            // Neither lamp configured: error once; after that the else-if chain ends without
            // further messages.
            if (m_ConfigurationParser.IsUVLampConfigured() == false && m_ConfigurationParser.IsVISLampConfigured() == false)
            {
                errorMessage = Properties.Resources.Err_Any_Lamp_must_be_configured_for_Acq + errorMessageTail;
                if (m_IssuedErrorOnce_Err_Any_Lamp_must_be_configured_for_Acq == false)
                {
                    m_DdkMainDevice.AuditMessage(AuditLevel.Error, errorMessage);
                    m_IssuedErrorOnce_Err_Any_Lamp_must_be_configured_for_Acq = true;
                    return;
                }
            }

            else if (m_ConfigurationParser.IsUVLampConfigured() == false && m_ConfigurationParser.IsVISLampConfigured() == true)
            {
                // VIS only: a minimum at or below 345 nm gives the UV error whatever the VIS
                // state; otherwise a known VIS state other than 1 gives the any-lamp error. A null
                // state skips the state check.
                if (min_wl <= 345d && m_IssuedErrorOnce_Err_UV_lamp_must_be_on_smaller_345_nm == false)
                {
                    errorMessage = Properties.Resources.Err_UV_lamp_must_be_on_smaller_345_nm + errorMessageTail;
                    m_DdkMainDevice.AuditMessage(AuditLevel.Error, errorMessage);
                    m_IssuedErrorOnce_Err_UV_lamp_must_be_on_smaller_345_nm = true;
                    return;
                }

                else if (visLampState != null && visLampState != 1
                    && min_wl > 345d && m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq == false)
                {
                    errorMessage = Properties.Resources.Err_Any_lamp_should_be_on_for_Acq + errorMessageTail;
                    m_DdkMainDevice.AuditMessage(AuditLevel.Error, errorMessage);
                    m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq = true;
                    return;
                }
            }

            else if (m_ConfigurationParser.IsUVLampConfigured() == true && m_ConfigurationParser.IsVISLampConfigured() == false)
            {
                // UV only: a known UV state other than 1 gives the any-lamp error; with state 1,
                // any enabled wavelength above 670 nm gives a warning instead.
                if (uvLampState != null && uvLampState != 1
                    && m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq == false)
                {
                    errorMessage = Properties.Resources.Err_Any_lamp_should_be_on_for_Acq + errorMessageTail;
                    m_DdkMainDevice.AuditMessage(AuditLevel.Error, errorMessage);
                    m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq = true;
                    return;
                }

                else if (uvLampState != null && uvLampState == 1
                    && max_wl > 670d && m_IssuedErrorOnce_Warn_VIS_lamp_should_be_on_greater_670_nm == false)
                {
                    errorMessage = Properties.Resources.Warn_VIS_lamp_should_be_on_greater_670_nm + errorMessageTail;
                    m_DdkMainDevice.AuditMessage(AuditLevel.Warning, errorMessage);
                    m_IssuedErrorOnce_Warn_VIS_lamp_should_be_on_greater_670_nm = true;
                    return;
                }
            }

            else if (m_ConfigurationParser.IsUVLampConfigured() == true && m_ConfigurationParser.IsVISLampConfigured() == true)
            {
                // Both configured: the any-lamp error needs both states known and not 1; if either
                // is null or 1 the single-lamp branches below apply.
                if (uvLampState != null && uvLampState != 1
                    && visLampState != null && visLampState != 1
                    && m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq == false)
                {
                    errorMessage = Properties.Resources.Err_Any_lamp_should_be_on_for_Acq + errorMessageTail;
                    m_DdkMainDevice.AuditMessage(AuditLevel.Error, errorMessage);
                    m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq = true;
                    return;
                }

                else if (uvLampState != null && uvLampState != 1)
                {
                    // Example: enabled 254 and 500 nm give min 254, so the UV error; enabled 400
                    // and 500 nm give min 400 with the between flag set, so the message-level
                    // both-lamps notice.
                    if (min_wl <= 345d
                        && m_IssuedErrorOnce_Err_UV_lamp_must_be_on_smaller_345_nm == false)
                    {
                        errorMessage = Properties.Resources.Err_UV_lamp_must_be_on_smaller_345_nm + errorMessageTail;
                        m_DdkMainDevice.AuditMessage(AuditLevel.Error, errorMessage);
                        m_IssuedErrorOnce_Err_UV_lamp_must_be_on_smaller_345_nm = true;
                        return;
                    }
                    else if (min_wl > 345d && isEnabledWlBetween345670 == true
                        && m_IssuedErrorOnce_Message_Both_lamps_should_be_on_between_345_670_nm == false)
                    {
                        errorMessage = Properties.Resources.Message_Both_lamps_should_be_on_between_345_670_nm + errorMessageTail;
                        m_DdkMainDevice.AuditMessage(AuditLevel.Message, errorMessage);
                        m_IssuedErrorOnce_Message_Both_lamps_should_be_on_between_345_670_nm = true;
                        return;
                    }
                }

                else if (visLampState != null && visLampState != 1)
                {
                    // Example: enabled 400 and 600 nm give max 600 and the between flag, so the
                    // both-lamps message; adding 700 nm makes max 700 and gives the VIS warning
                    // instead.
                    if (max_wl <= 670d && isEnabledWlBetween345670 == true
                        && m_IssuedErrorOnce_Message_Both_lamps_should_be_on_between_345_670_nm == false)
                    {
                        errorMessage = Properties.Resources.Message_Both_lamps_should_be_on_between_345_670_nm + errorMessageTail;
                        m_DdkMainDevice.AuditMessage(AuditLevel.Message, errorMessage);
                        m_IssuedErrorOnce_Message_Both_lamps_should_be_on_between_345_670_nm = true;
                        return;
                    }
                    else if (max_wl > 670d
                        && m_IssuedErrorOnce_Warn_VIS_lamp_should_be_on_greater_670_nm == false)
                    {
                        errorMessage = Properties.Resources.Warn_VIS_lamp_should_be_on_greater_670_nm + errorMessageTail;
                        m_DdkMainDevice.AuditMessage(AuditLevel.Warning, errorMessage);
                        // Last check in the chain, so no return is needed.
                        m_IssuedErrorOnce_Warn_VIS_lamp_should_be_on_greater_670_nm = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clears all five issued-once flags so every lamp message can be written again on later
        /// checks.
        /// </summary>
        internal void ResetFlagsErrorIssuedOnce()
        {
            m_IssuedErrorOnce_Err_Any_Lamp_must_be_configured_for_Acq = false;
            m_IssuedErrorOnce_Err_UV_lamp_must_be_on_smaller_345_nm = false;
            m_IssuedErrorOnce_Err_Any_lamp_should_be_on_for_Acq = false;
            m_IssuedErrorOnce_Warn_VIS_lamp_should_be_on_greater_670_nm = false;
            m_IssuedErrorOnce_Message_Both_lamps_should_be_on_between_345_670_nm = false;
        }
    }
}
