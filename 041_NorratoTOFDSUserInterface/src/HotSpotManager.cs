namespace Norrato.TOFDS.UserInterface
{
    using System;
    using System.Collections.Generic;
    using global::System.Drawing;
    using System.Windows.Forms;
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// Data describing a single hotspot
    /// </summary>
    internal class HotspotData
    {
        /// <summary>
        /// The hotspot rectangle
        /// </summary>
        public RectangleF rectHotspot;
        /// <summary>
        /// dataSet or cross-section
        /// </summary>
        public object objData;
        /// <summary>
        /// The series data source object (may be null)
        /// </summary>
        public IChartDataSource dataSource;
        /// <summary>
        /// The flavour of the series
        /// </summary>
        public int iFlavour;
        /// <summary>
        /// The point where the connecting line goes
        /// </summary>
        public PointD ptAnchor;
    }

    /// <summary>
    /// Owns BmpCursor. Clear and RemoveCustomCursors dispose it, so the bitmap must not be used
    /// elsewhere.
    /// </summary>
    internal class CustomCursorHotspot
    {
        public Bitmap BmpCursor;
        public object Data;
        public Rectangle Bounds;
        public bool Vert;

        public CustomCursorHotspot(Bitmap b, object o, Rectangle r, bool v)
        {
            BmpCursor = b;
            Data = o;
            Bounds = r;
            Vert = v;
        }
    }

    /// <summary>
    /// A class encapsulating the creation and management of hotspots
    /// </summary>
    public partial class HotSpotManager : IDisposable
    {
        /// <summary>
        /// Fires when the user requests a vertical cross-section at the selected time.
        /// </summary>
        public event LockCrossSectionEventHandler LockCrossSection;

        /// <summary>
        /// Fires when the user requests that a cross-section of the appropriate type be removed.
        /// </summary>
        public event UnlockCrossSectionEventHandler UnlockCrossSection;

        /// <summary>
        /// Fires when the user selects an "edit" hotspot to edit a ChartTool region.
        /// </summary>
        public event ChartToolHotspotClickedClickedHandler ChartToolHotspotClicked;

        // The hotspot list
        private readonly List<HotspotData> m_hotSpots = new List<HotspotData>();
        /// <summary>
        /// -1 means no drag-and-drop hotspot is selected. Otherwise it is an index into m_hotSpots,
        /// which any later removal or Sort can shift.
        /// </summary>
        private int m_selectedDragAndDropIndex = -1;

        public int SelectedDragAndDropIndex
        {
            get { return m_selectedDragAndDropIndex; }
            set { m_selectedDragAndDropIndex = value; }
        }

        #region IDisposable pattern

        public void Dispose()
        {
            // Dispose only calls Clear, so chart tool hotspots survive disposal.
            Clear();
        }

        #endregion
        
        /// <summary>
        /// Removes all hotspot information.
        /// </summary>
        public void Clear()
        {
            lock (m_hotSpots)
            {
                // Removals are collected first, because removing from a List inside its foreach
                // throws InvalidOperationException.
                Stack<HotspotData> removeList = new Stack<HotspotData>();
                foreach (var kvp in m_hotSpots)
                {
                    // Bitmaps are disposed for every cursor entry before it is dropped. Chart tool
                    // entries hold no bitmap.
                    if (typeof(CustomCursorHotspot).IsInstanceOfType(kvp.objData))
                    {
                        ((CustomCursorHotspot)kvp.objData).BmpCursor.Dispose();
                    }

                    if (typeof(KeyValuePair<Bitmap, object>).IsInstanceOfType(kvp.objData))
                    {
                        ((KeyValuePair<Bitmap, object>)kvp.objData).Key.Dispose();
                    }

                    // Chart tool hotspots are kept; all others are removed
                    if (!typeof(ChartToolHotspotEventArgs).IsInstanceOfType(kvp.objData))
                        removeList.Push(kvp);
                }
                while (removeList.Count > 0)
                    m_hotSpots.Remove(removeList.Pop());
            }
        }

        /// <summary>
        /// Add an annotation hotspot
        /// </summary>
        public void AddAnnotationHotSpot(IChartDataSource _dataSource, int _chartFlavourId, KeyValuePair<RectangleF, AnnotationData> _annotation)
        {
            // Annotations without hotspot data get no hotspot.
            if (_annotation.Value.hotspotData != null)
                Add(_dataSource, _chartFlavourId, _annotation.Value.hotspotData, _annotation.Key, _annotation.Value.ptAnchor);
        }

        /// <summary>
        /// Add a peak hotspot
        /// </summary>
        public void AddPeakHotSpot(IChartDataSource _dataSource, int _chartFlavourId, object _objData, RectangleF _hotspotRectangle, PointD _hotspotAnchorPoint)
        {
            Add(_dataSource, _chartFlavourId, _objData, _hotspotRectangle, _hotspotAnchorPoint);
        }

        /// <summary>
        /// Add a tool tip hotspot
        /// </summary>
        public void AddToolTipHotSpot(object _objData, RectangleF _hotspotRectangle, PointD _hotspotAnchorPoint)
        {
            Add(_objData, _hotspotRectangle, _hotspotAnchorPoint);
        }

        /// <summary>
        /// Add a flag hotspot
        /// </summary>
        public void AddFlagHotSpot(object _objData, RectangleF _hotspotRectangle, PointD _hotspotAnchorPoint)
        {
            Add(_objData, _hotspotRectangle, _hotspotAnchorPoint);
        }

        /// <summary>
        /// Adds the lock cross section hotspot.
        /// </summary>
        public void AddLockCrossSectionHotSpot(RectangleF _hotspotRectangle, double _hotspotCoord, bool _vertical)
        {
            // Lock hotspots carry no data source, flavour or anchor. Only the LockCrossSection
            // subscription makes them count in HasDataHotSpot.
            HotspotData hs = new HotspotData();
            hs.objData = new LockCrossSectionEventArgs(_hotspotCoord, _vertical);
            hs.rectHotspot = _hotspotRectangle;
            m_hotSpots.Add(hs);
        }

        /// <summary>
        /// Adds the unlock cross section hotspot.
        /// </summary>
        public void AddUnlockCrossSectionHotSpot(RectangleF _hotspotRectangle, object _hotspotKey)
        {
            HotspotData hs = new HotspotData();
            hs.objData = new UnlockCrossSectionEventArgs(_hotspotKey);
            hs.rectHotspot = _hotspotRectangle;
            m_hotSpots.Add(hs);
        }

        /// <summary>
        /// Add a custom cursor hotspot
        /// </summary>
        public void AddCustomCursorHotSpot(IChartDataSource _dataSource, int _chartFlavourId, object _objData, RectangleF _hotspotRectangle, PointD _hotspotAnchorPoint)
        {
            Add(_dataSource, _chartFlavourId, _objData, _hotspotRectangle, _hotspotAnchorPoint);
        }

        /// <summary>
        /// Adds the edit chart tool hot spot.
        /// </summary>
        /// <param name="_pointSet">The point set object.</param>
        /// <param name="_hintRectangle">The hint rectangle.</param>
        /// <returns>A bool indicating whether this spot was added or modified</returns>
        public bool AddEditChartToolHotSpot(object _pointSet, RectangleF _hintRectangle)
        {
            // At most one chart tool hotspot is kept. An existing one is replaced, not duplicated.
            bool isAdd = false;
            lock (m_hotSpots)
            {
                int iPos;
                for (iPos = 0; iPos < m_hotSpots.Count; ++iPos)
                {
                    if (m_hotSpots[iPos].objData is ChartToolHotspotEventArgs)
                    {
                        m_hotSpots[iPos].objData = new ChartToolHotspotEventArgs(_pointSet);
                        m_hotSpots[iPos].rectHotspot = _hintRectangle;
                        break;
                    }
                }
                // iPos reaches Count only when no chart tool entry was found.
                if (iPos == m_hotSpots.Count)
                {
                    HotspotData hs = new HotspotData();
                    hs.objData = new ChartToolHotspotEventArgs(_pointSet);
                    hs.rectHotspot = _hintRectangle;
                    m_hotSpots.Add(hs);
                    isAdd = true;
                }
            }
            return isAdd;
        }

        /// <summary>
        /// Removes the edit chart tool hot spot.
        /// </summary>
        public void RemoveEditChartToolHotSpot()
        {
            lock (m_hotSpots)
            {
                Stack<HotspotData> removeList = new Stack<HotspotData>();
                foreach (HotspotData hs in m_hotSpots)
                {
                    if (hs.objData is ChartToolHotspotEventArgs)
                        removeList.Push(hs);
                }
                while (removeList.Count > 0)
                    m_hotSpots.Remove(removeList.Pop());
            }

            // All ChartToolHotspotClicked subscribers are also dropped. Until one is attached
            // again, HasDataHotSpot ignores chart tool spots.
            ChartToolHotspotClicked = null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has subscribers to the LockCrossSection event.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has lock cross section subscription; otherwise, <c>false</c>.
        /// </value>
        public bool HasLockCrossSectionSubscription
        {
            get { return LockCrossSection != null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has subscribers to the UnlockCrossSection event.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has unlock cross section subscription; otherwise, <c>false</c>.
        /// </value>
        public bool HasUnLockCrossSectionSubscription
        {
            get { return UnlockCrossSection != null; }
        }

        /// <summary>
        /// Check if at least one data hotspot covers specified point
        /// </summary>
        /// <param name="_pointToCheck">point to check</param>
        public bool HasDataHotSpot(Point _pointToCheck)
        {
            lock (m_hotSpots)
            {
                int iPos;

                for (iPos = 0; iPos < m_hotSpots.Count; ++iPos)
                {
                    // A covering spot counts only if its data source has a non-empty
                    // UnderlyingClass, or its action type has a subscriber. Tool tip and flag
                    // spots have no data source.
                    if (m_hotSpots[iPos].rectHotspot.Contains(_pointToCheck) &&
                        ((m_hotSpots[iPos].dataSource != null && !string.IsNullOrEmpty(m_hotSpots[iPos].dataSource.UnderlyingClass)) ||
                        (typeof(LockCrossSectionEventArgs).IsInstanceOfType(m_hotSpots[iPos].objData) && LockCrossSection != null) ||
                        (typeof(UnlockCrossSectionEventArgs).IsInstanceOfType(m_hotSpots[iPos].objData) && UnlockCrossSection != null) ||
                        (m_hotSpots[iPos].objData is ChartToolHotspotEventArgs && ChartToolHotspotClicked != null)))
                        break;
                }
                // The loop runs to Count only when nothing matched.
                return (iPos != m_hotSpots.Count);
            }
        }


        /// <summary>
        /// Check if at least one hotspot covers specified point and send back the hotspot
        /// </summary>
        /// <param name="_pointToCheck">point to check</param>
        internal HotspotData CheckToGetHotSpotData(Point _pointToCheck)
        {
            HotspotData retVal = null;
            lock (m_hotSpots)
            {
                // The first covering entry in list order wins, so after Sort the entry with the
                // highest anchor Y is taken.
                for (int i = 0; i < m_hotSpots.Count; ++i)
                {
                    if (m_hotSpots[i] != null && m_hotSpots[i].rectHotspot.Contains(_pointToCheck))
                    {
                        retVal = m_hotSpots[i];
                        // Only cursor pairs and custom cursors are draggable, and the selection
                        // follows the hit. With no hit at all, the selection is left unchanged.
                        if (typeof(KeyValuePair<Cursor, double>).IsInstanceOfType(retVal.objData) || typeof(CustomCursorHotspot).IsInstanceOfType(retVal.objData))
                            SelectedDragAndDropIndex = i;
                        else
                            SelectedDragAndDropIndex = -1;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Check if at least one line scan defined by specified point on the current chart exists,
        /// then send back the anchor X point associated with it.
        /// </summary>
        /// <param name="_mousePointToCheck">The mouse point to check.</param>
        /// <param name="_anchorX">The anchor X point in paint coordinates.</param>
        internal void CheckToGetXAnchor(Point _mousePointToCheck, ref double _anchorX)
        {
            lock (m_hotSpots)
            {
                for (int i = 0; i < m_hotSpots.Count; ++i)
                {
                    // With no hit, _anchorX keeps the caller's value.
                    if (m_hotSpots[i].rectHotspot.Contains(_mousePointToCheck))
                    {
                        _anchorX = m_hotSpots[i].ptAnchor.X;
                        break;
                    }
                }
            }
        }

        internal object CheckToGetDragRange(Form _parentForm, Point _currentMousePos, ref RectangleF _dragRange, ref string _dragHint)
        {
            object returnHS = null;
            HotspotData hsd = CheckToGetHotSpotData(_currentMousePos);
            if (hsd != null)
            {
                if (typeof(KeyValuePair<Cursor,double>).IsInstanceOfType(hsd.objData))
                {
                    if (GetDragRange(_parentForm, hsd, hsd.objData, ref _dragRange, ref _dragHint))
                        returnHS = hsd.objData;
                }
                else if (typeof(CustomCursorHotspot).IsInstanceOfType(hsd.objData))
                {
                    CustomCursorHotspot hs = (CustomCursorHotspot)hsd.objData;
                    // The range is found from the wrapped Data, but the wrapper itself is
                    // returned, matching what CheckToGetHotSpotData selected.
                    if (GetDragRange(_parentForm, hsd, hs.Data, ref _dragRange, ref _dragHint))
                        returnHS = hsd.objData;
                }
            }

            // Null when nothing is hit, the hit is not draggable, or no range was found.
            return returnHS;
        }

        /// <summary>
        /// Sorts the hotspots by anchor y.
        /// </summary>
        public void Sort()
        {
            m_hotSpots.Sort(SortHotspotsByAnchorY);
        }

        /// <summary>
        /// Removes the custom cursors from the hotspot list.
        /// </summary>
        public void RemoveCustomCursors()
        {
            lock (m_hotSpots)
            {
                for (int i = 0; i < m_hotSpots.Count; ++i)
                {
                    if (typeof(CustomCursorHotspot).IsInstanceOfType(m_hotSpots[i].objData))
                    {
                        ((CustomCursorHotspot)m_hotSpots[i].objData).BmpCursor.Dispose();
                        // Decrementing i revisits the slot the next entry just shifted into.
                        m_hotSpots.RemoveAt(i--);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the lock and unlock cross sections from the hotspot list.
        /// </summary>
        public void RemoveCrossSections()
        {
            lock (m_hotSpots)
            {
                for (int i = 0; i < m_hotSpots.Count; ++i)
                {
                    if (typeof(LockCrossSectionEventArgs).IsInstanceOfType(m_hotSpots[i].objData) || typeof(UnlockCrossSectionEventArgs).IsInstanceOfType(m_hotSpots[i].objData))
                    {
                        // Stepping back keeps the loop on the entry shifted into slot i.
                        m_hotSpots.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the chart tool hotspots from the hotspot list.
        /// </summary>
        public void RemoveChartToolHotspots()
        {
            lock (m_hotSpots)
            {
                for (int i = 0; i < m_hotSpots.Count; ++i)
                {
                    if (m_hotSpots[i].objData is ChartToolHotspotEventArgs)
                        m_hotSpots.RemoveAt(i--);
                }
            }
        }
       
        private void Add(object _objData, RectangleF _hotspotRectangle, PointD _hotspotAnchorPoint)
        {
            // A null data source and flavour -1 mark hotspots that belong to no series.
            Add(null, -1, _objData, _hotspotRectangle, _hotspotAnchorPoint);
        }

        private void Add(IChartDataSource _dataSource, int _chartFlavourId, object _objData, RectangleF _hotspotRectangle, PointD _hotspotAnchorPoint)
        {
            HotspotData hs = new HotspotData();
            hs.dataSource = _dataSource;
            hs.iFlavour = _chartFlavourId;
            hs.objData = _objData;
            hs.rectHotspot = _hotspotRectangle;
            hs.ptAnchor = _hotspotAnchorPoint;
            m_hotSpots.Add(hs);
        }
        
        /// <summary>
        /// Higher anchor Y sorts first. Null entries and missing anchors go last, and two such
        /// entries compare equal.
        /// </summary>
        private int SortHotspotsByAnchorY(HotspotData a, HotspotData b)
        {
            if ((a == null || (object)a.ptAnchor == null) && (b != null && (object)b.ptAnchor != null))
                return 1;
            else if ((b == null || (object)b.ptAnchor == null) && (a != null && (object)a.ptAnchor != null))
                return -1;
            else if ((a == null || (object)a.ptAnchor == null) && (b == null || (object)b.ptAnchor == null))
                return 0;

            if (a.ptAnchor.Y < b.ptAnchor.Y)
                return 1;
            else if (a.ptAnchor.Y > b.ptAnchor.Y)
                return -1;
            else
                return 0;
        }
    }

    public class LockCrossSectionEventArgs : EventArgs
    {
        /// <summary>
        /// Value that the cross section should be taken at
        /// </summary>
        public double Value;
        /// <summary>
        /// Whether or not the event was handled successfully.
        /// </summary>
        public bool Handled;
        /// <summary>
        /// True if the cross-section is vertical otherwise false
        /// </summary>
        public bool Vertical = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="LockCrossSectionEventArgs"/> class.
        /// </summary>
        /// <param name="dValue">Time value</param>
        /// <param name="bVert">True if vertical cross-section false otherwise</param>
        public LockCrossSectionEventArgs(double dValue, bool bVert)
        {
            this.Value = dValue;
            this.Vertical = bVert;
        }

        public override string ToString()
        {
            return "Add a " + (Vertical ? "vertical" : "horizontal") + " cross-section at this location";
        }
    }

    public class UnlockCrossSectionEventArgs : EventArgs
    {
        /// <summary>
        /// Hotspot key
        /// </summary>
        public object Key;
        /// <summary>
        /// Whether or not the event was handled successfully.
        /// </summary>
        public bool Handled;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnlockCrossSectionEventArgs"/> class.
        /// </summary>
        /// <param name="key">The hotspot key.</param>
        public UnlockCrossSectionEventArgs(object key)
        {
            this.Key = key;
        }

        public override string ToString()
        {
            return "Remove this cross-section";
        }
    }

    #region ChartToolHotspotEventArgs

    /// <summary>
    /// Not an EventArgs. Clear and RemoveEditChartToolHotSpot recognise chart tool spots by this
    /// type.
    /// </summary>
    public class ChartToolHotspotEventArgs
    {
        public object PointSetObject { get; set; }

        public ChartToolHotspotEventArgs(object _pointSet)
        {
            this.PointSetObject = _pointSet;
        }
    }

    #endregion

}
