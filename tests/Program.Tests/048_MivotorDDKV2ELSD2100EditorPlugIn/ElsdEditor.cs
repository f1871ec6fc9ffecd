using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.ELSD2100.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Program.Tests.F048
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the ELS-2100 plug-in loaded.</summary>
    internal sealed class ElsdEditor : IDisposable
    {
        public const string Symbols =
            "<SymbolTable Name='Instrument'><Device Name='ELSD' DriverID='Varian.ELSDDriver'>" +
            "<NumericProperty Name='LightSourceIntensity' Min='0' Max='100' Digits='0' Unit='%'/>" +
            "<NumericProperty Name='PMTGain' Min='1' Max='10' Digits='1'/>" +
            "<NumericProperty Name='SmoothWidth' Min='1' Max='50' Digits='0'/>" +
            "<Struct Name='EvaporatorTemperature'><NumericProperty Name='Nominal' Min='10' Max='120' Digits='1' Unit='°C'/></Struct>" +
            "<Struct Name='NebulizerTemperature'><NumericProperty Name='Nominal' Min='10' Max='90' Digits='1' Unit='°C'/></Struct>" +
            "<Struct Name='CarrierFlow'><NumericProperty Name='Nominal' Min='0.9' Max='3.25' Digits='2' Unit='SLM'/></Struct>" +
            "<NumericProperty Name='Standby' Min='0' Max='1' Digits='0'/><Command Name='Autozero'/>" +
            "<Channel Name='Signal'><Command Name='AcqOn'/><Command Name='AcqOff'/></Channel>" +
            "<Channel Name='Temperature' Virtual='true'/><Channel Name='Diagnostics' AuditLevel='-30'/>" +
            "</Device></SymbolTable>";

        public ElsdEditor(EditMode mode = EditMode.StandardMode)
        {
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols), mode);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "Varian.ELSDDriver");
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage Page { get { return Model.WizardPages.Cast<HostPage>().Single(); } }
        public HostDetector Detector { get { return (HostDetector)Session.System.DataAcquisition.Detectors.Single(); } }

        /// <summary>Opens the device view session (unless told not to) and shows the Channel page.</summary>
        public ElsdEditor Open(bool session = true)
        {
            if (session)
                Session.OpenSession();
            Session.ShowPage(Page);
            return this;
        }

        public T Control<T>(string name) where T : Control
        {
            return (T)Page.Control.Controls.Find(name, true).Single();
        }

        /// <summary>The steps of the stage as printed, e.g. "ELSD.PMTGain = 5.0".</summary>
        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>())
                .Select(s => (s.Parent is TimeStepNode && !((TimeStepNode)s.Parent).Time.IsInitial ? ((TimeStepNode)s.Parent).Time + " " : "") + s.Text).ToArray();
        }

        public void Dispose()
        {
            Page.Control.Dispose();
        }
    }
}
