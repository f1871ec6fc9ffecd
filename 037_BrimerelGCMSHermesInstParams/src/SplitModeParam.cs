using Brimerel.GCMS.GC;
using System.Diagnostics;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
	/// <summary>
	/// Abstract base class for split mode parameters.
	/// </summary>
	public abstract class SplitModeParam : IntegerParam
	{
		#region Construction

		/// <summary>
		/// Initializes a new split mode parameter.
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
		public SplitModeParam(Location location, GroupID frontGroupID, ParamID paramID)
			: base(location, frontGroupID, paramID, 1)
		{
		}
		#endregion

		#region Value

		/// <summary>
		/// Gets or sets the value of the parameter as an SSLMode.
		/// </summary>
		public SSLMode SSLMode
		{
			// One byte carries both families: 1, 2 and 4 for S/SL, and 5 to 12 for PTV. Neither
			// property checks which inlet type the group belongs to.
			get
			{
				switch (Value)
				{
					case 1:
						return SSLMode.Splitless;

					case 2:
						return SSLMode.Split;

					case 4:
						return SSLMode.SplitVent;

					// A PTV code read here, or any other unknown value, traces and gives
					// Splitless.
					default:
						Trace.WriteLine(string.Format("SplitModeParam: Invalid S/SL value {0}.", Value));
						return SSLMode.Splitless;
				}
			}
			set
			{
				switch (value)
				{
					case SSLMode.Splitless:
						Value = 1;
						break;

					case SSLMode.Split:
						Value = 2;
						break;

					case SSLMode.SplitVent:
						Value = 4;
						break;

					// Unmapped modes are sent as 1, the Splitless code.
					default:
						Trace.WriteLine(string.Format("SplitModeParam: Invalid S/SL split mode {0}.", value));
						Value = 1;
						break;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of the parameter as an PTVMode.
		/// </summary>
		public PTVMode PTVMode
		{
			get
			{
				// An S/SL code read through this property falls to the default and reports Off.
				switch (Value)
				{
					case 5:
						return PTVMode.Off;

					case 6:
						return PTVMode.SplitLess;

					case 7:
						return PTVMode.SolventVent;

					case 8:
						return PTVMode.SolventVentWithColumnFlow;

					case 9:
						return PTVMode.Split;

					case 10:
						return PTVMode.PressurePulsedSplitLess;

					case 11:
						return PTVMode.PressurePulsedSolventVent;

					case 12:
						return PTVMode.PressurePulsedSplit;

					default:
						Trace.WriteLine(string.Format("SplitModeParam: Invalid PTV value {0}.", Value));
						return PTVMode.Off;
				}
			}
			set
			{
				switch (value)
				{
					case PTVMode.Off:
						Value = 5;
						break;

					case PTVMode.SplitLess:
						Value = 6;
						break;

					case PTVMode.SolventVent:
						Value = 7;
						break;

					case PTVMode.SolventVentWithColumnFlow:
						Value = 8;
						break;

					case PTVMode.Split:
						Value = 9;
						break;

					case PTVMode.PressurePulsedSplitLess:
						Value = 10;
						break;

					case PTVMode.PressurePulsedSolventVent:
						Value = 11;
						break;

					case PTVMode.PressurePulsedSplit:
						Value = 12;
						break;

					// Unmapped PTV modes are sent as 5, the Off code.
					default:
						Trace.WriteLine(string.Format("SplitModeParam: Invalid PTV split mode {0}.", value));
						Value = 5;
						break;
				}
			}
		}
		#endregion
	}
}
