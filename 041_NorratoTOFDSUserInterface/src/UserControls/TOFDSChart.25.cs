/*
 * Completes an annotation gesture on the chart when a mouse button is released, picking one of
 * three branches from shared state. A non-empty m_meshSelectPoints means a mesh corner selection
 * is being built. m_bNewAnn means a new region is being drawn from a drag rectangle. m_annDragLine
 * with a current selection means an existing region is being edited through one of its hotspots.
 * Any branch that changes a region rebuilds the annotation overlay bitmap and repaints, and a
 * change touching a solvent region also forces every point set to redraw. Both gesture flags are
 * cleared at the end, so each release is handled only once.
 */
using System;

using System.Collections.Generic;



using System.Drawing;

using System.Drawing.Drawing2D;

using System.Drawing.Printing;


using System.IO;


using System.Windows.Forms;


using System.Xml.Linq;



using Norrato.TOFDS.Data;

using Norrato.TOFDS.Data.Interop;

using Norrato.TOFDS.GlobalObject;

using Norrato.TOFDS.GlobalObject.GlobalConstants;

using Norrato.TOFDS.TracerUtils;


using System.Windows.Threading;

using System.Windows.Input;



namespace Norrato.TOFDS.UserInterface.UserControls

{
    public partial class TOFDSChart : UserControl

    {

        /// <summary>
        /// Returns true when the release was used by an annotation gesture and false when it was
        /// not handled here.
        /// </summary>
        private bool OnAnnotationMouseUp(object _sender, System.Windows.Forms.MouseEventArgs _eventArgs)

