/*
 * Checks point components by solving each one by name through Runner.Solve and comparing its
 * outputs with values worked out by hand. Inputs are "NICK=value" strings; "@name" picks geometry
 * that Solved.Doc stored under that name, and a nickname given twice supplies two items. Outputs
 * are read by index through Items, in path order, or as runtime messages. Points are compared by
 * distance under 1e-9 through Near, so rounding in the geometry kernel does not fail a test. Other
 * outputs are compared exactly, or after rounding where a value such as 1/3 cannot be exact.
 */
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class PointTests
    {
        private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        /// <summary>
        /// Checks the count first so the loop cannot index past either list, then compares the
        /// points in order; the message names the failing index.
        /// </summary>
        private static void Near(Point3d[] expected, System.Collections.Generic.List<Point3d> actual)
        {
            Assert.Equal(expected.Length, actual.Count);
            for (int i = 0; i < expected.Length; i++)
                Assert.True(expected[i].DistanceTo(actual[i]) < 1e-9, $"{i}: expected {expected[i]}, got {actual[i]}");
        }

        // The 10 x 20 rectangle of the world XY plane as a surface.
        private static File3dm Flat() => Solved.Doc(("srf", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))));

        [Fact]
        public void TweenTwoPointsMovesByTheFactor()
        {
            // The point is A + F * (B - A). F = 0.25 gives (2.5, 5, 7.5), and F = 1.5 gives (15,
            // 30, 45), past B, so the factor is used as given and not clamped to 0..1.
            var component = Runner.Solve("Twn2Pts", "A=0,0,0", "B=10,20,30", "F=0.25", "F=1.5");

            Near(new[] { P(2.5, 5, 7.5), P(15, 30, 45) }, component.Items<Point3d>(0));
        }

        [Fact]
        public void CurveEditPointsTakesSpanEndsOrGrevillePoints()
        {
            // Cubic through 5 control points: knots 0,0,0,1,2,2,2, so span ends 0,1,2 and Greville
            // parameters 0, 1/3, 1, 5/3, 2.
            var curve = NurbsCurve.Create(false, 3, new[] { P(0, 0, 0), P(3, 5, 0), P(6, -5, 0), P(9, 0, 0), P(12, 5, 0) });
            var doc = Solved.Doc(("crv", curve));

            // With K left unset the span ends come out; K=false switches to the Greville points,
            // one for each of the five control points.
            var knots = Runner.Solve("CrvEditPts", doc, "C=@crv");
            var all = Runner.Solve("CrvEditPts", doc, "C=@crv", "K=false");

            // Output 2 holds the parameters. The middle span end is taken from curve.PointAt(1)
            // because it does not lie on a control point.
            Assert.Equal(new[] { 0.0, 1, 2 }, knots.Items<double>(2));
            Near(new[] { P(0, 0, 0), curve.PointAt(1), P(12, 5, 0) }, knots.Items<Point3d>(0));
            // Greville parameters average three consecutive knots: (0+0+0)/3 = 0, (0+0+1)/3,
            // (0+1+2)/3 = 1, (1+2+2)/3, (2+2+2)/3 = 2. Rounding to 9 places lets 1/3 and 5/3
            // compare exactly.
            Assert.Equal(new[] { 0, 0.333333333, 1, 1.666666667, 2 }, all.Items<double>(2).Select(t => System.Math.Round(t, 9)));
            // Output 1 carries one vector for each edit point.
            Assert.Equal(5, all.Items<Vector3d>(1).Count);
        }

        [Fact]
        public void ParameterPointInRectangleUsesNormalisedFactors()
        {
            // A 4 by 2 rectangle in the plane x = 0. Its first edge runs along +y and its second
            // along +z. So x = 0.25 gives y = 1, y = 0.5 gives z = 6, and the normal is y × z =
            // +x.
            var rect = new PolylineCurve(new[] { P(0, 0, 5), P(0, 4, 5), P(0, 4, 7), P(0, 0, 7), P(0, 0, 5) });
            var component = Runner.Solve("ParamPtInRec", Solved.Doc(("rec", rect)), "R=@rec", "x=0.25", "y=0.5");

            Near(new[] { P(0, 1, 6) }, component.Items<Point3d>(0));
            Assert.Equal(new[] { new Vector3d(1, 0, 0) }, component.Items<Vector3d>(1));
        }

        [Fact]
        public void ParameterPointOnSurfaceReparameterisesTheSurface()
        {
            // On the 10 x 20 surface, u = 0.25 gives x = 2.5, v = 0.5 gives y = 10, and the normal
            // is +z.
            var component = Runner.Solve("ParamPtOnSrf", Flat(), "S=@srf", "u=0.25", "v=0.5");

            Near(new[] { P(2.5, 10, 0) }, component.Items<Point3d>(0));
            Assert.Equal(new[] { new Vector3d(0, 0, 1) }, component.Items<Vector3d>(1));
        }

        [Fact]
        public void ParameterPointDivideSurfaceGivesOneBranchPerU()
        {
            // u = 0 and 0.5 map to x = 0 and 5, and v = 0.25 and 1 map to y = 5 and 20. Items
            // reads the branches in path order, so the u = 0 pair comes first.
            var component = Runner.Solve("ParamPtDivSrf", Flat(), "S=@srf", "u=0", "u=0.5", "v=0.25", "v=1");

            var points = component.Params.Output[0].VolatileData;
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}" }, points.Paths.Select(p => p.ToString()));
            Near(new[] { P(0, 5, 0), P(0, 20, 0), P(5, 5, 0), P(5, 20, 0) }, component.Items<Point3d>(0));
        }

        [Fact]
        public void SurfaceEditPointsOfACubicPatch()
        {
            // One cubic span each way: span-end edit points are the four corners, Greville points 4 x 4.
            var patch = NurbsSurface.Create(3, false, 4, 4, 4, 4);
            // 4 x 4 control points spaced 3 apart over 0..9 in both directions.
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    patch.Points.SetPoint(i, j, P(i * 3, j * 3, 0));
            // Order 4 with four control points needs six knots: 0,0,0,9,9,9, one span. Its
            // Greville parameters 0, 3, 6, 9 coincide with the control spacing.
            for (int k = 0; k < 6; k++) { patch.KnotsU[k] = k < 3 ? 0 : 9; patch.KnotsV[k] = k < 3 ? 0 : 9; }
            var doc = Solved.Doc(("srf", patch));

            var knots = Runner.Solve("SrfEditPts", doc, "S=@srf");
            var all = Runner.Solve("SrfEditPts", doc, "S=@srf", "K=false");

            Near(new[] { P(0, 0, 0), P(0, 9, 0), P(9, 0, 0), P(9, 9, 0) }, knots.Items<Point3d>(0));
            // Outputs 2 and 3 each hold one count: 2 span-end points along a direction with K
            // unset, and 4 Greville points with K=false.
            Assert.Equal(new[] { 2 }, knots.Items<int>(2));
            Assert.Equal(16, all.Items<Point3d>(0).Count);
            Assert.Equal(new[] { 4 }, all.Items<int>(3));
        }

        [Fact]
        public void SurfaceEditPointsOfAPlaneKeepTheCorners()
        {
            // Two control points each way: both are span ends.
            var knots = Runner.Solve("SrfEditPts", Flat(), "S=@srf");

            // Its edit points are the four corners of the 10 x 20 rectangle.
            Near(new[] { P(0, 0, 0), P(0, 20, 0), P(10, 0, 0), P(10, 20, 0) }, knots.Items<Point3d>(0));
            Assert.Equal(new[] { 2 }, knots.Items<int>(2));
            Assert.Equal(new[] { 2 }, knots.Items<int>(3));
        }

        [Fact]
        public void MirrorCutPointsCutsAtTheReachAndOffsets()
        {
            // Points at z = -1, 1 and 3, with reach 1.5 and offset 0.5. Only z = 3 lies past the
            // reach. The expected output is that point raised by the offset to 3.5, plus its
            // mirror at -3.5. The planes in outputs 2 and 3 sit at the reach, 1.5, and at the
            // reach plus the offset, 2. Output 4 reports that a cut happened.
            var component = Runner.Solve("MirCutPts", "P=0,0,-1", "P=0,0,1", "P=0,0,3", "MP=0,0,0", "R=1.5", "O=0.5");

            Near(new[] { P(0, 0, 3.5), P(0, 0, -3.5) }, component.Items<Point3d>(0));
            Assert.Equal(new[] { 1 }, component.Items<int>(1));
            Assert.Equal(P(0, 0, 1.5), component.Items<Plane>(2).Single().Origin);
            Assert.Equal(P(0, 0, 2), component.Items<Plane>(3).Single().Origin);
            Assert.Equal(new[] { true }, component.Items<bool>(4));
        }

        [Fact]
        public void MirrorCutPointsKeepsAWhollyCutSetOnlyWhenAsked()
        {
            // Every point lies below the mirror plane, so nothing is cut.
            string[] below = { "P=0,0,-1", "P=0,0,-2", "MP=0,0,0" };

            Assert.Empty(Runner.Solve("MirCutPts", below).Items<Point3d>(0));
            var kept = Runner.Solve("MirCutPts", below.Append("K=true").ToArray());
            // K=true returns the set together with its mirror images. Output 4 stays false because
            // nothing was cut.
            Near(new[] { P(0, 0, -1), P(0, 0, -2), P(0, 0, 1), P(0, 0, 2) }, kept.Items<Point3d>(0));
            Assert.Equal(new[] { false }, kept.Items<bool>(4));
        }

        [Fact]
        public void PlaneTrimPointsKeepsTheFrontOrFlippedBack()
        {
            string[] points = { "P=0,0,-1", "P=0,0,1", "P=0,0,3", "Pl=0,0,0" };

            // The plane at the origin separates z = -1 from z = 1 and 3. The front keeps indices 1
            // and 2, and F=true keeps the point behind instead.
            var front = Runner.Solve("PlnTrimPts", points);
            var back = Runner.Solve("PlnTrimPts", points.Append("F=true").ToArray());

            Near(new[] { P(0, 0, 1), P(0, 0, 3) }, front.Items<Point3d>(0));
            Assert.Equal(new[] { 1, 2 }, front.Items<int>(1));
            Near(new[] { P(0, 0, -1) }, back.Items<Point3d>(0));
            Assert.Equal(new[] { true }, back.Items<bool>(2));
        }

        [Fact]
        public void PlaneTrimPointsRemarksWhenNothingIsCut()
        {
            // A single point, and two points on one side, each produce a remark rather than an
            // error. The two points still come back uncut.
            var one = Runner.Solve("PlnTrimPts", "P=0,0,1", "Pl=0,0,0");
            var all = Runner.Solve("PlnTrimPts", "P=0,0,1", "P=0,0,2", "Pl=0,0,0");

            Assert.Equal(new[] { "Cannot cut one point." }, one.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            Assert.Equal(new[] { "Plane does not intersect the point set." }, all.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            Assert.Equal(new[] { false }, all.Items<bool>(2));
            Assert.Equal(2, all.Items<Point3d>(0).Count);
        }

        [Fact]
        public void ReparameterizePointsMapsEachAxisToUnit()
        {
            // x spans 2..6 and y spans 0..4, so (5, 2) maps to (0.75, 0.5). Output 1 is the x
            // range 2..6.
            var component = Runner.Solve("ReparamPts", "P=2,0,1", "P=6,4,1", "P=5,2,1");

            // z is constant, so it maps to 0.
            Near(new[] { P(0, 0, 0), P(1, 1, 0), P(0.75, 0.5, 0) }, component.Items<Point3d>(0));
            Assert.Equal(new[] { new Interval(2, 6) }, component.Items<Interval>(1));
        }

        [Fact]
        public void ReparameterizePointsInvertsAndSkipsAxes()
        {
            // I=true reverses x, so 5 maps to 1 - 0.75 = 0.25 and the interval reads 6..2. Y=false
            // leaves y as it is.
            var component = Runner.Solve("ReparamPts", "P=2,0,1", "P=6,4,1", "P=5,2,1", "I=true", "Y=false");

            Near(new[] { P(1, 0, 0), P(0, 4, 0), P(0.25, 2, 0) }, component.Items<Point3d>(0));
            Assert.Equal(new[] { new Interval(6, 2) }, component.Items<Interval>(1));
        }

        [Fact]
        public void ReparameterizePointsIn2DFlattensOnlyZ()
        {
            // D=true remaps x over 2..7 and y over 10..20, so (4, 20) maps to (0.4, 1). z becomes
            // 0 even though it varies from 1 to 3.
            var component = Runner.Solve("ReparamPts", "P=2,10,1", "P=4,20,1", "P=7,15,3", "D=true");

            Near(new[] { P(0, 0, 0), P(0.4, 1, 0), P(1, 0.5, 0) }, component.Items<Point3d>(0));
        }

        [Fact]
        public void ArePointsCollinearTestsTheSortedPoints()
        {
            // The middle point comes last in the input, yet the result is true.
            Assert.Equal(new[] { true }, Runner.Solve("PtsCoLinr", "P=0,0,0", "P=2,2,2", "P=1,1,1").Items<bool>(0));
            Assert.Equal(new[] { false }, Runner.Solve("PtsCoLinr", "P=0,0,0", "P=2,2,2", "P=1,1,0").Items<bool>(0));
        }

        [Fact]
        public void ArePointsCoplanarTestsThePoints()
        {
            Assert.Equal(new[] { true }, Runner.Solve("PtsCoPlnr", "P=0,0,0", "P=1,0,0", "P=1,1,0", "P=0,1,0").Items<bool>(0));
            // Raising one corner to z = 1 breaks coplanarity.
            Assert.Equal(new[] { false }, Runner.Solve("PtsCoPlnr", "P=0,0,0", "P=1,0,0", "P=1,1,0", "P=0,1,1").Items<bool>(0));
        }

        [Fact]
        public void CollinearAndCoplanarNeedTwoDistinctPoints()
        {
            // Duplicates count once, so each input has one distinct point. The expected texts keep
            // the components' own spelling.
            var line = Runner.Solve("PtsCoLinr", "P=1,1,1", "P=1,1,1");
            var plane = Runner.Solve("PtsCoPlnr", "P=1,1,1");

            Assert.Equal(new[] { "Collinearity test requires atleast 2 non-duplicate points" }, line.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "coplanarity test requires atleast 2 non-duplicate points" }, plane.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(line.Items<bool>(0));
        }

        [Fact]
        public void PointPlaneSideCountsPointsWithinToleranceAsOn()
        {
            // The point at -0.0005 falls within the tolerance, so it reports side 0 while output 3
            // still gives its signed distance. Outputs 1 and 2 count an on-plane point as both
            // front and back.
            var component = Runner.Solve("PtPlnSide", "P=1,2,3", "P=1,2,-0.0005", "P=0,0,-2", "Pl=0,0,0");

            Assert.Equal(new[] { 1, 0, -1 }, component.Items<int>(0));
            Assert.Equal(new[] { true, true, false }, component.Items<bool>(1));
            Assert.Equal(new[] { false, true, true }, component.Items<bool>(2));
            Assert.Equal(new[] { 3, -0.0005, -2 }, component.Items<double>(3));
        }
    }
}
