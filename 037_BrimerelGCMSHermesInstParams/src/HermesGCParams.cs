using System;
using System.Diagnostics;
using System.IO;
using Brimerel.GCMS.Comm;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;
using Brimerel.GCMS.Hermes.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// This file contains all the parameters used by the Hermes GC for configuration and
	/// setpoints, status, and run log information.
	/// </summary>

	#region BooleanParam class

	/// <summary>
	/// This abstract class defines the functionality of a boolean parameter.
	/// </summary>
	public abstract class BooleanParam : Param<bool>
	{
		// Length is fixed at a single byte.

		#region Constructors

		/// <summary>
		/// Initialize the BooleanParam with the group ID and parameter ID.
		/// </summary>
		/// <param name="groupID">The group the parameter belongs to.</param>
		/// <param name="paramID">The ID of the parameter.</param>
		/// <remarks>This constructor is meant to be used for non-location specific
		/// parameters.</remarks>
		protected BooleanParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, sizeof(byte))
		{ }


		/// <summary>
		/// Initialize the BooleanParam with the group ID and parameter ID.
		/// </summary>
		/// <param name="location">This parameter's location, i.e. front/back/aux.</param>
		/// <param name="frontGroupID">
		/// The front group ID for this parameter
		/// </param>
		/// <param name="paramID">
		/// The ID of this parameter.
		/// </param>
		/// <remarks>
		/// This constructor is used to set up the group ID for both the front and back
		/// locations, based on the base group ID passed in.
		/// </remarks>
		protected BooleanParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, sizeof(byte))
		{ }
		#endregion

		#region ReadValue

		/// <summary>
		/// Read the value of the parameter from the stream.
		/// </summary>
		/// <param name="stream">The stream to read the value from.</param>
		/// <returns>true if successful, false otherwise.</returns>
		public override bool ReadValue(Stream stream)
		{
			// Read a byte from the stream and use the result to set the internal value.
			int result = stream.ReadByte();

			// ReadByte gives -1 at end of stream. The value is then left untouched and the read
			// fails.
			if (result < 0)
				return false;

			// Any nonzero byte reads as true, but a write always emits 1 or 0. A byte of 0x05
			// therefore comes back as 0x01 after a round trip.
			InnerValue = result != 0;
			return true;
		}
		#endregion

		#region WriteValue

		/// <summary>
		/// Write the value of the parameter to the stream.
		/// </summary>
		/// <param name="stream">The stream to write the value to.</param>
		public override void WriteValue(Stream stream)
		{
			// Write the byte to the stream.
			stream.WriteByte((byte)(InnerValue ? 1 : 0));
		}
		#endregion
	} // class BooleanParam
	#endregion

	#region ByteArrayParam class

	/// <summary>
	/// This abstract class defines the functionality of a byte array parameter.
	/// Although there is no distinct parameter type that is a byte array (no param type
	/// code in the comm protocol that is a byte array), this class was created as a 
	/// wrapper class to consolidate the code that reads, writes, and performs other
	/// various operations related to handling an array of bytes.
	/// </summary>
	public abstract class ByteArrayParam : Param<byte[]>
	{
		#region Constructors

		/// <summary>
		/// Initialize the ByteArrayParam with the group ID and parameter ID.
		/// </summary>
		/// <param name="groupID">The group the parameter belongs to.</param>
		/// <param name="paramID">The ID of the parameter.</param>
		/// <param name="count">
		/// The maximum number of bytes for this class is 255, so this is specified as a 
		/// byte instead of an int. A null value indicates that the parameter isn't a
		/// fixed size.
		/// </param>
		/// <remarks>
		/// This constructor is meant to be used for non-location specific parameters.
		/// </remarks>
		public ByteArrayParam(GroupID groupID, ParamID paramID, byte? count = null)
			: base(groupID, paramID, count)
		{
			// Since ByteArrayParams can be variable length, need to create the array
			// in the constructor if they're fixed length.
			Initialize();
		}


		/// <summary>
		/// Initialize the ByteArrayParam with the front location, group ID, and
		/// parameter ID.
		/// </summary>
		/// <param name="location">This parameter's location, i.e. front/back/aux.</param>
		/// <param name="frontGroupID">
		/// The front group ID for this parameter
		/// </param>
		/// <param name="paramID">
		/// The ID of this parameter.
		/// </param>
		/// <param name="count">
		/// The maximum number of bytes for this class is 255, so this is specified as a 
		/// byte instead of an int. A null value indicates that the parameter isn't a
		/// fixed size.
		/// </param>
		/// <remarks>
		/// This constructor is used to set up the group ID for both the front and back
		/// locations, based on the base group ID passed in.
		/// </remarks>
		protected ByteArrayParam(Location location, GroupID frontGroupID, ParamID paramID,
			byte? count)
			: base(location, frontGroupID, paramID, count)
		{
			// Since ByteArrayParams can be variable length, need to create the array
			// in the constructor if they're fixed length.
			Initialize();
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Clear any value previously set.
		/// </summary>
		public override void ClearValue()
		{
			// Clearing reallocates rather than zeroing in place. A fixed-length parameter gets a
			// fresh zeroed array, and a variable-length one goes back to null.
			Initialize();
		}


		/// <summary>
		/// Read a fixed length value of the parameter from the stream.
		/// </summary>
		/// <param name="stream">The stream to read the value from.</param>
		/// <returns>true if successful, false otherwise.</returns>
		public override bool ReadValue(Stream stream)
		{
			// Read the amount of bytes from the stream specified by the fixed length,
			// and place them directly into the internal value.
			if (stream.Read(InnerValue, 0, Length) != Length)
				return false;
			
			// HasValue becomes true only after exactly Length bytes were read. Any other count
			// fails and leaves HasValue as it was.
			HasValue = true;
			return true;
		}


		/// <summary>
		/// Read the value of the parameter from the stream.
		/// </summary>
		/// <param name="stream">The stream containing the parameter.</param>
		/// <param name="length">The length to read from the stream.</param>
		/// <returns>true if the class read the value; false if the read fails.</returns>
		public override bool ReadValue(Stream stream, int length)
		{
			//ReadValue which requires the Length to be already set.
			bool returnvalue;
			// Fixed-length parameters keep their preallocated array and go through the base
			// handling with the length taken from the stream.
			if (IsFixedLength)
				returnvalue=base.ReadValue(stream, length);
			else
			{
				// Now that we know the length, build the array.
				Length = (byte)length;
				// Order matters: Length and the new array must be in place before the fixed-length
				// ReadValue runs, because it reads exactly Length bytes into InnerValue. For
				// example, a length of 12 gives a 12-byte array and a 12-byte read.
				InnerValue = new byte[length];
				returnvalue= ReadValue(stream);
			}
			return returnvalue;
			}


		/// <summary>
		/// Write a fixed length value of the parameter to the stream.
		/// </summary>
		/// <param name="stream">The stream to write the value to.</param>
		public override void WriteValue(Stream stream)
		{
			// Write the value.
			stream.Write(InnerValue, 0, Length);
		}


		/// <summary>
		/// Write the length and value of the parameter to the stream.
		/// </summary>
		/// <param name="stream">The stream to write the value to.</param>
		public override void WriteLengthAndValue(Stream stream)
		{
			// A variable-length parameter has a null value after ClearValue until it is read or
			// assigned, so writing it at that point throws.
			if (InnerValue == null)
				throw new Exception("No value to write.");
			if (IsFixedLength)
				base.WriteLengthAndValue(stream);
			else
			{
				 // Length is refreshed from the array so WriteValue writes all of it. The length
				 // goes out as a single byte, so a variable array must hold at most 255 bytes.
				 Length = (byte)InnerValue.Length;
                // Write the length.
                stream.WriteByte(Length);
                // Write the value.
                WriteValue(stream);
			}           
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Is the bit set in the specified bit location?
		/// </summary>
		/// <param name="byteNum">The 0-based index of the byte to check.</param>
		/// <param name="bitNum">The 0-based index of the bit to check.</param>
		/// <returns>
		/// true if the bit at the specified index is set; false otherwise.
		/// </returns>
		protected bool IsBitSet(int byteNum, int bitNum)
		{
			// Returns false when there is no value, when byteNum is beyond the array, or when the
			// bit is clear. Bit 0 is the least significant, so Value[1] = 0x04 makes IsBitSet(1,
			// 2) true.
			return (HasValue && (byteNum < Value.Length) && ((Value[byteNum] & (1 << bitNum)) != 0));
		}


		/// <summary>
		/// Is the bit cleared in the specified bit location?
		/// </summary>
		/// <param name="byteNum">The 0-based index of the byte to check.</param>
		/// <param name="bitNum">The 0-based index of the bit to check.</param>
		/// <returns>
		/// true if the bit at the specified index is cleared; false otherwise.
		/// </returns>
		protected bool IsBitClear(int byteNum, int bitNum)
		{
			// This is not the negation of IsBitSet: both return false when there is no value or
			// the byte index is out of range.
			return (HasValue && (byteNum < Value.Length) && ((Value[byteNum] & (1 << bitNum)) == 0));
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Initialize the parameter and create the value array if needed.
		/// </summary>
		private void Initialize()
		{
			// A fixed-length parameter starts with a zeroed array of Length bytes. A
			// variable-length one has no array until its length arrives from the stream.
			InnerValue = IsFixedLength ? new byte[Length] : null;
			HasValue = false;
		}
		#endregion
	} // class ByteArrayParam
	#endregion
	#region EnumerationParam class

	/// <summary>
	/// This abstract class defines the basic functionality of an enumeration parameter.
	/// </summary>
	/// <typeparam name="T">The underlying type of the enum.</typeparam>
	public abstract class EnumerationParam<T> : Param<T> 
	{
		// Length is fixed at a single byte.

		#region Constructors

		/// <summary>
		/// Initialize the EnumerationParam with the group ID and parameter ID.
		/// </summary>
		/// <param name="groupID">The group the parameter belongs to.</param>
		/// <param name="paramID">The ID of the parameter.</param>
		/// <remarks>This constructor is meant to be used for non-location specific
		/// parameters.</remarks>
		protected EnumerationParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID, sizeof(byte))
		{ }


		/// <summary>
		/// Initialize the EnumerationParam with the group ID and parameter ID.
		/// </summary>
		/// <param name="location">This parameter's location, i.e. front/back/aux.</param>
		/// <param name="frontGroupID">
		/// The front group ID for this parameter
		/// </param>
		/// <param name="paramID">
		/// The ID of this parameter.
		/// </param>
		/// <remarks>
		/// This constructor is used to set up the group ID for both the front and back
		/// locations, based on the base group ID passed in.
		/// </remarks>
		protected EnumerationParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, sizeof(byte))
		{ }
		#endregion

		#region ReadValue

		/// <summary>
		/// Read the value of the parameter from the stream.
		/// </summary>
		/// <param name="stream">The stream to read the value from.</param>
		/// <returns>true if successful, false otherwise.</returns>
		public override bool ReadValue(Stream stream)
		{
			// Read a byte from the stream.
			int result = stream.ReadByte();

			// ReadByte gives -1 at end of stream. The value is then left untouched and the read
			// fails.
			if (result < 0)
				return false;

			// The byte is handed to ToEnum, which subclasses override when the wire numbering
			// differs from the enum's own values.
			InnerValue = ToEnum((byte)result);
			return true;
		}
		#endregion

		#region WriteValue

		/// <summary>
		/// Write the value of the parameter to the stream.
		/// </summary>
		/// <param name="stream">The stream to write the value to.</param>
		public override void WriteValue(Stream stream)
		{
			// Write the byte to the stream.
			stream.WriteByte(ToByte(InnerValue));
		}
		#endregion

		#region Enum conversion methods

		/// <summary>
		/// Convert the value to an enum.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value.</returns>
		protected virtual T ToEnum(byte value)
		{
			Type enumType = typeof(T);
			// Enum.ToObject accepts numbers with no named member. Such values are kept as they are
			// and only traced.
			var result = (T)Enum.ToObject(enumType, value);
			Trace.WriteLineIf(!Enum.IsDefined(enumType, result),
				string.Format("EnumerationParam<{0}>: Converting unknown value {1}.", enumType.Name, value));
			return result;
		}


		/// <summary>
		/// Convert the enum to a byte array.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>A byte array that is a conversion of the value.</returns>
		protected virtual byte ToByte(T value)
		{
			// Convert.ToByte uses the enum's numeric value and throws OverflowException outside 0
			// to 255.
			return Convert.ToByte(value);
		}
		#endregion
	} // class EnumerationParam
	#endregion

	#region CarrierGasModeStatusParam class

	/// <summary>
	/// This polymorphic class defines the functionality of a carrier gas mode status
	/// parameter.  The actual type defined in the enum is irrelevant to GCMS.
	/// </summary>
	public abstract class CarrierModeStatusParam
		: EnumerationParam<CarrierModeStatus>
	{
		#region Constructors

		/// <summary>
		/// Initialize the CarrierModeStatusParam with the group ID and parameter ID.
		/// </summary>
		/// <param name="groupID">The group the parameter belongs to.</param>
		/// <param name="paramID">The ID of the parameter.</param>
		/// <remarks>This constructor is meant to be used for non-location specific
		/// parameters.</remarks>
		public CarrierModeStatusParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID)
		{ }


		/// <summary>
		/// Initialize the CarrierModeStatusParam with the front location, group ID, and
		/// parameter ID values.
		/// </summary>
		/// <param name="location">This parameter's location, i.e. front/back/aux.</param>
		/// <param name="frontGroupID">
		/// The front group ID for this parameter.
		/// </param>
		/// <param name="paramID">The ID of this parameter.</param>
		/// <remarks>
		/// This constructor is used to set up the group ID for both the front and back
		/// locations, based on the base group ID passed in.
		/// </remarks>
		public CarrierModeStatusParam(Location location, GroupID frontGroupID,
			ParamID paramID)
			: base(location, frontGroupID, paramID)
		{ }
		#endregion

		#region InnerValue

		/// <summary>
		/// Gets or sets the internal value.
		/// </summary>
		/// <returns>
		/// The internal value.
		/// </returns>
		/// <remarks>
		/// If the value is accessed when the flag indicating no value has been set is
		/// true, the default value is returned.
		/// </remarks>
		protected override CarrierModeStatus InnerValue
		{
			get
			{
				// An unread parameter reports the enum's zero value instead of whatever was stored
				// last.
				if (!HasValue)
					return default(CarrierModeStatus);
				return base.InnerValue;
			}
			set { base.InnerValue = value; }
		}
		#endregion

		#region Enum conversion methods

		/// <summary>
		/// Convert the value to an enum.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value.</returns>
		protected override CarrierModeStatus ToEnum(byte value)
		{
			// Can't use the default functionality, because constant == 0, program == 1.
			return value == 0 ? CarrierModeStatus.Constant : CarrierModeStatus.Program;
		}


		/// <summary>
		/// Convert the enum to a byte array.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>A byte array that is a conversion of the value.</returns>
		protected override byte ToByte(CarrierModeStatus value)
		{
			// Constant writes 0 and every other value writes 1. On read, 0 is Constant and any
			// nonzero byte is Program, so a byte of 7 comes back as 1.
			return (byte)(value == CarrierModeStatus.Constant ? 0 : 1);
		}
		#endregion
	} // class CarrierModeStatusParam
	#endregion

	#region CarrierGasTypeParam class

	/// <summary>
	/// This polymorphic class defines the functionality of a carrier gas type parameter.
	/// The actual type defined in the enum is irrelevant to GCMS.
	/// </summary>
	public abstract class CarrierGasTypeParam : EnumerationParam<CarrierGasType>
	{
		/// <summary>
		/// The enum of the different carrier gas types.
		/// </summary>
		private enum GasType
		{
			/// <summary>
			/// No gas recorded, such as a helium FRU being used.
			/// </summary>
			None,
			/// <summary>
			/// Helium.
			/// </summary>
			Helium,
			/// <summary>
			/// Nitrogen.
			/// </summary>
			Nitrogen,
			/// <summary>
			/// Hydrogen (hazardous).
			/// </summary>
			Hydrogen,
			/// <summary>
			/// Argon/Methane.
			/// </summary>
			ArgonMethane,
			/// <summary>
			/// Non-hazardous argon.
			/// </summary>
			Argon
		}

		#region Constructors

		/// <summary>
		/// Initialize the CarrierGasTypeParam with the group ID and parameter ID.
		/// </summary>
		/// <param name="groupID">The group the parameter belongs to.</param>
		/// <param name="paramID">The ID of the parameter.</param>
		/// <remarks>This constructor is meant to be used for non-location specific
		/// parameters.</remarks>
		public CarrierGasTypeParam(GroupID groupID, ParamID paramID)
			: base(groupID, paramID)
		{ }


		/// <summary>
		/// Initialize the CarrierGasTypeParam with the front location, group ID, and
		/// parameter ID values.
		/// </summary>
		/// <param name="location">This parameter's location, i.e. front/back/aux.</param>
		/// <param name="frontGroupID">
		/// The front group ID for this parameter.
		/// </param>
		/// <param name="paramID">The ID of this parameter.</param>
		/// <remarks>
		/// This constructor is used to set up the group ID for both the front and back
		/// locations, based on the base group ID passed in.
		/// </remarks>
		public CarrierGasTypeParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID)
		{ }
		#endregion

		#region Enum conversion methods

		/// <summary>
		/// Convert the value to an enum.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value.</returns>
		protected override CarrierGasType ToEnum(byte value)
		{
			// Can't use the default functionality, because none is -1, but can only be uint.
			CarrierGasType result;

			// The wire numbers are the positions in GasType: None 0, Helium 1, Nitrogen 2,
			// Hydrogen 3, ArgonMethane 4, Argon 5.
			switch ((GasType)value)
			{
				case GasType.Helium:
					result = CarrierGasType.Helium;
					break;
				case GasType.Nitrogen:
					result = CarrierGasType.Nitrogen;
					break;
				case GasType.Hydrogen:
					result = CarrierGasType.Hydrogen;
					break;
				case GasType.ArgonMethane:
					result = CarrierGasType.ArgonMethane;
					break;
				case GasType.Argon:
					result = CarrierGasType.Argon;
					break;
				// None (0) and any byte above 5 land here and read as Helium after a trace. A read
				// therefore never yields a "no gas" value.
				default:
					Trace.WriteLine(string.Format("CarrierGasTypeParam: Invalid value {0}.", value));
					result = CarrierGasType.Helium;
					break;
			}

			return result;
		}


		/// <summary>
		/// Convert the enum to a byte array.
		/// </summary>
		/// <param name="gasType">The value to convert.</param>
		/// <returns>A byte array that is a conversion of the value.</returns>
		protected override byte ToByte(CarrierGasType gasType)
		{
			// Can't use the default functionality, because none is -1, but can only be uint.
			GasType result;

			switch (gasType)
			{
				case CarrierGasType.Helium:
					result = GasType.Helium;
					break;
				case CarrierGasType.Nitrogen:
					result = GasType.Nitrogen;
					break;
				case CarrierGasType.Hydrogen:
					result = GasType.Hydrogen;
					break;
				case CarrierGasType.ArgonMethane:
					result = GasType.ArgonMethane;
					break;
				case CarrierGasType.Argon:
					result = GasType.Argon;
					break;
				// Any CarrierGasType outside the five listed is written as Helium (1), so 0 is
				// never sent.
				default:
					Trace.WriteLine(string.Format("CarrierGasTypeParam: Invalid gas type {0}.", gasType));
					result = GasType.Helium;
					break;
			}

			// The result is always between 1 and 5.
			return (byte)result;
		}
		#endregion
	}
	#endregion
}
