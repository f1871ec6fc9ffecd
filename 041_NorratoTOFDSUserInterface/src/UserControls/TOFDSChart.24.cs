using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.UserInterface;
using Norrato.TOFDS.UserInterface.UserControls;
using Norrato.TOFDS.TracerUtils;


namespace Norrato.TOFDS.UserInterface.UserControls
{
	public partial class TOFDSChart : UserControl
	{
		#region Class Variables
		


		#endregion

		#region properties

		#endregion

		#region method
		/// <summary>
		/// Advance the undo buffer
		/// </summary>
		public void RedoEdit()
		{
			// Moves iUndoPos one record forward and restores the regions stored there. If it is
			// already on the last record, it is clamped back to Count - 1 and only
			// NoFurtherRedoHistory fires. Nothing is restored in that case.
			try
			{
				// refresh region of interest
				if(!string.IsNullOrEmpty(this.m_arrPointSets[this.m_iCurrentPointSet].sUndoTempFile) && this.m_objUndoHistoryFileStream != null && this.m_objUndoHistoryFileStream.Length > 0)
				{
					// go forward to next record in file
					this.m_arrPointSets[this.m_iCurrentPointSet].iUndoPos++;

					// check if we're at the end of the file
					if(this.m_arrPointSets[this.m_iCurrentPointSet].iUndoPos >= this.m_arrPointSets[this.m_iCurrentPointSet].arrFileIndex.Count)
					{
						// reset pos
						this.m_arrPointSets[this.m_iCurrentPointSet].iUndoPos = this.m_arrPointSets[this.m_iCurrentPointSet].arrFileIndex.Count - 1;

						// trigger event
						if (NoFurtherRedoHistory != null)
							NoFurtherRedoHistory(this, null);
					}
					else
					{
						// access history file
						this.m_objReadUndoHistory = new BinaryReader(this.m_objUndoHistoryFileStream); 

						if(this.m_objReadUndoHistory != null)
						{
							// move pos to beginning of new record
							long size = this.m_arrPointSets[this.m_iCurrentPointSet].arrFileIndex[this.m_arrPointSets[this.m_iCurrentPointSet].iUndoPos];

							// Each entry in arrFileIndex is the absolute byte offset where a
							// record starts, so the seek is from the beginning of the stream, not
							// from the current position.
							this.m_objReadUndoHistory.BaseStream.Seek(size, SeekOrigin.Begin);

							// restore record
							this.m_roiAllBounds = RestoreRegionsOfInterest(this.m_objReadUndoHistory);
						}

						// check if we're at the end of the file
						if(this.m_arrPointSets[this.m_iCurrentPointSet].iUndoPos == this.m_arrPointSets[this.m_iCurrentPointSet].arrFileIndex.Count - 1)
						{
							// trigger events
							if (NoFurtherRedoHistory != null)
								NoFurtherRedoHistory(this, null);

							// trigger event
							if (RedoClicked != null)
								RedoClicked(this, null);
						}
						else
						{
							// trigger event
							if (RedoClicked != null)
								RedoClicked(this, null);
						}
					}

					// The selection is dropped on both paths, including the clamped one, so the
					// rebuilt overlay draws no selection.
					this.m_roiCurrentSelection = null;

					// update the overlay
					Bitmap bmpOverlay = this.CreateOverlay(this.m_roiCurrentSelection, this.Width, this.Height);

					// The new overlay is assigned before the old one is disposed, so
					// m_annotationOverlay never refers to a disposed bitmap.
					Bitmap bmpOld = this.m_annotationOverlay;

					this.m_annotationOverlay = bmpOverlay;

					if (bmpOld != null)
						bmpOld.Dispose();

					if (!DisableRefresh)
						RefreshControl(this);
				}
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}
		}


