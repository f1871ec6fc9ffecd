using System.IO;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for float parameters.
	/// </summary>
	public abstract class FloatParam : Param<float>
	{
		#region Construction

		/// <summary>
		/// Initializes a new float parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		protected FloatParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, 4)
		{
		}

		/// <summary>
		/// Initializes a new float parameter.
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
		protected FloatParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, 4)
		{
		}

		#endregion

		#region Param<float> Members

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
			// Float records are always 4 bytes, matching the length passed to the base
			// constructor.
			var bytes = new byte[4];

			// A short read counts as failure and leaves the previous value and HasValue untouched.
			if (stream.Read(bytes, 0, 4) != 4)
			{
				return false;
			}

			// The four bytes are taken as a big-endian single as they stand, with no decimal
			// scaling as in FixedParam.
			InnerValue = BigEndianBitConverter.ToSingle(bytes, 0);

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
			// The float goes out unrounded, all 4 bytes, in the same order ReadValue expects.
			var bytes = BigEndianBitConverter.GetBytes(InnerValue);

			stream.Write(bytes, 0, 4);
		}

		#endregion
	}
}
