using System;
using System.Linq;
using System.Net;
using System.Resources;
using System.Threading;
using System.Xml;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst;
using Brimerel.GCMS.Torrerix.Driver;
using Brimerel.GCMS.Torrerix.Hermes.Driver;
using HermesGCSimulator;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.Implementation;
using Mivotor.Torrerix.Symbols;
using Xunit;

namespace Program.Tests.F011
{
	/// <summary>The Hermes driver as the instrument server joins it, against the simulated GC.</summary>
	public class HermesDriverTests : IDisposable
	{
		private static readonly ResourceManager s_resources = new ResourceManager("Brimerel.GCMS.Torrerix.Hermes.Driver.Properties.Resources", typeof(HermesDriver).Assembly);
		private readonly HermesSimulator m_sim = new HermesSimulator(0);
		private readonly HermesDriver m_driver = new HermesDriver();
		private readonly Ddk m_ddk;
		// Under Mono a closed named mutex keeps its name in the process, so each server gets a
		// timebase of its own (the single-instance mutex is named after the timebase).
		private static int s_timebase;

		public HermesDriverTests()
		{
			m_sim.Start();
			m_ddk = NewServer(m_driver);
		}

		public void Dispose()
		{
			m_ddk.ExitDriver();
			m_sim.Dispose();
		}

		private Ddk NewServer(IDriver driver)
		{
			return new Ddk(driver) { InstrumentMap = 1L << (Interlocked.Increment(ref s_timebase) % 16) };
		}

		/// <summary>The driver's default configuration, pointed at the simulator.</summary>
		private string Config(string deviceName = "GC")
		{
			XmlDocument doc = new XmlDocument();
			using (var reader = new System.IO.StreamReader(typeof(HermesDriver).Assembly.GetManifestResourceStream("Brimerel.GCMS.Torrerix.Hermes.Driver.DefaultConfig.xml")))
				doc.LoadXml(reader.ReadToEnd());
			XmlNode config = doc.SelectSingleNode("Configuration/Driver/Device/HermesConfig");
			config["TCPPort"].InnerText = m_sim.Port.ToString();
			config["DeviceName"].InnerText = deviceName;
			return doc.OuterXml;
		}

		private void Init()
		{
			m_ddk.InitDriver(Config());
		}

		private void Connect()
		{
			Init();
			m_ddk.ConnectDriver();
			Thread.Sleep(1300);
		}

		private string Text(string path)
		{
			return m_ddk.FindProperty(path).ValueText;
		}

		[Fact]
		public void ConfigurationRoundTripsThroughHermesConfig()
		{
			IDriver driver = m_driver;
			driver.Configuration = Config("Hermes 1");
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(driver.Configuration);
			HermesConfig config = HermesConfig.ReadAdjustXML(doc.SelectSingleNode("Configuration/Driver/Device[@name=\"Brimerel.TraceII\"]").InnerXml);
			Assert.Equal("Hermes 1", config.DeviceName);
			Assert.Equal(m_sim.Port, config.TCPPort);
			Assert.Equal(IPAddress.Loopback, config.IPAddress);
			Assert.Equal(InletType.SplitSplitless, config.Inlet[0].InletType);
			Assert.Equal(DetectorType.FID, config.Detector[0].DetectorType);
			Assert.Equal("FID", config.Detector[0].ChannelName);
		}

		[Fact]
		public void InitCreatesDevicesAndRefusesNamelessOrSecondDriver()
		{
			Init();
			Assert.Equal(new[] { "GC", "FrontInlet", "FID" }, m_ddk.Devices.Select(d => d.Name).ToArray());
			Assert.IsType<Channel>(m_ddk.Devices[2]);
			Assert.Equal("SSL", Text("FrontInlet.InletType").Trim('"'));
			Assert.Equal("GC", m_ddk.Devices[1].Owner.Name);

			Ddk other = new Ddk(new HermesDriver()) { InstrumentMap = m_ddk.InstrumentMap };
			Exception second = Assert.ThrowsAny<Exception>(() => other.InitDriver(Config()));
			Assert.Equal(s_resources.GetString("Error_OnlyOneInstance"), second.Message);
			m_ddk.ExitDriver();

			Ddk nameless = NewServer(new HermesDriver());
			Exception error = Assert.ThrowsAny<Exception>(() => nameless.InitDriver(Config("")));
			Assert.Equal(s_resources.GetString("Error_NoDeviceName"), error.Message);
			nameless.ExitDriver();
		}

