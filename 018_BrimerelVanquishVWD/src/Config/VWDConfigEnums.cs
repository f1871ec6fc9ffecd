namespace Brimerel.Vanquish.VWD.Config
{
	/// <summary>
	/// Known detector subtypes
	/// </summary>
	public enum VVWDTypeEnums
	{
		/// <summary>
		/// Returned by VVWDType when the subtype text cannot be parsed.
		/// </summary>
		Unknown = 0,
		VFD40A  = 1,
		VCD40A  = 2
	}

	/// <summary>
	/// Known channel types
	/// </summary>
	public enum VWD_ChannelTypes
	{
		/// <summary>
		/// The default when a channel has no Type in the configuration.
		/// </summary>
		UV          = 0,
		Reference   = 1,
		Measurement = 2,
		Temperature = 3
	}
}