        {

            // Stays false unless a branch below claims the event. If an exception is thrown, the
            // value it had at that moment is returned.
            bool bRet = false;



            try

            {

                Rectangle invBounds;

                bool bAnnChanged = false;

                bool bSolventChanged = false;

                Point pt = new Point(_eventArgs.X, _eventArgs.Y);



                // Mesh corner selection comes first, so while it is in progress the new-annotation
                // and drag branches are not reached.
                if (m_meshSelectPoints.Count > 0)

                {

                    if (m_nextAnnStyle != AnnotationStyle.Mesh)

                    {

                        // Hit-tests the release point and stores the vertex or segment index and
                        // the hotspot kind in fields. The edit branch further down reads those
                        // same fields.
                        RegionOfInterest roi = FindAnnotation(pt, out m_annLineIndex, out m_annLineHotspot);

                        if (roi != null && _eventArgs.Button == MouseButtons.Right)

                        {

                            // Right-clicking a vertex toggles it in the mesh selection.
                            if (m_annLineHotspot == HotspotTypes.htPoint)

                            {

                                VertexPoint pt1 = roi.Path[m_annLineIndex];

                                if (m_meshSelectPoints.Contains(pt1))

                                {

                                    // Once a corner is removed, the old path and contained points
                                    // no longer match the selection, so both are cleared. They are
                                    // rebuilt only when four corners are chosen again.
                                    m_meshSelectPoints.Remove(pt1);

                                    m_meshPath.Clear();

                                    m_meshContainedPoints.Clear();

                                }

                                else if (m_meshSelectPoints.Count < 4)

                                {

                                    // additionalpoints will hold every vertex of the group of
                                    // regions that are linked, through shared vertices, to the
                                    // first selected corner.
                                    List<VertexPoint> additionalpoints = new List<VertexPoint>();

                                    List<RegionOfInterest> subRois = new List<RegionOfInterest>();

                                    // Only one seed region is taken: the first one whose path
                                    // holds the first selected corner.
                                    foreach (RegionOfInterest subRoi in m_roiAllBounds)

                                    {

                                        if (subRoi.Path.Contains(m_meshSelectPoints[0]))

                                        {

                                            subRois.Add(subRoi);

                                            break;

                                        }

                                    }

                                    // subRois grows inside this loop, and Count is read again on
                                    // each pass, so regions found through shared vertices are
                                    // walked in turn. If A shares a vertex with B and B shares one
                                    // with C, starting from A adds B and then C.
                                    for (int i = 0; i < subRois.Count; i++)

                                    {

                                        for (int k = 0; k < subRois[i].Path.Count; k++)

                                        {

                                            if (!additionalpoints.Contains(subRois[i].Path[k]))

                                            {

                                                additionalpoints.Add(subRois[i].Path[k]);

                                            }

                                            foreach (RegionOfInterest subSubRoi in m_roiAllBounds)

                                            {

                                                if (!subRois.Contains(subSubRoi) && subSubRoi.Path.Contains(subRois[i].Path[k]))

                                                {

                                                    subRois.Add(subSubRoi);

                                                }

                                            }

                                        }

                                    }

                                    // The new vertex is added before the four-corner check, so
                                    // this click may be the one that completes the selection.
                                    m_meshSelectPoints.Add(pt1);

                                    if (m_meshSelectPoints.Count == 4)

                                    {

                                        // The four corners are reordered by ArrangeVertices.
                                        // Repeating the first corner at the end closes the loop
                                        // that is handed to ShortestPath.
                                        m_meshSelectPoints = ArrangeVertices(m_meshSelectPoints.ToArray());

                                        List<VertexPoint> lstPolyPoints = new List<VertexPoint>(m_meshSelectPoints);

                                        lstPolyPoints.Add(m_meshSelectPoints[0]);

                                        m_meshPath = ShortestPath(lstPolyPoints.ToArray(), false);

                                        // An empty path means the corners could not be joined, so
                                        // the fourth corner is dropped again and the selection
                                        // stays at three.
                                        if (m_meshPath.Count == 0)

                                        {

                                            m_meshSelectPoints.Remove(pt1);

                                        }

                                        else

                                        {

                                            // Vertices that lie on the path count as contained.
                                            // The k-- after RemoveAt keeps the index in step so
                                            // that the next vertex is not skipped.
                                            for (int k = 0; k < additionalpoints.Count; k++)

                                            {

                                                if (m_meshPath.Contains(additionalpoints[k]))

                                                {

                                                    m_meshContainedPoints.Add(additionalpoints[k]);

                                                    additionalpoints.RemoveAt(k--);

                                                }

                                            }

                                            // Each vertex that is not on the path is kept only if
                                            // it falls inside the polygon traced by the path.
                                            PolyGon pg = new PolyGon(RegionOfInterest.CreatePolyGon(m_meshPath));

                                            for (int i = 0; i < additionalpoints.Count; i++)

                                            {

                                                if (pg.IsContainedWithin(new PointD(additionalpoints[i].X, additionalpoints[i].Y)))

                                                {

                                                    m_meshContainedPoints.Add(additionalpoints[i]);

                                                }

                                            }

                                        }

                                    }

                                }

                                Invalidate();

                                bAnnChanged = true;

                                bRet = true;

                            }

                            else if (m_annLineHotspot == HotspotTypes.htLine || m_annLineHotspot == HotspotTypes.htRectangle2)

                            {

                                // Right-clicking a segment or the second rectangle hotspot of an
                                // existing region only records the current state for undo.
                                UpdateUndoFile();



                                bRet = true;

                            }

                        }

                        else if (roi != null && _eventArgs.Button == MouseButtons.Left)

                        {

                            if (m_annLineHotspot == HotspotTypes.htLine || m_annLineHotspot == HotspotTypes.htRectangle2)

                            {

                                UpdateUndoFile();

                                bRet = true;

                            }

                            else if (m_annLineHotspot == HotspotTypes.htPoint || m_annLineHotspot == HotspotTypes.htRectangle1)

                            {

                                // A left click on a vertex or on the first rectangle hotspot is
                                // consumed without changing anything.
                                bRet = true;

                            }

                        }

                    }

                }

                else if (m_bNewAnn && _eventArgs.Button == MouseButtons.Right)

                {

                    // The rectangle is normalised, so the drag direction does not matter. Starting
                    // at (100,50) and releasing at (40,80) gives X=40, Y=50, Width=60, Height=30.
                    Rectangle region = new Rectangle(

                        Math.Min(m_newAnnotationStartPoint.X, pt.X),

                        Math.Min(m_newAnnotationStartPoint.Y, pt.Y),

                        Math.Abs(m_newAnnotationStartPoint.X - pt.X),

                        Math.Abs(m_newAnnotationStartPoint.Y - pt.Y));



                    // Both sides must exceed NOAXCAPMARGIN. A smaller drag creates nothing but is
                    // still consumed, because bRet is set after this block.
                    if (region.Width > TOFDSChart.NOAXCAPMARGIN && region.Height > TOFDSChart.NOAXCAPMARGIN)

                    {

                        if (NextAnnotationStyle == AnnotationStyle.Mesh)

                        {

                            // The mesh corners are stored in world coordinates in the view order
                            // top-left, top-right, bottom-right, bottom-left. The scans below use
                            // index 0 and index 3.
                            m_meshSelectPoints = new List<VertexPoint>(new VertexPoint[] {

                                m_wt.ViewToWorldAPt(new Point(region.X, region.Y)),

                                m_wt.ViewToWorldAPt(new Point(region.Right, region.Top)),

                                m_wt.ViewToWorldAPt(new Point(region.Right, region.Bottom)),

                                m_wt.ViewToWorldAPt(new Point(region.Left, region.Bottom))});

                            PolyGon pg = new PolyGon(RegionOfInterest.CreatePolyGon(m_meshSelectPoints));



                            m_meshContainedPoints.Clear();

                            float fY;

                            bool bContained;

                            float modulationPeriod = CurrentGCxGCSettings.ModulationPeriod;

                            // Every vertex of every region is tested at its own Y and then at
                            // positions one modulation period apart. The first scan steps up while
                            // below corner 0's Y, and the second steps down while above corner 3's
                            // Y. With Y=2, a period of 3 and a corner-0 Y of 10, the first scan
                            // tests 2, 5 and 8.
                            foreach (RegionOfInterest subRoi in m_roiAllBounds)

                            {

                                foreach (VertexPoint pt1 in subRoi.Path)

                                {

                                    bContained = false;

                                    fY = pt1.Y;

                                    while (!bContained && fY < m_meshSelectPoints[0].Y)

                                    {

                                        bContained = pg.IsContainedWithin(new PointD(pt1.X, fY));

                                        if (bContained)

                                        {

                                            m_meshContainedPoints.Add(pt1);

                                            break;

                                        }

                                        // When the period is zero or negative, only the vertex's
                                        // own Y is tested, because the step could never end the
                                        // loop.
                                        if (modulationPeriod <= 0) break;

                                        fY += modulationPeriod;

                                    }

                                    fY = pt1.Y;

                                    // This scan runs only when the upward scan found no hit, so
                                    // one vertex is not added twice from the same region.
                                    while (!bContained && fY > m_meshSelectPoints[3].Y)

                                    {

                                        bContained = pg.IsContainedWithin(new PointD(pt1.X, fY));

                                        if (bContained)

                                        {

                                            m_meshContainedPoints.Add(pt1);

                                            break;

                                        }

                                        if (modulationPeriod <= 0) break;

                                        fY -= modulationPeriod;

                                    }

                                }

                            }

                            Invalidate();

                        }

                        else

                        {

                            // Any style other than Mesh becomes a new region with a fresh Guid key
                            // and a black border.
                            RegionOfInterest roiNew;



                            roiNew = new RegionOfInterest(m_wt);

                            roiNew.BorderColour = Color.Black;

                            roiNew.Key = Guid.NewGuid();

                            roiNew.Style = NextAnnotationStyle;



                            // An arrow keeps the actual start and release points rather than the
                            // normalised corners, so its direction follows the drag. It is marked
                            // open-ended.
                            if (NextAnnotationStyle == AnnotationStyle.Arrow)

                            {

                                roiNew.Path = new List<VertexPoint>(new VertexPoint[]

                                    {

                                        m_wt.ViewToWorldAPt(m_newAnnotationStartPoint),

                                        m_wt.ViewToWorldAPt(pt)

                                    });

                                roiNew.OpenEnded = true;

                            }

                            else

                            {

                                roiNew.Path = new List<VertexPoint>(new VertexPoint[]

                                    {

                                        m_wt.ViewToWorldAPt(new Point(region.X, region.Y)),

                                        m_wt.ViewToWorldAPt(new Point(region.Right, region.Top)),

                                        m_wt.ViewToWorldAPt(new Point(region.Right, region.Bottom)),

                                        m_wt.ViewToWorldAPt(new Point(region.Left, region.Bottom))

                                    });

                                if (NextAnnotationStyle == AnnotationStyle.Text)

                                {

                                    // A text annotation starts with a default rich-text body that
                                    // reads "untitled".
                                    roiNew.Text = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang2057{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17 untitled\\par\r\n}";

                                }

                            }

                            // The name chosen is the smallest positive number not already in use.
                            // With "Region of interest 1" and "Region of interest 3" present, the
                            // new region is named "Region of interest 2".
                            List<String> allNames = new List<string>(m_roiAllBounds.Count);

                            foreach (RegionOfInterest subRoi in m_roiAllBounds)

                            {

                                allNames.Add(subRoi.Name);

                            }

                            int i;

                            for (i = 1; allNames.Contains("Region of interest " + i.ToString()); i++) ;

                            roiNew.Name = "Region of interest " + i.ToString();

                            // The new region is appended and becomes the current selection, so the
                            // overlay rebuilt below centres on it.
                            m_roiAllBounds.Add(roiNew);

                            m_roiCurrentSelection = roiNew;

                        }

                        bAnnChanged = true;

                        UpdateUndoFile();

                    }

                    bRet = true;

                }

                else if (m_annDragLine && m_roiCurrentSelection != null)

                {

                    // Finishes a drag on the selected region. The hotspot recorded earlier decides
                    // between delete, properties, mesh selection and a vertex or segment edit.
                    if (_eventArgs.Button == MouseButtons.Left || _eventArgs.Button == MouseButtons.Right)

                    {

                        if (m_roiCurrentSelection != null)

                        {

                            // Invalidates the region's previous screen area, enlarged by 8 pixels
                            // and shifted by 3, together with its datum area, so that the old
                            // drawing is erased.
                            invBounds = m_roiCurrentSelection.Bounds;

                            invBounds.Inflate(8, 8);

                            invBounds.Offset(-3, -3);

                            Invalidate(invBounds);

                            Invalidate(m_roiCurrentSelection.InvDatum);

                            // At this point only a solvent region forces an overlay rebuild. The
                            // branches below can still set the flag.
                            bAnnChanged = m_roiCurrentSelection.IsSolvent;

                        }

                        // The third rectangle hotspot deletes the region. IsSolvent is read before
                        // the selection is set to null, and that order is required.
                        if (m_annLineHotspot == HotspotTypes.htRectangle3)

                        {

                            m_roiAllBounds.Remove(m_roiCurrentSelection);

                            UpdateUndoFile();

                            if (m_roiCurrentSelection.IsSolvent)

                            {

                                bSolventChanged = true;

                            }

                            m_roiCurrentSelection = null;

                            bAnnChanged = true;

                        }

                        else if (m_annLineHotspot == HotspotTypes.htRectangle4)

                        {

                            // The fourth rectangle hotspot opens a properties panel next to the
                            // first vertex. If the click was more than 7 pixels above that vertex,
                            // or more than 8 below it, the anchor moves one modulation period
                            // diagonally in world space.
                            AnnotationProperties ap = new AnnotationProperties();

                            Point drawAt = m_wt.WorldToViewAPt(m_roiCurrentSelection.Path[0]);

                            if (pt.Y < drawAt.Y - 7)

                            {

                                drawAt = m_wt.WorldToViewAPt(new VertexPoint(m_roiCurrentSelection.Path[0].X - CurrentGCxGCSettings.ModulationPeriod, m_roiCurrentSelection.Path[0].Y + CurrentGCxGCSettings.ModulationPeriod));

                            }

                            else if (pt.Y > drawAt.Y + 8)

                            {

                                drawAt = m_wt.WorldToViewAPt(new VertexPoint(m_roiCurrentSelection.Path[0].X + CurrentGCxGCSettings.ModulationPeriod, m_roiCurrentSelection.Path[0].Y - CurrentGCxGCSettings.ModulationPeriod));

                            }

                            ap.BlackBackground = UseBlackBackground();

                            ap.Dock = DockStyle.Fill; ;

                            ap.Name = "AnnotationProperties";

                            // The panel reports edits through these four events. They are handled
                            // by the chart's own handler methods.
                            ap.ApplyChangeToAll += new EventHandler(OnApplyAnnotationPropertiesToAll);

                            ap.ApplyChangeToMesh += new EventHandler(OnApplyAnnotationPropertiesToMesh);

                            ap.AnnotationChanged += new EventHandler(OnAnnotationPropertyChanged);

                            ap.AnnotationChangeComplete += new EventHandler(OnAnnotationChangeComplete);

                            OverlayPanel panel = new OverlayPanel();

                            panel.Size = new Size

                            {

                                Width = ap.Size.Width,

                                Height = ap.Size.Height

                            };

                            panel.Text = "Annotation properties";

                            // The panel is placed in screen coordinates, 7 pixels right of and 8
                            // pixels below the anchor.
                            panel.Location = PointToScreen(new Point(drawAt.X + 7, drawAt.Y + 8));

                            panel.Name = "AnnotationProperties";

                            panel.BackColor = SystemColors.GradientInactiveCaption;

                            panel.SuspendLayout();

                            panel.Controls.Add(ap);

                            this.SuspendLayout();

                            ap.Annotation = m_roiCurrentSelection;

                            // Records the solvent state from before the panel can change it.
                            m_bWasSolvent = m_roiCurrentSelection.IsSolvent;

                            panel.Visible = true;

                            panel.ResumeLayout(true);

                            this.ResumeLayout(true);

                            panel.Show();

                            panel.BringToFront();

                        }

                        else if (m_annLineHotspot == HotspotTypes.htPoint && _eventArgs.Button == MouseButtons.Right)

                        {

                            // Right-clicking a vertex of the selected region adds that vertex to
                            // the mesh selection. A non-empty list then routes later releases into
                            // the first branch.
                            m_meshSelectPoints.Add(m_roiCurrentSelection.Path[m_annLineIndex]);

                            bAnnChanged = true;

                            Invalidate();

                        }

                        else

                        {

                            // After a vertex or the second rectangle hotspot is dragged, the moved
                            // vertex snaps to a vertex of another region if one lies within 5 view
                            // pixels and is not already in this path.
                            if (m_annLineHotspot == HotspotTypes.htPoint | m_annLineHotspot == HotspotTypes.htRectangle2)

                            {

                                int index;

                                for (int ii = 0; ii < m_roiAllBounds.Count; ii++)

                                {

                                    if (m_roiAllBounds[ii] != m_roiCurrentSelection)

                                    {

                                        for (int iii = 0; iii < m_roiAllBounds[ii].Path.Count; iii++)

                                        {

                                            if (!m_roiCurrentSelection.Path.Contains(m_roiAllBounds[ii].Path[iii])

                                                && m_wt.ViewDistance(m_roiAllBounds[ii].Path[iii], m_roiCurrentSelection.Path[m_annLineIndex]) < 5)

                                            {

                                                // Inserting at the same index and then removing the
                                                // entry at index+1 swaps the old vertex for the
                                                // shared one in place.
                                                m_roiCurrentSelection.Path.Insert(m_annLineIndex, m_roiAllBounds[ii].Path[iii]);

                                                for (int iiii = 0; iiii < m_roiAllBounds.Count; iiii++)

                                                {

                                                    if (m_roiAllBounds[iiii] != m_roiCurrentSelection && iiii != ii)

                                                    {

                                                        // After the insert, index+1 holds the old vertex.
                                                        // Every other region that used it gets the same
                                                        // replacement, so no region keeps the old vertex.
                                                        if (0 <= (index = m_roiAllBounds[iiii].Path.IndexOf(m_roiCurrentSelection.Path[m_annLineIndex + 1])))

                                                        {

                                                            m_roiAllBounds[iiii].Path.Insert(index, m_roiAllBounds[ii].Path[iii]);

                                                            m_roiAllBounds[iiii].Path.RemoveAt(index + 1);

                                                        }

                                                    }

                                                }

                                                m_roiCurrentSelection.Path.RemoveAt(m_annLineIndex + 1);

                                                // Setting ii to Count and breaking ends both loops,
                                                // so at most one snap happens per release.
                                                ii = m_roiAllBounds.Count;

                                                break;

                                            }

                                        }

                                    }

                                }

                            }



                            if (m_roiCurrentSelection.IsSolvent)

                            {

                                bSolventChanged = true;

                            }



                            // Each region is re-sorted and then simplified. Any region that shares
                            // a vertex with the selection and is solvent marks the solvent state
                            // as changed.
                            for (int i = 0; i < m_roiAllBounds.Count; i++)

                            {

                                RegionOfInterest subRoi = m_roiAllBounds[i];

                                subRoi.SortBounds();

                                for (int k = 0; k < subRoi.Path.Count; k++)

                                {

                                    if (m_roiCurrentSelection.Path.Contains(subRoi.Path[k]) && subRoi.IsSolvent)

                                    {

                                        bSolventChanged = true;

                                    }

                                }



                                bool bChanged = true;

                                int oldCount = subRoi.Path.Count;

                                // Removes the middle vertex of any three consecutive vertices that
                                // lie on a line, repeating until a pass removes nothing. A path is
                                // never reduced to fewer than two vertices.
                                while (bChanged && subRoi.Path.Count > 2)

                                {

                                    bChanged = false;

                                    for (int ii = 0; ii < subRoi.Path.Count; ii++)

                                    {

                                        // The indices wrap around, so the last vertices are paired
                                        // with the first ones as a closed loop.
                                        int lower = (ii + 1) % subRoi.Path.Count;

                                        int upper = (lower + 1) % subRoi.Path.Count;



                                        // Three vertices with the same X, or with the same Y, lie
                                        // on a vertical or horizontal line.
                                        if (subRoi.Path[ii].X == subRoi.Path[lower].X && subRoi.Path[lower].X == subRoi.Path[upper].X)

                                        {

                                            bChanged = true;

                                        }

                                        else if (subRoi.Path[ii].Y == subRoi.Path[lower].Y && subRoi.Path[lower].Y == subRoi.Path[upper].Y)

                                        {

                                            bChanged = true;

                                        }

                                        else

                                        {

                                            // Finds where the line through ii and lower meets the
                                            // perpendicular dropped from upper. With ii at (0,0),
                                            // lower at (1,1) and upper at (2,2.05), the foot is at
                                            // (2.025,2.025), and upper counts as on the line if
                                            // ViewDistance is under 5 pixels.
                                            double grad1 = (double)(subRoi.Path[lower].Y - subRoi.Path[ii].Y) / (double)(subRoi.Path[lower].X - subRoi.Path[ii].X);

                                            double perp1 = Math.Tan(Math.Atan(grad1) + (Math.PI / 2));

                                            double int1 = subRoi.Path[lower].Y - grad1 * subRoi.Path[lower].X;

                                            double intersectX = (subRoi.Path[upper].Y - perp1 * subRoi.Path[upper].X - int1) / (grad1 - perp1);

                                            double intersectY = grad1 * intersectX + int1;

                                            if (m_wt.ViewDistance(new VertexPoint((float)intersectX, (float)intersectY), subRoi.Path[upper]) < 5)

                                            {

                                                bChanged = true;

                                            }

                                        }



                                        if (bChanged)

                                        {

                                            foreach (RegionOfInterest newSubRoi in m_roiAllBounds)

                                            {

                                                // A middle vertex that another region also uses is
                                                // not removed. Finding one ends the simplification
                                                // of this region entirely, because the break leaves
                                                // bChanged false.
                                                if (newSubRoi != subRoi && newSubRoi.Path.Contains(subRoi.Path[lower]))

                                                {

                                                    bChanged = false;

                                                    break;

                                                }

                                            }

                                            if (!bChanged)

                                            {

                                                break;

                                            }

                                            // After a removal the scan restarts from index 0,
                                            // because the later indices have shifted.
                                            subRoi.Path.RemoveAt(lower);

                                            break;

                                        }

                                    }

                                }



                                // Only regions that lost vertices are repainted. A change to the
                                // selected region also triggers the overlay rebuild below.
                                if (oldCount != subRoi.Path.Count)

                                {

                                    if (m_roiCurrentSelection == subRoi)

                                    {

                                        bAnnChanged = true;

                                    }



                                    invBounds = subRoi.Bounds;

                                    invBounds.Inflate(2, 2);

                                    invBounds.Offset(-1, -1);

                                    Invalidate(invBounds);

                                    Invalidate(subRoi.InvDatum);

                                }

                            }

                            UpdateUndoFile();

                        }



                        bRet = true;

                    }

                }



                if (bAnnChanged)

                {

                    // The new overlay is built before the old one is disposed, so the field never
                    // points to a disposed bitmap.
                    Bitmap bmp = CreateOverlay(m_roiCurrentSelection, this.Width, this.Height);

                    Bitmap bmpTemp = m_annotationOverlay;

                    m_annotationOverlay = bmp;

                    if (bmpTemp != null) bmpTemp.Dispose();



                    if (m_roiCurrentSelection != null)

                    {

                        invBounds = m_roiCurrentSelection.Bounds;

                        invBounds.Inflate(8, 8);

                        invBounds.Offset(-3, -3);

                        Invalidate(invBounds);

                        Invalidate(m_roiCurrentSelection.InvDatum);

                        // A solvent change repaints the whole control. Every point set with data
                        // is flagged with ReplaceData before all sets are redrawn.
                        if (bSolventChanged)

                        {

                            Invalidate();

                            for (int i = 0; i < m_arrPointSets.Count; i++)

                            {

                                if (m_arrPointSets[i].chartData != null)

                                {

                                    m_arrPointSets[i].chartData.ReplaceData = true;

                                }

                            }

                            DrawAllSets(false, false);

                        }

                    }

                    // Skipped while DisableRefresh is set, in which case only the invalidations
                    // above take effect.
                    if (!DisableRefresh) RefreshControl(this);

                }

                // Both gesture flags are cleared whichever branch ran, and the release point is
                // stored as the latest mouse position.
                m_annDragLine = false;

                m_bNewAnn = false;

                m_mostRecentMousePosition = pt;

            }

            catch (Exception ex)

            {

                // Exceptions are passed to Tracer and are not rethrown.
                Tracer.Exception(ex);

            }

            return bRet;

        }

    }

}
