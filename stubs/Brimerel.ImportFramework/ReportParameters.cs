// Stand-in for the Torrerix evaluation's report categories of imported results: the parameter sets
// of the Atlas report variables (the argument each variable of the set takes).
namespace Mivotor.Torrerix.Evaluation.ReportCategories.Imported
{
    public abstract class AtlasParameters
    {
        protected AtlasParameters(params string[] arguments)
        {
            Arguments = arguments;
        }

        public string[] Arguments { get; }
    }

    public class AtlasSlsHitParameters : AtlasParameters { public AtlasSlsHitParameters() : base("1", "2", "3") { } }
    public class AtlasMomentsParameters : AtlasParameters { public AtlasMomentsParameters() : base("M0", "M1", "M2", "M3") { } }
    public class AtlasWidthParameters : AtlasParameters { public AtlasWidthParameters() : base("0", "10", "50") { } }
    public class AtlasAmountModifiedParameters : AtlasParameters { public AtlasAmountModifiedParameters() : base("Area", "Height", "User3", "User4", "User5") { } }
    public class AtlasEfficiencyHalfParameters : AtlasParameters { public AtlasEfficiencyHalfParameters() : base("usp", "ep", "jp") { } }
    public class AtlasCalibPointParameters : AtlasParameters { public AtlasCalibPointParameters() : base() { } }
    public class AtlasCalibCoeffParameters : AtlasParameters { public AtlasCalibCoeffParameters() : base("0", "1", "2", "3", "4", "5", "6") { } }
}
