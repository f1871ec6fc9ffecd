// Shows the TOFDS controls under Xvfb: a TOFDSChart with a synthetic chromatogram and an
// inverted reference, a calibration chart, a status digest, the palette editor and, below, the
// chart toolbar over a GCxGC heatmap with a loaded region beside the annotation format control.
// The toolbar's sub-peak and annotation choices are printed. The window is saved to
// tofds-example.png and closes after the given seconds (default three).
// Build and run from the repository root:
//   dotnet build -nr:false 041_NorratoTOFDSUserInterface/example/TofdsExample.csproj
//   xvfb-run -a mono 041_NorratoTOFDSUserInterface/example/bin/Debug/net48/TofdsExample.exe [seconds]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;

class Synthetic : IChartDataSource
{
    static double Trace(double t)
    {
        return 1000 * Math.Exp(-(t - 1.5) * (t - 1.5) / 0.125) + 3000 * Math.Exp(-(t - 4) * (t - 4) / 0.125) + 2000 * Math.Exp(-(t - 6.5) * (t - 6.5) / 0.125);
    }
    public string FileName { get { return "synthetic.d"; } }
    public string UnderlyingClass { get { return ""; } }
    public bool IsComplete { get { return true; } }
    public IChartDataSource ParentDataSource { get { return null; } }
    public ChartFlavour[] GetChartFlavours() { return new ChartFlavour[] { new ChartFlavour(0, "TIC", ChartTypes.LineChart, Color.Blue), new ChartFlavour(1, "Reference", ChartTypes.LineChart, Color.Green) }; }
    public ChartFlavour[] GetZedFlavours(int f, GetChartType t) { return new ChartFlavour[0]; }
    public ChartData GetChartData(int f, GetChartType t, AxisType a, int z, int o)
    {
        ChartData cd = new ChartData();
        for (int i = 0; i <= 1200; i++)
            cd.Add(i / 120.0, Trace(i / 120.0) * (f == 1 ? 0.5 : 1.0));
        return cd;
    }
    public ChartData GetChartData(GetChartDataInfo info, ref int id) { return GetChartData(info.Flavour, info.ChartType, info.AxisType, -1, 0); }
    public RectangleF GetChartExtent(int f, GetChartType t, AxisType a, int z) { return GetChartData(f, t, a, z, 0).Extent; }
    public int GetXCount(int f, GetChartType t, int z) { return 1201; }
    public string GetXAxisCaption(int f, GetChartType t) { return "Time"; }
    public string GetYAxisCaption(int f, GetChartType t) { return "Intensity"; }
    public string GetFlavourCaption(GetChartDataInfo info, ref int id, ref double a, ref double b) { return "TIC"; }
    public List<string> Tools(int f, double z) { return new List<string>(); }
    public List<KeyValuePair<string, VolatileData>> FunctionSettings(int f, double z) { return new List<KeyValuePair<string, VolatileData>>(); }
    public void UpdateFunctionSettings(Guid id, int f, string c, VolatileData v, int i, int o) { }
    public object RemoteInvoke(string m, params object[] a) { return null; }
}

class Oven : IStatusDigest
{
    public event EventHandler StatusUpdate;
    public string InstrumentCategory { get { return "GC"; } }
    public DPAStatus StatusCode { get { return DPAStatus.Ready; } }
    public List<string> SummaryString { get { return new List<string> { "Oven at 180 C" }; } }
    public List<KeyValuePair<string, bool>> BooleanItems { get { return new List<KeyValuePair<string, bool>> { new KeyValuePair<string, bool>("Ready", true) }; } }
    public List<string> Categories { get { return new List<string> { "Temperatures" }; } }
    public List<string> AllCategoryItems(string c) { return new List<string> { "GC.Oven" }; }
    public List<StatusDigestEntry> CategoryItems(string c, bool all) { return new List<StatusDigestEntry> { new StatusDigestEntry { Instrument = "GC", UntranslatedInstrument = "GC", Name = "Oven", DisplayName = "Oven", Unit = "C", Actual = 180, SetPoint = 250 } }; }
    public void ActivateItem(string i, string n, bool a) { }
    public string LocalizeString(string t) { return t; }
    public void Close() { }
}

