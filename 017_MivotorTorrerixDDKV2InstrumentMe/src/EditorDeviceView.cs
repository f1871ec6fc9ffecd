using System.Drawing;
using CoEditorDeviceView = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorDeviceView;
using System.Linq;
using CoPage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IPage;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// This class is the Adapter for class EditorDeviceView
  /// </summary>
  internal class EditorDeviceView : IEditorDeviceView
  {
    #region Private Members

    /// <summary>
    /// Editor device view to be adapted
    /// </summary>
    private CoEditorDeviceView m_CoEditorDeviceView;
    private EditorPageCollection m_Pages;
    private DeviceModelBase m_DeviceModel;
    private IPage m_DefaultPage;

    #endregion Private Members

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    internal EditorDeviceView(CoEditorDeviceView view, DeviceModelBase deviceModel)
    {
      m_CoEditorDeviceView = view;
      m_DeviceModel = deviceModel;
      // Pages of this view are wrapped with the device model's page factory, so they share its
      // device model.
      m_Pages = new EditorPageCollection(view.Pages, m_DeviceModel.PageFactory);
    }

    #endregion Constructor

    #region IEditorDeviceView Members

    /// <summary>
    /// The device icon in the Torrerix Instrument Method Editor
    /// </summary>
    public Icon DeviceIcon
    {
      get { return m_CoEditorDeviceView.DeviceIcon; }
      set { m_CoEditorDeviceView.DeviceIcon = value; }
    }

    /// <summary>
    /// The pages in this device view
    /// </summary>
    public IEditorPageCollection Pages
    {
      get { return m_Pages; }
    }

    /// <summary>
    /// The default page to be displayed. This property overrides the setting for the default
    /// page from the DDK .xml file.
    /// </summary>
    public IPage DefaultPage
    {
      get { return m_DefaultPage; }
      set
      {
        // Null clears the default page in the host too.
        if (value != null)
        {
          // Matches by reference against the Page adapters of this view only. A page from another
          // view, or another IPage implementation, is rejected.
          var page = Pages.OfType<Page>().FirstOrDefault(pg => pg == value);
          if (page == null)
          {
            throw new System.ArgumentException(@"The collection of pages doesn't contain this page.", "value");
          }

          m_CoEditorDeviceView.DefaultPage = page.CoPage;
        }
        else
        {
          m_CoEditorDeviceView.DefaultPage = null;
        }

        // Stored only after the host accepted the change, so a rejected page leaves both sides
        // unchanged.
        m_DefaultPage = value;
      }
    }

    #endregion IEditorDeviceView Members
  }
}
