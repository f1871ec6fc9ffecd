/*
 * Builds an editor page for an inlet device that shows a single conditional control tree driven by
 * the inlet's Mode property. The constructor that takes the device converts each mode name into
 * the numeric value the device uses for it. It then builds a definition in which each Condition
 * tests the selected Mode value and decides which sub-controls appear, places the resulting
 * control in a flow panel and aligns it by its labels. Initialize must run before validation can
 * do anything, because it stores the editor component, disables it and subscribes to its
 * validation event. On validation of a modified method, the Mode symbol is passed to
 * MoveStepInStage with index 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.DDK.V2.GC7890.EditorPlugIn.Properties;
using Mivotor.Torrerix.DDK.V2.Helpers;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.SharedComponents.AdvancedControls;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.GC7890.EditorPlugIn
{
  public class MultimodeInletPage : UserControl, IInitPage
  {
    /// <summary>
    /// Legal-value names of the Mode symbol; the numeric values looked up from them are what the
    /// conditions compare against.
    /// </summary>
    internal static class PossibleModes
    {
      public const string Split = "Split";
      public const string Splitless = "Splitless";
      public const string PulsedSplit = "PulsedSplit";
      public const string PulsedSplitless = "PulsedSplitless";
      public const string SolventVent = "SolventVent";
      public const string DirectInjection = "DirectInjection";
    }

    /// <summary>
    /// Names of child symbols on the inlet device, one per control definition built in
    /// CreateControls.
    /// </summary>
    internal static class Properties
    {
      public const string Mode = "Mode";
      public const string PulseTime = "PulseTime";
      public const string PulsePressure = "PulsePressure";
      public const string SplitRatio = "SplitRatio";
      public const string PurgeTime = "PurgeTime";
      public const string PurgeFlow = "PurgeFlow";
      public const string FlowEquilibrationTime = "FlowEquilibrationTime";
      public const string PressureEquilibrationTime = "PressureEquilibrationTime";
      public const string VentFlow = "VentFlow";
      public const string VentEndTime = "VentEndTime";
      public const string VentPressure = "VentPressure";
      public const string SeptumPurgeCtrl = "SeptumPurgeCtrl";
      public const string SeptumPurgeFlow = "SeptumPurgeFlow";
      public const string GasSaverCtrl = "GasSaver";
      public const string GasSaverTime = "GasSaverTime";
      public const string GasSaverFlow = "GasSaverFlow";

    }

    /// <summary>
    /// Device whose symbols back every control; it is null when the parameterless constructor is
    /// used, which PageValidationEvent checks for.
    /// </summary>
    private readonly IDevice m_Inlet;
    /// <summary>
    /// Null until Initialize stores the page's component.
    /// </summary>
    private IEditorComponent m_Component;

    /// <summary>
    /// Extra bottom margin in pixels placed under the injection options control.
    /// </summary>
    private const int SpaceMarginBottom = 25;

    private System.ComponentModel.IContainer components;
    private FlowLayoutPanel m_FlowLayoutPanel;

    /// <summary>
    /// Builds only the empty panel: no device, no controls.
    /// </summary>
    public MultimodeInletPage()
    {
      InitializeComponent();
    }

    /// <summary>
    /// InitializeComponent must run first because CreateControls adds to m_FlowLayoutPanel, which
    /// it creates.
    /// </summary>
    public MultimodeInletPage(IDevice inlet)
    {
      InitializeComponent();
      m_Inlet = inlet;

      CreateControls();
    }

    public void Initialize(IPage page, IEditMethod editMethod)
    {
      if (page is IPageHelpSupport)
        (page as IPageHelpSupport).TopicId = HelpTab.GC7890EditingInfo;

      m_Component = page.Component;
      // The component starts disabled.
      m_Component.Enabled = false;
      m_Component.PageValidationEvent += PageValidationEvent;
    }

    /// <summary>
    /// Does nothing until Initialize has run, without a device, or when the edited method is
    /// unmodified.
    /// </summary>
    void PageValidationEvent(object sender, PageValidationArgs e)
    {
      if ((m_Inlet != null) && (m_Component != null) && m_Component.EditMethod.Modified)
        AdvancedControlsHelper.MoveStepInStage(m_Inlet.Child(Properties.Mode), 0, m_Component.EditMethod);
    }

    /// <summary>
    /// Worked case: Split shows SplitRatio, both equilibration times, septum purge and gas saver.
    /// PulsedSplitless shows the pulse, purge and equilibration fields plus septum purge and gas
    /// saver. SolventVent adds the three vent fields to purge, equilibration, septum purge and gas
    /// saver. DirectInjection shows only the equilibration times and septum purge.
    /// </summary>
    private void CreateControls()
    {
      // The six values are captured by the condition lambdas and compared with == against the
      // selected Mode value.
      double modePulsedSplit = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.PulsedSplit, m_Inlet, Properties.Mode);
      double modePulsedSplitless = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.PulsedSplitless, m_Inlet, Properties.Mode);
      double modeSplit = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Split, m_Inlet, Properties.Mode);
      double modeSplitless = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.Splitless, m_Inlet, Properties.Mode);
      double modeSolventVent = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.SolventVent, m_Inlet, Properties.Mode);
      double modeDirectInjection = AdvancedControlsHelper.GetNumericValueFormLegalValue(PossibleModes.DirectInjection, m_Inlet, Properties.Mode);

      // Conditions whose test is true always show their controls; the two checkbox definitions
      // each carry their own nested child definitions.
      Control ctrlInjectionOptions = AdvancedControlFactory.TryCreate(
        new AdvancedPropertyConditionalControlDefinition(
          Properties.Mode,
          InletLabels.Mode,
          ControlType.LegalValues,
          new List<Condition>()
          {
            new Condition(
              item => ((item == modePulsedSplit) || (item == modePulsedSplitless)),
              new List<AdvancedPropertyControlDefinition>()
              {
                new AdvancedPropertyControlDefinition(Properties.PulseTime, InletLabels.PulseTime, ControlType.Numeric),
                new AdvancedPropertyControlDefinition(Properties.PulsePressure, InletLabels.PulsePressure, ControlType.Numeric)
              }
              ),
            new Condition(
              item => ((item == modeSplit) || (item == modePulsedSplit)),
              new List<AdvancedPropertyControlDefinition>()
              {
                new AdvancedPropertyControlDefinition(Properties.SplitRatio, InletLabels.SplitRatio, ControlType.Numeric)
              }
              ),
            new Condition(
              item => ((item == modeSplitless) || (item == modePulsedSplitless) || (item == modeSolventVent)),
              new List<AdvancedPropertyControlDefinition>()
              {
                new AdvancedPropertyControlDefinition(Properties.PurgeTime, InletLabels.PurgeTime, ControlType.Numeric),
                new AdvancedPropertyControlDefinition(Properties.PurgeFlow, InletLabels.PurgeFlow, ControlType.Numeric)
              }
              ),
            new Condition(
              item => (true),
              new List<AdvancedPropertyControlDefinition>()
              {
                new AdvancedPropertyControlDefinition(Properties.FlowEquilibrationTime, InletLabels.FlowEquilibrationTime, ControlType.Numeric),
                new AdvancedPropertyControlDefinition(Properties.PressureEquilibrationTime, InletLabels.PressureEquilibrationTime, ControlType.Numeric)
              }
              ),
            new Condition(
              item => (item == modeSolventVent),
              new List<AdvancedPropertyControlDefinition>()
              {
                new AdvancedPropertyControlDefinition(Properties.VentPressure, InletLabels.VentPressure, ControlType.Numeric),
                new AdvancedPropertyControlDefinition(Properties.VentFlow, InletLabels.VentFlow, ControlType.Numeric),
                new AdvancedPropertyControlDefinition(Properties.VentEndTime, InletLabels.VentEndTime, ControlType.Numeric)
              }
              ),
            new Condition(
              item => (true),
              new List<AdvancedPropertyControlDefinition>()
              {
                new AdvancedPropertyConditionalControlDefinition(
                  Properties.SeptumPurgeCtrl,
                  InletLabels.SeptumPurgeCtrl,
                  ControlType.CheckBox,
                  new List<AdvancedPropertyControlDefinition>()
                    {
                      new AdvancedPropertyControlDefinition(Properties.SeptumPurgeFlow, InletLabels.SeptumPurgeFlow, ControlType.Numeric)
                    }),
              }
            ),
            new Condition(
              item => (item != modeDirectInjection),
              new List<AdvancedPropertyControlDefinition>()
              {
                new AdvancedPropertyConditionalControlDefinition(
                  Properties.GasSaverCtrl,
                  InletLabels.GasSaver,
                  ControlType.CheckBox,
                  new List<AdvancedPropertyControlDefinition>()
                    {
                      new AdvancedPropertyControlDefinition(Properties.GasSaverTime, InletLabels.GasSaverTime, ControlType.Numeric),
                      new AdvancedPropertyControlDefinition(Properties.GasSaverFlow, InletLabels.GasSaverFlow, ControlType.Numeric)
                    }),
              }
            ),
          }
          ),
        m_Inlet);

      // TryCreate can return null; then nothing is added, but alignment still runs.
      if (ctrlInjectionOptions != null)
      {
        // Margin is a Padding struct, so it is copied, changed and assigned back; setting Bottom
        // on the property directly would not compile.
        var ctrlMargin = ctrlInjectionOptions.Margin;
        ctrlMargin.Bottom = SpaceMarginBottom;
        ctrlInjectionOptions.Margin = ctrlMargin;

        m_FlowLayoutPanel.Controls.Add(ctrlInjectionOptions);
      }

      // Runs after every control is added so the alignment sees the whole tree.
      new AdvancedControlsLayoutManager().AlignControlsAccordingToLabels(m_FlowLayoutPanel);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Loads the panel and page layout from this class's resources, with layout suspended until all
    /// settings are applied.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultimodeInletPage));
      m_FlowLayoutPanel = new FlowLayoutPanel();
      SuspendLayout();

      resources.ApplyResources(m_FlowLayoutPanel, "m_FlowLayoutPanel");
      m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";

      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(m_FlowLayoutPanel);
      Name = "MultimodeInletPage";
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
