using System;
using System.Windows.Forms;
using PageBase = System.Windows.Forms.UserControl;
using CoPage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IPage;
using System.ComponentModel;

using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// Adapter class for IPage.
  /// </summary>
  internal class Page : IPage, IPageHelpSupport
  {
    #region Private Members

    /// <summary>
    /// Page to be adapted
    /// </summary>
    private CoPage m_CoPage;

    private DeviceModelBase m_DeviceModel;

    /// <summary>
    /// Topic set through TopicId. It is used when no ShowHelp handler takes a help request.
    /// </summary>
    private Mivotor.Torrerix.Help.HelpTopicId m_HelpTopic;
    private Mivotor.Torrerix.Help.HelpManager m_HelpManager = new Mivotor.Torrerix.Help.HelpManager();
    #endregion Private Members

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="coPlugInPage">The page to adapt</param>
    internal Page(CoPage coPlugInPage, DeviceModelBase deviceModel)
    {
      m_CoPage = coPlugInPage;
      m_DeviceModel = deviceModel;

      // Initialize runs whenever the host raises PageInitialize.
      m_CoPage.PageInitialize += CoPage_PageInitialize;
      m_CoPage.PageHelpRequested += CoPage_PageHelpRequested;

      m_CoPage.OnRequestClipboardOperation += OnCoPageRequestClipboardOperation;
    }

    private void OnCoPageRequestClipboardOperation(object sender, Mivotor.Torrerix.InstrumentMethod.Interfaces.RequestClipboardOperationEventArgs coArguments)
    {
      // The host operation is translated first. An unknown operation throws NotSupportedException
      // before any handler runs.
      var arguments = new RequestClipboardOperationEventArgs(GetDdkClipboardOperation(coArguments.Operation));

      // Do this manually because we need coArguments to be assigned the eventual change in Handled property, if any.
      var handlers = this.OnRequestClipboardOperation;
      if (handlers != null)
      {
        // Handlers run in subscription order. The first to set Handled stops the rest and marks
        // the host arguments handled. If none does, the host arguments stay unhandled.
        foreach (var handler in handlers.GetInvocationList())
        {
          ((EventHandler<RequestClipboardOperationEventArgs>)handler).Invoke(this, arguments);
          if (arguments.Handled)
          {
            coArguments.Handled = true;
            break;
          }
        }
      }
    }

    private static ClipboardOperation GetDdkClipboardOperation(Mivotor.Torrerix.InstrumentMethod.Interfaces.ClipboardOperation coOperation)
    {
      switch (coOperation)
      {
        case Mivotor.Torrerix.InstrumentMethod.Interfaces.ClipboardOperation.Cut:
          return ClipboardOperation.Cut;
        case Mivotor.Torrerix.InstrumentMethod.Interfaces.ClipboardOperation.Copy:
          return ClipboardOperation.Copy;
        case Mivotor.Torrerix.InstrumentMethod.Interfaces.ClipboardOperation.Paste:
          return ClipboardOperation.Paste;
        default:
          // Only Cut, Copy and Paste have a DDK counterpart.
          throw new NotSupportedException("Unsupported clipboard operation");
      }
    }

    private void Control_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      // Help from the page control goes to ShowHelp handlers first, then to the configured topic.
      // If neither applies, Handled stays false and Windows Forms passes the event on to the
      // parent control.
      if (m_CoPage.Control != null)
      {
        if (this.HandleHelpEvent())
        {
          hlpevent.Handled = true;
        }
        else if (m_HelpTopic != Mivotor.Torrerix.Help.HelpTopicId.Invalid)
        {
          this.m_HelpManager.DisplayTopicId(m_CoPage.Control, m_HelpTopic);
          hlpevent.Handled = true;
        }
      }
    }

    private void CoPage_PageHelpRequested(object sender, Torrerix.InstrumentMethod.Interfaces.PageHelpRequestArgs e)
    {
      // If a ShowHelp handler took the request, the host is given the Invalid topic. Otherwise it
      // gets the configured topic.
      if (this.HandleHelpEvent())
      {
        e.TopicId = Mivotor.Torrerix.Help.HelpTopicId.Invalid;
      }
      else
      {
        e.TopicId = m_HelpTopic;
      }
    }

    private void CoPage_PageInitialize(object sender, EventArgs e)
    {
      Initialize();
    }

    #endregion Constructor

    #region Internals

    internal CoPage CoPage
    {
      get { return m_CoPage; }
    }

    internal void Initialize()
    {
      // The help hook is attached only when the page has a control.
      if (m_CoPage.Control != null)
      {
        m_CoPage.Control.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Control_HelpRequested);
      }

      this.InitPageRecurse(m_CoPage.Control);
    }

    private void InitPageRecurse(Control control)
    {
      // Children are initialized before their parent, so a container's Initialize sees its
      // children already initialized.
      foreach (Control c in control.Controls)
      {
        InitPageRecurse(c);
      }

      // An AggregateException from a child's recursion leaves this call at once. Later siblings
      // and the ancestors are then not initialized.
      System.Collections.Generic.IList<Exception> exceptionList = null;

      if (control is IInitPage)
      {
        // IInitPage receives this page and the runtime's edit method. The device model's plug-in
        // must be an EditorPlugin.
        try
        {
          (control as IInitPage).Initialize(this, (m_DeviceModel.PlugIn as EditorPlugin).Runtime.EditMethod);
        }
        catch (Exception e)
        {
          string message = string.Format("IPage.Initialize() of page '{0}' failed.", Caption);
          if (exceptionList == null) exceptionList = new System.Collections.Generic.List<Exception>();
          // Wrapped in DDKRuntimeException with the page caption, so the failing page can be
          // identified. The original is kept as inner exception.
          exceptionList.Add(new Torrerix.InstrumentMethod.Interfaces.DDKRuntimeException(message, e));
        }
      }

      if (exceptionList != null)
      {
        throw new AggregateException(exceptionList);
      }
    }

    #endregion Internals

    #region IPage Members

    /// <summary>
    /// The title of the page.
    /// </summary>
    public string Caption
    {
      get { return m_CoPage.Caption; }
      set { m_CoPage.Caption = value; }
    }

    /// <summary>
    /// The description of the page. The Torrerix Wizard displays the description in the upper, grey part of the wizard.
    /// </summary>
    public string Description
    {
      get { return m_CoPage.Description; }
      set { m_CoPage.Description = value; }
    }

    /// <summary>
    /// If the visible property is true, the page is shown in the Torrerix Instrument Method Editor or
    /// in the Torrerix Wizard. If it is false, the page will not be displayed.
    /// </summary>
    public bool Visible
    {
      get { return m_CoPage.Visible; }
      set { m_CoPage.Visible = value; }
    }

    /// <summary>
    /// If the enabled property is true, the page is enabled. This means, the user can use all controls
    /// on the page. If it is false, the user can still see the page, but the page is grayed out and the
    /// user cannot use the controls.
    /// </summary>
    public bool Enabled
    {
      get { return m_CoPage.Enabled;  }
      set { m_CoPage.Enabled = value; }
    }

    /// <summary>
    /// The UI for the object implemented by the plug-in.
    /// </summary>
    public UserControl Control
    {
      get { return m_CoPage.Control; }
    }

    /// <summary>
    /// The plug-in component associated with this page. The editor ensures that this property is
    /// set prior to calling the Validate or Initialize methods of an IPage.
    /// </summary>
    public IEditorComponent Component
    {
      // Resolved on every get through the runtime's component factory, from the host page's
      // current component.
      get { return (m_DeviceModel.PlugIn as EditorPlugin).Runtime.ComponentFactory.GetComponent(m_CoPage.Component); }
    }

    public bool UseEditorAutoValidation
    {
      get { return m_CoPage.UseEditorAutoValidation; }
      set { m_CoPage.UseEditorAutoValidation = value; }
    }

    public event EventHandler<HandledEventArgs> ShowHelp;
    public event EventHandler<RequestClipboardOperationEventArgs> OnRequestClipboardOperation;

    private bool HandleHelpEvent()
    {
      // Same first-handler-wins rule as for clipboard requests. Returns true only if some handler
      // set Handled.
      if (this.ShowHelp != null)
      {
        var args = new HandledEventArgs();
        foreach (var eventHandler in this.ShowHelp.GetInvocationList())
        {
          ((EventHandler<HandledEventArgs>)eventHandler).Invoke(this, args);
          if (args.Handled) return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The DeviceModel to be associated with this Page.
    /// </summary>
    public IDeviceModelBase DeviceModel
    {
      get { return m_DeviceModel; }
    }

    #endregion IPage Members

    /// <summary>
    /// Topic shown by the editor's help when no ShowHelp handler handles the request.
    /// </summary>
    public Mivotor.Torrerix.Help.HelpTopicId TopicId
    {
      get
      {
        return m_HelpTopic;
      }
      set
      {
        m_HelpTopic = value;
      }
    }
  }
}
