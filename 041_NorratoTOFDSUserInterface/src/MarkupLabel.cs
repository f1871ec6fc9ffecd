using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Norrato.TOFDS.TracerUtils;

namespace Norrato.TOFDS.UserInterface
{
  //******************************************************************************************************
  // MarkupLabel - Replace the standard .NET label to give a wider range of markup
  //******************************************************************************************************
  //
  //      <sup>	superscript
  //      <sub>   subscript
  //      <bold>  bold
  //
  // So "C<sub>20</sub>H<sub>40</sub>" would appear as C20H40
  // 
  //*********************************************************************************  

  public class MarkupLabel : System.Windows.Forms.UserControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }


    //******************************************************************************************************
    // Add TextAlign property
    //******************************************************************************************************
    private ContentAlignment m_textAlign = System.Drawing.ContentAlignment.TopLeft;
    public System.Drawing.ContentAlignment TextAlign
    {
      get { return m_textAlign; }
      set { 
        // Repainting only on a real change avoids redundant invalidations when the same alignment
        // is set again.
        if (m_textAlign != value)
        {
          m_textAlign = value; 
          this.Invalidate();
        }
      }
    }


    //******************************************************************************************************
    // Constructor
    //******************************************************************************************************
    public MarkupLabel()
    {
      this.SuspendLayout();

      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Name = "MarkupLabel";
      this.Size = new System.Drawing.Size(100, 23);
      this.Text = "label1";

      this.ResumeLayout( false );
    }


    //******************************************************************************************************
    //* Paint the label with markups
    //******************************************************************************************************
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      base.OnPaint(e);

        // Text is always drawn with a black brush, laid out over the whole client size.
        MarkupText.DrawMarkup(e.Graphics, this.Text, this.Font, 
          m_textAlign, Brushes.Black, new Rectangle(0, 0, this.Width, this.Height));
    }
  }



  //******************************************************************************************************
  // MarkupText - Extended functionality of the Graphics.MeasureString and .DrawString
  //******************************************************************************************************
  //
  //      <sup>	superscript
  //      <sub>   subscript
  //      <bold>  bold
  //
  // So "C<sub>20</sub>H<sub>40</sub>" would appear as C20H40
  // 
  //*********************************************************************************  
  public class MarkupText
  {
      //**************************************************************************************************
      // Internal storage type for each markup character sequence and its markup state
      //**************************************************************************************************
      private class MarkupItem
      {
        public MarkupType Markup;
        public string Data;

        public MarkupItem(string d, MarkupType m)
        {
          Markup = m;
          Data = d;
        }
      }

      [FlagsAttribute] 
      private enum MarkupType
      {
        Normal = 0,
        /// <summary>
        /// Subscript and Superscript are separate bits, so every test in this class masks them
        /// individually.
        /// </summary>
        Subscript = 1,
        Superscript = 2,
        Bold = 4
      }

      //*********************************************************************************
      // Parses a markup string and returns a list of markup items, each item is a 
      // block of text with the same normal/super/sub markup.
      //*********************************************************************************  
      static List<MarkupItem> ParseText(string text)
      {
        List<MarkupItem> regions = new List<MarkupItem>();

        try
        {
          int i = 0;

          int length;
          // normal,  subscript, superscript, or bold
          MarkupType markupNew, markup = MarkupType.Normal;

          // Keep looking for characters until none found
          while ( 0 <= (i = text.IndexOf('<', i)) )
          {
            // take all the text up to this point as a normal string
            string display = text.Substring(0, i);

            // Build up the new markup value on what is supplied
            markupNew = markup;
            length = 0;

            // we found a sequence with a markup indicator look to see what it is
            if (text.Substring(i).StartsWith("<sub>", StringComparison.InvariantCultureIgnoreCase))
            {
              // Add Subscript and Remove Superscript
              markupNew = (markupNew | MarkupType.Subscript) & ~MarkupType.Superscript;
              length = 5;
            }
            else if (text.Substring(i).StartsWith("<sup>", StringComparison.InvariantCultureIgnoreCase))
            {
              // Add Superscript and Remove Subscript
              markupNew = (markupNew | MarkupType.Superscript) & ~MarkupType.Subscript;
              length = 5;
            }
            else if (text.Substring(i).StartsWith("<bold>", StringComparison.InvariantCultureIgnoreCase))
            {
              // Add Bold
              markupNew |= MarkupType.Bold;
              length = 6;
            }
            else if (text.Substring(i).StartsWith("</sub>", StringComparison.InvariantCultureIgnoreCase))
            {
              // Remove Subscript
              markupNew &= ~MarkupType.Subscript;
              length = 6;
            }
            else if (text.Substring(i).StartsWith("</sup>", StringComparison.InvariantCultureIgnoreCase))
            {
              // Remove Superscript
              markupNew &= ~MarkupType.Superscript;
              length = 6;
            }
            else if (text.Substring(i).StartsWith("</bold>", StringComparison.InvariantCultureIgnoreCase))
            {
              // Remove Bold
              markupNew &= ~MarkupType.Bold;
              // A closing tag with no matching open tag is consumed and changes nothing. An
              // unknown tag such as "<i>" is not consumed and is drawn as text.
              length = 7;
            }

            // Did we see a valid markup indicator
            if ( length > 0 )
            {
              // if we have an equation, add it to the return list
              if ( !string.IsNullOrEmpty(display) )
                regions.Add(new MarkupItem(display, markup));

              // Dropping the consumed text and tag and restarting at 0 means display always holds
              // exactly the text since the last valid tag. Any lone '<' skipped earlier stays
              // inside it and is shown literally.
              text = text.Substring(i + length);
              i = 0;

              markup = markupNew;
            }
            else
            {
              // Must be just a '<'.  Skip it.
              i++;
            }
          }

          // Add remaining stuff we haven't processed yet
          if ( !string.IsNullOrEmpty(text) )
            regions.Add(new MarkupItem(text, markup));
        }
        catch (Exception e)
        {
          // A null text makes IndexOf throw. It is logged here and an empty list is returned, so
          // callers draw nothing and measure zero.
          Tracer.Exception(e);
        }

        return regions;
      }

    
      private static string BuildMarkup(List<MarkupItem> items)
      {
        string text = "";

        bool subIsOpen = false;
        bool supIsOpen = false;
        bool boldIsOpen = false;

        // Loop through each item and adding <sub>, <sup> and <bold> codes each time one changes value.
        for (int i = 0; i < items.Count; i++)
        {
          // Reopening a tag that was closed by the previous item removes that closing tag instead.
          // For example, two adjacent subscript runs give "<sub>ab" rather than
          // "<sub>a</sub><sub>b".
          if (!subIsOpen && 0 != (items[i].Markup & MarkupType.Subscript))
          {
            // Append <sub> unless we've just added </sub>
            if (!text.EndsWith("</sub>"))
              text += "<sub>";
            else
              text = text.Substring(0, text.Length - 6);

            subIsOpen = true;
          }

          // Append stuff to clean up the string
          if (subIsOpen && 0 == (items[i].Markup & MarkupType.Subscript))
          {
            // Append </sub> unless we've just added <sub>
            if (!text.EndsWith("<sub>"))
              text += "</sub>";
            else
              text = text.Substring(0, text.Length - 5);

            subIsOpen = false;
          }

          ///////////////////////////////////////////////////////////////////////////////
          if (!supIsOpen && 0 != (items[i].Markup & MarkupType.Superscript))
          {
            // Append <sup> unless we've just added </sup>
            if (!text.EndsWith("</sup>"))
              text += "<sup>";
            else
              text = text.Substring(0, text.Length - 6);

            supIsOpen = true;
          }

          // Append stuff to clean up the string
          if (supIsOpen && 0 == (items[i].Markup & MarkupType.Superscript))
          {
            // Append </sup> unless we've just added <sup>
            if (!text.EndsWith("<sup>"))
              text += "</sup>";
            else
              text = text.Substring(0, text.Length - 5);

            supIsOpen = false;
          }


          ///////////////////////////////////////////////////////////////////////////////
          if (!boldIsOpen && 0 != (items[i].Markup & MarkupType.Bold))
          {
            // Append <bold> unless we've just added </bold>
            if (!text.EndsWith("</bold>"))
              text += "<bold>";
            else
              text = text.Substring(0, text.Length - 7);

            boldIsOpen = true;
          }

          // Append stuff to clean up the string
          if (boldIsOpen && 0 == (items[i].Markup & MarkupType.Bold))
          {
            // Append </bold> unless we've just added <bold>
            if (!text.EndsWith("<bold>"))
              text += "</bold>";
            else
              text = text.Substring(0, text.Length - 6);

            boldIsOpen = false;
          }

          // Tags still open after the last item are left unclosed. ParseText applies an unclosed
          // tag to the end of the text, so the result parses back to the same runs.
          text += items[i].Data;
        }

        return text;
      }


      //*********************************************************************************
      // Adjust the markup string to fit inside the specified maximum.  Removes
      // characters or adds an elipse (...) as necessary
      //*********************************************************************************  
      public static string TruncateMarkup(Graphics g, string text, Font fntNorm, 
        int max, bool prefix, out SizeF size)
      {
        Font fnt;
        // Sizes are taken from a plain font 2 points smaller for sub/sup runs. An fntNorm of 2
        // points or less makes this Font constructor throw.
        Font fntSubSup = new Font(fntNorm.FontFamily, fntNorm.Size - 2);

        List<MarkupItem> markups = ParseText(text);

        bool adding = true;
        size = new SizeF();
        do
        {
          // Nothing is trimmed on the first pass because size starts at zero, so text that already
          // fits comes back only normalised by BuildMarkup, with no ellipsis.
          if (size.Width > max)
          {

            // Add or remove characters from the end as necessary
            if (prefix)
            {
              // The ellipsis is inserted once, on the first pass that is too wide. Later passes
              // only shorten the text after it (prefix) or before it (suffix).
              if ( adding )
              {
                markups.Insert(0, new MarkupItem("...", MarkupType.Normal));
                adding = false;
              }
              
              // Just skip the first characters and try again if we run out
              int i = 1;
              // Runs emptied by earlier passes are skipped. Index 0 holds the ellipsis and is
              // never trimmed.
              while (i < markups.Count && markups[i].Data == "")
                i++;

              // Every run is now empty, so the loop gives up and returns just the ellipsis. This
              // can still be wider than max, and size then reports that width.
              if ( i == markups.Count )
                break;

              // Trim after removing a character stops a leading space from surviving, since spaces
              // at the edge of a measured string add no width.
              markups[i].Data = markups[i].Data.Substring(1).Trim();
            }
            else
            {
              if ( adding )
              {
                markups.Add(new MarkupItem("...", MarkupType.Normal));
                adding = false;
              }
              
              // Just remove the last character and try again if we run out
              int i = markups.Count - 2;
              while (i >= 0 && markups[i].Data == "")
                i--;

              if ( i < 0 )
                break;

              // The last character of the last non-empty run before the ellipsis is removed, and
              // the whole string is measured again on the next pass.
              markups[i].Data = markups[i].Data.Substring(0, markups[i].Data.Length - 1).Trim();
            }
          }


          // Find the new total size
          size = new SizeF();
          for (int i = 0; i < markups.Count; i++)
          {
            if ( markups[i].Data != "" )
            {
              // Choose the font based on the markup
              fnt = fntNorm;
              if ( 0 != (markups[i].Markup & MarkupType.Subscript) || 
                   0 != (markups[i].Markup & MarkupType.Superscript) )
              {
                fnt = fntSubSup;
              }

              // A dot is appended because a trailing space measures as zero width. The dot's own
              // width is then removed and 3 added. If "CH." measures 20 and "." measures 5, the
              // run counts as 20 - 5 + 3 = 18.
              SizeF s = g.MeasureString(markups[i].Data + ".", fnt);
              s.Width -= (g.MeasureString(".", fnt).Width - 3);

              // Adjust for super and subscript
              if (i > 0 && 0 == (markups[i].Markup & (MarkupType.Superscript|MarkupType.Subscript)) &&
                  0 != (markups[i-1].Markup & (MarkupType.Superscript|MarkupType.Subscript)) )
              {
                s.Width -= 2;
              }

              size.Width += s.Width;
              if (s.Height > size.Height)
                size.Height = s.Height;
            }

          }
        } while (size.Width > max);

        return BuildMarkup(markups);
      }


      //*********************************************************************************
      // Remove any directory information
      //*********************************************************************************  
      public static string RemoveDirectoryPath(string text)
      {
        // Need more processing to preserve the markup tags

        List<MarkupItem> markups = ParseText(text);

        for (int i = 0; i < markups.Count; i++)
        {
          // Each run is stripped on its own, so a backslash inside a tagged run only cuts that
          // run. "x<sub>y\z</sub>" becomes "x<sub>z".
          if (markups[i].Data.IndexOf('\\') >= 0)
          {
            markups[i].Data = markups[i].Data.Substring(markups[i].Data.LastIndexOf('\\') + 1);
          }
        }
    
        return BuildMarkup(markups);
      }



      //*********************************************************************************
      //* Replacement for DrawString that supports superscript, subscript, and bold
      //*
      //* Markup <sub> and <sup> are used for sub and superscript, <bold> is used for bold
      //******************************************************************************************************
      //  So "CH<sub>4</sub>" would appear as "CH4". 
      //  
      //******************************************************************************************************
      public static void DrawMarkup(Graphics _gfx, string _text, 
        Font _regularFont, ContentAlignment _alignment, Brush _fontBrush, Rectangle _constraint)
      {
        Font fntSubsup, fntSubsupBold, fntBold;
        // The three fonts are new objects owned by this method and disposed at the end. Any caller
        // of GetFonts must dispose them the same way.
        GetFonts(_regularFont, out fntBold, out fntSubsup, out fntSubsupBold);

        // Parse the text
        List<MarkupItem> regions = ParseText(_text);
        Font   fntCurrent;
        SizeF  size;

        // Determing Label Position
        SizeF s = MeasureMarkup(_gfx, _text, _regularFont);
        PointF posText = new PointF(_constraint.X, _constraint.Y);

        // vertical
        if (_alignment == ContentAlignment.MiddleCenter || _alignment == ContentAlignment.MiddleLeft 
          || _alignment == ContentAlignment.MiddleRight)
        {
          // The offset goes negative when the text is taller or wider than the rectangle. Centred
          // text then overflows both sides, and right or bottom aligned text starts before the
          // rectangle's origin.
          posText.Y += (_constraint.Height - s.Height) / 2.0f;
        }
        else if (_alignment == ContentAlignment.BottomCenter || _alignment == ContentAlignment.BottomLeft 
          || _alignment == ContentAlignment.BottomRight)
        {
          posText.Y += _constraint.Height - s.Height;
        }

        // horizontal
        if (_alignment == ContentAlignment.MiddleCenter || _alignment == ContentAlignment.TopCenter 
          || _alignment == ContentAlignment.BottomCenter)
        {
          posText.X += (_constraint.Width - s.Width) / 2.0f;
        }
        else if (_alignment == ContentAlignment.MiddleRight || _alignment == ContentAlignment.TopRight
          || _alignment == ContentAlignment.BottomRight)
        {
          posText.X += _constraint.Width - s.Width;
        }


        // Loop through each type of markup, appending as necessary
        //
        // Tests have revealed that a space at the end of a string adds no width to 
        // the string.  For this reason, we add a . to all strings measured.
        for (int i=0; i < regions.Count; i++)
        {
          // Normal/no superscript or subscripting
          fntCurrent = _regularFont;

          if ( 0 != (regions[i].Markup & MarkupType.Subscript) || 0 != (regions[i].Markup & MarkupType.Superscript) )
          {
            fntCurrent = fntSubsup;
            if ( 0 != (regions[i].Markup & MarkupType.Bold) )
              fntCurrent = fntSubsupBold;
          }
          else if ( 0 != (regions[i].Markup & MarkupType.Bold) )
          {
            fntCurrent = fntBold;
          }

          int offset = 0;
          // Superscript is raised 1 unit and subscript lowered 6. ParseText never sets both, but
          // if both were set the subscript offset would win.
          if ( 0 != (regions[i].Markup & MarkupType.Superscript) != false )
            offset = -1;
          if ( 0 != (regions[i].Markup & MarkupType.Subscript) != false )
            offset = 6;


          size = _gfx.MeasureString(regions[i].Data + ".", fntCurrent);
          size.Width -= (_gfx.MeasureString(".", fntCurrent).Width - 3);

          // Adjust for super and subscript
          if (i > 0 && 0 == (regions[i].Markup & (MarkupType.Superscript|MarkupType.Subscript)) &&
              0 != (regions[i-1].Markup & (MarkupType.Superscript|MarkupType.Subscript)) )
          {
            size.Width -= 2;
            // The drawing position moves back by the same 2 units the width was reduced by, so the
            // run is drawn where MeasureMarkup placed it.
            posText.X -= 2;
          }

          _gfx.DrawString(regions[i].Data, fntCurrent, _fontBrush, 
            new PointF(posText.X, posText.Y + offset));

          // The pen advances by the adjusted width, not by the width of the string DrawString
          // actually used.
          posText.X += size.Width;
        }

        fntSubsup.Dispose();;
        fntSubsupBold.Dispose();
        fntBold.Dispose();
      }

      //*********************************************************************************
      //* Measurement version of DrawMarkup
      //*********************************************************************************
      public static SizeF MeasureMarkup(Graphics _gfx, string _text, Font _fontNormal)
      {
        Font fntSubsup, fntSubsupBold, fntBold;
        GetFonts(_fontNormal, out fntBold, out fntSubsup, out fntSubsupBold);

        // Parse the text
        List<MarkupItem> regions = ParseText(_text);
        Font fntCurrent;
        SizeF size;
        SizeF area = new SizeF(0, 0);

        // Loop through each type of markup
        for (int i=0; i < regions.Count; i++)
        {
          // Normal/no superscript or subscripting
          fntCurrent = _fontNormal;

          if ( 0 != (regions[i].Markup & MarkupType.Subscript) || 
               0 != (regions[i].Markup & MarkupType.Superscript) )
          {
            fntCurrent = fntSubsup;
            if ( 0 != (regions[i].Markup & MarkupType.Bold) )
              fntCurrent = fntSubsupBold;
          }
          else if ( 0 != (regions[i].Markup & MarkupType.Bold) )
          {
            fntCurrent = fntBold;
          }

          size = _gfx.MeasureString(regions[i].Data + ".", fntCurrent);
          size.Width -= (_gfx.MeasureString(".", fntCurrent).Width - 3);

          // Adjust for super and subscript
          if (i > 0 && 0 == (regions[i].Markup & (MarkupType.Superscript|MarkupType.Subscript)) &&
              0 != (regions[i-1].Markup & (MarkupType.Superscript|MarkupType.Subscript)) )
          {
            size.Width -= 2;
          }

          area.Width += size.Width;

          // Height is the tallest run only. The vertical offsets of sub- and superscript are not
          // added, so shifted runs may extend past the measured height.
          if (size.Height > area.Height)
            area.Height = size.Height;
        }

        fntSubsup.Dispose();
        fntSubsupBold.Dispose();
        fntBold.Dispose();

        return area;
      }


      //*********************************************************************************
      //* Return new fonts for bold, sub/superscript and bold sub/superscript
      //*********************************************************************************
      public static void GetFonts(Font _fontNormal, out Font _fontBold, 
        out Font _fontSubSup, out Font _fontSubSupBold)
      {
        // Sub/sup fonts are 2 points smaller and keep the original style. A base font of 2 points
        // or less makes the Font constructor throw.
        _fontSubSup = new Font(_fontNormal.FontFamily, _fontNormal.Size - 2, _fontNormal.Style);
        _fontSubSupBold = new Font(_fontSubSup, FontStyle.Bold);
        _fontBold = new Font(_fontNormal, FontStyle.Bold);
      }

  }

}
