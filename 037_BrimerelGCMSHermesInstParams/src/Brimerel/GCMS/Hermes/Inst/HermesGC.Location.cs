using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Inst
{
    public partial class HermesGC
    {
        #region Column functions by inlet location

        // The column of a main-oven inlet is addressed by the inlet's location: front is the
        // front oven column, back the back oven column.

        public bool StartLeakCheck(Location location)
        {
            return StartLeakCheck((InletLocation)location);
        }

        public bool StopLeakCheck(Location location)
        {
            return StopLeakCheck((InletLocation)location);
        }

        public bool StartColumnEvaluation(Location location)
        {
            return StartColumnEvaluation((InletLocation)location);
        }

        public bool StopColumnEvaluation(Location location)
        {
            return StopColumnEvaluation((InletLocation)location);
        }

        #endregion
    }
}
