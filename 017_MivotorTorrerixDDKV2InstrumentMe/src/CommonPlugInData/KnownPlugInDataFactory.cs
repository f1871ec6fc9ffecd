using System;
using CommonData = Mivotor.Torrerix.InstrumentMethod.Interfaces;
using DdkData = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.CommonPlugInData
{
    /// <summary>
    /// Adapts known CM and DDK IPlugInDatablock instances.
    /// </summary>
    internal class KnownPlugInDataFactory
    {
        /// <summary>
        /// Instance of the symbol factory.
        /// </summary>
        private readonly SymbolFactory m_SymbolFactory;

        /// <summary>
        /// Instance of the known keys.
        /// </summary>
        private readonly KnownCommonPlugInDataKeys m_KnownKeys;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="symbolFactory">Instance of the symbol factory.</param> 
        /// <param name="knownKeys">Instance of the known common plugin data blocks keys</param>
        public KnownPlugInDataFactory(SymbolFactory symbolFactory, KnownCommonPlugInDataKeys knownKeys)
        {
            // knownKeys must be the same instance the owning adapter exposes, or the key checks
            // below stop matching.
            m_SymbolFactory = symbolFactory;
            m_KnownKeys = knownKeys;
        }

        /// <summary>
        /// Creates an adapter for known plug-in data times.
        /// </summary>
        /// <param name="key">The key for the data type that is adapted</param>
        /// <param name="coObject">The CO Datablock to adapt</param>
        /// <returns></returns>
        public object CreateAdapter(DdkData::CommonPlugInDataKey key, object coObject)
        {
            // KnownCommonPlugInDataKeys   
            if (key.Equals(m_KnownKeys.InverseGradient))
            {
                // For each known key, null is returned when the host object is not the expected
                // type. The caller then falls back to the raw host object.
                return coObject is CommonData::SystemSolutions.InverseGradient.IInverseGradient
                    ? new InverseGradientAdapter(coObject as CommonData::SystemSolutions.InverseGradient.IInverseGradient, m_SymbolFactory)
                    : (object)null;
            }
            if (key.Equals(m_KnownKeys.TandemContext))
            {
                return coObject is CommonData::SystemSolutions.Tandem.ITandemContext
                    ? new TandemContextAdapter(coObject as CommonData::SystemSolutions.Tandem.ITandemContext, m_SymbolFactory)
                    : (object)null;
            }
            // Wizard page creation contexts are only wrapped here. GetAdaptee does not unwrap
            // them.
            if (key.Equals(m_KnownKeys.WizardPageCreationContext))
            {
                return coObject is CommonData::SystemSolutions.Wizard.IWizardPageCreationContext
                    ? new WizardPageCreationContextAdapter(coObject as CommonData::SystemSolutions.Wizard.IWizardPageCreationContext, m_SymbolFactory)
                    : (object)null;
            }
            else return null;
        }

        /// <summary>
        /// Extracts the adaptee from a DDK extension.
        /// </summary>
        /// <param name="key">The key for the data type to extract</param>
        /// <param name="ddkObject">the DDK extension to adapt</param> 
        /// <returns></returns>
        public object GetAdaptee(DdkData::CommonPlugInDataKey key, object ddkObject)
        {
            // Only the object's type decides the result. The key is never consulted.
            if (ddkObject is InverseGradientAdapter)
            {
                return (ddkObject as InverseGradientAdapter).Adaptee;
            }
            if (ddkObject is TandemContextAdapter)
            {
                return (ddkObject as TandemContextAdapter).Adaptee;
            }
            // Null tells the caller to store nothing.
            return null;
        }
    }
}
