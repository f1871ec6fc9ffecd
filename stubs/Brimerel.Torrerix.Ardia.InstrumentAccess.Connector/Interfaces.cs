// Stands in for the interfaces of the Torrerix host's instrument-access connector: the local
// instruments, their device trees, symbols, value watchers and instrument log.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Arguments;

namespace Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces
{
    public enum CmConnectionState
    {
        Disconnected,
        Connected,
        ConnectionFailed
    }

    public interface ITorrerixAccessImplementation : IDisposable
    {
        /// <summary>
        /// The instruments configured on this machine; null before any configuration exists.
        /// </summary>
        IList<ICmInstrument> LocalInstruments { get; }
    }

    public interface ICmInstrument : INotifyPropertyChanged
    {
        string Name { get; }
        Uri ApplicationUri { get; }
        CmConnectionState Connection { get; }
        bool Connected { get; }
        bool Disconnected { get; }
        bool ConnectionFailed { get; }
        /// <summary>
        /// True once the connected instrument has published its device tree and symbols.
        /// </summary>
        bool DemandsFulfilled { get; }
        ICmSymbolTable SymbolTable { get; }

        event EventHandler<InstrumentLogChangedEventArgs> InstrumentLogChanged;

        void Connect();
        void Disconnect();
        void EnsureInstrumentIsConnected();
        void AddSymbolValueWatcher(ICmSymbolValueWatcher watcher);
        void RemoveSymbolValueWatcher(ICmSymbolValueWatcher watcher);
        /// <summary>
        /// Every device of the instrument, parents before their children.
        /// </summary>
        IEnumerable<ICmDevice> GetAllDevices();
        /// <summary>
        /// The top-level devices (modules) of the instrument.
        /// </summary>
        IEnumerable<ICmDevice> GetAllRootModules();
    }

    public interface ICmSymbolTable
    {
        /// <summary>
        /// Looks up the online value of a symbol by its full name ("Pump.Pressure"). With a unit,
        /// only a symbol in that unit answers.
        /// </summary>
        bool TryGetOnlineSymbolValue(string name, string unit, out string value);
    }

    public interface ICmDevice
    {
        string Name { get; }
        /// <summary>
        /// Dotted names from the root module down, e.g. "Pump.Degasser".
        /// </summary>
        string Path { get; }
        ICmDevice Parent { get; }
        IEnumerable<ICmDevice> Children { get; }
        ICmSymbol Child(string name);
        /// <summary>
        /// The attribute's text, or an empty string when the device has none.
        /// </summary>
        string GetAttribute(string name);
        ICmDevice GetRootDevice();
        /// <summary>
        /// Device path relative to this device: "." itself, ".." the parent, "/" the root module,
        /// names separated by "/", "*" any child and "//" any descendant.
        /// </summary>
        ICmDevice FindDevice(string xPath);
        /// <summary>
        /// The device with the given dotted path, taken from the root or else below this device.
        /// </summary>
        ICmDevice GetSubDevice(string path);
        /// <summary>
        /// Online value of a symbol given by full name or by a name relative to this device.
        /// </summary>
        bool TryGetOnlineSymbolValue(string name, out string value);
    }

    public interface ICmSymbol
    {
        string Name { get; }
        /// <summary>
        /// The configured value.
        /// </summary>
        string Value { get; }
        /// <summary>
        /// The current value while the instrument is connected, else null.
        /// </summary>
        string OnlineValue { get; }
    }

    public interface ICmInstrumentLogItem
    {
        DateTimeOffset Time { get; }
        string Message { get; }
        string ItemType { get; }
        string ResourceId { get; }
        string Device { get; }
    }

    /// <summary>
    /// Told by the instrument whenever symbol values change; the function reads a value by name.
    /// </summary>
    public interface ICmSymbolValueWatcher
    {
        void UpdateValues(Func<string, string> valueRetriever);
    }
}

namespace Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Arguments
{
    public class InstrumentLogChangedEventArgs : EventArgs
    {
        public InstrumentLogChangedEventArgs(IList<Interfaces.ICmInstrumentLogItem> items)
        {
            InstrumentLogItems = items;
        }

        public IList<Interfaces.ICmInstrumentLogItem> InstrumentLogItems { get; }
    }
}