		/// <summary>
		/// Apply annotation properties to all annotations
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnApplyAnnotationPropertiesToAll(object sender, EventArgs e)
		{
			try
			{
				// set the new annotation properties
				RegionOfInterest roiSettings = ((AnnotationProperties)sender).Annotation;

				// update all the other regions
				foreach (RegionOfInterest roi in this.m_roiAllBounds)
				{
					roi.BorderStyle = roiSettings.BorderStyle;
					roi.BorderWidth = roiSettings.BorderWidth;
					roi.BorderColour = roiSettings.BorderColour;

					// refresh area
					Rectangle rect = roi.Bounds;
					// Inflate grows each side by 2 and Offset then shifts left and up by 1. For
					// bounds (10,10,20,20) this gives (7,7,24,24), which covers 3 extra pixels on
					// the top and left edges and 1 on the bottom and right.
					rect.Inflate(2, 2);
					rect.Offset(-1, -1);
					base.Invalidate(rect);
					base.Invalidate(roi.InvDatum);
				}

				// update the overlay
				Bitmap bmpOverlay = this.CreateOverlay(this.m_roiCurrentSelection, this.Width, this.Height);

				Bitmap bmpOld = this.m_annotationOverlay;

				this.m_annotationOverlay = bmpOverlay;

				if (bmpOld != null)
					bmpOld.Dispose();
				if (this.m_roiCurrentSelection != null)
				{
					Rectangle rect2 = this.m_roiCurrentSelection.Bounds;
					// The selected region gets a wider margin. For bounds (10,10,20,20),
					// Inflate(8,8) and Offset(-3,-3) give (-1,-1,36,36).
					rect2.Inflate(8, 8);
					rect2.Offset(-3, -3);
					base.Invalidate(rect2);
					base.Invalidate(this.m_roiCurrentSelection.InvDatum);
				}

				if (!DisableRefresh)
					RefreshControl(this);
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}
		}



		/// <summary>
		/// Apply annotation properties to all annotations connected in the mesh
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnApplyAnnotationPropertiesToMesh(object sender, EventArgs e)
		{
			try
			{
				// set the new annotation properties
				RegionOfInterest roiSettings = ((AnnotationProperties)sender).Annotation;

				List<RegionOfInterest> selectedROIs = new List<RegionOfInterest>();

				selectedROIs.Add(roiSettings);
				// selectedROIs grows inside this loop, so Count is re-read on each pass. Regions
				// linked only through other regions are still reached. The loop ends when no
				// unvisited region shares a path vertex with any visited one. The seed region
				// itself is not restyled here.
				for (int i = 0; i < selectedROIs.Count; i++)
				{
					foreach (RegionOfInterest roi in this.m_roiAllBounds)
					{
						if (!selectedROIs.Contains(roi))
						{
							for (int k = 0; k < roi.Path.Count; k++)
							{
								if (selectedROIs[i].Path.Contains(roi.Path[k]))
								{
									roi.BorderStyle = roiSettings.BorderStyle;
									roi.BorderWidth = roiSettings.BorderWidth;
									roi.BorderColour = roiSettings.BorderColour;

									// refresh area
									Rectangle rect = roi.Bounds;
									rect.Inflate(2, 2);
									rect.Offset(-1, -1);
									base.Invalidate(rect);
									base.Invalidate(roi.InvDatum);

									selectedROIs.Add(roi);
								}
							}
						}
					}
				}

				// update the overlay
				Bitmap bmpOverlay = this.CreateOverlay(this.m_roiCurrentSelection, this.Width, this.Height);

				Bitmap bmpOld = this.m_annotationOverlay;

				this.m_annotationOverlay = bmpOverlay;

				if (bmpOld != null)
					bmpOld.Dispose();
				if (this.m_roiCurrentSelection != null)
				{
					Rectangle rect2 = this.m_roiCurrentSelection.Bounds;
					rect2.Inflate(8, 8);
					rect2.Offset(-3, -3);
					base.Invalidate(rect2);
					base.Invalidate(this.m_roiCurrentSelection.InvDatum);
				}

				if (!DisableRefresh)
					RefreshControl(this);
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}
		}



