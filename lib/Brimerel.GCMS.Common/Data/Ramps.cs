// The GC-MS common library's ramps (Brimerel.GCMS.Data.PhysicalQuantity): one segment of a
// temperature, pressure or flow program.

using System;

namespace Brimerel.GCMS.Data.PhysicalQuantity
{
	/// <summary>A ramp segment: go at Rate to FinalValue, then hold it for HoldTime.</summary>
	[Serializable]
	public abstract class Ramp<TRate, TValue>
	{
		protected Ramp(TRate rate, TValue finalValue, TimeSpan holdTime)
		{
			Rate = rate;
			FinalValue = finalValue;
			HoldTime = holdTime;
		}

		/// <summary>Gets or sets the rate; zero for the initial segment.</summary>
		public TRate Rate { get; set; }

		/// <summary>Gets or sets the value the segment ends at.</summary>
		public TValue FinalValue { get; set; }

		/// <summary>Gets or sets how long the final value is held.</summary>
		public TimeSpan HoldTime { get; set; }
	}

	/// <summary>A segment of an oven or inlet temperature program.</summary>
	[Serializable]
	public class TemperatureRamp : Ramp<TemperatureRate, Temperature>
	{
		public TemperatureRamp(TemperatureRate rate, Temperature finalValue, TimeSpan holdTime) : base(rate, finalValue, holdTime) { }
	}

	/// <summary>A segment of a carrier pressure program.</summary>
	[Serializable]
	public class PressureRamp : Ramp<PressureRate, Pressure>
	{
		public PressureRamp(PressureRate rate, Pressure finalValue, TimeSpan holdTime) : base(rate, finalValue, holdTime) { }
	}

	/// <summary>A segment of a carrier flow program.</summary>
	[Serializable]
	public class VolumeFlowRamp : Ramp<VolumeFlowRate, VolumeFlow>
	{
		public VolumeFlowRamp(VolumeFlowRate rate, VolumeFlow finalValue, TimeSpan holdTime) : base(rate, finalValue, holdTime) { }
	}
}
