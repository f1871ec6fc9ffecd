using System;

namespace Mivotor.CouloChemIII;

/// <summary>
/// Interface ICouloChemIII_Comm defines the mandatory and optional
/// methods of the communication component of the device driver.
/// </summary>
internal interface ICouloChemIII_Comm : IDisposable
{
    void Attach(Driver drv);
    void Detach();
    void Connect();
    void Disconnect();
    void Send(string id);
    void Send(string id, int value);
    void Send(string id, string value);
    /// <summary>
    /// Channels are passed as object, so each implementation must cast them to the channel type it
    /// handles.
    /// </summary>
    void StartChannel(object channel);
    void StopChannel(object channel);
    int DemoOffsetMs();
    string LastID();
}
