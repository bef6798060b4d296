/*
 * Runs Grasshopper components by name through Runner.Solve against one shared File3dm that
 * Solved.Doc builds from keyed geometry, so every test reads the same objects. Inputs are passed
 * as "name=value" strings, with "@key" naming an entry of Doc. Outputs are read by index through
 * Items<T>, and messages through RuntimeMessages. The helpers below turn the results into areas,
 * volumes and tight bounding boxes, which are compared with figures worked out by hand in the
 * comments, within 1e-6.
 */
using System;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class BrepEditingTests
    {
        private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        /// <summary>
        /// Vertex (i, j) gets index j * 3 + i, so each face walks (i,j), (i+1,j), (i+1,j+1),
        /// (i,j+1) counterclockwise; the first face is 0, 1, 4, 3, and vertex 4 is the centre
        /// (5,5).
        /// </summary>
        private static Mesh Grid()
        {
            // 2 x 2 quads over 0..10 x 0..10
            var mesh = new Mesh();
            for (int j = 0; j <= 2; j++)
                for (int i = 0; i <= 2; i++)
                    mesh.Vertices.Add(i * 5, j * 5, 0);
            for (int j = 0; j < 2; j++)
                for (int i = 0; i < 2; i++)
                    mesh.Faces.AddFace(j * 3 + i, j * 3 + i + 1, j * 3 + i + 4, j * 3 + i + 3);
            return mesh;
        }

        private static Brep ArcDisc()
        {
            // the disc with its trim an arc, as a file may hold it
            var disc = Brep.CreateTrimmedPlane(Plane.WorldXY, new ArcCurve(new Circle(P(5, 5, 0), 2)));
            // The first trim's curve is replaced by a new ArcCurve added to the brep's trim
            // curves, so tdisc's trim is held as an arc rather than whatever CreateTrimmedPlane
            // made.
            disc.Trims[0].SetTrimCurve(disc.AddTrimCurve(new ArcCurve(new Circle(P(5, 5, 0), 2))));
            return disc;
        }

        // sq: 0..10 square; kink: an L (0,0)-(10,0)-(10,10) raised 5; disc: radius 2 about (5,5);
        // half: its half x >= 5; box: 0..10 cube; r1, r2: rails 2 apart; tdisc: the disc trimmed
        // by an arc; dom: a 10 x 20 domain.
        private static readonly File3dm Doc = Solved.Doc(
            ("sq", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10))),
            ("kink", Surface.CreateExtrusion(new PolylineCurve(new[] { P(0, 0, 0), P(10, 0, 0), P(10, 10, 0) }), new Vector3d(0, 0, 5))),
            ("disc", Brep.CreateTrimmedPlane(Plane.WorldXY, new ArcCurve(new Circle(P(5, 5, 0), 2)))),
            ("half", Brep.CreateTrimmedPlane(Plane.WorldXY, Curve.JoinCurves(new Curve[] { new ArcCurve(new Arc(P(5, 3, 0), P(7, 5, 0), P(5, 7, 0))), new LineCurve(P(5, 7, 0), P(5, 3, 0)) })[0])),
            ("box", Brep.CreateFromBox(new BoundingBox(0, 0, 0, 10, 10, 10))),
            ("e", new LineCurve(P(0, 0, 0), P(10, 0, 0))), ("e", new PolylineCurve(new[] { P(0, 10, 0), P(5, 10, 3), P(10, 10, 0) })),
            ("grid", Grid()),
            ("r1", new LineCurve(P(0, 0, 0), P(10, 0, 0))), ("r2", new LineCurve(P(0, 2, 0), P(10, 2, 0))),
            ("tdisc", ArcDisc()), ("dom", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))));

        /// <summary>
        /// Each call solves a fresh run against the same static Doc, so keys used here must exist
        /// in the list above.
        /// </summary>
        private static GH_Component Solve(string name, params string[] inputs) => Runner.Solve(name, Doc, inputs);

        /// <summary>
        /// Enumerable.Single throws unless output 0 holds exactly one item, which doubles as a
        /// count check.
        /// </summary>
        private static Brep Single(GH_Component component) => component.Items<Brep>(0).Single();

        private static double Area(Brep brep) => AreaMassProperties.Compute(brep).Area;

        private static double Volume(Brep brep) => VolumeMassProperties.Compute(brep).Volume;

        /// <summary>
        /// The tolerance is absolute, so large areas or volumes are held to the same 1e-6 as small
        /// ones.
        /// </summary>
        private static void Near(double expected, double actual) => Assert.True(Math.Abs(expected - actual) < 1e-6, $"expected {expected}, got {actual}");

        private static void Near(Point3d min, Point3d max, Brep brep)
        {
            // The true argument asks for a tight box, so the corners checked are those of the
            // geometry and not of its control points.
            var box = brep.GetBoundingBox(true);
            Assert.True(min.DistanceTo(box.Min) < 1e-6 && max.DistanceTo(box.Max) < 1e-6, $"expected {min} to {max}, got {box.Min} to {box.Max}");
        }

        /// <summary>
        /// Origin; x axis; y axis: the axes (0,1,0) and (0,0,1) give the normal (0,1,0) × (0,0,1) =
        /// (1,0,0).
        /// </summary>
        private const string AtX5 = "5,0,0;0,1,0;0,0,1"; // the plane x = 5, normal +x

        [Fact]
        public void PointFitRectangleFitsTheSectionOfTheBox()
        {
            // The points lie 0.1 off z = 0 either way: the fit plane is z = 0, the box 4 x 2 x 0.2.
            var rectangle = Solve("PtFitRec", "P=0,0,0.1", "P=4,0,-0.1", "P=4,2,0.1", "P=0,2,-0.1").Items<Rectangle3d>(0).Single();

            // A 4 x 2 rectangle has area 8, and the ±0.1 offsets cancel, leaving the centre at
            // (2,1,0).
            Near(8, rectangle.Area);
            Assert.True(rectangle.Center.DistanceTo(P(2, 1, 0)) < 1e-9);
        }

        [Fact]
        public void PointFitRectangleRefusesDuplicatePoints()
        {
            var component = Solve("PtFitRec", "P=1,1,1", "P=1,1,1");

            Assert.Empty(component.Items<Rectangle3d>(0));
            // The error text is matched exactly, so any change to the message must be made here
            // too.
            Assert.Contains("Rectangle fitting requires atleast two points that are not duplicate.", component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void AutomaticEdgeSurfaceSplitsAtTheKink()
        {
            var brep = Single(Solve("AutoEdgSrf", "E=@e"));

            // The second "e" polyline bends at (5,10,3), which gives the second face and the top z
            // of 3.
            Assert.Equal(2, brep.Faces.Count);
            Near(P(0, 0, 0), P(10, 10, 3), brep);
        }

        [Fact]
        public void SplitKinkySurfaceSplitsOnlyAKinkedSurface()
        {
            var component = Solve("SplitKinkySrf", "S=@kink", "S=@sq");

            // Output 0 keeps input order: the L extrusion splits at its corner into 2 faces, the
            // flat square stays one; output 1 reports whether each input was split.
            Assert.Equal(new[] { 2, 1 }, component.Items<Brep>(0).Select(b => b.Faces.Count));
            Assert.Equal(new[] { true, false }, component.Items<bool>(1));
        }

        [Fact]
        public void FitSurfaceKeepsTheTrims()
        {
            var component = Solve("FitSrf", "S=@disc", "U=3", "V=3", "t=0.01");
            var brep = Single(component);

            Assert.Equal(3, brep.Faces[0].Degree(0));
            // A trimmed disc of radius 2 has area π · 2² = 4π, which only holds if the trim
            // survives the fit.
            Near(Math.PI * 4, Area(brep));
            Assert.True(component.Items<bool>(1).Single());
        }

        [Fact]
        public void MirrorCutSurfaceMirrorsTheKeptSideAndBridgesTheGap()
        {
            // The side x >= 5 moves 2 out to 7..12 and is mirrored to -2..3; a strip 3..7 bridges them.
            var component = Solve("MirCutSrf", "S=@sq", "MP=" + AtX5, "O=2");
            var brep = Single(component);

            Assert.Equal(3, brep.Faces.Count);
            // Two 5 x 10 halves (50 each) plus the 4 x 10 bridge from x = 3 to 7 (40) give 140.
            Near(140, Area(brep));
            Near(P(-2, 0, 0), P(12, 10, 0), brep);
            // Output 4 is true here because the plane cut the square; the uncut cases further down
            // expect false.
            Assert.True(component.Items<bool>(4).Single());
        }

        [Fact]
        public void OffsetSurfaceMakesSolidsBetweenTheSheets()
        {
            Near(200, Volume(Single(Solve("OffSrf", "S=@sq", "D=2"))));
            // Both sides 3 and -1: a slab from z = -1 to 3.
            var both = Single(Solve("OffSrf", "S=@sq", "D=3", "B=-1"));
            // Offsets 3 and -1 give a 10 x 10 x 4 slab, 400; the single offset above is 10 x 10 x
            // 2, 200.
            Near(400, Volume(both));
            Near(P(0, 0, -1), P(10, 10, 3), both);
            // The L offset 1 outward: two 10 x 1 arms and the 1 x 1 corner where the sheets meet, 5 high.
            Near(105, Volume(Single(Solve("OffSrf", "S=@kink", "D=1"))));
        }

        [Fact]
        public void OffsetSurfaceWithoutSolidGivesEachSheet()
        {
            var sheets = Solve("OffSrf", "S=@sq", "D=3", "B=1", "C=false").Items<Brep>(0);

            // With C=false the sheets come out separately, the B sheet at z = 1 before the D sheet
            // at z = 3.
            Assert.Equal(new[] { 1.0, 3.0 }, sheets.Select(b => b.GetBoundingBox(true).Min.Z));
        }

        [Fact]
        public void PlaneTrimSurfaceKeepsTheSideTheNormalPointsTo()
        {
            var kept = Single(Solve("PlnTrimSrf", "S=@sq", "Pl=" + AtX5));
            var flipped = Single(Solve("PlnTrimSrf", "S=@sq", "Pl=" + AtX5, "F=true"));

            // The +x normal keeps x from 5 to 10; F=true keeps x from 0 to 5 instead.
            Near(P(5, 0, 0), P(10, 10, 0), kept);
            Near(P(0, 0, 0), P(5, 10, 0), flipped);
        }

        [Fact]
        public void PlaneTrimSurfacePassesTheSurfaceOnWhenThePlaneMissesIt()
        {
            // Wholly behind the plane or wholly in front of it: nothing is cut either way.
            var component = Solve("PlnTrimSrf", "S=@sq", "Pl=-5,0,0;0,1,0;0,0,1", "Pl=20,0,0;0,1,0;0,0,1");

            // Two planes miss, yet the warning is expected once, with both squares passed on whole
            // (area 100) and both flags false.
            Assert.Equal(new[] { "Plane does not intersect the surface." }, component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.All(component.Items<Brep>(0), b => Near(100, Area(b)));
            Assert.Equal(new[] { false, false }, component.Items<bool>(1));
        }

        [Fact]
        public void RebuildSurfaceKeepsTheTrims()
        {
            var brep = Single(Solve("RebSrf", "S=@disc", "uP=4", "vP=4", "uD=3", "vD=3"));
            var nurbs = (NurbsSurface)brep.Faces[0].UnderlyingSurface();

            // Control point counts in u and v, then the degrees, in that order.
            Assert.Equal(new[] { 4, 4, 3, 3 }, new[] { nurbs.Points.CountU, nurbs.Points.CountV, nurbs.Degree(0), nurbs.Degree(1) });
            Near(Math.PI * 4, Area(brep));
        }

        [Fact]
        public void RemapSurfaceDomainSetsTheDomainAndKeepsTheTrims()
        {
            // "I²=0,10,20,30" sets u to 0..10 and v to 20..30.
            var component = Solve("ReSrfDom²", "S=@half", "I²=0,10,20,30");
            var brep = Single(component);

            Assert.Equal(new Interval(0, 10), brep.Faces[0].Domain(0));
            Assert.Equal(new Interval(20, 30), brep.Faces[0].Domain(1));
            // Output 1 holds the domain before remapping; half spans x 5..7, so u was 5..7.
            Assert.Equal(new Interval(5, 7), component.Items<UVInterval>(1).Single().U);
            // Half of the radius-2 disc: 4π / 2 = 2π.
            Near(Math.PI * 2, Area(brep));
        }

        [Fact]
        public void RemapSurfaceDomainOntoAnUnevenGuideKeepsTheDisc()
        {
            // The disc's 4 x 4 domain stretched to the guide's 10 x 20: its circular trim stays a circle.
            var brep = Single(Solve("ReSrfDom²", "S=@tdisc", "G=@dom"));

            // The v domain comes from the guide's 0..20, while the area stays 4π because the trim
            // is remapped with the domain.
            Assert.Equal(new Interval(0, 20), brep.Faces[0].Domain(1));
            Near(Math.PI * 4, Area(brep));
        }

        [Fact]
        public void ReparameterizeSurfaceMakesTheDomainsUnit()
        {
            var component = Solve("ReparamSrf", "S=@half");
            var brep = Single(component);

            Assert.Equal(new Interval(0, 1), brep.Faces[0].Domain(0));
            Assert.Equal(new Interval(0, 1), brep.Faces[0].Domain(1));
            // Output 1 gives the old domain: v followed y from 3 to 7.
            Assert.Equal(new Interval(3, 7), component.Items<UVInterval>(1).Single().V);
            Near(P(5, 3, 0), P(7, 7, 0), brep);
        }

        [Fact]
        public void SuperimposeSurfaceCarriesTheReferenceTrimsOver()
        {
            // The disc fills its 4 x 4 square: on the 10 x 10 square it becomes a circle of radius 5.
            var brep = Single(Solve("SuperSrf", "R=@disc", "T=@sq", "uP=false", "vP=false", "uD=false", "vD=false", "uI=false", "vI=false"));

            // The disc's 3..7 square maps onto 0..10, scaling its radius 2 by 10 / 4 to 5: area
            // 25π.
            Near(Math.PI * 25, Area(brep));
        }

        [Fact]
        public void SwapSurfaceDirectionsKeepsTheTrimmedShape()
        {
            var swapped = Single(Solve("SwapSrfDir", "S=@half"));
            var reversed = Single(Solve("SwapSrfDir", "S=@half", "U=true", "UV=false"));

            // Swapping takes v's 3..7 as u; reversing u alone turns 5..7 into -7..-5.
            Assert.Equal(new Interval(3, 7), swapped.Faces[0].Domain(0));
            Assert.Equal(new Interval(-7, -5), reversed.Faces[0].Domain(0));
            foreach (var brep in new[] { swapped, reversed })
            {
                // Either change flips orientation, so the normal at the domain's middle points
                // down.
                Assert.True(brep.Faces[0].NormalAt(brep.Faces[0].Domain(0).Mid, brep.Faces[0].Domain(1).Mid).Z < 0);
                Near(P(5, 3, 0), P(7, 7, 0), brep);
                Near(Math.PI * 2, Area(brep));
            }
        }

        [Fact]
        public void MeshToPolysurfaceMergesCoplanarFacesOnRequest()
        {
            // The 2 x 2 grid gives one face per quad, 4; F=true merges the coplanar quads into one
            // face of area 100.
            Assert.Equal(4, Single(Solve("Msh2Psrf", "M=@grid")).Faces.Count);
            var merged = Single(Solve("Msh2Psrf", "M=@grid", "F=true"));
            Assert.Single(merged.Faces);
            Near(100, Area(merged));
        }

        [Fact]
        public void MirrorCutPolysurfaceLoftsThroughTheBulge()
        {
            // With no reach, the kept half and its mirror rebuild the 10 x 10 x 10 box, 1000.
            Near(1000, Volume(Single(Solve("MirCutPsrf", "Ps=@box", "MP=" + AtX5))));
            // Reach 1 keeps 6..10 and its mirror 0..4; the default bulge -0.5 scales the middle
            // section to 5 x 5, giving two frusta of (100 + 25 + 50) / 3.
            var bridged = Single(Solve("MirCutPsrf", "Ps=@box", "MP=" + AtX5, "R=1"));
            Assert.True(bridged.IsSolid);
            // Kept 6..10 and mirrored 0..4 are 400 each; the two 1-thick frusta between them are
            // 1/3 · (100 + 25 + √(100·25)) = 175/3 each.
            Near(800 + 2 * 175 / 3.0, Volume(bridged));
        }

        [Fact]
        public void MirrorCutsOfUncutShapesMirrorTheKeptSideOrGiveNull()
        {
            var kept = Solve("MirCutPsrf", "Ps=@box", "MP=-5,0,0;0,1,0;0,0,1");
            var dropped = Solve("MirCutSrf", "S=@sq", "MP=20,0,0;0,1,0;0,0,1");
            var keep = Solve("MirCutSrf", "S=@sq", "MP=20,0,0;0,1,0;0,0,1", "K=true");

            // The box lies wholly on the normal's side of x = -5, so it is kept, and mirroring x
            // to -10 - x puts it at -20..-10.
            Near(P(-20, 0, 0), P(-10, 10, 10), kept.Items<Brep>(0)[1]);
            // The square lies wholly behind x = 20, so nothing is kept and output 0 holds one
            // null.
            Assert.Equal(new Brep[] { null }, dropped.Items<Brep>(0));
            // K=true keeps it anyway; x becomes 40 - x, from 30 to 40.
            Near(P(30, 0, 0), P(40, 10, 0), keep.Items<Brep>(0)[1]);
            Assert.All(new[] { kept, dropped, keep }, c => Assert.False(c.Items<bool>(4).Single()));
        }

        [Fact]
        public void MirrorCutsTakeTheLinearConnectionForAnUnknownType()
        {
            var surface = Solve("MirCutSrf", "S=@sq", "MP=" + AtX5, "T=7");
            var polysurface = Solve("MirCutPsrf", "Ps=@box", "MP=" + AtX5, "T=9");

            // Type 7 raises a remark on the surface and type 9 a warning on the polysurface, while
            // both still yield the linear results: 100 and 1000.
            Assert.Single(surface.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            Assert.Single(polysurface.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Near(100, Area(Single(surface)));
            Near(1000, Volume(Single(polysurface)));
        }

        [Fact]
        public void ShellPolysurfaceHollowsInwardOrThickensOutward()
        {
            // Top removed: 1000 less an 8 x 8 x 9 hollow; outward, a 12 x 12 x 11 box less the cube.
            Near(424, Volume(Single(Solve("ShellPsrf", "Ps=@box", "R=5"))));
            // Inward with the top (face 5) removed: 1000 - 8 · 8 · 9 = 424. Outward by 1: 12 · 12
            // · 11 - 1000 = 584.
            Near(584, Volume(Single(Solve("ShellPsrf", "Ps=@box", "R=5", "T=-1"))));
            // The box has 6 faces, so index 9 is out of range.
            var wrong = Solve("ShellPsrf", "Ps=@box", "R=9");
            Assert.Equal(new[] { "Faces removal index exceeds the polysurface (Brep) face count." }, wrong.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void TwistedBoxStripOffsetsAgainstTheRuledNormal()
        {
            // Three parameters give two boxes; the second spans t 0.5 to 1, x 5 to 10.
            var boxes = Solve("TBoxStrip", "R¹=@r1", "R²=@r2", "t=0", "t=0.5", "t=1").Items<Point3d[]>(0);

            Assert.Equal(2, boxes.Count);
            // Rail 1 and rail 2 at the start, rail 2 and rail 1 at the end, then the same four
            // corners 2 down in z.
            var expected = new[] { P(5, 0, 0), P(5, 2, 0), P(10, 2, 0), P(10, 0, 0), P(5, 0, -2), P(5, 2, -2), P(10, 2, -2), P(10, 0, -2) };
            for (int i = 0; i < 8; i++)
                Assert.True(expected[i].DistanceTo(boxes[1][i]) < 1e-9, $"corner {i}: {boxes[1][i]}");
        }

        [Fact]
        public void TwistedBoxStripVariablePadsTheShorterParameters()
        {
            // t² is 0, 0.2 padded with 0.2: the second box has both rail 2 corners at x = 2.
            var boxes = Solve("TTBoxStripVar", "R¹=@r1", "R²=@r2", "t¹=0", "t¹=0.5", "t¹=1", "t²=0", "t²=0.2", "T=1").Items<Point3d[]>(0);

            Assert.Equal(2, boxes.Count);
            // t² is padded to 0, 0.2, 0.2, so the second box's rail 2 corners both sit at 0.2 · 10
            // = 2.
            Assert.Equal(new[] { 5.0, 2, 2, 10, 5, 2, 2, 10 }, Enumerable.Range(0, 8).Select(i => Math.Round(boxes[1][i].X, 9)));
            // T=1 sets the depth, so corner 6 lies at z = -1.
            Assert.Equal(-1, boxes[1][6].Z, 9);
        }
    }
}
