using System;
using System.IO;
using System.Linq;
using Mivotor.Torrerix.Symbols;
using Xunit;
using static Program.Tests.F018.VanquishVWDDriverTests;

namespace Program.Tests.F018
{
    /// <summary>Lamps, wavelength calibration and validation, method preflight and the fluidics check.</summary>
    public class VanquishVWDMethodTests
    {
        [Fact]
        public void LampSwitchesOffAndOnAfterTheDeviceAnswers()
        {
            using (Server server = new Server(Config()))
            {
                server.Ok(server.Ddk.WriteProperty("UV.Visible_Lamp", "0"));
                Assert.Equal("VIS lamp shutdown", server.Str("UV.NotReadyCauses"));
                Assert.True(server.WaitUntil(() => server.Int("UV.Visible_Lamp") == -3), "Shutdown on the device's status package");
                Assert.True(server.WaitUntil(() => server.Int("UV.Visible_Lamp") == 0 && server.Int("UV.Ready") == 1, 20));
                Assert.Equal(1, server.Int("UV.UV_Lamp"));
                server.Ok(server.Ddk.WriteProperty("UV.Visible_Lamp", "1"));
                Assert.True(server.WaitUntil(() => server.Int("UV.Visible_Lamp") == -1), "Ignition on the device's status package");
                Assert.True(server.WaitUntil(() => server.Audited("The VIS lamp is igniting.")));
                Assert.True(server.WaitUntil(() => server.Int("UV.Visible_Lamp") == 1, 20));
            }
        }

        [Fact]
        public void WavelengthValidationAndCalibration()
        {
            using (Server server = new Server(Config()))
            {
                server.Ok(server.Ddk.RunCommand("UV.WavelengthValidation", new string[0]));
                Assert.True(server.WaitUntil(() => server.Int("UV.WavelengthVerTestResult") == (int)Brimerel.Vanquish.VWD.WvlValStatus.Passed));
                Assert.True(server.WaitUntil(() => server.Audited("Validation ok.")));
                server.Ok(server.Ddk.RunCommand("UV.WavelengthCalibration", new string[0]));
                Assert.True(server.WaitUntil(() => server.Audited("Calibration complete.")));
            }
        }

        private static string[] PreflightErrors(Server server, params string[] steps)
        {
            int before = server.Ddk.AuditTrail.Count;
            string error;
            Assert.NotNull(server.Ddk.Preflight(true, steps, out error));
            Assert.Null(error);
            return server.Ddk.AuditTrail.Skip(before).Where(a => a.Level == AuditLevel.Error).Select(a => a.Text).ToArray();
        }

        [Fact]
        public void PreflightPassesAMethodAndRefusesOneWithTheLampsOff()
        {
            using (Server server = new Server(Config()))
            {
                Assert.Empty(PreflightErrors(server, "UV_VIS_1.PeakWavelength=254", "UV.Data_Collection_Rate=10", "UV.Autozero", "UV_VIS_1.AcqOn"));
                string[] refused = PreflightErrors(server, "UV.UV_Lamp=0", "UV.Visible_Lamp=0", "UV.Autozero", "UV_VIS_1.AcqOn");
                Assert.Contains("Error: any lamp should be on for autozero.", refused);
                Assert.Contains("Error: any lamp should be on for acquisition.", refused);
            }
        }

        [Fact]
        public void DataCollectionRateProposalForTwoChannels()
        {
            using (Server server = new Server(Config()))
            {
                Func<string, bool> warned = rate =>
                {
                    int before = server.Ddk.AuditTrail.Count;
                    string error;
                    server.Ddk.Preflight(true, new[] { "UV.Data_Collection_Rate=" + rate, "UV_VIS_1.AcqOn", "UV_VIS_2.AcqOn" }, out error);
                    return server.Ddk.AuditTrail.Skip(before).Any(a => a.Text.Contains("at most 4 Hz is possible"));
                };
                Assert.True(warned("10"));
                Assert.False(warned("2"));
            }
        }

