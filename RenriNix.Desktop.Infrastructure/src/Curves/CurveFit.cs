using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RenriNix.Desktop.Infrastructure.Curves
{
    /// <summary>
    /// Fits cubic Bézier curves to a polyline by least squares (Schneider's method): the points are
    /// parametrised by chord length, the tangents at the ends are fixed, the parameters are improved
    /// by Newton steps, and a curve that still misses a point by more than the allowed error is split
    /// at its worst point and both halves are fitted again.
    /// </summary>
    public static class CurveFit
    {
        private const int MAX_ITERATIONS = 4;

        /// <summary>
        /// Returns curves joined end to end from the first point to the last, each passing within
        /// maxError of the points it covers. Fewer than two distinct points give no curves.
        /// </summary>
        public static CubicBezier[] Fit(List<Vector> points, double maxError)
        {
            var pts = points.Where((p, i) => i == 0 || p != points[i - 1]).ToList();
            var curves = new List<CubicBezier>();
            int last = pts.Count - 1;
            if (last > 0)
                FitCubic(pts, 0, last, Unit(pts[1] - pts[0]), Unit(pts[last - 1] - pts[last]), maxError, curves);
            return curves.ToArray();
        }

        /// <summary>
        /// Fits pts[first..last]. tanL points from the first point into the curve, tanR from the last
        /// point back into it.
        /// </summary>
        private static void FitCubic(List<Vector> pts, int first, int last, Vector tanL, Vector tanR, double maxError, List<CubicBezier> curves)
        {
            if (last - first == 1)
            {
                var d = (pts[last] - pts[first]).Length / 3;
                curves.Add(new CubicBezier(pts[first], pts[first] + tanL * d, pts[last] + tanR * d, pts[last]));
                return;
            }

            var u = new double[last - first + 1];
            for (int i = 1; i < u.Length; i++)
                u[i] = u[i - 1] + (pts[first + i] - pts[first + i - 1]).Length;
            for (int i = 1; i < u.Length; i++)
                u[i] /= u[u.Length - 1];

            var curve = Generate(pts, first, u, tanL, tanR);
            var error = MaxError(pts, first, curve, u, out int split);
            // Newton steps only pay off when the curve is already close to the points.
            for (int n = 0; error > maxError && error < maxError * 2 && n < MAX_ITERATIONS; n++)
            {
                Reparametrise(pts, first, curve, u);
                curve = Generate(pts, first, u, tanL, tanR);
                error = MaxError(pts, first, curve, u, out split);
            }
            if (error <= maxError)
            {
                curves.Add(curve);
                return;
            }

            var center = pts[split - 1] - pts[split + 1];
            if (center.LengthSquared == 0)
            {
                var d = pts[split] - pts[split - 1];
                center = new Vector(-d.Y, d.X);
            }
            center.Normalize();
            FitCubic(pts, first, split, tanL, center, maxError, curves);
            FitCubic(pts, split, last, -center, tanR, maxError, curves);
        }

        /// <summary>
        /// Least-squares control points for fixed end points, tangents and parameters u.
        /// </summary>
        private static CubicBezier Generate(List<Vector> pts, int first, double[] u, Vector tanL, Vector tanR)
        {
            Vector p0 = pts[first], p3 = pts[first + u.Length - 1];
            double c00 = 0, c01 = 0, c11 = 0, x0 = 0, x1 = 0;
            for (int i = 0; i < u.Length; i++)
            {
                double t = u[i], s = 1 - t;
                Vector a1 = tanL * (3 * s * s * t), a2 = tanR * (3 * s * t * t);
                var rest = pts[first + i] - (p0 * (s * s * s + 3 * s * s * t) + p3 * (3 * s * t * t + t * t * t));
                c00 += a1 * a1;
                c01 += a1 * a2;
                c11 += a2 * a2;
                x0 += a1 * rest;
                x1 += a2 * rest;
            }
            double det = c00 * c11 - c01 * c01, chord = (p3 - p0).Length;
            double alphaL = det == 0 ? 0 : (x0 * c11 - x1 * c01) / det;
            double alphaR = det == 0 ? 0 : (c00 * x1 - c01 * x0) / det;
            // A zero or negative control distance would make a cusp or loop: use a third of the chord.
            if (alphaL < 1e-6 * chord || alphaR < 1e-6 * chord)
                alphaL = alphaR = chord / 3;
            return new CubicBezier(p0, p0 + tanL * alphaL, p3 + tanR * alphaR, p3);
        }

        /// <summary>
        /// Largest distance from an inner point to the curve at its parameter, and that point's index.
        /// </summary>
        private static double MaxError(List<Vector> pts, int first, CubicBezier c, double[] u, out int split)
        {
            double max = 0;
            split = first + u.Length / 2;
            for (int i = 1; i < u.Length - 1; i++)
            {
                var d = (At(c, u[i]) - pts[first + i]).Length;
                if (d > max)
                {
                    max = d;
                    split = first + i;
                }
            }
            return max;
        }

        /// <summary>
        /// One Newton step per point towards the parameter of the nearest curve point.
        /// </summary>
        private static void Reparametrise(List<Vector> pts, int first, CubicBezier c, double[] u)
        {
            for (int i = 1; i < u.Length - 1; i++)
            {
                double t = u[i], s = 1 - t;
                var d = At(c, t) - pts[first + i];
                var d1 = (c.p1 - c.p0) * (3 * s * s) + (c.p2 - c.p1) * (6 * s * t) + (c.p3 - c.p2) * (3 * t * t);
                var d2 = (c.p2 - 2 * c.p1 + c.p0) * (6 * s) + (c.p3 - 2 * c.p2 + c.p1) * (6 * t);
                var denominator = d1 * d1 + d * d2;
                if (denominator != 0)
                    u[i] = t - d * d1 / denominator;
            }
        }

        private static Vector At(CubicBezier c, double t)
        {
            double s = 1 - t;
            return c.p0 * (s * s * s) + c.p1 * (3 * s * s * t) + c.p2 * (3 * s * t * t) + c.p3 * (t * t * t);
        }

        private static Vector Unit(Vector v)
        {
            v.Normalize();
            return v;
        }
    }
}
