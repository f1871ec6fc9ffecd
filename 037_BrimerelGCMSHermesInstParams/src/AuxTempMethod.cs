using PhysicalQuantity = Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Module 0 selects the first group, and any other number selects the second.
	/// </summary>
	static class AuxTempMethodParam 
	{
		// values correspond to GMID of respective controller module
		public static GroupID GetGroupID(int module)
		{
            switch (module)
            {
                case 0:
                    return GroupID.AuxTempMethod_1;

                default:
                    return GroupID.AuxTempMethod_2;
            }
		}
	}

	public class AuxTempMethod_TemperatureOn : BooleanParam
	{
		public AuxTempMethod_TemperatureOn(int module, int line) :
			base(AuxTempMethodParam.GetGroupID(module), GetParamID(line))
		{}

		public AuxTempMethod_TemperatureOn(int module, int line, bool value) :
			this(module, line)
		{ Value = value; }

		///	<summary>Get the ParamID for the specified line.</summary>
		///	<param name="line">Line on which to report.</param>
		///	<returns>ParamID for the requested line.</returns>
		private static ParamID GetParamID(int line)
		{
			return (ParamID)(2 + (line * 16));
		}
	}

	public class AuxTempMethod_TemperatureSet : TemperatureParam
	{
		public AuxTempMethod_TemperatureSet(int module, int line) :
			base(AuxTempMethodParam.GetGroupID(module), GetParamID(line))
		{ }

		public AuxTempMethod_TemperatureSet(int module, int line, PhysicalQuantity.Temperature value) : 
			this(module, line)
		{ Value = value; }

		///	<summary>Get the ParamID for the specified line.</summary>
		///	<param name="line">Line on which to report.</param>
		///	<returns>ParamID for the requested line.</returns>
		private static ParamID GetParamID(int line)
		{
			return (ParamID)(1 + (line * 16));
		}
	}

	/// <summary>
	/// Valve flags count up from 32 with no per-line block, so valve 0 is 32 and valve 3 is 35.
	/// </summary>
	public class AuxTempMethod_ValveInitialOn : BooleanParam
	{
		public AuxTempMethod_ValveInitialOn(int module, int valve) :
			base(AuxTempMethodParam.GetGroupID(module), GetParamID(valve))
		{}

		public AuxTempMethod_ValveInitialOn(int module, int valve, bool value) :
			this(module, valve)
		{ Value = value; }

		private static ParamID GetParamID(int valve)
		{
			return (ParamID)(32 + valve);
		}
	}
}
