// Stand-in for the Torrerix help system's provider component: remembers the help topic associated with
// each control of a form and shows it (prints it, as HelpManager does) when the user asks for help (F1)
// on that control.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Torrerix.Help
{
    public class SimpleHelpManagerProvider : Component
    {
        private readonly Dictionary<Control, HelpTopicId> m_Topics = new Dictionary<Control, HelpTopicId>();
        private readonly HelpManager m_HelpManager = new HelpManager();

        public SimpleHelpManagerProvider() { }

        public SimpleHelpManagerProvider(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>The help manager that shows the topics.</summary>
        public HelpManager Manager { get { return m_HelpManager; } }

        public void SetAssociatedHelpTopic(Control control, HelpTopicId topicId)
        {
            if (!m_Topics.ContainsKey(control))
                control.HelpRequested += (s, e) =>
                {
                    m_HelpManager.DisplayTopicId(control, GetAssociatedHelpTopic(control));
                    e.Handled = true;
                };
            m_Topics[control] = topicId;
        }

        public HelpTopicId GetAssociatedHelpTopic(Control control)
        {
            HelpTopicId topicId;
            return m_Topics.TryGetValue(control, out topicId) ? topicId : HelpTopicId.None;
        }
    }
}
