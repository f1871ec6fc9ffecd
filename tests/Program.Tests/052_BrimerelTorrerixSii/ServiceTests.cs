using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security;
using System.ServiceModel;
using Brimerel.Torrerix.Sdk.Common;
using Brimerel.Torrerix.Sii;
using Brimerel.Torrerix.Sii.Implementation;
using Brimerel.Torrerix.Sii.Interfaces;
using Mivotor.Torrerix.Common.Sii.Tunneling;
using Xunit;

namespace Program.Tests.F052
{
    [Collection("F052")]
    public class ServiceTests
    {
        private readonly SiiBinFolder m_BinFolder;

        public ServiceTests(SiiBinFolder binFolder)
        {
            m_BinFolder = binFolder;
        }

        [Fact]
        public void SmartStartupStandbyAndShutdown_RunOnTheInstrument()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                var states = new ConcurrentQueue<InjectionCollectionState>();
                control.InjectionsStatusChanged += state => states.Enqueue(state);
                Assert.Throws<SiiControlNotAllowedException>(() => control.ExecuteSmartStartup("Startup"));

                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Startup", 0.5, "0.8"), "Startup");
                Assert.True(control.ExecuteSmartStartup("Startup").IsValid);
                Assert.True(SiiLab.WaitFor(() => states.Contains(InjectionCollectionState.SmartStartupFinished) && control.InjectionsState == InjectionCollectionState.Created));
                Assert.Equal("0.8", lab.LC1.GetPropertyValues()["Pump.Flow"]);
                Assert.Throws<SiiControlNotAllowedException>(() => control.ExecuteSmartStandby());
                control.FinalizeInjectionCollection();

