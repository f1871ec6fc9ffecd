// Stand-in for a fluorescence detector (VFLD) module at the other end of the USB cable. It answers
// the firmware text protocol from its own state: status values set and read back, commands
// acknowledged with "OK" or failed with "!", an error log of every failure, and "@STB" data
// packages while an acquisition runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

/// <summary>
/// One simulated module per address; its state lives as long as the process.
/// </summary>
public class SimulatedVfldModule
{
    public const string Product = "VFLD";

    private const int ErrorUnknownName = 1;
    private const int ErrorOutOfRange = 2;
    private const int ErrorReadOnly = 3;
    private const int ErrorValueCount = 4;
    private const int ErrorBusy = 5;
    private const int LevelError = 2;

    private static readonly Dictionary<string, SimulatedVfldModule> s_modules = new Dictionary<string, SimulatedVfldModule>();

    /// <summary>
    /// Writable statuses with their value count and range; SerialNo and Acquisition are read only.
    /// </summary>
    private static readonly Dictionary<string, int[]> s_limits = new Dictionary<string, int[]>
    {
        { "Wavelength", new[] { 2, 200, 900 } },
        { "Sensitivity", new[] { 1, 1, 8 } },
        { "DataRate", new[] { 1, 1, 100 } },
    };

    private readonly object m_sync = new object();
    private readonly Dictionary<string, string[]> m_status = new Dictionary<string, string[]>();
    private readonly List<string> m_errorLog = new List<string>();
    private readonly StringBuilder m_line = new StringBuilder();
    private readonly Stopwatch m_operationTime = Stopwatch.StartNew();
    private MUsbTcpComm m_host;
    private int m_bootCount;
    private Thread m_acquisition;
    private bool m_acquiring;
    private long m_acquisitionId;
    private uint m_sequence;

    private SimulatedVfldModule(string address)
    {
        m_status["Wavelength"] = new[] { "280", "350" };
        m_status["Sensitivity"] = new[] { "4" };
        m_status["DataRate"] = new[] { "10" };
        m_status["SerialNo"] = new[] { "\"VFLD-SIM-" + address + "\"" };
        m_status["Acquisition"] = new[] { "0" };
    }

    public static SimulatedVfldModule Get(string address)
    {
        lock (s_modules)
        {
            SimulatedVfldModule module;
            if (!s_modules.TryGetValue(address, out module))
            {
                module = new SimulatedVfldModule(address);
                s_modules[address] = module;
            }
            return module;
        }
    }

    internal void Attach(MUsbTcpComm host)
    {
        lock (m_sync)
        {
            m_host = host;
            m_bootCount++;
            m_line.Clear();
        }
    }

    /// <summary>
    /// The host closed the connection: a running acquisition stops.
    /// </summary>
    internal void Detach(MUsbTcpComm host)
    {
        lock (m_sync)
        {
            if (m_host == host)
            {
                m_host = null;
            }
        }
        StopAcquisition();
    }

    /// <summary>
    /// Bytes from the host; each complete line is one request.
    /// </summary>
    internal void Receive(byte[] buffer, int count)
    {
        List<string> lines = new List<string>();
        lock (m_sync)
        {
            for (int i = 0; i < count; i++)
            {
                char c = (char)buffer[i];
                if (c == '\n')
                {
                    lines.Add(m_line.ToString().TrimEnd('\r'));
                    m_line.Clear();
                }
                else
                {
                    m_line.Append(c);
                }
            }
        }
        foreach (string line in lines)
        {
            HandleRequest(line);
        }
    }

    private void HandleRequest(string line)
    {
        int separator = line.IndexOf('~');
        string id = separator >= 0 ? line.Substring(0, separator) : "";
        string body = line.Substring(separator + 1);

        if (body.EndsWith("?"))
        {
            HandleQuery(id, body.Substring(0, body.Length - 1));
            return;
        }
        string[] parts = body.Split(new[] { '=' }, 2);
        string name = parts[0];
        string[] values = parts.Length > 1 ? parts[1].Split(',') : new string[0];

        if (s_limits.ContainsKey(name) || m_status.ContainsKey(name))
        {
            HandleSet(id, name, values);
        }
        else
        {
            HandleCommand(id, name, values);
        }
    }

    private void HandleQuery(string id, string name)
    {
        if (name == "ErrorLog")
        {
            List<string> entries;
            lock (m_sync)
            {
                entries = m_errorLog.ToList();
            }
            foreach (string entry in entries)
            {
                Send(id + "~ErrorLog=" + entry);
            }
            Send(id + "~ErrorLog=OK");
            return;
        }
        string[] values;
        lock (m_sync)
        {
            m_status.TryGetValue(name, out values);
        }
        if (values == null)
        {
            Fail(id, name, ErrorUnknownName, "Unknown status " + name);
            return;
        }
        Send(id + "~" + name + "=" + string.Join(",", values));
    }

