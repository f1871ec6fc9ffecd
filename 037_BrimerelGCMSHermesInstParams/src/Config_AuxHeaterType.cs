using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class that handles converting between the <see cref="AuxHeaterType"/> enum and its
   /// byte representation for HMI communication.
   /// </summary>
   public class Config_AuxHeaterType : EnumerationParam<AuxHeaterType>
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public Config_AuxHeaterType(int module, int line) : 
         base(GroupID.Config, GetParamID(module, line))
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="module"></param>
      /// <param name="line"></param>
      /// <param name="value"></param>
      public Config_AuxHeaterType( int module, int line, AuxHeaterType value ) : 
         this(module, line) 
      {
         // Assigned after GetParamID has chosen the slot from the module and line.
         Value = value;
      }
      
      /// <summary>
      /// Gets the right param id for the config type
      /// </summary>
      /// <param name="module"></param>
      /// <param name="line"></param>
      /// <returns></returns>
      private static ParamID GetParamID(int module, int line)
      {
         if (module == 0)
         {
            return (ParamID)((byte)ParamID.Config_AuxHeaterType + line);
         }
         else
         {
            return (ParamID)((byte)ParamID.Config_AuxHeater2Type + line);
         }   
      }
   }
}
