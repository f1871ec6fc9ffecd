using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Represents the instrument's measurement of its current line voltage.
    /// </summary>
	public class Main_ACMainVoltage : FixedParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_ACMainVoltage() :
			base( GroupID.Main, ParamID.Main_ACMainVoltage, 2, 1)
		{
		}


		/// <summary>
		/// An automatic casting operator.
		/// </summary>
		public static implicit operator Voltage(Main_ACMainVoltage param)
		{
			// This dereferences param, so converting a null Main_ACMainVoltage throws
			// NullReferenceException.
			return param.Value;
		}


		/// <summary>
		/// Gets the value of this parameter as a <see cref="Voltage"/>.
		/// </summary>
		public Voltage Value
		{
			get
			{
				// InnerValue is passed to FromVolts as-is, so it is taken to be in volts.
				return Voltage.FromVolts( InnerValue);
			}
		}
	}
}
