using System;
using System.Collections.Generic;

namespace Mivotor.Common.Plotting
{
    /// <summary>A closed interval of values, From up to To.</summary>
    public class Range
    {
        public Range(double from, double to)
        {
            From = from;
            To = to;
        }

        public double From { get; private set; }
        public double To { get; private set; }
        public double Length { get { return To - From; } }

        /// <summary>The smallest range holding both.</summary>
        public Range Union(Range other)
        {
            return other == null ? this : new Range(Math.Min(From, other.From), Math.Max(To, other.To));
        }
    }
}

namespace Mivotor.Common.Plotting.Geometry
{
    public struct Point2D
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X;
        public double Y;
    }

    /// <summary>A rectangle in plot coordinates: a horizontal and a vertical range.</summary>
    public class Rectangle2D
    {
        public Rectangle2D(Range horizontalRange, Range verticalRange)
        {
            HorizontalRange = horizontalRange;
            VerticalRange = verticalRange;
        }

        public Range HorizontalRange { get; set; }
        public Range VerticalRange { get; set; }

        public Rectangle2D Union(Rectangle2D other)
        {
            return other == null ? this : new Rectangle2D(HorizontalRange.Union(other.HorizontalRange), VerticalRange.Union(other.VerticalRange));
        }
    }

    public class PointList : List<Point2D>
    {
        /// <summary>The rectangle holding every point; null for no points.</summary>
        public Rectangle2D Bounds
        {
            get
            {
                if (Count == 0)
                {
                    return null;
                }
                double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
                foreach (Point2D point in this)
                {
                    minX = Math.Min(minX, point.X);
                    maxX = Math.Max(maxX, point.X);
                    minY = Math.Min(minY, point.Y);
                    maxY = Math.Max(maxY, point.Y);
                }
                return new Rectangle2D(new Range(minX, maxX), new Range(minY, maxY));
            }
        }
    }
}

namespace Mivotor.Common.Plotting.Controllers
{
    /// <summary>Hands the mouse and keyboard events of a view on to the plot's controllers.</summary>
    public class EventDispatcher
    {
        /// <summary>A mouse button went down on the view.</summary>
        public event System.Windows.Forms.MouseEventHandler MouseDown;

        public void DispatchMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MouseDown?.Invoke(sender, e);
        }
    }
}
