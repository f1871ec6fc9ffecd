// Stand-in for a Pump 3000/4000 in demo mode: the link the driver creates when its configuration
// asks for demo mode. It answers from a simulated pump of its own: the status it sends at connect
// (model, firmware, generation, flow modes, pressure limits, degasser, oven, columns, counters…)
// ending with "~StatusEnd", settings stored and echoed, flow and composition following the ramp
// handler's updates, a pressure worked out from them, data packages while channels acquire,
// commands that take time (pending, then done), the columns' chip cards and the pump's errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using CmHelpers;
using Mivotor.Pump4000Utils;

namespace Mivotor.Pump4000Communication
{
    public class Pump4000_Comm_Emul : Pump4000_CommLink
    {
        const int TickMs = 100;
        const int PointsPerTick = 10;

        readonly object m_lock = new object();
        readonly ConfigurationParser m_cfg;
        readonly string m_variant;
        readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
        /// <summary>The columns' chip cards stay with the pump (by its USB address) across connections.</summary>
        static readonly Dictionary<string, Dictionary<string, byte[]>> s_chipCards = new Dictionary<string, Dictionary<string, byte[]>>();
        Dictionary<string, byte[]> m_chipCards = new Dictionary<string, byte[]>();
        readonly FlowUpdatedEventArgs[] m_flows = new FlowUpdatedEventArgs[2];
        readonly Random m_random = new Random(4000);
        readonly List<string> m_acquiring = new List<string>();
        readonly Dictionary<string, double> m_consumedMl = new Dictionary<string, double>();
        Timer m_timer;
        DateTime m_connectedAt;
        long m_ticks;

        public Pump4000_Comm_Emul(ConfigurationParser cfg, Enum pumpType)
        {
            m_cfg = cfg;
            m_variant = pumpType.ToString();
            ModelID = EmulatedModel(cfg, m_variant);
            FirmwareVersion = IsNano ? "1.40.0" : "2.31.1";
        }

        /// <summary>The model the simulated pump reports.</summary>
        public Pump4000_ModelIDs ModelID { get; }
        public string FirmwareVersion { get; private set; }

        bool IsNano { get { return m_variant == "NCS_35" || m_variant == "NCP_32"; } }

        /// <summary>The flow units: "Flow1" (and "Flow2"); NCP_32 has only "Flow2".</summary>
        int[] FlowIndices
        {
            get
            {
                switch (m_variant)
                {
                    case "NCP_32": return new[] { 2 };
                    case "DGP":
                    case "NCS_35": return new[] { 1, 2 };
                    default: return new[] { 1 };
                }
            }
        }

        /// <summary>
        /// The model the simulated pump is: Driver/@DemoModel of the configuration, else the usual
        /// model of the variant.
        /// </summary>
        static Pump4000_ModelIDs EmulatedModel(ConfigurationParser cfg, string variant)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(cfg.XML);
            string demoModel = (doc.DocumentElement.SelectSingleNode("Driver/@DemoModel") as System.Xml.XmlAttribute)?.Value;
            Pump4000_ModelIDs model;
            if (demoModel != null && Enum.TryParse(demoModel, out model))
            {
                return model;
            }
            switch (variant)
            {
                case "HPG": return Pump4000_ModelIDs.HPG3400RS;
                case "LPG": return Pump4000_ModelIDs.LPG3400RS;
                case "DGP": return Pump4000_ModelIDs.ND3400RS;
                case "NCS_35": return Pump4000_ModelIDs.NC3600_BSP;
                case "NCP_32": return Pump4000_ModelIDs.NCP_14;
                default: return Pump4000_ModelIDs.GP3400RS;
            }
        }

        #region Link

        protected override void Open()
        {
            lock (m_lock)
            {
                m_connectedAt = DateTime.Now;
                if (m_values.Count == 0)
                {
                    InitialStatus();
                }
                m_acquiring.Clear();
            }
            // the pump reports everything, then the end of its status
            foreach (KeyValuePair<string, string> entry in Snapshot())
            {
                LineReceived("~" + entry.Key + "=" + entry.Value);
            }
            LineReceived("~ErrorLog=1020,11," + Seconds(DateTime.UtcNow.AddDays(-3)).ToString(CultureInfo.InvariantCulture) + ",Motor overload during last run");
            LineReceived("~StatusEnd");
            m_timer = new Timer(state => Tick(), null, TickMs, TickMs);
        }

