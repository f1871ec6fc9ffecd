using System;
using System.Net;
using System.Threading;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes;
using Brimerel.GCMS.Hermes.Inst;
using Brimerel.GCMS.Hermes.Inst.Params;
using HermesGCSimulator;
using Xunit;

namespace Program.Tests.F037
{
	/// <summary>HermesGC against the simulated GC on loopback TCP.</summary>
	public class HermesGCTests : IDisposable
	{
		private readonly HermesSimulator m_sim = new HermesSimulator(0);
		private readonly HermesGC m_gc = new HermesGC();

		public HermesGCTests()
		{
			m_sim.Start();
			m_gc.Connect(IPAddress.Loopback, m_sim.Port, TimeSpan.FromSeconds(2));
		}

		public void Dispose()
		{
			m_gc.Dispose();
			m_sim.Dispose();
		}

		[Fact]
		public void ConnectReadsConfigurationAndDisconnects()
		{
			Assert.True(m_gc.IsConnected);
			Assert.Equal("SIM-0001", m_gc.SerialNumber);
			Assert.Equal(InletType.SplitSplitless, m_gc.Configuration.Inlet[0].InletType);
			Assert.Equal(DetectorType.FID, m_gc.Configuration.Detector[0].DetectorType);
			Assert.Equal(DetectorType.None, m_gc.Configuration.Detector[1].DetectorType);
			m_gc.Disconnect();
			Assert.False(m_gc.IsConnected);
			Assert.Null(m_gc.Configuration);
		}

		[Fact]
		public void ConfigurationIsUpdatedAndSent()
		{
			HermesConfig config;
			Assert.True(m_gc.GetConfiguration(out config));
			Assert.Equal(PressureUnits.BAR, config.PressureUnits);
			Assert.Equal(CarrierGasType.Helium, config.Inlet[0].CarrierGasType);
			Assert.Equal(MakeupGasType.Nitrogen, config.Detector[0].MakeupGasType);
			Assert.Equal(CryogenicsType.LiquidN2, config.CryogenicsType);
			config.PressureUnits = PressureUnits.PSI;
			config.Detector[0].MakeupGasType = MakeupGasType.Helium;
			Assert.True(m_gc.SendConfiguration(config));
			HermesConfig again = new HermesConfig();
			Assert.True(m_gc.UpdateConfiguration(again));
			Assert.Equal(PressureUnits.PSI, again.PressureUnits);
			Assert.Equal(MakeupGasType.Nitrogen, again.Detector[0].MakeupGasType);   // an FID's makeup gas is not sent
			Assert.Equal(m_sim.Port, again.TCPPort);
		}

		[Fact]
		public void MethodIsReadAndSent()
		{
			HermesMethod method;
			Assert.True(m_gc.GetMethod(out method));
			Assert.IsType<SSLMethod>(method.Inlet[0]);
			Assert.IsType<FIDMethod>(method.Detector[0]);
			method.Oven.Ramps[0].FinalValue = Temperature.FromCelsius(80);
			method.Inlet[0].Temperature = Temperature.FromCelsius(260);
			Assert.True(m_gc.SendMethod(method));
			HermesMethod again;
			Assert.True(m_gc.GetMethod(out again));
			Assert.Equal(80.0, again.Oven.Ramps[0].FinalValue.Celsius, 2);
			Assert.Equal(260.0, again.Inlet[0].Temperature.Celsius, 2);
		}