		/// <summary>
		/// Annotation property changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAnnotationPropertyChanged(object sender, EventArgs e)
		{
			try
			{
				// update the overlay
				Bitmap bmpOverlay = this.CreateOverlay(this.m_roiCurrentSelection, this.Width, this.Height);

				Bitmap bmpOld = this.m_annotationOverlay;

				this.m_annotationOverlay = bmpOverlay;

				if (bmpOld != null)
					bmpOld.Dispose();

				Rectangle rect = ((AnnotationProperties)sender).Annotation.Bounds;
				rect.Inflate(8, 8);
				rect.Offset(-3, -3);
				base.Invalidate(rect);
				base.Invalidate(((AnnotationProperties)sender).Annotation.InvDatum);

				// check if we'ver made or removed a solvent
				if (this.m_roiCurrentSelection != null)
				{
					// The data is redrawn when the region either was a solvent before the edit or
					// is one now. Adding and removing a solvent both change the plotted data.
					if (this.m_bWasSolvent || this.m_roiCurrentSelection.IsSolvent)
					{
						// force chart refresh
						base.Invalidate();

						// reset indicator for calculated data
						for (int iSetIndex = 0; iSetIndex < this.m_arrPointSets.Count; iSetIndex++)
						{
							// Sets without chartData are skipped. Every other set is flagged
							// ReplaceData before DrawAllSets runs.
							if (this.m_arrPointSets[iSetIndex].chartData != null)
							{
								this.m_arrPointSets[iSetIndex].chartData.ReplaceData = true;
							}
						}

						// redraw sets
						this.DrawAllSets(false, false);
					}
				}

				if (!DisableRefresh)
					RefreshControl(this);
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}
		}



		/// <summary>
		/// Annotation change complete callback
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAnnotationChangeComplete(object sender, EventArgs e)
		{
			try
			{
				// update undo file creating a new record
				this.UpdateUndoFile();
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}
		}



