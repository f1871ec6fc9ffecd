/*
 * Keeps the DDK view of a host device model collection in step with the host, turning each host
 * model into a DDK IDeviceModel through the supplied factory. Add first creates the new model in
 * the host and then registers it with the synchronized base collection. That order keeps every DDK
 * model paired with a host model.
 */
using System;
using System.Drawing;
using CoDeviceModel = Mivotor.Torrerix.InstrumentMethod.Interfaces.IDeviceModel;
using CoIDeviceModelCollection = Mivotor.Torrerix.InstrumentMethod.Interfaces.IDeviceModelCollection;
using EditorSymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// This class is the Adapter for class DeviceModelCollection.
  /// It makes the compiler accept any collection of DeviceModels, as the implementation
  /// for DeviceModelCollection.
  /// </summary>
  internal class DeviceModelCollection : SynchronizedCollection<CoDeviceModel, IDeviceModel>, IDeviceModelCollection
  {
    #region Private Members

    /// <summary>
    /// Device model collection to be adapted
    /// </summary>
    private Mivotor.Torrerix.InstrumentMethod.Interfaces.IDeviceModelCollection m_CoDeviceModelCollection;

    private readonly EditorRuntime m_EditorRunTime;

    #endregion Private Members

    #region Constructor

    public DeviceModelCollection(EditorRuntime editorRunTime, CoIDeviceModelCollection coDeviceModelCollection, ObjectFactory<CoDeviceModel, IDeviceModel> objectFactory)
      : base(coDeviceModelCollection, objectFactory)
    {
      m_EditorRunTime = editorRunTime;
      m_CoDeviceModelCollection = coDeviceModelCollection;
    }

    #endregion Constructor

    #region IDeviceModelCollection Members

    /// <summary>
    /// Both arguments are checked for null before any host call. The symbol must be the DDK Symbol
    /// implementation, because its CoSymbol is read through an as-cast; any other ISymbol
    /// implementation gives null there, and the member access then throws NullReferenceException.
    /// </summary>
    public IDeviceModel Add(EditorSymbol symbol, Icon defaultDeviceIcon)
    {
      if (symbol == null) throw new ArgumentNullException("symbol");
      if (defaultDeviceIcon == null) throw new ArgumentNullException("defaultDeviceIcon");
      Mivotor.Torrerix.Common.Symbols.Interfaces.ISymbol coSymbol = (symbol as Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation.Symbol).CoSymbol;
      CoDeviceModel coModel = m_CoDeviceModelCollection.CreateDeviceModel(coSymbol, defaultDeviceIcon);
      return Add(coModel);
    }

    #endregion IDeviceModelCollection Members
  }
}
