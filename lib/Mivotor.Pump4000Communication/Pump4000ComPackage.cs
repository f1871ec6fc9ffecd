using System;
using System.Globalization;

namespace Mivotor.Pump4000Communication
{
    /// <summary>
    /// One request to the pump with its answer, or one message the pump sent by itself.
    /// Requests are text lines: "Name=value" sets or starts something, a plain "Name" asks for
    /// a value. Answers repeat the name: "Name=value" when done, "Name=#" while the pump is still
    /// working on it (a final answer follows), "Name=!,code,…" when the pump refused it. Messages
    /// the pump sends by itself start with '~' ("~Name=value"); data packages come as characters.
    /// </summary>
    public class Pump4000ComPackage
    {
        private readonly string m_sendString;
        private string m_value;

        public Pump4000ComPackage(string sendString)
            : this(sendString, (Pump4000CommCallback)null)
        {
        }

        public Pump4000ComPackage(string sendString, Pump4000CommCallback callback)
        {
            m_sendString = sendString ?? string.Empty;
            int eq = m_sendString.IndexOf('=');
            ID = eq >= 0 ? m_sendString.Substring(0, eq) : m_sendString;
            m_value = eq >= 0 ? m_sendString.Substring(eq + 1) : null;
            Callback = callback;
            Result = ECommunicationResults.NotSent;
        }

        public Pump4000ComPackage(string id, int value)
            : this(id, value, null)
        {
        }

        public Pump4000ComPackage(string id, int value, Pump4000CommCallback callback)
            : this(id + "=" + value.ToString(CultureInfo.InvariantCulture), callback)
        {
            m_value = value.ToString(CultureInfo.InvariantCulture);
        }

        public Pump4000ComPackage(string id, string value)
            : this(id, value, null)
        {
        }

        public Pump4000ComPackage(string mCommand, string mParams, Pump4000CommCallback mCallback)
            : this(mCommand + "=" + mParams, mCallback)
        {
        }

        private Pump4000ComPackage()
        {
            m_sendString = string.Empty;
            ID = string.Empty;
        }

        /// <summary>A message the pump sent by itself ("~Name=value").</summary>
        public static Pump4000ComPackage FromUnsolicited(string line)
        {
            Pump4000ComPackage package = new Pump4000ComPackage();
            package.IsUnsolicited = true;
            package.Response = line;
            string body = line.StartsWith("~") ? line.Substring(1) : line;
            int eq = body.IndexOf('=');
            package.ID = eq >= 0 ? body.Substring(0, eq) : body;
            package.m_value = eq >= 0 ? body.Substring(eq + 1) : null;
            package.Result = ECommunicationResults.Ok;
            return package;
        }

        /// <summary>A data package the pump sent while channels acquire.</summary>
        public static Pump4000ComPackage FromData(char[] data)
        {
            Pump4000ComPackage package = new Pump4000ComPackage();
            package.IsUnsolicited = true;
            package.IsBinary = true;
            package.DataPackage = data;
            package.Result = ECommunicationResults.Ok;
            return package;
        }

        public string SendString { get { return m_sendString; } }
        /// <summary>The name of the parameter or command (the send string up to '=').</summary>
        public string ID { get; private set; }
        /// <summary>The value sent; after a done answer, the value the pump answered.</summary>
        public string Value { get { return m_value; } }
        public string Response { get; private set; }
        public ECommunicationResults Result { get; private set; }
        public bool IsUnsolicited { get; private set; }
        public bool IsBinary { get; private set; }
        public bool HasResponse { get { return Response != null; } }
        public char[] DataPackage { get; private set; }
        public Pump4000CommCallback Callback { get; private set; }
        /// <summary>When the request was written to the pump.</summary>
        public DateTime SentAt { get; set; }

        /// <summary>
        /// True when the message reports the value of the named parameter ("~Name=…" or
        /// "Name=…"); a longer name with the same start does not count.
        /// </summary>
        public bool IsStatusFromProperty(string name)
        {
            if (Response == null || string.IsNullOrEmpty(name))
            {
                return false;
            }
            string body = Response.StartsWith("~") ? Response.Substring(1) : Response;
            body = body.TrimEnd('\r', '\n');
            return body == name || body.StartsWith(name + "=", StringComparison.Ordinal);
        }

        /// <summary>Takes the pump's answer to this request.</summary>
        public void SetResponse(string line)
        {
            Response = line;
            int eq = line.IndexOf('=');
            string value = eq >= 0 ? line.Substring(eq + 1).TrimEnd('\r', '\n') : string.Empty;
            if (value.StartsWith("!"))
            {
                Result = ECommunicationResults.Error;
            }
            else if (value == "#")
            {
                Result = ECommunicationResults.Pending;
            }
            else
            {
                Result = ECommunicationResults.Ok;
                if (value.Length > 0)
                {
                    m_value = value;
                }
            }
        }

        /// <summary>The request got no answer (timeout, link lost, flushed at disconnect).</summary>
        public void SetFailed(ECommunicationResults result)
        {
            Result = result;
        }

        public override string ToString()
        {
            return IsBinary ? "<data " + DataPackage.Length + ">" : (Response ?? SendString) + " [" + Result + "]";
        }
    }
}
