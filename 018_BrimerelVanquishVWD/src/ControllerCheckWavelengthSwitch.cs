/*
 * Validates timed wavelength switches against the number of enabled wavelength entries. With more
 * than one entry enabled, a switch with a retention time above zero is reported at abort level; in
 * single-entry mode, switches on the same channel must be at least 1 s apart. Both checks run only
 * when the caller has set FoundChangedParamInfluencingWavelengthSwitchCheck, and each clears it
 * first, so the flag allows one run per reported change. The single-mode check also writes each
 * switch time and wavelength back into the tracked wavelength table, which later checks read.
 */
using System;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.VWD
{
    internal class ControllerCheckWavelengthSwitch
    {
        internal bool FoundFirstAcqOn { get; set; }

        internal bool FoundChangedParamInfluencingWavelengthSwitchCheck { get; set; }

        /// <summary>
        /// Set only by the single-mode time-distance error; never cleared here.
        /// </summary>
        internal bool IssuedErrorOnce { get; set; }

        private readonly MainDevice m_MainDevice;

        internal ControllerCheckWavelengthSwitch(MainDevice mainDevice)
        {
            m_MainDevice = mainDevice;
        }

        internal void CheckMultiModeWavelengthSwitching(TrackedProperties trackedProperties, string errorMessageTail)
        {
            if (FoundChangedParamInfluencingWavelengthSwitchCheck)
            {
                FoundChangedParamInfluencingWavelengthSwitchCheck = false;
                if (CountChannelsWithAcqOn(trackedProperties) > 1)
                {
                    // A switch at retention 0 is allowed even with several enabled entries; only
                    // one abort message is written per call, because of the break.
                    for (int i = 0; i < m_MainDevice.NumberOfUvChannels; i++)
                    {
                        if (trackedProperties.WavelengthSwitch != null
                            && m_MainDevice.Channel(i) != null
                            && trackedProperties.WavelengthSwitch.Property == m_MainDevice.Channel(i).PropWavelength
                            && trackedProperties.WavelengthSwitch.Retention.HundredthSeconds > 0)
                        {
                            m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Abort,
                                String.Format(Properties.Resources.Err_WavelengthSwitching_For_SingleChannelOnly)
                                + errorMessageTail);
                            break;
                        }
                    }
                }
            }
        }

        internal void CheckSingleModeWavelengthSwitching(TrackedProperties trackedProperties, string errorMessageTail)
        {
            if (FoundChangedParamInfluencingWavelengthSwitchCheck)
            {
                FoundChangedParamInfluencingWavelengthSwitchCheck = false;
                // WavelengthsTable[i] is indexed by the UV channel index, so the table needs an
                // entry for each channel index that matches the switch.
                if (CountChannelsWithAcqOn(trackedProperties) == 1)
                {
                    for (int i = 0; i < m_MainDevice.NumberOfUvChannels; i++)
                    {
                        if (trackedProperties.WavelengthSwitch != null
                            && m_MainDevice.Channel(i) != null
                            && trackedProperties.WavelengthSwitch.Property == m_MainDevice.Channel(i).PropWavelength)
                        {
                            // Times are hundredths of a second, so 100 is 1 s. Example: last
                            // change 500 and switch at 580 gives 480 < 500, an abort; a switch at
                            // 600 gives 500, not less, so it passes. An entry still at the invalid
                            // time skips the check.
                            if (trackedProperties.WavelengthsTable[i].TimeLastChange != new RetentionTime(RetentionTime.InvalidValue).HundredthSeconds
                                && trackedProperties.WavelengthSwitch.Retention.HundredthSeconds - 100
                                < trackedProperties.WavelengthsTable[i].TimeLastChange)
                            {
                                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Abort,
                                    Properties.Resources.Err_WavelengthSwitching_TimeStep_Distance_1s + errorMessageTail);
                                IssuedErrorOnce = true;
                            }
                            // The time is recorded even after an abort message, so the next switch
                            // is measured from this one.
                            trackedProperties.WavelengthsTable[i].TimeLastChange =
                                trackedProperties.WavelengthSwitch.Retention.HundredthSeconds;

                            if ((trackedProperties.WavelengthSwitch.Value as IDoublePropertyValue).Value == null)
                            {
                                m_MainDevice.DDKMainDevice.AuditMessage(AuditLevel.Warning,
                                    Properties.Resources.Err_Cannot_perform_ready_check + "  "
                                    + trackedProperties.WavelengthSwitch.Property.Name + errorMessageTail);
                            }
                            // Later reads of the table see the switched wavelength, or null when
                            // the switch carries no value.
                            trackedProperties.WavelengthsTable[i].Value =
                                (trackedProperties.WavelengthSwitch.Value as IDoublePropertyValue).Value;
                        }
                    }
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
