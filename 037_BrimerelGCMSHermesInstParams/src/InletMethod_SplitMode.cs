using System;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC.Inst;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
    /// <summary>
    /// The method's state of the inlet split mode - 
    /// SplitMode.FSWOFF = 4, SplitMode.FSWON = 5, SplitMode.Pulsed = 6, SplitMode.Purged = 7.
    /// Property of InletMethod.
    /// </summary>
    public class InletMethod_SplitMode : SplitModeParam
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		public InletMethod_SplitMode(Brimerel.GCMS.GC.Location loc) :
            base (loc, GroupID.InletMethod_Front, ParamID.Main_HMISoftwareVersion)
            // 0x20 = 32 Split Mode
            // This parameter is common for Split and PTV, dependent of geome.Type.
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="mode">
		/// Split mode to initialize the parameter with.
		/// </param>
		public InletMethod_SplitMode(Location loc, SSLMode mode) :
			this( loc)
		{
			// This stores the SSL reading of the shared mode value. The PTV overload below writes
			// the same parameter through PTVMode, so use the overload that fits the inlet.
			this.SSLMode = mode;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loc">The inlet location.</param>
		/// <param name="mode">
		/// Split mode to initialize the parameter with.
		/// </param>
		public InletMethod_SplitMode(Location loc, PTVMode mode) :
			this( loc)
		{
			// This stores the PTV reading of the same mode value that the SSL overload writes.
			this.PTVMode = mode;
		}

	}

}
