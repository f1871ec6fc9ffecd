/*
 * Renders every point set of the chart onto a chart surface and an optional zoom-overview surface.
 * DrawAllSets loads any missing chart data and recomputes the data and zoom windows. It then
 * clears the backgrounds, draws the non-current sets as stacked panels or as offset overlapping
 * layers, paints the current set last so it sits on top, and adds captions. The other methods map
 * an invalidation rectangle onto a rotated panel, swap in a new overlap image, and find the point
 * set whose tool is mid-operation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface.UserControls
{	
	public partial class TOFDSChart : UserControl
	{
		/// <summary>
		/// _normalizeMaximum starts at 1.0 and is passed by ref into GetDataWindow for each set
		/// with data, so its final value comes from those calls. It is then handed to every drawing
		/// delegate so all sets share one normalization.
		/// </summary>
		private void DrawAllSets(bool _onlyGrowDataWindow, bool _showCrosshairs, Graphics _chartGraphics, Rectangle _chartBounds, bool _chartBoundsIncludeInverted, Graphics _zoomOverviewGraphics, Rectangle _zoomOverviewBounds, out double _normalizeMaximum, int _width, int _height)
		{
			// While blinking in overlapped mode, the blinking set is treated as current and is
			// drawn on top instead of the edited set.
			int iCurrent = m_iCurrentPointSet;
			if (m_iBlink >= 0 && !m_bStacked)
			{
				iCurrent = m_iBlink;
			}
			AxisType axisType = AxisType.First;

			// If the current index is past the end of the list, the default AxisType.First is used
			// rather than reading CurrentAxisType.
			if (!(m_arrPointSets.Count <= iCurrent))
			{
				axisType = CurrentAxisType;
			}

			_normalizeMaximum = 1.0;

			// This copy of the data window before recomputation is used to stop the window
			// shrinking and to rescale the zoom window's Y range.
			RectangleF oldDataWindow = new RectangleF(m_rfDataWindow.Location, m_rfDataWindow.Size);

			// Holds the first index of each distinct chart flavour. For flavours A, B, A it
			// becomes [0, 1], so the later drawing loops skip index 2, which repeats an earlier
			// flavour.
			List<int> stackedChartIndexes = new List<int>();
			List<Guid> chartFlavourIds = new List<Guid>();
			for (int i = 0; i < m_arrPointSets.Count; i++)
			{
				if (!chartFlavourIds.Contains(m_arrPointSets[i].chartFlavour.UniqueId))
				{
					chartFlavourIds.Add(m_arrPointSets[i].chartFlavour.UniqueId);
					stackedChartIndexes.Add(i);
				}

				// Chart data is loaded lazily under the set's lock, so only one thread fills
				// chartData while other holders of cdLock are blocked.
				lock (m_arrPointSets[i].cdLock)
				{
					if (m_arrPointSets[i].chartData == null)
						m_arrPointSets[i].chartData = m_arrPointSets[i].dataSource.GetChartData(m_arrPointSets[i].chartFlavour.iId, GetChartType.Interpolated, axisType, m_arrPointSets[i].iZedValue, 0);
				}

				if (m_arrPointSets[i].chartData != null && m_arrPointSets[i].chartData.Count > 0)
				{
					// Each call receives the window produced by the previous sets, so the result
					// builds up across all sets that have data. Sets with null or empty data do
					// not change it.
					m_rfDataWindow = GetDataWindow(m_arrPointSets[i].dataSource, m_rfDataWindow, _chartBounds, m_bAdjAnn, m_fNoteHeight, ref _normalizeMaximum);
				}
			}

			// In these cases only Width and Height are kept from shrinking; X and Y take the
			// recomputed values.
			if (_onlyGrowDataWindow || m_bLockDataWindow || DisplayMode == ChartDisplayModes.Heatmap)
			{
				if (m_rfDataWindow.Width < oldDataWindow.Width)
				{
					m_rfDataWindow.Width = oldDataWindow.Width;
				}
				if (m_rfDataWindow.Height < oldDataWindow.Height)
				{
					m_rfDataWindow.Height = oldDataWindow.Height;
				}
			}

			if (m_bZoom)
			{
				// Keeps the zoomed band at the same relative height. For example, if the old
				// height is 100 and the new is 200, a zoom at Y 10 with height 20 becomes Y 20
				// with height 40.
				m_rfZoomWindow.Y = (float)(m_rfZoomWindow.Y * m_rfDataWindow.Height / oldDataWindow.Height);
				m_rfZoomWindow.Height = (float)(m_rfZoomWindow.Height * m_rfDataWindow.Height / oldDataWindow.Height);
			}

			if (!m_bZoom)
			{
				m_rfZoomWindow = m_rfDataWindow;
			}
			else
			{
				// An axis with no zoom entries falls back to the full data extent on that axis.
				if (m_ZoomX.Count == 0)
				{
					m_rfZoomWindow.X = m_rfDataWindow.Left;
					m_rfZoomWindow.Width = m_rfDataWindow.Width;
				}
				if (m_ZoomY.Count == 0)
				{
					m_rfZoomWindow.Y = m_rfDataWindow.Top;
					m_rfZoomWindow.Height = m_rfDataWindow.Height;
				}
			}

			// The cut interval, phase shift and modulation period come from the edited set
			// (m_iCurrentPointSet, not the blink index). Without that chart, the neutral values
			// 1.0, 0 and 0 are used.
			if (m_iCurrentPointSet < m_arrPointSets.Count && m_arrPointSets[m_iCurrentPointSet].gcxgcChart != null)
			{
				UpdateAnnotationDimensions(m_rfZoomWindow, _chartBounds, m_arrPointSets[m_iCurrentPointSet].gcxgcChart.CutInterval, m_arrPointSets[m_iCurrentPointSet].gcxgcChart.PhaseShift, m_arrPointSets[m_iCurrentPointSet].gcxgcChart.ModulationPeriod, _width, _height);
			}
			else
			{
				UpdateAnnotationDimensions(m_rfZoomWindow, _chartBounds, 1.0, 0, 0, _width, _height);
			}

			// With an empty or negative zoom area, nothing is cleared or drawn and the surfaces
			// keep their previous content.
			if (m_rfZoomWindow.Width > 0 && m_rfZoomWindow.Height > 0)
			{
				_chartGraphics.Clear(this.BackColor);


				Rectangle chartBounds = new Rectangle(_chartBounds.Location, _chartBounds.Size);

				// The third flag is true when overlapped or when only one distinct flavour exists,
				// so the main panel is then treated as the only, final panel.
				if (!float.IsInfinity(m_rfZoomWindow.Width) && !float.IsInfinity(m_rfZoomWindow.Height))
					ClearChart(chartBounds, _chartBoundsIncludeInverted, !m_bStacked || stackedChartIndexes.Count==1, !HideYCaption, m_bAxesVisible, m_bZoom, m_rfZoomWindow, _chartGraphics, stackedChartIndexes);

				// Stacked panels start one panel height plus a 20-pixel gap below the main panel,
				// and one more step down when the bounds include an inverted area. For example,
				// with Y 10 and height 200, the first panel is at 230, or at 450 with the inverted
				// area.
				if (m_bStacked)
				{
					if(_chartBoundsIncludeInverted)
						chartBounds.Y += chartBounds.Height + 20;

					chartBounds.Y += chartBounds.Height + 20;

					int indexForFront = stackedChartIndexes.IndexOf(iCurrent);
					int index = 0;
					int stackIndex = 0;
					for (; index < m_arrPointSets.Count; index ++)
					{
						// Clears a panel only for distinct flavours other than the current one
						// that get their own panel. Inverted flavours in Normal mode share the
						// main bounds, and index 0 is skipped when the current set is inverted,
						// matching the drawing pass further down.
						if(stackedChartIndexes.Contains(index) && index!=iCurrent 
							&& (!m_arrPointSets[index].chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Normal)
							&& (index!= 0 || !m_arrPointSets[iCurrent].chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Normal))
						{
							// The final-panel flag goes to the last panel. If the current set is
							// the last distinct flavour, it has no panel here, so the flag goes to
							// the second-to-last.
							if (!float.IsInfinity(m_rfZoomWindow.Width) && !float.IsInfinity(m_rfZoomWindow.Height))
								ClearChart(chartBounds, false, (stackIndex == stackedChartIndexes.Count - 1 || (indexForFront == stackedChartIndexes.Count - 1 && stackIndex == stackedChartIndexes.Count - 2)), !HideYCaption, m_bAxesVisible, m_bZoom, m_rfZoomWindow, _chartGraphics, stackedChartIndexes);

							chartBounds.Y += chartBounds.Height + 20;
							stackIndex++;
						}
					}
				}

				// The overview is always cleared against the full data window, not the zoom
				// window.
				if (_zoomOverviewGraphics != null)
				{
					_zoomOverviewGraphics.Clear(this.BackColor);
					ClearChart(_zoomOverviewBounds, false, false, false, m_bAxesVisible, false, m_rfDataWindow, _zoomOverviewGraphics, stackedChartIndexes);
				}

				// Hot spots are rebuilt from scratch on every draw through the presenter that
				// shares this manager.
				m_hotSpotManager.Clear();
				AnnotationPresenter presenter = new AnnotationPresenter(m_DisplayOptions, m_displayMode, m_scaleType, m_hotSpotManager);
				if (m_bStacked)
				{
					// First stacked pass: draws into the main bounds every set whose own flavour
					// is inverted. When the current set is inverted, it also draws the first other
					// distinct set there. bInverted is cleared after the first draw, so it forces
					// at most one set. In Heatmap mode nothing passes this test.
					bool bInverted = iCurrent < m_arrPointSets.Count && m_arrPointSets[iCurrent].chartFlavour.bInvert;
					if (m_displayMode == ChartDisplayModes.Heatmap)
					{
						bInverted = false;
					}

					for (int index = 0; index < m_arrPointSets.Count; index++)
					{
						bool isInverted = (m_arrPointSets[index].chartFlavour.bInvert || bInverted) && m_displayMode != ChartDisplayModes.Heatmap;
						if (stackedChartIndexes.Contains(index) && index != iCurrent && isInverted && mapTypes.ContainsKey(m_arrPointSets[index].chartFlavour.iChartType))
						{
							bInverted = false;
							Rectangle chartBoundsTest = _chartBounds;
							m_arrPointSets[index].iChartHeight = chartBoundsTest.Height;
							m_arrPointSets[index].iChartTop = chartBoundsTest.Y;

							switch (m_displayMode)
							{
								case ChartDisplayModes.IonMap:
									// m_bAllowXZoom follows whether the drawing call returned more
									// than 3, and the last set drawn decides its final value.
									m_bAllowXZoom = DrawIonMap(m_arrPointSets[index], m_arrPointSets[index].ionmapChart, m_rfZoomWindow, chartBoundsTest, _chartGraphics) > 3;
									if (_zoomOverviewGraphics != null)
										DrawIonMap(m_arrPointSets[index], m_arrPointSets[index].bmpZoomHeatmap, m_rfDataWindow, _zoomOverviewBounds, _zoomOverviewGraphics);
									break;
								case ChartDisplayModes.Heatmap:
									m_bAllowXZoom = DrawHeatMap(m_arrPointSets[index], m_rfZoomWindow, chartBoundsTest, _chartGraphics) > 3;
									if (_zoomOverviewGraphics != null)
										DrawHeatMap(m_arrPointSets[index], m_rfDataWindow, _zoomOverviewBounds, _zoomOverviewGraphics);
									break;
								default:
									// mapTypes supplies the drawing routine for the flavour's
									// chart type. The main surface is drawn with the zoom window
									// and true; the overview is drawn with the data window and
									// false.
									m_bAllowXZoom = mapTypes[m_arrPointSets[index].chartFlavour.iChartType](m_arrPointSets[index], m_rfZoomWindow, chartBoundsTest, true, _normalizeMaximum, _chartGraphics, presenter) > 3;
									if (_zoomOverviewGraphics != null)
										mapTypes[m_arrPointSets[index].chartFlavour.iChartType](m_arrPointSets[index], m_rfDataWindow, _zoomOverviewBounds, false, _normalizeMaximum, _zoomOverviewGraphics, presenter);
									break;
							}
						}
					}
				}
				else if (m_iBlink < 0)
				{
					Pen crosshairsPen = new Pen(Color.IndianRed);
					crosshairsPen.DashStyle = DashStyle.Dash;

					// draw them in reverse order so we get the correct Z order
					int index = m_arrPointSets.Count - 1;
					int stackIndex = stackedChartIndexes.Count - 1;
					for (; index >= 0; index --)
					{
						if(stackedChartIndexes.Contains(index) && index!=iCurrent && mapTypes.ContainsKey(m_arrPointSets[index].chartFlavour.iChartType))
						{
							Rectangle chartBoundsTest = _chartBounds;

							// The slot is the stack position plus one, minus one for positions
							// past the current set, so the current set's slot 0 is left free. With
							// distinct indexes [0, 1, 2] and current 1, set 2 gets slot 2 and set
							// 0 gets slot 1.
							int tmp = stackIndex + 1;

							if (tmp > stackedChartIndexes.IndexOf(iCurrent))
								tmp--;
							// Each slot moves the set m_fOffset pixels right and m_fSkew pixels
							// up, giving the layered look.
							chartBoundsTest.X += (int)(m_fOffset * tmp);
							chartBoundsTest.Y -= (int)(m_fSkew * tmp);
							m_arrPointSets[index].iChartHeight = chartBoundsTest.Height;
							m_arrPointSets[index].iChartTop = chartBoundsTest.Y;

							switch (m_displayMode)
							{
								case ChartDisplayModes.IonMap:
									m_bAllowXZoom = DrawIonMap(m_arrPointSets[index], m_arrPointSets[index].ionmapChart, m_rfZoomWindow, chartBoundsTest, _chartGraphics) > 3;
									if (_zoomOverviewGraphics != null)
										DrawIonMap(m_arrPointSets[index], m_arrPointSets[index].bmpZoomHeatmap, m_rfDataWindow, _zoomOverviewBounds, _zoomOverviewGraphics);
									break;
								case ChartDisplayModes.Heatmap:
									m_bAllowXZoom = DrawHeatMap(m_arrPointSets[index], m_rfZoomWindow, chartBoundsTest, _chartGraphics) > 3;
									if (_zoomOverviewGraphics != null)
										DrawHeatMap(m_arrPointSets[index], m_rfDataWindow, _zoomOverviewBounds, _zoomOverviewGraphics);
									break;
								default:
									m_bAllowXZoom = mapTypes[m_arrPointSets[index].chartFlavour.iChartType](m_arrPointSets[index], m_rfZoomWindow, chartBoundsTest, true, _normalizeMaximum, _chartGraphics, presenter) > 3;
									if (_zoomOverviewGraphics != null)
										mapTypes[m_arrPointSets[index].chartFlavour.iChartType](m_arrPointSets[index], m_rfDataWindow, _zoomOverviewBounds, false, _normalizeMaximum, _zoomOverviewGraphics, presenter);
									break;
							}

							// Crosshairs are drawn only in Heatmap mode, when the caller and the
							// user setting allow them, outside drag-drop, and when this set has a
							// selected X.
							if ((int)m_displayMode == (int)ChartDisplayModes.Heatmap && _showCrosshairs && UserManager.GetUserConfigValueBool(UserConfigurableItem.ShowCrosshairs) && !m_bDragDrop
                                && m_arrPointSets[index].dZedSelectedX != double.MinValue)
							{
								// Data units per pixel. For example, a zoom width of 200 over 400
								// pixels gives 0.5.
								float fXZoomScale = m_rfZoomWindow.Width / chartBoundsTest.Width;
								float fYZoomScale = m_rfZoomWindow.Height / chartBoundsTest.Height;

								// Because this block only runs in Heatmap mode, the mode test
								// always negates the scale here, so screen Y falls as data Y
								// rises.
								if (!m_arrPointSets[index].chartFlavour.bInvert || (int)m_displayMode != (int)ChartDisplayModes.Normal)
									fYZoomScale *= -1;

                                double selectedX = m_arrPointSets[m_iCurrentPointSet].dZedSelectedX;
                                // The selected Y is stored as a fraction of the data window
                                // height. For example, 0.25 with a height of 400 gives 100.
                                double selectedY = m_arrPointSets[m_iCurrentPointSet].SelectedYPercent * m_rfDataWindow.Height;
								
                                // Pixel X is the left edge plus (adjusted X − zoom X) / scale.
                                // With zoom X 50, scale 0.5 and adjusted X 100, the line is 100
                                // pixels right of the left edge.
                                float crossX = chartBoundsTest.Left + (int)System.Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustX(selectedX) - m_rfZoomWindow.X) / fXZoomScale, 0);
								float crossY = chartBoundsTest.Top + (int)System.Math.Round((m_arrPointSets[m_iCurrentPointSet].chartFlavour.AdjustY(selectedY, _normalizeMaximum, m_arrPointSets[m_iCurrentPointSet].chartData.Extent.Height, m_scaleType) - m_rfZoomWindow.Y) / fYZoomScale, 0);

								// Top is used as the baseline, and the plot area extends upward to
								// Top − Height. Each line is drawn only when its position falls
								// inside that area.
								if (crossX >= chartBoundsTest.Left && crossX <= chartBoundsTest.Right)
									DrawLine(_chartGraphics, crosshairsPen, new PointF(crossX, chartBoundsTest.Top), new PointF(crossX, chartBoundsTest.Top - chartBoundsTest.Height));
								if ((int)m_displayMode != (int)ChartDisplayModes.Normal || m_arrPointSets[index].chartFlavour.iChartType == ChartTypes.Solid)
								{
									if (crossY <= chartBoundsTest.Top && crossY >= chartBoundsTest.Top - chartBoundsTest.Height)
										DrawLine(_chartGraphics, crosshairsPen, new PointF(chartBoundsTest.Left, crossY), new PointF(chartBoundsTest.Right, crossY));
								}
							}
							stackIndex--;
						}
					}
					crosshairsPen.Dispose();				
				}

				// Always make the point currently being edited the foremost point in the chart
				if (iCurrent < m_arrPointSets.Count && mapTypes.ContainsKey(m_arrPointSets[iCurrent].chartFlavour.iChartType))
				{
					m_arrPointSets[iCurrent].iChartHeight = _chartBounds.Height;
					m_arrPointSets[iCurrent].iChartTop = _chartBounds.Top;

					switch (m_displayMode)
					{
						case ChartDisplayModes.IonMap:
							m_bAllowXZoom = DrawIonMap(m_arrPointSets[iCurrent], m_arrPointSets[iCurrent].ionmapChart, m_rfZoomWindow, _chartBounds, _chartGraphics) > 3;
							if (_zoomOverviewGraphics != null)
								DrawIonMap(m_arrPointSets[iCurrent], m_arrPointSets[iCurrent].bmpZoomHeatmap, m_rfDataWindow, _zoomOverviewBounds, _zoomOverviewGraphics);
							break;
						case ChartDisplayModes.Heatmap:
							m_bAllowXZoom = DrawHeatMap(m_arrPointSets[iCurrent], m_rfZoomWindow, _chartBounds, _chartGraphics) > 3;
							if (_zoomOverviewGraphics != null)
								DrawHeatMap(m_arrPointSets[iCurrent], m_rfDataWindow, _zoomOverviewBounds, _zoomOverviewGraphics);
							break;
						default:
							presenter.ForeMostChart = true;
							m_bAllowXZoom = mapTypes[m_arrPointSets[iCurrent].chartFlavour.iChartType](m_arrPointSets[iCurrent], m_rfZoomWindow, _chartBounds, true, _normalizeMaximum, _chartGraphics, presenter) > 3;
							if (_zoomOverviewGraphics != null)
								mapTypes[m_arrPointSets[iCurrent].chartFlavour.iChartType](m_arrPointSets[iCurrent], m_rfDataWindow, _zoomOverviewBounds, false, _normalizeMaximum, _zoomOverviewGraphics, presenter);
							presenter.ForeMostChart = false;
							break;
					}
				}

				if (m_bStacked)
				{
					// Second stacked pass: repeats the first pass's bInverted logic so that the
					// set drawn in the main bounds is not drawn again. The remaining sets are
					// placed on the panels cleared earlier, starting at the same Y.
					bool bInverted = iCurrent < m_arrPointSets.Count && m_arrPointSets[iCurrent].chartFlavour.bInvert;
					if (m_displayMode == ChartDisplayModes.Heatmap)
					{
						bInverted = false;
					}

					chartBounds = new Rectangle(_chartBounds.Location, _chartBounds.Size);

					if (_chartBoundsIncludeInverted)
						chartBounds.Y += chartBounds.Height + 20;

					chartBounds.Y += chartBounds.Height + 20;

					for (int index = 0; index < m_arrPointSets.Count; index++)
					{
						bool isInverted = m_arrPointSets[index].chartFlavour.bInvert && m_displayMode != ChartDisplayModes.Heatmap;
						if (stackedChartIndexes.Contains(index) && index != iCurrent && !isInverted && !bInverted && mapTypes.ContainsKey(m_arrPointSets[index].chartFlavour.iChartType))
						{
							m_arrPointSets[index].iChartHeight = chartBounds.Height;
							m_arrPointSets[index].iChartTop = chartBounds.Y;

							switch (m_displayMode)
							{
								case ChartDisplayModes.IonMap:
									DrawIonMap(m_arrPointSets[index], m_arrPointSets[index].ionmapChart, m_rfZoomWindow, chartBounds, _chartGraphics);
									break;
								case ChartDisplayModes.Heatmap:
									DrawHeatMap(m_arrPointSets[index], m_rfZoomWindow, chartBounds, _chartGraphics);
									break;
								default:
									mapTypes[m_arrPointSets[index].chartFlavour.iChartType](m_arrPointSets[index], m_rfZoomWindow, chartBounds, true, _normalizeMaximum, _chartGraphics, presenter);
									break;
							}

							chartBounds.Y += chartBounds.Height + 20;
						}
						else if (stackedChartIndexes.Contains(index) && index != iCurrent)
						{
							// Inside the stacked branch this clears bInverted once the set that
							// took the main bounds has been passed, so later sets get their own
							// panels.
							if ((!m_bStacked || (m_arrPointSets[index].chartFlavour.bInvert && m_displayMode == ChartDisplayModes.Normal) || bInverted) && mapTypes.ContainsKey(m_arrPointSets[index].chartFlavour.iChartType))
							{
								bInverted = false;
							}
						}
					}

					// Inverted captions are stacked upward from the bottom of each set's recorded
					// area, 15 pixels apart. With top 100 and height 200, the first caption is at
					// 285 and the next at 270.
					if (GlobalObject.UserManager.GetUserConfigValueBool(UserConfigurableItem.LabelStackedGraphs))
					{
						SizeF maxTextSize=new SizeF();
						int margin = 15;
						bool blackBackground = UseBlackBackground();
						for (int index = 0; index < m_arrPointSets.Count; index++)
						{
							if (stackedChartIndexes.Contains(index) && m_displayMode == ChartDisplayModes.Normal && m_arrPointSets[index].chartFlavour.bInvert)
							{
								int top = m_arrPointSets[index].iChartTop + m_arrPointSets[index].iChartHeight - margin;
								margin += 15;
								DrawInvertedChartCaptions(blackBackground, ref maxTextSize, ref _chartBounds, _chartGraphics, index, top);
							}
						}

						DrawChartCaptions(blackBackground, ref maxTextSize, ref _chartBounds, _chartGraphics, stackedChartIndexes);
					}
				}
				else if(m_arrPointSets.Count>0 && DisplayingInvertedChart)
				{
					chartBounds = new Rectangle(_chartBounds.Location, _chartBounds.Size);

					if (GlobalObject.UserManager.GetUserConfigValueBool(UserConfigurableItem.LabelStackedGraphs))
					{
						SizeF maxTextSize = new SizeF();
						int margin = 15;
						bool blackBackground = UseBlackBackground();
						for (int index = 0; index < m_arrPointSets.Count; index++)
						{
							if (stackedChartIndexes.Contains(index) && m_displayMode == ChartDisplayModes.Normal && m_arrPointSets[index].chartFlavour.bInvert)
							{
								int top = m_arrPointSets[index].iChartTop + m_arrPointSets[index].iChartHeight - margin;
								margin += 15;
								DrawInvertedChartCaptions(blackBackground, ref maxTextSize, ref chartBounds, _chartGraphics, index, top);
							}
						}

						DrawChartCaptions(blackBackground, ref maxTextSize, ref chartBounds, _chartGraphics, stackedChartIndexes);
						if (ShowZoomMap && _zoomOverviewGraphics != null)
						{
							// The margin is reset so the overview captions start at the same
							// 15-pixel offset as the main ones.
							margin = 15;
							for (int index = 0; index < m_arrPointSets.Count; index++)
							{
								if (stackedChartIndexes.Contains(index) && m_displayMode == ChartDisplayModes.Normal && m_arrPointSets[index].chartFlavour.bInvert)
								{
									int top = _zoomOverviewBounds.Top + _zoomOverviewBounds.Height - margin;
									margin += 15;
									DrawInvertedChartCaptions(blackBackground, ref maxTextSize, ref _zoomOverviewBounds, _zoomOverviewGraphics, index, top);
								}
							}

							DrawChartCaptions(blackBackground, ref maxTextSize, ref _zoomOverviewBounds, _zoomOverviewGraphics, stackedChartIndexes);
						}
					}
				}
				else if (m_arrPointSets.Count > 0 && GlobalObject.UserManager.GetUserConfigValueBool(UserConfigurableItem.LabelStackedGraphs))
				{
					// In other overlapped cases, names are applied by ApplyChartNames on both
					// surfaces.
					chartBounds = new Rectangle(_chartBounds.Location, _chartBounds.Size);

					ApplyChartNames(chartBounds, _chartBoundsIncludeInverted, _chartGraphics, stackedChartIndexes);

					if (_zoomOverviewGraphics != null)
					{
						ApplyChartNames(_zoomOverviewBounds, false, _zoomOverviewGraphics, stackedChartIndexes);
					}
				}
			}
		}

		/// <summary>
		/// Converts a rectangle in chart coordinates to panel coordinates when the chart is rotated
		/// 90 or 270 degrees; other angles pass through unchanged. At 270 with client height 500,
		/// (10, 20, 30, 40) becomes (20, 460, 40, 30).
		/// </summary>
		private void InvalidatePanelChart(Rectangle rect)
		{
			if (m_angle == 90)
			{
				rect = new Rectangle(new Point(rect.Y, rect.X), new Size(rect.Height, rect.Width));
			}
			else if (m_angle == 270)
			{
				rect = new Rectangle(new Point(rect.Y, this.ClientRectangle.Height - rect.X - rect.Width), new Size(rect.Height, rect.Width));
			}
			panelChart.Invalidate(rect);
		}

		public void OnChangeOverlap(object sender, OverlapChangedEventArgs e)
		{
			// The new image is stored before the old one is disposed, so the field never refers to
			// a disposed image. Refresh then repaints immediately.
			Image tmpOverlap = m_imgOverlap;

			m_imgOverlap = e.OverlapImage;

			if (tmpOverlap != null)
			{
				tmpOverlap.Dispose();
			}

			this.Refresh();
		}

		/// <summary>
		/// Returns the first set with a tool and a step other than None. It returns -1 during
		/// drag-drop, for a null list, or when no set qualifies.
		/// </summary>
		private int FindPointSetIndexForCurrentTool()
		{
			if (!m_bDragDrop && m_arrPointSets != null)
			{
				for (int i = 0; i < m_arrPointSets.Count; i++)
				{
					if (m_arrPointSets[i].currentTool != null && m_arrPointSets[i].currentStep != ChartToolStep.None)
					{
						return i;
					}
				}
			}

			return -1;
		}
	}
}
