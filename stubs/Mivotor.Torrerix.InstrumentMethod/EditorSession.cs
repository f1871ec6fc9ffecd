// Stand-in for the Torrerix instrument-method editor's session: loads the plug-ins of a method
// through the DDK runtime (017's EditorRuntime, handed in by the caller), opens and closes the device
// view session, shows and leaves pages with the page events the editor raises, finishes the wizard,
// saves the method and prints it (stages, time steps, steps).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using Mivotor.Torrerix.InstrumentMethod.Interfaces.ComponentModel;
using Ddk = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;

namespace Mivotor.Torrerix.InstrumentMethod.Host
{
    public class EditorSession
    {
        private readonly IEditorRuntime m_Runtime;
        private readonly List<HostEditorPlugIn> m_PlugIns = new List<HostEditorPlugIn>();

        public EditorSession(IEditorRuntime runtime, HostSymbolTable symbolTable, EditMode mode)
            : this(runtime, symbolTable, mode, HostMethod.CreateDefault(mode == EditMode.Wizard || mode == EditMode.Create))
        {
        }

        public EditorSession(IEditorRuntime runtime, HostSymbolTable symbolTable, EditMode mode, HostMethod method)
        {
            m_Runtime = runtime;
            SymbolTable = symbolTable;
            Method = method;
            EditMethod = new HostEditMethod(method, symbolTable, mode);
            System = new HostChromatographySystem();
            // An instrument with a Tandem system solution shares its context with the plug-ins.
            HostTandemContext.Register(EditMethod, symbolTable);
            m_Runtime.Initialize(new DDKHost(EditMethod, System));
        }

        public HostSymbolTable SymbolTable { get; private set; }
        public HostMethod Method { get; private set; }
        public HostEditMethod EditMethod { get; private set; }
        public HostChromatographySystem System { get; private set; }
        public IEnumerable<HostEditorPlugIn> PlugIns { get { return m_PlugIns; } }

        /// <summary>Loads the plug-in ("Type, Assembly") for the device of the driver ID and initialises it.</summary>
        public HostEditorPlugIn LoadPlugIn(string plugInDescription, string driverId)
        {
            return LoadPlugIn(plugInDescription, driverId, SymbolTable.FindDevice(driverId));
        }

        /// <summary>Loads the plug-in once per device of the driver ID, as the editor does for a driver that publishes several devices.</summary>
        public IList<HostEditorPlugIn> LoadPlugInPerDevice(string plugInDescription, string driverId)
        {
            return SymbolTable.FindDevices(driverId).ToList().Select(device => LoadPlugIn(plugInDescription, driverId, device)).ToList();
        }

        private HostEditorPlugIn LoadPlugIn(string plugInDescription, string driverId, HostSymbol device)
        {
            if (device == null)
                throw new ArgumentException("The symbol table has no device of the driver '" + driverId + "'.", "driverId");
            var plugIn = m_Runtime.LoadPlugIn(plugInDescription) as IInitEditorPlugIn;
            if (plugIn == null)
                throw new ArgumentException("'" + plugInDescription + "' is not an instrument-method editor plug-in.", "plugInDescription");
            var properties = new HostEditorPlugIn(driverId, device, EditMethod.Root) { InitPlugIn = plugIn };
            plugIn.Initialize(properties);
            plugIn.EndInitialize();
            m_PlugIns.Add(properties);
            return properties;
        }

        public IEnumerable<HostDeviceModel> DeviceModels { get { return m_PlugIns.SelectMany(p => p.DeviceModels.Cast<HostDeviceModel>()); } }

        /// <summary>The visible pages of the device views, in the order of the views.</summary>
        public IEnumerable<HostPage> EditorPages
        {
            get
            {
                return DeviceModels.SelectMany(m => m.EditorDeviceViews.Cast<HostEditorDeviceView>())
                    .OrderBy(v => v.Order)
                    .SelectMany(v => v.Pages.Cast<HostPage>())
                    .Where(p => p.Visible);
            }
        }

