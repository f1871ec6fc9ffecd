/*
 * Bridges the host's plug-in initialization calls to a DDK IInitEditorPlugIn. Initialize wraps the
 * host plug-in in an EditorPlugin and hands it to the DDK plug-in. Plug-in info and unloading are
 * forwarded only when the DDK plug-in implements the matching optional interface.
 */
using System;
using CoIEditorPlugIn = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorPlugIn;
using CoIEditorPlugInInfo = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorPlugInInfo;
using CoIInitEditorPlugIn = Mivotor.Torrerix.InstrumentMethod.Interfaces.IInitEditorPlugIn;
using Contracts = Mivotor.Torrerix.Common.DDKPlugIn.Contracts;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  internal class InitEditorPlugIn : CoIInitEditorPlugIn, Contracts.IPlugIn
  {
    #region Private Members

    private readonly EditorRuntime m_Runtime;
    private readonly IInitEditorPlugIn m_InitPlugIn;
    private EditorPlugin m_PlugIn;
    private EditorPlugInInfo m_PlugInInfo;

    #endregion Private Members

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="initPlugin">The IInitPlugin to adapt</param>
    public InitEditorPlugIn(IInitEditorPlugIn initPlugin, EditorRuntime runtime)
    {
      m_InitPlugIn = initPlugin;
      m_Runtime = runtime;
    }

    #endregion Constructor

    #region IInitEditorPlugIn Members

    public void Initialize(CoIEditorPlugIn properties)
    {
      // The EditorPlugin is fully built before the DDK plug-in's Initialize is called, so the
      // plug-in receives a complete adapter.
      m_PlugIn = new EditorPlugin(m_InitPlugIn, m_Runtime, properties);
      m_InitPlugIn.Initialize(m_PlugIn);
    }

    public bool SupportsPlugInInfo
    {
      get { return (m_InitPlugIn is ISupportPlugInInfo); }
    }

    public void InitializePlugInInfo(CoIEditorPlugInInfo info)
    {
      if (m_InitPlugIn is ISupportPlugInInfo)
      {
        // Host info that has MethodTransferInfo gets a TransferPlugInInfo; when MethodTransferInfo
        // is null, a plain EditorPlugInInfo is created.
        m_PlugInInfo = info.MethodTransferInfo == null ? new EditorPlugInInfo(m_Runtime, info) : new TransferPlugInInfo(m_Runtime, info);
        (m_InitPlugIn as ISupportPlugInInfo).InitializePlugInInfo(m_PlugInInfo);
      }
    }

    public void Unloading()
    {
      if (m_InitPlugIn is ISupportPlugInUnloading)
      {
        (m_InitPlugIn as ISupportPlugInUnloading).PlugInUnloading();
      }

      // The plug-in info is disposed after the plug-in has been told it is unloading, and only if
      // the info object implements IDisposable.
      if (m_PlugInInfo is IDisposable)
      {
        (m_PlugInInfo as IDisposable).Dispose();
      }
    }

    public void EndInitialize() 
    {
    }

    #endregion IInitEditorPlugIn Members
  }
}
