using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F031
{
    public class DetectorPageTests
    {
        [Fact]
        public void UvChannelRateAndPeakWidthOnlyFromTheirLists()
        {
            var editor = new Lc200Editor(EditMode.StandardMode, "UV");
            HostPage page = editor.Show("UV_VIS_1");
            // Outside Control mode the channel is forced active and the acquisition times stay hidden.
            Assert.True(Lc200Editor.Find<CheckBox>(page, "checkBoChannelActive").Checked);
            Assert.False(Lc200Editor.Find<Panel>(page, "m_AcqControlPanel").Visible);
            var rate = Lc200Editor.Find<ComboBox>(page, "comboBoxDCR");
            Assert.Equal(new[] { "0.20", "1.00", "2.00", "5.00", "10.00", "20.00", "50.00" }, rate.Items.Cast<string>());
            rate.Text = "30";
            Assert.Equal("The value is not supported. Select one of the listed values.", editor.Session.LeavePage(page));
            Assert.DoesNotContain(editor.Steps(), s => s.Contains("Data_Collection_Rate"));
            rate.Text = "20";
            Lc200Editor.Find<ComboBox>(page, "comboBoxPW").Text = "2.5";
            Assert.Null(editor.Session.LeavePage(page));
            Assert.Contains("UV.UV_VIS_1.Data_Collection_Rate = 20.00000 Hz", editor.Steps());
            Assert.Contains("UV.UV_VIS_1.PeakWidth = 2.50 s", editor.Steps());

            var control = new Lc200Editor(EditMode.Control, "UV").Show("UV_VIS_1");
            Lc200Editor.Find<CheckBox>(control, "checkBoChannelActive").Checked = true;
            Assert.True(Lc200Editor.Find<Panel>(control, "m_AcqControlPanel").Visible);
        }

        [Fact]
        public void SignalProgramRowsAreStepsAndButtonsFollowTheGrid()
        {
            var editor = new Lc200Editor(EditMode.StandardMode, "UV");
            HostPage page = editor.Show("UV_VIS_2");
            var grid = Lc200Editor.Find<TimeGridControl>(page, "m_signalProgramGrid");
            Assert.Equal(new[] { "Time [min]", "Wavelength [nm]", "TriggerAZ" }, grid.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            grid.AddRow();
            grid.AddRow();
            grid.Grid.Rows[1].Cells[1].Value = "254";
            grid.Grid.Rows[1].Cells[0].Value = "0.5";
            grid.Grid.Rows[0].Cells[1].Value = "900";
            // A refused value is not written and disables Add and Sort until it is mended.
            Assert.True(grid.HasError);
            Assert.False(Lc200Editor.Find<Button>(page, "m_ButtonAdd").Enabled);
            grid.Grid.Rows[0].Cells[1].Value = "220";
            Assert.True(Lc200Editor.Find<Button>(page, "m_ButtonAdd").Enabled);
            grid.Grid.Rows[0].Cells[0].Value = "2";
            grid.Sort();
            Assert.Equal(new[] { 0.5, 2 }, grid.RowTimes.Select(t => t.Minutes));
            grid.Grid.ClearSelection();
            grid.Grid.Rows[1].Selected = true;
            grid.InsertRowAtSelection();
            Assert.Equal(new[] { 0.5, 1.25, 2 }, grid.RowTimes.Select(t => t.Minutes));
            grid.Grid.ClearSelection();
            grid.Grid.Rows[0].Selected = true;
            grid.RemoveSelectedRows();
            Assert.Equal(new[] { "1.250 UV.UV_VIS_2.Wavelength = 220 nm", "1.250 UV.UV_VIS_2.TriggerAZ = Off", "2.000 UV.UV_VIS_2.Wavelength = 220 nm", "2.000 UV.UV_VIS_2.TriggerAZ = Off" },
                editor.Steps().Where(s => s.Contains("Wavelength") || s.Contains("TriggerAZ")));
        }

        [Fact]
        public void DadChannelRatesAreHundredOverI()
        {
            var editor = new Lc200Editor(EditMode.StandardMode, "DAD");
            HostPage page = editor.Show("DAD_1");
            var rate = Lc200Editor.Find<ComboBox>(page, "comboBoxDCR");
            Assert.Equal(999, rate.Items.Count);
            Assert.Equal(new[] { "100.00000", "50.00000", "33.33333" }, rate.Items.Cast<string>().Take(3));
            Assert.Equal(new[] { "Time [min]", "Wavelength [nm]", "RefWavelength [nm]", "Bandwidth [nm]", "TriggerAZ" },
                Lc200Editor.Find<TimeGridControl>(page, "m_signalProgramGrid").Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
            rate.Text = "30";
            Assert.NotNull(editor.Session.LeavePage(page));
            rate.Text = "33.33333";
            Assert.Null(editor.Session.LeavePage(page));
            Assert.Contains("DAD.DAD_1.Data_Collection_Rate = 33.33333 Hz", editor.Steps());
            // The acquisition panel belongs to the Components mode here.
            Assert.False(Lc200Editor.Find<Panel>(page, "m_AcqControlPanel").Visible);
            Assert.True(Lc200Editor.Find<Panel>(new Lc200Editor(EditMode.Components, "DAD").Show("DAD_1"), "m_AcqControlPanel").Visible);
        }

        [Fact]
        public void ChannelNotActivatedLosesItsStepsAtSessionEnd()
        {
            var editor = new Lc200Editor(EditMode.Control, "UV");
            HostPage off = editor.Show("UV_VIS_1"), on = editor.Show("UV_VIS_2");
            Lc200Editor.Find<CheckBox>(on, "checkBoChannelActive").Checked = true;
            Lc200Editor.Find<TimeGridControl>(off, "m_signalProgramGrid").AddRow();
            Lc200Editor.Find<TimeGridControl>(on, "m_signalProgramGrid").AddRow();
            Assert.Contains(editor.Steps(), s => s.Contains("UV_VIS_1.Wavelength"));
            editor.Session.CloseSession();
            Assert.DoesNotContain(editor.Steps(), s => s.Contains("UV_VIS_1"));
            Assert.Contains(editor.Steps(), s => s.Contains("UV_VIS_2.Wavelength"));
        }

        [Fact]
        public void BatchUnticksAChannelByItsName()
        {
            // As the user unticks "Channel active" in the window: the channel's acquisition steps go.
            string output;
            Assert.Equal(0, Program.Tests.Shared.EditHost.Run(typeof(Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn.PELC200PlugIn), "Mivotor.GalleVan.LC200.UV.xml", out output, "--batch", "--set", "UV_VIS_1=off"));
            Assert.DoesNotContain("UV_VIS_1.Acq", output);
            Assert.Contains("UV.UV_VIS_2.AcqOff", output);
        }
    }
}
