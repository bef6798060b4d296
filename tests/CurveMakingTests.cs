/*
 * Checks the curve-making components by solving each one by name and reading back its outputs, its
 * runtime messages, or both. Solved.Doc builds a Rhino document from key and geometry pairs.
 * Runner.Solve takes a component name, a document and input strings such as "F=0.5", "P=1,0,0" or
 * "C=@lines", where the part after @ is one of the keys given to Solved.Doc. Most tests use the
 * static Doc, built once and shared through Solve. Tests that need other geometry build a small
 * document of their own. Results are read by output index with Items, and points are compared
 * within a distance tolerance through Near.
 */
using System.Drawing;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    /// <summary>
    /// The curve-making components: tweens along interpolated paths, averages,
    /// offsets, rebuilds, fits, closings and blends of curves.
    /// </summary>
    public class CurveMakingTests
    {
        /// <summary>
        /// Builds a point whose z defaults to 0, so every helper below draws in the XY plane unless
        /// a height is given.
        /// </summary>
        private static Point3d Pt(double x, double y, double z = 0) => new Point3d(x, y, z);

        /// <summary>
        /// Reads the numbers as x, y pairs: Pl(0, 0, 4, 0, 4, 3) is the open polyline
        /// (0,0)-(4,0)-(4,3). With an odd count the last number is dropped, since the range runs to
        /// Length / 2. A polyline closes only when its last pair repeats its first, as in the
        /// square and sect keys.
        /// </summary>
        private static PolylineCurve Pl(params double[] xy) =>
            new PolylineCurve(Enumerable.Range(0, xy.Length / 2).Select(i => Pt(xy[2 * i], xy[2 * i + 1])));

        /// <summary>A 2 x 2 grid of unit quads at height z, moved x along.</summary>
        private static Mesh Grid(double z, double x = 0)
        {
            // Vertex j * 3 + i sits at (x + i, j, z), so vertex 0 is (x, 0, z) and vertex 8 is the
            // far corner (x + 2, 2, z), the vertex the repeated-mesh tests read.
            var mesh = new Mesh();
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 3; i++)
                    mesh.Vertices.Add(x + i, j, z);
            // Face j * 2 + i takes vertices (i, j), (i + 1, j), (i + 1, j + 1), (i, j + 1),
            // counter-clockwise seen from above; face 3 is the unit square from (1,1) to (2,2).
            for (int j = 0; j < 2; j++)
                for (int i = 0; i < 2; i++)
                    mesh.Faces.AddFace(j * 3 + i, j * 3 + i + 1, j * 3 + i + 4, j * 3 + i + 3);
            return mesh;
        }

        /// <summary>
        /// A cube of side size whose lowest corner is (x0, y0, z0); the tbs key holds three cubes
        /// of side 2 at x 0, 4 and 8.
        /// </summary>
        private static Brep BoxBrep(double x0, double y0, double z0, double size) =>
            Brep.CreateFromBox(new Box(Plane.WorldXY, new Interval(x0, x0 + size), new Interval(y0, y0 + size), new Interval(z0, z0 + size)));

        private static PolyCurve Mixed()
        {
            // One segment of each degree in order: a line from (0,0) to (4,0), a semicircle
            // through (6,2) as a degree 2 NURBS arc, then a cubic ending at (12,0). The segment
            // tests read their degree outputs as {1, 2, 3} because of this order.
            var curve = new PolyCurve();
            curve.Append(new LineCurve(Pt(0, 0), Pt(4, 0)));
            curve.Append(new Arc(Pt(4, 0), Pt(6, 2), Pt(8, 0)).ToNurbsCurve());
            curve.Append(NurbsCurve.Create(false, 3, new[] { Pt(8, 0), Pt(9, -1), Pt(10, 1), Pt(12, 0) }));
            return curve;
        }

        /// <summary>
        /// A cubic with six control points that ends on its last control point (10,0). The SuperCrv
        /// test expects its count of 6, degree 3 and domain 0 to 3, and the averaging tests expect
        /// its end point.
        /// </summary>
        private static readonly NurbsCurve Wave =
            NurbsCurve.Create(false, 3, new[] { Pt(0, 0), Pt(2, 3), Pt(4, -3), Pt(6, 3), Pt(8, -3), Pt(10, 0) });

        /// <summary>
        /// Keys can repeat: lines, plines, m2, m3 and tbs each hold several objects in the order
        /// given. Order matters: the weighted average pairs W=1 with the line at y 0 and W=3 with
        /// the line at y 4. m2 holds grids at z 0 and 2, and m3 holds grids at z 0, 2 and 4.
        /// </summary>
        private static readonly File3dm Doc = Solved.Doc(
            ("l0", new LineCurve(Pt(0, 0), Pt(10, 0))),
            ("lines", new LineCurve(Pt(0, 0), Pt(10, 0))), ("lines", new LineCurve(Pt(0, 4), Pt(10, 4))),
            ("open", Pl(0, 0, 4, 0, 4, 3)), ("square", Pl(0, 0, 4, 0, 4, 4, 0, 4, 0, 0)),
            ("plines", Pl(0, 0, 4, 0, 8, 0)), ("plines", Pl(0, 4, 2, 4, 4, 4, 8, 4)),
            ("wave", Wave), ("mixed", Mixed()), ("zline", new LineCurve(Pt(0, 0), Pt(0, 0, 10))),
            ("srf", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10))),
            ("onsrf", new LineCurve(Pt(1, 5), Pt(9, 5))),
            ("m2", Grid(0)), ("m2", Grid(2)), ("m3", Grid(0)), ("m3", Grid(2)), ("m3", Grid(4)),
            ("tbs", BoxBrep(0, 0, 0, 2)), ("tbs", BoxBrep(4, 0, 0, 2)), ("tbs", BoxBrep(8, 0, 0, 2)),
            ("sect", Pl(0, 0, 2, 0, 2, 2, 0, 2, 0, 0)));

        /// <summary>
        /// Solves against the shared Doc; tests with their own documents call Runner.Solve
        /// directly.
        /// </summary>
        private static GH_Component Solve(string name, params string[] inputs) => Runner.Solve(name, Doc, inputs);

        /// <summary>
        /// Passes when the points are closer than the tolerance; the message prints both points so
        /// a failure shows the miss.
        /// </summary>
        private static void Near(Point3d expected, Point3d actual, double tolerance = 1e-9) =>
            Assert.True(expected.DistanceTo(actual) < tolerance, $"expected {expected}, got {actual}");

        /// <summary>
        /// Compares the counts first, so a missing or extra point fails before any pair is checked.
        /// </summary>
        private static void Near(Point3d[] expected, Point3d[] actual, double tolerance = 1e-9)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Near(expected[i], actual[i], tolerance);
        }

        /// <summary>
        /// Control point locations of the NURBS form, which lets a line be checked as its two end
        /// points.
        /// </summary>
        private static Point3d[] Cvs(Curve curve) => curve.ToNurbsCurve().Points.Select(p => p.Location).ToArray();

        /// <summary>
        /// The item-th curve of one output; both indices default to 0, the first result of the
        /// first output.
        /// </summary>
        private static Curve Crv(GH_Component component, int output = 0, int item = 0) => component.Items<Curve>(output)[item];

        // Points, vectors, colours, planes

        [Fact]
        public void TweenConsecutivePointsFollowsEachSegmentOfThePath()
        {
            // Collinear points: the chord path is the x axis, halfway along each segment by length.
            var line = Solve("TwnConPts", "P=0,0,0", "P=1,0,0", "P=3,0,0", "F=0.5", "I=1");
            Near(new[] { Pt(0.5, 0), Pt(2, 0) }, line.Items<Point3d>(0).ToArray());

            // The interpolated path passes through every point, so factor 1 gives the next point.
            var curved = Solve("TwnConPts", "P=0,0,0", "P=1,1,0", "P=3,0,0", "P=4,2,0", "F=1", "I=1");
            // Four points give three tweens, each equal to the later point of its pair; the
            // tolerance is 1e-6 because the path is curved.
            Near(new[] { Pt(1, 1), Pt(3, 0), Pt(4, 2) }, curved.Items<Point3d>(0).ToArray(), 1e-6);
        }

        [Fact]
        public void TweenThroughPointsEqualizedRunsAlongTheWholePath()
        {
            // Path length 3: factors 0.25 and 0.5 land 0.75 and 1.5 along it.
            var component = Solve("TwnThruPts", "P=0,0,0", "P=1,0,0", "P=3,0,0", "F=0.25", "F=0.5", "E=true", "I=1");
            Near(new[] { Pt(0.75, 0), Pt(1.5, 0) }, component.Items<Point3d>(0).ToArray());
        }

        [Fact]
        public void TweenThroughTwoPointsEqualizedOnALinearPath()
        {
            // Two points, linear, degree 1: the path is the line itself.
            var component = Solve("TwnThruPts", "P=0,0,0", "P=4,0,0", "F=0", "F=0.25", "E=true", "D=1");
            // Factor 0 returns the first point, and 0.25 of the 4 long line lands at x 1.
            Near(new[] { Pt(0, 0), Pt(1, 0) }, component.Items<Point3d>(0).ToArray());
        }

        [Fact]
        public void TweenConsecutiveVectorsBlendsTheTips()
        {
            // Each tween lies halfway between two tips: (1,0,0) and (0,1,0) give (0.5,0.5,0), and
            // (0,1,0) and (0,0,2) give (0,0.5,1).
            var component = Solve("TwnConVecs", "V=1,0,0", "V=0,1,0", "V=0,0,2", "F=0.5");
            // The vectors are turned into points only to reuse the Near checks.
            var tweens = component.Items<Vector3d>(0).Select(v => new Point3d(v)).ToArray();
            Near(new[] { Pt(0.5, 0.5), Pt(0, 0.5, 1) }, tweens);
        }

        [Fact]
        public void TweenThroughVectorsMapsTheFactorOverAllVectors()
        {
            // Normalized 0.75 of three vectors is index 1.5: halfway from (3,0,0) to (5,0,0).
            var component = Solve("TwnThruVecs", "V=1,0,0", "V=3,0,0", "V=5,0,0", "F=0.75", "I=1");
            Near(Pt(4, 0), new Point3d(component.Items<Vector3d>(0).Single()));
        }

        [Fact]
        public void TweenThroughTwoVectorsEqualizedOnALinearPath()
        {
            // Two vectors, linear, degree 1: the path is the line between the tips.
            var component = Solve("TwnThruVecs", "V=1,0,0", "V=5,0,0", "F=0.25", "E=true", "D=1");
            // Tips at x 1 and 5: 1 + 0.25 * 4 = 2, compared to nine decimal places.
            Assert.Equal(2, component.Items<Vector3d>(0).Single().X, 9);
        }

        [Fact]
        public void TweenConsecutiveColorsBlendsEachPair()
        {
            var component = Solve("TwnConCols", "Cl=255,0,0", "Cl=0,0,255", "Cl=0,255,0", "F=0.5");
            var colours = component.Items<Color>(0).Select(c => c.ToArgb());
            // Halfway between 255 and 0 is 127.5, which the expected values round to 128. Colours
            // compare as ARGB integers, so alpha 255 must match too.
            Assert.Equal(new[] { Color.FromArgb(128, 0, 128).ToArgb(), Color.FromArgb(0, 128, 128).ToArgb() }, colours);
        }

        [Fact]
        public void TweenThroughColorsReachesTheMiddleColourHalfway()
        {
            var component = Solve("TwnThruCols", "Cl=255,0,0", "Cl=0,255,0", "Cl=0,0,255", "F=0.25", "F=0.5");
            var colours = component.Items<Color>(0).Select(c => c.ToArgb());
            // Factor 0.25 of three colours is halfway from red to green, (128,128,0), and 0.5
            // lands exactly on green.
            Assert.Equal(new[] { Color.FromArgb(128, 128, 0).ToArgb(), Color.FromArgb(0, 255, 0).ToArgb() }, colours);
        }

        [Fact]
        public void TweenConsecutivePlanesMovesAndTurnsHalfway()
        {
            // The x axis turns from world x to world y; halfway it points along the diagonal.
            var component = Solve("TwnConPlns", "Pl=0,0,0;1,0,0;0,1,0", "Pl=4,0,0;0,1,0;-1,0,0", "F=0.5");
            // Single() fails unless two planes give exactly one tween.
            var plane = component.Items<Plane>(0).Single();
            Near(Pt(2, 0), plane.Origin);
            Near(new Point3d(new Vector3d(1, 1, 0) / System.Math.Sqrt(2)), new Point3d(plane.XAxis), 1e-9);
        }

        [Fact]
        public void TweenConsecutivePlanesWeightedStartsEachPairFromTheGivenFactor()
        {
            // The second pair mirrors the first: it does not start from the first pair's remapped factor.
            var component = Solve("TwnConPlns", "Pl=0,0,0", "Pl=10,0,0;0,1,0;-1,0,0", "Pl=10,10,0;-1,0,0;0,-1,0", "F=0.5", "I=1", "W=true");
            // Item 1 is the tween of the second pair, from (10,0) to (10,10); an x of 10.9375
            // shows that the path bows out past the straight segment.
            Near(Pt(10.9375, 4.0625), component.Items<Plane>(0)[1].Origin);
        }

        [Fact]
        public void TweenThroughPlanesPassesTheMiddlePlane()
        {
            // A plane given by its origin alone keeps the world x axis, as the F=0.5 check shows.
            // F=0.5 of three planes is the middle plane, and F=1 is the last, whose x axis points
            // along world y.
            var component = Solve("TwnThruPlns", "Pl=0,0,0", "Pl=2,0,0", "Pl=4,0,0;0,1,0;-1,0,0", "F=0.5", "F=1", "I=1");
            var planes = component.Items<Plane>(0);
            Near(Pt(2, 0), planes[0].Origin);
            Near(Pt(1, 0), new Point3d(planes[0].XAxis));
            Near(Pt(4, 0), planes[1].Origin);
            Near(Pt(0, 1), new Point3d(planes[1].XAxis));
        }

        [Fact]
        public void TweenThroughPlanesEqualizesTwoPlanesOnAStraightPath()
        {
            // 0.25 along the straight path from x 0 to x 10 is 2.5.
            var planes = Solve("TwnThruPlns", "Pl=0,0,0", "Pl=10,0,0", "E=true", "D=1", "I=0", "F=0.25").Items<Plane>(0);
            Assert.Equal(2.5, planes.Single().OriginX, 9);
        }

        // Meshes and twisted boxes

        [Fact]
        public void TweenConsecutiveMeshesMovesEveryVertex()
        {
            // m2 runs from z 0 to z 2, so 0.25 puts all nine vertices at z 0.5.
            var mesh = Solve("TwnConMshs", "M=@m2", "F=0.25").Items<Mesh>(0).Single();
            Assert.Equal(9, mesh.Vertices.Count);
            Assert.All(mesh.Vertices.ToPoint3dArray(), v => Assert.Equal(0.5, v.Z, 9));
        }

        [Fact]
        public void TweenConsecutiveMeshesTakesARepeatedOrStillMesh()
        {
            // Interpolated paths through a repeated mesh, and through meshes that do not move.
            var repeated = Runner.Solve("TwnConMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(2))), "M=@m", "F=0.5", "I=1");
            var still = Runner.Solve("TwnConMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(0))), "M=@m", "F=0.5", "I=1");
            // Mesh vertices hold single-precision coordinates, so Z is widened to double to match
            // the expected array.
            Assert.Equal(new double[] { 0, 1 }, repeated.Items<Mesh>(0).Select(m => (double)m.Vertices[8].Z));
            Assert.Equal(new double[] { 0, 0 }, still.Items<Mesh>(0).Select(m => (double)m.Vertices[8].Z));
        }

        [Fact]
        public void TweenThroughMeshesSpansAllMeshes()
        {
            // m3 is z 0, 2, 4: 0.75 of three meshes is index 1.5, halfway from z 2 to z 4, which
            // is z 3.
            var mesh = Solve("TwnThruMshs", "M=@m3", "F=0.75").Items<Mesh>(0).Single();
            Assert.All(mesh.Vertices.ToPoint3dArray(), v => Assert.Equal(3, v.Z, 9));
        }

        [Fact]
        public void TweenThroughMeshesTakesARepeatedOrStillMeshAndEqualizesTwo()
        {
            // 0.75 of z 0, 0, 2 is index 1.5, halfway between the last two meshes, so z 1. Still
            // meshes stay at z 0. Two meshes equalized from z 0 to 2 at 0.25 give z 0.5.
            var repeated = Runner.Solve("TwnThruMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(2))), "M=@m", "F=0.75", "I=1");
            var still = Runner.Solve("TwnThruMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(0))), "M=@m", "F=0.75", "I=1");
            var equalized = Solve("TwnThruMshs", "M=@m2", "F=0.25", "E=true", "I=0", "D=1");
            Assert.All(repeated.Items<Mesh>(0).Single().Vertices.ToPoint3dArray(), v => Assert.Equal(1, v.Z, 9));
            Assert.All(still.Items<Mesh>(0).Single().Vertices.ToPoint3dArray(), v => Assert.Equal(0, v.Z, 9));
            Assert.All(equalized.Items<Mesh>(0).Single().Vertices.ToPoint3dArray(), v => Assert.Equal(0.5, v.Z, 9));
        }

        [Fact]
        public void TweenThroughMeshesEqualizedColoursAreTheSameForEveryVertex()
        {
            // Each mesh gets one colour on every vertex, so the equalized tween must also carry a
            // single colour across all nine vertices.
            static Mesh Coloured(double z, Color colour) { var mesh = Grid(z); mesh.VertexColors.CreateMonotoneMesh(colour); return mesh; }
            var doc = Solved.Doc(("c", Coloured(0, Color.FromArgb(255, 0, 0))), ("c", Coloured(1, Color.FromArgb(0, 255, 0))), ("c", Coloured(3, Color.FromArgb(0, 0, 255))));
            var mesh = Runner.Solve("TwnThruMshs", doc, "M=@c", "F=0.3", "E=true", "I=1", "C=2").Items<Mesh>(0).Single();
            Assert.Single(mesh.VertexColors.Select(c => c.ToArgb()).Distinct());
        }

        [Fact]
        public void BlendConsecutiveMeshesTakesOneFactorPerVertex()
        {
            // Two factors for nine vertices: the last repeats, so only vertex 0 stays at z 0.
            var mesh = Solve("BlndConMshs", "M=@m2", "F=0", "F=1").Items<Mesh>(0).Single();
            var z = mesh.Vertices.ToPoint3dArray().Select(v => v.Z).ToArray();
            Assert.Equal(new double[] { 0, 2, 2, 2, 2, 2, 2, 2, 2 }, z);
        }

        [Fact]
        public void BlendConsecutiveMeshesTakesARepeatedOrStillMesh()
        {
            // The same repeated and still grids as the consecutive tween test, with the same
            // expected heights for vertex 8.
            var repeated = Runner.Solve("BlndConMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(2))), "M=@m", "F=0.5", "I=1");
            var still = Runner.Solve("BlndConMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(0))), "M=@m", "F=0.5", "I=1");
            Assert.Equal(new double[] { 0, 1 }, repeated.Items<Mesh>(0).Select(m => (double)m.Vertices[8].Z));
            Assert.Equal(new double[] { 0, 0 }, still.Items<Mesh>(0).Select(m => (double)m.Vertices[8].Z));
        }

        [Fact]
        public void BlendThroughMeshesMapsEachVertexFactorOverAllMeshes()
        {
            // Factors go to vertices in order and the last one repeats: 0.5 is the middle mesh at
            // z 2, 1 is the last mesh at z 4, and 0 keeps vertices 2 to 8 at z 0.
            var mesh = Solve("BlndThruMshs", "M=@m3", "F=0.5", "F=1", "F=0").Items<Mesh>(0).Single();
            var z = mesh.Vertices.ToPoint3dArray().Select(v => v.Z).ToArray();
            Assert.Equal(new double[] { 2, 4, 0, 0, 0, 0, 0, 0, 0 }, z);
        }

        [Fact]
        public void BlendThroughMeshesTakesARepeatedOrStillMeshAndEqualizesTwo()
        {
            // The expected heights match the TwnThruMshs case: z 1, z 0 and z 0.5.
            var repeated = Runner.Solve("BlndThruMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(2))), "M=@m", "F=0.75", "I=1");
            var still = Runner.Solve("BlndThruMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(0))), "M=@m", "F=0.75", "I=1");
            var equalized = Solve("BlndThruMshs", "M=@m2", "F=0.25", "E=true", "I=0", "D=1");
            Assert.All(repeated.Items<Mesh>(0).Single().Vertices.ToPoint3dArray(), v => Assert.Equal(1, v.Z, 9));
            Assert.All(still.Items<Mesh>(0).Single().Vertices.ToPoint3dArray(), v => Assert.Equal(0, v.Z, 9));
            Assert.All(equalized.Items<Mesh>(0).Single().Vertices.ToPoint3dArray(), v => Assert.Equal(0.5, v.Z, 9));
        }

        [Fact]
        public void BlendThroughMeshesKeepsOneColourSharedByAllMeshes()
        {
            // Every mesh is red, so with or without equalizing, red should be the only colour that
            // comes out.
            static Mesh Red(double z) { var mesh = Grid(z); mesh.VertexColors.CreateMonotoneMesh(Color.FromArgb(255, 0, 0)); return mesh; }
            var doc = Solved.Doc(("c", Red(0)), ("c", Red(1)), ("c", Red(3)));
            foreach (var equalized in new[] { "E=false", "E=true" })
            {
                var mesh = Runner.Solve("BlndThruMshs", doc, "M=@c", "F=0.25", "I=1", "C=2", equalized).Items<Mesh>(0).Single();
                Assert.Equal(new[] { Color.FromArgb(255, 0, 0).ToArgb() }, mesh.VertexColors.Select(c => c.ToArgb()).Distinct());
            }
        }

        /// <summary>
        /// The corner array of one twisted box in output 0; the tests read corner 0 at the low
        /// corner and corner 6 at the opposite high corner.
        /// </summary>
        private static Point3d[] Corners(GH_Component component, int item) => component.Items<Point3d[]>(0)[item];

        [Fact]
        public void TweenConsecutiveTwistedBoxesMovesEachCorner()
        {
            // Boxes side by side along x: the straight path puts the tweens at x 2 and 6.
            var component = Solve("TwnConTBoxs", "TB=@tbs", "F=0.5");
            // Three boxes give two tweens: halfway from x 0 to 4 is 2, and from x 4 to 8 is 6, so
            // the second tween's high corner is (8,2,2).
            Assert.Equal(2, component.Items<Point3d[]>(0).Count);
            Near(Pt(2, 0), Corners(component, 0)[0]);
            Near(Pt(8, 2, 2), Corners(component, 1)[6]);
        }

        [Fact]
        public void TweenThroughTwistedBoxesSpansAllBoxes()
        {
            // 0.25 of three boxes is halfway from the first box to the second, with the low corner
            // at x 2; 1 is the last box, with its high corner at (10,2,2).
            var component = Solve("TwnThruTBoxs", "TB=@tbs", "F=0.25", "F=1");
            Near(Pt(2, 0), Corners(component, 0)[0]);
            Near(Pt(10, 2, 2), Corners(component, 1)[6]);
        }

        [Fact]
        public void TweenThroughTwistedBoxesEqualizesAStraightPair()
        {
            // Two boxes, linear, degree 1: the equalized path is the straight line between them.
            var doc = Solved.Doc(("two", BoxBrep(0, 0, 0, 2)), ("two", BoxBrep(4, 0, 0, 2)));
            // 0.25 of the 4 long path puts the low corner at x 1.
            var component = Runner.Solve("TwnThruTBoxs", doc, "TB=@two", "F=0.25", "E=true", "D=1");
            Near(Pt(1, 0), Corners(component, 0)[0]);
        }

        [Fact]
        public void TwistedBoxConsecutiveMeshesFillsEachFaceLayer()
        {
            // Default w {0, 0.5, 1}: two layers of four unit boxes; box 7 is face 3 from z 1 to 2.
            var component = Solve("TBoxConMshs", "M=@m2");
            // Four faces times two layers gives 8 boxes, counted layer by layer, so the index is
            // layer * 4 + face; box 4 in the TBoxThruMshs test confirms the order.
            Assert.Equal(8, component.Items<Point3d[]>(0).Count);
            Near(Pt(1, 1, 1), Corners(component, 7)[0]);
            Near(Pt(2, 2, 2), Corners(component, 7)[6]);
        }

        [Fact]
        public void TwistedBoxConsecutiveMeshesStaysOnARepeatedMesh()
        {
            // Chord paths through z 0, 0, 2: the first span stays at z 0, the second rises straight.
            var component = Runner.Solve("TBoxConMshs", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(2))), "M=@m", "I=1");
            // Two spans times two layers times four faces gives 16 boxes; boxes 0 to 7 belong to
            // the flat first span, and box 15 tops the last span.
            Assert.Equal(16, component.Items<Point3d[]>(0).Count);
            Assert.All(Corners(component, 7), p => Assert.Equal(0, p.Z, 9));
            Near(Pt(2, 2, 2), Corners(component, 15)[6]);
        }

        [Fact]
        public void TwistedBoxConsecutiveMeshesOfOldDocumentsTakeARepeatedOrStillMesh()
        {
            // The obsolete component is held to the same results, and meshes that never move still
            // give all 16 boxes, flat at z 0.
            var repeated = Runner.Solve("TwistedBoxConsecutiveMeshes_OBSOLETE", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(2))), "M=@m", "I=1");
            var still = Runner.Solve("TwistedBoxConsecutiveMeshes_OBSOLETE", Solved.Doc(("m", Grid(0)), ("m", Grid(0)), ("m", Grid(0))), "M=@m", "I=1");
            Assert.All(Corners(repeated, 7), p => Assert.Equal(0, p.Z, 9));
            Near(Pt(2, 2, 2), Corners(repeated, 15)[6]);
            Assert.Equal(16, still.Items<Point3d[]>(0).Count);
            Assert.All(Corners(still, 15), p => Assert.Equal(0, p.Z, 9));
        }

        [Fact]
        public void TwistedBoxThroughMeshesLayersOverAllMeshes()
        {
            // w 0.5 of three meshes is the middle mesh at z 2, so each layer is two units high.
            var component = Solve("TBoxThruMshs", "M=@m3", "w=0", "w=0.5", "w=1");
            Assert.Equal(8, component.Items<Point3d[]>(0).Count);
            Near(Pt(2, 2, 4), Corners(component, 7)[6]);
            // Box 4 is face 0 of the second layer, which starts on the middle mesh at z 2.
            Near(Pt(0, 0, 2), Corners(component, 4)[0]);
        }

        [Fact]
        public void TwistedBoxThroughMeshesEqualizesTwoMeshesAtDegreeOne()
        {
            // Two meshes straight from z 0 to z 2 at degree 1: the top corner of the last box lies
            // at z 2.
            var component = Solve("TBoxThruMshs", "M=@m2", "E=true", "D=1", "w=0", "w=0.5", "w=1");
            Assert.Equal(8, component.Items<Point3d[]>(0).Count);
            Near(Pt(2, 2, 2), Corners(component, 7)[6]);
        }

        [Fact]
        public void TwistedBoxThroughMeshesLoopsBackThroughTwoMeshes()
        {
            // Chord paths out to z 2 and back: w 0.5 of the loop is the second mesh.
            var component = Solve("TBoxThruMshs", "M=@m2", "L=true", "I=1", "w=0", "w=0.5", "w=1");
            Assert.Equal(8, component.Items<Point3d[]>(0).Count);
            // Box 3 tops the first layer at the second mesh, z 2; box 7 ends the second layer back
            // on the first mesh, z 0.
            Near(Pt(2, 2, 2), Corners(component, 3)[6]);
            Near(Pt(2, 2, 0), Corners(component, 7)[6]);
        }

        [Fact]
        public void TwistedBoxExtrudeStepsAlongTheDirectionCurve()
        {
            // The zline direction is 10 long, so t 0, 0.5 and 1 place steps at z 0, 5 and 10,
            // which gives two boxes.
            var component = Solve("TBoxExtr", "P=@sect", "D=@zline", "t=0", "t=0.5", "t=1");
            // A closed four-sided profile: corners 0..3 come from its points 3, 2, then one step up.
            var boxes = component.Items<Point3d[]>(0);
            Assert.Equal(2, boxes.Count);
            Near(new[] { Pt(0, 2, 0), Pt(2, 2, 0), Pt(2, 2, 5), Pt(0, 2, 5), Pt(0, 0, 0), Pt(2, 0, 0), Pt(2, 0, 5), Pt(0, 0, 5) }, boxes[0]);
            // The second box reaches the end of the direction curve at z 10.
            Assert.Equal(10, boxes[1][2].Z, 9);
        }

        [Fact]
        public void TwistedBoxLoftJoinsNeighbouringSections()
        {
            // The square 0..2 at z 0 and the square 0..4 at z 4 bound one box.
            var top = Pl(0, 0, 4, 0, 4, 4, 0, 4, 0, 0);
            // Lifts the larger square to z 4 so that the two sections bound a box.
            top.Translate(0, 0, 4);
            var component = Runner.Solve("TBoxLoft", Solved.Doc(("a", Pl(0, 0, 2, 0, 2, 2, 0, 2, 0, 0)), ("b", top)), "S=@a", "S=@b");
            var box = component.Items<Point3d[]>(0).Single();
            // Eight distinct corners rule out a box with two corners collapsed onto one point.
            Assert.Equal(8, box.Distinct().Count());
            Assert.Contains(box, p => p.DistanceTo(Pt(4, 4, 4)) < 1e-9);
            Assert.Contains(box, p => p.DistanceTo(Pt(2, 2)) < 1e-9);
        }

        // Curves

        [Fact]
        public void AverageCurveAveragesMatchingControlPoints()
        {
            var component = Solve("AvrCrv", "C=@lines");
            // The lines run at y 0 and y 4 from x 0 to 10, so matching control points average to y
            // 2.
            Near(new[] { Pt(0, 2), Pt(10, 2) }, Cvs(Crv(component)));

            // Unequal polylines get extra points first: (0,0)-(4,0)-(4,3) and (0,4)-(10,4) meet six by six.
            var mixed = Runner.Solve("AvrCrv", Solved.Doc(("a", Pl(0, 0, 4, 0, 4, 3)), ("b", Pl(0, 4, 10, 4))), "C=@a", "C=@b");
            // The end points (4,3) and (10,4) average to (7,3.5).
            Near(Pt(7, 3.5), Crv(mixed).PointAtEnd);
        }

        [Fact]
        public void AverageCurveKeepsACurveThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            // P=1 asks for a one-point rebuild, yet the result is still the plain y 2 average.
            // With R=12 the average of the wave with itself still ends at the wave's own end,
            // (10,0).
            Near(new[] { Pt(0, 2), Pt(10, 2) }, Cvs(Crv(Solve("AvrCrv", "C=@lines", "P=1"))));
            Near(Pt(10, 0), Crv(Solve("AvrCrv", "C=@wave", "C=@wave", "R=12")).PointAtEnd);
        }

        [Fact]
        public void WeightedAverageCurveWeighsEachCurve()
        {
            // (0 * 1 + 4 * 3) / 4 = 3.
            var component = Solve("WavCrv", "C=@lines", "W=1", "W=3");
            Near(new[] { Pt(0, 3), Pt(10, 3) }, Cvs(Crv(component)));
        }

        [Fact]
        public void WeightedAverageCurveKeepsACurveThatCannotBeRebuiltToOnePointOrRefitToDegreeTwelve()
        {
            // The same weighted y 3 result comes out when P=1 or R=12 cannot be applied.
            Near(new[] { Pt(0, 3), Pt(10, 3) }, Cvs(Crv(Solve("WavCrv", "C=@lines", "W=1", "W=3", "P=1"))));
            Near(Pt(10, 0), Crv(Solve("WavCrv", "C=@wave", "C=@wave", "W=1", "W=3", "R=12")).PointAtEnd);
        }

        [Fact]
        public void OffsetCurveMovesToTheRightOfTheCurve()
        {
            // l0 runs along +x, so its right side at the expected offset of 1 is y -1.
            var line = Solve("OffCrv", "C=@l0", "T=0");
            Near(Pt(0, -1), Crv(line).PointAtStart);
            Near(Pt(10, -1), Crv(line).PointAtEnd);

            // A counter-clockwise square offsets outward with sharp corners.
            var square = Crv(Solve("OffCrv", "C=@square", "D=1"));
            Assert.True(square.IsClosed);
            var box = square.GetBoundingBox(true);
            // Offsetting 0..4 outward by 1 gives the bounding box -1..5.
            Near(Pt(-1, -1), box.Min);
            Near(Pt(5, 5), box.Max);
        }

        [Fact]
        public void OffsetCurveReportsACurveThatCannotBeOffset()
        {
            // A line along z has no offset in the XY plane.
            foreach (var cap in new[] { "T=0", "T=1" })
            {
                var component = Solve("OffCrv", "C=@zline", cap);
                // Each cap setting gives exactly this one error and no curve.
                Assert.Equal("The curve could not be offset.", component.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
                Assert.Empty(component.Items<Curve>(0));
            }
        }

        [Fact]
        public void OffsetCurveFromSurfaceRisesAlongTheNormal()
        {
            // The plane surface faces +z, so D=2 lifts the line at y 5 from z 0 to z 2, checked at
            // both ends and at the middle.
            var component = Solve("OffCrvFromSrf", "C=@onsrf", "S=@srf", "D=2", "T=0");
            var curve = Crv(component);
            Near(Pt(1, 5, 2), curve.PointAtStart, 1e-6);
            Near(Pt(5, 5, 2), curve.PointAtNormalizedLength(0.5), 1e-6);
            Near(Pt(9, 5, 2), curve.PointAtEnd, 1e-6);
        }

        [Fact]
        public void RebuildCurveSetsCountDegreeAndDomain()
        {
            // I=5 To 3 comes back as the domain 3 to 5; all five control points stay on y 0, and
            // the end stays at (10,0).
            var component = Solve("RebCrv", "C=@l0", "P=5", "D=2", "I=5 To 3");
            var curve = Crv(component).ToNurbsCurve();
            Assert.Equal(5, curve.Points.Count);
            Assert.Equal(2, curve.Degree);
            Assert.Equal(new Interval(3, 5), curve.Domain);
            Assert.All(Cvs(curve), p => Assert.Equal(0, p.Y, 9));
            Near(Pt(10, 0), curve.PointAtEnd);
        }

        [Fact]
        public void CloseCurveMeetsTheEndsHalfway()
        {
            // Meet Ends moves both ends of (0,0)-(4,0)-(4,3) to the midpoint (2,1.5).
            var component = Solve("ClsCrv", "C=@open", "T=3");
            Near(new[] { Pt(2, 1.5), Pt(4, 0), Pt(2, 1.5) }, Cvs(Crv(component)));
            // Output 1 reports that the curve was closed.
            Assert.True(component.Items<bool>(1).Single());

            // Linear closing adds the 5 long gap.
            var linear = Solve("ClsCrv", "C=@open");
            Assert.True(Crv(linear).IsClosed);
            // The closing segment spans the 5 long gap from (4,3) to (0,0): 4 + 3 + 5 = 12.
            Assert.Equal(12, Crv(linear).GetLength(), 6);
        }

        [Fact]
        public void CompatibilizePolylinesAddsMidpointsUpToTheLargestCount()
        {
            // The largest count is four: three points get one midpoint, a line is rebuilt to four.
            var component = Solve("ComPLines", "Pl=@plines", "Pl=@l0");
            var curves = component.Items<Curve>(0);
            Near(new[] { Pt(0, 0), Pt(2, 0), Pt(4, 0), Pt(8, 0) }, Cvs(curves[0]));
            Near(new[] { Pt(0, 4), Pt(2, 4), Pt(4, 4), Pt(8, 4) }, Cvs(curves[1]));
            Near(new[] { Pt(0, 0), Pt(10.0 / 3, 0), Pt(20.0 / 3, 0), Pt(10, 0) }, Cvs(curves[2]));
            // Output 1 flags the curves that changed: the three-point polyline and the line, but
            // not the four-point polyline.
            Assert.Equal(new[] { true, false, true }, component.Items<bool>(1));
        }

        [Fact]
        public void FitCurveSegmentsFitsOnlyTheSearchedDegrees()
        {
            // S=2 picks only the degree 2 arc, which is fitted to D=3. Output 1 holds the fitted
            // degree, output 2 the segment degrees after fitting, output 3 the degrees before, and
            // output 4 which segments changed.
            var component = Solve("FitCrvSegs", "C=@mixed", "S=2", "D=3");
            Assert.Equal(new[] { 3 }, component.Items<int>(1));
            Assert.Equal(new[] { 1, 3, 3 }, component.Items<int>(2));
            Assert.Equal(new[] { 1, 2, 3 }, component.Items<int>(3));
            Assert.Equal(new[] { false, true, false }, component.Items<bool>(4));
            // The refitted arc still passes within 0.01 of its top point (6,2).
            Assert.True(Crv(component).ClosestPoint(Pt(6, 2), out double t) && Crv(component).PointAt(t).DistanceTo(Pt(6, 2)) < 0.01);
        }

        [Fact]
        public void FitCurveSmoothKeepsKinksAboveTheAngle()
        {
            // The open polyline turns a right angle at (4,0), and the test expects the fit with
            // a=1 to keep that corner.
            var component = Solve("FitCrvSmo", "C=@open", "D=3", "d=0.1", "a=1");
            var curve = Crv(component);
            Assert.Equal(3, curve.Degree);
            // A length of 7 is 4 + 3, so the cubic follows both legs to two decimal places.
            Assert.Equal(7, curve.GetLength(), 2);
            Assert.True(curve.ClosestPoint(Pt(4, 0), out double t) && curve.PointAt(t).DistanceTo(Pt(4, 0)) < 0.1);
        }

        [Fact]
        public void MirrorCutCurveMirrorsTheKeptSide()
        {
            // The part of (0,0)-(10,0) past x 4 is kept and mirrored across x = 4 to x -2.
            var component = Solve("MirCutCrv", "C=@l0", "MP=4,0,0;0,1,0;0,0,1");
            var curve = Crv(component);
            // The kept part from x 4 to 10 is 6 long and its mirror reaches x -2, 12 in all; the
            // end x values are sorted before comparing, so the check does not depend on the
            // result's direction.
            Assert.Equal(12, curve.GetLength(), 9);
            Assert.Equal(new[] { -2.0, 10.0 }, new[] { curve.PointAtStart.X, curve.PointAtEnd.X }.OrderBy(x => x));
            Assert.True(component.Items<bool>(4).Single());
        }

        [Fact]
        public void PrudeCurveBlendsAcrossTheKink()
        {
            // The kink at (4,0) is cut back 1 on each side, then bridged by a tangent blend.
            var component = Solve("PrudeCrv", "C=@open", "L=1");
            var curve = Crv(component);
            Near(Pt(0, 0), curve.PointAtStart);
            Near(Pt(4, 3), curve.PointAtEnd);
            // Cutting back 1 on each side leaves legs of 3 and 2, 5 in all. The blend from (3,0)
            // to (4,1) is longer than their √2 chord, and the whole stays shorter than the
            // original 7.
            Assert.True(curve.GetLength() < 7 && curve.GetLength() > 5 + System.Math.Sqrt(2));
            // (3,0), where the first leg was cut back, lies on the result.
            Assert.True(curve.ClosestPoint(Pt(3, 0), out double t) && curve.PointAt(t).DistanceTo(Pt(3, 0)) < 1e-6);
            // Output 1 flags that the curve was changed.
            Assert.True(component.Items<bool>(1).Single());
        }

        [Fact]
        public void PrudeCurvePassesTangentJoinsThroughUnchanged()
        {
            // Both polylines run straight along x, so no joint is kinked.
            var component = Solve("PrudeCrv", "C=@plines", "L=1");
            // Item 0 is the first polyline with its ends unchanged; item 1 keeps all four control
            // points of the second polyline.
            Near(new[] { Pt(0, 0), Pt(8, 0) }, new[] { Crv(component).PointAtStart, Crv(component).PointAtEnd });
            Near(new[] { Pt(0, 4), Pt(2, 4), Pt(4, 4), Pt(8, 4) }, Cvs(Crv(component, 0, 1)));
            Assert.Equal(new[] { false, false }, component.Items<bool>(1));
        }

        [Fact]
        public void RebuildCurveSegmentsRebuildsOnlyTheSearchedDegrees()
        {
            // S=1 picks only the line segment and rebuilds it with P=4 evenly spaced points: x 0,
            // 4/3, 8/3 and 4.
            var component = Solve("RebCrvSegs", "C=@mixed", "S=1", "P=4");
            Assert.Equal(new[] { 1, 2, 3 }, component.Items<int>(2));
            // The degrees stay {1, 2, 3}, and output 4 marks only the line as rebuilt.
            Assert.Equal(new[] { true, false, false }, component.Items<bool>(4));
            var line = Crv(component).DuplicateSegments()[0];
            Near(new[] { Pt(0, 0), Pt(4.0 / 3, 0), Pt(8.0 / 3, 0), Pt(4, 0) }, Cvs(line));
        }

        [Fact]
        public void SmoothCurveMovesOnlyTheUnclampedPointsWithinTolerance()
        {
            // Start type 1 keeps control points 0 and 1, end type 2 keeps 3, 4 and 5.
            var component = Solve("SmoCrv", "C=@wave", "d=0.1", "S=1", "E=2", "N=20");
            var cvs = Cvs(Crv(component));
            var before = Cvs(Wave);
            foreach (int i in new[] { 0, 1, 3, 4, 5 })
                Near(before[i], cvs[i]);
            // Only point 2 is free: it must move, but no farther than d=0.1, with 1e-9 of slack
            // for rounding.
            Assert.True(cvs[2].DistanceTo(before[2]) > 0 && cvs[2].DistanceTo(before[2]) <= 0.1 + 1e-9);
        }

        [Fact]
        public void SuperimposeCurveTakesTheReferenceCountDegreeAndDomain()
        {
            var component = Solve("SuperCrv", "R=@wave", "T=@l0");
            var curve = Crv(component).ToNurbsCurve();
            // The count, degree and domain come from the wave, while the shape comes from l0 on y
            // 0, so every control point stays on y 0.
            Assert.Equal(6, curve.Points.Count);
            Assert.Equal(3, curve.Degree);
            Assert.Equal(new Interval(0, 3), curve.Domain);
            Assert.All(Cvs(curve), p => Assert.Equal(0, p.Y, 9));
        }

        // Rules and branches

        [Fact]
        public void TweenPathsCorrectDegreeAndInterpolationInput()
        {
            // D=2 with three points draws exactly one Blank-level message.
            var even = Solve("TwnConPts", "P=0,0,0", "P=1,0,0", "P=3,0,0", "D=2", "I=1");
            Assert.Single(even.RuntimeMessages(GH_RuntimeMessageLevel.Blank));
            // I=7 and W=true each draw a warning, in that order, yet the tweens still equal the
            // chord result of the first test.
            var wrong = Solve("TwnConPts", "P=0,0,0", "P=1,0,0", "P=3,0,0", "I=7", "W=true");
            Assert.StartsWith("Valid interpolation values are 0,1,2,3.", wrong.RuntimeMessages(GH_RuntimeMessageLevel.Warning)[0]);
            Assert.StartsWith("Linear interpolation and degree 1", wrong.RuntimeMessages(GH_RuntimeMessageLevel.Warning)[1]);
            Near(new[] { Pt(0.5, 0), Pt(2, 0) }, wrong.Items<Point3d>(0).ToArray());

            // A single point has no pair to tween: the component draws an error and gives no
            // output.
            var one = Solve("TwnConPts", "P=0,0,0");
            Assert.Single(one.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(one.Items<Point3d>(0));
        }

        [Fact]
        public void TweenThroughUnnormalizedFactorsCountInPoints()
        {
            // Normalized off: factor 1.5 sits halfway between points 1 and 2; past the end clamps.
            var component = Solve("TwnThruPts", "P=0,0,0", "P=1,0,0", "P=3,0,0", "F=1.5", "F=7", "N=false");
            Near(new[] { Pt(2, 0), Pt(3, 0) }, component.Items<Point3d>(0).ToArray());

            // Loopback closes the path: factor 1 of the loop returns to the first point.
            var loop = Solve("TwnThruPts", "P=0,0,0", "P=2,2,0", "P=4,0,0", "F=1", "L=true", "I=1");
            Near(Pt(0, 0), loop.Items<Point3d>(0).Single(), 1e-6);
        }

        [Fact]
        public void OffsetCurveCapsAndBothSides()
        {
            // Both sides with linear caps: one closed rectangle around the line.
            var capped = Solve("OffCrv", "C=@l0", "B=-1");
            var loop = Crv(capped);
            Assert.True(loop.IsClosed);
            // The line is 10 long and offset 1 to each side, so the two offsets plus two end caps
            // of length 2 give 10 + 10 + 2 + 2 = 24.
            Assert.Equal(24, loop.GetLength(), 6);

            // Without caps, both sides stay as two open curves starting at y -1 and y 1; this
            // input set draws one remark.
            var open = Solve("OffCrv", "C=@l0", "B=-1", "T=0", "K=9");
            Assert.Single(open.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            Assert.Equal(new[] { -1.0, 1.0 }, open.Items<Curve>(0).Select(c => c.PointAtStart.Y));

            // Distance 0 leaves the curve where it is.
            var none = Solve("OffCrv", "C=@l0", "D=0");
            Near(Pt(0, 0), Crv(none).PointAtStart);
        }

        [Fact]
        public void CloseCurveRefusesLinearClosedAndFarCurves()
        {
            // A line cannot be closed, and it draws exactly this warning.
            var linear = Solve("ClsCrv", "C=@l0");
            Assert.Equal("If a curve is linear, it cannot be closed.", linear.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single());
            // The square is already closed; with T=5 it draws two warnings.
            var closed = Solve("ClsCrv", "C=@square", "T=5");
            Assert.Equal(2, closed.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Count);
            // With t=2, the ends of the open polyline, 5 apart, are not joined: output 1 is false
            // and the curve stays open.
            var far = Solve("ClsCrv", "C=@open", "t=2");
            Assert.False(far.Items<bool>(1).Single());
            Assert.False(Crv(far).IsClosed);
        }

        [Fact]
        public void AverageCurvesReportTheirInputMistakes()
        {
            // A single curve to average draws a remark.
            var single = Solve("AvrCrv", "C=@l0");
            Assert.Single(single.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            // Two curves with one weight draw the count error.
            var counts = Solve("WavCrv", "C=@lines", "W=1");
            Assert.Equal("You must supply equal amounts of weights and curves.", counts.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            // Weights 1 and -1 sum to zero, which the component refuses with this error.
            var zero = Solve("WavCrv", "C=@lines", "W=1", "W=-1");
            Assert.Equal("The added weights of all curves equals zero, this is not valid.", zero.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void SegmentComponentsLeaveUnsegmentedOrUnmatchedCurves()
        {
            // The wave is one NURBS curve with no segments to pick, so only a remark comes out.
            var whole = Solve("FitCrvSegs", "C=@wave", "S=3");
            Assert.StartsWith("Curve has no segments", whole.RuntimeMessages(GH_RuntimeMessageLevel.Remark).Single());
            // No segment of mixed has degree 5, so all three flags stay false.
            var unmatched = Solve("RebCrvSegs", "C=@mixed", "S=5");
            Assert.Equal("No segments of the curve match the search degrees.", unmatched.RuntimeMessages(GH_RuntimeMessageLevel.Remark).Single());
            Assert.Equal(new[] { false, false, false }, unmatched.Items<bool>(4));
        }

        [Fact]
        public void TwistedBoxExtrudeNeedsAGeometricDirection()
        {
            // This D value draws the direction error, and the test pins its exact text.
            var component = Solve("TBoxExtr", "P=@sect", "D=0,0,5");
            Assert.Equal("Extrusion direction must be a vector, curve, or point.", component.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            // A loft with only one section draws this error.
            var single = Runner.Solve("TBoxLoft", Doc, "S=@open");
            Assert.Equal("Cannot loft with one section", single.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }
    }
}
