// Stand-in for the USB device library's device enumeration. There is no USB or UDP bus here: it
// lists the devices registered as attached in this process (AttachDevice), which is none unless a
// simulated module registers itself; no network traffic is sent.
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Enumerates the attached devices of one product: DevQueryStart, then DevQueryRead until it
/// reports no more devices, then DevQueryClose.
/// </summary>
public class MEnumUsbUdpDevices
{
    /// <summary>DevQueryRead: a device was read.</summary>
    public const int Ok = 0;
    /// <summary>DevQueryRead: no (more) devices.</summary>
    public const int NoMoreDevices = 1;
    /// <summary>DevQueryRead: no query is running.</summary>
    public const int NotStarted = 2;

    private static readonly List<string[]> s_attached = new List<string[]>();
    private MUsbTcpDeviceId m_filter;
    private Queue<string[]> m_found;

    /// <summary>Registers an attached device (product, serial number, address).</summary>
    public static void AttachDevice(string product, string serialNumber, string address)
    {
        lock (s_attached)
        {
            s_attached.Add(new[] { product, serialNumber, address });
        }
    }

    public void Attach(MUsbTcpDeviceId filter)
    {
        m_filter = filter;
    }

    public void DevQueryStart()
    {
        lock (s_attached)
        {
            m_found = new Queue<string[]>(s_attached.Where(d => m_filter == null || m_filter.Product == null ||
                string.Equals(d[0], m_filter.Product, StringComparison.OrdinalIgnoreCase)));
        }
    }

    /// <summary>Reads the next device found; returns Ok, NoMoreDevices or NotStarted.</summary>
    public int DevQueryRead(ref string path, ref string serialNumber, ref string deviceId, ref string interfaceAddress, ref string ethernetAddress)
    {
        if (m_found == null)
        {
            return NotStarted;
        }
        if (m_found.Count == 0)
        {
            return NoMoreDevices;
        }
        string[] device = m_found.Dequeue();
        path = device[2];
        serialNumber = device[1];
        deviceId = device[0];
        interfaceAddress = device[2];
        ethernetAddress = string.Empty;
        return Ok;
    }

    public void DevQueryClose()
    {
        m_found = null;
    }
}
