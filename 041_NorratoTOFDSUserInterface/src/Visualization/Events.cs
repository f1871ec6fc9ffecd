/*
 * Event argument types that carry chart data from senders to handlers: an image request with its
 * data source, size and zoom rectangle, a zoom range, a camera rotation and distance, a selected
 * chart value, and a mass value with tolerances. Each type only holds values; none has behaviour
 * of its own.
 */
using System;
using System.Drawing;
using Norrato.TOFDS.GlobalObject;

namespace Norrato.TOFDS.UserInterface.Visualization
{
  public class ImageUpdateEventArgs : System.EventArgs
  {
    public System.Drawing.Image Response;
    public IChartDataSource DataSource;
    public int Flavour;
    public int Width;
    public int Height;
    public RectangleF ZoomRect;
    public bool Handled;
    public ImageUpdateEventArgs(IChartDataSource cd, int iFlavour, int w, int h, System.Drawing.RectangleF r)
    {
      // The image starts null and Handled starts false. The parameterless constructor leaves every
      // field at its default, including an empty ZoomRect.
      Response = null;
      DataSource = cd;
      Flavour = iFlavour;
      Width = w;
      Height = h;
      ZoomRect = r;
      Handled = false;
    }
    /// <summary>
    /// Extremely quick constructor.
    /// </summary>
    public ImageUpdateEventArgs() { }
  }
  public class ZoomChangedEventArgs : System.EventArgs
  {
    public double minX;
    public double maxX;
    public double minY;
    public double maxY;

    /// <summary>
    /// Arguments come in x1, y1, x2, y2 order and are not sorted, so callers must pass the low
    /// corner first: (2, 5, 8, 9) gives minX 2, maxX 8, minY 5, maxY 9.
    /// </summary>
    public ZoomChangedEventArgs(double X1, double Y1, double X2, double Y2)
    {
      this.minX = X1;
      this.maxX = X2;
      this.minY = Y1;
      this.maxY = Y2;
    }
    public ZoomChangedEventArgs(System.Drawing.RectangleF r)
    {
      this.minX = r.X;
      // Right is X plus Width, so X 1 and Width 4 give maxX 5.
      this.maxX = r.Right;
      this.minY = r.Y;
      this.maxY = r.Bottom;
    }
  }
  public class CameraChangedEventArgs : System.EventArgs
  {
    public double rotX;
    public double rotY;
    public double dist;
    public CameraChangedEventArgs(double x, double y, double d)
    {
      this.rotX = x;
      this.rotY = y;
      this.dist = d;
    }
  }
  public class ChartValueSelectedEventArgs : System.EventArgs
  {
    public int Index = -1;
    public double XValueLo;
    public double XValueHi;
    public double YValueLo;
    public double YValueHi;
    public double ZValueLo;
    public double ZValueHi;
    public bool Scroll;
    public ChartValueSelectedEventArgs(double x, double y, double z, bool s)
    {
      //data values to attach to our click coords to peak   
      this.Index = -1;
      // A single point sets each Lo and Hi pair to the same value. Index stays -1 here, as it does
      // in the parameterless constructor through the field initializer.
      this.XValueLo = this.XValueHi = x;
      this.YValueLo = this.YValueHi = y;
      this.ZValueLo = this.ZValueHi = z;
      this.Scroll = s;
    }
    public ChartValueSelectedEventArgs(int i, double x, double y, double z, bool s)
    {
      //data values to attach to our click coords to peak   
      this.Index = i;
      this.XValueLo = this.XValueHi = x;
      this.YValueLo = this.YValueHi = y;
      this.ZValueLo = this.ZValueHi = z;
      this.Scroll = s;
    }
    /// <summary>
    /// Extremely quick constructor.
    /// </summary>
    public ChartValueSelectedEventArgs() { }
  }
  public class MassValueChangedEventArgs : System.EventArgs
  {
    private double massValue;
    private double positiveTolerance;
    private double negativeTolerance;

    public MassValueChangedEventArgs(double mass, double pos, double neg)
    {
      this.massValue = mass;
      this.positiveTolerance = pos;
      this.negativeTolerance = neg;
    }
  }
}
