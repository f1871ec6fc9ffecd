/*
 * Renders the chart's region-of-interest overlay and finds routes between region corners.
 * RenderAnnotations keeps one cached overlay bitmap, built by CreateOverlay and rebuilt only when
 * the background mode changes or the cache is null, and draws any in-progress line or box on top
 * of it. CreateOverlay paints every region in view pixels, repeated at offsets derived from the
 * modulation period. It then paints the current selection with its handles and icons, followed by
 * the mesh-selection markers. Both ShortestPath overloads build an adjacency map from vertices
 * that sit next to each other in some region's Path, then grow candidate paths one step per round
 * until the target vertex is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;

using Norrato.TOFDS.Data;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.UserInterface.Properties;
using Norrato.TOFDS.GlobalObject;


namespace Norrato.TOFDS.UserInterface.UserControls
{
    /// <summary>
    /// The TOFDS times-of-flight control
    /// </summary>
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Draws any region of interest that have been defined using the draw region of interests
        /// </summary>
        /// <param name="_graphics">The graphics context to draw onto</param>
        private void RenderAnnotations(Graphics _graphics, int _width, int _height)
        {
            // Comparing with previousBlackBackground rebuilds the overlay whenever the setting
            // flips, because CreateOverlay bakes the inverted colours into the bitmap. Otherwise
            // the cached bitmap is reused unchanged, so edits to regions show only once
            // m_annotationOverlay has become null again.
            bool blackBackground = UseBlackBackground();
            if (previousBlackBackground != blackBackground || m_annotationOverlay == null)
            {
                // The bitmap is built at the size passed in, and the current selection is handed
                // over so that it is painted last, with its handles.
                Bitmap overlaySwap = CreateOverlay(m_roiCurrentSelection,
                                                    _width, _height);
                // The new bitmap is stored before the old one is disposed, so the field never
                // refers to a disposed bitmap.
                Bitmap discard = m_annotationOverlay;
                m_annotationOverlay = overlaySwap;
                if (discard != null)
                {
                    discard.Dispose();
                }
                // The mode is recorded only after the rebuild, so the next call with the same
                // setting reuses the new bitmap.
                previousBlackBackground = blackBackground;
            }

            //Bitmap is null if no annotations are available to show
            if (m_annotationOverlay != null)
            {
                //Go ahead and show the overlay for existing polygons
                _graphics.DrawImage(m_annotationOverlay, 0, 0);

                //Show a temporary line/grey box if the user is currently drawing a line (not a new annotation yet) -> Draw only if mouse is within the bounds of the chart.
                if (m_bNewAnn)
                {
                    //If the user has indicated that s/he'd like to draw a line, follow mouse movements and draw a line otherwise draw a grey rectangle
                    if (NextAnnotationStyle == AnnotationStyle.Line)
                    {
                        //Draw a transient line
                        _graphics.DrawLine(Pens.Red, m_newAnnotationStartPoint, m_mostRecentMousePosition);
                    }
                    else
                    {
                        //Draw the transient grey box
                        int x0 = Math.Min(m_newAnnotationStartPoint.X, m_mostRecentMousePosition.X);
                        // Min and Abs normalise a drag in any direction. A start of (50,40) with
                        // the mouse at (20,70) gives x0 20, y0 40, dx 30 and dy 30, so the
                        // rectangle is never drawn with a negative size.
                        int y0 = Math.Min(m_newAnnotationStartPoint.Y, m_mostRecentMousePosition.Y);
                        int dx = Math.Abs(m_newAnnotationStartPoint.X - m_mostRecentMousePosition.X);
                        int dy = Math.Abs(m_newAnnotationStartPoint.Y - m_mostRecentMousePosition.Y);
                        Rectangle brb = new Rectangle(x0, y0, dx, dy);
                        _graphics.DrawRectangle(Pens.Red, brb);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a vertex route that visits _wayPoints in order, stepping only between vertices
        /// that are neighbours in some region's Path. An empty list comes back when a waypoint
        /// cannot be reached. A single waypoint returns a list holding only that vertex, because
        /// the search loop never runs. When the first and last waypoints are the same vertex, the
        /// route may close back onto it.
        /// </summary>
        private List<VertexPoint> ShortestPath(VertexPoint[] _wayPoints, bool _includeLast)
        {
            Stack<VertexPoint> stackVertexPoints = new Stack<VertexPoint>();
            Dictionary<VertexPoint, List<VertexPoint>> dictConnections = new Dictionary<VertexPoint, List<VertexPoint>>();
            List<VertexPoint> lstConnections;
            VertexPoint curPoint;
            int currentWayPoint = 1;
            int index;
            int otherPoint;
            int otherPoint2;
            List<List<VertexPoint>> arrPaths = new List<List<VertexPoint>>();
            List<List<VertexPoint>> newPaths;
            bool wayPointReached = false;
            // loopPath later allows the final step to land on the first vertex again, which the
            // no-repeat rule below would otherwise forbid.
            bool loopPath = _wayPoints[0] == _wayPoints[_wayPoints.Length - 1];

            //Populate the list of connections for each vertex point
            stackVertexPoints.Push(_wayPoints[0]);
            // A depth-first walk from the first waypoint. Each vertex popped for the first time
            // gets its neighbour list, and those neighbours are pushed. Vertices not linked to the
            // start through shared region corners never enter dictConnections, so no path can
            // reach them.
            while (stackVertexPoints.Count > 0)
            {
                curPoint = stackVertexPoints.Pop();
                if (!dictConnections.ContainsKey(curPoint))
                {
                    lstConnections = new List<VertexPoint>();
                    foreach (RegionOfInterest hi in m_roiAllBounds)
                    {
                        if ((index = hi.Path.IndexOf(curPoint)) >= 0)
                        {
                            // Path is treated as a ring. For a Count of 5, index 0 gives
                            // neighbours 4 and 1, index 4 gives 3 and 0, and index 2 gives 3 and
                            // 1. In the middle branch index-1 is never negative, so the modulo
                            // leaves both values unchanged.
                            if (index == 0)
                            {
                                otherPoint = hi.Path.Count - 1;
                                otherPoint2 = 1;
                            }
                            else if (index == hi.Path.Count - 1)
                            {
                                otherPoint = hi.Path.Count - 2;
                                otherPoint2 = 0;
                            }
                            else
                            {
                                otherPoint = (index + 1) % hi.Path.Count;
                                otherPoint2 = (index - 1) % hi.Path.Count;
                            }
                            // A vertex shared by several regions collects neighbours from all of
                            // them, with duplicates skipped.
                            if (!lstConnections.Contains(hi.Path[otherPoint]))
                            {
                                lstConnections.Add(hi.Path[otherPoint]);
                            }
                            if (!lstConnections.Contains(hi.Path[otherPoint2]))
                            {
                                lstConnections.Add(hi.Path[otherPoint2]);
                            }
                        }
                    }
                    dictConnections.Add(curPoint, lstConnections);
                    foreach (VertexPoint sub in lstConnections)
                    {
                        stackVertexPoints.Push(sub);
                    }
                }
            }

            //Look for connecting path
            arrPaths.Add(new List<VertexPoint>(new VertexPoint[] { _wayPoints[0] }));
            currentWayPoint = 1;
            wayPointReached = false;
            // Each round extends every partial path by exactly one vertex, so all paths in
            // arrPaths have the same length. The round in which a waypoint is first reached is
            // therefore the one with the fewest steps from the previous waypoint.
            while (arrPaths.Count > 0 && currentWayPoint < _wayPoints.Length)
            {
                // After a round that reached the current waypoint, only paths ending on it
                // survive. The rest are extensions from that same round that went elsewhere. The
                // next waypoint then becomes the target.
                if (wayPointReached)
                {
                    for (int i = 0; i < arrPaths.Count; i++)
                    {
                        if (arrPaths[i][arrPaths[i].Count - 1] != _wayPoints[currentWayPoint])
                        {
                            arrPaths.RemoveAt(i--);
                        }
                    }
                    currentWayPoint++;
                    wayPointReached = false;
                }
                newPaths = new List<List<VertexPoint>>();
                foreach (List<VertexPoint> lstPaths in arrPaths)
                {
                    lstConnections = dictConnections[lstPaths[lstPaths.Count - 1]];
                    foreach (VertexPoint conn in lstConnections)
                    {
                        // A vertex may not repeat within a path. The only exception is the closing
                        // step of a loop route onto _wayPoints[0].
                        if (!lstPaths.Contains(conn) ||
                            (loopPath && (currentWayPoint == _wayPoints.Length - 1) && conn == _wayPoints[0]))
                        {
                            // Each accepted neighbour gets its own copy of the path, so branches
                            // never share a list.
                            newPaths.Add(new List<VertexPoint>(lstPaths));
                            // Neighbours other than the current target are appended, and their
                            // paths keep growing in later rounds.
                            if (conn != _wayPoints[currentWayPoint])
                            {
                                newPaths[newPaths.Count - 1].Add(conn);
                                continue;
                            }
                            // Intermediate waypoints always stay in the path so the next leg can
                            // start from them. The final waypoint is added only when _includeLast
                            // is set.
                            if ((currentWayPoint < _wayPoints.Length - 1) || _includeLast)
                            {
                                newPaths[newPaths.Count - 1].Add(conn);
                            }
                            wayPointReached = true;
                            // Once the final waypoint is hit, the three breaks leave every loop at
                            // once. The path just added is then the last entry of newPaths, which
                            // becomes arrPaths and is what gets returned.
                            if (currentWayPoint == _wayPoints.Length - 1) break;
                        }
                    }
                    if (wayPointReached && currentWayPoint == _wayPoints.Length - 1) break;
                }
                arrPaths = newPaths;
                if (wayPointReached && currentWayPoint == _wayPoints.Length - 1) break;
            }
            // arrPaths empties when every branch runs out of unvisited neighbours before reaching
            // the current waypoint.
            if (arrPaths.Count > 0)
                return arrPaths[arrPaths.Count - 1];
            else
                return new List<VertexPoint>();
        }

        /// <summary>
        /// Breadth-first route from _startPoint to _endPoint over shared region edges. Vertices
        /// already on m_meshPath are excluded, except _endPoint itself, so the new route does not
        /// cut across the current mesh path. The loop repeats until some path steps onto _endPoint
        /// or no path remains, and _endPoint is appended only when _includeLast is set.
        /// </summary>
        private List<VertexPoint> ShortestPath(VertexPoint _startPoint, VertexPoint _endPoint, bool _includeLast)
        {
            Stack<VertexPoint> stackVertexPoints = new Stack<VertexPoint>();
            Dictionary<VertexPoint, List<VertexPoint>> dictConnections = new Dictionary<VertexPoint, List<VertexPoint>>();
            List<VertexPoint> lstConnections;
            List<List<VertexPoint>> arrPaths;
            List<List<VertexPoint>> newPaths;
            VertexPoint curPoint;
            int index;
            int otherPoint;
            int otherPoint2;
            int i2;
            int newPathIndex;

            // The adjacency is built as in the waypoint overload, except that a neighbour on
            // m_meshPath is left out unless it is _endPoint. _startPoint itself is pushed even
            // when it lies on m_meshPath.
            stackVertexPoints.Push(_startPoint);
            while (stackVertexPoints.Count > 0)
            {
                curPoint = stackVertexPoints.Pop();
                if (!dictConnections.ContainsKey(curPoint))
                {
                    lstConnections = new List<VertexPoint>();
                    foreach (RegionOfInterest hi in m_roiAllBounds)
                    {
                        if ((index = hi.Path.IndexOf(curPoint)) >= 0)
                        {
                            if (index == 0)
                            {
                                otherPoint = hi.Path.Count - 1;
                                otherPoint2 = 1;
                            }
                            else if (index == hi.Path.Count - 1)
                            {
                                otherPoint = hi.Path.Count - 2;
                                otherPoint2 = 0;
                            }
                            else
                            {
                                otherPoint = (index + 1) % hi.Path.Count;
                                otherPoint2 = (index - 1) % hi.Path.Count;
                            }
                            // The _endPoint test comes first, so the target stays reachable even
                            // though it may itself lie on m_meshPath.
                            if (!lstConnections.Contains(hi.Path[otherPoint]) && (
                                    hi.Path[otherPoint] == _endPoint ||
                                    !m_meshPath.Contains(hi.Path[otherPoint])
                                    ))
                            {
                                lstConnections.Add(hi.Path[otherPoint]);
                            }
                            if (!lstConnections.Contains(hi.Path[otherPoint2]) && (
                                    hi.Path[otherPoint2] == _endPoint ||
                                    !m_meshPath.Contains(hi.Path[otherPoint2])
                                    ))
                            {
                                lstConnections.Add(hi.Path[otherPoint2]);
                            }
                        }
                    }
                    dictConnections.Add(curPoint, lstConnections);
                    foreach (VertexPoint sub in lstConnections)
                    {
                        stackVertexPoints.Push(sub);
                    }
                }
            }

            arrPaths = new List<List<VertexPoint>>();
            arrPaths.Add(new List<VertexPoint>(new VertexPoint[] { _startPoint }));
            newPathIndex = -1;
            // newPathIndex stays -1 until a branch steps onto _endPoint.
            while (newPathIndex < 0 && arrPaths.Count > 0)
            {
                newPaths = new List<List<VertexPoint>>();
                foreach (List<VertexPoint> lstPaths in arrPaths)
                {
                    lstConnections = dictConnections[lstPaths[lstPaths.Count - 1]];
                    foreach (VertexPoint conn in lstConnections)
                    {
                        //Pruning unproductive paths based on the current list of found completed paths
                        for (i2 = 0; i2 < arrPaths.Count; i2++)
                        {
                            // A vertex already held by a path from the previous round, or claimed
                            // by a branch earlier in this round, is skipped. Each vertex is
                            // therefore taken by the first branch that reaches it, much like a
                            // breadth-first search tree, and every new branch ends on a different
                            // vertex.
                            if (arrPaths[i2].Contains(conn))
                                break;
                        }
                        // Every path begins with _startPoint, so a step back onto it is always
                        // pruned. When _startPoint equals _endPoint, the search therefore exhausts
                        // its branches and returns an empty list.
                        if (i2 < arrPaths.Count)
                            continue;

                        //Pruning unproductive paths based on the current list of working paths
                        for (i2 = 0; i2 < newPaths.Count; i2++)
                        {
                            if (newPaths[i2].Contains(conn))
                                break;
                        }
                        if (i2 < newPaths.Count)
                            continue;

                        newPaths.Add(new List<VertexPoint>(lstPaths));
                        // With _includeLast false, the returned path stops one vertex short of
                        // _endPoint. For a chain A–B–C ending at C, the result is [A, B], or [A,
                        // B, C] when _includeLast is set.
                        if (conn != _endPoint || _includeLast)
                        {
                            newPaths[newPaths.Count - 1].Add(conn);
                        }
                        // Breaking here and in the outer loop leaves newPathIndex pointing into
                        // newPaths. newPaths becomes arrPaths below, so the return reads the
                        // matching path.
                        if (conn == _endPoint)
                        {
                            newPathIndex = newPaths.Count - 1;
                            break;
                        }
                    }
                    if (newPathIndex >= 0)
                        break;
                }
                arrPaths = newPaths;
            }
            return newPathIndex >= 0 ? arrPaths[newPathIndex] : new List<VertexPoint>();
        }

        /// <summary>
        /// Translates annotations into polygon-paths and anchors them on the chart
        /// </summary>
        private Bitmap CreateOverlay(RegionOfInterest hi, int _width, int _height)
        {
            // A Bitmap created from just a size uses 32-bit ARGB and starts fully transparent, so
            // only what is painted here covers the chart when the bitmap is drawn.
            Bitmap overlay = new Bitmap(_width, _height);
            using (Graphics go = Graphics.FromImage(overlay))
            {
                Rectangle rcView = m_wt.View;
                // Moves the view rectangle up by its own height. A View at Y 300 with height 200
                // becomes Y 100 to 300. Its Top and Bottom then bound the modulated copies, and
                // all four edges clamp the clip polygons.
                rcView.Y -= rcView.Height;
                // Without a current point set or chart, modPeriod stays 0 and each region is drawn
                // once, at offset (0,0).
                double modPeriod = 0;
                if (m_arrPointSets != null && m_iCurrentPointSet < m_arrPointSets.Count &&
                    m_arrPointSets[m_iCurrentPointSet].gcxgcChart != null)
                {
                    modPeriod = m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod;
                }
                List<VertexPoint> selectedMeshPoints = new List<VertexPoint>();
                // The period is converted to pixel steps and truncated. A modPeriod of 6 with a
                // PtPerPxlY of 0.05 gives a yMod of 120.
                int xMod = (int)(modPeriod / m_wt.PtPerPxlX);
                int yMod = (int)(modPeriod / m_wt.PtPerPxlY);

                // Any mesh selection clears hi. The selected-region block below is then skipped,
                // and every region, including the one passed in, is drawn by the main loop.
                if (m_meshSelectPoints.Count > 0)
                {
                    hi = null;
                    // With one to three picked vertices, this collects every vertex of the regions
                    // joined to the first pick through shared vertices, and only those vertices
                    // get handles later. With four picks the list stays empty.
                    if (m_meshSelectPoints.Count > 0 && m_meshSelectPoints.Count < 4)
                    {
                        List<RegionOfInterest> arrHiSelected = new List<RegionOfInterest>();
                        // Only the first region found that holds the first pick seeds the search.
                        foreach (RegionOfInterest hi2 in m_roiAllBounds)
                        {
                            if (hi2.Path.Contains(m_meshSelectPoints[0]))
                            {
                                arrHiSelected.Add(hi2);
                                break;
                            }
                        }
                        // arrHiSelected grows while this loop runs, so regions added on the fly
                        // are scanned too. The Contains check stops a region being added twice, so
                        // the loop ends once no new region shares a vertex.
                        for (int i = 0; i < arrHiSelected.Count; i++)
                        {
                            for (int i2 = 0; i2 < arrHiSelected[i].Path.Count; i2++)
                            {
                                if (!selectedMeshPoints.Contains(arrHiSelected[i].Path[i2]))
                                    selectedMeshPoints.Add(arrHiSelected[i].Path[i2]);

                                foreach (RegionOfInterest hiConn in m_roiAllBounds)
                                {
                                    if (!arrHiSelected.Contains(hiConn))
                                    {
                                        if (hiConn.Path.Contains(arrHiSelected[i].Path[i2]))
                                        {
                                            arrHiSelected.Add(hiConn);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Draw polygons, including duplicated polygons depending on the current modulation value
                //Transform to view coordinates
                foreach (RegionOfInterest hi2 in m_roiAllBounds)
                {
                    // Comparing against hi leaves the passed-in selection for the block below,
                    // where it is painted on top. When hi is null, every region passes.
                    if (hi2 != hi)
                    {
                        //Array of points maintaining modulated polygons (where Modulation>0) - the first entry is always the original point
                        List<Point> lsModulatedPoints = new List<Point>(new Point[] { new Point(0, 0) });

                        //For each modulated point, maintain a Rectangle variable
                        Rectangle rcModulated = hi2.Bounds;
                        // Offsets are gathered upward (negative step) while the shifted bounds
                        // still end below rcView.Top, then downward while they begin above
                        // rcView.Bottom. With bounds 150–170, view 100–300 and yMod 120, the
                        // upward pass keeps only (0,0) because 30–50 ends above 100. The downward
                        // pass adds (xMod,120) for 270–290 and stops at 390–410.
                        if (modPeriod > 0)
                        {
                            Point curMod = new Point(0, 0);
                            Point incMod = new Point(-xMod, -yMod);
                            while (rcModulated.Bottom > rcView.Top)
                            {
                                if (!lsModulatedPoints.Contains(curMod))
                                    lsModulatedPoints.Add(curMod);
                                // With a yMod of 0 or less, the step would never carry the bounds
                                // past the view edge, so the loop stops after its first pass.
                                if (0 >= yMod)
                                    break;
                                curMod.Offset(incMod);
                                rcModulated.Offset(incMod);
                            }
                            rcModulated = hi2.Bounds;
                            curMod = new Point(0, 0);
                            incMod = new Point(xMod, yMod);
                            while (rcModulated.Top < rcView.Bottom)
                            {
                                if (!lsModulatedPoints.Contains(curMod))
                                    lsModulatedPoints.Add(curMod);
                                if (0 >= yMod)
                                    break;
                                curMod.Offset(incMod);
                                rcModulated.Offset(incMod);
                            }
                        }

                        //Paint the polygon for all ModulatedPoints - no duplicates, however.  At this point, also apply mouse behaviors, e.g. indicate current hotspot and hotspot sequence
                        foreach (Point offsetPt in lsModulatedPoints)
                        {
                            Point[] pointPath = hi2.PointPath;
                            for (int i = 0; i < pointPath.Length; i++)
                            {
                                // Every vertex is shifted by this copy's offset before anything is
                                // drawn for it.
                                pointPath[i].Offset(offsetPt);
                            }

                            // The first vertex is marked as the start of a figure, the middle ones
                            // as lines, and the last as a line that closes the figure.
                            // GraphicsPath therefore builds one closed polygon from these types.
                            byte[] cmTypes = new byte[pointPath.Length];
                            cmTypes[0] = (byte)PathPointType.Start;
                            for (int i = 1; i < cmTypes.Length - 1; i++)
                            {
                                cmTypes[i] = (byte)PathPointType.Line;
                            }
                            cmTypes[cmTypes.Length - 1] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);

                            //We need to represent the polygon that follows the path of the annotation, but not outside of the visible scope.
                            //This is done, essentially, by delineating a subregion within the overall polygon and filling the area only within it (clipping out all other points)
                            Point[] arrPoint = new Point[pointPath.Length];
                            // arrPoint is a copy clamped to rcView and is used only for the clip
                            // regions below. Fill, border and handles use the unclamped pointPath.
                            // For example, a vertex at (-20,50) with rcView.X at 0 becomes (0,50).
                            for (int i = 0; i < pointPath.Length; i++)
                            {
                                arrPoint[i] = new Point(pointPath[i].X, pointPath[i].Y);
                                if (arrPoint[i].X < rcView.X)
                                {
                                    arrPoint[i].X = rcView.X;
                                }
                                if (arrPoint[i].Y < rcView.Y)
                                {
                                    arrPoint[i].Y = rcView.Y;
                                }
                                if (arrPoint[i].X > rcView.Right)
                                {
                                    arrPoint[i].X = rcView.Right;
                                }
                                if (arrPoint[i].Y > rcView.Bottom)
                                {
                                    arrPoint[i].Y = rcView.Bottom;
                                }
                            }

                            //Drawing Colours
                            Color bdCol = hi2.BorderColour;
                            // On a black background the RGB channels are inverted and alpha is
                            // kept, so (255,200,0) becomes (0,55,255).
                            if (UseBlackBackground())
                            {
                                bdCol = Color.FromArgb(bdCol.A, 255 - bdCol.R, 255 - bdCol.G, 255 - bdCol.B);
                            }

                            Color fGround = hi2.FillColour;
                            if (UseBlackBackground())
                            {
                                fGround = Color.FromArgb(fGround.A, 255 - fGround.R, 255 - fGround.G, 255 - fGround.B);
                            }
                            //Drawing Objects
                            Brush br = new SolidBrush(Color.FromArgb(255, bdCol));
                            // The handle brush is fully opaque in the border colour, while the pen
                            // keeps the border's alpha. With a Custom border style the pen keeps
                            // its default dash style and the border loop below is skipped.
                            Pen pn = new Pen(bdCol, hi2.BorderWidth);

                            if (hi2.BorderStyle != DashStyle.Custom)
                            {
                                pn.DashStyle = hi2.BorderStyle;
                            }

                            // The line from centrepoint to datum is drawn only outside the
                            // polygon, because the clip becomes the current clip minus the clamped
                            // polygon.
                            if (hi2.HasDatum)
                            {
                                //Move both point coordinates	                    		
                                Point p1 = hi2.Centrepoint;
                                p1.Offset(offsetPt);
                                Point p2 = hi2.Datum;
                                p2.Offset(offsetPt);

                                //Preparing to clip the interior area not within the polygon
                                Region rgClipSave = go.Clip;
                                // Each read of Graphics.Clip yields its own Region, so excluding
                                // the polygon from rgClip leaves rgClipSave intact for the restore
                                // below.
                                Region rgClip = go.Clip;
                                GraphicsPath gpClippedOut = new GraphicsPath(arrPoint, cmTypes);
                                Region rgClip2 = new Region(gpClippedOut);
                                rgClip.Exclude(rgClip2);
                                go.Clip = rgClip;

                                //Draw the line           
                                Pen pn2 = new Pen(UserManager.GetUserConfigValueBool(TOFDSChart.UserConfigurableItem.UseBlackBackground) ? Color.Black : Color.White, 3);
                                // A 3-pixel line in the background colour goes down first, then a
                                // 1-pixel line in the border colour over it, giving the line a
                                // halo. The width is reset afterwards because pn is reused for the
                                // border.
                                go.DrawLine(pn2, p1, new Point(p2.X, p2.Y));
                                pn.Width = 1;
                                go.DrawLine(pn, p1, new Point(p2.X, p2.Y));
                                pn.Width = hi2.BorderWidth;
                                pn2.Dispose();

                                //We need to create a regional datum as to be able to move it (i.e. not just a point) - this is to be able to move it easily in DoMouseDownProcessing()
                                hi2.InvDatum = new Rectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
                                // Inflate(6,6) widens each side by 6, and the offset then shifts
                                // the rectangle back by 3. For p1 (10,10) and p2 (40,30), the
                                // rectangle (10,10,30,20) becomes (4,4,42,32) and then
                                // (1,1,42,32).
                                hi2.InvDatum.Inflate(6, 6);
                                hi2.InvDatum.Offset(-3, -3);

                                //Restore the previously saved clip region
                                go.Clip = rgClipSave;
                                // Only the regions and path made here are disposed; the clip has
                                // already been put back.
                                rgClip.Dispose();
                                rgClip2.Dispose();
                                gpClippedOut.Dispose();
                            }

                            //Fill up the polygon
                            if (hi2.OpenEnded == false && hi2.FillColour != RegionOfInterest.TransparentFill)
                            {
                                // Only closed regions whose fill is not the transparent marker get
                                // filled, using the possibly inverted fill colour.
                                Brush bm = new SolidBrush(fGround);
                                go.FillPolygon(bm, pointPath);
                                bm.Dispose();
                            }

                            // Text is clipped to the inside of the clamped polygon, so it cannot
                            // spill past the region's border or the view.
                            if (!string.IsNullOrEmpty(hi2.Text))
                            {
                                //Clip text inside the annotation (borders) -> similar logic to datum
                                Region rgClipSave = go.Clip;
                                GraphicsPath gpClippedIn = new GraphicsPath(arrPoint, cmTypes);
                                Region rgClip = new Region(gpClippedIn);
                                go.Clip = rgClip;

                                //Interpret the annotation's rich text
                                List<RTFLine> lsChartAnnStyle = InterpretRtf(hi2.Text, false);

                                //Vary orientation of the text along the slope angle
                                AnnotationData ad = new AnnotationData();

                                //Convert from slope x -> degrees
                                double slopeAng = Math.Atan((pointPath[1].Y - pointPath[0].Y) /
                                                        (double)(pointPath[1].X - pointPath[0].X)) * (180 / Math.PI);
                                // By default the text anchors at the first vertex and follows the
                                // first edge. An edge from (0,0) to (10,10) gives atan(1), which
                                // is 45 degrees. A vertical edge divides by zero to an infinity,
                                // which atan turns into plus or minus 90.
                                ad.ptAnchor = new PointD(pointPath[0].X, pointPath[0].Y);

                                // Vertical text uses the edge from the third-last vertex to the
                                // first and anchors at that third-last vertex. Angles from 0 to 90
                                // gain 180, so 30 becomes 210.
                                if (hi2.VerticalText)
                                {
                                    slopeAng = Math.Atan((pointPath[0].Y - pointPath[pointPath.Length - 3].Y) /
                                                           (double)(pointPath[0].X - pointPath[pointPath.Length - 3].X)) * (180 / Math.PI);
                                    //To prevent text from appearing flipped upside down, change slope for Quadrant I and II
                                    if (slopeAng >= 0 && slopeAng <= 90)
                                    {
                                        slopeAng += 180;
                                    }
                                    ad.ptAnchor = new PointD(pointPath[pointPath.Length - 3].X, pointPath[pointPath.Length - 3].Y);
                                }

                                //In case slope angle is nonsensical, write at some angle
                                if (double.IsNaN(slopeAng))
                                    slopeAng = 0;

                                //Write text (careful not to interpret ^ as superscript tags here)
                                AnnotationPresenter ap =
                                    new AnnotationPresenter(m_DisplayOptions, m_displayMode, m_scaleType, m_hotSpotManager);
                                // The presenter receives one note with a 100 by 100 box at the
                                // anchor and draws it into go at slopeAng. A NaN angle can only
                                // come from an edge whose two ends coincide (0/0), and it has
                                // already been replaced by 0.
                                ap.SetUpChartAnnotationStyle(lsChartAnnStyle);
                                ap.AddCurrentChartNote(new KeyValuePair<RectangleF, AnnotationData>(new RectangleF((float)ad.ptAnchor.X, (float)ad.ptAnchor.Y, 100, 100), ad));
                                ap.AnnotateChart(go, null, null, slopeAng);
                                // The saved clip is restored before the border is drawn, so the
                                // border is not clipped to the polygon.
                                go.Clip = rgClipSave;
                                rgClip.Dispose();
                                gpClippedIn.Dispose();
                            }

                            // Open-ended regions drop their last two vertices first. Segments then
                            // join consecutive points only, so this loop adds no segment from the
                            // last vertex back to the first.
                            if (hi2.BorderStyle != DashStyle.Custom)
                            {
                                Point[] borderPts = pointPath;
                                if (hi2.OpenEnded)
                                {
                                    List<Point> ptsWithoutArrowPts = new List<Point>(pointPath);
                                    ptsWithoutArrowPts.RemoveAt(ptsWithoutArrowPts.Count - 1);
                                    ptsWithoutArrowPts.RemoveAt(ptsWithoutArrowPts.Count - 1);
                                    borderPts = ptsWithoutArrowPts.ToArray();
                                }
                                for (int i = 1; i < borderPts.Length; i++)
                                {
                                    DrawLine(go, pn, borderPts[i - 1], borderPts[i]);
                                }
                            }

                            //Draw Connected Line
                            if (hi2.Style != AnnotationStyle.Text && m_nextAnnStyle != AnnotationStyle.Polygon && m_meshSelectPoints.Count > 0)
                            {
                                // Handles appear only while a mesh selection exists and the next
                                // style is not Polygon. Path and PointPath are read with the same
                                // index. Picked vertices get a red square; with a BorderWidth of 2
                                // it starts 5 pixels left of and above the vertex and is 11 wide.
                                // Vertices in selectedMeshPoints get a smaller square in the
                                // opaque border colour.
                                for (int i = 0; i < hi2.Path.Count; i++)
                                {
                                    if (m_meshSelectPoints.Contains(hi2.Path[i]))
                                    {
                                        go.FillRectangle(Brushes.Red, new Rectangle(
                                            (int)(pointPath[i].X - (Math.Ceiling(hi2.BorderWidth / 2.0f) + 4)),
                                            (int)(pointPath[i].Y - (Math.Ceiling(hi2.BorderWidth / 2.0f) + 4)),
                                            hi2.BorderWidth + 9,
                                            hi2.BorderWidth + 9
                                            ));
                                    }
                                    else if (m_meshSelectPoints.Count == 0 || selectedMeshPoints.Contains(hi2.Path[i]))
                                    {
                                        go.FillRectangle(br, new Rectangle(
                                            (int)(pointPath[i].X - (Math.Ceiling(hi2.BorderWidth / 2.0f) + 2)),
                                            (int)(pointPath[i].Y - (Math.Ceiling(hi2.BorderWidth / 2.0f) + 2)),
                                            hi2.BorderWidth + 7,
                                            hi2.BorderWidth + 7
                                            ));
                                    }
                                }
                                Point ptShift, pt1, pt2;
                                // m_meshPath is drawn as a closed red ring, with index 0 joining
                                // the last vertex to the first. Each point is converted from world
                                // to view space and shifted by this copy's offset.
                                for (int i = 0; i < m_meshPath.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        pt1 = m_wt.WorldToViewAPt(m_meshPath[m_meshPath.Count - 1]);
                                        pt2 = m_wt.WorldToViewAPt(m_meshPath[0]);
                                    }
                                    else
                                    {
                                        pt1 = m_wt.WorldToViewAPt(m_meshPath[i - 1]);
                                        pt2 = m_wt.WorldToViewAPt(m_meshPath[i]);
                                    }

                                    ptShift = offsetPt;

                                    pt1.X += ptShift.X;
                                    pt1.Y += ptShift.Y;
                                    pt2.X += ptShift.X;
                                    pt2.Y += ptShift.Y;
                                    go.DrawLine(Pens.Red, pt1, pt2);
                                }

                                // With four picks, a move icon sits just above and right of the
                                // first pick.
                                if (m_meshSelectPoints.Count == 4)
                                {
                                    pt1 = m_wt.WorldToViewAPt(m_meshSelectPoints[0]);
                                    go.DrawIcon(Resources.MoveIcon, pt1.X + 7, pt1.Y - 7);
                                }
                            }


                            // br and pn are created for each offset copy and disposed once that
                            // copy is finished.
                            br.Dispose();
                            pn.Dispose();
                        }
                    }
                }
                //Draw the currently selected region of interest together with its handles and icons
                if (hi != null)
                {
                    // The selection is painted after every other region so it lies on top. Its
                    // offsets are gathered exactly as in the main loop.
                    List<Point> lsModulatedPoints = new List<Point>(new Point[] { new Point(0, 0) });
                    Rectangle rcModulated = hi.Bounds;
                    if (modPeriod > 0)
                    {
                        Point curMod = new Point(0, 0);
                        Point incMod = new Point(-xMod, -yMod);
                        while (rcModulated.Bottom > rcView.Top)
                        {
                            if (!lsModulatedPoints.Contains(curMod))
                                lsModulatedPoints.Add(curMod);
                            if (0 >= yMod)
                                break;
                            curMod.Offset(incMod);
                            rcModulated.Offset(incMod);
                        }
                        rcModulated = hi.Bounds;
                        curMod = new Point(0, 0);
                        incMod = new Point(xMod, yMod);
                        while (rcModulated.Top < rcView.Bottom)
                        {
                            if (!lsModulatedPoints.Contains(curMod))
                                lsModulatedPoints.Add(curMod);
                            if (0 >= yMod)
                                break;
                            curMod.Offset(incMod);
                            rcModulated.Offset(incMod);
                        }
                    }
                    foreach (Point offsetPt in lsModulatedPoints)
                    {
                        Point[] pointPath = hi.PointPath;
                        for (int j = 0; j < pointPath.Length; j++)
                        {
                            pointPath[j].Offset(offsetPt);
                        }

                        //Move both point coordinates
                        Point p1 = hi.Centrepoint;
                        p1.Offset(offsetPt);
                        Point p2 = hi.Datum;
                        p2.Offset(offsetPt);

                        //Draw representation
                        byte[] cmTypes = new byte[pointPath.Length];
                        cmTypes[0] = (byte)PathPointType.Start;
                        for (int i = 1; i < cmTypes.Length - 1; i++)
                        {
                            cmTypes[i] = (byte)PathPointType.Line;
                        }
                        cmTypes[cmTypes.Length - 1] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);
                        // For an open-ended selection, the figure is closed at the third-last
                        // vertex and the last two entries take the BOTTOMMARGIN value. This path
                        // type array is used for the datum and text clips below.
                        if (hi.OpenEnded)
                        {
                            cmTypes[cmTypes.Length - 1] = cmTypes[cmTypes.Length - 2] = BOTTOMMARGIN;
                            cmTypes[cmTypes.Length - 3] |= (byte)PathPointType.CloseSubpath;
                        }

                        Color bdCol = hi.BorderColour;
                        if (UseBlackBackground())
                        {
                            bdCol = Color.FromArgb(bdCol.A, 255 - bdCol.R, 255 - bdCol.G, 255 - bdCol.B);
                        }

                        Color fGround = hi.FillColour;
                        if (UseBlackBackground())
                        {
                            fGround = Color.FromArgb(fGround.A, 255 - fGround.R, 255 - fGround.G, 255 - fGround.B);
                        }

                        Brush br = new SolidBrush(Color.FromArgb(255, bdCol));
                        Pen pn = new Pen(Color.FromArgb(255, bdCol), hi.BorderWidth);
                        // A Custom style is drawn solid here, whereas the main loop leaves such a
                        // border undrawn.
                        pn.DashStyle = (hi.BorderStyle == DashStyle.Custom) ? DashStyle.Solid : hi.BorderStyle;

                        // Unlike the main loop, this clip excludes the unclamped pointPath.
                        if (hi.HasDatum)
                        {
                            //Draw the datum
                            Region rgClipSave = go.Clip;
                            Region rgClip = go.Clip;
                            GraphicsPath gpClippedOut = new GraphicsPath(pointPath, cmTypes);
                            Region rgClip2 = new Region(gpClippedOut);
                            rgClip.Exclude(rgClip2);
                            go.Clip = rgClip;
                            Pen pn2 = new Pen(UserManager.GetUserConfigValueBool(TOFDSChart.UserConfigurableItem.UseBlackBackground) ? Color.Black : Color.White, 3);
                            go.DrawLine(pn2, p1, new Point(p2.X, p2.Y));
                            pn.Width = 1;
                            go.DrawLine(pn, p1, new Point(p2.X, p2.Y));
                            pn.Width = hi.BorderWidth;
                            pn2.Dispose();
                            // The hit rectangle grows by BorderWidth+6 on each side and is shifted
                            // back by half that. A BorderWidth of 2 gives an inflate of 8 and an
                            // offset of -4.
                            hi.InvDatum = new Rectangle(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
                            hi.InvDatum.Inflate(hi.BorderWidth + 6, hi.BorderWidth + 6);
                            hi.InvDatum.Offset(-(hi.BorderWidth + 6) / 2, -(hi.BorderWidth + 6) / 2);
                            go.Clip = rgClipSave;

                            // A dot marks the datum end. Without a datum, a closed region gets the
                            // same dot on its centrepoint instead.
                            go.FillEllipse(br, new Rectangle(
                                (int)(p2.X - (Math.Ceiling(hi.BorderWidth / 2.0f) + 3)),
                                (int)(p2.Y - (Math.Ceiling(hi.BorderWidth / 2.0f) + 3)),
                                hi.BorderWidth + 7,
                                hi.BorderWidth + 7
                                ));

                            rgClip.Dispose();
                            rgClip2.Dispose();
                            gpClippedOut.Dispose();
                        }
                        else if (!hi.OpenEnded)
                        {
                            go.FillEllipse(br, new Rectangle(
                                (int)(p1.X - (Math.Ceiling(hi.BorderWidth / 2.0f) + 3)),
                                (int)(p1.Y - (Math.Ceiling(hi.BorderWidth / 2.0f) + 3)),
                                hi.BorderWidth + 7,
                                hi.BorderWidth + 7
                                ));
                        }

                        //Paint the polygon
                        if (hi.OpenEnded == false && hi.FillColour != RegionOfInterest.TransparentFill)
                        {
                            // The fill rule is the same as in the main loop: closed regions with a
                            // non-transparent fill only.
                            Brush bm = new SolidBrush(fGround);
                            go.FillPolygon(bm, pointPath);
                            bm.Dispose();
                        }

                        //Write text inside annotation
                        if (!string.IsNullOrEmpty(hi.Text))
                        {
                            //Clip text inside the annotation (borders) -> similar logic to datum
                            Region rgClipSave = go.Clip;
                            // The text clip uses the unclamped pointPath together with the
                            // adjusted cmTypes.
                            GraphicsPath gpClippedIn = new GraphicsPath(pointPath, cmTypes);
                            Region rgClip = new Region(gpClippedIn);
                            go.Clip = rgClip;

                            //Interpret the annotation's rich text
                            List<RTFLine> lsChartAnnStyle = InterpretRtf(hi.Text, false);

                            //Vary orientation of the text along the slope angle
                            AnnotationData ad = new AnnotationData();

                            //Convert from slope x -> degrees
                            double slopeAng = Math.Atan((pointPath[1].Y - pointPath[0].Y) /
                                                    (double)(pointPath[1].X - pointPath[0].X)) * (180 / Math.PI);
                            ad.ptAnchor = new PointD(pointPath[0].X, pointPath[0].Y);

                            if (hi.VerticalText)
                            {
                                slopeAng = Math.Atan((pointPath[0].Y - pointPath[pointPath.Length - 3].Y) /
                                                       (double)(pointPath[0].X - pointPath[pointPath.Length - 3].X)) * (180 / Math.PI);
                                //To prevent text from appearing flipped upside down, change slope for Quadrant I and II
                                if (slopeAng >= 0 && slopeAng <= 90)
                                {
                                    slopeAng += 180;
                                }
                                ad.ptAnchor = new PointD(pointPath[pointPath.Length - 3].X, pointPath[pointPath.Length - 3].Y);
                            }

                            //In case slope angle is nonsensical, write at some angle
                            if (double.IsNaN(slopeAng))
                                slopeAng = 0;

                            //Write text (careful not to interpret ^ as superscript tags here)
                            AnnotationPresenter ap = new AnnotationPresenter(m_DisplayOptions, m_displayMode, m_scaleType, m_hotSpotManager);
                            ap.SetUpChartAnnotationStyle(lsChartAnnStyle);
                            ap.AddCurrentChartNote(new KeyValuePair<RectangleF, AnnotationData>(new RectangleF((float)ad.ptAnchor.X, (float)ad.ptAnchor.Y, 100, 100), ad));
                            ap.AnnotateChart(go, null, null, slopeAng);
                            go.Clip = rgClipSave;
                            rgClip.Dispose();
                            gpClippedIn.Dispose();
                        }

                        // For an open-ended selection, the trailing two vertices are dropped
                        // before the outline and handles. DrawLines joins consecutive points
                        // without closing the figure.
                        if (hi.OpenEnded)
                        {
                            List<Point> ptsWithoutArrowPts = new List<Point>(pointPath);
                            ptsWithoutArrowPts.RemoveAt(ptsWithoutArrowPts.Count - 1);
                            ptsWithoutArrowPts.RemoveAt(ptsWithoutArrowPts.Count - 1);
                            pointPath = ptsWithoutArrowPts.ToArray();
                        }
                        go.DrawLines(pn, pointPath);
                        pn.Dispose();

                        if (hi.Style != AnnotationStyle.Text)
                        {
                            // Each vertex gets a square and each edge midpoint a dot; (0,0) and
                            // (10,6) give a midpoint of (5,3). j wraps to 0, so a closed shape
                            // gets a dot on its closing edge, which open-ended ones skip.
                            for (int i = 0; i < pointPath.Length; i++)
                            {
                                int j = (i + 1) % pointPath.Length;
                                Point midPt = new Point((pointPath[i].X + pointPath[j].X) / 2, (pointPath[i].Y + pointPath[j].Y) / 2);
                                go.FillRectangle(br, new Rectangle(
                                    (int)(pointPath[i].X - (Math.Ceiling(hi.BorderWidth / 2.0f) + 2)),
                                    (int)(pointPath[i].Y - (Math.Ceiling(hi.BorderWidth / 2.0f) + 2)),
                                    hi.BorderWidth + 7,
                                    hi.BorderWidth + 7
                                    ));
                                if (!hi.OpenEnded || j > 0)
                                {
                                    go.FillEllipse(br, new Rectangle(
                                        (int)(midPt.X - (Math.Ceiling(hi.BorderWidth / 2.0f) + 3)),
                                        (int)(midPt.Y - (Math.Ceiling(hi.BorderWidth / 2.0f) + 3)),
                                        hi.BorderWidth + 7,
                                        hi.BorderWidth + 7
                                        ));
                                }
                            }
                        }
                        // Three icons sit around the first vertex: delete below-left, move
                        // above-right and properties below-right. They are drawn again for each
                        // offset copy.
                        go.DrawIcon(Resources.DeleteAnnIcon, pointPath[0].X - 7, pointPath[0].Y + 8);
                        go.DrawIcon(Resources.MoveIcon, pointPath[0].X + 7, pointPath[0].Y - 7);
                        go.DrawIcon(Resources.PropertyIcon, pointPath[0].X + 7, pointPath[0].Y + 8);
                        br.Dispose();
                    }
                }

                // A Polygon style with exactly four picks draws a red quadrilateral joining the
                // picks in the order 0-1-2-3-0. Each pick gets a 9 by 9 marker centred on it, and
                // a move icon is drawn at the first pick.
                if (m_nextAnnStyle == AnnotationStyle.Polygon && m_meshSelectPoints.Count == 4)
                {
                    Point[] actualPts = new Point[] {
                        m_wt.WorldToViewAPt(m_meshSelectPoints[0]),
                        m_wt.WorldToViewAPt(m_meshSelectPoints[1]),
                        m_wt.WorldToViewAPt(m_meshSelectPoints[2]),
                        m_wt.WorldToViewAPt(m_meshSelectPoints[3])
                        };
                    for (int i = 0; i < m_meshSelectPoints.Count; i++)
                    {
                        go.FillRectangle(Brushes.Red, new Rectangle(actualPts[i].X - 4, actualPts[i].Y - 4, 9, 9));
                    }
                    go.DrawLine(Pens.Red, actualPts[0], actualPts[1]);
                    go.DrawLine(Pens.Red, actualPts[1], actualPts[2]);
                    go.DrawLine(Pens.Red, actualPts[2], actualPts[3]);
                    go.DrawLine(Pens.Red, actualPts[3], actualPts[0]);
                    go.DrawIcon(Resources.MoveIcon, actualPts[0].X + 7, actualPts[0].Y - 7);
                }
            }
            // The caller owns the returned bitmap; RenderAnnotations keeps it and disposes the one
            // it replaces.
            return overlay;
        }
    }
}
