using System;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The embedded firmware's version string, as an array of numbers.
    /// </summary>
    public class Main_FirmwareVersionBinary : ByteArrayParam
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		public Main_FirmwareVersionBinary() :
			base( GroupID.Main, ParamID.Main_FirmwareVersionBinary, 3)
		{
		}

		/// <summary>
		/// An automatic casting operator.
		/// </summary>
		public static implicit operator Version(Main_FirmwareVersionBinary value)
		{
			// This dereferences value, so converting a null parameter throws
			// NullReferenceException.
			return value.Value;
		}


		/// <summary>
		/// Gets the value of this parameter as an instance of <see cref="Version"/>.
		/// </summary>
		public Version Value
		{
			get
			{
				// A parameter with no value is equivalent to v1.0.0
				// unless it is updated from the box.
				if(! HasValue) {
					return new Version( 1, 0, 0);
				}
				// The three bytes become major, minor and build, so each part is limited to 0 to
				// 255, and Revision stays undefined.
				return new Version( base.Value[ 0], base.Value[ 1], base.Value[ 2]);
			}
		}
	}
}
