using System;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC.Inst;


namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Summarized status information from Voyager about the GC instrument.
	/// Derived from Main_StExStatusBytes.fds.
	/// This information differs from the FFC 5102018310 version, the specific updates are mentioned in the comments.
	/// </summary>
	public class Main_StatusBytes : ByteArrayParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="extended">
		/// If true, construct an 'extended' status byte set.
		/// </param>
		public Main_StatusBytes( bool extended) :
			base( GroupID.Main, ( extended) ? ParamID.FID_Gas2_FlowOn : ParamID.FID_SerialNumber) {
		}



		/// <summary>
		/// Gets the "Invalid" flag.
		/// </summary>
		public bool Invalid
		{
			get
			{
				// Byte 0 holds general flags. Only bits 0 and 4 to 7 are read; bits 1 to 3 have no
				// property.
				return IsFlagSet( 0, 0);
			}
		}


		/// <summary>
		/// Gets the "Ready delay" flag.
		/// </summary>
		public bool ReadyDelay
		{
			get
			{
				return IsFlagSet( 0, 4);
			}
		}


		/// <summary>
		/// Gets the "Inhibit Ready" flag.
		/// </summary>
		public bool InhibitReady
		{
			get
			{
				return IsFlagSet( 0, 5);
			}
		}


		/// <summary>
		/// Gets the "Prep Run Events" flag.
		/// </summary>
		public bool PrepRunEvents
		{
			get
			{
				return IsFlagSet( 0, 6);
			}
		}


		/// <summary>
		/// Gets the "Equilibration Time" flag.
		/// </summary>
		public bool EquilibrationTime
		{
			get
			{
				return IsFlagSet( 0, 7);
			}
		}


		/// <summary>
		/// Gets the "Oven Temperature" flag.
		/// </summary>
		public bool OvenTemperature
		{
			get
			{
				// Byte 1 is the oven: bit 0 is temperature and bit 1 is door. Unlike
				// Main_DigIOStatus.OvenDoorOpen, this is a status flag, not a door-open reading.
				return IsFlagSet( 1, 0);
			}
		}


		/// <summary>
		/// Gets the "Oven Door" flag.
		/// </summary>
		public bool OvenDoor
		{
			get
			{
				return IsFlagSet( 1, 1);
			}
		}


		/// <summary>
		/// Gets the "Inlet Temperature Front" flag.
		/// </summary>
		public bool InletTemperatureFront
		{
			get
			{
				// Byte 2 is the front inlet and byte 3 the back inlet. Both use the same bit
				// order: 0 temperature, 1 pressure, 2 split flow, 3 purge flow.
				return IsFlagSet( 2, 0);
			}
		}


		/// <summary>
		/// Gets the "Inlet Pressure Front" flag.
		/// </summary>
		public bool InletPressureFront
		{
			get
			{
				return IsFlagSet( 2, 1);
			}
		}


		/// <summary>
		/// Gets the "Inlet Split Flow Front" flag.
		/// </summary>
		public bool InletSplitFlowFront
		{
			get
			{
				return IsFlagSet( 2, 2);
			}
		}


		/// <summary>
		/// Gets the "Inlet Purge Flow Front" flag.
		/// </summary>
		public bool InletPurgeFlowFront
		{
			get
			{
				return IsFlagSet( 2, 3);
			}
		}


		/// <summary>
		/// Gets the 'Inlet Temperature Back' flag.
		/// </summary>
		public bool InletTemperatureBack
		{
			get
			{
				return IsFlagSet( 3, 0);
			}
		}


		/// <summary>
		/// Gets the "Inlet Pressure Back" flag.
		/// </summary>
		public bool InletPressureBack
		{
			get
			{
				return IsFlagSet( 3, 1);
			}
		}


		/// <summary>
		/// Gets the "Inlet Split Flow Back" flag.
		/// </summary>
		public bool InletSplitFlowBack
		{
			get
			{
				return IsFlagSet( 3, 2);
			}
		}


		/// <summary>
		/// Gets the "Inlet Purge Flow Back" flag.
		/// </summary>
		public bool InletPurgeFlowBack
		{
			get
			{
				return IsFlagSet(3, 3);
			}
		}


		/// <summary>
		/// Gets the "Detector Temperature Front" flag.
		/// </summary>
		public bool DetectorTemperatureFront
		{
			get
			{
				// Byte 4 is the front detector and byte 5 the back. Bits 0 to 4 are temperature,
				// gases 1 to 3 and ready.
				return IsFlagSet( 4, 0);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 1 Front" flag.
		/// </summary>
		public bool DetectorGas1Front
		{
			get
			{
				return IsFlagSet( 4, 1);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 2 Front" flag.
		/// </summary>
		public bool DetectorGas2Front
		{
			get
			{
				return IsFlagSet( 4, 2);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 3 Front" flag.
		/// </summary>
		public bool DetectorGas3Front
		{
			get
			{
				return IsFlagSet( 4, 3);
			}
		}


		/// <summary>
		/// Gets the "Detector Ready Front" flag.
		/// </summary>
		public bool DetectorReadyFront
		{
			get
			{
				return IsFlagSet( 4, 4);
			}
		}
		/// <summary>
		/// Gets the "Detector FPD Cell Temperature Front" flag.
		/// </summary>
		public bool DetectorFPDCellTemperatureFront
		{
			get
			{
				// Bits 5 and 6 carry the FPD cell temperature and PMT voltage in every detector
				// byte (4, 5, 10 and 11).
				return IsFlagSet( 4, 5);
			}
		}


		/// <summary>
		/// Gets the "Detector FPD PMT Voltage Front" flag.
		/// </summary>
		public bool DetectorFPDPMTVoltageFront
		{
			get
			{
				return IsFlagSet( 4, 6);
			}
		}



		/// <summary>
		/// Gets the "Detector Temperature Back" flag.
		/// </summary>
		public bool DetectorTemperatureBack
		{
			get
			{
				return IsFlagSet( 5, 0);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 1 Back" flag.
		/// </summary>
		public bool DetectorGas1Back
		{
			get
			{
				return IsFlagSet( 5, 1);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 2 Back" flag.
		/// </summary>
		public bool DetectorGas2Back
		{
			get
			{
				return IsFlagSet( 5, 2);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 3 Back" flag.
		/// </summary>
		public bool DetectorGas3Back
		{
			get
			{
				return IsFlagSet( 5, 3);
			}
		}


		/// <summary>
		/// Gets the "Detector Ready Back" flag.
		/// </summary>
		public bool DetectorReadyBack
		{
			get
			{
				return IsFlagSet( 5, 4);
			}
		}
		/// <summary>
		/// Gets the "Detector FPD Cell Temperature Back" flag.
		/// </summary>
		public bool DetectorFPDCellTemperatureBack
		{
			get
			{
				return IsFlagSet( 5, 5);
			}
		}


		/// <summary>
		/// Gets the "Detector FPD PMT Voltage Back" flag.
		/// </summary>
		public bool DetectorFPDPMTVoltageBack
		{
			get
			{
				return IsFlagSet( 5, 6);
			}
		}


		#region AUX Detectors
		/// <summary>
		/// Gets the "Detector Temperature Aux Right" flag.
		/// </summary>
		public bool DetectorTemperatureAuxRight
		{
			get
			{
				// The aux detectors use bytes 10 (right) and 11 (left), with the same bit layout
				// as bytes 4 and 5. They are listed before bytes 6 to 9 in this file, but their
				// byte index is what counts.
				return IsFlagSet( 10, 0);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 1 Aux Right" flag.
		/// </summary>
		public bool DetectorGas1AuxRight
		{
			get
			{
				return IsFlagSet( 10, 1);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 2 Aux Right" flag.
		/// </summary>
		public bool DetectorGas2AuxRight
		{
			get
			{
				return IsFlagSet( 10, 2);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 3 Aux Right" flag.
		/// </summary>
		public bool DetectorGas3AuxRight
		{
			get
			{
				return IsFlagSet( 10, 3);
			}
		}


		/// <summary>
		/// Gets the "Detector Ready Aux Right" flag.
		/// </summary>
		public bool DetectorReadyAuxRight
		{
			get
			{
				return IsFlagSet(10, 4);
			}
		}
		/// <summary>
		/// Gets the "Detector FPD Cell Temperature Aux Right" flag.
		/// </summary>
		public bool DetectorFPDCellTemperatureAuxRight
		{
			get
			{
				return IsFlagSet( 10, 5);
			}
		}


		/// <summary>
		/// Gets the "Detector FPD PMT Voltage Aux Right" flag.
		/// </summary>
		public bool DetectorFPDPMTVoltageAuxRight
		{
			get
			{
				return IsFlagSet( 10, 6);
			}
		}

		/// <summary>
		/// Gets the "Detector Temperature Aux Left" flag.
		/// </summary>
		public bool DetectorTemperatureAuxLeft
		{
			get
			{
				return IsFlagSet( 11, 0);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 1 Aux Left" flag.
		/// </summary>
		public bool DetectorGas1AuxLeft
		{
			get
			{
				return IsFlagSet( 11, 1);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 2 Aux Left" flag.
		/// </summary>
		public bool DetectorGas2AuxLeft
		{
			get
			{
				return IsFlagSet( 11, 2);
			}
		}


		/// <summary>
		/// Gets the "Detector Gas 3 Aux Left" flag.
		/// </summary>
		public bool DetectorGas3AuxLeft
		{
			get
			{
				return IsFlagSet( 11, 3);
			}
		}


		/// <summary>
		/// Gets the "Detector Ready Aux Left" flag.
		/// </summary>
		public bool DetectorReadyAuxLeft
		{
			get
			{
				return IsFlagSet( 11, 4);
			}
		}
		/// <summary>
		/// Gets the "Detector FPD Cell Temperature Aux Left" flag.
		/// </summary>
		public bool DetectorFPDCellTemperatureAuxLeft
		{
			get
			{
				return IsFlagSet( 11, 5);
			}
		}


		/// <summary>
		/// Gets the "Detector FPD PMT Voltage Aux Left" flag.
		/// </summary>
		public bool DetectorFPDPMTVoltageAuxLeft
		{
			get
			{
				return IsFlagSet( 11, 6);
			}
		}
		#endregion
		#region AUX Control Temp

		/// <summary>
		/// Gets the "Aux Control Temperature 1" flag.
		/// </summary>
		public bool AuxControlTemperature1
		{
			get
			{
				// Byte 6 holds the aux control temperature lines in bits 0 and 1.
				return IsFlagSet( 6, 0);
			}
		}

		/// <summary>
		/// Gets the "Aux Control Temperature 2" flag.
		/// </summary>
		public bool AuxControlTemperature2
		{
			get
			{
				return IsFlagSet( 6, 1);
			}
		}

		#endregion

		#region Valve Oven Temp
		/// <summary>
		/// Gets the "Valve Oven Temperature Line 1" flag.
		/// </summary>
		public bool ValveOvenTemperature1
		{
			get
			{
				// Byte 7 holds the valve oven lines in bits 0 and 1.
				return IsFlagSet( 7, 0);
			}
		}

		/// <summary>
		/// Gets the "Valve Oven Temperature Line 2" flag.
		/// </summary>
		public bool ValveOvenTemperature2
		{
			get
			{
				return IsFlagSet( 7, 1);
			}
		}


		#endregion
		#region Aux Carrier

		/// <summary>
		/// Gets the "auxCarrier1" flag.
		/// </summary>
		public bool AuxCarrier1
		{
			get
			{
				// The aux carriers take bits 0 to 2 of byte 8 (carriers 1 to 3) and bits 0 to 2 of
				// byte 9 (carriers 4 to 6). They do not run on into bit 3 of byte 8.
				return IsFlagSet( 8, 0);
			}
		}

		/// <summary>
		/// Gets the "auxCarrier2" flag.
		/// </summary>
		public bool AuxCarrier2
		{
			get
			{
				return IsFlagSet( 8, 1);
			}
		}

		/// <summary>
		/// Gets the "auxCarrier3" flag.
		/// </summary>
		public bool AuxCarrier3
		{
			get
			{
				return IsFlagSet( 8, 2);
			}
		}

		/// <summary>
		/// Gets the "auxCarrier4" flag.
		/// </summary>
		public bool AuxCarrier4
		{
			get
			{
				return IsFlagSet( 9, 0);
			}
		}

		/// <summary>
		/// Gets the "auxCarrier5" flag.
		/// </summary>
		public bool AuxCarrier5
		{
			get
			{
				return IsFlagSet( 9, 1);
			}
		}

		/// <summary>
		/// Gets the "auxCarrier6" flag.
		/// </summary>
		public bool AuxCarrier6
		{
			get
			{
				return IsFlagSet( 9, 2);
			}
		}
		#endregion




		// Helper method for all the boolean properties.
		private bool IsFlagSet(int byteNum, int bitNum)
		{
			// Status flags are active-low: a flag reads true when its bit is clear. For example,
			// byte 0 = 0xFE makes Invalid true and every other byte-0 flag false.
			return IsBitClear(byteNum, bitNum);
		}
	}
}
