/*
 * Handles mouse and keyboard input on the chart control. A double-click either zooms out or
 * reports the clicked data position to subscribers. Ctrl+C or Ctrl+Insert copies a rendered chart
 * image to the clipboard, and Escape cancels drag and in-place zoom state. Press, move and release
 * on the zoom rectangle let the user drag or resize it. All of these work on m_rfZoomWindow (the
 * visible data window), m_rfDataWindow (the full data extent) and the stacks m_ZoomX and m_ZoomY,
 * whose entries hold a saved offset in X and a saved size in Y. The zoom mouse-down handler must
 * run before the move handler, because it sets m_zoomSizeType and m_bMoveZoomRectangle, which the
 * move handler reads and the mouse-up handler clears.
 */
using System;
using System.Drawing;
using Norrato.TOFDS.TracerUtils;
using System.Windows.Forms;
using ChartFlavour = Norrato.TOFDS.GlobalObject.ChartFlavour;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Norrato.TOFDS.GlobalObject;
using DrawingPointF = System.Drawing.PointF;
using DrawingRectF = System.Drawing.RectangleF;

namespace Norrato.TOFDS.UserInterface.UserControls
{

	public partial class TOFDSChart : UserControl
	{
		#region Mouse double click
		/// <summary>
		/// Zooms out or reports the clicked position, depending on the button and where the click
		/// lands relative to the axes found by FindMouseChart.
		/// </summary>
		private void OnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			// The event is set before the try block, so it is signalled even if the handling below
			// throws.
			m_mreMouseDoubleClick.Set();

			DrawingRectF rfZoomWindow;
			DrawingPointF point;
			Point pt = e.Location;

			// Maps the click into the chart's unrotated frame. At 270 degrees with a client height
			// of 400, a click at (50,100) becomes (300,50).
			if (m_angle == 90)
			{
				pt = new Point(pt.Y, pt.X);
			}
			else if (m_angle == 270)
			{
				pt = new Point(this.ClientRectangle.Height - pt.Y, pt.X);
			}