		/// <summary>
		/// Mouse down on annotation event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private bool OnAnnotationMouseDown(object sender, MouseEventArgs e)
		{
			bool bRedrawOverlays = false;

			try
			{

				// check if we have Property gird panel and remove
				if (this.FindForm().Controls.ContainsKey("AnnotationProperties"))
				{
					// The properties panel is found by its control name on the parent form. If
					// FindForm returns null, this throws and the click is only logged.
					Control f = this.FindForm().Controls["AnnotationProperties"];
					this.FindForm().Controls.Remove(f);
					f.Dispose();
				}

				// setup a world coordinate point of mouse location
				Point ptMouseLocationWorld = new Point(e.X, e.Y);

				RegionOfInterest roiAnnotation = null;

				// check if we're clicking on something there already (as Mesh annotation doesn't use the normal annotation structure we don't need to check it)
				if (m_nextAnnStyle != AnnotationStyle.Mesh)
				{
					roiAnnotation = this.FindAnnotation(ptMouseLocationWorld, out m_annLineIndex, out m_annLineHotspot);

					// When four mesh points are selected, a plain line hit whose start vertex is
					// not one of those points is treated as a mesh line.
					if (m_meshSelectPoints.Count == 4 && m_annLineHotspot == HotspotTypes.Line)
					{
						if (!m_meshSelectPoints.Contains(roiAnnotation.Path[m_annLineIndex]))
						{
							m_annLineHotspot = HotspotTypes.MeshLine;
						}
					}
				}

				if (roiAnnotation != null)
				{
					this.m_roiCurrentSelection = roiAnnotation;
					// left click
					if (e.Button == MouseButtons.Left || (e.Button == MouseButtons.Right && (m_annLineHotspot == HotspotTypes.Line ||m_annLineHotspot ==HotspotTypes.MeshLine||m_annLineHotspot==HotspotTypes.Path || m_annLineHotspot == HotspotTypes.MeshArea)))
					{
						//check the annotation style right is mesh or not
						if (!(m_annLineHotspot == HotspotTypes.MeshArea) && !(m_annLineHotspot == HotspotTypes.Line))
						{
							// For hotspots other than MeshArea and Line, a right click turns mesh
							// mode on and becomes a MeshLine drag. A left click turns mesh mode
							// off.
							m_bMesh = (e.Button == MouseButtons.Right) ? m_bMesh = true : m_bMesh = false;
							if (m_bMesh == true)
							{
								m_annLineHotspot =HotspotTypes.MeshLine;
							}
						}

						// set flags to indicate mouse dragging on a line
						this.m_annDragLine = true;
						this.m_mostRecentMousePosition = ptMouseLocationWorld;

						// setup path original path for modification
						if (m_annLineHotspot == HotspotTypes.MeshArea)
						{
							// This collects each distinct vertex of the current selection into
							// m_listmove. On a right click, roiforMove grows while it is iterated,
							// so every region sharing a vertex, directly or through others, is
							// moved too. m_listmove must already be allocated.
							List<RegionOfInterest> roiforMove = new List<RegionOfInterest>();
							m_listmove.Clear();
							roiforMove.Clear();
							roiforMove.Add(m_roiCurrentSelection);
							for (int i = 0; i < roiforMove.Count; i++)
							{
								for (int j = 0; j < roiforMove[i].Path.Count; j++)
								{
									if (!m_listmove.Contains(roiforMove[i].Path[j]))
									{
										m_listmove.Add(roiforMove[i].Path[j]);
									}

									// right click
									// select all the ROIs that need update positions
									if (e.Button == MouseButtons.Right)
									{
										foreach (RegionOfInterest roi in this.m_roiAllBounds)
										{
											if (!roiforMove.Contains(roi))
											{
												if (roi.Path.Contains(roiforMove[i].Path[j]))
												{
													roiforMove.Add(roi);
												}
											}
										}
									}
								}

							}
							

							//store the points in a temporary array 
							m_liststart = new List<VertexPoint>(m_listmove.Count);
							// The start positions are copied into new VertexPoint objects so a
							// drag can be measured against them while the originals move.
							foreach (VertexPoint point in m_listmove)
							{
								m_liststart.Add(new VertexPoint(point.X, point.Y));
							}
						}

						//store point A,B in Mesh
						if (!(m_annLineHotspot == HotspotTypes.Point) && !(m_annLineHotspot == HotspotTypes.None))
						{
							// store the original start and end point that the main line will expand along

							m_vpSelectMain = new VertexPoint(this.m_roiCurrentSelection.Path[m_annLineIndex].X, this.m_roiCurrentSelection.Path[m_annLineIndex].Y);
							
							// The modulo closes the polygon. With 4 vertices, index 3 pairs with
							// index 0.
							int iNextVertexIndex = (m_annLineIndex + 1) % this.m_roiCurrentSelection.Path.Count;

							m_vpSelectSec = new VertexPoint(this.m_roiCurrentSelection.Path[iNextVertexIndex].X, this.m_roiCurrentSelection.Path[iNextVertexIndex].Y);
							
							//create an original points for Mesh
							m_meshOriginalPath = new List<VertexPoint>(m_meshPath.Count);

							for (int i = 0; i < this.m_meshPath.Count; i++)
							{
								m_meshOriginalPath.Add(new VertexPoint(this.m_meshPath[i].X, this.m_meshPath[i].Y));
							}

							m_meshOriginalContainedPoints = new List<VertexPoint>(this.m_meshContainedPoints.Count);
							
							for (int i = 0; i < this.m_meshContainedPoints.Count; i++)
							{
								m_meshOriginalContainedPoints.Add(new VertexPoint(this.m_meshContainedPoints[i].X, this.m_meshContainedPoints[i].Y));
							}
						}

						bRedrawOverlays = true;
					}
				}

				//select 4 coordinates for Mesh
				if (!bRedrawOverlays && m_nextAnnStyle == AnnotationStyle.Mesh)
				{
					// left/right click
					if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
					{
						//check the mouse on a mesh line?
						if (this.InAlignmentRegion(ptMouseLocationWorld, out m_annLineIndex, out m_annLineHotspot))
						{
							this.m_annDragLine = true;
							this.m_mostRecentMousePosition = ptMouseLocationWorld;

							m_meshOriginalPath = new List<VertexPoint>(m_meshSelectPoints.Count);

							for (int i = 0; i < this.m_meshSelectPoints.Count; i++)
							{
								m_meshOriginalPath.Add(new VertexPoint(this.m_meshSelectPoints[i].X, this.m_meshSelectPoints[i].Y));
							}

							m_meshOriginalContainedPoints = new List<VertexPoint>(this.m_meshContainedPoints.Count);
							for (int i = 0; i < this.m_meshContainedPoints.Count; i++)
							{
								m_meshOriginalContainedPoints.Add(new VertexPoint(this.m_meshContainedPoints[i].X, this.m_meshContainedPoints[i].Y));
							}

							bRedrawOverlays = true;
						}
					}
				}

				// right click will start creating a new ROI
				if (!bRedrawOverlays && e.Button == MouseButtons.Right)
				{

					//reset new mesh annotation while selecting the new position
					if (this.NextAnnotationStyle == AnnotationStyle.Mesh)
					{
						// Starting a new mesh discards the previously picked corner points.
						this.m_meshSelectPoints.Clear();

						// update the overlay
						Bitmap bmpOverlay = this.CreateOverlay(this.m_roiCurrentSelection, this.Width, this.Height);

						Bitmap bmpOld = this.m_annotationOverlay;

						this.m_annotationOverlay = bmpOverlay;

						if (bmpOld != null)
							bmpOld.Dispose();

						this.Invalidate();

					}

					// store the start coordinates of the mouse
					m_newAnnotationStartPoint = ptMouseLocationWorld;
					this.m_mostRecentMousePosition = ptMouseLocationWorld;

					// set flag to new annotation
					m_bNewAnn = true;
					bRedrawOverlays = true;
				}

				if ((bRedrawOverlays) && (!DisableRefresh))
					RefreshControl(this);
			}
			catch (Exception exc)
			{
				Tracer.Exception(exc);
			}

			// True when the click started a drag or a new annotation.
			return bRedrawOverlays;
		}


