using System;
using System.Globalization;

namespace Brimerel.Vanquish.Utils
{
    /// <summary>
    /// Called with a package once the module answered it.
    /// </summary>
    public delegate void VanquishCommandCallback(VanquishCommPackage cmd);

    /// <summary>
    /// One request to a Vanquish module with its answer, or one message the module sent by itself.
    /// Requests are text lines: "Name=v1,v2" sets or starts something, a plain "Name" (or "Name=*")
    /// asks for the value. A request may carry an index ("0012~Name=…") that the answer repeats.
    /// Answers: "Name=v1,v2" (the value), "Name=OK" (done), "Name=." (busy, a final answer
    /// follows), "Name=!source,level,code,text" (refused). Messages the module sends by itself
    /// start with '~' ("~Name=v1,v2"); data packages start with '@' and are kept as characters.
    /// </summary>
    public class VanquishCommPackage
    {
        private string m_response;

        public VanquishCommPackage()
        {
            SendString = string.Empty;
            ID = string.Empty;
            CommandIndexStr = string.Empty;
            // no answer yet
            Result = ECommunicationResults.ConnectionTimeout;
        }

        public VanquishCommPackage(string sendString)
            : this(sendString, (VanquishCommandCallback)null)
        {
        }

        public VanquishCommPackage(string sendString, VanquishCommandCallback callback)
            : this()
        {
            SendString = sendString ?? string.Empty;
            int eq = SendString.IndexOf('=');
            ID = eq >= 0 ? SendString.Substring(0, eq) : SendString;
            Value = eq >= 0 ? SendString.Substring(eq + 1) : null;
            Callback = callback;
            CommandIndexStr = (System.Threading.Interlocked.Increment(ref s_lastIndex) % 10000).ToString("D4", CultureInfo.InvariantCulture);
        }

        /// <summary>The index of the last request; each request gets the next one (0000-9999).</summary>
        private static int s_lastIndex;

        public VanquishCommPackage(string id, object value)
            : this(id, value, null)
        {
        }

        public VanquishCommPackage(string id, object value, VanquishCommandCallback callback)
            : this(id + "=" + Convert.ToString(value, CultureInfo.InvariantCulture), callback)
        {
        }

        public VanquishCommPackage(string id, int value, VanquishCommandCallback callback)
            : this(id, (object)value, callback)
        {
        }

        /// <summary>
        /// Sets one entry of a list parameter: index 1 and value 5 send "Name=,5" (the other
        /// entries stay as they are).
        /// </summary>
        public VanquishCommPackage(string id, int index, object value)
            : this(id + "=" + new string(',', Math.Max(0, index)) + Convert.ToString(value, CultureInfo.InvariantCulture), (VanquishCommandCallback)null)
        {
        }

        /// <summary>Copy of a request (text, index and callback), without its answer.</summary>
        public VanquishCommPackage(VanquishCommPackage other)
            : this(other.SendString, other.Callback)
        {
            CommandIndexStr = other.CommandIndexStr;
        }

        public string SendString { get; private set; }
        /// <summary>The name of the parameter or command (the text up to '=').</summary>
        public string ID { get; private set; }
        /// <summary>The value sent (the text after '='); null for a query.</summary>
        public string Value { get; private set; }
        /// <summary>The index the link put in front of the request ("0012"), empty when none.</summary>
        public string CommandIndexStr { get; set; }
        public VanquishCommandCallback Callback { get; set; }
        public ECommunicationResults Result { get; set; }
        /// <summary>When the request was written to the module.</summary>
        public DateTime SentAt { get; set; }

        /// <summary>
        /// The answer line. Setting it parses the result: "!" an error, "." busy, "OK" done,
        /// otherwise the value. The module repeats the request's index in front of its answer
        /// ("0012~Name=v"); that prefix is taken off, so the answer reads "Name=v".
        /// </summary>
        public string Response
        {
            get { return m_response; }
            set
            {
                m_response = value;
                if (value == null)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(CommandIndexStr) && value.StartsWith(CommandIndexStr + "~", StringComparison.Ordinal))
                {
                    m_response = value = value.Substring(CommandIndexStr.Length + 1);
                }
                string payload = PayloadOf(StripIndex(value));
                if (payload.StartsWith("!", StringComparison.Ordinal))
                {
                    Result = ECommunicationResults.Error;
                }
                else if (payload == ".")
                {
                    Result = ECommunicationResults.Busy;
                }
                else
                {
                    Result = ECommunicationResults.OK;
                }
            }
        }

        public bool HasResponse { get { return m_response != null; } }
        private bool? m_unsolicited;
        /// <summary>A message the module sent by itself, not the answer to a request of this package.</summary>
        public bool IsUnsolicited
        {
            get { return m_unsolicited ?? SendString.Length == 0; }
            set { m_unsolicited = value; }
        }

        private char[] m_dataPackage;
        /// <summary>A data package ("@…"); setting it marks the package unsolicited and binary.</summary>
        public char[] DataPackage
        {
            get { return m_dataPackage; }
            set
            {
                m_dataPackage = value;
                IsBinary = value != null;
                if (value != null)
                {
                    IsUnsolicited = true;
                    if (m_response == null)
                    {
                        m_response = string.Empty;
                    }
                    Result = ECommunicationResults.OK;
                }
            }
        }

        public bool IsBinary { get; private set; }

        /// <summary>
        /// True when the answer reports the named parameter ("~Name=…", "Name=…", "0012~Name=…");
        /// a longer name with the same start does not count. A "&lt;T&gt;" in front of the name (a
        /// parameter with time values) is not part of it.
        /// </summary>
        public bool IsStatusFromProperty(string name)
        {
            if (m_response == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            // "<T>Name" is a parameter whose values are times; the module names it "Name"
            if (name.StartsWith("<T>", StringComparison.Ordinal))
            {
                name = name.Substring(3);
            }
            string body = StripIndex(m_response).TrimStart('~').TrimEnd('\r', '\n');
            return body == name || body.StartsWith(name + "=", StringComparison.Ordinal);
        }

        /// <summary>True when the answer for the named parameter is an error ("Name=!…").</summary>
        public bool IsErrorFromProperty(string name)
        {
            return IsStatusFromProperty(name) && PayloadOf(StripIndex(m_response)).StartsWith("!", StringComparison.Ordinal);
        }

        private static string StripIndex(string line)
        {
            int tilde = line.IndexOf('~');
            int eq = line.IndexOf('=');
            // "0012~Name=…": digits before the '~' are the request index
            if (tilde > 0 && (eq < 0 || tilde < eq))
            {
                bool digits = true;
                for (int i = 0; i < tilde; i++)
                {
                    digits &= char.IsDigit(line[i]);
                }
                if (digits)
                {
                    return line.Substring(tilde + 1);
                }
            }
            return line;
        }

        private static string PayloadOf(string body)
        {
            int eq = body.IndexOf('=');
            return eq < 0 ? string.Empty : body.Substring(eq + 1).TrimEnd('\r', '\n');
        }

        public override string ToString()
        {
            return IsBinary ? "<data " + m_dataPackage.Length + ">" : (m_response ?? SendString) + " [" + Result + "]";
        }
    }
}
