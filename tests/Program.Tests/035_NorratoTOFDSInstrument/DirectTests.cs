using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using BonanzaTDSimulator;
using Norrato.TOFDS;
using Norrato.TOFDS.Instrument;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    public class DirectTests
    {
        public DirectTests() { Td.Init(); }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        [Fact]
        public void ClickingAValveInDirectControlSwitchesIt()
        {
            KeyValuePair<MethodEngineWrapper, SimulatedTD> e = Td.OpenEngine();
            using (DirectControl dc = new DirectControl(BonanzaTDInstrument.OPT_BASE, e.Key, new BonanzaTDInstrument.TDStatusDigest(BonanzaTDInstrument.OPT_BASE, e.Key, true), null, "", new BonanzaTDInstrument.BonanzaVolatileData()))
            {
                dc.Show();
                Application.DoEvents();
                // The status panel fits its background panel and its status grid fills it under the title bar.
                Norrato.TOFDS.UserInterface.DropDownPanel status = Field<Norrato.TOFDS.UserInterface.DropDownPanel>(dc, "ddpCustomStatus");
                Assert.True(status.Bottom <= Field<Control>(dc, "panelBackground").ClientSize.Height && status.Panel.Top == status.TitleBarSize && status.Panel.Bottom == status.Height, status.Bounds + " " + status.Panel.Bounds);
                Field<AxSCHEMATICDISPLAYLib.AxSchematicDisplay>(dc, "axSchematicDisplay").OnComponentClicked("Unity", "Valve1");
                Assert.Contains("<ValvePos>1</ValvePos>", e.Value.DiagnosticStateOf(0));
            }
            e.Key.Close();
        }

        [Fact]
        public void AToolClosesWhileAStatusUpdateWaitsForItsWindow()
        {
            ToolForm tool = new ToolForm(BonanzaTDInstrument.OPT_BASE, Preferences.SharedObjectIP, null, "");
            Field<MethodEngineWrapper>(tool, "m_methodEngine").Open(false);
            SimulatedTD td;
            lock (Td.Engines) td = Td.Engines[Td.Engines.Count - 1];
            tool.Show();
            Application.DoEvents();
            // The update's thread waits in Invoke for this thread, which does not pump meanwhile.
            td.SetStatus("Unity.Oven.CurrentTemp", "50");
            Assert.True(Td.WaitUntil(() => Field<int>(tool, "m_iPendingInvoke") > 0));
            tool.Dispose();
            Assert.Equal(0, Field<int>(tool, "m_iPendingInvoke"));
        }

        [Fact]
        public void ToolMethodAppliesTheStepClicked()
        {
            using (ToolForm tool = new ToolForm(BonanzaTDInstrument.OPT_BASE, Preferences.SharedObjectIP, null, ""))
            {
                Field<MethodEngineWrapper>(tool, "m_methodEngine").Open(false); // the application's engine is open
                SimulatedTD td;
                lock (Td.Engines) td = Td.Engines[Td.Engines.Count - 1];
                System.IO.File.WriteAllText(System.IO.Path.Combine(Preferences.ApplicationFolder, "Leak test.xml"), "<XML><Method name=\"Leak test\">"
                    + "<Step name=\"Open\"><State><Device name=\"Unity\"><Component name=\"Valve1\"><ValvePos>1</ValvePos><Ports ro=\"1\">2</Ports></Component></Device></State></Step>"
                    + "<Step name=\"Close\"><State><Device name=\"Unity\"><Component name=\"Valve1\"><ValvePos>0</ValvePos></Component></Device></State></Step></Method></XML>");
                tool.Tool = @".\Leak test.xml";
                Timer t = new Timer { Interval = 100 };
                t.Tick += (s, a) => { t.Stop(); ((Button)tool.Controls["btnGotoStep0"]).PerformClick(); tool.Close(); };
                t.Start();
                tool.RunTool();
                Assert.Equal("Leak test", tool.Text);
                Assert.Equal("<Device name=\"Unity\"><Component name=\"Valve1\"><ValvePos>1</ValvePos></Component></Device>", td.DiagnosticStateOf(0));
            }
        }
    }
}
