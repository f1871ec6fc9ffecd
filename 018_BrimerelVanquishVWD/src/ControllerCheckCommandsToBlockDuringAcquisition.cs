/*
 * Raises an audit error when a lamp intensity measurement, wavelength calibration, wavelength
 * validation or service calibration is flagged while any channel is enabled. The caller sets the
 * Found flags, then calls CheckCommandsToBlockDuringAcquisition, which reports at most one of them
 * and clears all four. Each kind of message is written once per instance.
 */
using Mivotor.Torrerix.Symbols;
using Brimerel.Vanquish.VWD.Properties;

namespace Brimerel.Vanquish.VWD
{
    internal class ControllerCheckCommandsToBlockDuringAcquisition
    {
        /// <summary>
        /// Set by the caller before a check. The check clears all four at its end, whether or not a
        /// message was issued.
        /// </summary>
        internal bool FoundUpdateLampIntensity;
        internal bool FoundWavelengthValidation;
        internal bool FoundWavelengthCalibration;
        internal bool FoundServiceCalibration;

        /// <summary>
        /// One flag per message kind. This class never clears them once set, so each message
        /// appears at most once for the lifetime of the instance.
        /// </summary>
        private bool m_IssuedErrorOnceMeasureIntensity;
        private bool m_IssuedErrorOnceWavelengthValidation;
        private bool m_IssuedErrorOnceWavelengthCalibration;
        private bool m_IssuedErrorOnceServiceCalibration;

        private readonly MainDevice m_MainDevice;

        internal ControllerCheckCommandsToBlockDuringAcquisition(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        internal void CheckCommandsToBlockDuringAcquisition(
            TrackedProperties trackedProperties,
            string errorMessageTail)
        {
            if (trackedProperties.ActiveChannels.IsAnyChannelEnabled())
            {
                // The else-if order sets the priority: intensity, then wavelength calibration,
                // then validation, then service calibration. If intensity and calibration are both
                // flagged, only intensity is reported, and the calibration flag is then dropped by
                // the clearing below.
                if (FoundUpdateLampIntensity)
                {
                    if (!m_IssuedErrorOnceMeasureIntensity)
                    {                        
                        m_MainDevice.DDKMainDevice.AuditMessage(
                            AuditLevel.Error,
                            Resources.Err_MeasureIntensityDuringAcquisition + errorMessageTail);
                        m_IssuedErrorOnceMeasureIntensity = true;
                    }
                }
                else if (FoundWavelengthCalibration)
                {
                    if (!m_IssuedErrorOnceWavelengthCalibration)
                    {                        
                        m_MainDevice.DDKMainDevice.AuditMessage(
                           AuditLevel.Error,
                           Resources.Err_WavelengthCalibrationDuringAcquisition + errorMessageTail);                        
                        m_IssuedErrorOnceWavelengthCalibration = true;
                    }
                }
                else if (FoundWavelengthValidation)
                {
                    if (!m_IssuedErrorOnceWavelengthValidation)
                    {                        
                        m_MainDevice.DDKMainDevice.AuditMessage(
                            AuditLevel.Error,
                            Resources.Err_WavelengthValidationDuringAcquisition + errorMessageTail);
                        m_IssuedErrorOnceWavelengthValidation = true;
                    }
                }
                else if (FoundServiceCalibration)
                {
                    if (!m_IssuedErrorOnceServiceCalibration)
                    {
                        m_MainDevice.DDKMainDevice.AuditMessage(
                            AuditLevel.Error,
                            Resources.Err_ServiceCalibrationDuringAcquisition + errorMessageTail);
                        m_IssuedErrorOnceServiceCalibration = true;
                    }
                }
            }
            // The clearing also runs when no channel is enabled, so a command flagged during a
            // call without acquisition does not carry over into a later call.
            FoundUpdateLampIntensity = false;
            FoundServiceCalibration = false;
            FoundWavelengthValidation = false;
            FoundWavelengthCalibration = false;
        }
    }
}
