/*
 * Defines parameter objects for the auxiliary carrier modules. Each object ties a module index to
 * one of two group IDs. Per-channel objects also get a parameter ID found by offsetting a
 * channel-one base ID by the channel index. AuxCarrierParam holds the shared mapping: each
 * constructor calls GetGroupID and one of the ID offset helpers inside its base call, and each
 * ModuleNumber getter maps the stored GroupID back through GetModuleNumber. Generic and pressure
 * IDs step by 32 per channel while flow IDs step by 16, so the helpers cannot be swapped freely.
 */
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Mapping helpers shared by every class in this file, so the module-to-group and channel-to-ID
   /// rules live in one place.
   /// </summary>
   internal static class AuxCarrierParam
   {
      /// <summary>
      /// Only module 0 yields AuxCarrier_1. Every other value, including negatives or 2 and above,
      /// falls to AuxCarrier_2, so an out-of-range module is not rejected.
      /// </summary>
      public static GroupID GetGroupID(int module)
      {
         return module == 0 ? GroupID.AuxCarrier_1 : GroupID.AuxCarrier_2;
      }

      /// <summary>
      /// Adds channel times 32 to the byte value of the channel-one ID and truncates to a byte.
      /// With a base byte value b, channel 1 gives b + 32 and channel 3 gives b + 96. A sum past
      /// 255 wraps modulo 256 in the default unchecked context instead of failing.
      /// </summary>
      public static ParamID GetGenericParamID(ParamID chan1ParamID, int channel)
      {
         return (ParamID)(byte)((byte)chan1ParamID + channel * 32);  //There are 32 params per channel except for the flow 16 params per channel
      }

      /// <summary>
      /// Same arithmetic and stride of 32 as GetGenericParamID, so for the same base and channel
      /// the two return the same ID.
      /// </summary>
      public static ParamID GetPressureParamID(ParamID chan1ParamID, int channel)
      {
         return (ParamID)(byte)((byte)chan1ParamID + channel * 32);  //There are 32 params per channel.
      }

      /// <summary>
      /// Stride of 16: channel 2 lands at base + 32, which is the offset GetPressureParamID gives
      /// for channel 1, so using the wrong helper silently yields another parameter's ID.
      /// </summary>
      public static ParamID GetFlowParamID(ParamID chan1ParamID, int channel)
      {
         return (ParamID)(byte)((byte)chan1ParamID + channel * 16);  //There are 16 flow params per channel.
      }

      /// <summary>
      /// Inverse of GetGroupID. Any GroupID other than AuxCarrier_1 returns 1, so a round trip
      /// turns any nonzero module into 1.
      /// </summary>
      public static int GetModuleNumber(GroupID groupID)
      {
         return groupID == GroupID.AuxCarrier_1 ? 0 : 1;
      }
   }

   /// <summary>
   /// AuxCarrier hardware serial number param class.
   /// </summary>
   public class AuxCarrier_SerialNumber : SerialNumberParam
   {
      /// <summary>
      /// The serial number is per module, so only the group varies and the ParamID is fixed.
      /// </summary>
      public AuxCarrier_SerialNumber(int module)
         :
         base(AuxCarrierParam.GetGroupID(module), ParamID.AuxCarrier_SerialNumber)
      {
      }

      /// <summary>
      /// Recomputed from the base GroupID on each read rather than stored, so it reports the mapped
      /// module, not the constructor argument.
      /// </summary>
      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

   }

   /// <summary>
   /// AuxCarrier hardware firmware version param class.
   /// </summary>
   public class AuxCarrier_FirmwareVersion : FirmwareVersionParam
   {
      public AuxCarrier_FirmwareVersion(int module)
         :
         base(AuxCarrierParam.GetGroupID(module), ParamID.AuxCarrier_FirmwareVersion)
      {
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }
   }

   /// <summary>
   /// AuxCarrier carrier mode param class.
   /// </summary>
   public class AuxCarrier_CarrierModeStatus : CarrierModeStatusParam
   {
      /// <summary>
      /// The channel feeds the 32-per-channel helper starting from ParamID.SSL_FlowMode, and the
      /// raw channel is kept separately in ChannelNumber.
      /// </summary>
      public AuxCarrier_CarrierModeStatus(int module, int channel)
         :
         base(AuxCarrierParam.GetGroupID(module), AuxCarrierParam.GetGenericParamID(ParamID.SSL_FlowMode, channel))
      {
         ChannelNumber = channel;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

      /// <summary>
      /// Holds the channel exactly as passed, without validation, even when the computed ID
      /// wrapped.
      /// </summary>
      public int ChannelNumber { get; private set; }
   }

   /// <summary>
   /// AuxCarrier pressure enable param class - set status.
   /// </summary>
   public class AuxCarrier_PressureOn : BooleanParam
   {
      /// <summary>
      /// Pressure enable, setpoint and actual all use the 32 stride but start from different base
      /// IDs.
      /// </summary>
      public AuxCarrier_PressureOn(int module, int channel)
         :
         base(AuxCarrierParam.GetGroupID(module), AuxCarrierParam.GetPressureParamID(ParamID.FID_Gas3_FlowOn, channel))
      {
         ChannelNumber = channel;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

      public int ChannelNumber { get; private set; }
   }

   /// <summary>
   /// AuxCarrier pressure setpoint param class.
   /// </summary>
   public class AuxCarrier_PressureSet : PressureParam
   {
      public AuxCarrier_PressureSet(int module, int channel)
         :
         base(AuxCarrierParam.GetGroupID(module), AuxCarrierParam.GetPressureParamID(ParamID.FID_Gas3_FlowSet, channel))
      {
         ChannelNumber = channel;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

      public int ChannelNumber { get; private set; }
   }

   /// <summary>
   /// AuxCarrier pressure actual param class.
   /// </summary>
   public class AuxCarrier_PressureAct : PressureParam
   {
      public AuxCarrier_PressureAct(int module, int channel)
         :
         base(AuxCarrierParam.GetGroupID(module), AuxCarrierParam.GetPressureParamID(ParamID.FID_Gas3_FlowAct, channel))
      {
         ChannelNumber = channel;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

      public int ChannelNumber { get; private set; }
   }

   /// <summary>
   /// AuxCarrier Flow enable param class - set status.
   /// </summary>
   public class AuxCarrier_FlowOn : BooleanParam
   {
      /// <summary>
      /// The flow classes use GetFlowParamID, so their IDs advance by 16 per channel from their own
      /// base IDs.
      /// </summary>
      public AuxCarrier_FlowOn(int module, int channel)
         :
         base(AuxCarrierParam.GetGroupID(module), AuxCarrierParam.GetFlowParamID(ParamID.PTV_CryoGasType, channel))
      {
         ChannelNumber = channel;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

      public int ChannelNumber { get; private set; }
   }

   /// <summary>
   /// AuxCarrier Flow setpoint param class.
   /// </summary>
   public class AuxCarrier_FlowSet : FlowParam
   {
      public AuxCarrier_FlowSet(int module, int channel)
         :
         base(AuxCarrierParam.GetGroupID(module), AuxCarrierParam.GetFlowParamID(ParamID.SSL_BackflushCtrl, channel))
      {
         ChannelNumber = channel;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

      public int ChannelNumber { get; private set; }
   }

   /// <summary>
   /// AuxCarrier Flow actual param class.
   /// </summary>
   public class AuxCarrier_FlowAct : FlowParam
   {
      public AuxCarrier_FlowAct(int module, int channel)
         :
         base(AuxCarrierParam.GetGroupID(module), AuxCarrierParam.GetFlowParamID(ParamID.PTV_CryoThreshold, channel))
      {
         ChannelNumber = channel;
      }

      public int ModuleNumber
      {
         get
         {
            return AuxCarrierParam.GetModuleNumber(GroupID);
         }
      }

      public int ChannelNumber { get; private set; }
   }
}
