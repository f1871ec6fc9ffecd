// Stand-in for the Torrerix DDK (V1) value types: a raw data point and a retention time.
namespace Mivotor.Torrerix.Symbols
{
    /// <summary>
    /// One raw signal value with its retention time in milliseconds.
    /// </summary>
    public struct DataPoint
    {
        public DataPoint(int retention, int data)
        {
            Retention = retention;
            Data = data;
        }

        public int Retention { get; }
        public int Data { get; }
    }

    /// <summary>
    /// A time within a run, counted in hundredths of a second from the injection.
    /// </summary>
    public partial class RetentionTime
    {
        public RetentionTime(int hundredthSeconds)
        {
            HundredthSeconds = hundredthSeconds;
        }

        public int HundredthSeconds { get; }

        public double Minutes
        {
            get { return HundredthSeconds / 6000.0; }
        }

        public override string ToString()
        {
            return (HundredthSeconds / 100.0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " s";
        }
    }
}