			try
			{

				#region Select chart && axes Rectangles

				// Chart whole rectangle
				bool bXFlip;
				// The canvas is shifted up by its own height. With an X flip, the block further
				// down moves Y back down and doubles the height. For example, Y=200 and H=100
				// become Y=100, then Y=200 with H=200.
				Rectangle ChartRect = GetCanvasRect(false, m_bAxesVisible, out bXFlip);
				ChartRect.Offset(0, ChartRect.Height * -1);

				// FindMouseChart fills these anchors and AxesRect for both button branches. The
				// index it returns is bounds-checked before DefaultToolSelected is raised.
				double dXAnchor, dYAnchor;
				Rectangle AxesRect;
				// Mouse down chart index
				int currentPointSetIndex = FindMouseChart(pt.X, pt.Y, ChartRect, bXFlip, out dXAnchor, out dYAnchor, out AxesRect);
				#endregion

				// Resetting the flag means only this one double-click is skipped. The
				// range-rectangle cleanup at the end still runs.
				if (m_bMouseEventHandled)
				{
					// The operation in OnMouseDown has been handled by RegionTool.
					// we don't handle it ourselves.
					m_bMouseEventHandled = false;
				}
				else if (e.Button == MouseButtons.Left)
				{
					// Snapshot used after the zoom-out to decide whether anything changed and
					// needs a redraw and an event.
					rfZoomWindow = m_rfZoomWindow;

					if (bXFlip)
					{
						ChartRect.Y += ChartRect.Height; // with xflip, the top of chart/axes is at bottom
						ChartRect.Height *= 2;
					}

					// Hit zones: within 20 px left of the axes and above their bottom pops all Y
					// levels. Left of the axes and within 20 px below the bottom pops both stacks.
					// Within 20 px below the bottom, right of the axes' left edge, pops all X
					// levels. Inside the plot undoes one level per axis. Clicks further left do
					// nothing.
					if (pt.X < AxesRect.X)
					{
						if (pt.X > AxesRect.X - 20)
						{
							if (pt.Y < AxesRect.Bottom)
							{
								// Zoom out, click on Y scale
								while (m_ZoomY.Count > 0)
								{
									// Each pop overwrites the window, so after the loop it holds
									// the oldest saved Y offset and size, which is the state
									// before the first zoom.
									point = m_ZoomY.Pop();
									m_rfZoomWindow.Y = point.X;
									m_rfZoomWindow.Height = point.Y;
								}
							}
							else if (pt.Y < AxesRect.Bottom + 20)
							{
								// Zoom out, click on axes corner
								while (m_ZoomX.Count > 0)
								{
									point = m_ZoomX.Pop();
									m_rfZoomWindow.X = point.X;
									m_rfZoomWindow.Width = point.Y;
								}
								while (m_ZoomY.Count > 0)
								{
									point = m_ZoomY.Pop();
									m_rfZoomWindow.Y = point.X;
									m_rfZoomWindow.Height = point.Y;
								}
							}
						}
					}
					else if (pt.Y > AxesRect.Bottom && pt.Y < AxesRect.Bottom + 20)
					{
						// Zoom out, click on X scale
						while (m_ZoomX.Count > 0)
						{
							point = m_ZoomX.Pop();
							m_rfZoomWindow.X = point.X;
							m_rfZoomWindow.Width = point.Y;
						}
					}
					else if (pt.X > AxesRect.X && pt.Y < AxesRect.Bottom)
					{
						// Zoom out, Click on chart
						if (m_ZoomY.Count > 0)
						{
							// Inside the plot only one level per axis is undone, giving a
							// step-by-step zoom-out.
							point = m_ZoomY.Pop();
							m_rfZoomWindow.Y = point.X;
							m_rfZoomWindow.Height = point.Y;
						}
						if (m_ZoomX.Count > 0)
						{
							point = m_ZoomX.Pop();
							m_rfZoomWindow.X = point.X;
							m_rfZoomWindow.Width = point.Y;
						}
					}

					// m_bZoom stays true while either stack still holds a level. The mouse-down
					// and hover handlers require it before they hit-test the zoom rectangle.
					m_bZoom = m_ZoomX.Count > 0 || m_ZoomY.Count > 0;

					if (rfZoomWindow != m_rfZoomWindow)
					{
						// With no stored level left on an axis, that axis's size snaps back to the
						// full data extent. The offset is kept as popped.
						if (m_ZoomX.Count == 0)
						{
							m_rfZoomWindow.Width = m_rfDataWindow.Width;
						}
						if (m_ZoomY.Count == 0)
						{
							m_rfZoomWindow.Height = m_rfDataWindow.Height;
						}

						// A scrollbar is requested per axis only while the zoom window is smaller
						// than the data on that axis.
						SetScrollBars(m_rfZoomWindow.Width < m_rfDataWindow.Width, m_rfZoomWindow.Height < m_rfDataWindow.Height);

						panelChart.Invalidate();
						if (ZoomChanged != null)
						{
							ZoomChanged(this, new ZoomChangedEventArgs(m_rfZoomWindow));
						}
					}
				}

				else if (e.Button == MouseButtons.Right)
				{
					// Value reporting only runs when a listener exists and the
					// SelectValueOnDoubleClick property allows it.
					if (ChartValueSelected != null || RetentionTimeChanged != null)
					{
						if (this.SelectValueOnDoubleClick)
						{
							// Failures here are swallowed, so the DefaultToolSelected notification
							// further down is still attempted.
							try
							{
								if (m_displayMode == ChartDisplayModes.Circular)
								{
									m_hotSpotManager.CheckToGetXAnchor(pt, ref dXAnchor);
								}

								bool reverseAxes = m_arrPointSets[currentPointSetIndex].chartFlavour.iChartType == ChartFlavour.CHARTFLAVOUR_CIRCULAR ? true : false;

								DrawingRectF r = new DrawingRectF();

								if (m_rVRangeRect.Width != 0 || m_rVRangeRect.Height != 0)
								{
									r.X = ((Math.Min(m_rVRangeRect.Left, m_rVRangeRect.Right) - ChartRect.Left) * m_rfZoomWindow.Width) / ChartRect.Width + m_rfZoomWindow.Left;
									r.Width = (Math.Max(m_rVRangeRect.Left, m_rVRangeRect.Right) - ChartRect.Left) * m_rfZoomWindow.Width / ChartRect.Width - r.X + m_rfZoomWindow.Left;
									r.Y = (ChartRect.Bottom - Math.Min(m_rVRangeRect.Top, m_rVRangeRect.Bottom)) * m_rfZoomWindow.Height / ChartRect.Height + m_rfZoomWindow.Top;
									r.Height = (ChartRect.Bottom - Math.Max(m_rVRangeRect.Top, m_rVRangeRect.Bottom)) * m_rfZoomWindow.Height / ChartRect.Height - r.Y + m_rfZoomWindow.Top;
								}

								// Removes the X-axis phase shift, so the reported X is in
								// unshifted data units.
								dXAnchor = dXAnchor - m_XAxisPhaseShift;
								if (!(m_displayMode == ChartDisplayModes.IonMap &&
									m_arrPointSets[m_iCurrentPointSet].ionmapChart.SwapIonAxes == true))
								{
									//Gets two dimension data for light up while the phase shift of
									//Y Axis has been applied by users.
									if (m_displayMode == ChartDisplayModes.Heatmap)
									{
										// For a heatmap, Y is rescaled from the data-window height
										// to CutInterval, then the phase shift is removed. For
										// example, 50 * 8 / 100 - 1 = 3.
										dYAnchor = dYAnchor * m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval
											/ m_rfDataWindow.Height
											- m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift;
									}
								}


								//card 14815
								if (RetentionTimeChanged != null)
								{
									// Circular mode reports Y as 0, so only the X anchor carries
									// meaning.
									if (m_displayMode == ChartDisplayModes.Circular)
									{
										dYAnchor = 0;
									}
									RetentionTimeChangedEventArgs ev = new RetentionTimeChangedEventArgs(new RetentionTimeData(dXAnchor, dYAnchor, 0));
									RetentionTimeChanged(this, ev);
								}
							}
							catch (Exception)
							{
							}
						}
					}
					// FindMouseChart may return an index outside the list, so the event is raised
					// only for a valid point set.
					if (currentPointSetIndex >= 0 && currentPointSetIndex < m_arrPointSets.Count)
					{
						if (DefaultToolSelected != null)
						{
							DefaultToolSelected(this, new DefaultToolSelectedEventArgs(m_arrPointSets[currentPointSetIndex].dataSource,
								m_arrPointSets[currentPointSetIndex].chartFlavour.iId,//Card 11531
								dXAnchor, dYAnchor, CurrentAxisType));
						}
					}
				}

				// Erases any drawn range rectangle by invalidating its normalized area grown by 1
				// px, so the border is repainted. The rectangle is then zeroed. This runs for
				// every button and also when the mouse-down handler already handled the event.
				if (m_rVRangeRect.Width > 0 || m_rVRangeRect.Height > 0)
				{
					Rectangle r = NormalizeRectangle(m_rVRangeRect);
					r.Inflate(1, 1);
					InvalidatePanelChart(r);
				}
				m_rVRangeRect.X = m_rVRangeRect.Y = m_rVRangeRect.Width = m_rVRangeRect.Height = 0;
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
		}

