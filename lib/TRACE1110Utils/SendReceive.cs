using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TRACE1110Utils
{
    /// <summary>
    /// One question of the configuration dialog to the driver and the driver's answer: the
    /// configuration, the demo files beside the driver, the serial ports, and whether it worked.
    /// </summary>
    [Serializable]
    public class SendReceiveRequest
    {
        public SendReceiveRequest()
        {
            DemoFileNames = new List<string>();
            ComPorts = new List<string>();
        }

        public SendReceiveRequestType RequestType { get; set; }
        public TRACE1110Config Config { get; set; }
        public bool Success { get; set; }
        public List<string> DemoFileNames { get; set; }
        public List<string> ComPorts { get; set; }

        /// <summary>The id of the error (the name of its text in ErrorMessages.resx); empty when none.</summary>
        public string ErrorId { get; set; }

        static readonly ResourceManager s_ErrorMessages = new ResourceManager("TRACE1110Utils.ErrorMessages", typeof(SendReceiveRequest).Assembly);

        /// <summary>The error as the dialog shows it: the text for ErrorId (ErrorMessages.resx), else the id itself.</summary>
        [XmlIgnore]
        public string ErrorMessage
        {
            get { return (ErrorId == null ? null : s_ErrorMessages.GetString(ErrorId)) ?? ErrorId; }
            set { ErrorId = value; }
        }
    }

    /// <summary>Turns requests into the XML text that travels between dialog and driver, and back.</summary>
    public class SendReceiveHelper
    {
        static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(SendReceiveRequest), ConfigHelper.KnownTypes);

        public string Serialize(SendReceiveRequest request)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = false, OmitXmlDeclaration = true }))
            {
                s_Serializer.Serialize(writer, request);
            }
            return text.ToString();
        }

        /// <summary>The request in the text; null for an empty text.</summary>
        public SendReceiveRequest Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            using (var reader = new StringReader(text))
            {
                return (SendReceiveRequest)s_Serializer.Deserialize(reader);
            }
        }
    }
}
