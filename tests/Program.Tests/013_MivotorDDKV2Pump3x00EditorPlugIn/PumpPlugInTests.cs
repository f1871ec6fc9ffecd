using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer;
using Xunit;

namespace Program.Tests.F013
{
    /// <summary>The pump plug-ins in the method editor (host stand-in and 017) and in the transfer verb.</summary>
    public class PumpPlugInTests
    {
        /// <summary>The host's symbols file: beside the tests, else in the work tree above them.</summary>
        private static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(local) && dir != null; dir = dir.Parent)
                local = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name) : local;
            return local;
        }

        private static string SourceMethod(string name)
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "013_MivotorDDKV2Pump3x00EditorPlugIn", name));
        }

        private static EditorSession Edit(string symbols, Type plugIn, string driverId)
        {
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Load(SymbolsFile(symbols)), EditMode.StandardMode);
            session.LoadPlugIn(plugIn.FullName + ", " + plugIn.Assembly.FullName, driverId);
            return session;
        }

        private static string Transfer(string target, string source, string method, out int result, string targetXml = null)
        {
            string targetFile = target == null ? null : SymbolsFile(target);
            if (targetXml != null)
            {
                targetFile = Path.GetTempFileName();
                File.WriteAllText(targetFile, targetXml);
            }
            var output = new StringWriter();
            result = TorrerixHost.TransferVerb.Transfer(typeof(DdkPumpPlugIn).Assembly.Location, targetFile, SymbolsFile(source), SourceMethod(method), output);
            return output.ToString();
        }

        /// <summary>The transfer verb started with these files (the method's text written to one); what it printed as refusal.</summary>
        private static string Refused(string target, string source, string method, out int result)
        {
            string methodFile = Path.GetTempFileName();
            File.WriteAllText(methodFile, method);
            TextWriter error = Console.Error;
            var refusals = new StringWriter();
            Console.SetError(refusals);
            try
            {
                result = TorrerixHost.TransferVerb.Run(new[] { typeof(DdkPumpPlugIn).Assembly.Location, SymbolsFile(target), SymbolsFile(source), methodFile });
            }
            finally
            {
                Console.SetError(error);
            }
            return refusals.ToString();
        }

        private static string[] Steps(EditorSession session)
        {
            return session.Method.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        [Fact]
        public void DualPumpRegistersEachFlowUnitWithHeadsPagesAndChannels()
        {
            EditorSession session = Edit("Brimerel.Vanquish.DualPump.xml", typeof(DdkPumpPlugIn), "Brimerel.Vanquish.DualPump");
            var pumps = session.System.PumpSubsystem.Pumps.Cast<HostPumpDescription>().ToList();
            Assert.Equal(new[] { "Pump.Pump1", "Pump.Pump2" }, pumps.Select(p => p.DeviceSymbol.Path));
            // Pump1 is a high-pressure gradient unit with four solvents: heads %A,%C = 0 and %B,%D = 1.
            Assert.Equal(new[] { 0, 1, 0, 1 }, pumps[0].SolventProperties.Select(s => s.PumpHeadId));
            Assert.Equal(new[] { 0, 0 }, pumps[1].SolventProperties.Select(s => s.PumpHeadId));
            Assert.False(pumps[0].IsSynchronizable);
            Assert.Equal(2, session.System.Injectors.ReadyDevices.Count);
            HostEditorDeviceView view = session.DeviceModels.First().EditorDeviceViews.Cast<HostEditorDeviceView>().Single();
            Assert.Equal(new[] { "General Settings", "Flow/Gradient" }, view.Pages.Cast<HostPage>().Select(p => p.Caption));
            Assert.Equal("Flow/Gradient", view.DefaultPage.Caption);
            Assert.Equal(4, session.WizardPages.Count());
            // ~AuditLevel.Session as the minimum takes the pressure and the flow channel of each unit.
            Assert.Equal(4, session.System.DataAcquisition.Channels.Count());
        }

        [Fact]
        public void SinglePumpsRegisterOneUnitLegacyOnTheModule()
        {
            EditorSession quaternary = Edit("Brimerel.Vanquish.QuaternaryPump.xml", typeof(DdkPumpPlugIn), "Brimerel.Vanquish.QuaternaryPump");
            HostPumpDescription pump = quaternary.System.PumpSubsystem.Pumps.Cast<HostPumpDescription>().Single();
            Assert.Equal("Pump.Pump1", pump.DeviceSymbol.Path);
            Assert.True(pump.IsSynchronizable);
            EditorSession legacy = Edit("LPG-3x00.xml", typeof(LegacyPumpPlugIn), "LPG-3x00");
            Assert.Equal("LPG", legacy.System.PumpSubsystem.Pumps.Single().DeviceSymbol.Path);
        }

        [Fact]
        public void FlowGradientAndLimitsEnteredOnThePagesBecomeSteps()
        {
            EditorSession session = Edit("Brimerel.Vanquish.QuaternaryPump.xml", typeof(DdkPumpPlugIn), "Brimerel.Vanquish.QuaternaryPump");
            session.OpenSession();
            HostPage general = session.EditorPages.First(), gradient = session.EditorPages.Last();
            session.ShowPage(general);
            general.Control.Controls.Find("m_PressureUpperLimit", true).Single().Text = "800";
            ((TextBox)general.Control.Controls.Find("m_EluentA", true).Single()).Text = "Water";
            Assert.Null(session.LeavePage(general));
            session.ShowPage(gradient);
            var grid = (PumpGradientGridControl)gradient.Control.Controls.Find("m_GradientGrid", true).Single();
            Assert.True(grid.EnterValue("Pump1.%B@5", "40"));
            Assert.True(grid.EnterValue("Pump1.Flow@5", "0.8"));
            Assert.Null(session.LeavePage(gradient));
            // The solvents together may not exceed 100 %; the page then refuses to be left.
            grid.EnterValue("Pump1.%C@5", "70");
            Assert.Equal("The solvents together exceed 100 %.", session.LeavePage(gradient));
            session.CloseSession();
            string[] steps = Steps(session);
            Assert.Contains("Pump.Pump1.Pressure.UpperLimit = 800 bar", steps);
            Assert.Contains("Pump.Pump1.%A.Equate = Water", steps);
            // The default gradient (flow and solvents at 0 min), then the row typed at 5 min.
            Assert.Contains("Pump.Pump1.Flow.Nominal = 1.000 ml/min", steps);
            Assert.Contains("Pump.Pump1.%B.Value = 40.0 %", steps);
            Assert.Contains("Pump.Pump1.Flow.Nominal = 0.800 ml/min", steps);
            Assert.DoesNotContain("Pump.Pump1.%C.Value = 70.0 %", steps);
        }

        [Fact]
        public void UltimateSourceIsMappedTranslatedAndItsLimitsKeptInTheTargetRange()
        {
            int result;
            string output = Transfer("Brimerel.Vanquish.QuaternaryPump.xml", "Mivotor.PumpLPG3X00RS.xml", "LPGSource.txt", out result);
            Assert.Equal(0, result);
            Assert.Contains("Capability: " + TranslationCapability.Download, output);
            Assert.Contains("Target of LPGPump.LPGFlow: Pump.Pump1 (PerfectMatch)", output);
            Assert.Contains("Translate LPGPump.Standby -> (dropped)", output);
            Assert.Contains("Translate LPGPump.Brightness -> (dropped)", output);
            Assert.Contains("Translate LPGPump.AlarmOff -> Pump.MuteAlarm", output);
            // 14500 psi = 1000 bar: the lower limit stays 5 bar below the target's 1000 bar; 20000 psi is capped.
            Assert.Contains("    Pump.Pump1.Pressure.LowerLimit = 995 bar", output);
            Assert.Contains("    Pump.Pump1.Pressure.UpperLimit = 1000 bar", output);
            Assert.Contains("    Pump.Pump1.MaximumFlowRampUp = 5.00 ml/min²", output);
            Assert.Contains("    Pump.Pump1.%B.Value = 60.0 %", output);
        }

        [Fact]
        public void ATargetWithoutLowerPressureLimitStillTakesTheUpperLimit()
        {
            int result;
            string output = Transfer(null, "Mivotor.PumpLPG3X00RS.xml", "LPGSource.txt", out result,
                File.ReadAllText(SymbolsFile("Brimerel.Vanquish.QuaternaryPump.xml")).Replace("<NumericProperty Name=\"LowerLimit\" Min=\"0\" Max=\"1000\" Digits=\"0\" Unit=\"bar\" />", string.Empty));
            Assert.Equal(0, result);
            Assert.Contains("    Pump.Pump1.Pressure.UpperLimit = 1000 bar", output);
            Assert.DoesNotContain("LowerLimit = ", output.Substring(output.IndexOf("Instrument method", StringComparison.Ordinal)));
        }

        [Fact]
        public void DualTargetOffersTheOtherPumpAndWarns()
        {
            int result;
            string output = Transfer("Brimerel.Vanquish.DualPump.xml", "Mivotor.PumpLPG3X00RS.xml", "LPGSource.txt", out result);
            // An LPG source into the dual (DGP) target is one step away.
            Assert.Contains("Target of LPGPump.LPGFlow: Pump.Pump1 (GoodMatch); alternatives Pump.Pump2; warning: The pumps of the method's instrument do not match", output);
            // The whole warning: its later lines (how the pumps are mapped) follow indented.
            Assert.Contains("transferring to." + Environment.NewLine + "    The source and the target do not have one pump each", output);
        }

        [Fact]
        public void BinarySelectorsBecomeGradientStepsOfTheTargetSolvents()
        {
            int result;
            string output = Transfer("Brimerel.Vanquish.QuaternaryPump.xml", "Brimerel.Vanquish.BinaryPump.xml", "BinarySource.txt", out result);
            Assert.Equal(0, result);
            Assert.Contains("Target of BinaryPump.BinaryFlow: Pump.Pump1 (GoodMatch)", output);
            Assert.Contains("Translate BinaryPump.BinaryFlow.%B_Selector -> (dropped)", output);
            Assert.Contains("Translate BinaryPump.BinaryFlow.%A1_Equate -> (dropped)", output);
            Assert.Contains("Action: Separation: Update Pump1.%B to 0 % at 5 min; Update Pump1.%C to 40 % at 5 min; Update Pump1.%D to 0 % at 5 min", output);
            Assert.Contains("Action: Set the solvent name of %C to \"Acetonitrile\"", output);
            // The zero %D the plug-in adds unseen (empty description) is not listed.
            Assert.DoesNotContain("Action: \n", output.Replace("\r", string.Empty));
            string method = output.Substring(output.IndexOf("Instrument method", StringComparison.Ordinal));
            // Selector B1 (Methanol) runs on %B, B2 (Acetonitrile) on %C; at 5 min the gradient moves to %C.
            Assert.Contains("    Pump.Pump1.%B.Equate = Methanol", method);
            Assert.Contains("    Pump.Pump1.%C.Equate = Acetonitrile", method);
            Assert.Contains("  5.000 min\n    Pump.Pump1.%B.Value = 0.0 %\n    Pump.Pump1.%C.Value = 40.0 %", method.Replace("\r", string.Empty));
            Assert.DoesNotContain("Selector", method);
        }

        /// <summary>The quaternary target with the given part of each of the solvents %B-%D removed.</summary>
        private static string WithoutSolventPart(Func<string, string> part)
        {
            string xml = File.ReadAllText(SymbolsFile("Brimerel.Vanquish.QuaternaryPump.xml"));
            foreach (string solvent in new[] { "%B", "%C", "%D" })
            {
                int start = xml.IndexOf("<Struct Name=\"" + solvent + "\"", StringComparison.Ordinal);
                int end = xml.IndexOf("</Struct>", start, StringComparison.Ordinal) + "</Struct>".Length;
                xml = xml.Substring(0, start) + part(xml.Substring(start, end - start)) + xml.Substring(end);
            }
            return xml;
        }

        [Fact]
        public void GradientActionForAPumpWithoutBCOrDValuesFails()
        {
            int result;
            string output = Transfer(null, "Brimerel.Vanquish.BinaryPump.xml", "BinarySource.txt", out result,
                WithoutSolventPart(s => System.Text.RegularExpressions.Regex.Replace(s, "<NumericProperty Name=\"Value\"[^>]*/>", string.Empty)));
            Assert.Equal(1, result);
            Assert.Contains("Action failed: Separation: Update Pump1.%B to 20 % at 0 min", output);
        }

        [Fact]
        public void TooManySolventsForTheTargetAreReportedAndNotTranslated()
        {
            int result;
            // The target's flow maximum below the method's 1 ml/min: the flow check runs all the same.
            string output = Transfer(null, "Brimerel.Vanquish.BinaryPump.xml", "BinarySource.txt", out result,
                WithoutSolventPart(s => string.Empty).Replace("Name=\"Nominal\" Min=\"0\" Max=\"10\"", "Name=\"Nominal\" Min=\"0\" Max=\"0.5\""));
            Assert.Contains("Message Warning Pump: The target pump has too few solvent channels: the method uses 3 solvents, the pump has 1.", output);
            Assert.Contains("Message Warning Pump: The method's flow exceeds the maximum flow of the target pump.", output);
            Assert.DoesNotContain("Update Pump1", output);
        }

        [Fact]
        public void OnlyVanquishTargetsAndKnownSourcesAnswerTheCapability()
        {
            EditorSession session = Edit("Brimerel.Vanquish.QuaternaryPump.xml", typeof(DdkPumpPlugIn), "Brimerel.Vanquish.QuaternaryPump");
            HostEditorPlugIn plugIn = session.PlugIns.Single();
            Assert.Equal(TranslationCapability.None, new TransferSession(session, plugIn, plugIn.Symbol, "Mivotor.DAD3000").QueryCapability());
            Assert.Equal(TranslationCapability.Download, new TransferSession(session, plugIn, plugIn.Symbol, "Mivotor.PumpDGP3X00RS").QueryCapability());
            EditorSession ultimate = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(File.ReadAllText(SymbolsFile("Brimerel.Vanquish.QuaternaryPump.xml"))
                .Replace("Brimerel.Vanquish.QuaternaryPump", "Mivotor.PumpLPG3X00RS")), EditMode.StandardMode);
            HostEditorPlugIn ultimatePlugIn = ultimate.LoadPlugIn(typeof(DdkPumpPlugIn).FullName + ", " + typeof(DdkPumpPlugIn).Assembly.FullName, "Mivotor.PumpLPG3X00RS");
            Assert.Equal(TranslationCapability.None, new TransferSession(ultimate, ultimatePlugIn, ultimatePlugIn.Symbol, "Brimerel.Vanquish.BinaryPump").QueryCapability());
        }

        [Fact]
        public void ASourceDeviceNamedLikeATargetDeviceIsRefusedOnOneLine()
        {
            int result;
            // The target's symbols as the source too: its device Pump has the name of the target's.
            string error = Refused("Brimerel.Vanquish.QuaternaryPump.xml", "Brimerel.Vanquish.QuaternaryPump.xml", SourceMethod("LPGSource.txt"), out result);
            Assert.Equal(1, result);
            Assert.Equal("transfer: The source device Pump has the name of a target device." + Environment.NewLine, error);
        }

        [Fact]
        public void ASourceMethodNamingASymbolTheSourceLacksIsRefusedOnOneLine()
        {
            int result;
            string error = Refused("Brimerel.Vanquish.QuaternaryPump.xml", "Mivotor.PumpLPG3X00RS.xml",
                SourceMethod("LPGSource.txt").Replace("Pressure.LowerLimit", "Pressure.LowestLimit"), out result);
            Assert.Equal(1, result);
            Assert.Equal("transfer: The source symbols have no LPGPump.LPGFlow.Pressure.LowestLimit." + Environment.NewLine, error);
        }
    }
}
