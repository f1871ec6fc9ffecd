// Stand-in for the Torrerix DDK (V1) ports: the connections one driver offers other drivers
// (digital inputs, the pump-stroke sync port) and the ones it uses of others (the sampler purge
// port), with the driver interfaces that own them, the configuration-query interface and the
// server's property requests.
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK
{
    public delegate void PortEventHandler(IPort port);
    public delegate void PortErrorHandler(IPort port, int errorCode, string errorMessage);
    public delegate string IPumpStrokePort_Provider_Handler_SV();
    public delegate bool IPumpStrokePort_Provider_Handler_BV();
    public delegate bool IPumpStrokePort_Provider_Handler_BIS(out int errorCode, out string errorMessage);
    public delegate void IPumpStrokePort_Provider_Handler_VV();
    public delegate void RequestPropertyValueCallback(RequestPropertyValueArgs args);

    public enum PortTypes
    {
        Input = 0,
        PumpStroke = 1,
        SamplerPurge = 2,
    }

    /// <summary>Answers the configuration program's queries (XML text in, XML text out).</summary>
    public interface IDriverSendReceive
    {
        void OnSendReceive(IDDK ddk, string input, out string output);
    }

    /// <summary>A driver that offers ports: the server asks it to create them after Init.</summary>
    public interface IPortProvidingDriver
    {
        void InitPorts(IDDK ddk);
    }

    /// <summary>A driver that uses ports of other drivers: told when one is taken away.</summary>
    public interface IPortUsingDriver
    {
        void OnRevoked(IPort_User port);
    }

    public interface IPort
    {
        string PortName { get; }
        /// <summary>The name the providing driver gave the port.</summary>
        string DriverName { get; }
        PortTypes PortType { get; }
    }

    /// <summary>The user's side of a port of another driver.</summary>
    public interface IPort_User : IPort
    {
    }

    /// <summary>A digital input other drivers can read.</summary>
    public interface IInputPort_Provider : IPort
    {
        bool? State { get; }
        void Update(bool state);
    }

    /// <summary>
    /// The pump-stroke port: a sampler asks the pump to start a sync cycle and is told when the
    /// pump's stroke reaches the sync point.
    /// </summary>
    public interface IPumpStrokePort_Provider : IPort
    {
        /// <summary>The drivers that hold the port.</summary>
        IList<IPortUsingDriver> AllocatedBy { get; }
        void FireSyncPoint();
        event IPumpStrokePort_Provider_Handler_SV OnGetPumpDeviceName;
        event IPumpStrokePort_Provider_Handler_BIS OnIsReady;
        event IPumpStrokePort_Provider_Handler_BV OnIsSyncing;
        event IPumpStrokePort_Provider_Handler_BV OnIsVirtualMode;
        event IPumpStrokePort_Provider_Handler_VV OnStartSyncCycle;
    }

    /// <summary>A sampler's purge port as the pump uses it.</summary>
    public interface ISamplerPurgePort_User : IPort_User
    {
        string GetSamplerDeviceName();
        bool IsVirtualMode();
        bool IsReady(out int errorCode, out string errorMessage);
        bool IsPurging();
        void StartPurge();
        void StopPurge();
        event PortEventHandler OnPurgeStarted;
        event PortEventHandler OnPurgeStopped;
        event PortErrorHandler OnPurgeError;
    }

    /// <summary>The answer to a request for another driver's property value.</summary>
    public class RequestPropertyValueArgs : EventArgs
    {
        public RequestPropertyValueArgs(bool found, string value, string unit)
        {
            Found = found;
            Value = value;
            Unit = unit;
        }

        public bool Found { get; }
        public string Value { get; }
        public string Unit { get; }
        /// <summary>What was asked for (set by the server).</summary>
        public string InstrumentName { get; set; }
        public string DeviceName { get; set; }
        public string PropertyName { get; set; }
    }

    public partial interface IDDK
    {
        System.Diagnostics.FileVersionInfo ServerVersion { get; }
        IDevice CreateDeviceOnInstrument(string name, string helpText, long instrumentMap);
        IChannel CreateChannelOnInstrument(string name, string helpText, IType signalType, long instrumentMap);
        IInputPort_Provider CreateInputPort(IPortProvidingDriver driver, string name);
        IPumpStrokePort_Provider CreatePumpStrokePort(IPortProvidingDriver driver, string name);
        /// <summary>Takes a port another driver offers; throws when there is none of that name and type.</summary>
        IPort_User AllocatePort(IPortUsingDriver driver, PortTypes type, string name);
        void FreePort(IPortUsingDriver driver, IPort_User port);
        string GetInstrumentName(InstrumentID instrument);
        /// <summary>Asks for a property of a device of the instrument; the answer comes to the callback.</summary>
        void RequestPropertyValue(string instrumentName, string deviceName, string propertyName, RequestPropertyValueCallback callback);
        /// <summary>An audit message not tied to a device.</summary>
        void AuditMessage(AuditLevel level, string text);
    }
}
