/*
 * Mirrors a host wizard page collection as DDK pages and supports placement by both the base and
 * the extended page order types. Each Add sets the order on the host page before registering the
 * page pair with the synchronized base collection.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions;
using CoIPage = Mivotor.Torrerix.InstrumentMethod.Interfaces.IPage;
using CoIWizardPageCollection = Mivotor.Torrerix.InstrumentMethod.Interfaces.IWizardPageCollection;
using CoWizardPageOrder = Mivotor.Torrerix.InstrumentMethod.Interfaces.WizardPageOrder;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  /// <summary>
  /// This class is the Adapter for class WizardPageCollection.
  /// It makes the compiler accept any collection of wizard pages, as the implementation
  /// for WizardPageCollection.
  /// </summary>
  internal class WizardPageCollection : SynchronizedCollection<CoIPage, IPage>, IWizardPageCollection, IWizardPageCollectionExtensions
  {
    #region Private Members

    private CoIWizardPageCollection m_CoWizardPageCollection;

    #endregion Private Members

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="coWizardPageCollection">The collection to adapt</param>
    public WizardPageCollection(CoIWizardPageCollection coWizardPageCollection, ObjectFactory<CoIPage, IPage> objectFactory)
      : base(coWizardPageCollection, objectFactory)
    {
      m_CoWizardPageCollection = coWizardPageCollection;
    }

    #endregion Constructor

    #region IWizardPageCollection Members

    /// <summary>
    /// The page must be the Page implementation, because its host page is read through an as-cast.
    /// WizardPageOrder is cast to the host order by its number, so the two enums must use the same
    /// values.
    /// </summary>
    public void Add(IPage page, WizardPageOrder order)
    {
      CoIPage coPage = (page as Page).CoPage;
      coPage.WizardPageOrder = (CoWizardPageOrder)order;

      Add(page, coPage);
    }

    #endregion IWizardPageCollection Members

    #region IWizardPageCollectionExtension Members

    /// <summary>
    /// Unlike the other overload, this one converts the order through
    /// SystemWizardPageOrderConversion, so named values are matched by name.
    /// </summary>
    public void Add(IPage page, SystemWizardPageOrder order)
    {
      CoWizardPageOrder coOrder = SystemWizardPageOrderConversion.GetAdapteePageOrder(order);
      
      CoIPage coPage = (page as Page).CoPage;
      coPage.WizardPageOrder = coOrder;

      Add(page, coPage);
    }

    #endregion IWizardPageCollectionExtension Members
  }
}
