using System;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    /// <summary>
    /// How the fraction collector collects; the numbers are those of the device's Mode property.
    /// </summary>
    public enum FractionCollectionMode
    {
        NotInUse = 0,
        TimeBased = 1,
        PeakBased = 2,
        PeakAndTimeBased = 3,
    }

    /// <summary>
    /// State shared by the fraction-collection pages of one device: the collection mode the
    /// Settings page edits and the pump the collector follows. The other pages react to its
    /// changes.
    /// </summary>
    public class FractionCollectionContext
    {
        private FractionCollectionMode m_FractionCollectionMode = FractionCollectionMode.NotInUse;
        private IPumpDescription m_PumpDescription;

        public FractionCollectionContext(ISymbol fractionCollectionSymbol)
        {
            Symbol = fractionCollectionSymbol;
        }

        /// <summary>The fraction-collection device the pages edit.</summary>
        public ISymbol Symbol { get; private set; }

        public FractionCollectionMode FractionCollectionMode
        {
            get { return m_FractionCollectionMode; }
            set
            {
                if (m_FractionCollectionMode == value)
                    return;
                m_FractionCollectionMode = value;
                FractionCollectionModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The pump whose flow carries the sample to the collector, or null.</summary>
        public IPumpDescription PumpDescription
        {
            get { return m_PumpDescription; }
            set
            {
                if (m_PumpDescription == value)
                    return;
                m_PumpDescription = value;
                PumpDescriptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> FractionCollectionModeChanged;

        public event EventHandler<EventArgs> PumpDescriptionChanged;
    }
}
