using System;
using System.Collections.Generic;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Mutable struct. Writing through an array index changes the stored entry, while a foreach
    /// variable is only a copy.
    /// </summary>
    internal struct DelayTerminationEntry
    {
        public DelayTerminationEntry(DelayTerminationId id, bool enabled = false, int delayInMs = 0) 
        { 
            m_Id = id;
            m_Enabled = enabled;
            m_DelayInMs = delayInMs;
        }
        public bool m_Enabled;
        public DelayTerminationId m_Id;
        public int m_DelayInMs;
    }

    /// <summary>
    /// Singleton table indexed by (int)DelayTerminationId. All entries start disabled, with 900 ms
    /// for Scan and AcqOn and 0 for the rest.
    /// </summary>
    internal class DelayTerminationState
    {
        private static DelayTerminationState m_this = null;

        private DelayTerminationState()
        { }

        public delegate void SetDelayTerminationCallback();

        public event SetDelayTerminationCallback OnSetDelayTerminationCallback = null;

        // Please refer to enum class DelayTerminationId to update these table
        private readonly DelayTerminationEntry[] m_record_DelayTerminationEntry = {    //Enabled, Delay in ms                                            
                                                                                     new DelayTerminationEntry(DelayTerminationId.Unknown, false, 00), 
                                                                                     new DelayTerminationEntry(DelayTerminationId.Scan, false, 900), 
                                                                                     new DelayTerminationEntry(DelayTerminationId.AcqOn, false, 900),
                                                                                     new DelayTerminationEntry(DelayTerminationId.Calibration, false, 00),
                                                                                     new DelayTerminationEntry(DelayTerminationId.Validation, false, 00), 
                                                                                     new DelayTerminationEntry(DelayTerminationId.Last, false, 00), 
                                                                                 };

        public static DelayTerminationState GetSingletonInstance()
        {
            if (m_this == null)
            {
                m_this = new DelayTerminationState();
            }
            return m_this;
        }

        /// <summary>
        ///  Disables all delay termination flags in registry.
        /// </summary>
        internal void Reset()
        {        
            // The Last entry maps to slot 0, so slot 0 is cleared twice. Stored delays are kept.
            // With six entries, the callback fires seven times: once per entry, then once more.
            foreach (DelayTerminationEntry item in m_record_DelayTerminationEntry) 
            { 
                SetDelayTermination(item.m_Id, false); 
            }
            if (OnSetDelayTerminationCallback != null) 
            { 
                OnSetDelayTerminationCallback();
            }
        }

        /// <summary>
        /// This method allow to enable/disable with a specified delay condition
        /// </summary>
        /// <param name="eDim">Enum ID</param>
        /// <param name="enableDelay">true if delay is enabled and false if delay is disable</param>
        /// <param name="delayTerminationInMs">delay termination value to set</param>
        public void SetDelayTermination(DelayTerminationId eDim, bool enableDelay, int delayTerminationInMs)
        {
            // Ids at or above Last share slot 0 with Unknown, which serves as the overall flag.
            if (eDim < DelayTerminationId.Last)
            {
                m_record_DelayTerminationEntry[(int)eDim].m_Enabled = enableDelay;
                m_record_DelayTerminationEntry[(int)eDim].m_DelayInMs = delayTerminationInMs;
            }
            else
            {
                // Add the new overall flag
                m_record_DelayTerminationEntry[0].m_Enabled = enableDelay;
                m_record_DelayTerminationEntry[0].m_DelayInMs = delayTerminationInMs;
            }
            if (OnSetDelayTerminationCallback != null) 
            { 
                OnSetDelayTerminationCallback(); 
            }
        }

        /// <summary>
        /// This method allow to enable/disable with the defualt delay condition
        /// </summary>
        /// <param name="eDim">Enum ID</param>
        /// <param name="enableDelay">true if delay is enabled and false if delay is disable</param>
        public void SetDelayTermination(DelayTerminationId eDim, bool enableDelay)
        {
            // The stored delay is left unchanged, so enabling Scan this way uses 900 ms unless
            // another delay was set earlier.
            if (eDim < DelayTerminationId.Last)
            {
                m_record_DelayTerminationEntry[(int)eDim].m_Enabled = enableDelay;
            }
            else
            {
                // Add the new overall flag
                m_record_DelayTerminationEntry[0].m_Enabled = enableDelay;
            }
            if (OnSetDelayTerminationCallback != null) 
            { 
                OnSetDelayTerminationCallback();
            }
        }

        /// <summary>
        /// This method allow to get the maximum enabled delay termination from the enabled set flag
        /// </summary>
        /// <returns>the max delay termination</returns>
        public int GetMaxEnabledDelayTerminationInMs()
        {
            // This returns 0 when nothing is enabled. Example: Scan enabled at 900 ms and AcqOn
            // disabled gives 900.
            int maxDelay = 0;
            foreach (DelayTerminationEntry array_item in m_record_DelayTerminationEntry)
            {
                if (array_item.m_Enabled && maxDelay < array_item.m_DelayInMs)
                {
                    maxDelay = array_item.m_DelayInMs;
                }
            }
            return maxDelay;
        }

        /// <summary>
        /// This method get the enabled flag from provided enum ID
        /// </summary>
        /// <param name="eDim">Enum ID</param>
        /// <returns>the enabled flag</returns>
        public bool IsDelayTerminationSet(DelayTerminationId eDim)
        {
            if (eDim < DelayTerminationId.Last)
            {
                return m_record_DelayTerminationEntry[(int)eDim].m_Enabled;
            }
            else
            {
                return m_record_DelayTerminationEntry[0].m_Enabled;
            }
        }

        /// <summary>
        /// Delay termination value in milliseconds.
        /// </summary>
        /// <param name="eDim"> Specify the step reference ID. </param>
        /// <returns> the delay termination value in milliseconds to be returned. </returns>
        public int GetDelayTerminationInSeconds(DelayTerminationId eDim)
        {
            // The value is returned in milliseconds, exactly as stored. No conversion to seconds
            // takes place.
            if (eDim < DelayTerminationId.Last)
            {
                return m_record_DelayTerminationEntry[(int)eDim].m_DelayInMs;
            }
            else
            {
                return m_record_DelayTerminationEntry[0].m_DelayInMs;
            }
        }

        /// <summary>
        /// Check if any flag is set to 'delay termination' in registry.
        /// </summary>
        /// <returns> true if any flag is still in 'delay termination'. </returns>
        public bool IsAnyDelayTerminationSet()
        {
            // The Last entry can never become enabled, because ids at or above Last are written to
            // slot 0.
            foreach (DelayTerminationEntry selector in m_record_DelayTerminationEntry)
            {
                if (selector.m_Enabled == true)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Check if any flag except specified id list are set to 'delay termination' in registry.
        /// </summary>
        /// <returns> true if any flag (except specified id list) is still in 'delay termination'. </returns>
        public bool IsAnyDelayTerminationSetExcept(List<DelayTerminationId> exceptionalIds)
        {
            // Excluding Unknown also hides the overall flag held in slot 0.
            foreach (DelayTerminationEntry selector in m_record_DelayTerminationEntry)
            {
                if (exceptionalIds.Contains(selector.m_Id))
                {
                    continue;
                }
                if (selector.m_Enabled == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
