/*
 * Holds a link class string, a flavour number and an arbitrary data object in public fields, all
 * set by the constructor, for passing with an event.
 */
using System;

namespace Norrato.TOFDS.UserInterface
{
   public class ReportLinkSelectedEventArgs : EventArgs
   {
      public string sLinkClass;
      public int    iReportFlavour;
      public object objLinkData;

      public ReportLinkSelectedEventArgs( string sClass, int iFlavour, object objData )
      {
         sLinkClass     = sClass;
         iReportFlavour = iFlavour;
         objLinkData    = objData;
      }
   }
}
