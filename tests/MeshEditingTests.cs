/*
 * Builds one shared File3dm of named meshes, breps, curves and a point with Solved.Doc, then runs
 * mesh and twisted-box components by name through Runner.Solve, where "@name" inputs refer to
 * objects added under that name. BoxMesh and Grid make the base geometry, and Two, Flipped and
 * Unwelded derive variants from them. Near, ClosedOutward, Warning and Indices check the outputs.
 * Each test traces vertex and face counts, bounding boxes, orientation or runtime messages, for
 * normal inputs and for refused or out-of-range ones.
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
    public class MeshEditingTests
    {
        /// <summary>Box mesh x0..x1, y0..y1, z0..z1: 8 welded vertices, quads pointing out, the
        /// sides listed in <paramref name="skip"/> (0 bottom, 1 top, 2..5 around) left out.</summary>
        private static Mesh BoxMesh(double x0, double x1, double y0, double y1, double z0, double z1, params int[] skip)
        {
            var m = new Mesh();
            // Corners run counter-clockwise seen from +z: indices 0 to 3 lie on the bottom and 4
            // to 7 sit directly above them.
            foreach (var (x, y) in new[] { (x0, y0), (x1, y0), (x1, y1), (x0, y1) })
                m.Vertices.Add(x, y, z0);
            foreach (var (x, y) in new[] { (x0, y0), (x1, y0), (x1, y1), (x0, y1) })
                m.Vertices.Add(x, y, z1);
            // The bottom, 0,3,2,1, runs clockwise from above, so its normal points down. The top,
            // 4,5,6,7, points up. Each side is wound to face out; for example side 2, 0,1,5,4 on y
            // = y0, gives (B-A)×(C-A) = (x1-x0,0,0)×(x1-x0,0,z1-z0), which points to -y.
            int[][] sides = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            for (int i = 0; i < 6; i++)
                if (!skip.Contains(i))
                    m.Faces.AddFace(sides[i][0], sides[i][1], sides[i][2], sides[i][3]);
            m.Vertices.CullUnused();
            m.Normals.ComputeNormals();
            return m;
        }

        /// <summary>n × n unit quads on z = 0, pointing up.</summary>
        private static Mesh Grid(int n)
        {
            var m = new Mesh();
            // Vertices are stored row by row, so (i, j) sits at index j*(n+1)+i; for n = 2, the
            // point (1,1) is at index 4.
            for (int j = 0; j <= n; j++)
                for (int i = 0; i <= n; i++)
                    m.Vertices.Add(i, j, 0);
            for (int j = 0; j < n; j++)
                for (int i = 0; i < n; i++)
                    m.Faces.AddFace(j * (n + 1) + i, j * (n + 1) + i + 1, (j + 1) * (n + 1) + i + 1, (j + 1) * (n + 1) + i);
            m.Normals.ComputeNormals();
            return m;
        }

        /// <summary>
        /// A brep box over the same ranges as BoxMesh, built from an axis-aligned bounding box.
        /// </summary>
        private static Brep BoxBrep(double x0, double x1, double y0, double y1, double z0, double z1) =>
            Brep.CreateFromBox(new BoundingBox(x0, y0, z0, x1, y1, z1));

        /// <summary>
        /// Two separate pieces in one mesh: the 2 x 2 grid over x 0 to 2 and a unit box at x 5 to 6
        /// that touches it nowhere.
        /// </summary>
        private static Mesh Two()
        {
            var m = Grid(2);
            m.Append(BoxMesh(5, 6, 0, 1, 0, 1));
            return m;
        }

        /// <summary>
        /// Face 3 is the quad at x 1 to 2, y 1 to 2. Reversing it makes that one face point down
        /// while the other three point up.
        /// </summary>
        private static Mesh Flipped()
        {
            var m = Grid(2);
            m.Faces.SetFace(3, m.Faces[3].Flip());
            return m;
        }

        /// <summary>
        /// Copies each face of the 0..2 x 0..3 x 0..4 box as its own four-vertex mesh and appends
        /// it. Corners are therefore repeated per face rather than shared by index, while sitting
        /// at the box's 8 positions.
        /// </summary>
        private static Mesh Unwelded()
        {
            var box = BoxMesh(0, 2, 0, 3, 0, 4);
            var m = new Mesh();
            foreach (MeshFace f in box.Faces)
            {
                var side = new Mesh();
                // Reading f.D for every face holds here because every face of the box is a quad.
                foreach (int v in new[] { f.A, f.B, f.C, f.D })
                    side.Vertices.Add(box.Vertices[v]);
                side.Faces.AddFace(0, 1, 2, 3);
                m.Append(side);
            }
            return m;
        }

        // box: 0..2 x 0..3 x 0..4; tube: the box without bottom and top; row: four unit boxes
        // along x (0..4); cutter: a closed box -1..1.5 x -1..2 x -1..2 (mesh and brep), holding
        // the first row box and the centre of the second.
        private static readonly File3dm Doc = Solved.Doc(
            ("box", BoxMesh(0, 2, 0, 3, 0, 4)), ("openbox", BoxMesh(0, 2, 0, 3, 0, 4, 1)), ("tube", BoxMesh(0, 2, 0, 3, 0, 4, 0, 1)),
            ("grid", Grid(2)), ("g4", Grid(4)), ("two", Two()), ("flipped", Flipped()), ("unwelded", Unwelded()),
            ("ubox", BoxMesh(0, 1, 0, 1, 0, 1)), ("ubrep", BoxBrep(0, 1, 0, 1, 0, 1)),
            ("cutter", BoxMesh(-1, 1.5, -1, 2, -1, 2)), ("cutterb", BoxBrep(-1, 1.5, -1, 2, -1, 2)),
            ("open", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1)))),
            ("row", BoxBrep(0, 1, 0, 1, 0, 1)), ("row", BoxBrep(1, 2, 0, 1, 0, 1)), ("row", BoxBrep(2, 3, 0, 1, 0, 1)), ("row", BoxBrep(3, 4, 0, 1, 0, 1)),
            ("one", BoxBrep(0, 4, 0, 1, 0, 1)),
            ("sq", new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0), new Point3d(0, 2, 0), new Point3d(0, 0, 0) })),
            ("L", new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 3, 0) })),
            ("arc", new ArcCurve(new Circle(Plane.WorldXY, 2))),
            ("seg", new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 0, 6))),
            ("apex", new Point(new Point3d(1, 1, 3))));

        private static GH_Component Solve(string name, params string[] inputs) => Runner.Solve(name, Doc, inputs);

        /// <summary>
        /// Single() fails the test unless exactly one warning was raised.
        /// </summary>
        private static string Warning(GH_Component c) => c.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Single();

        /// <summary>
        /// Compares both corners within 1e-9, since trimmed, offset and welded coordinates come
        /// from floating-point arithmetic.
        /// </summary>
        private static void Near(BoundingBox expected, BoundingBox actual)
        {
            Assert.True(expected.Min.DistanceTo(actual.Min) < 1e-9 && expected.Max.DistanceTo(actual.Max) < 1e-9, $"expected {expected.Min} to {expected.Max}, got {actual.Min} to {actual.Max}");
        }

        /// <summary>Closed, every edge run both ways and every face pointing out of the solid.</summary>
        private static void ClosedOutward(Mesh mesh)
        {
            // The mesh must be oriented, meaning neighbouring faces agree in winding, with no
            // boundary edges, and must also report IsClosed.
            Assert.True(mesh.IsManifold(true, out bool oriented, out bool boundary) && oriented && !boundary && mesh.IsClosed);
            Point3d centre = mesh.GetBoundingBox(false).Center;
            // Face normals are recomputed first so the check sees the mesh's current winding.
            mesh.FaceNormals.ComputeFaceNormals();
            for (int f = 0; f < mesh.Faces.Count; f++)
                Assert.True(new Vector3d(mesh.FaceNormals[f]) * (mesh.Faces.GetFaceCenter(f) - centre) > 0, $"face {f} points in");
        }

        /// <summary>
        /// Output 1 of the twisted-box trims lists the indices of the boxes in the result.
        /// </summary>
        private static int[] Indices(GH_Component c) => c.Items<int>(1).ToArray();

        [Fact]
        public void MeshStatisticsCountsTwoPieces()
        {
            // A 2 x 2 grid (9 vertices, 4 quads) and a box (8, 6) in one mesh.
            var c = Solve("MshStats", "M=@two");
            // 17 is 9 grid vertices plus 8 box vertices, the first 10 is 4 quads plus 6 box faces,
            // and the last output is the 2 pieces.
            Assert.Equal(new[] { 17, 10, 10, 0, 0, 2 }, Enumerable.Range(0, 6).Select(i => c.Items<int>(i).Single()));
        }

        [Fact]
        public void IsMeshDisjointCountsPiecesByFaces()
        {
            var two = Solve("MshDisjn", "M=@two");
            Assert.Equal(new[] { true }, two.Items<bool>(0));
            Assert.Equal(new[] { 2 }, two.Items<int>(1));
            // Faces that only share positions are joined too.
            var unwelded = Solve("MshDisjn", "M=@unwelded");
            Assert.Equal(new[] { false }, unwelded.Items<bool>(0));
            Assert.Equal(new[] { 1 }, unwelded.Items<int>(1));
        }

        [Fact]
        public void MeshNakedEdgesGivesOneLoopPerOpening()
        {
            // Both openings of the tube are 2 x 3 rectangles at z = 0 and z = 4, each 2 + 3 + 2 +
            // 3 = 10 long.
            var c = Solve("MshNakedEdgs", "M=@tube");
            var loops = c.Items<Curve>(0);
            Assert.Equal(2, loops.Count);
            Assert.All(loops, l => Assert.True(l.IsClosed && Math.Abs(l.GetLength() - 10) < 1e-9));
            Assert.Equal(new[] { 0.0, 4.0 }, loops.Select(l => l.PointAtStart.Z).OrderBy(z => z));
            Assert.Equal(new[] { true }, c.Items<bool>(1));
        }

        [Fact]
        public void CloseMeshFillsEveryOpening()
        {
            // Filling the bottom and top returns to the box's 8 corners and 6 faces. Output 1
            // counts the 2 openings, output 2 holds their two boundary curves, and output 3 holds
            // one true for each.
            var c = Solve("ClsMsh", "M=@tube");
            Mesh closed = c.Items<Mesh>(0).Single();
            Assert.Equal(8, closed.Vertices.Count);
            Assert.Equal(6, closed.Faces.Count);
            ClosedOutward(closed);
            Assert.Equal(new[] { 2 }, c.Items<int>(1));
            Assert.Equal(2, c.Items<Curve>(2).Count);
            Assert.Equal(new[] { true, true }, c.Items<bool>(3));
        }

        [Fact]
        public void ClosedMeshesAndSmoothCurvesAreRefused()
        {
            // The box has no openings, so both components warn and return empty, zero or false
            // outputs.
            var naked = Solve("MshNakedEdgs", "M=@box");
            Assert.Equal("Mesh has no naked edges.", Warning(naked));
            Assert.Empty(naked.Items<Curve>(0));
            Assert.Equal(new[] { false }, naked.Items<bool>(1));

            var close = Solve("ClsMsh", "M=@box");
            Assert.Equal("Mesh is already closed.", Warning(close));
            Assert.Equal(new[] { 0 }, close.Items<int>(1));
            Assert.Equal(new[] { false }, close.Items<bool>(3));

            // An arc is not a polyline, so PLine2Msh raises an error and gives no mesh.
            var arc = Solve("PLine2Msh", "Pl=@arc");
            Assert.StartsWith("Curve must be a polyline", arc.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Empty(arc.Items<Mesh>(0));
        }

        [Fact]
        public void PolylineToMeshClosesAnOpenPolyline()
        {
            // (0,0) (4,0) (4,3) closed back to the start: one triangle of area 6, facing +z.
            Mesh mesh = Solve("PLine2Msh", "Pl=@L").Items<Mesh>(0).Single();
            Assert.Single(mesh.Faces);
            Assert.Equal(3, mesh.Vertices.Count);
            MeshFace f = mesh.Faces[0];
            Vector3d n = Vector3d.CrossProduct(mesh.Vertices[f.B] - mesh.Vertices[f.A], mesh.Vertices[f.C] - mesh.Vertices[f.A]);
            // (B-A)×(C-A) is twice the triangle's area, 2 × 6 = 12, and is the same for any
            // rotation of the corners. So pointing along +z means the corners run
            // counter-clockwise from above.
            Assert.Equal(new Vector3d(0, 0, 12), n);
        }

        [Fact]
        public void OffsetMeshMovesAlongTheNormals()
        {
            // With C=false, the grid moves 1 along its upward normals to a flat mesh at z = 1 with
            // the same 9 vertices.
            Mesh up = Solve("OffMsh", "M=@grid", "D=1", "C=false").Items<Mesh>(0).Single();
            Near(new BoundingBox(0, 0, 1, 2, 2, 1), up.GetBoundingBox(false));
            Assert.Equal(9, up.Vertices.Count);

            // Solid: the offset, the grid and 8 quads along the border.
            Mesh solid = Solve("OffMsh", "M=@grid", "D=1").Items<Mesh>(0).Single();
            // 18 is 9 grid vertices plus 9 offset ones. 16 is 4 + 4 quads plus 8 border quads, two
            // along each side of the 2 x 2 grid.
            Assert.Equal(18, solid.Vertices.Count);
            Assert.Equal(16, solid.Faces.Count);
            ClosedOutward(solid);
        }

        [Fact]
        public void OffsetMeshBothSidesSplitsOrSpans()
        {
            // With a second distance B=-2 and C=false, two separate meshes come out, at z = 1 and
            // z = -2, in that order.
            var two = Solve("OffMsh", "M=@grid", "D=1", "B=-2", "C=false").Items<Mesh>(0);
            Near(new BoundingBox(0, 0, 1, 2, 2, 1), two[0].GetBoundingBox(false));
            Near(new BoundingBox(0, 0, -2, 2, 2, -2), two[1].GetBoundingBox(false));
            // Solid from the first offset (z = 1) to the second (z = -2).
            Mesh span = Solve("OffMsh", "M=@grid", "D=1", "B=-2").Items<Mesh>(0).Single();
            Near(new BoundingBox(0, 0, -2, 2, 2, 1), span.GetBoundingBox(false));
            ClosedOutward(span);
            // Zero distance passes the mesh through.
            Assert.Equal(4, Solve("OffMsh", "M=@grid", "D=0").Items<Mesh>(0).Single().Faces.Count);
        }

        [Fact]
        public void PlaneTrimMeshKeepsTheSideThePlaneFaces()
        {
            // The plane z = 1 cuts the four sides: the top and the upper parts of the sides stay.
            var c = Solve("PlnTrimMsh", "M=@box", "Pl=0,0,1");
            Mesh upper = c.Items<Mesh>(0).Single();
            Near(new BoundingBox(0, 0, 1, 2, 3, 4), upper.GetBoundingBox(false));
            // 8 vertices are the top's 4 corners plus 4 where z = 1 cuts the vertical edges. 5
            // faces are the top and the four trimmed sides.
            Assert.Equal(8, upper.Vertices.Count);
            Assert.Equal(5, upper.Faces.Count);
            Assert.Equal(new[] { true }, c.Items<bool>(1));
            // With F=true, the lower part, z 0 to 1, is kept instead.
            Near(new BoundingBox(0, 0, 0, 2, 3, 1), Solve("PlnTrimMsh", "M=@box", "Pl=0,0,1", "F=true").Items<Mesh>(0).Single().GetBoundingBox(false));
        }

        [Fact]
        public void PlaneTrimMeshTypesAndMisses()
        {
            // Remove faces: only the top has no vertex below z = 1.
            Mesh top = Solve("PlnTrimMsh", "M=@box", "Pl=0,0,1", "T=1").Items<Mesh>(0).Single();
            Assert.Single(top.Faces);
            Near(new BoundingBox(0, 0, 4, 2, 3, 4), top.GetBoundingBox(false));

            // The plane z = 10 misses the box. The whole 6-face box comes back unchanged, with a
            // warning and output 1 false.
            var miss = Solve("PlnTrimMsh", "M=@box", "Pl=0,0,10");
            Assert.Equal("Plane does not intersect the mesh.", Warning(miss));
            Assert.Equal(6, miss.Items<Mesh>(0).Single().Faces.Count);
            Assert.Equal(new[] { false }, miss.Items<bool>(1));

            // The out-of-range T=7 warns, yet gives the same 5-face result as the run above
            // without T.
            var type = Solve("PlnTrimMsh", "M=@box", "Pl=0,0,1", "T=7");
            Assert.StartsWith("Valid trim type values are 0,1,2.", Warning(type));
            Assert.Equal(5, type.Items<Mesh>(0).Single().Faces.Count);
        }

        [Fact]
        public void RebuildMeshWeldsAndUnifies()
        {
            // Welding merges the 24 repeated corners into the box's 8 positions and keeps its 6
            // faces.
            Mesh welded = Solve("RebMsh", "M=@unwelded", "I=true").Items<Mesh>(0).Single();
            Assert.Equal(8, welded.Vertices.Count);
            Assert.Equal(6, welded.Faces.Count);
            // W=0.1 welds them as well, since coincident corners lie 0 apart.
            Assert.Equal(8, Solve("RebMsh", "M=@unwelded", "W=0.1").Items<Mesh>(0).Single().Vertices.Count);

            // The one face turned down is turned back up; Flip then turns them all down.
            Mesh unified = Solve("RebMsh", "M=@flipped", "U=true").Items<Mesh>(0).Single();
            // Each face normal's Z is compared to 9 decimal places.
            Assert.All(unified.FaceNormals, n => Assert.Equal(1, n.Z, 9));
            Mesh flipped = Solve("RebMsh", "M=@flipped", "U=true", "F=true").Items<Mesh>(0).Single();
            Assert.All(flipped.FaceNormals, n => Assert.Equal(-1, n.Z, 9));
        }

        [Fact]
        public void RebuildMeshWeldsEachVertexIntoOneCluster()
        {
            // W = 1 on the grid: (0,0) takes (1,0) and (0,1), so (2,0) welds with (2,1) alone.
            Mesh welded = Solve("RebMsh", "M=@grid", "W=1").Items<Mesh>(0).Single();
            // The cluster of (2,0) and (2,1) lands at their average, (2, 0.5, 0).
            Assert.Contains(welded.Vertices.ToPoint3dArray(), v => v.DistanceTo(new Point3d(2, 0.5, 0)) < 1e-9);
        }

        [Fact]
        public void ReduceMeshReachesTheTargetOnAFlatGrid()
        {
            // 16 quads reduced to 8 faces; the grid keeps its outline and stays flat.
            var c = Solve("ReduMsh", "M=@g4", "F=8");
            Mesh reduced = c.Items<Mesh>(0).Single();
            Assert.Equal(8, reduced.Faces.Count);
            Near(new BoundingBox(0, 0, 0, 4, 4, 0), reduced.GetBoundingBox(false));
            // Output 1 is 8 here and 0 for the box below, which is left as it is.
            Assert.Equal(new[] { 8 }, c.Items<int>(1));
        }

        [Fact]
        public void ReduceMeshFaceTypesAndFallbacks()
        {
            // Quadrangulated after the reduction: 8 triangles pair up into fewer faces.
            Assert.True(Solve("ReduMsh", "M=@g4", "F=8", "T=1").Items<int>(1).Single() > 8);
            // T=5 and A=0 together raise two warnings, and the reduction to 8 faces still goes
            // through.
            var bad = Solve("ReduMsh", "M=@g4", "F=8", "T=5", "A=0");
            Assert.Equal(2, bad.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Count);
            Assert.Equal(new[] { 8 }, bad.Items<int>(1));
            // A target above the face count leaves the mesh as it is.
            Assert.Equal(new[] { 0 }, Solve("ReduMsh", "M=@box", "F=40").Items<int>(1));
        }

        [Fact]
        public void PointMeshSideMeasuresAlongTheNormal()
        {
            // Side solves for one point against the grid and wraps output 0 as a one-item array.
            int[] Side(string p) => new[] { Solve("PtMshSide", "P=" + p, "M=@grid").Items<int>(0).Single() };
            // (0.5, 0.5, 2) lies 2 above the grid along its +z normal. The result is side 1,
            // output 1 true, output 2 false and distance 2; the point below at z = -3 gives -3.
            var above = Solve("PtMshSide", "P=0.5,0.5,2", "M=@grid");
            Assert.Equal(new[] { 1 }, above.Items<int>(0));
            Assert.Equal(new[] { true, false }, new[] { above.Items<bool>(1).Single(), above.Items<bool>(2).Single() });
            Assert.Equal(2, above.Items<double>(3).Single(), 9);
            Assert.Equal(-3, Solve("PtMshSide", "P=1.5,0.5,-3", "M=@grid").Items<double>(3).Single(), 9);
            // A point 0.0001 above the grid still reports side 0.
            Assert.Equal(new[] { 0 }, Side("1,1,0.0001"));
        }

        [Fact]
        public void TwistedBoxMeshStacksLayersOnEachFace()
        {
            // Thickness 2 at w = 0, 0.5, 1: two layers of four unit boxes.
            var boxes = Solve("TBoxMsh", "M=@grid", "T=2").Items<Point3d[]>(0);
            // 4 faces × 2 layers make 8 boxes. boxes[4] lies over face 0 from z 1 to z 2, so the
            // list goes layer by layer.
            Assert.Equal(8, boxes.Count);
            var expected = new[] { new Point3d(0, 0, 1), new Point3d(1, 0, 1), new Point3d(1, 1, 1), new Point3d(0, 1, 1),
                new Point3d(0, 0, 2), new Point3d(1, 0, 2), new Point3d(1, 1, 2), new Point3d(0, 1, 2) };
            for (int i = 0; i < 8; i++)
                Assert.True(expected[i].DistanceTo(boxes[4][i]) < 1e-9, $"corner {i}: {boxes[4][i]}");
        }

        [Fact]
        public void MeshBooleanTwistedBoxesKeepsByTheInsideTest()
        {
            // cutter holds all of box 0 and the centre of box 1. The default run keeps both and
            // sets output 2 to true.
            var inside = Solve("MshBoolTBoxs", "TB=@row", "M=@cutter");
            Assert.Equal(new[] { 0, 1 }, Indices(inside));
            Assert.Equal(2, inside.Items<Point3d[]>(0).Count);
            Assert.Equal(new[] { true }, inside.Items<bool>(2));
            // With K=0, only box 0, which lies wholly inside the cutter, is kept.
            Assert.Equal(new[] { 0 }, Indices(Solve("MshBoolTBoxs", "TB=@row", "M=@cutter", "K=0")));
            // With B=false and K=2, the result is boxes 1, 2 and 3: every box except the one
            // wholly inside.
            Assert.Equal(new[] { 1, 2, 3 }, Indices(Solve("MshBoolTBoxs", "TB=@row", "M=@cutter", "B=false", "K=2")));
        }

        [Fact]
        public void MeshTrimTwistedBoxesKeepsTheSideTheNormalsFace()
        {
            // On the same cutter, K=0 keeps boxes 2 and 3, K=2 keeps 1 to 3, and F=true keeps 0
            // and 1.
            Assert.Equal(new[] { 2, 3 }, Indices(Solve("MshTrimTBoxs", "TB=@row", "M=@cutter", "K=0")));
            Assert.Equal(new[] { 1, 2, 3 }, Indices(Solve("MshTrimTBoxs", "TB=@row", "M=@cutter", "K=2")));
            Assert.Equal(new[] { 0, 1 }, Indices(Solve("MshTrimTBoxs", "TB=@row", "M=@cutter", "F=true")));
        }

        [Fact]
        public void PolysurfaceBooleanTwistedBoxesMeshesTheBrep()
        {
            // The brep cutter gives K=0 as box 0 alone and B=false as boxes 2 and 3.
            Assert.Equal(new[] { 0 }, Indices(Solve("PsrfBoolTBoxs", "TB=@row", "Ps=@cutterb", "K=0")));
            Assert.Equal(new[] { 2, 3 }, Indices(Solve("PsrfBoolTBoxs", "TB=@row", "Ps=@cutterb", "B=false")));
        }

        [Fact]
        public void TwistedBoxTrimsRefuseOpenCuttersAndSingleBoxes()
        {
            // Open cutters raise one error each, one message for a mesh and one for a brep.
            Assert.Equal("Meshes must be closed for trimming.", Solve("MshBoolTBoxs", "TB=@row", "M=@openbox").RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Equal("polysurfaces(Breps) must be closed for trimming.", Solve("PsrfBoolTBoxs", "TB=@row", "Ps=@open").RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            // An open mesh and a closed one with K=5 give two remarks, yet the same 0 and 1 as the
            // default run on the closed cutter.
            var mixed = Solve("MshBoolTBoxs", "TB=@row", "M=@openbox", "M=@cutter", "K=5");
            Assert.Equal(2, mixed.RuntimeMessages(GH_RuntimeMessageLevel.Remark).Count);
            Assert.Equal(new[] { 0, 1 }, Indices(mixed));

            // one is a single 0..4 box, so it passes through untrimmed with a remark and output 2
            // false.
            var single = Solve("MshBoolTBoxs", "TB=@one", "M=@cutter");
            Assert.Equal("Cannot trim one twisted box.", single.RuntimeMessages(GH_RuntimeMessageLevel.Remark).Single());
            Assert.Single(single.Items<Point3d[]>(0));
            Assert.Equal(new[] { false }, single.Items<bool>(2));
        }

        [Fact]
        public void VectorStarPointsAtTheCubeCornersOrAroundACircle()
        {
            // N=0 and T=0 give 8 distinct directions, each component ±1/√3, so each vector has
            // length 1.
            var cube = Solve("VecStar", "Pl=0,0,0", "N=0", "T=0").Items<Vector3d>(0);
            double s = 1 / Math.Sqrt(3);
            Assert.Equal(8, cube.Count);
            Assert.All(cube, v => Assert.True(Math.Abs(Math.Abs(v.X) - s) < 1e-12 && Math.Abs(Math.Abs(v.Y) - s) < 1e-12 && Math.Abs(Math.Abs(v.Z) - s) < 1e-12));
            Assert.Equal(8, cube.Distinct().Count());

            // N 1 on a circle: four directions a quarter turn apart.
            var flat = Solve("VecStar", "Pl=0,0,0", "N=1", "T=1", "D=true").Items<Vector3d>(0);
            var expected = new[] { new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(-1, 0, 0), new Vector3d(0, -1, 0) };
            Assert.All(expected.Zip(flat, (e, v) => (e - v).Length), d => Assert.True(d < 1e-9));
            // At N=1, T=0 gives 26 vectors and T=1 gives 14.
            Assert.Equal(26, Solve("VecStar", "Pl=0,0,0", "N=1", "T=0").Items<Vector3d>(0).Count);
            Assert.Equal(14, Solve("VecStar", "Pl=0,0,0", "N=1", "T=1").Items<Vector3d>(0).Count);
        }

        [Fact]
        public void VectorStarOfOldDocumentsHasNoVectorsAtZeroSteps()
        {
            // The hidden version keeps Steps as given: its default 0 gives no vectors in 3D, as in 2D.
            foreach (var type in new[] { "T=0", "T=1" })
            {
                // Neither T value raises an error, and no vectors come out.
                var star = Solve("VectorStar_OBSOLETE", "N=0", type);
                Assert.Empty(star.RuntimeMessages(GH_RuntimeMessageLevel.Error));
                Assert.Empty(star.Items<Vector3d>(0));
            }
        }

        [Fact]
        public void VectorWorldGivesCardinalsThenDiagonals()
        {
            var cardinal = Solve("VecWorld", "Pl=1,2,3", "T=0").Items<Vector3d>(0);
            // T=0 gives the six axis directions in the order +y, +x, -y, -x, +z, -z.
            Assert.Equal(new[] { Vector3d.YAxis, Vector3d.XAxis, -Vector3d.YAxis, -Vector3d.XAxis, Vector3d.ZAxis, -Vector3d.ZAxis }, cardinal);
            var all = Solve("VecWorld", "Pl=1,2,3", "T=2", "D=true");
            Assert.Equal(8, all.Items<Vector3d>(0).Count);
            // T=2 with D=true gives 8 vectors: four first, then four flat diagonals with |x| =
            // √0.5, and the lines in output 1 all have length 1.
            Assert.All(all.Items<Vector3d>(0).Skip(4), v => Assert.True(Math.Abs(Math.Abs(v.X) - Math.Sqrt(0.5)) < 1e-12 && v.Z == 0));
            Assert.Equal(new[] { 1.0 }, all.Items<Line>(1).Select(l => Math.Round(l.Length, 12)).Distinct());
        }

        [Fact]
        public void ParameterExtrudeMeshAlongACurve()
        {
            // The square (10 segments at the default u) in 4 strips up to z = 6; capped: closed.
            Mesh walls = Solve("ParamExtrMsh", "P=@sq", "D=@seg").Items<Mesh>(0).Single();
            // 10 profile points × 5 rows make 50 vertices, and 10 × 4 strips make 40 quads.
            Assert.Equal(50, walls.Vertices.Count);
            Assert.Equal(40, walls.Faces.Count);
            Near(new BoundingBox(0, 0, 0, 2, 2, 6), walls.GetBoundingBox(false));
            Mesh capped = Solve("ParamExtrMsh", "P=@sq", "D=@seg", "C=true").Items<Mesh>(0).Single();
            // C=true closes both ends, giving a closed mesh with consistent winding.
            Assert.True(capped.IsClosed && capped.IsManifold(true, out bool oriented, out _) && oriented);

            // L's control polygon (2 segments) in 2 strips: 4 quads.
            Assert.Equal(4, Solve("ParamExtrMsh", "P=@L", "D=@seg", "L=true", "v=0", "v=0.5", "v=1").Items<Mesh>(0).Single().Faces.Count);
        }

        [Fact]
        public void ParameterExtrudeMeshAlongAVector()
        {
            // The square moved along (1,0,3) in 4 strips: a slanted tube from z = 0 to z = 3.
            Mesh walls = Solve("ParamExtrMsh", "P=@sq", "D=vector:1,0,3").Items<Mesh>(0).Single();
            Assert.Equal(40, walls.Faces.Count);
            // The top lies shifted by 1 in x, so the maximum x is 2 + 1 = 3 at z = 3.
            Near(new BoundingBox(0, 0, 0, 3, 2, 3), walls.GetBoundingBox(false));
        }

        [Fact]
        public void ParameterExtrudeMeshToAPointAndItsChecks()
        {
            // Rows at v = 0, 0.25, 0.5, 0.75 (30 quads), then a fan of 10 triangles to the apex.
            Mesh cone = Solve("ParamExtrMsh", "P=@sq", "D=@apex").Items<Mesh>(0).Single();
            // 10 profile points × 4 rows plus the apex make 41 vertices, and 10 × 3 bands make 30
            // quads.
            Assert.Equal(41, cone.Vertices.Count);
            Assert.Equal(30, cone.Faces.QuadCount);
            Assert.Equal(10, cone.Faces.TriangleCount);

            // L is open, so C=true warns and the result stays open.
            var open = Solve("ParamExtrMsh", "P=@L", "D=@seg", "C=true");
            Assert.Equal("Cannot cap extrusion of an open profile curve.", Warning(open));
            Assert.False(open.Items<Mesh>(0).Single().IsClosed);
            // D=0,0,5 is not taken as any of the accepted kinds and raises an error.
            var text = Solve("ParamExtrMsh", "P=@sq", "D=0,0,5");
            Assert.Equal("Extrusion direction must be a vector, curve, or point.", text.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
        }

        [Fact]
        public void RecursiveMorphMeshPutsABoxOnEachFace()
        {
            // Four unit boxes on the 2 x 2 grid, welded: 3 x 3 vertices at z = 0 and at z = 1.
            Mesh morphed = Solve("ReMorphMsh", "B=@grid", "M=@ubox", "R=@ubrep", "T=1").Items<Mesh>(0).Single();
            Assert.Equal(18, morphed.Vertices.Count);
            // 4 boxes × 6 faces make 24 faces.
            Assert.Equal(24, morphed.Faces.Count);
            Near(new BoundingBox(0, 0, 0, 2, 2, 1), morphed.GetBoundingBox(false));

            var many = Solve("ReMorphMsh", "B=@grid", "M=@ubox", "R=@ubrep", "T=1", "T=2");
            // Passing T twice for this run raises an error and gives no mesh.
            Assert.Equal("You cannot supply more thicknesses than number of recursive morphing steps.", many.RuntimeMessages(GH_RuntimeMessageLevel.Error).Single());
            Assert.Empty(many.Items<Mesh>(0));
        }

        [Fact]
        public void RecursiveMorphMeshWeldsEachBaseVertexOnce()
        {
            // Base quads over x 0..0.3, 0.3..0.6, 0.6..3 with W = 0.4: (0,0) takes (0.3,0), so
            // (0.6,0) welds alone and two boxes stand on x 0.15..0.6 and 0.6..3.
            var strip = new Mesh();
            // Vertices 0 to 3 lie at y = 0 and 4 to 7 at y = 3, so face i is i, i+1, i+5, i+4.
            foreach (var y in new[] { 0.0, 3.0 }) foreach (var x in new[] { 0.0, 0.3, 0.6, 3.0 }) strip.Vertices.Add(x, y, 0);
            for (int i = 0; i < 3; i++) strip.Faces.AddFace(i, i + 1, i + 5, i + 4);
            var doc = Solved.Doc(("strip", strip), ("ubox", BoxMesh(0, 1, 0, 1, 0, 1)), ("ubrep", BoxBrep(0, 1, 0, 1, 0, 1)));
            Mesh morphed = Runner.Solve("ReMorphMsh", doc, "B=@strip", "M=@ubox", "R=@ubrep", "T=1", "W=0.4").Items<Mesh>(0).Single();
            // 12 is two boxes' 8 + 8 corners less the 4 they share at x = 0.6.
            Assert.Equal(12, morphed.Vertices.Count);
            // 0.15 is the average of 0 and 0.3, the two vertices welded together.
            Assert.Equal(0.15, morphed.GetBoundingBox(false).Min.X, 6);
        }

        [Fact]
        public void MirrorCutMeshMirrorsTheKeptSideAcrossThePlane()
        {
            // Split faces without connection at x = 0.5: the kept side x 0.5..2 and its mirror -1..0.5
            // join into one mesh; flipped, x 0..0.5 is kept, and unjoined the mirror follows it.
            var cut = Solve("MirCutMsh", "M=@grid", "MP=0.5,0,0;0,1,0;0,0,1", "T=3");
            Near(new BoundingBox(-1, 0, 0, 2, 2, 0), cut.Items<Mesh>(0).Single().GetBoundingBox(false));
            Assert.Equal(new[] { true }, cut.Items<bool>(4));

            var flipped = Solve("MirCutMsh", "M=@grid", "MP=0.5,0,0;0,1,0;0,0,1", "T=3", "F=true", "J=false");
            var pieces = flipped.Items<Mesh>(0);
            Near(new BoundingBox(0, 0, 0, 0.5, 2, 0), pieces[0].GetBoundingBox(false));
            // The mirror of x 0 to 0.5 across x = 0.5 spans 0.5 to 1.
            Near(new BoundingBox(0.5, 0, 0, 1, 2, 0), pieces[1].GetBoundingBox(false));
            Assert.Equal(new[] { 1 }, flipped.Items<int>(1));
        }
    }
}
