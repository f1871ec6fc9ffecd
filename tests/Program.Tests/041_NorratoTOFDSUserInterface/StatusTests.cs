using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class StatusTests
    {
        /// <summary>An instrument's digest: an oven temperature and a ready flag.</summary>
        private class OvenDigest : IStatusDigest
        {
            public event EventHandler StatusUpdate;
            public double Temperature = 35;
            public DPAStatus Status = DPAStatus.NotReady;
            public string InstrumentCategory { get { return "GC"; } }
            public DPAStatus StatusCode { get { return Status; } }
            public List<string> SummaryString { get { return new List<string> { "Oven " + Temperature + " C" }; } }
            public List<KeyValuePair<string, bool>> BooleanItems { get { return new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>("Ready", Status == DPAStatus.Ready) }; } }
            public List<string> Categories { get { return new List<string> { "Temperatures" }; } }
            public List<string> AllCategoryItems(string category) { return new List<string> { "GC.Oven" }; }
            public List<StatusDigestEntry> CategoryItems(string category, bool bShowAll)
            {
                return new List<StatusDigestEntry> { new StatusDigestEntry { Instrument = "GC", UntranslatedInstrument = "GC", Name = "Oven", DisplayName = "Oven", Unit = "C", Actual = Temperature, SetPoint = 250 } };
            }
            public void ActivateItem(string instrument, string name, bool bActive) { }
            public string LocalizeString(string text) { return text; }
            public void Close() { }
            public void Raise() { if (StatusUpdate != null) StatusUpdate(this, EventArgs.Empty); }
        }

        [Fact]
        public void DigestShowsTheInstrumentsValuesAndStatus()
        {
            StatusDigest digest = new StatusDigest();
            using (Form form = Ui.Host(digest, 500, 300))
            {
                OvenDigest oven = new OvenDigest();
                digest.AddDigest(oven);
                oven.Temperature = 180;
                oven.Status = DPAStatus.Ready;
                oven.Raise();
                Application.DoEvents();
                Application.DoEvents();
                Assert.Equal("Ready", Ui.Find<Label>(digest, "lblStatus").Text);
                Assert.Contains("180", Ui.Find<Label>(digest, "lblSumm1").Text);
            }
        }

        [Fact]
        public void SecondInstrumentsDigestIsStackedBelowTheFirst()
        {
            StatusDigest digest = new StatusDigest();
            using (Form form = Ui.Host(digest, 500, 300))
            {
                OvenDigest first = new OvenDigest(), second = new OvenDigest();
                digest.AddDigest(first);
                digest.AddDigest(second);
                second.Raise();
                Application.DoEvents();
                Application.DoEvents();
                Control secondReady = null;
                foreach (Control c in digest.Controls)
                    if (c.Name == "lblBool" && c.Tag == second)
                        secondReady = c;
                Assert.True(secondReady.Top > 0, "second digest's row stacked below the first");
                Assert.True(Ui.Find<Control>(digest, "gridActuals").Top >= secondReady.Bottom, "grid below the digests");
            }
        }

        [Fact]
        public void StatusBarFieldsShowTheirRows()
        {
            // The bar sizes its own window to its fields, so the fields come first.
            MiStatusBar bar = new MiStatusBar();
            bar.AddField("Instrument", BorderStyle.FixedSingle, true, true);
            bar.AddFieldRow(0, "Oven", "250 C", MiStatusBar.StatusBarIcons.TempHot, true);
            bar.AddFieldRow(0, "Flow", "1.0 ml/min", MiStatusBar.StatusBarIcons.OK, false);
            using (Form form = Ui.Host(bar, 500, 100))
            {
                bar.SetFieldRow(0, 1, "180 C", false, MiStatusBar.StatusBarIcons.TempOK, false);
                Assert.Equal(1, bar.NumberOfFields);
                Assert.Equal(1, bar.GetFieldVisibleRows(0));
                Assert.Equal("180 C", Ui.Find<Label>(bar, "lblRowRight0").Text);
            }
        }
    }
}
