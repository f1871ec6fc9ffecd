using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.Sequencing;
using Norrato.TOFDS.UserInterface;
using Xunit;

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class DialogTests
    {
        [Fact]
        public void QueryUserOffersTheSequencersButtonsAndReturnsTheChoice()
        {
            QueryUserEventArgs args = new QueryUserEventArgs()
            {
                Caption = "Sample 3",
                Text = "Insert vial 3|then continue",
                ProcessId = Guid.NewGuid(),
                Queue = "Queue 1",
                Buttons = new List<string> { "Continue=NextSample", "Abort" }
            };
            using (QueryUser query = new QueryUser(args))
            {
                query.Show();
                Assert.Equal("Sample 3", query.Text);
                Assert.Equal("Insert vial 3\r\nthen continue", Ui.Find<Label>(query, "labelPrompt").Text);
                Button first = Ui.Find<Button>(query, "button0");
                Assert.Equal("Continue", first.Text);
                Assert.Equal("Abort", Ui.Find<Button>(query, "button1").Text);
                first.PerformClick();
                Assert.Equal("Continue", query.ButtonSelected);
            }
        }

        [Fact]
        public void WizardGoesBackToThePageTheInstrumentAsksForAfterTheUserMovedOn()
        {
            QueryUserEventArgs args = new QueryUserEventArgs()
            {
                Caption = "Tool change",
                Text = "<WizardPage Name='Fit'><Caption>Fit the tool</Caption><Button Text='Check'>Goto:Check</Button></WizardPage>" +
                       "<WizardPage Name='Check'><Caption>Checking the tool</Caption><Button Text='Done'>Done</Button></WizardPage>"
            };
            using (QueryUser query = new QueryUser(args))
            {
                query.Show();
                Application.DoEvents();
                Label page = Ui.Find<Label>(query, "LabelPageDescription");
                Assert.Equal("Fit the tool", page.Text);
                foreach (Control c in Ui.Find<Panel>(query, "PanelButtonArray").Controls)
                    if (c is Button && c.Text == "Check")
                        ((Button)c).PerformClick();
                Assert.Equal("Checking the tool", page.Text);

                // The instrument finds the tool missing and sends the user back to the first page.
                query.UpdateArguments(new QueryUserEventArgs("<CurrentPage>Fit</CurrentPage>"));
                Assert.Equal("Fit the tool", page.Text);
            }
        }

        [Fact]
        public void InteropDialogKeepsItsParametersAndChecksTheDllsExports()
        {
            using (InteropDialog dialog = new InteropDialog())
            {
                dialog.SetParams(new ArrayList { new KeyValuePair<string, string>("Int16", "70000") });
                string type, value;
                Assert.True(dialog.Parameter(0, out type, out value));
                Assert.Equal("Int16", type);
                Assert.Equal("70000", value);

                // A DLL without the function is refused with its message.
                Ui.Find<TextBox>(dialog, "textBoxDLLName").Text = typeof(object).Assembly.Location;
                Ui.Find<TextBox>(dialog, "textBoxSourceChromatogram").Text = typeof(DialogTests).Assembly.Location;
                List<string> messages = Ui.Messages(() => Ui.Call(dialog, "OnExecuteClick", dialog, EventArgs.Empty));
                Assert.Contains(messages, m => m.Contains("not found in DLL"));
            }
        }
    }
}
