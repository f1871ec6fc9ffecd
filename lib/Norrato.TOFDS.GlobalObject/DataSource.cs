using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>
    /// A source of chart data: a result file's traces, spectra and peaks as the host's data
    /// layer serves them to the charts.
    /// </summary>
    public interface IChartDataSource
    {
        string FileName { get; }
        string UnderlyingClass { get; }
        bool IsComplete { get; }
        IChartDataSource ParentDataSource { get; }
        ChartFlavour[] GetChartFlavours();
        ChartFlavour[] GetZedFlavours(int iFlavour, GetChartType chartType);
        ChartData GetChartData(int iFlavour, GetChartType chartType, AxisType axisType, int iZed, int iOptions);
        ChartData GetChartData(GetChartDataInfo info, ref int iSourceId);
        RectangleF GetChartExtent(int iFlavour, GetChartType chartType, AxisType axisType, int iZed);
        int GetXCount(int iFlavour, GetChartType chartType, int iZed);
        string GetXAxisCaption(int iFlavour, GetChartType chartType);
        string GetYAxisCaption(int iFlavour, GetChartType chartType);
        string GetFlavourCaption(GetChartDataInfo info, ref int iSourceId, ref double dPrimary, ref double dSecondary);
        List<string> Tools(int iFlavour, double dZed);
        List<KeyValuePair<string, VolatileData>> FunctionSettings(int iFlavour, double dZed);
        void UpdateFunctionSettings(Guid id, int iFlavour, string sClass, VolatileData vData, int iIndex, int iOptions);
        object RemoteInvoke(string sMethod, params object[] args);
    }

    /// <summary>
    /// A data source that offers drag hotspots (peak start and end cursors) on its charts.
    /// </summary>
    public interface IChartHotSpotController
    {
        /// <summary>A click on one of the source's hotspots; true when it acted on it.</summary>
        bool HotSpotSelected(Form parent, int iFlavour, object hotspot);
        /// <summary>How far a hotspot may be dragged (data units) and the hint to show.</summary>
        bool GetDragRange(Form parent, int iFlavour, object hotspot, ref RectangleF range, ref string hint);
        /// <summary>A dragged hotspot was dropped at a chart position.</summary>
        void HotSpotDropped(Form parent, int iFlavour, object hotspot, double x, double y);
    }

    /// <summary>
    /// A processing tool run step by step on a chart.
    /// </summary>
    public interface IChartTool
    {
        ChartToolStep NextStep(ChartToolData data, ref string sNextStepName, ref string sNextStepHint);
    }

    /// <summary>
    /// What a chart hands a tool at each step.
    /// </summary>
    public class ChartToolData
    {
        public IChartDataSource DataSource;
        public int Flavour;
        public ChartToolStep ToolStep;
        public double X_Coord;
        public double Y_Coord;
        public double Extra;
        public AxisType X_AxisType;
    }

    /// <summary>
    /// Decides which peaks of a chart are shown from the region-of-interest filter: a peak
    /// whose note names a region hidden in the filter is not shown.
    /// </summary>
    public class GroupFilter
    {
        private readonly ChartData m_chartData;
        private readonly Dictionary<string, bool> m_filter;

        public GroupFilter(IChartDataSource dataSource, ChartData chartData, Dictionary<string, bool> filter)
        {
            m_chartData = chartData;
            m_filter = filter ?? new Dictionary<string, bool>();
        }

        public bool ShowGroup(int index)
        {
            string region;
            if (m_chartData == null || m_chartData.arrNotes == null || index < 0 || index >= m_chartData.arrNotes.Length ||
                m_chartData.arrNotes[index] == null || !m_chartData.arrNotes[index].mapNote.TryGetValue("Region", out region))
                return true;
            bool show;
            return !m_filter.TryGetValue(region, out show) || show;
        }
    }

    /// <summary>
    /// A retention window round an expected retention time.
    /// </summary>
    public class RetentionWindow
    {
        public double Left;
        public double Right;

        public RetentionWindow() { }

        public RetentionWindow(double left, double right)
        {
            Left = left;
            Right = right;
        }
    }

    /// <summary>
    /// A qualifier ion of an identification.
    /// </summary>
    public class Ion
    {
        public double Mass;
        public double Ratio;
    }

    public delegate void MethodChangedEventHandler(object sender, VolatileData newVData);

}

namespace Norrato.TOFDS
{
    /// <summary>
    /// Carries a value that failed validation; a handler may replace Value.
    /// </summary>
    public class ValidationFailedEventArgs : EventArgs
    {
        public string Value;
        public string OriginalValue;

        public ValidationFailedEventArgs(string value, string originalValue)
        {
            Value = value;
            OriginalValue = originalValue;
        }

        /// <summary>The value before the change (the instrument pages' name for OriginalValue).</summary>
        public string OldValue { get { return OriginalValue; } }
    }

    public delegate void ValidationFailedEventHandler(object sender, ValidationFailedEventArgs e);
}

namespace Norrato.TOFDS.GlobalObject
{



