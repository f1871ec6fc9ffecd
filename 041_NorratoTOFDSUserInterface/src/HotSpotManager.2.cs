namespace Norrato.TOFDS.UserInterface
{
    using System;
    using System.Collections.Generic;
    using global::System.Drawing;
    using System.Windows.Forms;
    using Norrato.TOFDS.GlobalObject;

    /// <summary>
    /// Selection and drag-and-drop of hotspots.
    /// </summary>
    public partial class HotSpotManager
    {
        /// <summary>
        /// Acts on a click at a point: a lock or unlock cross-section hotspot raises its event, a
        /// chart tool hotspot raises ChartToolHotspotClicked and a data hotspot is handed to its
        /// data source. Returns true when a hotspot took the click.
        /// </summary>
        public bool SelectHotSpot(Form _parentForm, Point _pointToCheck)
        {
            HotspotData hsd = CheckToGetHotSpotData(_pointToCheck);
            if (hsd == null)
                return false;

            if (hsd.objData is LockCrossSectionEventArgs && LockCrossSection != null)
            {
                LockCrossSectionEventArgs args = (LockCrossSectionEventArgs)hsd.objData;
                LockCrossSection(this, args);
                return args.Handled;
            }
            if (hsd.objData is UnlockCrossSectionEventArgs && UnlockCrossSection != null)
            {
                UnlockCrossSectionEventArgs args = (UnlockCrossSectionEventArgs)hsd.objData;
                UnlockCrossSection(this, args);
                return args.Handled;
            }
            if (hsd.objData is ChartToolHotspotEventArgs && ChartToolHotspotClicked != null)
            {
                ChartToolHotspotClicked(this, (ChartToolHotspotEventArgs)hsd.objData);
                return true;
            }
            if (hsd.dataSource is IChartHotSpotController)
                return ((IChartHotSpotController)hsd.dataSource).HotSpotSelected(_parentForm, hsd.iFlavour, hsd.objData);
            if (hsd.dataSource != null && !string.IsNullOrEmpty(hsd.dataSource.UnderlyingClass))
            {
                hsd.dataSource.RemoteInvoke("SelectHotSpot", hsd.iFlavour, hsd.objData);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the selected drag-and-drop hotspot at a chart position (retention time and
        /// base value): its data source is told where it went. The selection is cleared.
        /// </summary>
        public void SelectDragAndDropHotSpot(Form _parentForm, double _dRT, double _dBase)
        {
            HotspotData hsd = null;
            lock (m_hotSpots)
            {
                if (m_selectedDragAndDropIndex >= 0 && m_selectedDragAndDropIndex < m_hotSpots.Count)
                    hsd = m_hotSpots[m_selectedDragAndDropIndex];
                m_selectedDragAndDropIndex = -1;
            }
            if (hsd == null)
                return;
            object data = hsd.objData is CustomCursorHotspot ? ((CustomCursorHotspot)hsd.objData).Data : hsd.objData;
            if (hsd.dataSource is IChartHotSpotController)
                ((IChartHotSpotController)hsd.dataSource).HotSpotDropped(_parentForm, hsd.iFlavour, data, _dRT, _dBase);
        }

        /// <summary>
        /// Asks the hotspot's data source how far a drag may go (in data units) and what hint to
        /// show; false when the hotspot cannot be dragged.
        /// </summary>
        private bool GetDragRange(Form _parentForm, HotspotData _hsd, object _data, ref RectangleF _dragRange, ref string _dragHint)
        {
            IChartHotSpotController controller = _hsd.dataSource as IChartHotSpotController;
            if (controller == null)
                return false;
            return controller.GetDragRange(_parentForm, _hsd.iFlavour, _data, ref _dragRange, ref _dragHint);
        }
    }
}