		[Fact]
		public void ConnectPollsSendsPropertiesAndAuditsLostConnection()
		{
			Connect();
			Assert.Equal("250 °C", Text("FrontInlet.Temperature"));
			Assert.Equal("2 (Pressure)", Text("FrontInlet.Carrier_Mode"));  // the GC's method: constant pressure
			Assert.Equal("1 (Ready)", Text("GC.StateReady"));
			Assert.All(m_ddk.Ports, p => Assert.True(((InputPort)p).State));    // the inject ports follow readiness
			Assert.Equal("SIM-0001", Text("GC.SerialNumber_Main").Trim('"'));

			Assert.Null(m_ddk.WriteProperty("FrontInlet.TemperatureSet", "260"));
			Assert.Equal(new byte[] { 0x00, 0xD0, 0x43 }, m_sim.GetParam(0x80, 0x01)); // 533.15 K
			Thread.Sleep(1300);
			Assert.Equal("260 °C", Text("FrontInlet.Temperature"));

			Assert.Null(m_ddk.RunCommand("FrontInlet.StartLeakCheck", new string[0]));
			Thread.Sleep(1300);
			Assert.Matches(@"^(9|10) \(Leak check (running|waiting)\)", Text("FrontInlet.Column_Status"));
			Assert.Equal("2 bar", Text("FrontInlet.LeakCheck_PressureSet"));

			m_sim.Dispose();
			for (int i = 0; i < 100 && !m_ddk.DisconnectRequested; i++)
				Thread.Sleep(100);
			Assert.Contains(m_ddk.AuditTrail, e => e.ToString().Contains(s_resources.GetString("Error_ConnectionLost")));
			Assert.True(m_ddk.DisconnectRequested);
		}

		[Fact]
		public void SampleRunTransfersMethodAndAcquiresData()
		{
			Connect();
			HermesMethod method;
			using (HermesGC gc = new HermesGC())
			{
				gc.Connect(IPAddress.Loopback, m_sim.Port, TimeSpan.FromSeconds(2));
				Assert.True(gc.GetMethod(out method));
			}
			method.Oven.Ramps[0].FinalValue = Temperature.FromCelsius(75);
			method.Inlet[0].CarrierMode = CarrierMode.ConstantFlow;
			m_ddk.MethodBlobs.Add(new BlobFE("Brimerel.TraceII.Method", InstrumentSettings<HermesMethod>.Serialize(method)));
			m_ddk.SampleRun = true;

			Assert.Null(m_ddk.Run(new[] { "FID.AcqOn" }));
			Assert.DoesNotContain(m_ddk.AuditTrail, e => e.Level == AuditLevel.Serious);   // the GC's own method passes the checks
			Assert.Contains(m_ddk.AuditTrail, e => e.ToString().Contains("Oven ramp 0") && e.ToString().Contains("75 °C"));
			Assert.Equal(new byte[] { 0x00, 0x87, 0xFF }, m_sim.GetParam(0x70, 0x11)); // oven set point 348.15 K
			Thread.Sleep(2500);
			Assert.Equal("Ready", Text("GC.Run_Status").Trim('"'));   // PrepRun was sent after the GC went to standby
			Assert.Equal("1 (Flow)", Text("FrontInlet.Carrier_Mode"));      // the carrier mode status follows the method

			m_sim.RemoteStart();
			Thread.Sleep(3000);
			Channel fid = (Channel)m_ddk.Devices[2];
			Assert.InRange(fid.DataCount, 10, 40);
			Assert.All(fid.RawData(), v => Assert.InRange(v, 2000, 53000));   // pA in steps of the signal factor
			Assert.True(fid.RawData().Max() > 40000);                          // the peak 2 s into the run
			Assert.False(fid.NoMoreDataReported);                              // the GC runs: the acquisition goes on
			Assert.Null(m_ddk.RunCommand("FID.AcqOff", new string[0]));
		}

		[Fact]
		public void BlobOfAMissingFileKeepsTheMethodGiven()
		{
			HermesMethod method;
			using (HermesGC gc = new HermesGC())
			{
				gc.Connect(IPAddress.Loopback, m_sim.Port, TimeSpan.FromSeconds(2));
				Assert.True(gc.GetMethod(out method));
			}
			method.Oven.Ramps[0].FinalValue = Temperature.FromCelsius(75);
			string blob = System.IO.Path.GetTempFileName(), config = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllBytes(blob, InstrumentSettings<HermesMethod>.Serialize(method));
			System.IO.File.WriteAllText(config, Config());
			var output = new System.IO.StringWriter();
			System.IO.TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				// The server stand-in's commands: the missing file is an error, the method given before stays.
				Assert.Equal(1, TorrerixHost.DriverVerb.Run(new[] { typeof(HermesDriver).Assembly.Location, config,
					"blob Brimerel.TraceII.Method " + blob, "blob Brimerel.TraceII.Method nosuch.xml", "samplerun FID.AcqOn" }));
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("error: Could not find file", output.ToString());
			Assert.Contains("Oven ramp 0: 0 °C/min to 75 °C", output.ToString());
			Assert.DoesNotContain("Unable to read current method", output.ToString());
		}