    /// <summary>
    /// A tool window floating over a chart.
    /// </summary>
    public class OverlayPanel : Form
    {
        public OverlayPanel()
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }
    }

    /// <summary>
    /// Message boxes of the application.
    /// </summary>
    public class MessageBoxEx : IDisposable
    {
        public void Dispose() { }

        public DialogResult Show(IWin32Window owner, string caption, string text)
        {
            Tracer.Info(caption + ": " + text);
            return MessageBox.Show(owner, text, caption);
        }
    }

    /// <summary>
    /// The cursors of the charts.
    /// </summary>
    public static class CustomCursors
    {
        public static readonly Cursor PeakStart = Cursors.PanWest;
        public static readonly Cursor PeakEnd = Cursors.PanEast;

        /// <summary>A cursor drawn from a bitmap with its hot spot.</summary>
        public static Cursor CreateCursor(Bitmap bmp, Point hotSpot)
        {
            try
            {
                return new Cursor(bmp.GetHicon());
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
                return Cursors.Hand;
            }
        }

        public static void DestroyCursor(Cursor cursor)
        {
            if (cursor != null && cursor != PeakStart && cursor != PeakEnd && cursor != Cursors.Hand)
                cursor.Dispose();
        }
    }

    /// <summary>
    /// Puts several formats of one copy on the clipboard together.
    /// </summary>
    public static class NativeClipboard
    {
        private static DataObject m_data = new DataObject();

        public static void Empty()
        {
            m_data = new DataObject();
            try
            {
                Clipboard.Clear();
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        public static void SetData(string format, object data)
        {
            m_data.SetData(format, data);
            try
            {
                Clipboard.SetDataObject(m_data, true);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
    }

    /// <summary>
    /// Reads the export table of a Windows DLL file.
    /// </summary>
    public static class PortableExecutable
    {
        /// <summary>
        /// The names the DLL exports; empty when the file is not a PE image or exports none.
        /// </summary>
        public static string[] DLLExportNames(string fileName)
        {
            List<string> names = new List<string>();
            using (BinaryReader br = new BinaryReader(File.OpenRead(fileName)))
            {
                Stream s = br.BaseStream;
                if (s.Length < 64 || br.ReadUInt16() != 0x5A4D)
                    return names.ToArray();
                s.Position = 0x3C;
                uint peOffset = br.ReadUInt32();
                s.Position = peOffset;
                if (br.ReadUInt32() != 0x00004550)
                    return names.ToArray();
                br.ReadUInt16();                                  // machine
                int sectionCount = br.ReadUInt16();
                s.Position += 12;
                int optionalSize = br.ReadUInt16();
                br.ReadUInt16();                                  // characteristics
                long optionalStart = s.Position;
                bool pe32Plus = br.ReadUInt16() == 0x20B;
                s.Position = optionalStart + (pe32Plus ? 112 : 96);
                uint exportRva = br.ReadUInt32();
                if (exportRva == 0)
                    return names.ToArray();
                long sectionTable = optionalStart + optionalSize;
                Func<uint, long> rvaToOffset = rva =>
                {
                    for (int i = 0; i < sectionCount; i++)
                    {
                        s.Position = sectionTable + i * 40 + 8;
                        uint virtualSize = br.ReadUInt32();
                        uint virtualAddress = br.ReadUInt32();
                        br.ReadUInt32();
                        uint rawPointer = br.ReadUInt32();
                        if (rva >= virtualAddress && rva < virtualAddress + Math.Max(virtualSize, 1))
                            return rawPointer + (rva - virtualAddress);
                    }
                    return -1;
                };
                long exportOffset = rvaToOffset(exportRva);
                if (exportOffset < 0)
                    return names.ToArray();
                s.Position = exportOffset + 24;
                uint nameCount = br.ReadUInt32();
                s.Position = exportOffset + 32;
                uint namesRva = br.ReadUInt32();
                long namesOffset = rvaToOffset(namesRva);
                for (uint i = 0; i < nameCount && namesOffset >= 0; i++)
                {
                    s.Position = namesOffset + i * 4;
                    long nameOffset = rvaToOffset(br.ReadUInt32());
                    if (nameOffset < 0)
                        continue;
                    s.Position = nameOffset;
                    List<byte> bytes = new List<byte>();
                    byte b;
                    while (s.Position < s.Length && (b = br.ReadByte()) != 0)
                        bytes.Add(b);
                    names.Add(System.Text.Encoding.ASCII.GetString(bytes.ToArray()));
                }
            }
            return names.ToArray();
        }
    }
}

namespace Norrato.TOFDS.GlobalObject
{
    /// <summary>
    /// Drawing helpers on Graphics.
    /// </summary>
    public static class GraphicsDrawing
    {
        /// <summary>Text with an outline, readable on any background.</summary>
        public static void DrawOutlinedString(this Graphics g, string text, Font font, Brush fill, Brush outline, PointF pt, double angle = 0.0)
        {
            Norrato.TOFDS.Data.Primitives.GraphicsExtension.DrawOutlinedString(g, text, font, fill, outline, pt, angle);
        }
    }
}
