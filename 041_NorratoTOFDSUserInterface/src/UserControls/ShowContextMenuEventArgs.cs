using System;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface.UserControls
{
   /// <summary>
   /// This event is used to call up the context menu for the Property grid.
   /// </summary>
   public class ShowContextMenuEventArgs : EventArgs
   {
      /// <summary> This is a reference to the ContextMenu that we are going to use. </summary>
      public ContextMenu Menu;      
      /// <summary> This is a flag that we are to not actually build the menu </summary>
      public bool Cancel;
      /// <summary> The key for the cell * row we are showing the menu for </summary>
      public ContainedObjectDisplay.GridKey Key;
      /// <summary> This is the cell sample number </summary>
      public int SampleNum;
      /// <summary> My constructor requires we have a menu and a key </summary>
      public ShowContextMenuEventArgs( ContextMenu menu , ContainedObjectDisplay.GridKey key, int num )
      {
         // Menu and Key are stored by reference; SampleNum is taken as passed, with no range
         // check.
         Menu = menu;
         Key = key;
         SampleNum = num;
         // Cancel starts false, so the menu is built unless a handler sets it to true.
         Cancel = false;
      }
   }
}
