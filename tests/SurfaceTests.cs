using System;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.FileIO;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class SurfaceTests
    {
        private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        private static readonly Cylinder Tube = new Cylinder(new Circle(Plane.WorldXY, 5), 10);

        private static File3dm Doc() => Solved.Doc(
            ("flat", new PlaneSurface(Plane.WorldXY, new Interval(0, 10), new Interval(0, 20))),
            ("tube", Tube.ToNurbsSurface()),
            ("ball", new Sphere(Point3d.Origin, 5).ToNurbsSurface()),
            ("box", Brep.CreateFromBox(new BoundingBox(0, 0, 0, 1, 2, 3))),
            ("open", Brep.CreateFromCylinder(Tube, false, false)),
            ("disc", Brep.CreateTrimmedPlane(Plane.WorldXY, new ArcCurve(new Circle(5)))),
            ("profile", new LineCurve(P(5, 0, 0), P(5, 0, 10))),
            ("axis", new LineCurve(P(0, 0, 0), P(0, 0, 10))),
            ("x", new LineCurve(P(0, 0, 0), P(10, 0, 0))));

        private static (Point3d, Point3d) Box(Brep brep)
        {
            var box = brep.GetBoundingBox(true);
            return (box.Min, box.Max);
        }

        private static void Near((Point3d, Point3d) expected, (Point3d, Point3d) actual) =>
            Assert.True(expected.Item1.DistanceTo(actual.Item1) < 1e-9 && expected.Item2.DistanceTo(actual.Item2) < 1e-9, $"expected {expected}, got {actual}");

        [Fact]
        public void UnsplitRevolveSurfaceRevolvesThroughTheDegrees()
        {
            var full = Runner.Solve("UnsplitRev", Doc(), "P=@profile", "A=@axis").Items<Brep>(0).Single();
            var quarter = Runner.Solve("UnsplitRev", Doc(), "P=@profile", "A=@axis", "R=0 To 90").Items<Brep>(0).Single();

            Assert.Single(full.Faces);
            Assert.True(full.Faces[0].IsClosed(0));
            Near((P(-5, -5, 0), P(5, 5, 10)), Box(full));
            Near((P(0, 0, 0), P(5, 5, 10)), Box(quarter));
        }

        [Fact]
        public void UnsplitRevolveSurfaceWarnsWhenItCannotRevolve()
        {
            var component = Runner.Solve("UnsplitRev", Doc(), "P=@profile", "A=@axis", "R=0 To 0");

            Assert.Equal(new[] { "Unsplit revolved surface could not be made." }, component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(component.Items<Brep>(0));
        }

        [Fact]
        public void UnsplitSumSurfaceSweepsOneCurveAlongTheOther()
        {
            var surface = Runner.Solve("UnsplitSum", Doc(), "A=@x", "B=@axis").Items<Brep>(0).Single();

            Assert.Single(surface.Faces);
            Near((P(0, 0, 0), P(10, 0, 10)), Box(surface));
        }

        [Fact]
        public void ParameterSubdivideSurfaceCutsBetweenParameters()
        {
            // A single v parameter gets 0 put before it.
            var pieces = Runner.Solve("ParamSubDivSrf", Doc(), "S=@flat", "u=0", "u=0.5", "u=1", "v=0.25").Items<Brep>(0);

            Assert.Equal(2, pieces.Count);
            Near((P(0, 0, 0), P(5, 5, 0)), Box(pieces[0]));
            Near((P(5, 0, 0), P(10, 5, 0)), Box(pieces[1]));
        }

        [Fact]
        public void AppendPolysurfacesJoinsAllFacesIntoOne()
        {
            var brep = Runner.Solve("AppPsrfs", Doc(), "Ps=@disc", "Ps=@box").Items<Brep>(0).Single();

            Assert.Equal(7, brep.Faces.Count);
            Assert.Equal(13, brep.Edges.Count);
        }

        [Fact]
        public void IsPolysurfaceClosedTestsSolidity()
        {
            Assert.Equal(new[] { true, false }, Runner.Solve("PsrfClsd", Doc(), "Ps=@box", "Ps=@open").Items<bool>(0));
        }

        [Fact]
        public void IsSurfaceClosedTestsEachDirection()
        {
            var component = Runner.Solve("SrfClsd", Doc(), "S=@tube", "S=@ball", "S=@flat");

            Assert.Equal(new[] { false, true, false }, component.Items<bool>(0));
            Assert.Equal(new[] { true, true, false }, component.Items<bool>(1));
            Assert.Equal(new[] { false, false, false }, component.Items<bool>(2));
        }

        [Fact]
        public void IsSurfaceCollapsedFindsThePoles()
        {
            var component = Runner.Solve("SrfCollapsed", Doc(), "S=@ball");

            Assert.Equal(new[] { true, false, true, false }, Enumerable.Range(0, 4).Select(i => component.Items<bool>(i).Single()));
        }

        [Fact]
        public void IsSurfaceTrimmedTestsEachFace()
        {
            var component = Runner.Solve("SrfTrimd", Doc(), "S=@disc", "S=@box");

            Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, 6)), component.Items<bool>(0));
        }

        [Fact]
        public void SurfaceDegreeReadsBothDirections()
        {
            var component = Runner.Solve("SrfDeg", Doc(), "S=@flat", "S=@ball");

            Assert.Equal(new[] { 1, 2 }, component.Items<int>(0));
            Assert.Equal(new[] { 1, 2 }, component.Items<int>(1));
        }

        [Fact]
        public void SurfaceStatisticsCountsFacesEdgesAndPoints()
        {
            var box = Runner.Solve("SrfStats", Doc(), "S=@box");
            var disc = Runner.Solve("SrfStats", Doc(), "S=@disc");

            Assert.Equal(new[] { 6, 6, 0, 12, 8, 24 }, Enumerable.Range(0, 6).Select(i => box.Items<int>(i).Single()));
            Assert.Equal(new[] { 1, 0, 1, 1, 1, 4 }, Enumerable.Range(0, 6).Select(i => disc.Items<int>(i).Single()));
        }
    }
}
