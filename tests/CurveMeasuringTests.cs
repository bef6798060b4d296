/*
 * Runs Grasshopper components by name through Runner.Solve and checks their outputs against values
 * worked out by hand for simple curves, a surface and a box. Most tests solve against the shared
 * Doc, whose geometry is given names such as "sq" or "pc". Input strings set one parameter each,
 * and "@name" values point at that geometry. Outputs are read back by index through Items, then
 * compared with the Near and Corners helpers, which allow a small tolerance. Tests needing other
 * geometry build their own document with Solved.Doc, and P'n'S runs with no document at all.
 */
using System;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    /// <summary>
    /// Every value expected below follows from the fixed geometry in Doc, so changing any shape
    /// there means recomputing the numbers in the tests that name it.
    /// </summary>
    public class CurveMeasuringTests
    {
        /// <summary>
        /// Reads the numbers as x,y pairs at z = 0; the integer division drops a trailing unpaired
        /// value.
        /// </summary>
        private static PolylineCurve Polyline(params double[] xy) =>
            new PolylineCurve(Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0)));

        private static PolyCurve LineThenHalfCircle()
        {
            // 10 along x, then a half circle of radius 5 about (10,5,0) up to (10,10,0): 10 + 5 pi long.
            var pc = new PolyCurve();
            pc.Append(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
            // This start-tangent-end arc leaves (10,0,0) along +x, the direction the line arrives
            // in, so the join is tangent; the kink and statistics tests rely on that.
            pc.Append(new Arc(new Point3d(10, 0, 0), new Vector3d(1, 0, 0), new Point3d(10, 10, 0)));
            return pc;
        }

        /// <summary>
        /// A 10 long vertical line at (x,y); the four rails in Doc stand at the corners of a 2 by 2
        /// square.
        /// </summary>
        private static LineCurve Rail(double x, double y) => new LineCurve(new Point3d(x, y, 0), new Point3d(x, y, 10));

        // l: 10 along x; pl: (0,0) (10,0) (10,10); sq: closed 10x10 square from (5,0); c: circle of
        // radius 5 about the origin (domain 0 to 10 pi); a: quarter arc (5,0) to (0,5); v: 10 up z;
        // g: a guide line x=0, y=5, z 0..4; pc: line then half circle; cy: a pipe of radius 1 up z,
        // 10 high; r1..r4: rails at (-1,-1) (1,-1) (1,1) (-1,1) up z; b: box 0..4.
        private static readonly File3dm Doc = Solved.Doc(
            ("l", new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0))),
            ("pl", Polyline(0, 0, 10, 0, 10, 10)),
            ("sq", Polyline(5, 0, 10, 0, 10, 10, 0, 10, 0, 0, 5, 0)),
            ("c", new ArcCurve(new Circle(Plane.WorldXY, 5))),
            ("a", new ArcCurve(new Arc(Plane.WorldXY, 5, Math.PI / 2))),
            ("v", new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 0, 10))),
            ("g", new LineCurve(new Point3d(0, 5, 0), new Point3d(0, 5, 4))),
            ("pc", LineThenHalfCircle()),
            ("cy", new Cylinder(new Circle(Plane.WorldXY, 1), 10).ToNurbsSurface()),
            ("r1", Rail(-1, -1)), ("r2", Rail(1, -1)), ("r3", Rail(1, 1)), ("r4", Rail(-1, 1)),
            ("b", Brep.CreateFromBox(new Box(Plane.WorldXY, new Interval(0, 4), new Interval(0, 4), new Interval(0, 4)))));

        /// <summary>
        /// Solves against the shared Doc, so "@" inputs can only name the geometry listed there.
        /// </summary>
        private static GH_Component Solve(string name, params string[] inputs) => Runner.Solve(name, Doc, inputs);

        /// <summary>
        /// z defaults to 0 because nearly every expected point lies in the world XY plane.
        /// </summary>
        private static Point3d P(double x, double y, double z = 0) => new Point3d(x, y, z);

        /// <summary>
        /// Compares by distance, so any direction of error counts, and the message prints both
        /// points for diagnosis.
        /// </summary>
        private static void Near(Point3d expected, Point3d actual, double tolerance = 1e-6) =>
            Assert.True(expected.DistanceTo(actual) < tolerance, $"expected {expected}, got {actual}");

        private static void Near(Point3d[] expected, Point3d[] actual)
        {
            // Checks the count first, so a missing or extra output fails here rather than on a
            // shifted index.
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Near(expected[i], actual[i]);
        }

        private static void Near(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 6);
        }

        private static void Near(Interval[] expected, System.Collections.Generic.IList<Interval> actual)
        {
            // Starts and ends are compared as two separate arrays, which also checks the interval
            // count twice.
            Near(expected.Select(i => i.T0).ToArray(), actual.Select(i => i.T0).ToArray());
            Near(expected.Select(i => i.T1).ToArray(), actual.Select(i => i.T1).ToArray());
        }

        private static void Near(Vector3d expected, Vector3d actual) =>
            Assert.True((expected - actual).Length < 1e-6, $"expected {expected}, got {actual}");

        /// <summary>The corners of each output twisted box, matched against the expected ones in any order.</summary>
        private static void Corners(Point3d[] expected, Point3d[] actual)
        {
            // The order of the actual corners is free; each expected point only needs some corner
            // within 1e-6.
            Assert.Equal(8, actual.Length);
            foreach (var e in expected)
                Assert.True(actual.Any(a => a.DistanceTo(e) < 1e-6), $"no corner at {e}: {string.Join(" ", actual)}");
        }

        /// <summary>
        /// Same pairing as Polyline but at height z, and returned as an array so rings can be
        /// concatenated into the eight expected corners.
        /// </summary>
        private static Point3d[] Ring(double z, params double[] xy) =>
            Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], z)).ToArray();

        private static Point3d[] Points(GH_Component component, int output = 0) => component.Items<Point3d>(output).ToArray();

        private static double[] Numbers(GH_Component component, int output) => component.Items<double>(output).ToArray();

        /// <summary>
        /// Takes the corner array of one box from output 0; item picks which box when several come
        /// back.
        /// </summary>
        private static Point3d[] Box(GH_Component component, int item = 0) => component.Items<Point3d[]>(0)[item];

        /// <summary>
        /// Half the length of pc: (10 + 5π) / 2 ≈ 12.854, which lies 2.854 past the line, on the
        /// half circle.
        /// </summary>
        private static readonly double HalfPc = (10 + 5 * Math.PI) / 2;

        // ----- Curve -----

        [Fact]
        public void AlignCurveSeamsMovesEachSeamNextToThePreviousOne()
        {
            // The guide is a point; sq's seam goes to its closest point, (10,8,0) on the side x =
            // 10, and the circle's seam then goes next to that seam.
            var component = Solve("AliCrvSeams", "C=@sq", "C=@c", "G=10,8,0");

            var onCircle = new Point3d(10, 8, 0);
            // The closest point on a circle about the origin lies along the direction of (10,8,0),
            // whose length is √164 ≈ 12.806, so scaling by 5/√164 gives about (3.904, 3.123, 0).
            onCircle *= 5 / Math.Sqrt(164);
            Near(new[] { P(10, 8), onCircle }, Points(component, 1));
            Near(onCircle, component.Items<Curve>(0)[1].PointAtStart);
            // Both curves are closed and report true; the open line in the later test reports
            // false.
            Assert.Equal(new[] { true, true }, component.Items<bool>(2));
        }

        [Fact]
        public void CurveAlignCurveSeamsMovesEachSeamToTheGuideCurve()
        {
            // The guide line g stands at (0,5) and meets the left side of sq and the top of the
            // circle there, so both seams go to (0,5,0).
            var component = Solve("CrvAliCrvSeams", "C=@sq", "C=@c", "G=@g");

            Near(new[] { P(0, 5), P(0, 5) }, Points(component, 1));
            Near(P(0, 5), component.Items<Curve>(0)[0].PointAtStart);
        }

        [Fact]
        public void OpenCurveRemovesTheLengthEitherSideOfTheSeam()
        {
            // L = 1 removes 1 from the line's ends and 1 on each side of the circle's seam.
            var component = Solve("OpnCrv", "C=@l", "C=@c", "L=1");

            var curves = component.Items<Curve>(0);
            Near(P(1, 0), curves[0].PointAtStart);
            Near(P(9, 0), curves[0].PointAtEnd);
            // 1 along the circle of radius 5 is 0.2 rad either side of its seam at (5,0,0).
            Near(P(5 * Math.Cos(0.2), 5 * Math.Sin(0.2)), curves[1].PointAtStart);
            // The circle runs counterclockwise, so its end comes back to the seam from below the x
            // axis.
            Near(P(5 * Math.Cos(0.2), -5 * Math.Sin(0.2)), curves[1].PointAtEnd);
            // The line is open and reports false; the closed circle reports true.
            Assert.Equal(new[] { false, true }, component.Items<bool>(1));
        }

        [Fact]
        public void PlaneTrimCurveKeepsThePartOnTheNormalSide()
        {
            // The plane x = 0 with normal +x cuts the circle at (0,-5) and (0,5), a quarter and three
            // quarters along it; the half through (5,0,0) is kept, joined across the seam.
            var component = Solve("PlnTrimCrv", "C=@c", "Pl=0,0,0;0,1,0;0,0,1");

            var kept = Assert.Single(component.Items<Curve>(0));
            Near(P(0, -5), kept.PointAtStart);
            Near(P(0, 5), kept.PointAtEnd);
            // The circle's parameter runs 5 per radian, so (0,5) at π/2 is 2.5π and (0,-5) at 3π/2
            // is 7.5π.
            Near(new[] { 2.5 * Math.PI, 7.5 * Math.PI }, Numbers(component, 1));
            Assert.True(component.Items<bool>(2)[0]);
        }

        [Fact]
        public void PointsTrimCurveKeepsEveryOtherPieceBetweenTheClosestPoints()
        {
            // The closest points on l lie at 2, 5 and 8 (y is ignored), cutting it into 0..2,
            // 2..5, 5..8 and 8..10; the first and third pieces are kept.
            var component = Solve("PtsTrimCrv", "C=@l", "P=2,1,0", "P=5,-1,0", "P=8,0,0");

            Near(new[] { new Interval(0, 2), new Interval(5, 8) }, component.Items<Interval>(1));
            Assert.True(component.Items<bool>(2)[0]);
        }

        [Fact]
        public void SeamToCurveCornerMovesTheSeamToTheCornerNearestTheGuide()
        {
            // The corners of sq are (10,0), (10,10), (0,10) and (0,0); (0,10) is √2 from the
            // guide, nearer than any other.
            var component = Solve("Seam2CrvCorn", "C=@sq", "G=1,9,0");

            Near(P(0, 10), component.Items<Point3d>(1)[0]);
            Near(P(0, 10), component.Items<Curve>(0)[0].PointAtStart);
            Assert.True(component.Items<bool>(2)[0]);
        }

        [Fact]
        public void CurveLengthAtMeasuresToTheClosestPoint()
        {
            // The closest point is (10,3,0): 10 along the first side plus 3 up the second gives
            // 13, and pl's domain gives one unit per segment, so the parameter is 1.3.
            var component = Solve("CrvLenAt", "C=@pl", "P=10,3,0");

            Near(new[] { 13.0 }, Numbers(component, 0));
            Near(new[] { 1.3 }, Numbers(component, 1));
        }

        [Fact]
        public void CurveLengthBetweenMeasuresEachConsecutivePair()
        {
            // The parameters are 0.2, 1.4 and 0; the length from (2,0) to (10,4) is 8 + 4 = 12,
            // and from (10,4) back to (0,0) it is 4 + 10 = 14, measured whatever the direction.
            var component = Solve("CrvLenBtwn", "C=@pl", "P=2,0,0", "P=10,4,0", "P=0,0,0");

            Near(new[] { 12.0, 14.0 }, Numbers(component, 0));
            Near(new[] { 0.2, 1.4, 0.0 }, Numbers(component, 1));
        }

        [Fact]
        public void CurveSpansMeasuresEachSpan()
        {
            var component = Solve("CrvSpans", "C=@pc");

            // pc's domain runs with its length here: the line spans 0..10 and the half circle
            // 10..10 + 5π.
            Near(new[] { new Interval(0, 10), new Interval(10, 2 * HalfPc) }, component.Items<Interval>(0));
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
            Near(new[] { 10, 5 * Math.PI }, Numbers(component, 2));
            Assert.Equal(new[] { 1, 2 }, component.Items<int>(3));
        }

        [Fact]
        public void CurveStatisticsCountsThePartsOfThePolyline()
        {
            var component = Solve("CrvStats", "C=@pl");

            // Control points, edit points, kinks, segments, spans, knots.
            var counts = Enumerable.Range(0, 6).Select(i => component.Items<int>(i)[0]);
            // Three vertices give two segments and two spans, with one corner at (10,0).
            Assert.Equal(new[] { 3, 3, 1, 2, 2, 3 }, counts);
        }

        [Fact]
        public void CurveStatisticsCountsTheSegmentsOfAPolycurve()
        {
            // pc's line and half circle join smoothly: two segments, no kink.
            var component = Solve("CrvStats", "C=@pc");

            // Output 2 holds the kinks and output 3 the segments.
            Assert.Equal(0, component.Items<int>(2)[0]);
            Assert.Equal(2, component.Items<int>(3)[0]);
        }

        [Fact]
        public void IsCurveKinkyGivesTheLengthToEachKink()
        {
            var component = Solve("CrvKinky", "C=@pl");

            Assert.True(component.Items<bool>(0)[0]);
            Assert.Equal(new[] { 1 }, component.Items<int>(1));
            // The one kink, at (10,0), lies 10 along pl.
            Near(new[] { 10.0 }, Numbers(component, 2));
        }

        [Fact]
        public void IsCurveKinkyPassesOverATangentJoin()
        {
            // pc's half circle leaves the line along x, so the join at 10 is smooth.
            var component = Solve("CrvKinky", "C=@pc");

            Assert.False(component.Items<bool>(0)[0]);
            Assert.Equal(new[] { 0 }, component.Items<int>(1));
        }

        [Fact]
        public void IsCurveSegmentedMeasuresEachSegment()
        {
            var component = Solve("CrvSegs", "C=@pc");

            Assert.True(component.Items<bool>(0)[0]);
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
            // The two segment lengths are 10 and 5π ≈ 15.708, numbered from 1.
            Near(new[] { 10, 5 * Math.PI }, Numbers(component, 2));
            Assert.Equal(new[] { 1, 2 }, component.Items<int>(3));
        }

        // ----- Transform -----

        [Fact]
        public void ScaleToLengthScalesTheProportionedCurveToTheLength()
        {
            // Halved in x, pl is 5 + 10 = 15 long; doubled, it is 30.
            var component = Solve("Scale2Len", "C=@pl", "L=30", "x=0.5");

            // The cast lets the vertices be read back by index: (0,0) (10,0) (10,10) halved in x
            // gives (0,0) (5,0) (5,10), and doubling that gives the expected points.
            var scaled = (PolylineCurve)component.Items<Curve>(0)[0];
            Near(new[] { P(0, 0), P(10, 0), P(10, 20) }, Enumerable.Range(0, 3).Select(scaled.Point).ToArray());
        }

        // ----- Plane -----

        [Fact]
        public void TweenConsecutivePlanesOnCurveTurnsAndSlidesAlongTheCurve()
        {
            // A quarter of the 20 long piece between (0,0) and (10,10), a quarter of the 90 degree turn.
            var component = Solve("TwnConPlnsCrv", "C=@pl", "Pl=0,0,0", "Pl=10,10,0;0,1,0;-1,0,0", "F=0.25");

            var plane = Assert.Single(component.Items<Plane>(0));
            Near(P(5, 0), plane.Origin);
            // π/8 is 22.5 degrees, a quarter of the quarter turn from +x to +y.
            Near(new Vector3d(Math.Cos(Math.PI / 8), Math.Sin(Math.PI / 8), 0), plane.XAxis);
        }

        [Fact]
        public void TweenConsecutivePlanesOnCurveTakesPlanesMeetingTheCurveAtOnePoint()
        {
            // Both planes have (5,0,0) as their closest point on pl, so the piece between them has
            // no length and the tween stays there; compare the warning from Twn2PlnsCrv below.
            var plane = Assert.Single(Solve("TwnConPlnsCrv", "C=@pl", "Pl=5,1,0", "Pl=5,-1,0;0,1,0;-1,0,0", "F=0.5").Items<Plane>(0));
            Assert.Equal(new[] { 5.0, 0.0 }, new[] { plane.OriginX, plane.OriginY });
        }

        [Fact]
        public void TweenThroughPlanesOnCurveTakesIndexFactorsWhenNotNormalized()
        {
            // 1.5: halfway from the plane at (10,0) (x along +y) to the one at (10,10) (x along -x).
            var component = Solve("TwnThruPlnsCrv", "C=@pl", "Pl=0,0,0", "Pl=10,0,0;0,1,0;-1,0,0",
                "Pl=10,10,0;-1,0,0;0,-1,0", "F=1.5", "N=false");

            var plane = Assert.Single(component.Items<Plane>(0));
            Near(P(10, 5), plane.Origin);
            // Halfway between +y and -x is 45 degrees past +y, (-√0.5, √0.5, 0).
            Near(new Vector3d(-Math.Sqrt(0.5), Math.Sqrt(0.5), 0), plane.XAxis);
        }

        [Fact]
        public void TweenTwoPlanesOnCurveTweensHalfwayAlongTheArc()
        {
            // A sits at the arc's start with world axes, and B at its end with x along +y.
            var component = Solve("Twn2PlnsCrv", "C=@a", "A=5,0,0", "B=0,5,0;0,1,0;-1,0,0", "F=0.5");

            var plane = Assert.Single(component.Items<Plane>(0));
            // Halfway along the quarter arc is the 45 degree point, about (3.536, 3.536, 0), where
            // the x axis has turned half way from +x to +y.
            Near(P(5 * Math.Sqrt(0.5), 5 * Math.Sqrt(0.5)), plane.Origin);
            Near(new Vector3d(Math.Sqrt(0.5), Math.Sqrt(0.5), 0), plane.XAxis);
        }

        [Fact]
        public void TweenTwoPlanesOnCurveWarnsWhenBothPlanesMeetTheCurveAtOnePoint()
        {
            // Both planes meet pl at (5,0,0); this component gives one warning and no plane, where
            // the consecutive tween returns that point.
            var component = Solve("Twn2PlnsCrv", "C=@pl", "A=5,1,0", "B=5,-1,0;0,1,0;-1,0,0", "F=0.5");
            Assert.Single(component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(component.Items<Plane>(0));
        }

        // ----- Point -----

        [Fact]
        public void CurveCoilPointsOffsetAndTurnInTheFramesAlongTheCurve()
        {
            // The frames of the circle keep their x axis towards the centre; at (0,5,0) the offset
            // towards the centre is turned 90 degrees about the tangent (-x), up to +z.
            var component = Solve("CrvCoilPts", "C=@c", "t=0", "t=0.25", "O=1 To 0", "R=0", "R=90");

            // t = 0 is (5,0,0), and the unturned offset of 1 towards the centre gives (4,0,0); t =
            // 0.25 is a quarter round at (0,5,0).
            Near(new[] { P(4, 0), P(0, 5, 1) }, Points(component));
        }

        [Fact]
        public void CurveMiddlePointIsHalfwayAlongTheLength()
        {
            var component = Solve("CrvMidPt", "C=@pc");

            double angle = (HalfPc - 10) / 5;
            // The half circle about (10,5) starts at (10,0) heading +x, so a turn of angle a
            // reaches (10 + 5 sin a, 5 − 5 cos a); here a = 2.854 / 5 ≈ 0.571.
            Near(P(10 + 5 * Math.Sin(angle), 5 - 5 * Math.Cos(angle)), Points(component)[0]);
            // pc's parameter runs with its length, so both outputs are HalfPc.
            Near(new[] { HalfPc }, Numbers(component, 2));
            Near(new[] { HalfPc }, Numbers(component, 3));
        }

        [Fact]
        public void CurveWavePointsAlternateTheOffsetsAndTurnThemAQuarter()
        {
            // At (5,0,0) the offset towards the centre turns about the tangent up to +z; the next
            // point, at (-5,0,0), takes the offset away from the centre, which turns down to -z.
            var component = Solve("CrvWavePts", "C=@c", "t=0", "t=0.5", "O=1 To 0");

            Near(new[] { P(5, 0, 1), P(-5, 0, -1) }, Points(component));
        }

        [Fact]
        public void PointDivideCurveSegmentsDividesEachSegment()
        {
            var component = Solve("PtDivCrvSegs", "C=@pl", "N=2");

            // Each 10 long side is split in two, and the parameters step by 0.5 over pl's 0..2
            // domain.
            Near(new[] { P(0, 0), P(5, 0), P(10, 0), P(10, 5), P(10, 10) }, Points(component));
            Near(new[] { 0, 0.5, 1, 1.5, 2 }, Numbers(component, 2));
        }

        [Fact]
        public void PointDivideCurveTargetLengthTakesTheNearestWholeDivision()
        {
            // 10 / 2.6 = 3.85 pieces, rounded to 4 of 2.5.
            var component = Solve("PtDivCrvTarg", "C=@l", "T=2.6");

            Near(new[] { P(0, 0), P(2.5, 0), P(5, 0), P(7.5, 0), P(10, 0) }, Points(component));
            // Output 3 is the piece length, 10 / 4; output 4 reports success.
            Near(new[] { 2.5 }, Numbers(component, 3));
            Assert.True(component.Items<bool>(4)[0]);
        }

        [Fact]
        public void TweenConsecutivePointsOnCurveTweensEachPairAlongTheCurve()
        {
            // (10,10) to (4,0) runs backwards along pl: 16 long, halfway is (10,2).
            var component = Solve("TwnConPtsCrv", "C=@pl", "P=0,0,0", "P=10,10,0", "P=4,0,0", "F=0.5");

            // The first pair, (0,0) to (10,10), is the whole 20 long curve, and its halfway point
            // is the corner (10,0).
            Near(new[] { P(10, 0), P(10, 2) }, Points(component));
        }

        [Fact]
        public void TweenConsecutivePointsOnCurveOfPointsAtOneSpot()
        {
            // (4,0) and (4,1) both meet l at (4,0), so their tween is that point.
            var component = Solve("TwnConPtsCrv", "C=@l", "P=0,0,0", "P=4,0,0", "P=4,1,0", "P=8,0,0", "F=0.5");

            // Four points give three pairs: (0,0)–(4,0) gives (2,0), the pair at one spot gives
            // (4,0), and (4,0)–(8,0) gives (6,0).
            Near(new[] { P(2, 0), P(4, 0), P(6, 0) }, Points(component));
        }

        [Fact]
        public void TweenThroughPointsOnCurveSpreadsNormalizedFactorsOverThePairs()
        {
            // 0.25 of the two pairs is halfway along the first, (0,0) to (2,0).
            var component = Solve("TwnThruPtsCrv", "C=@pl", "P=0,0,0", "P=2,0,0", "P=10,10,0", "F=0.25");

            Near(new[] { P(1, 0) }, Points(component));
        }

        [Fact]
        public void TweenThroughPointsOnCurveOfPointsAtOneSpot()
        {
            // (4,0) and (4,1) both meet l at (4,0): 0.5 falls between them and gives that point.
            var component = Solve("TwnThruPtsCrv", "C=@l", "P=0,0,0", "P=4,0,0", "P=4,1,0", "P=8,0,0", "F=0.5");

            Near(new[] { P(4, 0) }, Points(component));
        }

        [Fact]
        public void TweenTwoPointsOnCurveMeasuresAlongTheCurve()
        {
            // (10,10) to the point closest to (2,1), (2,0): 18 long; a quarter is 4.5 down from (10,10).
            var component = Solve("Twn2PtsCrv", "C=@pl", "A=10,10,0", "B=2,1,0", "F=0.25");

            // 10 − 4.5 leaves the point at y = 5.5 on the side x = 10.
            Near(new[] { P(10, 5.5) }, Points(component));
        }

        [Fact]
        public void TweenTwoPointsOnCurveOfPointsAtOneSpot()
        {
            var component = Solve("Twn2PtsCrv", "C=@l", "A=4,0,0", "B=4,1,0", "F=0.5");

            // Unlike Twn2PlnsCrv with planes at one spot, points at one spot give that point with
            // no warning.
            Near(new[] { P(4, 0) }, Points(component));
        }

        [Fact]
        public void PinchNSpreadPullsThePointsInsideTheRadius()
        {
            // (2,0,0): 2 of 4 from the location, falloff 1 - 2/4, half strength: moved 0.25 of the way.
            var component = Runner.Solve("P'n'S", "P=2,0,0", "P=5,0,0", "P=0,3,0", "L=0,0,0", "R=4", "S=0.5");

            // (5,0) lies outside the radius and does not move; (0,3) is 3 of 4 away, falloff 0.25,
            // and at half strength it moves 0.125 of 3, to 2.625.
            Near(new[] { P(1.5, 0), P(5, 0), P(0, 2.625) }, Points(component));
        }

        // ----- Twisted Box -----

        [Fact]
        public void TwistedBoxCurveSpansRectanglesInTheCurveFrames()
        {
            // Along the quarter arc the frames face along the tangent, x towards the centre, y up.
            var component = Solve("TBoxCrv", "C=@a", "t=0", "t=1");

            var box = Assert.Single(component.Items<Point3d[]>(0));
            // The default rectangle runs 0.5 either side of the curve: across x at (5,0) and
            // across y at (0,5), with z from −0.5 to 0.5.
            Corners(Ring(-0.5, 4.5, 0, 5.5, 0).Concat(Ring(0.5, 4.5, 0, 5.5, 0))
                .Concat(Ring(-0.5, 0, 4.5, 0, 5.5)).Concat(Ring(0.5, 0, 4.5, 0, 5.5)).ToArray(), box);
        }

        [Fact]
        public void TwistedBoxCurveVariableSizesEachRectangle()
        {
            // X 0 To 1 at the start and 0 To 2 at the end run towards the centre from the curve,
            // and Y −1 To 1 spans z from −1 to 1.
            var component = Solve("TBoxCrvVar", "C=@a", "t=0", "t=1", "X=0 To 1", "X=0 To 2", "Y=-1 To 1", "#5=0", "#6=0");

            var box = Assert.Single(component.Items<Point3d[]>(0));
            // At (5,0), x runs 5 in to 4; at (0,5), y runs 5 in to 3.
            Corners(Ring(-1, 4, 0, 5, 0).Concat(Ring(1, 4, 0, 5, 0))
                .Concat(Ring(-1, 0, 3, 0, 5)).Concat(Ring(1, 0, 3, 0, 5)).ToArray(), box);
        }

        [Fact]
        public void OlderTwistedBoxCurveVariableTakesASingleParameter()
        {
            // The older component takes one t and one size for each of X and Y, and still returns
            // one box.
            var component = Solve("TwistedBoxCurveVariable_OBSOLETE", "C=@a", "t=0.5", "X=2", "Y=1", "R=0");
            Assert.Single(component.Items<Point3d[]>(0));
        }

        [Fact]
        public void TwistedBoxPipeRunsAlongTheInsideOfThePipe()
        {
            // Flipped, u runs up the pipe; v quarters go round it.
            var component = Solve("TBoxPipe", "S=@cy", "F=true", "u=0", "u=0.3", "v¹=0", "v²=0.25", "v³=0.5", "v⁴=0.75");

            // u 0 and 0.3 of the 10 high pipe give z 0 and 3; v quarters put the corner lines at
            // (1,0), (0,1), (−1,0) and (0,−1).
            Corners(Ring(0, 1, 0, 0, 1, -1, 0, 0, -1).Concat(Ring(3, 1, 0, 0, 1, -1, 0, 0, -1)).ToArray(), Box(component));
        }

        [Fact]
        public void TwistedBoxPipeVariableTakesEachCornerLineItsOwnParameters()
        {
            var component = Solve("TBoxPipeVar", "S=@cy", "F=true", "u¹=0", "u¹=0.5", "u²=0", "u²=0.2", "u³=0", "u³=0.2",
                "u⁴=0", "u⁴=0.2", "v¹=0", "v²=0.25", "v³=0.5", "v⁴=0.75");

            // The first corner line runs to u 0.5, z = 5; the other three stop at u 0.2, z = 2, so
            // the top ring is skewed.
            Corners(Ring(0, 1, 0, 0, 1, -1, 0, 0, -1).Concat(new[] { P(1, 0, 5), P(0, 1, 2), P(-1, 0, 2), P(0, -1, 2) }).ToArray(),
                Box(component));
        }

        [Fact]
        public void TwistedBoxSweepCutsTheRailsAtTheSameLengths()
        {
            var component = Solve("TBoxSweep", "R¹=@r1", "R²=@r2", "R³=@r3", "R⁴=@r4", "t=0", "t=0.3", "t=1");

            // Three cut parameters give two boxes; the first spans z 0 to 3 on the 10 high rails.
            Assert.Equal(2, component.Items<Point3d[]>(0).Count);
            Corners(Ring(0, -1, -1, 1, -1, 1, 1, -1, 1).Concat(Ring(3, -1, -1, 1, -1, 1, 1, -1, 1)).ToArray(), Box(component));

            // Rails up z 0..10 then 10..40: half the length is at z 20, the domain middle at z 10,
            // which only Weighted reads.
            PolylineCurve Uneven(double x, double y) => new PolylineCurve(new[] { P(x, y, 0), P(x, y, 10), P(x, y, 40) });
            var doc = Solved.Doc(("u1", Uneven(-1, -1)), ("u2", Uneven(1, -1)), ("u3", Uneven(1, 1)), ("u4", Uneven(-1, 1)));
            // The current and the older sweep must agree on both the even and the weighted
            // reading.
            foreach (var name in new[] { "TBoxSweep", "TwistedBoxSweep_OBSOLETE_2" })
            {
                var even = Runner.Solve(name, doc, "R¹=@u1", "R²=@u2", "R³=@u3", "R⁴=@u4", "t=0", "t=0.5");
                var weighted = Runner.Solve(name, doc, "R¹=@u1", "R²=@u2", "R³=@u3", "R⁴=@u4", "t=0", "t=0.5", "W=true");
                // Without W, t = 0.5 is half the 40 long rail, at z = 20; with W it is the
                // polyline's middle parameter 1, the vertex at z = 10.
                Assert.Equal(20, Box(even).Max(p => p.Z), 9);
                Assert.Equal(10, Box(weighted).Max(p => p.Z), 9);
            }
        }

        [Fact]
        public void TwistedBoxSweepVariableCutsEachRailAtItsOwnLengths()
        {
            var component = Solve("TBoxSweepVar", "R¹=@r1", "R²=@r2", "R³=@r3", "R⁴=@r4",
                "t¹=0", "t¹=0.5", "t²=0", "t²=0.2", "t³=0", "t³=0.2", "t⁴=0", "t⁴=0.2");

            // Rail 1 is cut at 0.5 of 10, z = 5, and the other rails at 0.2, z = 2.
            Corners(Ring(0, -1, -1, 1, -1, 1, 1, -1, 1).Concat(new[] { P(-1, -1, 5), P(1, -1, 2), P(1, 1, 2), P(-1, 1, 2) }).ToArray(),
                Box(component));
        }

        [Fact]
        public void TwistedBoxTubeSpansFromTheRadiusInwardsByTheThickness()
        {
            // One box: a quarter turn round the line up z, from radius 2 in to radius 1, 0 to 10 high.
            var component = Solve("TBoxTube", "C=@v", "R=2", "T=1", "u=0", "u=1", "v=0", "v=0.25", "w=0", "w=1");

            var box = Box(component);
            double Radius(Point3d p) => Math.Sqrt(p.X * p.X + p.Y * p.Y);
            // Rounding to nine places lets the radii be compared exactly: four corners on the
            // inner radius 1 and four on the outer radius 2.
            Assert.Equal(new[] { 1.0, 1, 1, 1, 2, 2, 2, 2 }, box.Select(p => Math.Round(Radius(p), 9)).OrderBy(r => r));
            Assert.Equal(new[] { 0.0, 0, 0, 0, 10, 10, 10, 10 }, box.Select(p => Math.Round(p.Z, 9)).OrderBy(z => z));
            // The corners below z = 1 with radius above 1.5 are the two outer ones at the bottom.
            var outerBottom = box.Where(p => p.Z < 1 && Radius(p) > 1.5).Select(p => new Vector3d(p)).ToArray();
            // v 0 to 0.25 is a quarter turn, so those two corners lie 90 degrees apart about the z
            // axis.
            Assert.Equal(Math.PI / 2, Vector3d.VectorAngle(outerBottom[0], outerBottom[1]), 9);
        }

        [Fact]
        public void OlderTwistedBoxTubesPutTheBoxCornersOnTheSections()
        {
            // Sections at z 0, 1 and 10: the first box spans 0..1 and the second 1..10.
            foreach (var (name, size) in new[] { ("TwistedBoxTube_OBSOLETE", "D=4"), ("TwistedBoxTube_OBSOLETE_2", "D=4"),
                ("TwistedBoxTube_OBSOLETE_3", "R=2"), ("TwistedBoxTube_OBSOLETE_4", "R=2") })
            {
                // Three u values, 0, 0.1 and 1, cut the 10 high line into two boxes.
                var component = Solve(name, "C=@v", size, "T=1", "u=0", "u=0.1", "u=1", "v=0", "v=0.25", "w=0", "w=1");
                Assert.Equal(new[] { 0.0, 0, 0, 0, 1, 1, 1, 1 }, Box(component).Select(p => Math.Round(p.Z, 9)).OrderBy(z => z));
                Assert.Equal(new[] { 1.0, 1, 1, 1, 10, 10, 10, 10 }, Box(component, 1).Select(p => Math.Round(p.Z, 9)).OrderBy(z => z));
            }
        }

        [Fact]
        public void ThickenTwistedBoxLayersEachFaceInwards()
        {
            // Half thickness: the inner box is the 0..4 box scaled by 0.5 about its centre.
            var component = Solve("ThickTBox", "TB=@b", "T=0.5", "w=0", "w=1");

            // b has six faces, and six boxes come back.
            Assert.Equal(6, component.Items<Point3d[]>(0).Count);
            // The first box runs from b's bottom face at z = 0 up to the inner square 1..3 at z =
            // 1, half of the 2 from face to centre.
            Corners(Ring(0, 0, 0, 4, 0, 4, 4, 0, 4).Concat(Ring(1, 1, 1, 3, 1, 3, 3, 1, 3)).ToArray(), Box(component));
        }

        // ----- Rules and branches -----

        [Fact]
        public void AlignCurveSeamsSnapsToCornersAndLeavesOpenCurves()
        {
            // The seam parameter 1.2 of sq is (10,2); snapped, the nearest corner (10,0).
            var component = Solve("AliCrvSeams", "C=@sq", "C=@l", "t=1.2", "S=true");

            // Snapping puts sq's seam on (10,0), the corner 2 from (10,2).
            Near(new[] { P(10, 0), P(10, 0) }, Points(component, 1));
            Assert.Equal(new[] { true, false }, component.Items<bool>(2));
            // The open line reports false and raises one remark, not an error.
            Assert.StartsWith("Curve set includes open curves", Assert.Single(component.RuntimeMessages(GH_RuntimeMessageLevel.Remark)));
        }

        [Fact]
        public void OpenCurveNormalizedLengthsAndTooLongOpenings()
        {
            var normalized = Solve("OpnCrv", "C=@l", "L=0.25", "N=true");
            // N = true reads 0.25 as a fraction of the 10 long line, 2.5 from each end.
            Near(P(2.5, 0), normalized.Items<Curve>(0)[0].PointAtStart);
            Near(P(7.5, 0), normalized.Items<Curve>(0)[0].PointAtEnd);

            // 5 from each end of a 10 long line leaves nothing, so a remark is raised and the
            // curve output is null.
            var tooLong = Solve("OpnCrv", "C=@l", "L=5");
            Assert.StartsWith("Opening length shouldn't be larger", Assert.Single(tooLong.RuntimeMessages(GH_RuntimeMessageLevel.Remark)));
            Assert.Null(tooLong.Items<Curve>(0)[0]);
        }

        [Fact]
        public void PlaneTrimCurveFlipsMissesAndOverlaps()
        {
            var flipped = Assert.Single(Solve("PlnTrimCrv", "C=@c", "Pl=0,0,0;0,1,0;0,0,1", "F=true").Items<Curve>(0));
            // Flipped, the half through (−5,0) is kept, and that point lies halfway along it.
            Near(P(-5, 0), flipped.PointAtNormalizedLength(0.5));

            // sq lies in z = 0, and the plane through (0,0,5) gives no intersection.
            var missed = Solve("PlnTrimCrv", "C=@sq", "Pl=0,0,5");
            Assert.Equal("Plane does not intersect the curve.", Assert.Single(missed.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
            Assert.False(missed.Items<bool>(2)[0]);

            // The left side of sq lies in the plane x = 0: one overlap, from its start at t = 3; all of sq is kept.
            var overlap = Solve("PlnTrimCrv", "C=@sq", "Pl=0,0,0;0,1,0;0,0,1");
            // sq's vertices put one unit of domain per side: (5,0) to (10,0) is 0..1, and the left
            // side from (0,10) starts at 3.
            Near(new[] { 3.0 }, Numbers(overlap, 1));
            // sq's full perimeter is 4 × 10 = 40.
            Assert.Equal(40, Assert.Single(overlap.Items<Curve>(0)).GetLength(), 9);
        }

        [Fact]
        public void PointsTrimCurveParametersOverridePointsAndFlipKeepsTheOthers()
        {
            // The parameters 3 and 6 replace the point, giving 0..3, 3..6 and 6..10; flipped, the
            // middle piece is kept instead of the outer two.
            var component = Solve("PtsTrimCrv", "C=@l", "P=1,0,0", "t=3", "t=6", "F=true");
            Near(new[] { new Interval(3, 6) }, component.Items<Interval>(1));

            // (20,0,0) lies past the end of l: a warning is given and the whole 0..10 is returned.
            var uncut = Solve("PtsTrimCrv", "C=@l", "P=20,0,0");
            Assert.Equal("Points do not intersect the curve.", Assert.Single(uncut.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
            Near(new[] { new Interval(0, 10) }, uncut.Items<Interval>(1));
        }

        [Fact]
        public void CurveLengthAtSnapsTheSeamToTheStartAndNormalizes()
        {
            // (6,0,0) is nearest to (5,0,0), the circle's seam, which is read as the start: length
            // 0, not the full 10π.
            Near(new[] { 0.0 }, Numbers(Solve("CrvLenAt", "C=@c", "P=6,0,0"), 0));
            // A parameter overrides the point: 1.5 is halfway up the second side, 15 of 20.
            Near(new[] { 0.75 }, Numbers(Solve("CrvLenAt", "C=@pl", "P=0,0,0", "t=1.5", "N=true"), 0));
        }

        [Fact]
        public void CurveMiddlePointOfTheDomainDiffersFromTheLength()
        {
            // (0,0) (10,0) (10,30): the domain middle is the corner, the length middle 10 up.
            var doc = Solved.Doc(("u", Polyline(0, 0, 10, 0, 10, 30)));
            var byLength = Runner.Solve("CrvMidPt", doc, "C=@u");
            var byDomain = Runner.Solve("CrvMidPt", doc, "C=@u", "E=true");

            // By length, the middle is 20 of 40, that is 10 past the corner; by domain, parameter
            // 1 of 0..2 is the corner itself, 10 along.
            Near(P(10, 10), Points(byLength)[0]);
            Near(new[] { 20.0 }, Numbers(byLength, 3));
            Near(P(10, 0), Points(byDomain)[0]);
            Near(new[] { 10.0 }, Numbers(byDomain, 3));
        }

        [Fact]
        public void IsCurveKinkyCountsEverySegmentOfAClosedCurve()
        {
            var component = Solve("CrvKinky", "C=@sq", "C=@c");

            // The circle is smooth all round; sq gives five, including the join at its seam (5,0).
            Assert.Equal(new[] { true, false }, component.Items<bool>(0));
            Assert.Equal(new[] { 5, 0 }, component.Items<int>(1));
            // Only the first five values are sq's: the corners lie 5, 15, 25 and 35 along, and the
            // seam lies at 40.
            Near(new[] { 5.0, 15, 25, 35, 40 }, component.Items<double>(2).Take(5).ToArray());
        }

        [Fact]
        public void PointDivideCurveTargetLengthDivisionTypesAndLimits()
        {
            // 10 / 2.6 = 3.85: floor lengths take 4 pieces, ceiling lengths 3.
            Near(new[] { 2.5 }, Numbers(Solve("PtDivCrvTarg", "C=@l", "T=2.6", "D=1"), 3));
            // Three pieces of 10/3 ≈ 3.333 each.
            Near(new[] { 10 / 3.0 }, Numbers(Solve("PtDivCrvTarg", "C=@l", "T=2.6", "D=2"), 3));

            // T = 20 is longer than l and D = 5 is also given; two warnings follow, only the end
            // points come back and the flag is false.
            var wrong = Solve("PtDivCrvTarg", "C=@l", "T=20", "D=5");
            Assert.Equal(2, wrong.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Count);
            Near(new[] { P(0, 0), P(10, 0) }, Points(wrong));
            Assert.False(wrong.Items<bool>(4)[0]);
        }

        [Fact]
        public void PointDivideCurveTargetLengthCeilingIsNeverShorterThanTheTarget()
        {
            // Target 6 of 10: half would be shorter, so ceiling takes the whole curve.
            Near(new[] { 10.0 }, Numbers(Solve("PtDivCrvTarg", "C=@l", "T=6", "D=2"), 3));
        }

        [Fact]
        public void TweenThroughPointsOnCurveEqualizedAndIndexFactors()
        {
            // The shared inputs are pl with the points (0,0), (2,0) and (10,10), giving the pairs
            // 2 and 18 long.
            string[] points = { "C=@pl", "P=0,0,0", "P=2,0,0", "P=10,10,0" };

            // Equalized: 0.25 of the whole 20 from (0,0) to (10,10), whatever the points between.
            Near(new[] { P(5, 0) }, Points(Solve("TwnThruPtsCrv", points.Concat(new[] { "F=0.25", "E=true" }).ToArray())));
            // Index factors: 1.5 is halfway from (2,0) to (10,10); factors outside clamp to the ends.
            var indexed = Solve("TwnThruPtsCrv", points.Concat(new[] { "F=1.5", "F=-1", "F=3", "N=false" }).ToArray());
            // 1.5 is 9 along the 18 long pair: 8 to the corner (10,0), then 1 up; −1 and 3 clamp
            // to the first and last points.
            Near(new[] { P(10, 1), P(0, 0), P(10, 10) }, Points(indexed));
        }

        [Fact]
        public void TweensOnCurveWarnOnWeightedLinesAndNeedTwoItems()
        {
            var weighted = Solve("TwnConPtsCrv", "C=@pl", "P=0,0,0", "P=10,10,0", "W=true");
            // pl is degree 1, so asking for weighting raises this warning.
            Assert.StartsWith("Linear and degree 1 curves cannot be weighted", Assert.Single(weighted.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));

            var single = Solve("TwnConPlnsCrv", "C=@pl", "Pl=0,0,0");
            // One plane makes no pair; an error is raised and no planes come out.
            Assert.StartsWith("Tween Consecutive Planes requires atleast two planes", Assert.Single(single.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
            Assert.Empty(single.Items<Plane>(0));
        }

        [Fact]
        public void CurveFramePointsAndBoxesRejectTooManyValues()
        {
            var coil = Solve("CrvCoilPts", "C=@v", "t=0", "R=0", "R=90");
            // One t with two rotation values gives this error.
            Assert.Equal("You cannot supply more rotation than {t} curve division parameters.", Assert.Single(coil.RuntimeMessages(GH_RuntimeMessageLevel.Error)));

            var box = Solve("TBoxCrv", "C=@v", "X=1 To 1");
            // An X domain of zero width has no size, so an error is raised.
            Assert.Equal("Size X domain start and end cannot be the same number.", Assert.Single(box.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
        }

        [Fact]
        public void PinchNSpreadSpreadsWithNegativeStrengthAndKeepsAnchors()
        {
            // Spread: pushed towards the radius, from (2,0) half way to (4,0).
            Near(new[] { P(3, 0) }, Points(Runner.Solve("P'n'S", "P=2,0,0", "L=0,0,0", "R=4", "S=-1")));
            // The anchor at (2,0,0) pins that point: it stays put, though without A it would move
            // to (1.5,0).
            Near(new[] { P(2, 0) }, Points(Runner.Solve("P'n'S", "P=2,0,0", "L=0,0,0", "R=4", "S=0.5", "A=2,0,0")));
        }
    }
}
