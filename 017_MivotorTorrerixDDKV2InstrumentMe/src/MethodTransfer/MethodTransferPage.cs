using System.Windows.Forms;
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodTransfer;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Help;
using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using CmMethodTransferPage=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferPage;
using CmMethodTransferMessageCollection=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferMessageCollection;
using CmMethodTransferActionCollection=Mivotor.Torrerix.InstrumentMethod.Interfaces.MethodTransfer.IMethodTransferActionCollection;
using CmPageValidationArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.PageValidationArgs;
using CmPageLeaveArgs=Mivotor.Torrerix.InstrumentMethod.Interfaces.PageLeaveArgs;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.MethodTransfer
{
  /// <summary>
  /// wraps a co-reference of IMethodTransferPage. It will be hooked into a Torrerix Managed transfer wizard page
  /// </summary>
  internal class MethodTransferPage : IMethodTransferPage, IDeviceNameMappingAccess, IPageHelpSupport
  {
    #region fields
    /// <summary>
    /// the co-reference we are wrapping
    /// </summary>
    private readonly CmMethodTransferPage m_CoPage;
    private readonly ISymbol m_PlugInSymbol;
    private readonly IEditMethod m_EditMethod;
    private readonly DeviceNameMappingAccess m_DeviceNameMapping;
    private readonly MethodTransferActionCollection m_StoredActions;
    private readonly MethodTransferMessageCollection m_Messages;
    #endregion fields

    #region construction

    /// <summary>
    /// constructor
    /// </summary>
    internal MethodTransferPage(CmMethodTransferPage coPage, ISymbol plugInSymbol, IEditMethod editMethod)
    {
      // wrap supplied reference
      m_CoPage = coPage;

      // register for events fired from the co-object
      m_CoPage.PageInitialize += CoPageOnPageInitialize;
      // These subscriptions let the co-page keep this wrapper alive. That is why the page created
      // in MethodTransferInfo.CoInfoOnCreateDevicePage works without another stored reference.
      m_CoPage.PageEnterEvent += CoPageOnPageEnterEvent;
      m_CoPage.PageValidationEvent += CoPageOnPageValidationEvent;
      m_CoPage.PageLeaveEvent += CoPageOnPageLeaveEvent;
      m_CoPage.ShowHelp += CoPageOnShowHelp;

      // store IMethodTransferPageImplementation
      m_PlugInSymbol = plugInSymbol;
      m_EditMethod = editMethod;

      // create children
      // - go to the parent of the symbol table structure the symbols of the method reside in of the symbol table structure where the symbol transfer information 
      // has to be applied to - that is the ISymbolTable
      ISymbol symbol = m_PlugInSymbol.Parent;
      // This is the same walk as in MethodTransferInfo. It finds the nearest ISymbolTable ancestor
      // of the plug-in, or the root, which the cast below turns into null when it is not a table.
      while (!(symbol is ISymbolTable) && symbol.Parent != null)
      {
        symbol = symbol.Parent;
      }
      // The co-page itself serves as the co mapping access, so default-target queries go through
      // the page.
      m_DeviceNameMapping = new DeviceNameMappingAccess(coPage, symbol as ISymbolTable);
      m_StoredActions = new MethodTransferActionCollection(m_CoPage.StoredActions);
      // Owner is the plug-in symbol's name, as in MethodTransferInfo, so either wrapper's Clear
      // removes the same device's messages.
      m_Messages = new MethodTransferMessageCollection(m_CoPage.Messages, m_PlugInSymbol.Name);
      // An empty topic leaves ShowHelp unhandled, so the default help topic is used.
      TopicId = HelpTopicId.Empty;
    }
    #endregion construction

    #region IMethodTransferPage
    /// <summary>
    /// gets or sets the wizard-page's title (like displayed on the transfer dialog page)
    /// </summary>
    public string Title
    {
      get { return m_CoPage.Title; }
      set { m_CoPage.Title = value; }
    }

    /// <summary>
    /// gets or sets the wizard-page's sub-title (like displayed on the transfer dialog page)
    /// </summary>
    public string Description
    {
      get { return m_CoPage.Description; }
      set { m_CoPage.Description = value; }
    }

    /// <summary>
    /// gets or sets whether the method transfer wizard-page is visible (relevant for dynamic pages)
    /// </summary>
    public bool Visible
    {
      get { return m_CoPage.Visible; }
      set { m_CoPage.Visible = value; }
    }

    /// <summary>
    /// get the path of the device considered to be the default target for the source device at the path provided
    /// </summary>
    public string DefaultTargetDevicePath(string sourceDevicePath)
    {
      return m_DeviceNameMapping.DefaultTargetDevicePath(sourceDevicePath);
    }

    /// <summary>
    /// get the device considered to be the default target for the source device at the path provided
    /// </summary>
    public IDevice DefaultTargetDevice(string sourceDevicePath)
    {
      return m_DeviceNameMapping.DefaultTargetDevice(sourceDevicePath);
    }

    /// <summary>
    /// access to collect collection actions which may need to be executed following a user actions
    /// </summary>
    public IMethodTransferActionCollection StoredActions
    {
      get { return m_StoredActions; }
    }

    /// <summary>
    /// access to collect collection messages which need to be presented to the user as part of review data
    /// </summary>
    public IMethodTransferMessageCollection Messages
    {
      get { return m_Messages; }
    }

    /// <summary>
    /// event fired when the page is entered
    /// </summary>
    public event EventHandler PageEnterEvent;

    /// <summary>
    /// event fired when the page is left
    /// </summary>
    public event EventHandler<DDK.V2.InstrumentMethodTransfer.PageLeaveArgs> PageLeaveEvent;

    /// <summary>
    /// event fired when the page is validated
    /// </summary>
    public event EventHandler<DDK.V2.InstrumentMethodTransfer.PageValidationArgs> PageValidationEvent;
    #endregion

    #region methods
    /// <summary>
    /// method executed when the page needs to be initialized to allow the transfer host to present this page
    /// </summary>
    private void CoPageOnPageInitialize(object sender, EventArgs eventArgs)
    {
      // Initialization runs only when a hosted control was attached; without one the page is
      // presented uninitialized.
      if (HostedControl != null)
      {
        // The source device path is resolved on the co edit method's symbol table, then mapped to
        // a DDK symbol. Both steps require m_EditMethod to be an EditMethod.
        var resolvedSymbol = (m_EditMethod as EditMethod).CoEditMethod.SymbolTable.ResolvePath(m_CoPage.SourceDevicePath, Mivotor.Torrerix.Common.Symbols.Xml.ResolvePathOptions.DisablePassword);
        System.Diagnostics.Debug.Assert(resolvedSymbol != null);
        var sourceSymbol = (m_EditMethod as EditMethod).SymbolFactory.GetSymbol(resolvedSymbol.ResolvedSymbol);

        // create wrapped page at which a host control will be plugged in and initialize these
        HostedControl.Initialize(this, m_PlugInSymbol, m_EditMethod, sourceSymbol);
      }
    }

    /// <summary>
    /// Event fired when the page is becoming initialized
    /// </summary>
    private void CoPageOnPageEnterEvent(object sender, EventArgs eventArgs)
    {
      // relay event
      if (PageEnterEvent != null)
      {
        // The relay uses this wrapper as sender and a fresh EventArgs instead of the co-page's
        // arguments.
        PageEnterEvent(this, new EventArgs());
      }
    }

    /// <summary>
    /// method fired when user request to validate a certain method transfer page
    /// </summary>
    private void CoPageOnPageValidationEvent(object sender, CmPageValidationArgs eventArgs)
    {
      if (PageValidationEvent != null)
      {
        // Only the context is carried over. A failure is reported back through Fail with message
        // and control; a passing validation writes nothing back.
        var args = new DDK.V2.InstrumentMethodTransfer.PageValidationArgs(eventArgs.Context);
        PageValidationEvent(this, args);
        if (args.Failed)
        {
          eventArgs.Fail(args.ErrorMessage, args.Control);
        }
      }
    }

    /// <summary>
    /// method executed when the user leaves a page
    /// </summary>
    private void CoPageOnPageLeaveEvent(object sender, CmPageLeaveArgs eventArgs)
    {
      // relay event
      if (PageLeaveEvent != null)
      {
        // Leave is relayed one way only; nothing the client sets on the arguments returns to the
        // co-page.
        PageLeaveEvent(this, new DDK.V2.InstrumentMethodTransfer.PageLeaveArgs(eventArgs.Context));
      }
    }

    /// <summary>
    /// method executed when the user clicks the help button on the page.
    /// </summary>
    private void CoPageOnShowHelp(object sender, System.ComponentModel.HandledEventArgs args)
    {
      // inject the help topic id into the HelpInterface of the HosterControl to display that topic and mark the message as handled.
      // otherwise the default help topic will be used.

      if ((TopicId != HelpTopicId.Empty) && (HostedControl is Control))
      {
        (new HelpManager()).DisplayTopicId(HostedControl as Control, TopicId);
        // Marking the event handled suppresses the default topic. This happens only when a topic
        // was set and the hosted control is a Windows Forms Control.
        args.Handled = true;
      }
    }
    #endregion methods

    #region IPageHelpSupport
    /// <summary>
    /// Set by clients through IPageHelpSupport; the constructor starts it at HelpTopicId.Empty.
    /// </summary>
    public HelpTopicId TopicId { get; set; }
    #endregion IPageHelpSupport

    #region internal
    // jun-18-2008: made recent introduction of IPageHelpSupport fit in internal method since using System.Windows.Forms.Control which crashes
    //              WPF-applications.
    internal IInitTransferDevicePage HostedControl { get; set; }
    #endregion internal
  }
}
