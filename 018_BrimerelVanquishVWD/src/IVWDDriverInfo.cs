/*
 * Extends IDriverInfo so driver parts can reach the main device and its VWDConfigurationParser.
 */
using Brimerel.Vanquish.VWD.Config;
using Brimerel.Vanquish.Utils;


namespace Brimerel.Vanquish.VWD
{
	internal interface IVWDDriverInfo : IDriverInfo
	{
		MainDevice MainDevice
		{
			get;
		}
		VWDConfigurationParser Cfg
		{
			get;
		}
	}
}
