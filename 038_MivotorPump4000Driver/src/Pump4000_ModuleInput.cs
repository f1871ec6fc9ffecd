/*
 * Exposes one numbered digital input of the pump as a Torrerix device with an Off/On State
 * property, and mirrors its value to an input port provider taken from the driver. The constructor
 * builds the text key that marks this input in pump responses and picks the port. Init must run
 * before status packages arrive, because it creates the device and the State property.
 * OnStatusChange takes unsolicited responses that contain the key, parses the integer and pushes
 * it to both the property and the port.
 */
using System;
using System.Linq;
using Mivotor.Pump4000Communication;
using Mivotor.Torrerix.DDK;

namespace Mivotor.Pump4000Driver
{
    internal class Pump4000_ModuleInput : IPump4000_Module
    {
        private string m_internalID;

        #region Torrerix Symbols

        private string m_InputName;
        private IDDK m_ddk;
        private Mivotor.Torrerix.Symbols.IDevice m_dev;
        private Pump4000_Driver m_driver;

        /// <summary>
        /// Created by Init; the State setter skips updates while this is still null.
        /// </summary>
        private Mivotor.Torrerix.Symbols.IIntProperty m_prop_State;

        /// <summary>
        /// May be null, in which case only the State property follows the input.
        /// </summary>
        private Torrerix.DDK.IInputPort_Provider m_inputPortProvider;

        #endregion

        public Pump4000_ModuleInput(Pump4000_Driver driver, int internalIdx, string inputName)
        {
            m_driver = driver;
            m_InputName = inputName;
            // For internalIdx 3 the key is "Input3.State="; OnStatusChange finds it by substring
            // search in the response text.
            m_internalID = String.Format("Input{0:d1}.State=", internalIdx);
            // Ports are zero-based while internalIdx starts at one, so input 1 uses port 0.
            m_inputPortProvider = driver.GetInputPort((uint)(internalIdx-1));
        }

        internal int? State
        {
            set
            {
                if (this.m_prop_State != null)
                {
                    m_prop_State.Update(value);
                }
            }
        }

        #region IPump4000_Module Members

        public void Init(Pump4000_Driver driver, Torrerix.Symbols.IDevice owner)
        {

            m_ddk = driver.DDK;

            m_dev = m_ddk.CreateDevice(this.m_InputName, Mivotor.Pump4000Driver.Properties.Resources.HID_Input);
            m_dev.SetOwner(owner);

            Mivotor.Torrerix.Symbols.ITypeInt t_Input = m_ddk.CreateInt(0, 1);
            t_Input.AddNamedValue("Off", 0);
            t_Input.AddNamedValue("On", 1);
            // The value range 0 to 1 is named Off and On.
            this.m_prop_State = m_dev.CreateProperty("State", Mivotor.Pump4000Driver.Properties.Resources.hidStateI, t_Input);

        }

        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public bool ReadyForInject()
        {
            return true;
        }

        public string ModuleName()
        {
            return m_dev.Name;
        }

        public Mivotor.Torrerix.Symbols.IDevice DDKDevice
        {
            get
            {
                return m_dev;
            }
        }

        public void OnStatusChange(Pump4000ComPackage package)
        {
            if (package.IsUnsolicited)
            {
                if (package.Response.Contains(m_internalID))
                {
                    // A response without a parsable integer changes neither the property nor the
                    // port.
                    int? state = Pump4000Utils.Pump4000Utilities.GetIntParameterFromResponse(package.Response);
                    if (state.HasValue) 
                    {
                        this.m_prop_State.Update(state);
                        if (m_inputPortProvider != null)
                        {
                            // Any positive state counts as active for the port, so 1 gives true
                            // and 0 gives false.
                            m_inputPortProvider.Update(state.Value > 0);
                        }
                    }
                }
            }
        }

        public void OnRevoked(Mivotor.Torrerix.DDK.IPort_User port)
        {
            
        }
        #endregion
    }
}
