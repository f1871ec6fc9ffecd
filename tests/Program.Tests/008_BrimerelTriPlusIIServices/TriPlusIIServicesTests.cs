using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Brimerel.GCMS.Services;
using Brimerel.TriPlusII;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Instrument;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;
using Ctc.Palplus.Integration.Driver;
using Xunit;

namespace Program.Tests.F008
{
    /// <summary>
    /// A simulated TriPlus II plugged in at loopback, its manager and both services, as the host joins them.
    /// </summary>
    internal sealed class Rig : IDisposable
    {
        private static int s_port = 46000;

        public readonly PalSystem Pal = new PalSystem("TriPlus II", "GC_A");
        public readonly TriPlusIIInstrumentManager Manager;
        public readonly TriPlusIIVirInstService Service;
        public readonly TriPlusIIConfigurationData Config = new TriPlusIIConfigurationData();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "f008-" + Guid.NewGuid().ToString("N"));

        public Rig(int instanceId = 1, int statusInterval = 60000, bool connect = true, Action<TriPlusIIConfigurationData> configure = null)
        {
            Directory.CreateDirectory(Folder);
            Config.IPAddress = IPAddress.Loopback.ToString();
            Config.TCPPort = Interlocked.Increment(ref s_port);
            Pal.PlugIn(IPAddress.Loopback, Config.TCPPort);
            for (int vial = 1; vial <= 6; vial++)
            {
                Pal.PlaceVial("Tray1:" + vial, "BC" + vial, 100);
            }
            Manager = new TriPlusIIInstrumentManager(new AppEnvironment(7, instanceId, "TriPlusII"));
            Service = new TriPlusIIVirInstService(Manager, statusInterval);
            Tp.SetConfiguration(Config);
            if (configure != null)
            {
                configure(Config);
            }
            if (connect)
            {
                Assert.True(Vi.Connect());
            }
        }

        public IVirtualInstrument Vi { get { return Service; } }
        public ITriPlusIIVirtualInstrument Tp { get { return Service; } }

        public static TriPlusIIMethodData Method(eWorkingMode mode, string script, double volume = 1.0)
        {
            TriPlusIIMethodData method = new TriPlusIIMethodData { ScriptName = "Liquid1", Description = "test", MethodScript = script, WorkingMode = mode };
            method.Parameters.Add(new DataValue(DefinitionManager.Method_Parameter_Sample_Volume, volume, "uL"));
            return method;
        }

        public string SaveMethod(TriPlusIIMethodData method, string name = "m.meth")
        {
            string file = Path.Combine(Folder, name);
            MethodUtility.Save(file, "TriPlusII", method);
            return file;
        }

