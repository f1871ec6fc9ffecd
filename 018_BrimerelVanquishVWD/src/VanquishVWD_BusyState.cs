/*
 * Holds one process-wide table of busy flags for the detector, one entry per BusyFlag value, each
 * with the not-ready text shown for it. Callers set or clear flags by id, read a single flag or
 * its text, or ask whether any flag is set, optionally excluding some ids. Lookups index the array
 * by the enum's integer value, and any id at or above BusyFlag.Last is redirected to the first
 * entry, Unknown. Every SetBusy call raises OnSetBusyCallback, so listeners hear of each change.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// A value type: copies taken by foreach are detached, so updates must go through the array
    /// element directly.
    /// </summary>
    internal struct BusyEntry
    {
        public BusyEntry(BusyFlag id, string notReadyInfo, bool flag = false)
        {
            m_id = id; 
            m_flag = flag; 
            m_notReadyInfo = notReadyInfo;
        }
        public BusyFlag m_id;
        public bool m_flag;
        /// <summary>
        /// Text returned by GetBusyInfo for this entry; the Unknown and Last entries use fixed
        /// strings, and the rest come from Properties.Resources.
        /// </summary>
        public string m_notReadyInfo;
    }
    
    internal class VanquishVWD_BusyState
    {
        /// <summary>
        /// Created on the first call to GetSingletonInstance and then shared.
        /// </summary>
        private static VanquishVWD_BusyState m_this = null;

        private VanquishVWD_BusyState()
        {
        }

        public delegate void SetBusyCallback();

        /// <summary>
        /// Raised with no arguments after every SetBusy, including each step of Reset; subscribers
        /// must query the state themselves.
        /// </summary>
        public event SetBusyCallback OnSetBusyCallback = null;

        // Enum must be synchronous to this table !!

        private readonly BusyEntry[] m_record_BusyEntry = {
                                                               new BusyEntry(BusyFlag.Unknown                           , "Unknown"                                     , false),
                                                               new BusyEntry(BusyFlag.UVLampOnInProgress				, Properties.Resources.notReadyCause_UVLampIgnition				, false),
                                                               new BusyEntry(BusyFlag.UVLampOffInProgress				, Properties.Resources.notReadyCause_UVLampShutdown				, false),
                                                               new BusyEntry(BusyFlag.VISLampOnInProgress				, Properties.Resources.notReadyCause_VISLampIgnition				, false),
                                                               new BusyEntry(BusyFlag.VISLampOffInProgress				, Properties.Resources.notReadyCause_VISLampShutdown		    , false),
                                                               new BusyEntry(BusyFlag.ScanInProgress					, Properties.Resources.notReadyCause_Scan					, false),
                                                               new BusyEntry(BusyFlag.AutozeroInProgress				, Properties.Resources.notReadyCause_Autozero				, false),
                                                               new BusyEntry(BusyFlag.CalibrateInProgress				, Properties.Resources.InProgressCalibrate			        , false),
                                                               new BusyEntry(BusyFlag.FanLampHouseCalibrateInProgress	, Properties.Resources.notReadyCause_FanCalibration			, false),
                                                               new BusyEntry(BusyFlag.Grating_Calibrate_FullInProgress	, Properties.Resources.notReadyCause_GratingCalibrateFull			, false),
                                                               new BusyEntry(BusyFlag.Grating_CalibrateInProgress		, Properties.Resources.notReadyCause_WavelengthCalibration			, false),
                                                               new BusyEntry(BusyFlag.MeasureIntensityInProgress		, Properties.Resources.notReadyCause_MeasureIntensity		, false),
                                                               new BusyEntry(BusyFlag.PeakDetectInProgress				, Properties.Resources.notReadyCause_PeakDetect				, false),
                                                               new BusyEntry(BusyFlag.Shutter_CalibrateInProgress		, Properties.Resources.notReadyCause_FilterCalibration		, false),
                                                               new BusyEntry(BusyFlag.ShutterMotorPositionInProgress	, Properties.Resources.notReadyCause_ShutterMotorPositionInProgress		, false),
                                                               new BusyEntry(BusyFlag.StopInProgress					, Properties.Resources.notReadyCause_Stop					, false),
                                                               new BusyEntry(BusyFlag.ValidateInProgress				, Properties.Resources.notReadyCause_WavelengthVerification	, false),
                                                               new BusyEntry(BusyFlag.DarkCurrentInProgress				, Properties.Resources.notReadyCause_DarkCurrentDetermination , false),
                                                               new BusyEntry(BusyFlag.GratingInProgress					, Properties.Resources.notReadyCause_Grating					, false),
                                                               new BusyEntry(BusyFlag.WavelengthSwitchInProgress		, Properties.Resources.notReadyCause_WavelengthSwitch		, false),
                                                               new BusyEntry(BusyFlag.DiagnosticsInProgress				, Properties.Resources.notReadyCause_DiagnosticsInProgress	, false),
                                                               new BusyEntry(BusyFlag.Last                              , "Last"                                        , false),
                                                           };

        public static VanquishVWD_BusyState GetSingletonInstance()
        {
            if (m_this == null)
            {
                m_this = new VanquishVWD_BusyState();
            }
            return m_this;
        }

        /// <summary>
        /// Calls SetBusy once for each of the 22 entries, so listeners get 22 notifications. The
        /// Last entry maps to slot 0, so the flag stored in Last's own slot is never written here
        /// or anywhere in SetBusy.
        /// </summary>
        internal void Reset()
        {
            foreach (BusyEntry item in m_record_BusyEntry) { SetBusy(item.m_id, false); }
        }

        /// <summary>
        /// The default busy=true means SetBusy(id) marks the id busy; pass false to clear it. For
        /// example, SetBusy(BusyFlag.Last) sets Unknown's flag, not Last's.
        /// </summary>
        public void SetBusy(BusyFlag eDim, bool busy = true)
        {
            if (eDim < BusyFlag.Last)
            {
                // Writing through the array index changes the stored struct; a write to a local
                // copy would be lost.
                m_record_BusyEntry[(int)eDim].m_flag = busy;
            }
            else
            {
                // Add the new overall flag
                m_record_BusyEntry[0].m_flag = busy;
            }
            // Fires even when the flag already held the given value.
            if (OnSetBusyCallback != null) { OnSetBusyCallback(); }
        }


        public bool IsBusy(BusyFlag eDim)
        {
            // Uses the same mapping as SetBusy, so reads match writes: an id at or above Last
            // reports the Unknown flag.
            if (eDim < BusyFlag.Last)
            {
                return m_record_BusyEntry[(int)eDim].m_flag;
            }
            else
            {
                // Add the new overall flag
                return m_record_BusyEntry[0].m_flag;
            }
        }

        public string GetBusyInfo(BusyFlag eDim)
        {
            if (eDim < BusyFlag.Last)
            {
                // For ids at or above Last this returns "Unknown", not "Last".
                return m_record_BusyEntry[(int)eDim].m_notReadyInfo;
            }
            else
            {
                // Add the new overall flag
                return m_record_BusyEntry[0].m_notReadyInfo;
            }
        }

        /// <summary>
        /// Check if any flag is set to 'busy' in registry.
        /// </summary>
        /// <returns> true if any flag is still 'busy'. </returns>
        public bool IsAnyBusy()
        {
            // Includes the Unknown entry, so a flag set through an out-of-range id counts as busy.
            foreach (BusyEntry selector in m_record_BusyEntry)
            {
                if (selector.m_flag == true)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Check if any flag except specified id list are set to 'busy' in registry.
        /// </summary>
        /// <returns> true if any flag (except specified id list) is still 'busy'. </returns>
        public bool IsAnyBusyExcept(List<BusyFlag> exceptionalBusyFlags)
        {
            // An empty list behaves like IsAnyBusy. Listing BusyFlag.Unknown also hides flags set
            // through ids at or above Last, since they share that entry. A null list throws on
            // Contains.
            foreach (BusyEntry selector in m_record_BusyEntry)
            {
                if (exceptionalBusyFlags.Contains(selector.m_id))
                {
                    continue;
                }
                if (selector.m_flag == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
