using System;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	/// <summary>
	/// Error reply or message of a module ("Err", "Error", "Warning", "Message" or a failed
	/// transaction): Action, Source, Level, ErrorCode, Message, DisplayText, Parameters.
	/// </summary>
	[Serializable]
	[Status("Error")]
	public class ModuleError : ModuleStatus
	{
	}

	/// <summary>
	/// One entry of the module's error log ("ErrorLog" reply).
	/// </summary>
	[Serializable]
	[Status("ErrorLog")]
	public class ModuleErrorLogEntry : ModuleStatus
	{
	}

	/// <summary>
	/// One entry of the module's short error log ("ELog" reply).
	/// </summary>
	[Serializable]
	[Status("ELog")]
	public class ModuleELogEntry : ModuleStatus
	{
	}
}
