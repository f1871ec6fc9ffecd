/*
 * Editor plug-in for a fluorescence detector driver. Initialize adds a device model and sorts the
 * unlocked channel symbols into detection channels and auxiliary channels. It then builds a
 * general page and a timetable page and adds them to a device view and the wizard.
 * InitializePlugInInfo creates a method translator and, when the host supports method transfer,
 * routes transfer events to it for two source driver IDs. CreateCommands and RemoveSteps share two
 * step fields: while a device view session is open on a modified method, the first adds AutoZero
 * and BaselineBehavior steps and the second removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using S = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Symbols = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.MethodTransfer;
using Mivotor.DDK.V2.VFLD.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VFLD.EditorPlugIn
{
  [DriverID("Brimerel.Vanquish.FLD")]
  public sealed class PlugIn : S.IInitEditorPlugIn, S.ISupportPlugInInfo
  {
    #region IInitEditorPlugIn Members

    void S.IInitEditorPlugIn.Initialize(S.IEditorPlugIn plugIn)
    {
      // The device model is keyed to the plug-in's own symbol and carries the fluorescence
      // detector icon.
      S.IDeviceModel deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, S.DeviceIcon.FluorescenceDetector);

      Symbols.IStringProperty deviceType = plugIn.Symbol.Child("CommercialName") as Symbols.IStringProperty;
      // DeviceType is replaced only when CommercialName exists as a string property with a
      // non-empty value; otherwise the model keeps its default.
      if (deviceType != null && !string.IsNullOrEmpty(deviceType.Value))
      {
        deviceModel.DeviceType = deviceType.Value;
      }

      m_DetectorComponent = new S.Components.BasicDetectorComponent(deviceModel);
      // Selection changes in the device view reach OnApplyDetectorSelection, which enables or
      // disables the device.
      m_DetectorComponent.Detector.OnApplyDetectorSelection += OnApplyDetectorSelection;

      // This must run before GetPropertiesToEdit, because that method returns an empty list and
      // leaves both availability flags false while Detector.Channels is empty.
      RegisterSystemComponents(plugIn);

      MainDeviceName = plugIn.Symbol.Name;

      // The result is null when no child device has a ScanMode property, and the general page
      // receives it as is.
      Symbols.IDevice fldDevice = CheckForFlField(plugIn);
      // C# evaluates arguments left to right, so GetPropertiesToEdit runs first and sets
      // m_FilterWheelAvailable and m_PmtAvailable before they are read as the next two arguments.
      var generalPage = new GeneralPage(m_DetectorComponent.Detector, GetPropertiesToEdit(), m_FilterWheelAvailable, m_PmtAvailable, fldDevice, m_FlowCellChannelSymbol, this);
      // A second call builds a fresh column list and sets the two flags again from the same
      // channels, so they keep their values.
      var timePage = new TimetablePage(m_DetectorComponent.Detector, GetPropertiesToEdit(), generalPage.GetChannelPage(), m_FilterWheelAvailable, m_PmtAvailable);
      // The general page gets the timetable page only after both exist, because the timetable
      // page's constructor needs the general page's channel page.
      generalPage.SetTimetablePage(timePage);

      S.IEditorDeviceView deviceView = deviceModel.EditorDeviceViews.Add(S.EditorViewOrder.FluorescenceDetector);

      S.IPage pageChannels = deviceModel.CreatePage(generalPage, Resources.PageCaptionGeneralSettigns, plugIn.Symbol);
      S.IPage pageTimeTable = deviceModel.CreatePage(timePage, Resources.PageCaptionTimeTableSettings, plugIn.Symbol);

      // Only the general settings page is added to the wizard; the timetable page appears only in
      // the device view.
      deviceModel.WizardPages.Add(pageChannels, S.WizardPageOrder.FluorescenceDetector);

      deviceView.Pages.Add(pageChannels);
      deviceView.Pages.Add(pageTimeTable);

      deviceView.DefaultPage = pageChannels;
    }

    #endregion IInitEditorPlugIn Members

    #region ISupportPlugInInfo Members

    public void InitializePlugInInfo(S.Extensions.IEditorPlugInInfo editorPlugInInfo)
    {
      // The translator is created whether or not the host supports method transfer, but it is only
      // called from the handlers below.
      m_methodTransfer = new MethodTranslationFld(editorPlugInInfo.Symbol);

      // The handlers are attached only when the info object also implements ITransferPlugInInfo;
      // otherwise no transfer events reach this plug-in.
      if (editorPlugInInfo is ITransferPlugInInfo)
      {
        var plugInInfo = editorPlugInInfo as ITransferPlugInInfo;
        plugInInfo.MethodTransferInfo.OnQueryTranslationCapabilities += InfoOnQueryTranslationCapabilities;
        plugInInfo.MethodTransferInfo.OnQueryTargetDevice += InfoOnQueryTargetDevice;
        plugInInfo.MethodTransferInfo.OnTranslateSymbol += InfoOnOnTranslateSymbol;
        plugInInfo.MethodTransferInfo.OnExecuteTransferAction += InfoOnOnExecuteTransferAction;
        plugInInfo.MethodTransferInfo.OnCollectActionsAndMessages += InfoOnCollectActionsAndMessages; 
      }
    }

    private void InfoOnCollectActionsAndMessages(object sender, CollectActionsAndMessagesEventArgs e)
    {
      m_methodTransfer.CollectActionsAndMessages(e);
    }

    private void InfoOnQueryTranslationCapabilities(object sender, QueryTranslationCapabilitiesEventArgs queryArgs)
    {
      string driverID = queryArgs.SourceDriverID;

      // For any other source driver, Result is left untouched.
      if (driverID == "Brimerel.Vanquish.FLD" || driverID == "Mivotor.FLD3000")
      {
        queryArgs.Result = TranslationCapability.Supported;
      }
    }

    private void InfoOnQueryTargetDevice(object sender, QueryTargetDeviceEventArgs queryArgs)
    {
      string driverID = queryArgs.SourceDriverID;

      if (driverID == "Brimerel.Vanquish.FLD" || driverID == "Mivotor.FLD3000")
      {
        queryArgs.DefaultTargetDevicePath = m_methodTransfer.GetMatchingDevice(queryArgs.SourceDevice, queryArgs.EditMethod);
        // Example: an empty or null target path gives ModuleMatchLevel.None, and any non-empty
        // path gives Medium.
        queryArgs.MatchLevel = string.IsNullOrEmpty(queryArgs.DefaultTargetDevicePath) ? ModuleMatchLevel.None : ModuleMatchLevel.Medium;
      }
    }

    private void InfoOnOnTranslateSymbol(object sender, TranslateSymbolEventArgs args)
    {
      string driverID = args.SourceDriverID;

      // Each source driver has its own translation routine; symbols from any other driver are not
      // translated here.
      if (driverID == "Brimerel.Vanquish.FLD")
      {
        m_methodTransfer.TranslateSymbolVanquish(args);
      }
      else if (driverID == "Mivotor.FLD3000")
      {
        m_methodTransfer.TranslateSymbolUltimate(args);
      }
    }

    private void InfoOnOnExecuteTransferAction(object sender, ExecuteActionEventArgs translateActionEventArgs)
    {
      // Only RemoveStepTransaction actions are executed, and only when a component is present to
      // supply the edit method.
      if (translateActionEventArgs.Action is RemoveStepTransaction removeStep &&
      translateActionEventArgs.Component != null)
      {
        removeStep.Execute(translateActionEventArgs.Component.EditMethod);
      }
    }
    #endregion

    #region Private Methods
    private void RegisterSystemComponents(S.IEditorPlugIn plugIn)
    {

      // Channels at or below the Locked audit level are skipped.
      foreach (Symbols.ISymbol symbol in plugIn.Symbol.ChildrenOfType(Symbols.SymbolType.Channel))
      {
        // Show only unlocked properties
        if (symbol.AuditLevel <= Mivotor.Torrerix.DDK.V2.Symbols.AuditLevel.Locked)
        {
          continue;
        }
        // A channel with an EmWavelength child becomes a detection channel. Every other channel
        // becomes an auxiliary channel, and the last one found stays in m_FlowCellChannelSymbol.
        if (IsDetectionChannel(symbol))
        {
          m_DetectorComponent.Detector.Channels.Add(symbol);
        }
        else
        {
          m_FlowCellChannelSymbol = symbol;
          m_DetectorComponent.AddAuxiliaryChannel(symbol);
        }
      }
    }

    private IList<S.Components.ChannelGridColumnInfo> GetPropertiesToEdit()
    {
      var dict = new List<S.Components.ChannelGridColumnInfo>();
      // The early return leaves both availability flags at their earlier values, which are false
      // on the first call.
      if (m_DetectorComponent.Detector.Channels.Count == 0)
      {
        return dict;
      }

      // LogicalChannel properties
      foreach (string propertyName in s_PropertiesToShow)
      {
        if(propertyName  == "EmWavelength")
        {
          dict.Add(new S.Components.ChannelGridColumnInfo(propertyName, Resources.ColumnName_Emission));
        }
        else if (propertyName == "ExWavelength")
        {
          dict.Add(new S.Components.ChannelGridColumnInfo(propertyName, Resources.ColumnName_Excitation));
        }
        else if (propertyName == "PMT") 
        {
          m_PmtAvailable = false;
          // PMT support is judged from the first detection channel only.
          if (m_DetectorComponent.Detector.Channels != null && m_DetectorComponent.Detector.Channels.Count > 0 &&
                 m_DetectorComponent.Detector.Channels[0].Symbol.Child("PMT") != null)  // check if PMT is available
          {
            dict.Add(new S.Components.ChannelGridColumnInfo(propertyName, Resources.ColumnName_Pmt));
            m_PmtAvailable = true;
          }
        }
        else if (propertyName == "Sensitivity")
        {
          dict.Add(new S.Components.ChannelGridColumnInfo(propertyName, Resources.ColumnName_Sensitivity));
        }
        else if (propertyName == "FilterWheel")  // check if FilterWheel is available
        {
          m_FilterWheelAvailable = false;
          // The filter wheel is also judged from the first channel only; the count check at the
          // top of the method makes indexing it valid.
          if (m_DetectorComponent.Detector.Channels[0].Symbol.Child("FilterWheel") != null)
          {
            dict.Add(new S.Components.ChannelGridColumnInfo(propertyName, Resources.ColumnName_FilterWheel));
            m_FilterWheelAvailable = true;
          }
        }
        else if (propertyName == "LampMode")
        {
          dict.Add(new S.Components.ChannelGridColumnInfo(propertyName, Resources.ColumnName_LampMode));
        }
      }
      return dict;
    }

    private static bool IsDetectionChannel(Symbols.ISymbol symbol)
    {
      // A symbol is a detection channel only if it is a channel that also has an emission
      // wavelength child.
      return symbol is Symbols.IChannel && symbol.Child("EmWavelength") != null;
    }


    // Search for the FLD device (the one that contains the ScanMode property)
    private Symbols.IDevice CheckForFlField(S.IEditorPlugIn plugIn)
    {
      // The first device with a ScanMode child wins; later matches are ignored.
      foreach (Symbols.ISymbol symbol in plugIn.Symbol.ChildrenOfType(Symbols.SymbolType.Device))
      {
        if (symbol.Child("ScanMode") != null)
        {
          return symbol as Symbols.IDevice;
        }
      }
      return null;
    }

    internal void CreateCommands(S.IPage page)
    {
      if (page == null)
      {
        return;
      }

      S.IEditMethod editMethod = page.Component.EditMethod;
      if (editMethod == null)
      {
        return;
      }

      // Steps are added only while a device view session is open and the method is already
      // modified; otherwise the method is left alone.
      if (editMethod.IsDeviceViewSessionOpen && editMethod.Modified)
      {
        // If a concurrent view session is open, add the step(s) we need to the current edit method
        Symbols.ICommand command = page.Component.Symbol.Child(Autozero) as Symbols.ICommand;
        // AutoZero is skipped if the command is missing or the method already has a timed or
        // initial step for it.
        if (command != null && !editMethod.Queries.HasTimedSteps(command) && !editMethod.Queries.HasInitialSteps(command))
        {
          // Create a step for the "AutoZero" command
          m_AutoZeroStep = editMethod.CreateStep(command, page.Component);
          if (m_AutoZeroStep != null)
          {
            // make the step a part of the InitialConditions section at the first position
            editMethod.Stages.GetStage(S.SeparationMethodStage.InitialConditions, true).TimeSteps[0].SymbolSteps.Insert(0, m_AutoZeroStep);
          }
        }

        Symbols.ISymbol baseline = page.Component.Symbol.Child(BaselineBehavior);
        if (baseline != null && !editMethod.Queries.HasTimedSteps(baseline) && !editMethod.Queries.HasInitialSteps(baseline))
        {
          // Create a step for the "BaselineBehavior" property
          m_BaselineStep = editMethod.CreateStep(baseline, page.Component) as S.IPropertyStep;
          // The step's value is set as a number, and the step is then appended to the first time
          // step of the PreAcquisition stage.
          if (m_BaselineStep != null)
          {
            var symbolValue = m_BaselineStep.SymbolValue as Mivotor.Torrerix.DDK.V2.Symbols.INumericSymbolValue;
            symbolValue.Value = 2;
            editMethod.Stages.GetStage(S.SeparationMethodStage.PreAcquisition, true).TimeSteps[0].SymbolSteps.Add(m_BaselineStep);
          }
        }

        // If we couldn't create any of the steps in this view, search for all steps
        if (m_BaselineStep == null || m_AutoZeroStep == null)
        {
          List<S.ISymbolStep> symbolSteps = GetAllSymbolSteps(editMethod);
          m_AutoZeroStep = symbolSteps.FirstOrDefault(sStep => sStep.Symbol == command);
          m_BaselineStep = symbolSteps.FirstOrDefault(sStep => sStep.Symbol == baseline) as S.IPropertyStep;
        }
      }
    }

    // Returns all symbol steps of the edit method.
    private static List<S.ISymbolStep> GetAllSymbolSteps(S.IEditMethod editMethod)
    {
      // The capacity of 50 is only an initial size; the list grows as needed.
      List<S.ISymbolStep> result = new List<S.ISymbolStep>(50);
      foreach (S.ITimeStep timeStep in editMethod.Stages.GetAllTimeSteps())
      {
        result.AddRange(timeStep.SymbolSteps);
      }
      return result;
    }

    internal void RemoveSteps(S.IPage page)
    {
      if (page == null)
      {
        return;
      }
      S.IEditMethod editMethod = page.Component.EditMethod;
      if (editMethod == null)
      {
        return;
      }

      // Uses the same session and modified condition as CreateCommands, so steps are removed only
      // in the state in which they are added.
      if (editMethod.IsDeviceViewSessionOpen && editMethod.Modified)
      {
        // If a concurrent view session is open, remove the step(s) we need to from the current edit method
        if ((m_AutoZeroStep != null) && !m_AutoZeroStep.Removed)
        {
          m_AutoZeroStep.Remove();
        }
        if ((m_BaselineStep != null) && !m_BaselineStep.Removed)
        {
          m_BaselineStep.Remove();
        }
      }
    }

    // This will be called on a detector selection custom event of the Edit Device view.
    private void OnApplyDetectorSelection(object sender, S.DetectorSelectionChangedArgs e)
    {
      // enable/disable device on DDS only in Manual Method Edit mode
      if (m_DetectorComponent.DeviceComponent.EditMethod.Mode == S.EditMode.ManualMethodEdit)
      {
        // The enabled state follows the detector's current Selected value, and e.UpdateScript is
        // passed through unchanged.
        m_DetectorComponent.DeviceComponent.SetEnabled(m_DetectorComponent.Detector.Selected, e.UpdateScript);
      }
    }
    #endregion Private Methods

    #region Private Fields
    /// <summary>
    /// Set once in Initialize from the plug-in symbol's name.
    /// </summary>
    internal string MainDeviceName { get; private set; }
    Symbols.ISymbol m_FlowCellChannelSymbol = null;
    bool m_PmtAvailable = false;
    bool m_FilterWheelAvailable = false;
    /// <summary>
    /// The order here sets the order of the channel grid columns.
    /// </summary>
    static readonly string[] s_PropertiesToShow = new string[] { "ExWavelength", "EmWavelength", "Sensitivity", "PMT", "FilterWheel", "LampMode" };

    S.Components.BasicDetectorComponent m_DetectorComponent;
    private MethodTranslationFld m_methodTransfer;
    const string Autozero = "AutoZero";
    const string BaselineBehavior = "BaselineBehavior";
    /// <summary>
    /// Both step fields are set by CreateCommands and read by RemoveSteps; they may refer to steps
    /// that were already in the method.
    /// </summary>
    S.ISymbolStep m_AutoZeroStep;
    S.IPropertyStep m_BaselineStep;
    #endregion
  }
}
