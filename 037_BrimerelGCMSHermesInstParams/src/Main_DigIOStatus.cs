using Brimerel.GCMS.Data.PhysicalQuantity;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// This parameter tells us the state of the Digital I/O. Only a few parts of this
    /// parameter are used by Xcalibur, so we only interpret those parts.
    /// </summary>
	public class Main_DigIOStatus : ByteArrayParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_DigIOStatus() :
			base( GroupID.Main, ParamID.Main_DigIOStatus, 7)
		{
		}


		/// <summary>
		/// Gets the line voltage that the instrument is designed to operate with.
		/// </summary>
		public Voltage DesignACVoltage
		{
			get
			{
				// Byte 2 bit 1 chooses between two fixed design voltages: set gives 230 V, clear
				// gives 120 V. No other value is returned.
				return Voltage.FromVolts( ( IsBitSet( 2, 1)) ? 230 : 120);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the oven door is open.
		/// </summary>
		public bool OvenDoorOpen
		{
			get
			{
				// This bit is active-low: the door reads as open when byte 2 bit 7 is clear.
				return IsBitClear( 2, 7);
			}
		}	
	}
}
