// Stand-in for the Torrerix DDK (V1) help manager, which opens the product help at a topic. There is
// no help system here: the stand-in records each topic asked for and writes it to the console.
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.HelpTopics;

namespace Mivotor.Torrerix.DDK
{
    public class HelpManager
    {
        private static readonly List<TopicId> s_Requests = new List<TopicId>();

        /// <summary>Opens the help at a topic, on behalf of the window with the given handle.</summary>
        public void CallHelpSystem(IntPtr ownerHandle, TopicId topic)
        {
            lock (s_Requests)
            {
                s_Requests.Add(topic);
            }
            Console.WriteLine("Help: topic " + topic + " (" + (int)topic + ") requested by window 0x" + ownerHandle.ToString("X"));
        }

        /// <summary>The topics asked for so far in this process, oldest first.</summary>
        public static TopicId[] Requests
        {
            get
            {
                lock (s_Requests)
                {
                    return s_Requests.ToArray();
                }
            }
        }
    }
}
