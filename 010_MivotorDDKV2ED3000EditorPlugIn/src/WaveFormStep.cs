/*
 * WaveformStep is a data-contract value that holds one point of a waveform: its time, voltage,
 * gain, ramp step and integrate setting. Equals compares all five values, while GetHashCode uses
 * only time and voltage, so steps that are equal always hash alike. A static comparer orders steps
 * by ascending time, and it can be passed wherever a Comparison of WaveformStep is expected.
 */
#region Namespaces

using System.Runtime.Serialization;

#endregion

namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
    /// <summary>
    /// Class that holds values for commands inside ED Waveform
    /// </summary>
    [DataContract(
        Name = "Mivotor.DDK.V2.ED3000.EditorPlugIn",
        Namespace = "http://www.mivotor.com/namespaces/torrerix"
    )]
    public class WaveformStep
    {
        #region Constructors

        /// <summary>
        /// Leaves every field at its type's default value; the properties fill it in afterwards.
        /// </summary>
        public WaveformStep()
        {
        }

        /// <summary>
        /// Stores the five values exactly as given, with no range or null checks.
        /// </summary>
        public WaveformStep(double time, double voltage, Gain gain, RampStep rampStep, Integrate integrate)
        {
            m_Time = time;
            m_Voltage = voltage;
            m_Gain = gain;
            m_RampStep = rampStep;
            m_Integrate = integrate;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each DataMember property is serialized under its own property name, within the contract
        /// name and namespace set on the class.
        /// </summary>
        [DataMember]
        public double Time
        {
            get
            {
                return m_Time;
            }
            set
            {
                m_Time = value;
            }
        }

        [DataMember]
        public double Voltage
        {
            get
            {
                return m_Voltage;
            }
            set
            {
                m_Voltage = value;
            }
        }

        [DataMember]
        public Gain Gain
        {
            get
            {
                return m_Gain;
            }
            set
            {
                m_Gain = value;
            }
        }

        [DataMember]
        public RampStep RampStep
        {
            get
            {
                return m_RampStep;
            }
            set
            {
                m_RampStep = value;
            }
        }

        [DataMember]
        public Integrate Integrate
        {
            get
            {
                return m_Integrate;
            }
            set
            {
                m_Integrate = value;
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns false for null or for any object that is not a WaveformStep; otherwise all five
        /// values must match under ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            WaveformStep waveStep = obj as WaveformStep;
            if (waveStep == null)
            {
                return false;
            }
            else
            {
                return Time == waveStep.Time &&
                       Voltage == waveStep.Voltage &&
                       Gain == waveStep.Gain &&
                       RampStep == waveStep.RampStep &&
                       Integrate == waveStep.Integrate;
            }
        }
        #endregion
        
        /// <summary>
        /// Get the hash code
        /// </summary>
        /// <returns>The hash code</returns>
        public override int GetHashCode()
        {
            // The conditional maps negative zero to 0.0, because -0.0 == 0 is true, so a time of
            // -0.0 and one of 0.0 give the same hash. The time and voltage hashes are then
            // combined with XOR.
            return (m_Time == 0 ? 0.0 : m_Time).GetHashCode() ^ (m_Voltage == 0 ? 0.0 : m_Voltage).GetHashCode();
        }

        /// <summary>
        /// Sorts by Time only, so two steps with the same time compare as 0. For example, times 1.5
        /// and 0.5 give 1. A null argument throws a NullReferenceException.
        /// </summary>
        public static int CompareWaveformStepTime(WaveformStep firstValue, WaveformStep secondValue)
        {
            return CompareNumericalStringValues(firstValue.Time,secondValue.Time);
        }

        /// <summary>
        /// Function for comparing two numerical values.
        /// </summary>
        /// <param name="firstValue">First value.</param>
        /// <param name="secondValue">Second value.</param>
        /// <returns>
        /// returns 1 if first param is greater than second param value
        /// returns -1 if first param is less than second param value
        /// returns 0 if first param is equal to second param value 
        /// </returns>
        public static int CompareNumericalStringValues(double firstValue, double secondValue)
        {
            // If either value is NaN, both tests are false and the method returns 0.
            if (firstValue > secondValue)
            {
                return 1;
            }
            if (firstValue < secondValue)
            {
                return -1;
            }
            return 0;
        }

        #region Private Data Members

        private double m_Time;
        private double m_Voltage;
        private Gain m_Gain;
        private Integrate m_Integrate;
        private RampStep m_RampStep;
        #endregion
    }
}
