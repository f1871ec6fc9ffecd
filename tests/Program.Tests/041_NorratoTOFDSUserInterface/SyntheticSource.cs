using System;
using System.Collections.Generic;
using System.Drawing;
using Norrato.TOFDS;
using Norrato.TOFDS.GlobalObject;

namespace Program.Tests.F041
{
    /// <summary>
    /// A data source with synthetic traces: flavour 0 is a chromatogram of three Gaussian peaks
    /// over 0..10 min, flavour 1 a mass spectrum (bars at masses 40..200), flavour 2 a reference
    /// trace of half the height; the peak list holds
    /// the three apexes.
    /// </summary>
    internal class SyntheticSource : IChartDataSource
    {
        public static readonly double[] Apex = { 1.5, 4, 6.5 };
        public static readonly double[] Height = { 1000, 3000, 2000 };
        public int DataRequests;

        public string FileName { get { return "synthetic.d"; } }
        public string UnderlyingClass { get { return ""; } }
        public bool IsComplete { get { return true; } }
        public IChartDataSource ParentDataSource { get { return null; } }

        public ChartFlavour[] GetChartFlavours()
        {
            return new ChartFlavour[] {
                new ChartFlavour(0, "TIC", ChartTypes.LineChart, Color.Blue),
                new ChartFlavour(1, "Spectrum", ChartTypes.BarOneChart, Color.Red),
                new ChartFlavour(2, "Reference", ChartTypes.LineChart, Color.Lime) };
        }

        public ChartFlavour[] GetZedFlavours(int iFlavour, GetChartType chartType) { return new ChartFlavour[0]; }

        public static double Trace(double t)
        {
            double y = 0;
            for (int i = 0; i < Apex.Length; i++)
                y += Height[i] * Math.Exp(-(t - Apex[i]) * (t - Apex[i]) / (2 * 0.25 * 0.25));
            return y;
        }

        public ChartData GetChartData(int iFlavour, GetChartType chartType, AxisType axisType, int iZed, int iOptions)
        {
            DataRequests++;
            ChartData cd = new ChartData();
            if (chartType == GetChartType.CDS_LEVEL1_PEAKS)
            {
                List<ChartPeak> peaks = new List<ChartPeak>();
                for (int i = 0; i < Apex.Length; i++)
                {
                    cd.Add(Apex[i], Height[i]);
                    peaks.Add(new ChartPeak() { Area = Height[i] * 37.6, Height = Height[i], Width = 0.6, Result = IntegrationResult.Include });
                }
                cd.SetPeaks(peaks);
            }
            else if (iFlavour == 1)
            {
                for (int m = 40; m <= 200; m += 4)
                    cd.Add(m, (m * 37) % 101);
            }
            else
            {
                for (int i = 0; i <= 1200; i++)
                    cd.Add(i / 120.0, Trace(i / 120.0) * (iFlavour == 2 ? 0.5 : 1.0));
            }
            return cd;
        }

        public ChartData GetChartData(GetChartDataInfo info, ref int iSourceId) { return GetChartData(info.Flavour, info.ChartType, info.AxisType, -1, 0); }
        public RectangleF GetChartExtent(int iFlavour, GetChartType chartType, AxisType axisType, int iZed) { return GetChartData(iFlavour, chartType, axisType, iZed, 0).Extent; }
        public int GetXCount(int iFlavour, GetChartType chartType, int iZed) { return GetChartData(iFlavour, chartType, AxisType.Time, iZed, 0).Count; }
        public string GetXAxisCaption(int iFlavour, GetChartType chartType) { return iFlavour == 1 ? "Mass" : "Time"; }
        public string GetYAxisCaption(int iFlavour, GetChartType chartType) { return "Intensity"; }
        public string GetFlavourCaption(GetChartDataInfo info, ref int iSourceId, ref double dPrimary, ref double dSecondary) { return "TIC"; }
        public List<string> Tools(int iFlavour, double dZed) { return new List<string>(); }
        public List<KeyValuePair<string, VolatileData>> FunctionSettings(int iFlavour, double dZed) { return new List<KeyValuePair<string, VolatileData>>(); }
        public void UpdateFunctionSettings(Guid id, int iFlavour, string sClass, VolatileData vData, int iIndex, int iOptions) { }
        public object RemoteInvoke(string sMethod, params object[] args) { return null; }
    }
}
