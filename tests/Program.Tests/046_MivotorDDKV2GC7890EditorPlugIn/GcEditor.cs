using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.GC7890.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Program.Tests.F046
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the GC plug-in loaded on the host's GC symbols.</summary>
    internal sealed class GcEditor : IDisposable
    {
        public GcEditor(EditMode mode = EditMode.Wizard, string driverId = "Mivotor.Agilent.GC7890")
        {
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Load(SymbolsFile(driverId + ".xml")), mode);
            Session.LoadPlugIn(typeof(PlugIn).FullName + ", " + typeof(PlugIn).Assembly.FullName, driverId);
            // As the wizard does: every page is initialised before the first is shown.
            Session.InitializeWizardPages();
            Session.OpenSession();
        }

        /// <summary>The host's symbols file: beside the tests, else in the work tree above them.</summary>
        private static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); !File.Exists(local) && dir != null; dir = dir.Parent)
                local = File.Exists(Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name)) ? Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name) : local;
            return local;
        }

        public EditorSession Session { get; private set; }
        public HostPage[] Pages { get { return Session.DeviceModels.SelectMany(m => m.WizardPages.Cast<HostPage>()).ToArray(); } }

        public HostPage Page(string caption)
        {
            return Pages.First(p => p.Caption == caption);
        }

        /// <summary>Shows the page with this caption (initialising it first) and returns it.</summary>
        public HostPage Show(string caption)
        {
            HostPage page = Page(caption);
            Session.ShowPage(page);
            return page;
        }

        public void SelectInjector(int index)
        {
            Session.System.Injectors.Injectors.Select(index, Ddk.DeviceSelectionChangeContext.UserSelection);
        }

        public static T Control<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).First();
        }

        /// <summary>The steps of the stage as printed.</summary>
        public string[] Steps(string stage)
        {
            var found = Session.Method.Stages.SingleOrDefault(s => s.Definition.Name == stage);
            return found == null ? new string[0] : found.TimeSteps.SelectMany(t => t.Children.OfType<SymbolStepNode>()).Select(s => s.Text).ToArray();
        }

        /// <summary>The timed steps of the run as "time: step".</summary>
        public string[] TimedSteps()
        {
            return Session.Method.Stages.Where(s => s.Definition.Name == "Separation").SelectMany(s => s.TimeSteps)
                .SelectMany(t => t.Children.OfType<SymbolStepNode>().Select(s => t.Time.Minutes + ": " + s.Text)).ToArray();
        }

        public void Dispose()
        {
            foreach (var page in Pages)
                page.Control.Dispose();
        }
    }
}
