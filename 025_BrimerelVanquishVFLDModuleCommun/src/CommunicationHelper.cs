using System;
using System.Globalization;

namespace Brimerel.Vanquish.VFLD.ModuleCommunication
{
	public static class CommunicationHelper
	{
		/// <summary>
		/// Fills the placeholders of a resource text. A text that does not fit its arguments is
		/// returned with the arguments appended, so an audit message is never lost.
		/// </summary>
		public static string FormatString(string format, params object[] args)
		{
			try
			{
				return String.Format(CultureInfo.CurrentCulture, format ?? "", args);
			}
			catch (FormatException)
			{
				return format + " " + String.Join(" ", args);
			}
		}
	}
}