		#endregion

		#region Key Down
		/// <summary>
		/// Ctrl+C or Ctrl+Insert copies the chart image. Escape abandons dragging and in-place
		/// zoom.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Control + C
			try
			{
				if (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert)
				{
					if (e.Control)
					{
						int width = m_DisplayOptions.ChartClipboardWidth;
						int height = m_DisplayOptions.ChartClipboardHeight;
						// Image size and aspect handling come from the display options. A null
						// result means nothing is put on the clipboard.
						Image image = CopyChartImage(true, width, height, m_DisplayOptions.ChartClipboardMaintainAspectRatio);
						if (image != null)
						{
							ClipboardImageFormat clipboardImageFormat =
								(ClipboardImageFormat)m_DisplayOptions.ChartClipboardFormat;
							// The Enhanced format passes the image straight to the clipboard. Any
							// other format is re-encoded through a memory stream, so the clipboard
							// bitmap carries that encoding's effect, such as JPEG compression.
							if (clipboardImageFormat != ClipboardImageFormat.Enhanced)
							{
								using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
								{
									switch (clipboardImageFormat)
									{
										case ClipboardImageFormat.Tiff:
											image.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
											break;
										case ClipboardImageFormat.Png:
											image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
											break;
										case ClipboardImageFormat.Jpeg:
											// Looks for the JPEG encoder by MIME type so quality
											// can be set to 100. If none is found, the default
											// JPEG save is used.
											System.Drawing.Imaging.ImageCodecInfo[] arrEncoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
											System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo = null;
											foreach (System.Drawing.Imaging.ImageCodecInfo enc in arrEncoders)
											{
												if (enc.MimeType == "image/jpeg")
												{
													myImageCodecInfo = enc;
													break;
												}
											}
											if (myImageCodecInfo != null)
											{
												System.Drawing.Imaging.EncoderParameters eParams = new System.Drawing.Imaging.EncoderParameters();
												eParams.Param[0]
													= new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
												image.Save(ms, myImageCodecInfo, eParams);
											}
											else
											{
												image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
											}
											break;
										case ClipboardImageFormat.Gif:
											image.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
											break;
									}

									Image copyImage;
									// GDI+ needs the source stream to stay open for the lifetime
									// of an Image loaded with FromStream. Copying it into a new
									// Bitmap detaches the result before the stream is disposed.
									using (Image streamImage = Image.FromStream(ms))
									{
										copyImage = new Bitmap(streamImage);
									}
									// The original image is released here, and the re-decoded copy
									// takes its place.
									image.Dispose();
									image = copyImage;
								}
							}

							Clipboard.SetImage(image);
							// The clipboard keeps its own copy of the data, so the local image can
							// be disposed right after SetImage.
							image.Dispose();
						}
					}
				}
				else if (e.KeyCode == Keys.Escape)
				{
					// Clearing Cursor.Clip releases any confinement of the pointer set up while
					// dragging.
					m_bDragDrop = false;
					m_iInPlaceZoom = 0;
					m_ptZoomRect.X = m_ptZoomRect.Y = m_ptZoomRect.Width = m_ptZoomRect.Height = 0;
					Cursor.Clip = Rectangle.Empty;
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
		}

		#endregion

		#region Mouse Down On Rotation Zoom

		//card 15876
		//In the default tool, click and drag to zoom in/out chart.
		//Also add some feature for using mouse and arrow key.
		private void OnZoomMouseDown(object sender, MouseEventArgs args)
		{
			// On a left press while zoomed, finds whether the pointer is on a corner, an edge or
			// the interior of the zoom rectangle as drawn on the canvas. It records that as
			// m_zoomSizeType or as a move, with its grab offset.
			try
			{
				// State is cleared first, so a press outside the rectangle leaves no move or
				// resize active for the move handler.
				m_bMoveZoomRectangle = false;
				m_bMoveH2TZoomRectangle = false;
				m_zoomSizeType = SizeType.None;

				#region calculate offset  and scale
				if (m_bZoom && args.Button == MouseButtons.Left)
				{
					// OX : Data / Pixel
					bool bXFlip;
					Rectangle ChartRect = GetCanvasRect(true, m_bAxesVisible, out bXFlip);
					// Data units per pixel. For data 1000 x 100 on a 500 x 200 canvas, scalX is 2
					// and scalY is 0.5.
					float scalX = m_rfDataWindow.Width / ChartRect.Width;
					float scalY = m_rfDataWindow.Height / ChartRect.Height;

					// Converts the zoom window to pixels. Screen Y grows downward, so the top edge
					// comes from the data top, Y + Height. With canvas X=40, zoom X=200, W=400,
					// Y=20, H=40 and the scales above, this gives X=140, Y=5+(100-60)/0.5=85,
					// W=200, H=80.
					Rectangle rRect = new Rectangle(new Point(
						ChartRect.X + (int)(m_rfZoomWindow.X / scalX),
						5 + (int)((m_rfDataWindow.Height - (m_rfZoomWindow.Y + m_rfZoomWindow.Height)) / scalY)),
						new System.Drawing.Size((int)(m_rfZoomWindow.Width / scalX), (int)(m_rfZoomWindow.Height / scalY)));
					#endregion

					//card 16053
					//At some size for zoom window, pt corner doesnot work.
					if (rRect.Height < 1)
					{
						rRect.Height = 1;
					}

					if (rRect.Width < 1)
					{
						rRect.Width = 1;
					}

					rRect = NormalizeRectangle(rRect);
					Rectangle rect = rRect;
					// Inflating by 1 px lets presses just outside an edge count. Edges are matched
					// within 2 px, and corners are checked before edges, so corners win.
					rect.Inflate(1, 1);

					if (rect.Contains(args.Location))
					{
						if (System.Math.Abs(args.Location.X - rRect.Left) < 2 && System.Math.Abs(args.Location.Y - rRect.Top) < 2)
						{
							// Top left corner
							m_zoomSizeType = SizeType.Left | SizeType.Top;
						}
						else if (System.Math.Abs(args.Location.X - rRect.Right) < 2 && System.Math.Abs(args.Location.Y - rRect.Top) < 2)
						{
							// Top right corner
							m_zoomSizeType = SizeType.Right | SizeType.Top;
						}
						else if (System.Math.Abs(args.Location.X - rRect.Left) < 2 && System.Math.Abs(args.Location.Y - rRect.Bottom) < 2)
						{
							// Bottom left corner
							m_zoomSizeType = SizeType.Left | SizeType.Bottom;
						}
						else if (System.Math.Abs(args.Location.X - rRect.Right) < 2 && System.Math.Abs(args.Location.Y - rRect.Bottom) < 2)
						{
							// Bottom right corner
							m_zoomSizeType = SizeType.Right | SizeType.Bottom;
						}
						else if ((System.Math.Abs(args.Location.X - rRect.Left) < 2) ||
							(System.Math.Abs(args.Location.X - rRect.Right) < 2))
						{
							m_zoomSizeType = System.Math.Abs(args.Location.X - rRect.Left) < 2 ? SizeType.Left : SizeType.Right;
						}
						else if ((System.Math.Abs(args.Location.Y - rRect.Top) < 2) ||
							(System.Math.Abs(args.Location.Y - rRect.Bottom) < 2))
						{
							m_zoomSizeType = System.Math.Abs(args.Location.Y - rRect.Top) < 2 ? SizeType.Top : SizeType.Bottom;
						}
						else
						{
							// An interior press moves the rectangle. The offset from its top-left
							// is kept, so the move handler can place it without a jump.
							m_bMoveZoomRectangle = true;
							m_bMoveH2TZoomRectangle = false;
							m_ptMoveZoomStart = new Point(args.X - rRect.X, args.Y - rRect.Y);
						}
					}
					else if (bXFlip)
					{// H2T / Circ view has the top of chart/axes at bottom

						// In a flipped view the rectangle is mirrored about the canvas Y. With
						// canvas Y=200, Y=85 and H=80, it becomes 200+115-80=235.
						rRect.Y = ChartRect.Y + (ChartRect.Y - rRect.Y) - rRect.Height;
						rRect = NormalizeRectangle(rRect);
						rect = rRect;
						rect.Inflate(1, 1);

						if (rect.Contains(args.Location))
						{
							if (System.Math.Abs(args.Location.X - rRect.Left) < 2 && System.Math.Abs(args.Location.Y - rRect.Top) < 2)
							{
								// Top left corner
								m_zoomSizeType = SizeType.Left | SizeType.Top;
							}
							else if (System.Math.Abs(args.Location.X - rRect.Right) < 2 && System.Math.Abs(args.Location.Y - rRect.Top) < 2)
							{
								// Top right corner
								m_zoomSizeType = SizeType.Right | SizeType.Top;
							}
							else if (System.Math.Abs(args.Location.X - rRect.Left) < 2 && System.Math.Abs(args.Location.Y - rRect.Bottom) < 2)
							{
								// Bottom left corner
								m_zoomSizeType = SizeType.Left | SizeType.Bottom;
							}
							else if (System.Math.Abs(args.Location.X - rRect.Right) < 2 && System.Math.Abs(args.Location.Y - rRect.Bottom) < 2)
							{
								// Bottom right corner
								m_zoomSizeType = SizeType.Right | SizeType.Bottom;
							}
							else if ((System.Math.Abs(args.Location.X - rRect.Left) < 2) ||
								(System.Math.Abs(args.Location.X - rRect.Right) < 2))
							{
								m_zoomSizeType = System.Math.Abs(args.Location.X - rRect.Left) < 2 ? SizeType.Left : SizeType.Right;
							}
							else if ((System.Math.Abs(args.Location.Y - rRect.Top) < 2) ||
								(System.Math.Abs(args.Location.Y - rRect.Bottom) < 2))
							{
								m_zoomSizeType = System.Math.Abs(args.Location.Y - rRect.Top) < 2 ? SizeType.Top : SizeType.Bottom;
							}
							else
							{
								m_bMoveZoomRectangle = true;
								// Marks the move as flipped, so the move handler mirrors the data
								// Y back before clamping.
								m_bMoveH2TZoomRectangle = true;
								m_ptMoveZoomStart = new Point(args.X - rRect.X, args.Y - rRect.Y);
							}
						}
					}

				}
			}

			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}

		}

