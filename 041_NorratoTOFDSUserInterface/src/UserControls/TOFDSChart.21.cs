using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Norrato.TOFDS.Project;
using Norrato.TOFDS.Processing;
using Norrato.TOFDS.Data;
using Norrato.TOFDS.GlobalObject;



namespace Norrato.TOFDS.UserInterface.UserControls
{
	public partial class TOFDSChart : System.Windows.Forms.UserControl
	{
		/// <summary>
		///  Events shared by several controls on this form
		/// </summary>
		public event EventHandler UndoAddedTo;
		public event EventHandler UndoClicked;
		public event EventHandler RedoClicked;
		public event EventHandler NoFurtherUndoHistory;
		public event EventHandler NoFurtherRedoHistory;
		public event EventHandler AnnotationAdded;

		#region Annotations

		/// next annotation data structure can be sent to
		//  this element to add to the chart 
		public AnnotationStyle NextAnnotationStyle
		{
			set
			{
				// Setting the same style does nothing. A new style drops any mesh selection in
				// progress and blanks the overlay.
				if (m_nextAnnStyle != value)
				{
					m_nextAnnStyle = value;

					// reset any progress
					m_meshSelectPoints.Clear();
					m_meshPath.Clear();
					m_meshOriginalPath.Clear();
					m_meshContainedPoints.Clear();
					m_meshOriginalContainedPoints.Clear();

					// now reset our canvas, clearing any previous set
					Bitmap bm = CreateOverlay(null, Width, Height);
					Bitmap disposeBm = m_annotationOverlay;
					m_annotationOverlay = bm;
					if (disposeBm != null)
						disposeBm.Dispose();

					Invalidate();
					if (!DisableRefresh)
						RefreshControl(this);

				}

			}
			get
			{
				return m_nextAnnStyle;
			}
		}
		

		private void DummyEvents()
		{
			AnnotationAdded((Object)this, null);
		}

		public RegionOfInterest GetCurrentROI()
		{			
			return m_roiCurrentSelection;
		}

		public void SetCurrentROI(RegionOfInterest value)
		{
			Rectangle invRt = new Rectangle();
			// The old selection is invalidated with a margin of 8 each way, shifted up-left by 3,
			// together with its datum rectangle.
			if (m_roiCurrentSelection != null)
			{
				invRt = m_roiCurrentSelection.Bounds;
				invRt.Inflate(8, 8);
				invRt.Offset(-3, -3);

				Invalidate(invRt);
				Invalidate(m_roiCurrentSelection.InvDatum);
			}

			if (value == null)
			{
				m_roiCurrentSelection = null;
				
			}			
			else
			{
				// check the value existed in all bounds collection (i.e. from an undo), assign to current if so
				int i = 0;
				// A region whose Key is already stored, as after an undo, is reselected instead of
				// added.
				for (; i < m_roiAllBounds.Count; i++)
				{
					if (m_roiAllBounds[i].Key == value.Key)
					{
						m_roiCurrentSelection = m_roiAllBounds[i];						
						break;
					}
				}
				// ok new annotation
				if (i == m_roiAllBounds.Count)
				{
					RegionOfInterest clonedROI = null;

					// before cloning ensure that all the string descriptors inside the override are cloned,
					// not referenced (copied from region of interest define key)
					using (BinaryWriter bwP = new BinaryWriter(new MemoryStream()))
					{
						List<VertexPoint> listOldReferences = new List<VertexPoint>();
						List<VertexPoint> listNewReferences = new List<VertexPoint>();

						// build some old and new references from the current selection of overrides
						foreach (VertexPoint vp in value.Path)
						{
							if (!listOldReferences.Contains(vp))
							{
								listOldReferences.Add(vp);
								listNewReferences.Add(new VertexPoint(vp.X, vp.Y));
							}
						}

						// serialize the region of interest points (strings become duplicated references)						
						value.Serialize(bwP, listOldReferences);

						// clone it, but stream the file to get the byte references and avoid referencing original overrides
						using (BinaryReader br = new BinaryReader(bwP.BaseStream))
						{
							br.BaseStream.Position = 0;
							clonedROI = new RegionOfInterest(m_wt, br, listNewReferences);						

						}

					} // deserialize is called here, strings are now cloned

					if (clonedROI != null)
					{
						// The clone is stored, not value, so later changes to value do not reach
						// the stored region.
						m_roiAllBounds.Add(clonedROI);
						m_roiCurrentSelection = clonedROI;

						// update the undo file stream, saves the stream added during deserialization
						UpdateUndoFile();
					}

				}				
			}			
			
			Bitmap bm = CreateOverlay(m_roiCurrentSelection, Width, Height);
			Bitmap disposeBm = m_annotationOverlay;
			// The old bitmap is disposed only after the swap, so the field never holds a disposed
			// bitmap.
			m_annotationOverlay = bm;
			if (disposeBm != null)
				disposeBm.Dispose();

			// final invalidate for the region of interest (if the file selection was "new" then the above CreateOverlay will 
			// have re-painted the current selection with a dashed line)
			if (m_roiCurrentSelection != null)
			{
				invRt = m_roiCurrentSelection.Bounds;
				invRt.Inflate(8, 8);
				invRt.Offset(-3, -3);

				Invalidate(invRt);
				Invalidate(m_roiCurrentSelection.InvDatum);
			}

			if (!DisableRefresh)
				RefreshControl(this);
		}
		#endregion


