/*
 * Edits one RegionOfInterest annotation in place. Assigning Annotation copies its fields into the
 * child controls and finds a matching PeakExpression. Each control's handler then writes its value
 * back into that same object and raises AnnotationChanged, plus AnnotationChangeComplete for most
 * edits, so the host can redraw and then commit. When BlackBackground is set, colours and RTF
 * colour tables are inverted channel by channel on the way in and again on the way out, so the
 * stored annotation keeps its own colours while the editor shows contrasting ones. One colour
 * picker serves both border and fill, and its Tag records which panel it is editing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.UserInterface.General;
using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class AnnotationProperties : UserControl
    {
        /// <summary>
        /// The object every handler writes into. It starts null, so Annotation must be assigned
        /// before any handler runs; otherwise the NullReferenceException is only traced.
        /// </summary>
        private RegionOfInterest m_currentAnnotation = null;
        /// <summary>
        /// Peak settings found by the annotation's name when Annotation is set; the Properties
        /// button edits and saves it.
        /// </summary>
        private PeakExpression m_peakExpression = null;

        /// <summary>
        /// AnnotationChanged fires on every edit for live preview. AnnotationChangeComplete marks
        /// an edit as finished: focus loss, format change, a discrete control change, or a colour
        /// change that isn't mid-drag. Both are raised with null EventArgs.
        /// </summary>
        public event EventHandler AnnotationChanged;
        public event EventHandler AnnotationChangeComplete;
        public event EventHandler ApplyChangeToAll;
        public event EventHandler ApplyChangeToMesh;

        /// <summary>
        /// Read only while loading and saving values, so it must be set before Annotation; changing
        /// it later doesn't reconvert the values already shown.
        /// </summary>
        public bool BlackBackground { get; set; }

        public RegionOfInterest Annotation
        {
            get
            {
                return m_currentAnnotation;
            }
            set
            {
                // Assigned first so that the changed-handlers fired by the assignments below write
                // into the new annotation rather than the old one. Setting Text on textBoxName and
                // Checked on checkBoxVertical or checkBoxHasDatum fires those handlers when the
                // value differs, so loading can itself raise events. The open-ended and solvent
                // boxes are wired to Click and stay silent.
                m_currentAnnotation = value;

                textBoxName.Text = m_currentAnnotation.Name;
                checkBoxVertical.Checked = m_currentAnnotation.VerticalText;
                // The same inversion is used for loading and saving because applying it twice
                // restores the original table.
                annFormat.Rtf = BlackBackground ? InvertRtfColours(m_currentAnnotation.Text) : m_currentAnnotation.Text;
                comboBoxBorderStyle.LineStyle = m_currentAnnotation.BorderStyle;
                numericUpDownLineWidth.Value = m_currentAnnotation.BorderWidth;
                panelColour.BackColor = BackgroundAdjustColour(m_currentAnnotation.BorderColour);
                // The picker starts on the border colour, and Tag points it at panelColour, so
                // picker changes go to the border until a panel is clicked.
                colourSelect.SelectedColour = panelColour.BackColor;
                colourSelect.Tag = panelColour;
                panelFillColour.BackColor = BackgroundAdjustColour(m_currentAnnotation.FillColour);
                checkBoxOpenEnded.Checked = m_currentAnnotation.OpenEnded;
                checkBoxHasDatum.Checked = m_currentAnnotation.HasDatum;
                checkBoxSolvent.Checked = m_currentAnnotation.IsSolvent;

                m_peakExpression = PeakExpressionList.Instance.FindFirstorDefault(m_currentAnnotation.Name);
                // An expression with no group name is seeded from the annotation name and set to
                // match that whole compound name.
                if (m_peakExpression.CompoundGroupName == string.Empty)
                {
                    m_peakExpression.CompoundGroupName = m_currentAnnotation.Name;
                    m_peakExpression.GroupType = PeakGrouping.WholeMatchingCompoundName;
                }
                // The solvent option is offered only for rectangle and rounded-rectangle
                // annotations.
                labelSolvent.Visible = checkBoxSolvent.Visible = (m_currentAnnotation.Style == AnnotationStyle.Rectangle || m_currentAnnotation.Style == AnnotationStyle.RoundedRectangle);
            }
        }

        public AnnotationProperties()
        {
            InitializeComponent();

            // Localizes the control's texts and tooltips after the designer has created them.
            Localization.Localize(this, toolTips);
        }

        /// <summary>
        /// Commits the name on every keystroke but raises only AnnotationChanged; completion comes
        /// from textBoxName's LostFocus, which the designer wires to OnAnnotationLostFocus.
        /// </summary>
        private void OnAnnotationPropertyNameChanged(object sender, EventArgs e)
        {
            try
            {
                // A blank name is refused and the stored name is put back. That assignment fires
                // TextChanged again, and this time the else branch writes the same name and raises
                // AnnotationChanged.
                if (string.IsNullOrEmpty(textBoxName.Text))
                {
                    Localization.LocalizeMsgBox(FindForm(), MsgIds.NoBlankName, MessageBoxIcon.Exclamation);
                    textBoxName.Text = m_currentAnnotation.Name;
                }
                else
                {
                    m_currentAnnotation.Name = textBoxName.Text;

                    if (AnnotationChanged != null)
                        AnnotationChanged(this, null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Inverts R, G and B and keeps alpha. The mapping is its own inverse: R 30 becomes 225,
        /// and 225 becomes 30 again. The same call therefore converts both to and from display
        /// colours.
        /// </summary>
        private Color BackgroundAdjustColour(Color _color)
        {
            if (BlackBackground)
            {
                _color = Color.FromArgb(_color.A, 255 - _color.R, 255 - _color.G, 255 - _color.B);
            }

            return _color;
        }

        /// <summary>
        /// Rebuilds every colour table with each channel replaced by 255 minus its value, so
        /// applying it twice restores the input. Example: {\colortbl
        /// ;\red255\green0\blue0;\red0\green0\blue255;} becomes {\colortbl
        /// ;\red0\green255\blue255;\red255\green255\blue0;}.
        /// </summary>
        private string InvertRtfColours(string sRtf)
        {
            string sReversedRtf = sRtf;

            int iStart = sReversedRtf.IndexOf(@"{\colortbl");
            while (iStart >= 0)
            {
                // The table runs to the next closing brace, or to the end of the string if there
                // is none.
                int iEnd = sReversedRtf.IndexOf('}', iStart);
                if (iEnd < 0)
                    iEnd = sReversedRtf.Length - 1;

                string sSegment = sReversedRtf.Substring(iStart, iEnd - iStart + 1);

                int iMax = 0;

                string sColourTbl = string.Empty;
                // Splitting on ";\red" leaves one piece per entry plus a leading "{\colortbl "
                // piece, which has no \green and is skipped. The last piece keeps its trailing
                // ";}", which is trimmed before the blue value is parsed.
                foreach (string s in sSegment.Split(new string[] { ";\\red" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int iStartR = 0;
                    int iEndR = s.IndexOf(@"\green");
                    iMax = iEndR;
                    if (iStartR <= iEndR && int.TryParse(s.Substring(iStartR, iMax - iStartR), out int iRed))
                    {
                        int iStartG = iMax + @"\green".Length;
                        int iEndG = s.IndexOf(@"\blue");
                        iMax = iEndG;
                        if (iStartG <= iEndG && int.TryParse(s.Substring(iStartG, iMax - iStartG), out int iGreen))
                        {
                            int iStartB = iMax + @"\blue".Length;
                            if (int.TryParse(s.Substring(iStartB).Trim().Trim(new char[] { ';', '}' }), out int iBlue))
                            {
                                // Only entries whose three numbers all parse are emitted. Each one
                                // starts with ";", so the wrapped table begins with an empty
                                // default entry, as in the input example.
                                sColourTbl += @";\red" + (255 - iRed) + @"\green" + (255 - iGreen) + @"\blue" + (255 - iBlue);
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(sColourTbl))
                    sColourTbl = @"{\colortbl " + sColourTbl + @";}";

                // If no entry parsed, sColourTbl is empty and the table is removed from the RTF
                // rather than replaced.
                sReversedRtf = sReversedRtf.Substring(0, iStart) + sColourTbl + sReversedRtf.Substring(iEnd + 1);
                // The search continues from the old end position in the rewritten string, looking
                // for any further table.
                iStart = sReversedRtf.IndexOf(@"{\colortbl", iEnd + 1);
            }

            return sReversedRtf;
        }
        private void OnAnnotationPropertyTextChanged(object sender, EventArgs e)
        {
            try
            {
                // The edited RTF is inverted back before storing, so the annotation keeps its
                // normal colours. Only AnnotationChanged is raised here; FormatChanged or focus
                // loss signals completion.
                m_currentAnnotation.Text = BlackBackground ? InvertRtfColours(annFormat.Rtf) : annFormat.Rtf;
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        private void OnAnnotationLostFocus(object sender, EventArgs e)
        {
            try
            {
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
            }
        }
        private void OnAnnotationFormatChanged(object sender, EventArgs e)
        {
            try
            {
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
            }
        }
        private void OnAnnotationPropertyBorderStyleChanged(object sender, EventArgs e)
        {
            try
            {
                m_currentAnnotation.BorderStyle = comboBoxBorderStyle.LineStyle;
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        private void OnAnnotationPropertyLineWidthChanged(object sender, EventArgs e)
        {
            try
            {
                // The value is truncated to an int, so 2.7 stores 2. The designer limits the range
                // to 1 through 10.
                m_currentAnnotation.BorderWidth = (int)numericUpDownLineWidth.Value;
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// The picker's Tag picks the target. The stored colour is converted back from display
        /// form, while the panel shows the picked colour as is.
        /// </summary>
        private void OnAnnotationPropertyColourChanged(object sender, EventArgs e)
        {
            bool isComplete = true;
            ColourSelect csObject = null;

            try
            {
                if (colourSelect.Tag == panelColour)
                {
                    m_currentAnnotation.BorderColour = BackgroundAdjustColour(colourSelect.SelectedColour);
                    panelColour.BackColor = colourSelect.SelectedColour;
                }
                else
                {
                    m_currentAnnotation.FillColour = BackgroundAdjustColour(colourSelect.SelectedColour);
                    panelFillColour.BackColor = colourSelect.SelectedColour;
                }
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
                if (typeof(ColourSelect).IsInstanceOfType(sender))
                {
                    csObject = (ColourSelect)sender;
                    // While a hue/saturation, luminance or alpha adjustment is in progress,
                    // completion is held back, so the host gets only AnnotationChanged during the
                    // drag.
                    if (csObject.AdjustHueSat || csObject.AdjustTrackBarLum || csObject.AdjustTrackBarAlpha)
                        isComplete = false;
                }
                if (isComplete && AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
            finally
            {
                csObject = null;
            }
        }
        /// <summary>
        /// Expands the control to reveal the picker. With the designer layout, colourSelect.Right
        /// is 257 + 300 = 557, giving a width of 558. The button is rewired so its next click
        /// closes the picker. Removing the handler with a new delegate works because delegates
        /// compare equal by target and method.
        /// </summary>
        private void OnAnnotationPropertyOpenColourClick(object sender, EventArgs e)
        {
            try
            {
                int newWidth = colourSelect.Right + 1;
                buttonPalette.Text = "<<";
                Width = colourSelect.Right + 4;

                buttonPalette.Click -= new EventHandler(OnAnnotationPropertyOpenColourClick);
                buttonPalette.Click += new EventHandler(OnAnnotationPropertyCloseColourClick);

                // Walks up the parents to the nearest OverlayPanel and widens its client area to
                // match, so the picker isn't clipped.
                Control ctrl = Parent;
                while (ctrl != null && !typeof(OverlayPanel).IsInstanceOfType(ctrl))
                {
                    ctrl = ctrl.Parent;
                }

                if (ctrl != null && typeof(OverlayPanel).IsInstanceOfType(ctrl))
                    ((Form)ctrl).ClientSize = new Size(newWidth, ((Form)ctrl).ClientSize.Height);

                Width = newWidth;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Collapses the control back to the left column. colourSelect.Left - 1 is 256, the same as
        /// buttonPalette.Right + 4 = 252 + 4. The button is rewired to open the picker again.
        /// </summary>
        private void OnAnnotationPropertyCloseColourClick(object sender, EventArgs e)
        {
            try
            {
                int shrinkWidth = colourSelect.Left - 1;
                buttonPalette.Text = Localization.LocalizeString(MsgIds.PaletteMinimized);
                Width = buttonPalette.Right + 4;

                buttonPalette.Click -= new EventHandler(OnAnnotationPropertyCloseColourClick);
                buttonPalette.Click += new EventHandler(OnAnnotationPropertyOpenColourClick);

                Control ctrl = Parent;
                while (ctrl != null && !typeof(OverlayPanel).IsInstanceOfType(ctrl))
                {
                    ctrl = ctrl.Parent;
                }

                if (ctrl != null && typeof(OverlayPanel).IsInstanceOfType(ctrl))
                    ((Form)ctrl).ClientSize = new Size(shrinkWidth, ((Form)ctrl).ClientSize.Height);

                Width = shrinkWidth;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }
        /// <summary>
        /// Edits the drawing properties of the peak expression found for this annotation. On OK, an
        /// individual palette is kept only when chosen and is cleared otherwise; the shape is
        /// copied; and the expression is saved to the shared list. No annotation event is raised.
        /// </summary>
        private void OnAnnotationPropertiesClick(object sender, EventArgs e)
        {
            try
            {
                using (PeakPropertiesForm ppForm = new PeakPropertiesForm(m_peakExpression.DrawingProperties))
                {
                    if (DialogResult.OK == ppForm.ShowDialog(this))
                    {
                        m_peakExpression.UseCurrentPalette = !ppForm.UseIndividual;
                        if (!m_peakExpression.UseCurrentPalette)
                        {
                            m_peakExpression.Palette = ppForm.Palette;
                        }
                        else
                        {
                            m_peakExpression.Palette = null;
                        }
                        m_peakExpression.Shape = ppForm.Shape;

                        PeakExpressionList.Instance.Save(m_peakExpression);
                    }

                }
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Only raises ApplyChangeToMesh; the host decides what to copy and where.
        /// </summary>
        private void OnAnnotationPropertyApplyMeshClick(object sender, EventArgs e)
        {
            try
            {
                if (ApplyChangeToMesh != null)
                    ApplyChangeToMesh(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Only raises ApplyChangeToAll; the host decides what to copy and where.
        /// </summary>
        private void OnAnnotationPropertyApplyAllClick(object sender, EventArgs e)
        {
            try
            {
                if (ApplyChangeToAll != null)
                    ApplyChangeToAll(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Shared by the border and fill panels. The clicked panel becomes the picker's target, and
        /// its colour is loaded into the picker.
        /// </summary>
        private void OnAnnotationPropertySelectColourType(object sender, EventArgs e)
        {
            try
            {
                colourSelect.Tag = sender;
                colourSelect.SelectedColour = ((Panel)sender).BackColor;
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnAnnotationPropertyVerticalChanged(object sender, EventArgs e)
        {
            try
            {
                m_currentAnnotation.VerticalText = checkBoxVertical.Checked;
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Lets the label toggle the box. The handler is called directly because setting Checked in
        /// code doesn't raise Click.
        /// </summary>
        private void OnOpenEndedLabelClick(object sender, EventArgs e)
        {
            try
            {
                checkBoxOpenEnded.Checked = !checkBoxOpenEnded.Checked;
                OnOpenEndedClick(checkBoxOpenEnded, e);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnOpenEndedClick(object sender, EventArgs e)
        {
            try
            {
                m_currentAnnotation.OpenEnded = checkBoxOpenEnded.Checked;
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Lets the label toggle the box. The handler is called directly because setting Checked in
        /// code doesn't raise Click.
        /// </summary>
        private void OnSolventLabelClick(object sender, EventArgs e)
        {
            try
            {
                checkBoxSolvent.Checked = !checkBoxSolvent.Checked;
                OnSolventClick(checkBoxSolvent, e);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        private void OnSolventClick(object sender, EventArgs e)
        {
            try
            {
                m_currentAnnotation.IsSolvent = checkBoxSolvent.Checked;
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Wired to CheckedChanged rather than Click, so it also runs when Annotation sets the box
        /// to a different value.
        /// </summary>
        private void OnHasDatumChanged(object sender, EventArgs e)
        {
            try
            {
                m_currentAnnotation.HasDatum = checkBoxHasDatum.Checked;
                if (AnnotationChanged != null)
                    AnnotationChanged(this, null);
                if (AnnotationChangeComplete != null)
                    AnnotationChangeComplete(this, null);
            }
            catch (Exception ex)
            {
                Tracer.Exception(ex);
            }
        }

        /// <summary>
        /// Keys passed to Localization for the blank-name message and the collapsed palette button
        /// text.
        /// </summary>
        private enum MsgIds
        {
            NoBlankName,
            PaletteMinimized
        }
    }
}
