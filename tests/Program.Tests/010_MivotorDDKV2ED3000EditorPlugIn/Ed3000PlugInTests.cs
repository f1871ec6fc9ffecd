using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Views.Gdi;
using Mivotor.DDK.V2.ED3000.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Syncfusion.Windows.Forms.Grid;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F010
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the ED-3000 plug-in loaded.</summary>
    internal sealed class EdEditor : IDisposable
    {
        public const string Symbols = "<SymbolTable Name='Instrument'><Device Name='ED' DriverID='ED-3000'>" +
            "<NumericProperty Name='Mode' Min='0' Max='1' Digits='0' Value='Integrated'><Value Name='DC' Number='0'/><Value Name='Integrated' Number='1'/></NumericProperty>" +
            "<NumericProperty Name='Electrode' Min='0' Max='2' Digits='0' Value='AgCl'><Value Name='AgCl' Number='0'/><Value Name='pH' Number='1'/><Value Name='PdH' Number='2'/></NumericProperty>" +
            "<Command Name='Waveform'><NumericParameter Name='Potential' Min='-2' Max='2' Digits='2' Unit='V'/><NumericParameter Name='Time' Min='0' Max='2' Digits='2' Unit='s'/></Command>" +
            "<Channel Name='ED_1'><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>" +
            "<Channel Name='ED_1_Total'><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>" +
            "</Device></SymbolTable>";

        public EdEditor(string electrode = "AgCl")
        {
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols.Replace("Value='AgCl'", "Value='" + electrode + "'")), EditMode.Method);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "ED-3000");
            Session.OpenSession();
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage ModePage { get { return Model.WizardPages.Cast<HostPage>().First(); } }
        public HostPage OptionsPage { get { return Model.WizardPages.Cast<HostPage>().Last(); } }

        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        public void Dispose()
        {
            ModePage.Control.Dispose();
            OptionsPage.Control.Dispose();
        }
    }

    /// <summary>Answers the message boxes a form shows (OK/Yes) and records their texts.</summary>
    internal sealed class MessageBoxes : IDisposable
    {
        private readonly Timer m_Timer = new Timer { Interval = 30 };

        public MessageBoxes(Form owner)
        {
            m_Timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != owner && f.Modal).ToList())
                {
                    // The message: the form's labels, or (Mono's message box draws it) its own text fields.
                    Texts.Add(string.Join(" ", form.Controls.Cast<Control>().Where(c => !(c is Button)).Select(c => c.Text)
                        .Concat(form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)))
                        .Where(t => !string.IsNullOrEmpty(t))));
                    Button answer = form.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.OK || b.DialogResult == DialogResult.Yes
                        || new[] { "OK", "Yes" }.Contains(b.Text.Replace("&", string.Empty)));
                    if (answer != null)
                        answer.PerformClick();
                    else
                        form.Close();
                }
            };
            m_Timer.Start();
        }

        public List<string> Texts { get; } = new List<string>();

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }

    public class Ed3000PlugInTests
    {
        private static string PlugInFolder { get { return Path.GetDirectoryName(typeof(PlugIn).Assembly.Location); } }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>What a click on the button does (the form is not shown, so its buttons take no clicks).</summary>
        private static void Click(WaveformEditor editor, string handler)
        {
            typeof(WaveformEditor).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { null, EventArgs.Empty });
        }

        private static WaveformEditor NewEditor(out GridControl grid, ElectrodeType electrode = ElectrodeType.AgCl)
        {
            var symbols = HostSymbolTable.Parse(EdEditor.Symbols);
            var symbol = new Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.SymbolFactory().GetSymbol(symbols.FindDevice("ED-3000"));
            var editor = new WaveformEditor(new WaveformHelper(PlugInFolder, (int)electrode), symbol, false);
            grid = Field<GridControl>(editor, "m_WaveformStepGrid");
            return editor;
        }

        /// <summary>Types the rows (time s, potential V, gain, ramp, integration) into an emptied grid.</summary>
        private static void Type(GridControl grid, params string[][] rows)
        {
            grid.RowCount = 0;
            foreach (string[] row in rows)
            {
                grid.RowCount++;
                for (int col = 1; col <= 5; col++)
                {
                    if (col <= 2)
                        grid[grid.RowCount, col].CellValueType = typeof(double);
                    grid[grid.RowCount, col].Text = row[col - 1];
                }
            }
        }

        [Fact]
        public void DetectorModelAndPagesAreRegistered()
        {
            using (var editor = new EdEditor())
            {
                var detector = editor.Session.System.DataAcquisition.Detectors.Single();
                Assert.Equal(new[] { "ED_1", "ED_1_Total" }, detector.Channels.Select(c => c.Name));
                Assert.Equal("ED", editor.Model.DeviceType);
                Assert.Equal("Electrochemical Detector", editor.Model.DeviceName);
                Assert.Equal(32, editor.Model.Icon.Width);
                Assert.Equal(new[] { typeof(EDModePage), typeof(AmperometryPage) }, editor.Model.WizardPages.Cast<HostPage>().Select(p => p.Control.GetType()));
                var view = editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single();
                Assert.Equal(EditorViewOrder.ProgramOptions, view.Order);
                Assert.Same(editor.OptionsPage, view.Pages.Cast<HostPage>().Single());
            }
        }

        [Fact]
        public void ModePageShowsTheOnlineModeAndWritesOneModeStep()
        {
            using (var editor = new EdEditor())
            {
                editor.Session.ShowPage(editor.ModePage);
                var integrated = (RadioButton)editor.ModePage.Control.Controls.Find("m_IntRadioButton", true).Single();
                var dc = (RadioButton)editor.ModePage.Control.Controls.Find("m_DCRadioButton", true).Single();
                Assert.True(integrated.Checked);
                Assert.Null(editor.Session.LeavePage(editor.ModePage));
                Assert.Equal(new[] { "ED.Mode = Integrated" }, editor.Steps("InstrumentSetup"));
                dc.Checked = true;
                Assert.Null(editor.Session.LeavePage(editor.ModePage));
                Assert.Equal(new[] { "ED.Mode = DC" }, editor.Steps("InstrumentSetup"));

                editor.Session.System.DataAcquisition.Detectors.Single().Selected = false;
                Assert.False(editor.ModePage.Visible);
            }
        }

        [Fact]
        public void WaveformsAreListedByElectrodeAndPdHVoltagesStayInRange()
        {
            var agCl = new WaveformHelper(PlugInFolder, (int)ElectrodeType.AgCl);
            Assert.Contains("Carbohydrates Quadruple", agCl.WaveformNames);
            Assert.DoesNotContain("Carbohydrates pH", agCl.WaveformNames);
            Assert.True(agCl.IsTemplateFile("Amino Acids"));
            var pH = new WaveformHelper(PlugInFolder, (int)ElectrodeType.pH);
            Assert.Contains("Carbohydrates pH", pH.WaveformNames);
            Assert.DoesNotContain("Amino Acids", pH.WaveformNames);

            var pdH = new WaveformHelper(PlugInFolder, (int)ElectrodeType.PdH) { SelectedWaveformName = "Carbohydrates Quadruple" };
            pdH.m_Offset = 0.5;
            pdH.RecalculateVoltage();
            Assert.Equal(new[] { -0.4, -0.4, -0.4, -2.039, -2.039, 0.1, -0.6, -0.6 }, pdH.CurrentWaveform.Coordinates.Select(c => Math.Round(c.Voltage, 3)));
        }

        [Fact]
        public void APdHDetectorsPageShiftsTheSharedWaveformsInTheEditor()
        {
            using (var editor = new EdEditor("PdH"))
            {
                editor.Session.ShowPage(editor.OptionsPage);
                var page = (AmperometryPage)editor.OptionsPage.Control;
                var symbol = new Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.SymbolFactory().GetSymbol(HostSymbolTable.Parse(EdEditor.Symbols).FindDevice("ED-3000"));
                using (var waveformEditor = new WaveformEditor(Field<WaveformHelper>(page, "m_WaveformHelper"), symbol, false))
                using (var boxes = new MessageBoxes(waveformEditor))
                {
                    GridControl grid = Field<GridControl>(waveformEditor, "m_WaveformStepGrid");
                    Field<ComboBox>(waveformEditor, "m_ComboBoxWaveform").SelectedItem = "Carbohydrates Quadruple";
                    // The template's 0.1 V (Ag/AgCl) reads 0.2 V against Pd-H.
                    Assert.Equal(0.2, double.Parse(grid[1, 2].Text), 3);
                }
            }
        }

        [Fact]
        public void EditedWaveformIsSavedPlottedAndDeleted()
        {
            GridControl grid;
            using (var editor = NewEditor(out grid))
            using (var boxes = new MessageBoxes(editor))
            {
                string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);
                var nameBox = Field<ComboBox>(editor, "m_ComboBoxWaveform");
                nameBox.Text = name;
                Type(grid, new[] { "0", "0.1", "Off", "Step", "Off" }, new[] { "0.2", "0.1", "On", "Step", "On" }, new[] { "0.4", "-0.1", "Off", "Ramp", "Off" });
                Click(editor, "OnApplyButtonClick");
                Click(editor, "OnSaveWaveformClick");
                string file = new WaveformHelper(PlugInFolder, 0).GetCustomWaveformPath(name);
                Assert.True(File.Exists(file), string.Join("; ", boxes.Texts));
                var saved = new WaveformHelper(PlugInFolder, 0) { SelectedWaveformName = name }.CurrentWaveform;
                Assert.Equal(new[] { "Off", "On", "Off" }, saved.Coordinates.Select(c => c.Gain.ToString()));
                Assert.Equal(RampStep.Ramp, saved.Coordinates[2].RampStep);

                // The plot: the curve over the integration band from 0.2 to 0.4 s.
                var viewer = Field<PlotViewer>(editor, "m_PlotViewer");
                var plot = (SimplePlotRenderable)viewer.Plot.RootRenderable;
                Assert.Equal(2, plot.PlotArea.Content.Count);
                viewer.Size = new Size(300, 200);
                using (Bitmap bitmap = viewer.RenderToBitmap())
                    Assert.Contains(Color.LightYellow.ToArgb(), Enumerable.Range(0, 300).Select(x => bitmap.GetPixel(x, 100).ToArgb()));

                nameBox.Text = name;
                Click(editor, "OnDeleteWaveformClick");
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void SaveIsRefusedWithItsMessage()
        {
            var cases = new Dictionary<string, string[][]>
            {
                // A first step after 0 is refused with the Pd-H step message (the code's choice of text).
                { "The second waveform step must have a voltage", new[] { new[] { "0.1", "0.1", "On", "Step", "On" }, new[] { "0.2", "0.1", "Off", "Step", "Off" } } },
                { "Interval", new[] { new[] { "0", "0.1", "On", "Step", "On" }, new[] { "0.005", "0.1", "Off", "Step", "Off" } } },
                { "Time must be between", new[] { new[] { "0", "0.1", "On", "Step", "On" }, new[] { "2.5", "0.1", "Off", "Step", "Off" } } },
                { "valid potential has a range from", new[] { new[] { "0", "0.1", "On", "Step", "On" }, new[] { "0.2", "3", "Off", "Step", "Off" } } },
                { "Gain region cannot be overlap.", new[] { new[] { "0", "0.1", "Off", "Step", "On" }, new[] { "0.2", "0.1", "Off", "Step", "Off" } } },
                { "Integration regions cannot overlap", new[] { new[] { "0", "0.1", "On", "Step", "Off" }, new[] { "0.2", "0.1", "Off", "Step", "Off" } } },
                { "Name cannot be empty.", null },
                { "Template name and custom waveform name cannot be the same.", null },
                { "Invalid file path.", null },
            };
            foreach (var refusal in cases)
            {
                GridControl grid;
                using (var editor = NewEditor(out grid))
                using (var boxes = new MessageBoxes(editor))
                {
                    string name = refusal.Key.StartsWith("Name") ? " " : refusal.Key.StartsWith("Template") ? "Amino Acids" : refusal.Key.StartsWith("Invalid") ? "a.b" : "Refused";
                    Field<ComboBox>(editor, "m_ComboBoxWaveform").Text = name;
                    Type(grid, refusal.Value ?? new[] { new[] { "0", "0.1", "On", "Step", "On" }, new[] { "0.2", "0.1", "Off", "Step", "Off" } });
                    Click(editor, "OnSaveWaveformClick");
                    Assert.False(File.Exists(new WaveformHelper(PlugInFolder, 0).GetCustomWaveformPath(name.Trim())));
                    Assert.True(boxes.Texts.Any(t => t.Contains(refusal.Key)), refusal.Key + " <> " + string.Join("; ", boxes.Texts));
                }
            }
        }

        [Fact]
        public void ARowWithoutTimeIsDroppedAndTheRowAfterItStillCounts()
        {
            GridControl grid;
            using (var editor = NewEditor(out grid))
            using (var boxes = new MessageBoxes(editor))
            {
                string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);
                Field<ComboBox>(editor, "m_ComboBoxWaveform").Text = name;
                Type(grid, new[] { "0", "0.1", "On", "Step", "On" }, new[] { "", "0.1", "Off", "Step", "Off" }, new[] { "0.2", "0.1", "Off", "Step", "Off" });
                grid[2, 1].CellValue = null;
                Click(editor, "OnApplyButtonClick");
                Assert.Equal(2, grid.RowCount);
                Assert.Equal(0.2, double.Parse(grid[2, 1].Text), 4);

                // Save: the time after an emptied row is still checked against the maximum (2 s).
                Type(grid, new[] { "0", "0.1", "On", "Step", "On" }, new[] { "", "0.1", "Off", "Step", "Off" }, new[] { "2.5", "0.1", "Off", "Step", "Off" });
                Click(editor, "OnSaveWaveformClick");
                Assert.False(File.Exists(new WaveformHelper(PlugInFolder, 0).GetCustomWaveformPath(name)));
                Assert.Contains(boxes.Texts, t => t.Contains("Time must be between"));
            }
        }

        [Fact]
        public void NewFileStartsWithOneDefaultRowUnderTheHeader()
        {
            GridControl grid;
            using (var editor = NewEditor(out grid))
            {
                Field<ComboBox>(editor, "m_ComboBoxWaveform").SelectedItem = "<New File>";
                Assert.Equal(1, grid.RowCount);
                Assert.Equal(new[] { "Gain Regions", "Integration Regions" }, new[] { grid[0, 3].Text, grid[0, 5].Text });
                Assert.Equal(0.0, grid[1, 1].CellValue);
            }
        }

        [Fact]
        public void ChosenWaveformBecomesWaveformStepsAtItsRetention()
        {
            using (var editor = new EdEditor())
            {
                editor.Session.ShowPage(editor.OptionsPage);
                var page = (AmperometryPage)editor.OptionsPage.Control;
                var waveform = (ComboBox)page.Controls.Find("m_ComboBoxWaveform", true).Single();
                var retention = (TextBox)page.Controls.Find("m_TextBoxRetention", true).Single();
                waveform.SelectedItem = "Carbohydrates Quadruple";
                retention.Text = "0";
                Assert.Null(page.AddWaveform());
                string[] steps = editor.Steps("Separation");
                Assert.Equal(8, steps.Length);
                Assert.Equal("ED.Waveform Potential=0.10, Time=0.00", steps[0]);
                Assert.Equal("A step with a retention of 0 already exists. Please use a different retention.", page.AddWaveform());
                retention.Text = "5";
                Assert.Equal("Selected retention higher than run time.", page.AddWaveform());
                // The run time set in the editor is the method's: a retention up to it is taken.
                editor.Session.EditMethod.RuntimeEditor.CurrentRunTime = Mivotor.Torrerix.Common.DataTypes.MethodTime.FromMinutes(10);
                Assert.Null(page.AddWaveform());
                Assert.Equal(16, editor.Steps("Separation").Length);
            }
        }
    }
}
