using System.Collections.Generic;
using GcUtils.Modules;
using Brimerel.TRACE1110.Utils;

namespace Brimerel.TRACE1110
{
	/// <summary>
	/// This is the interface for a TRACE1110 module.
	/// </summary>
	interface ITRACE1110Module : IGcModule
	{
		/// <summary>
		/// Retrieves method parameters that are executed together prior to sample execution. 
		/// </summary>
        bool GetMethodParameters(List<InstrumentInstruction> methodParameters, TRACERunContext rc);
	}
}
