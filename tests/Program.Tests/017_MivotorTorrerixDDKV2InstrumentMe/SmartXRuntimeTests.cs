using System.Linq;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.SmartX;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Program.Tests.F043;
using Xunit;
using Host = Mivotor.Torrerix.InstrumentMethod.Interfaces.SmartX;

namespace Program.Tests.F017
{
    /// <summary>017's SmartX runtime as the WPS-3000 SmartX plug-in (043) reaches it in the host stand-in.</summary>
    public class SmartXRuntimeTests
    {
        [Fact]
        public void LoadPlugInWrapsOnlySmartXPlugIns()
        {
            var runtime = new SmartXRuntime();
            Assert.Null(runtime.LoadPlugIn(typeof(object).AssemblyQualifiedName));
            Assert.Null(runtime.LoadPlugIn(typeof(Mivotor.DDK.V2.ASI100.EditorPlugIn.PlugIn).AssemblyQualifiedName));
            Assert.IsAssignableFrom<Host.IInitSmartXPlugIn>(runtime.LoadPlugIn(typeof(Mivotor.DDK.V2.WPS3000.SmartXPlugIn.PlugIn).AssemblyQualifiedName));
        }

        [Fact]
        public void StartupTasksRunOnlyForTheMethodTypesOfTheirScope()
        {
            var host = WpsSmartX.Load(WpsSmartX.Symbols());
            Assert.NotEmpty(host.Session.CreateMethod(Host.SmartXMethodType.StartInstrument).Steps("Initialization"));
            Assert.NotEmpty(host.Session.CreateMethod(Host.SmartXMethodType.StartMethodSet).Steps("Initialization"));
            SmartXMethodResult acquisition = host.Session.CreateMethod(Host.SmartXMethodType.StartAcquisition);
            Assert.Equal(new[] { "StartupMin", "StartupMax" }, acquisition.Method.Stages.Select(s => s.Definition.Name));
        }

        [Fact]
        public void ADeviceLeftOutDefinesNoStage()
        {
            var host = WpsSmartX.Load(WpsSmartX.Symbols());
            host.Session.SetSetting("Shutdown/Sampler=off");
            SmartXMethodResult shutdown = host.Session.CreateMethod(Host.SmartXType.Shutdown);
            Assert.Equal(new[] { "ShutdownMin", "ShutdownMax" }, shutdown.Method.Stages.Select(s => s.Definition.Name));
            Assert.Single(host.Session.CreateMethod(Host.SmartXType.Standby).Steps("Shutdown"));
        }

        [Fact]
        public void AFailingTaskIsReportedAsAMethodError()
        {
            var host = WpsSmartX.Load(WpsSmartX.Symbols(primeSyringe: false));
            SmartXMethodResult startup = host.Session.CreateMethod(Host.SmartXType.Startup);
            Assert.Contains("The task Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents.SamplerPurgeTask caused an error.", startup.Errors.Single().Message);
            Assert.Empty(host.Session.CreateMethod(Host.SmartXType.Shutdown).Errors);
        }
    }
}