		//Sort the points according to coordinates on Y-axis and X-axis to follow the sequence (U,L,R,B) or (Upper,Left,Right,Bottom).
		private int SortByYDesc(VertexPoint a,VertexPoint b)
		{
			if (a.Y > b.Y) return -1;
			if (a.Y < b.Y) return 1;

			return 0;
		}

		private List<VertexPoint> ArrangeVertices(VertexPoint[] arr)
		{

			// arr must hold at least 4 points, because indexes 0 to 3 are read. The array is
			// reordered in place. Array.Sort is not stable, so points with equal Y may come out in
			// either order.
			Array.Sort(arr, SortByYDesc);

			VertexPoint temp;
			// After the descending-Y sort, the top pair is put in ascending X and the bottom pair
			// in descending X, which gives a loop around the quad. For (0,10),(5,12),(8,2),(1,0),
			// the sort gives (5,12),(0,10),(8,2),(1,0). The first pair is swapped, giving
			// (0,10),(5,12),(8,2),(1,0).
			if (arr[1].X < arr[0].X)
			{
				temp = arr[1];
				arr[1] = arr[0];
				arr[0] = temp;
			}
			if (arr[2].X < arr[3].X)
			{
				temp = arr[2];
				arr[2] = arr[3];
				arr[3] = temp;
			}
			return new List<VertexPoint>(arr);
		}


