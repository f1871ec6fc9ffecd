/*
 * Draws a scrolling one-minute line chart of timestamped values, with a red horizontal set-point
 * line, a labelled vertical axis and the control's Text as a rotated caption. Callers feed values
 * through AppendValue or SetValueList. Every access to the shared list is locked, because a
 * background thread started in the constructor invalidates the control once a second until Dispose
 * signals it to stop. DoPaint prunes old points, derives the value range from the set point and
 * the data, and picks tick spacing with CalcAxisDivision. It then maps each point to pixels with
 * TransformDataPoint and renders into an off-screen bitmap that is copied to the screen in one
 * call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public class ParameterChart : UserControl
    {
        private double m_setpoint = 0.0;
        /// <summary>
        /// NaN and infinite values are stored as 0 so the axis range and pixel mapping in DoPaint
        /// stay finite.
        /// </summary>
        public double SetPoint
        {
            get { return m_setpoint; }
            set
            {
                if (!double.IsNaN(value) && !double.IsInfinity(value))
                {
                    m_setpoint = value;
                }
                else
                {
                    m_setpoint = 0.0;
                }
            }
        }
        /// <summary>
        /// Samples in insertion order. Every path that empties the list reseeds at least one point,
        /// because DoPaint reads m_data[0] and the last element without checking the count.
        /// </summary>
        private List<KeyValuePair<DateTime, double>> m_data = new List<KeyValuePair<DateTime, double>>();
        private System.ComponentModel.IContainer components;

        public ParameterChart()
        {
            this.InitializeComponent();
            // The set point and one zero sample are in place before any paint, so the list is
            // never empty when drawn.
            this.Paint += new PaintEventHandler(DoPaint);
            SetPoint = 0.0;
            AppendValue(0.0);
            // The thread runs TimedUpdate until disposingevt is set in Dispose.
            Thread ThreadUpdate = Preferences.AllocateThread(TimedUpdate, "Parameter Graph Update");
            ThreadUpdate.Start();
        }

        private delegate void InvalidateDelegate(bool bInvalidateChildren);
        private delegate void RefreshDelegate();
        /// <summary>
        /// The argument is ignored; children are always invalidated.
        /// </summary>
        private void DoInvalidate(bool bInvChildren)
        {
            try { this.Invalidate(true); }
            catch (Exception) { }
        }
        /// <summary>
        /// Serves both as the one-second timer of the refresh loop and as its stop signal from
        /// Dispose.
        /// </summary>
        private ManualResetEvent disposingevt = new ManualResetEvent(false);

        private void TimedUpdate()
        {
            try
            {
                // WaitOne(1000) returns false after a second without a signal, so the loop repeats
                // once a second and ends as soon as the event is set.
                while (!disposingevt.WaitOne(1000))
                {
                    if (this.IsHandleCreated)
                    {
                        // Invoke runs the invalidate on the UI thread, which owns the control;
                        // failures, such as the handle going away between the check and the call,
                        // are swallowed.
                        try { this.Invoke(new InvalidateDelegate(DoInvalidate), new object[] { true }); }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Stamped with the current clock, so the point appears at the right edge and drifts left
        /// as time passes.
        /// </summary>
        public void AppendValue(double dValue)
        {
            lock (m_data)
            {
                m_data.Add(new KeyValuePair<DateTime, double>(DateTime.Now, dValue));
            }
        }
        /// <summary>
        /// Replaces the whole series and keeps the caller's timestamps. Non-finite values become 0
        /// rather than being dropped, so the time spacing is preserved. A null or all-empty input
        /// falls back to Clear, called under the same lock because Monitor locks are re-entrant.
        /// </summary>
        public void SetValueList(List<KeyValuePair<DateTime, double>> data)
        {
            lock (m_data)
            {
                m_data.Clear();
                if (data != null)
                {
                    //Graph is unable to plot data which has NaN or Infinity. Therefore setting it to zero.
                    foreach (KeyValuePair<DateTime, double> kpTemp in data)
                    {
                        if (!double.IsNaN(kpTemp.Value) && !double.IsInfinity(kpTemp.Value))
                        {
                            m_data.Add(kpTemp);
                        }
                        else
                        {
                            m_data.Add(new KeyValuePair<DateTime, double>(kpTemp.Key, 0.0));
                        }
                    }
                }
                if (m_data.Count == 0)
                {
                    Clear();
                }
            }
        }
        /// <summary>
        /// Resets to a flat zero line with one point a minute ago and one now, so the line spans
        /// the full chart width; the set point also returns to 0.
        /// </summary>
        public void Clear()
        {
            lock (m_data)
            {
                m_data.Clear();
                SetPoint = 0.0;
                m_data.Add(new KeyValuePair<DateTime, double>(DateTime.Now.Subtract(new TimeSpan(0, 1, 0)), 0));
                AppendValue(0.0);
            }
        }
        /// <summary>
        /// X comes from how far the sample's time lies after now minus one minute, and Y from its
        /// value within dMin..dMax. For a 60-pixel wide chart each pixel is one second, so a
        /// 45-second-old point lands 15 pixels from the left. With height 100, dMin 0 and dMax 50,
        /// a value of 25 lands 50 pixels above the bottom. Samples older than a minute get negative
        /// offsets and are later clipped.
        /// </summary>
        protected Point TransformDataPoint(double dMin,
            double dMax,
            Rectangle rectChart,
            KeyValuePair<DateTime, double> dataPoint)
        {
            Point point = new Point();

            try
            {
                double dValueRange = dMax - dMin;
                double dValuetoPix = dValueRange / rectChart.Height;
                double dTimetoPix = (double)TimeSpan.TicksPerMinute / rectChart.Width;  // right now, the chart always shows 1 minutes of information
                double dElapsed;
                dElapsed = dataPoint.Key.Ticks - DateTime.Now.Subtract(new TimeSpan(0, 1, 0)).Ticks;

                point.X = rectChart.Left + (int)(dElapsed / dTimetoPix);
                point.Y = rectChart.Bottom - (int)((dataPoint.Value - dMin) / dValuetoPix);
            }
            catch (Exception ex)
            {
                //Sometimes x and y values become Infinity. Hence catching the exception so that the application wont crash.
                Tracer.Info("Exception " + ex.Message + ". " + ex.StackTrace);
            }

            return point;
        }
        /// <summary>
        /// Picks about five evenly spaced tick values. A fifth of the range is rounded up to a
        /// multiple of a power-of-ten anchor, and the start is dBottom truncated to that anchor.
        /// For 12..5012 a fifth is 1000, Log10 gives 3, dIndex is 2 and the anchor is 100, giving
        /// spacing 1000 and floor 0. Equal ends are first spread by 1 each way so the range is not
        /// zero.
        /// </summary>
        private void CalcAxisDivision(double dTop,
            double dBottom,
            out double dSpace,
            out double dFloor)
        {
            if (dTop == dBottom)
            {
                dTop += 1;
                dBottom -= 1;
            }
            dSpace = 0;
            dFloor = 0;
            try
            {
                double dAnchor = 1.0;
                double dRange = dTop - dBottom;

                dSpace = dRange / 5;

                int dIndex = (int)Math.Truncate(Math.Log10(dSpace)) - 1;
                // For dIndex of zero or below the anchor is 10 to the power dIndex-1; for example
                // a spacing of 0.3 gives dIndex -1 and an anchor of 0.01.
                if (dIndex <= 0)
                {
                    dAnchor = 1 / Math.Pow(10.0, (dIndex * -1 + 1));
                }
                else
                {
                    dAnchor = Math.Pow(10.0, dIndex);
                }
                double dPossibleSpacing = Math.Truncate(dSpace / dAnchor) * dAnchor;
                // Rounds the spacing up to the next anchor multiple when truncation cut part of it
                // off.
                if (dPossibleSpacing < dSpace) dPossibleSpacing += 1 * dAnchor;

                dFloor = Math.Truncate(dBottom / dAnchor) * dAnchor;
                dSpace = dPossibleSpacing;
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Redraws at once for the new size instead of waiting for the next timer tick.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            if (this.IsHandleCreated)
            {
                this.Invoke(new InvalidateDelegate(DoInvalidate), new object[] { true });
            }
            base.OnSizeChanged(e);
        }
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
        }
        protected void DoPaint(object sender, PaintEventArgs pe)
        {
            Rectangle rect = this.ClientRectangle;
            // Inset by one pixel at the sides and two at the bottom. This rect only gates drawing
            // and centres the caption; the bitmap still covers the full client area.
            rect.Width -= 1;
            rect.Height -= 2;
            rect.X += 1;
            Brush backBrush;
            // A transparent BackColor is painted with the window colour, since the empty
            // OnPaintBackground leaves nothing behind the control to show through.
            if (this.BackColor == Color.Transparent)
            {
                backBrush = new SolidBrush(SystemColors.Window);
            }
            else
            {
                backBrush = new SolidBrush(this.BackColor);
            }
            if (rect.Width > 0 && rect.Height > 0 && m_data != null)
            {
                // The frame is drawn into this bitmap and copied to the screen once at the end, so
                // partial frames are never shown.
                Bitmap bmp = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                lock (m_data)
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        PaintEventArgs e = new PaintEventArgs(g, pe.ClipRectangle);
                        e.Graphics.FillRectangle(backBrush, this.ClientRectangle);
                        //Discard points older than the displayed minute so that memory use stays bounded.
                        DateTime d = DateTime.Now - new TimeSpan(0, 1, 0);
                        // A point is dropped only when the next one is also older than a minute.
                        // One point just before the window is kept, so the line enters from the
                        // left edge instead of starting mid-chart.
                        while (m_data.Count > 1 && m_data[1].Key < d)
                        {
                            m_data.RemoveAt(0);
                        }

                        double dYMin = double.MaxValue;
                        double dYMax = double.MinValue;
                        // The range starts at the set point plus or minus 5 and widens to take in
                        // every sample. For example, set point 20 with samples from 12 to 27 gives
                        // 12..27. Padding of a twentieth of the span (0.75) then gives dMin 11.25
                        // and dMax 27.75.
                        if (SetPoint != double.MinValue)
                        {
                            dYMin = SetPoint - 5;
                            dYMax = SetPoint + 5;
                        }
                        else if (m_data.Count == 0)
                        {
                            dYMin = -5;
                            dYMax = 5;
                        }
                        else
                        {
                            dYMin = Math.Round(m_data[0].Value) - 5;
                            dYMax = Math.Round(m_data[0].Value) + 5;
                        }
                        foreach (KeyValuePair<DateTime, double> kvpDataPoint in m_data)
                        {
                            if (kvpDataPoint.Value < dYMin)
                                dYMin = kvpDataPoint.Value;
                            if (kvpDataPoint.Value > dYMax)
                                dYMax = kvpDataPoint.Value;
                        }
                        double dMax = 1, dMin = 0;
                        if (dYMin == dYMax)
                        {
                            dMin = dYMin - 1;
                            dMax = dYMax + 1;
                        }
                        else
                        {
                            dMax = dYMax + (Math.Abs(dYMax - dYMin) / 20);
                            dMin = dYMin - (Math.Abs(dYMax - dYMin) / 20);
                        }
                        Point RenderPointTemp = new Point();
                        string strYAxisValue = "";
                        SizeF strSize;
                        int nYAxisMaxWidth = 0;
                        int[] nYAxisWidth = new int[6];
                        // A provisional plot area; its left edge is replaced below once the label
                        // widths are known.
                        Rectangle rectGraph = new Rectangle(20, 3, this.ClientRectangle.Width - 23, this.ClientRectangle.Height - 6);
                        Font fnTemp;
                        double dDivisionSpace;
                        double dDivisonStart, dValueDivisor;
                        double dFontScaleFactor = 1.0;

                        fnTemp = new Font(this.Font.FontFamily, (float)(this.Font.Size * 1.34));
                        strSize = e.Graphics.MeasureString(this.Text, fnTemp);

                        // The caption is drawn up the left side, so it must fit within the control
                        // height. The factor shrinks it to fit and is capped so the base font size
                        // times the factor stays at most 8 points.
                        if (strSize.Width > this.ClientRectangle.Height) dFontScaleFactor = this.ClientRectangle.Height / strSize.Width;
                        if (this.Font.Size * dFontScaleFactor > 8) dFontScaleFactor = 8 / this.Font.Size;
                        Font fnTemp2 = new Font(this.Font.FontFamily, (float)(this.Font.Size * dFontScaleFactor));
                        fnTemp = new Font(this.Font.FontFamily, (float)(this.Font.Size * dFontScaleFactor * 1.34));
                        // Tick values come from the unpadded range dYMin..dYMax, while pixel
                        // positions use the padded dMin..dMax.
                        CalcAxisDivision(dYMax, dYMin, out dDivisionSpace, out dDivisonStart);

                        // This first pass only measures the six labels to find the widest, which
                        // sets the left margin; the transformed point is not used here.
                        for (int i = 0; i < 6; i++)
                        {
                            RenderPointTemp = TransformDataPoint(dMin, dMax, rectGraph, new KeyValuePair<DateTime, double>(DateTime.Now, dDivisonStart + dDivisionSpace * i));
                            dValueDivisor = dDivisonStart + dDivisionSpace * i;
                            if (Math.Abs(dYMax) > 10000 || Math.Abs(dYMin) > 10000)
                            {
                                //Large values are shown in exponent notation so that the label stays short.
                                strYAxisValue = dValueDivisor.ToString("0.######E+0", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                strYAxisValue = dValueDivisor.ToString("0.##", CultureInfo.InvariantCulture);
                            }
                            strSize = e.Graphics.MeasureString(strYAxisValue, fnTemp2);
                            nYAxisWidth[i] = (int)strSize.Width;
                            if (nYAxisWidth[i] > nYAxisMaxWidth)
                                nYAxisMaxWidth = nYAxisWidth[i];
                        }
                        strSize = e.Graphics.MeasureString(this.Text, fnTemp);
                        // The left margin is the caption height plus the widest label plus 5. The
                        // width subtracts 3 more so the plot ends 3 pixels short of the right
                        // edge.
                        rectGraph = new Rectangle((int)strSize.Height + 5 + nYAxisMaxWidth, 3, this.ClientRectangle.Width - ((int)strSize.Height + 8 + nYAxisMaxWidth), this.ClientRectangle.Height - 6);

                        for (int i = 0; i < 6; i++)
                        {
                            RenderPointTemp = TransformDataPoint(dMin, dMax, rectGraph, new KeyValuePair<DateTime, double>(DateTime.Now, dDivisonStart + dDivisionSpace * i));
                            //Exception occured because of AddLine function with NaN number.
                            try
                            {
                                e.Graphics.DrawLine(Pens.Black, new Point(rectGraph.Left - 3, RenderPointTemp.Y), new Point(rectGraph.Left, RenderPointTemp.Y));
                            }
                            catch (Exception)
                            {
                            }
                            dValueDivisor = dDivisonStart + dDivisionSpace * i;
                            if (Math.Abs(dYMax) > 10000 || Math.Abs(dYMin) > 10000)
                            {
                                //Large values are shown in exponent notation so that the label stays short.
                                strYAxisValue = dValueDivisor.ToString("0.######E+0", CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                strYAxisValue = dValueDivisor.ToString("0.##", CultureInfo.InvariantCulture);
                            }
                            strSize = e.Graphics.MeasureString(strYAxisValue, fnTemp2);
                            // Labels end 5 pixels left of the plot and are vertically centred on
                            // their tick.
                            e.Graphics.DrawString(strYAxisValue, fnTemp2, Brushes.Black, new PointF(rectGraph.Left - (strSize.Width + 5), RenderPointTemp.Y - strSize.Height / 2));
                        }
                        // After a 270-degree rotation, X runs upward along the left side. Starting
                        // at minus half of (caption width + height) centres the caption
                        // vertically.
                        e.Graphics.RotateTransform(270.0f);

                        strSize = e.Graphics.MeasureString(this.Text, fnTemp);
                        e.Graphics.DrawString(this.Text, fnTemp, Brushes.Black, new PointF((strSize.Width + rect.Height) / -2, 0));
                        e.Graphics.ResetTransform();
                        // The axis lines sit one pixel outside rectGraph, so the white fill and
                        // the clip that follow do not cover them.
                        e.Graphics.DrawLine(Pens.Black, new Point(rectGraph.Left - 1, rectGraph.Top - 1), new Point(rectGraph.Left - 1, rectGraph.Bottom + 1));
                        e.Graphics.DrawLine(Pens.Black, new Point(rectGraph.Left - 1, rectGraph.Bottom + 1), new Point(rectGraph.Right + 1, rectGraph.Bottom + 1));
                        e.Graphics.FillRectangle(Brushes.White, rectGraph);
                        // Clipping keeps the data lines, including the kept point older than a
                        // minute, inside the plot.
                        e.Graphics.SetClip(rectGraph);

                        // Each segment joins consecutive samples; a segment that fails to draw is
                        // skipped so the rest of the frame still renders.
                        RenderPointTemp = TransformDataPoint(dMin, dMax, rectGraph, m_data[0]);
                        Point RenderPoint = new Point();
                        for (int i = 1; i < m_data.Count; i++)
                        {
                            RenderPoint = TransformDataPoint(dMin, dMax, rectGraph, m_data[i]);
                            try
                            {
                                e.Graphics.DrawLine(Pens.Black, RenderPointTemp, RenderPoint);
                            }
                            catch (Exception)
                            {
                            }
                            RenderPointTemp = RenderPoint;
                        }
                        // A final segment carries the last value on to the current time at the
                        // right edge, so a series that stopped updating shows as a flat line
                        // instead of ending early.
                        RenderPoint = TransformDataPoint(dMin, dMax, rectGraph, new KeyValuePair<DateTime, double>(DateTime.Now, m_data[m_data.Count - 1].Value));
                        try
                        {
                            e.Graphics.DrawLine(Pens.Black, RenderPointTemp, RenderPoint);
                        }
                        catch (Exception)
                        {
                        }

                        //*************** Set Point
                        if (SetPoint != double.MinValue)
                        {
                            // Drawn last, across the full plot width, so the red line lies over
                            // the data.
                            RenderPointTemp = TransformDataPoint(dMin, dMax, rectGraph, new KeyValuePair<DateTime, double>(DateTime.Now, SetPoint));
                            try
                            {
                                e.Graphics.DrawLine(Pens.Red, new Point(rectGraph.Left, RenderPointTemp.Y), new Point(rectGraph.Right, RenderPointTemp.Y));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                try
                {
                    pe.Graphics.DrawImage(bmp, this.ClientRectangle.Location);
                }
                catch (Exception) { }
                bmp.Dispose();
            }
            backBrush.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Signalled first so the refresh loop exits at its next wait.
            disposingevt.Set();
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ParameterGraph
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ParameterGraph";
            this.Size = new System.Drawing.Size(219, 197);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
