using System;
using System.IO;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for fixed point double parameters.
	/// </summary>
	public abstract class FixedParam : Param<double>
	{
		#region Data

		/// <summary>
		/// The number of decimal places in the inst stored represetation.
		/// </summary>
		private readonly int m_dp;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new double parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		/// <param name="length">
		/// The length of the parameter data.
		/// </param>
		/// <param name="dp">
		/// The number of decimal places in the inst stored represetation.
		/// </param>
		protected FixedParam(GroupID groupID, ParamID paramID, byte length, int dp)
			: base(groupID, paramID, length)
		{
			m_dp = dp;
		}

		/// <summary>
		/// Initializes a new double parameter.
		/// </summary>
		/// <param name="location">
		/// The location of the associated herms unit.
		/// </param>
		/// <param name="frontGroupID">
		/// The group ID of the associated device.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		/// <param name="length">
		/// The length of the parameter data.
		/// </param>
		/// <param name="dp">
		/// The number of decimal places in the inst stored represetation.
		/// </param>
		protected FixedParam(Location location, GroupID frontGroupID, ParamID paramID, byte length, int dp)
			: base(location, frontGroupID, paramID, length)
		{
			m_dp = dp;
		}

		#endregion

		#region Param<double> Members

		/// <summary>
		/// Reads the value from the input stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		/// <returns>
		/// true upon success.
		/// </returns>
		public override bool ReadValue(Stream stream)
		{
			// The buffer is always 4 bytes so it can be read as an Int32. A shorter record fills
			// only the tail, and the leading bytes stay zero. Example with Length 3: bytes 00 91
			// C3 land at offsets 1 to 3 and give 37315, which at 2 decimal places is 373.15.
			var bytes = new byte[4];

			// A short read counts as failure and leaves InnerValue and HasValue unchanged.
			if (stream.Read(bytes, 4 - Length, Length) != Length)
			{
				return false;
			}

			InnerValue = BigEndianBitConverter.ToInt32(bytes, 0) / Math.Pow(10.0, m_dp);

			return true;
		}

		/// <summary>
		/// Writes the value to the output stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		public override void WriteValue(Stream stream)
		{
			// The value is scaled by 10^dp and rounded to the nearest integer, so a product such
			// as 37314.9999 still sends 37315. Values outside the Int32 range make Convert throw.
			var bytes = BigEndianBitConverter.GetBytes(Convert.ToInt32(InnerValue * Math.Pow(10.0, m_dp)));

			// Only the low Length bytes are written, and higher bytes of the Int32 are dropped.
			stream.Write(bytes, 4 - Length, Length);
		}

		#endregion
	}
}
