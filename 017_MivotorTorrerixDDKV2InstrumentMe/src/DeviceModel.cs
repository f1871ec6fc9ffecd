/*
 * Adapts a host device model to the DDK IDeviceModel by wrapping its editor device views and its
 * wizard pages in synchronized DDK collections. Both wrappers are built once in the constructor,
 * and the properties return those same instances afterwards. The factories that turn each host
 * item into a DDK object are inherited from DeviceModelBase.
 */
using CoDeviceModel = Mivotor.Torrerix.InstrumentMethod.Interfaces.IDeviceModel;
using CoEditorDeviceView = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorDeviceView;
using CoPage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IPage;


namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// This class is the Adapter for class DeviceModel
  /// </summary>
  internal class DeviceModel : DeviceModelBase, IDeviceModel
  {
    #region Private Members

    /// <summary>
    /// Device model to be adapted
    /// </summary>
    private CoDeviceModel m_CoDeviceModel;
    private EditorDeviceViewCollection m_EditorDeviceViews;
    private WizardPageCollection m_WizardPages;

    #endregion Private Members

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    internal DeviceModel(EditorPlugin plugIn, CoDeviceModel deviceModel)
      : base(plugIn, deviceModel)
    {
      m_CoDeviceModel = deviceModel;
      // EditorDeviceViewFactory and PageFactory are inherited members; the base constructor runs
      // before this body, so anything it sets up for them is already in place.
      m_EditorDeviceViews = new EditorDeviceViewCollection(m_CoDeviceModel.EditorDeviceViews, EditorDeviceViewFactory);

      m_WizardPages = new WizardPageCollection(m_CoDeviceModel.WizardPages, PageFactory);
    }

    #endregion Constructor

    #region IDeviceModel Members

    /// <summary>
    /// The EditorDeviceViews.
    /// </summary>
    public IEditorDeviceViewCollection EditorDeviceViews
    {
      get { return m_EditorDeviceViews; }
    }

    /// <summary>
    /// The wizard pages.
    /// </summary>
    public IWizardPageCollection WizardPages
    {
      get { return m_WizardPages; }
    }

    #endregion IDeviceModel Members
  }
}
