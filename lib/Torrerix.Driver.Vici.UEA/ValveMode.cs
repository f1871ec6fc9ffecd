namespace Torrerix.Driver.Vici.UEA
{
	/// <summary>
	/// The operating modes of the valve actuator. The configuration dialog uses the values as
	/// indexes of its valve mode list, so they stay 0 to 2.
	/// </summary>
	public enum ValveMode
	{
		/// <summary>A multiposition valve, moved to one of MaxPosition positions.</summary>
		Multiposition = 0,

		/// <summary>A two-position valve without stops, with NumberOfPort ports.</summary>
		TwoPositionsWithoutStops = 1,

		/// <summary>A two-position valve with stops.</summary>
		TwoPositionsWithStops = 2,
	}
}
