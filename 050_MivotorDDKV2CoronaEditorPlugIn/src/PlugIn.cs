/*
 * Sets up the method editor for the detector and answers method transfer queries for it.
 * Initialize builds a detector component, registers the symbol's channel groups, turns the model
 * number into one of five flags, and then builds a channel page and a timetable page whose columns
 * depend on those flags. InitializePlugInInfo is a separate entry point: it creates two transfer
 * helpers and hooks the transfer events. Its handlers route each request by source driver ID, or
 * by source model number when executing an action. Both entry points write m_DriverID, and the
 * capability query reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using IPage = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.IPage;

namespace Mivotor.DDK.V2.Corona.EditorPlugIn
{
  /// <summary>
  /// Implements the editor plug-in for Corona detector.
  /// </summary>
  [DriverID("Mivotor.Corona"), DriverID("Mivotor.CoronaVeo"), DriverID("Brimerel.Vanquish.CAD")]
  public sealed class PlugIn : IInitEditorPlugIn, ISupportPlugInInfo
  {
    /// <summary>
    /// Model number strings compared with the symbol's ModelNo child in Initialize and with the
    /// action's source model number in InfoOnExecuteTransferAction; only an exact, case-sensitive
    /// match counts.
    /// </summary>
    private const string CoronaUltraRs = "Corona ultra RS";
    private const string CoronaVeoRs = "Corona Veo RS";
    private const string CoronaVeoSd = "Corona Veo SD";
    private const string VcadH = "VH-D20-A";
    private const string VcadF = "VF-D20-A";
    private string m_DriverID;
    /// <summary>
    /// Candidate grid columns; GetPropertiesToEdit walks them in this order, so the columns it
    /// picks keep this order.
    /// </summary>
    private static readonly String[] s_PropertiesToShow = new[] { "FilterConstant", "DetectorFlowState", "PowerFunction" };
    private BasicDetectorComponent m_DetectorComponent;

    /// <summary>
    /// At most one of these flags is set, from the model number; a model matching none of the
    /// constants leaves all of them false.
    /// </summary>
    private bool m_IsUltraRS;
    private bool m_IsVeoSD;
    private bool m_IsVeoRS;
    private bool m_IsVqH;
    private bool m_IsVqF;

    /// <summary>
    /// Used by the transfer event handlers, and created in InitializePlugInInfo just before those
    /// handlers are hooked up.
    /// </summary>
    private VanquishMethodTransfer m_VanquishMethodTransfer;
    private UltimateMethodTransfer m_UltimateMethodTransfer;

    /// <summary>
    /// Called at initialization of editor plug-into
    /// </summary>
    /// <param name="plugIn">Editor plug-in object</param>
    void IInitEditorPlugIn.Initialize(IEditorPlugIn plugIn)
    {
      m_DriverID = plugIn.DriverID;
      var deviceModel = plugIn.DeviceModels.Add(plugIn.Symbol, Properties.Resources.Corona);
      m_DetectorComponent = new BasicDetectorComponent(deviceModel);
      m_DetectorComponent.Detector.OnApplyDetectorSelection += OnApplyDetectorSelection;
      // Channels must be registered before GetPropertiesToEdit runs below, because it returns no
      // columns while the detector has no channels.
      RegisterSystemComponents(plugIn);
      // The model flags are set before the pages are built since GetPropertiesToEdit reads them; a
      // missing or non-string ModelNo leaves every flag false.
      var modelNo = plugIn.Symbol.Child("ModelNo") as IStringProperty;
      if (modelNo != null)
      {
        if (modelNo.Value == CoronaUltraRs)
        {
          m_IsUltraRS = true;
        }
        else if (modelNo.Value == CoronaVeoRs)
        {
          m_IsVeoRS = true;
        }
        else if (modelNo.Value == CoronaVeoSd)
        {
          m_IsVeoSD = true;
        }
        else if (modelNo.Value == VcadH)
        {
          m_IsVqH = true;
        }
        else if (modelNo.Value == VcadF)
        {
          m_IsVqF = true;
        }
      }

      // The two pages get different column lists; for example, with m_IsVeoSD set the channel page
      // shows only PowerFunction while the timetable page shows FilterConstant and PowerFunction.
      var channelPage = new ChannelPage(m_DetectorComponent.Detector, GetPropertiesToEdit(false));
      IPage basicPage = deviceModel.CreatePage(channelPage, Properties.Resources.PageCaptionChannelSettings, plugIn.Symbol);
      var timetablePage = new TimetablePage(m_DetectorComponent.Detector, GetPropertiesToEdit(true));
      IPage timetablePageWithName = deviceModel.CreatePage(timetablePage, Properties.Resources.PageCaptionTimeTableSettings, plugIn.Symbol);
      channelPage.SetTimetablePage(timetablePage);

      //========================= Wizard ========================================
      deviceModel.WizardPages.Add(basicPage, WizardPageOrder.Detector);

      //========================= Editor ========================================
      IEditorDeviceView deviceView = deviceModel.EditorDeviceViews.Add(EditorViewOrder.DetectorPage);
      // The same basic page object serves both the wizard and this editor view.
      deviceView.Pages.Add(basicPage);
      deviceView.Pages.Add(timetablePageWithName);
    }

    /// <summary>
    /// Registers an event-handler to all queries for transfer from the given plug-in.
    /// </summary>
    /// <param name="editorPlugInInfo">The plug-in on that we are working.</param>
    public void InitializePlugInInfo(IEditorPlugInInfo editorPlugInInfo)
    {
      m_DriverID = editorPlugInInfo.DriverID;
      var transferInfo = editorPlugInInfo as ITransferPlugInInfo;
      m_VanquishMethodTransfer = new VanquishMethodTransfer(editorPlugInInfo.Symbol);
      m_UltimateMethodTransfer = new UltimateMethodTransfer(editorPlugInInfo.Symbol);
      transferInfo.MethodTransferInfo.OnQueryTranslationCapabilities += InfoOnQueryTranslationCapabilities;
      transferInfo.MethodTransferInfo.OnQueryTargetDevice += InfoOnQueryTargetDevice;
      transferInfo.MethodTransferInfo.OnTranslateSymbol += InfoOnTranslateSymbol;
      transferInfo.MethodTransferInfo.OnCreateDevicePage += InfoOnCreateDevicePage;
      transferInfo.MethodTransferInfo.OnExecuteTransferAction += InfoOnExecuteTransferAction;
    }

    /// <summary>
    /// Transfer is offered only when this plug-in runs under the CAD driver ID. Sources with either
    /// of the two driver IDs in the switch are then translated with a custom page, and any other
    /// source leaves Result as the caller set it.
    /// </summary>
    private void InfoOnQueryTranslationCapabilities(object sender,
      QueryTranslationCapabilitiesEventArgs queryArgs)
    {
      if (m_DriverID != "Brimerel.Vanquish.CAD")
      {
        queryArgs.Result = TranslationCapability.NotSupported;
        return;
      }

      switch (queryArgs.SourceDriverID)
      {
        case "Brimerel.Vanquish.CAD":
          queryArgs.Result = TranslationCapability.TranslateSymbolsWithCustomPage;
          break;
        case "Mivotor.CoronaVeo":
          queryArgs.Result = TranslationCapability.TranslateSymbolsWithCustomPage;
          break;
      }
    }

    /// <summary>
    /// This handler and the next two pick a helper by source driver ID; a source matching neither
    /// case gets no answer from this plug-in.
    /// </summary>
    private void InfoOnQueryTargetDevice(object sender,
      QueryTargetDeviceEventArgs queryArgs)
    {
      switch (queryArgs.SourceDriverID)
      {
        case "Brimerel.Vanquish.CAD":
          m_VanquishMethodTransfer.GetTranslateTarget(queryArgs);
          break;
        case "Mivotor.CoronaVeo":
          m_UltimateMethodTransfer.GetTranslateTarget(queryArgs);
          break;
      }
    }

    private void InfoOnTranslateSymbol(object sender, TranslateSymbolEventArgs args)
    {
      switch (args.SourceDriverID)
      {
        case "Brimerel.Vanquish.CAD":
          m_VanquishMethodTransfer.TranslateSymbol(args);
          break;
        case "Mivotor.CoronaVeo":
          m_UltimateMethodTransfer.TranslateSymbol(args);
          break;
      }
    }

    /// <summary>
    /// Both sources get a translation page placed at the detector position of the wizard.
    /// </summary>
    private void InfoOnCreateDevicePage(object sender, CreateDevicePageEventArgs args)
    {
      switch (args.SourceDriverID)
      {
        case "Brimerel.Vanquish.CAD":
          args.PageControl = new TranslatePageVanquishVanquishCAD();
          args.PageOrder = WizardPageOrder.Detector;
          break;
        case "Mivotor.CoronaVeo":
          args.PageControl = new TranslatePageUltimateVanquishCAD();
          args.PageOrder = WizardPageOrder.Detector;
          break;
      }
    }

    /// <summary>
    /// Unlike the other handlers, this one routes by the source model number carried in the action.
    /// A model number matching none of the four cases does nothing and does not mark the action
    /// failed.
    /// </summary>
    private void InfoOnExecuteTransferAction(object sender, ExecuteActionEventArgs translateActionEventArgs)
    {

      var methodTransferAction = translateActionEventArgs.Action as MethodTransferAction;
      // An action of any other type cannot be executed here and is reported as failed.
      if (methodTransferAction == null)
      {
        translateActionEventArgs.Failed = true;
        return;
      }
      switch (methodTransferAction.SourceModelNo)
      {
        case CoronaVeoSd:
        case CoronaVeoRs:
          {
            m_UltimateMethodTransfer.ExecuteMethodTransferAction(methodTransferAction, translateActionEventArgs.Component);
            break;
          }
        case VcadF:
        case VcadH:
          {
            m_VanquishMethodTransfer.ExecuteMethodTransferAction(methodTransferAction, translateActionEventArgs.Component);
            break;
          }
      }
    }
    /// <summary>
    /// Selection changes reach the device component only in online edit mode; in other modes its
    /// enabled state is left untouched here.
    /// </summary>
    private void OnApplyDetectorSelection(object sender, DetectorSelectionChangedArgs e)
    {
      if (m_DetectorComponent.DeviceComponent.EditMethod.Mode == EditMode.OnlineEdit)
      {
        m_DetectorComponent.DeviceComponent.SetEnabled(m_DetectorComponent.Detector.Selected, e.UpdateScript);
      }
    }

    /// <summary>
    /// Find all channels and add to the detector object
    /// </summary>
    /// <param name="plugIn">The editor model object.</param>
    private void RegisterSystemComponents(IEditorPlugIn plugIn)
    {
      // The DCR calculator is attached from the plug-in symbol before any channel is added. Group
      // symbols below the Normal audit level are skipped. The rest go to the detector's channel
      // list when IsCadChannel holds, and otherwise become auxiliary channels.
      m_DetectorComponent.Detector.DcrCalculator = new DcrCalculator(plugIn.Symbol);
      //Initialize the collection of channels in the symbol
      foreach (ISymbol compoundSymbol in plugIn.Symbol.ChildrenOfType(SymbolType.Group))
      {
        if (compoundSymbol.AuditLevel >= AuditLevel.Normal)
        {
          if (IsCadChannel(compoundSymbol))
          {
            m_DetectorComponent.Detector.Channels.Add(compoundSymbol);
          }
          else
          {
            m_DetectorComponent.AddAuxiliaryChannel(compoundSymbol);
          }
        }
      }
    }

    /// <summary>
    /// Checks whether the symbol is a channel with a filter constant.
    /// </summary>
    private static bool IsCadChannel(ISymbol symbol)
    {
      return symbol is IChannel && symbol.Child("FilterConstant") != null;
    }

    /// <summary>
    /// Get the properties to edit for one or more channels, if any.
    /// </summary>
    private IList<ChannelGridColumnInfo> GetPropertiesToEdit(bool forTimeTable)
    {
      // Worked cases: with m_IsUltraRS set, both pages get FilterConstant and DetectorFlowState;
      // with no flag set, both get only FilterConstant. For the four models that show
      // PowerFunction, FilterConstant is dropped from the channel page but kept on the timetable
      // page.
      var properties = new List<ChannelGridColumnInfo>();
      // no channels, return no properties.
      if (m_DetectorComponent.Detector.Channels.Count == 0)
      {
        return properties;
      }
      // for every possible property to show, check if it is present on the channel and if yes
      // return the properties as a list.
      foreach (string property in s_PropertiesToShow)
      {
        if (property == "FilterConstant")
        {
          if ((m_IsVeoRS == false && m_IsVeoSD == false && m_IsVqH == false && m_IsVqF == false) || forTimeTable)
          {
            properties.Add(new ChannelGridColumnInfo(property, Properties.Resources.ColumnName_Filter));
          }
        }
        if (property == "DetectorFlowState")
        {
          if (m_IsUltraRS || m_IsVeoRS)
          {
            properties.Add(new ChannelGridColumnInfo(property, Properties.Resources.ColumnName_DetectorFlow));
          }
        }
        if (property == "PowerFunction")
        {
          if (m_IsVeoRS || m_IsVeoSD || m_IsVqH || m_IsVqF)
          {
            properties.Add(new ChannelGridColumnInfo(property, Properties.Resources.ColumnName_PowerFunction));
          }
        }
      }
      return properties;
    }
  }
}
