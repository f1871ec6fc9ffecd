/*
 * Registers a tandem editor device model with the instrument method editor and builds its pages
 * around one tandem context taken from the plug-in data. Initialize names the device model and the
 * context, then creates a dual gradient page. In experiment mode it adds a virtual gradient page
 * and the dual gradient page as wizard pages. In default mode it puts the dual gradient page and a
 * consistency check page into a device view. A handler on the context's property changes hides the
 * virtual gradient page once the context state becomes experiment.
 */
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using System.ComponentModel;
using Brimerel.DDK.V2.Tandem.EditorPlugIn.Properties;

namespace Brimerel.DDK.V2.Tandem.EditorPlugIn
{
  [DriverIDAttribute("Brimerel.SystemSolution.Tandem")]
  public class PlugIn: IInitEditorPlugIn
  {
    IDeviceModel m_DeviceModel;
    ITandemContext m_TandemContext;
    /// <summary>
    /// Assigned only in experiment mode and null otherwise, which is why the property-changed
    /// handler tests it before use.
    /// </summary>
    IPage m_VirtualGradientPage;

    /// <summary> Initializes the plug-in. This method is called, when the instrument method is opened. </summary>
    /// <param name="plugIn">Editor plug-in object</param>
    public void Initialize(IEditorPlugIn plugIn)
    {
      var plugInExtension = plugIn as IEditorPlugInExtensions;
      var plugInData = plugInExtension.PlugInData;
      // Each page built below gets this same context object through its constructor.
      m_TandemContext = plugInExtension.PlugInData.TryGetObject<ITandemContext>(plugInData.KnownKeys.TandemContext);
      // Subscribed before the virtual gradient page exists, so the handler may run while the page
      // field is still null.
      m_TandemContext.PropertyChanged += OnTandemContextPropertyChanged;
      m_DeviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, Resources.TandemInstrumenMethodWorkflow);
      m_DeviceModel.DeviceName = Resources.EditorDeviceName;
      m_TandemContext.EditorViewName = Resources.EditorDeviceName;

      DualGradientPage dualGradientPage = new DualGradientPage(m_TandemContext);
      IPage dualGradient = m_DeviceModel.CreatePage(dualGradientPage, Resources.GradientPreviewPageCaption, plugIn.Symbol);
      dualGradient.Description = Resources.GradientPreviewPageDescription;

      if (m_DeviceModel.Component.EditMethod.Mode == EditMode.Experiment)
      {
        var extDevModel = m_DeviceModel.WizardPages as IWizardPageCollectionExtensions;

        VirtualGradientPage virtualGradient;
        virtualGradient = new VirtualGradientPage(m_TandemContext);
        m_VirtualGradientPage = m_DeviceModel.CreatePage(virtualGradient, Resources.VirtualGradientPageCaption, plugIn.Symbol);
        m_VirtualGradientPage.Description = Resources.VirtualGradientPageDescription;

        extDevModel.Add(m_VirtualGradientPage, SystemWizardPageOrder.HardwareConfiguration);
        extDevModel.Add(dualGradient, SystemWizardPageOrder.HardwareConfiguration);

      }

      // A separate check rather than an else, so in any other mode the dual gradient page is
      // created but added to no collection.
      if (m_DeviceModel.Component.EditMethod.Mode == EditMode.Default)
      {
        IEditorDeviceView tandemOverViewDeviceView = m_DeviceModel.EditorDeviceViews.Add(EditorViewOrder.AfterRS);
        tandemOverViewDeviceView.Pages.Add(dualGradient);

        ConsistencyCheckPage consCheckPage = new ConsistencyCheckPage(m_TandemContext);
        IPage consCheck = m_DeviceModel.CreatePage(consCheckPage, Resources.IntegrityCheckPageCaption, plugIn.Symbol);
        tandemOverViewDeviceView.Pages.Add(consCheck);
      }
    }

    private void OnTandemContextPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Matches the property by the literal name "State", so only a change notification carrying
      // exactly that name hides the page.
      if(e.PropertyName == "State" && m_TandemContext.State == TandemState.Experiment && m_VirtualGradientPage != null)
      {
        m_VirtualGradientPage.Visible = false;
      }
    }
  }
}
