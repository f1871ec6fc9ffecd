using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// Places the instrument into maintenance run mode.
    /// </summary>
	public class Main_SetMaintenanceZones : IntegerParam
	{
		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="extended">
		/// If true, construct an 'extended' version of this parameter; otherwise,
		/// construct a 'normal' one.
		/// </param>
		public Main_SetMaintenanceZones( bool extended) :
            base( GroupID.Main, ( extended) ? ParamID.Main_SetMaintenanceZonesExt : ParamID.Main_SetMaintenanceZones, ( byte)(( extended) ? 2 : 1))
		{
			// Initialize this parameter to "no maintenance".
			ClearValue();
		}


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="extended">
		/// If true, construct an 'extended' version of this parameter; otherwise,
		/// construct a 'normal' one.
		/// </param>
		/// <param name="cool">
		/// Specifies which zones to cool.
		/// </param>
		/// <param name="start">
		/// True if maintenance run mode should be activated.
		/// </param>
		public Main_SetMaintenanceZones( bool extended, MaintenanceCool cool, bool start) : this( extended)
		{
			CoolZones = cool;
			// Start must be set after CoolZones, because the CoolZones setter calls ClearValue and
			// would reset a Start bit set earlier.
			Start = start;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Specifies which maintenance run mode should activated.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Note that this is an enumeration of bit fields, so you should specify more than one
		/// zone, if desired, by combining them with the "|" bitwise OR operator.
		/// </para>
		/// </remarks>
		public MaintenanceCool CoolZones
		{
			get
			{
				// Flags are rebuilt from the bits on each read. In the normal form the aux and
				// valve-oven zones always read false.
				MaintenanceCool zones = 0;
				if( CoolInletFront)
					zones |= MaintenanceCool.InletFront;
				if( CoolInletBack)
					zones |= MaintenanceCool.InletBack;
				if( CoolDetectorFront)
					zones |= MaintenanceCool.DetectorFront;
				if( CoolDetectorBack)
					zones |= MaintenanceCool.DetectorBack;
				if( CoolMassSpec)
					zones |= MaintenanceCool.MassSpectrometer;
				if( CoolAuxControlLine1)
					zones |= MaintenanceCool.AuxControlLine1;
				if( CoolAuxControlLine2)
					zones |= MaintenanceCool.AuxControlLine2;
				if( CoolDetectorAuxRight)
					zones |= MaintenanceCool.AuxRight;
				if( CoolDetectorAuxLeft)
					zones |= MaintenanceCool.AuxLeft;
				if( CoolValveOvenLine1)
					zones |= MaintenanceCool.ValveOvenLine1;
				if( CoolValveOvenLine2)
					zones |= MaintenanceCool.ValveOvenLine2;
				return zones;
			}

			// ClearValue resets every bit, including Start, so assigning CoolZones also cancels a
			// pending start.
			set
			{
				// Clear out any old settings.
				ClearValue();

				// Cool/Ambient
				CoolInletFront = ( value & MaintenanceCool.InletFront) != 0;
				CoolInletBack = ( value & MaintenanceCool.InletBack) != 0;
				CoolDetectorFront = ( value & MaintenanceCool.DetectorFront) != 0;
				CoolDetectorBack = ( value & MaintenanceCool.DetectorBack) != 0;
				CoolMassSpec = ( value & MaintenanceCool.MassSpectrometer) != 0;
				CoolAuxControlLine1 = ( value & MaintenanceCool.AuxControlLine1) != 0;
				CoolAuxControlLine2 = ( value & MaintenanceCool.AuxControlLine2) != 0;
				CoolDetectorAuxRight = ( value & MaintenanceCool.AuxRight) != 0;
				CoolDetectorAuxLeft = ( value & MaintenanceCool.AuxLeft) != 0;
				CoolValveOvenLine1 = ( value & MaintenanceCool.ValveOvenLine1) != 0;
				CoolValveOvenLine2 = ( value & MaintenanceCool.ValveOvenLine2) != 0;
			}
		}


		/// <summary>
		/// Gets and sets a value indicating whther the inlet front zone should
		/// be cooled.
		/// </summary>
		public bool CoolInletFront
		{
			get
			{
				return IsBitClear(0);
			}
			set
			{
				// Bits are active-low: asking to cool a zone clears its bit. For example, normal
				// form with InletFront and Start gives 0xFF with bits 0 and 7 cleared, which is
				// 0x7E.
				SetOrClearBit( 0, !value);
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the inlet back zone should
		/// be cooled.
		/// </summary>
		public bool CoolInletBack
		{
			get
			{
				return IsBitClear(1);
			}
			set
			{
				SetOrClearBit( 1, !value);
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the detector front zone should
		/// be cooled.
		/// </summary>
		public bool CoolDetectorFront
		{
			get
			{
				return IsBitClear(2);
			}
			set
			{
				SetOrClearBit( 2, !value);
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the detector back zone should
		/// be cooled.
		/// </summary>
		public bool CoolDetectorBack
		{
			get
			{
				return IsBitClear(3);
			}
			set
			{
				SetOrClearBit( 3, !value);
			}
		}


		/// <summary>
		/// Gets and sets a value indicating whther the mass spectrometer zone should
		/// be cooled.
		/// </summary>
		public bool CoolMassSpec
		{
			get
			{
				return IsBitClear(4);
			}
			set
			{
				SetOrClearBit( 4, !value);
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the aux control line 1 zone should
		/// be cooled.
		/// </summary>
		public bool CoolAuxControlLine1
		{
			get
			{
				return IsBitClear(5);
			}
			set
			{
				SetOrClearBit( 5, !value);
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the aux control line 2 zone should
		/// be cooled.
		/// </summary>
		public bool CoolAuxControlLine2
		{
			get
			{
				return IsBitClear(6);
			}
			set
			{
				SetOrClearBit( 6, !value);
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the detector aux right zone should
		/// be cooled.
		/// </summary>
		public bool CoolDetectorAuxRight
		{
			get
			{
				// In the normal 8-bit form, bit 7 is the Start bit. Zones on bits 7 to 10
				// therefore exist only in the extended form, and their setters do nothing
				// otherwise.
				return IsExtended && IsBitClear(7);
			}
			set
			{
				if( IsExtended) {
					SetOrClearBit( 7, !value);
				}
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the detector aux left zone should
		/// be cooled.
		/// </summary>
		public bool CoolDetectorAuxLeft
		{
			get
			{
				return IsExtended && IsBitClear(8);
			}
			set
			{
				if( IsExtended) {
					SetOrClearBit( 8, !value);
				}
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the valve oven Line 1 zone should
		/// be cooled.
		/// </summary>
		public bool CoolValveOvenLine1
		{
			get
			{
				return IsExtended && IsBitClear(9);
			}
			set
			{
				if( IsExtended) {
					SetOrClearBit( 9, !value);
				}
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whther the valve oven Line 2 zone should
		/// be cooled.
		/// </summary>
		public bool CoolValveOvenLine2
		{
			get
			{
				return IsExtended && IsBitClear(10);
			}
			set
			{
				if( IsExtended) {
					SetOrClearBit( 10, !value);
				}
			}
		}

		/// <summary>
		/// Gets and sets a value indicating whether maintenance run mode
		/// should start.
		/// </summary>
		public bool Start
		{
			get
			{
                // Start is bit 15 in the 16-bit extended form and bit 7 in the 8-bit form. For
                // example, extended with InletBack and Start gives 0xFFFF less 0x0002 and 0x8000,
                // which is 0x7FFD.
                return IsBitClear(IsExtended ? 15 : 7);
			}
			set
			{
                SetOrClearBit(IsExtended ? 15 : 7, !value);
			}
		}


		/// <summary>
		/// Gets a value indicating whether this parameter is an 'extended' parameter.
		/// </summary>
		private bool IsExtended
		{
			get
			{
				// The extended form is told apart only by ParamID, so the width and bit layout
				// follow from the constructor argument.
				return ParamID == ParamID.Main_SetMaintenanceZonesExt;
			}
		}
		#endregion

		#region Parameter Overrides
		/// <summary>
		/// Clears the value of this parameter.
		/// </summary>
		public override void ClearValue()
		{
			// All ones means no zone is cooled and no start, because every bit is active-low. The
			// width is 16 bits (0xFFFF) when extended and 8 bits (0xFF) otherwise.
			Value = IsExtended ? 0xFFFF : 0xFF;
		}
		#endregion
	}


}