		#region Methods

		private void ExperimentalQEMGCurveFitting(
			PointSet ps,
			double dblNormalizeMax,
            System.Drawing.Graphics g, 
			ChartData chartData,
			ref RectangleF rfZoom,
			ref Rectangle rCanvas,
			float fRTPerPxlX,
			float fZoomTop,
			double dLimitLow,
			double dLimitHigh,
			double dMaxNormalizeChart,
			float fModPeriod,
			float fRTPerPxlY,
			Dictionary<int, AnnotationData> segOrder,
			List<double[]> segPoints,
			Dictionary<int, int> muPoints,
			Dictionary<int, double> muHeights)
		{
			// work out the total height here
			double[] dTotals = new double[rCanvas.Width];
			Array.Clear(dTotals, 0, rCanvas.Width);

			foreach (KeyValuePair<int, AnnotationData> adKey in segOrder)
			{
				// get key
				int iKey = adKey.Key;

				// calculate the peak profile
				double[] xGauss;
				double[] yGauss;
				// The single sub-peak profile is used only with no modulation period and exactly
				// one profile. Every other case uses the full peak profile.
				if (fModPeriod == 0.0f && chartData.HasSubPeaks(iKey) && (chartData.PeakProfileCount(iKey) == 1))
				{
					xGauss = chartData.SubPeakProfileXDataArray(iKey, 0);
					yGauss = chartData.SubPeakProfileYDataArray(iKey, 0);
				}
				else
				{
					xGauss = chartData.PeakProfileXDataArray(iKey);
					yGauss = chartData.PeakProfileYDataArray(iKey);
				}

				// double check if the profile data is indeed loaded
				if (chartData.HasPeakData && xGauss.Length > 0 && xGauss[0] <= dLimitHigh && xGauss[xGauss.Length - 1] >= dLimitLow)
				{
					double[] rgDoubles = new double[rCanvas.Width];
					Array.Clear(rgDoubles, 0, rCanvas.Width);
					segPoints.Add(rgDoubles);

					int points = xGauss.Length;
					int subtract1 = points - 1;
				
					double[] dBasePoints = new double[points];
					// include the fact we are straddling the xstart position with the doubles here		
					double[] y = new double[points];
					// EMGfit x'
					for (int i = 0; i < points; i++)
					{
						// Zero samples are replaced by a hundredth of a percent of the peak area.
						// When the area is positive, this keeps the running sum strictly
						// increasing, so no two points share a cumulative fraction.
						y[i] = yGauss[i];
						if (y[i] == 0)
							y[i] = chartData.PeakArea(iKey) / 10000;
						// EMGFit x
						if (i > 0)
							y[i] = y[i - 1] + y[i];
					}

					// The cumulative sum is divided by 1.01 times its last value, so the
					// normalised curve ends just under 1. For example, a last total of 200 gives
					// yMax 202 and a final fraction of about 0.990.
					double yMax = y[points - 1] * (1 + (1.0 / 100));
					for (int i = 0; i < points; i++)
					{
						y[i] = y[i] / yMax;
					}

					double[] EMGout = new double[4];

					// // EQMG Formula components
					double dRuth_LOW = 0.001;
					double dRuth_HIGH = 200;
					double dRuth_SIG = dRuth_LOW;
					double dRuth_QUANT = 0.01;

					double dRuth_x;
					double dRuth_Ruth;
					double dRuth_t0;
					double[] dRuth_q = new double[3];

					// // EMGFIT ////
					// Initial Values
					dRuth_LOW = 0.001;
					dRuth_HIGH = 1;

					dRuth_SIG = 0;
					dRuth_QUANT = 0.01;

					dRuth_x = 0;

					dRuth_Ruth = 0;
					dRuth_t0 = 0;

					// dRuth (iterates through as a 3 element chain)
					do
					{
						// This is a bisection on dRuth_SIG inside [dRuth_LOW, dRuth_HIGH],
						// comparing the quantile match at SIG with the matches one step
						// (dRuth_QUANT) either side.
						dRuth_SIG = (dRuth_LOW + dRuth_HIGH) / 2;
						dRuth_q[0] = MatchQuantile(y, 1 - (dRuth_SIG - dRuth_QUANT), dRuth_SIG - dRuth_QUANT, false);
						dRuth_q[1] = MatchQuantile(y, 1 - (dRuth_SIG), dRuth_SIG, false);
						dRuth_q[2] = MatchQuantile(y, 1 - (dRuth_SIG + dRuth_QUANT), dRuth_SIG + dRuth_QUANT, false);

						// When the middle is lower than both neighbours, the bracket closes to one
						// step either side and the step shrinks a hundredfold. A middle at least
						// as high as both moves toward the lower neighbour. A monotone triple
						// moves the bound on the higher side.
						if (dRuth_q[0] > dRuth_q[1] && dRuth_q[2] > dRuth_q[1])
						{
							dRuth_LOW = dRuth_SIG - dRuth_QUANT;
							dRuth_HIGH = dRuth_SIG + dRuth_QUANT;
							dRuth_QUANT /= 100;
						}
						else if (dRuth_q[0] <= dRuth_q[1] && dRuth_q[2] <= dRuth_q[1])
						{
							if (dRuth_q[0] < dRuth_q[2])
								dRuth_HIGH = dRuth_SIG;
							else
								dRuth_LOW = dRuth_SIG;
						}
						else if (dRuth_q[0] >= dRuth_q[1] && dRuth_q[1] >= dRuth_q[2])
						{
							dRuth_LOW = dRuth_SIG;
						}
						else if (dRuth_q[0] <= dRuth_q[1] && dRuth_q[1] <= dRuth_q[2])
						{
							dRuth_HIGH = dRuth_SIG;
						}
						else if ((Double.IsNaN(dRuth_q[0]) || Double.IsNaN(dRuth_q[2])))
						{
							dRuth_QUANT /= 100;
						}
					} while ((dRuth_q[1] > ERR_limit && dRuth_QUANT > ERR_limit) && ((dRuth_SIG - dRuth_LOW > ERR_limit) || (dRuth_HIGH - dRuth_SIG > ERR_limit)));

					dRuth_x = 0;
					for (int i = 0; i < points; i++)
					{
						// Each cumulative fraction maps to a base point. dRuth_x becomes the mean
						// step between neighbouring base points over the points - 1 intervals.
						dBasePoints[i] = EMG_Quantile(y[i], 0, 0.01, (1 / dRuth_SIG));

						if (i > 0)
							dRuth_x += dBasePoints[i] - dBasePoints[i - 1];
					}

					dRuth_x /= subtract1;

					dRuth_Ruth = dRuth_SIG;
					// The width is the sample spacing divided by 100 times the mean base step. For
					// example, a spacing of 0.5 s and a mean step of 0.05 give t0 = 0.1 s. This
					// line needs at least two profile points.
					dRuth_t0 = (xGauss[1] - xGauss[0]) / (dRuth_x * 100);
					dRuth_q[0] = 0;
					// The apex is taken at the first base point that turns from negative to
					// non-negative, stepped back by t0 times that base value. If there is no such
					// crossing, it stays 0 before the shift below.
					for (int i = 0; i < subtract1 - 1; i++)
					{
						if (dBasePoints[i] < 0 && dBasePoints[i + 1] >= 0)
						{
							dRuth_q[0] += (xGauss[i] - (dRuth_t0 * dBasePoints[i]));
							break;
						}
					}

					EMGout[0] = dRuth_t0;
					EMGout[1] = 0;
					EMGout[2] = 0;

					chartData.PeakGCxGCLocation(iKey, fModPeriod, ref EMGout[1], ref EMGout[2], ref EMGout[3]);
					// The apex estimate is moved later by one and a half sample spacings.
					dRuth_q[0] += (xGauss[1] - xGauss[0]) * 1.5;					

					// exponentially modified gaussian
					// x = abscissa value - position of top of peak (retention time, seconds)
					// alpha = dRuth_t0, the width of the (left hand half of the) peak (given in seconds)
					// gausstop = dRuth_q[0], the actual retention time of the peak (so time when intensity is at its //apex
					// 1 = height of the peak
					// beta =  1 / dRuth_Ruth; // tailing factor!

					// we need to actually MEASURE how many points we're spreading the calculated values of the peak profile
					// over here - for example 5 mins or 2 mins for GCxGC are both likely values
					// we have the subpeak profile x values, account for these			

					double dOneOverRuth = 1 / dRuth_Ruth;
					double height = 1;

					int limx1 = rCanvas.Left + (int)Math.Round((ps.chartFlavour.AdjustX(xGauss[0]) - rfZoom.X) / fRTPerPxlX, 0);				
					int limx2 = rCanvas.Left + (int)Math.Round((ps.chartFlavour.AdjustX(xGauss[points - 1]) - rfZoom.X) / fRTPerPxlX, 0);

					// limits too wide, narrow them down either side of the mean
					limx1 = rCanvas.Left + (int)Math.Round((ps.chartFlavour.AdjustX((dRuth_q[0] - (dRuth_t0 * (4 + 0.5))))- rfZoom.X) / fRTPerPxlX, 0);
					limx2 = rCanvas.Left + (int)Math.Round((ps.chartFlavour.AdjustX((dRuth_q[0] + (dRuth_t0 * 20)))- rfZoom.X) / fRTPerPxlX, 0);

					// maybe better to the retention time ... 
					int middleTimeX = rCanvas.Left + (int)Math.Round((ps.chartFlavour.AdjustX(dRuth_q[0]) - rfZoom.X) / fRTPerPxlX, 0);
					// muPoints and muHeights are filled with Add. Callers must pass them without
					// any key from segOrder, or Add throws.
					muPoints.Add(iKey, middleTimeX);

					if (limx1 < rCanvas.Left)
						limx1 = rCanvas.Left;

					if (limx2 > rCanvas.Right)
						limx2 = rCanvas.Right;

					double middleHeight = 0;					

					// If the peak lies wholly off the canvas, the clamping leaves limx1 above
					// limx2 and this loop does not run.
					for (int i = limx1; i <= limx2; i++)
					{
						double xUnadjusted;
						// The apex column uses the exact apex time rather than the pixel-derived
						// time, so middleHeight is the value at the apex itself.
						if (i == middleTimeX)
							xUnadjusted = dRuth_q[0];
						else
						{
							xUnadjusted = ((i - rCanvas.Left) * fRTPerPxlX) + rfZoom.X;

							// An absolute offset is added. Otherwise dOffset is a percentage
							// scale: 50 halves the time.
							if (ps.chartFlavour.dOffset != 0)
							{
								if (ps.chartFlavour.bAbsolute)
									xUnadjusted += ps.chartFlavour.dOffset;
								else
									xUnadjusted *= ps.chartFlavour.dOffset / 100;
							}
						}						

						// Here height and yOffset are both 1, so the curve's real amplitude comes
						// only from PeakHeight below.
						double rescale = height * dRuth_t0 / dOneOverRuth;						
						double yOffset = 1;
						double gaussy = Math.Exp(
							Math.Pow(dRuth_t0 / dOneOverRuth, 2) / 2
							- (xUnadjusted - dRuth_q[0]) / dOneOverRuth);

						double dErfInput = (1 / (Math.Sqrt(2)) * ((dRuth_t0 / dOneOverRuth) - ((xUnadjusted - dRuth_q[0]) / dRuth_t0)));						
						double erfReturn = erf(dErfInput);

						double yUnadjusted;
						
						// Negative erf inputs use the 2g - g*erf form. Other inputs use g*erf.
						if (dErfInput < 0)
						{
							double yTemp = (gaussy * -erfReturn);
							gaussy *= 2;

							yUnadjusted = ((rescale * yOffset * gaussy) + (rescale * yOffset * yTemp));
						}
						else
							yUnadjusted = rescale * yOffset * (gaussy * erfReturn);

						yUnadjusted *= chartData.PeakHeight(iKey);

						// Math.Exp can overflow far before the apex. Non-finite values are zeroed
						// so they cannot spoil dTotals.
						if (Double.IsNaN(yUnadjusted) || double.IsInfinity(yUnadjusted))
							yUnadjusted = 0;

						double y_adj = ps.chartFlavour.AdjustY(yUnadjusted, dblNormalizeMax, dMaxNormalizeChart, m_scaleType);
						if (i == middleTimeX)
							middleHeight = y_adj;

						// limx2 may equal rCanvas.Right, which is one column past the last index,
						// so that column is dropped here.
						if (i - rCanvas.Left < rCanvas.Width)
						{
							rgDoubles[i - rCanvas.Left] = y_adj;
							dTotals[i - rCanvas.Left] += y_adj;
						}
					} // end for-loop don't add to array out of bounds!

					muHeights.Add(iKey, middleHeight);

				} // end if (xGauss.Length > 0 && xGauss[0] <= dLimitHigh && xGauss[xGauss.Length - 1] >= dLimitLow)
				else
				{
					// add a null dobule array to segment points so 
					segPoints.Add(null);
					muPoints.Add(iKey, 0);
					muHeights.Add(iKey, 0);
				}
			} // end for-each loop containing segment data

			// draw total tac
			Point ptA = new Point();
			bool bFirst = true;
			for (int i = 0; i < dTotals.Length; i++)
			{
				// The summed trace is drawn as one polyline across every canvas column. The first
				// segment has zero length.
				Point ptB = new Point(i + rCanvas.Left, rCanvas.Y + (int)Math.Round((dTotals[i] - fZoomTop) / fRTPerPxlY));

				if (bFirst)
				{
					ptA = new Point(ptB.X, ptB.Y);
					bFirst = false;
				}

				DrawLine(g, Pens.Gray, ptA, ptB);


				ptA.X = ptB.X;
				ptA.Y = ptB.Y;
			}

		}


