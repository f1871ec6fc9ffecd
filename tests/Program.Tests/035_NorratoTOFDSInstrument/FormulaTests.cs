using System.Collections.Generic;
using Norrato.TOFDS.Instrument.BonanzaTD;
using Xunit;

namespace Program.Tests.F035
{
    /// <summary>A provider that answers from a dictionary and records the actions it is asked to run.</summary>
    internal class Provider : FormulaValueProviderLight
    {
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public List<string> Done = new List<string>();
        public override string GetVariableValue(string s) { string v; return Values.TryGetValue(s, out v) ? v : ""; }
        public override bool IsOptionInstalled(string s) { return s == "Kori.ColdTrap1"; }
        public override void NextState() { Done.Add("NextState"); }
        public override void SetVariable(string n, string v) { Values[n] = v; Done.Add("Set " + n); }
        public override void EndSequence(string e) { Done.Add("End " + e); }
        public override void Warning(string e) { Done.Add("Warning " + e); }
    }

    public class FormulaTests
    {
        [Fact]
        public void EvaluatesReferencesFunctionsAndConditions()
        {
            Provider p = new Provider();
            p.Values["Oven"] = "250";
            p.Values["Unity.Trap.CurrentTemp"] = "-10";
            Assert.Equal("1", FormulaInterpreter.ComputeValue("{Oven} >= 200 And OptionInstalled(\"Kori.ColdTrap1\")", p, true));
            Assert.Equal("0", FormulaInterpreter.ComputeValue("Not({Oven} = 250) Or OptionInstalled(Ultra)", p, true));
            Assert.Equal("10", FormulaInterpreter.ComputeValue("abs({Unity.Trap.CurrentTemp})", p, true));
            Assert.Equal("hot", FormulaInterpreter.ComputeValue("Conditional({Oven} > 100, \"hot\", 1/0)", p, true));
            Assert.Equal("3.33", FormulaInterpreter.ComputeValue("round(10 / 3, 2)", p, true));
            Assert.Equal("1", FormulaInterpreter.ComputeValue("7 Mod 3 + 2 * 0", p, true));
        }

        [Fact]
        public void CheckingReportsErrorsWithoutEvaluating()
        {
            Assert.Equal("", FormulaInterpreter.ComputeValue("{A} + Missing({B})".Replace("Missing", "abs"), null, false));
            Assert.Contains("Missing ')'", FormulaInterpreter.ComputeValue("abs({A}", null, false));
            Assert.Contains("Unknown function", FormulaInterpreter.ComputeValue("Foo(1)", null, false));
            Assert.Equal("", FormulaInterpreter.ComputeValue("1/0", new Provider(), true));
        }

        [Fact]
        public void TriggerTakesAFormulaTypedWithoutItsSeparator()
        {
            System.Type type = typeof(FormulaInterpreter).Assembly.GetType("Norrato.TOFDS.Instrument.BonanzaTD.TriggerFunctionEditCellValue");
            object trigger = System.Activator.CreateInstance(type, new object[] { null, "Desorb", "Exit" });
            type.GetProperty("Value").SetValue(trigger, "f(x) = {StateClock} >= 2", null);
            Assert.Equal("{StateClock} >= 2", type.GetField("Formula").GetValue(trigger));
        }

        [Fact]
        public void RunsTriggerActionsInOrder()
        {
            Provider p = new Provider();
            p.Values["Count"] = "2";
            Assert.Equal("", FormulaInterpreter.ExecuteAction("SetVariable( Count, {Count} + 1 )\r\nWarning( \"low flow; check\" ); NextState( )\r\nStop( )", p, true));
            Assert.Equal(new[] { "Set Count", "Warning low flow; check", "NextState", "End " }, p.Done);
            Assert.Equal("3", p.Values["Count"]);
            Assert.Contains("Unknown action", FormulaInterpreter.ExecuteAction("Explode( )", p, false));
            Assert.Contains("needs 2", FormulaInterpreter.ExecuteAction("SetVariable( X )", p, false));
        }
    }
}
