// Stand-in for the USB device library's connection to one module. Instead of a USB device it opens
// a simulated module of this process (SimulatedVfldModule for product "VFLD"); bytes written go to
// the module, the module's replies and data packages are read back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Byte stream to one module: Write sends, Read returns what the module sent so far.
/// </summary>
public class MUsbTcpComm
{
    private readonly object m_sync = new object();
    private readonly Queue<byte> m_received = new Queue<byte>();
    private SimulatedVfldModule m_module;
    private bool m_configured;
    private DateTime m_lastReceived = DateTime.Now;
    private DateTime m_lastWritten = DateTime.MinValue;

    /// <summary>
    /// Opens the module named by the id. Throws NotSupportedException when no module of that
    /// product is attached.
    /// </summary>
    public void Open(MUsbTcpDeviceId deviceId)
    {
        lock (m_sync)
        {
            if (m_module != null)
            {
                throw new InvalidOperationException("The device is already open.");
            }
            if (!string.Equals(deviceId.Product, SimulatedVfldModule.Product, StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("No USB device of product '" + deviceId.Product + "' is attached.");
            }
            m_module = SimulatedVfldModule.Get(deviceId.Address2 ?? "");
            m_configured = false;
            m_received.Clear();
        }
        m_module.Attach(this);
    }

    /// <summary>
    /// Selects the normal (communication) configuration; needed before reading and writing.
    /// </summary>
    public void SelectNormCfg()
    {
        lock (m_sync)
        {
            if (m_module == null)
            {
                throw new InvalidOperationException("The device is not open.");
            }
            m_configured = true;
        }
    }

    public bool IsOpen()
    {
        lock (m_sync)
        {
            return m_module != null;
        }
    }

    public void Close()
    {
        SimulatedVfldModule module;
        lock (m_sync)
        {
            module = m_module;
            m_module = null;
            m_configured = false;
            Monitor.PulseAll(m_sync);
        }
        if (module != null)
        {
            module.Detach(this);
        }
    }

    /// <summary>
    /// Sends the bytes to the module and reports how many were taken.
    /// </summary>
    public void Write(byte[] buffer, uint length, ref uint bytesWritten)
    {
        SimulatedVfldModule module;
        lock (m_sync)
        {
            if (m_module == null || !m_configured)
            {
                throw new InvalidOperationException("The device is not open.");
            }
            module = m_module;
            m_lastWritten = DateTime.Now;
        }
        uint count = Math.Min(length, (uint)buffer.Length);
        module.Receive(buffer, (int)count);
        bytesWritten = count;
    }

    /// <summary>
    /// Copies up to length received bytes; returns at once with 0 bytes when nothing is there.
    /// </summary>
    public void Read(byte[] buffer, uint length, ref uint bytesRead)
    {
        lock (m_sync)
        {
            bytesRead = 0;
            while (bytesRead < length && m_received.Count > 0)
            {
                buffer[bytesRead++] = m_received.Dequeue();
            }
        }
    }

    /// <summary>
    /// Waits up to the given time for bytes to read; true when there are some.
    /// </summary>
    public bool WaitForIO(int milliseconds)
    {
        lock (m_sync)
        {
            if (m_received.Count == 0 && m_module != null)
            {
                Monitor.Wait(m_sync, milliseconds);
            }
            return m_received.Count > 0;
        }
    }

    /// <summary>
    /// Traces a warning when a request was written and nothing came back for longer than the
    /// given time.
    /// </summary>
    public void WarnNoResponse(int milliseconds)
    {
        lock (m_sync)
        {
            if (m_lastWritten > m_lastReceived && (DateTime.Now - m_lastWritten).TotalMilliseconds > milliseconds)
            {
                Trace.WriteLine("MUsbTcpComm: no response for " + milliseconds + " ms");
                m_lastReceived = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Called by the module with bytes it sends to the host.
    /// </summary>
    internal void Transmit(byte[] data)
    {
        lock (m_sync)
        {
            if (m_module == null)
            {
                return;
            }
            foreach (byte b in data)
            {
                m_received.Enqueue(b);
            }
            m_lastReceived = DateTime.Now;
            Monitor.PulseAll(m_sync);
        }
    }
}
