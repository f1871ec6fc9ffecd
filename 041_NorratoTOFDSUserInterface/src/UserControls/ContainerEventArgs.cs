using System;

namespace Norrato.TOFDS.UserInterface.UserControls
{
	/// <summary>
	/// These args are used for all events that reference Inner and -PLUS- any time that we need to send an array of objects.  This is used for the
	/// DragDrop -AND- any time that we send continuious data from the OBJECTS, not the CONTAINERS which this is a class for.
	/// </summary>
	public class ContainerEventArgs : EventArgs
	{
      /// <summary>
      /// The Object that we the CONTAINER and/or contained objects are sitting in front of
      /// </summary>
      public object  objInsertPt;
      /// <summary>
      /// This makes it possible for us to "Insert" things below something instead of above it.  This is "True" if:
      /// 1) We are sitting UNDER an object a listbox OR
      /// 2) We are sitting on a blank part of the listbox OR
      /// 3) We are in the ContainedObjectDisplay class and to the right of an object
      /// </summary>
      public bool bInsertBefore;
      /// <summary>
      /// This holds our array of the object that we are sending off (e.g. "Device"[])
      /// </summary>
      public object[] objItems;
       /// <summary>
       ///  This is a field that can be set to store the gridcoordinate of an associated item being clicked.
       /// </summary>
      public System.Drawing.Point GridCoord;
       /// <summary>
      /// This is a field that can be set a to flag that this is an external container object source
       /// </summary>
      public bool ExternalSource;
      /// <summary> This is my constructor - we just need to specify the Drop and the list of objects </summary>
      public ContainerEventArgs(object _objInsertPt,bool _bInsertBefore,object[] _objItems)
		{
         // The insert point and the item array are kept by reference, not copied. GridCoord and
         // ExternalSource stay at Point.Empty and false until a caller sets them after
         // construction. There are no null checks, so handlers should test objItems.
         objInsertPt    = _objInsertPt;
         bInsertBefore  = _bInsertBefore;
         objItems       = _objItems;
		}
	}
}
