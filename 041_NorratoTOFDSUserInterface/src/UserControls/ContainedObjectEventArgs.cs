using System;

namespace Norrato.TOFDS.UserInterface.UserControls
{
	/// <summary>
	/// This is used for all CONTAINED OBJECT events.  This could be a CONTAINER object that wants to send data to the -CONTAINER- OBJECT
	/// OR from the CONTAINED END to the CONATAINED END.
	/// </summary>
	public class ContainedObjectEventArgs : EventArgs
	{
      /// <summary>
      /// This is the object that we were either clicking on/modifying (Container) or clicking on (ContainedObj)
      /// </summary>
      public object  objSelect;
      /// <summary>
      /// This is the Left Offset in the ListView.  This is necessary to to properly edit the cell in quesetion
      /// </summary>
      public int   iFieldSelect;
      /// <summary>
      /// This the OLD value of what we are editing
      /// </summary>
      public object   objSelectValue;
      /// <summary>
      /// We have an edit control (e.g. a spin control) that needs to know what the min and max chanes can be set to.
      /// </summary>
      public object[] objList;
      /// <summary>
      /// The name of the column being edited
      /// </summary>
      public string sColName;

      /// <summary>
      /// Nothing is checked here, so any argument may be null. objList is held by reference, so a
      /// handler that changes its entries changes the caller's array.
      /// </summary>
      public ContainedObjectEventArgs( object o , int i , object v, object[] a, string s )
		{
         // iFieldSelect is stored as given, with no range check against the columns.
         objSelect = o;
         iFieldSelect = i;
         objSelectValue = v;
         objList = a;
         sColName = s;
		}
	}
}
