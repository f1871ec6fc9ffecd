using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class for <see cref="IntegerParam"/> for EventsMethod_NumberEvents.
   /// </summary>
   internal class EventsMethod_NumberEvents : IntegerParam
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      public EventsMethod_NumberEvents() : 
         base(GroupID.Events, ParamID.Events_NumberEvents, 1)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="value"></param>
      public EventsMethod_NumberEvents( int value ) :
         this()
      {
         // The chained constructor gives the event count a one-byte slot, so the count must fit in
         // one byte.
         Value = value;
      }
   }
}
