using System.Text;


namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Contains start information and additional results for a finished diagnostic test
    /// </summary>
    public class DiagnosticEndInformation
    {
        /// <summary>
        /// Contains information for a finished diagnostic test.
        /// Can also contain informations that will only be available after a diagnostic test has successfully finished.
        /// </summary>
        public DiagnosticStartInformation StartInfo { get; internal set; }

        /// <summary>
        /// Display id
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// Hardware location of module (i.e. right, left, slot1, slot2, ...)
        /// </summary>
        public string Location { get; internal set; }

        /// <summary>
        /// The serial number of the module
        /// </summary>
        public string SerialNo { get; internal set; }

        /// <summary>
        /// The result of the diagnostic test will be OK if the test was successful otherwise FAILED .
        /// And if the diagnostic test could not even be started because resources were in use another error message is needed for this case.
        /// - OK - Success
        /// - FAILED - Failed
        /// - The below results are available only to clients with the MODBUS license feature
        /// - RESOURCE_USED - Resources in use
        /// - SKIPPED_NOT_SUPPORTED - Function not supported
        /// - SKIPPED_NOT_CONNECTED - Function not connected
        /// - SKIPPED_NOT_AVAILABLE - Function not available (i.e. because of another diagnostic test active, ...)
        /// - SKIPPED_GEN_INST_DAMAGED - Module is damaged
        /// </summary>
        public string Result { get; internal set; }

        /// <summary>
        /// This is a string defining the end of a diagnostic test which can be internationalized. Do not include a stop message, when the test could not be started because resources were in use!
        /// </summary>
        public string StopMessageId { get; internal set; }

        /// <summary>
        /// Debugging purpose
        /// </summary>
        public override string ToString()
        {
            // Null fields append nothing, so a finish raised without a start prints "StartInfo=
            // Id=..." rather than throwing.
            StringBuilder sb = new StringBuilder("DiagnosticEndInformation: StartInfo=");
            // StartInfo is null when the finish event was raised before any start event.
            sb.Append(StartInfo != null ? StartInfo.ToString() : string.Empty);
            sb.Append(" Id=");
            sb.Append(Id);
            sb.Append(" Location=");
            sb.Append(Location);
            sb.Append(" SerialNo=");
            sb.Append(SerialNo);
            sb.Append(" Result=");
            sb.Append(Result);
            sb.Append(" StopMessageId=");
            sb.Append(StopMessageId);
            return sb.ToString();
        }
    }
}
