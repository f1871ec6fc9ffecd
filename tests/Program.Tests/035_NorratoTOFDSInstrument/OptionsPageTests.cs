using System.IO;
using System.Linq;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Norrato.TOFDS.UserInterface;
using Xunit;

namespace Program.Tests.F035
{
    public class OptionsPageTests
    {
        public OptionsPageTests() { Td.Init(); }

        private static T Find<T>(Control page, string name) where T : Control
        {
            return page.Controls.Find(name, true).Cast<T>().Single();
        }

        [Fact]
        public void MaintenanceCounterPageStoresItsInterval()
        {
            MaintenanceCounterOptions page = new MaintenanceCounterOptions();
            Assert.Equal("Norrato.TOFDS.Instrument.BonanzaTDInstrument", page.InstrumentConfigured);
            Control interval = (Control)typeof(MaintenanceCounterOptions).GetField("nudMaintenanceWarnings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
            interval.Text = "120";
            Assert.True(page.IsConfigurationChanged);
            page.ApplyChanges();
            Assert.Equal("120", Preferences.GlobalSetting("GlobalConfigurableItems.MaintenanceInterval"));
            Assert.False(page.IsConfigurationChanged);
        }

        [Fact]
        public void SamplingIntervalFollowsItsSettingWhileTheLicenceSwitchStaysOff()
        {
            Preferences.UpdateGlobalSetting("GlobalConfigurableItems.SelectSampleInterval", "1");
            SequenceControlOptions page = new SequenceControlOptions();
            Assert.True(Find<CheckBox>(page, "checkBoxInterval").Checked);
            Assert.Equal("False", Preferences.GlobalSetting("GlobalConfigurableItems.EnableSampleInterval"));
            Preferences.UpdateGlobalSetting("GlobalConfigurableItems.SelectSampleInterval", "0");
            Assert.False(Find<CheckBox>(new SequenceControlOptions(), "checkBoxInterval").Checked);
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));
        }

        private static string Option(string name)
        {
            return Options.GetOptions(BonanzaTDInstrument.OPT_BASE).GetConfigOption(name, "");
        }

        [Fact]
        public void ReportingPageListsTheModesAuditItems()
        {
            ReportingOptions page = new ReportingOptions(BonanzaTDInstrument.OPT_BASE, "");
            page.SetSequenceEngine(null);
            CheckBox item = All(page).OfType<CheckBox>().First(c => c.Text == "Desorb Temp");
            item.Checked = !item.Checked;
            Assert.True(page.IsConfigurationChanged);
            page.ApplyChanges();
            Assert.Equal(item.Checked, Options.GetOptions(BonanzaTDInstrument.OPT_BASE).GetReportOnField("Desorb Temp"));
        }

        [Fact]
        public void SequencePageStoresTheGcCycleSkip()
        {
            SequenceOptions page = new SequenceOptions(BonanzaTDInstrument.OPT_BASE, "");
            CheckBox skip = Find<CheckBox>(page, "checkBoxGCCycleSkip");
            skip.Checked = !skip.Checked;
            Assert.True(page.IsConfigurationChanged);
            page.ApplyChanges();
            Assert.Equal(skip.Checked.ToString(), Option("GCCycleSkip"));
        }

        [Fact]
        public void StandbyPageStoresItsTimeout()
        {
            StandbySettings page = new StandbySettings();
            page.SetSequenceEngine(null);
            Find<TextBox>(page, "txtMethod").Text = "Trap conditioning"; // else a message box asks for a method
            NumericUpDown timeout = Find<NumericUpDown>(page, "numStandbyTimeout");
            timeout.Value = timeout.Value == 30 ? 31 : 30;
            page.ApplyChanges();
            Options options = (Options)typeof(StandbySettings).GetField("m_arrOptions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);
            Assert.Equal(timeout.Value.ToString(), options.GetConfigOption("StandbySettings_StandbyTimeout", ""));
        }

        [Fact]
        public void TemperatureLimitsPageStoresALimit()
        {
            Directory.CreateDirectory(Preferences.AppDataFolder);
            File.Copy(Path.Combine(Preferences.ApplicationFolder, "AppData", "MethodLimits.xml"), Preferences.AppDataPath("MethodLimits.xml"), true);
            TemperatureMethodLimitsOptions page = new TemperatureMethodLimitsOptions(BonanzaTDInstrument.OPT_BASE, "");
            page.SetSequenceEngine(null);
            NumericDoubleUpDown upper = Find<NumericDoubleUpDown>(page, "nudUpperOvenTemperature");
            upper.Value = upper.Value == 300 ? 301 : 300;
            Assert.True(page.IsConfigurationChanged);
            page.ApplyChanges();
            Assert.Equal(upper.Value.ToString(), Option((string)upper.Tag));
        }
    }
}
