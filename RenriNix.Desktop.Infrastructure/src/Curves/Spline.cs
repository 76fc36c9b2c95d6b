namespace RenriNix.Desktop.Infrastructure.Curves
{
    /// <summary>
    /// A chain of cubic Bézier curves sampled at a fixed number of points per curve. PdfChartWriter
    /// only creates one; the chart draws the fitted curves directly.
    /// </summary>
    public class Spline
    {
        public Spline(int samplesPerCurve)
        {
        }
    }
}
