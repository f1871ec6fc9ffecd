using System.Collections.Generic;
using System.Runtime.Serialization;
using Mivotor.DDK.V2.Helpers;

namespace Mivotor.DDK.V2.ED3000.EditorPlugIn
{
    /// <summary>
    /// Represents the waveform of Torrerix instrument method.
    /// </summary>
    [DataContract(Name = "Mivotor.DDK.V2.ED3000.EditorPlugIn", Namespace = "http://www.vendor.example/namespaces/torrerix")]
    [KnownType(typeof(WaveformStep))]
    public class EDWaveform
    {
        /// <summary>
        /// Description of the current waveform.
        /// </summary>
        private string m_Description;

        /// <summary>
        /// Waveform coordinates, which are the points on the signal curve. Each element of the collection holds 4 attributes:
        /// time, potential, integration and gain. The time is calculated relative from the previous value. 
        /// </summary>
        [DataMember]
        private List<WaveformStep> m_Coordinates = new List<WaveformStep>();

        /// <summary>
        /// The electrode represented by this waveform.  This is unused within this plug-in, but used by 
        /// Torrerix to display the Electrochemical Detector parameters based on the instrument method that is running.
        /// </summary>
        private ElectrodeType m_Electrode;

        /// <summary>
        /// File name of the current waveform.
        /// </summary>
        private string m_FileName;

        /// <summary>
        /// Retention time of the waveform.
        /// </summary>
        private string m_RetentionTime;

        /// <summary>
        /// Indicates whether the current waveform was modified.
        /// </summary>
        private bool m_Modified;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public EDWaveform()
        {
        }

        /// <summary>
        /// Creates a waveform with the given file name.
        /// </summary>
        /// <param name="fileName">Name of the wave file.</param>
        public EDWaveform(string fileName)
        {
            // Only the file name is set; description and retention time stay null and the
            // electrode keeps its enum default.
            m_FileName = fileName;
        }

        /// <summary>
        /// Property to get and set the retention time of the waveform.
        /// </summary>
        [DataMember]
        public string RetentionTime
        {
            // Kept as text and may be null; sorting goes through CompareRetention.
            get { return m_RetentionTime; }
            set { m_RetentionTime = value; }
        }

        /// <summary>
        /// Property to get and set the file name of the waveform.
        /// </summary>
        [DataMember]
        public string FileName
        {
            // Data member names default to the property names, so renaming a property breaks
            // reading previously serialized waveforms.
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        /// <summary>
        /// Property to get and set the electrode that the waveform will run on.
        /// </summary>
        [DataMember]
        public ElectrodeType Electrode
        {
            get { return m_Electrode; }
            set { m_Electrode = value; }
        }


        /// <summary>
        /// Property to get and set waveform description.
        /// </summary>
        [DataMember]
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>
        /// Property to get the waveform coordinates holding 4 attributes: 
        /// time, potential, integral and gain.
        /// </summary>
        public List<WaveformStep> Coordinates
        {
            // With no setter, serialization uses the m_Coordinates field. Callers get the live
            // list, so editing it changes this waveform directly without setting Modified.
            get { return m_Coordinates; }
        }

        /// <summary>
        /// Indicates whether the waveform was modified.
        /// </summary>
        public bool Modified
        {
            // Not a data member, so the flag is never saved; a deserialized waveform reads false
            // until set.
            get { return m_Modified; }
            set { m_Modified = value; }
        }

        #region public Functions

        /// <summary>
        /// Compares the retention time values of the two waveforms.  Handles when one or
        /// the other value is null.
        /// </summary>
        /// <param name="firstValue"></param>
        /// <param name="secondValue"></param>
        /// <returns>A number that less than zero if <b>firstValue</b> is less
        /// than <b>secondValue</b>(<b>firstValue</b> will sort before <b>secondValue</b> in the grid), 
        /// zero if the two values
        /// are equal, or a number greater than zero if <b>firstValue</b> is greater
        /// than <b>secondValue</b> (<b>firstValue</b> will sort after <b>secondValue</b> in the grid).
        /// </returns>
        public static int CompareRetention( EDWaveform firstValue, EDWaveform secondValue )
        {
            // Both waveforms must be non-null; only their retention times may be null. The
            // signature fits Comparison<EDWaveform>, so it can be passed to List.Sort.
            return DDKHelper.CompareNumericalStringValues(firstValue.RetentionTime, secondValue.RetentionTime);
        }
        #endregion
    }
}
