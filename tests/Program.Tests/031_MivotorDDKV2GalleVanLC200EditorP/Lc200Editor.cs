using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.DDK.V2.GalleVan.LC200.EditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation;
using Mivotor.Torrerix.InstrumentMethod.Host;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;

namespace Program.Tests.F031
{
    /// <summary>The method editor (host stand-in and 017's runtime) with the LC200 plug-in loaded once per module.</summary>
    internal sealed class Lc200Editor
    {
        /// <summary>Loads the plug-in for each module ("Pump", "AS", "Oven", "UV", "DAD", "IsoPump": the host's symbols files) into one method.</summary>
        public Lc200Editor(EditMode mode, params string[] modules)
        {
            var document = new System.Xml.XmlDocument();
            document.LoadXml("<SymbolTable Name='Instrument'/>");
            foreach (string module in modules)
            {
                var file = new System.Xml.XmlDocument();
                file.Load(SymbolsFile("Mivotor.GalleVan.LC200." + module + ".xml"));
                foreach (System.Xml.XmlElement device in file.DocumentElement.ChildNodes.OfType<System.Xml.XmlElement>())
                    document.DocumentElement.AppendChild(document.ImportNode(device, true));
            }
            Session = new EditorSession(new EditorRuntime(), HostSymbolTable.Parse(document.OuterXml), mode);
            foreach (string module in modules)
                Session.LoadPlugIn(typeof(PELC200PlugIn).FullName + ", " + typeof(PELC200PlugIn).Assembly.FullName,
                    "Mivotor.GalleVan.LC200." + (module == "IsoPump" ? "Pump" : module));
        }

        public EditorSession Session { get; private set; }

        /// <summary>The host's symbols file: beside the tests, else in the work tree above them.</summary>
        private static string SymbolsFile(string name)
        {
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Symbols", name);
            if (File.Exists(local))
                return local;
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs", "TorrerixHost", "Symbols", name);
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException(name);
        }

        public HostPage Page(string caption)
        {
            return Session.WizardPages.Single(p => p.Caption == caption);
        }

        /// <summary>Opens the device-view session and shows the page.</summary>
        public HostPage Show(string caption)
        {
            if (!Session.EditMethod.IsDeviceViewSessionOpen)
                Session.OpenSession();
            HostPage page = Page(caption);
            Session.ShowPage(page);
            return page;
        }

        public static T Find<T>(HostPage page, string name) where T : Control
        {
            return (T)page.Control.Controls.Find(name, true).Single();
        }

        /// <summary>Every step of the method, with the time of its time step after the start.</summary>
        public string[] Steps()
        {
            return Session.Method.Stages.SelectMany(s => s.TimeSteps).SelectMany(t => t.Children.OfType<SymbolStepNode>())
                .Select(s => (((TimeStepNode)s.Parent).Time.IsInitial ? "" : ((TimeStepNode)s.Parent).Time + " ") + s.Text).ToArray();
        }
    }
}
