/*
 * Solves the curve, surface and mesh components through Runner.Solve and checks the curves,
 * points, intervals and messages they return. Inputs written @name pick objects that Solved.Doc
 * placed in a File3dm under that name, and a name shared by several objects brings all of them in,
 * in order. On the 10 by 20 plane surface, normalised u runs along x over 0 to 10 and v runs along
 * y over 0 to 20.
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
    public class CurveTests
    {
        private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        private static File3dm Flat() => Solved.Doc(("srf", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))));

        private static File3dm Curves() => Solved.Doc(
            ("line", new LineCurve(P(0, 0, 0), P(10, 0, 0))),
            ("arc", new ArcCurve(new Arc(Plane.WorldXY, 5, Math.PI / 2))),
            ("circle", new ArcCurve(new Circle(Plane.WorldXY, 5))));

        /// <summary>
        /// Reduces each curve on an output to its start and end points, so curves compare by where
        /// they run.
        /// </summary>
        private static (Point3d, Point3d)[] Ends(GH_Component component, int output) =>
            component.Items<Curve>(output).Select(c => (c.PointAtStart, c.PointAtEnd)).ToArray();

        [Fact]
        public void ParameterCurveDivideSurfaceGivesIsocurvesAtEachParameter()
        {
            // The parameters are normalised. v=0 and v=1 give curves along x at y = 0 and y = 20
            // on the first output. u=0.5 gives one curve along y at x = 5 on the second output.
            var component = Runner.Solve("ParamCrvDivSrf", Flat(), "S=@srf", "u=0.5", "v=0", "v=1");

            Assert.Equal(new[] { (P(0, 0, 0), P(10, 0, 0)), (P(0, 20, 0), P(10, 20, 0)) }, Ends(component, 0));
            Assert.Equal(new[] { (P(5, 0, 0), P(5, 20, 0)) }, Ends(component, 1));
        }

        [Fact]
        public void ParameterSurfaceGridOutlinesEachCell()
        {
            // Three u values and two v values make 2 × 1 cells, checked through their bounding
            // boxes, and 3 × 2 = 6 grid points.
            var component = Runner.Solve("ParamSrfGrid", Flat(), "S=@srf", "u=0", "u=0.5", "u=1", "v=0", "v=1");

            var cells = component.Items<Curve>(0).Select(c => c.GetBoundingBox(true));
            Assert.Equal(new[] { (P(0, 0, 0), P(5, 20, 0)), (P(5, 0, 0), P(10, 20, 0)) }, cells.Select(b => (b.Min, b.Max)));
            Assert.Equal(6, component.Items<Point3d>(1).Count);
        }

        [Fact]
        public void ParameterSurfaceGridPrependsZeroToASingleParameter()
        {
            // A lone u of 0.5 and v of 1 still make one cell because 0 is put in front of each, so
            // the cell spans x 0 to 5 and y 0 to 20.
            var component = Runner.Solve("ParamSrfGrid", Flat(), "S=@srf", "u=0.5", "v=1");

            var cell = component.Items<Curve>(0).Single().GetBoundingBox(true);
            Assert.Equal(P(0, 0, 0), cell.Min);
            Assert.Equal(P(5, 20, 0), cell.Max);
        }

        [Fact]
        public void ParameterSurfaceIsocurveFollowsTheDirection()
        {
            // With D true, t=0.25 is taken in v and gives a curve along x at y = 5. With D false
            // it is taken in u and gives a curve along y at x = 2.5.
            var u = Runner.Solve("ParamSrfIso", Flat(), "S=@srf", "t=0.25", "D=true");
            var v = Runner.Solve("ParamSrfIso", Flat(), "S=@srf", "t=0.25", "D=false");

            Assert.Equal(new[] { (P(0, 5, 0), P(10, 5, 0)) }, Ends(u, 0));
            Assert.Equal(new[] { (P(2.5, 0, 0), P(2.5, 20, 0)) }, Ends(v, 0));
        }

        [Fact]
        public void ArcCircleEllipseGetsTheChosenType()
        {
            var arc = Runner.Solve("ACE", Curves(), "C=@arc").Items<Arc>(0).Single();
            // T=1 asks for a circle. With no T the arc is read, with radius 5 and a 90° sweep.
            var circle = Runner.Solve("ACE", Curves(), "C=@circle", "T=1").Items<Circle>(0).Single();

            Assert.Equal(5, arc.Radius, 12);
            Assert.Equal(90, arc.AngleDegrees, 9);
            Assert.Equal(5, circle.Radius, 12);
        }

        [Fact]
        public void ArcCircleEllipseWarnsOfBadTypeAndUnconvertibleCurves()
        {
            // T=5 is outside 0 to 2, so it warns and falls back to an arc. The line cannot be
            // fitted as any of the three, so it warns and gives no arc.
            var type = Runner.Solve("ACE", Curves(), "C=@circle", "T=5");
            var line = Runner.Solve("ACE", Curves(), "C=@line");

            Assert.Equal(new[] { "Valid get type values are 0,1,2. Arc type will be used because the current get value is not in this range." },
                type.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Single(type.Items<Arc>(0));
            Assert.Equal(new[] { "Curve could not convert to arc, circle, or ellipse. Try adjusting the tolerance" },
                line.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(line.Items<Arc>(0));
        }

        [Fact]
        public void ConstrainedAreaRectangleKeepsTheProportions()
        {
            // Defaults: area 8 with proportions 0.15 : 0.3 is 2 x 4, centred on the plane.
            var component = Runner.Solve("ConsAreaRec", "Pl=10,0,0", "A=18", "x=1", "y=2");
            var defaults = Runner.Solve("ConsAreaRec");

            // Area 18 in proportion 1 : 2 needs w × 2w = 18, so w = 3 and h = 6. The rectangle is
            // centred on the plane origin (10,0,0).
            Assert.Equal(3, component.Items<double>(1).Single(), 9);
            Assert.Equal(6, component.Items<double>(2).Single(), 9);
            Assert.Equal(P(10, 0, 0), component.Items<Rectangle3d>(0).Single().Center);
            Assert.Equal(8, defaults.Items<Rectangle3d>(0).Single().Area, 9);
        }

        [Fact]
        public void ConstrainedAreaRectangleRejectsZeroAreaOrFactors()
        {
            // A zero area and a zero proportion factor each raise exactly one error.
            Assert.Equal(new[] { "Area cannot be less than or equal to zero" },
                Runner.Solve("ConsAreaRec", "A=0").RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "{x} or {y} proportion factors cannot be zero" },
                Runner.Solve("ConsAreaRec", "x=0").RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void DiscretePolylineSnapsToTheClosestTarget()
        {
            string[] input = { "R=0,0,0", "R=4,3,0", "R=4,9,0", "T=1,0,0", "T=0,1,0" };

            // Free: x for 5 to (5,0,0), then y for the distance to (4,9,0). Kept lengths: 5 along x, 6 along y.
            var free = Runner.Solve("DPLine", input).Items<Curve>(0).Single();
            var kept = Runner.Solve("DPLine", input.Append("K=true").ToArray()).Items<Curve>(0).Single();

            // The free second leg ends at y = √82, the distance from (5,0,0) to (4,9,0): 1² + 9² =
            // 82.
            Assert.True(free.TryGetPolyline(out Polyline a));
            Assert.Equal(new[] { P(0, 0, 0), P(5, 0, 0), P(5, Math.Sqrt(82), 0) }, a.ToArray());
            Assert.True(kept.TryGetPolyline(out Polyline b));
            Assert.Equal(new[] { P(0, 0, 0), P(5, 0, 0), P(5, 6, 0) }, b.ToArray());
        }

        [Fact]
        public void RelocateCurveEndsMovesTheGivenEnds()
        {
            // S moves only the start of the line, to (0,5,0), and its end stays at (10,0,0).
            var moved = Runner.Solve("ReCrvEnds", Curves(), "C=@line", "S=0,5,0");
            // The circle is closed, so moving its start fails with a warning. The circle comes
            // back unchanged, starting and ending at (5,0,0).
            var closed = Runner.Solve("ReCrvEnds", Curves(), "C=@circle", "S=0,5,0");

            Assert.Equal(new[] { (P(0, 5, 0), P(10, 0, 0)) }, Ends(moved, 0));
            Assert.Equal(new[] { "Curve start could not be relocated." }, closed.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(new[] { (P(5, 0, 0), P(5, 0, 0)) }, Ends(closed, 0));
        }

        [Fact]
        public void RemapCurveDomainTakesTheDomainOrTheGuides()
        {
            var domain = Runner.Solve("ReCrvDom", Curves(), "C=@line", "I=2 To 4");
            var guide = Runner.Solve("ReCrvDom", Curves(), "C=@line", "G=@arc", "I=2 To 4");

            Assert.Equal(new[] { new Interval(2, 4) }, domain.Items<Curve>(0).Select(c => c.Domain));
            Assert.Equal(new[] { new Interval(0, 10) }, domain.Items<Interval>(1));
            Assert.Equal(new[] { new Interval(0, Math.PI * 2.5) }, guide.Items<Interval>(2));
        }

        [Fact]
        public void ReparameterizeCurveSetsTheUnitDomain()
        {
            var component = Runner.Solve("ReparamCrv", Curves(), "C=@arc");

            Assert.Equal(new[] { new Interval(0, 1) }, component.Items<Curve>(0).Select(c => c.Domain));
            Assert.Equal(new[] { new Interval(0, Math.PI * 2.5) }, component.Items<Interval>(1));
        }

        [Fact]
        public void CurveDegreeReadsEachCurve()
        {
            var cubic = NurbsCurve.Create(false, 3, new[] { P(0, 0, 0), P(1, 1, 0), P(2, 0, 0), P(3, 1, 0) });
            // The three curves share the name c, so @c passes all three in order: a line of degree
            // 1, a cubic, and a circle of degree 2.
            var doc = Solved.Doc(("c", new LineCurve(P(0, 0, 0), P(1, 0, 0))), ("c", cubic), ("c", new ArcCurve(new Circle(3))));

            Assert.Equal(new[] { 1, 3, 2 }, Runner.Solve("CrvDeg", doc, "C=@c").Items<int>(0));
        }

        [Fact]
        public void IsArcCircleEllipseTestsEachKind()
        {
            // Each output is one flag list. The line fails all three, the arc passes the first and
            // last, and the circle passes all three.
            var component = Runner.Solve("IsACE", Curves(), "C=@arc", "C=@circle", "C=@line");

            Assert.Equal(new[] { true, true, false }, component.Items<bool>(0));
            Assert.Equal(new[] { false, true, false }, component.Items<bool>(1));
            Assert.Equal(new[] { true, true, false }, component.Items<bool>(2));
        }

        [Fact]
        public void IsCurveLinearTestsTheShapeNotTheType()
        {
            // Raising the line to degree 3 leaves it straight, so it must count as linear even
            // though it is not a LineCurve.
            var straightCubic = new Line(P(0, 0, 0), P(0, 0, 10)).ToNurbsCurve();
            straightCubic.IncreaseDegree(3);
            var doc = Solved.Doc(("c", new LineCurve(P(0, 0, 0), P(1, 0, 0))), ("c", straightCubic), ("c", new ArcCurve(new Circle(3))));

            Assert.Equal(new[] { true, true, false }, Runner.Solve("CrvLinr", doc, "C=@c").Items<bool>(0));
        }

        [Fact]
        public void MeshLoopEdgesRunsToTheNakedEdge()
        {
            // 3 x 3 vertex grid of 2 x 2 unit quads: from corner 0 the loops run along both borders.
            var doc = Solved.Doc(("m", MeshTests.Grid(0, 1)));

            var corner = Runner.Solve("MshLoopEdgs", doc, "M=@m", "i=0");
            // The grid has 9 vertices, numbered 0 to 8, so index 9 is past the end and raises an
            // error.
            var outside = Runner.Solve("MshLoopEdgs", doc, "M=@m", "i=9");

            Assert.Equal(new[] { (P(0, 0, 0), P(2, 0, 0)), (P(0, 0, 0), P(0, 2, 0)) }, Ends(corner, 0));
            Assert.Equal(new[] { "There is no mesh vertice at the input index." }, outside.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
    }
}
