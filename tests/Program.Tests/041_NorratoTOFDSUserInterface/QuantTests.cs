using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.UserInterface;
using Xunit;

namespace Norrato.TOFDS.DPA
{
    // Processing modules as the host loads them: each offers its combined method and its page.
    public static class Identification
    {
        public static int PagesBuilt;
        public static VolatileData CombinedMethod(object source) { return new VolatileData() { Name = "Identification" }; }
        public static Control ConfigPage(List<Control> others, object source, int index, VolatileData method, int context, bool readOnly, ref string package)
        {
            PagesBuilt++;
            return new Label() { Name = "IdentificationPage", Text = method.Name + " " + context };
        }
    }

    public static class Integration
    {
        public static VolatileData CombinedMethod(object source) { return new VolatileData() { Name = "Integration" }; }
    }

    public static class Calibration
    {
        public static VolatileData CombinedMethod(object source) { return new VolatileData() { Name = "Calibration" }; }
        public static Control ConfigPage(List<Control> others, object source, int index, VolatileData method, int context, bool readOnly, ref string package)
        {
            return new CalibrationPage() { Name = "CalibrationPage" + context, Text = method.Name + " " + context };
        }
    }

    public class CalibrationPage : UserControl
    {
        public event StandardSelectedEventHandler StandardSelected;
        public GetIdentParamMethodInvoker GetIdentParam;
        public bool HasStandardHandler { get { return StandardSelected != null; } }
    }
}

namespace Program.Tests.F041
{
    [Collection("F041 windows")]
    public class QuantTests
    {
        [Fact]
        public void QuantitationPaneLoadsTheModulesPages()
        {
            using (QuantPanel pane = new QuantPanel())
            {
                Assert.Equal("Identification", pane.Identification.Name);
                Assert.Equal("Calibration", pane.Calibration.Name);
                Assert.Equal("Integration", pane.Integration.Name);
                Assert.StartsWith("Identification", Ui.Find<Label>(pane, "IdentificationPage").Text);
                Norrato.TOFDS.DPA.CalibrationPage calibration = Ui.Find<Norrato.TOFDS.DPA.CalibrationPage>(pane, "CalibrationPage" + (int)Package_UIContexts.UIC_QUANTITATION);
                Assert.True(calibration.HasStandardHandler);
                Assert.NotNull(calibration.GetIdentParam);
                Assert.NotEmpty(pane.Controls.Find("CalibrationPage" + (int)Package_UIContexts.UIC_SUITABILITY, true));
            }
        }
    }
}