        protected override void Close()
        {
            Timer timer = m_timer;
            m_timer = null;
            timer?.Dispose();
        }

        protected override void Transmit(string line)
        {
            // the pump answers at once; long commands answer "#" first and are done later
            foreach (string answer in Handle(line))
            {
                LineReceived(answer);
            }
        }

        public override void PerformDownload(string firmwareFile)
        {
            string product, version;
            FirmwareVersionCheck.ReadTags(firmwareFile, out product, out version);
            if (product != (IsNano ? "NCS-3000" : "PUMP-3000RS") || string.IsNullOrEmpty(version))
            {
                throw new InvalidOperationException("The file is no firmware for this pump: " + firmwareFile);
            }
            EFirmwareDownloadStatus = EFirmwareDownloadStatus.Running;
            ConnectedWithInstance = ConnectedWith.BootManager;
            for (int percent = 0; percent <= 100; percent += 50)
            {
                LineReceived("~Download.Status=" + percent.ToString(CultureInfo.InvariantCulture));
                Thread.Sleep(50);
            }
            lock (m_lock)
            {
                FirmwareVersion = version;
                m_values["FWVersion"] = version;
            }
            ConnectedWithInstance = ConnectedWith.RunManager;
            EFirmwareDownloadStatus = EFirmwareDownloadStatus.Off;
        }

        /// <summary>The ramp handler of flow unit 1 worked out new flow values.</summary>
        public void FlowUpdatedEventHandler1(object sender, FlowUpdatedEventArgs args)
        {
            OnFlow(0, args);
        }

        /// <summary>The ramp handler of flow unit 2 worked out new flow values.</summary>
        public void FlowUpdatedEventHandler2(object sender, FlowUpdatedEventArgs args)
        {
            OnFlow(1, args);
        }

        void OnFlow(int slot, FlowUpdatedEventArgs args)
        {
            lock (m_lock)
            {
                m_flows[slot] = args;
            }
        }

        #endregion

        #region The simulated pump

