using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Brimerel.Torrerix.Sii.Interfaces;
using Brimerel.Torrerix.Sii.Interfaces.Factories;
using Xunit;

namespace Program.Tests.F052
{
    [Collection("F052")]
    public class InjectionTests
    {
        private static ISiiInjection Create(ISiiInjectionControl control, string position, double volume = 10.0, string unit = "µL", string method = "Run")
        {
            return control.CreateInjection(ValueUnitPairFactory.Create(volume, unit), position, SiiInjectionType.Unknown, method, position);
        }

        [Fact]
        public void ListEdits_ReachTheServerAsTheDiffComputesThem_TakingControlBack()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Run"), "Run");
                ISiiInjection a = Create(control, "RA1"), b = Create(control, "RA2"), c = Create(control, "RA3");
                control.Injections.AddRange(new[] { a, b, c });
                lab.LC1.TakeControlAs("operator");

                control.Injections.Synchronize(new[] { a, Create(control, "RB1"), c });
                control.Injections.Insert(0, Create(control, "RB2"));
                control.Injections.Remove(a);

                Assert.Equal(new[] { "RB2", "RB1", "RA3" }, control.Injections.Select(injection => injection.Position));
                Assert.Equal(new[] { "RB2", "RB1", "RA3" }, lab.LC1.TransientInjections.Select(injection => injection.Position));
                Assert.Equal(control.Injections.Select(injection => injection.Id), lab.LC1.TransientInjections.Select(injection => injection.ReplicateId));
                Assert.NotEqual("operator", lab.LC1.UserWithControl);
                control.FinalizeInjectionCollection();
            }
        }

        [Fact]
        public void Synchronize_MovingTheFirstInjectionToTheEnd_KeepsTheOthersInPlace()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Run"), "Run");
                ISiiInjection a = Create(control, "RA1"), b = Create(control, "RA2"), c = Create(control, "RA3");
                control.Injections.AddRange(new[] { a, b, c });

                control.Injections.Synchronize(new[] { b, c, Create(control, "RA1") });

                Assert.Equal(new[] { "RA2", "RA3", "RA1" }, control.Injections.Select(injection => injection.Position));
                Assert.Equal(new[] { "RA2", "RA3", "RA1" }, lab.LC1.TransientInjections.Select(injection => injection.Position));
                Assert.Equal(control.Injections.Select(injection => injection.Id), lab.LC1.TransientInjections.Select(injection => injection.ReplicateId));
                control.FinalizeInjectionCollection();
            }
        }

        [Fact]
        public void Add_AVolumeInAUnitTheSdkCannotConvert_IsRefusedInsteadOfSentUnconverted()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Run"), "Run");

                var e = Assert.Throws<SiiControlException>(() => control.Injections.Add(Create(control, "RA1", 5.0, "ml")));
                Assert.Equal("Volume unit 'ml' could not be converted to 'µL'.", e.Message);
                Assert.Empty(control.Injections);
                Assert.Empty(lab.LC1.TransientInjections);
                control.FinalizeInjectionCollection();
            }
        }

        [Fact]
        public void InjectionList_RunsTwoInjections_WithStatusesFollowingTheQueue()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                var statuses = new ConcurrentQueue<Tuple<string, SiiInjectionStatus>>();
                var states = new ConcurrentQueue<InjectionCollectionState>();
                control.InjectionStatusChanged += (injection, status) => statuses.Enqueue(Tuple.Create(injection.Position, status));
                control.InjectionsStatusChanged += state => states.Enqueue(state);
                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Run", 1.0), "Run");
                control.Injections.Add(Create(control, "RA1"));
                control.Injections.Add(Create(control, "RA2", 0.005, "mL"));
                Assert.Equal(5.0, lab.LC1.TransientInjections[1].Volume, 6);
                Assert.True(control.Validate().IsValid);

                Assert.True(control.StartInjection(false).IsValid);
                Assert.True(SiiLab.WaitFor(() => statuses.Contains(Tuple.Create("RA1", SiiInjectionStatus.Finished))));
                Assert.True(control.StartInjection(false).IsValid);
                Assert.True(SiiLab.WaitFor(() => statuses.Contains(Tuple.Create("RA2", SiiInjectionStatus.Finished))));
                control.FinalizeInjectionCollection();

                Assert.Equal("Started Ready Injecting Running Finished", string.Join(" ", statuses.Where(item => item.Item1 == "RA1").Select(item => item.Item2)));
                Assert.Equal("Preparing Started Ready Injecting Running Finished", string.Join(" ", statuses.Where(item => item.Item1 == "RA2").Select(item => item.Item2)));
                Assert.True(SiiLab.WaitFor(() => states.LastOrDefault() == InjectionCollectionState.Idle));
                Assert.Equal("Created Running Idle", string.Join(" ", states));
                Assert.Empty(lab.LC1.TransientInjections);
                Assert.Contains(lab.LC1.AuditTrail, message => message.Text == "Inject 5 µL from RA2.");
            }
        }

        [Fact]
        public void HoldAtInjectStage_WaitsForContinue_AndAbortInterruptsTheRun()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                var statuses = new ConcurrentQueue<SiiInjectionStatus>();
                control.InjectionStatusChanged += (injection, status) => statuses.Enqueue(status);
                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Run", 20.0), "Run");
                control.Injections.Add(Create(control, "RA1"));

                control.StartInjection(true);
                Assert.True(SiiLab.WaitFor(() => statuses.Contains(SiiInjectionStatus.InjectStagePaused)));
                Assert.DoesNotContain(SiiInjectionStatus.Running, statuses);
                control.ContinueWithInjectStage();
                Assert.True(SiiLab.WaitFor(() => statuses.Contains(SiiInjectionStatus.Running)));
                control.Abort();

                Assert.True(SiiLab.WaitFor(() => statuses.Contains(SiiInjectionStatus.Interrupted)));
                Assert.Equal(InjectionCollectionState.Interrupted, control.InjectionsState);
                Assert.Throws<SiiControlNotAllowedException>(() => control.ContinueWithInjectStage());
                control.FinalizeInjectionCollection();
                Assert.Equal(InjectionCollectionState.Idle, control.InjectionsState);
            }
        }

        [Fact]
        public void ReadyCheck_RefusesAnUnknownPosition_AndTheStartInterruptsTheCollection()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Run"), "Run");
                control.Injections.Add(Create(control, "ZZ9"));

                ISiiValidationResult result = control.Validate();
                Assert.False(result.IsValid);
                Assert.Contains(result.Items, item => item.DeviceName == "Sampler" && item.Message == "Position ZZ9 does not exist.");
                Assert.False(control.StartInjection(false).IsValid);
                Assert.Equal(SiiInjectionStatus.Interrupted, control.Injections[0].Status);
                Assert.Equal(InjectionCollectionState.Interrupted, control.InjectionsState);
                control.FinalizeInjectionCollection();
            }
        }

        [Fact]
        public void Rules_CollectionIsReadOnlyUntilInitialized_AndMethodsMustBeCached()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                Assert.Throws<ReadOnlyException>(() => control.Injections.Add(null));
                Assert.Throws<SiiControlNotAllowedException>(() => Create(control, "RA1"));
                Assert.Throws<SiiControlNotAllowedException>(() => control.FinalizeInjectionCollection());

                control.InitializeInjectionCollection(null);
                Assert.Throws<SiiControlNotAllowedException>(() => control.InitializeInjectionCollection(null));
                var e = Assert.Throws<SiiControlException>(() => Create(control, "RA1", method: "Missing"));
                Assert.Equal("The instrument method Missing has not been added to the method cache.", e.Message);
                control.FinalizeInjectionCollection();
            }
        }

        [Fact]
        public void Signals_2DPointsAnd3DSpectraArriveDuringTheRun()
        {
            using (var lab = new SiiLab())
            {
                var control = lab.Control;
                var packages = new ConcurrentQueue<ISiiSignal2DDataPackage>();
                var spectra = new ConcurrentQueue<ISiiSignal3DDataPackage>();
                control.Signal2DReceived += signals => packages.Enqueue(signals["UV_VIS_1"]);
                control.Signal3DReceived += fields => fields["DAD_3D"].ForEach(spectra.Enqueue);
                control.InitializeInjectionCollection(null);
                control.AddAndCacheMethod(SiiLab.Method("Run"), "Run");
                control.Injections.Add(Create(control, "RA1"));
                control.StartInjection(false);

                Assert.True(SiiLab.WaitFor(() => packages.Any(package => package.State == SiiSignalState.Finished)));
                Assert.True(SiiLab.WaitFor(() => spectra.Any(spectrum => spectrum.State == SiiSignalState.Finished)));
                Assert.True(packages.Count > 2);
                List<double> times = packages.SelectMany(package => package.DataPoints).Select(point => point.X).ToList();
                Assert.Equal(times.OrderBy(time => time).Distinct(), times);
                Assert.Equal(2.0, times.Last(), 6);
                var apex = packages.SelectMany(package => package.DataPoints).OrderByDescending(point => point.Y).First();
                Assert.Equal(1.40, apex.X, 6);
                Assert.Equal(200.0, apex.Y, 3);
                var spectrumApex = spectra.SelectMany(spectrum => spectrum.DataPoints).OrderByDescending(point => point.Y).First();
                Assert.Equal(280.0, spectrumApex.X);
                Assert.Equal(200.0, spectrumApex.Y, 2);
                Assert.Equal("nm", spectra.First().XAxisUnit);
                Assert.True(SiiLab.WaitFor(() => control.Injections[0].Status == SiiInjectionStatus.Finished));
                control.FinalizeInjectionCollection();
            }
        }
    }
}
