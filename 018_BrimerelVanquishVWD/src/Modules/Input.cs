using System;
using System.Collections.Generic;

using Brimerel.Vanquish.Utils;
using Brimerel.Vanquish.VWD.Properties;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.Symbols;

namespace Brimerel.Vanquish.VWD.Modules
{
   /// <summary>
   /// Exposes one DDK device with a single Off/On State property. It changes only through
   /// unsolicited messages that carry this input's ID, and each change is also forwarded to the
   /// input port provider when one is given.
   /// </summary>
   internal class Input : IVanquish_Module
   {
      private readonly string m_internalID;
      private readonly string m_InputName;
      private readonly int m_InternalIndex;
      private IDDK m_ddk;
      private IDevice m_dev;
      private IIntProperty m_prop_State;
      private readonly IInputPort_Provider m_inputPortProvider;

      // --  c o n s t r u c t o r   --
      public Input( IInputPort_Provider portProvider, string usbIdString, int internalIdx, string inputName)
      {
         m_InputName = inputName;
         m_internalID = usbIdString;
         m_inputPortProvider = portProvider;
         m_InternalIndex = internalIdx;
      }
      ///////////////////////////////////////////////////////////////////////////////////
      #region Public Member Variables

      /// <summary>
      /// Set the module's state property
      /// </summary>
      internal int? State
      {
         set
         {
            // Before Init runs, m_prop_State is null and the value is dropped.
            if (m_prop_State != null)
               m_prop_State.Update(value);
         }
      }

      #endregion
      ////////////////////////////////////////////////////////////////////////////
      #region Public Methods

      /// <summary>
      /// Create the DDK device and the properties
      /// </summary>
      /// <param name="driver">The Driver info object</param>
      /// <param name="commLink">communication driver object</param>
      /// <param name="owner">The parent device of the module</param>
      public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
      {
         m_ddk = driver.DDK;

         m_dev = m_ddk.CreateDevice(m_InputName, Resources.HID_Input);
         m_dev.SetOwner(owner);

         // State takes only 0 and 1, shown as Off and On.
         ITypeInt stateType = m_ddk.CreateInt(0, 1);
         stateType.AddNamedValue("Off", 0);
         stateType.AddNamedValue("On", 1);

         m_prop_State = m_dev.CreateProperty("State", Resources.HID_InputState, stateType);
      }

      /// <summary>
      /// Cannot send anything to the module, so just return true.
      /// </summary>
      /// <returns>true</returns>
      public bool Connect()
      {
         return true;
      }

      /// <summary>
      /// Nothing to connect so just return true
      /// </summary>
      /// <returns>true</returns>
      public bool Disconnect()
      {
         return true;
      }

      /// <summary>
      /// Input is always ready.
      /// </summary>
      /// <returns>true</returns>
      public bool ReadyForInject()
      {
         return true;
      }

      /// <summary>
      /// Returns the name of the module
      /// </summary>
      /// <returns></returns>
      public string ModuleName()
      {
         return m_dev.Name;
      }

      /// <summary>
      /// Returns the device object of the module.
      /// </summary>
      public IDevice DDKDevice
      {
         get { return m_dev; }
      }

      /// <summary>
      /// Processes any command send from Vanquish.  
      /// There is only a single property that monitors the state of the input, so no need to match property name
      /// Only updates if the result is not null
      /// </summary>
      /// <param name="package">The incoming command block</param>
      public void OnStatusChange(VanquishCommPackage package)
      {
         // Solicited replies and messages without this input's ID string in the response are
         // ignored.
         if ((package.IsUnsolicited) && (package.Response.Contains(m_internalID)))
         {
            // The value is read at this input's own index within the response. Null means no value
            // was found, and then neither the property nor the port is touched.
            int? val = VanquishUtilities.GetIntParameterFromResponse(package.Response, m_InternalIndex);
            if (val != null)
            {
               m_prop_State.Update(val);

               // The port provider is optional and may be null.
               if(m_inputPortProvider != null)
               {
                  // Any positive value counts as on; zero or negative counts as off. For example,
                  // 1 becomes true.
                  m_inputPortProvider.Update(val.Value > 0 ? true : false);
               }
            }
         }
      }

      /// <summary>
      /// Handler that is called if a connection is revoked
      /// </summary>
      /// <param name="port">The port that was revoked</param>
      public void OnRevoked(IPort_User port)
      {
         // No notification required
      }

      /// <summary>
      /// Property to get the child modules assigned to this module.
      /// </summary>
      public IEnumerable<IVanquish_Module> ChildModules
      {
         // Returns null rather than an empty collection, so callers must check for null.
         get { return null; }
      }
      #endregion
   }
}
