using Brimerel.Torrerix.Ardia.InstrumentAccess.Connector.Interfaces;

namespace Brimerel.Torrerix.Adapt.Signature.Extensions
{
   /// <summary>
   /// Extension methods for <see cref="ICmDevice"/>
   /// </summary>
   public static class ICmDeviceExtensions
   {
      /// <summary>
      /// Tries to determine the driver ID or the root device model No. The order is: 
      ///      1.) DriverId of device
      ///      2.) ModelNo of device
      ///      3.) String.Empty
      /// </summary>
      /// <param name="device">driver or device id</param>
      /// <returns>driver id or model no</returns>
      internal static string GetDriverIdOrRootDeviceModelNo(this ICmDevice device)
      {
         // Ensuring that we are really looking at the root model
         var rootDevice = device.GetRootDevice();
         // DriverID takes precedence over ModelNo. A whitespace-only value counts as missing, and
         // the result is trimmed, so " X1 " becomes "X1".
         var driverId = rootDevice.Child(Constants.CmSymbolName.DriverIdPropertyName);
         if (driverId != null && string.IsNullOrWhiteSpace(driverId.Value) == false)
         {
            return driverId.Value.Trim();
         }

         var modelNo = rootDevice.Child(Constants.CmSymbolName.ModelNoPropertyName);
         if (modelNo != null && string.IsNullOrWhiteSpace(modelNo.Value) == false)
         {
            return modelNo.Value.Trim();
         }

         // The result is never null. Callers get an empty string when neither property has a
         // value.
         return string.Empty;
      }
   }
}
