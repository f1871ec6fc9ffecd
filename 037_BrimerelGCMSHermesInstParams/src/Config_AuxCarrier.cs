/*
 * Addresses the configuration settings for the auxiliary carrier lines. Module 0 maps to the
 * main/front configuration group and any other module to the back group. Each line shifts a base
 * parameter id by 4, and the two setting classes wrap the gas type and the column position at
 * those addresses.
 */
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	static class Config_AuxCarrier 
	{
		// values correspond to GMID of respective controller module
		public static GroupID GetGroupID(int module)
		{
			switch (module)
			{
				case 0:
					return GroupID.Config_MainFront;

				default:
					return GroupID.Config_Back;
			}
		}

		public static ParamID GetParamID(int line, ParamID baseParamID)
		{
			return (ParamID)((byte)baseParamID + (line * 0x04));
		}
	}

	public class Config_AuxCarrierGasType : CarrierGasTypeParam
	{
		public Config_AuxCarrierGasType(int module, int line) : 
			base(Config_AuxCarrier.GetGroupID(module),
				 Config_AuxCarrier.GetParamID(line, ParamID.InletMethod_PTV_CleanOn))
		{}

		public Config_AuxCarrierGasType(int module, int line, CarrierGasType value) : this(module, line)
		{ Value = value; }
	}

	public class Config_AuxCarrierColumnPos : EnumerationParam<ColumnLocation>
	{
		public Config_AuxCarrierColumnPos(int module, int line) :
			base(Config_AuxCarrier.GetGroupID(module),
				 Config_AuxCarrier.GetParamID(line, ParamID.SSL_SplitFlowSet))
		{ }

		public Config_AuxCarrierColumnPos(int module, int line, ColumnLocation value) : this(module, line)
		{ Value = value; }
	}
}
