using System;
using System.Diagnostics;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Contains the device list for the Main group.
    /// </summary>
	public class Main_DeviceList : ByteArrayParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="extended">
		/// If true, construct an 'extended' version of this parameter; otherwise,
		/// construct a 'normal' version.
		/// </param>
		public Main_DeviceList( bool extended) :
			base( GroupID.Main, ( extended) ? ParamID.Main_DeviceListExtended : ParamID.Main_DeviceList)
		{
		}


		/// <summary>
		/// Gets the front inlet type.
		/// </summary>
		public InletType InletTypeFront
		{
			get
			{
				// Byte 2 holds the front inlet ID and byte 3 the back inlet ID. Front, back, jet
				// and non-jet IDs of one kind all map to the same InletType.
				return GetInletType( InnerValue[ 2]);
			}
		}


		/// <summary>
		/// Gets the back inlet type.
		/// </summary>
		public InletType InletTypeBack
		{
			get
			{
				return GetInletType( InnerValue[ 3]);
			}
		}
		/// <summary>
		/// Gets the front detector type.
		/// </summary>
		public DetectorType DetectorTypeFront
		{
			get
			{
				return GetDetectorType( InnerValue[ 4]);
			}
		}


		/// <summary>
		/// Gets the back detector type.
		/// </summary>
		public DetectorType DetectorTypeBack
		{
			get
			{
				return GetDetectorType( InnerValue[ 5]);
			}
		}

		/// <summary>
		/// Gets the aux right detector type.
		/// </summary>
		public DetectorType DetectorTypeAuxRight
		{
			get
			{
				// Bytes 10 and 11 are read only from the extended list. The normal list reports
				// None without indexing InnerValue that far.
				if( ParamID != ParamID.Main_DeviceListExtended) {
					return DetectorType.None;
				}
				return GetDetectorType( InnerValue[ 10]);
			}
		}

		/// <summary>
		/// Gets the aux left detector type.
		/// </summary>
		public DetectorType DetectorTypeAuxLeft
		{
			get
			{
				if( ParamID != ParamID.Main_DeviceListExtended) {
					return DetectorType.None;
				}
				return GetDetectorType( InnerValue[ 11]);
			}
		}
		// Helper methods to conver the address bytes into Location/InletType objects.
		private InletType GetInletType( byte id)
		{
			InletType type;
			// An unrecognised byte is traced in hex and reported as None. Callers therefore cannot
			// tell an empty slot from an unknown device.
			switch( ( DeviceID)id) {
				case DeviceID.None:
					type = InletType.None;
					break;

				case DeviceID.SplitSplitlessFront: case DeviceID.SplitSplitlessBack:
				case DeviceID.JetSplitSplitlessFront: case DeviceID.JetSplitSplitlessBack:
					type = InletType.SSL;
					break;

				case DeviceID.PTVFront: case DeviceID.PTVBack:
				case DeviceID.JetPTVFront: case DeviceID.JetPTVBack:
					type = InletType.PTV;
					break;

				default:
					Trace.WriteLine( String.Format ("Main_DeviceList: Unknown inlet I2C address {0:X2}.", id));
					type = InletType.None;
					break;
			}
			return type;
		}


		/// <summary>
		/// Same mapping rule as GetInletType: each detector family covers four IDs (front, back and
		/// their jet forms). Any other ID becomes None after a trace line.
		/// </summary>
		private DetectorType GetDetectorType( byte address)
		{
			DetectorType type;
			switch( (DeviceID)address) {
				case DeviceID.None:
					type = DetectorType.None;
					break;
				
				case DeviceID.FIDFront: case DeviceID.FIDBack:
				case DeviceID.JetFIDFront: case DeviceID.JetFIDBack:
					type = DetectorType.FID;
					break;

				case DeviceID.TCDFront: case DeviceID.TCDBack:
				case DeviceID.JetTCDFront: case DeviceID.JetTCDBack:
					type = DetectorType.TCD;
					break;

				case DeviceID.FPDFront: case DeviceID.FPDBack:
				case DeviceID.JetFPDFront: case DeviceID.JetFPDBack:
					type = DetectorType.FPD;
					break;

				case DeviceID.ECDFront: case DeviceID.ECDBack:
				case DeviceID.JetECDFront: case DeviceID.JetECDBack:
					type = DetectorType.ECD;
					break;

				case DeviceID.NPDFront: case DeviceID.NPDBack:
				case DeviceID.JetNPDFront: case DeviceID.JetNPDBack:
					type = DetectorType.NPD;
					break;

				// Because this falls back to None, an unknown detector is treated like an absent
				// one by every DetectorType property.
				default:
					Trace.WriteLine( String.Format( "Main_DeviceList: Unknown detector I2C address {0:X2}.", address));
					type = DetectorType.None;
					break;
			}
			return type;
		}
	}
}
