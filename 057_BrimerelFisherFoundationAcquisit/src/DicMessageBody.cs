using System;
using System.Xml.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    //==============================================================================
    // DIC messages are sent to the specified message queue (using XMLMessageFormatter).
    //
    // The general DIC message is described in following sample xml format, and
    // the DicRoot/DicHeader/DicBody are the corresponding classes in CSharp.
    //
    //<TMO_DEV_COMM_MSG>
    //  <MSG_HEADER>
    //    <FROM>DIC.sender.q</FROM>
    //    <TO>DIC.receiver.q</TO>
    //    <TOPIC VER="1.0">DIC_topic</TOPIC>
    //  </MSG_HEADER>
    //  <MSG_BODY>
    //    <ID>message-id-in-guid-string</ID>
    //    <TYPE>response</TYPE>
    //    <STATUS>SUCCESS</STATUS>
    //    <TIMEOUT/>
    //    <REASON/>
    //  </MSG_BODY>
    //</TMO_DEV_COMM_MSG>
    //
    //==============================================================================
    // DIC can send request or reply.
    // The Body of request and reply messages is defined with following classes.

    [XmlRoot("TMO_DEV_COMM_MSG")]
    public class DicRoot
    {
        public DicRoot() : this(string.Empty, string.Empty, string.Empty, string.Empty)
        { 
        }

        public DicRoot(string senderQueueName, string receiverQueueName, string id, string topic)
        {
            Header = new DicHeader(senderQueueName, receiverQueueName, topic);
            Body = new DicBody(id);
        }

        public static DicRoot CreateRegistrationXml(string queueName, bool isRegistering)
        {
            var message = new DicRoot(queueName, DicClient.DispatchQueueName, Guid.Empty.ToString(), "REGISTER")
                              {
                                  Body = { Type = isRegistering ? "REGISTER" : "UNREGISTER" }
                              };

            return message;
        }

        [XmlElement("MSG_HEADER")]
        public DicHeader Header { get; set; }

        [XmlElement("MSG_BODY")]
        public DicBody Body { get; set; }
    }

    public class DicHeader
    {
        public DicHeader() : this(string.Empty, string.Empty, string.Empty)
        {
        }

        public DicHeader(string from, string to, string topic)
        {
            From = from;
            To = to;
            Topic = new DicTopic(topic);
        }

        [XmlElement("FROM")]
        public string From { get; set; }

        [XmlElement("TO")]
        public string To { get; set; }

        [XmlElement("TOPIC")]
        public DicTopic Topic { get; set; }
    }

    public class DicTopic
    {
        public DicTopic() : this(string.Empty)
        { 
        }

        public DicTopic(string topic)
        {
            Version = "1.0";
            Text = topic;
        }

        [XmlAttribute("VER")]
        public string Version { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

    public class DicBody
    {
        public DicBody() : this(string.Empty)
        {
        }

        public DicBody(string id)
        {
            ID = id;
            Type = string.Empty;
            Status = string.Empty;
            Timeout = string.Empty;
            Reason = string.Empty;
        }

        [XmlElement("ID")]
        public string ID { get; set; }

        [XmlElement("TYPE")]
        public string Type { get; set; }

        [XmlElement("STATUS")]
        public string Status { get; set; }

        [XmlElement("TIMEOUT")]
        public string Timeout { get; set; }

        [XmlElement("REASON")]
        public string Reason { get; set; }
    }
}
