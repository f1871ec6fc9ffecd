using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Brimerel.GCMS.GC;
using Brimerel.GCMS.Hermes.Inst.Params;

namespace Brimerel.GCMS.Hermes.Inst.Params
{
   /// <summary>
   /// Class to handle converting between the <see cref="EventsMethod.Event"/>.EventAction and its
   /// byte representation for HMI communication. Can't use starti/starti+1 in a single class
   /// because need to use the class as new instances each array element, so must use param=f(i).
   /// </summary>
   [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
   internal class EventsMethod_EventAction : IntegerParam
   {
      /// <summary>
      /// The number to multiply each array index (EventAttributesInfoIndex) to get the correct increment
      /// </summary>
      private const int Diff = 4;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="index"></param>
      [SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals" )]
      public EventsMethod_EventAction( int index ) : 
         base(GroupID.Events, (ParamID)((byte)ParamID.Events_EventsStart + index*4 + 2), 1)
      {}

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="action"></param>
      public EventsMethod_EventAction( int index, EventsMethod.DetectorEvent.ActionType action ) : 
         this(index) 
      {
         // The codes 16, 17, 19 and 20 must match the controller and the DetectorActionType
         // decoding, so change both together.
         switch (action)
         {
            // controller must match enum
            case EventsMethod.DetectorEvent.ActionType.SplitOff: 
               Value = 16; break;
            case EventsMethod.DetectorEvent.ActionType.SplitOn: 
               Value = 17; break;
            case EventsMethod.DetectorEvent.ActionType.PulsedOff: 
               Value = 19; break;
            case EventsMethod.DetectorEvent.ActionType.PulsedOn: 
               Value = 20; break;
            // An unknown action is only traced and Value is not assigned here.
            default:
               Trace.WriteLine(string.Format("EventsMethod_EventAction: Unknown detector action type {0}.", action));
               break;
         }
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="line"></param>
      public EventsMethod_EventAction(int index, int line) : 
         this(index) 
      {
         if (line < 0 || line >= 8)
         {
            Trace.WriteLine(string.Format("EventsMethod_EventAction: Invalid external event index {0}.", line));
            line = 0;  //make it safe
         }
         
         Value = line + 32;
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="action"></param>
      /// <param name="channel"></param>
      public EventsMethod_EventAction(int index, EventsMethod.AuxCarrierEvent.ActionType action, int channel) : 
         this(index)
      {
         // Codes are Channel1 = 48 + 2*channel, Channel2 one higher, and Maintain = 57 +
         // 2*channel. For example, Channel2 with channel 1 gives 51.
         switch (action)
         {
            case EventsMethod.AuxCarrierEvent.ActionType.Channel1: 
               Value = 48 + channel*2; break;
            case EventsMethod.AuxCarrierEvent.ActionType.Channel2: 
               Value = 49 + channel*2; break;
            case EventsMethod.AuxCarrierEvent.ActionType.Maintain: 
               Value = 57 + channel*2; break;
            default:
               Trace.WriteLine(string.Format("EventsMethod_EventAction: Unknown aux carrier action type {0}.", action));
               break;
         }
      }

      /// <summary>
      /// Constructor including initial value.
      /// </summary>
      /// <param name="index"></param>
      /// <param name="valveType"></param>
      /// <param name="line"></param>
      public EventsMethod_EventAction(int index, ValveType valveType, int line) : 
         this(index)
      {
         // Front valve lines are encoded from 64 and back valve lines from 72.
         switch (valveType)
         {
            case ValveType.Front: 
               Value = 64 + line; break;
            case ValveType.Back: 
               Value = 72 + line; break;
            default:
               Trace.WriteLine(string.Format("EventsMethod_EventAction: Unknown valve type type {0}.", valveType));
               Value = 64; break;
         }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public EventsMethod.DetectorEvent.ActionType DetectorActionType
      {
         get
         {
            // This decodes the same table the detector constructor writes.
            switch (Value)
            {
               // controller must match enum
               case 16: return EventsMethod.DetectorEvent.ActionType.SplitOff;
               case 17: return EventsMethod.DetectorEvent.ActionType.SplitOn;
               case 19: return EventsMethod.DetectorEvent.ActionType.PulsedOff;
               case 20: return EventsMethod.DetectorEvent.ActionType.PulsedOn;
            }

            // Any code outside that table is traced and reported as SplitOff.
            Trace.WriteLine("EventsMethod_EventAction: Not a detector event.");
            return EventsMethod.DetectorEvent.ActionType.SplitOff;
         }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public int ExternalIndex
      {
         get
         {
            if (Value < 32 || Value >= 40)
            {
               return 0;
            }

            return Value - 32;
         }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public int AuxCarrierIndex
      {
         get
         {
            // The Channel1/Channel2 pairs share an index: 48/49 give 0, 50/51 give 1, 52/53 give
            // 2.
            if (Value >= 48 && Value < 54)
            {
               return (Value - 48) / 2;
            }
            // Maintain codes 57, 59 and 61 give 0, 1 and 2 through integer division from 56.
            if (Value >= 56 && Value < 62)
            {
               return (Value - 56) / 2;
            }
            
            // Any other code is traced and returns 0.
            Trace.WriteLine("EventsMethod_EventAction: Not an aux carrier event.");
            return 0;
         }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public EventsMethod.AuxCarrierEvent.ActionType AuxCarrierAction
      {
         get
         {
            // Even codes 48..52 are Channel1, odd codes 49..53 are Channel2, and odd codes 57..61
            // are Maintain.
            switch (Value)
            {
               case 48: case 50: case 52:
                  return EventsMethod.AuxCarrierEvent.ActionType.Channel1;
               case 49: case 51: case 53:
                  return EventsMethod.AuxCarrierEvent.ActionType.Channel2;
               case 57: case 59: case 61:
                  return EventsMethod.AuxCarrierEvent.ActionType.Maintain;
            }
            
            // Unmatched codes are traced and reported as Channel2.
            Trace.WriteLine("EventsMethod_EventAction: Not an aux carrier event.");
            return EventsMethod.AuxCarrierEvent.ActionType.Channel2;
         }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public int ValveOvenIndex
      {
         get
         {
            if (Value >= 64 && Value < 72)
            {
               return Value - 64;
            }
            // Back codes subtract 72 to give the line.
            if (Value >= 72 && Value < 80)
            {
               return Value - 72;
            }
            
            Trace.WriteLine("EventsMethod_EventAction: Not an aux. oven event.");
            return 0;
         }
      }

      /// <summary>
      /// The typed value of the parameter.
      /// </summary>
      public ValveType ValveOvenValveType
      {
         get
         {
            // The same ranges as ValveOvenIndex decide between front and back.
            if (Value >= 64 && Value < 72)
            {
               return ValveType.Front;
            }
            if (Value >= 72 && Value < 80)
            {
               return ValveType.Back;
            }
            
            // Codes outside both ranges are traced and return ValveType.Invalid.
            Trace.WriteLine("EventsMethod_EventAction: Not an aux. oven event.");
            return ValveType.Invalid;
         }
      }
   }
}
