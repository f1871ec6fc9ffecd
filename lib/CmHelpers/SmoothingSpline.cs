using System;
using System.Collections.Generic;

namespace CmHelpers
{
    /// <summary>
    /// A smoothing cubic spline (Reinsch) through measured points, read out on an even grid.
    /// The spline g minimises  sum_i (y_i - g(x_i))^2 / lambda_i + integral g''(x)^2 dx  with x in
    /// nm: lambda_i is the smoothing of point i (0 gives the interpolating spline, larger values
    /// a smoother curve). Positions are given in 0.01 nm (setLambdaLUT), the smoothing per point
    /// with setWeightsLUT; cubSplineSmooth smooths one set of values and writes the spline's
    /// values at start + k * step (k = 0 … count, also in 0.01 nm). Outside the points the spline
    /// goes on as a straight line (natural spline).
    /// </summary>
    public class SmoothingSpline
    {
        private readonly int m_Count;
        private uint[] m_Positions;
        private double[] m_Smoothing;

        public SmoothingSpline(int count)
        {
            m_Count = count;
        }

        /// <summary>The positions of the points in 0.01 nm (at least the first count entries are used).</summary>
        public void setLambdaLUT(uint[] positions)
        {
            m_Positions = positions;
        }

        /// <summary>The smoothing of each point (lambda_i).</summary>
        public void setWeightsLUT(double[] smoothing)
        {
            m_Smoothing = smoothing;
        }

        public void cubSplineSmooth(double[] values, int start, int step, int count, double[] result)
        {
            // points in increasing order; a point at the position of the one before it is left out
            List<double> x = new List<double>(), y = new List<double>(), s = new List<double>();
            for (int i = 0; i < m_Count; i++)
            {
                double position = m_Positions[i] / 100.0;
                if (x.Count > 0 && position <= x[x.Count - 1])
                {
                    continue;
                }
                x.Add(position);
                y.Add(values[i]);
                s.Add(m_Smoothing == null ? 0.0 : Math.Max(0.0, m_Smoothing[i]));
            }
            double[] g, gamma;
            Fit(x, y, s, out g, out gamma);
            for (int k = 0; k <= count && k < result.Length; k++)
            {
                result[k] = Evaluate(x, g, gamma, (start + (double)k * step) / 100.0);
            }
        }

        /// <summary>Fitted values g and second derivatives gamma (0 at both ends).</summary>
        private static void Fit(List<double> x, List<double> y, List<double> s, out double[] g, out double[] gamma)
        {
            int n = x.Count;
            g = y.ToArray();
            gamma = new double[n];
            if (n < 3)
            {
                return;
            }
            int m = n - 2;
            double[] h = new double[n - 1];
            for (int i = 0; i < n - 1; i++)
            {
                h[i] = x[i + 1] - x[i];
            }
            // Q (n x m): column j has 1/h_j, -1/h_j - 1/h_(j+1), 1/h_(j+1) in rows j, j+1, j+2
            Func<int, int, double> q = (row, col) =>
                row == col ? 1.0 / h[col] : row == col + 1 ? -1.0 / h[col] - 1.0 / h[col + 1] : row == col + 2 ? 1.0 / h[col + 1] : 0.0;
            // A = R + Q' S Q (symmetric, 5 bands), b = Q' y
            double[,] a = new double[m, 5];
            double[] b = new double[m];
            for (int i = 0; i < m; i++)
            {
                b[i] = q(i, i) * y[i] + q(i + 1, i) * y[i + 1] + q(i + 2, i) * y[i + 2];
                for (int d = -2; d <= 2; d++)
                {
                    int j = i + d;
                    if (j < 0 || j >= m)
                    {
                        continue;
                    }
                    double value = 0.0;
                    for (int row = Math.Max(i, j); row <= Math.Min(i, j) + 2; row++)
                    {
                        value += q(row, i) * s[row] * q(row, j);
                    }
                    if (d == 0)
                    {
                        value += (h[i] + h[i + 1]) / 3.0;
                    }
                    else if (d == 1)
                    {
                        value += h[i + 1] / 6.0;
                    }
                    else if (d == -1)
                    {
                        value += h[i] / 6.0;
                    }
                    a[i, d + 2] = value;
                }
            }
            // banded elimination (the matrix is positive definite: no pivoting needed)
            for (int k = 0; k < m; k++)
            {
                for (int i = k + 1; i <= Math.Min(k + 2, m - 1); i++)
                {
                    double factor = a[i, k - i + 2] / a[k, 2];
                    for (int j = k; j <= Math.Min(k + 2, m - 1); j++)
                    {
                        a[i, j - i + 2] -= factor * a[k, j - k + 2];
                    }
                    b[i] -= factor * b[k];
                }
            }
            double[] c = new double[m];
            for (int i = m - 1; i >= 0; i--)
            {
                double sum = b[i];
                for (int j = i + 1; j <= Math.Min(i + 2, m - 1); j++)
                {
                    sum -= a[i, j - i + 2] * c[j];
                }
                c[i] = sum / a[i, 2];
            }
            for (int i = 0; i < m; i++)
            {
                gamma[i + 1] = c[i];
            }
            // g = y - S Q gamma
            for (int row = 0; row < n; row++)
            {
                double qc = 0.0;
                for (int col = Math.Max(0, row - 2); col <= Math.Min(row, m - 1); col++)
                {
                    qc += q(row, col) * c[col];
                }
                g[row] = y[row] - s[row] * qc;
            }
        }

        private static double Evaluate(List<double> x, double[] g, double[] gamma, double t)
        {
            int n = x.Count;
            if (n == 0)
            {
                return 0.0;
            }
            if (n == 1)
            {
                return g[0];
            }
            if (t <= x[0] || t >= x[n - 1])
            {
                // straight on with the slope at the end
                int i = t <= x[0] ? 0 : n - 2;
                double hh = x[i + 1] - x[i];
                double slope = (g[i + 1] - g[i]) / hh - hh / 6.0 * (2 * gamma[i] + gamma[i + 1]);
                if (t >= x[n - 1])
                {
                    slope = (g[i + 1] - g[i]) / hh + hh / 6.0 * (gamma[i] + 2 * gamma[i + 1]);
                    return g[n - 1] + slope * (t - x[n - 1]);
                }
                return g[0] + slope * (t - x[0]);
            }
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (x[mid] <= t)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            double h = x[hi] - x[lo];
            double u = (t - x[lo]) / h, v = (x[hi] - t) / h;
            return v * g[lo] + u * g[hi] - u * v * h * h / 6.0 * ((1 + v) * gamma[lo] + (1 + u) * gamma[hi]);
        }
    }
}
