// Stand-in for the Torrerix DDK (V1): the channel's store of 64-bit data points with their own
// times (the Vanquish VWD's channels).
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Channel
    {
        public void UpdateDataEx(DataPointInt64[] data)
        {
            lock (m_dataLock)
            {
                if (AcquisitionStateProperty.Value != (int)AcqState.On)
                {
                    return;
                }
                foreach (DataPointInt64 point in data)
                {
                    m_times.Add(point.TimeNanoseconds / 1.0e9);
                    m_data.Add(point.Data);
                }
            }
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Mivotor.Torrerix.DDK.DiagnosticsV2;

    /// <summary>A spectrum saved by a driver.</summary>
    public class SavedSpectrum
    {
        public string Device;
        public string Name;
        public string SerialNo;
        public RetentionTime Retention;
        public string Comment;
        public int WavelengthMinimum;
        public int WavelengthMaximum;
        public int[] DataPoints;
        public double SignalFactor;
        public string Unit;
        public IList<KeyValuePair<string, string>> MetaData;

        public override string ToString()
        {
            string range = DataPoints == null || DataPoints.Length == 0 ? "no points" :
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} points, {1:0.####} to {2:0.####} {3}",
                    DataPoints.Length, DataPoints.Min() * SignalFactor, DataPoints.Max() * SignalFactor, Unit);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "spectrum {0}.{1} {2:0.0}-{3:0.0} nm: {4}; {5}{6}",
                Device, Name, WavelengthMinimum / 10.0, WavelengthMaximum / 10.0, range,
                string.Join(", ", MetaData.Select(m => m.Key + "=" + m.Value)), string.IsNullOrEmpty(Comment) ? "" : "; " + Comment);
        }
    }

    public partial class SpectrumWriter : ISpectrumWriter
    {
        private readonly Device m_Device;
        private readonly List<KeyValuePair<string, string>> m_MetaData = new List<KeyValuePair<string, string>>();
        private string m_SerialNo;

        public SpectrumWriter(Device device)
        {
            m_Device = device;
            SignalFactor = 1.0;
        }

        public string Name { get; set; }
        public RetentionTime Retention { get; set; }
        public string Comment { get; set; }
        public int WavelengthMinimum { get; set; }
        public int WavelengthMaximum { get; set; }
        public int[] DataPoints { get; set; }
        public double SignalFactor { get; set; }
        public string Unit { get; set; }

        public void UpdateSerialNo()
        {
            PropertyBase serial = m_Device.FindProperty("SerialNo");
            m_SerialNo = serial == null ? null : serial.ValueText;
        }

        public void CleanMetaDataList()
        {
            m_MetaData.Clear();
        }

        public void SetMetaDataEntry(ISpectrumMetaData entry)
        {
            m_MetaData.Add(new KeyValuePair<string, string>(entry.Name, entry.Value));
        }

        public void Save()
        {
            m_Device.Ddk.AddSpectrum(new SavedSpectrum
            {
                Device = m_Device.Name, Name = Name, SerialNo = m_SerialNo, Retention = Retention, Comment = Comment,
                WavelengthMinimum = WavelengthMinimum, WavelengthMaximum = WavelengthMaximum,
                DataPoints = DataPoints == null ? new int[0] : (int[])DataPoints.Clone(), SignalFactor = SignalFactor, Unit = Unit,
                MetaData = m_MetaData.ToList(),
            });
        }

        public void Close()
        {
        }
    }

    public partial class Device
    {
        public event SetTimeTableEventHandler OnSetTimeTable;

        public ISpectrumWriter CreateSpectrumWriter()
        {
            return new SpectrumWriter(this);
        }
    }

    /// <summary>The server's log (kept in memory) and its record of diagnostics tests.</summary>
    public class ServerLog : ILogger, IDiagnostics
    {
        private readonly Ddk m_Ddk;
        private readonly List<string> m_Lines = new List<string>();

        public ServerLog(Ddk ddk)
        {
            m_Ddk = ddk;
        }

        public IList<string> Lines { get { lock (m_Lines) { return m_Lines.ToList(); } } }

        public void LogMessage(LogLevel level, string source, string message)
        {
            lock (m_Lines)
            {
                m_Lines.Add(level + " " + source + " " + message);
            }
        }

        public void AddStartInformation(string serialNumber, string comment, ICommand command)
        {
            m_Ddk.AddDiagnosticsRecord(command, "started on " + serialNumber + (string.IsNullOrEmpty(comment) ? "" : " (" + comment + ")"));
        }

        public void Stop(Result result, ICommand command)
        {
            m_Ddk.AddDiagnosticsRecord(command, "result " + result);
        }
    }

    public partial class Ddk
    {
        private readonly List<SavedSpectrum> m_Spectra = new List<SavedSpectrum>();
        private readonly List<string> m_DiagnosticsRecords = new List<string>();
        private ServerLog m_ServerLog;

        public event Action<SavedSpectrum> SpectrumSaved;
        public event Action<string> DiagnosticsRecorded;

        private ServerLog Log { get { return m_ServerLog ?? (m_ServerLog = new ServerLog(this)); } }
        public ILogger Logger { get { return Log; } }
        public IDiagnostics Diagnostics { get { return Log; } }

        public IList<SavedSpectrum> Spectra { get { lock (m_Spectra) { return m_Spectra.ToList(); } } }
        public IList<string> DiagnosticsRecords { get { lock (m_DiagnosticsRecords) { return m_DiagnosticsRecords.ToList(); } } }

        internal void AddSpectrum(SavedSpectrum spectrum)
        {
            lock (m_Spectra)
            {
                m_Spectra.Add(spectrum);
            }
            SpectrumSaved?.Invoke(spectrum);
        }

        internal void AddDiagnosticsRecord(ICommand command, string text)
        {
            string line = (command == null ? "diagnostics" : (command.Owner == null ? "" : command.Owner.Name + ".") + command.Name) + ": " + text;
            lock (m_DiagnosticsRecords)
            {
                m_DiagnosticsRecords.Add(line);
            }
            DiagnosticsRecorded?.Invoke(line);
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public partial class Device
    {
        /// <summary>Hidden from the symbol table the server publishes (with its properties and commands).</summary>
        public bool ExcludeFromSymbolTable { get; set; }
    }

    public partial class Struct
    {
        private string m_helpText;

        string IStruct.HelpText
        {
            get { return m_helpText ?? HelpText; }
            set { m_helpText = value; }
        }
    }

    public partial class Command
    {
        public bool ExcludeFromSymbolTable { get; set; }
    }

    public partial class IntProperty
    {
        public void Update()
        {
            Update(null);
        }
    }

    public partial class StringProperty
    {
        public void LogTimeInDateTimeLocalFormat(IDevice device)
        {
            DateTime time;
            string text = Value;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
            {
                text = time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            device.AuditMessage(AuditLevel.Normal, Name + " = " + text);
        }
    }

    public partial class Channel
    {
        private readonly List<string> m_additionalInformation = new List<string>();

        public IList<string> AdditionalInformation { get { return m_additionalInformation; } }

        public void StoreAdditionalInformation(string information)
        {
            m_additionalInformation.Add(information);
        }
    }

    public partial class SpectrumWriter
    {
        /// <summary>True once the driver said no more spectra come for the run.</summary>
        public bool NoMoreDataReported { get; private set; }

        public void NoMoreData()
        {
            NoMoreDataReported = true;
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Parameter
    {
        public bool ExcludeFromSymbolTable { get; set; }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    public partial class Ddk
    {
        private readonly Dictionary<string, KeyValuePair<string, string>> m_peerProperties = new Dictionary<string, KeyValuePair<string, string>>();

        /// <summary>
        /// Sets a property of another device of the instrument (a peer driver's device), as
        /// RequestPropertyValue answers it.
        /// </summary>
        public void SetPeerProperty(string instrumentName, string deviceName, string propertyName, string value, string unit)
        {
            lock (m_peerProperties)
            {
                m_peerProperties[(instrumentName ?? "") + "|" + deviceName + "." + propertyName] = new KeyValuePair<string, string>(value, unit);
            }
        }

        /// <summary>
        /// Reads the peer devices' properties from an instrument file:
        /// &lt;Instrument Name="…"&gt;&lt;Property Device="System" Name="TotalFluidics" File="topology.xml"/&gt;
        /// &lt;Property Device="Sampler" Name="InjectValve" Unit=""&gt;Inject&lt;/Property&gt;…&lt;/Instrument&gt;.
        /// A File is read relative to the instrument file; without a Name the instrument answers
        /// for every instrument name.
        /// </summary>
        public void LoadInstrumentFile(string path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            foreach (XmlElement instrument in document.SelectNodes("//Instrument"))
            {
                foreach (XmlElement property in instrument.SelectNodes("Property"))
                {
                    string value = property.InnerText;
                    if (property.HasAttribute("File"))
                    {
                        value = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), property.GetAttribute("File")));
                    }
                    SetPeerProperty(instrument.GetAttribute("Name"), property.GetAttribute("Device"), property.GetAttribute("Name"), value,
                        property.HasAttribute("Unit") ? property.GetAttribute("Unit") : null);
                }
            }
        }

        private bool FindPeerProperty(string instrumentName, string deviceName, string propertyName, out string value, out string unit)
        {
            KeyValuePair<string, string> entry;
            lock (m_peerProperties)
            {
                if (m_peerProperties.TryGetValue((instrumentName ?? "") + "|" + deviceName + "." + propertyName, out entry) ||
                    m_peerProperties.TryGetValue("|" + deviceName + "." + propertyName, out entry))
                {
                    value = entry.Key;
                    unit = entry.Value;
                    return true;
                }
            }
            value = null;
            unit = null;
            return false;
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    using System.Collections.Generic;

    /// <summary>Properties and commands carry attributes for the server too.</summary>
    public abstract partial class PropertyBase : IAttributeDefinition
    {
        private readonly Dictionary<short, char> m_attributes = new Dictionary<short, char>();

        public IDictionary<short, char> Attributes { get { return m_attributes; } }

        public void AddSmall(short id, char value)
        {
            m_attributes[id] = value;
        }
    }

    public partial class Command : IAttributeDefinition
    {
        private readonly Dictionary<short, char> m_attributes = new Dictionary<short, char>();

        public void AddSmall(short id, char value)
        {
            m_attributes[id] = value;
        }
    }
}

namespace Mivotor.Torrerix.DDK.Implementation
{
    public partial class Ddk
    {
        /// <summary>
        /// The run context of what the user does directly (a write, a command or a run outside a
        /// sequence): the server checks it right before it runs (a manual ready and pre-execution check).
        /// </summary>
        internal RunContext ManualRunContext()
        {
            return new RunContext(true, Devices) { IsManual = true, IsPreExecCheck = true };
        }
    }
}