    private void HandleSet(string id, string name, string[] values)
    {
        int[] limits;
        if (!s_limits.TryGetValue(name, out limits))
        {
            Fail(id, name, ErrorReadOnly, name + " is read only");
            return;
        }
        if (values.Length != limits[0])
        {
            Fail(id, name, ErrorValueCount, name + " takes " + limits[0] + " value(s)");
            return;
        }
        foreach (string value in values)
        {
            int number;
            if (!int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number) || number < limits[1] || number > limits[2])
            {
                Fail(id, name, ErrorOutOfRange, name + " must be between " + limits[1] + " and " + limits[2]);
                return;
            }
        }
        lock (m_sync)
        {
            m_status[name] = values;
        }
        Send(id + "~" + name + "=OK");
    }

    private void HandleCommand(string id, string name, string[] values)
    {
        switch (name)
        {
            case "StartAcq":
                lock (m_sync)
                {
                    if (m_acquiring)
                    {
                        Fail(id, name, ErrorBusy, "Acquisition is already running");
                        return;
                    }
                    Send(id + "~" + name + "=.");
                    m_acquiring = true;
                    m_status["Acquisition"] = new[] { "1" };
                    m_acquisitionId = long.Parse("0" + id, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    m_sequence = 0;
                    m_acquisition = new Thread(AcquisitionThread) { IsBackground = true, Name = "SimulatedVfldModule.Acquisition" };
                    m_acquisition.Start();
                }
                Send(id + "~" + name + "=OK");
                break;
            case "StopAcq":
                StopAcquisition();
                Send(id + "~" + name + "=OK");
                break;
            case "ClearErrorLog":
                lock (m_sync)
                {
                    m_errorLog.Clear();
                }
                Send(id + "~" + name + "=OK");
                break;
            default:
                Fail(id, name, ErrorUnknownName, "Unknown command " + name);
                break;
        }
    }

    private void StopAcquisition()
    {
        Thread acquisition;
        lock (m_sync)
        {
            m_acquiring = false;
            m_status["Acquisition"] = new[] { "0" };
            acquisition = m_acquisition;
            m_acquisition = null;
        }
        if (acquisition != null && acquisition != Thread.CurrentThread)
        {
            acquisition.Join();
        }
    }

    /// <summary>
    /// Replies "!source,level,code,message" and logs the failure.
    /// </summary>
    private void Fail(string id, string source, int code, string message)
    {
        string text = message.Replace(",", "&2c").Replace("\"", "&22");
        lock (m_sync)
        {
            long seconds = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            m_errorLog.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},1,{2},1,0,{3},\"{4}\",{5},{6},\"{7}\"",
                m_errorLog.Count + 1, m_bootCount, seconds, (long)m_operationTime.Elapsed.TotalSeconds, source, LevelError, code, text));
        }
        Send(string.Format(CultureInfo.InvariantCulture, "{0}~{1}=!{1},{2},{3},\"{4}\"", id, source, LevelError, code, text));
    }

    /// <summary>
    /// After every 100 ms one data package of "STB" records, DataRate / 10 of them (at least one).
    /// </summary>
    private void AcquisitionThread()
    {
        while (true)
        {
            Thread.Sleep(100);
            StringBuilder package = new StringBuilder();
            lock (m_sync)
            {
                if (!m_acquiring)
                {
                    return;
                }
                int records = Math.Max(1, int.Parse(m_status["DataRate"][0], CultureInfo.InvariantCulture) / 10);
                List<byte> data = new List<byte>();
                for (int i = 0; i < records; i++)
                {
                    data.AddRange(CreateRecord());
                }
                package.AppendFormat(CultureInfo.InvariantCulture, "@STB{0:X8}{1:X4}", m_acquisitionId & 0xFFFFFFFF, data.Count);
                package.Append(Convert.ToBase64String(data.ToArray()));
            }
            Send(package.ToString());
        }
    }

    /// <summary>
    /// One big-endian STB record of 38 bytes: the signal follows the sensitivity and a slow
    /// sine, the wavelengths are the set ones.
    /// </summary>
    private byte[] CreateRecord()
    {
        int sensitivity = int.Parse(m_status["Sensitivity"][0], CultureInfo.InvariantCulture);
        short excitation = short.Parse(m_status["Wavelength"][0], CultureInfo.InvariantCulture);
        short emission = short.Parse(m_status["Wavelength"][1], CultureInfo.InvariantCulture);
        uint sequence = m_sequence++;
        int pmt = (int)(sensitivity * (1000 + 500 * Math.Sin(sequence / 10.0)));

        List<byte> record = new List<byte>();
        AddBigEndian(record, 38, 2);
        AddBigEndian(record, 0, 2);
        AddBigEndian(record, 1, 4);
        AddBigEndian(record, sequence, 4);
        AddBigEndian(record, (long)m_operationTime.Elapsed.TotalMilliseconds, 4);
        AddBigEndian(record, 100000, 4);
        AddBigEndian(record, pmt, 4);
        AddBigEndian(record, pmt / 2, 4);
        AddBigEndian(record, excitation, 2);
        AddBigEndian(record, emission, 2);
        AddBigEndian(record, 1, 1);
        AddBigEndian(record, 1, 1);
        AddBigEndian(record, 0, 4);
        return record.ToArray();
    }

    private static void AddBigEndian(List<byte> target, long value, int size)
    {
        for (int shift = (size - 1) * 8; shift >= 0; shift -= 8)
        {
            target.Add((byte)(value >> shift));
        }
    }

    private void Send(string line)
    {
        MUsbTcpComm host;
        lock (m_sync)
        {
            host = m_host;
        }
        if (host != null)
        {
            host.Transmit(Encoding.ASCII.GetBytes(line + "\n"));
        }
    }
}
