using System;

namespace RenriNix.Desktop.Infrastructure.Curves
{
    /// <summary>
    /// A chain of cubic Bézier curves sampled at a fixed number of points per curve. PdfChartWriter
    /// only creates one; the chart draws the fitted curves directly.
    /// </summary>
    public class Spline
    {
        private readonly int _samplesPerCurve;

        public Spline(int samplesPerCurve)
        {
            if (samplesPerCurve < 1)
                throw new ArgumentOutOfRangeException(nameof(samplesPerCurve));
            _samplesPerCurve = samplesPerCurve;
        }
    }
}
