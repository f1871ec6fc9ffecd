/*
 * Maps the DDK system wizard page order to the host wizard page order. Each named value is matched
 * to the host value of the same name, and any other value is cast through by its number.
 */
using CoWizardPageOrder = Mivotor.Torrerix.InstrumentMethod.Interfaces.WizardPageOrder;
using DdkWizardPageOrder = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.SystemWizardPageOrder;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
  internal static class SystemWizardPageOrderConversion
  {
    public static CoWizardPageOrder GetAdapteePageOrder(DdkWizardPageOrder ddkOrder)
    {
      switch (ddkOrder)
      {
        case DdkWizardPageOrder.BeforeSystemSettingsPage:
          return CoWizardPageOrder.BeforeSystemSettingsPage;

        case DdkWizardPageOrder.AfterSystemSettingsPage:
          return CoWizardPageOrder.AfterSystemSettingsPage;

        case DdkWizardPageOrder.FirstPage:
          return CoWizardPageOrder.FirstPage;

        case DdkWizardPageOrder.LastPage:
          return CoWizardPageOrder.LastPage;

        case DdkWizardPageOrder.AfterInitialFunctionalConditionsPage:
          return CoWizardPageOrder.AfterInitialFunctionalConditionsPage;

        default:
          // For example, an unnamed DDK value with underlying number 7 becomes host value 7, with
          // no check that the host defines that value.
          return (CoWizardPageOrder)ddkOrder;
      }
    }
  }
}
