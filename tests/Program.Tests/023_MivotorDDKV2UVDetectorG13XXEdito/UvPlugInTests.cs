using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Xunit;
using EditMode = Mivotor.Torrerix.InstrumentMethod.Interfaces.EditMode;

namespace Program.Tests.F023
{
    public class UvPlugInTests
    {
        [Fact]
        public void InitializeRegistersDetectorChannelsAndTheChannelsPage()
        {
            using (var editor = new UvEditor())
            {
                Assert.Equal(DeviceIcon.UvDetector.ToBitmap().GetPixel(8, 8), editor.Model.Icon.ToBitmap().GetPixel(8, 8));
                // Wavelength channels first, then the 3D field; the other channel above SilentMissing to the system.
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2", "3DFIELD" }, editor.Detector.Channels.Select(c => c.Name));
                Assert.Equal("Lamp_Intensity", editor.Session.System.DataAcquisition.Channels.Single().ChannelDescription.Name);
                var view = editor.Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single();
                Assert.Equal(EditorViewOrder.Default, view.Order);
                Assert.Same(editor.Page, view.Pages.Single());
                Assert.Equal("Channels", editor.Page.Caption);
            }
        }

        [Fact]
        public void GridEditsChannelPropertiesAndActivation()
        {
            using (var editor = new UvEditor().Open())
            {
                var grid = editor.Grid;
                Assert.Equal(new[] { "Wavelength", "Bandwidth", "RefWavelength", "RefBandwidth" }, grid.Columns.Cast<DataGridViewColumn>().Skip(4).Select(c => c.HeaderText));
                grid.Rows[1].Cells["Wavelength"].Value = "254";
                grid.Rows[0].Cells["Bandwidth"].Value = "500";
                Assert.Equal("Bandwidth must be between 1 and 400 nm.", editor.Session.LeavePage(editor.Page));
                grid.Rows[0].Cells["Bandwidth"].Value = "4";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "UV.UV_VIS_2.Wavelength = 254 nm", "UV.UV_VIS_1.Bandwidth = 4 nm" }, editor.Steps("Initial"));

                grid.Rows[0].Cells[1].Value = true;
                Assert.Contains("0.000 UV.UV_VIS_1.AcqOn", editor.Steps("Separation"));
                Assert.False(grid.Columns[2].Visible);
                editor.Control<CheckBox>("m_CheckBoxEditAcqTimes").Checked = true;
                Assert.True(grid.Columns[2].Visible);
            }
            using (var editor = new UvEditor(symbols: UvEditor.G1314).Open())
                Assert.Equal(new[] { "Wavelength", "RefWavelength" }, editor.Grid.Columns.Cast<DataGridViewColumn>().Skip(4).Select(c => c.HeaderText));
        }

        [Fact]
        public void ThreeDFieldStartsDisabledWhileItsChannelIsOff()
        {
            using (var editor = new UvEditor().Open())
            {
                Assert.False((bool)editor.Grid.Rows[2].Cells[1].Value);
                Assert.False(editor.Control<TextBox>("m_TextBox3DMinWavelength").Enabled);
            }
        }

        [Fact]
        public void ThreeDFieldFollowsItsChannelAndKeepsMinimumBelowMaximum()
        {
            using (var editor = new UvEditor().Open())
            {
                var min = editor.Control<TextBox>("m_TextBox3DMinWavelength");
                Assert.Equal("[190 - 950 nm]", editor.Control<Label>("m_Range3DMinWavelength").Text);
                editor.Grid.Rows[2].Cells[1].Value = true;
                Assert.True(min.Enabled);
                editor.Grid.Rows[2].Cells[1].Value = false;
                Assert.False(min.Enabled);
                editor.Grid.Rows[2].Cells[1].Value = true;
                min.Text = "400";
                editor.Control<TextBox>("m_TextBox3DMaxWavelength").Text = "300";
                Assert.Equal("The minimum 400 must be below the maximum 300.", editor.Session.LeavePage(editor.Page));
                Assert.Empty(editor.Steps("Initial"));
                editor.Control<TextBox>("m_TextBox3DMaxWavelength").Text = "600";
                Assert.Null(editor.Session.LeavePage(editor.Page));
                Assert.Equal(new[] { "UV.3DFIELD.MinWavelength = 400 nm", "UV.3DFIELD.MaxWavelength = 600 nm" }, editor.Steps("Initial"));
            }
            using (var editor = new UvEditor(symbols: UvEditor.G1314).Open())
            {
                Assert.False(editor.Control<TextBox>("m_TextBox3DBunchwidth").Visible);
                Assert.False(editor.Control<SeparatorLine>("m_Separator3DField").Visible);
            }
        }

        [Fact]
        public void OptionsWriteStepsAndHideWhatTheDetectorLacks()
        {
            using (var editor = new UvEditor().Open())
            {
                var slit = editor.Control<ComboBox>("m_ComboBoxSlitWidth");
                Assert.Equal(new object[] { "1 nm", "4 nm" }, slit.Items.Cast<object>());
                Assert.Equal("[1 - 16 nm]", editor.Control<Label>("m_RangeSlitWidth").Text);
                slit.SelectedIndex = 1;
                editor.Control<CheckBox>("m_CheckBoxVisibleLampRequired").Checked = true;
                editor.Control<PropertyStepCheckBox>("m_CheckBoxUVLampRequired").Checked = true;
                editor.Control<PropertyStepComboBox>("m_ComboBoxPeakWidth").SelectedIndex = 1;
                Assert.Equal(new[] { "UV.SlitWidth = 4 nm", "UV.Visible_LampRequired = 1", "UV.UV_LampRequired = 1", "UV.PeakWidth = 0.1 min" }, editor.Steps("Initial"));
            }
            using (var editor = new UvEditor(symbols: UvEditor.G1314).Open())
            {
                Assert.False(editor.Control<ComboBox>("m_ComboBoxSlitWidth").Visible);
                Assert.False(editor.Control<CheckBox>("m_CheckBoxVisibleLampRequired").Visible);
            }
        }

        [Fact]
        public void CreateModeLinksAutozeroCollapsedAtBeginRun()
        {
            using (var editor = new UvEditor(EditMode.Create).Open())
                Assert.Equal(new[] { "UV.Autozero (Collapsed)" }, editor.Steps("BeginRun"));
            using (var editor = new UvEditor().Open())
                Assert.Empty(editor.Steps("BeginRun"));
        }

        [Fact]
        public void PageFollowsTheDetectorSelection()
        {
            using (var editor = new UvEditor().Open())
            {
                editor.Detector.Selected = false;
                Assert.False(editor.Page.Visible);
                Assert.Equal(false, editor.Model.Component.Enabled);
                editor.Detector.Selected = true;
                Assert.True(editor.Page.Visible);
                Assert.Equal(true, editor.Model.Component.Enabled);
            }
        }
    }
}
