/*
 * Adapts a host editor plug-in to the DDK IEditorPlugIn and its extension interface. The
 * constructor builds the device model collection and the connected instrument adapter once. System
 * and PlugInData are read from the shared EditorRuntime on every access, so they reflect whatever
 * the runtime holds at the time of the call.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using CoEditorPlugIn = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// Adapter class for IEditorPlugIn.
  /// </summary>
  internal class EditorPlugin : PlugInBase, IEditorPlugIn, IEditorPlugInExtensions
  {
    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="instance">The IInitEditorPlugin instance to adapt</param>
    /// <param name="coPlugIn">The editor plug-in class to wrap</param>
    public EditorPlugin(IInitEditorPlugIn instance, EditorRuntime runtime, CoEditorPlugIn coPlugIn)
      : base(instance, runtime, coPlugIn)
    {
      // CoEditorPlugIn, available from the base class, gives access to the host device models;
      // DeviceModelFactory turns each one into a DeviceModel that refers back to this plug-in.
      m_DeviceModelCollection = new DeviceModelCollection(Runtime, CoEditorPlugIn.DeviceModels, DeviceModelFactory);
      // Symbol.Name and DriverID are captured here, so later requests and error messages use the
      // values current at construction.
      m_ConnectedInstrumentAdapter = new ConnectedInstrumentAdapter(coPlugIn.DDKInstrumentConnection, coPlugIn.Symbol.Name, coPlugIn.DriverID);
    }

    private IDeviceModel DeviceModelFactory(Mivotor.Torrerix.InstrumentMethod.Interfaces.IDeviceModel syncObject)
    {
      return new DeviceModel(this, syncObject);
    }

    #endregion Constructor

    #region IEditorPlugIn Members

    public IChromatographySystem System
    {
      get { return Runtime.System; }
    }

    private readonly DeviceModelCollection m_DeviceModelCollection;
    
    public IDeviceModelCollection DeviceModels
    {
      get { return m_DeviceModelCollection; }
    }

    private readonly ConnectedInstrumentAdapter m_ConnectedInstrumentAdapter;
    public IConnectedInstrument ConnectedInstrument { get { return m_ConnectedInstrumentAdapter; } }

    #endregion IEditorPlugIn Members

    #region IEditorPlugInExtensions Members

    public Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData.ICommonPlugInData PlugInData
    {
      get { return Runtime.EditMethod.CommonPlugInData; }
    }

    #endregion IEditorPlugInExtensions Members

  }
}
