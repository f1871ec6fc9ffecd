/*
 * Wraps a CO injector device for the DDK editor. It resolves the device's symbol through the
 * EditMethod on each read and reads selection state from the CO object. It also re-raises the CO
 * apply-selection event with DDK arguments.
 */
using System;

using Mivotor.Torrerix.InstrumentMethod.Interfaces;
using DdkSymbol = Mivotor.Torrerix.DDK.V2.Symbols.Client.ISymbol;

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.Implementation
{
    class InjectorDevice : IInjectorDevice
    {
        #region Constructor
        public InjectorDevice(EditMethod editMethod, 
            Torrerix.InstrumentMethod.Interfaces.IInjectorDevice coInjectorDevice)
        {
            m_EditMethod = editMethod;
            m_CoInjectorDevice = coInjectorDevice;
            // Subscribed in the constructor and not removed in this class, so the CO device keeps
            // this wrapper reachable while it lives.
            m_CoInjectorDevice.OnApplyDeviceSelection += CoInjectorDevice_OnApplyDeviceSelection;
        }

        #endregion

        private void CoInjectorDevice_OnApplyDeviceSelection(object sender, Torrerix.InstrumentMethod.Interfaces.DeviceSelectionChangeArgs e)
        {
            // The sender becomes this wrapper, and only the Context is copied into the new DDK
            // args.
            if (null != OnApplyDeviceSelection)
                OnApplyDeviceSelection(this, new DeviceSelectionChangeArgs(e.Context)); 
        }
        #region IInjectorDevice Implementation
        public event EventHandler<DeviceSelectionChangeArgs> OnApplyDeviceSelection;
        public DdkSymbol Symbol
        {
            get
            {
                return m_EditMethod.GetSymbol(m_CoInjectorDevice.Symbol);
            }
        }

        public bool Selected
        {
            get
            {
                return m_CoInjectorDevice.Selected;
            }
        }

        /// <summary>
        /// Delegates to the CO device, so the text is the CO object's own.
        /// </summary>
        public override string ToString()
        {
            return m_CoInjectorDevice.ToString();
        }
        #endregion

        #region Private Data Members

        private EditMethod m_EditMethod;
        private Torrerix.InstrumentMethod.Interfaces.IInjectorDevice m_CoInjectorDevice;

        #endregion
    }
}
