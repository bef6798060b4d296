/*
 * Solves components against shared hand-built geometry and checks results that can be traced by
 * hand. Most tests go through the local Solve, which binds the one Doc, so inputs such as C=@l0
 * name its curves and surfaces. Ends compares the count and the start and end points of every
 * output curve in order, so a test pins both where tweens land and which order they come in. Near
 * uses a 1e-6 tolerance unless a fitted result needs a wider one. Messages collects runtime
 * messages of every level, so mistake tests fix both the wording and the number of messages.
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
    /// The components that tween, slide, map and scale curves, points and
    /// planes (subcategories Curve, Number, Transform, Plane and Point), on lines and arcs whose
    /// results can be worked out by hand.
    /// </summary>
    public class SurfaceBasedCurveTests
    {
        /// <summary>
        /// cos 45° = sin 45°, the components of a unit vector at 45° in the XY plane.
        /// </summary>
        private static readonly double R45 = Math.Sqrt(0.5);

        private static Point3d Pt(double x, double y, double z = 0) => new Point3d(x, y, z);

        private static Curve Line(Point3d a, Point3d b) => new LineCurve(a, b);

        /// <summary>A point at radius r and angle (degrees) in the XY plane, at height z.</summary>
        private static Point3d Polar(double r, double degrees, double z = 0) =>
            Pt(r * Math.Cos(degrees * Math.PI / 180), r * Math.Sin(degrees * Math.PI / 180), z);

        /// <summary>
        /// A quarter arc of radius r about the origin in the XY plane, from 0° through 45° to 90°.
        /// The guides g1 and g2 are this arc at radius 10 and 12.
        /// </summary>
        private static Curve Quarter(double r) => new ArcCurve(new Arc(Polar(r, 0), Polar(r, 45), Polar(r, 90)));

        /// <summary>
        /// A closed square from the origin, of area 4 when size is 2.
        /// </summary>
        private static Curve Square(double size) => new PolylineCurve(new[] { Pt(0, 0), Pt(size, 0), Pt(size, size), Pt(0, size), Pt(0, 0) });

        /// <summary>
        /// Lines along X at y = 0, 4 and 8 (the last raised to z = 2); radial lines r 10..12 at 0°,
        /// 45° and 90° with quarter arcs of radius 10 and 12 as guides; vertical lines on a cylinder
        /// of radius 5 and height 10 at 0°, 90° and 180°; a 10 x 10 and a 20 x 10 plane surface.
        /// </summary>
        private static readonly File3dm Doc = Solved.Doc(
            ("l0", Line(Pt(0, 0), Pt(10, 0))), ("l1", Line(Pt(0, 4), Pt(10, 4))), ("l2", Line(Pt(0, 8, 2), Pt(10, 8, 2))),
            ("ra", Line(Polar(10, 0), Polar(12, 0))), ("rm", Line(Polar(10, 45), Polar(12, 45))),
            ("rb", Line(Polar(10, 90), Polar(12, 90))), ("rb3", Line(Polar(10, 90), Polar(13, 90))),
            ("g1", Quarter(10)), ("g2", Quarter(12)),
            ("v0", Line(Polar(5, 0), Polar(5, 0, 10))), ("v90", Line(Polar(5, 90), Polar(5, 90, 10))),
            ("v180", Line(Polar(5, 180), Polar(5, 180, 10))),
            ("cyl", new Cylinder(new Circle(Plane.WorldXY, 5), 10).ToNurbsSurface()),
            ("srf", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10))),
            ("srf20", new PlaneSurface(Plane.WorldXY, new Interval(0, 20), new Interval(0, 10))),
            ("rect", new Rectangle3d(Plane.WorldXY, 4, 2).ToNurbsCurve()), ("rect10", new Rectangle3d(Plane.WorldXY, 10, 10).ToNurbsCurve()),
            ("diag", Line(Pt(0, 0), Pt(10, 10))), ("sq", Square(2)), ("open", Line(Pt(0, 0), Pt(2, 2))),
            ("box", new Box(Plane.WorldXY, new Interval(0, 2), new Interval(0, 3), new Interval(0, 4)).ToBrep()));

        private static GH_Component Solve(string name, params string[] inputs) => Runner.Solve(name, Doc, inputs);

        /// <summary>
        /// The default tolerance is 1e-6. The net curves and the area shapes are fitted, so they
        /// pass a wider tolerance.
        /// </summary>
        private static void Near(Point3d expected, Point3d actual, double tolerance = 1e-6) =>
            Assert.True(expected.DistanceTo(actual) <= tolerance, $"expected {expected}, got {actual}");

        private static void Near(Vector3d expected, Vector3d actual) =>
            Assert.True((expected - actual).Length <= 1e-6, $"expected {expected}, got {actual}");

        /// <summary>Each curve of output 0 by its end points, in order.</summary>
        private static void Ends(GH_Component component, params Point3d[] startEnd)
        {
            var curves = component.Items<Curve>(0);
            // The curve count must be half the number of points given, so a missing or extra tween
            // fails here before any point is compared.
            Assert.Equal(startEnd.Length / 2, curves.Count);
            for (int i = 0; i < curves.Count; i++)
            {
                Near(startEnd[2 * i], curves[i].PointAtStart);
                Near(startEnd[2 * i + 1], curves[i].PointAtEnd);
            }
        }

        /// <summary>
        /// Collects messages of every level, so an Assert.Equal against this list also fails on any
        /// extra warning or remark.
        /// </summary>
        private static string[] Messages(GH_Component component) =>
            component.AllRuntimeMessages.Select(m => m.Value).ToArray();

        [Fact]
        public void TweenTwoCurvesTakesTheLoftAcrossAtTheFactor()
        {
            // l0 lies on y = 0 and l1 on y = 4, so factor 0.25 gives a line at y = 1 along its
            // whole length.
            Ends(Solve("Twn2Crvs", "A=@l0", "B=@l1", "F=0.25"), Pt(0, 1), Pt(10, 1));
        }

        [Fact]
        public void TweenTwoCurvesKeepsCurvesThatDegreeTwelveCannotRefit()
        {
            // R=12 asks for a degree-twelve refit that two-point lines cannot take. The tween is
            // kept as it is, still at y = 1.
            Ends(Solve("Twn2Crvs", "A=@l0", "B=@l1", "F=0.25", "R=12"), Pt(0, 1), Pt(10, 1));
        }

        [Fact]
        public void TweenConsecutiveCurvesTweensEachPair()
        {
            // The pairs (l0,l1) and (l1,l2) are each met at 0.5: y = (0+4)/2 = 2, then y = (4+8)/2
            // = 6 with z = (0+2)/2 = 1.
            Ends(Solve("TwnConCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0.5"), Pt(0, 2), Pt(10, 2), Pt(0, 6, 1), Pt(10, 6, 1));
        }

        [Fact]
        public void TweenConsecutiveCurvesKeepsCurvesThatDegreeTwelveCannotRefit()
        {
            Ends(Solve("TwnConCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0.5", "R=12"), Pt(0, 2), Pt(10, 2), Pt(0, 6, 1), Pt(10, 6, 1));
        }

        [Fact]
        public void TweenThroughCurvesSpreadsNormalizedFactorsOverTheSet()
        {
            // N=true spreads the factors over both spans. 0.25 is halfway through the first span
            // and 0.75 halfway through the second, giving the same tweens as the consecutive pairs
            // at 0.5.
            Ends(Solve("TwnThruCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0.25", "F=0.75", "N=true"),
                Pt(0, 2), Pt(10, 2), Pt(0, 6, 1), Pt(10, 6, 1));
        }

        [Fact]
        public void TweenThroughCurvesClampsFactorsPastTheEndsOfACurvedTween()
        {
            // Without normalizing, factors read as curve indices 0 to 2. So -0.5 stops at l0 and
            // 2.5 at l2, even with the curved I=1 tween.
            Ends(Solve("TwnThruCrvs", "C=@l0", "C=@l1", "C=@l2", "F=-0.5", "F=2.5", "N=false", "I=1"),
                Pt(0, 0), Pt(10, 0), Pt(0, 8, 2), Pt(10, 8, 2));
        }

        [Fact]
        public void TweenThroughCurvesKeepsCurvesThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            // P=1 and R=12 each ask for a rebuild the lines cannot take; either way the tweens
            // match the unchanged ones.
            foreach (var setting in new[] { "P=1", "R=12" })
            {
                Ends(Solve("TwnThruCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0.25", "F=0.75", "N=true", setting),
                    Pt(0, 2), Pt(10, 2), Pt(0, 6, 1), Pt(10, 6, 1));
            }
        }

        [Fact]
        public void SlideCurveAlongCurveTurnsTheCurveWithTheGuide()
        {
            // ra runs from radius 10 to 12 at 0°. Halfway along the quarter guide g1 it lands at
            // 45°, turned with the guide so it still points outward.
            var component = Solve("SlideCrvCrv", "C=@ra", "G¹=@g1", "F=0.5");
            Ends(component, Polar(10, 45), Polar(12, 45));
        }

        [Fact]
        public void SlideCurveAlongCurveReportsTooFewSamplePoints()
        {
            // One sample point is too few for the curve degree, so the slide stops with this
            // single message.
            var component = Solve("SlideCrvCrv", "C=@ra", "G¹=@g1", "F=0.5", "P=1");
            Assert.Equal(new[] { "Point Sample must be greater than the curve degree." }, Messages(component));
        }

        [Fact]
        public void TweenTwoCurvesAlongCurveFollowsTheGuide()
        {
            // ra at 0° and rb at 90°, both 2 long, are met halfway along g1 at 45°.
            Ends(Solve("Twn2CrvsCrv", "A=@ra", "B=@rb", "G¹=@g1", "F=0.5"), Polar(10, 45), Polar(12, 45));
        }

        [Fact]
        public void TweenTwoCurvesAlongCurveReportsTooFewSamplePoints()
        {
            var component = Solve("Twn2CrvsCrv", "A=@ra", "B=@rb", "G¹=@g1", "F=0.5", "P=1");
            Assert.Equal(new[] { "Point Sample count is too low for the curve degree." }, Messages(component));
        }

        [Fact]
        public void TweenConsecutiveCurvesAlongCurveTweensEachPairOnTheGuide()
        {
            // Radial lines at 0°, 45° and 90° form two pairs, each met halfway at 22.5° and 67.5°.
            Ends(Solve("TwnConCrvsCrv", "C=@ra", "C=@rm", "C=@rb", "G¹=@g1", "F=0.5"),
                Polar(10, 22.5), Polar(12, 22.5), Polar(10, 67.5), Polar(12, 67.5));
        }

        [Fact]
        public void TweenConsecutiveCurvesAlongCurveKeepsCurvesTooShortToSample()
        {
            // With P=1 this component still returns both tweens, unlike the slide and two-curve
            // components above, which report the low sample count.
            Ends(Solve("TwnConCrvsCrv", "C=@ra", "C=@rm", "C=@rb", "G¹=@g1", "F=0.5", "P=1"),
                Polar(10, 22.5), Polar(12, 22.5), Polar(10, 67.5), Polar(12, 67.5));
        }

        [Fact]
        public void TweenThroughCurvesAlongCurveSpreadsFactorsOverTheGuide()
        {
            // Normalized over the two spans from 0° to 90°, 0.25 lands at 22.5° and 0.75 at 67.5°.
            Ends(Solve("TwnThruCrvsCrv", "C=@ra", "C=@rm", "C=@rb", "G¹=@g1", "F=0.25", "F=0.75", "N=true"),
                Polar(10, 22.5), Polar(12, 22.5), Polar(10, 67.5), Polar(12, 67.5));
        }

        [Fact]
        public void TweenThroughCurvesAlongCurveClampsFactorsToTheEndCurves()
        {
            // 1.5 stops at the last line (90°) and -0.5 at the first (0°), in the order the
            // factors are given. E=true and the obsolete component give the same ends.
            Ends(Solve("TwnThruCrvsCrv", "C=@ra", "C=@rm", "C=@rb", "G¹=@g1", "F=1.5", "F=-0.5", "N=true"),
                Polar(10, 90), Polar(12, 90), Polar(10, 0), Polar(12, 0));
            Ends(Solve("TwnThruCrvsCrv", "C=@ra", "C=@rm", "C=@rb", "G¹=@g1", "F=1.5", "F=-0.5", "N=true", "E=true"),
                Polar(10, 90), Polar(12, 90), Polar(10, 0), Polar(12, 0));
            Ends(Solve("TweenThroughCurvesAlongCurve_OBSOLETE_6", "C=@ra", "C=@rm", "C=@rb", "G¹=@g1", "F=1.5", "F=-0.5", "N=true", "E=true"),
                Polar(10, 90), Polar(12, 90), Polar(10, 0), Polar(12, 0));
        }

        [Fact]
        public void TweenThroughCurvesAlongCurveKeepsCurvesTooShortToSample()
        {
            Ends(Solve("TwnThruCrvsCrv", "C=@ra", "C=@rm", "C=@rb", "G¹=@g1", "F=0.25", "F=0.75", "N=true", "P=1"),
                Polar(10, 22.5), Polar(12, 22.5), Polar(10, 67.5), Polar(12, 67.5));
        }

        [Fact]
        public void TweenTwoCurvesOnSurfaceTweensInTheSurfaceParameters()
        {
            // v0 and v90 stand on the radius-5 cylinder at 0° and 90°. Tweening in surface
            // parameters keeps the result on the cylinder at 45°. A straight blend of their bases
            // would sit at (2.5,2.5), only about 3.54 from the axis.
            Ends(Solve("Twn2CrvsSrf", "A=@v0", "B=@v90", "S=@cyl", "F=0.5"), Polar(5, 45), Polar(5, 45, 10));
        }

        [Fact]
        public void TweenTwoCurvesOnSurfaceKeepsCurvesThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            // Neither setting can change a straight line, so the tween still stands at 45° from
            // height 0 to 10.
            foreach (var setting in new[] { "P=1", "R=12" })
            {
                Ends(Solve("Twn2CrvsSrf", "A=@v0", "B=@v90", "S=@cyl", "F=0.5", setting), Polar(5, 45), Polar(5, 45, 10));
            }
        }

        [Fact]
        public void TweenConsecutiveCurvesOnSurfaceStaysOnTheCylinder()
        {
            // The pairs 0°–90° and 90°–180° are each met halfway, at 45° and 135°, and stay on the
            // cylinder.
            Ends(Solve("TwnConCrvsSrf", "C=@v0", "C=@v90", "C=@v180", "S=@cyl", "F=0.5"),
                Polar(5, 45), Polar(5, 45, 10), Polar(5, 135), Polar(5, 135, 10));
        }

        [Fact]
        public void TweenConsecutiveCurvesOnSurfaceKeepsCurvesThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            foreach (var setting in new[] { "P=1", "R=12" })
            {
                Ends(Solve("TwnConCrvsSrf", "C=@v0", "C=@v90", "C=@v180", "S=@cyl", "F=0.5", setting),
                    Polar(5, 45), Polar(5, 45, 10), Polar(5, 135), Polar(5, 135, 10));
            }
        }

        [Fact]
        public void TweenThroughCurvesOnSurfaceStaysOnTheCylinder()
        {
            // Normalized over 0° to 180°, 0.25 and 0.75 give 45° and 135°.
            Ends(Solve("TwnThruCrvsSrf", "C=@v0", "C=@v90", "C=@v180", "S=@cyl", "F=0.25", "F=0.75", "N=true"),
                Polar(5, 45), Polar(5, 45, 10), Polar(5, 135), Polar(5, 135, 10));
        }

        [Fact]
        public void TweenThroughCurvesOnSurfaceClampsFactorsToTheEndCurves()
        {
            // With I=1, -0.5 and 1.5 stop at the first line (0°) and the last (180°). E=true and
            // the obsolete component agree.
            Ends(Solve("TwnThruCrvsSrf", "C=@v0", "C=@v90", "C=@v180", "S=@cyl", "F=-0.5", "F=1.5", "I=1"),
                Polar(5, 0), Polar(5, 0, 10), Polar(5, 180), Polar(5, 180, 10));
            Ends(Solve("TwnThruCrvsSrf", "C=@v0", "C=@v90", "C=@v180", "S=@cyl", "F=-0.5", "F=1.5", "I=1", "E=true"),
                Polar(5, 0), Polar(5, 0, 10), Polar(5, 180), Polar(5, 180, 10));
            Ends(Solve("TweenThroughCurvesOnSurface_OBSOLETE_5", "C=@v0", "C=@v90", "C=@v180", "S=@cyl", "F=-0.5", "F=1.5", "I=1", "E=true"),
                Polar(5, 0), Polar(5, 0, 10), Polar(5, 180), Polar(5, 180, 10));
        }

        [Fact]
        public void TweenThroughCurvesOnSurfaceKeepsCurvesThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            foreach (var setting in new[] { "P=1", "R=12" })
            {
                Ends(Solve("TwnThruCrvsSrf", "C=@v0", "C=@v90", "C=@v180", "S=@cyl", "F=0.25", "F=0.75", "N=true", setting),
                    Polar(5, 45), Polar(5, 45, 10), Polar(5, 135), Polar(5, 135, 10));
            }
        }

        [Fact]
        public void NetOnSurfaceWeavesCurvesAcrossTheSurface()
        {
            // U=4: two curves around u = 0.25 and two around u = 0.75, each from v just above 0 to
            // v just below 1, crossing at the middle of their strip.
            var curves = Solve("NetSrf", "S=@srf", "U=4", "V=2").Items<Curve>(0);
            // Four curves come out for U=4 on the 10 by 10 surface.
            Assert.Equal(4, curves.Count);
            double[] xs = { 2.5, 2.5, 7.5, 7.5 };
            for (int i = 0; i < 4; i++)
            {
                // On this 10-unit surface, v just above 0 and just below 1 show as y = 0.0001 and
                // 9.9999, so the tolerance is widened to 1e-5.
                Near(Pt(xs[i], 0.0001), curves[i].PointAtStart, 1e-5);
                Near(Pt(xs[i], 9.9999), curves[i].PointAtEnd, 1e-5);
                // Each curve must pass through the middle of its strip, (x, 5), where its pair
                // crosses.
                Assert.True(curves[i].ClosestPoint(Pt(xs[i], 5), out double t) && curves[i].PointAt(t).DistanceTo(Pt(xs[i], 5)) < 1e-5);
            }
        }

        [Fact]
        public void NetOnSurfaceWarnsWhenCountUIsBelowTwo()
        {
            var component = Solve("NetSrf", "S=@srf", "U=1", "V=2");
            // With U below two, the component warns and gives no curves.
            Assert.Equal("Count U must be at least 2.", component.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            Assert.Empty(component.Items<Curve>(0));
        }

        [Fact]
        public void ConstrainedAreaEllipseScalesTheRadiiToTheArea()
        {
            // Radii 1 : 2 and area 8: s² · 2π = 8.
            double s = Math.Sqrt(8 / (2 * Math.PI));
            // s = √(8/2π) ≈ 1.128, so the ellipse about the origin spans x ±1.128 and y ±2.257.
            // The fitted box is checked to 1e-4.
            var box = Solve("ConsAreaEli", "A=8", "x=1", "y=2").Items<Curve>(0).Single().GetBoundingBox(true);
            Near(Pt(-s, -2 * s), box.Min, 1e-4);
            Near(Pt(s, 2 * s), box.Max, 1e-4);
        }

        [Fact]
        public void ConstrainedAreaPolygonScalesThePolygonToTheArea()
        {
            // A square of area 8 inscribed in a circle: diagonals of 4.
            var polygon = Solve("ConsAreaPly", "S=4", "A=8", "x=1", "y=1").Items<Curve>(0).Single();
            // A square whose corners lie at radius ρ has area 2ρ², so area 8 gives ρ = 2. The
            // corners start on +X and run counterclockwise.
            Assert.True(polygon.TryGetPolyline(out Polyline p));
            Near(Pt(2, 0), p[0]);
            Near(Pt(0, 2), p[1]);
            Near(Pt(-2, 0), p[2]);
            Near(Pt(0, -2), p[3]);
        }

        [Fact]
        public void ParameterCurveDivideRectangleGivesIsocurvesAtTheFractions()
        {
            // rect is 4 by 2 at the origin. The y fractions 0.25 and 0.75 give lines across at y =
            // 0.5 and 1.5 in output 0. x = 0.5 gives one line up at x = 2 in output 1.
            var component = Solve("ParamCrvDivRec", "R=@rect", "x=0.5", "y=0.25", "y=0.75");
            Ends(component, Pt(0, 0.5), Pt(4, 0.5), Pt(0, 1.5), Pt(4, 1.5));
            var across = component.Items<Curve>(1).Single();
            Near(Pt(2, 0), across.PointAtStart);
            Near(Pt(2, 2), across.PointAtEnd);
        }

        [Fact]
        public void ParameterRectangleGridMakesCellsBetweenTheFractions()
        {
            // Fractions 0.5 to 1 on both sides make one cell 2 wide (half of 4) and 1 high (half
            // of 2).
            var component = Solve("ParamRecGrid", "R=@rect", "x=0.5", "x=1", "y=0.5", "y=1");
            var cell = component.Items<Rectangle3d>(0).Single();
            Assert.Equal(2, cell.Width, 9);
            Assert.Equal(1, cell.Height, 9);
            var points = component.Items<Point3d>(1);
            // The grid points run x first, then y within each x.
            Near(Pt(2, 1), points[0]);
            Near(Pt(2, 2), points[1]);
            Near(Pt(4, 1), points[2]);
            Near(Pt(4, 2), points[3]);
        }

        [Fact]
        public void ParameterRectangleIsocurveRunsEitherWay()
        {
            // D=true gives the line across at y = 0.25·2 = 0.5; D=false gives the line up at x =
            // 0.25·4 = 1.
            Ends(Solve("ParamRecIso", "R=@rect", "t=0.25", "D=true"), Pt(0, 0.5), Pt(4, 0.5));
            Ends(Solve("ParamRecIso", "R=@rect", "t=0.25", "D=false"), Pt(1, 0), Pt(1, 2));
        }

        [Fact]
        public void CurveGraphMapperMapsThroughTheGraphCurve()
        {
            // The diagonal maps X 0..1 onto Y 0..2 in proportion; 2 lies past the X axis and is clamped.
            var component = Solve("CrvGraphMap", "C=@diag", "R=@rect10", "V=0.25", "V=0.5", "V=2", "X=0,1", "Y=0,2");
            // 0.25 and 0.5 double to 0.5 and 1.0. 2 stops at the end of the Y range, 2.0, and only
            // it is flagged true in output 9.
            var mapped = component.Items<double>(0);
            Assert.Equal(new[] { 0.5, 1.0, 2.0 }, mapped.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { false, false, true }, component.Items<bool>(9));
        }

        [Fact]
        public void TweenConsecutivePlanesOnSurfaceTurnsAndMovesEachPair()
        {
            // Three planes on the cylinder at 0°, 90° and 180°, at heights 0, 10 and 0. Halfway
            // through each pair the origins are at 45° and 135° at height 5. The X axes, (1,0,0)
            // to (0,1,0) and then (0,1,0) to (-1,0,0), turn to the bisectors.
            var planes = Solve("TwnConPlnsSrf", "Pl=5,0,0", "Pl=0,5,10;0,1,0;-1,0,0", "Pl=-5,0,0;-1,0,0;0,-1,0", "S=@cyl", "F=0.5")
                .Items<Plane>(0);
            Assert.Equal(2, planes.Count);
            Near(Polar(5, 45, 5), planes[0].Origin);
            Near(new Vector3d(R45, R45, 0), planes[0].XAxis);
            Near(Polar(5, 135, 5), planes[1].Origin);
            Near(new Vector3d(-R45, R45, 0), planes[1].XAxis);
        }

        [Fact]
        public void TweenThroughPlanesOnSurfaceSpreadsFactorsOverTheSet()
        {
            // The normalized factors 0.25 and 0.75 fall halfway through each span, matching the
            // consecutive tween.
            var planes = Solve("TwnThruPlnsSrf", "Pl=5,0,0", "Pl=0,5,10;0,1,0;-1,0,0", "Pl=-5,0,0;-1,0,0;0,-1,0", "S=@cyl", "F=0.25", "F=0.75")
                .Items<Plane>(0);
            Near(Polar(5, 45, 5), planes[0].Origin);
            Near(Polar(5, 135, 5), planes[1].Origin);
            Near(new Vector3d(-R45, R45, 0), planes[1].XAxis);
        }

        [Fact]
        public void TweenThroughPlanesOnSurfaceEqualizesTwoPlanesOnAStraightPath()
        {
            // The two planes lie on the flat surface at (2,2) and (6,6). With the path straight
            // between them, 0.25 lands at x = 2 + 0.25·4 = 3.
            var planes = Solve("TwnThruPlnsSrf", "Pl=2,2,0", "Pl=6,6,0", "S=@srf", "E=true", "D=1", "I=0", "F=0.25").Items<Plane>(0);
            Assert.Equal(3, planes.Single().OriginX, 6);
        }

        [Fact]
        public void TweenTwoPlanesOnSurfaceBlendsTheSurfaceParametersAndTheRotation()
        {
            // A and B are the first pair of the consecutive test and give the same halfway plane.
            var plane = Solve("Twn2PlnsSrf", "A=5,0,0", "B=0,5,10;0,1,0;-1,0,0", "S=@cyl", "F=0.5").Items<Plane>(0).Single();
            Near(Polar(5, 45, 5), plane.Origin);
            Near(new Vector3d(R45, R45, 0), plane.XAxis);
        }

        [Fact]
        public void MapPointToSurfaceKeepsTheParametersAndTheHeight()
        {
            // (5,5) is the middle of the 10 by 10 srf, and the middle of the 20 by 10 srf20 is
            // (10,5). The height of 3 above the surface is kept.
            Near(Pt(10, 5, 3), Solve("MapPt2Srf", "P=5,5,3", "S=@srf", "T=@srf20").Items<Point3d>(0).Single());
        }

        [Fact]
        public void TweenConsecutivePointsOnSurfaceTweensInTheSurfaceParameters()
        {
            // Three points form two pairs, each tweened on the cylinder to 45° and 135° at height
            // 5.
            var points = Solve("TwnConPtsSrf", "P=5,0,0", "P=0,5,10", "P=-5,0,0", "S=@cyl", "F=0.5").Items<Point3d>(0);
            Assert.Equal(2, points.Count);
            Near(Polar(5, 45, 5), points[0]);
            Near(Polar(5, 135, 5), points[1]);
        }

        [Fact]
        public void PointSurfaceEdgeFindsTheNearestSide()
        {
            // (9,5) lies 1 from the side at x = 10. That edge runs from (10,0) to (10,10) and
            // comes out with index 1.
            var component = Solve("PtSrfEdge", "P=9,5,0", "S=@srf");
            Ends(component, Pt(10, 0), Pt(10, 10));
            Assert.Equal(1, component.Items<int>(1).Single());
        }

        [Fact]
        public void PointSurfaceEdgeFindsTheSeamOfACylinder()
        {
            // The cylinder's Brep has three edges; the point is nearest the seam side.
            var component = Solve("PtSrfEdge", "P=6,0,5", "S=@cyl");
            // (6,0,5) lies 1 from the seam, which rises from (5,0,0) to (5,0,10).
            Ends(component, Pt(5, 0), Pt(5, 0, 10));
        }

        [Fact]
        public void PointSurfaceSideMeasuresAlongTheNormal()
        {
            // (3,3,2) is 2 above the XY surface along its +Z normal. Output 0 is 1, output 1 true,
            // output 2 false, and output 3 is the distance 2.
            var component = Solve("PtSrfSide", "P=3,3,2", "S=@srf");
            Assert.Equal(1, component.Items<int>(0).Single());
            Assert.True(component.Items<bool>(1).Single());
            Assert.False(component.Items<bool>(2).Single());
            Assert.Equal(2, component.Items<double>(3).Single(), 9);
        }

        [Fact]
        public void ScaleToAreaScalesAClosedCurveFromTheOrigin()
        {
            // Going from area 4 to 16 is a factor of 4, so lengths scale by √4 = 2 about the
            // origin and the corner (2,2) moves to (4,4).
            var scaled = Solve("Scale2Area", "G=@sq", "A=16").Items<Curve>(0).Single().GetBoundingBox(true);
            Near(Pt(4, 4), scaled.Max);
        }

        [Fact]
        public void ScaleToVolumeScalesABrepFromTheOrigin()
        {
            // 2 x 3 x 4 = 24 scaled to 3: half size.
            var scaled = Solve("Scale2Vol", "G=@box", "V=3").Items<Brep>(0).Single().GetBoundingBox(true);
            // The volume factor is 3/24 = 1/8 and the length factor ∛(1/8) = 1/2, so the far
            // corner (2,3,4) moves to (1,1.5,2).
            Near(Pt(1, 1.5, 2), scaled.Max, 1e-6);
        }

        [Fact]
        public void TweenInterpolationTypesAndEqualizedFactors()
        {
            // Normal: a quadratic through the three lines at chord lengths 0, 4 and 4 + √20, read at
            // t = 2 (halfway to the second line): y = 2.04984, z = -0.21115.
            Ends(Solve("TwnConCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0.5", "I=1"),
                Pt(0, 2.0498447190, -0.2111456180), Pt(10, 2.0498447190, -0.2111456180), Pt(0, 6.0623058987, 0.7360679775), Pt(10, 6.0623058987, 0.7360679775));
            // Straight and equalized: halfway along the polyline 4 + √20 long, 0.236 into the second span.
            double f = (8.4721359550 / 2 - 4) / Math.Sqrt(20);
            // f = (4.236 − 4)/√20 ≈ 0.0528 of the span from l1 to l2, whose direction is (0,4,2).
            // So y = 4 + 4f ≈ 4.211 and z = 2f ≈ 0.106.
            Ends(Solve("TwnThruCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0.5", "N=true", "E=true"), Pt(0, 4 + 4 * f, 2 * f), Pt(10, 4 + 4 * f, 2 * f));
            // Equalized factors past the ends stop at the first and last line.
            Ends(Solve("TwnThruCrvs", "C=@l0", "C=@l1", "C=@l2", "F=1.5", "F=-0.5", "N=true", "E=true"), Pt(0, 8, 2), Pt(10, 8, 2), Pt(0, 0), Pt(10, 0));
        }

        [Fact]
        public void TweenThroughCurvesObsoleteEqualizedClampsFactorsToTheEndCurves()
        {
            // Equalized, as not equalized: 1.5 stops at the last line and -0.5 at the first.
            Ends(Solve("TweenThroughCurves_OBSOLETE_5", "C=@l0", "C=@l1", "C=@l2", "F=1.5", "F=-0.5", "N=true", "E=true"),
                Pt(0, 8, 2), Pt(10, 8, 2), Pt(0, 0), Pt(10, 0));
        }

        [Fact]
        public void TweenFactorsAsIndicesClampingAndLoopback()
        {
            // Not normalized: 1.5 is halfway between the second and third curve; normalized 1.5 clamps to the last.
            Ends(Solve("TwnThruCrvs", "C=@l0", "C=@l1", "C=@l2", "F=1.5", "N=false"), Pt(0, 6, 1), Pt(10, 6, 1));
            Ends(Solve("TwnThruCrvs", "C=@l0", "C=@l1", "C=@l2", "F=1.5", "N=true"), Pt(0, 8, 2), Pt(10, 8, 2));
            // Loopback adds the pair from the last curve back to the first.
            Ends(Solve("TwnConCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0.5", "L=true"),
                Pt(0, 2), Pt(10, 2), Pt(0, 6, 1), Pt(10, 6, 1), Pt(0, 4, 1), Pt(10, 4, 1));
        }

        [Fact]
        public void TweenConsecutiveCurvesClosedLoftStartsAtTheFirstCurve()
        {
            // Loopback closes the quadratic loft through the three lines; factor 0 of each pair is its first line.
            Ends(Solve("TwnConCrvs", "C=@l0", "C=@l1", "C=@l2", "F=0", "I=1", "L=true"),
                Pt(0, 0), Pt(10, 0), Pt(0, 4), Pt(10, 4), Pt(0, 8, 2), Pt(10, 8, 2));
        }

        [Fact]
        public void TweenConsecutiveCurvesObsoleteClosesTheTweensOfEveryPair()
        {
            // Three closed circles give two pairs; the tween of the second pair closes as the first does.
            var doc = Solved.Doc(("c", new ArcCurve(new Circle(5))), ("c", new ArcCurve(new Circle(new Plane(Pt(0, 0, 10), Vector3d.ZAxis), 3))),
                ("c", new ArcCurve(new Circle(new Plane(Pt(0, 0, 20), Vector3d.ZAxis), 5))));
            // This test passes Runner.Solve its own document instead of the shared Doc. All three
            // circles, at heights 0, 10 and 20, are stored under the one name c and fed through
            // the single C=@c input.
            var tweens = Runner.Solve("TweenConsecutiveCurves_OBSOLETE", doc, "C=@c", "F=0.5").Items<Curve>(0);
            Assert.Equal(2, tweens.Count);
            Assert.All(tweens, t => Assert.True(t.IsClosed));
        }

        [Fact]
        public void TwoGuidesStretchTheTweenBetweenThem()
        {
            // Between the guides A spans all of the gap (2), B one and a half gaps (3): halfway 1.25 gaps.
            Ends(Solve("Twn2CrvsCrv", "A=@ra", "B=@rb3", "G¹=@g1", "G²=@g2", "F=0.5"), Polar(10, 45), Polar(12.5, 45));
            // With one guide, the slide keeps the curve's length, running 10 to 12 at 45°.
            Ends(Solve("SlideCrvCrv", "C=@ra", "G¹=@g1", "G²=@g2", "F=0.5"), Polar(10, 45), Polar(12, 45));
        }

        [Fact]
        public void TweenMistakesAreReported()
        {
            // A single curve gives this one message and no tweens.
            var one = Solve("TwnConCrvs", "C=@l0");
            Assert.Equal(new[] { "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve." }, Messages(one));
            Assert.Empty(one.Items<Curve>(0));

            // I=7 raises a warning, but the pair is still tweened halfway at y = 2.
            var badType = Solve("TwnConCrvs", "C=@l0", "C=@l1", "I=7");
            Assert.Equal(GH_RuntimeMessageLevel.Warning, badType.RuntimeMessageLevel);
            Ends(badType, Pt(0, 2), Pt(10, 2));

            // I=9, D=2 and W=true give three messages, the second about degree. The two points are
            // still tweened to 45° at height 5.
            var points = Solve("TwnConPtsSrf", "P=5,0,0", "P=0,5,10", "S=@cyl", "I=9", "D=2", "W=true");
            Assert.Equal(3, Messages(points).Length);
            Assert.StartsWith("Degree cannot be less than or equal to 0", Messages(points)[1]);
            Near(Polar(5, 45, 5), points.Items<Point3d>(0).Single());
        }

        [Fact]
        public void AreaAndVolumeMistakesAreReported()
        {
            // Each mistake yields exactly one message. An open curve has no area, a curve has no
            // volume, and area 0 and proportion x = 0 are refused. S=2 sides is raised to 3.
            Assert.Equal(new[] { "Curve must be closed for area calculation" }, Messages(Solve("Scale2Area", "G=@open", "A=4")));
            Assert.Equal(new[] { "Volume cannot be calculated for this type of geometry" }, Messages(Solve("Scale2Vol", "G=@sq", "V=3")));
            Assert.Equal(new[] { "Area cannot be less than or equal to zero" }, Messages(Solve("ConsAreaEli", "A=0")));
            Assert.Equal(new[] { "{x} or {y} proportion factors cannot be zero" }, Messages(Solve("ConsAreaPly", "A=1", "x=0")));
            Assert.Equal(new[] { "Polygon cannot have less than 3 sides (triangle), a side count of 3 will be used." },
                Messages(Solve("ConsAreaPly", "A=1", "S=2", "x=1", "y=1")));
        }
    }
}
