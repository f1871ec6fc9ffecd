// Stands in for the Torrerix host's instrument-access connector implementation. The local
// instruments, their device trees and symbol values are read from an XML file (see
// TorrerixAccess.InstrumentsFile); the start changes values and adds instrument log items through
// CmInstrument.SetSymbolValue and CmInstrument.AddLogItem.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Arguments;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Implementations
{
    /// <summary>
    /// Entry to the local instruments. All instances share one implementation per instruments file.
    /// </summary>
    public class TorrerixAccess : IDisposable
    {
        private static readonly object s_Lock = new object();
        private static string s_InstrumentsFile = Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "Instruments.xml");
        private static LocalInstrumentAccess s_Current;

        /// <summary>
        /// The XML file describing the local instruments. Setting it drops the instruments read so far.
        /// </summary>
        public static string InstrumentsFile
        {
            get { return s_InstrumentsFile; }
            set
            {
                lock (s_Lock)
                {
                    s_Current?.Dispose();
                    s_Current = null;
                    s_InstrumentsFile = value;
                }
            }
        }

        /// <summary>
        /// Null when no instruments file exists, i.e. no instrument is configured on this machine.
        /// </summary>
        public ITorrerixAccessImplementation TorrerixImplementation
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Current == null && File.Exists(s_InstrumentsFile))
                    {
                        s_Current = new LocalInstrumentAccess(s_InstrumentsFile);
                    }
                    return s_Current;
                }
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Reads the instruments file again whenever it has changed; instruments that stay keep their
    /// objects and state.
    /// </summary>
    public class LocalInstrumentAccess : ITorrerixAccessImplementation
    {
        private readonly string m_File;
        private string m_ReadText;
        private List<ICmInstrument> m_Instruments;

        internal LocalInstrumentAccess(string file)
        {
            m_File = file;
        }

        public IList<ICmInstrument> LocalInstruments
        {
            get
            {
                lock (this)
                {
                    if (!File.Exists(m_File))
                    {
                        return null;
                    }
                    var text = File.ReadAllText(m_File);
                    if (m_Instruments == null || text != m_ReadText)
                    {
                        var old = m_Instruments ?? new List<ICmInstrument>();
                        m_Instruments = XDocument.Parse(text).Root.Elements("Instrument")
                            .Select(x => old.FirstOrDefault(i => i.Name == (string)x.Attribute("Name")) ?? new CmInstrument(x))
                            .ToList();
                        m_ReadText = text;
                    }
                    return m_Instruments.ToList();
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                m_Instruments?.ForEach(i => i.Disconnect());
                m_Instruments = null;
            }
        }
    }

    public class CmInstrument : ICmInstrument, ICmSymbolTable
    {
        private readonly List<CmDevice> m_RootModules;
        private readonly List<ICmSymbolValueWatcher> m_Watchers = new List<ICmSymbolValueWatcher>();
        private readonly bool m_Reachable;

        internal CmInstrument(XElement element)
        {
            Name = (string)element.Attribute("Name");
            ApplicationUri = new Uri((string)element.Attribute("Uri") ?? "net.tcp://localhost/" + Name);
            m_Reachable = (bool?)element.Attribute("Reachable") ?? true;
            m_RootModules = element.Elements("Device").Select(d => new CmDevice(this, null, d)).ToList();
        }

        public string Name { get; }
        public Uri ApplicationUri { get; }
        public CmConnectionState Connection { get; private set; }
        public bool Connected => Connection == CmConnectionState.Connected;
        public bool Disconnected => Connection == CmConnectionState.Disconnected;
        public bool ConnectionFailed => Connection == CmConnectionState.ConnectionFailed;
        public bool DemandsFulfilled => Connected;
        public ICmSymbolTable SymbolTable => this;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<InstrumentLogChangedEventArgs> InstrumentLogChanged;

        public void Connect()
        {
            SetConnection(m_Reachable ? CmConnectionState.Connected : CmConnectionState.ConnectionFailed);
        }

        public void Disconnect()
        {
            SetConnection(CmConnectionState.Disconnected);
        }

        public void EnsureInstrumentIsConnected()
        {
            if (!Connected)
            {
                Connect();
            }
        }

        public void AddSymbolValueWatcher(ICmSymbolValueWatcher watcher)
        {
            lock (m_Watchers)
            {
                m_Watchers.Add(watcher);
            }
        }

        public void RemoveSymbolValueWatcher(ICmSymbolValueWatcher watcher)
        {
            lock (m_Watchers)
            {
                m_Watchers.Remove(watcher);
            }
        }

        public IEnumerable<ICmDevice> GetAllDevices()
        {
            return m_RootModules.SelectMany(d => d.SelfAndDescendants()).ToList();
        }

        public IEnumerable<ICmDevice> GetAllRootModules()
        {
            return m_RootModules.ToList();
        }

        public bool TryGetOnlineSymbolValue(string name, string unit, out string value)
        {
            value = null;
            var symbol = FindSymbol(name);
            if (symbol == null || !Connected)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(unit) && !string.Equals(unit, symbol.Unit, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            value = symbol.OnlineValue;
            return value != null;
        }

        /// <summary>
        /// Changes the online value of a symbol ("Pump.Pressure") and tells the value watchers.
        /// </summary>
        public void SetSymbolValue(string name, string value)
        {
            var symbol = FindSymbol(name) ?? throw new ArgumentException("No symbol " + name + " on " + Name);
            symbol.Current = value;
            NotifyWatchers();
        }

        /// <summary>
        /// Adds an entry to the instrument log (audit trail), stamped now.
        /// </summary>
        public void AddLogItem(string message, string itemType, string resourceId, string device)
        {
            var item = new CmInstrumentLogItem(DateTimeOffset.Now, message, itemType, resourceId, device);
            InstrumentLogChanged?.Invoke(this, new InstrumentLogChangedEventArgs(new List<ICmInstrumentLogItem> { item }));
        }

        internal CmSymbol FindSymbol(string name)
        {
            var dot = name?.LastIndexOf('.') ?? -1;
            if (dot <= 0)
            {
                return null;
            }
            var device = GetAllDevices().Cast<CmDevice>().FirstOrDefault(d => d.Path == name.Substring(0, dot));
            return device?.Symbols.FirstOrDefault(s => s.Name == name.Substring(dot + 1));
        }

        private void NotifyWatchers()
        {
            List<ICmSymbolValueWatcher> watchers;
            lock (m_Watchers)
            {
                watchers = m_Watchers.ToList();
            }
            foreach (var watcher in watchers)
            {
                watcher.UpdateValues(name => TryGetOnlineSymbolValue(name, null, out var value) ? value : null);
            }
        }

        private void SetConnection(CmConnectionState state)
        {
            if (Connection == state)
            {
                return;
            }
            Connection = state;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Connection)));
            if (Connected)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DemandsFulfilled)));
                NotifyWatchers();
            }
        }
    }

    public class CmDevice : ICmDevice
    {
        private readonly CmInstrument m_Instrument;
        private readonly XElement m_Element;
        private readonly List<CmDevice> m_Children;

        internal CmDevice(CmInstrument instrument, CmDevice parent, XElement element)
        {
            m_Instrument = instrument;
            m_Element = element;
            Parent = parent;
            Name = (string)element.Attribute("Name");
            Path = parent == null ? Name : parent.Path + "." + Name;
            Symbols = element.Elements("Symbol").Select(s => new CmSymbol(instrument, s)).ToList();
            m_Children = element.Elements("Device").Select(d => new CmDevice(instrument, this, d)).ToList();
        }

        public string Name { get; }
        public string Path { get; }
        public ICmDevice Parent { get; }
        public IEnumerable<ICmDevice> Children => m_Children;
        internal List<CmSymbol> Symbols { get; }

        public ICmSymbol Child(string name)
        {
            return Symbols.FirstOrDefault(s => s.Name == name);
        }

        public string GetAttribute(string name)
        {
            return (string)m_Element.Attribute(name) ?? string.Empty;
        }

        public ICmDevice GetRootDevice()
        {
            ICmDevice device = this;
            while (device.Parent != null)
            {
                device = device.Parent;
            }
            return device;
        }

        public ICmDevice FindDevice(string xPath)
        {
            if (xPath == null)
            {
                return null;
            }
            IEnumerable<ICmDevice> current = new[] { xPath.StartsWith("/") && !xPath.StartsWith("//") ? GetRootDevice() : this };
            var descendants = false;
            foreach (var step in xPath.TrimStart('/').Split('/').Select(s => s.Trim()))
            {
                if (step.Length == 0)
                {
                    descendants = true;
                    continue;
                }
                var candidates = descendants ? current.SelectMany(d => ((CmDevice)d).SelfAndDescendants().Skip(1)) : current.SelectMany(d => d.Children);
                current = step == "." ? current
                    : step == ".." ? current.Select(d => d.Parent).Where(d => d != null)
                    : candidates.Where(d => step == "*" || d.Name == step);
                descendants = false;
            }
            return current.FirstOrDefault();
        }

        public ICmDevice GetSubDevice(string path)
        {
            var all = m_Instrument.GetAllDevices();
            return all.FirstOrDefault(d => d.Path == path) ?? all.FirstOrDefault(d => d.Path == Path + "." + path);
        }

        public bool TryGetOnlineSymbolValue(string name, out string value)
        {
            return m_Instrument.TryGetOnlineSymbolValue(name, null, out value)
                || m_Instrument.TryGetOnlineSymbolValue(Path + "." + name, null, out value);
        }

        internal IEnumerable<CmDevice> SelfAndDescendants()
        {
            return new[] { this }.Concat(m_Children.SelectMany(c => c.SelfAndDescendants()));
        }
    }

    public class CmSymbol : ICmSymbol
    {
        private readonly CmInstrument m_Instrument;

        internal CmSymbol(CmInstrument instrument, XElement element)
        {
            m_Instrument = instrument;
            Name = (string)element.Attribute("Name");
            Value = (string)element.Attribute("Value");
            Unit = (string)element.Attribute("Unit");
            Current = Value;
        }

        public string Name { get; }
        public string Value { get; }
        public string Unit { get; }
        internal string Current { get; set; }
        public string OnlineValue => m_Instrument.Connected ? Current : null;
    }

    public class CmInstrumentLogItem : ICmInstrumentLogItem
    {
        internal CmInstrumentLogItem(DateTimeOffset time, string message, string itemType, string resourceId, string device)
        {
            Time = time;
            Message = message;
            ItemType = itemType;
            ResourceId = resourceId;
            Device = device;
        }

        public DateTimeOffset Time { get; }
        public string Message { get; }
        public string ItemType { get; }
        public string ResourceId { get; }
        public string Device { get; }
    }
}
