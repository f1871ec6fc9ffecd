/*
 * Mirrors a host editor device view collection as DDK IEditorDeviceView objects, creating each
 * wrapper through the factory passed in. Add asks the host to create a view at the given order,
 * then hands that host view to the base Add, which returns the matching DDK view.
 */
using CoEditorDeviceView = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorDeviceView;
using CoIEditorDeviceViewCollection = Mivotor.Torrerix.InstrumentMethod.Interfaces.IEditorDeviceViewCollection;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// This class is the Adapter for class EditorDeviceViewCollection.
  /// It makes the compiler accept any collection of EditorDeviceViews, as the implementation
  /// for EditorDeviceViewCollection.
  /// </summary>
  internal class EditorDeviceViewCollection : SynchronizedCollection<CoEditorDeviceView, IEditorDeviceView>, IEditorDeviceViewCollection
  {
    #region Private Members

    private CoIEditorDeviceViewCollection m_CoEditorDeviceViewCollection;

    #endregion Private Members

    #region Constructor

    public EditorDeviceViewCollection(CoIEditorDeviceViewCollection coEditorDeviceViewCollection, ObjectFactory<CoEditorDeviceView, IEditorDeviceView> objectFactory)
      : base(coEditorDeviceViewCollection, objectFactory)
    {
      m_CoEditorDeviceViewCollection = coEditorDeviceViewCollection;
    }

    #endregion Constructor

    #region IEditorDeviceViewCollection Members

    /// <summary>
    /// The host view is created before it is wrapped, so each view added this way has a host
    /// counterpart.
    /// </summary>
    public IEditorDeviceView Add(EditorViewOrder order)
    {
      return Add(m_CoEditorDeviceViewCollection.CreateEditorView(order));
    }

    #endregion IEditorDeviceViewCollection Members
  }
}