		[Fact]
		public void ParamsEncodeAndDecodeEachKind()
		{
			Assert.Equal(373.15, RoundTrip(new InletMethod_TemperatureSet(Location.Front, Temperature.FromKelvin(373.15)), new InletMethod_TemperatureSet(Location.Front)).Value.Kelvin, 2);
			Assert.Equal(150.25, RoundTrip(new InletMethod_PressureSet(Location.Back, Pressure.FromKPA(150.25)), new InletMethod_PressureSet(Location.Back)).Value.KPA, 2);
			Assert.Equal(1.234, RoundTrip(new InletMethod_SplitFlowSet(Location.Front, VolumeFlow.FromMilPerMinute(1.234)), new InletMethod_SplitFlowSet(Location.Front)).Value.MilPerMinute, 3);
			Assert.Equal(12.5, RoundTrip(new OvenMethod_RampRate(1, TemperatureRate.FromKelvinPerMinute(12.5)), new OvenMethod_RampRate(1)).Value.PerMinute.Kelvin, 2);
			Assert.Equal(TimeSpan.FromSeconds(45), RoundTrip(new InletMethod_SplitlessTime(Location.Front, TimeSpan.FromSeconds(45)), new InletMethod_SplitlessTime(Location.Front)).Value);
			Assert.Equal("DB-5 30 m", RoundTrip(new Column_Description(InletLocation.FrontOven, "DB-5 30 m"), new Column_Description(InletLocation.FrontOven)).Value);
			Assert.Equal(PressureUnits.BAR, RoundTrip(new Config_PressureUnits(PressureUnits.BAR), new Config_PressureUnits()).Value);
			// A detector location moves the group to the second bank.
			Assert.Equal(GroupID.DetMethod_Front + 16, new DetMethod_AutoZeroOn(Location.AuxRight).GroupID);
		}

		private static T RoundTrip<T>(Param sent, T received) where T : Param
		{
			var stream = new System.IO.MemoryStream();
			sent.WriteData(stream);
			stream.Position = 0;
			Assert.Equal((byte)received.GroupID, stream.ReadByte());
			Assert.Equal((byte)received.ParamID, stream.ReadByte());
			Assert.True(received.ReadValue(stream, stream.ReadByte()));
			Assert.Equal(stream.Length, stream.Position);
			return received;
		}

		[Fact]
		public void StatusDiagnosticsAndRunLog()
		{
			GCStatusShort shortStatus;
			Assert.True(m_gc.GetStatus(out shortStatus));
			Assert.Equal(GCMainStatus.Ready, shortStatus.Status);
			HermesStatus status;
			Assert.True(m_gc.GetStatus(out status));
			Assert.Equal(GCMainStatus.Ready, status.MainStatus);
			Assert.Equal(250.0, status.Inlets[0].Temperature.Actual.Celsius, 2);
			Assert.Equal(300.0, status.Detectors[0].Temperature.Setpoint.Celsius, 2);
			Assert.Null(status.Detectors[1]);
			Diagnostics diagnostics;
			Assert.True(m_gc.GetDiagnostics(out diagnostics));
			Assert.Equal("SIM-0001", diagnostics.MainUnitSerialNum);
			Assert.Equal(230.0, diagnostics.MainVoltageActual.Volts, 1);

			Assert.True(m_gc.StartRun());
			GCStatus full;
			Thread.Sleep(300);
			Assert.True(m_gc.GetStatus(out full));
			Assert.Equal(GCMainStatus.Run, full.Status);
			Assert.True(full.ElapsedTime > TimeSpan.Zero && full.RemainingTime > TimeSpan.Zero);
			Assert.True(m_gc.StopRun());
			RunLogEntry[] log;
			Assert.True(m_gc.GetRunLog(out log));
			Assert.Equal(RunLogCode.OvenTemperature, log[0].Code);
			Assert.Equal(50.0, ((RunLogTemperature)log[0]).NewValue.Celsius, 2);
			Assert.Equal(RunLogCode.EventEndRun, log[log.Length - 1].Code);
		}

