using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.UVDetectorG13XX.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Program.Tests.F023
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the G13xx plug-in loaded.</summary>
    internal sealed class UvEditor : IDisposable
    {
        private const string Channel =
            "<Channel Name='{0}'><NumericProperty Name='Wavelength' Min='190' Max='950' Digits='0' Unit='nm'/>" +
            "<NumericProperty Name='Bandwidth' Min='1' Max='400' Digits='0' Unit='nm'/>" +
            "<NumericProperty Name='RefWavelength' Min='190' Max='950' Digits='0' Unit='nm'/>" +
            "<NumericProperty Name='RefBandwidth' Min='1' Max='400' Digits='0' Unit='nm'/><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>";

        /// <summary>A G1315: two wavelength channels, a 3D field, slit width and the visible lamp.</summary>
        public static readonly string G1315 =
            "<SymbolTable Name='Instrument'><Device Name='UV' DriverID='G1315'>" +
            string.Format(Channel, "UV_VIS_1") + string.Format(Channel, "UV_VIS_2") +
            "<Channel Name='3DFIELD'><NumericProperty Name='MinWavelength' Min='190' Max='950' Digits='0' Unit='nm'/>" +
            "<NumericProperty Name='MaxWavelength' Min='190' Max='950' Digits='0' Unit='nm'/>" +
            "<NumericProperty Name='BunchWidth' Min='1' Max='100' Digits='0' Unit='nm'/><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>" +
            "<Channel Name='Lamp_Intensity'/><Channel Name='Board_Temperature' AuditLevel='-20'/>" +
            "<NumericProperty Name='SlitWidth' Min='1' Max='16' Digits='0' Unit='nm'><Value Name='1 nm' Number='1'/><Value Name='4 nm' Number='4'/></NumericProperty>" +
            "<NumericProperty Name='PeakWidth' Min='0.01' Max='0.4' Digits='2' Unit='min'><Value Name='0.01 min' Number='0.01'/><Value Name='0.1 min' Number='0.1'/></NumericProperty>" +
            "<NumericProperty Name='UV_LampRequired' Min='0' Max='1' Digits='0'/><NumericProperty Name='Visible_LampRequired' Min='0' Max='1' Digits='0'/>" +
            "<Command Name='Autozero'/></Device></SymbolTable>";

        /// <summary>A G1314: one channel with Wavelength and RefWavelength, no 3D field, slit or visible lamp.</summary>
        public const string G1314 =
            "<SymbolTable Name='Instrument'><Device Name='VWD' DriverID='G1314'>" +
            "<Channel Name='UV_VIS_1'><NumericProperty Name='Wavelength' Min='190' Max='600' Digits='0' Unit='nm'/>" +
            "<NumericProperty Name='RefWavelength' Min='190' Max='600' Digits='0' Unit='nm'/><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>" +
            "<NumericProperty Name='PeakWidth' Min='0.01' Max='0.4' Digits='2' Unit='min'/><NumericProperty Name='UV_LampRequired' Min='0' Max='1' Digits='0'/>" +
            "<Command Name='Autozero'/></Device></SymbolTable>";

        public UvEditor(EditMode mode = EditMode.StandardMode, string symbols = null)
        {
            symbols = symbols ?? G1315;
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(symbols), mode);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, symbols == G1315 ? "G1315" : "G1314");
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage Page { get { return Model.WizardPages.Cast<HostPage>().Single(); } }
        public HostDetector Detector { get { return (HostDetector)Session.System.DataAcquisition.Detectors.Single(); } }
        public DataGridView Grid { get { return Control<Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl>("m_ChannelsGrid").Grid; } }

        public UvEditor Open()
        {
            Session.OpenSession();
            Session.ShowPage(Page);
            return this;
        }

        public T Control<T>(string name) where T : Control
        {
            return (T)Page.Control.Controls.Find(name, true).Single();
        }

        /// <summary>The steps of the stage as printed, with the time of each time step after the start.</summary>
        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>())
                .Select(s => (((TimeStepNode)s.Parent).Time.IsInitial ? "" : ((TimeStepNode)s.Parent).Time + " ") + s.Text
                    + (s.Link == null ? "" : " (" + s.Link.Position + ")")).ToArray();
        }

        public void Dispose()
        {
            Page.Control.Dispose();
        }
    }
}
