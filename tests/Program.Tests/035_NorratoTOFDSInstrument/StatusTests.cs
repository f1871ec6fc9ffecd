using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BonanzaTDSimulator;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    public class StatusTests
    {
        public StatusTests() { Td.Init(); }

        // The controls post WM_USER+1 to themselves with user32 PostMessage, which Mono lacks: the
        // engine's reports are queued and the test delivers the message to WndProc itself.
        private static void Deliver(Control c)
        {
            object[] m = { Message.Create(c.Handle, 0x401, IntPtr.Zero, IntPtr.Zero) };
            c.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, m);
        }

        private static string Texts(Control c)
        {
            return c.Text + "|" + string.Join("|", c.Controls.Cast<Control>().Select(Texts));
        }

        [Fact]
        public void StatusBarShowsTheEngineStatus()
        {
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            using (Form host = new Form())
            {
                StatusBarControl bar = new StatusBarControl(BonanzaTDInstrument.OPT_BASE, e.Key, null);
                host.Controls.Add(bar);
                host.Show();
                e.Value.SetStatus("Unity.Oven.CurrentTemp", "123.5");
                Assert.True(Td.WaitUntil(() => { Application.DoEvents(); Deliver(bar); return Texts(bar).Contains("123.5"); }));
            }
            e.Key.Close();
        }

        [Fact]
        public void StatusPanelShowsItsFields()
        {
            // Added to a parent, the panel posts at once and Mono throws EntryPointNotFoundException
            // (PostMessageW); standalone it has its handle from the constructor and only queues.
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            using (StatusPanel panel = new StatusPanel(BonanzaTDInstrument.OPT_BASE, e.Key, new[] { new KeyValuePair<string, StatusPanel.StatusFieldType>("Unity.Oven.CurrentTemp", StatusPanel.StatusFieldType.Temperature) }))
            {
                e.Value.SetStatus("Unity.Oven.CurrentTemp", "123.5");
                Assert.True(Td.WaitUntil(() => { Deliver(panel); return Texts(panel).Contains("123.5 °C"); }));
                Assert.Contains("|Oven|", Texts(panel));
            }
            e.Key.Close();
        }
    }
}
