using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the Config_TCD_CarrierSource and its
   /// byte representation for HMI communication.
   /// </summary>
   public class Config_TCD_CarrierSource : EnumerationParam<TCDCarrierSource>
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_TCD_CarrierSource(Location loc) : 
         base(loc, GroupID.Config, ParamID.Config_TCD_CarrierSource)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="location"></param>
      /// <param name="value"></param>
      public Config_TCD_CarrierSource( Location location, TCDCarrierSource value ) : 
         this(location) 
      {
         // Assigned after the chained constructor has bound the location and the Config group, so
         // the base enumeration conversion produces the byte.
         Value = value;
      }
   }
}
