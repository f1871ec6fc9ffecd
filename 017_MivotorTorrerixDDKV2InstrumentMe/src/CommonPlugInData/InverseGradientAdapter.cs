/*
 * Wraps a host inverse-gradient object so DDK code can use it. The two pump properties are
 * resolved into DDK device symbols through the symbol factory on every read, and Error is passed
 * straight through. The constructor subscribes to the host's InverseGradientChanged and
 * PropertyChanged events, and both are raised again with this adapter as the sender. As a result,
 * DDK listeners never see the host object.
 */
using System;
using System.ComponentModel;
using CoDataBlocks = Mivotor.Torrerix.InstrumentMethod.Interfaces;
using DdkDataBlocks = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData;
using CoIInverseGradient = Mivotor.Torrerix.InstrumentMethod.Interfaces.SystemSolutions.InverseGradient.IInverseGradient;
using DdkIInverseGradient = Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Extensions.CommonPlugInData.IInverseGradient;
using Mivotor.Torrerix.DDK.V2.Symbols.Client.Implementation;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation.CommonPlugInData
{
    /// <summary>
    /// Adapts the <see cref="CoDataBlocks::IInverseGradient"/>
    /// to be used as an <see cref="DdkDataBlocks::IInverseGradient"/>.
    /// </summary>
    internal class InverseGradientAdapter : 
        Adapter<CoIInverseGradient>, 
        DdkIInverseGradient
    {
        /// <summary>
        /// Kept here because the Adapter base receives only the adaptee. Both pump getters read it
        /// on each access.
        /// </summary>
        private readonly SymbolFactory m_SymbolFactory;

        public InverseGradientAdapter(CoIInverseGradient adaptee, SymbolFactory symbolFactory)
            : base(adaptee)
        {
            // The event subscriptions below go through Adaptee, so it must hold the host object
            // before they run.
            Adaptee = adaptee;
            m_SymbolFactory = symbolFactory;

            // Subscribing makes the host object hold a reference to this adapter through its event
            // list, and the host then reports every later change.
            Adaptee.InverseGradientChanged +=
                new EventHandler(OnAdapteeInverseGradientChanged);
            Adaptee.PropertyChanged +=
                new PropertyChangedEventHandler(OnAdapteePropertyChanged);
        }

        #region Event handlers

        /// <summary>
        /// Called when a property is changed in the adaptee object.
        /// </summary>
        private void OnAdapteePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The host's event args are reused unchanged, so property names are the host's names.
            // Only the sender is swapped. Nothing happens when there are no subscribers.
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// <see cref="CoIInverseGradient.InverseGradientChanged"/>.
        /// </summary> 
        private void OnAdapteeInverseGradientChanged(object sender, EventArgs e)
        {
            // The host's args are dropped, and listeners always receive EventArgs.Empty.
            InverseGradientChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// <see cref="DdkIInverseGradient::AnalyticalPump"/>.
        /// </summary>   
        public IDevice AnalyticalPump => m_SymbolFactory.GetSymbol<IDevice>(Adaptee.AnalyticalPump);

        /// <summary>
        /// <see cref="DdkIInverseGradient::InverseGradientPump"/>.
        /// </summary>   
        public IDevice InverseGradientPump => m_SymbolFactory.GetSymbol<IDevice>(Adaptee.InverseGradientPump);

        /// <summary>
        /// <see cref="DdkIInverseGradient::Error"/>.
        /// </summary>   
        public string Error => Adaptee.Error;

        /// <summary>
        /// <see cref="DdkIInverseGradient::InverseGradientChanged"/>
        /// </summary> 
        public event EventHandler InverseGradientChanged;

        /// <summary>
        /// Raised only from OnAdapteePropertyChanged; the adapter raises no property changes of its
        /// own.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
