using System.Linq;
using Mivotor.DDK.V2.WPS3000.SmartXPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Program.Tests.F043
{
    /// <summary>The Smart Startup/Shutdown host (stand-in and 017's SmartXRuntime) with the WPS-3000 plug-in.</summary>
    internal sealed class WpsSmartX
    {
        /// <summary>A WPS-3000's symbols; a null model variant leaves the value out, washBufferLoop false the command.</summary>
        public static string Symbols(string modelVariant = "1", double loop = 250, double seat = 3.1, double syringe = 250, bool primeSyringe = true)
        {
            return "<SymbolTable Name='Instrument'><Device Name='Sampler' Type='general' DriverID='WPS-3000'>" +
                "<NumericProperty Name='ModelVariant' Min='0' Max='6' Digits='0'" + (modelVariant == null ? "" : " Value='" + modelVariant + "'") + "/>" +
                "<NumericProperty Name='LoopVolume' Min='0' Max='1000' Digits='1' Value='" + loop + "'/>" +
                "<NumericProperty Name='SeatCapillaryVolume' Min='0' Max='100' Digits='1' Value='" + seat + "'/>" +
                "<NumericProperty Name='Syringe' Min='0' Max='1000' Digits='0' Value='" + syringe + "'/>" +
                "<NumericProperty Name='DispSpeed' Min='1' Max='100' Digits='1' Unit='µl/s'/>" +
                "<NumericProperty Name='WashSpeed' Min='1' Max='100' Digits='1' Unit='µl/s'/>" +
                "<NumericProperty Name='WasteSpeed' Min='1' Max='100' Digits='1' Unit='µl/s'/>" +
                (primeSyringe ? "<Command Name='PrimeSyringe'/>" : "") + "<Command Name='WashBufferLoop'/>" +
                "<Command Name='Wash'><NumericParameter Name='Volume' Min='1' Max='500' Digits='1' Unit='µl'/></Command>" +
                "</Device></SymbolTable>";
        }

        public WpsSmartX(string symbols)
        {
            Runtime = new SmartXRuntime();
            Session = new SmartXSession(Runtime, HostSymbolTable.Parse(symbols));
        }

        public SmartXRuntime Runtime { get; private set; }
        public SmartXSession Session { get; private set; }

        public static WpsSmartX Load(string symbols)
        {
            var host = new WpsSmartX(symbols);
            host.Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "WPS-3000");
            return host;
        }

        public SmartXDeviceNode Device(SmartXType type)
        {
            return Session.Settings(type).RootNode.Children.Cast<SmartXDeviceNode>().Single();
        }

        public SmartXSettingsNode Node(SmartXType type, string key)
        {
            return Session.Settings(type).RootNode.GetDepthFirstTreeEnumerable().Single(n => SmartXSession.Key(n) == key);
        }

        /// <summary>The steps the method of the type gets in its stage, as printed.</summary>
        public string[] Steps(SmartXType type, string stage)
        {
            SmartXMethodResult result = Session.CreateMethod(type);
            Xunit.Assert.Empty(result.Errors);
            return result.Steps(stage).ToArray();
        }
    }
}