		private void StartZoom(
			Control _control, 
			Point _location,
			ref Point ptMouse,
			bool bHead2Tail,
			ref Rectangle rectCanvas,
			int iChartSelected)
		{
			if (iChartSelected != -1)
			{
				m_zoomSelectedChart = iChartSelected;
				// A 1x1 rectangle starts at the mouse, and the cursor is clipped to the chosen
				// chart in screen coordinates.
				m_ptZoomRect.Location = ptMouse;
				m_ptZoomRect.Width = m_ptZoomRect.Height = 1;

				
				#region 2D Zoom
				Rectangle rIlfd = new Rectangle();

				double dMXRt, dMYUnadjusted;
				FindMouseChart(m_ptZoomRect.X, m_ptZoomRect.Y, rectCanvas, bHead2Tail, out dMXRt, out dMYUnadjusted, out rIlfd);

				// Issue 11-001-710
				// Snap Mouse to Limit Bounds (for either Head2Tail or else for Tail2Head)
				if(m_angle == 90)
					rIlfd = new System.Drawing.Rectangle(panelChart.PointToScreen(new Point(rIlfd.Y, rIlfd.X)), new System.Drawing.Size(rIlfd.Height + 1, rIlfd.Width + 1));
				else if(m_angle == 270)
					rIlfd = new System.Drawing.Rectangle(panelChart.PointToScreen(new Point(rIlfd.Y, ClientRectangle.Height - rIlfd.X - rIlfd.Width)), new System.Drawing.Size(rIlfd.Height + 1, rIlfd.Width + 1));
				else
					rIlfd = new System.Drawing.Rectangle(panelChart.PointToScreen(rIlfd.Location), new System.Drawing.Size(rIlfd.Size.Width + 1, rIlfd.Size.Height + 1));


				Cursor.Clip = rIlfd;
				#endregion
				
				return;
			}
			else			
				StartAxisZoom(_control, _location, ref ptMouse, bHead2Tail, ref rectCanvas);			
		}

