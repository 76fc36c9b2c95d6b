using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RenriNix.Desktop.Infrastructure.Curves
{
    /// <summary>
    /// Thins a polyline before curve fitting.
    /// </summary>
    public static class CurvePreprocess
    {
        /// <summary>
        /// Ramer–Douglas–Peucker reduction: both end points are kept; between two kept points the
        /// point farthest from their chord is kept if it lies more than error away, and the two
        /// halves are reduced in turn. All other points are dropped.
        /// </summary>
        public static List<Vector> RdpReduce(List<Vector> pts, double error)
        {
            if (pts.Count < 3)
                return new List<Vector>(pts);
            var keep = new bool[pts.Count];
            keep[0] = keep[pts.Count - 1] = true;
            Reduce(pts, 0, pts.Count - 1, error, keep);
            return pts.Where((p, i) => keep[i]).ToList();
        }

        private static void Reduce(List<Vector> pts, int first, int last, double error, bool[] keep)
        {
            int index = -1;
            double max = error;
            for (int i = first + 1; i < last; i++)
            {
                var d = DistanceToSegment(pts[i], pts[first], pts[last]);
                if (d > max)
                {
                    max = d;
                    index = i;
                }
            }
            if (index < 0)
                return;
            keep[index] = true;
            Reduce(pts, first, index, error, keep);
            Reduce(pts, index, last, error, keep);
        }

        private static double DistanceToSegment(Vector p, Vector a, Vector b)
        {
            var ab = b - a;
            var t = ab.LengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, (p - a) * ab / ab.LengthSquared));
            return (p - (a + ab * t)).Length;
        }
    }
}
