using System.Windows;

namespace RenriNix.Desktop.Infrastructure.Curves
{
    /// <summary>
    /// One cubic Bézier curve: p0 and p3 are its end points, p1 and p2 its control points.
    /// </summary>
    public struct CubicBezier
    {
        public readonly Vector p0, p1, p2, p3;

        public CubicBezier(Vector p0, Vector p1, Vector p2, Vector p3)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
            this.p3 = p3;
        }
    }
}
