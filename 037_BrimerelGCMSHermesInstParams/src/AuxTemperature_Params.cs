/*
 * Defines parameter objects for the auxiliary temperature modules. A module index selects one of
 * two group IDs, and a line index selects between two fixed parameter IDs. AuxTemperatureParam
 * supplies the module-to-group mapping and the inverse used by each ModuleNumber getter. Each
 * per-line class carries a private static GetParamID that picks its ID inside the base constructor
 * call.
 */
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// There is no channel arithmetic here; each class chooses its line with a two-way branch.
   /// </summary>
   internal static class AuxTemperatureParam
   {
      /// <summary>
      /// Module 0 maps to AuxTemperature_1, and any other integer maps to AuxTemperature_2.
      /// </summary>
      public static GroupID GetGroupID(int module)
      {
         return module == 0 ? GroupID.AuxTemperature_1 : GroupID.AuxTemperature_2;
      }

      /// <summary>
      /// Returns 0 only for AuxTemperature_1 and 1 for every other group.
      /// </summary>
      public static int GetModuleNumber(GroupID groupID)
      {
         return groupID == GroupID.AuxTemperature_1 ? 0 : 1;
      }

   }

   /// <summary>
   /// Aux Temperature hardware serial number param class.
   /// </summary>
   public class AuxTemperature_SerialNumber : SerialNumberParam
   {
      public AuxTemperature_SerialNumber(int module)
         :
         base(AuxTemperatureParam.GetGroupID(module), ParamID.AuxTemperature_SerialNumber)
      {
      }

      public int ModuleNumber
      {
         get
         {
            return AuxTemperatureParam.GetModuleNumber(GroupID);
         }
      }

   }

   /// <summary>
   /// AuxTemperature hardware firmware version param class.
   /// </summary>
   public class AuxTemperature_FirmwareVersion : FirmwareVersionParam
   {
      public AuxTemperature_FirmwareVersion(int module)
         :
         base(AuxTemperatureParam.GetGroupID(module), ParamID.AuxTemperature_FirmwareVersion)
      {
      }

      public int ModuleNumber
      {
         get
         {
            return AuxTemperatureParam.GetModuleNumber(GroupID);
         }
      }
   }

   /// <summary>
   /// AuxTemperature Line Temperature Enable status param class - set status.
   /// </summary>
   public class AuxTemperature_TemperatureOn : BooleanParam
   {
      /// <summary>
      /// GetParamID must be static because it runs inside the base constructor arguments, where
      /// instance members cannot be used.
      /// </summary>
      public AuxTemperature_TemperatureOn(int module, int line)
         :
         base(AuxTemperatureParam.GetGroupID(module), GetParamID(line))
      {
         LineNumber = line;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxTemperatureParam.GetModuleNumber(GroupID);
         }
      }

      public int LineNumber { get; private set; }

      static ParamID GetParamID(int line)
      {
         return line == 0 ? ParamID.FID_TemperatureOn : ParamID.FID_Gas1_FlowOn;
      }
   }

   /// <summary>
   /// AuxTemperature Line Temperature setpoint param class.
   /// </summary>
   public class AuxTemperature_TemperatureSet : TemperatureParam
   {
      public AuxTemperature_TemperatureSet(int module, int line)
         :
         base(AuxTemperatureParam.GetGroupID(module), GetParamID(line))
      {
         LineNumber = line;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxTemperatureParam.GetModuleNumber(GroupID);
         }
      }

      public int LineNumber { get; private set; }

      /// <summary>
      /// Same two-way choice as the enable class, here between the setpoint IDs.
      /// </summary>
      static ParamID GetParamID(int line)
      {
         return line == 0 ? ParamID.FID_TemperatureSet : ParamID.FID_Gas1_FlowSet;
      }
   }

   /// <summary>
   /// AuxTemperature Line temperature actual param class.
   /// </summary>
   public class AuxTemperature_TemperatureAct : TemperatureParam
   {
      public AuxTemperature_TemperatureAct(int module, int line)
         :
         base(AuxTemperatureParam.GetGroupID(module), GetParamID(line))
      {
         LineNumber = line;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxTemperatureParam.GetModuleNumber(GroupID);
         }
      }

      public int LineNumber { get; private set; }

      /// <summary>
      /// Same two-way choice, here between the actual-value IDs.
      /// </summary>
      static ParamID GetParamID(int line)
      {
         return line == 0 ? ParamID.FID_TemperatureAct : ParamID.FID_Gas1_FlowAct;
      }
   }
}
