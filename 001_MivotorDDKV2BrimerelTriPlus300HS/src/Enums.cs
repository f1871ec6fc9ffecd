namespace Mivotor.DDK.V2.Brimerel.TriPlus300HS.Editor
{
	/// <summary>
	/// Who controls the carrier gas: the driver's CarrierGasControl values (any other value: GC and headspace).
	/// </summary>
	public enum TriPlus300HSGasControl
	{
		eControlNO = 0,
		eControlHS = 1,
	}

	/// <summary>
	/// The carrier's FlowMode values the ramp descriptions write.
	/// </summary>
	public enum FlowModeType
	{
		eConstantFlow = 1,
	}
}