		[Fact]
		public void ConfigurationDialogRequests()
		{
			Init();
			Assert.Equal("F", m_ddk.SendReceive("IsConnected"));
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Config());
			string device = doc.SelectSingleNode("Configuration/Driver/Device/HermesConfig").OuterXml;
			string fromGC = m_ddk.SendReceive("GetConfig:" + device);
			Assert.Equal(PressureUnits.BAR, HermesConfig.ReadAdjustXML(fromGC).PressureUnits);
			Assert.Equal("T", m_ddk.SendReceive("ValidateConfig:" + fromGC));
			Assert.Equal(string.Empty, m_ddk.SendReceive("SendConfig:" + fromGC.Replace("<PressureUnits>BAR", "<PressureUnits>PSI")));
			Assert.Equal(new byte[] { 0x02 }, m_sim.GetParam(0x86, 0x52));
			Assert.Equal("!", m_ddk.SendReceive("NoSuchCommand"));
			Assert.Equal("!", m_ddk.SendReceive("GetConfig:not xml"));
		}

		[Fact]
		public void ServiceRequests()
		{
			Connect();
			IDriverGenericXmlRequest service = m_driver;
			Func<XmlRequest.RequestType, object, string> ask = (type, data) =>
			{
				string output;
				service.OnGenericXmlRequest(m_ddk, DataContractUtil.SerializeString(new XmlRequest(type, data)), out output);
				return output;
			};

			Assert.Equal(GCMainStatus.Ready, DataContractUtil.DeserializeString<Brimerel.GCMS.Hermes.HermesStatus>(ask(XmlRequest.RequestType.GetStatus, null)).MainStatus);
			Assert.Equal("SIM-0001", DataContractUtil.DeserializeString<Diagnostics>(ask(XmlRequest.RequestType.GetDiagnostics, null)).MainUnitSerialNum);
			Assert.Equal(PressureUnits.BAR, DataContractUtil.DeserializeString<HermesConfig>(ask(XmlRequest.RequestType.GetConfiguration, null)).PressureUnits);
			Assert.Empty(DataContractUtil.DeserializeString<RunLogEntry[]>(ask(XmlRequest.RequestType.GetRunLog, null)));

			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.StartLeakCheck, InletLocation.Sample));
			Assert.Equal(LeakCheckStatus.Running, DataContractUtil.DeserializeString<LeakCheckRunStatus>(ask(XmlRequest.RequestType.GetLeakCheckRunStatus, InletLocation.Sample)).Status);
			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.StopLeakCheck, InletLocation.Sample));
			Assert.Null(ask(XmlRequest.RequestType.StartLeakCheck, InletLocation.FrontOvenAux1));
			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.StartColumnEval, InletLocation.Sample));
			Assert.Equal(ColumnEvalStatus.Running, DataContractUtil.DeserializeString<ColumnEvalStatus>(ask(XmlRequest.RequestType.GetColumnEvalStatus, InletLocation.Sample)));

			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.SetMaintenanceItem, MaintenanceItem.Column));
			Assert.Equal(MaintenanceItem.Column, DataContractUtil.DeserializeString<MaintenanceEntry[]>(ask(XmlRequest.RequestType.GetMaintenanceRecord, null))[0].Item);
			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.StartMaintenanceCooldown, MaintenanceCool.InletFront));
			Assert.Equal(MaintenanceCool.InletFront, DataContractUtil.DeserializeString<MaintenanceCool>(ask(XmlRequest.RequestType.GetMaintenanceCool, null)));

			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.StartBackOven, null));
			Assert.Equal((byte)KeyPress.BackOvenStart, m_sim.LastKey);
			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.ZeroTCD, Location.Front));
			Assert.Equal(string.Empty, ask(XmlRequest.RequestType.ZeroTCD, "not a location"));

			m_sim.RemoteStart();    // a run logs the oven's start temperature
			Assert.IsType<RunLogTemperature>(DataContractUtil.DeserializeString<RunLogEntry[]>(ask(XmlRequest.RequestType.GetRunLog, null))[0]);
		}
	}
}
