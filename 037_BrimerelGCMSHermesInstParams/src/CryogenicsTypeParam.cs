using System.Diagnostics;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for cryogenics type parameters.
	/// </summary>
	public abstract class CryogenicsTypeParam : EnumerationParam<CryogenicsType>
	{
		#region Construction

		/// <summary>
		/// Initializes a new cryogenics type parameter.
		/// </summary>
		/// <param name="groupID">
		/// The groupID of the associated device.
		/// </param>
		/// <param name="paramID">
		/// The inst specific parameterID.
		/// </param>
		public CryogenicsTypeParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID)
		{
		}

		/// <summary>
		/// Initializes a new cryogenics type parameter.
		/// </summary>
		/// <param name="location">
		/// The location of the associated herms unit.
		/// </param>
		/// <param name="frontGroupID">
		/// The groupID of the associated device.
		/// </param>
		/// <param name="paramID">
		/// The inst specific parameterID.
		/// </param>
		public CryogenicsTypeParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID)
		{
		}
		#endregion

		#region EnumerationParam<CryogenicsType> Members

		/// <summary>
		/// Converts an inst specific value into an enumeration value.
		/// </summary>
		/// <param name="value">
		/// The inst specific value.
		/// </param>
		/// <returns>
		/// The enumeration value.
		/// </returns>
		protected override CryogenicsType ToEnum(byte value)
		{
			// Instrument codes are 0 for CO2, 1 for LN2 and 2 for D2O. ToByte below must stay the
			// exact inverse, or values change on a read-write round trip.
			switch (value)
			{
				case 0:
					return CryogenicsType.CO2;

				case 1:
					return CryogenicsType.LN2;

				case 2:
					return CryogenicsType.D2O;

				// Unknown codes read as CO2, the same as a real 0, and only the trace shows the
				// difference. Writing the value back then sends 0.
				default:
					Trace.WriteLine(string.Format("CryogenicsTypeParam: Invalid value {0}.", value));
					return CryogenicsType.CO2;
			}
		}

		/// <summary>
		/// Converts an enumeration value into an inst specific value.
		/// </summary>
		/// <param name="cryoType">
		/// The enumeration value.
		/// </param>
		/// <returns>
		/// The inst specific value.
		/// </returns>
		protected override byte ToByte(CryogenicsType cryoType)
		{
			switch (cryoType)
			{
				case CryogenicsType.CO2:
					return 0;

				case CryogenicsType.LN2:
					return 1;

				case CryogenicsType.D2O:
					return 2;

				// An unmapped type is sent as 0, the CO2 code.
				default:
					Trace.WriteLine(string.Format("CryogenicsTypeParam: Invalid cryogenics type {0}.", cryoType));
					return 0;
			}
		}
		#endregion
	}
}
