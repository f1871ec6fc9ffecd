using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Program.Tests.F004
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

    /// <summary>The method editor (host stand-in and 017's runtime) with a pump and the WPS-3000 plug-in on the host's symbol files.</summary>
    internal sealed class WpsEditor : IDisposable
    {
        private bool m_Open;
        private const string Pump = "<Device Name='Pump' Type='pump' DriverID='Test.Pump'><NumericProperty Name='Flow' Min='0' Max='10' Digits='3' Unit='ml/min'/><Struct Name='%B'><NumericProperty Name='Value' Min='0' Max='100' Digits='1'/></Struct></Device></SymbolTable>";

        public static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(local) && dir != null; dir = dir.Parent)
                local = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name) : local;
            return local;
        }

        public WpsEditor(string symbols, EditMode mode = EditMode.Edit, Func<string, string> change = null)
        {
            string xml = File.ReadAllText(SymbolsFile(symbols)).Replace("</SymbolTable>", Pump);
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(change == null ? xml : change(xml)), mode);
            Session.LoadPlugIn(typeof(PumpPlugIn).FullName + ", " + typeof(PumpPlugIn).Assembly.FullName, "Test.Pump");
            var plugIn = typeof(Mivotor.DDK.V2.WPS3000.EditorPlugIn.PlugIn);
            Session.LoadPlugIn(plugIn.FullName + ", " + plugIn.Assembly.FullName, "WPS-3000");
        }

        public EditorSession Session { get; private set; }
        public HostPage[] Pages { get { return Session.EditorPages.ToArray(); } }

        /// <summary>Adds a step for the property at the initial time of the stage (or at a time of the run), as if another page had set it.</summary>
        public void Set(string path, string value, string stage = "Initial", double? minutes = null)
        {
            var symbol = (Mivotor.Torrerix.Common.Symbols.Interfaces.IProperty)Session.SymbolTable.ResolvePath(path, Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathOptions.None).ResolvedSymbol;
            var step = (PropertyStepNode)Session.Method.CreateSymbolStep(symbol);
            step.ValueExpression.ValueAsConstantString = value;
            ((StageNode)Session.Method.GetStage(stage, true, SyntaxNodeEditContext.None)).GetOrCreateTimeStepNode(minutes.HasValue ? MethodTime.FromMinutes(minutes.Value) : MethodTime.Initial, false, SyntaxNodeEditContext.None).Children.Add(step);
        }

        /// <summary>Opens the session and shows the page with this caption.</summary>
        public HostPage Show(string caption)
        {
            HostPage page = Pages.Single(p => p.Caption == caption);
            if (!m_Open)
                Session.OpenSession();
            m_Open = true;
            // As in the editor's window: the page's bindings write typed texts back.
            page.Control.CreateControl();
            Session.ShowPage(page);
            return page;
        }

        public static T Control<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).Single();
        }

        /// <summary>The steps of the stage as printed, each with its time.</summary>
        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()
                .Select(s => (t.Time.IsInitial ? "" : t.Time.Minutes.ToString(System.Globalization.CultureInfo.InvariantCulture) + ": ") + s.Text)).ToArray();
        }

        public void Dispose()
        {
            foreach (var page in Pages)
                page.Control.Dispose();
        }
    }
}
