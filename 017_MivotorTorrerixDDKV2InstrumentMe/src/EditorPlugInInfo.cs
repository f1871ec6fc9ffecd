/*
 * Adapts host plug-in info for the DDK, exposing the driver ID, symbol, method data and plug-in
 * data. The method data and plug-in data wrappers are created on first access and then cached. The
 * symbol is looked up through a SymbolFactory each time it is read. The fields are protected, and
 * TransferPlugInInfo is used in place of this class when the host supplies transfer info.
 */
using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.DataBlocks;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.DataBlocks;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using EditorMethodData = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.IMethodData;
using CoIEditorPlugInInfo = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorPlugInInfo;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  internal class EditorPlugInInfo : IEditorPlugInInfo
  {
    protected readonly Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorPlugInInfo m_CoEditorPlugInInfo;
    
    protected readonly EditorRuntime m_EditorRuntime;

    protected readonly SymbolFactory m_SymbolFactory;

    #region Private Members
    /// <summary>
    /// Plugin info implementation for the method data
    /// </summary>
    protected IMethodData m_MethodData;
    
    /// Plugin info 
    protected IPlugInData m_PlugInData;

    #endregion Private Members

    internal EditorPlugInInfo(EditorRuntime runtime, CoIEditorPlugInInfo editorPlugInInfo)
    {
      // A missing host info is rejected up front, because every property reads through it.
      if (editorPlugInInfo == null)
      {
        throw new ArgumentNullException("editorPlugInInfo");
      }

      m_CoEditorPlugInInfo = editorPlugInInfo;
      this.m_EditorRuntime = runtime;
      this.m_SymbolFactory = new SymbolFactory();
    }

    #region IEditorPlugInInfo Members

    public string DriverID
    {
      get { return m_CoEditorPlugInInfo == null ? string.Empty : m_CoEditorPlugInInfo.DriverID; }
    }

    public ISymbol Symbol
    {
      // A new lookup through m_SymbolFactory runs on every read; this class caches nothing for the
      // symbol.
      get { return m_SymbolFactory.GetSymbol(m_CoEditorPlugInInfo.Symbol); }
    }

    public IMethodData MethodData
    {
      get
      {
        // Created lazily over the host edit method; every later read returns the same instance.
        if (m_MethodData == null)
        {
          m_MethodData = new Implementation.MethodData(m_CoEditorPlugInInfo.EditMethod);
        }
        return m_MethodData;
      }
    }

    public IPlugInData PlugInData
    {
      get
      {
        // Stays null while the host has no plug-in data and is tried again on each read; once
        // created, the wrapper is reused.
        if (m_PlugInData == null && m_CoEditorPlugInInfo != null && m_CoEditorPlugInInfo.PlugInData != null)
        {
          m_PlugInData = new Implementation.DataBlocks.PlugInData(m_CoEditorPlugInInfo.PlugInData);
        }
        return m_PlugInData;
      }
    }

    #endregion IEditorPlugInInfo Members
  }
}
