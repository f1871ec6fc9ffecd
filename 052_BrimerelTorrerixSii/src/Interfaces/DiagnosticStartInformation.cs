using System.Text;

namespace Brimerel.Torrerix.Sii.Interfaces
{
    /// <summary>
    /// Contains the information available when a diagnostic test starts
    /// </summary>
    public class DiagnosticStartInformation
    {
        /// <summary>
        /// The command that started the diagnostic test
        /// </summary>
        public string Command { get; internal set; }

        /// <summary>
        /// The name of the diagnostic test in the user's language
        /// </summary>
        public string LocalizedName { get; internal set; }

        /// <summary>
        /// This is a string defining the start of a diagnostic test which can be internationalized.
        /// </summary>
        public string StartMessageId { get; internal set; }

        /// <summary>
        /// Debugging purpose
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("DiagnosticStartInformation: Command=");
            sb.Append(Command);
            sb.Append(" LocalizedName=");
            sb.Append(LocalizedName);
            sb.Append(" StartMessageId=");
            sb.Append(StartMessageId);
            return sb.ToString();
        }
    }
}
