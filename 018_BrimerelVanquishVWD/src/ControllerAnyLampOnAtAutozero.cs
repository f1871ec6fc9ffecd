/*
 * Reports an audit error when an autozero has been flagged and no configured lamp is on, or when
 * no lamp is configured at all. The caller sets FoundAutozero and then calls one of the two public
 * checks. The check clears the flag and tests the configuration against the tracked UV and VIS
 * lamp states. CheckLampsConfiguredAndOnAtAutozero also reports a missing lamp configuration,
 * while CheckLampsOnAtAutozero only reports lamps that are off. A single flag limits both checks
 * to one message until ResetFlagsErrorIssuedOnce clears it.
 */
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD
{
    internal class ControllerAnyLampOnAtAutozero
    {
        /// <summary>
        /// Set from outside this class when an autozero is seen. Each public check clears it before
        /// doing any work, so one autozero triggers at most one evaluation.
        /// </summary>
        internal bool FoundAutozero;

        private readonly IDevice m_DdkMainDevice;
        private readonly VWDConfigurationParser m_ConfigurationParser;

        /// <summary>
        /// Shared by both checks and both messages. Once either message has been issued, neither
        /// check reports again until ResetFlagsErrorIssuedOnce.
        /// </summary>
        private bool m_IssuedErrorOnce_Err_Any_Lamp_must_be_on_at_Autozero;

        internal ControllerAnyLampOnAtAutozero(MainDevice mainDevice)
        {
            m_DdkMainDevice = mainDevice.DDKMainDevice;
            m_ConfigurationParser = mainDevice.Driver.Cfg;
        }

        /// <summary>
        /// Does nothing unless FoundAutozero is set, so repeated calls without a new autozero are
        /// cheap and silent.
        /// </summary>
        internal void CheckLampsConfiguredAndOnAtAutozero(TrackedProperties trackedProperties, string errorMessageTail)
        {
            if (FoundAutozero)
            {
                FoundAutozero = false;
                CheckLampsConfiguredAndOnAtAutozeroDetails(trackedProperties, errorMessageTail);
            }
        }

        private void CheckLampsConfiguredAndOnAtAutozeroDetails(TrackedProperties trackedProperties, string errorMessageTail)
        {
            
                // The two flags are set in an else-if chain, so at most one of them is true and at
                // most one message is written per call.
                bool issueAtLeastOnceConfigurationError = false;
                bool issueAtLeastOnceLampOnError = false;
                int? uvLampState = trackedProperties.UvLampState;
                int? visLampState = trackedProperties.VisLampState;
                // A lamp state of null means the state is unknown, and no branch below reports an
                // unknown lamp. For example, if only UV is configured and UvLampState is null,
                // nothing is written.
                if (!m_IssuedErrorOnce_Err_Any_Lamp_must_be_on_at_Autozero)
                {
                    if (!m_ConfigurationParser.IsUVLampConfigured() &&
                        !m_ConfigurationParser.IsVISLampConfigured())
                    {
                        issueAtLeastOnceConfigurationError = true;
                    }
                    else if (!m_ConfigurationParser.IsUVLampConfigured() &&
                         m_ConfigurationParser.IsVISLampConfigured() &&
                         visLampState.HasValue &&
                         visLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                    {
                        issueAtLeastOnceLampOnError = true;
                    }
                    else if (m_ConfigurationParser.IsUVLampConfigured() &&
                         !m_ConfigurationParser.IsVISLampConfigured() &&
                         uvLampState.HasValue &&
                         uvLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                    {
                        issueAtLeastOnceLampOnError = true;
                    }
                    else if (m_ConfigurationParser.IsUVLampConfigured() &&
                         m_ConfigurationParser.IsVISLampConfigured() &&
                         uvLampState.HasValue &&
                         uvLampState != (int)ON_OFF_NOT_CONFIGURED.ON &&
                         visLampState.HasValue &&
                         visLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                    {
                        issueAtLeastOnceLampOnError = true;
                    }
                    if (issueAtLeastOnceConfigurationError)
                    {                        
                        m_DdkMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Any_lamp_must_be_configured_for_Autozero + errorMessageTail);
                        // Setting the shared flag here also silences the lamp-on message in later
                        // calls.
                        m_IssuedErrorOnce_Err_Any_Lamp_must_be_on_at_Autozero = true;
                    }
                    if (issueAtLeastOnceLampOnError)
                    {                        
                        m_DdkMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Any_lamp_should_be_on_for_Autozero + errorMessageTail);
                        m_IssuedErrorOnce_Err_Any_Lamp_must_be_on_at_Autozero = true;
                    }
                }
        }

        /// <summary>
        /// Same gate as CheckLampsConfiguredAndOnAtAutozero, but the check it runs skips the
        /// configuration error.
        /// </summary>
        internal void CheckLampsOnAtAutozero(TrackedProperties trackedProperties, string errorMessageTail)
        {
            if (FoundAutozero)
            {
                FoundAutozero = false;
                CheckLampsOnAtAutozeroDetails(trackedProperties, errorMessageTail);
            }
        }

        private void CheckLampsOnAtAutozeroDetails(TrackedProperties trackedProperties, string errorMessageTail)
        {
            
                bool issue_once_Err_Any_Lamp_must_be_on = false;
                int? uvLampState = trackedProperties.UvLampState;
                int? visLampState = trackedProperties.VisLampState;
                if (!m_IssuedErrorOnce_Err_Any_Lamp_must_be_on_at_Autozero)
                {
                    // Unlike the other check, there is no branch for neither lamp configured. In
                    // that case nothing matches and no message is written.
                    if (!m_ConfigurationParser.IsUVLampConfigured() &&
                         m_ConfigurationParser.IsVISLampConfigured() &&
                         visLampState.HasValue &&
                         visLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                    {
                        issue_once_Err_Any_Lamp_must_be_on = true;
                    }
                    else if (m_ConfigurationParser.IsUVLampConfigured() &&
                         !m_ConfigurationParser.IsVISLampConfigured() &&
                         uvLampState.HasValue &&
                         uvLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                    {
                        issue_once_Err_Any_Lamp_must_be_on = true;
                    }
                    else if (m_ConfigurationParser.IsUVLampConfigured() &&
                        m_ConfigurationParser.IsVISLampConfigured() &&
                        uvLampState.HasValue &&
                        uvLampState != (int)ON_OFF_NOT_CONFIGURED.ON &&
                        visLampState.HasValue &&
                        visLampState != (int)ON_OFF_NOT_CONFIGURED.ON)
                    {
                        issue_once_Err_Any_Lamp_must_be_on = true;
                    }
                    if (issue_once_Err_Any_Lamp_must_be_on)
                    {
                        m_DdkMainDevice.AuditMessage(AuditLevel.Error,
                            Resources.Err_Any_lamp_should_be_on_for_Autozero + errorMessageTail);
                        m_IssuedErrorOnce_Err_Any_Lamp_must_be_on_at_Autozero = true;
                    }
                }
        }

        /// <summary>
        /// True only when both the UV and the VIS lamp are configured, combining the two wrappers
        /// below.
        /// </summary>
        private bool AreBothLampsConfigured()
        {
            return IsUvLampConfigured() && IsVisLampConfigured();
        }

        private bool IsUvLampConfigured()
        {
            return m_ConfigurationParser.IsUVLampConfigured();
        }

        private bool IsVisLampConfigured()
        {
            return m_ConfigurationParser.IsVISLampConfigured();
        }

        /// <summary>
        /// Re-enables the autozero lamp message for both checks. FoundAutozero is not touched.
        /// </summary>
        internal void ResetFlagsErrorIssuedOnce()
        {
            m_IssuedErrorOnce_Err_Any_Lamp_must_be_on_at_Autozero = false;
        }
    }
}
