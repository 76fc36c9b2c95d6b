/*
 * Checks three numeric helpers on fixed inputs: point reduction against a tolerance, a curve fit
 * whose segments are evaluated here as cubic Bézier curves, and a filter whose state is static.
 * Because that state is static, its test resets it first and again part-way through, so it can
 * compare the first outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RenriNix.Desktop.Infrastructure.Curves;
using Xunit;

namespace RenriNix.Desktop.Tests
{
    public class CurveTests
    {
        [Fact]
        public void RdpKeepsEndsAndCornersAndDropsPointsNearTheChord()
        {
            var pts = new List<Vector> { new Vector(0, 0), new Vector(1, 1), new Vector(2, 2), new Vector(3, 3), new Vector(4, 2), new Vector(5, 1.2), new Vector(6, 0) };

            // With tolerance 0.5, (3,3) is 3 away from the chord (0,0)–(6,0) and is kept. On the
            // chord (0,0)–(3,3), the points (1,1) and (2,2) lie at distance 0. On (3,3)–(6,0),
            // (4,2) lies at distance 0 and (5,1.2) is about 0.14 away, so all four are dropped.
            Assert.Equal(new[] { new Vector(0, 0), new Vector(3, 3), new Vector(6, 0) }, CurvePreprocess.RdpReduce(pts, 0.5));
        }

        [Fact]
        public void FittedCurvesJoinFromFirstToLastPointWithinMaxError()
        {
            const double maxError = 2;
            var pts = Enumerable.Range(0, 101).Select(i => new Vector(i * 6.5, 60 * Math.Sin(i * 0.1))).ToList();

            var curves = CurveFit.Fit(pts, maxError);

            Assert.InRange(curves.Length, 2, 20);
            Assert.Equal(pts[0], curves[0].p0);
            Assert.Equal(pts[100], curves[curves.Length - 1].p3);
            for (int i = 1; i < curves.Length; i++)
                Assert.Equal(curves[i - 1].p3, curves[i].p0);
            // Each segment is sampled at 1001 values of t in the Bernstein form, and the 0.01
            // slack below covers the gap between neighbouring samples.
            var samples = curves.SelectMany(c => Enumerable.Range(0, 1001).Select(k => k / 1000.0).Select(t =>
                c.p0 * Math.Pow(1 - t, 3) + c.p1 * (3 * (1 - t) * (1 - t) * t) + c.p2 * (3 * (1 - t) * t * t) + c.p3 * Math.Pow(t, 3))).ToList();
            Assert.All(pts, p => Assert.InRange(samples.Min(s => (s - p).Length), 0, maxError + 0.01));
        }

        [Fact]
        public void KalmanConvergesToAConstantReadingAndResetRestoresItsStart()
        {
            SimpleKalman.Reset();
            var first = SimpleKalman.Update(3);
            var last = first;
            for (int i = 0; i < 50; i++)
                last = SimpleKalman.Update(3);

            // The first estimate from a reading of 3 must lie clearly below it, while after 50
            // more updates it must equal 3 to three decimals.
            Assert.InRange(first, 0.1, 2.99);
            Assert.Equal(3, last, 3);
            SimpleKalman.Reset();
            Assert.Equal(first, SimpleKalman.Update(3));
        }
    }
}