		#endregion

		#region Mouse Up On Rotation Zoom
		/// <summary>
		/// Ends any resize or move. m_bMoveH2TZoomRectangle is left as is, because the next mouse
		/// down resets it.
		/// </summary>
		private void OnZoomMouseUp(object sender, MouseEventArgs args)
		{
			try
			{
				m_zoomSizeType = SizeType.None;
				m_bMoveZoomRectangle = false;
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}

		}
		#endregion

		#region Mouse Move On Rotation Zoom
		/// <summary>
		/// While the left button is held, applies the move or resize chosen on mouse down and
		/// clamps the window to the data extent. With no button held, it sets the cursor shape over
		/// the rectangle.
		/// </summary>
		private void OnZoomMouseMove(object sender, MouseEventArgs args)
		{
			try
			{
				if (args.Button == MouseButtons.Left)
				{
					// OX : Data / Pixel
					bool bXFlip;
					Rectangle ChartRect = GetCanvasRect(true, m_bAxesVisible, out bXFlip);
					float scalX = m_rfDataWindow.Width / ChartRect.Width;
					float scalY = m_rfDataWindow.Height / ChartRect.Height;
					Point p = args.Location;
					Rectangle rRect = new Rectangle(new Point(
						ChartRect.X + (int)(m_rfZoomWindow.X / scalX),
						5 + (int)((m_rfDataWindow.Height - (m_rfZoomWindow.Y + m_rfZoomWindow.Height)) / scalY)),
						new System.Drawing.Size((int)(m_rfZoomWindow.Width / scalX), (int)(m_rfZoomWindow.Height / scalY)));

					//card 16053
					//At some size for zoom window, pt corner doesnot work.
					if (rRect.Height < 1)
					{
						rRect.Height = 1;
					}

					if (rRect.Width < 1)
					{
						rRect.Width = 1;
					}

					// Snapshot to detect whether this move actually changed the window.
					RectangleF rect = m_rfZoomWindow;
					Rectangle rrect = NormalizeRectangle(rRect);

					if (m_bMoveZoomRectangle)
					{
						// Inverts the pixel formula used on mouse down. Pixel X minus the grab
						// offset and the canvas X, times scalX, gives the data X. Y is converted
						// back from the downward screen axis.
						m_rfZoomWindow.X = (args.X - (m_ptMoveZoomStart.X + ChartRect.X)) * scalX;
						m_rfZoomWindow.Y = m_rfDataWindow.Height - (args.Y - (m_ptMoveZoomStart.Y + 5)) * scalY - m_rfZoomWindow.Height;
					}
					else if (m_zoomSizeType != SizeType.None)
					{
						if ((m_zoomSizeType & SizeType.Left) != 0)
						{
							// When the pointer is left of the left edge, dw is positive. Width
							// grows and X drops by the same amount, so the right edge stays put.
							// For example, edge 140, pointer 130 and scalX 2 give dw=20, width 400
							// to 420 and X 200 to 180. The guard rejects a width of zero or below.
							float dw = (rrect.Left - p.X) * scalX;
							if (m_rfZoomWindow.Width + dw > 0)
							{
								m_rfZoomWindow.Width += dw;
								m_rfZoomWindow.X -= dw;
							}
						}
						else if ((m_zoomSizeType & SizeType.Right) != 0)
						{
							float dw = (p.X - rrect.Right) * scalX;
							if (m_rfZoomWindow.Width + dw > 0)
							{
								m_rfZoomWindow.Width += dw;
							}
						}
						// Top and bottom are tested independently of left and right, so corner
						// resizes change both axes. A top resize only changes Height, which moves
						// the data top (Y + Height). A bottom resize also lowers Y.
						if ((m_zoomSizeType & SizeType.Top) != 0)
						{
							float dh = (rrect.Y - p.Y) * scalY;
							if (m_rfZoomWindow.Height + dh > 0)
							{
								m_rfZoomWindow.Height += dh;
							}
						}
						else if ((m_zoomSizeType & SizeType.Bottom) != 0)
						{
							float dh = (p.Y - rrect.Bottom) * scalY;
							if (m_rfZoomWindow.Height + dh > 0)
							{
								m_rfZoomWindow.Height += dh;
								m_rfZoomWindow.Y -= dh;
							}
						}
					}

					// card 16053
					// Really click on scroll, the zoom size will be changed a little bit randomly.
					if (m_rfZoomWindow.X + m_rfZoomWindow.Width > m_rfDataWindow.X + m_rfDataWindow.Width)
					{
						m_rfZoomWindow.X = m_rfDataWindow.X + m_rfDataWindow.Width - m_rfZoomWindow.Width;
					}

					if (m_rfZoomWindow.X < m_rfDataWindow.X)
					{
						m_rfZoomWindow.X = m_rfDataWindow.X;
					}
					// end of 16053

					if (m_bMoveH2TZoomRectangle)
					{
						// Preserving the bottom anchor point (from data retrieval standpoint)
						m_rfZoomWindow.Y = m_rfDataWindow.Y + (m_rfDataWindow.Y - m_rfZoomWindow.Y) - m_rfZoomWindow.Height;

						if (m_rfZoomWindow.Y + m_rfZoomWindow.Height > m_rfDataWindow.Y + m_rfDataWindow.Height)
						{
							m_rfZoomWindow.Y = m_rfDataWindow.Y + m_rfDataWindow.Height - m_rfZoomWindow.Height;
						}

						if (m_rfZoomWindow.Y < m_rfDataWindow.Y)
						{
							m_rfZoomWindow.Y = m_rfDataWindow.Y;
						}
					}
					else
					{
						if (m_rfZoomWindow.Y + m_rfZoomWindow.Height > m_rfDataWindow.Y + m_rfDataWindow.Height)
						{
							m_rfZoomWindow.Y = m_rfDataWindow.Y + m_rfDataWindow.Height - m_rfZoomWindow.Height;
						}

						if (m_rfZoomWindow.Y < m_rfDataWindow.Y)
						{
							m_rfZoomWindow.Y = m_rfDataWindow.Y;
						}
					}

					// On an axis with no stored zoom level the size snaps back to the full extent,
					// so resizing that axis is undone. The rest matches the double-click path:
					// scrollbars, redraw and ZoomChanged.
					if (rect != m_rfZoomWindow)
					{
						if (m_ZoomX.Count == 0)
						{
							m_rfZoomWindow.Width = m_rfDataWindow.Width;
						}
						if (m_ZoomY.Count == 0)
						{
							m_rfZoomWindow.Height = m_rfDataWindow.Height;
						}

						SetScrollBars(m_rfZoomWindow.Width < m_rfDataWindow.Width, m_rfZoomWindow.Height < m_rfDataWindow.Height);
						panelChart.Invalidate();
						if (ZoomChanged != null)
						{
							ZoomChanged(this, new ZoomChangedEventArgs(m_rfZoomWindow));
						}
					}
				}
				else
				{
					m_bMoveZoomRectangle = false;
					// Button 0 means no button is pressed. The hover cursor uses the same geometry
					// and 2-pixel tolerances as mouse down, so the shape shown matches what a
					// press would do. The interior shows SizeAll.
					if (args.Button == 0 && m_bZoom)
					{
						bool bXFlip;
						var canvasRect = GetCanvasRect(true, m_bAxesVisible, out bXFlip);
						float scalX = m_rfDataWindow.Width / canvasRect.Width;
						float scalY = m_rfDataWindow.Height / canvasRect.Height;
						Rectangle zoomRectangle = new Rectangle(new Point(
							canvasRect.X + (int) (m_rfZoomWindow.X/scalX),
							5 + (int) ((m_rfDataWindow.Height - (m_rfZoomWindow.Y + m_rfZoomWindow.Height))/scalY)),
							new Size((int) (m_rfZoomWindow.Width/scalX), (int) (m_rfZoomWindow.Height/scalY)));

						//card 16053
						//At some size for zoom window, pt corner doesnot work.
						if (zoomRectangle.Height < 1)
						{
							zoomRectangle.Height = 1;
						}

						if (zoomRectangle.Width < 1)
						{
							zoomRectangle.Width = 1;
						}

						zoomRectangle = NormalizeRectangle(zoomRectangle);
						Rectangle rect = zoomRectangle;
						rect.Inflate(1, 1);
						if (rect.Contains(args.Location))
						{
							Cursor = Cursors.SizeAll;
							if (System.Math.Abs(args.Location.X - zoomRectangle.Left) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Top) < 2)
							{
								Cursor = Cursors.SizeNWSE;
							}
							else if (System.Math.Abs(args.Location.X - zoomRectangle.Right) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Top) < 2)
							{
								Cursor = Cursors.SizeNESW;
							}
							else if (System.Math.Abs(args.Location.X - zoomRectangle.Left) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Bottom) < 2)
							{
								Cursor = Cursors.SizeNESW;
							}
							else if (System.Math.Abs(args.Location.X - zoomRectangle.Right) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Bottom) < 2)
							{
								Cursor = Cursors.SizeNWSE;
							}
							else if (System.Math.Abs(args.Location.X - zoomRectangle.Left) < 2 || System.Math.Abs(args.Location.X - zoomRectangle.Right) < 2)
							{
								Cursor = Cursors.SizeWE;
							}
							else if (System.Math.Abs(args.Location.Y - zoomRectangle.Top) < 2 || System.Math.Abs(args.Location.Y - zoomRectangle.Bottom) < 2)
							{
								Cursor = Cursors.SizeNS;
							}
						}
						else if (bXFlip)
						{
							// Same mirroring as on mouse down, so the cursor also reacts over the
							// flipped copy of the rectangle.
							zoomRectangle.Y = canvasRect.Y + (canvasRect.Y - zoomRectangle.Y) - zoomRectangle.Height;
							rect = zoomRectangle;
							rect.Inflate(1, 1);
							if (rect.Contains(args.Location))
							{
								Cursor = Cursors.SizeAll;
								if (System.Math.Abs(args.Location.X - zoomRectangle.Left) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Top) < 2)
								{
									Cursor = Cursors.SizeNWSE;
								}
								else if (System.Math.Abs(args.Location.X - zoomRectangle.Right) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Top) < 2)
								{
									Cursor = Cursors.SizeNESW;
								}
								else if (System.Math.Abs(args.Location.X - zoomRectangle.Left) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Bottom) < 2)
								{
									Cursor = Cursors.SizeNESW;
								}
								else if (System.Math.Abs(args.Location.X - zoomRectangle.Right) < 2 && System.Math.Abs(args.Location.Y - zoomRectangle.Bottom) < 2)
								{
									Cursor = Cursors.SizeNWSE;
								}
								else if (System.Math.Abs(args.Location.X - zoomRectangle.Left) < 2 || System.Math.Abs(args.Location.X - zoomRectangle.Right) < 2)
								{
									Cursor = Cursors.SizeWE;
								}
								else if (System.Math.Abs(args.Location.Y - zoomRectangle.Top) < 2 || System.Math.Abs(args.Location.Y - zoomRectangle.Bottom) < 2)
								{
									Cursor = Cursors.SizeNS;
								}
							}
							else
							{
								Cursor = Cursors.Default;
							}
						}
						else
						{
							Cursor = Cursors.Default;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
		}

		#endregion

		// On Location Changed 
		private void OnPanelChartLocationChanged(object sender, EventArgs args)
		{
			try
			{
				// Refresh repaints the panel immediately, instead of only marking it invalid.
				panelChart.Refresh();
			}
			catch (Exception ex)
			{
				Tracer.Exception(ex);
			}
		}

	}

}
