namespace Norrato.TOFDS.UserInterface.UserControls
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;

	using GLOBAL_TYPES = Norrato.TOFDS.Interop.TOFInterop;
	using Norrato.TOFDS.Interop;
	using Norrato.TOFDS.GlobalObject;
	using Norrato.TOFDS.TracerUtils;

	
	public partial class TOFDSChart : System.Windows.Forms.UserControl
	{
		

		/// <summary>
		/// Enumeration representing all user configurable items.
		/// These values must not change once released, new values should be appended.
		/// </summary>
		internal enum UserConfigurableItem
		{
			/// <summary>
			/// Members take implicit values counting up from zero, so inserting or reordering one
			/// shifts every later value.
			/// </summary>
			DisplayAnnotation,
			DisplayMassAnnotation,
			MassAnnotationFormat,
			VerticalMassAnnotation,
			DisplayRT,
			PeakAnnotationFormat,
			VerticalRT,
			DisplayCompoundName,
			CompoundAnnotationFormat,
			VerticalCompoundName,
			RestrictRelativeScale,
			LabelStackedGraphs,
			DisplayWarningFlags,
			DisplayQueryFlags,
			DisplayInfoFlags,
			DisplayBaseLine,
			DisplayStartStopMarkers,
			UseBlackBackground,
			UseBlackBackgroundHeatmap,
			UseBlackBackgroundIonmap,
			UnknownPeakAnnotationThreshold,
			KnownPeakAnnotationThreshold,
			MassAnnotationThreshold,
			VerticalGridLines,
			HorizontalGridLines,
			ShowCrosshairs,
			EnablePeakTooltips,
			PointHeatmap,
			ChartClipboardWidth,
			ChartClipboardHeight,
			ChartClipboardSMQuality,
			ChartClipboardFormat,
			ChartClipboardMaintainAspectRatio,
			SplineMode,
			SwapIONMapAxes,
			Default1trAxis,
			Default2trAxis,
			ShowClosestMass,
			HighlightNearestPeak,
			MassChannelWidth,
			GCxGCCrossSections,
			GCxGCContours,
			GCxGCNormalise,
			GCxGCInterpolation
		}

	}

	/// <summary>Special implementation of a panel that overrides the OnPaintBackground event and prevents any default painting. Used in TOFDSChart.cs.</summary>
	public class ChartPanel : Panel
	{
		/// <summary>Dummy event, do nothing.</summary>
		protected override void OnPaintBackground(PaintEventArgs e) {}
	}


	/// <summary>
	/// Event arguments information
	/// </summary>
	public class DefaultToolSelectedEventArgs : EventArgs
	{
		/// <summary>
		/// All fields are public and writable, so a handler can change the values seen by handlers
		/// that run after it.
		/// </summary>
		public IChartDataSource DataSource;
		public int Flavour;
		public double X;
		public double Y;
		public AxisType X_AxisType;

		public DefaultToolSelectedEventArgs(IChartDataSource dataSource, int iFlavour,
											double dX, double dY, AxisType _xAxisType)
		{
			DataSource = dataSource;
			Flavour = iFlavour;
			X = dX;
			Y = dY;
			X_AxisType = _xAxisType;
		}
	}

	/// <summary>Event arguments information relating to nearest chart indicies within the currently
	/// selected chart. Used to reduce the amount of event notifications required when scrolling.</summary>
	public class NearestIndicesEventArgs : EventArgs
	{
		/// <summary>Internal storage of nearest peak index within the current chart.</summary>
		private int m_PeakIndex;
		/// <summary>Internal storage of nearest scan index within the current chart.</summary>
		private int m_ScanIndex;
		/// <summary>Internal storage of number of peaks in current chart.</summary>
		private int m_PeakCount;
		/// <summary>Internal storage of number of scans in current chart.</summary>
		private int m_ScanCount;
		/// <summary>Internal storage of current required retention time.</summary>
		private RetentionTimeData m_RetentionTime;
		/// <summary>Internal flag to indicate whether any data has been modified.</summary>
		private bool m_Modified;

		/// <summary>Property accessor for the nearest peak index.</summary>
		public int PeakIndex
		{
			get { return m_PeakIndex; }
			// The flag is set only when the value actually differs, so reassigning the same index
			// leaves IsModified unchanged.
			set { if (m_PeakIndex != value) { m_PeakIndex = value; m_Modified = true; } }
		}

		/// <summary>Property accessor for the nearest scan index.</summary>
		public int ScanIndex
		{
			get { return m_ScanIndex; }
			// Same rule as PeakIndex: repeated identical values do not mark the data as modified.
			set { if (m_ScanIndex != value) { m_ScanIndex = value; m_Modified = true; } }
		}

		/// <summary>Property accessor for the peak count.</summary>
		public int PeakCount
		{
			get { return m_PeakCount; }
			// Setting a count of zero makes HasPeaks false without clearing PeakIndex.
			set { if (m_PeakCount != value) { m_PeakCount = value; m_Modified = true; } }
		}

		/// <summary>Property accessor for the scan count.</summary>
		public int ScanCount
		{
			get { return m_ScanCount; }
			// Setting a count of zero makes HasScans false without clearing ScanIndex.
			set { if (m_ScanCount != value) { m_ScanCount = value; m_Modified = true; } }
		}

		/// <summary>Property accessor for the IsModified flag.</summary>
		public bool IsModified { get { return m_Modified; } }

		/// <summary>Returns true if the chart contains peaks, false otherwise.</summary>
		public bool HasPeaks { get { return (m_PeakCount > 0); } }

		/// <summary>Returns true if the chart contains scans, false otherwise.</summary>
		public bool HasScans { get { return (m_ScanCount > 0); } }

		/// <summary>Retrieve or set the current required retention time.</summary>
		public RetentionTimeData RetentionTime
		{
			get
			{
				return m_RetentionTime;
			}
			set
			{
				// Needed only as the ref argument for IsSameAs; the result is not read here.
				RetentionTimeChange change = 0;
				// If the two retention times compare as the same, nothing is copied and the flag
				// keeps its previous state.
				if (!m_RetentionTime.IsSameAs(value, ref change))
				{
					// The stored instance is updated through Copy rather than by replacing the
					// reference with the caller's object.
					m_RetentionTime.Copy(value);
					m_Modified = true;
				}
			}
		}

		/// <summary>Default constructor.</summary>
		public NearestIndicesEventArgs() { Reset(); }

		/// <summary>Reset the stored information.</summary>
		public void Reset()
		{
			// Fields are written directly so that resetting does not set the modified flag; a
			// fresh instance reports no change until a setter receives a different value.
			m_ScanCount = 0;
			m_PeakCount = 0;
			m_ScanIndex = 0;
			m_PeakIndex = 0;
			m_RetentionTime = new RetentionTimeData();
			// Cleared last, after the retention time has been replaced.
			m_Modified = false;
		}

		/// <summary>Mark all data as stored.</summary>
		public void Save() { m_Modified = false; }
	}


	/// <summary>Event arguments for retention time changed event.</summary>
	public class RetentionTimeChangedEventArgs : EventArgs
	{
		/// <summary>New retention time.</summary>
		public RetentionTimeData RetentionTime;

		/// <summary>Constructor.</summary>
		public RetentionTimeChangedEventArgs(RetentionTimeData _retentionTime) { RetentionTime = _retentionTime; }
	}


	/// <summary>
	/// Event arguments information for a value selected from the graph
	/// </summary>
	public class ChartValueSelectedEventArgs : EventArgs
	{

		/// <summary>
		/// The fields are public and writable, so later handlers see any change an earlier handler
		/// makes.
		/// </summary>
		public IChartDataSource DataSource;
		public int Flavour;
		public RetentionTimeData RequiredTime;
		public RectangleF ZedRange;
		/// <summary>True if hotspot links are enabled and mouse is affinity of hotspot link</summary>
		public bool IsHotspotLink;

		/// <summary>
		/// Flag to indicate that the event is the result of mouse move, or track event, as opposed to
		/// number of possible consequences of misc Pro3 UI activity such as chart selection.
		/// </summary>
		public bool IsMouseMoving;



		/// <summary>
		/// True if the peak annotation is supposed to be the underlying peak
		/// </summary>
		public bool Underlying;


		/// <summary> retention time, convenience function for calclualations </summary>
		public double RT { get { return RequiredTime.Total1tr2tr; } }

		/// <summary>
		/// Underlying is not set here and stays false unless it is assigned after construction.
		/// </summary>
		public ChartValueSelectedEventArgs(IChartDataSource _dataSource, int _iFlavour, RetentionTimeData _retentionTime,
										   RectangleF _zedRange, bool _isHotspotLink, bool _IsMouseMoving)
		{
			DataSource = _dataSource;
			Flavour = _iFlavour;
			RequiredTime = _retentionTime;
			ZedRange = _zedRange;
			IsHotspotLink = _isHotspotLink;
			IsMouseMoving = _IsMouseMoving;
		}
	}

	/// <summary>
	/// Event arguments for Overlap changed event.
	/// </summary>
	public class OverlapChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The image is held by reference, so disposing it elsewhere affects every handler that
		/// reads this field.
		/// </summary>
		public System.Drawing.Image OverlapImage;

		public OverlapChangedEventArgs(System.Drawing.Image imgOverlap)
		{
			OverlapImage = imgOverlap;
		}
	}

	/// <summary>
	/// Event arguments for Zoom changed event.
	/// </summary>
	public class ZoomChangedEventArgs : EventArgs
	{
		public System.Drawing.RectangleF ZoomRect;
		
		/// <summary>Whether the the zoomed version should be cached</summary>
		public bool StoreZoom = true;

		/// <summary>
		/// With this constructor StoreZoom keeps its default of true.
		/// </summary>
		public ZoomChangedEventArgs(System.Drawing.RectangleF r){ ZoomRect= r; }
		
		public ZoomChangedEventArgs(System.Drawing.RectangleF r, bool bStoreZoom){ ZoomRect= r; StoreZoom = bStoreZoom; }
	}

	public class ToolCompleteEventArgs : EventArgs
	{
		public IChartTool Tool;
		
		public ToolCompleteEventArgs(IChartTool tool){ Tool = tool; }
	}

	public class AdjustCrossSectionEventArgs : EventArgs
	{
		public object Key;
		public double Value;
		public double Extent;
		/// <summary>
		/// Handled starts false on every instance and the constructor does not change it.
		/// </summary>
		public bool Handled = false;
		public AdjustCrossSectionEventArgs(object key, double dVal, double dExt)
		{
			Key = key;
			Value = dVal;
			Extent = dExt;
		}
	}

}
