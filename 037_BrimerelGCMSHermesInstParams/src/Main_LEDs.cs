using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Current status bits in Voyager.
    /// </summary>
	public class Main_LEDs : IntegerParam
	{
		/// <summary>
		/// Construct.
		/// </summary>
		public Main_LEDs() :
			base( GroupID.Main, ParamID.Main_LEDs, 2)
		{
		}


		/// <summary>
		/// Gets a value indicating whether the "NotReady" LED is lit.
		/// </summary>
		public bool NotReady
		{
			get
			{
				// Unlike Main_StatusBytes, LED bits are active-high: a set bit means the LED is
				// lit.
				return IsBitSet( 0);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "Ready" LED is lit.
		/// </summary>
		public bool Ready
		{
			get
			{
				return IsBitSet( 1);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "RunActive" LED is lit.
		/// </summary>
		public bool RunActive
		{
			get
			{
				return IsBitSet( 2);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "NPDCurrentSaver" LED is lit.
		/// </summary>
		public bool NPDCurrentSaver
		{
			get
			{
				return IsBitSet( 3);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "HMILocked" LED is lit.
		/// </summary>
		public bool HMILocked
		{
			get
			{
				return IsBitSet( 4);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "GasSaver" LED is lit.
		/// </summary>
		public bool GasSaver
		{
			get
			{
				return IsBitSet( 5);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "Cooling" LED is lit.
		/// </summary>
		public bool Cooling
		{
			get
			{
				return IsBitSet( 6);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "RunLogPresent" LED is lit.
		/// </summary>
		public bool RunLogPresent
		{
			get
			{
				return IsBitSet( 7);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "FinalTemperature" LED is lit.
		/// </summary>
		public bool FinalTemperature
		{
			get
			{
				return IsBitSet( 8);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "RampActive" LED is lit.
		/// </summary>
		public bool RampActive
		{
			get
			{
				return IsBitSet( 9);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "InitialTemperature" LED is lit.
		/// </summary>
		public bool InitialTemperature
		{
			get
			{
				return IsBitSet( 10);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "Standbye" LED is lit.
		/// </summary>
		public bool Standby
		{
			get
			{
				return IsBitSet( 11);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "PowerOn" LED is lit.
		/// </summary>
		public bool PowerOn
		{
			get
			{
				return IsBitSet( 12);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "Safety" LED is lit.
		/// </summary>
		public bool Safety
		{
			get
			{
				return IsBitSet( 13);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the "Maintenance" LED is lit.
		/// </summary>
		public bool Maintenance
		{
			get
			{
				// Bit 14 is skipped; no property reads it.
				return IsBitSet( 15);
			}
		}
	}
}
