using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Brimerel.DDK.V2.Tandem.EditorPlugIn;
using Mivotor.DDK.V2.Pump3x00.EditorPlugIn;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Common.Symbols.Interfaces;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.InternalComponents.PumpComponents;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Program.Tests.F021
{
    /// <summary>The Tandem plug-in beside the dual pump (013) in the method editor (host stand-in and 017).</summary>
    public class TandemPlugInTests
    {
        private static string SymbolsFile(string name)
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)))
                    return Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
        }

        /// <summary>The Tandem device and the dual pump in one instrument, both plug-ins loaded, the session open.</summary>
        private static EditorSession Edit(EditMode mode)
        {
            var document = new XmlDocument();
            document.Load(SymbolsFile("Brimerel.SystemSolution.Tandem.xml"));
            var pump = new XmlDocument();
            pump.Load(SymbolsFile("Brimerel.Vanquish.DualPump.xml"));
            foreach (XmlElement device in pump.DocumentElement.ChildNodes.OfType<XmlElement>())
                document.DocumentElement.AppendChild(document.ImportNode(device, true));
            var session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(document.OuterXml), mode);
            session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Brimerel.SystemSolution.Tandem");
            session.LoadPlugIn(typeof(DdkPumpPlugIn).FullName + ", " + typeof(DdkPumpPlugIn).Assembly.FullName, "Brimerel.Vanquish.DualPump");
            session.OpenSession();
            // As "edit --experiment --wizard" does: the wizard's pages (013's write their default gradients) initialised in the open session.
            if (mode == EditMode.Experiment)
                session.InitializeWizardPages();
            return session;
        }

        private static HostTandemContext Context(EditorSession session)
        {
            object context = null;
            session.EditMethod.CommonPlugInData.TryGetData(new CommonPlugInDataKey("Brimerel.Tandem", "TandemContext"), ref context);
            return (HostTandemContext)context;
        }

        private static HostDeviceModel Tandem(EditorSession session)
        {
            return session.DeviceModels.Single(m => m.Symbol.Name == "Tandem");
        }

        private static T Find<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).Single();
        }

        /// <summary>A click on a button of a page that is not on screen.</summary>
        private static void Click(Button button)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });
        }

        private static string[] Steps(EditorSession session)
        {
            return session.Method.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<SymbolStepNode>().Select(s => t.Time.Minutes + ": " + s.Text)).ToArray();
        }

        [Fact]
        public void RegistersTheModelAndItsPagesByEditMode()
        {
            EditorSession session = Edit(EditMode.Default);
            HostDeviceModel model = Tandem(session);
            Assert.Equal("Connections Configuration", model.DeviceName);
            Assert.NotNull(model.Icon);
            Assert.Equal("Connections Configuration", (Context(session)).EditorViewName);
            HostEditorDeviceView view = model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single();
            Assert.Equal(Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.EditorViewOrder.AfterRS, view.Order);
            Assert.Equal(new[] { "Gradient Preview", "Consistency Check" }, view.Pages.Cast<HostPage>().Select(p => p.Caption));
            Assert.Empty(model.WizardPages.Cast<HostPage>());

            HostDeviceModel experiment = Tandem(Edit(EditMode.Experiment));
            Assert.Empty(experiment.EditorDeviceViews.Cast<HostEditorDeviceView>());
            var wizard = experiment.WizardPages.Cast<HostPage>().ToList();
            Assert.Equal(new[] { "Virtual Gradient", "Gradient Preview" }, wizard.Select(p => p.Caption));
            Assert.Equal("Calculates a virtual gradient with the specified offset value(s)", wizard[0].Description);
            Assert.All(wizard, p => Assert.Equal((int)Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.SystemWizardPageOrder.HardwareConfiguration, p.WizardPageOrder.Value));
        }

        [Fact]
        public void GradientPreviewShowsBothPumpsAndSelectsByClick()
        {
            EditorSession session = Edit(EditMode.Default);
            HostPage page = session.EditorPages.Single(p => p.Caption == "Gradient Preview");
            session.ShowPage(page);
            var analytical = Find<SelectableGradientPlot>(page, "m_AnalyticalPlot");
            var reconditioning = Find<SelectableGradientPlot>(page, "m_ReconditioningPlot");
            Assert.Equal("Analytical Pump (Pump1)", analytical.Caption);
            Assert.Equal("Reconditioning Pump (Pump2)", reconditioning.Caption);
            Assert.True(analytical.IsSelected);
            var tabs = Find<TabControlAdv>(page, "m_GradientGrids");
            // A click on the reconditioning plot goes through the host plot and 017's wrapper and selects it and its tab.
            reconditioning.Plot.EventDispatcher.DispatchMouseDown(reconditioning, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.True(reconditioning.IsSelected);
            Assert.False(analytical.IsSelected);
            Assert.Equal(1, tabs.SelectedIndex);

            var grid = (DualGradientGrid)page.Control.Controls.Find("m_ReconditioningGradientGrid", true).Single();
            Assert.Equal(string.Format("{0:F3}", 0.1234), grid.Controls.Find("m_TextBoxVoidVolume", true).Single().Text);
            Assert.Equal(string.Format("{0:F3}", 1.5), grid.Controls.Find("m_TextBoxPurgeTime", true).Single().Text);
            var table = (PumpGradientGridControl)grid.Controls.Find("m_PumpGrid", true).Single();
            Button insert = (Button)grid.Controls.Find("m_ButtonInsertRow", true).Single();
            Assert.True(insert.Enabled);
            Assert.False(grid.Controls.Find("m_ButtonDeleteRow", true).Single().Enabled);
            int rows = table.ReadRows().Count;
            // On screen, the plot is drawn again as soon as a row changes the method (not only when the page is entered again).
            var form = new Form();
            form.Controls.Add(page.Control);
            form.Show();
            int drawn = 0;
            reconditioning.Viewer.Invalidated += (s, e) => drawn++;
            Click(insert);
            Assert.Equal(rows + 1, table.ReadRows().Count);
            Assert.NotEqual(0, drawn);
            Assert.Contains("0: Pump.Pump2.Flow.Nominal = 0.000 ml/min", Steps(session));
            // The equilibration button adds the stage, and removes it again.
            Button eq = (Button)grid.Controls.Find("m_ButtonAddRemoveEqStage", true).Single();
            Click(eq);
            Assert.Contains(session.Method.Stages, s => s.Definition.Name == "Equilibration");
            Click(eq);
            Assert.DoesNotContain(session.Method.Stages, s => s.Definition.Name == "Equilibration");
            form.Dispose();
        }

        [Fact]
        public void ConsistencyIssuesAreListedAndBlockARunningMethod()
        {
            EditorSession session = Edit(EditMode.Default);
            HostPage check = session.EditorPages.Single(p => p.Caption == "Consistency Check");
            HostPage preview = session.EditorPages.Single(p => p.Caption == "Gradient Preview");
            session.ShowPage(check);
            session.ShowPage(preview);
            var list = Find<GridListControl>(check, "m_ConflictList");
            Assert.Equal(0, list.View.Rows.Count);
            // A solvent name typed on one pump's General Settings page: the page is left, the check lists the difference.
            HostPage general = session.EditorPages.Single(p => p.Caption == "General Settings" && p.Component.Symbol.Name == "Pump1");
            session.ShowPage(general);
            Find<TextBox>(general, "m_EluentB").Text = "Methanol";
            Assert.Null(session.LeavePage(general));
            Assert.Equal("Hardware Module Name", list.GetCellText(0, 1));
            Assert.Equal("Pump2", list.GetCellText(1, 1));
            Assert.Equal("Solvent %B is 'Methanol' on the analytical pump Pump1 but '' on the reconditioning pump Pump2.", list.GetCellText(1, 2));
            // Editing: no check. A running method with open issues shows the dialog (its help asks for its topic) and fails.
            Assert.Null(session.LeavePage(preview));
            session.EditMethod.Mode = EditMode.AcquisitionActive;
            string shown = null;
            EventHandler close = null;
            close = (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<ConsistencyCheckDialog>().FirstOrDefault();
                if (dialog == null)
                    return;
                Application.Idle -= close;
                shown = ((GridListControl)dialog.Controls.Find("m_ConflictList", true).Single()).GetCellText(1, 1);
                typeof(Form).GetMethod("OnHelpButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { new System.ComponentModel.CancelEventArgs() });
                dialog.Close();
            };
            Application.Idle += close;
            Assert.NotNull(session.LeavePage(preview));
            Assert.Equal("Pump2", shown);
            Assert.Equal(HelpTopicId.ConsistencyCheck, HelpManager.LastDisplayedTopic);
        }

        [Fact]
        public void SplitTimeGivenWithReturnBecomesBothPumpsGradients()
        {
            EditorSession session = Edit(EditMode.Experiment);
            // The virtual gradient is the analytical pump's: %B from 0 % at 0 min (the default row) to 100 % at 10 min, 1 ml/min.
            HostPage pump = session.WizardPages.Single(p => p.Caption == "Flow/Gradient" && p.Component.Symbol.Name == "Pump1");
            session.ShowPage(pump);
            var gradient = Find<PumpGradientGridControl>(pump, "m_GradientGrid");
            Assert.True(gradient.EnterValue("Pump1.Flow@10", "1") && gradient.EnterValue("Pump1.%B@10", "100"));
            Assert.Null(session.LeavePage(pump));
            HostPage page = session.WizardPages.First();
            session.ShowPage(page);
            var box = Find<SplitPointTextBox>(page, "m_SplitPointTextBox");
            Label error = Find<Label>(page, "m_ErrorLabel");
            MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            Action<string> enter = text => { box.Text = text; keyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Return) }); };

            enter((4.0).ToString(CultureInfo.CurrentCulture));
            Assert.Equal(string.Empty, error.Text);
            string[] steps = Steps(session);
            Assert.Contains("4: Pump.Pump1.%B.Value = 40.0 %", steps);
            Assert.Contains("0: Pump.Pump2.%B.Value = 40.0 %", steps);
            Assert.Contains("6: Pump.Pump2.%B.Value = 100.0 %", steps);
            Assert.DoesNotContain("10: Pump.Pump1.%B.Value = 100.0 %", steps);

            enter("12");
            Assert.StartsWith("The split point is invalid.", error.Text);
            enter("x");
            Assert.StartsWith("The split time is not a number.", error.Text);
            Assert.Equal(steps, Steps(session));
        }

        [Fact]
        public void EditRefusesATandemDeviceNamingAMissingPump()
        {
            string file = Path.GetTempFileName(), output;
            TextWriter error = Console.Error;
            var refusals = new StringWriter();
            Console.SetError(refusals);
            try
            {
                File.WriteAllText(file, File.ReadAllText(SymbolsFile("Brimerel.SystemSolution.Tandem.xml")).Replace("\"Pump.Pump1\"", "\"Pump.Pump9\""));
                Assert.Equal(1, Program.Tests.Shared.EditHost.Run(typeof(PlugIn), file, out output,
                    typeof(DdkPumpPlugIn).Assembly.Location, SymbolsFile("Brimerel.Vanquish.DualPump.xml"), "--mode", "Default", "--batch"));
            }
            finally
            {
                Console.SetError(error);
                File.Delete(file);
            }
            Assert.Equal("edit: The Tandem device names no pump device as AnalyticalPump." + Environment.NewLine, refusals.ToString());
        }
    }
}
