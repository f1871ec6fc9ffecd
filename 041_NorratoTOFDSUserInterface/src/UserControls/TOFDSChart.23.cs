/*
 * Hit-tests, edits, saves, loads and undoes the chart's annotation regions. FindAnnotation maps a
 * mouse location to a region plus a hotspot (a handle, edge, datum or interior), also testing
 * copies of each region shifted by whole modulation periods. MoveVertex and the XML load and save
 * work on VertexPoint objects that several regions can share, so moving one vertex reshapes every
 * region that holds it. After each change the annotation overlay bitmap is rebuilt through
 * CreateOverlay. The undo history is a binary temp file: OpenUndoFile must open it before
 * UpdateUndoFile can append snapshots, and UndoEdit reads them back through
 * RestoreRegionsOfInterest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using Timer = System.Timers.Timer;
using System.IO;
using System.Windows.Input;
using FontStyle = System.Drawing.FontStyle;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        #region Private Fields
        #endregion

        #region mesh vars

       
        #endregion

        

        #region Move/Resize Graphics

        /// <summary>
        /// Returns the region under the view-space location, or null, and sets iPt to the matching
        /// vertex or edge index (-1 where none applies) and hotspot to the kind of part hit. Tests
        /// run in priority order: corner handles and datum first, then edges and vertices, then
        /// region interiors. The first match returns at once.
        /// </summary>
        private RegionOfInterest FindAnnotation(System.Drawing.Point location, out int iPt, out HotspotTypes hotspot)
        {
            // Defaults that the caller receives when nothing is hit.
            iPt = -1;
            hotspot = 0;
            double slope,intercep1t,def1,px2,py2;
            Rectangle dwView = m_wt.View;
            // Moves the view rectangle up by its own height before the bounds comparisons below.
            // For example, a View of (0,100,400,100) becomes (0,0,400,100).
            dwView.Y -= dwView.Height;

            // With no chart for the current point set the period stays 0, so each region is tested
            // only at its drawn position.
            double Pmod = 0;
            if (m_arrPointSets != null && m_iCurrentPointSet < m_arrPointSets.Count 
                && m_arrPointSets[m_iCurrentPointSet].gcxgcChart != null)
            {
                Pmod = m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
            }
            // precalculate all point offsets - would be better done once anytime the ClipRect changes but ....
            // ... found offsets to numerical imprecision - still trying to find away around this 
            Dictionary<RegionOfInterest, List<Point>> dicOffsets = new Dictionary<RegionOfInterest, List<Point>>();
            // For each region, collect the pixel shifts at which a copy of it lies across the
            // view. Both X and Y move by one modulation period converted to pixels.
            foreach (RegionOfInterest ann in m_roiAllBounds)
            {
                List<Point> offsets = new List<Point>();
                // One period step in pixels, negative for the upward pass. For example, Pmod 8
                // with PtPerPxlX 0.2 and PtPerPxlY 0.1 gives (-40,-80).
                Point offset = new Point(-(int)(Pmod / m_wt.PtPerPxlX), -(int)(Pmod / m_wt.PtPerPxlY));
                Point newoffset = new Point(0, 0);
                Rectangle rBounds = ann.Bounds;

                // The unshifted position is always the first entry, so the Contains checks below
                // skip a second (0,0).
                offsets.Add(new Point(0, 0));
                //ensure dataview border is between top and bottom of path borders
                if (Pmod > 0)
                {
                    //this check ensures that the path borders do not span over the borders of the view to maintain selectability
                    //move towards top
                    while (rBounds.Bottom > dwView.Top)
                    {
                        // Records the current shift, then steps again, until the shifted bounds'
                        // bottom no longer lies below the view's top.
                        if (!offsets.Contains(newoffset))
                        {
                            offsets.Add(newoffset);
                        }
                        //move points by the modulation period
                        newoffset.Offset(offset);
                        rBounds.Y += offset.Y;
                        rBounds.X += offset.X;
                    }
                    // Starts again from the real bounds and steps the other way until the shifted
                    // top reaches the view's bottom.
                    rBounds = ann.Bounds;
                    offset = new Point((int)(Pmod / m_wt.PtPerPxlX), (int)(Pmod / m_wt.PtPerPxlY));
                    newoffset = new Point(0, 0);
                    //this check ensures that the path borders do not span over the borders of the view to maintain selectability
                    //move towards bottom
                    while (rBounds.Top < dwView.Bottom)
                    {
                        if (!offsets.Contains(newoffset))
                        {
                            offsets.Add(newoffset);
                        }
                        //move points by the modulation period
                        newoffset.Offset(offset);
                        rBounds.Y += offset.Y;
                        rBounds.X += offset.X;
                    }
                }
                // Each region appears once in m_roiAllBounds here. A duplicate entry would make
                // Dictionary.Add throw.
                dicOffsets.Add(ann, offsets);
            }
            List<RegionOfInterest> limits = new List<RegionOfInterest>();
            // Two passes: pass 0 tests only the current selection, so its handles win over regions
            // that overlap it. Pass 1 tests all regions, including the selection again.
            for (int m = 0; m < 2; m++)
            {
                if (m == 0)
                {
                    if (m_roiCurrentSelection != null)
                    {
                        limits.Add(m_roiCurrentSelection);
                    }
                }
                else
                {
                    // Pass 1 reads the list field directly, with no copy. Nothing in this loop
                    // changes it.
                    limits = m_roiAllBounds;
                }
                foreach (RegionOfInterest ann in limits)
                {
                    //find if the annotation has been clicked on at all offsets
                    for (int k = 0; k < dicOffsets[ann].Count; k++)
                    {
                        // The corner handles sit around the first path vertex, shifted to the copy
                        // being tested.
                        Point pt = m_wt.WorldToViewAPt(ann.Path[0]);
                        pt.Offset(dicOffsets[ann][k]);
                        // When exactly four mesh points are selected, the rotate and datum
                        // hotspots are off. The scale handles then work only on the region whose
                        // first vertex is the first selected mesh point.
                        if (m_meshSelectPoints.Count != 4)
                        {
                            // The rotate box is 16x16 px, starting 7 px left of and 8 px below the
                            // first vertex.
                            if (new Rectangle(pt.X - 7, pt.Y + 8, 16, 16).Contains(location))
                            {
                                iPt = 0;
                                hotspot = HotspotTypes.HsRotate;
                                return ann;
                            }
                        }
                        if (!(m_meshSelectPoints.Count == 4 && ann.Path[0] != m_meshSelectPoints[0]))
                        {
                            // The vertical-scale box starts 7 px right of and 7 px above the first
                            // vertex.
                            if (new Rectangle(pt.X + 7, pt.Y - 7, 16, 16).Contains(location))
                            {
                                iPt = 0;
                                hotspot = HotspotTypes.HsVerticalScale;
                                return ann;
                            }
                        }
                        if (!(m_meshSelectPoints.Count == 4 && ann.Path[0] != m_meshSelectPoints[0]))
                        {
                            // The scale box starts 7 px right of and 8 px below the first vertex.
                            if (new Rectangle(pt.X + 7, pt.Y + 8, 16, 16).Contains(location))
                            {
                                iPt = 0;
                                hotspot = HotspotTypes.HsScale;
                                return ann;
                            }
                        }
                        if (m_meshSelectPoints.Count != 4)
                        {
                            if (ann.HasDatum)
                            {
                                Point datum = ann.Datum;
                                datum.Offset(dicOffsets[ann][k]);
                                // The box reaches ceil(BorderWidth/2)+3 px from the datum on each
                                // side. For example, BorderWidth 4 gives a box from datum-5 that
                                // is 11 px wide.
                                if (new Rectangle((int)(datum.X - (Math.Ceiling(ann.BorderWidth / 2f) + 3)), (int)(datum.Y - (Math.Ceiling(ann.BorderWidth / 2f) + 3)), ann.BorderWidth + 7, ann.BorderWidth + 7).Contains(location))
                                {
                                    iPt = -1;
                                    hotspot = HotspotTypes.HsDatum;
                                    return ann;
                                }
                            }
                            else if (!ann.OpenEnded)
                            {
                                // A closed region without a datum offers its centre point instead.
                                Point datum = ann.Centrepoint;
                                datum.Offset(dicOffsets[ann][k]);
                                if (new Rectangle((int)(datum.X - (Math.Ceiling(ann.BorderWidth / 2f) + 3)), (int)(datum.Y - (Math.Ceiling(ann.BorderWidth / 2f) + 3)), ann.BorderWidth + 7, ann.BorderWidth + 7).Contains(location))
                                {
                                    // A hit here also stores the centre point as the region's
                                    // datum, so later tests take the HasDatum branch.
                                    ann.Datum = ann.Centrepoint;
                                    iPt = -1;
                                    hotspot = HotspotTypes.HsDatum;
                                    return ann;
                                }
                            }
                        }
                    }
                }
                // Edge pass: measures the distance from the location to each segment of each
                // shifted copy.
                foreach (RegionOfInterest ann in limits)
                {
                    for (int k = 0; k < dicOffsets[ann].Count; k++)
                    {
                        Point p0 = new Point();
                        // An empty path leaves p0 at (0,0).
                        if (ann.Path.Count > 0)
                        {
                            p0 = m_wt.WorldToViewAPt(ann.Path[0]);
                        }
                        p0.Offset(dicOffsets[ann][k]);
                        int linec = ann.Path.Count;
                        // An open path has no closing segment from its last vertex back to the
                        // first.
                        if (ann.OpenEnded) linec--;
                        for (int i = 0; i < linec; i++)
                        {
                            // The modulo wraps the last vertex of a closed path back to vertex 0.
                            int j = (i + 1) % (ann.Path.Count);
                            Point p1 = m_wt.WorldToViewAPt(ann.Path[i]);
                            p1.Offset(dicOffsets[ann][k]);
                            Point p2 = m_wt.WorldToViewAPt(ann.Path[j]);
                            p2.Offset(dicOffsets[ann][k]);
                            // For vertical and horizontal segments the foot of the perpendicular
                            // is found directly. This avoids an infinite or zero slope below.
                            if (p1.X == p2.X)
                            {
                                px2 = p1.X;
                                py2 = location.Y;
                            }
                            else if (p1.Y == p2.Y)
                            {
                                px2 = location.X;
                                py2 = p1.Y;
                            }
                            else
                            {
                                // Finds the foot (px2,py2) of the perpendicular from the location.
                                // intercep1t is the perpendicular slope, tan(atan(m)+π/2) = -1/m,
                                // and def1 is the segment line's y-intercept. For example, p1
                                // (0,0), p2 (10,10) and location (2,6) give slope 1, perpendicular
                                // slope -1 and px2 = (6+2-0)/2 = 4, so the foot is (4,4).
                                slope = (double)(p1.Y - p2.Y) / (double)(p1.X - p2.X);
                                intercep1t = Math.Tan(Math.Atan(slope) + Math.PI / 2);
                                def1 = p1.Y - slope * (p1.X);
                                px2 = (location.Y - intercep1t * location.X - def1) / (slope - intercep1t);
                                py2 = slope * px2 + def1;
                            }
                            // A hit needs the location within 8 px of the line. The foot must also
                            // lie inside the segment's bounding box grown by 4 px, which allows
                            // hits slightly past each end. In the example the distance is about
                            // 2.83, so it hits.
                            if (Math.Sqrt(Math.Pow((px2 - location.X), 2) + Math.Pow((py2 - location.Y), 2)) < 8 &&
                                px2 + 4 >= Math.Min(p1.X, p2.X) && px2 - 4 <= Math.Max(p1.X, p2.X) &&
                                py2 + 4 >= Math.Min(p1.Y, p2.Y) && py2 - 4 <= Math.Max(p1.Y, p2.Y))
                            {
                                // Default result for an edge hit: the whole region, with iPt as
                                // the segment's start index.
                                iPt = i;
                                hotspot = HotspotTypes.HsWhole;
                                // On the closing segment of a path, the rotate box still takes
                                // priority over the edge.
                                if (m_meshSelectPoints.Count != 4 && i == ann.Path.Count - 1 && new Rectangle(p0.X - 7, p0.Y + 8, 16, 16).Contains(location))
                                {
                                    hotspot = HotspotTypes.HsRotate;
                                    return ann;
                                }
                                if (m_meshSelectPoints.Count != 4 || ann.Path[0] == m_meshSelectPoints[0])
                                {
                                    // On the first segment, the vertical-scale box takes priority
                                    // over the edge.
                                    if (i == 0 && new Rectangle(p0.X + 7, p0.Y - 7, 16, 16).Contains(location))
                                    {
                                        hotspot = HotspotTypes.HsVerticalScale;
                                        return ann;
                                    }
                                }
                                // Circles return HsWhole for any edge hit. Other shapes refine the
                                // hotspot to a midpoint or vertex handle.
                                if (ann.Style != AnnotationStyle.AsCircle)
                                {
                                    // Within 6 px of the segment's midpoint the hotspot becomes
                                    // HsMiddle. This is off while four mesh points are selected.
                                    if (m_meshSelectPoints.Count != 4 && Math.Sqrt(Math.Pow(((p1.X + p2.X) / 2.0) - location.X, 2) + Math.Pow(((p1.Y + p2.Y) / 2.0) - location.Y, 2)) < 6)
                                    {
                                        hotspot = HotspotTypes.HsMiddle;
                                    }
                                    else
                                    {
                                        // With four mesh points selected, only selected mesh
                                        // vertices act as handles. Vertex p1, within 6 px, returns
                                        // at once with iPt = i.
                                        if (m_meshSelectPoints.Count != 4 || m_meshSelectPoints.Contains(ann.Path[i]))
                                        {
                                            if (Math.Sqrt(Math.Pow(p1.X - location.X, 2) + Math.Pow(p1.Y - location.Y, 2)) < 6)
                                            {
                                                hotspot = HotspotTypes.HsHandle;
                                                return ann;
                                            }
                                        }
                                        if (m_meshSelectPoints.Count != 4 || m_meshSelectPoints.Contains(ann.Path[j]))
                                        {
                                            if (Math.Sqrt(Math.Pow(p2.X - location.X, 2) + Math.Pow(p2.Y - location.Y, 2)) < 6)
                                            {
                                                // The end vertex sets iPt to j, which is 0 on the
                                                // closing segment. It does not return early, but the
                                                // return below follows straight after.
                                                iPt = j;
                                                hotspot = HotspotTypes.HsHandle;
                                            }
                                        }
                                    }
                                }
                                // Any edge hit ends the search, so the first matching segment in
                                // list order wins.
                                return ann;
                            }
                        }
                    }
                }
                // Interior pass: instead of shifting the region, the location is shifted back by
                // each offset and tested with the region's own Contains.
                foreach (RegionOfInterest ann in limits)
                {
                    for (int k = 0; k < dicOffsets[ann].Count; k++)
                    {
                        //offset location by the point
                        Point newLocation = new Point(location.X - dicOffsets[ann][k].X, location.Y - dicOffsets[ann][k].Y);
                        // Open-ended regions have no interior and never match here.
                        if (!ann.OpenEnded && ann.Contains(newLocation))
                        {
                            iPt = -1;
                            hotspot = HotspotTypes.HsNone;
                            return ann;
                        }
                    }
                }
            }

            // Nothing matched in either pass, so the out values keep their defaults.
            return null;
        }

        /// <summary>
        /// Moves the vertex object in place. Regions that share this VertexPoint instance move with
        /// it, so each region whose path holds it is invalidated.
        /// </summary>
        private void MoveVertex(RegionOfInterest ann, int index, VertexPoint newpoint)
        {
            ann.Path[index].X = newpoint.X;
            ann.Path[index].Y = newpoint.Y;

            for (int j = 0; j < m_roiAllBounds.Count; j++)
            {
                if (m_roiAllBounds[j].Path.Contains(ann.Path[index]))
                {
                    Rectangle r = m_roiAllBounds[j].Bounds;
                    // Grows the bounds by 2 px on each side, then shifts them 1 px up-left. For
                    // example, (10,10,20,20) becomes (8,8,24,24) and then (7,7,24,24).
                    r.Inflate(2, 2);
                    r.Offset(-1, -1);
                    Invalidate(r);
                    // The datum area is invalidated separately because it can lie outside the
                    // bounds.
                    Invalidate(m_roiAllBounds[j].InvDatum);
                }
            }
        }

        /// <summary>
        /// Deselects the current region, repaints the area it covered and rebuilds the overlay with
        /// no selection.
        /// </summary>
        private void ClearSelectedAnnotation()
        {
            if (m_roiCurrentSelection != null)
            {
                Rectangle rRefresh = m_roiCurrentSelection.Bounds;
                // The selection is drawn with extra handles, so the repaint area grows by 8 px on
                // each side and shifts 3 px up-left.
                rRefresh.Inflate(8, 8);
                rRefresh.Offset(-3, -3);
                Invalidate(rRefresh);
                Invalidate(m_roiCurrentSelection.InvDatum);
            }
            m_roiCurrentSelection = null;
            Bitmap overlay = CreateOverlay(m_roiCurrentSelection, Width, Height);
            // The new overlay is assigned before the old one is disposed, so m_annotationOverlay
            // never refers to a disposed bitmap.
            Bitmap temp = m_annotationOverlay;
            m_annotationOverlay = overlay;
            if (temp != null) temp.Dispose();
        }

        /// <summary>
        /// creates a new region of interest object given a path
        /// </summary>
        /// <param name="_points"></param>
        /// <returns></returns>
        public RegionOfInterest CreateRegionOfInterest(List<VertexPoint> _points)
        {
            // The list is copied, but its VertexPoint objects are the caller's, so moving one also
            // moves it in any other path that holds it.
            return new RegionOfInterest(m_wt)
            {
                Key = Guid.NewGuid(),
                Style = AnnotationStyle.AsPolygon,
                Path = new List<VertexPoint>(_points)
            };
        }
        #endregion

        /// <summary>
        /// Pushes new zoom, view, cut, phase and period values into m_wt and rebuilds the overlay.
        /// dModPeriod is stored only when at least one of the other four values differs.
        /// </summary>
        private void UpdateAnnotationDimensions(RectangleF rfZoom, Rectangle rCanvas, Double dCut,
            Double dPhase, Double dModPeriod, int _width, int _height)
        {
            if (!rfZoom.Equals(m_wt.Zoom) || !rCanvas.Equals(m_wt.View) || m_wt.CutInterval != dCut || m_wt.PhaseShift != dPhase)
            {
                m_wt.CutInterval = dCut;
                m_wt.PhaseShift = dPhase;
                m_wt.ModulationPeriod = dModPeriod;
                m_wt.Zoom = rfZoom;
                m_wt.View = rCanvas;
                //calculate ratio of units/pixel...
                m_wt.Max = new PointF(m_rfDataWindow.Width, m_rfDataWindow.Height);
                Bitmap overlay = CreateOverlay(m_roiCurrentSelection, _width, _height);
                Bitmap temp = m_annotationOverlay;
                m_annotationOverlay = overlay;
                if (temp != null) temp.Dispose();
            }
        }

        
        /// <summary>
        /// Parses a hex string with digits 0-9 and A-F in either case. Each other character still
        /// shifts the result left by one digit but adds nothing, so "1G" gives 16. For example,
        /// "FF" gives 255.
        /// </summary>
        private uint HexToUInt(string s)
        {
            uint m = 0;
            s = s.ToUpper();
            for (int i = 0; i < s.Length; i++)
            {
                m *= 16;
                if (s[i] >= 'A' && s[i] <= 'F')
                    m += ((uint)10) + (uint)(s[i] - 'A');
                else if (s[i] >= '0' && s[i] <= '9')
                    m += (uint)(s[i] - '0');
            }
            return m;
        }

       

        #region Load/Save Annotations
        /// <summary>
        /// Adds the regions from a Stencil element to the existing ones. Their vertex references
        /// are resolved through the file's point ids, so vertices shared in the file stay shared
        /// objects.
        /// </summary>
        public void LoadAnnotations(XmlNode fileNode)
        {
            // Records an undo snapshot of the state before the load.
            UpdateUndoFile();

            // file's vertex ids to current ids
            var vm = new Dictionary<int, VertexPoint>();
            // Builds a map from each file point id to one VertexPoint object. A repeated id makes
            // Dictionary.Add throw.
            foreach (XmlNode pn in fileNode.SelectNodes("Stencil/Points/Point"))
            {
                var id = Convert.ToInt32(pn.Attributes.GetNamedItem("id").Value);
                var vp = AnnDenorm(pn.InnerText);
                vm.Add(id, vp);
            }

            // for solvent mesh
            var solvent = false;

            // regions of interest
            foreach (XmlNode rn in fileNode.SelectNodes("Stencil/ROI"))
            {
                XmlNode tn;
                var roi = new RegionOfInterest(m_wt)
                {
                    Key = Guid.NewGuid()
                };

                // The name, open, solvent and style attributes are optional. When absent, the
                // region keeps its constructor defaults.
                if ((tn = rn.Attributes.GetNamedItem("name")) != null)
                    roi.Name = tn.Value;

                if ((tn = rn.Attributes.GetNamedItem("open")) != null)
                    roi.OpenEnded = tn.Value == "1";

                // Any solvent attribute, even "0", makes the chart data be rebuilt after loading.
                if ((tn = rn.Attributes.GetNamedItem("solvent")) != null)
                {
                    roi.IsSolvent = tn.Value == "1";
                    solvent = true;
                }

                if ((tn = rn.Attributes.GetNamedItem("style")) != null)
                {
                    int s;
                    // A style that does not parse as an integer leaves the default style.
                    if(int.TryParse(tn.Value, out s))
                        roi.Style = (AnnotationStyle)s;
                }

                roi.Path = new List<VertexPoint>();
                var pn = rn.SelectSingleNode("Points");
                // Comma-separated point ids. Each id must appear in the point map, or the indexer
                // throws.
                foreach (var s in pn.InnerText.Split(','))
                {
                    var id = Convert.ToInt32(s);
                    roi.Path.Add(vm[id]);
                }

                var bn = rn.SelectSingleNode("Border");
                // Colours are parsed as unsigned hex, and the cast gives back the same 32 ARGB
                // bits. For example, "FFFFFFFF" becomes -1, which is opaque white.
                roi.BorderColour = Color.FromArgb((int)HexToUInt(bn.Attributes.GetNamedItem("colour").Value));
                roi.FillColour = Color.FromArgb((int)HexToUInt(bn.Attributes.GetNamedItem("fill").Value));
                roi.BorderStyle = (DashStyle)Convert.ToInt32(bn.Attributes.GetNamedItem("style").Value);
                roi.BorderWidth = Convert.ToInt32(bn.Attributes.GetNamedItem("width").Value);

                // The Points, Border and Text elements and their attributes read here are
                // required. Only Datum may be missing.
                var txn = rn.SelectSingleNode("Text");
                roi.VerticalText = txn.Attributes.GetNamedItem("vertical").Value == "1";
                roi.Text = txn.InnerText;

                var dn = rn.SelectSingleNode("Datum");
                if (dn != null)
                {
                    // The datum is set on the field directly and normalised the same way as
                    // points.
                    roi.m_datum = AnnDenorm(dn.InnerText);
                }

                m_roiAllBounds.Add(roi);
            }

            // A second snapshot records the loaded state, so one undo step returns to the state
            // before the load.
            UpdateUndoFile();
            Bitmap overlay = CreateOverlay(m_roiCurrentSelection, Width, Height);
            Bitmap temp = m_annotationOverlay;
            m_annotationOverlay = overlay;
            if (temp != null) 
                temp.Dispose();

            Invalidate();

            // Marks every point set's chart data for replacement and redraws all sets, which is
            // needed when solvent regions are loaded.
            if (solvent)
            {
                for (int i = 0; i < m_arrPointSets.Count; i++)
                {
                    if (m_arrPointSets[i].chartData != null)
                    {
                        m_arrPointSets[i].chartData.ReplaceData = true;
                    }
                }
                DrawAllSets(false, false);
            }
            if (!DisableRefresh)
                RefreshControl(this);
        }

        /// <summary>
        /// Writes a vertex as "x, y" with x divided by the data window width and y divided by the
        /// modulation period, using invariant culture and up to 9 decimals. For example, X 30 with
        /// width 60 and Y 2 with period 8 gives "0.5, 0.25".
        /// </summary>
        private string AnnNorm(VertexPoint ap)
        {
            return (ap.X / m_rfDataWindow.Width).ToString("0.#########", CultureInfo.InvariantCulture) + ", "
              + (ap.Y / CurrentGCxGCSettings.ModulationPeriod).ToString("0.#########", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The inverse of AnnNorm. The text must contain a comma, because p[1] is read.
        /// </summary>
        private VertexPoint AnnDenorm(string s)
        {
            var p = s.Split(',');
            double x;
            // A value that fails to parse leaves 0, which maps to the window edge after scaling.
            double.TryParse(p[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x);
            double y;
            double.TryParse(p[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out y);
            x *= m_rfDataWindow.Width;
            y *= CurrentGCxGCSettings.ModulationPeriod;
            return new VertexPoint((float)x, (float)y);
        }

        /// <summary>
        /// Writes all regions under a new Stencil element. Each distinct vertex is written once in
        /// a shared point list, and each region lists its vertices by 1-based id.
        /// </summary>
        public void SaveAnnotations(XmlNode fileNode)
        {
            // Collects each vertex once, in first-seen order, as List.Contains judges equality. A
            // vertex's position here gives its id.
            var vl = new List<VertexPoint>();
            foreach (RegionOfInterest roi in m_roiAllBounds)
            {
                foreach (VertexPoint p in roi.Path)
                {
                    if (!vl.Contains(p))
                        vl.Add(p);
                }
            }

            var sn = fileNode.AppendChild(fileNode.OwnerDocument.CreateElement("Stencil"));
            // Records the scale values that the points were normalised by. They are formatted in
            // the current culture, not the invariant one.
            sn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("tr1")).Value
                = m_rfDataWindow.Width.ToString("0.############");
            sn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("tr2")).Value
                = CurrentGCxGCSettings.ModulationPeriod.ToString("0.############");

            var pn0 = sn.AppendChild(fileNode.OwnerDocument.CreateElement("Points"));
            for (int i = 0; i < vl.Count; i++)
            {
                var pn = pn0.AppendChild(fileNode.OwnerDocument.CreateElement("Point"));
                pn.AppendChild(fileNode.OwnerDocument.CreateTextNode(AnnNorm(vl[i])));
                // Ids start at 1, matching the id lookup in LoadAnnotations.
                pn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("id")).Value = (i + 1).ToString();
            }

            foreach (RegionOfInterest roi in m_roiAllBounds)
            {
                var rn = sn.AppendChild(fileNode.OwnerDocument.CreateElement("ROI"));
                rn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("name")).Value = roi.Name;
                rn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("style")).Value = ((int)roi.Style).ToString();
                if (roi.IsSolvent)
                    rn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("solvent")).Value = "1";
                if (roi.OpenEnded)
                    rn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("open")).Value = "1";

                var bn = rn.AppendChild(fileNode.OwnerDocument.CreateElement("Border"));
                // ToArgb gives a signed int, and "X" writes its 32 bits as hex. HexToUInt reads
                // this form back.
                bn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("colour")).Value = roi.BorderColour.ToArgb().ToString("X");
                bn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("fill")).Value = roi.FillColour.ToArgb().ToString("X");
                bn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("style")).Value = ((int)roi.BorderStyle).ToString();
                bn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("width")).Value = roi.BorderWidth.ToString();
                var tn = rn.AppendChild(fileNode.OwnerDocument.CreateElement("Text"));
                tn.AppendChild(fileNode.OwnerDocument.CreateTextNode(roi.Text));
                tn.Attributes.SetNamedItem(fileNode.OwnerDocument.CreateAttribute("vertical")).Value
                  = roi.VerticalText ? "1" : "0";

                // The Datum element is written only when the region has a datum field value.
                if (roi.m_datum != null)
                    rn.AppendChild(fileNode.OwnerDocument.CreateElement("Datum")).AppendChild(fileNode.OwnerDocument.CreateTextNode(AnnNorm(roi.m_datum)));

                // Builds a list such as "3,4,5," from the ids; the trailing comma is trimmed
                // below.
                var points = "";
                foreach (var p in roi.Path)
                    points += (vl.IndexOf(p) + 1) + ",";
                pn0 = rn.AppendChild(fileNode.OwnerDocument.CreateElement("Points"));
                pn0.AppendChild(fileNode.OwnerDocument.CreateTextNode(points.Trim(',')));
            }
        }
        #endregion

        #region undo

        
        
        /// <summary>
        /// Gets a temp file name with a "bin" suffix from Preferences. Any failure is traced and
        /// returns null.
        /// </summary>
        private string CreateUndoFile()
        {
            try
            {
                return Preferences.TempSuffixedFileName("bin");
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Opens, or creates without truncating, the undo file and wraps it in a writer. A null or
        /// empty name leaves the current stream and writer as they are.
        /// </summary>
        private void OpenUndoFile(string sUndoTempFile)
        {
            try
            {
                if (!string.IsNullOrEmpty(sUndoTempFile))
                {
                    // A previously open stream is flushed and closed before it is replaced.
                    if (m_objUndoHistoryFileStream != null)
                    {
                        m_objUndoHistoryFileStream.Flush();
                        m_objUndoHistoryFileStream.Close();
                    }

                    // file stream for storing the undo/redo history
                    m_objUndoHistoryFileStream = new System.IO.FileStream(sUndoTempFile, System.IO.FileMode.OpenOrCreate);
                    if (m_objUndoHistoryFileStream != null)
                    {
                        // open reading and writing stream objects
                        m_objWriteUndoHistory = new System.IO.BinaryWriter(m_objUndoHistoryFileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure the writer is null, so UpdateUndoFile stops recording until the
                // file is reopened.
                m_objWriteUndoHistory = null;
                Tracer.Exception(ex, true, false);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Closes the writer, reader and stream, then deletes the file. The fields are nulled so
        /// that UpdateUndoFile and UndoEdit skip their work afterwards.
        /// </summary>
        private void CloseDeleteUndoFile(string sUndoTempFile)
        {
            try
            {
                if (m_objWriteUndoHistory != null)
                {
                    m_objWriteUndoHistory.Flush();
                    m_objWriteUndoHistory.Close();
                    m_objWriteUndoHistory = null;
                }
                if (m_objReadUndoHistory != null)
                {
                    m_objReadUndoHistory.Close();
                    m_objReadUndoHistory = null;
                }
                if (m_objUndoHistoryFileStream != null)
                {
                    m_objUndoHistoryFileStream.Close();
                    m_objUndoHistoryFileStream = null;
                }
                // The file is deleted only after all handles are closed.
                if (!string.IsNullOrEmpty(sUndoTempFile))
                {
                    if (System.IO.File.Exists(sUndoTempFile))
                    {
                        System.IO.File.Delete(sUndoTempFile);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Writes one snapshot of all regions and mesh lists into the undo file. Its start offset
        /// goes into the current point set's arrFileIndex, and iUndoPos advances to it. The reader
        /// and writer share one stream, so every branch seeks before writing.
        /// </summary>
        private void UpdateUndoFile()
        {
            try
            {
                // if the undo file has been open
                if (m_objWriteUndoHistory != null)
                {
                    if (m_roiAllBounds != null)
                    {
                        // reposition the file pointer for the next write

                        //not an Undo Event
                        if (m_arrPointSets[m_iCurrentPointSet].iUndoPos == -1)
                        {
                            //overwrite the only value in arrFileIndex
                            if (m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count > 0)
                            {
                                // iUndoPos -1 means no snapshot is current yet. Writing restarts
                                // at the first recorded offset, or at 0 when none exists, and
                                // later offsets are dropped.
                                m_objWriteUndoHistory.Seek((int)m_arrPointSets[m_iCurrentPointSet].arrFileIndex[0], System.IO.SeekOrigin.Begin);
                            }
                            else
                            {
                                m_objWriteUndoHistory.Seek(0, System.IO.SeekOrigin.Begin);
                            }

                            //remove every held value in arrFileIndex beyond the first
                            if (m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count > 1)
                            {
                                m_arrPointSets[m_iCurrentPointSet].arrFileIndex.RemoveRange(1,
                                    m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count - 1);
                            }
                        }
                        //undo event
                        else
                        {
                            //We're at the end of the undo history, so we can just seek to the end of the file
                            if (m_arrPointSets[m_iCurrentPointSet].iUndoPos == m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count - 1)
                            {
                                // At the newest snapshot, the next one is appended at the end of
                                // the file.
                                m_objWriteUndoHistory.Seek(0, System.IO.SeekOrigin.End);
                            }
                            //We're not at the end of the history, so we need to return to the file at the current index
                            else
                            {
                                // After undo steps, writing resumes where the next snapshot began,
                                // and the redo entries are discarded. For example, with offsets
                                // [0,p1,p2] and iUndoPos 1, it seeks to p2 and trims the list to
                                // [0,p1] before this snapshot's offset is added.
                                m_objWriteUndoHistory.BaseStream.Seek(
                                    m_arrPointSets[m_iCurrentPointSet].arrFileIndex[m_arrPointSets[m_iCurrentPointSet].iUndoPos + 1],
                                    System.IO.SeekOrigin.Begin);
                                //Resets the index list to only values before current Undo index
                                m_arrPointSets[m_iCurrentPointSet].arrFileIndex.RemoveRange(m_arrPointSets[m_iCurrentPointSet].iUndoPos + 1,
                                    m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count - m_arrPointSets[m_iCurrentPointSet].iUndoPos - 1);
                            }
                        }
                        // The offset is added before writing, so it marks where this snapshot
                        // starts.
                        m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Add(m_objWriteUndoHistory.BaseStream.Position);

                        // Snapshot layout: the vertex count and each vertex's X and Y, then the
                        // region count and each region, then three count-plus-index lists. Every
                        // region's path vertices are listed in order, so a shared vertex appears
                        // once per path.
                        List<VertexPoint> lAllVertexPoint = new List<VertexPoint>();
                        // write mesh annotation
                        for (int i = 0; i != m_roiAllBounds.Count; i++)
                        {
                            for (int j = 0; j < m_roiAllBounds[i].Path.Count; j++)
                            {
                                lAllVertexPoint.Add(m_roiAllBounds[i].Path[j]);
                            }
                        }
                        m_objWriteUndoHistory.Write(lAllVertexPoint.Count);
                        for (int i = 0; i != lAllVertexPoint.Count; i++)
                        {
                            m_objWriteUndoHistory.Write(lAllVertexPoint[i].X);
                            m_objWriteUndoHistory.Write(lAllVertexPoint[i].Y);
                        }
                        m_objWriteUndoHistory.Write(m_roiAllBounds.Count);
                        for (int i = 0; i < m_roiAllBounds.Count; i++)
                        {
                            // Each region is given the vertex list so that it can write against
                            // it.
                            m_roiAllBounds[i].Serialize(m_objWriteUndoHistory, lAllVertexPoint);
                        }
                        // The mesh selection, mesh path and contained points are stored as indexes
                        // into the vertex list. IndexOf returns the first copy, so a restored mesh
                        // list refers to the same objects as the first path holding that vertex.
                        m_objWriteUndoHistory.Write(m_meshSelectPoints.Count);
                        for (int i = 0; i != m_meshSelectPoints.Count; i++)
                        {
                            m_objWriteUndoHistory.Write(lAllVertexPoint.IndexOf(m_meshSelectPoints[i]));
                        }
                        m_objWriteUndoHistory.Write(m_meshPath.Count);
                        for (int i = 0; i != m_meshPath.Count; i++)
                        {
                            m_objWriteUndoHistory.Write(lAllVertexPoint.IndexOf(m_meshPath[i]));
                        }
                        m_objWriteUndoHistory.Write(m_meshContainedPoints.Count);
                        for (int i = 0; i != m_meshContainedPoints.Count; i++)
                        {
                            m_objWriteUndoHistory.Write(lAllVertexPoint.IndexOf(m_meshContainedPoints[i]));
                        }
                        m_objWriteUndoHistory.Flush();
                        // increment index into the undo stack
                        m_arrPointSets[m_iCurrentPointSet].iUndoPos++;
                        //Pass number of undo entries to the undo event
                        UndoAddedToEventArgs e = new UndoAddedToEventArgs();
                        // Subscribers receive the number of recorded snapshots.
                        e.UndoEntries = m_arrPointSets[m_iCurrentPointSet].arrFileIndex.Count;
                        if (UndoAddedTo != null) UndoAddedTo(this, e);

                        // raised on every write so that Undo Redo sequences
                        //retrigger the redo option
                        if (NoFurtherRedoHistory != null) NoFurtherRedoHistory(this, null);

                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reads one snapshot in exactly the order UpdateUndoFile writes it. It rebuilds the
        /// regions and replaces the mesh lists with objects from the snapshot's vertex list.
        /// </summary>
        private List<RegionOfInterest> RestoreRegionsOfInterest(System.IO.BinaryReader br)
        {
            List<RegionOfInterest> allROI = new List<RegionOfInterest>();
            List<VertexPoint> lAllVertexPoint = new List<VertexPoint>();
            List<VertexPoint> lRABVertexPoint = new List<VertexPoint>();

            // Each vertex is read as two 4-byte floats, X first. The local keeps the reads in that
            // order.
            int iNoOfAllVertexPoint = br.ReadInt32();
            for (int i = 0; i < iNoOfAllVertexPoint; i++)
            {
                float fFirstValue = br.ReadSingle();
                lAllVertexPoint.Add(new VertexPoint(fFirstValue,br.ReadSingle()));
            }
            int iNoOfAllBounds = br.ReadInt32();

            for (int i = 0; i < iNoOfAllBounds; i++)
            {
                allROI.Add(new RegionOfInterest(m_wt, br, lAllVertexPoint));
            }

            int iTempSelectPoints = br.ReadInt32();
            lRABVertexPoint = new List<VertexPoint>(iTempSelectPoints);
            for (int i = 0; i != iTempSelectPoints; i++)
            {
                // The stored indexes refer to positions in the vertex list read above.
                lRABVertexPoint.Add(lAllVertexPoint[br.ReadInt32()]);
            }
            m_meshSelectPoints = lRABVertexPoint;
            iTempSelectPoints = br.ReadInt32();
            lRABVertexPoint = new List<VertexPoint>(iTempSelectPoints);
            for (int i = 0; i != iTempSelectPoints; i++)
            {
                lRABVertexPoint.Add(lAllVertexPoint[br.ReadInt32()]);
            }
            m_meshPath = lRABVertexPoint;
            // The original mesh path and contained points are rebuilt as new VertexPoint copies,
            // so moving the restored mesh leaves them unchanged.
            m_meshOriginalPath = new List<VertexPoint>(m_meshPath.Count);
            for (int i = 0; i < m_meshPath.Count; i++)
            {
                m_meshOriginalPath.Add(new VertexPoint(m_meshPath[i].X, m_meshPath[i].Y));
            }

            iTempSelectPoints = br.ReadInt32();
            lRABVertexPoint = new List<VertexPoint>(iTempSelectPoints);
            for (int i = 0; i != iTempSelectPoints; i++)
            {
                lRABVertexPoint.Add(lAllVertexPoint[br.ReadInt32()]);
            }
            m_meshContainedPoints = lRABVertexPoint;
            m_meshOriginalContainedPoints = new List<VertexPoint>(m_meshContainedPoints.Count);
            for (int i = 0; i < m_meshContainedPoints.Count; i++)
            {
                m_meshOriginalContainedPoints.Add(new VertexPoint(m_meshContainedPoints[i].X, m_meshContainedPoints[i].Y));
            }

            return allROI;
        }

        /// <summary>
        /// Steps the current point set's undo index back one and restores that snapshot. Nothing
        /// happens unless its temp file name is set and the shared stream is open and non-empty.
        /// </summary>
        public void UndoEdit()
        {
            try
            {
                if (!string.IsNullOrEmpty(m_arrPointSets[m_iCurrentPointSet].sUndoTempFile) && 
                    m_objUndoHistoryFileStream != null && m_objUndoHistoryFileStream.Length != 0)
                {
                    // decrement the undo index 
                    m_arrPointSets[m_iCurrentPointSet].iUndoPos--;
                    //undo should be limited to only those changes made to this point set in this chart control instance
                    if (m_arrPointSets[m_iCurrentPointSet].iUndoPos <= 0)
                    {
                        //1 Invalid annotation
                        if (m_roiAllBounds.Count == 1)
                        {
                            //invalid regions of interest must be removed!
                            //these contain invalid datums and don't have any actual path
                            //we will make no distinction for now, and remove them
                            m_roiAllBounds.RemoveAt(0);
                        }
                        m_arrPointSets[m_iCurrentPointSet].iUndoPos = 0;
                        if (NoFurtherUndoHistory != null) NoFurtherUndoHistory(this, null);
                        if (UndoClicked != null) UndoClicked(this, null);
                    }
                    else
                    {
                        // A new reader is made on each call over the same stream the writer uses.
                        // Its seek moves the shared position, so UpdateUndoFile seeks again before
                        // writing.
                        m_objReadUndoHistory = new System.IO.BinaryReader(m_objUndoHistoryFileStream);
                        if (m_objReadUndoHistory != null)
                        {
                            // reposition the file pointer
                            long lUndoPointer = m_arrPointSets[m_iCurrentPointSet].arrFileIndex[m_arrPointSets[m_iCurrentPointSet].iUndoPos];
                            // Jumps to the start offset stored for the snapshot at the new index.
                            m_objReadUndoHistory.BaseStream.Seek(lUndoPointer, System.IO.SeekOrigin.Begin);
                            // read the mesh values
                            m_roiAllBounds = RestoreRegionsOfInterest(m_objReadUndoHistory);
                            if (UndoClicked != null) UndoClicked(this, null);
                        }
                    }
                    //deselect last annotation picked
                    m_roiCurrentSelection = null;
                    // refresh the overlays
                    Bitmap overlay = CreateOverlay(null, Width, Height);
                    // The new overlay is assigned before the old one is disposed, as elsewhere in
                    // this class.
                    Bitmap temp = m_annotationOverlay;
                    m_annotationOverlay = overlay;
                    if (temp != null) temp.Dispose();

                    // The control refreshes unless DisableRefresh is set.
                    if (!DisableRefresh)
                        RefreshControl(this);

                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
            }
        }
        #endregion
    }
}
