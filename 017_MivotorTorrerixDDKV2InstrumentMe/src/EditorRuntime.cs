/*
 * Holds the shared editor state for DDK plug-ins: the edit method, the component factory and the
 * chromatography system, plus a DDK loader that creates plug-in instances. Initialize must run
 * before the internal properties are used, because they stay null until then. LoadPlugIn wraps
 * each loaded editor plug-in together with a reference back to this runtime. Dispose releases the
 * edit method only once.
 */
using Mivotor.Torrerix.DDK.Loader;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using Mivotor.Torrerix.DDK.Loader.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using CoIDeviceModel = Mivotor.Torrerix.InstrumentMethod.Interfaces.IDeviceModel;
using CoIEditorDeviceView = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorDeviceView;
using CoIPage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IPage;
using Contracts = Mivotor.Torrerix.Common.DDKPlugIn.Contracts;
using SystemTrace = System.Diagnostics.Trace;
// Alias declaration added for clear distinction between the two types "Trace" when using class Trace.

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  public class EditorRuntime : Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorRuntime
  {
    private readonly ICmDDKLoader m_DDKLoader;
    private readonly SymbolFactory m_SymbolFactory;
    private EditMethod m_EditMethod;
    private ChromatographySystem m_ChromatographySystem;
    private ComponentFactory m_ComponentFactory;
    private bool m_Disposed;

    #region Constructor

    public EditorRuntime()
    {
      m_DDKLoader = new CmDDKLoader();
      m_SymbolFactory = new SymbolFactory();
    }

    #endregion Constructor

    #region Internals

    internal EditMethod EditMethod
    {
      get { return m_EditMethod; }
    }

    internal ComponentFactory ComponentFactory
    {
      get { return m_ComponentFactory; }
    }

    internal ChromatographySystem System
    {
      get { return m_ChromatographySystem; }
    }

    #endregion Internals

    #region IEditorRuntime Members

    public void Initialize(Mivotor.Torrerix.InstrumentMethod.Interfaces.IDDKHost environment)
    {
      // The edit method is built first because the component factory needs it, and the system in
      // turn needs the factory.
      m_EditMethod = new EditMethod(environment.EditMethod, m_SymbolFactory);

      m_ComponentFactory = new ComponentFactory(m_EditMethod);
      m_ChromatographySystem = new ChromatographySystem(m_ComponentFactory, environment.System);
      // The factory and the system refer to each other, so the factory's System is assigned only
      // after both objects exist.
      m_ComponentFactory.System = m_ChromatographySystem;
    }

    #endregion IEditorRuntime Members

    #region IRuntime Members

    public Contracts.IPlugIn LoadPlugIn(string plugInDescription)
    {
      object instance = m_DDKLoader.CreateInstance(plugInDescription);
      // An instance that does not implement IInitEditorPlugIn is traced as an error, and the
      // method returns null instead of throwing.
      if (instance is IInitEditorPlugIn)
      {
        return new InitEditorPlugIn(instance as IInitEditorPlugIn, this);
      }
      SystemTrace.WriteLineIf(DebugTrace.General.TraceError, string.Format("PlugInFactory: Could not create an object for DDK instrument method editor plugin: {0}", plugInDescription));
      return null;
    }

    #endregion IRuntime Members

    #region IDisposable Members

    public void Dispose()
    {
      // Locking on this and checking m_Disposed together ensure that repeated or concurrent calls
      // dispose the edit method only once.
      lock (this)
      {
        if (!m_Disposed)
        {
          m_EditMethod.Dispose();
          m_Disposed = true;
        }
      }
    }

    #endregion IDisposable Members
  }
}
