/*
 * Exposes a host wizard page creation context to DDK code. Its single operation returns the host's
 * device order, with each host symbol turned into a DDK symbol through the base GetDDKSymbol
 * helper. The adapter keeps no state beyond what its base holds.
 */
using CoDataBlocks = Mivotor.Torrerix.InstrumentMethod.Interfaces;
using DdkDataBlocks = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using CoIWizardPageCreationContext = Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.Wizard.IWizardPageCreationContext;
using DdkIWizardPageCreationContext = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData.IWizardPageCreationContext;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.CommonPlugInData
{
    /// <summary>
    /// Adapts the <see cref="CoIWizardPageCreationContext"/>
    /// to be used as an <see cref="DdkIWizardPageCreationContext"/>.
    /// </summary>
    internal class WizardPageCreationContextAdapter :
        AdapterWithSymbolSupport<CoDataBlocks::SystemSolutions.Wizard.IWizardPageCreationContext>,
        DdkIWizardPageCreationContext
    {
        #region Constructor

        /// <summary>
        /// <see cref="CoIWizardPageCreationContext"/> constructor.
        /// </summary>
        /// <param name="adaptee">The <see cref="CoIWizardPageCreationContext"/> instance to adapt.</param> 
        /// <param name="symbolFactory">The shared <see cref="SymbolFactory"/>.</param>
        public WizardPageCreationContextAdapter(CoIWizardPageCreationContext adaptee, SymbolFactory symbolFactory)
            : base(adaptee, symbolFactory)
        {
        }

        #endregion

        #region IWizardPageCreationContext Implementation 

        /// <summary>
        /// <see cref="DdkIWizardPageCreationContext.GetDeviceOrder"/>.
        /// </summary>
        public IEnumerable<ISymbol> GetDeviceOrder()
        {
            // The host order is fetched once per call, and the sequence keeps that order. The
            // Select is lazy, so each symbol is converted as the caller enumerates and converted
            // again on every new enumeration.
            return Adaptee.GetDeviceOrder().Select(adapteeSymbol => GetDDKSymbol<ISymbol>(adapteeSymbol));
        }

        #endregion IWizardPageCreationContext Implementation 
    }
}
