using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.ASI100.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Program.Tests.F003
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the ASI-100 plug-in loaded.</summary>
    internal sealed class AsiEditor : IDisposable
    {
        public const string Symbols =
            "<SymbolTable Name='Instrument'><Device Name='Sampler' Type='general' DriverID='ASI-100'>" +
            "<NumericProperty Name='SyringeDelay' Min='0' Max='60' Digits='1' Unit='s'/>" +
            "<NumericProperty Name='SampleHeight' Min='0' Max='20' Digits='1' Unit='mm'/>" +
            "<NumericProperty Name='DispSpeed' Min='0.5' Max='50' Digits='1' Unit='µl/s'/>" +
            "<NumericProperty Name='DrawSpeed' Min='0.5' Max='50' Digits='1' Unit='µl/s'/>" +
            "<NumericProperty Name='TempCtrl' Min='0' Max='1' Digits='0'/>" +
            "<Struct Name='Temperature' DefaultSet='Nominal'>" +
            "<NumericProperty Name='Nominal' Min='4' Max='45' Digits='1' Unit='°C'/>" +
            "<NumericProperty Name='LowerLimit' Min='0' Max='45' Digits='1' Unit='°C'/>" +
            "<NumericProperty Name='UpperLimit' Min='4' Max='50' Digits='1' Unit='°C'/></Struct>" +
            "<Command Name='Inject'><NumericParameter Name='Volume' Min='0.1' Max='100' Digits='1' Unit='µl'/></Command>" +
            "</Device></SymbolTable>";

        public AsiEditor(EditMode mode = EditMode.StandardMode)
        {
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(Symbols), mode);
            PlugIn = Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, "ASI-100");
        }

        public EditorSession Session { get; private set; }
        public HostEditorPlugIn PlugIn { get; private set; }
        public HostDeviceModel Model { get { return Session.DeviceModels.Single(); } }
        public HostPage Page { get { return Model.EditorDeviceViews.Cast<HostEditorDeviceView>().Single().Pages.Cast<HostPage>().Single(); } }

        /// <summary>Opens the session and shows the Options page (PageInitialize, page enter).</summary>
        public AsiEditor Open()
        {
            Session.OpenSession();
            Session.ShowPage(Page);
            return this;
        }

        public T Control<T>(string name) where T : Control
        {
            return (T)Page.Control.Controls.Find(name, true).Single();
        }

        /// <summary>The steps of the stage as printed, e.g. "Sampler.SyringeDelay = 2.5 s".</summary>
        public string[] Steps(string stage)
        {
            return Session.Method.Stages.Single(s => s.Definition.Name == stage).TimeSteps
                .SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        /// <summary>Adds a property step to the first time step of the stage, as the host's own script editing would.</summary>
        public Mivotor.Torrerix.InstrumentMethod.Interfaces.IPropertyStepNode AddHostStep(string path, double value, string stage = "Initial")
        {
            var node = (Mivotor.Torrerix.InstrumentMethod.Interfaces.IPropertyStepNode)Session.Method.CreateSymbolStep(Session.SymbolTable.ResolvePath(path, 0).ResolvedSymbol);
            node.ValueExpression.ValueAsConstantDouble = value;
            Session.Method.Stages.Single(s => s.Definition.Name == stage).TimeSteps.First().Children.Add(node);
            return node;
        }

        public void Dispose()
        {
            Page.Control.Dispose();
        }
    }
}
