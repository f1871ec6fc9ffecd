using CoIPage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IPage;
using CoIEditorPageCollection = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorPageCollection;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// This class is the Adapter for class EditorPageCollection.
  /// It makes the compiler accept any collection of editor pages, as the implementation
  /// for EditorPageCollection.
  /// </summary>
  internal class EditorPageCollection : SynchronizedCollection<CoIPage, IPage>, IEditorPageCollection
  {
    #region Private Members

    private CoIEditorPageCollection m_CoEditorPageCollection;

    #endregion Private Members

    #region Constructor

    public EditorPageCollection(CoIEditorPageCollection coEditorPageCollection, ObjectFactory<CoIPage, IPage> objectFactory)
      : base(coEditorPageCollection, objectFactory)
    {
      m_CoEditorPageCollection = coEditorPageCollection;
    }

    #endregion Constructor

    #region IEditorPageCollection Members

    /// <summary>
    /// Only Page adapters are accepted. Any other IPage makes the cast null and throws
    /// NullReferenceException.
    /// </summary>
    public void Add(IPage page)
    {
      Add(page, (page as Page).CoPage);
    }

    #endregion IEditorPageCollection Members
  }
}
