using System;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;


namespace Norrato.TOFDS.UserInterface.UserControls
{
   /// <summary>
   /// Payload for starting a drag: m_sType names the kind of objects and m_effects the allowed drop
   /// operations.
   /// </summary>
   public class DragDropEventArgs : EventArgs
   {
      /// <summary> This is the type of object that are we are dragging </summary>
      public string     m_sType;
      /// <summary> This is the array of objects that are to be dragged </summary>
      public object[]   m_objList;
      /// <summary> What can you do to these dragged objects </summary>
      public DragDropEffects m_effects;
      /// <summary> This is my constructor - we need the type, list and effects for the objects that we are dragging </summary>  
      public DragDropEventArgs( string sType , object[] objlist , DragDropEffects dde )
      {
         // Stored as passed; the list is not copied.
         m_sType = sType;
         m_objList = objlist;
         m_effects = dde;
      }      
   }
}
