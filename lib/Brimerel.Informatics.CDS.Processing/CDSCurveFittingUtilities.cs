using System;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
    public enum CurveFitType
    {
        None = 0,
        Linear = 1,
        Quadratic = 2,
        Cubic = 3,
        Polynomial4 = 4,
        Polynomial5 = 5,
        Polynomial6 = 6,
        PointToPoint = 7,
        Exponential = 8,
        LogLog = 9,
        CurveFitLinear = Linear,
    }

    public enum WeightFormula
    {
        CalcWght_NO = 0,
        Concentration = 1,
        Response = 2,
        Concentration2 = 3,
        Response2 = 4,
        C_Square = 5,
        C_Square_Divided_By_Area = 6,
        One_Divided_By_Area_Squared = 7,
        One_Divided_By_Std_Dev_Squared = 8,
    }

    public enum TransformationType
    {
        TransformNone = 0,
        Log10Offset = 1,
        LogLog10 = 2,
    }

    /// <summary>Comparisons of doubles within a small tolerance.</summary>
    public static class Compare
    {
        public const double Epsilon = 1e-9;

        public static bool EpsilonEquals(double a, double b)
        {
            return Math.Abs(a - b) <= Epsilon * Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
        }

        public static bool GreaterOrEqual(double a, double b)
        {
            return a > b || EpsilonEquals(a, b);
        }
    }
}
