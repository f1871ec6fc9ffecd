using System;

using CoDeviceModel = Mivotor.Torrerix.InstrumentMethod.Interfaces.IDeviceModel;
using CoEditorDeviceView = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorDeviceView;
using CoPage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IPage;
using CoSymbol = Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol;

using System.Diagnostics;
using System.Windows.Forms;

using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using ClientImplementation = Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;


namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    internal abstract class DeviceModelBase : IDeviceModelBase
    {
        internal DeviceModelBase(PlugInBase plugIn, CoDeviceModel deviceModel)
        {
            m_PlugIn = plugIn;
            m_CoDeviceModel = deviceModel;
        }

        // editor and script device view factory
        protected IEditorDeviceView EditorDeviceViewFactory(Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorDeviceView syncObject)
        {
            // Wraps the host view together with this model, so the view can reach its device
            // model.
            return new EditorDeviceView(syncObject, this);
        }

        // page factory
        internal IPage PageFactory(CoPage syncObject)
        {
            return new Page(syncObject, this);
        }

        public IPlugInBase PlugIn { get { return m_PlugIn; } }

        /// <summary>
        /// Resolved through the plug-in runtime's factory on every read, so the wrapper comes from
        /// the factory's mapping.
        /// </summary>
        public IEditorComponent Component { get { return this.m_PlugIn.Runtime.ComponentFactory.GetComponent(m_CoDeviceModel.Component); } }
        /// <summary>
        /// Both properties read and write the host device model directly. No value is kept here.
        /// </summary>
        public string DeviceName { get { return m_CoDeviceModel.DeviceName; } set { m_CoDeviceModel.DeviceName = value; } }
        public string DeviceType { get { return m_CoDeviceModel.DeviceType; } set { m_CoDeviceModel.DeviceType = value; } }

        // IDeviceModelBase methods
        
        /// <summary>
        /// Creates an instance of IPage that represents the individual editor page plus other associated information.
        /// This instance must explicitely be used to add the page to the main settings dialog side tree.
        /// Every page has a caption that is displayed on the side tree. The symbol must be set for the last page, 
        /// so that the end wizard page can be displayed with the appropiate name (this is the name of the plug-in, as configured
        /// i the wizard library xml file).
        /// </summary>
        /// <param name="control">The control that represents the user interface in the DDKMethod editor; must not be null.</param>
        /// <param name="caption">The caption of the page in the page side tree; must not be null or empty.</param>
        /// <param name="symbol">The symbol associated with the last page; can be null for intermediate pages and must be set for the last page added to 
        /// the TreeView.</param>
        /// <returns>A page object that encapsules the control and the caption; this object must be added 
        /// explicitly to the main editor dialog side tree</returns>
        public IPage CreatePage(UserControl control, string caption, ISymbol symbol)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            // A missing caption does not throw. A placeholder caption is used and an error is
            // traced, so the page still shows in the side tree.
            if (String.IsNullOrEmpty(caption))
            {
                caption = "Specify a page caption";
                Trace.WriteLineIf(DebugTrace.General.TraceError, "You should specify a caption for the editor plug-in page");
            }

            // A null symbol becomes a null host symbol, as intermediate pages allow. A non-null
            // symbol must be a ClientImplementation.Symbol or reading CoSymbol throws.
            CoSymbol coSymbol = symbol == null ? null : (symbol as ClientImplementation.Symbol).CoSymbol;

            return new Page(m_CoDeviceModel.CreatePage(control, caption, coSymbol),this);
        }


        /// <summary>
        /// Creates an instance of IPage that represents the individual editor page plus other associated information.
        /// This instance must explicitely be used to add the page to the main settings dialog side tree.
        /// Every page has a caption that is displayed on the side tree. 
        /// </summary>
        /// <param name="control">The control that represents the user interface in the DDKMethod editor; must not be null.</param>
        /// <param name="caption">The caption of the page in the page side tree; must not be null or empty.</param>
        /// <param name="symbol">The symbol associated with the last page; can be null for intermediate pages and must be set for the last page added to 
        /// the TreeView.</param>
        /// <param name="componentName">The name for the component created with the symbol parameter; must not be null or empty.</param>
        /// <returns>A page object that encapsules the control and the caption; this object must be added 
        /// explicitly to the main editor dialog side tree</returns>
        public IPage CreatePage(UserControl control, string caption, ISymbol symbol, string componentName)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            // Checked before the caption fallback, so a missing component name throws before
            // anything is traced or created.
            if (String.IsNullOrEmpty(componentName))
                throw new ArgumentException("The component name must not be null", "componentName");

            if (String.IsNullOrEmpty(caption))
            {
                caption = "Specify a page caption";
                Trace.WriteLineIf(DebugTrace.General.TraceError, "You should specify a caption for the editor plug-in page");
            }

            // Same symbol mapping as the three-argument overload: null passes through, anything
            // else must be a ClientImplementation.Symbol.
            CoSymbol coSymbol = symbol == null ? null : (symbol as ClientImplementation.Symbol).CoSymbol;

            return new Page(m_CoDeviceModel.CreatePage(control, caption, coSymbol, componentName), this);
        }

        #region Private members

        private CoDeviceModel m_CoDeviceModel;
        private PlugInBase m_PlugIn;

        #endregion

    }
}
