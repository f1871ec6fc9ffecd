using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Program.Tests.Shared
{
    /// <summary>Answers each message box with the given button (Yes, No, OK) and records its text.</summary>
    internal sealed class Answer : IDisposable
    {
        private readonly Timer m_Timer = new Timer { Interval = 30 };
        public readonly List<string> Texts = new List<string>();

        public Answer(string button)
        {
            m_Timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // Mono's message box draws its text itself: read its string fields.
                    Texts.Add(string.Join(" ", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)).Where(t => !string.IsNullOrEmpty(t))));
                    Button answer = box.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult.ToString() == button || b.Text.Replace("&", string.Empty) == button);
                    if (answer != null)
                        answer.PerformClick();
                    else
                        box.Close();
                }
            };
            m_Timer.Start();
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }
}
