// Stand-in for the Torrerix help viewer: instead of opening the help file it records the topic that
// was asked for and writes it to the console, so a user of the stand-in host sees which topic applies.
using System;
using System.Windows.Forms;

namespace Mivotor.Torrerix.Help
{
    public class HelpManager
    {
        /// <summary>The topic of the last DisplayTopicId call of any help manager.</summary>
        public static HelpTopicId LastDisplayedTopic { get; private set; } = HelpTopicId.Empty;

        public void DisplayTopicId(Control owner, HelpTopicId topicId)
        {
            LastDisplayedTopic = topicId;
            Console.WriteLine("Help: topic {0} ({1}) for {2}", topicId, (int)topicId, owner == null ? "-" : owner.Name);
        }
    }
}
