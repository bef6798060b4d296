/*
 * Checks the plane components by solving each one by its short name through Runner.Solve with
 * inputs written as nickname=value, then reading outputs by index with Items<T> and messages with
 * RuntimeMessages. A plane is written as origin;X axis;Y axis, and a lone point such as 1,2,3
 * gives a plane with world axes at that point, as the origin checks show. Curves and surfaces are
 * stored with Solved.Doc and named in inputs as @name. The Near helpers compare within 1e-9, so
 * every expected value is an exact, hand-worked number.
 */
using System;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class PlaneTests
    {
        private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        /// <summary>
        /// Vectors count as equal only when their difference is shorter than 1e-9, so expected axes
        /// must be exact unit vectors; this is why the tests divide by √10 and √3.
        /// </summary>
        private static void Near(Vector3d expected, Vector3d actual) =>
            Assert.True((expected - actual).Length < 1e-9, $"expected {expected}, got {actual}");

        private static void Near(Point3d expected, Point3d actual) =>
            Assert.True(expected.DistanceTo(actual) < 1e-9, $"expected {expected}, got {actual}");

        /// <summary>
        /// World XY as origin;X axis;Y axis, whose Z axis is the cross product (1,0,0)×(0,1,0) =
        /// (0,0,1).
        /// </summary>
        private const string WorldXY = "0,0,0;1,0,0;0,1,0";

        [Fact]
        public void WeightedAveragePlaneWeighsOriginsAndAxes()
        {
            // Weights 1:3 of world XY at 0 and the plane turned 90 degrees at (10,0,0).
            var component = Runner.Solve("WavPln", "Pl=" + WorldXY, "Pl=10,0,0;0,1,0;-1,0,0", "W=1", "W=3");

            // Origin: (1·0 + 3·10)/4 = 7.5. The X axes (1,0,0) and (0,1,0) weigh to (1,3,0), of
            // length √10. The turned plane's Z is (0,1,0)×(-1,0,0) = (0,0,1), the same as world
            // XY, so Z is unchanged.
            var plane = component.Items<Plane>(0).Single();
            Near(P(7.5, 0, 0), plane.Origin);
            Near(new Vector3d(1, 3, 0) / Math.Sqrt(10), plane.XAxis);
            Near(new Vector3d(0, 0, 1), plane.ZAxis);
        }

        [Fact]
        public void WeightedAveragePlaneChecksItsWeights()
        {
            string[] two = { "Pl=" + WorldXY, "Pl=10,0,0;0,1,0;-1,0,0" };

            // Weights 1 and -1 add up to zero. Two planes with one weight mismatch the counts. A
            // single plane goes through with a warning.
            var zero = Runner.Solve("WavPln", two.Concat(new[] { "W=1", "W=-1" }).ToArray());
            var fewer = Runner.Solve("WavPln", two.Concat(new[] { "W=1" }).ToArray());
            var one = Runner.Solve("WavPln", "Pl=1,2,3", "W=1");

            Assert.Equal(new[] { "The added weights of all planes equals zero, this is not valid." }, zero.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "You must supply equal amounts of weights and planes." }, fewer.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // A count mismatch yields no plane at all, not a partial result.
            Assert.Empty(fewer.Items<Plane>(0));
            Assert.Single(one.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Near(P(1, 2, 3), one.Items<Plane>(0).Single().Origin);
        }

        [Fact]
        public void TweenTwoPlanesRotatesByQuaternionOrBlendsAxes()
        {
            // B is A turned 120 degrees about (1,1,1): half of that turns z to (2,-1,2)/3; blending the
            // axes linearly gives x (1,1,0) and y (0,1,1), so z (1,-1,1)/sqrt(3).
            string[] planes = { "A=" + WorldXY, "B=10,0,0;0,1,0;0,0,1", "F=0.5" };

            // Without Q the rotation goes by quaternion, as the expected Z (2,-1,2)/3 shows.
            // Q=false switches to blending the axes linearly. The origin is the midpoint of 0 and
            // 10, at (5,0,0).
            var quaternion = Runner.Solve("Twn2Plns", planes).Items<Plane>(0).Single();
            var linear = Runner.Solve("Twn2Plns", planes.Append("Q=false").ToArray()).Items<Plane>(0).Single();

            Near(P(5, 0, 0), quaternion.Origin);
            Near(new Vector3d(2, -1, 2) / 3, quaternion.ZAxis);
            Near(new Vector3d(1, -1, 1) / Math.Sqrt(3), linear.ZAxis);
        }

        [Fact]
        public void ParameterPlaneInRectangleCentresTheRectanglePlane()
        {
            // A 4 by 2 rectangle in the plane x = 0, whose first edge runs along +Y from (0,0,5).
            // x = 0.25 of 4 gives y = 1, and y = 0.5 of 2 gives z = 6.
            var rect = new PolylineCurve(new[] { P(0, 0, 5), P(0, 4, 5), P(0, 4, 7), P(0, 0, 7), P(0, 0, 5) });
            var component = Runner.Solve("ParamPlnInRec", Solved.Doc(("rec", rect)), "R=@rec", "x=0.25", "y=0.5");

            var plane = component.Items<Plane>(0).Single();
            Near(P(0, 1, 6), plane.Origin);
            Near(new Vector3d(0, 1, 0), plane.XAxis);
            // Output 1 is a vector square to the rectangle, which is +X for a rectangle in the YZ
            // plane.
            Near(new Vector3d(1, 0, 0), component.Items<Vector3d>(1).Single());
        }

        [Fact]
        public void ParameterPlaneOnSurfaceFramesTheSurface()
        {
            // u = 0.25 of 10 gives x = 2.5 and v = 0.5 of 20 gives y = 10; output 1 is a vector
            // square to the flat surface, (0,0,1).
            var doc = Solved.Doc(("srf", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))));
            var component = Runner.Solve("ParamPlnOnSrf", doc, "S=@srf", "u=0.25", "v=0.5");

            var plane = component.Items<Plane>(0).Single();
            Near(P(2.5, 10, 0), plane.Origin);
            Near(new Vector3d(1, 0, 0), plane.XAxis);
            Near(new Vector3d(0, 0, 1), component.Items<Vector3d>(1).Single());
        }

        [Fact]
        public void ParameterPlaneDivideSurfaceGivesOneBranchPerU()
        {
            var doc = Solved.Doc(("srf", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))));
            var component = Runner.Solve("ParamPlnDivSrf", doc, "S=@srf", "u=0", "u=1", "v=0.5", "v=1");

            // Each of the two u values gets its own branch holding both v values. u = 0 and 1 give
            // x = 0 and 10; v = 0.5 and 1 give y = 10 and 20.
            Assert.Equal(new[] { "{0;0;0}", "{0;0;1}" }, component.Params.Output[0].VolatileData.Paths.Select(p => p.ToString()));
            var origins = component.Items<Plane>(0).Select(p => p.Origin).ToArray();
            Assert.Equal(new[] { P(0, 10, 0), P(0, 20, 0), P(10, 10, 0), P(10, 20, 0) }, origins);
        }

        [Fact]
        public void ClosestPlaneOrientationComparesTheChosenAxis()
        {
            // The reference is world XY at the origin. The first target shares its Z but has X
            // turned to +Y. The second, at (3,0,0), shares X, and its Z is (1,0,0)×(0,0,1) =
            // (0,-1,0). With A=4 the second is chosen: output 2 is 0 for the shared X, and outputs
            // 3 and 4 are a quarter turn.
            var component = Runner.Solve("CPlnOri", "R=0,0,0", "T=0,0,0;0,1,0;-1,0,0", "T=3,0,0;1,0,0;0,0,1", "A=4");

            Assert.Equal(new[] { 1 }, component.Items<int>(1));
            Near(P(3, 0, 0), component.Items<Plane>(0).Single().Origin);
            Assert.Equal(0, component.Items<double>(2).Single(), 12);
            Assert.Equal(Math.PI / 2, component.Items<double>(3).Single(), 12);
            Assert.Equal(Math.PI / 2, component.Items<double>(4).Single(), 12);
        }

        [Fact]
        public void ClosestPlaneOrientationFallsBackToAllAxes()
        {
            // A=9 is outside 0 to 6, so a warning is raised and all axes are compared. The third
            // target, a bare point at (5,5,5) with world axes, matches on every axis and is
            // chosen.
            var component = Runner.Solve("CPlnOri", "R=0,0,0", "T=0,0,0;0,1,0;-1,0,0", "T=3,0,0;1,0,0;0,0,1", "T=5,5,5", "A=9");

            Assert.Equal(new[] { "Valid axis values are 0,1,2,3,4,5,6. {xyz} axis will be used because the current axis value is not in this range." },
                component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
        }

        [Fact]
        public void FlipPlaneFlipsTheChosenAxes()
        {
            // By default Z is flipped, which swaps X and Y: X becomes (0,1,0) and Z becomes
            // (0,1,0)×(1,0,0) = (0,0,-1). With X=true and Z=false, X is reversed and Y kept, so Z
            // is (-1,0,0)×(0,1,0) = (0,0,-1).
            var z = Runner.Solve("FlipPln", "Pl=" + WorldXY).Items<Plane>(0).Single();
            var x = Runner.Solve("FlipPln", "Pl=" + WorldXY, "X=true", "Z=false").Items<Plane>(0).Single();

            Near(new Vector3d(0, 1, 0), z.XAxis);
            Near(new Vector3d(0, 0, -1), z.ZAxis);
            Near(new Vector3d(-1, 0, 0), x.XAxis);
            Near(new Vector3d(0, 0, -1), x.ZAxis);
        }

        [Fact]
        public void FlipPlaneFollowsTheGuide()
        {
            // This guide's Z is (1,0,0)×(0,-1,0) = (0,0,-1), opposing the plane's, so the plane
            // turns and output 1 is true. A guide with world axes agrees, so nothing turns.
            var away = Runner.Solve("FlipPln", "Pl=" + WorldXY, "G=0,0,0;1,0,0;0,-1,0");
            var along = Runner.Solve("FlipPln", "Pl=" + WorldXY, "G=5,5,5");
            // X opposes the guide and is turned; that also turns Z, which then agrees with the guide.
            var xOnly = Runner.Solve("FlipPln", "Pl=" + WorldXY, "G=0,0,0;-1,0,0;0,1,0", "X=true");

            Near(new Vector3d(0, 0, -1), away.Items<Plane>(0).Single().ZAxis);
            Assert.Equal(new[] { true }, away.Items<bool>(1));
            Near(new Vector3d(0, 0, 1), along.Items<Plane>(0).Single().ZAxis);
            Assert.Equal(new[] { false }, along.Items<bool>(1));
            Near(new Vector3d(-1, 0, 0), xOnly.Items<Plane>(0).Single().XAxis);
            Assert.Equal(new[] { true }, xOnly.Items<bool>(1));
        }

        [Fact]
        public void MirrorCutPlanesCutsAtTheReachAndOffsets()
        {
            // The planes are at z = -1, 1 and 3, with the mirror plane at the origin. The two
            // expected cut origins, ±3.5, lie symmetric about it.
            var component = Runner.Solve("MirCutPlns", "Pl=0,0,-1", "Pl=0,0,1", "Pl=0,0,3", "MP=0,0,0", "R=1.5", "O=0.5");

            Assert.Equal(new[] { P(0, 0, 3.5), P(0, 0, -3.5) }, component.Items<Plane>(0).Select(p => p.Origin));
            Assert.Equal(new[] { 1 }, component.Items<int>(1));
            Assert.Equal(P(0, 0, 2), component.Items<Plane>(3).Single().Origin);
            Assert.Equal(new[] { true }, component.Items<bool>(4));
        }

        [Fact]
        public void OffsetPlaneOffsetsAlongEachChosenAxis()
        {
            // D and B are distances along each chosen axis, with D first. X gives 1+2 and 1-3, and
            // Z gives 3+2 and 3-3. With only Y set and Z=false, the single plane (1,2+2,3) comes
            // out.
            var both = Runner.Solve("OffPln", "Pl=1,2,3", "D=2", "B=-3", "X=true", "Z=true");
            var one = Runner.Solve("OffPln", "Pl=1,2,3", "D=2", "Y=true", "Z=false");

            Assert.Equal(new[] { P(3, 2, 3), P(-2, 2, 3), P(1, 2, 5), P(1, 2, 0) }, both.Items<Plane>(0).Select(p => p.Origin));
            Assert.Equal(new[] { P(1, 4, 3) }, one.Items<Plane>(0).Select(p => p.Origin));
        }

        [Fact]
        public void PlaneTrimPlanesKeepsTheFrontOrigins()
        {
            // Both inputs are nicknamed Pl: the trim plane is input #1.
            var component = Runner.Solve("PlnTrimPlns", "Pl=0,0,-1", "Pl=0,0,1", "Pl=0,0,3", "#1=0,0,0");

            // The trim plane is world XY at the origin. The planes above it, at z = 1 and 3, are
            // kept along with their input indices 1 and 2.
            Assert.Equal(new[] { P(0, 0, 1), P(0, 0, 3) }, component.Items<Plane>(0).Select(p => p.Origin));
            Assert.Equal(new[] { 1, 2 }, component.Items<int>(1));
            Assert.Equal(new[] { true }, component.Items<bool>(2));
        }
    }
}
