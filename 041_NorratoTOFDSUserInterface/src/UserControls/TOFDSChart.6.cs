/*
 * Turns a small subset of RTF into formatted text runs for chart notes, builds the note data for a
 * chart point, measures a note, and draws a bar chart with its notes and flag icons. InterpretRtf
 * produces lists of RTFLine, each holding left and right lists of RTFPart that carry font, colour,
 * style, alignment and optional macro placeholders. MeasureNote fills each part's text and size
 * from an AnnotationData built by CreateNote, resolving macros against the note's values and any
 * totals. DrawBarOneChart holds the point set's lock while it draws one vertical line per pixel
 * column and hands notes for tall enough columns to the annotation presenter. It reads the
 * control's scale type, display mode and display options, and registers flag hot spots.
 * FillRectangle and DrawLine clamp their shapes to the current clip bounds before drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Norrato.TOFDS.GlobalObject;
using Norrato.TOFDS.TracerUtils;
using Norrato.TOFDS.Interop;
using Norrato.TOFDS.UserInterface.Properties;

namespace Norrato.TOFDS.UserInterface.UserControls
{
    public partial class TOFDSChart : UserControl
    {
        /// <summary>
        /// Returns an empty list when sRtf is null or empty, or when no \viewkind4 marker follows
        /// the header. Formatting state is carried from token to token across lines, and each run
        /// of text becomes one RTFPart stamped with the state current at that point.
        /// </summary>
        private List<RTFLine> InterpretRtf(string sRtf, bool bVertical)
        {
            // Accepted macro names; the first macro field must match one of these once its leading
            // brace is removed.
            List<string> lstMixedData = new List<string>(new string[] { "Mass", "Intensity", "RT", "Area", "Height", "Width", "Group", "CompoundName", "MatchFlag", "Note" });
            // Accepted values for the second macro field, mapped below to an AnnotationDataFormat.
            List<string> lstMixedFormat = new List<string>(new string[] { "Absolute", "Relative", "Percentage" });
            List<RTFLine> colLine = new List<RTFLine>();
            // Keyed by the font control word such as "f0", which is then matched directly against
            // body tokens; the value holds the font name and charset.
            Dictionary<string, KeyValuePair<string, byte>> mapRtfFonts = new Dictionary<string, KeyValuePair<string, byte>>();
            Dictionary<string, Color> mapRtfColors = new Dictionary<string, Color>();
            // Colour keys are built from the map's count, so with cf0 already present the first
            // parsed colour-table entry becomes cf1, the second cf2, and so on.
            mapRtfColors.Add("cf0", Color.Black); //first colour should always be RTF default

            if (!string.IsNullOrEmpty(sRtf))
            {
                //parse font-table (if present)
                int iFontTbl = sRtf.IndexOf(@"{\fonttbl");
                // The test is greater than zero; the font table comes after the {\rtf1 header, so
                // its index is positive whenever it is present.
                if (iFontTbl > 0)
                {
                    // Each pass takes the next '{' and the next '}' as one font entry; the loop
                    // ends when the next '}' comes before the next '{', which happens at the
                    // table's own closing brace.
                    for (int i = sRtf.IndexOf('{', iFontTbl + 1), j = sRtf.IndexOf('}', iFontTbl + 1); i >= 0 && i < j; i = sRtf.IndexOf('{', j + 1), j = sRtf.IndexOf('}', j + 1))
                    {
                        // The substring drops the opening brace and the ';' before the closing
                        // brace. Example: "{\f0\fnil\fcharset0 Arial;}" gives "\f0\fnil\fcharset0
                        // Arial", split into "f0", "fnil" and "fcharset0 Arial".
                        string[] toks = sRtf.Substring(i + 1, j - i - 2).Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        string name = toks[toks.Length - 1];
                        // Splits the last token at its first space into the control word
                        // ("fcharset0") and the font name ("Arial").
                        toks[toks.Length - 1] = name.Substring(0, name.IndexOf(' '));
                        name = name.Substring(name.IndexOf(' ') + 1);
                        string fontind = toks[0];
                        // Drops the eight letters of "fcharset", leaving the charset number, so
                        // the last control word of each entry must be fcharset.
                        String fontCharset = (toks[toks.Length - 1]).Substring(8);
                        // Dictionary.Add throws if the same font index appears twice, and this
                        // method has no catch.
                        mapRtfFonts.Add(fontind, new KeyValuePair<string, byte>(name, Convert.ToByte(fontCharset)));
                    }
                }

                //parse colour-table (if present)
                int i_iColorTbl = sRtf.IndexOf(@"{\colortbl");
                if (i_iColorTbl > 0)
                {
                    // Skips the 11 characters starting at the table's brace, takes the text up to
                    // the first '}', deletes the words red, green and blue, and splits on ';'.
                    // Example: "{\colortbl ;\red255\green0\blue0;}" leaves ";\255\0\0;", whose
                    // single non-empty entry splits into 255, 0 and 0.
                    foreach (string color in sRtf.Substring(i_iColorTbl + 11, sRtf.IndexOf('}', i_iColorTbl) - (i_iColorTbl + 11)).Replace("red", "").Replace("green", "").Replace("blue", "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int iRed, iGreen, iBlue;
                        string[] toks = color.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        // An entry is added only when its first three parts parse as integers; a
                        // skipped entry does not use up a cf number, so later colours take the
                        // lower keys.
                        if (int.TryParse(toks[0], out iRed) && int.TryParse(toks[1], out iGreen) && int.TryParse(toks[2], out iBlue))
                            mapRtfColors.Add("cf" + mapRtfColors.Count.ToString(), Color.FromArgb(iRed, iGreen, iBlue));
                    }
                }
                //skip to local font information
                int iInd = sRtf.IndexOf(@"\viewkind4");
                // Body text follows \viewkind4; everything before it is header and tables.
                if (iInd > 0)
                {
                    //set up default font formatting
                    string sFonttype = "MS Sans Serif"; //default sans-serif font
                    byte bFontCharSet = 0;
                    // Sizes are in RTF half-points, as in \fs20; MeasureNote halves them, so this
                    // default measures as 10 point.
                    float fFontSize = 20;
                    FontStyle fStyle = FontStyle.Regular;
                    Color clrLocal = Color.Black;
                    HorizontalAlignment lastalign = HorizontalAlignment.Left;
                    int iFontSupAndSub = 0;

                    // Joining "\par" with its following CRLF keeps the paragraph mark and its line
                    // break as one token before the text is split.
                    string sLine = sRtf.Substring(sRtf.IndexOf(@"\viewkind4") + 10).Replace("\\par\r\n", "\\par"); //a chunk of in bracket pieces of rtf
                    // The first \pard is skipped by the +5 and the rest are split on; if there is
                    // no \pard, IndexOf gives -1 and the first four characters are dropped
                    // instead.
                    string[] colSections = sLine.Substring(sLine.IndexOf(@"\pard") + 5).Split(new string[] { @"\pard" }, StringSplitOptions.None);
                    // Removes a section's trailing \par so the split below does not yield a
                    // trailing empty line.
                    for(int i = 0; i < colSections.Length; i++)
                        if (colSections[i].EndsWith(@"\par"))
                            colSections[i] = colSections[i].Substring(0, colSections[i].Length - 4);
                        
                    List<String> colLines = new List<string>();
                    foreach (String s in colSections)// splits by \par
                    {
                        String[] pars = s.Split(new string[] { @"\par" }, StringSplitOptions.None);
                        // The first line of each section is given back its \pard so that parsing
                        // it resets font, style, colour and alignment to the defaults.
                        colLines.Add(@"\pard" + pars[0]);
                        int iIterateLength = pars.Length;
                        if (pars[iIterateLength - 1] == @"\par")
                            iIterateLength--;
                        for (int i = 1; i < iIterateLength;i++ )
                        {
                            // Only the lines after the first in a section have CR and LF stripped
                            // here; the first line's tokens are stripped one by one below.
                            String sA =( pars[i].Replace("\r", "")).Replace("\n", "");
                            colLines.Add(sA);
                        }
                            

                    }

                    // Stops at Count - 1, so the final entry of colLines is not turned into an
                    // RTFLine.
                    for (int i = 0; i < colLines.Count - 1; i++)
                    {
                        // Reset per line; once a Right-aligned macro is seen, that part and every
                        // later part of the same line go to the right column.
                        bool bLeft = true;
                        RTFLine rtfline = new RTFLine();
                        // Alignment carries over from the previous line until a \qc, \qr or \pard
                        // changes it.
                        rtfline.align = lastalign;
                        string[] toks = colLines[i].Split('\\');

                        // A line starting with a backslash splits into an empty first token, which
                        // is skipped by starting at 1.
                        for (int j = string.IsNullOrEmpty(colLines[i]) || colLines[i][0] != '\\' ? 0 : 1; j < toks.Length; j++)
                        {
                            string part = toks[j];

                            string sDupTok = "";
                            string tok = part.Replace("\r", "").Replace("\n", "");
                            // A control word ends at the first space and the rest is literal text.
                            // Example: "b Hello" gives tok "b" and text "Hello", so the bold flag
                            // is set before the part for "Hello" is built.
                            if (tok.Contains(" ")) //if we have a space in this token, split off the text after it
                            {
                                sDupTok = tok.Substring(tok.IndexOf(' ') + 1);
                                tok = tok.Substring(0, tok.IndexOf(' '));
                            }
                            // Fonts are tested before colours, so a token that is both a font key
                            // and a colour key is taken as a font.
                            if (mapRtfFonts.ContainsKey(tok))
                            {
                                sFonttype = mapRtfFonts[tok].Key;
                                bFontCharSet = mapRtfFonts[tok].Value;
                            }
                            else if (mapRtfColors.ContainsKey(tok))
                                clrLocal = mapRtfColors[tok];
                            else if (tok.StartsWith("fs"))
                            {
                                int iSize = (int)0;
                                if (int.TryParse(tok.Substring(2), out iSize))
                                    fFontSize = (float)iSize;
                            }
                            else switch (tok)
                                {
                                    // Paragraph marks only end the token; any text after their
                                    // space is still kept in sDupTok.
                                    case @"par":
                                    case @"par}":
                                        break;
                                    case @"qc":
                                        lastalign = rtfline.align = HorizontalAlignment.Center;
                                        break;
                                    case @"qr":
                                        lastalign = rtfline.align = HorizontalAlignment.Right;
                                        break;
                                    case @"b":
                                        fStyle |= FontStyle.Bold;
                                        break;
                                    case @"b0":
                                        fStyle &= ~FontStyle.Bold;
                                        break;
                                    case @"i":
                                        fStyle |= FontStyle.Italic;
                                        break;
                                    case @"i0":
                                        fStyle &= ~FontStyle.Italic;
                                        break;
                                    case @"strike":
                                        fStyle |= FontStyle.Strikeout;
                                        break;
                                    case @"strike0":
                                        fStyle &= ~FontStyle.Strikeout;
                                        break;
                                    case @"ul":
                                        fStyle |= FontStyle.Underline;
                                        break;
                                    case @"ulnone":
                                        fStyle &= ~FontStyle.Underline;
                                        break;
                                    case @"sub":
                                        iFontSupAndSub = 1;
                                        break;
                                    case @"super":
                                        iFontSupAndSub = 2;
                                        break;
                                    case @"nosupersub":
                                        iFontSupAndSub = 0;
                                        break; 
                                    // Restores the same defaults set before the loop, including
                                    // left alignment for this line and the lines after it.
                                    case @"pard":
                                        sFonttype = "MS Sans Serif";
                                        bFontCharSet = 0;
                                        fFontSize = 20;
                                        fStyle = FontStyle.Regular;
                                        iFontSupAndSub = 0;
                                        clrLocal = Color.Black;
                                        lastalign = rtfline.align = HorizontalAlignment.Left;
                                        break;
                                    default:
                                        // Unknown tokens are treated as text. If the raw part had
                                        // a space, the token and the text after it are joined back
                                        // together; otherwise the token alone is used.
                                        sDupTok = part.Contains(" ") ? (tok + ' ' + sDupTok) : tok;
                                        break;
                                }

                            // An empty text or a lone "}" closing a group adds no part.
                            if (!string.IsNullOrEmpty(sDupTok) && sDupTok != @"}")   //parse the next element if we know the token
                            {
                                RTFPart rtfpart = new RTFPart();
                                rtfpart.fontname = sFonttype;
                                rtfpart.fontsize = fFontSize;
                                rtfpart.fontstyle = fStyle;
                                rtfpart.fontcharset = bFontCharSet;
                                rtfpart.fontsupersub = iFontSupAndSub;
                                rtfpart.clr = clrLocal;
                                rtfpart.bMacro = false;
                                rtfpart.template = sDupTok;
                                // A macro must appear as escaped braces, \{...\}, so the text
                                // begins with '{' and the next backslash token begins with '}'.
                                if (sDupTok[0] == '{' && j < toks.Length - 1 && toks[j + 1][0] == '}')         //check if this process is a macro.
                                {
                                    //will contain {Macroname:MacroFormat:DataFormat:Alignment}
                                    string[] Macrotoks = toks[j].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                    //if all 4 elements are there...
                                    if (Macrotoks.Length == 4 && lstMixedData.Contains(Macrotoks[0].Substring(1)) && lstMixedFormat.Contains(Macrotoks[1]))
                                    {
                                        // Only Left or Right alignment makes the part a macro; any
                                        // other value leaves the whole text as a literal part.
                                        if (Macrotoks[3] == "Left" || Macrotoks[3] == "Right")   //this is valid
                                        {
                                            // Drops the leading '}' from the next token so its
                                            // remainder is parsed as an ordinary control word or
                                            // text; a bare "}" is left in place and then skipped
                                            // by the empty-text test.
                                            if (toks[j + 1].Length > 1)
                                                toks[j + 1] = toks[j + 1].Substring(1); //this is a } and some rtf. just chuck the } atm...

                                            if (Macrotoks[3] == "Right")
                                                bLeft = false;
                                            // The third field is a .NET numeric format string;
                                            // MeasureNote places it inside "{0:...}".
                                            rtfpart.format = Macrotoks[2];
                                            if (Macrotoks[1] == "Relative")
                                                rtfpart.dataFormat = AnnotationDataFormat.BasePeakRelative;
                                            else if (Macrotoks[1] == "Percentage")
                                                rtfpart.dataFormat = AnnotationDataFormat.TotalPC;
                                            else // default - absolute
                                                rtfpart.dataFormat = AnnotationDataFormat.Absolute;
                                            // The macro name becomes the key used to look up the
                                            // value in the note's mapNote.
                                            rtfpart.template = Macrotoks[0].Substring(1);
                                            rtfpart.bMacro = true;
                                        }
                                    }
                                }
                                // add to the line
                                if (bLeft)
                                    rtfline.leftcolparts.Add(rtfpart);
                                else
                                    rtfline.rightcolparts.Add(rtfpart);
                            }
                        }
                        // Every line returned carries the same bVertical value; MeasureNote reads
                        // it to swap width and height.
                        rtfline.vertical = bVertical;
                        colLine.Add(rtfline);
                    }
                }
            }
            return colLine;

        }

        /// <summary>
        /// Uses no index and matches stored notes on both X and Y.
        /// </summary>
        private AnnotationData CreateNote(ChartData chartData, int iNoteInd)
        {
           return CreateNote(chartData, iNoteInd, null, false);
        }

        private AnnotationData CreateNote(ChartData chartData, int iNoteInd, NoteIndex _index)
        {
            return CreateNote(chartData, iNoteInd, _index, false);
        }
        
        /// <summary>
        /// Returns null when no stored note matches and no default note applies. A stored note
        /// matched by X, or by X and Y, is marked as priority. Missing value keys are then filled
        /// from the point at iNoteInd.
        /// </summary>
        private AnnotationData CreateNote(ChartData chartData, int iNoteInd, NoteIndex _index, bool ignoreY)
        {
            AnnotationData ad = null;
            double dblX = chartData.XData(iNoteInd);
            double dblY = chartData.YData(iNoteInd);
            // Stored notes are looked at only when the priority or the default option is set in
            // AnnotationStyle.
            if ((chartData.AnnotationStyle & Annotation.noteConfigPriorityChecked) != 0 || (chartData.AnnotationStyle & Annotation.noteConfigDefaultChecked) != 0) // if we have a default note fill it out
            {
                if (chartData.arrNotes != null)//check the note set for matches
                {
                    if (_index != null)
                    {
                        // With ignoreY set, the index lookup and the linear scan below match on X
                        // alone.
                        if (ignoreY)
                            ad = _index.Find(dblX);
                        else
                            ad = _index.Find(dblX, dblY);

                        if (ad != null)
                        {
                            // The returned note is built from the match through the AnnotationData
                            // constructor and flagged as priority.
                            ad = new AnnotationData(ad);
                            ad.bPriority = true;
                        }
                    }
                    else
                    {
                        // A linear scan that stops at the first note whose anchor equals the point
                        // exactly; the comparison is exact double equality.
                        for (int j = 0; j < chartData.arrNotes.Length; j++)
                        {
                            bool noteFound = false;
                            if (ignoreY)
                                noteFound = chartData.arrNotes[j].ptAnchor.X == dblX;
                            else
                                noteFound = chartData.arrNotes[j].ptAnchor.X == dblX && chartData.arrNotes[j].ptAnchor.Y == dblY;

                            if (noteFound)
                            {
                                ad = new AnnotationData(chartData.arrNotes[j]);
                                ad.bPriority = true;
                                break;
                            }
                        }
                    }
                }
            }

            // The default note is used only when nothing matched and the default option is set;
            // its anchor is then moved to this point.
            if (ad == null &&  (chartData.DefaultAnnotation as AnnotationData) != null && (chartData.AnnotationStyle & Annotation.noteConfigDefaultChecked) != 0)
            {
                ad = new AnnotationData(chartData.DefaultAnnotation as AnnotationData);
                ad.ptAnchor = new PointD(dblX, dblY);
            }

            if (ad != null)
            {
                if (ad.mapNote.ContainsKey("Note"))
                    ad.mapNote["Note"] = string.Format(ad.mapNote["Note"], dblX, dblY);
                if (!ad.mapNote.ContainsKey("Mass"))
                    ad.mapNote.Add("Mass", dblX.ToString());
                if (!ad.mapNote.ContainsKey("Intensity"))
                    ad.mapNote.Add("Intensity", dblY.ToString());
                if (!ad.mapNote.ContainsKey("RT"))
                    ad.mapNote.Add("RT", dblX.ToString());

                // Area, Height, Width and Group are added only when the chart data reports peak
                // data.
                if (chartData.HasPeakData)
                {
                    if (!ad.mapNote.ContainsKey("Area"))
                        ad.mapNote.Add("Area", chartData.PeakArea(iNoteInd).ToString());
                    if (!ad.mapNote.ContainsKey("Height"))
                        ad.mapNote.Add("Height", chartData.PeakHeight(iNoteInd).ToString());
                    if (!ad.mapNote.ContainsKey("Width"))
                        ad.mapNote.Add("Width", chartData.PeakWidth(iNoteInd).ToString());
                    if (!ad.mapNote.ContainsKey("Group"))
                        ad.mapNote.Add("Group", chartData.PeakGroup(iNoteInd).ToString());
                }
            }
            return ad;
        }


        /// <summary>
        /// Writes each part's resolved text and size, and each line's left and right sizes, into
        /// the RTFLine objects passed in. The note's height is the sum of each line's taller
        /// column, and its width is the widest left plus right total.
        /// </summary>
        internal static SizeF MeasureNote(Graphics _g, List<RTFLine> lstNoteFormat, AnnotationData ad, Dictionary<string,string> mapNoteTotals, DisplayOptions _displayOptions)
        {
            SizeF szNoteSize = new SizeF(0, 0);

            // Only the first part measured in the whole note can receive the Note text.
            bool bFirstIndex = true; //flip top element of notes to be "[arrNotes[j].displayString] ([ad.displaystring])"
            bool bVertical = false;
            foreach (RTFLine rtfline in lstNoteFormat)
            {
                // Overwritten on each line, so the last line's flag decides whether the result is
                // swapped.
                bVertical = rtfline.vertical;
                // Both sizes are reset because they are built up with += below.
                rtfline.sizeleft = new SizeF(0, 0); //initialise sizes to 0 and read from thesegiven we may be deferring to measurenote in the chart class
                rtfline.sizeright = new SizeF(0, 0);
                // Pass 0 measures the left column and pass 1 the right column.
                for (int k = 0; k < 2; k++)
                {
                    List<RTFPart> lstRParts = k == 0 ? rtfline.leftcolparts : rtfline.rightcolparts;
                    foreach (RTFPart rtfpart in lstRParts)
                    {
                        if (rtfpart.bMacro)
                        {
                            // A macro whose key is missing from mapNote measures as empty text.
                            if (ad.mapNote.ContainsKey(rtfpart.template))
                            {
                                double dblData;
                                // Non-numeric values are shown as stored; only numeric ones are
                                // scaled and formatted.
                                if (double.TryParse(ad.mapNote[rtfpart.template], out dblData))
                                {
                                    double dblBase;

                                    // A base value from mapNoteTotals is preferred over one stored
                                    // in the note itself. BasePeak scales to 999 and Total to a
                                    // percentage. Example: 500 against a base of 1000 gives 499.5
                                    // relative, or 50 as a percentage. A base of zero gives 0.
                                    if (rtfpart.dataFormat == AnnotationDataFormat.BasePeakRelative && mapNoteTotals.ContainsKey(rtfpart.template + "[BasePeak]") && double.TryParse(mapNoteTotals[rtfpart.template + "[BasePeak]"], out dblBase))
                                        dblData = dblBase == 0 ? 0 : 999 * (dblData / dblBase);
                                    else if (rtfpart.dataFormat == AnnotationDataFormat.BasePeakRelative && ad.mapNote.ContainsKey(rtfpart.template + "[BasePeak]") && double.TryParse(ad.mapNote[rtfpart.template + "[BasePeak]"], out dblBase))
                                        dblData = dblBase == 0 ? 0 : 999 * (dblData / dblBase);
                                    else if (rtfpart.dataFormat == AnnotationDataFormat.TotalPC && mapNoteTotals.ContainsKey(rtfpart.template + "[Total]") && double.TryParse(mapNoteTotals[rtfpart.template + "[Total]"], out dblBase))
                                        dblData = dblBase == 0 ? 0 : 100 * (dblData / dblBase);
                                    else if (rtfpart.dataFormat == AnnotationDataFormat.TotalPC && ad.mapNote.ContainsKey(rtfpart.template + "[Total]") && double.TryParse(ad.mapNote[rtfpart.template + "[Total]"], out dblBase))
                                        dblData = dblBase == 0 ? 0 : 100 * (dblData / dblBase);

                                    // RT values are multiplied by 60 when the retention-time axis
                                    // option is Minutes.
                                    if (rtfpart.template == "RT" && _displayOptions.RetentionTime1trAxis == RetentionTimeUnits.Minutes)
                                        dblData *= 60;

                                    // Example: format "0.00" builds "{0:0.00}", so 499.5 becomes
                                    // "499.50".
                                    rtfpart.data = string.Format("{0:" + rtfpart.format + "}", dblData);
                                }
                                else
                                    rtfpart.data = ad.mapNote[rtfpart.template];
                            }
                            else
                                rtfpart.data = "";
                        }
                        else
                            rtfpart.data = rtfpart.template;

                        if (bFirstIndex && ad.mapNote.ContainsKey("Note"))
                        {
                            // Example: Note "Peak A" with data "123.40" gives "Peak A (123.40)";
                            // with empty data the Note text alone is used.
                            rtfpart.data = ad.mapNote["Note"] + (!string.IsNullOrEmpty(rtfpart.data) ? " (" + rtfpart.data + ")" : "");
                            bFirstIndex = false;
                        }

                        // Half-points are turned into points, so a size of 20 is measured as a 10
                        // point font.
                        Font _f = new Font(rtfpart.fontname, rtfpart.fontsize / 2, rtfpart.fontstyle, GraphicsUnit.Point, rtfpart.fontcharset);
                        rtfpart.size = _g.MeasureString(rtfpart.data, _f);
                        _f.Dispose();

                        // Superscript and subscript text is measured again at half the point size;
                        // only the width is replaced, so the height stays at full size.
                        if (rtfpart.fontsupersub != 0)
                        {
                            _f = new Font(rtfpart.fontname, rtfpart.fontsize / 4, rtfpart.fontstyle, GraphicsUnit.Point, rtfpart.fontcharset);
                            SizeF fSizeN = _g.MeasureString(rtfpart.data, _f);
                            rtfpart.size.Width = fSizeN.Width; //while the width will stay consistant, the height will change -> stuff
                            _f.Dispose();
                        }

                        if (k==0)
                        {
                            rtfline.sizeleft.Width += rtfpart.size.Width;
                            if (rtfline.sizeleft.Height < rtfpart.size.Height)
                                rtfline.sizeleft.Height = rtfpart.size.Height;
                        }
                        else
                        {
                            rtfline.sizeright.Width += rtfpart.size.Width;
                            if (rtfline.sizeright.Height < rtfpart.size.Height)
                                rtfline.sizeright.Height = rtfpart.size.Height;
                        }
                    }
                }
                // Each line adds the height of its taller column; left and right columns sit side
                // by side.
                szNoteSize.Height += Math.Max(rtfline.sizeleft.Height, rtfline.sizeright.Height);

                if (szNoteSize.Width < rtfline.sizeleft.Width + rtfline.sizeright.Width)
                    szNoteSize.Width = rtfline.sizeleft.Width + rtfline.sizeright.Width;
            }

            // If we've got no data for the note, but presence is a priority, draw the priority flag
            if (szNoteSize.Width == 0 && szNoteSize.Height == 0 && ( ad.mapNote.ContainsKey("WarningFlag") ||  ad.mapNote.ContainsKey("QueryFlag") ||  ad.mapNote.ContainsKey("InfoFlag")))
                szNoteSize.Width = szNoteSize.Height = 16;

            if (bVertical)
                szNoteSize = new SizeF(szNoteSize.Height, szNoteSize.Width);
            return szNoteSize;
        }

        /// <summary>
        /// Returns the number of points between the first and last view indices as found before
        /// drawing, or 0 when the data is null, empty, or an exception is thrown early. The whole
        /// draw runs under ps.cdLock, so the chart data cannot change through that lock while it is
        /// read.
        /// </summary>
        private int DrawBarOneChart(PointSet ps, RectangleF rfZoomIn, Rectangle rCanvasIn, bool bAnnotate, double dblNormalizeMax, Graphics g, AnnotationPresenter _annotationPresenter)
        {
            int iRetVal = 0;
            try
            {
                lock (ps.cdLock)
                {
                    ChartData chartData = ps.chartData;

                    if (chartData == null)
                        return iRetVal;
                    
                    // GetNoteFormat takes bAnnotate by reference and may change it before the
                    // presenter is set up.
                    List<RTFLine> lstNoteFormat = GetNoteFormat(chartData.AnnotationStyle, ref bAnnotate);
                    _annotationPresenter.SetUpChartAnnotationStyle(lstNoteFormat, chartData, bAnnotate); 


                    RectangleF rfExtent = chartData.Extent; //get data min/max before converting to data points.
                    int iCount = chartData.Count;
                    if (iCount > 0) //safety incase we're drawing a blank chart
                    {
                        RectangleF rfZoomWindow = new RectangleF(rfZoomIn.Location, rfZoomIn.Size);// for safety ensure we are not changing values in the original rectangle; leave them be. 
                        Rectangle rCanvas = new Rectangle(rCanvasIn.Location, rCanvasIn.Size);// same here

                        // FindNearest works on flavour-adjusted X values; stepping back one index
                        // lets a point just left of the window be included.
                        int indMinView = chartData.FindNearest(ps.chartFlavour.AdjustX((double)rfZoomWindow.Left));//search through our peak set to find the first point past our zoom window, centre matching either way
                        if (indMinView > 0)
                            indMinView--;

                        int indMaxView = chartData.FindNearest(ps.chartFlavour.AdjustX((double)rfZoomWindow.Right));//same deal here
                        // Steps one further right when the nearest point is still inside the
                        // window's right edge.
                        if (indMaxView < iCount-1 && chartData.XData(indMaxView) <= ps.chartFlavour.AdjustX((double)rfZoomWindow.Right))
                            indMaxView++;

                        // Data units per pixel. Example: a zoom width of 100 on a 500 pixel canvas
                        // gives 0.2 units per pixel.
                        float rXScale = rfZoomWindow.Width / rCanvas.Width;

                        //calculate scaling -   rewritten here to minimise calls to Max()
                        float dblMin = rfZoomWindow.Y;
                        double dblPeak = rfExtent.Height;
                        float dblMax = rfZoomWindow.Bottom;

                        if (m_scaleType == ScaleType.Log) // adjust zoom out to window values
                        {
                            // Under a log scale the window bounds become base-10 logs, and bounds
                            // below 1 map to 0.
                            dblMax = (dblMax >= 1 ? (float)Math.Log(dblMax, 10) : 0);
                            dblMin = (dblMin >= 1 ? (float)Math.Log(dblMin, 10) : 0);
                        }
                        else if (m_scaleType == ScaleType.Relative)
                        {
                            // Under a relative scale the bounds become percentages of
                            // dblNormalizeMax. Example: a bound of 5000 with a maximum of 10000
                            // gives 50. A maximum that is not positive gives 0.
                            dblMax = (float)(dblNormalizeMax > 0 ? dblMax * 100 / dblNormalizeMax : 0);
                            dblMin = (float)(dblNormalizeMax > 0 ? dblMin * 100 / dblNormalizeMax : 0);

                            if (m_DisplayOptions.RestrictRelativeScale)//have to reset this every time if we're restricting our largest chart to viewport
                            {
                                // With RestrictRelativeScale the peak used by AdjustY becomes the
                                // largest Y in view, starting from 1, so it must be found again on
                                // every draw.
                                dblPeak = 1;
                                for (int indPeak = indMinView; indPeak <= indMaxView; indPeak++)
                                    if (chartData.YData(indPeak) > dblPeak)
                                        dblPeak = chartData.YData(indPeak);
                            }
                        }
                        double dblScaledRange = dblMax - dblMin;

                        // Data units per pixel vertically. It is negated unless this flavour is
                        // inverted in inverted mode, so larger values go up from the baseline
                        // rCanvas.Y. Example: a range of 100 over 200 pixels gives -0.5, so a
                        // value 50 above dblMin draws 100 pixels above the baseline.
                        float rScale = (float)(dblScaledRange / rCanvas.Height);
                        if (!ps.chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Inverted)
                            rScale *= -1;

                        int iXClamp = rCanvas.Left;

                        // Recorded before indMaxView is widened below, so the extra index is not
                        // counted.
                        iRetVal = indMaxView - indMinView;

                        int iMin = indMinView;

                        // Skips the first index when its point lies left of the window.
                        if (iMin < iCount - 1 && chartData.XData(iMin) < ps.chartFlavour.AdjustX((double)rfZoomWindow.Left))
                            iMin++;

                        // This equals iMin <= indMaxView; nothing is drawn when no point lies in
                        // view.
                        if (iMin < indMaxView - indMinView + 1 + indMinView)
                        {
                            //adding line gonna try and draw a pillar for each pair of iMin, iMax;
                            List<KeyValuePair<double, int>> markInd = new List<KeyValuePair<double, int>>();

                            Pen _penB = new Pen(ps.chartFlavour.clrChart);
                            // On a black background each RGB channel is inverted while alpha is
                            // kept.
                            if (UseBlackBackground())//invert our data to colours that will pop on a black background
                            {
                                _penB.Dispose();
                                _penB = new Pen(Color.FromArgb(ps.chartFlavour.clrChart.A, 255 - ps.chartFlavour.clrChart.R, 255 - ps.chartFlavour.clrChart.G, 255 - ps.chartFlavour.clrChart.B));
                            }

                            #region clip period

                            //clip away any data drawn outside the canvas
                            Region _r = new Region(rCanvas);
                            // In normal mode bars rise above rCanvas.Y, so the clip region covers
                            // the band one canvas height above it.
                            if (!ps.chartFlavour.bInvert || m_displayMode != ChartDisplayModes.Inverted)
                                _r = new Region(new Rectangle(rCanvas.X, rCanvas.Y - rCanvas.Height, rCanvas.Width, rCanvas.Height));
                            // The previous clip is saved here and put back after the flags are
                            // drawn.
                            Region _rOld = g.Clip;
                            g.Clip = _r;

                            #endregion


                            double dblY = 0;
                            // Without this extra index the last pixel column in view is not drawn
                            // unless it reaches the end of the data, because of the test after the
                            // inner loop.
                            if (indMaxView < chartData.Count - 1)//include 1 index more that the total number we're viewing to stop jitter
                                indMaxView++;

                            dblY = ps.chartFlavour.AdjustY(chartData.YData(indMinView), dblNormalizeMax, dblPeak, m_scaleType);//initialise Y to be the Y of the first displayed value

                            // The checks run in order, so the identification threshold overrides
                            // the peak or TIC one, which overrides the mass one.
                            double dblPeakDetect = 0;  //find first element above our peak threshold to label as peak
                            if ((chartData.AnnotationStyle & Annotation.noteConfigMassChecked) != 0)
                            {
                                dblPeakDetect = m_DisplayOptions.MassAnnotationThreshold;
                            }
                            if ((chartData.AnnotationStyle & Annotation.noteConfigPeakChecked) != 0 || (chartData.AnnotationStyle & Annotation.noteConfigTICChecked) != 0)
                            {
                                dblPeakDetect = m_DisplayOptions.UnknownPeakAnnotationThreshold;
                            }
                            if ((chartData.AnnotationStyle & Annotation.noteConfigIdentificationChecked) != 0)
                            {
                                dblPeakDetect = m_DisplayOptions.KnownPeakAnnotationThreshold;
                            }

                            // The loop index is advanced only inside the inner loop.
                            for (int i = iMin; i <= indMaxView; )
                            {

                                int iTo = -1;

                                // An infinite Y is drawn at the bottom of the control's stored
                                // zoom window, m_rfZoomWindow, not the local copy.
                                if (double.IsInfinity(chartData.YData(i))) //needed for rare plot data points
                                    dblY = m_rfZoomWindow.Bottom;
                                else
                                    dblY = ps.chartFlavour.AdjustY(chartData.YData(i), dblNormalizeMax, dblPeak, m_scaleType);

                                // The pixel column of the first point in this group; the inner
                                // loop gathers every following point that rounds to this column or
                                // one before it.
                                iXClamp = rCanvas.Left + (int)Math.Round(((ps.chartFlavour.AdjustX(chartData.XData(i)) - rfZoomWindow.X) / rXScale), 0);
                                int xPix;
                                // The first pass computes the same column as iXClamp, so i always
                                // advances at least once. The tallest adjusted Y in the group and
                                // its index end up in dblY and iTo.
                                do //this will iterate over the points in tha range of 1 pixel of real estste. individual chart points do not occupy an equal number of coordinate units, some pixels may have no data.
                                {
                                    xPix = rCanvas.Left + (int)Math.Round(((ps.chartFlavour.AdjustX(chartData.XData(i)) - rfZoomWindow.X) / rXScale), 0);
                                    if (xPix <= iXClamp)
                                    {

                                        double dblYDat;
                                        if (double.IsInfinity(chartData.YData(i))) //needed for rare plot data points
                                            dblYDat = m_rfZoomWindow.Bottom;
                                        else
                                            dblYDat = ps.chartFlavour.AdjustY(chartData.YData(i), dblNormalizeMax, dblPeak, m_scaleType);

                                        // iTo == -1 makes the first point in the group the
                                        // starting candidate whatever its height.
                                        if ((dblYDat > dblY) || iTo == -1)
                                        {
                                            dblY = dblYDat;
                                            iTo = i;
                                        }
                                        i++;
                                    }
                                }
                                while (xPix <= iXClamp && i <= indMaxView);

                                // After the inner loop, i <= indMaxView means a later column still
                                // exists, and i == iCount means the data's end was reached;
                                // otherwise the column is left undrawn.
                                if (i <= indMaxView || i == iCount)
                                {
                                    // Each drawn column's tallest point is kept for the flag pass
                                    // below.
                                    markInd.Add(new KeyValuePair<double, int>(dblY, iTo));

                                    //add line to top of this outer loop
                                    DrawLine(g, _penB, new PointF(iXClamp, rCanvas.Y), new PointF(iXClamp, rCanvas.Y + (int)Math.Round((dblY - dblMin) / rScale))); // attempt at orientating inverted graph;

                                    //draw peak under our (to) comparison point, above our level where definition can occur
                                    if (bAnnotate && chartData.AnnotationStyle != 0)
                                    {
                                        // The point is annotated when its height above dblMin, as
                                        // a percentage of the visible range, exceeds the
                                        // threshold. Example: a range of 1000 and an adjusted
                                        // value of 150 give 15, which passes a threshold of 10.
                                        if (iTo >= 0 && iTo < chartData.Count && chartData.YData(iTo) > 0 && (ps.chartFlavour.AdjustY(chartData.YData(iTo), dblNormalizeMax, dblPeak, m_scaleType) - dblMin) * 100 / dblScaledRange > dblPeakDetect)
                                        {
                                            // CreateNote may return null when neither a stored nor
                                            // a default note applies.
                                            AnnotationData ad = CreateNote(chartData, iTo); //finds prefab note.
                                            // The extent height taken before drawing is passed
                                            // here, not the dblPeak used for scaling.
                                            _annotationPresenter.CalculatePositionAndAddChartNote(g, ps.chartFlavour, ad, rCanvas, iXClamp, dblNormalizeMax, rfExtent.Height, dblMin, rScale);
                                        }
                                    }
                                }

                            } //end peak detector for loop

                            


                            //old flags:
                            if (bAnnotate && chartData.mapFlags != null && chartData.mapFlags.Count > 0)
                            {
                                // first create an array to check if we need a specific icon
                                bool[] bIconsToDraw = new bool[] { m_DisplayOptions.DisplayWarningFlags, m_DisplayOptions.DisplayQueryFlags, m_DisplayOptions.DisplayInfoFlags };

                                // we also need a list of any currently drawn flags, so we don't 
                                // draw over a flag of higher priority if it's position is the same.
                                List<System.Drawing.Rectangle> lstDrawnIcons = new List<Rectangle>();

                                // sort our markers to desc order by position
                                markInd.Sort(CompareIconPosDescending);

                                // Only columns whose flag key is found in mapFlags, and whose flag
                                // type is enabled in the display options, get an icon.
                                for (int i = 0; i < markInd.Count; i++)
                                {
                                    int iTo = markInd[i].Value;
                                    if (chartData.mapFlags.ContainsKey(chartData.Flags(iTo)))
                                    {
                                        FlagTypes _flagType = chartData.mapFlags[chartData.Flags(iTo)].Key;
                                        if ((_flagType == FlagTypes.Warning && bIconsToDraw[0]) || (_flagType == FlagTypes.Query && bIconsToDraw[1]) || (_flagType == FlagTypes.Info && bIconsToDraw[2]))
                                        {
                                            PointF ptUpperLeft = new PointF();
                                            // The 8 pixel offsets centre the 16 by 16 icon on the
                                            // top of the bar and on its column.
                                            ptUpperLeft.Y = (float)(rCanvas.Y - 8 + (int)Math.Round((ps.chartFlavour.AdjustY(chartData.YData(iTo), dblNormalizeMax, dblPeak, m_scaleType) - dblMin) / rScale));
                                            ptUpperLeft.X = (float)(rCanvas.Left - 8 + (int)Math.Round(((ps.chartFlavour.AdjustX(chartData.XData(iTo)) - rfZoomWindow.X) / rXScale), 0));

                                            //Check that we're at the right X coordinate and are within the chart's y bounds
                                            if (ptUpperLeft.X > rCanvas.Left - 8 && ptUpperLeft.X < rCanvas.Right + 8 && ptUpperLeft.Y < rCanvas.Top + 8 && ptUpperLeft.Y > (rCanvas.Top - (rCanvas.Height + 8)))
                                            {
                                                //check if we intersect a rect that's in the list already. If not, add the icon
                                                bool bIntersectsRect = false;
                                                // Drawn icons whose bottom lies above the new icon's
                                                // top are dropped from the list, with j-- making up
                                                // for the removal. An overlap with any kept icon
                                                // means this icon is skipped, so an icon drawn
                                                // earlier in the sorted order wins.
                                                for (int j = 0; j < lstDrawnIcons.Count; j++)
                                                {
                                                    if (lstDrawnIcons[j].Bottom < ptUpperLeft.Y)//clean list of rect while we're at it.
                                                    {
                                                        lstDrawnIcons.RemoveAt(j--);
                                                    }                                                        
                                                    else if (lstDrawnIcons[j].IntersectsWith(new Rectangle((int)ptUpperLeft.X, (int)ptUpperLeft.Y, 16, 16)))
                                                        bIntersectsRect = true;
                                                }
                                                if (!bIntersectsRect)
                                                {
                                                    // The hot spot is recorded with the icon's screen
                                                    // rectangle and the point's raw data coordinates.
                                                    m_hotSpotManager.AddFlagHotSpot(chartData.mapFlags[chartData.Flags(iTo)].Value, new RectangleF(ptUpperLeft, new SizeF(16, 16)), new PointD(chartData.XData(iTo), chartData.YData(iTo)));

                                                    // Only Warning, Query and Info pass the type test
                                                    // above, so the last branch of this choice is the
                                                    // info icon.
                                                    System.Drawing.Icon _iFlag = _flagType == FlagTypes.Warning ? Resources.WarningFlag : _flagType == FlagTypes.Query ? Resources.QueryFlag : Resources.InfoFlag;
                                                    g.DrawIcon(_iFlag, (int)ptUpperLeft.X, (int)ptUpperLeft.Y);
                                                    _iFlag.Dispose();

                                                    lstDrawnIcons.Add(new Rectangle((int)ptUpperLeft.X, (int)ptUpperLeft.Y, 16, 16));
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //restore our clipping
                            g.Clip = _rOld;

                            //deallocate pen to prevent resource leak
                            _penB.Dispose();

                        } //end position test for draw loop
                    }

                    // Runs for empty charts too, while the lock is still held and after the bars
                    // and flags are drawn.
                    _annotationPresenter.AnnotateChart(g, ps.dataSource, ps.chartFlavour, 0);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; the returned count is whatever was set
                // before the failure.
                Tracer.Exception(ex);
            }

            return iRetVal;
        }

        /// <summary>
        /// Trims the rectangle to the current clip bounds before filling it; the (int) casts
        /// truncate fractional clip edges.
        /// </summary>
        private void FillRectangle(Graphics g, Brush br, Rectangle rect)
        {
            RectangleF rfClip = g.ClipBounds;

            if (rect.Left < rfClip.Left)
            {
                // Example: a rectangle at X = -10 with width 100 and a clip left of 0 becomes X =
                // 0 with width 90; X is not changed by the width change, so the same difference
                // applies to both.
                rect.Width -= (int)(rfClip.Left - rect.Left);
                rect.X += (int)(rfClip.Left - rect.Left); //no implicit casting on assignment operation
            }
            if (rect.Top < rfClip.Top)
            {
                rect.Height -= (int)(rfClip.Top - rect.Top); //no implicit casting on assignment operation
                rect.Y += (int)(rfClip.Top - rect.Top);
            }
            // Right and Bottom already include the left and top trims made above.
            if (rect.Right > rfClip.Right)
                rect.Width -= (int)(rect.Right - rfClip.Right);
            if (rect.Bottom > rfClip.Bottom)
                rect.Height -= (int)(rect.Bottom - rfClip.Bottom);
            g.FillRectangle(br, rect);
        }

        /// <summary>
        /// Moves both end points onto the clip rectangle and draws only when all four coordinates
        /// are finite numbers.
        /// </summary>
        private void DrawLine(Graphics g, Pen pen, PointF ptFrom, PointF ptTo)
        {
            PointF ptFromL;// adjusted
            PointF ptToL;
            RectangleF rfClip = g.ClipBounds;

            // vertical lines are special case as we re-write the old method to take out a redundant object creation
            if (ptFrom.X == ptTo.X)
            {
                ptFromL = ptFrom;
                ptToL = ptTo;
                if (ptFromL.Y < rfClip.Top)
                    ptFromL.Y = rfClip.Top;
                else if (ptFromL.Y > rfClip.Bottom)
                    ptFromL.Y = rfClip.Bottom;

                if (ptToL.Y < rfClip.Top)
                    ptToL.Y = rfClip.Top;
                else if (ptToL.Y > rfClip.Bottom)
                    ptToL.Y = rfClip.Bottom;

                if (ptFromL.X < rfClip.Left)
                    ptFromL.X = rfClip.Left;
                else if (ptFromL.X > rfClip.Right)
                    ptFromL.X = rfClip.Right;

                if (ptToL.X < rfClip.Left)
                    ptToL.X = rfClip.Left;
                else if (ptToL.X > rfClip.Right)
                    ptToL.X = rfClip.Right;
            }
            else
            {
                // Line y = dm * x + dc through both points. Example: (-10, 0) to (10, 20) gives dm
                // = 1 and dc = 10, so a clip left of 0 moves the start to (0, 10).
                float dm = (ptTo.Y - ptFrom.Y) / (ptTo.X - ptFrom.X);
                float dc = ptFrom.Y - ptFrom.X * dm;

                // Ends beyond the left or right edge are first moved to that edge along the line.
                if (ptFrom.X < rfClip.Left)
                    ptFromL = new PointF(rfClip.Left, dm * rfClip.Left + dc);
                else if (ptFrom.X > rfClip.Right)
                    ptFromL = new PointF(rfClip.Right, dm * rfClip.Right + dc);
                else
                    ptFromL = ptFrom;

                if (ptTo.X < rfClip.Left)
                    ptToL = new PointF(rfClip.Left, dm * rfClip.Left + dc);
                else if (ptTo.X > rfClip.Right)
                    ptToL = new PointF(rfClip.Right, dm * rfClip.Right + dc);
                else
                    ptToL = ptTo;

                // Ends still above or below the clip are then moved along the line to the top or
                // bottom edge. For a horizontal line dm is 0, so this gives an infinite or NaN X
                // and the line is not drawn.
                if (ptFromL.Y < rfClip.Top)
                    ptFromL = new PointF((rfClip.Top - dc) / dm, rfClip.Top);
                else if (ptFromL.Y > rfClip.Bottom)
                    ptFromL = new PointF((rfClip.Bottom - dc) / dm, rfClip.Bottom);

                if (ptToL.Y < rfClip.Top)
                    ptToL = new PointF((rfClip.Top - dc) / dm, rfClip.Top);
                else if (ptToL.Y > rfClip.Bottom)
                    ptToL = new PointF((rfClip.Bottom - dc) / dm, rfClip.Bottom);
            }

            // Skips the draw when clipping produced an infinite or NaN coordinate.
            if (!(float.IsInfinity(ptFromL.X) || float.IsInfinity(ptFromL.Y) || float.IsInfinity(ptToL.X) || float.IsInfinity(ptToL.Y) ||
                float.IsNaN(ptFromL.X) || float.IsNaN(ptFromL.Y) || float.IsNaN(ptToL.X) || float.IsNaN(ptToL.Y)))
                g.DrawLine(pen, ptFromL, ptToL);
        }
    }
}
