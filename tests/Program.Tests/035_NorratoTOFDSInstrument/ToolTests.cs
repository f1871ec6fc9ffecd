using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BonanzaTDSimulator;
using Microsoft.Win32;
using Norrato.TOFDS;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    public class ToolTests
    {
        public ToolTests() { Td.Init(); }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void SplitRatioCalculatorWorksOutTheRatios()
        {
            SplitRatioCalculator.RatioVariable[] stage = new[]
            {
                new SplitRatioCalculator.RatioVariable("Trap", "TrapFlow", 2, true, SplitRatioCalculator.FieldTypes.TubeTrap),
                new SplitRatioCalculator.RatioVariable("Split", "SplitFlow", 18, true, SplitRatioCalculator.FieldTypes.TubeSplit),
                new SplitRatioCalculator.RatioVariable("Trap split", "TrapSplitFlow", 13.5, true, SplitRatioCalculator.FieldTypes.TrapSplit),
            };
            using (SplitRatioCalculator calc = new SplitRatioCalculator(new List<KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>> { new KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>("Desorb", stage) }, false, 1.5, new Provider(), true))
            {
                Assert.Equal(10m, Field<NumericUpDown>(calc, "numericUpDownInletRatio").Value);
                Assert.Equal(10m, Field<NumericUpDown>(calc, "numericUpDownOutletRatio").Value);
                Assert.Equal(100m, Field<NumericUpDown>(calc, "numericUpDownTotalRatio").Value);
            }
        }

        [Fact]
        public void SystemInformationReportsTheInstrument()
        {
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            string report = e.Key.CreateSysInfoFile("Checked by test", false, false);
            Assert.Contains("Checked by test", report);
            Assert.Contains("Unity", report);
            e.Key.Close();
        }

        [Fact]
        public void ModeEditorSavesTheModeFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(Preferences.ApplicationFolder, "Modes", "Standard.xml"), file);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Norrato International\TOFDS\Settings"))
                key.SetValue("MRUBonanzaMode", file);
            File.WriteAllText(file, File.ReadAllText(file).Replace("Sample data", "Edited"));
            using (ModeEditorForm form = new ModeEditorForm(Norrato.TOFDS.Instrument.BonanzaTDInstrument.OPT_BASE))
            {
                File.Delete(file);
                Field<ToolStripButton>(form, "toolStripButtonSave").PerformClick();
            }
            XmlDocument saved = new XmlDocument();
            saved.Load(file);
            Assert.NotNull(saved.SelectSingleNode("//Step[@name='Desorb']"));
            Assert.NotNull(saved.SelectSingleNode("//Field[@name='OvenTemperature']"));
        }

        [Fact]
        public void SplitRatioCalculatorKeepsTheEditedFlows()
        {
            SplitRatioCalculator.RatioVariable[] desorb = new[] { new SplitRatioCalculator.RatioVariable("Trap", "TrapFlow", 2, true, SplitRatioCalculator.FieldTypes.TubeTrap) };
            SplitRatioCalculator.RatioVariable[] purge = new[] { new SplitRatioCalculator.RatioVariable("Trap", "PurgeFlow", 5, true, SplitRatioCalculator.FieldTypes.TubeTrap) };
            using (SplitRatioCalculator calc = new SplitRatioCalculator(new List<KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>> { new KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>("Desorb", desorb), new KeyValuePair<string, SplitRatioCalculator.RatioVariable[]>("Purge", purge) }, false, 1.5, new Provider(), true))
            {
                NumericUpDown trap = Field<NumericUpDown>(calc, "numericUpDownTrapTubeDesorb");
                trap.Value = 3;
                Field<ComboBox>(calc, "comboBoxSampleStages").SelectedIndex = 1;
                Assert.Equal(3, desorb[0].Value);
                trap.Value = 7;
                typeof(SplitRatioCalculator).GetMethod("OnOkClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(calc, new object[] { null, EventArgs.Empty });
                Assert.Equal(7, purge[0].Value);
            }
        }

        [Fact]
        public void SchematicShowsTheStatesTheEngineReports()
        {
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            using (SchematicForm form = new SchematicForm(Norrato.TOFDS.Instrument.BonanzaTDInstrument.OPT_BASE, e.Key, "", null))
            {
                form.Show();
                Application.DoEvents();
                AxSCHEMATICDISPLAYLib.AxSchematicDisplay display = Field<AxSCHEMATICDISPLAYLib.AxSchematicDisplay>(form, "axSchematicDisplay");
                Assert.NotNull(display.OcxState);
                Assert.Contains("Valve1", display.getState());
                e.Value.SetStatus("Unity.Valve1.ValvePos", "1");
                Assert.True(Td.WaitUntil(() => { Application.DoEvents(); return display.getState().Contains("<ValvePos>1</ValvePos>"); }));
            }
            e.Key.Close();
        }

        [Fact]
        public void ModeEditorSavesAStepNameWithAnAmpersand()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, File.ReadAllText(Path.Combine(Preferences.ApplicationFolder, "Modes", "Standard.xml")).Replace("<Step name=\"Desorb\">", "<Step name=\"Desorb &amp; cool\">"));
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Norrato International\TOFDS\Settings"))
                key.SetValue("MRUBonanzaMode", file);
            using (ModeEditorForm form = new ModeEditorForm(Norrato.TOFDS.Instrument.BonanzaTDInstrument.OPT_BASE))
            {
                File.Delete(file);
                Field<ToolStripButton>(form, "toolStripButtonSave").PerformClick();
            }
            XmlDocument saved = new XmlDocument();
            saved.Load(file);
            Assert.NotNull(saved.SelectSingleNode("//Step[@name='Desorb & cool']"));
        }
    }
}
