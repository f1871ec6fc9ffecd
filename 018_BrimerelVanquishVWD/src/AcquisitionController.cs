/*
 * Keeps one shared table of four wavelength entries, one per channel index 0 to 3, filled from a
 * run's program steps and from the device's current channel wavelengths.
 * ParseCurrentActiveChannels records which kind of channel is switched on at each index.
 * SnapshotCurrentWavelengths copies in the wavelengths, and GetWavelengthsSnapShot hands out the
 * table itself. Both fill methods update entries in place and leave unmatched or absent channels
 * as they were, so values from earlier calls stay until they are overwritten.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Vanquish.VWD
{
    internal class AcquisitionController
    {
        /// <summary>
        /// Created lazily by Instance on first read and then shared.
        /// </summary>
        private static AcquisitionController s_Instance;
        internal bool? SingleChannelAcquisition
        {
            get
            {
                return m_IsSingleChannelAcquisition;
            }
            set
            {
                m_IsSingleChannelAcquisition = value;
            }
        }
        /// <summary>
        /// Null until a caller assigns it; SingleChannelAcquisition and IsSingleChannelAcquisition
        /// both read this field, and only the former can write it.
        /// </summary>
        private bool? m_IsSingleChannelAcquisition = null;
        /// <summary>
        /// Four entries, indexed by channel number; the loops below run from 0 to 3, so the count
        /// must stay four.
        /// </summary>
        private readonly List<DcrCalculation.EntryWavelength> m_WavelengthsTable = new List<DcrCalculation.EntryWavelength> { new DcrCalculation.EntryWavelength(),
                                                                                                        new DcrCalculation.EntryWavelength(),
                                                                                                        new DcrCalculation.EntryWavelength(),
                                                                                                        new DcrCalculation.EntryWavelength()
                                                                                                        };

        private AcquisitionController()
        {
        }

        public static AcquisitionController Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new AcquisitionController();
                }

                return s_Instance;
            }
        }

        internal bool? IsSingleChannelAcquisition
        {
            get { return m_IsSingleChannelAcquisition; }
        }

        internal void ParseCurrentActiveChannels(Mivotor.Torrerix.Symbols.IRunContext runContext, MainDevice mainDevice)
        {
            foreach (Object programStep in runContext.ProgramSteps)
            {
                Mivotor.Torrerix.Symbols.ICommandStep cmdStep = programStep as Mivotor.Torrerix.Symbols.ICommandStep;
                if (cmdStep != null && ((Mivotor.Torrerix.Symbols.ISymbol)cmdStep.Command).Name == "AcqOn")
                {
                    // For each index, all three flags are rewritten together when any one matches.
                    // For example, a step whose command is reference channel 1's acquisition-on
                    // command gives entry 1 Ref true and UvVis and Meas false. A later matching
                    // step for the same index replaces those flags.
                    for (int i = 0; i < 4; ++i)
                    {
                        bool uvVis = (mainDevice.Channel(i) != null) && cmdStep.Command == mainDevice.Channel(i).Channel.AcquisitionOnCommand;
                        bool reference = (mainDevice.ReferenceChannel(i) != null) && cmdStep.Command == mainDevice.ReferenceChannel(i).Channel.AcquisitionOnCommand;
                        bool measure = (mainDevice.MeasurementChannel(i) != null) && cmdStep.Command == mainDevice.MeasurementChannel(i).Channel.AcquisitionOnCommand;
                        if (uvVis || reference || measure)
                        {
                            m_WavelengthsTable[i].EnabledChannelUvVis = uvVis;
                            m_WavelengthsTable[i].EnabledChannelRef = reference;
                            m_WavelengthsTable[i].EnabledChannelMeas = measure;
                        }
                    }
                }
            }
        }

        internal void SnapshotCurrentWavelengths(MainDevice mainDevice)
        {
            for (int i = 0; i < 4; i++)
            {
                var CurrentChannel = mainDevice.Channel(i);
                // A missing channel keeps the entry's previous Value.
                if (CurrentChannel != null)
                {
                    m_WavelengthsTable[i].Value = CurrentChannel.Wavelength;
                }
            }
        }

        internal List<DcrCalculation.EntryWavelength> GetWavelengthsSnapShot()
        {
            // Returns the live list, not a copy, so later parse or snapshot calls change what the
            // caller holds.
            return m_WavelengthsTable;
        }
    }
}