static class TofdsExample
{
    [STAThread]
    static void Main(string[] args)
    {
        Form form = new Form() { Text = "TOFDS controls", Size = new Size(1100, 1010) };
        TOFDSChart chart = new TOFDSChart() { Location = new Point(0, 0), Size = new Size(700, 420) };
        CalibrationChart calibration = new CalibrationChart() { Location = new Point(0, 420), Size = new Size(700, 300) };
        StatusDigest digest = new StatusDigest() { Location = new Point(700, 0), Size = new Size(390, 250) };
        GradientPaletteSelect palette = new GradientPaletteSelect() { Location = new Point(700, 260), Size = new Size(390, 460) };
        ChartToolStrip strip = new ChartToolStrip() { Dock = DockStyle.None, AutoSize = false, Location = new Point(0, 725), Size = new Size(700, 25), PeakData = true, AnnotationData = true };
        TOFDSChart heatmap = new TOFDSChart() { Location = new Point(0, 750), Size = new Size(700, 230) };
        AnnotationFormat format = new AnnotationFormat() { Location = new Point(710, 750) };
        strip.SubPeakMarkerFilterChanged += (s, e) => Console.WriteLine("Sub-peak filter: " + strip.SubPeakMarkerFilter);
        strip.AnnotationStyleSelected += (s, e) => Console.WriteLine("Annotation style: " + (heatmap.NextAnnotationStyle = strip.NextAnnotationStyle).EnumString());
        form.Controls.AddRange(new Control[] { chart, calibration, digest, palette, strip, heatmap, format });
        form.Show();
        Synthetic source = new Synthetic();
        ChartFlavour[] flavours = source.GetChartFlavours();
        chart.AddPointSource(source, flavours[0]);
        flavours[1].bInvert = true;
        chart.AddPointSource(source, flavours[1]);
        chart.Stacked = true;
        calibration.AppendValue(new PointF(1, 12), "Level 1");
        calibration.AppendValue(new PointF(10, 95), "Level 2");
        calibration.AppendValue(new PointF(100, 1010), "Level 3");
        calibration.SetFormula(0, 10);
        digest.AddDigest(new Oven());
        heatmap.AddPointSource(source, flavours[0], new TOFDSChart.GCxGCSettings() { ModulationPeriod = 0.1f, CutInterval = 0.1f });
        heatmap.ActivatePointSource(source, 0);
        heatmap.DisplayMode = TOFDSChart.ChartDisplayModes.Heatmap;
        System.Xml.XmlDocument stencil = new System.Xml.XmlDocument();
        stencil.LoadXml("<File><Stencil><Points><Point id=\"1\">0.3, 0.2</Point><Point id=\"2\">0.5, 0.2</Point>" +
            "<Point id=\"3\">0.5, 0.6</Point><Point id=\"4\">0.3, 0.6</Point></Points><ROI name=\"Region 1\" style=\"3\">" +
            "<Border colour=\"FFFF0000\" fill=\"0\" style=\"0\" width=\"2\" /><Text vertical=\"0\">Peak area</Text><Points>1,2,3,4</Points></ROI></Stencil></File>");
        heatmap.LoadAnnotations(stencil.DocumentElement);
        DateTime until = DateTime.Now.AddSeconds(args.Length > 0 ? int.Parse(args[0]) : 3);
        while (DateTime.Now < until) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        using (Bitmap shot = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
        {
            using (Graphics g = Graphics.FromImage(shot))
                g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, form.ClientSize);
            shot.Save("tofds-example.png");
        }
        Console.WriteLine("Saved tofds-example.png; Y scale: " + chart.YScaleType.EnumString());
        form.Close();
    }
}