        [Fact]
        public void BaselineAndAbsorptionScansAreWrittenAsSpectra()
        {
            using (Server server = new Server(Config()))
            {
                server.Ok(server.Ddk.WriteProperties(new[] { "UV.ScanStartWavelength=200", "UV.ScanEndWavelength=400" }));
                server.Ok(server.Ddk.RunCommand("UV.ScanBaseline", new string[0]));
                Assert.True(server.WaitUntil(() => server.Ddk.Spectra.Count == 2 && server.Int("UV.Ready") == 1));
                server.Ok(server.Ddk.RunCommand("UV.Scan", new string[0]));
                Assert.True(server.WaitUntil(() => server.Ddk.Spectra.Count == 3));
                Assert.False(server.Audited("cannot scan grating"), "the detector is calibrated");
                var spectra = server.Ddk.Spectra;
                Assert.Equal(new[] { "baseline - r", "baseline - m", "absorption" }, spectra.Select(s => s.Name));
                // 200 to 400 nm in steps of 0.5 nm, after smoothing
                Assert.All(spectra, s => Assert.True(s.WavelengthMinimum == 2000 && s.WavelengthMaximum == 4000 && s.DataPoints.Length == 401));
                Assert.Contains(new System.Collections.Generic.KeyValuePair<string, string>("SignalSource", "Reference"), spectra[0].MetaData);
                // the virtual detector's scan data: lamp counts in both baselines, the sample's 0.5 AU (x 1e8) peak at 254 nm
                Assert.All(spectra.Take(2), s => Assert.True(s.DataPoints.Min() > 0));
                int[] absorption = spectra[2].DataPoints;
                Assert.Equal(2540, spectra[2].WavelengthMinimum + 5 * Array.IndexOf(absorption, absorption.Max()));
                Assert.InRange(absorption.Max(), 49000000, 51000000);
            }
        }

        [Fact]
        public void ScanSmoothingKeepsALineAndFlattensNoise()
        {
            // the scan's smoothing spline, read out on the 0.5 nm grid as ModuleScan does
            const int n = 41;
            uint[] positions = Enumerable.Range(0, n + 1).Select(i => (uint)(20000 + i * 500)).ToArray();
            double[] line = Enumerable.Range(0, n).Select(i => 100.0 + 2.0 * i).ToArray();
            double[] noisy = Enumerable.Range(0, n).Select(i => 100.0 + (i % 2 == 0 ? 10.0 : -10.0)).ToArray();
            double[] outLine = new double[81], outNoisy = new double[81];
            var spline = new CmHelpers.SmoothingSpline(n);
            spline.setLambdaLUT(positions);
            spline.setWeightsLUT(Enumerable.Repeat(0.00005, n).ToArray());
            spline.cubSplineSmooth(line, 20000, 250, 80, outLine);
            Assert.Equal(100.0 + 2.0 * 20.5, outLine[41], 6);     // 210.25 nm lies between points 20 and 21
            spline.setWeightsLUT(Enumerable.Repeat(50.0, n).ToArray());
            spline.cubSplineSmooth(noisy, 20000, 250, 80, outNoisy);
            Assert.All(outNoisy.Skip(10).Take(60), v => Assert.InRange(v, 97.0, 103.0));
        }

        [Fact]
        public void FluidicsFindsTheDualAutosamplerInFrontOfTheDetector()
        {
            string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configurations");
            using (Server withoutLinkIds = new Server(Config(dac: false)))
            {
                withoutLinkIds.Ddk.LoadInstrumentFile(Path.Combine(directory, "DualSamplerInstrument.xml"));
                // the driver asks the server for the instrument's fluidics 10 s after connecting
                Assert.True(withoutLinkIds.WaitUntil(() => withoutLinkIds.Audited("A dual autosampler injects into this detector"), 20));
            }
        }
    }
}
