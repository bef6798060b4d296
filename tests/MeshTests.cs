/*
 * Exercises the mesh components end to end. Each test solves one component by its nickname through
 * Runner.Solve, passing inputs as name=value strings; geometry inputs use an @name that refers to
 * objects stored under that name by Solved.Doc. Grid and Cube build the fixture meshes, and Doc
 * gathers the shared red, blue, uncoloured and triangle meshes. Single and Argb reduce a solved
 * component's first output to one mesh and to its distinct vertex colours. Expected points are
 * traced from Grid's vertex layout, where vertex 8 is the far corner (2s, 2s, z), so a gives (2,
 * 2, 0) and b gives (4, 4, 10).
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
    public class MeshTests
    {
        private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        /// <summary>
        /// 3 x 3 vertices spaced s at height z, as 2 x 2 quads; every vertex coloured when a colour is given.
        /// </summary>
        internal static Mesh Grid(double z, double s, Color? colour = null)
        {
            var mesh = new Mesh();
            // Vertex (i, j) lands at index j * 3 + i, in rows of three along x stacked up y, so
            // index 8 is the corner (2s, 2s, z).
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 3; i++)
                    mesh.Vertices.Add(i * s, j * s, z);
            // Each quad runs (i, j), (i + 1, j), (i + 1, j + 1), (i, j + 1), counter-clockwise
            // seen from above, so the computed normals point along +z; the displacement tests rely
            // on that.
            for (int j = 0; j < 2; j++)
                for (int i = 0; i < 2; i++)
                    mesh.Faces.AddFace(j * 3 + i, j * 3 + i + 1, j * 3 + i + 4, j * 3 + i + 3);
            // The colour check sits in the loop condition, so an uncoloured grid gets no vertex
            // colours at all, which the colour warnings depend on.
            for (int k = 0; colour.HasValue && k < 9; k++)
                mesh.VertexColors.Add(colour.Value);
            mesh.Normals.ComputeNormals();
            return mesh;
        }

        /// <summary>
        /// Unit cube with eight shared vertices and six quads, closed, with 90 degrees between
        /// neighbouring faces.
        /// </summary>
        private static Mesh Cube()
        {
            var mesh = new Mesh();
            // The bits of k give the coordinates: bit 0 is x, bit 1 is y and bit 2 is z, so vertex
            // 6 is (0, 1, 1).
            for (int k = 0; k < 8; k++)
                mesh.Vertices.Add(k & 1, (k >> 1) & 1, (k >> 2) & 1);
            // Every quad is wound so its normal points out of the cube; for example, 0, 2, 3, 1
            // runs clockwise around the bottom seen from above, giving -z.
            int[][] quads = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
            foreach (var q in quads)
                mesh.Faces.AddFace(q[0], q[1], q[2], q[3]);
            mesh.Normals.ComputeNormals();
            return mesh;
        }

        private static readonly Color Red = Color.FromArgb(255, 0, 0), Blue = Color.FromArgb(0, 0, 255);

        // a: unit grid at 0, red; b: grid of 2 at 10, blue; tri: one triangle.
        private static File3dm Doc()
        {
            // plain matches a without colours. tri has three vertices and one face, so it differs
            // in vertex count and topology from the nine-vertex grids, and no normals are computed
            // for it.
            var tri = new Mesh();
            tri.Vertices.Add(0, 0, 0); tri.Vertices.Add(1, 0, 0); tri.Vertices.Add(0, 1, 0);
            tri.Faces.AddFace(0, 1, 2);
            return Solved.Doc(("a", Grid(0, 1, Red)), ("b", Grid(10, 2, Blue)), ("plain", Grid(0, 1)), ("tri", tri));
        }

        /// <summary>
        /// Single throws unless output 0 holds exactly one mesh, so it also asserts the count.
        /// </summary>
        private static Mesh Single(GH_Component component) => component.Items<Mesh>(0).Single();

        /// <summary>
        /// Returns distinct ARGB values, so a one-element result means every vertex carries that
        /// same colour.
        /// </summary>
        private static int[] Argb(Mesh mesh) => mesh.VertexColors.Select(c => c.ToArgb()).Distinct().ToArray();

        [Fact]
        public void AverageMeshAveragesVerticesAndColours()
        {
            // Vertex 8 averages (2, 2, 0) and (4, 4, 10) to (3, 3, 5). Red and blue average to
            // 127.5 per channel, expected as 127. Without C=true the output has no vertex colours
            // even though both inputs are coloured.
            var coloured = Single(Runner.Solve("AvrMsh", Doc(), "M=@a", "M=@b", "C=true"));
            var plain = Single(Runner.Solve("AvrMsh", Doc(), "M=@a", "M=@b"));

            Assert.Equal(P(3, 3, 5), (Point3d)coloured.Vertices[8]);
            Assert.Equal(4, coloured.Faces.Count);
            Assert.Equal(new[] { Color.FromArgb(127, 0, 127).ToArgb() }, Argb(coloured));
            Assert.Empty(plain.VertexColors);
        }

        [Fact]
        public void AverageMeshWarnsOfOtherTopologiesAndSingleMeshes()
        {
            // tri is dropped with a warning, so the average of a and b is unchanged; a lone mesh
            // only warns and passes through.
            var other = Runner.Solve("AvrMsh", Doc(), "M=@a", "M=@b", "M=@tri");
            var one = Runner.Solve("AvrMsh", Doc(), "M=@a");

            Assert.Equal(new[] { "Meshes are required to have the same topology as the first mesh in the list, meshes with different topologies will be omitted from the mesh averaging." },
                other.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(P(3, 3, 5), (Point3d)Single(other).Vertices[8]);
            Assert.Equal(new[] { "Average Mesh requires atleast two meshes, the output mesh will be the same as the input mesh." },
                one.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void WeightedAverageMeshWeighsVerticesAndColours()
        {
            // With weights 3 and 1, (3 * (2, 2, 0) + (4, 4, 10)) / 4 = (2.5, 2.5, 2.5). The colour
            // channels 191.25 and 63.75 are expected as 191 and 64.
            var mesh = Single(Runner.Solve("WavMsh", Doc(), "M=@a", "M=@b", "W=3", "W=1", "C=true"));

            Assert.Equal(P(2.5, 2.5, 2.5), (Point3d)mesh.Vertices[8]);
            Assert.Equal(new[] { Color.FromArgb(191, 0, 64).ToArgb() }, Argb(mesh));
        }

        [Fact]
        public void WeightedAverageMeshChecksWeightsAndColours()
        {
            // Weights 1 and -1 sum to zero, which is an error, and one weight for two meshes is
            // another. Pairing a with the uncoloured plain mesh only warns and drops the colours.
            var zero = Runner.Solve("WavMsh", Doc(), "M=@a", "M=@b", "W=1", "W=-1");
            var fewer = Runner.Solve("WavMsh", Doc(), "M=@a", "M=@b", "W=1");
            var uncoloured = Runner.Solve("WavMsh", Doc(), "M=@a", "M=@plain", "W=1", "W=1", "C=true");

            Assert.Equal(new[] { "The added weights of all meshes equals zero, this is not valid." }, zero.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "You must supply equal amounts of weights and meshes." }, fewer.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "Meshes must all have vertex colors assigned to them to average mesh colors. Average will be made without mesh colors." },
                uncoloured.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(Single(uncoloured).VertexColors);
        }

        [Fact]
        public void WeightedAverageMeshLimitsColoursOfNegativeWeights()
        {
            // 2 * red - blue gives red 510 and blue -255, limited to 255 and 0.
            var mesh = Single(Runner.Solve("WavMsh", Doc(), "M=@a", "M=@b", "W=2", "W=-1", "C=true"));

            // Weights 2 and -1 sum to 1, so vertex 8 is 2 * (2, 2, 0) - (4, 4, 10) = (0, 0, -10).
            Assert.Equal(P(0, 0, -10), (Point3d)mesh.Vertices[8]);
            Assert.Equal(new[] { Red.ToArgb() }, Argb(mesh));
        }

        [Fact]
        public void BlendTwoMeshesGivesEachVertexItsFactor()
        {
            // Factors 0, 1, then 0.5 repeated for the other seven vertices.
            var mesh = Single(Runner.Solve("Blnd2Mshs", Doc(), "A=@a", "B=@b", "F=0", "F=1", "F=0.5"));

            // Factor 0 keeps A's vertex (0, 0, 0) and factor 1 takes B's (2, 0, 10). Factor 0.5
            // halves the way from (2, 0, 0) to (4, 0, 10), giving (3, 0, 5).
            Assert.Equal(new[] { P(0, 0, 0), P(2, 0, 10), P(3, 0, 5) }, mesh.Vertices.Take(3).Select(v => (Point3d)v));
            Assert.Equal(P(3, 3, 5), (Point3d)mesh.Vertices[8]);
        }

        [Fact]
        public void BlendTwoMeshesClampsFactorsForColoursOnly()
        {
            // Factor -1 puts vertex 0 at A - (B - A) = (0, 0, -10), and factor 2 puts vertex 1 at
            // (1, 0, 0) + 2 * (1, 0, 10) = (3, 0, 20). Their colours still stop at pure red and
            // pure blue, and 0.25 gives 191, 0, 64.
            var mesh = Single(Runner.Solve("Blnd2Mshs", Doc(), "A=@a", "B=@b", "F=-1", "F=2", "F=0.25", "C=true"));

            Assert.Equal(new[] { P(0, 0, -10), P(3, 0, 20) }, mesh.Vertices.Take(2).Select(v => (Point3d)v));
            Assert.Equal(new[] { Red.ToArgb(), Blue.ToArgb(), Color.FromArgb(191, 0, 64).ToArgb() },
                mesh.VertexColors.Take(3).Select(c => c.ToArgb()));
        }

        [Fact]
        public void BlendConsecutiveMeshesWeightedColoursStartEachPairFromTheGivenFactor()
        {
            // The colour path (0,0,0), (100,200,0), (200,0,0) is symmetric, so the second pair mirrors the first.
            var doc = Solved.Doc(("c", Grid(0, 1, Color.FromArgb(0, 0, 0, 0))), ("c", Grid(1, 1, Color.FromArgb(100, 100, 200, 0))), ("c", Grid(2, 1, Color.FromArgb(200, 200, 0, 0))));
            // With I=1 giving one blend per pair, index 1 is the blend of the second pair. These
            // colours carry alpha, which Argb compares as well.
            var second = Runner.Solve("BlndConMshs", doc, "M=@c", "F=0.5", "W=true", "I=1", "C=2").Items<Mesh>(0)[1];
            Assert.Equal(new[] { Color.FromArgb(136, 150, 138, 0).ToArgb() }, Argb(second));
        }

        [Fact]
        public void BlendConsecutiveMeshesKeepsARepeatedColour()
        {
            // Red, red, blue on a chord path: the first pair stays red, the second blends halfway to blue.
            var doc = Solved.Doc(("c", Grid(0, 1, Red)), ("c", Grid(1, 1, Red)), ("c", Grid(2, 1, Blue)));
            // Halfway from red to blue is 127.5 per channel, expected here as 128.
            var blends = Runner.Solve("BlndConMshs", doc, "M=@c", "F=0.5", "I=1", "C=2").Items<Mesh>(0);
            Assert.Equal(new[] { Red.ToArgb() }, Argb(blends[0]));
            Assert.Equal(new[] { Color.FromArgb(128, 0, 128).ToArgb() }, Argb(blends[1]));
        }

        [Fact]
        public void TweenTwoMeshesMovesEveryVertexByTheFactor()
        {
            // Each factor gives one mesh. Vertex 8 moves 0.25 and 1.5 of the way from (2, 2, 0)
            // toward (4, 4, 10), while the colour for 1.5 stops at blue.
            var component = Runner.Solve("Twn2Mshs", Doc(), "A=@a", "B=@b", "F=0.25", "F=1.5", "C=true");

            var meshes = component.Items<Mesh>(0);
            Assert.Equal(new[] { P(2.5, 2.5, 2.5), P(5, 5, 15) }, meshes.Select(m => (Point3d)m.Vertices[8]));
            Assert.Equal(new[] { Color.FromArgb(191, 0, 64).ToArgb() }, Argb(meshes[0]));
            Assert.Equal(new[] { Blue.ToArgb() }, Argb(meshes[1]));
        }

        [Fact]
        public void TweenAndBlendNeedTheSameVertexCount()
        {
            // a has nine vertices and tri has three, so both components report an error and Tween
            // outputs no mesh.
            var tween = Runner.Solve("Twn2Mshs", Doc(), "A=@a", "B=@tri");
            var blend = Runner.Solve("Blnd2Mshs", Doc(), "A=@a", "B=@tri", "F=0.5");

            Assert.Equal(new[] { "Mesh A and B are required to have the same topology. Tweens will be null between meshes with different topologies." },
                tween.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "Mesh A and B are required to have the same topology. Blends will be null between meshes with different topologies." },
                blend.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(tween.Items<Mesh>(0));
        }

        [Fact]
        public void ParameterPlaneMeshDividesTheRectangle()
        {
            // With no inputs the result has 25 vertices and 16 faces, as 4 by 4 quads on 5 by 5
            // vertices would.
            var defaults = Single(Runner.Solve("ParamPlnMsh"));
            var rect = new PolylineCurve(new[] { P(0, 0, 0), P(10, 0, 0), P(10, 20, 0), P(0, 20, 0), P(0, 0, 0) });
            // One x parameter gets 0 put before it; triangulated, one quad gives two triangles.
            var halved = Single(Runner.Solve("ParamPlnMsh", Solved.Doc(("r", rect)), "R=@r", "x=0.5", "y=0", "y=1", "T=true"));

            Assert.Equal((25, 16), (defaults.Vertices.Count, defaults.Faces.Count));
            // Parameters are fractions of the rectangle: x values 0 and 0.5 of width 10 give 0 and
            // 5, and y values 0 and 1 give 0 and 20, with y running fastest in the vertex order.
            Assert.Equal(new[] { P(0, 0, 0), P(0, 20, 0), P(5, 0, 0), P(5, 20, 0) }, halved.Vertices.Select(v => (Point3d)v));
            Assert.Equal(2, halved.Faces.TriangleCount);
        }

        [Fact]
        public void ParameterSurfaceMeshDividesTheSurface()
        {
            var doc = Solved.Doc(("s", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))));
            // u values 0 and 1 give x 0 and 10, and v values 0, 0.5 and 1 give y 0, 10 and 20. The
            // 2 by 3 vertices form two quads, with v varying fastest.
            var mesh = Single(Runner.Solve("ParamSrfMsh", doc, "S=@s", "u=0", "u=1", "v=0", "v=0.5", "v=1"));

            Assert.Equal(new[] { P(0, 0, 0), P(0, 10, 0), P(0, 20, 0), P(10, 0, 0), P(10, 10, 0), P(10, 20, 0) }, mesh.Vertices.Select(v => (Point3d)v));
            Assert.Equal(2, mesh.Faces.QuadCount);
        }

        [Fact]
        public void AngleSplitMeshSplitsAtSharperEdges()
        {
            var doc = Solved.Doc(("box", Cube()));

            // Neighbouring cube faces meet at 90 degrees. With no angle given, the cube falls into
            // six one-face meshes, while 95 keeps it whole; the second output tells whether a
            // split happened.
            var faces = Runner.Solve("AngSplitMsh", doc, "M=@box");
            var whole = Runner.Solve("AngSplitMsh", doc, "M=@box", "A=95");

            Assert.Equal(6, faces.Items<Mesh>(0).Count);
            Assert.Equal(new[] { true }, faces.Items<bool>(1));
            Assert.Equal(new[] { 6 }, whole.Items<Mesh>(0).Select(m => m.Faces.Count));
            Assert.Equal(new[] { false }, whole.Items<bool>(1));
        }

        [Fact]
        public void DisplaceMeshMovesAlongNormalsRepeatingTheLastDistance()
        {
            // Grid normals point along +z, so vertex 0 rises by 1 and vertex 1 by 2, and the last
            // distance of 2 repeats for the rest. Output 1 holds each vertex's displacement,
            // vertex 8's being (0, 0, 2).
            var component = Runner.Solve("DisMsh", Doc(), "M=@plain", "D=1", "D=2");

            var mesh = Single(component);
            Assert.Equal(new[] { P(0, 0, 1), P(1, 0, 2) }, mesh.Vertices.Take(2).Select(v => (Point3d)v));
            Assert.Equal(new Vector3d(0, 0, 2), component.Items<Vector3d>(1)[8]);
        }

        [Fact]
        public void DisplaceMeshComputesMissingNormals()
        {
            // tri never had normals computed, yet every vertex still rises 1 along +z, the normal
            // of its counter-clockwise face.
            var mesh = Single(Runner.Solve("DisMsh", Doc(), "M=@tri", "D=1"));
            Assert.Equal(new[] { P(0, 0, 1), P(1, 0, 1), P(0, 1, 1) }, mesh.Vertices.Select(v => (Point3d)v));
        }

        [Fact]
        public void IsMeshClosedTestsTheMesh()
        {
            // Both meshes share the name m and give one result each: the cube is closed and the
            // grid has open edges.
            Assert.Equal(new[] { true, false }, Runner.Solve("MshClsd", Solved.Doc(("m", Cube()), ("m", Grid(0, 1))), "M=@m").Items<bool>(0));
        }
    }
}