                Assert.True(control.ExecuteSmartStandby().IsValid);
                Assert.True(SiiLab.WaitFor(() => states.Contains(InjectionCollectionState.SmartStandbyFinished) && control.InjectionsState == InjectionCollectionState.Idle));
                Assert.Equal("0.1", lab.LC1.GetPropertyValues()["Pump.Flow"]);
                Assert.True(control.ExecuteSmartShutdown().IsValid);
                Assert.True(SiiLab.WaitFor(() => states.Contains(InjectionCollectionState.SmartShutdownFinished) && control.InjectionsState == InjectionCollectionState.Idle));
                Assert.Equal("0", lab.LC1.GetPropertyValues()["UV.Lamp"]);
                Assert.Equal("Created SmartStartupRunning SmartStartupFinished Created", string.Join(" ", states.Take(4)));
            }
        }

        [Fact]
        public void InstrumentCallback_ReportsSmartXStates_WhenTheEventCarriesAnEmptyInjection()
        {
            var callback = new InstrumentCallback();
            var states = new ConcurrentQueue<InjectionCollectionState>();
            callback.SmartXStatusChanged += states.Enqueue;

            callback.OnEventOccurred(new Mivotor.Torrerix.Instruments.Server.EventProperties { Name = "NewQueueStateExecutingSmartStartup", Instrument = "LC1", Injection = string.Empty });
            callback.OnEventOccurred(new Mivotor.Torrerix.Instruments.Server.EventProperties { Name = "NewQueueStateIdle", Instrument = "LC1", Injection = string.Empty, AdditionalData = "ExecutingSmartStartup" });

            Assert.Equal("SmartStartupRunning SmartStartupFinished", string.Join(" ", states));
        }

        [Fact]
        public void Diagnostic_ReportsStartAndResultOfTheInstrumentsTests()
        {
            using (var lab = new SiiLab())
            {
                var started = new ConcurrentQueue<DiagnosticStartInformation>();
                var finished = new ConcurrentQueue<DiagnosticEndInformation>();
                lab.Control.Diagnostic.DiagnosticStarted += started.Enqueue;
                lab.Control.Diagnostic.DiagnosticFinished += finished.Enqueue;

                lab.LC1.RunDiagnostic("LampIntensity");
                Assert.True(SiiLab.WaitFor(() => finished.Count == 1));
                lab.LC1.SetPropertyValue("UV.LampIntensity", "1200");
                lab.LC1.RunDiagnostic("LampIntensity");
                Assert.True(SiiLab.WaitFor(() => finished.Count == 2));

                Assert.Equal("Lamp intensity test", started.First().LocalizedName);
                Assert.Equal("UV.LampIntensityTest", started.First().Command);
                Assert.Equal(new[] { "OK", "FAILED" }, finished.Select(end => end.Result));
                Assert.All(finished, end => Assert.Equal("UV-8123", end.SerialNo));
                Assert.Same(started.First(), finished.First().StartInfo);
                Assert.Equal(InjectionCollectionState.Idle, lab.Control.InjectionsState);
            }
        }

        [Fact]
        public void AuditTrail_NewMessagesArriveOnce()
        {
            using (var lab = new SiiLab())
            {
                var messages = new ConcurrentQueue<string>();
                lab.Instrument.AuditTrailMessagesReceived += received => received.ToList().ForEach(message => messages.Enqueue(message.Text));
                lab.LC1.SetPropertyValue("Pump.Flow", "0.5");
                lab.LC1.SetPropertyValue("Pump.Flow", "0.6");

                Assert.True(SiiLab.WaitFor(() => messages.Contains("Pump.Flow = 0.6")));
                System.Threading.Thread.Sleep(600);
                Assert.Equal(1, messages.Count(text => text == "Pump.Flow = 0.5"));
                Assert.Equal(1, messages.Count(text => text == "Pump.Flow = 0.6"));
            }
        }

        /// <summary>A tunnel whose far end is the SII's own message dispatcher, as a remote SII would answer.</summary>
        private sealed class LoopbackTunnel : Brimerel.Torrerix.Sii.Interfaces.ISiiTunnel
        {
            public bool IsOpen { get; private set; }
            public event EventHandler<ReceivedResponseEventArgs> ReceivedResponse;
            public void Open(Uri instrumentUri) => IsOpen = true;
            public void Close() => IsOpen = false;
            public void Dispose() => IsOpen = false;
            public void PostRequest(string request) => ReceivedResponse?.Invoke(this, new ReceivedResponseEventArgs(SiiCtrl.DispatchTunneledMessage(request)));
        }

        [Fact]
        public void TunneledMessages_InvokeTheInstrumentServer_ThroughAnActivatedTunnel()
        {
            using (var lab = new SiiLab(connect: false))
            {
                var converter = new SiiMessageConverter();
                Func<SiiMessage, object> dispatch = request => converter.Deserialize(SiiCtrl.DispatchTunneledMessage(converter.Serialize(request))).ReturnValue;
                Assert.Equal(true, dispatch(new SiiMessage(SiiLab.Uri, "Instrument::CheckConnection", MessageType.Call)));
                lab.LC1.SetPropertyValue("Pump.Flow", "0.75");
                Assert.Equal(0.75, dispatch(new SiiMessage(SiiLab.Uri, "GetNumericPropertyValue", MessageType.Request, "Pump.Flow")));
                Assert.IsType<ActionNotSupportedException>(dispatch(new SiiMessage(SiiLab.Uri, "NoSuchOperation", MessageType.Request)));
                Assert.IsType<SiiTunnelException>(dispatch(new SiiMessage(new Uri("net.tcp://localhost/LC9"), "GetSequenceQueue", MessageType.Request)));

                ISiiClientInstrumentCommunication communication = SiiCtrl.GetClientInstrumentCommunication(SiiLab.Uri);
                Uri applicationUri = communication.ActivateTunnel("Lims", new LoopbackTunnel());
                Assert.Equal("/LC1/Lims", applicationUri.AbsolutePath);
                Assert.Throws<SiiControlException>(() => SiiCtrl.GetClientInstrumentCommunication(SiiLab.Uri).ActivateTunnel("Lims", new LoopbackTunnel()));
                var adapter = ((SdkScopeManager)SiiCtrl.GetSdkScopeManager()).GetSiiTunnelDispatcher().GetTunnelAdapter(applicationUri);
                adapter.Open(SiiLab.Uri);
                var queue = adapter.SendReceive(new SiiMessage(SiiLab.Uri, "GetSequenceQueue", MessageType.Request)).ReturnValue as Mivotor.Torrerix.Instruments.Server.SequenceQueue;
                Assert.Equal(Mivotor.Torrerix.Instruments.Server.QueueState.Idle, queue.State);
                communication.Dispose();
                Assert.Null(((SdkScopeManager)SiiCtrl.GetSdkScopeManager()).GetSiiTunnelDispatcher().GetTunnelAdapter(applicationUri));
            }
        }

        [Fact]
        public void SdkScopeManager_OpensTheScopeWithItsSettings_WhileReferenced()
        {
            var manager = SiiCtrl.GetSdkScopeManager();
            var password = new SecureString();
            password.AppendChar('x');
            manager.SetLogonCredentials("analyst", password);
            manager.SetSiiApplicationToken("app-token");
            manager.DiscoveryMode = SiiDiscoveryMode.UseSiiDiscovery;
            manager.SetDenyManualInject();
            var owner = new object();

            Assert.True(SiiCtrl.GetSdkScopeManager().TryAddReference(owner));
            Assert.False(manager.TryAddReference(owner));
            Assert.True(manager.CredentialsSet);
            Assert.Equal("analyst", CmSdk.Logon.UserName);
            TorrerixServiceSetup setup = CmSdkScope.Current.Setup;
            Assert.Equal("app-token", setup.SiiApplicationToken);
            Assert.False(setup.UseDiscoveryService);
            Assert.True(setup.DenyManualInject);
            using (var lab = new SiiLab())
            {
                Assert.Throws<InvalidOperationException>(() => lab.LC1.ManualInject("RA1"));
            }
            Assert.True(manager.TryRemoveReference(owner));
            Assert.Null(CmSdkScope.Current);
            manager.DiscoveryMode = SiiDiscoveryMode.UseDiscoveryService;
        }

        [Fact]
        public void AccessList_RefusesEveryToken_EvenWithAnUnsignedListInTheBinFolder()
        {
            File.WriteAllText(Path.Combine(m_BinFolder.Path, "SiiAccessList.xml"), "<AccessList><Entry Token='app-token' DriverID='LC' Info='granted' /></AccessList>");
            Assert.Throws<UnauthorizedAccessException>(() => SiiCtrl.GetAdditionalInfoFromAccessList("app-token", "LC"));
            Assert.Throws<UnauthorizedAccessException>(() => SiiCtrl.GetAdditionalInfoFromAccessList(null, "LC"));
        }

        [Fact]
        public void StartInstrumentConfiguration_StartsTheProgramFromTheBinFolder()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", path + Path.PathSeparator + output);
            System.Diagnostics.Process process = null;
            try
            {
                process = SiiCtrl.StartInstrumentConfiguration();
                string log = Path.Combine(m_BinFolder.Path, "InstrumentConfiguration.log");
                // The program creates its log, then writes its line: wait for the line.
                Assert.True(SiiLab.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Trim().Length > 0));
                Assert.EndsWith("started with: /nologo /SII", File.ReadAllText(log).Trim());
                Assert.True(process.EnableRaisingEvents);
            }
            finally
            {
                process?.Kill();
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