        public void Dispose()
        {
            Vi.Disconnect();
            Pal.Unplug();
            Directory.Delete(Folder, true);
        }
    }

    public class TriPlusIIServicesTests
    {
        private const string Liquid = "Wash 2\nAspirate sampleVolume\nInject";

        [Fact]
        public void LifeCycle_ConnectStatusLocksInterruptAndDisconnect()
        {
            using (Rig rig = new Rig(statusInterval: 50, connect: false))
            {
                rig.Config.TCPPort++;
                Assert.False(rig.Vi.Connect());
                rig.Config.TCPPort--;
                Assert.True(rig.Vi.Connect());
                Assert.True(rig.Tp.IsConnected());
                Assert.Equal(VirInstStatus.ReadyToDownload, rig.Vi.GetStatus());
                Assert.True(rig.Vi.Initialize());
                Assert.True(rig.Vi.ChangeOperatingMode(OperatingMode.Standby));
                Assert.True(rig.Vi.Lock() && rig.Vi.Unlock());
                Assert.True(rig.Tp.LockOperation());
                Assert.False(rig.Tp.LockOperation());
                Assert.True(rig.Tp.CheckLockOperation());
                Assert.False(rig.Tp.StartOfflineRun("x", null, null, Liquid, new[] { "Tray1:1" }, true, 1));
                Assert.True(rig.Tp.UnlockOperation());

                // The status timer notices the sampler stop answering: still logically connected, not alive.
                rig.Pal.Responding = false;
                SpinWait.SpinUntil(() => !rig.Tp.IsConnected(), 5000);
                Assert.False(rig.Tp.IsConnected());
                Assert.True(rig.Tp.IsLogicalConnected());
                rig.Pal.Responding = true;
                Assert.True(rig.Vi.Connect());
                Assert.Equal(1, rig.Pal.Sessions);

                Assert.True(rig.Vi.Disconnect());
                Assert.False(rig.Tp.IsLogicalConnected());
                Assert.Equal(VirInstStatus.NotConnected, rig.Vi.GetStatus());
                Assert.Equal(0, rig.Pal.Sessions);
            }
        }

        [Fact]
        public void ValidateMethod_FromFileAndFromParameters()
        {
            using (Rig rig = new Rig())
            {
                Assert.Equal("", rig.Vi.ValidateMethod(rig.SaveMethod(Rig.Method(eWorkingMode.Liquid, Liquid)), "seq", 1));
                Assert.Equal(ResourceUtility.GetString("ValidateMethod_LoadFail"), rig.Vi.ValidateMethod(Path.Combine(rig.Folder, "none.meth"), "seq", 1));
                string tooMuch = rig.Vi.ValidateMethod(rig.SaveMethod(Rig.Method(eWorkingMode.Liquid, Liquid, 50)), "seq", 1);
                Assert.Equal(ResourceUtility.GetString("ValidateMethod_ValidateFail", "Volume 50 uL exceeds the 10 uL syringe."), tooMuch);

                IDictionary<string, DataValue> parameters = Rig.Method(eWorkingMode.Liquid, Liquid).GetMethodParameters();
                Assert.Equal("", rig.Tp.ValidateMethod2("Liquid1", parameters, Liquid));
                Assert.Equal("Unknown script command 'Shake'", rig.Tp.ValidateMethod2("Liquid1", parameters, "Shake 3"));
                Assert.Equal("Parameter 'depth' is not set", rig.Tp.ValidateMethod2("Liquid1", parameters, "Aspirate depth"));
                Assert.Contains("not set", rig.Tp.ValidateMethodForRun("Liquid1", new Dictionary<string, DataValue>(), Liquid));
            }
        }

        [Fact]
        public void PrepareForRun2_BatchesRowsUntilTheSameVialAndRunsThemWithRowVolumes()
        {
            using (Rig rig = new Rig())
            {
                rig.Config.IsExtractInjectionVolumeFromMethod = false;
                string file = rig.SaveMethod(Rig.Method(eWorkingMode.Liquid, Liquid));
                SequenceInfo sequence = new SequenceInfo();
                foreach (string vial in new[] { "1", "2", "2" })
                {
                    sequence.AddRow(sequence.RowNumbers.Count + 1, file, null, vial, 2.5, false);
                }
                List<string> injected = new List<string>();
                rig.Service.SampleInjected += (sender, args) => injected.Add((string)args.Data);

                Assert.True(rig.Tp.PrepareForRun2("raw1", file, sequence, 0, StartMode.Normal, "1", 2.5, RunFlags.None));
                Assert.Equal(2, rig.Manager.TriPlusIIVirInstData.SampleInfo.SampleDef.Count);
                Assert.Equal(2.5, rig.Tp.GetInjectionVolume());
                Assert.False(rig.Tp.PrepareForRun2("raw1", file, sequence, 0, StartMode.Normal, "1", 2.5, RunFlags.None));
                Assert.True(rig.Vi.StartRun());
                Assert.True(rig.Tp.PrepareForRun2("raw2", file, sequence, 1, StartMode.Normal, "2", 2.5, RunFlags.None));
                Assert.True(rig.Tp.IsRunningXcaliburSequence());
                bool lockError = false;
                Assert.True(rig.Tp.Inject(ref lockError));
                Assert.Equal(new[] { "Tray1:1", "Tray1:2" }, injected);
                Assert.Equal(97.5, rig.Pal.FindPosition("Tray1:2").Volume);
                Assert.False(rig.Tp.IsRunningXcaliburSequence());
                Assert.True(rig.Vi.InstrumentHasStopped(InstrumentType.GC));
                Assert.False(rig.Tp.PrepareForRun2("raw3", file, sequence, 2, StartMode.Normal, "99", 2.5, RunFlags.None));
            }
        }

        [Fact]
        public void PrepareForRun2_HeadspaceBatchSequenceGroupsEqualRepetitions()
        {
            using (Rig rig = new Rig())
            {
                TriPlusIIMethodData method = Rig.Method(eWorkingMode.Headspace, "Incubate 60\nAspirate sampleVolume\nInject");
                method.IncubationMode = eIncubationMode.BatchSequence;
                string file = rig.SaveMethod(method);
                SequenceInfo sequence = new SequenceInfo();
                foreach (string vial in new[] { "1", "1", "2", "2", "3" })
                {
                    sequence.AddRow(sequence.RowNumbers.Count + 1, file, null, vial, 1, false);
                }

                Assert.True(rig.Tp.PrepareForRun2("raw", file, sequence, 0, StartMode.Normal, "1", 1, RunFlags.None));
                SampleInfo info = rig.Manager.TriPlusIIVirInstData.SampleInfo;
                Assert.Equal(new[] { "Tray1:1", "Tray1:2" }, info.SampleDef.SampleValueList.Select(s => s.VialID));
                Assert.Equal(2, info.Repetition);
                Assert.True(rig.Vi.StartRun());
                for (int row = 1; row < 4; row++)
                {
                    Assert.True(rig.Tp.PrepareForRun2("raw", file, sequence, row, StartMode.Normal, sequence.Vials[row], 1, RunFlags.None));
                    Assert.True(rig.Vi.StartRun());
                }
                Assert.Equal(0, info.SampleDef.Count);
                Assert.Equal(98, rig.Pal.FindPosition("Tray1:2").Volume);
            }
        }

        [Fact]
        public void PrepareForRun3_OverlappedBatchInjectFlagAndRunTimeErrors()
        {
            using (Rig rig = new Rig(configure: c => c.ErrorHandleMode = eErrorHandleMode.Pause))
            {
                TriPlusIIMethodData method = Rig.Method(eWorkingMode.Liquid, "Option Overlapped\n" + Liquid);
                TriPlusIIMethodData other = Rig.Method(eWorkingMode.Liquid, Liquid, 2);
                byte[] data = MethodUtility.Serialize(method);
                SequenceInfo sequence = new SequenceInfo();
                sequence.AddRow(1, "a", data, "1", 1, false);
                sequence.AddRow(2, "a", data, "9", 1, false);
                sequence.AddRow(3, "a", MethodUtility.Serialize(other), "3", 1, false);

                int overlapped = 0;
                Assert.Equal("", rig.Tp.PrepareForRun3(data, sequence, 1, "1", 1, false, ref overlapped, false));
                Assert.Equal(2, overlapped);
                Assert.Equal(VirInstStatus.ReadyToDownload, rig.Vi.GetStatus());
                Assert.Equal(0, rig.Manager.TriPlusIIVirInstData.SampleInfo.SampleDef.Count);

                Assert.Equal("", rig.Tp.PrepareForRun3(data, sequence, 1, "1", 1, true, ref overlapped, true));
                Assert.True(rig.Manager.TriPlusIIVirInstData.SampleInfo.IsExclusive);
                Assert.True(rig.Vi.StartRun());
                Assert.Equal("", rig.Tp.PrepareForRun3(data, sequence, 2, "9", 1, false, ref overlapped, true));
                Assert.True(rig.Vi.StartRun());   // no vial at Tray1:9: the sampler pauses on the error
                TriPlusIIStatusData status = rig.Tp.GetInstStatus();
                Assert.True(status.IsHasErrorInSequenceRun);
                Assert.Equal("Tray1:9: No vial at Tray1:9", status.LastError);
                Assert.Equal(VirInstStatus2.Paused, rig.Tp.GetStatus2());
                Assert.Equal(ResourceUtility.GetString("Service_Message_HasRunTimeError"), rig.Tp.PrepareForRun3(data, sequence, 3, "3", 1, false, ref overlapped, true));
                Assert.True(rig.Vi.StopRun());
                Assert.Equal(ResourceUtility.GetString("Service_Message_InvalidMethod"), rig.Tp.PrepareForRun3(new byte[] { 1 }, sequence, 3, "3", 1, false, ref overlapped, true));
                Assert.True(rig.Vi.Disconnect());
                Assert.Equal(ResourceUtility.GetString("Service_Message_Disconnected"), rig.Tp.PrepareForRun3(data, sequence, 3, "3", 1, false, ref overlapped, true));
            }
        }

        [Fact]
        public void PrepareForRun3_HeadspaceBatchFromALaterRowGroupsItsRepetitions()
        {
            using (Rig rig = new Rig())
            {
                TriPlusIIMethodData method = Rig.Method(eWorkingMode.Headspace, "Incubate 60\nAspirate sampleVolume\nInject");
                method.IncubationMode = eIncubationMode.BatchSequence;
                byte[] data = MethodUtility.Serialize(method);
                SequenceInfo sequence = new SequenceInfo();
                sequence.AddRow(1, "first", data, "1", 1, false);
                foreach (string vial in new[] { "2", "2", "3", "3" })
                {
                    sequence.AddRow(sequence.RowNumbers.Count + 1, "b", data, vial, 1, false);
                }

                int overlapped = 0;
                Assert.Equal("", rig.Tp.PrepareForRun3(data, sequence, 2, "2", 1, false, ref overlapped, true));
                SampleInfo info = rig.Manager.TriPlusIIVirInstData.SampleInfo;
                Assert.Equal(new[] { "Tray1:2", "Tray1:3" }, info.SampleDef.SampleValueList.Select(s => s.VialID));
                Assert.Equal(2, info.Repetition);
            }
        }

        [Fact]
        public void DownloadMethod_ScriptsAndMethodEditorData()
        {
            using (Rig rig = new Rig())
            {
                TriPlusIIMethodData method = Rig.Method(eWorkingMode.Liquid, "Option Overlapped\nAspirate sampleVolume\nInject\nWash SampleIndex");
                Assert.True(rig.Tp.DownloadMethod("Liquid1", method.GetMethodParameters(), method.MethodScript));
                Assert.False(rig.Tp.DownloadMethod("Bad", method.GetMethodParameters(), "Aspirate 20\nInject"));
                rig.Tp.AddMethodScript("Plain", Liquid);
                Assert.Equal(new[] { "Liquid1", "Plain" }, rig.Tp.GetMethodNames());
                Assert.True(rig.Tp.IsOverlappedMethod("Liquid1"));
                Assert.False(rig.Tp.IsOverlappedMethod("Plain"));
                Assert.True(rig.Tp.IsHasSampleIndexParameter("Liquid1", null));
                Assert.False(rig.Tp.IsHasSampleIndexParameter("Plain", null));

                string file = rig.SaveMethod(method);
                string cycle = null, description = null;
                IDictionary<string, TriPlusIIParameterDefinition> definitions = rig.Tp.ReadMethodScript("Liquid1", file, ref cycle, ref description);
                Assert.Equal("Liquid1", cycle);
                Assert.Equal(1.0, definitions[DefinitionManager.Method_Parameter_Sample_Volume].DefaultValue);
                byte[] editorData = rig.Tp.ReadMethodEditorData("Liquid1", file, ref cycle, ref description);
                Assert.Equal(0, method.Compare(MethodUtility.Deserialize<TriPlusIIMethodData>(editorData)));
                Assert.Null(rig.Tp.ReadMethodEditorData("Liquid1", file + "x", ref cycle, ref description));
            }
        }

        [Fact]
        public void Configuration_ModulesTraysSyringeExchangeAndSettings()
        {
            using (Rig rig = new Rig())
            {
                Assert.Contains("Agitator (Agitator) at 2", rig.Tp.GetModules());
                Assert.Equal("Agitator", rig.Tp.GetAgitatorModule().Name);
                string trays = rig.Tp.GetModuleConfiguration2();
                rig.Tp.SetModuleConfiguration2(trays.Replace("Key=\"Tray1.Positions\" Value=\"15\"", "Key=\"Tray1.Positions\" Value=\"10\""));
                int min = 0, max = 0;
                rig.Tp.GetMinMaxVial(ref min, ref max);
                Assert.Equal(25, max);
                UserControlDataPacket packet = UserControlDataPacket.FromByteArray(rig.Tp.GetModuleConfiguration());
                packet.SetValue("Tray2.TrayType", "VT32");
                packet.SetValue("Tray2.Positions", "32");
                rig.Tp.SetModuleConfiguration(packet.ToByteArray());
                Assert.Equal("VT32", rig.Tp.GetTraysForContainerName("Tray Holder 1").Last().TrayType);

                UserControlDataPacket syringe = UserControlDataPacket.FromByteArray(rig.Tp.GetSyringeConfiguration());
                Assert.Equal("10 uL 57 mm", syringe.GetValue("SyringeType"));
                syringe.SetValue("SyringeType", "100 uL 57 mm");
                syringe.SetValue("Volume", "100");
                string[] exchanged = null;
                rig.Service.SyringeExchanged += (sender, args) => exchanged = (string[])args.Data;
                rig.Tp.SetSyringeConfiguration(syringe.ToByteArray(), "ana");
                Assert.Equal(new[] { "ana", "100 uL 57 mm" }, exchanged);
                Assert.Equal("", rig.Tp.ValidateMethod2("m", Rig.Method(eWorkingMode.Liquid, Liquid, 50).GetMethodParameters(), Liquid));

                rig.Config.TriPlusType = eTriPlusType.TriPlusIIHeadspace;
                Assert.Equal("TriPlus II Headspace", rig.Tp.GetInstStatus().DeviceName);
                Assert.Equal("GC_A", UserControlDataPacket.FromByteArray(rig.Tp.GetClientConfiguration()).GetValue("GCName"));
                Assert.Equal("Idle", UserControlDataPacket.FromByteArray(rig.Tp.GetSchedulerControlCollectorDataPackage()).GetValue("State"));
            }
        }

        [Fact]
        public void BarcodesAndVials()
        {
            using (Rig rig = new Rig())
            {
                Assert.True(rig.Tp.IsBarcodeDisable());
                SampleResultInfo barcode = null;
                Assert.False(rig.Tp.GetBarcode("3", ref barcode));
                rig.Config.IsReadBarcode = true;
                rig.Vi.Disconnect();
                Assert.True(rig.Vi.Connect());
                Assert.True(rig.Tp.IsBarcodeAvailable());
                Assert.True(rig.Tp.GetBarcode("3", ref barcode));
                Assert.Equal("BC3", barcode.Barcode);
                Assert.True(rig.Tp.GetBarcode2(4, ref barcode));
                Assert.Equal("BC4", barcode.Barcode);
                rig.Pal.PlaceVial("Tray1:7", null, 10);
                Assert.False(rig.Tp.GetBarcode("Tray1:7", ref barcode));

                List<string> vials = new List<string>();
                Assert.True(rig.Tp.GetVialStrings(14, 16, ref vials));
                Assert.Equal(new[] { "Tray1:14", "Tray1:15", "Tray2:1" }, vials);
                Assert.Equal((uint)ResponseCode.OK, rig.Tp.ValidateVial("Tray2:15", null, true));
                Assert.Equal((uint)ResponseCode.FAIL, rig.Tp.ValidateVial("31", null, true));
                string next = null;
                rig.Tp.GetNextVial(ref next, "", null);
                Assert.Equal("Enter a vial number from 1 to 30.", next);
                rig.Tp.GetNextVial(ref next, "5", null);
                Assert.Equal("6", next);
                rig.Tp.GetNextVial(ref next, "Tray1:15", null);
                Assert.Equal("Tray2:1", next);
                rig.Tp.GetNextVial(ref next, "Tray2:15", null);
                Assert.Equal("1", next);
                Assert.Equal(new[] { "Tray Holder 1" }, rig.Tp.GetTrayContainerNames());

                // Barcodes of a sequence are read by an offline task built from the method validated for the run.
                TriPlusIIMethodData method = Rig.Method(eWorkingMode.Liquid, "Option Overlapped\n" + Liquid);
                rig.Tp.AddMethodScript("Liquid1", method.MethodScript);
                Assert.Equal("", rig.Tp.ValidateMethodForRun("Liquid1", method.GetMethodParameters(), method.MethodScript));
                Assert.True(rig.Tp.StartReadBarcode("2"));
                Assert.True(rig.Tp.CheckLockOperation());
                string error = null;
                SampleResultInfo[] results = null;
                Assert.True(rig.Tp.RunFinish(ref error, ref results));
                Assert.Equal("BC2", results.Single().Barcode);
                Assert.False(rig.Tp.CheckLockOperation());
            }
        }

        [Fact]
        public void OfflineRunsAndCommands()
        {
            using (Rig rig = new Rig(configure: c => c.ErrorHandleMode = eErrorHandleMode.IgnoreError))
            {
                IDictionary<string, DataValue> parameters = Rig.Method(eWorkingMode.Liquid, Liquid).GetMethodParameters();
                string error = null;
                SampleResultInfo[] results = null;
                Assert.False(rig.Tp.RunFinish(ref error, ref results));
                Assert.True(rig.Tp.StartOfflineRun("Offline", parameters, null, Liquid, new[] { "Tray1:1", "Tray1:8", "Tray1:2" }, true, 2));
                Assert.True(rig.Tp.RunFinish(ref error, ref results));
                Assert.Equal("Tray1:8: No vial at Tray1:8", error);
                Assert.Equal(new[] { 2, 0, 2 }, results.Select(r => r.Injections));

                Assert.True(rig.Tp.DownloadMethod("Liquid1", parameters, Liquid));
                Assert.True(rig.Tp.StartRunWithVials(3, 5, 1));
                Assert.True(rig.Tp.RunFinish(ref error, ref results));
                Assert.Equal(new[] { "Tray1:3", "Tray1:4", "Tray1:5" }, results.Select(r => r.Vial));
                Assert.Equal("", error);
                Assert.True(rig.Tp.DoCommand(1, null) && rig.Tp.SendOnOffCommand(1, 0, 0, 0));
            }
        }

        [Fact]
        public void ClientMonitors_SilentClientIsDroppedWithItsTerminal()
        {
            using (Rig rig = new Rig())
            {
                rig.Tp.AddClientMonitor("terminal", eMonitorType.VirtualTerminal);
                rig.Tp.AddClientMonitor("status", eMonitorType.StatusMonitor);
                Assert.True(rig.Tp.SetVirtualTerminalConnected(true));
                Assert.False(rig.Tp.SetVirtualTerminalConnected(true));
                rig.Tp.SetStatusMonitorConnected(true);

                // What the service's 60 s monitor timer does on each tick.
                rig.Manager.CheckTimerClientMonitor();
                rig.Tp.SetClientAlive("terminal");
                rig.Manager.CheckTimerClientMonitor();
                Assert.True(rig.Tp.IsVirtualTerminalConnected());
                Assert.False(rig.Tp.IsStatusMonitorConnected());
                rig.Manager.CheckTimerClientMonitor();
                Assert.False(rig.Tp.IsVirtualTerminalConnected());
                Assert.False(rig.Manager.IsSetupClientMonitor());

                rig.Tp.AddClientMonitor("barcode", eMonitorType.BarcodeClient);
                rig.Tp.RemoveClientMonitor("barcode", eMonitorType.BarcodeClient);
                Assert.False(rig.Manager.IsSetupClientMonitor());
            }
        }

        [Fact]
        public void RouterServiceAddress_IsTheFirstAddressThatAnswers()
        {
            using (Rig rig = new Rig())
            {
                TcpListener router = new TcpListener(IPAddress.Loopback, 0);
                router.Start();
                try
                {
                    rig.Manager.RouterServicePort = ((IPEndPoint)router.LocalEndpoint).Port;
                    Assert.Equal(IPAddress.Loopback.ToString(), rig.Tp.GetRouterServiceAddress(new List<IPAddress> { IPAddress.IPv6Loopback, IPAddress.Loopback }));
                }
                finally
                {
                    router.Stop();
                }
                Assert.Equal("", rig.Tp.GetRouterServiceAddress(new List<IPAddress> { IPAddress.Loopback }));
            }
        }

        [Fact]
        public void StatusService_NameWithInstanceVersionsAndLastError()
        {
            using (Rig first = new Rig())
            using (Rig third = new Rig(instanceId: 3))
            {
                ITriPlusIIStatusService status = new TriPlusIIStatusService(third.Manager);
                third.Manager.GetStatus();
                TriPlusIIStatusData data = status.GetStatus();
                Assert.Equal("TriPlus II (3)", data.DeviceName);
                Assert.Equal("2.4.1", data.FirmwareVersion);
                Assert.Equal("B", data.HardwareVersion);
                Assert.True(data.IsAlive);
                Assert.Equal("TriPlus II", ((ITriPlusIIStatusService)new TriPlusIIStatusService(first.Manager)).GetStatus().DeviceName);

                Assert.False(third.Tp.StartOfflineRun("x", null, null, "Aspirate 50\nInject", new[] { "Tray1:1" }, false, 1));
                Assert.True(third.Tp.StartOfflineRun("x", null, null, "Aspirate 1\nInject", new[] { "Tray1:9" }, false, 1));
                third.Manager.GetStatus();
                data = status.GetStatus();
                Assert.Equal("Volume 50 uL exceeds the 10 uL syringe", data.LastError);
                Assert.Equal("Task x: Finished - Tray1:9: No vial at Tray1:9", data.StatusMessage);
                third.Pal.Responding = false;
                third.Manager.GetStatus();
                Assert.False(status.GetStatus().IsAlive);
            }
        }
    }
}