		private void FinishZoomRectangle(
			ref Point ptMouse, 
			bool bHead2Tail, 
			ref Rectangle rectCanvas, 
			int iChartSelected)
		{
			double dMY = 0;
			float dHeight = this.m_rfDataWindow.Height;
			for (int i = 0; i < m_arrPointSets.Count; i++)
			{
				if (m_arrPointSets[i].chartData != null && m_arrPointSets[i].chartData.Count > 0)
				{
				
					this.m_rfDataWindow = this.GetDataWindow(m_arrPointSets[i].dataSource, this.m_rfDataWindow, rectCanvas, this.m_bAdjAnn, this.m_fNoteHeight, ref dMY);
				}
			}

			// Rescaling the data window keeps the vertical zoom at the same relative place. For
			// example, a height change from 100 to 200 turns zoom Y 10 and height 20 into 20 and
			// 40.
			if (m_bZoom)
			{				
				this.m_rfZoomWindow.Y = (float)(this.m_rfZoomWindow.Y * this.m_rfDataWindow.Height / dHeight);
				this.m_rfZoomWindow.Height = (float)(this.m_rfZoomWindow.Height * this.m_rfDataWindow.Height / dHeight);
			}

			// The drag direction is read before normalising, because normalising discards it.
			bool bNegativeZoom = this.m_ptZoomRect.Height < 0;
			Rectangle invRt = NormalizeRectangle(m_ptZoomRect);
			
			Rectangle ptZoomAdj = invRt;
			ptZoomAdj.Offset(-1, -1);
			ptZoomAdj.Inflate(2, 2);
			InvalidatePanelChart(ptZoomAdj);

			// In head-to-tail mode, the mirrored rectangles above the top and below the bottom are
			// also invalidated.
			if (bHead2Tail)
			{
				Rectangle ptNew = NormalizeRectangle(m_ptZoomRect);
				ptNew.Y = rectCanvas.Top - (ptNew.Y - rectCanvas.Top);
				ptNew.Height *= -1;
				ptNew = NormalizeRectangle(ptNew);
				ptNew.Inflate(1, 1);

				this.InvalidatePanelChart(ptNew);

				ptNew = NormalizeRectangle(m_ptZoomRect);
				ptNew.Y = rectCanvas.Bottom + (rectCanvas.Bottom - ptNew.Y);
				ptNew.Height *= -1;
				ptNew = NormalizeRectangle(ptNew);
				ptNew.Inflate(1, 1);
				InvalidatePanelChart(ptNew);
			}


			// Drags of 5 px or less in both directions are not treated as zooms.
			if (invRt.Width > 5 || invRt.Height > 5)
			{				
				double dStartMX, dStartMY;
				bool xZoom = false;
				bool yZoom = false;
				double dMouseMX = 0;
				double dMouseMY = 0;

				int iChart = FindMouseChart(invRt.X, invRt.Y, rectCanvas, bHead2Tail, bHead2Tail && m_ptZoomRect.Y == rectCanvas.Bottom && bNegativeZoom, out dStartMX, out dStartMY);
				int iMouseChart = -1;
				// This probes a 3x3 grid around the mouse (±50 px across, ±TOPMARGIN down) until
				// the end point falls in the same chart as the start. The last probe's coordinates
				// are kept.
				for (int i = -1; i < 2 && iChart != iMouseChart; i++)
					for (int j = -1; j < 2 && iChart != iMouseChart; j++)
						iMouseChart = FindMouseChart(ptMouse.X + (50 * i), ptMouse.Y + (TOPMARGIN * j), rectCanvas, bHead2Tail, out dMouseMX, out dMouseMY);

				if (m_zoomSelectedChart != -1)
				{					
					Rectangle invRtT;
					// The mouse coordinates are overwritten with the bottom-right corner of the
					// normalised rectangle.
					FindMouseChart(invRt.Right, invRt.Bottom, rectCanvas, bHead2Tail, out dMouseMX, out dMouseMY, out invRtT);

					if (!m_bZoom)
						m_rfZoomWindow = m_rfDataWindow;
					else if (m_ZoomX.Count == 0)
					{
						m_rfZoomWindow.X = m_rfDataWindow.Left;
						m_rfZoomWindow.Width = m_rfDataWindow.Width;
					}
					else if (m_ZoomY.Count == 0)
					{
						m_rfZoomWindow.Y = m_rfDataWindow.Top;
						m_rfZoomWindow.Height = m_rfDataWindow.Height;
					}

					// do phase correct
					if (bHead2Tail && m_arrPointSets[m_zoomSelectedChart].chartFlavour.bInvert && m_displayMode == ChartDisplayModes.Chromatogram)
					{
						// Inverted chromatograms in head-to-tail are mirrored within the zoom
						// window so both ends map the right way up.
						dStartMY = (m_rfZoomWindow.Y + m_rfZoomWindow.Height) - dStartMY;
						dMouseMY = (m_rfZoomWindow.Y + m_rfZoomWindow.Height) - dMouseMY;
					}


					bool bIsIonMapSwapped = DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings.SwapIonAxes;
					// A rectangle no wider or taller than TWODZOOMLIMIT zooms only along its
					// longer side. Swapped ion axes flip which data axis that is.
					if (invRt.Width <= TWODZOOMLIMIT || invRt.Height <= TWODZOOMLIMIT)
					{						
						if (invRt.Width > invRt.Height)
						{
							if (bIsIonMapSwapped)
								yZoom = true;
							else
								xZoom = true;
						}
						else
						{
							if (bIsIonMapSwapped)
								xZoom = true;
							else  
								yZoom = true;
						}
						
					}
					else
					{
						xZoom = yZoom = true;
					}

					// Get exactly corrected time values from canvas coordinate points
					if ((xZoom || yZoom) && iChart == m_zoomSelectedChart - 1)
						GetChartDataCoordFromCanvasPoint(invRt.X, invRt.Y, ref dStartMX, ref dStartMY, ref invRtT, m_zoomSelectedChart);
												

					if (xZoom)
					{
						RectangleF rA = new RectangleF();
						rA.X = (float)Math.Min(dStartMX, dMouseMX);
						rA.Width = (float)Math.Abs(dMouseMX - dStartMX);

						if ((Math.Abs(rA.Right - rA.Left)) > 0)
						{
							// The stacks hold (start, extent) pairs as PointF, pushed only when
							// the new range has width. Popping them restores earlier zooms.
							m_ZoomX.Push(new PointF(m_rfZoomWindow.X, m_rfZoomWindow.Width));
							m_rfZoomWindow.X = (float)Math.Min(dStartMX, dMouseMX);
							m_rfZoomWindow.Width = (float)Math.Abs(dMouseMX - dStartMX);
						}
					}

					if (yZoom)
					{
						RectangleF rB = new RectangleF();
						rB.Y = (float)Math.Min(dStartMY, dMouseMY);
						rB.Height = (float)Math.Abs(dMouseMY - dStartMY);

						float val = Math.Abs(rB.Top - rB.Bottom);
						if ((val) > 0)
						{
							m_ZoomY.Push(new PointF(m_rfZoomWindow.Y, m_rfZoomWindow.Height));
							m_rfZoomWindow.Y = (float)Math.Min(dStartMY, dMouseMY);
							m_rfZoomWindow.Height = val;
						}
					}

					if (xZoom || yZoom)
					{
						m_ptZoomRect.X = m_ptZoomRect.Y = m_ptZoomRect.Width = m_ptZoomRect.Height = 0;

						m_bZoom = true;

						for (int k = 0; k < m_arrPointSets.Count; k++)
							m_arrPointSets[k].bChartZoomed = false;

						if (m_zoomSelectedChart < 0)						
							m_zoomSelectedChart = this.m_iCurrentPointSet;

						m_arrPointSets[m_zoomSelectedChart].bChartZoomed = true;
						// An axis with no zoom history is reset to the full data extent.
						if (m_ZoomX.Count == 0)
						{
							m_rfZoomWindow.Width = m_rfDataWindow.Width;							
						}
						if (m_ZoomY.Count == 0)
						{
							m_rfZoomWindow.Height = m_rfDataWindow.Height;							
						}
						
						this.SetScrollBars(
							m_rfZoomWindow.Width < m_rfDataWindow.Width,
							m_rfZoomWindow.Height < m_rfDataWindow.Height);
												
						panelChart.Invalidate();

						if (ZoomChanged != null)
							ZoomChanged(this, new ZoomChangedEventArgs(m_rfZoomWindow));
					}
				}
				
				m_mreMouseDoubleClick.Set();
				m_bMouseEventHandled = true;
			}
		}

