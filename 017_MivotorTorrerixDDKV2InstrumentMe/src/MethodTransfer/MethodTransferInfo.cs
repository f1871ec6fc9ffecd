using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.DataBlocks;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using CmMethodTransferInfo=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferInfo;
using CmQueryTranslationCapabilitiesEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.QueryTranslationCapabilitiesEventArgs;
using CmQueryTargetDeviceEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.QueryTargetDeviceEventArgs;
using CmTranslateSymbolEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.TranslateSymbolEventArgs;
using CmCollectActionsAndMessagesEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.CollectActionsAndMessagesEventArgs;
using CmCreateDevicePageEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.CreateDevicePageEventArgs;
using CmExecuteActionEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ExecuteActionEventArgs;
using CmOnQueryResolveDataBlockEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.QueryResolveDataBlockEventArgs;
using CmOnResolveDataBlockEventArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.ResolveDataBlockEventArgs;
using Mivotor.Torrerix.Common.Components.Factory;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer
{
  /// <summary>
  /// class that wraps a co-reference of IMethodTransferInfo
  /// </summary>
  internal class MethodTransferInfo : IMethodTransferInfo, IDisposable
  {
    #region fields
    /// <summary>
    /// the co-reference we are wrapping
    /// </summary>
    private CmMethodTransferInfo m_CoInfo;

    /// <summary>
    /// the PlugIn symbol to which the tranfer page belongs
    /// </summary>
    private readonly ISymbol m_PlugInSymbol;
    /// <summary>
    /// The cast keeps the edit method only as the concrete EditMethod; SymbolFactory, SymbolTable
    /// and the ComponentFactory are all reached through this field.
    /// </summary>
    private readonly EditMethod m_EditMethod;

    // the component that should pe passed back in a call to CollectActionsAndMessages
    private IEditorComponent m_DriverComponent;

    #endregion fields

    #region construction

    /// <summary>
    /// constructor
    /// </summary>
    public MethodTransferInfo(CmMethodTransferInfo info, ISymbol plugInSymbol, IEditMethod editMethod)
    {
      // The co-reference is kept so that Dispose can detach exactly the eight handlers subscribed
      // below.
      m_CoInfo = info;
      m_PlugInSymbol = plugInSymbol;
      m_EditMethod = editMethod as EditMethod;

      // Each subscription makes the co-object hold a reference to this wrapper until Dispose
      // removes it. A handler relays only while a DDK client has subscribed the matching public
      // event.
      m_CoInfo.OnQueryTranslationCapabilities += CoInfoOnQueryTranslationCapabilities;
      m_CoInfo.OnQueryTargetDevice += CoInfoOnQueryTargetDevice;
      m_CoInfo.OnTranslateSymbol += CoInfoOnTranslateSymbol;
      m_CoInfo.OnCreateDevicePage += CoInfoOnCreateDevicePage;
      m_CoInfo.OnCollectActionsAndMessages += CoInfoOnCollectActionsAndMessages;
      m_CoInfo.OnExecuteTransferAction += CoInfoOnExecuteTransferAction;
      m_CoInfo.OnQueryResolveDataBlock += CoInfoOnQueryResolveDataBlock;
      m_CoInfo.OnResolveDataBlock += CoInfoOnResolveDataBlock;
    }

    #endregion construction

    #region methods
    /// <summary>
    /// event fired when OnQueryTranslationCapabilities event is fired from the co-page
    /// </summary>
    private void CoInfoOnQueryTranslationCapabilities(object sender, CmQueryTranslationCapabilitiesEventArgs coArgs)
    {
      // fire the event for the DDK client
      if (OnQueryTranslationCapabilities != null)
      {
        // Only the source driver id reaches the client. Its Result is converted back to the
        // co-enum after the handler returns.
        var args = new Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.QueryTranslationCapabilitiesEventArgs(coArgs.SourceDriverID);
        OnQueryTranslationCapabilities(sender, args);
        coArgs.Result = MethodTransferHelpers.CmMethodTranslationCapabilityFromDDKMethodTranslationCapability(args.Result);
      }
    }

    /// <summary>
    /// event fired when the target device is queried.
    /// It is the handlers responsibility to fill the provided collection with path of devices that can serve as
    /// target for the transfer (exact match or compatible).
    /// The current argument is passed to callers so that they can fill the provided collection.
    /// </summary>
    private void CoInfoOnQueryTargetDevice(object sender, CmQueryTargetDeviceEventArgs coArgs)
    {
      // With no DDK subscriber, coArgs keep whatever values the caller set. The same holds for
      // every relay in this class.
      if (OnQueryTargetDevice != null)
      {
        // The co source device is mapped to a DDK symbol. If that symbol is not an IDevice,
        // nothing is written back, so MatchLevel, the path list and the warning stay as they were.
        Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice sourceDevice = m_EditMethod.SymbolFactory.GetSymbol(coArgs.SourceDevice) as Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;
        if (sourceDevice != null)
        {
          // map source device
          var args = new Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.QueryTargetDeviceEventArgs(coArgs.SourceDriverID, sourceDevice, m_EditMethod, coArgs.TargetParentDevicePath);
          OnQueryTargetDevice(sender, args);
          coArgs.MatchLevel = MethodTransferHelpers.CmTranslationMatchLevelFromDDKTranslationMatchLevel(args.MatchLevel);
          // Client paths are appended to the co collection; entries already in it are kept.
          foreach (var targetPath in args.MatchingTargetDevicePaths)
          {
            coArgs.MatchingTargetDevicePaths.Add(targetPath);
          }
          coArgs.IncompatibilityWarning = args.IncompatibilityWarning;
          coArgs.DefaultTargetDevicePath = args.DefaultTargetDevicePath;
        }
      }
    }

    /// <summary>
    /// event fired when the IMethodTransferInfo needs to translate a symbol
    /// </summary>
    private void CoInfoOnTranslateSymbol(object sender, CmTranslateSymbolEventArgs coArgs)
    {
      if (OnTranslateSymbol != null)
      {
        // If the factory gives no symbol, the request is left unanswered and TargetSymbolPath
        // keeps its incoming value.
        Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol sourceSymbol = m_EditMethod.SymbolFactory.GetSymbol(coArgs.SourceSymbol);

        if (sourceSymbol != null)
        {
          // fire the DDK client event
          var args = new Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.TranslateSymbolEventArgs(coArgs.SourceDriverID, sourceSymbol, coArgs.MappedTargetDevicePath);
          OnTranslateSymbol(sender, args);

          // check whether something has been set as target path
          // - if nothing has been set the source and target are equal and can use the source

          if (args.TargetPathSet)
          {
            // The TargetPathSet flag, not the path value, decides whether anything is copied back.
            coArgs.TargetSymbolPath = args.TargetSymbolPath;
          }
        }
      }
    }

    /// <summary>
    /// fired when the DDK client needs to collect actions or messages.
    /// Actions are typically collected when the navigating to the method transfer wizards next page.
    /// Messages are collected when method transfer information is needed for review a target method.
    /// </summary>
    private void CoInfoOnCollectActionsAndMessages(object sender, CmCollectActionsAndMessagesEventArgs coArgs)
    {
      if (OnCollectActionsAndMessages != null)
      {
        // go to the parent of the symbol table structure where the symbol transfer information has
        // to be applied to - that is the ISymbolTable
        ISymbol symbol = m_PlugInSymbol.Parent;
        // The walk starts at the plug-in's parent and stops at the nearest ISymbolTable or at the
        // root. If it stops at a root that is not a table, the cast below gives the mapping a null
        // target table.
        while (!(symbol is ISymbolTable) && symbol.Parent != null)
        {
          symbol = symbol.Parent;
        }

        // re-wrap incoming coArgs 
        var deviceNameMapping = new DeviceNameMappingAccess(coArgs.DeviceNameMapping, symbol as ISymbolTable);
        // Both wrappers forward straight into the coArgs collections, so whatever the client adds
        // lands in the co-args directly.
        var actions = new MethodTransferActionCollection(coArgs.StoredActions);
        // Messages are owned by the plug-in symbol's name. MethodTransferMessageCollection.Clear
        // matches on that name, and MethodTransferPage uses the same name.
        var messages = new MethodTransferMessageCollection(coArgs.Messages, m_PlugInSymbol.Name);

        // resolve the source device and fire the DDK client event
        Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice sourceDevice = ResolveSourceSymbol(coArgs.SourceDevicePath) as Mivotor.Torrerix.DDK.V2.Symbols.Client.IDevice;
        var args = new Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.CollectActionsAndMessagesEventArgs(coArgs.SourceDriverID, sourceDevice, m_EditMethod, deviceNameMapping,
                                                                                                            actions, messages);
        OnCollectActionsAndMessages(sender, args);

        // Note: actions added into actions collection, messages added into the messages collection, both have been provided by implementation

        // clear stored actions for we will add the converted ones right away
        actions.Clear();
      }
    }

    /// <summary>
    /// event fired when the co page wants to create the device page
    /// </summary>
    private void CoInfoOnCreateDevicePage(object sender, CmCreateDevicePageEventArgs coArgs)
    {
      if (OnCreateDevicePage != null)
      {
        // fire the event for the DDK client
        var args = new Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.CreateDevicePageEventArgs(coArgs.SourceDriverID);
        // After the client returns, a PageControl that is not a UserControl is ignored, and coArgs
        // get neither a page nor an order.
        OnCreateDevicePage(sender, args);

        // do only wrap the co-page if the client created one (optional for unsupported methods)
        if (args.PageControl is System.Windows.Forms.UserControl)
        {
          // wrap the supplied co-page and let the content of its control being hosted
          var page = new MethodTransferPage(coArgs.HostPage, m_PlugInSymbol, m_EditMethod);
          // The same control also serves as the hosted init page. The cast gives null if it does
          // not implement IInitTransferDevicePage, and the page then skips Initialize.
          page.HostedControl = (args.PageControl as Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.IInitTransferDevicePage);

          // pass the created page outwards
          coArgs.PageControl = args.PageControl as System.Windows.Forms.UserControl;
          // PageOrder is copied only together with a page.
          coArgs.PageOrder = args.PageOrder;
        }
      }
    }

    /// <summary>
    /// event fired when an action is requested to execute
    /// </summary>
    private void CoInfoOnExecuteTransferAction(object sender, CmExecuteActionEventArgs coArgs)
    {
      // Only actions wrapped as MethodTransferActionWrapper are relayed. For any other action,
      // Failed and Error are left untouched.
      if (OnExecuteTransferAction != null && coArgs.Action is MethodTransferActionWrapper)
      {
        // collection the editor component
        if (m_DriverComponent == null)
        {
          // The editor component is built once, from the first request's coArgs.Component, and is
          // reused for every later action passed through this wrapper.
          ComponentFactory cmFactory = new ComponentFactory(m_EditMethod);
          m_DriverComponent = new EditorComponent(cmFactory, coArgs.Component);
        }

        // re-create the an editor event ...
        var args = new ExecuteActionEventArgs((coArgs.Action as MethodTransferActionWrapper).WrappedAction, m_DriverComponent);
        OnExecuteTransferAction(sender, args);

        // pass back result
        coArgs.Failed = args.Failed;
        coArgs.Error = args.Error;
      }
    }

    /// <summary>
    /// event fired when the DataBlockResolver wants to know whether plug-in can resolve a data block
    /// </summary>
    private void CoInfoOnQueryResolveDataBlock(object sender, CmOnQueryResolveDataBlockEventArgs coResolveEventArgs)
    {
      // relay event
      if (OnQueryResolveDataBlock != null)
      {
        // create coResolveEventArgs argument
        var mypluginDataBlock = new PlugInDataBlock(coResolveEventArgs.DataBlock);
        // Unlike the transfer relays above, which pass the co sender through, both data-block
        // relays raise with this wrapper as sender.
        var resolveEventArgs = new QueryResolveDataBlockEventArgs(mypluginDataBlock);

        // raise relayed event
        OnQueryResolveDataBlock(this, resolveEventArgs);

        // set result
        coResolveEventArgs.QueryResolveDataBlockResult = MethodTransferHelpers.CmPlugInResolvingCapabilityFromDDKPlugInResolvingCapability(resolveEventArgs.QueryResolveDataBlockResult);
      }
    }

    /// <summary>
    /// event fired when the DataBlockResolver wants to resolve a data block
    /// </summary>
    private void CoInfoOnResolveDataBlock(object sender, CmOnResolveDataBlockEventArgs coResolveEventArgs)
    {
      // relay event
      if (OnResolveDataBlock != null)
      {
        // create coResolveEventArgs argument
        var mypluginDataBlock = new PlugInDataBlock(coResolveEventArgs.DataBlock);
        // ErrorMessage and Succeeded are copied back exactly as the client left them.
        var resolveEventArgs = new ResolveDataBlockEventArgs(mypluginDataBlock);
        
        // raise relayed event
        OnResolveDataBlock(this, resolveEventArgs);

        // set result
        coResolveEventArgs.ErrorMessage = resolveEventArgs.ErrorMessage;
        coResolveEventArgs.Succeeded = resolveEventArgs.Succeeded;
      }
    }

    /// <summary>
    /// resolve the source symbol with the given path starting form the current method at hand
    /// </summary>
    /// <param name="sourceSymbolPath">path to source symbol to resolve</param>
    /// <returns>resolved symbol or NULL</returns>
    private ISymbol ResolveSourceSymbol(string sourceSymbolPath)
    {
      // Resolution starts at the method's symbol table, so a null or empty path returns the table
      // itself rather than null.
      ISymbol resolvedSymbol = m_EditMethod.SymbolTable;
      if (!string.IsNullOrEmpty(sourceSymbolPath))
      {
        // Example: "Pump.Flow" looks up child "Pump" of the table, then "Flow" under it. The first
        // segment without a matching child makes the method return null.
        string[] symbols = sourceSymbolPath.Split('.');
        foreach (string subSymbol in symbols)
        {
          ISymbol child = resolvedSymbol.Child(subSymbol);
          if (child == null)
          {
            return null;
          }
          resolvedSymbol = child;
        }
      }
      return resolvedSymbol;
    }
    #endregion methods

    #region IMethodTransferInfo

    /// <summary>
    /// event fired when the translation capabilities are queried
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.QueryTranslationCapabilitiesEventArgs>
      OnQueryTranslationCapabilities;

    /// <summary>
    /// event fired when the target device is queried.
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.QueryTargetDeviceEventArgs> OnQueryTargetDevice;

    /// <summary>
    /// event fired when the IMethodTransferInfo needs to translate a symbol
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.TranslateSymbolEventArgs> OnTranslateSymbol;

    /// <summary>
    /// event fired when a device page needs to be created
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.CreateDevicePageEventArgs> OnCreateDevicePage;

    /// <summary>
    /// event fired when the DDK client needs to collect actions and messages
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.CollectActionsAndMessagesEventArgs>
      OnCollectActionsAndMessages;

    /// <summary>
    /// event fired when an action is requested to execute
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.ExecuteActionEventArgs> OnExecuteTransferAction;

    /// <summary>
    /// event fired when the DataBlockResolver wants to know whether plug-in can resolve a data block
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.QueryResolveDataBlockEventArgs> OnQueryResolveDataBlock;

    /// <summary>
    /// event fired when the DataBlockResolver wants the plug-in to resolve a data block
    /// </summary>
    public event EventHandler<Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer.ResolveDataBlockEventArgs> OnResolveDataBlock;

    #endregion  IMethodTransferInfo

    #region IDisposable
    /// <summary>
    /// Detaches from the co-object so it stops calling into this wrapper.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Because the field is nulled after detaching, any further Dispose call does nothing.
      if (disposing && m_CoInfo != null)
      {
        m_CoInfo.OnQueryTranslationCapabilities -= CoInfoOnQueryTranslationCapabilities;
        m_CoInfo.OnQueryTargetDevice -= CoInfoOnQueryTargetDevice;
        m_CoInfo.OnTranslateSymbol -= CoInfoOnTranslateSymbol;
        m_CoInfo.OnCreateDevicePage -= CoInfoOnCreateDevicePage;
        m_CoInfo.OnCollectActionsAndMessages -= CoInfoOnCollectActionsAndMessages;
        m_CoInfo.OnExecuteTransferAction -= CoInfoOnExecuteTransferAction;
        m_CoInfo.OnQueryResolveDataBlock -= CoInfoOnQueryResolveDataBlock;
        m_CoInfo.OnResolveDataBlock -= CoInfoOnResolveDataBlock;
        // Only the reference is dropped; the co-object itself is not disposed here.
        m_CoInfo = null;
      }
    }
    #endregion IDisposable
  }
}