        void InitialStatus()
        {
            Set("ModelID", ((int)ModelID).ToString(CultureInfo.InvariantCulture));
            Set("FWVersion", FirmwareVersion);
            Set("Serial", "SIM" + ((int)ModelID).ToString("D2", CultureInfo.InvariantCulture) + "0427");
            Set("Mainboard.Revision", "3");
            Set("Mainboard.Installable", "1");
            Set("Mainboard.Sparepart", "0");
            Set("InternalFanSpeed", "1800");
            Set("Alarm", "0");
            Set("Standby", "0");
            Set("Display.Brightness", "80");
            Set("Display.Contrast", "50");
            Set("Service.Code", "0");
            Set("Leak", "0");
            Set("LeakSensorMode", "1");
            Set("SolventRack.Leak", "0");
            Set("Degasser", m_cfg.DegasserType == Pump4000_DegasserTypes.Undefined ? "0" : "1");
            Set("DegasserVacuum", "1");
            Set("DegasserPressure", "9500");
            Set("DegasserMotorRPM", "0");
            Set("DegasserCategory", "0");
            Set("<T>Timer.System", "4320000");
            Set("<T>Timer.Standby", "0");
            foreach (int f in FlowIndices)
            {
                for (int c = 0; c < 4; c++)
                {
                    // eluent bottles: user, time, consumed, level, (unused), warning, limit (× 1000)
                    Set("Flow" + f + ".Consumption" + (char)('A' + c), "," + Seconds(DateTime.UtcNow) + ",0,0,0,0,0");
                    Set("Flow" + f + ".TotalConsumption" + (char)('A' + c), "0");
                }
            }
            for (int i = 1; i <= 4; i++)
            {
                Set("Relay" + i + ".State", "0");
                Set("Input" + i + ".State", "0");
            }
            int maxPressureKPa = IsNano ? 80000 : 103400;
            foreach (int f in FlowIndices)
            {
                string flow = "Flow" + f.ToString(CultureInfo.InvariantCulture);
                Set(flow + ".Mode", "1");
                Set(flow + ".Nominal", "0");
                Set(flow + ".Value", "0");
                Set(flow + ".GradBCD", "0,0,0");
                Set(flow + ".Pressure", "0");
                Set(flow + ".Pressure.LowerLimit", "0");
                // the upper limit (Pa) the server left set: the configured maximum, as far as the pump goes
                string block = PumpBlock(Array.IndexOf(FlowIndices, f));
                UnitConversion units = new UnitConversion();
                double configuredPa = units.PhysUnitConvert(units.PhysUnitFindLatin(m_cfg.LimitParameter(block, "Pressure", "Unit", "bar")),
                    UnitConversion.PhysUnitEnum.pascal, m_cfg.DoubleLimitParameter(block, "Pressure", "Maximum", 800));
                Set(flow + ".Pressure.UpperLimit", ((int)Math.Round(Math.Min(configuredPa, maxPressureKPa * 1000.0))).ToString(CultureInfo.InvariantCulture));
                Set(flow + ".Pressure.UpperLimit.Max", maxPressureKPa.ToString(CultureInfo.InvariantCulture));
                Set(flow + ".MixerType", "1");
                Set(flow + ".MaximumFlowRampUp", "0");
                Set(flow + ".MaximumFlowRampDown", "0");
                Set(flow + ".PurgeFlow", "0");
                Set(flow + ".PurgeTime", "300000");
                Set(flow + ".Operational", "1");
                Set(flow + ".TotalConsumption", "0");
                Set(flow + ".PressureOffset", "0");
                Set(flow + ".PressureFactor", "1000");
                Set(flow + ".DiagnosticMode", "0");
            }
            for (int b = 1; b <= 2; b++)
            {
                string block = "Blk" + b.ToString(CultureInfo.InvariantCulture) + ".";
                Set(block + "CamRevolutions", (125000 * b).ToString(CultureInfo.InvariantCulture));
                Set(block + "Compression", "0");
                Set(block + "CompressionMode", "0");
                Set(block + "FlowCalibration", "32768");
                Set(block + "MepID", "1");
                Set(block + "XValue", "0");
                Set(block + "ChangePistonStatus", "0");
                // head memory: serial, position, pressure factor, flow calibration (32768 = 100 %),
                // cam zero, pump type, last serial, last connect, cam revolutions, workload (J),
                // lubrications, upper pressure limit maximum (hundreds of bar)
                Set(block + "ReadMep", (41026 + b) + "," + b + ",1000,32768,0," + (int)ModelID + ",0," + Seconds(DateTime.UtcNow.AddDays(-30)) + ",125000,4200000,12,10");
                Set(block + "WriteMep", "0,0,3");
            }
            Set("RearSealLeakCounter", "0");
            Set("RearSealLeakCurrent", "0");
            Set("RearSealWashPump", "0");
            Set("RearSealWashStatus", "1");
            if (m_variant == "NCS_35")
            {
                // temperatures in thousandths of a degree
                Set("Oven.Temperature", "30000");
                Set("Oven.Temperature.Nominal", "30000");
                Set("Oven.Temperature.LowerLimit", "5000");
                Set("Oven.Temperature.UpperLimit", "80000");
                Set("Oven.TempCtrlOn", "0");
                Set("Oven.TempReady", "1");
                Set("Oven.DoorClosed", "1");
                Set("Oven.WorkLoad", "0");
                Set("Oven.TempDC", "0");
                foreach (string valve in new[] { "L", "R" })
                {
                    Set("Oven.Valve" + valve + "Config", "22");
                    // positions count from 1 on the pump
                    Set("Oven.Valve" + valve + "Pos", "1");
                    Set("Oven.Valve" + valve + "FWversion", "110");
                    Set("Oven.Valve" + valve + "HWrevision", "2");
                }
                foreach (string sensor in new[] { "Gas", "Humidity" })
                {
                    Set("Oven.Leak." + sensor + ".SensorState", "6");
                    Set("Oven.Leak." + sensor + ".DetectionState", "0");
                    Set("Oven.Leak." + sensor + ".DetectionMode", "2");
                    Set("Oven.Leak." + sensor + ".Conc", "0");
                }
                lock (s_chipCards)
                {
                    string address = m_cfg.USBAddress ?? string.Empty;
                    if (!s_chipCards.TryGetValue(address, out m_chipCards))
                    {
                        m_chipCards = new Dictionary<string, byte[]>();
                        s_chipCards[address] = m_chipCards;
                    }
                    for (int c = 0; c < 4; c++)
                    {
                        // column A holds a formatted chip card, the others have none
                        string column = "Oven.ColID." + (char)('A' + c) + ".";
                        Set(column + "status", c == 0 ? "0" : "10");
                        if (!m_chipCards.ContainsKey(column))
                        {
                            m_chipCards[column] = c == 0 ? FormattedChipCard() : Enumerable.Repeat((byte)0xFF, 2048).ToArray();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A column chip card as it leaves formatting: each section (chip ID, primary, secondary,
        /// system and custom information, at 0, 32, 112, 320 and 384, with their backup copies 1024
        /// bytes higher) holds a write count, its length, its (empty) data and a CRC-16 (CCITT).
        /// </summary>
        static byte[] FormattedChipCard()
        {
            byte[] card = Enumerable.Repeat((byte)0xFF, 2048).ToArray();
            int[][] sections = { new[] { 0, 24 }, new[] { 32, 68 }, new[] { 112, 176 }, new[] { 320, 24 }, new[] { 384, 128 } };
            foreach (int[] section in sections)
            {
                int length = section[1] + 5;
                byte[] block = new byte[length];
                block[0] = 1;
                block[1] = (byte)(length % 256);
                block[2] = (byte)(length / 256);
                if (section[0] == 0)
                {
                    // chip ID: version 0, no flags, erased once, a serial of its own
                    block[3 + 2] = 1;
                    byte[] id = Encoding.ASCII.GetBytes("SIMCHIP-A-000001");
                    Array.Copy(id, 0, block, 3 + 8, id.Length);
                }
                ushort crc = 0;
                for (int i = 0; i < length - 2; i++)
                {
                    crc ^= (ushort)(block[i] << 8);
                    for (int bit = 0; bit < 8; bit++)
                    {
                        crc = (ushort)((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1);
                    }
                }
                block[length - 2] = (byte)(crc & 0xFF);
                block[length - 1] = (byte)(crc >> 8);
                Array.Copy(block, 0, card, section[0], length);
                Array.Copy(block, 0, card, section[0] + 1024, length);
            }
            return card;
        }

        void Set(string name, string value)
        {
            m_values[name] = value;
        }

        List<KeyValuePair<string, string>> Snapshot()
        {
            lock (m_lock)
            {
                return m_values.ToList();
            }
        }

        static long Seconds(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        string Error(string id, int code, int source, string text)
        {
            return id + "=!," + code.ToString("x", CultureInfo.InvariantCulture) + "," + source.ToString(CultureInfo.InvariantCulture) + "," +
                Seconds(DateTime.UtcNow).ToString(CultureInfo.InvariantCulture) + "," + text;
        }

        static int SourceOf(string id)
        {
            return id.StartsWith("Flow2") || id.StartsWith("Blk2") ? 12 : id.StartsWith("Oven") ? 40 : 11;
        }

        /// <summary>The answers to one request.</summary>
        IEnumerable<string> Handle(string line)
        {
            int eq = line.IndexOf('=');
            string id = eq >= 0 ? line.Substring(0, eq) : line;
            string value = eq >= 0 ? line.Substring(eq + 1) : null;
            lock (m_lock)
            {
                if (value == null && (id == "StartLimitedTestOperation" || id == "RearSealWashPumpChanged" ||
                    id == "Display.ClearAllErrors" || id == "Service.Lock" || id.EndsWith("AbortModalCommand")))
                {
                    // commands without a value that the pump does at once
                    return new[] { id + "=OK" };
                }
                if (value == null && (id.StartsWith("Flm.CalibrateWP") || id.StartsWith("Flm.Autozero") || id == "Flm.PrepareFlowCalibration"))
                {
                    // calibrations and autozeros without a value: long commands, confirmed with OK when done
                    value = "OK";
                }
                if (value == null)
                {
                    string known;
                    return new[] { m_values.TryGetValue(id, out known) ? id + "=" + known : Error(id, 0x2, SourceOf(id), "Unknown parameter") };
                }
                if (id.EndsWith(".get") || id.EndsWith(".set"))
                {
                    return new[] { ChipCard(id, value) };
                }
                if (id.EndsWith("Selftest") || id.EndsWith("Purge") || id.EndsWith("ChangePistons") || id.EndsWith("PistonsChanged") ||
                    id.EndsWith("CalibrateFlow") || id.EndsWith("AutozeroFlow") || id.EndsWith("SetPressureZero") ||
                    id.StartsWith("Flm.CalibrateWP") || id.EndsWith("AutozeroAll") || id.EndsWith("PrepareFlowCalibration"))
                {
                    m_values[id] = value;
                    // the pump works on it for a moment, then reports it done
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        Thread.Sleep(300);
                        if (m_timer != null)
                        {
                            LineReceived(id + "=" + value);
                        }
                    });
                    return new[] { id + "=#" };
                }
                if (id.StartsWith("Flow") && id.EndsWith("Reset") && id.Contains(".Consumption"))
                {
                    // a new bottle: "user",level × 1000; the pump counts the consumption from 0 again
                    string name = id.Substring(0, id.Length - "Reset".Length);
                    string[] fields = value.Split(',');
                    string level = fields[fields.Length - 1];
                    // user, time, consumed, level, and the warning and limit levels kept from before
                    string[] kept = m_values.ContainsKey(name) ? m_values[name].Split(',') : new string[0];
                    string entry = fields[0].Trim('"') + "," + Seconds(DateTime.UtcNow).ToString(CultureInfo.InvariantCulture) + ",0," + level +
                        "," + (kept.Length > 4 ? kept[4] : "0") + "," + (kept.Length > 5 ? kept[5] : "0") + "," + (kept.Length > 6 ? kept[6] : "0");
                    string total = name.Replace(".Consumption", ".TotalConsumption");
                    m_values[name] = entry;
                    m_values[total] = "0";
                    m_consumedMl[total] = 0.0;
                    return new[] { id + "=" + entry, "~" + name + "=" + entry, "~" + total + "=0" };
                }
                if (id == "Service.Challenge")
                {
                    int challenge;
                    int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out challenge);
                    // the service code the pump answers for a challenge
                    return new[] { id + "=" + ((challenge ^ 0x2A5C3) & 0xFFFFF).ToString(CultureInfo.InvariantCulture) };
                }
                List<string> answers = new List<string>();
                if (id.EndsWith(".Pressure.LowerLimit") || id.EndsWith(".Pressure.UpperLimit"))
                {
                    string flow = id.Substring(0, id.IndexOf('.'));
                    int limit;
                    int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit);
                    int lower = id.EndsWith("LowerLimit") ? limit : Int(flow + ".Pressure.LowerLimit");
                    int upper = id.EndsWith("UpperLimit") ? limit : Int(flow + ".Pressure.UpperLimit");
                    if (lower > upper)
                    {
                        return new[] { Error(id, 0x1010, SourceOf(id), "Lower pressure limit above the upper limit") };
                    }
                }
                if (id.EndsWith(".Mode") && id.StartsWith("Flow"))
                {
                    // "mode[,time]": the pump confirms with OK and reports its new mode
                    string mode = value.Split(',')[0];
                    m_values[id] = mode;
                    return new[] { id + "=OK", "~" + id + "=" + mode };
                }
                StartStopChannels(id, value);
                string oldValue;
                if (value.Contains(",") && m_values.TryGetValue(id, out oldValue) && oldValue.Contains(","))
                {
                    // a list: empty fields keep their values (",,,,,,10" sets the seventh)
                    string[] fields = oldValue.Split(',');
                    string[] changes = value.Split(',');
                    if (changes.Length > fields.Length)
                    {
                        Array.Resize(ref fields, changes.Length);
                    }
                    for (int i = 0; i < changes.Length; i++)
                    {
                        if (changes[i].Length > 0)
                        {
                            fields[i] = changes[i];
                        }
                    }
                    value = string.Join(",", fields);
                }
                // a status the pump reports changes: it says so, as it does for every change
                if (m_values.ContainsKey(id))
                {
                    answers.Add("~" + id + "=" + value);
                }
                m_values[id] = value;
                answers.Insert(0, id + "=" + value);
                return answers;
            }
        }

        int Int(string name)
        {
            string text;
            int value;
            return m_values.TryGetValue(name, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>"&lt;flow&gt;.&lt;AcqCommand&gt;=1" starts the channels of that flow, "=0" stops them.</summary>
        void StartStopChannels(string id, string value)
        {
            for (int i = 1; i <= 8; i++)
            {
                foreach (string prefix in new[] { "pressure_", "motor_" })
                {
                    string channel = prefix + i.ToString(CultureInfo.InvariantCulture);
                    if (!m_cfg.ChannelEnabled(channel) || id != m_cfg.ChannelAttachedFlowInternalName(channel) + "." + m_cfg.ChannelAcqCommand(channel))
                    {
                        continue;
                    }
                    if (value == "1" && !m_acquiring.Contains(channel))
                    {
                        m_acquiring.Add(channel);
                    }
                    else if (value == "0")
                    {
                        m_acquiring.Remove(channel);
                    }
                }
            }
        }

        string ChipCard(string id, string value)
        {
            string column = id.Substring(0, id.Length - 3);
            byte[] card;
            if (!m_chipCards.TryGetValue(column, out card))
            {
                return Error(id, 0x30011, 40, "No chip card reader for this column");
            }
            string[] fields = value.Split(',');
            int address;
            if (!int.TryParse(fields[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out address) || address < 0 || address >= card.Length)
            {
                return Error(id, 0x3, 40, "Chip card address out of range");
            }
            if (id.EndsWith(".get"))
            {
                int count = fields.Length > 1 ? int.Parse(fields[1], CultureInfo.InvariantCulture) : 16;
                StringBuilder answer = new StringBuilder(id + "=" + address.ToString(CultureInfo.InvariantCulture));
                for (int i = 0; i < count && address + i < card.Length; i++)
                {
                    answer.Append(',').Append(card[address + i].ToString(CultureInfo.InvariantCulture));
                }
                return answer.ToString();
            }
            for (int i = 1; i < fields.Length && address + i - 1 < card.Length; i++)
            {
                card[address + i - 1] = byte.Parse(fields[i], CultureInfo.InvariantCulture);
            }
            return id + "=" + address.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every 100 ms: the flow, composition and pressure the pump measures, and a data package
        /// of ten points (one each 10 ms) for every acquiring channel.
        /// </summary>
        void Tick()
        {
            List<string> lines = new List<string>();
            List<char[]> packages = new List<char[]>();
            lock (m_lock)
            {
                m_ticks++;
                int[] flows = FlowIndices;
                for (int slot = 0; slot < flows.Length; slot++)
                {
                    string flow = "Flow" + flows[slot].ToString(CultureInfo.InvariantCulture);
                    FlowUpdatedEventArgs args = m_flows[Math.Min(slot, 1)];
                    double pressureBar = 0.0;
                    if (args != null)
                    {
                        string unit = m_cfg.LimitParameter(PumpBlock(slot), "Flow", "Unit", IsNanoFlow(slot) ? "nl/min" : "ml/min");
                        double nlPerMin = new UnitConversion().PhysUnitConvert(new UnitConversion().PhysUnitFindName(unit), UnitConversion.PhysUnitEnum.Pump4000_nl_per_min, args.ActualFlow);
                        pressureBar = PressureBar(args, IsNanoFlow(slot));
                        lines.Add(Status(flow + ".Value", ((long)Math.Round(nlPerMin)).ToString(CultureInfo.InvariantCulture)));
                        if (args.Composition.Length > 1)
                        {
                            lines.Add(Status(flow + ".GradBCD", string.Join(",", args.Composition.Skip(1).Concat(new double[3]).Take(3)
                                .Select(c => ((long)Math.Round(c * 10000.0)).ToString(CultureInfo.InvariantCulture)))));
                        }
                    }
                    int pressurePa = (int)Math.Round(pressureBar * 1.0e5 * (1.0 + (m_random.NextDouble() - 0.5) * 0.002));
                    lines.Add(Status(flow + ".Pressure", pressurePa.ToString(CultureInfo.InvariantCulture)));
                    if (pressurePa > Int(flow + ".Pressure.UpperLimit") && Int(flow + ".Mode") == 3)
                    {
                        // over the upper limit the pump stops its flow and says why
                        m_values[flow + ".Mode"] = "1";
                        lines.Add("~Err=!,1012," + SourceOf(flow) + "," + Seconds(DateTime.UtcNow) + ",Upper pressure limit exceeded");
                        lines.Add("~" + flow + ".Mode=1");
                    }
                    foreach (string channel in m_acquiring)
                    {
                        if (m_cfg.ChannelAttachedFlowInternalName(channel) == flow)
                        {
                            packages.Add(DataPackage(channel, pressureBar));
                        }
                    }
                }
                // the eluent each solvent channel delivered (ml), reported each second
                for (int slot = 0; slot < flows.Length; slot++)
                {
                    FlowUpdatedEventArgs args = m_flows[Math.Min(slot, 1)];
                    if (args == null || IsNanoFlow(slot))
                    {
                        continue;
                    }
                    for (int c = 0; c < args.Composition.Length; c++)
                    {
                        string total = "Flow" + flows[slot] + ".TotalConsumption" + (char)('A' + c);
                        double consumed;
                        m_consumedMl.TryGetValue(total, out consumed);
                        m_consumedMl[total] = consumed + args.ActualFlow * args.Composition[c] / 100.0 * TickMs / 60000.0;
                        if (m_ticks % 10 == 0)
                        {
                            lines.Add(Status(total, ((long)Math.Round(m_consumedMl[total])).ToString(CultureInfo.InvariantCulture)));
                        }
                    }
                }
                if (m_ticks % 10 == 0)
                {
                    foreach (int b in new[] { 1, 2 })
                    {
                        // the cams turn while the flow runs: the stroke sync port waits for this
                        string revolutions = "Blk" + b + ".CamRevolutions";
                        FlowUpdatedEventArgs args = m_flows[0];
                        if (args != null && args.ActualFlow > 0)
                        {
                            m_values[revolutions] = (Int(revolutions) + 1).ToString(CultureInfo.InvariantCulture);
                            lines.Add("~" + revolutions + "=" + m_values[revolutions]);
                        }
                    }
                }
            }
            foreach (string line in lines.Where(l => l != null))
            {
                LineReceived(line);
            }
            foreach (char[] package in packages)
            {
                DataReceived(package);
            }
        }

        /// <summary>A status line, only when the value changed.</summary>
        string Status(string name, string value)
        {
            string old;
            if (m_values.TryGetValue(name, out old) && old == value)
            {
                return null;
            }
            m_values[name] = value;
            return "~" + name + "=" + value;
        }

        string PumpBlock(int slot)
        {
            return FlowIndices.Length == 2 ? "Pump" + (slot + 1).ToString(CultureInfo.InvariantCulture) : "Pump";
        }

        bool IsNanoFlow(int slot)
        {
            return m_variant == "NCP_32" || (m_variant == "NCS_35" && slot == 1);
        }

        /// <summary>
        /// The column's back pressure: proportional to the flow, higher for mixtures of water and
        /// organic solvent (their viscosity is highest near half and half).
        /// </summary>
        static double PressureBar(FlowUpdatedEventArgs args, bool nano)
        {
            double b = args.Composition.Length > 1 ? (100.0 - args.Composition[0]) / 100.0 : 0.0;
            double viscosity = 1.0 + 1.6 * b * (1.0 - b);
            return nano ? args.ActualFlow * 0.8 * viscosity : args.ActualFlow * 180.0 * viscosity;
        }

        /// <summary>"@" and the channel ID (4 chars), time in ms (two 16-bit halves), point count, Base64 points.</summary>
        char[] DataPackage(string channel, double pressureBar)
        {
            // the channel's ID as the driver knows it: "@" and the configured ID
            string id = ("@" + m_cfg.ChannelAttachedChannelID(channel) + "    ").Substring(0, 4);
            int elapsedMs = (int)(DateTime.Now - m_connectedAt).TotalMilliseconds;
            double factor = m_cfg.ChannelFactor(channel);
            byte[] points = new byte[4 * PointsPerTick];
            for (int i = 0; i < PointsPerTick; i++)
            {
                double value = channel.StartsWith("pressure_")
                    ? pressureBar * (1.0 + Math.Sin((m_ticks * PointsPerTick + i) * 0.3) * 0.003) / factor
                    : ((m_ticks * PointsPerTick + i) % 200) * 2.0;
                Array.Copy(BitConverter.GetBytes((int)Math.Round(value)), 0, points, 4 * i, 4);
            }
            string header = id + ((elapsedMs >> 16) & 0xFFFF).ToString("X4", CultureInfo.InvariantCulture)
                + (elapsedMs & 0xFFFF).ToString("X4", CultureInfo.InvariantCulture)
                + PointsPerTick.ToString("X4", CultureInfo.InvariantCulture);
            return (header + Convert.ToBase64String(points)).ToCharArray();
        }

        #endregion
    }
}