		private void StartAxisZoom(
			Control _control, 
			Point _location, 
			ref Point ptMouse, 
			bool bHead2Tail, 
			ref Rectangle rectCanvas)
		{
			Rectangle ikl = rectCanvas;

			// header area for phase chart
			Rectangle ptpC = new Rectangle(ikl.Left, ikl.Bottom, ikl.Width, TOPMARGIN);
			if (bHead2Tail)
				ptpC.Y += ikl.Height;

			// The strip under the canvas selects x zoom. Head-to-tail moves it down one canvas
			// height.
			if (ptpC.Contains(ptMouse))
			{
				m_iInPlaceZoom = 1;
			}
			else if (m_bStacked)
			{
				if (bHead2Tail)
				{
					ikl.Y += ikl.Height + 20;					
				}
				ikl.Y += ikl.Height + 20;

				// assumed the first chart is the phase chart, never stacked... for now!
				for (int i = 0; i < m_arrPointSets.Count; i++)
				{
					// you can only expand axes here belonging to chart i
					if (i != m_iCurrentPointSet)
					{
						if (!m_arrPointSets[i].chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Chromatogram)						
						{

							ptpC = new Rectangle(ikl.Left, ikl.Bottom, ikl.Width, TOPMARGIN);

							if (ptpC.Contains(ptMouse))
							{
								m_iInPlaceZoom = 1;
								break;
							}
							ikl.Y += ikl.Height + 20;
						}
					}
				}
			}


			// i think it's allowed to have a zoom with 
			// the baseline chart, due to TIC navigation
			if (m_iInPlaceZoom != 1)
			{
				// The strip left of the canvas selects value zoom. The corner square below it
				// selects both axes.
				ikl = new Rectangle(rectCanvas.Left - TOPMARGIN, rectCanvas.Top, TOPMARGIN, rectCanvas.Height);

				// height/value axis for zooms
				if (ikl.Contains(ptMouse))
					m_iInPlaceZoom = 2;
				else
				{
					ikl = new Rectangle(rectCanvas.Left - TOPMARGIN, rectCanvas.Bottom, TOPMARGIN, TOPMARGIN);
					if (ikl.Contains(ptMouse))						
						m_iInPlaceZoom = 3;						
				}
			}

			if (m_iInPlaceZoom > 0)
			{
				// The start is kept in this control's coordinates. The empty Clip releases any
				// cursor clipping.
				m_ptInPlaceZoomStart = PointToClient(_control.PointToScreen(_location));
				Cursor.Clip = new Rectangle();
			}
		}

