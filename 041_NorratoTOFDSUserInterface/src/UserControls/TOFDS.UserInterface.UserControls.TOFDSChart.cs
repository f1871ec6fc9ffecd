using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Returns true when this move edited an annotation or when hit-testing found a region
        /// under the cursor. It returns false when the mouse is at the same pixel as
        /// m_mostRecentMousePosition or when no branch applies. An exception is logged through
        /// Tracer and not rethrown, and the status reached before the failure is returned.
        /// </summary>
        private bool OnAnnotationMouseMove(object sender, MouseEventArgs e)
        {
            // status stays false unless a branch below acts on the move; at the end it is also
            // what triggers RefreshControl.
            bool status = false;

            try
            {
                // Set when any moved vertex belongs to a region whose IsSolvent is true. The whole
                // control is then repainted and every point set redrawn, not just the selection's
                // box.
                bool solvent_affected = false;

                // invalidate the bounding rectangle of the ROI...
                Rectangle rect;
                Point point = new Point(e.X, e.Y);
                // update asks for the annotation overlay bitmap to be rebuilt after the branches
                // below have run.
                bool update = false;
                // Mesh mode: taken while corners are held in m_meshSelectPoints, or for a
                // right-button drag on an X line even with no corners. The mesh branches index
                // m_meshSelectPoints[0] to [3] and wrap with % 4, so they rely on four corners.
                if (m_meshSelectPoints.Count > 0 || (m_annLineHotspot == HotspotTypes.XLine && e.Button == MouseButtons.Right))
                {
                    // A move event at the same pixel as m_mostRecentMousePosition changes nothing,
                    // and the method returns false.
                    if (!(m_mostRecentMousePosition.X == point.X && m_mostRecentMousePosition.Y == point.Y))
                    {
                        // Drag branch: m_annDragLine and m_annLineHotspot describe what was
                        // grabbed. With any button other than left or right the move only
                        // hit-tests.
                        if (m_annDragLine && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right))
                        {
                            // get the index of the selected line...
                            int index = m_annLineIndex;

                            // work out how far the mouse has moved...
                            int dx = point.X - m_mostRecentMousePosition.X;
                            // dx and dy are the whole offset from m_mostRecentMousePosition, which
                            // this method advances only in the rubber-band branch. Each drag
                            // branch adds them to a saved start position, not to the vertex's
                            // current one, so repeated events recompute from the start instead of
                            // accumulating.
                            int dy = point.Y - m_mostRecentMousePosition.Y;
                            // A right-drag with m_bMesh set grows a strip of new regions outward
                            // from the side of the mesh that holds the selected line. m_bMesh is
                            // cleared at once, so only the first qualifying move builds the strip,
                            // and later moves of the drag fall through to the hotspot branches.
                            if (m_bMesh && e.Button == MouseButtons.Right)
                            {
                                m_bMesh = false;
                                // nextIndex wraps, so the line that starts at the last vertex ends
                                // at vertex 0.
                                int nextIndex = (index + 1) % m_roiCurrentSelection.Path.Count;
                                // Only a line with both ends on the outer mesh path m_meshPath can
                                // be extended. For an inner line nothing happens and status stays
                                // false.
                                if (!m_meshPath.Contains(m_roiCurrentSelection.Path[index]) || !m_meshPath.Contains(m_roiCurrentSelection.Path[nextIndex]))
                                {
                                    // do nothing
                                }
                                else
                                {
                                    // remainingVertices collects indices into
                                    // m_meshContainedPoints for one whole side of the mesh, from
                                    // one corner back to the previous corner.
                                    List<int> remainingVertices = new List<int>();
                                    // First point of selected line...
                                    int pathIndex = m_meshPath.IndexOf(m_roiCurrentSelection.Path[index]);

                                    // If the line starts exactly at a corner, step past it first,
                                    // so the forward search below finds the corner at the far end
                                    // of the side and not the start itself. Example: with corners
                                    // at path indices 0, 3, 6 and 9 of 12 and the line starting at
                                    // 3, the search begins at 4 and stops at 6.
                                    if (m_meshSelectPoints.Contains(m_meshPath[pathIndex]))
                                        pathIndex = (pathIndex + 1) % m_meshPath.Count;
                                    while (!m_meshSelectPoints.Contains(m_meshPath[pathIndex]))
                                        pathIndex = (pathIndex + 1) % m_meshPath.Count;

                                    bool stop = false;
                                    // Walk backward from that corner, wrapping from 0 to the last
                                    // index, and add each path point until the previous corner is
                                    // reached; that corner is added after the loop. With the
                                    // corners above and a line starting at 4, the side collected
                                    // is path points 6, 5, 4, 3, so the list runs from the later
                                    // corner to the earlier one.
                                    while (!stop)
                                    {
                                        // Entries are indices into m_meshContainedPoints, not into
                                        // the path, because the quads are built from contained
                                        // points; each side point must therefore also be in that
                                        // list.
                                        remainingVertices.Add(m_meshContainedPoints.IndexOf(m_meshPath[pathIndex]));

                                        pathIndex--;
                                        if (pathIndex < 0)
                                            pathIndex = m_meshPath.Count - 1;
                                        stop = m_meshSelectPoints.Contains(m_meshPath[pathIndex]);
                                    }

                                    remainingVertices.Add(m_meshContainedPoints.IndexOf(m_meshPath[pathIndex]));

                                    // newRoiVertices will hold one four-vertex path per segment of
                                    // the side. type records which side matched (0 to 3) and later
                                    // becomes the selected line index in the new region that holds
                                    // the dragged line.
                                    List<List<VertexPoint>> newRoiVertices = new List<List<VertexPoint>>();
                                    int type = 0;
                                    // Side running back from corner 1 to corner 0. Each new quad
                                    // joins two existing side points to fresh VertexPoint copies
                                    // at the same coordinates, so the strip starts with zero width
                                    // and gains area only once the copies are moved.
                                    if (m_meshContainedPoints[remainingVertices[0]] == m_meshSelectPoints[1] && m_meshContainedPoints[remainingVertices[remainingVertices.Count - 1]] == m_meshSelectPoints[0])
                                    {
                                        newRoiVertices.Add(new List<VertexPoint>(new VertexPoint[] { new VertexPoint(m_meshContainedPoints[remainingVertices[1]].X,
                    m_meshContainedPoints[remainingVertices[1]].Y),
                new VertexPoint(m_meshContainedPoints[remainingVertices[0]].X, m_meshContainedPoints[remainingVertices[0]].Y),
                m_meshContainedPoints[remainingVertices[0]], m_meshContainedPoints[remainingVertices[1]]}));

                                        // Each further segment reuses the previous quad's copy and
                                        // side point (newRoiVertices[0][0] and [0][3]) and adds
                                        // one new copy, so neighbouring quads share vertices.
                                        // Inserting at 0 keeps the latest quad first: afterwards
                                        // newRoiVertices[0] lies at the end of the side given by
                                        // remainingVertices' last entry, and the last element lies
                                        // at its first entry.
                                        for (pathIndex = 1; pathIndex < remainingVertices.Count - 1; pathIndex++)
                                        {
                                            newRoiVertices.Insert(0, new List<VertexPoint>(new VertexPoint[] { new VertexPoint(m_meshContainedPoints[remainingVertices[pathIndex + 1]].X,
                    m_meshContainedPoints[remainingVertices[pathIndex + 1]].Y), newRoiVertices[0][0], newRoiVertices[0][3], m_meshContainedPoints[remainingVertices[pathIndex + 1]] }));
                                        }

                                        // The corners move outward. Old corners 1 and 0 become
                                        // corners 2 and 3, and their copies become the new corners
                                        // 0 and 1, so the strip now forms the mesh's outer side.
                                        m_meshSelectPoints[2] = m_meshSelectPoints[1];
                                        m_meshSelectPoints[3] = m_meshSelectPoints[0];
                                        m_meshSelectPoints[0] = newRoiVertices[0][0];
                                        m_meshSelectPoints[1] = newRoiVertices[newRoiVertices.Count - 1][1];
                                        type = 0;
                                    }
                                    else if (m_meshContainedPoints[remainingVertices[0]] == m_meshSelectPoints[2] && m_meshContainedPoints[remainingVertices[remainingVertices.Count - 1]] == m_meshSelectPoints[1])
                                    {
                                        newRoiVertices.Add(new List<VertexPoint>(new VertexPoint[] { m_meshContainedPoints[remainingVertices[1]],
                new VertexPoint(m_meshContainedPoints[remainingVertices[1]].X, m_meshContainedPoints[remainingVertices[1]].Y),
                new VertexPoint(m_meshContainedPoints[remainingVertices[0]].X, m_meshContainedPoints[remainingVertices[0]].Y),
                m_meshContainedPoints[remainingVertices[0]]}));

                                        for (pathIndex = 1; pathIndex < remainingVertices.Count - 1; pathIndex++)
                                        {
                                            newRoiVertices.Insert(0, new List<VertexPoint>(new VertexPoint[] { m_meshContainedPoints[remainingVertices[pathIndex + 1]],
                new VertexPoint(m_meshContainedPoints[remainingVertices[pathIndex + 1]].X,m_meshContainedPoints[remainingVertices[pathIndex + 1]].Y),
                newRoiVertices[0][1], newRoiVertices[0][0]}));
                                        }

                                        // Old corners 1 and 2 move to positions 0 and 3, and their
                                        // copies take positions 1 and 2.
                                        m_meshSelectPoints[0] = m_meshSelectPoints[1];
                                        m_meshSelectPoints[3] = m_meshSelectPoints[2];
                                        m_meshSelectPoints[1] = newRoiVertices[0][1];
                                        m_meshSelectPoints[2] = newRoiVertices[newRoiVertices.Count - 1][2];
                                        type = 1;
                                    }
                                    else if (m_meshContainedPoints[remainingVertices[0]] == m_meshSelectPoints[3] && m_meshContainedPoints[remainingVertices[remainingVertices.Count - 1]] == m_meshSelectPoints[2])
                                    {
                                        newRoiVertices.Add(new List<VertexPoint>(new VertexPoint[] { m_meshContainedPoints[remainingVertices[0]], m_meshContainedPoints[remainingVertices[1]], new VertexPoint(m_meshContainedPoints[remainingVertices[1]].X, m_meshContainedPoints[remainingVertices[1]].Y),
                new VertexPoint(m_meshContainedPoints[remainingVertices[0]].X, m_meshContainedPoints[remainingVertices[0]].Y)}));

                                        for (pathIndex = 1; pathIndex < remainingVertices.Count - 1; pathIndex++)
                                        {
                                            newRoiVertices.Insert(0, new List<VertexPoint>(new VertexPoint[] { newRoiVertices[0][1], m_meshContainedPoints[remainingVertices[pathIndex + 1]],
                new VertexPoint(m_meshContainedPoints[remainingVertices[pathIndex + 1]].X, m_meshContainedPoints[remainingVertices[pathIndex + 1]].Y), newRoiVertices[0][2]}));
                                        }

                                        // Old corners 3 and 2 move to positions 0 and 1, and their
                                        // copies take positions 2 and 3.
                                        m_meshSelectPoints[0] = m_meshSelectPoints[3];
                                        m_meshSelectPoints[1] = m_meshSelectPoints[2];
                                        m_meshSelectPoints[2] = newRoiVertices[0][2];
                                        m_meshSelectPoints[3] = newRoiVertices[newRoiVertices.Count - 1][3];
                                        type = 2;
                                    }
                                    else if (m_meshContainedPoints[remainingVertices[0]] == m_meshSelectPoints[0] && m_meshContainedPoints[remainingVertices[remainingVertices.Count - 1]] == m_meshSelectPoints[3])
                                    {
                                        newRoiVertices.Add(new List<VertexPoint>(new VertexPoint[] { new VertexPoint(m_meshContainedPoints[remainingVertices[0]].X,
                    m_meshContainedPoints[remainingVertices[0]].Y), m_meshContainedPoints[remainingVertices[0]], m_meshContainedPoints[remainingVertices[1]], new VertexPoint(m_meshContainedPoints[remainingVertices[1]].X,
                    m_meshContainedPoints[remainingVertices[1]].Y)}));

                                        for (pathIndex = 1; pathIndex < remainingVertices.Count - 1; pathIndex++)
                                        {
                                            newRoiVertices.Insert(0, new List<VertexPoint>(new VertexPoint[] { newRoiVertices[0][3], newRoiVertices[0][2], m_meshContainedPoints[remainingVertices[pathIndex + 1]],
                new VertexPoint(m_meshContainedPoints[remainingVertices[pathIndex + 1]].X, m_meshContainedPoints[remainingVertices[pathIndex + 1]].Y)}));
                                        }

                                        // Old corners 0 and 3 move to positions 1 and 2, and their
                                        // copies take positions 0 and 3.
                                        m_meshSelectPoints[1] = m_meshSelectPoints[0];
                                        m_meshSelectPoints[2] = m_meshSelectPoints[3];
                                        m_meshSelectPoints[0] = newRoiVertices[newRoiVertices.Count - 1][0];
                                        m_meshSelectPoints[3] = newRoiVertices[0][3];
                                        type = 3;
                                    }

                                    // The ends of the originally selected line are kept, so the
                                    // new region that contains both of them can be found and
                                    // selected.
                                    VertexPoint lineStart = m_roiCurrentSelection.Path[index];
                                    VertexPoint lineEnd = m_roiCurrentSelection.Path[nextIndex];
                                    // Create new roi list and update roi selecteds
                                    m_meshContainedPoints.Clear();
                                    // m_meshContainedPoints has just been cleared and is refilled
                                    // from the new quads only, each vertex once, so afterwards it
                                    // holds only the strip's vertices.
                                    for (pathIndex = 0; pathIndex < newRoiVertices.Count; pathIndex++)
                                    {
                                        // Each quad becomes a RegionOfInterest with a black border
                                        // and a fresh Guid key.
                                        RegionOfInterest roi = new RegionOfInterest(m_wt);
                                        roi.BorderColour = Color.Black;
                                        roi.Key = Guid.NewGuid();
                                        roi.Path = newRoiVertices[pathIndex];
                                        List<string> allROINames = new List<string>(m_roiAllBounds.Count);
                                        foreach (RegionOfInterest sroi in m_roiAllBounds)
                                        {
                                            allROINames.Add(sroi.Name);
                                        }

                                        int naming;
                                        // Pick the smallest N for which "Region of interest N" is
                                        // unused. Names are re-read for each quad, so quads added
                                        // earlier in this loop count. Example: with 1 and 3 taken,
                                        // N is 2.
                                        for (naming = 1; allROINames.Contains("Region of interest " + naming.ToString()); naming++)
                                        {
                                        }
                                        roi.Name = "Region of interest " + naming.ToString();

                                        m_roiAllBounds.Add(roi);
                                        roi.SortBounds();

                                        // The quad holding both ends of the dragged line becomes
                                        // the selection, with type as its line index. Its two ends
                                        // are read after SortBounds and stored as the drag's start
                                        // points.
                                        if (roi.Path.Contains(lineStart) && roi.Path.Contains(lineEnd))
                                        {
                                            m_roiCurrentSelection = roi;
                                            m_annLineIndex = type;
                                            m_vpSelectMain = roi.Path[m_annLineIndex];
                                            m_vpSelectSec = roi.Path[(m_annLineIndex + 1) % roi.Path.Count];
                                        }

                                        // Update the container point bank
                                        for (int i = 0; i < newRoiVertices[pathIndex].Count; i++)
                                        {
                                            // Contains keeps a vertex shared by two neighbouring
                                            // quads from being added twice.
                                            if (!m_meshContainedPoints.Contains(newRoiVertices[pathIndex][i]))
                                            {
                                                m_meshContainedPoints.Add(newRoiVertices[pathIndex][i]);
                                            }
                                        }
                                    }
                                    // Build outermost Path
                                    m_meshPath.Clear();
                                    // Rebuild the outer path by joining the ShortestPath results
                                    // for corners 0 to 1, 1 to 2, 2 to 3 and 3 to 0, so the path
                                    // runs round the mesh in corner order.
                                    m_meshPath.AddRange(ShortestPath(m_meshSelectPoints[0], m_meshSelectPoints[1], false));
                                    m_meshPath.AddRange(ShortestPath(m_meshSelectPoints[1], m_meshSelectPoints[2], false));
                                    m_meshPath.AddRange(ShortestPath(m_meshSelectPoints[2], m_meshSelectPoints[3], false));
                                    m_meshPath.AddRange(ShortestPath(m_meshSelectPoints[3], m_meshSelectPoints[0], false));
                                    // Snapshot the outer path and the contained points as new
                                    // VertexPoint objects. Later drags read these as start
                                    // positions, so they must not share objects with the live
                                    // lists, or moving a point would also move its baseline.
                                    m_meshOriginalPath = new List<VertexPoint>(m_meshPath.Count);
                                    for (int i = 0; i < m_meshPath.Count; i++)
                                    {
                                        m_meshOriginalPath.Add(new VertexPoint(m_meshPath[i].X, m_meshPath[i].Y));
                                    }
                                    m_meshOriginalContainedPoints = new List<VertexPoint>(m_meshContainedPoints.Count);
                                    for (int i = 0; i < m_meshContainedPoints.Count; i++)
                                    {
                                        m_meshOriginalContainedPoints.Add(new VertexPoint(m_meshContainedPoints[i].X, m_meshContainedPoints[i].Y));
                                    }

                                    this.Invalidate();
                                    update = true;
                                    status = true;
                                }
                            }
                            else if (m_annLineHotspot == HotspotTypes.YLine)
                            {
                                // move the start and end points of the selected line...
                                if (m_nextAnnStyle == AnnotationStyle.MeshAnalysis)
                                {
                                    // Here index is a corner number. Corners index and index + 1
                                    // (wrapping) are moved from the entries at the same indices in
                                    // m_meshOriginalPath.
                                    int nextIndex = (index + 1) % m_meshSelectPoints.Count;

                                    // work out which transform we are using...
                                    Point mainPointModifier = m_wt.WorldToViewAPt(m_meshOriginalPath[index]);
                                    // The base point is converted to view coordinates, offset by
                                    // the drag in pixels and converted back to world coordinates;
                                    // the other drag branches use the same pattern.
                                    m_meshSelectPoints[index] = m_wt.ViewToWorldAPt(new Point(mainPointModifier.X + dx, mainPointModifier.Y + dy));

                                    Point secondPointModifier = m_wt.WorldToViewAPt(m_meshOriginalPath[nextIndex]);
                                    m_meshSelectPoints[nextIndex] = m_wt.ViewToWorldAPt(new Point(secondPointModifier.X + dx, secondPointModifier.Y + dy));

                                    // otherEndIndex is the corner before index, (index + 3) % 4: 0
                                    // for index 1 and 3 for index 0. It stays fixed, because only
                                    // index and nextIndex were moved.
                                    int otherEndIndex = (index + 3) % 4;
                                    // use prev point and main point
                                    int pIndex = index;
                                    // For corners 1 and 3 the points are stretched along X between
                                    // the fixed corner and the moved one, and sheared in Y. For
                                    // corners 0 and 2 the same is done with X and Y swapped.
                                    if (index == 1 || index == 3)
                                    {
                                        // denominatorA is the X scale factor, the new span over
                                        // the original span between the two corners. It stays 1
                                        // when the original span is zero.
                                        double denominatorA = 1;
                                        if (m_meshOriginalPath[pIndex].X != m_meshOriginalPath[otherEndIndex].X)
                                            denominatorA = (m_meshSelectPoints[pIndex].X - m_meshSelectPoints[otherEndIndex].X) / (m_meshOriginalPath[pIndex].X - m_meshOriginalPath[otherEndIndex].X);

                                        // m2 and constant2 describe the original edge as y = m2 *
                                        // x + constant2. For a horizontal edge the slope is 0 and
                                        // the constant is the edge's Y.
                                        double m2 = 0;
                                        double constant2 = m_meshOriginalPath[pIndex].Y;
                                        if (m_meshOriginalPath[pIndex].Y != m_meshOriginalPath[otherEndIndex].Y)
                                        {
                                            m2 = (m_meshOriginalPath[pIndex].Y - m_meshOriginalPath[otherEndIndex].Y) / (m_meshOriginalPath[pIndex].X - m_meshOriginalPath[otherEndIndex].X);
                                            constant2 = m_meshOriginalPath[pIndex].Y - m2 * m_meshOriginalPath[pIndex].X;
                                        }

                                        // m3 and constant3 describe the same edge after the move.
                                        double m3 = 0;
                                        double constant3 = m_meshSelectPoints[pIndex].Y;
                                        if (m_meshSelectPoints[pIndex].Y != m_meshSelectPoints[otherEndIndex].Y)
                                        {
                                            m3 = (m_meshSelectPoints[pIndex].Y - m_meshSelectPoints[otherEndIndex].Y) / (m_meshSelectPoints[pIndex].X - m_meshSelectPoints[otherEndIndex].X);
                                            constant3 = m_meshSelectPoints[pIndex].Y - m3 * m_meshSelectPoints[pIndex].X;
                                        }

                                        // Each point's X is scaled about the fixed corner's
                                        // original X, and its Y is shifted by how far the edge
                                        // line has moved at that new X. Example: original corner X
                                        // 10 and fixed X 0, moved corner at (15, 3) with the fixed
                                        // one at (0, 0), and the original edge flat at y = 0. The
                                        // scale is 1.5 and m3 is 0.2, so a point at (4, 5) goes to
                                        // (6, 6.2).
                                        for (int i = 0; i < m_meshContainedPoints.Count; i++)
                                        {
                                            m_meshContainedPoints[i].X = (float)(m_meshOriginalPath[otherEndIndex].X + (m_meshOriginalContainedPoints[i].X - m_meshOriginalPath[otherEndIndex].X) * denominatorA);
                                            m_meshContainedPoints[i].Y = m_meshOriginalContainedPoints[i].Y + (float)(m3 * m_meshContainedPoints[i].X + constant3 - (m2 * m_meshContainedPoints[i].X + constant2));
                                        }
                                    }
                                    else
                                    {
                                        // Same mapping with the axes swapped. Y is scaled, each
                                        // edge is written as x = m * y + constant, and X is
                                        // shifted using the already updated Y.
                                        double denominatorA = 1;
                                        if (m_meshOriginalPath[pIndex].Y != m_meshOriginalPath[otherEndIndex].Y)
                                            denominatorA = (m_meshSelectPoints[pIndex].Y - m_meshSelectPoints[otherEndIndex].Y) / (m_meshOriginalPath[pIndex].Y - m_meshOriginalPath[otherEndIndex].Y);

                                        double m2 = 0;
                                        double constant2 = m_meshOriginalPath[pIndex].X;
                                        if (m_meshOriginalPath[pIndex].X != m_meshOriginalPath[otherEndIndex].X)
                                        {
                                            m2 = (m_meshOriginalPath[pIndex].X - m_meshOriginalPath[otherEndIndex].X) / (m_meshOriginalPath[pIndex].Y - m_meshOriginalPath[otherEndIndex].Y);
                                            constant2 = m_meshOriginalPath[pIndex].X - m2 * m_meshOriginalPath[pIndex].Y;
                                        }

                                        double m3 = 0;
                                        double constant3 = m_meshSelectPoints[pIndex].X;
                                        if (m_meshSelectPoints[pIndex].X != m_meshSelectPoints[otherEndIndex].X)
                                        {
                                            m3 = (m_meshSelectPoints[pIndex].X - m_meshSelectPoints[otherEndIndex].X) / (m_meshSelectPoints[pIndex].Y - m_meshSelectPoints[otherEndIndex].Y);
                                            constant3 = m_meshSelectPoints[pIndex].X - m3 * m_meshSelectPoints[pIndex].Y;
                                        }

                                        for (int i = 0; i < m_meshContainedPoints.Count; i++)
                                        {
                                            m_meshContainedPoints[i].Y = (float)(m_meshOriginalPath[otherEndIndex].Y + (m_meshOriginalContainedPoints[i].Y - m_meshOriginalPath[otherEndIndex].Y) * denominatorA);
                                            m_meshContainedPoints[i].X = m_meshOriginalContainedPoints[i].X + (float)(m3 * m_meshContainedPoints[i].Y + constant3 - (m2 * m_meshContainedPoints[i].Y + constant2));
                                        }
                                    }
                                }
                                else
                                {
                                    // Other styles: the side of the mesh holding the selected line
                                    // is dragged, and the interior points are interpolated between
                                    // that side and the opposite one.
                                    if (m_roiCurrentSelection != null)
                                    {
                                        int nextIndex = (index + 1) % m_roiCurrentSelection.Path.Count;
                                        if (m_meshPath.Contains(m_roiCurrentSelection.Path[index]) && m_meshPath.Contains(m_roiCurrentSelection.Path[nextIndex]))
                                        {
                                            List<int> remainingVertices = new List<int>();
                                            // movedVertices first holds the path index of each
                                            // corner, in corner order. The two corners of the
                                            // dragged side are removed below, leaving the two
                                            // corners of the opposite side.
                                            List<int> movedVertices = new List<int>();
                                            for (int i = 0; i < m_meshSelectPoints.Count; i++)
                                                movedVertices.Add(m_meshPath.IndexOf(m_meshSelectPoints[i]));

                                            // First point of selected line...
                                            int pathIndex = m_meshPath.IndexOf(m_roiCurrentSelection.Path[index]);

                                            // As in the split above, step past a starting corner
                                            // and find the corner that ends this side.
                                            if (m_meshSelectPoints.Contains(m_meshPath[pathIndex]))
                                                pathIndex = (pathIndex + 1) % m_meshPath.Count;
                                            while (!m_meshSelectPoints.Contains(m_meshPath[pathIndex]))
                                                pathIndex = (pathIndex + 1) % m_meshPath.Count;

                                            // That end corner belongs to the dragged side, so it
                                            // is dropped from the corner list.
                                            movedVertices.Remove(pathIndex);
                                            bool stop = false;

                                            // Walk backward to the previous corner, moving each
                                            // point on the way, both corners included, from its
                                            // original path position plus the drag offset. The
                                            // stop test comes after the move, so the last corner
                                            // is moved before the loop exits.
                                            while (true)
                                            {
                                                remainingVertices.Add(m_meshContainedPoints.IndexOf(m_meshPath[pathIndex]));

                                                // if in these portions, set them in their proper place too
                                                foreach (RegionOfInterest roi in m_roiAllBounds)
                                                {
                                                    // Only the first region whose path holds the point
                                                    // is passed to MoveVertex.
                                                    if (roi.Path.Contains(m_meshPath[pathIndex]))
                                                    {
                                                        if (roi.IsSolvent)
                                                            solvent_affected = true;
                                                        // m_meshOriginalPath is indexed with pathIndex, so
                                                        // it has to line up with m_meshPath point for point.
                                                        Point startPointModifier = m_wt.WorldToViewAPt(m_meshOriginalPath[pathIndex]);
                                                        MoveVertex(roi, roi.Path.IndexOf(m_meshPath[pathIndex]), m_wt.ViewToWorldAPt(new Point(
                                                            startPointModifier.X + dx, startPointModifier.Y + dy)));
                                                        break;
                                                    }
                                                }

                                                if (stop)
                                                    break;

                                                pathIndex--;
                                                if (pathIndex < 0)
                                                    pathIndex = m_meshPath.Count - 1;
                                                stop = m_meshSelectPoints.Contains(m_meshPath[pathIndex]);
                                            }
                                            // Drop the second corner of the dragged side; the two
                                            // corners left belong to the opposite side.
                                            movedVertices.Remove(pathIndex);

                                            if (m_roiCurrentSelection.IsSolvent)
                                                solvent_affected = true;

                                            // lineChoice becomes the first of the two remaining
                                            // corners in cyclic order. The list keeps corner
                                            // order, so for corners 0 and 3 the pair reads 0 then
                                            // 3; since 0 equals (3 + 1) % 4, lineChoice becomes 3
                                            // and the opposite side runs from 3 to 0.
                                            int lineChoice = m_meshSelectPoints.IndexOf(m_meshPath[movedVertices[0]]);
                                            int otherChoice = m_meshSelectPoints.IndexOf(m_meshPath[movedVertices[1]]);
                                            if (lineChoice == (otherChoice + 1) % 4)
                                                lineChoice = otherChoice;

                                            pathIndex = m_meshPath.IndexOf(m_meshSelectPoints[lineChoice]);

                                            // intermediary is true when the opposite side starts
                                            // at corner 1 or 3. Interior points are then
                                            // interpolated along X, otherwise along Y.
                                            bool intermediary = (lineChoice == 1 || lineChoice == 3);
                                            // movedVertices is reused to collect the
                                            // contained-point indices of the opposite side,
                                            // walking forward from lineChoice to the next corner
                                            // inclusive. These points are not moved here; they
                                            // anchor the interpolation.
                                            movedVertices.Clear();
                                            do
                                            {
                                                movedVertices.Add(m_meshContainedPoints.IndexOf(m_meshPath[pathIndex]));
                                                pathIndex = (pathIndex + 1) % m_meshPath.Count;
                                                stop = m_meshSelectPoints.Contains(m_meshPath[pathIndex]);
                                            } while (!stop);
                                            movedVertices.Add(m_meshContainedPoints.IndexOf(m_meshPath[pathIndex]));

                                            // sizeCoeff is the drag offset in world units.
                                            // Converting (dx, dy) and (0, 0) and subtracting the
                                            // two removes the transform's offset and keeps only
                                            // the scaled displacement.
                                            VertexPoint sizeCoeff = m_wt.ViewToWorldAPt(new Point(dx, dy));
                                            VertexPoint zeroPoint = m_wt.ViewToWorldAPt(new Point(0, 0));
                                            sizeCoeff.X -= zeroPoint.X;
                                            sizeCoeff.Y -= zeroPoint.Y;

                                            // Each contained point that lies on neither side is
                                            // placed again, in the first region whose path holds
                                            // it.
                                            for (pathIndex = 0; pathIndex < m_meshContainedPoints.Count; pathIndex++)
                                            {
                                                // Points on either side are skipped: the dragged
                                                // side was moved above, and the opposite side stays
                                                // where it is.
                                                if (movedVertices.Contains(pathIndex) || remainingVertices.Contains(pathIndex))
                                                {
                                                }
                                                else
                                                {
                                                    // if in these portions, set them in their proper place too
                                                    foreach (RegionOfInterest roi in m_roiAllBounds)
                                                    {
                                                        if (roi.Path.Contains(m_meshContainedPoints[pathIndex]))
                                                        {
                                                            if (roi.IsSolvent)
                                                                solvent_affected = true;

                                                            // Find the nearest opposite-side point (endIndex1)
                                                            // and the nearest dragged-side point (endIndex2) by
                                                            // the distance between original positions. On a tie
                                                            // the earlier point is kept, because the comparison
                                                            // is strict.
                                                            int endIndex1 = -1, endIndex2 = -1;
                                                            double min1 = double.MaxValue, min2 = double.MaxValue;
                                                            double distance;
                                                            for (int i = 0; i < movedVertices.Count; i++)
                                                            {
                                                                distance = Math.Sqrt(Math.Pow(m_meshOriginalContainedPoints[movedVertices[i]].X - m_meshOriginalContainedPoints[pathIndex].X, 2.0) + Math.Pow(m_meshOriginalContainedPoints[movedVertices[i]].Y - m_meshOriginalContainedPoints[pathIndex].Y, 2.0));
                                                                if (distance < min1)
                                                                {
                                                                    min1 = distance;
                                                                    endIndex1 = movedVertices[i];
                                                                }
                                                            }
                                                            for (int i = 0; i < remainingVertices.Count; i++)
                                                            {
                                                                distance = Math.Sqrt(Math.Pow(m_meshOriginalContainedPoints[remainingVertices[i]].X - m_meshOriginalContainedPoints[pathIndex].X, 2.0)
                                                                    + Math.Pow(m_meshOriginalContainedPoints[remainingVertices[i]].Y - m_meshOriginalContainedPoints[pathIndex].Y, 2.0));
                                                                if (distance < min2)
                                                                {
                                                                    min2 = distance;
                                                                    endIndex2 = remainingVertices[i];
                                                                }
                                                            }

                                                            float newX, newY;

                                                            // The point keeps its original fraction of the way
                                                            // between the two ends along X, or along Y in the
                                                            // other case. That coordinate is mapped onto the
                                                            // ends' current span, and the other coordinate gets
                                                            // the same fraction of the drag offset. Example:
                                                            // ends at original X 0 and 10, the point at 4,
                                                            // current ends at 0 and 15: the fraction is 0.4, the
                                                            // new X is 6, and with sizeCoeff.Y of 5 the new Y is
                                                            // the original Y plus 2.
                                                            if (intermediary)
                                                            {
                                                                newX = m_meshContainedPoints[endIndex1].X + (m_meshOriginalContainedPoints[pathIndex].X - m_meshOriginalContainedPoints[endIndex1].X) *
                                                                    (m_meshContainedPoints[endIndex2].X - m_meshContainedPoints[endIndex1].X) / (m_meshOriginalContainedPoints[endIndex2].X - m_meshOriginalContainedPoints[endIndex1].X);
                                                                newY = (float)(m_meshOriginalContainedPoints[pathIndex].Y + sizeCoeff.Y * (m_meshOriginalContainedPoints[pathIndex].X - m_meshOriginalContainedPoints[endIndex1].X) / (m_meshOriginalContainedPoints[endIndex2].X - m_meshOriginalContainedPoints[endIndex1].X));
                                                            }
                                                            else
                                                            {
                                                                newX = (float)(m_meshOriginalContainedPoints[pathIndex].X + sizeCoeff.X * (m_meshOriginalContainedPoints[pathIndex].Y - m_meshOriginalContainedPoints[endIndex1].Y) / (m_meshOriginalContainedPoints[endIndex2].Y - m_meshOriginalContainedPoints[endIndex1].Y));
                                                                newY = m_meshContainedPoints[endIndex1].Y + (m_meshOriginalContainedPoints[pathIndex].Y - m_meshOriginalContainedPoints[endIndex1].Y) *
                                                                    (m_meshContainedPoints[endIndex2].Y - m_meshContainedPoints[endIndex1].Y) / (m_meshOriginalContainedPoints[endIndex2].Y - m_meshOriginalContainedPoints[endIndex1].Y);
                                                            }

                                                            MoveVertex(roi, roi.Path.IndexOf(m_meshContainedPoints[pathIndex]),
                                                                new VertexPoint(newX, newY));
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // update
                                        VertexPoint currentVPmain = m_roiCurrentSelection.Path[m_annLineIndex];
                                        // The vertex at m_annLineIndex is remembered before
                                        // SortBounds and looked up again afterwards, so the line
                                        // index follows that vertex whatever order SortBounds
                                        // leaves. This runs even when the line was not on the mesh
                                        // path.
                                        m_roiCurrentSelection.SortBounds();
                                        for (int i = 0; i < m_roiCurrentSelection.Path.Count; i++)
                                        {
                                            if (m_roiCurrentSelection.Path[i] == currentVPmain)
                                            {
                                                m_annLineIndex = i;
                                                break;
                                            }
                                        }
                                    }
                                }
                                this.Invalidate();
                                update = true;
                                status = true;
                            }
                            else if (m_annLineHotspot == HotspotTypes.Bounds)
                            {
                                // Right button in mesh mode: each vertex in m_listmove is moved
                                // from its start in m_liststart, and the two lists line up index
                                // for index.
                                if (e.Button == MouseButtons.Right)
                                {
                                    for (int i = 0; i < m_listmove.Count; i++)
                                    {
                                        foreach (RegionOfInterest roi in m_roiAllBounds)
                                        {
                                            if (roi.Path.Contains(m_listmove[i]))
                                            {
                                                Point startPointModifier = m_wt.WorldToViewAPt(m_liststart[i]);
                                                MoveVertex(roi, roi.Path.IndexOf(m_listmove[i]), m_wt.ViewToWorldAPt(new Point(
                                                    startPointModifier.X + dx, startPointModifier.Y + dy)));

                                                break;
                                            }
                                        }
                                    }
                                    // solvent_affected is set if any region that shares a vertex
                                    // with the selection is solvent.
                                    for (int i = 0; i < m_roiCurrentSelection.Path.Count; i++)
                                    {
                                        foreach (RegionOfInterest roi in m_roiAllBounds)
                                        {
                                            if (roi.Path.Contains(m_roiCurrentSelection.Path[i]))
                                                if (roi.IsSolvent)
                                                    solvent_affected = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Left button: in mesh analysis style the four corners move
                                    // first from their entries in m_meshOriginalPath. Then every
                                    // contained point moves from m_meshOriginalContainedPoints, so
                                    // the whole mesh shifts by the drag.
                                    if (m_nextAnnStyle == AnnotationStyle.MeshAnalysis)
                                    {
                                        for (int i = 0; i < m_meshSelectPoints.Count; i++)
                                        {
                                            Point startPointModifier = m_wt.WorldToViewAPt(m_meshOriginalPath[i]);
                                            m_meshSelectPoints[i] = m_wt.ViewToWorldAPt(new Point(
                                                startPointModifier.X + dx, startPointModifier.Y + dy));
                                        }
                                    }

                                    for (int i = 0; i < m_meshContainedPoints.Count; i++)
                                    {
                                        foreach (RegionOfInterest roi in m_roiAllBounds)
                                        {
                                            if (roi.Path.Contains(m_meshContainedPoints[i]))
                                            {
                                                Point startPointModifier = m_wt.WorldToViewAPt(m_meshOriginalContainedPoints[i]);
                                                MoveVertex(roi, roi.Path.IndexOf(m_meshContainedPoints[i]), m_wt.ViewToWorldAPt(new Point(
                                                    startPointModifier.X + dx, startPointModifier.Y + dy)));

                                                break;
                                            }
                                        }
                                    }
                                    for (int i = 0; i < m_roiCurrentSelection.Path.Count; i++)
                                    {
                                        foreach (RegionOfInterest roi in m_roiAllBounds)
                                        {
                                            if (roi.Path.Contains(m_roiCurrentSelection.Path[i]))
                                                if (roi.IsSolvent)
                                                    solvent_affected = true;
                                        }
                                    }
                                }
                                this.Invalidate();
                                update = true;
                                status = true;
                            }
                        }
                        else // hit-detect ROI
                        {
                            // Without a drag the move only hit-tests. A region found under the
                            // cursor becomes the selection, but this path does not set update, so
                            // the overlay is not rebuilt.
                            int index;
                            HotspotTypes hotspot;
                            // FindAnnotation also reports an index and a hotspot; this branch uses
                            // only the returned region.
                            RegionOfInterest roi = FindAnnotation(point, out index, out hotspot);
                            if (roi != null && roi != m_roiCurrentSelection)
                            {
                                m_roiCurrentSelection = roi;
                            }
                            status = (roi != null);
                        }
                    }
                }
                else
                {
                    if (!(m_mostRecentMousePosition.X == point.X && m_mostRecentMousePosition.Y == point.Y))
                    {
                        // Plain mode. The selection's old area is repainted before anything
                        // changes. Inflate(8, 8) grows each side by 8 and Offset(-3, -3) shifts
                        // the box up and left, so bounds (100, 100, 50, 20) become (89, 89, 66,
                        // 36).
                        if (m_roiCurrentSelection != null)
                        {
                            rect = m_roiCurrentSelection.Bounds;
                            rect.Inflate(8, 8);
                            rect.Offset(-3, -3);
                            this.Invalidate(rect);
                            this.Invalidate(m_roiCurrentSelection.InvDatum);
                        }

                        // Rubber band for a new region: the rectangle from the start point to the
                        // previous position is invalidated to erase it, then the one to the
                        // current point to draw it. Min and Abs allow dragging in any direction.
                        // Example: start (10, 10) and previous (30, 40) give (10, 10, 20, 30),
                        // inflated by 1 to (9, 9, 22, 32).
                        if (m_bNewAnn && e.Button == MouseButtons.Right)
                        {
                            // add a new ROI...
                            int x = Math.Min(m_newAnnotationStartPoint.X, m_mostRecentMousePosition.X);
                            int y = Math.Min(m_newAnnotationStartPoint.Y, m_mostRecentMousePosition.Y);
                            int width = Math.Abs(m_newAnnotationStartPoint.X - m_mostRecentMousePosition.X);
                            int height = Math.Abs(m_newAnnotationStartPoint.Y - m_mostRecentMousePosition.Y);
                            rect = new Rectangle(x, y, width, height);
                            rect.Inflate(1, 1);
                            this.Invalidate(rect);
                            x = Math.Min(m_newAnnotationStartPoint.X, point.X);
                            y = Math.Min(m_newAnnotationStartPoint.Y, point.Y);
                            width = Math.Abs(m_newAnnotationStartPoint.X - point.X);
                            height = Math.Abs(m_newAnnotationStartPoint.Y - point.Y);
                            rect = new Rectangle(x, y, width, height);
                            rect.Inflate(1, 1);
                            this.Invalidate(rect);
                            status = true;

                            // Only here is m_mostRecentMousePosition advanced, so the next event
                            // erases the rectangle drawn to this point.
                            m_mostRecentMousePosition = point;
                        }
                        else if (m_annDragLine && m_roiCurrentSelection != null && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right))
                        {
                            // get the index of the selected line...
                            int index = m_annLineIndex;

                            // work out how far the mouse has moved...
                            int dx = point.X - m_mostRecentMousePosition.X;
                            int dy = point.Y - m_mostRecentMousePosition.Y;

                            // A right-drag with m_bMesh set pulls a new region off the selected
                            // line. Its path is the line's two end vertices, shared with the
                            // selection, plus copies of them, so it begins with no area. m_bMesh
                            // is cleared, so only the first qualifying move creates a region.
                            if (m_bMesh && e.Button == MouseButtons.Right)
                            {
                                m_bMesh = false;
                                int nextIndex = (index + 1) % m_roiCurrentSelection.Path.Count;
                                VertexPoint vp = new VertexPoint(m_roiCurrentSelection.Path[index].X, m_roiCurrentSelection.Path[index].Y);
                                RegionOfInterest roi = new RegionOfInterest(m_wt);
                                roi.BorderColour = Color.Black;
                                roi.Key = Guid.NewGuid();
                                roi.Path = new List<VertexPoint>(new VertexPoint[] { m_roiCurrentSelection.Path[index],vp,
                    new VertexPoint(m_roiCurrentSelection.Path[nextIndex].X, m_roiCurrentSelection.Path[nextIndex].Y), m_roiCurrentSelection.Path[nextIndex]});

                                List<string> allROINames = new List<string>(m_roiAllBounds.Count);
                                foreach (RegionOfInterest sroi in m_roiAllBounds)
                                {
                                    allROINames.Add(sroi.Name);
                                }
                                int naming;
                                // Same smallest-free-number naming as for the mesh strip.
                                for (naming = 1; allROINames.Contains("Region of interest " + naming.ToString()); naming++)
                                {
                                }
                                roi.Name = "Region of interest " + naming.ToString();

                                m_roiAllBounds.Add(roi);
                                roi.SortBounds();
                                // After SortBounds the copy vp is looked up, so that
                                // m_annLineIndex names the line that starts at it in the new
                                // region, which becomes the selection.
                                for (int i = 0; i < roi.Path.Count; i++)
                                {
                                    if (roi.Path[i] == vp)
                                    {
                                        m_annLineIndex = i;
                                        break;
                                    }
                                }
                                m_roiCurrentSelection = roi;
                                update = true;
                                status = true;
                            }
                            else if (m_annLineHotspot == HotspotTypes.YLine)
                            {
                                // move the start and end points of the selected line...
                                Point startPointModifier = m_wt.WorldToViewAPt(m_vpSelectMain);
                                // index is m_annLineIndex, the line's first vertex. It wraps
                                // before the second move, so for the last line the end is vertex
                                // 0.
                                MoveVertex(m_roiCurrentSelection, index, m_wt.ViewToWorldAPt(new Point(
                                    startPointModifier.X + dx, startPointModifier.Y + dy)));

                                index = (index + 1) % m_roiCurrentSelection.Path.Count;

                                Point updatePointModifier = m_wt.WorldToViewAPt(m_vpSelectSec);
                                MoveVertex(m_roiCurrentSelection, index, m_wt.ViewToWorldAPt(new Point(
                                    updatePointModifier.X + dx, updatePointModifier.Y + dy)));
                                // solvent_affected is set if any region that shares a vertex with
                                // the selection is solvent.
                                for (int i = 0; i < m_roiCurrentSelection.Path.Count; i++)
                                {
                                    foreach (RegionOfInterest roi in m_roiAllBounds)
                                    {
                                        if (roi.Path.Contains(m_roiCurrentSelection.Path[i]))
                                            if (roi.IsSolvent)
                                                solvent_affected = true;
                                    }
                                }
                                // update
                                VertexPoint currentMain = m_roiCurrentSelection.Path[m_annLineIndex];
                                // Keep m_annLineIndex on the same start vertex after SortBounds
                                // reorders the path.
                                m_roiCurrentSelection.SortBounds();
                                for (int i = 0; i < m_roiCurrentSelection.Path.Count; i++)
                                {
                                    if (m_roiCurrentSelection.Path[i] == currentMain)
                                    {
                                        m_annLineIndex = i;
                                        break;
                                    }
                                }
                                status = true;
                            }
                            else if (m_annLineHotspot == HotspotTypes.XLine)
                            {
                                // move the start and end points of the selected line...
                                Point startPointModifier = m_wt.WorldToViewAPt(m_vpSelectMain);
                                MoveVertex(m_roiCurrentSelection, index, m_wt.ViewToWorldAPt(new Point(
                                    startPointModifier.X + dx, startPointModifier.Y + dy)));
                                // Only the regions that hold that one vertex are checked for
                                // solvent.
                                foreach (RegionOfInterest roi in m_roiAllBounds)
                                {
                                    if (roi.IsSolvent && roi.Path.Contains(m_roiCurrentSelection.Path[index]))
                                    {
                                        solvent_affected = true;
                                        break;
                                    }
                                }
                                status = true;
                            }
                            else if (m_annLineHotspot == HotspotTypes.NewVertex)
                            {
                                // break the line in two at the specified point and add a new vertex...
                                VertexPoint start = m_roiCurrentSelection.Path[m_annLineIndex];
                                VertexPoint end = m_roiCurrentSelection.Path[(m_annLineIndex + 1) % m_roiCurrentSelection.Path.Count];
                                m_annLineIndex++;
                                VertexPoint vp = m_wt.ViewToWorldAPt(new Point(point.X, point.Y));
                                // After the increment the insert position is the old index plus
                                // one; for the last line this equals Count, so the vertex is
                                // appended.
                                m_roiCurrentSelection.Path.Insert(m_annLineIndex, vp);
                                m_vpSelectMain = new VertexPoint(vp.X, vp.Y);

                                // Every other region that holds both the start and the end gets
                                // the same vertex object. If they sit at the first and last
                                // positions, the closing edge, the vertex is appended; otherwise
                                // it goes after the lower index. Example: in a four-vertex path,
                                // indices 3 and 0 append at 4, while 1 and 2 insert at 2.
                                for (int i = 0; i < m_roiAllBounds.Count; i++)
                                {
                                    if (m_roiAllBounds[i] != m_roiCurrentSelection)
                                    {
                                        int nstartindex, nendindex;
                                        if ((0 <= (nstartindex = m_roiAllBounds[i].Path.IndexOf(start))))
                                        {
                                            if (0 <= (nendindex = m_roiAllBounds[i].Path.IndexOf(end)))
                                            {
                                                if ((nstartindex == 0 && nendindex == m_roiAllBounds[i].Path.Count - 1) || (nendindex == 0 && nstartindex == m_roiAllBounds[i].Path.Count - 1))
                                                {
                                                    m_roiAllBounds[i].Path.Add(vp);
                                                }
                                                else
                                                {
                                                    m_roiAllBounds[i].Path.Insert((Math.Min(nstartindex, nendindex)) + 1, vp);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The hotspot becomes XLine, so the following moves of this drag
                                // take the XLine branch and drag the new vertex alone.
                                m_annLineHotspot = HotspotTypes.XLine;
                                status = true;
                            }
                            else if (m_annLineHotspot == HotspotTypes.Datum)
                            {
                                // just move the datum...
                                if (m_roiCurrentSelection.HasDatum)
                                {
                                    // The datum is stored in view coordinates as given, not
                                    // converted to world coordinates like the vertices.
                                    m_roiCurrentSelection.Datum = new Point(point.X, point.Y);
                                    status = true;
                                }
                            }
                            else if (m_annLineHotspot == HotspotTypes.Bounds)
                            {
                                // move all vertices with the same X or Y coordinate as the currently selected line...
                                List<VertexPoint> movedVertices = new List<VertexPoint>();
                                List<RegionOfInterest> movedRois = new List<RegionOfInterest>();
                                movedRois.Add(this.m_roiCurrentSelection);
                                // With the right button, any region that shares a vertex with one
                                // already in movedRois is appended while the loop runs, so the
                                // move spreads to every region connected through shared vertices.
                                // With the left button only the selection moves.
                                for (int i = 0; i < movedRois.Count; i++)
                                {
                                    for (int j = 0; j < movedRois[i].Path.Count; j++)
                                    {
                                        if (!movedVertices.Contains(movedRois[i].Path[j]))
                                        {
                                            int moveIndex = m_listmove.IndexOf(movedRois[i].Path[j]);
                                            Point startPointModifier = m_wt.WorldToViewAPt(m_liststart[moveIndex]);
                                            MoveVertex(movedRois[i], j, m_wt.ViewToWorldAPt(new Point(
                                                startPointModifier.X + dx, startPointModifier.Y + dy)));
                                            movedVertices.Add(movedRois[i].Path[j]);
                                        }
                                        if (e.Button == MouseButtons.Right)
                                        {
                                            foreach (RegionOfInterest roi in m_roiAllBounds)
                                            {
                                                if (!movedRois.Contains(roi) && roi.Path.Contains(movedRois[i].Path[j]))
                                                    movedRois.Add(roi);
                                            }
                                        }
                                    }
                                }
                                // Stop at the first moved vertex found in a solvent region.
                                foreach (VertexPoint vp in movedVertices)
                                {
                                    foreach (RegionOfInterest roi in m_roiAllBounds)
                                    {
                                        if (roi.IsSolvent && roi.Path.Contains(vp))
                                        {
                                            solvent_affected = true;
                                            break;
                                        }
                                    }
                                    if (solvent_affected)
                                    {
                                        break;
                                    }
                                }
                                // Repaint each moved region's area, inflated by 2 and shifted up
                                // and left by 1, along with its datum.
                                for (int i = 0; i < movedRois.Count; i++)
                                {
                                    rect = movedRois[i].Bounds;
                                    rect.Inflate(2, 2);
                                    rect.Offset(-1, -1);
                                    this.Invalidate(rect);
                                    this.Invalidate(movedRois[i].InvDatum);
                                }
                            }
                            // Every case of this drag branch ends with update and status set,
                            // including a datum move on a region with no datum.
                            update = true;
                            status = true;
                        }
                        else // hit-detect ROI
                        {
                            int index;
                            HotspotTypes hotspot;
                            // Unlike the mesh-mode hit test, a change of selection here sets
                            // update, so the overlay is rebuilt.
                            RegionOfInterest roi = FindAnnotation(point, out index, out hotspot);
                            if (roi != null && roi != m_roiCurrentSelection)
                            {
                                m_roiCurrentSelection = roi;
                                update = true;
                            }
                            status = (roi != null);
                        }
                    }
                }

                if (update)
                {
                    // CreateOverlay is given the current selection, which may be null, and the
                    // control's size.
                    Bitmap overlay = CreateOverlay(m_roiCurrentSelection, this.Width, this.Height);
                    Bitmap oldOverlay = m_annotationOverlay;
                    // The new overlay is swapped in before the old one is disposed, so
                    // m_annotationOverlay is at no point left holding a disposed bitmap here.
                    m_annotationOverlay = overlay;
                    if (oldOverlay != null)
                        oldOverlay.Dispose();
                    if (m_roiCurrentSelection != null)
                    {
                        rect = m_roiCurrentSelection.Bounds;
                        rect.Inflate(8, 8);
                        rect.Offset(-3, -3);
                        this.Invalidate(rect);
                        this.Invalidate(m_roiCurrentSelection.InvDatum);
                        // A solvent edit repaints the whole control, sets ReplaceData on each
                        // point set that has chart data and redraws all sets. It runs only when a
                        // selection exists.
                        if (solvent_affected)
                        {
                            this.Invalidate();
                            for (int pointArrayIndex = 0; pointArrayIndex < m_arrPointSets.Count; pointArrayIndex++)
                            {
                                if (m_arrPointSets[pointArrayIndex].chartData != null)
                                {
                                    m_arrPointSets[pointArrayIndex].chartData.ReplaceData = true;
                                }
                            }
                            DrawAllSets(false, false);
                        }
                    }
                }

                // RefreshControl runs whenever status is true, unless DisableRefresh is set.
                if (status && !DisableRefresh)
                    RefreshControl(this);
            }
            catch (Exception ex)
            {
                // Exceptions are logged through Tracer and not rethrown; the status set before the
                // failure is the one returned.
                Tracer.Exception(ex);
            }

            return status;
        }
    }
}
