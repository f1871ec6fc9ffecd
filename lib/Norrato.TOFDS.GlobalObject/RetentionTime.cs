using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS
{
    /// <summary>
    /// Which parts of a retention time differ (flags).
    /// </summary>
    [Flags]
    public enum RetentionTimeChange
    {
        None = 0, Time1tr = 1, Time2tr = 2, Offset1tr = 4, AxisType = 8,
    }

    /// <summary>
    /// A retention time: the first dimension time (for GCxGC the start of the modulation), the
    /// offset of the point within that modulation, and the second dimension time.
    /// </summary>
    public class RetentionTimeData
    {
        public double Time1tr;
        public double Time2tr;
        public double Offset1tr;
        public AxisType X_AxisType = AxisType.Time;

        public RetentionTimeData() { }
        public RetentionTimeData(double time1tr) { Time1tr = time1tr; }
        public RetentionTimeData(double time1tr, double time2tr) : this(time1tr) { Time2tr = time2tr; }
        public RetentionTimeData(double time1tr, double time2tr, double offset1tr) : this(time1tr, time2tr) { Offset1tr = offset1tr; }
        public RetentionTimeData(double time1tr, double time2tr, double offset1tr, AxisType axisType) : this(time1tr, time2tr, offset1tr) { X_AxisType = axisType; }
        public RetentionTimeData(RetentionTimeData other) { Copy(other); }

        /// <summary>A new zero time.</summary>
        public static RetentionTimeData Zero
        {
            get { return new RetentionTimeData(); }
        }

        /// <summary>First dimension time including the offset.</summary>
        public double Total1tr { get { return Time1tr + Offset1tr; } }
        /// <summary>First plus second dimension time.</summary>
        public double Total1tr2tr { get { return Time1tr + Time2tr; } }
        /// <summary>First dimension time, offset and second dimension time together.</summary>
        public double Total1tr2trOffset1tr { get { return Time1tr + Time2tr + Offset1tr; } }

        public void Copy(RetentionTimeData other)
        {
            if (other == null)
                return;
            Time1tr = other.Time1tr;
            Time2tr = other.Time2tr;
            Offset1tr = other.Offset1tr;
            X_AxisType = other.X_AxisType;
        }

        /// <summary>
        /// True when all parts equal; change is set to the parts that differ.
        /// </summary>
        public bool IsSameAs(RetentionTimeData other, ref RetentionTimeChange change)
        {
            change = RetentionTimeChange.None;
            if (other == null)
            {
                change = RetentionTimeChange.Time1tr | RetentionTimeChange.Time2tr | RetentionTimeChange.Offset1tr | RetentionTimeChange.AxisType;
                return false;
            }
            if (Time1tr != other.Time1tr) change |= RetentionTimeChange.Time1tr;
            if (Time2tr != other.Time2tr) change |= RetentionTimeChange.Time2tr;
            if (Offset1tr != other.Offset1tr) change |= RetentionTimeChange.Offset1tr;
            if (X_AxisType != other.X_AxisType) change |= RetentionTimeChange.AxisType;
            return change == RetentionTimeChange.None;
        }

        /// <summary>
        /// Splits the first dimension time into whole modulation periods and the offset within
        /// the last one. Example: 1tR 25 with period 6 gives 1tR 24 and offset 1.
        /// </summary>
        public RetentionTimeData Convert1tRTo1tRWithOffset(double modPeriod)
        {
            RetentionTimeData rt = new RetentionTimeData(this);
            if (modPeriod > 0)
            {
                double total = Total1tr;
                rt.Time1tr = Math.Floor(total / modPeriod) * modPeriod;
                rt.Offset1tr = total - rt.Time1tr;
            }
            return rt;
        }

        public override string ToString()
        {
            return Total1tr.ToString(CultureInfo.InvariantCulture) + (Time2tr != 0 ? ", " + Time2tr.ToString(CultureInfo.InvariantCulture) : "");
        }
    }

    /// <summary>
    /// A colour palette: colour steps at factors from 0 to 1, stored as XML Step elements.
    /// </summary>
    public class GradientPalette
    {
        /// <summary>One colour of the palette at its position (0 to 1).</summary>
        public class GradientPaletteStep
        {
            public float StepFactor;
            public Color StepColour;
            /// <summary>Where the editor draws the step's handle.</summary>
            public Rectangle HotSpot;

            public GradientPaletteStep(float factor, Color colour)
            {
                StepFactor = factor;
                StepColour = colour;
            }
        }

        public string Name = string.Empty;
        public bool ReadOnly;
        public List<GradientPaletteStep> Gradient = new List<GradientPaletteStep>();
        public double LogCoefficient;
        public double ExpCoefficient;

        public GradientPalette() { }

        /// <summary>
        /// Reads a palette element: its name and ro attributes and its Step children (colour
        /// as hex ARGB, factor invariant).
        /// </summary>
        public GradientPalette(XmlNode node)
        {
            XmlNode attr;
            if (node.Attributes != null)
            {
                if ((attr = node.Attributes.GetNamedItem("name")) != null)
                    Name = attr.Value;
                if ((attr = node.Attributes.GetNamedItem("ro")) != null)
                    ReadOnly = attr.Value == "1";
            }
            foreach (XmlNode step in node.SelectNodes("Step"))
            {
                XmlNode colour = step.Attributes.GetNamedItem("colour");
                XmlNode factor = step.Attributes.GetNamedItem("factor");
                if (colour == null || factor == null)
                    continue;
                Gradient.Add(new GradientPaletteStep(float.Parse(factor.Value, CultureInfo.InvariantCulture),
                    Color.FromArgb((int)uint.Parse(colour.Value, NumberStyles.HexNumber))));
            }
            Gradient.Sort((a, b) => a.StepFactor.CompareTo(b.StepFactor));
        }

        /// <summary>
        /// A copy with its own steps. An editable copy (bEditable) is never read-only.
        /// </summary>
        public GradientPalette(GradientPalette other, bool bEditable)
        {
            Name = other.Name;
            ReadOnly = !bEditable && other.ReadOnly;
            LogCoefficient = other.LogCoefficient;
            ExpCoefficient = other.ExpCoefficient;
            foreach (GradientPaletteStep step in other.Gradient)
                Gradient.Add(new GradientPaletteStep(step.StepFactor, step.StepColour));
        }

        /// <summary>
        /// The palette as 256 ARGB values, interpolated linearly between the steps.
        /// </summary>
        public int[] Flattened
        {
            get
            {
                int[] colours = new int[256];
                if (Gradient.Count == 0)
                    return colours;
                for (int i = 0; i < 256; i++)
                {
                    float f = i / 255f;
                    int j = 0;
                    while (j < Gradient.Count - 1 && Gradient[j + 1].StepFactor < f)
                        j++;
                    GradientPaletteStep a = Gradient[j];
                    GradientPaletteStep b = Gradient[Math.Min(j + 1, Gradient.Count - 1)];
                    float t = (b.StepFactor == a.StepFactor) ? 0f : Math.Max(0f, Math.Min(1f, (f - a.StepFactor) / (b.StepFactor - a.StepFactor)));
                    colours[i] = Color.FromArgb(
                        (int)(a.StepColour.A + (b.StepColour.A - a.StepColour.A) * t),
                        (int)(a.StepColour.R + (b.StepColour.R - a.StepColour.R) * t),
                        (int)(a.StepColour.G + (b.StepColour.G - a.StepColour.G) * t),
                        (int)(a.StepColour.B + (b.StepColour.B - a.StepColour.B) * t)).ToArgb();
                }
                return colours;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