        /// <summary>The visible wizard pages in wizard order.</summary>
        public IEnumerable<HostPage> WizardPages
        {
            get
            {
                return DeviceModels.SelectMany(m => m.WizardPages.Cast<HostPage>())
                    .Where(p => p.Visible)
                    .OrderBy(p => p.WizardPageOrder);
            }
        }

        /// <summary>Initialises every wizard page before the wizard starts (a page may steer the pages after it
        /// before they are shown, e.g. the GC's fluidic setup).</summary>
        public void InitializeWizardPages()
        {
            foreach (var page in DeviceModels.SelectMany(m => m.WizardPages.Cast<HostPage>()).OrderBy(p => p.WizardPageOrder).ToList())
                page.Initialize();
        }

        /// <summary>Opens the device view session (once: the wizard opens it before it initialises its pages).</summary>
        public void OpenSession()
        {
            if (EditMethod.IsDeviceViewSessionOpen)
                return;
            EditMethod.SessionEnter();
            foreach (var component in EditMethod.Root.DepthFirst())
                component.RaiseSessionEnter();
        }

        /// <summary>Closes the device view session; in wizard mode this is the wizard's Finish.</summary>
        public void CloseSession()
        {
            foreach (var component in EditMethod.Root.DepthFirst())
                component.RaiseSessionLeave();
            EditMethod.SessionLeave();
        }

        public void ShowPage(HostPage page)
        {
            page.Initialize();
            page.Component.RaisePageEnter(Context);
            if (System.Injectors.Injectors.Any(i => i.Symbol == page.DeviceModel.Symbol))
                System.Injectors.Injectors.ApplyOnPageAppear();
        }

        /// <summary>Validates and leaves the page; returns the failure message (and leaves nothing) if a validator fails.</summary>
        public string LeavePage(HostPage page)
        {
            return LeavePage(page, Context);
        }

        /// <summary>Validates and leaves the page in the context the editor names (ExitPage: the user leaves the editor).</summary>
        public string LeavePage(HostPage page, Ddk.PageEventContext context)
        {
            string error = ValidatePage(page, context);
            if (error == null)
                page.Component.RaisePageLeave(context);
            return error;
        }

        /// <summary>Validates the page in the context (UserValidation: the user saves the method); returns the failure message, or null.</summary>
        public string ValidatePage(HostPage page, Ddk.PageEventContext context)
        {
            var args = new PageValidationArgs(context);
            page.Component.RaisePageValidation(args);
            if (args.Failed)
                return string.IsNullOrEmpty(args.ErrorMessage) ? "The page holds an invalid value." : args.ErrorMessage;
            return null;
        }

        private Ddk.PageEventContext Context
        {
            get { return EditMethod.Mode == EditMode.Wizard ? Ddk.PageEventContext.Wizard : Ddk.PageEventContext.Page; }
        }

        /// <summary>Validates the method; saves it unless an error forbids saving. Returns the messages.</summary>
        public MethodValidationEventArgs Save()
        {
            MethodValidationEventArgs result = EditMethod.Validate();
            bool hasErrors = result.Messages.Any(m => m.Severity == Severity.Error);
            if (!hasErrors || result.AllowSavingMethodWithErrors)
                EditMethod.Save();
            return result;
        }

        /// <summary>The method as text: each stage, its time steps and their steps.</summary>
        public string PrintMethod()
        {
            var text = new StringBuilder();
            text.AppendLine("Instrument method" + (Method.Modified ? " (modified)" : string.Empty));
            foreach (var stage in Method.Stages)
            {
                text.AppendLine("Stage " + stage.Definition.Name + " (" + stage.Definition.DisplayName + ")");
                foreach (var timeStep in stage.TimeSteps)
                {
                    text.AppendLine("  " + (timeStep.Time.IsInitial ? "Initial" : timeStep.Time + " min"));
                    foreach (var step in timeStep.Children.OfType<SymbolStepNode>())
                        text.AppendLine("    " + step.Text + (step.Link == null ? string.Empty : " (linked" + (step.Link.Position == Ddk.StepLinkPosition.Collapsed ? ", collapsed)" : ")")));
                }
            }
            return text.ToString();
        }
    }
}
