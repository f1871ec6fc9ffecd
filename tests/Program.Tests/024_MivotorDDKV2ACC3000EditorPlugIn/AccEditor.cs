using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.ACC3000.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Program.Tests.F024
{
    /// <summary>Registers its device as a pump, the way a pump plug-in does.</summary>
    [DriverID("Test.Pump")]
    public class PumpPlugIn : Ddk.IInitEditorPlugIn
    {
        public void Initialize(Ddk.IEditorPlugIn plugIn)
        {
            plugIn.System.PumpSubsystem.Pumps.Add(plugIn.System.PumpSubsystem.CreatePumpDescription((IDevice)plugIn.Symbol));
        }
    }

    /// <summary>The method editor (host stand-in and 017's runtime) with a pump and the ACC-3000 plug-in loaded.</summary>
    internal sealed class AccEditor : IDisposable
    {
        private const string Temperature =
            "<NumericProperty Name='TempCtrl' Min='0' Max='1' Digits='0'/><Struct Name='Temperature'>" +
            "<NumericProperty Name='Nominal' Min='4' Max='85' Digits='1' Unit='°C'/><NumericProperty Name='LowerLimit' Min='0' Max='85' Digits='1' Unit='°C'/>" +
            "<NumericProperty Name='UpperLimit' Min='4' Max='90' Digits='1' Unit='°C'/></Struct>" +
            "<NumericProperty Name='ReadyTempDelta' Min='0.1' Max='5' Digits='1' Unit='°C'/>";

        public static string Symbols(bool sampleTemperature, bool oven = true)
        {
            return "<SymbolTable Name='Instrument'><Device Name='Pump' DriverID='Test.Pump'><NumericProperty Name='Flow' Min='0' Max='10' Digits='3'/></Device>" +
                "<Device Name='Sampler' DriverID='" + (sampleTemperature ? "ACC-3000T" : "ACC-3000") + "'>" +
                "<NumericProperty Name='InjectMode' Min='0' Max='1' Digits='0'><Value Name='Full loop' Number='0'/><Value Name='Partial loop' Number='1'/></NumericProperty>" +
                "<NumericProperty Name='FlushVolume' Min='0' Max='500' Digits='1' Unit='µl'/><NumericProperty Name='LoopOverfill' Min='1' Max='10' Digits='1'/>" +
                "<StringProperty Name='PumpDevice'/><NumericProperty Name='SyncWithPump' Min='0' Max='1' Digits='0'/><Command Name='Inject'/>" +
                "<NumericProperty Name='LoopWashFactor' Min='0' Max='10' Digits='1'/>" +
                "<NumericProperty Name='DrawSpeed' Min='0.5' Max='50' Digits='1' Unit='µl/s'/><NumericProperty Name='WashVolume' Min='0' Max='2000' Digits='0' Unit='µl'/>" +
                (sampleTemperature ? Temperature : "") +
                "<Channel Name='Sampler_Pressure' AuditLevel='-10'/><Channel Name='Sampler_Service' AuditLevel='-20'/>" +
                "<Device Name='Tray'><NumericProperty Name='Positions' Min='1' Max='120' Digits='0'/></Device>" +
                (oven ? "<Device Name='ColumnOven'>" + Temperature + "<NumericProperty Name='EquilibrationTime' Min='0' Max='60' Digits='1' Unit='min'/>" +
                "<Channel Name='ColumnOven_Temp'/></Device>" : "") + "</Device></SymbolTable>";
        }

        public AccEditor(EditMode mode = EditMode.StandardMode, bool sampleTemperature = true, bool oven = true)
        {
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols(sampleTemperature, oven)), mode);
            Session.LoadPlugIn(typeof(PumpPlugIn).FullName + ", " + typeof(PumpPlugIn).Assembly.FullName, "Test.Pump");
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, sampleTemperature ? "ACC-3000T" : "ACC-3000");
            Session.OpenSession();
        }

        public EditorSession Session { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage[] Pages { get { return Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().ToArray(); } }

        /// <summary>Shows the page with this caption and returns it.</summary>
        public HostPage Show(string caption)
        {
            HostPage page = Pages.Single(p => p.Caption == caption);
            Session.ShowPage(page);
            return page;
        }

        public static T Control<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).Single();
        }

        /// <summary>The steps of the stage as printed (linked steps marked).</summary>
        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>())
                .Select(s => s.Text + (s.Link == null ? "" : " (linked)")).ToArray();
        }

        public void Dispose()
        {
            foreach (var page in Pages)
                page.Control.Dispose();
        }
    }
}
