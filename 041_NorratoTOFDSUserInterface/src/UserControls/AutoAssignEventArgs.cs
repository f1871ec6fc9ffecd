using System;

namespace Norrato.TOFDS.UserInterface.UserControls
{
	/// <summary>
	/// Carries a template and its target objects, both stored by reference without checks.
	/// </summary>
	public class AutoAssignEventArgs : EventArgs
	{
      /// <summary> This is the template for the autoassign feature </summary>
      public string sTemplate;
      /// <summary> This is the list of objects that the auto assign is going to execute on </summary>
      public object[] objList;
      /// <summary> This is my constructor </summary>
      public AutoAssignEventArgs( string t , object[] a )
		{
         sTemplate = t;
         objList = a;
		}

	}
}
