using System;
using System.Diagnostics;
using System.IO;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class that represents an instrument parameter.
	/// </summary>
	public abstract class Param
	{
		#region Construction

		/// <summary>
		/// Initializes a new empty parameter.
		/// </summary>
		protected Param()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the group ID of the parameter.
		/// </summary>
		public GroupID GroupID { get; protected set; }

		/// <summary>
		/// Gets the parameter ID of the parameter.
		/// </summary>
		public ParamID ParamID { get; protected set; }

		/// <summary>
		/// Gets the location of the parameter.
		/// </summary>
		public Location Location { get; protected set; }

		/// <summary>
		/// Gets a value indicating whether the parameter has a value.
		/// </summary>
		public bool HasValue { get; protected set; }

		/// <summary>
		/// Gets or sets a value indicating whether the datalength of the parameter is fixed
		/// </summary>
		protected bool IsFixedLength { get; set; }

		/// <summary>
		/// Gets or sets the length of the associated data bytes in bytes.
		/// </summary>
		protected byte Length { get; set; }

		#endregion

		#region Abstract Methods

		/// <summary>
		/// Clears the value of the parameter.
		/// </summary>
		public abstract void ClearValue();

		/// <summary>
		/// Reads the value from the input stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		/// <returns>
		/// true upon success.
		/// </returns>
		public abstract bool ReadValue(Stream stream);

		/// <summary>
		/// Writes the value to the output stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		public abstract void WriteValue(Stream stream);

		#endregion

		#region Methods

		/// <summary>
		/// Reads the value from the input stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		/// <param name="length">
		/// The length of the associated data bytes.
		/// </param>
		/// <returns>
		/// true upon success.
		/// </returns>
		public virtual bool ReadValue(Stream stream, int length)
		{
			// Only fixed-length parameters can use this default, and a variable-length subclass
			// that does not override it throws here.
			if (IsFixedLength == false)
			{
				throw new Exception("Variable length parameters must override ReadValue(stream, length)");
			}
			
			// A length byte that differs from the expected size returns false before any value
			// byte is read, so those bytes stay in the stream.
			if (length != Length)
			{
				return false;
			}

			return ReadValue(stream);
		}

		/// <summary>
		/// Writes the parameter id to the output stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		public void WriteRequest(Stream stream)
		{
			// A request carries only the group and parameter ids, with no length or value.
			stream.WriteByte((byte)GroupID);
			stream.WriteByte((byte)ParamID);
		}

		/// <summary>
		/// Writes the whole parameter to the output stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		public void WriteData(Stream stream)
		{
			// Record layout is group id, parameter id, length byte, then Length value bytes.
			// Example: a 373.15 K temperature in group G, parameter P is G P 03 00 91 C3.
			stream.WriteByte((byte)GroupID);
			stream.WriteByte((byte)ParamID);

			WriteLengthAndValue(stream);
		}

		/// <summary>
		/// Writes the length and value bytes of the parameter to the output stream.
		/// </summary>
		/// <param name="stream">
		/// The stream that provides access to the associated data bytes.
		/// </param>
		public virtual void WriteLengthAndValue(Stream stream)
		{
			if (IsFixedLength == false)
			{
				throw new Exception("Variable length parameters must override WriteLengthAndValue(stream)");
			}

			// The length byte comes from Length, not from what WriteValue writes, so every
			// WriteValue must emit exactly Length bytes.
			stream.WriteByte(Length);
			WriteValue(stream);
		}

		#endregion
	}

	/// <summary>
	/// Abstract base class that represents an instrument parameter.
	/// </summary>
	/// <typeparam name="T">
	/// The type of the parameter value.
	/// </typeparam>
	public abstract class Param<T> : Param
	{
		#region Data

		/// <summary>
		/// The value.
		/// </summary>
		private T m_value;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new parameter.
		/// </summary>
		/// <param name="groupID">
		/// The group ID of the parameter.
		/// </param>
		/// <param name="paramID">
		/// The id of the parameter within its group.
		/// </param>
		/// <param name="length">
		/// The length of the parameter data, or null if variable.
		/// </param>
		protected Param(GroupID groupID, ParamID paramID, byte? length)
		{
			GroupID = groupID;
			ParamID = paramID;
			// A null length marks a variable-length parameter. Length is then 0, and the default
			// read and write paths throw.
			IsFixedLength = length != null;
			Length = (length == null) ? (byte)0 : (byte)length;
			// Parameters built without a location keep Location.None and the group id exactly as
			// given.
			Location = Location.None;
			m_value = default(T);
			HasValue = false;
		}

		/// <summary>
		/// Initializes a new parameter.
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
		protected Param(Location location, GroupID frontGroupID, ParamID paramID, byte? length)
			: this(GroupID.None, paramID, length)
		{
			// calculate the device group ID based on the specified location

			switch (frontGroupID)
			{
				case GroupID.SSL_Front:
				case GroupID.PTV_Front:
				case GroupID.InletMethod_Front:
				case GroupID.Column_Front:
					// For inlet-side groups, the aux inlet uses the next group id. Detector
					// locations are rejected here.
					switch (location)
					{
						case Location.A1JInlet:
							GroupID = frontGroupID;
							break;

						case Location.A1JAuxInlet:
							GroupID = frontGroupID + 1;
							break;

						default:
							throw new ArgumentOutOfRangeException("location", "Unknown inlet location.");
					}
					break;

				case GroupID.FID_Front:
				case GroupID.ECD_Front:
				case GroupID.NPD_Front:
				case GroupID.TCD_Front:
				case GroupID.FPD_Front:

					// Detector groups have a second bank 160 ids higher for detector locations,
					// and the aux unit adds 1 in either bank. Example: FID at A1JAuxDetector uses
					// FID_Front + 161.
					switch (location)
					{
						case Location.A1JInlet:
							GroupID = frontGroupID;
							break;

						case Location.A1JAuxInlet:
							GroupID = frontGroupID + 1;
							break;

						case Location.A1JDetector:
							GroupID = frontGroupID + 160;
							break;

						case Location.A1JAuxDetector:
							GroupID = frontGroupID + 160 + 1;
							break;

						default:
							throw new ArgumentOutOfRangeException("location", "Unknown detector location.");
					}
					break;

				case GroupID.DetMethod_Front:

					// Detector method groups use a bank offset of 16 instead of 160.
					switch (location)
					{
						case Location.A1JInlet:
							GroupID = frontGroupID;
							break;

						case Location.A1JAuxInlet:
							GroupID = frontGroupID + 1;
							break;

						case Location.A1JDetector:
							GroupID = frontGroupID + 16;
							break;

						case Location.A1JAuxDetector:
							GroupID = frontGroupID + 16 + 1;
							break;

						default:
							throw new ArgumentOutOfRangeException("location", "Unknown detector location.");
					}
					break;

				case GroupID.Config_MainFront:

					// For configuration, detector locations reuse the inlet group ids and move the
					// parameter id up by 16 instead. Only ids 48 to 63 are accepted, and they
					// become 64 to 79.
					switch (location)
					{
						case Location.A1JInlet:
							GroupID = frontGroupID;
							break;

						case Location.A1JAuxInlet:
							GroupID = frontGroupID + 1;
							break;

						case Location.A1JDetector:
							if (paramID < (ParamID)48 || paramID >= (ParamID)64)
							{
								throw new ArgumentOutOfRangeException("Unknown aux parameter.");
							}
							GroupID = frontGroupID;
							ParamID = paramID + 16;
							break;

						case Location.A1JAuxDetector:
							if (paramID < (ParamID)48 || paramID >= (ParamID)64)
							{
								throw new ArgumentOutOfRangeException("Unknown aux parameter.");
							}
							GroupID = frontGroupID + 1;
							ParamID = paramID + 16;
							break;

						default:
							throw new ArgumentOutOfRangeException("location", "Unknown device location.");
					}
					break;

				default:
					throw new ArgumentOutOfRangeException("frontGroupID", "Unknown device location.");
			}
			
			// This is reached only after a group id has been worked out, because every unknown
			// combination throws first.
			Location = location;
		}

		#endregion

		#region Conversions

		/// <summary>
		/// Converts to a parameter value.
		/// </summary>
		/// <param name="param">
		/// The parameter.
		/// </param>
		/// <returns>
		/// The value.
		/// </returns>
		public static implicit operator T(Param<T> param)
		{
			// A null param throws on the property access.
			return param.Value;
		}

		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public T Value
		{
			get
			{
				// Reading an unset value only traces a warning and still returns default(T).
				Trace.WriteLineIf(HasValue == false, string.Format("Param: Requesting param {0}:{1:X2} that has not been set.", GroupID, (byte)ParamID));
				return InnerValue;
			}
			set
			{
				InnerValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the inner value of the parameter.
		/// </summary>
		protected virtual T InnerValue
		{
			get
			{
				return m_value;
			}
			set
			{
				// Any assignment, including from ReadValue, marks the value as set. In this class
				// only ClearValue makes it unset again.
				m_value = value;
				HasValue = true;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Clears the value of the parameter.
		/// </summary>
		public override void ClearValue()
		{
			// This resets both the value and HasValue, so Value traces again until the next
			// assignment.
			m_value = default(T);
			HasValue = false;
		}
		#endregion
	}
}