		private bool InAlignmentRegion(Point location, out int iLineIndex, out HotspotTypes hotspot)
		{
			double a;
			double b;
			double c;

			double pX;
			double pY;

			iLineIndex = -1;
			hotspot = HotspotTypes.None;

			bool bInAlignRegion = false;

			Point ptSelectMain = new Point();

			// With no selected points, the loop does not run and the method returns false. With
			// one point, its edge runs from that point to itself.
			if (m_meshSelectPoints.Count > 0)
			{
				ptSelectMain = m_wt.WorldToViewAPt(m_meshSelectPoints[0]);
			}
			int iPointsCount = m_meshSelectPoints.Count;

			for (int i = 0; i < iPointsCount; i++)
			{
				int iNextIndex = (i + 1) % m_meshSelectPoints.Count;


				Point ptStart = m_wt.WorldToViewAPt(m_meshSelectPoints[i]);
				Point ptEnd = m_wt.WorldToViewAPt(m_meshSelectPoints[iNextIndex]);

				// calc perpendicular gradient
				if (ptStart.X == ptEnd.X)
				{
					pX = ptStart.X;
					pY = location.Y;
				}
				else if (ptStart.Y == ptEnd.Y)
				{
					pX = location.X;
					pY = ptStart.Y;
				}
				else
				{
					a = ((double)ptStart.Y - ptEnd.Y) / (ptStart.X - ptEnd.X);

					// Rotating the edge angle by 90 degrees gives the perpendicular slope, -1/a.
					// pX and pY are then where the perpendicular through the mouse meets the edge.
					// For edge (0,0)-(10,10) and mouse (6,4): a = 1, b = -1, c = 0, pX = (4 + 6) /
					// 2 = 5 and pY = 5. The distance is about 1.41, which is under 8, so it is a
					// hit.
					b = Math.Tan(Math.Atan(a) + Math.PI / 2);

					c = ptStart.Y - (a * ptStart.X);

					pX = (location.Y - (b * location.X) - c) / (a - b);

					pY = a * pX + c;
				}

				// calc distance between two points, inflate line to increase sensitivity
				if (Math.Sqrt(Math.Pow((pX - location.X), 2) + Math.Pow((pY - location.Y), 2)) < 8 &&
					(pX + 4 >= Math.Min(ptStart.X, ptEnd.X) && pX - 4 <= Math.Max(ptStart.X, ptEnd.X) &&
					pY + 4 >= Math.Min(ptStart.Y, ptEnd.Y) && pY - 4 <= Math.Max(ptStart.Y, ptEnd.Y)))
				{
					iLineIndex = i;
					hotspot = HotspotTypes.MeshLine;
					bInAlignRegion = true;

					if (m_meshSelectPoints.Count != 4)
					{
						//move enddot
						if (i == m_meshSelectPoints.Count - 1)
						{
							// The last edge closes back to point 0. This 16x16 box near the first
							// point marks the end dot and ends the search at once.
							Rectangle rectEnd = new Rectangle(ptSelectMain.X - 7, ptSelectMain.Y + 8, 16, 16);
							if (rectEnd.Contains(location))
							{
								hotspot = HotspotTypes.MeshEndDot;

								break;
							}
						}
					}

					//move startdot
					if (m_meshSelectPoints.Count != 4 || m_meshSelectPoints[0] == m_meshSelectPoints[0])
					{
						if (i == 0)
						{
							// On the first edge, a 16x16 box up and to the right of the first
							// point switches the hit to MeshArea.
							Rectangle rectStart = new Rectangle(ptSelectMain.X + 7, ptSelectMain.Y - 7, 16, 16);
							if (rectStart.Contains(location))
							{
								hotspot = HotspotTypes.MeshArea;

							}
						}
					}

					// The first edge that matches wins. Later edges are not tested.
					break;
				}
			}

			return bInAlignRegion;
		}
		#endregion
    }
}