		[Fact]
		public void DetectorDataLevelsRatesAndChannels()
		{
			Assert.True(m_gc.SetDataChannelDefinitions(DataChannelDefinition.DetectorFront, DataChannelDefinition.None, DataChannelDefinition.None, DataChannelDefinition.None));
			DataChannelDefinition c1, c2, c3, c4;
			Assert.True(m_gc.GetDataChannelDefinitions(out c1, out c2, out c3, out c4));
			Assert.Equal(DataChannelDefinition.DetectorFront, c1);
			Assert.True(m_gc.SetSampleRates(50, 10, 10, 10));
			Assert.Equal(50, m_gc.Configuration.Detector[0].SampleRate);
			Assert.True(m_gc.StartAcquisition());
			Thread.Sleep(400);
			float[] data;
			int index;
			Assert.True(m_gc.GetData(0, out data, out index));
			Assert.Equal(0, index);
			Assert.InRange(data.Length, 10, 40);
			Assert.All(data, v => Assert.InRange(v, 2f, 53f));
			int[] scaled;
			Assert.True(m_gc.GetDataInteger(0, out scaled, out index));
			Assert.Equal(data.Length, index);
			float l1, l2, l3, l4;
			Assert.True(m_gc.GetDataLevels(out l1, out l2, out l3, out l4));
			Assert.InRange(l1, 2f, 53f);
			Assert.True(m_gc.StopAcquisition());
			Assert.True(m_gc.SetDetectorAutozero(Location.Front));
			Assert.Equal(new byte[] { 1 }, m_sim.GetParam((byte)GroupID.DetMethod_Front, (byte)ParamID.DetMethod_AutoZeroOn));
		}

		[Fact]
		public void LeakCheckRunsToSuccess()
		{
			var leak = new LeakCheckParams { PressureSetpoint = Pressure.FromKPA(200), PressureAllowedDrop = Pressure.FromKPA(1), Duration = TimeSpan.FromMinutes(2) };
			Assert.True(m_gc.SendLeakCheckParams(InletLocation.Sample, leak));
			LeakCheckParams read;
			Assert.True(m_gc.GetLeakCheckParams(InletLocation.Sample, out read));
			Assert.Equal(200.0, read.PressureSetpoint.KPA, 2);
			Assert.False(m_gc.StartLeakCheck(InletLocation.FrontOvenAux1));
			Assert.True(m_sim.LeakCheckDuration > TimeSpan.Zero);
			m_sim.LeakCheckDuration = TimeSpan.FromMilliseconds(800);
			Assert.True(m_gc.StartLeakCheck(InletLocation.Sample));
			LeakCheckRunStatus run;
			Assert.True(m_gc.GetLeakCheckRunStatus(InletLocation.Sample, out run));
			Assert.Equal(LeakCheckStatus.Running, run.Status);
			Thread.Sleep(1000);
			Assert.True(m_gc.GetLeakCheckRunStatus(InletLocation.Sample, out run));
			Assert.Equal(LeakCheckStatus.Success, run.Status);
			Assert.InRange(run.MeasuredPressure.KPA, 199.0, 200.0);
			Assert.True(m_gc.StartLeakCheck(InletLocation.Sample));
			Assert.True(m_gc.StopLeakCheck(InletLocation.Sample));
			Assert.True(m_gc.GetLeakCheckRunStatus(InletLocation.Sample, out run));
			Assert.Equal(LeakCheckStatus.Aborted, run.Status);
		}

