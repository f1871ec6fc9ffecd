/*
 * Builds an editor page for a PCM device with up to four controls: a mode selector, a
 * pneumatics-control checkbox, and nominal pressure and total flow fields. Each control is created
 * only when the device has the matching child symbol. Changing either the mode or the checkbox
 * calls EnableDisableControls. That method enables pressure only in pressure mode and flow only in
 * flow mode, and only while the checkbox is not unchecked. EnableDisableControl reads the edit
 * method through the page stored by Initialize.
 */
using System;
using System.Windows.Forms;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.Helpers;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
  public class PcmPneumaticsPage : UserControl, IInitPage
  {
    /// <summary>
    /// Numeric Mode values compared against the mode control's current symbol value.
    /// </summary>
    internal static class PossibleModes
    {
      public const double Flow = 1;
      public const double Pressure = 2;
    }

    /// <summary>
    /// Pressure and Flow name the Nominal sub-symbols by dotted path.
    /// </summary>
    internal static class Properties
    {
      public const string Mode = "Mode";
      public const string PneumaticsCtrl = "PneumaticsCtrl";
      public const string Pressure = "Pressure.Nominal";
      public const string Flow = "TotalFlow.Nominal";
    }

    private readonly IDevice m_Pcm;
    /// <summary>
    /// Stored by Initialize; EnableDisableControl reads the edit method through it.
    /// </summary>
    private IPage m_Page;
    private IEditorComponent m_Component;

    /// <summary>
    /// Each stays null when the device lacks its symbol.
    /// </summary>
    private LegalValuesPropertyControl m_PneumaticModeCtrl;
    private ControlledPropertyControl m_PneumaticsCtrl;
    private SimpleNumericPropertyControl m_Pressure;
    private SimpleNumericPropertyControl m_Flow;

    private System.ComponentModel.IContainer components;
    private FlowLayoutPanel m_FlowLayoutPanel;

    public PcmPneumaticsPage()
    {
      InitializeComponent();
    }

    public PcmPneumaticsPage(IDevice pcm)
    {
      InitializeComponent();
      m_Pcm = pcm;

      CreateControls();
    }

    public void Initialize(IPage page, IEditMethod editMethod)
    {
      if (page is IPageHelpSupport)
        (page as IPageHelpSupport).TopicId = HelpTab.GC7890MfcEditingInfo;

      m_Page = page;
      m_Component = page.Component;
      m_Component.Enabled = false;
      m_Component.PageValidationEvent += PageValidationEvent;
    }

    /// <summary>
    /// Subscribed in Initialize but performs no validation.
    /// </summary>
    void PageValidationEvent(object sender, PageValidationArgs e)
    {
    }

    /// <summary>
    /// Looks up a label in the project resources with the symbol name as the key.
    /// </summary>
    private String GetResourceString(string itemName)
    {
      return Resources.ResourceManager.GetString(itemName);
    }

    /// <summary>
    /// Controls are added in this order, which sets their order in the flow panel.
    /// </summary>
    private void CreateControls()
    {
      if (m_Pcm.Child(Properties.Mode) != null)
      {
        m_PneumaticModeCtrl = AdvancedControlFactory.CreateLegalValuesPropertyControl(m_Pcm, Properties.Mode, InjectorLabels.Mode);
        m_PneumaticModeCtrl.AttachToSelectedValueChanged(PneumaticModeChanged);
        m_FlowLayoutPanel.Controls.Add(m_PneumaticModeCtrl);
      }

      if (m_Pcm.Child(Properties.PneumaticsCtrl) != null)
      {
        m_PneumaticsCtrl = AdvancedControlFactory.CreateControlledPropertyControl(m_Pcm, Properties.PneumaticsCtrl, GetResourceString(Properties.PneumaticsCtrl));
        m_PneumaticsCtrl.AttachToCheckStateChanged(PneumaticsCtrlCheckStateChanged);
        m_FlowLayoutPanel.Controls.Add(m_PneumaticsCtrl);
      }

      if (m_Pcm.Child(Properties.Pressure) != null)
      {
        m_Pressure = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_Pcm, Properties.Pressure, InletLabels.Pressure);
        // The factory result is checked here because it may be null.
        if (m_Pressure != null)
          m_FlowLayoutPanel.Controls.Add(m_Pressure);
      }

      if (m_Pcm.Child(Properties.Flow) != null)
      {
        m_Flow = AdvancedControlFactory.CreateSimpleNumericPropertyControl(m_Pcm, Properties.Flow, InletLabels.Flow);
        if (m_Flow != null)
          m_FlowLayoutPanel.Controls.Add(m_Flow);
      }

      new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowLayoutPanel);
    }

    /// <summary>
    /// Null controls are ignored. Editor-backed controls also receive SetEnabled, whose second flag
    /// is true for CreateBlank, or for Create once the method is modified.
    /// </summary>
    private void EnableDisableControl(Control ctrl, bool enabled)
    {
      if (ctrl != null)
      {
        ctrl.Enabled = enabled;

        ISupportEditorComponent cesc = ctrl as ISupportEditorComponent;
        if (cesc != null)
        {
          IEditMethod editMethod = m_Page.Component.EditMethod;

          cesc.EditorComponent.SetEnabled(
            enabled,
            (editMethod.Modified && (editMethod.Mode == EditMode.Create)) ||
            (editMethod.Mode == EditMode.CreateBlank)
            );
        }
      }
    }

    /// <summary>
    /// Example: with mode 2 and the checkbox Checked or Indeterminate, pressure is enabled and flow
    /// disabled; with the checkbox Unchecked, both are disabled. Nothing changes unless both the
    /// mode and checkbox controls exist.
    /// </summary>
    private void EnableDisableControls()
    {
      if ((m_PneumaticModeCtrl != null) && (m_PneumaticsCtrl != null))
      {
        EnableDisableControl(m_Pressure, (m_PneumaticModeCtrl.GetSymbolValue().Value == PossibleModes.Pressure) && (m_PneumaticsCtrl.CheckState != CheckState.Unchecked));
        EnableDisableControl(m_Flow, (m_PneumaticModeCtrl.GetSymbolValue().Value == PossibleModes.Flow) && (m_PneumaticsCtrl.CheckState != CheckState.Unchecked));
      }
    }

    private void PneumaticModeChanged(object sender, EventArgs e)
    {
      EnableDisableControls();
    }

    private void PneumaticsCtrlCheckStateChanged(object sender, EventArgs e)
    {
      EnableDisableControls();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Loads layout resources for the type PcmInletPage, but names the page PcmPneumaticsPage.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PcmInletPage));
      m_FlowLayoutPanel = new FlowLayoutPanel();
      SuspendLayout();

      resources.ApplyResources(m_FlowLayoutPanel, "m_FlowLayoutPanel");
      m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";

      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(m_FlowLayoutPanel);
      Name = "PcmPneumaticsPage";
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
