/*
 * Checks the surface and twisted box components against one shared File3dm. Each test solves a
 * component by name, picks geometry with "@name" (a name stored several times, such as "three",
 * gives a list), and compares the result with hand-worked values. Surfaces are checked by sampling
 * At with normalised 0..1 factors, so a component's choice of domain does not matter. Twisted
 * boxes are read as eight-point arrays in BoxCorners order, bottom four then top four. Many
 * components are solved again with "P=1" or a refit setting, to show that geometry which cannot be
 * resampled is used as it is and gives the same result.
 */
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    /// <summary>
    /// The Surface and Twisted Box components: averages and tweens of
    /// surfaces, unsplit surfaces, spans, and twisted boxes made on, between and through surfaces
    /// and curves.
    /// </summary>
    public class SurfaceAndTwistedBoxTests
    {
        private static Point3d Pt(double x, double y, double z = 0) => new Point3d(x, y, z);

        /// <summary>The square 0..10 x 0..10 at height z (u along x, v along y).</summary>
        private static PlaneSurface Flat(double z, double dx = 0) =>
            new PlaneSurface(new Plane(Pt(dx, 0, z), Vector3d.ZAxis), new Interval(0, 10), new Interval(0, 10));

        private static LineCurve Ln(Point3d a, Point3d b) => new LineCurve(a, b);

        /// <summary>
        /// An axis-aligned box brep built from WorldXY intervals, used for the array, trim and
        /// volume inputs.
        /// </summary>
        private static Brep BoxBrep(double x0, double x1, double y0, double y1, double z0, double z1) =>
            Brep.CreateFromBox(new Box(Plane.WorldXY, new Interval(x0, x1), new Interval(y0, y1), new Interval(z0, z1)));

        /// <summary>Degree 2 by 1 on 0..10 x 0..6 with knots 0,0,1,2,2 and 0,1,2: x = 5u, y = 3v, 2 x 2 spans.</summary>
        private static NurbsSurface TwoByTwoSpans()
        {
            // Order 3 (degree 2) along u and order 2 (degree 1) along v, with 4 x 3 control
            // points. That needs 3 + 4 - 2 = 5 u knots and 2 + 3 - 2 = 3 v knots.
            var s = NurbsSurface.Create(3, false, 3, 2, 4, 3);
            // The Greville parameters of knots 0,0,1,2,2 are 0, 0.5, 1.5 and 2. Putting x at 5
            // times each of them reproduces the linear map x = 5u exactly.
            double[] x = { 0, 2.5, 7.5, 10 }, ku = { 0, 0, 1, 2, 2 }, kv = { 0, 1, 2 };
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 3; j++)
                    s.Points.SetPoint(i, j, Pt(x[i], 3 * j));
            for (int k = 0; k < 5; k++)
                s.KnotsU[k] = ku[k];
            for (int k = 0; k < 3; k++)
                s.KnotsV[k] = kv[k];
            return s;
        }

        /// <summary>Degree 2 over 0..10 x 0..10 with its middle control point raised to z = 4.</summary>
        private static NurbsSurface Bump()
        {
            // One quadratic patch with knots 0,0,1,1 each way. Only the centre control point
            // leaves the plane.
            var s = NurbsSurface.Create(3, false, 3, 3, 3, 3);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    s.Points.SetPoint(i, j, Pt(5 * i, 5 * j, i == 1 && j == 1 ? 4 : 0));
            for (int k = 0; k < 4; k++)
                s.KnotsU[k] = s.KnotsV[k] = k < 2 ? 0 : 1;
            return s;
        }

        /// <summary>A straight loft over 0..10 x 0..10: degree 3 along x, degree 1 along y with its middle section raised 3.</summary>
        private static NurbsSurface Crease()
        {
            // Degree 3 along x with knots 0,0,0,1,1,1, and degree 1 along y with knots 0,1,2. The
            // middle row is raised 3, so the surface creases at v = 1. The second column is raised
            // 2, which tilts the ends along u.
            var s = NurbsSurface.Create(3, false, 4, 2, 4, 3);
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 3; j++)
                    s.Points.SetPoint(i, j, Pt(i * 10 / 3.0, 5 * j, (j == 1 ? 3 : 0) + (i == 1 ? 2 : 0)));
            for (int k = 0; k < 6; k++)
                s.KnotsU[k] = k < 3 ? 0 : 1;
            for (int k = 0; k < 3; k++)
                s.KnotsV[k] = k;
            return s;
        }

        /// <summary>The plane 0..10 x 0..10 trimmed by hand to the circle of radius 2 about (5, 5).</summary>
        private static Brep Disc()
        {
            // Because Flat(0) has parameters equal to x and y, the same circle about (5, 5) serves
            // as both the 3D edge curve and the 2D trim curve.
            var b = new Brep();
            int si = b.AddSurface(Flat(0));
            var circle = new ArcCurve(new Circle(Pt(5, 5), 2));
            // One vertex serves as both ends of the closed circular edge.
            var vertex = b.Vertices.Add(circle.PointAtStart, 0.0);
            var edge = b.Edges.Add(vertex.VertexIndex, vertex.VertexIndex, b.AddEdgeCurve(circle), 0.0);
            var loop = b.Loops.Add(BrepLoopType.Outer, b.Faces.Add(si));
            b.Trims.Add(edge, false, loop, b.AddTrimCurve(new ArcCurve(new Circle(Pt(5, 5), 2)))).SetTolerances(0, 0);
            // Fills in the iso flags, tolerances and bounding boxes that hand-built topology does
            // not set by itself.
            b.SetTrimIsoFlags();
            b.SetTolerancesBoxesAndFlags(true, false, false, false, true, true, true, true);
            return b;
        }

        /// <summary>
        /// Objects that share a name (two, three, arch, lines, net, circles, sections, rails,
        /// column) reach a component as a list in the order listed here. "three" holds planes at 0,
        /// 4 and 8, and "arch" has corners at (0, 0), (4, 4) and (8, 0) in x and z.
        /// </summary>
        private static readonly File3dm Doc = Solved.Doc(
            ("p0", Flat(0)), ("p8", Flat(8)), ("p3", Flat(3)),
            ("two", Flat(0)), ("two", Flat(8)),
            ("three", Flat(0)), ("three", Flat(4)), ("three", Flat(8)),
            ("arch", Flat(0)), ("arch", Flat(4, 4)), ("arch", Flat(0, 8)),
            ("spans", TwoByTwoSpans()), ("disc", Disc()), ("bump", Bump()), ("crease", Crease()),
            ("l0", Ln(Pt(0, 0), Pt(10, 0))), ("l8", Ln(Pt(0, 0, 8), Pt(10, 0, 8))),
            ("lines", Ln(Pt(0, 0), Pt(10, 0))), ("lines", Ln(Pt(0, 0, 4), Pt(10, 0, 4))), ("lines", Ln(Pt(0, 0, 8), Pt(10, 0, 8))),
            ("zline", Ln(Pt(0, 0), Pt(0, 0, 8))), ("apex", new Point(Pt(5, 5, 6))),
            ("edges", Ln(Pt(0, 0), Pt(10, 0))), ("edges", Ln(Pt(0, 10, 2), Pt(10, 10, 2))),
            ("circles", new ArcCurve(new Circle(Plane.WorldXY, 5))),
            ("circles", new ArcCurve(new Circle(new Plane(Pt(0, 0, 4), Vector3d.ZAxis), 3))),
            ("circles", new ArcCurve(new Circle(new Plane(Pt(0, 0, 8), Vector3d.ZAxis), 5))),
            ("net", Ln(Pt(0, 0), Pt(10, 0))), ("net", new ArcCurve(new Arc(Pt(0, 5), Pt(5, 5, 2), Pt(10, 5)))),
            ("net", Ln(Pt(0, 10), Pt(10, 10))), ("net", Ln(Pt(0, 0), Pt(0, 10))),
            ("net", new ArcCurve(new Arc(Pt(5, 0), Pt(5, 5, 2), Pt(5, 10)))), ("net", Ln(Pt(10, 0), Pt(10, 10))),
            ("profile", Ln(Pt(5, 0), Pt(5, 0, 4))), ("ellipse", new Ellipse(Plane.WorldXY, 5, 10).ToNurbsCurve()),
            ("section", Ln(Pt(0, -1), Pt(0, 1))), ("rail", Ln(Pt(0, 0), Pt(10, 0))),
            ("sections", Ln(Pt(0, -1), Pt(0, 1))), ("sections", Ln(Pt(10, -2), Pt(10, 2))),
            ("railA", Ln(Pt(0, -1), Pt(10, -1))), ("railB", Ln(Pt(0, 1), Pt(10, 1))),
            ("rails", Ln(Pt(0, 0), Pt(10, 0))), ("rails", Ln(Pt(0, 10), Pt(10, 10))),
            ("box", BoxBrep(0, 2, 0, 3, 0, 4)),
            ("column", BoxBrep(2, 4, 2, 4, 0, 2)), ("column", BoxBrep(2, 4, 2, 4, 2, 4)), ("column", BoxBrep(2, 4, 2, 4, 4, 6)),
            ("twisted", Brep.CreateFromBox(new[] { Pt(0, 0), Pt(2, 0), Pt(2, 2), Pt(0, 2), Pt(0, 0, 2), Pt(2, 0, 2), Pt(2, 2, 3), Pt(0, 2, 2) })));

        /// <summary>
        /// Binds every solve in this class to the shared document.
        /// </summary>
        private static GH_Component Solve(string name, params string[] inputs) => Runner.Solve(name, Doc, inputs);

        /// <summary>
        /// Callers can loosen the tolerance, as the network surface test does with 1e-3.
        /// </summary>
        private static void Near(Point3d expected, Point3d actual, double tolerance = 1e-6) =>
            Assert.True(expected.DistanceTo(actual) < tolerance, $"expected {expected}, got {actual}");

        private static void Near(Point3d[] expected, Point3d[] actual, double tolerance = 1e-6)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Near(expected[i], actual[i], tolerance);
        }

        private static Surface Srf(GH_Component component, int item = 0) => component.Items<Surface>(0)[item];

        /// <summary>
        /// ParameterAt maps a 0..1 factor into the surface's own domain, so u = 0.5 is always the
        /// middle of the domain, whatever its interval.
        /// </summary>
        private static Point3d At(Surface s, double u, double v) =>
            s.PointAt(s.Domain(0).ParameterAt(u), s.Domain(1).ParameterAt(v));

        /// <summary>A flat surface at height z over 0..10 x 0..10 with u along x: its corners and middle.</summary>
        private static void FlatAt(double z, Surface s)
        {
            // Sampling three corners and the middle fixes the plane's height and confirms that u
            // runs along x and v along y.
            Near(Pt(0, 0, z), At(s, 0, 0));
            Near(Pt(10, 0, z), At(s, 1, 0));
            Near(Pt(0, 10, z), At(s, 0, 1));
            Near(Pt(5, 5, z), At(s, 0.5, 0.5));
        }

        /// <summary>The corners of a box x0..x1, y0..y1, z0..z1 in twisted box corner order.</summary>
        private static Point3d[] BoxCorners(double x0, double x1, double y0, double y1, double z0, double z1) =>
            new[] { Pt(x0, y0, z0), Pt(x1, y0, z0), Pt(x1, y1, z0), Pt(x0, y1, z0), Pt(x0, y0, z1), Pt(x1, y0, z1), Pt(x1, y1, z1), Pt(x0, y1, z1) };

        private static Point3d[] Box(GH_Component component, int item) => component.Items<Point3d[]>(0)[item];

        // Surface

        [Fact]
        public void AverageSurfaceLiesHalfwayBetweenTwoPlanes()
        {
            // The planes at 0 and 8 average to 4, and the component raises no message at all.
            var component = Solve("AvrSrf", "S=@two");
            Assert.Empty(component.AllRuntimeMessages);
            FlatAt(4, Srf(component));
        }

        [Fact]
        public void AverageSurfaceKeepsASurfaceThatCannotBeResampled()
        {
            // One sample point cannot rebuild a degree 1 plane, so the planes are averaged as they are.
            FlatAt(4, Srf(Solve("AvrSrf", "S=@two", "P=1")));
        }

        [Fact]
        public void WeightedAverageSurfaceWeighsByShareOfTotal()
        {
            // Weights 1 and 3 act as 0.25 and 0.75: z = 0.75 * 8.
            FlatAt(6, Srf(Solve("WavSrf", "S=@two", "W=1", "W=3")));
        }

        [Fact]
        public void WeightedAverageSurfaceKeepsASurfaceThatCannotBeResampled()
        {
            // Same result as without P=1: weights 1 and 3 still give height 6.
            FlatAt(6, Srf(Solve("WavSrf", "S=@two", "W=1", "W=3", "P=1")));
        }

        [Fact]
        public void TweenConsecutiveSurfacesTweensEachPair()
        {
            // F = 0.25 works within each consecutive pair: 0 + 0.25 * 4 = 1, then 4 + 0.25 * 4 =
            // 5.
            var component = Solve("TwnConSrfs", "S=@three", "F=0.25");
            Assert.Equal(2, component.Items<Surface>(0).Count);
            FlatAt(1, Srf(component, 0));
            FlatAt(5, Srf(component, 1));
        }

        [Fact]
        public void TweenConsecutiveSurfacesKeepsASurfaceThatCannotBeResampled()
        {
            var component = Solve("TwnConSrfs", "S=@three", "F=0.25", "P=1");
            FlatAt(1, Srf(component, 0));
            FlatAt(5, Srf(component, 1));
        }

        [Fact]
        public void TweenTwoSurfacesAlongCurveFollowsTheGuide()
        {
            // The guide runs straight up from 0 to 8, so F = 0.25 puts the surface at height 2.
            FlatAt(2, Srf(Solve("Twn2SrfsCrv", "A=@p0", "B=@p8", "G¹=@zline", "F=0.25")));
        }

        [Fact]
        public void TweenTwoSurfacesAlongCurveKeepsASurfaceThatCannotBeResampled()
        {
            FlatAt(2, Srf(Solve("Twn2SrfsCrv", "A=@p0", "B=@p8", "G¹=@zline", "F=0.25", "P=1")));
        }

        [Fact]
        public void AutomaticNetworkSurfacePassesThroughTheCrossings()
        {
            // Three curves each way; the two arcs cross at (5, 5, 2), the middle of the network.
            var s = Srf(Solve("AutoNetSrf", "N=@net"));
            // The network surface is fitted rather than exact, hence the 1e-3 tolerance.
            Near(Pt(0, 0), At(s, 0, 0), 1e-3);
            Near(Pt(10, 10), At(s, 1, 1), 1e-3);
            Near(Pt(5, 5, 2), At(s, 0.5, 0.5), 1e-3);
        }

        [Fact]
        public void UnsplitEdgeSurfaceRulesBetweenTwoEdges()
        {
            // The edges are y = 0 at z = 0 and y = 10 at z = 2. Ruling between them puts the far
            // corner at (10, 10, 2) and the middle at (5, 5, 1).
            var s = Srf(Solve("UnsplitEdge", "E=@edges"));
            Near(Pt(10, 10, 2), At(s, 1, 1));
            Near(Pt(5, 5, 1), At(s, 0.5, 0.5));
        }

        [Fact]
        public void UnsplitExtrudeSurfaceSweepsAlongACurve()
        {
            // A curve direction gives the sum surface of profile and curve.
            var s = Srf(Solve("UnsplitExtr", "P=@l0", "D=@zline"));
            // The profile along x swept up the 0..8 line reaches (10, 0, 8) at its far corner and
            // (5, 0, 4) halfway.
            Near(Pt(10, 0, 8), At(s, 1, 1));
            Near(Pt(5, 0, 4), At(s, 0.5, 0.5));
        }

        [Fact]
        public void UnsplitLoftSurfacePassesThroughEachSection()
        {
            // Circles of radius 5, 3, 5 at heights 0, 4, 8: halfway up and halfway round is (-3, 0, 4).
            var s = Srf(Solve("UnsplitLoft", "S=@circles"));
            // Both the start and u = 1 lie on the seam at (5, 0), on the bottom and top circles.
            Near(Pt(5, 0), At(s, 0, 0));
            Near(Pt(-3, 0, 4), At(s, 0.5, 0.5));
            Near(Pt(5, 0, 8), At(s, 1, 0));
        }

        [Fact]
        public void UnsplitRailRevolveSurfaceScalesWithTheRail()
        {
            // The profile at radius 5 follows an ellipse whose radius is 10 a quarter turn on:
            // scaled by 2 there, and with Scale also twice as high.
            var s = Srf(Solve("UnsplitRailRev", "P=@profile", "A=@zline", "R=@ellipse", "S=true"));
            // v = 1 is the top of the profile, (5, 0, 4) at the start. A quarter turn later the
            // bottom lies at radius 10 and the top at height 8.
            Near(Pt(5, 0, 4), At(s, 0, 1));
            Near(Pt(0, 10), At(s, 0.25, 0));
            Near(Pt(0, 10, 8), At(s, 0.25, 1));
        }

        [Fact]
        public void UnsplitSweepSurfaceCarriesTheSectionAlongTheRail()
        {
            // The section spans y = -1..1 and the rail runs x = 0..10, so the middle of the sweep
            // is (5, 0).
            var s = Srf(Solve("UnsplitSwp", "S=@section", "R¹=@rail"));
            Near(Pt(0, -1), At(s, 0, 0));
            Near(Pt(10, 1), At(s, 1, 1));
            Near(Pt(5, 0), At(s, 0.5, 0.5));
        }

        [Fact]
        public void ShrinkTrimmedSurfaceShrinksToTheTrim()
        {
            // The disc spans 3..7 in x and y, and the shrunk surface must lie just outside it.
            // Output 2 flags the shrink, and output 0 stays a one-face brep.
            var component = Solve("ShrinkTrimSrf", "S=@disc");
            Assert.True(component.Items<bool>(2)[0]);
            var box = component.Items<Surface>(1)[0].GetBoundingBox(true);
            Assert.InRange(box.Min.X, 2.5, 3.0);
            Assert.InRange(box.Max.Y, 7.0, 7.5);
            Assert.Equal(1, component.Items<Brep>(0)[0].Faces.Count);
        }

        [Fact]
        public void ShrinkTrimmedSurfaceFlagsEveryShrunkenFace()
        {
            // Appending the raised copy makes one brep with two faces, and each face gets its own
            // flag.
            var discs = Disc();
            var upper = Disc();
            upper.Translate(0, 0, 5);
            discs.Append(upper);
            var component = Runner.Solve("ShrinkTrimSrf", Solved.Doc(("discs", discs)), "S=@discs");
            Assert.Equal(new[] { true, true }, component.Items<bool>(2));
        }

        [Fact]
        public void SurfaceSpansListsEachSpanWithItsSize()
        {
            // Knots 0,0,1,2,2 by 0,1,2 give 2 x 2 spans. Each u span covers 5 in x and each v span
            // covers 3 in y, so all four spans are 5 by 3.
            var component = Solve("Srfpans", "S=@spans");
            Assert.Equal(new[] { 2, 2 }, new[] { component.Items<int>(3)[0], component.Items<int>(4)[0] });
            Assert.Equal(new[] { 5.0, 5, 5, 5 }, component.Items<double>(5).Select(x => System.Math.Round(x, 9)));
            Assert.Equal(new[] { 3.0, 3, 3, 3 }, component.Items<double>(6).Select(x => System.Math.Round(x, 9)));
            Assert.Equal(new Interval(1, 2), component.Items<Interval>(1)[2]);
            // Output 11 holds a 3 x 3 grid of span-corner parameters as points. Item 5, with v
            // running fastest, is u = 1, v = 2.
            Assert.Equal(9, component.Items<Point3d>(11).Count);
            Near(Pt(1, 2), component.Items<Point3d>(11)[5]);
        }

        // Twisted Box

        [Fact]
        public void TwistedBoxSurfaceStandsBoxesOnTheSurface()
        {
            // T = 2 thickens the flat plane along +z. Halving u gives two boxes, the first over x
            // 0..5.
            var component = Solve("TBoxSrf", "S=@p0", "T=2", "u=0", "u=0.5", "u=1", "v=0", "v=1", "w=0", "w=1");
            Assert.Equal(2, component.Items<Point3d[]>(0).Count);
            Near(BoxCorners(0, 5, 0, 10, 0, 2), Box(component, 0));
        }

        [Fact]
        public void TwistedBoxSurfaceKeepsASurfaceTooCoarseToSample()
        {
            // One point cannot be sampled on the degree-1 plane, which is then used as it is.
            var component = Solve("TBoxSrf", "S=@p0", "T=2", "P=1", "u=0", "u=0.5", "u=1", "v=0", "v=1", "w=0", "w=1");
            Near(BoxCorners(0, 5, 0, 10, 0, 2), Box(component, 0));
        }

        [Fact]
        public void TwistedBoxSurfaceRefitToDegreeOneKeepsTheThickness()
        {
            // R = 1 refits the bump to a creased degree-1 surface; each top corner stands T = 2 off its bottom one.
            var component = Solve("TBoxSrf", "S=@bump", "R=1", "u=0", "u=0.5", "u=1", "v=0", "v=0.5", "v=1", "w=0", "w=1");
            Assert.Equal(4, component.Items<Point3d[]>(0).Count);
            // Compares each bottom corner k with the top corner k + 4 above it.
            Assert.All(component.Items<Point3d[]>(0), b => Assert.All(Enumerable.Range(0, 4), k => Assert.Equal(2, b[k].DistanceTo(b[k + 4]), 6)));
        }

        [Fact]
        public void TwistedBoxSurfaceOffsetsASurfaceCreasedInOneDirection()
        {
            // Degree 1 along the loft only: the top corners stand T = 2 along the normal at each corner.
            var component = Solve("TBoxSrf", "S=@crease", "u=0", "u=1", "v=0", "v=1", "w=0", "w=1");
            // Only directions matter, since each normal is normalised. At u = 0 the surface climbs
            // 2 toward the second column, and at u = 1 it is level. Along v it climbs 3 then falls
            // 3. Each corner crosses its own u and v tangents in BoxCorners order: (0,0), (10,0),
            // (10,10), (0,10).
            Vector3d[] su = { new Vector3d(10 / 3.0, 0, 2), new Vector3d(10 / 3.0, 0, 0) }, sv = { new Vector3d(0, 5, 3), new Vector3d(0, 5, -3) };
            Vector3d[] normals = { Vector3d.CrossProduct(su[0], sv[0]), Vector3d.CrossProduct(su[1], sv[0]), Vector3d.CrossProduct(su[1], sv[1]), Vector3d.CrossProduct(su[0], sv[1]) };
            Point3d[] bottom = BoxCorners(0, 10, 0, 10, 0, 0).Take(4).ToArray();
            Near(bottom.Concat(bottom.Select((p, k) => p + 2 * normals[k] / normals[k].Length)).ToArray(), Box(component, 0));
        }

        [Fact]
        public void TwistedBoxTwoSurfacesFillsTheSpaceBetween()
        {
            // u and w are halved and v is whole, giving 4 boxes. The last is the far half in x and
            // the upper half, z 4..8.
            var component = Solve("TBox2Srfs", "A=@p0", "B=@p8", "u=0", "u=0.5", "u=1", "v=0", "v=1", "w=0", "w=0.5", "w=1");
            Assert.Equal(4, component.Items<Point3d[]>(0).Count);
            Near(BoxCorners(5, 10, 0, 10, 4, 8), Box(component, 3));
        }

        [Fact]
        public void TwistedBoxTwoSurfacesKeepSurfacesTooCoarseToSample()
        {
            var component = Solve("TBox2Srfs", "A=@p0", "B=@p8", "P=1", "u=0", "u=0.5", "u=1", "v=0", "v=1", "w=0", "w=0.5", "w=1");
            Near(BoxCorners(5, 10, 0, 10, 4, 8), Box(component, 3));
        }

        [Fact]
        public void TwistedBoxConsecutiveSurfacesLayersEachPair()
        {
            // Each pair of surfaces is split at w = 0.5, giving two boxes per pair. The last box
            // runs from 6 to 8 between the planes at 4 and 8.
            var component = Solve("TBoxConSrfs", "S=@three", "u=0", "u=1", "v=0", "v=1", "w=0", "w=0.5", "w=1");
            Assert.Equal(4, component.Items<Point3d[]>(0).Count);
            Near(BoxCorners(0, 10, 0, 10, 6, 8), Box(component, 3));
        }

        [Fact]
        public void TwistedBoxConsecutiveSurfacesKeepSurfacesTooCoarseToSample()
        {
            var component = Solve("TBoxConSrfs", "S=@three", "P=1", "u=0", "u=1", "v=0", "v=1", "w=0", "w=0.5", "w=1");
            Near(BoxCorners(0, 10, 0, 10, 6, 8), Box(component, 3));
        }

        [Fact]
        public void TwistedBoxThroughSurfacesDividesTheWholePath()
        {
            // w runs over the whole path 0..8: w = 0.25 is height 2.
            var component = Solve("TBoxThruSrfs", "S=@three", "u=0", "u=1", "v=0", "v=1", "w=0", "w=0.25", "w=1");
            // w = 0.25 and 1 on the 0..8 path give heights 2 and 8.
            Near(BoxCorners(0, 10, 0, 10, 0, 2), Box(component, 0));
            Near(BoxCorners(0, 10, 0, 10, 2, 8), Box(component, 1));
        }

        // The loft through lines along x stacked up z has its normal along +y, so the thickness
        // T = 1 goes from y = 0 to y = 1.

        [Fact]
        public void TwistedBoxTwoCurvesSpansBetweenTheCurves()
        {
            // The second of the two boxes is the upper half, z 4..8, starting at (0, 0, 4), with
            // thickness T = 1 reaching y = 1.
            var component = Solve("TBox2Crvs", "A=@l0", "B=@l8", "T=1", "u=0", "u=0.5", "u=1", "v=0", "v=1", "w=0", "w=1");
            Assert.Equal(2, component.Items<Point3d[]>(0).Count);
            Near(Pt(0, 0, 4), Box(component, 1)[0]);
            Assert.All(Box(component, 1), p => Assert.InRange(p.Z, 4 - 1e-9, 8 + 1e-9));
            Assert.Equal(1, Box(component, 1).Max(p => p.Y), 6);
        }

        [Fact]
        public void TwistedBoxTwoCurvesKeepCurvesThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            // Either setting must leave the straight lines' result unchanged.
            foreach (var setting in new[] { "P=1", "R=12" })
            {
                var component = Solve("TBox2Crvs", "A=@l0", "B=@l8", "T=1", setting, "u=0", "u=0.5", "u=1", "v=0", "v=1", "w=0", "w=1");
                Near(Pt(0, 0, 4), Box(component, 1)[0]);
            }
        }

        [Fact]
        public void TwistedBoxConsecutiveCurvesLayersEachPair()
        {
            // Lines at 0, 4 and 8 give one box per pair. The second lies between 4 and 8.
            var component = Solve("TBoxConCrvs", "C=@lines", "T=1", "u=0", "u=1", "v=0", "v=1", "w=0", "w=1");
            Assert.Equal(2, component.Items<Point3d[]>(0).Count);
            Assert.Equal(4, Box(component, 1).Min(p => p.Z), 6);
            Assert.Equal(8, Box(component, 1).Max(p => p.Z), 6);
        }

        [Fact]
        public void TwistedBoxConsecutiveCurvesKeepCurvesThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            foreach (var setting in new[] { "P=1", "R=12" })
            {
                var component = Solve("TBoxConCrvs", "C=@lines", "T=1", setting, "u=0", "u=1", "v=0", "v=1", "w=0", "w=1");
                Assert.Equal(8, Box(component, 1).Max(p => p.Z), 6);
            }
        }

        [Fact]
        public void TwistedBoxThroughCurvesDividesThePathThroughTheCurves()
        {
            // u = 0.25 on the 0..8 path ends the first box at height 2. The second box reaches x =
            // 10 and the top line.
            var component = Solve("TBoxThruCrvs", "C=@lines", "T=1", "u=0", "u=0.25", "u=1", "v=0", "v=1", "w=0", "w=1");
            Assert.Equal(2, Box(component, 0).Max(p => p.Z), 6);
            Assert.Equal(10, Box(component, 1).Max(p => p.X), 6);
            Assert.Equal(8, Box(component, 1).Max(p => p.Z), 6);
        }

        [Fact]
        public void TwistedBoxThroughCurvesKeepCurvesThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            foreach (var setting in new[] { "P=1", "R=12" })
            {
                var component = Solve("TBoxThruCrvs", "C=@lines", "T=1", setting, "u=0", "u=0.25", "u=1", "v=0", "v=1", "w=0", "w=1");
                Assert.Equal(8, Box(component, 1).Max(p => p.Z), 6);
            }
        }

        [Fact]
        public void TwistedBoxArrayFillsTheBox()
        {
            // The 2 x 3 x 4 box is halved along x, so the second part covers x 1..2 and keeps the
            // full y and z.
            var component = Solve("TBoxArray", "B=@box", "x=0", "x=0.5", "x=1", "y=1", "z=1");
            Assert.Equal(2, component.Items<Point3d[]>(0).Count);
            Near(BoxCorners(1, 2, 0, 3, 0, 4), Box(component, 1));
        }

        [Fact]
        public void TwistedBoxStripsStandOnTheLoftBetweenRails()
        {
            // The loft between the rails at y = 0 and y = 10 faces down, so the strips go to z = -2.
            var component = Solve("TBoxStrips", "R=@rails", "t=0", "t=0.5", "t=1", "T=2");
            // t = 0.5 and 1 bound the second strip between x = 5 and 10, and the 2 thickness puts
            // its top four corners at z = -2.
            Near(new[] { Pt(5, 0), Pt(5, 10), Pt(10, 10), Pt(10, 0), Pt(5, 0, -2), Pt(5, 10, -2), Pt(10, 10, -2), Pt(10, 0, -2) }, Box(component, 1));
        }

        [Fact]
        public void SurfaceTrimTwistedBoxesKeepsTheBoxesAbove()
        {
            // The column stacks boxes at 0..2, 2..4 and 4..6, and the cut is at z = 3. By default
            // only index 2, wholly above the cut, is kept, and output 2 reports a cut.
            var component = Solve("SrfTrimTBoxs", "TB=@column", "S=@p3");
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
            Assert.True(component.Items<bool>(2)[0]);
            Near(BoxCorners(2, 4, 2, 4, 4, 6), Box(component, 0));
        }

        [Fact]
        public void TwistedBoxVolumeIntegratesTheTwistedShape()
        {
            // One top corner raised by 1: height 2 + xy/4 over 0..2 x 0..2, volume 8 + 1.
            var component = Solve("TBoxVol", "TB=@twisted");
            Assert.Equal(9, component.Items<double>(0)[0], 6);
            // The centroid divides the moments by the volume 9. For x, ∫∫ x(2 + xy/4) = 8 + 4/3 =
            // 28/3, giving 28/27. For z, ∫∫ h²/2 = (16 + 4 + 4/9)/2 = 92/9, giving 92/81.
            Near(Pt(28.0 / 27, 28.0 / 27, 92.0 / 81), component.Items<Point3d>(1)[0]);
        }

        // Rules and branches

        [Fact]
        public void HarmlessMistakesAreReported()
        {
            // Each call supplies one mistake: a single surface, one weight for two surfaces, a
            // single edge, six network curves to a component that reads four, one loft section,
            // parallel lines a network cannot sort, and one box to trim. The texts keep the
            // components' spelling "atleast".
            Assert.Contains("atleast two surfaces", Solve("AvrSrf", "S=@p0").RuntimeMessages(GH_RuntimeMessageLevel.Remark).Single());
            Assert.Equal("You must supply equal amounts of weights and surfaces.", Solve("WavSrf", "S=@two", "W=1").RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Contains("requires atleast two surfaces", Solve("TwnConSrfs", "S=@p0").RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Contains("atleast 2 curves", Solve("UnsplitEdge", "E=@l0").RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Contains("only the first 4", Solve("UnsplitEdge", "E=@net").RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            Assert.Equal("Cannot loft with one section curve", Solve("UnsplitLoft", "S=@l0").RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            Assert.Contains("could not be auto sorted", Solve("AutoNetSrf", "N=@lines").RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Contains("Cannot trim one twisted box.", Solve("SrfTrimTBoxs", "TB=@box", "S=@p3").RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void TweenFactorsAreClampedOrWeighted()
        {
            // Linear tweens give the inputs themselves at 0 and 1.
            var linear = Solve("TwnConSrfs", "S=@two", "F=0", "F=1", "F=0.5");
            // F = 0 and 1 return the inputs themselves, and 0.5 the midpoint.
            FlatAt(0, Srf(linear, 0));
            FlatAt(8, Srf(linear, 1));
            FlatAt(4, Srf(linear, 2));
            // Along a curved chord path through (0, 0), (4, 4), (8, 0) (x, z of each surface's
            // corner), the weighted tween at 0.5 of the first span is the path's parameter
            // midpoint, not the straight line's.
            var curved = Solve("TwnConSrfs", "S=@arch", "I=1", "W=true", "F=0.5");
            Assert.Equal(2, curved.Items<Surface>(0).Count);
            var p = At(Srf(curved), 0, 0);
            // The chord from (0, 0) to (4, 4) would give z = 2 at x = 2, so a larger z shows the
            // curved path is being used.
            Assert.Equal(2, p.X, 6);
            Assert.True(p.Z > 2.5, $"the path bulges above the chord: {p}");
            // The sampled and refitted surfaces tween the same.
            FlatAt(4, Srf(Solve("AvrSrf", "S=@two", "R=3", "P=5")));
        }

        [Fact]
        public void ThroughSurfacesReadUnnormalizedParametersAsIndices()
        {
            // N = false: w = 1 is the second surface, 0.5 halfway to it.
            var component = Solve("TBoxThruSrfs", "S=@three", "u=0", "u=1", "v=0", "v=1", "w=0", "w=0.5", "w=1", "N=false");
            // The second box runs from w = 0.5, height 2, to w = 1, the second surface at height
            // 4.
            Near(BoxCorners(0, 10, 0, 10, 2, 4), Box(component, 1));
            // Equalized with N = false maps indices back onto the whole path: w = 1 of 0..2 is height 4.
            var equalized = Solve("TBoxThruSrfs", "S=@three", "u=0", "u=1", "v=0", "v=1", "w=0", "w=1", "N=false", "E=true");
            // Only one box results here, and E=true maps the index range 0..2 back onto the 0..8
            // path.
            Near(BoxCorners(0, 10, 0, 10, 0, 4), Box(equalized, 0));
        }

        [Fact]
        public void UnsplitExtrudeTakesAPointOrAsksForADirection()
        {
            // A point direction draws the profile toward the apex, so v = 1 reaches (5, 5, 6) at
            // mid u.
            var apex = Srf(Solve("UnsplitExtr", "P=@l0", "D=@apex"));
            Near(Pt(0, 0), At(apex, 0, 0));
            Near(Pt(5, 5, 6), At(apex, 0.5, 1));
            // Plain text is not a direction, so the component warns and names the types it
            // accepts.
            var text = Solve("UnsplitExtr", "P=@l0", "D=up");
            Assert.Equal("Extrusion direction must be a vector, curve, or point.", text.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
        }

        [Fact]
        public void SweepsFollowTwoRailsAndGrowingSections()
        {
            // Two rails at y = -1 and 1 carry the section, so the far corner is (10, 1).
            var two = Srf(Solve("UnsplitSwp", "S=@section", "R¹=@railA", "R²=@railB"));
            Near(Pt(10, 1), At(two, 1, 1));
            // The section grows from width 2 to width 4, so halfway along its edge lies at y =
            // 1.5.
            var growing = Srf(Solve("UnsplitSwp", "S=@sections", "R¹=@rail"));
            Near(Pt(10, 2), At(growing, 1, 1));
            Near(Pt(5, 1.5), At(growing, 0.5, 1));
        }

        [Fact]
        public void TrimKeepTypesCountCornersOrCentres()
        {
            // Complete keeps the box wholly above z = 3, partial also the one it cuts; flip keeps the ones below.
            Assert.Equal(new[] { 2 }, Solve("SrfTrimTBoxs", "TB=@column", "S=@p3", "K=0").Items<int>(1));
            // K=0 keeps only boxes wholly above the cut, and K=2 also keeps the box the cut passes
            // through. F=true keeps the boxes below instead.
            Assert.Equal(new[] { 1, 2 }, Solve("SrfTrimTBoxs", "TB=@column", "S=@p3", "K=2").Items<int>(1));
            Assert.Equal(new[] { 0, 1 }, Solve("SrfTrimTBoxs", "TB=@column", "S=@p3", "F=true").Items<int>(1));
            // The plane at z = 8 cuts no box, so output 2 is false and all three boxes are
            // returned.
            var none = Solve("SrfTrimTBoxs", "TB=@column", "S=@p8");
            Assert.False(none.Items<bool>(2)[0]);
            Assert.Equal(3, none.Items<Point3d[]>(0).Count);
        }
    }
}