		[Fact]
		public void ColumnEvaluationInfoAndMeasuredFlow()
		{
			var info = new ColumnInfo { ColumnLength = Length.FromMeters(30), ColumnID = Length.FromMillimeters(0.25), FilmThickness = Length.FromMicrometers(0.25), ColumnDescription = "TG-5MS", UsePreColumn = true, PreColumnLength = Length.FromMeters(5) };
			Assert.True(m_gc.SendColumnInfo(InletLocation.FrontOven, info));
			ColumnInfo read;
			Assert.True(m_gc.GetColumnInfo(InletLocation.FrontOven, out read));
			Assert.Equal(30.0, read.ColumnLength.Meters, 3);
			Assert.Equal(0.25, read.ColumnID.Millimeters, 3);
			Assert.Equal("TG-5MS", read.ColumnDescription);
			Assert.True(read.UsePreColumn);
			Assert.True(m_gc.StartColumnEvaluation(InletLocation.Sample));
			ColumnEvalStatus status;
			Assert.True(m_gc.GetColumnEvalStatus(InletLocation.Sample, out status));
			Assert.Equal(ColumnEvalStatus.Running, status);
			Thread.Sleep(600);
			Assert.True(m_gc.GetColumnEvalStatus(InletLocation.Sample, out status));
			Assert.Equal(ColumnEvalStatus.WaitMeasuredFlow, status);
			Assert.True(m_gc.SendMeasuredFlow(InletLocation.Sample, VolumeFlow.FromMilPerMinute(1.1)));
			Assert.True(m_gc.GetColumnEvalStatus(InletLocation.Sample, out status));
			Assert.Equal(ColumnEvalStatus.Idle, status);
		}

		[Fact]
		public void MaintenanceCoolRecordAndItems()
		{
			Assert.True(m_gc.StartMaintenanceCooldown(MaintenanceCool.InletFront | MaintenanceCool.DetectorFront));
			MaintenanceCool zones;
			Assert.True(m_gc.GetMaintenanceCoolInfo(out zones));
			Assert.Equal(MaintenanceCool.InletFront | MaintenanceCool.DetectorFront, zones);
			GCStatusShort status;
			Assert.True(m_gc.GetStatus(out status));
			Assert.Equal(GCMainStatus.CoolingForMaintenance, status.Status);
			Assert.True(m_gc.StopMaintenanceCooldown());
			Assert.True(m_gc.SetMaintenanceItem(MaintenanceItem.InletLiner));
			Assert.True(m_gc.AppendCustomMaintenanceItem("Changed gold seal"));
			MaintenanceEntry[] record;
			Assert.True(m_gc.GetMaintenanceRecord(out record));
			Assert.Equal(2, record.Length);
			Assert.Equal(MaintenanceItem.InletLiner, record[0].Item);
			Assert.Equal("Changed gold seal", record[1].CustomText);
			Assert.True(m_gc.DeleteMaintenanceItem(MaintenanceItem.InletLiner));
			Assert.True(m_gc.ClearCustomMaintenanceItems());
			Assert.True(m_gc.GetMaintenanceRecord(out record));
			Assert.Empty(record);
		}

		[Fact]
		public void ClockKeysLockRunAcquisitionAndAutosampler()
		{
			Assert.True(m_gc.SetGCTime());
			Assert.Equal(8, m_sim.GetParam((byte)GroupID.Main, (byte)ParamID.Main_Date).Length);
			Assert.True(m_gc.SetKeypadLock(true));
			Assert.True(m_gc.SendKeyPress(KeyPress.Start));
			GCStatusShort status;
			Assert.True(m_gc.GetStatus(out status));
			Assert.Equal(GCMainStatus.Run, status.Status);
			Assert.True(m_gc.SendKeyPress(KeyPress.Stop));
			Assert.True(m_gc.GetStatus(out status));
			Assert.Equal(GCMainStatus.PostRun, status.Status);
			Assert.True(m_gc.StartAcquisition() && m_gc.StopAcquisition());
			byte[] response;
			Assert.True(m_gc.SendAutosamplerCommand(new byte[] { 1, 2, 3, 4, 5, 6 }, out response));
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, m_sim.LastAutosamplerCommand);
			Assert.Throws<Exception>(() => m_gc.SendAutosamplerCommand(new byte[] { 1 }, out response));
		}

		[Fact]
		public void ErrorReplyFailsTheCommandAndKeepsItsCode()
		{
			Assert.True(m_gc.StartRun());
			Assert.False(m_gc.StartRun());
			Assert.Equal(ErrorID.Running, m_gc.InstError);
			Assert.True(m_gc.IsConnected);
		}
	}
}
