/*
 * Serves as the SmartX entry point for the WPS-3000 driver, selected through the DriverID
 * attribute. Initialize stores the plug-in, reads the model variant from its symbol, and derives
 * the purge sampler type and the default speeds from it. It then builds the startup and shutdown
 * components, whose constructors do the registration work.
 */
using Mivotor.Torrerix.DDK.V2.Driver;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using System;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.WPS3000.SmartXPlugIn
{

    [DriverID(DriverID.WPS_3000)]
    public class PlugIn : IInitSmartXPlugIn
	{
        #region Constructor & Dispose

        public PlugIn()
            : base()
		{
		}

		#endregion

		#region Members

		ISmartXPlugIn m_PlugIn;
        double m_ModelVariant;

		#endregion

		#region Implementation of IInitSmartXPlugin

		public void Initialize(ISmartXPlugIn plugIn)
		{
			this.m_PlugIn = plugIn;
            // Must run after m_PlugIn is assigned because it reads m_PlugIn.Symbol. It throws when
            // the variant is missing, so nothing is registered for such a device.
            CheckModelVariant();
            // Split-loop variants (codes 1, 3 and 6) use purge type V2, and every other code uses
            // V1.
            SamplerPurgeTask.SamplerType type = IsSplitLoopSampler ? SamplerPurgeTask.SamplerType.V2 : SamplerPurgeTask.SamplerType.V1;
            System.Collections.Generic.IDictionary<string, double> defaultValues = DefaultPropertyValues.GetDefaultPropertyValues(m_PlugIn.Symbol, m_ModelVariant);
            new SmartStartup(plugIn, type, defaultValues);
			new SmartShutdown(plugIn);
		}

        void CheckModelVariant()
        {
            INumericProperty modelVariantSymbol = m_PlugIn.Symbol.Child(SymbolName.ModelVariant) as INumericProperty;
            // Reads Value here, whereas DefaultPropertyValues reads OnlineValue for the volumes.
            if (modelVariantSymbol == null || !modelVariantSymbol.Value.HasValue)
            {
                throw new InvalidOperationException("WPS sampler doesn't provide a model variant property");
            }
            m_ModelVariant = modelVariantSymbol.Value.Value;
        }


        /// <summary>
        /// Gets whether the sampler is the split-loop variant (i.e. not the pulled-loop variant)
        /// </summary>
        public bool IsSplitLoopSampler
        {
            get
            {
                return m_ModelVariant == ModelVariant.SplitLoop ||
                    m_ModelVariant == ModelVariant.SplitLoopRS ||
                    m_ModelVariant == ModelVariant.SplitLoopXRS;
            }
        }

        /// <summary>
        /// Gets whether the sampler is the Bio Sampler variant
        /// </summary>
        public bool IsAnalyticalPulledLoopSampler
        {
            get
            {
                return m_ModelVariant == ModelVariant.PulledLoopBio;
            }
        }

        #endregion
    }
}
