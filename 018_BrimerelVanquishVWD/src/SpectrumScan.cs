/*
 * Holds a scan as five parallel ArrayLists with one entry per point. Add appends a wavelength
 * together with its measurement sum, reference sum, absorption sum and sample count, so one index
 * addresses the same point in every list. Count and the index readers rely on that alignment, and
 * Clear empties all five lists together.
 */
using System;
using System.Collections;

namespace Brimerel.Vanquish.VWD
{
	/// <summary>
	/// Summary description for VwdSpectrumScan.
	/// </summary>
    internal class SpectrumScan
    {
        /// <summary>
        /// Count reads this list, which stays the same length as the other four because Add and
        /// Clear are the only members that change them.
        /// </summary>
        readonly private ArrayList m_Wavelength;
        readonly private ArrayList m_MeasmDataSum;
        readonly private ArrayList m_RefDataSum;
        readonly private ArrayList m_AbsorptionDataSum;
        readonly private ArrayList m_NumberOfSamples;

		public SpectrumScan()
		{
            m_Wavelength = new ArrayList();
            m_MeasmDataSum = new ArrayList();
            m_RefDataSum = new ArrayList();
            m_AbsorptionDataSum = new ArrayList();
            m_NumberOfSamples = new ArrayList();
		}

        public void Clear() 
        {
            m_Wavelength.Clear();
            m_MeasmDataSum.Clear();
            m_RefDataSum.Clear();
            m_AbsorptionDataSum.Clear();
            m_NumberOfSamples.Clear();
        }

        public void Add(double wvl, uint measmDataSum, uint refDataSum,  int absorbtionDataSum, uint nofSamples)
        {
            m_Wavelength.Add(wvl);
            m_MeasmDataSum.Add(measmDataSum);
            m_RefDataSum.Add(refDataSum);
            m_AbsorptionDataSum.Add(absorbtionDataSum);
            m_NumberOfSamples.Add(nofSamples);
        }

        public int Count 
        {
            get { return m_Wavelength.Count; }
        }

        public void CopyLambdasTo(Array array)
        {
            // Copies starting at index 0 of the target, so the target must hold at least Count
            // elements of a type that can take a double, or ArrayList.CopyTo throws.
            m_Wavelength.CopyTo(array);
        }

        public double Lambda(int index) 
        {
            // Unboxing needs the exact stored type, so each reader casts to the type Add stored;
            // an index at or beyond Count throws ArgumentOutOfRangeException.
            return ((double)m_Wavelength[index]);
        }
        public uint MeasmDataSum(int index) 
        {
            return ((uint)m_MeasmDataSum[index]);
        }
        public uint RefDataSum(int index) 
        {
            return ((uint)m_RefDataSum[index]);
        }
        public int AbsorbtionDataSum(int index) 
        {
            return ((int)m_AbsorptionDataSum[index]);
        }
        public uint NofSamples(int index) 
        {
            return ((uint)m_NumberOfSamples[index]);
        }
    }
}