		private void ApplyAxisZoom(
			Control _control, 
			ref Point ptMouse, 
			ref Rectangle rectCanvas)
		{
			// The cursor is pulled back to the start on every move, so each delta is a fresh
			// displacement.
			Cursor.Position = PointToScreen(m_ptInPlaceZoomStart);
			Point ptA = _control.PointToClient(PointToScreen(m_ptInPlaceZoomStart));

			// Rotated charts swap axes so the deltas follow the drawn orientation.
			if (m_angle == 90)
				ptA = new Point(ptA.Y, ptA.X);
			else if (m_angle == 270)
				ptA = new Point(ClientRectangle.Height - ptA.Y, ptA.X);

			float xDelta = ptMouse.X - ptA.X;
			// -ve delta = increase
			// +ve delta = decrease
			float yDelta = ptMouse.Y - ptA.Y;

			// the only time this ratio becomes important is when we go from +ve to -ve
			float xRatio = 0f;
			float yRatio = 0f;
			// Modes 1-3 become 4-6 on the first move. Each pair is handled the same: 1/4 is the x
			// strip, 2/5 the value strip and 3/6 the corner.
			switch (m_iInPlaceZoom)
			{
				case 1:
				case 4:
					if (m_iInPlaceZoom == 1)
						m_iInPlaceZoom += 3;
					yDelta = 0;
					// xRatio is the fraction of the canvas left of the start point and anchors the
					// zoom there. For example, 150 px into a 600 px canvas gives 0.25.
					xRatio = (float)(ptA.X - rectCanvas.Left) / (float)(rectCanvas.Width);

					break;
				case 2:
				case 5:
					if (m_iInPlaceZoom == 2)
						m_iInPlaceZoom += 3;
					xDelta = 0;
					yRatio = (float)(rectCanvas.Height - (ptA.Y - rectCanvas.Top)) / (float)(rectCanvas.Height);

					break;
				case 3:
				case 6:
					if (m_iInPlaceZoom == 3)
						m_iInPlaceZoom += 3;
					xRatio = yRatio = 0.5f;

					break;
				default:
					xDelta = yDelta = 0;
					break;
			}

			if (!m_bZoom)
				m_rfZoomWindow = m_rfDataWindow;
			else if (m_ZoomX.Count == 0)
			{
				m_rfZoomWindow.X = m_rfDataWindow.Left;
				m_rfZoomWindow.Width = m_rfDataWindow.Width;
			}
			else if (m_ZoomY.Count == 0)
			{
				m_rfZoomWindow.Y = m_rfDataWindow.Top;
				m_rfZoomWindow.Height = m_rfDataWindow.Height;
			}

			bool xAxis = false;
			bool yAxis = false;
			// Each pixel changes the extent by a tenth. Width 100 with a delta of 2 gives 80, and
			// a delta of -1 gives 110, clamped to the data width. Narrowing needs m_bAllowXZoom.
			if ((xDelta < 0) || (xDelta > 0 && m_bAllowXZoom))
			{
				// increase			
				float fA;
				if (DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings.SwapIonAxes)
				{
					fA = m_rfZoomWindow.Height - (xDelta * (m_rfZoomWindow.Height / 10));
					if (fA > 0)
					{
						if (m_ZoomY.Count == 0)
						{
							m_ZoomY.Push(new PointF(m_rfZoomWindow.Y, m_rfZoomWindow.Height));
							if (!HideXScroll)
								m_ptInPlaceZoomStart.X = -25;
						}						

						// only update the ratio if going from -ve to +ve.... otherwise our cursor begins "drifting"
						// relative to the mouse
						m_rfZoomWindow.Y += xRatio * (xDelta * (m_rfZoomWindow.Height / 10));

						if (m_rfZoomWindow.Y < m_rfZoomWindow.Top)
							m_rfZoomWindow.Y = m_rfZoomWindow.Top;

						m_rfZoomWindow.Height = fA;
						if (m_rfZoomWindow.Height > m_rfDataWindow.Height)
							m_rfZoomWindow.Height = m_rfDataWindow.Height;

						if (m_ZoomY.Count > 0)
						{
							if (m_ZoomY.Peek().X == m_rfZoomWindow.Y)
							{
								if (m_ZoomY.Peek().Y == m_rfZoomWindow.Height)
								{
									m_ZoomY.Pop();
									if (m_ZoomY.Count == 0 && !HideXScroll)
										m_ptInPlaceZoomStart.Y += TWODZOOMLIMIT;
								}
							}
						}

						xAxis = true;
						Cursor.Position = PointToScreen(m_ptInPlaceZoomStart);
					}
				}
				else
				{
					fA = m_rfZoomWindow.Width - (xDelta * (m_rfZoomWindow.Width / 10));
					if (fA > 0)
					{
						if (m_ZoomX.Count == 0)
						{
							m_ZoomX.Push(new PointF(m_rfZoomWindow.X, m_rfZoomWindow.Width));
							// This shift of the start point is undone when the x stack empties
							// again.
							if (!HideXScroll)
								m_ptInPlaceZoomStart.Y -= TWODZOOMLIMIT;
						}
						
						// only update the ratio if going from -ve to +ve.... otherwise our cursor begins "drifting"
						// relative to the mouse
						m_rfZoomWindow.X += xRatio * (xDelta * (m_rfZoomWindow.Width / 10));

						if (m_rfZoomWindow.X < m_rfDataWindow.Left)
							m_rfZoomWindow.X = m_rfDataWindow.Left;

						m_rfZoomWindow.Width = fA;
						if (m_rfZoomWindow.Width > m_rfDataWindow.Width)
							m_rfZoomWindow.Width = m_rfDataWindow.Width;


						// A window back exactly at the saved range pops it, so the axis counts as
						// unzoomed. The comparison is exact float equality.
						if (m_ZoomX.Count > 0)
						{
							if (m_ZoomX.Peek().X == m_rfZoomWindow.X)
							{
								if (m_ZoomX.Peek().Y == m_rfZoomWindow.Width)
								{
									m_ZoomX.Pop();
									if (m_ZoomX.Count == 0 && !HideXScroll)
										m_ptInPlaceZoomStart.Y += TWODZOOMLIMIT;
								}
							}
						}

						xAxis = true;
						Cursor.Position = PointToScreen(m_ptInPlaceZoomStart);
					}
				}
			}

			// A yDelta of 10 or more fails this test, so height is never driven to zero or below.
			if (yDelta != 0 && m_rfZoomWindow.Height * ((10 - yDelta) / 10) > 0.001)
			{
				// increase				
				// decrease			
				float fA;
				if (DisplayMode == ChartDisplayModes.IonMap && CurrentIonMapSettings.SwapIonAxes)
				{
					fA = m_rfZoomWindow.Width + (yDelta * (m_rfZoomWindow.Width / 10));
					if (fA > 0)
					{
						if (m_ZoomX.Count == 0)
							m_ZoomX.Push(new PointF(m_rfZoomWindow.X, m_rfZoomWindow.Width));

						// update the ratio of our mouse (because the increase depends on the old value, 
						// we should be calling it at this point very shortly before we modify the rectangle
						m_rfZoomWindow.X -= m_rfZoomWindow.Width / 10;

						if (m_rfZoomWindow.X < m_rfDataWindow.Left)
							m_rfZoomWindow.X = m_rfDataWindow.Left;

						m_rfZoomWindow.Width = fA;
						if (m_rfZoomWindow.Width > m_rfDataWindow.Width)
							m_rfZoomWindow.Width = m_rfDataWindow.Width;
						xAxis = true;

						if (m_ZoomX.Count > 0)
						{
							if (m_ZoomX.Peek().X == m_rfZoomWindow.X)
							{
								if (m_ZoomX.Peek().Y == m_rfZoomWindow.Width)
									m_ZoomX.Pop();
							}
						}
					}
				}
				else
				{
					fA = m_rfZoomWindow.Height + (yDelta * (m_rfZoomWindow.Height / 10));
					if (fA > 0)
					{
						if (m_ZoomY.Count == 0)
							m_ZoomY.Push(new PointF(m_rfZoomWindow.Y, m_rfZoomWindow.Height));

						// only update the ratio if going from -ve to +ve.... otherwise our cursor begins "drifting"
						// relative to the mouse
						m_rfZoomWindow.Y -= (yRatio * (yDelta * (m_rfZoomWindow.Height / 10)));

						if (m_rfZoomWindow.Y < m_rfDataWindow.Top)
							m_rfZoomWindow.Y = m_rfDataWindow.Top;

						m_rfZoomWindow.Height = fA;
						if (m_rfZoomWindow.Height > m_rfDataWindow.Height)
							m_rfZoomWindow.Height = m_rfDataWindow.Height;
						yAxis = true;

						if (m_ZoomY.Count > 0)
						{							
							if (m_ZoomY.Peek().X == m_rfZoomWindow.Y)
							{
								if (m_ZoomY.Peek().Y == m_rfZoomWindow.Height)
									m_ZoomY.Pop();
							}
						}
					}
				}
			}


			if (xAxis || yAxis)
			{
				m_bZoom = true;

				if (m_ZoomX.Count == 0)
				{
					m_rfZoomWindow.Width = m_rfDataWindow.Width;
				}
				if (m_ZoomY.Count == 0)
				{
					m_rfZoomWindow.Height = m_rfDataWindow.Height;
				}
				// Scroll bars show only for axes narrower than the data.
				SetScrollBars(
					m_rfZoomWindow.Width < m_rfDataWindow.Width,
					m_rfZoomWindow.Height < m_rfDataWindow.Height);

				if (!DisableRefresh)
					RefreshControl(panelChart);

				if (ZoomChanged != null)
					ZoomChanged(this, new ZoomChangedEventArgs(m_rfZoomWindow));

			}
		}
		#endregion
	}
}
