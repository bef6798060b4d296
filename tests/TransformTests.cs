using System;
using System.Globalization;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;
using Xunit;

namespace Braravel.Tests
{
    public class TransformTests
    {
        /// <summary>A transform as the runner's text: its 16 entries row by row.</summary>
        private static string Text(Transform x) =>
            string.Join(",", Enumerable.Range(0, 16).Select(i => x[i / 4, i % 4].ToString("R", CultureInfo.InvariantCulture)));

        private static string Move(double x, double y = 0, double z = 0) => Text(Transform.Translation(x, y, z));

        private static string Scale(double s) => Text(Transform.Scale(Point3d.Origin, s));

        /// <summary>Translation x of each transform of an output (entry M03).</summary>
        private static double[] MovesX(GH_Component component, int output) =>
            component.Items<Transform>(output).Select(x => x.M03).ToArray();

        private static Transform Expected(double diagonal, double x, double y, double z)
        {
            var m = Transform.Scale(Point3d.Origin, diagonal);
            m.M03 = x;
            m.M13 = y;
            m.M23 = z;
            return m;
        }

        [Fact]
        public void AverageTransformAveragesEachEntry()
        {
            var component = Runner.Solve("AvrTran", "X=" + Move(1, 2, 3), "X=" + Scale(2));
            Assert.Equal(Expected(1.5, 0.5, 1, 1.5), component.Items<Transform>(0).Single());
        }

        [Fact]
        public void WeightedAverageTransformWeighsEachEntry()
        {
            var component = Runner.Solve("WavTran", "X=" + Move(1, 2, 3), "X=" + Scale(2), "W=1", "W=3");
            Assert.Equal(Expected(1.75, 0.25, 0.5, 0.75), component.Items<Transform>(0).Single());
        }

        [Fact]
        public void SlideWithinTransformBlendsFromIdentity()
        {
            var component = Runner.Solve("SlideInTran", "X=" + Scale(2), "F=0.25");
            Assert.Equal(Expected(1.25, 0, 0, 0), component.Items<Transform>(0).Single());
        }

        [Fact]
        public void TweenTwoTransformsBlendsAndExtrapolates()
        {
            var component = Runner.Solve("Twn2Trans", "A=" + Move(2), "B=" + Move(6), "F=0.25", "F=1.5");
            Assert.Equal(new[] { 3.0, 8.0 }, MovesX(component, 0));
        }

        [Fact]
        public void TweenConsecutiveTransformsTweensEachPair()
        {
            var component = Runner.Solve("TwnConTrans", "X=" + Move(0), "X=" + Move(4), "X=" + Move(8), "F=0.25");
            Assert.Equal(new[] { 1.0, 5.0 }, MovesX(component, 0));
        }

        [Fact]
        public void TweenThroughTransformsMapsNormalizedFactorsOntoIndices()
        {
            // Three transforms: 0.75 -> index 1.5, halfway between moves of 4 and 10.
            var component = Runner.Solve("TwnThruTrans", "X=" + Move(0), "X=" + Move(4), "X=" + Move(10), "F=0.75");
            Assert.Equal(new[] { 7.0 }, MovesX(component, 0));
        }

        [Fact]
        public void NormalizedAndIndexFactorsWithClamping()
        {
            string[] moves = { "X=" + Move(0), "X=" + Move(4), "X=" + Move(10) };
            var index = Runner.Solve("TwnThruTrans", moves.Concat(new[] { "N=false", "F=0.5", "F=1.5", "F=-1", "F=5" }).ToArray());
            Assert.Equal(new[] { 2.0, 7.0, 0.0, 10.0 }, MovesX(index, 0));
            var normalized = Runner.Solve("TwnThruTrans", moves.Concat(new[] { "F=0.25", "F=-1", "F=5" }).ToArray());
            Assert.Equal(new[] { 2.0, 0.0, 10.0 }, MovesX(normalized, 0));
        }

        [Fact]
        public void TransformLoopbackTweensFromLastToFirst()
        {
            var consecutive = Runner.Solve("TwnConTrans", "X=" + Move(0), "X=" + Move(4), "L=true");
            Assert.Equal(new[] { 2.0, 2.0 }, MovesX(consecutive, 0));
            // Three transforms and the first again: 0.75 -> index 2.25, from 10 back towards 0.
            var through = Runner.Solve("TwnThruTrans", "X=" + Move(0), "X=" + Move(4), "X=" + Move(10), "F=0.75", "L=true");
            Assert.Equal(new[] { 7.5 }, MovesX(through, 0));
        }

        [Fact]
        public void MassTransformAppliesInListOrder()
        {
            // Move by (1,2,3), then scale by 2 about the origin.
            var component = Runner.Solve("MTran", "X=" + Move(1, 2, 3), "X=" + Scale(2));
            Assert.Equal(Expected(2, 2, 4, 6), component.Items<Transform>(0).Single());
            Assert.Equal(new[] { 1.0, 2.0 }, MovesX(component, 1));
        }

        [Fact]
        public void MirrorCombineTransformsAppendsTheReversedSet()
        {
            var component = Runner.Solve("MirComTrans", "X=" + Move(0), "X=" + Move(1), "X=" + Move(2));
            Assert.Equal(new[] { 0.0, 1.0, 2.0, 2.0, 1.0, 0.0 }, MovesX(component, 0));
            Assert.Equal(new[] { 3 }, component.Items<int>(1));
        }

        [Fact]
        public void MirrorCutTransformsMirrorsUpToTheIndex()
        {
            var moves = Enumerable.Range(0, 5).Select(i => "X=" + Move(i));
            var component = Runner.Solve("MirCutTrans", moves.Concat(new[] { "Mi=2" }).ToArray());
            Assert.Equal(new[] { 0.0, 1.0, 2.0, 2.0, 1.0, 0.0 }, MovesX(component, 0));
            Assert.Equal(new[] { 3 }, component.Items<int>(1));
            Assert.Equal(new[] { true }, component.Items<bool>(2));
        }

        [Fact]
        public void MirrorFlipJoinAndNegativeIndex()
        {
            var three = new[] { "X=" + Move(0), "X=" + Move(1), "X=" + Move(2) };
            var combined = Runner.Solve("MirComTrans", three.Concat(new[] { "F=true", "J=true" }).ToArray());
            Assert.Equal(new[] { 2.0, 1.0, 0.0, 1.0, 2.0 }, MovesX(combined, 0));
            Assert.Null(combined.Items<int?>(1).Single());

            var five = Enumerable.Range(0, 5).Select(i => "X=" + Move(i)).ToArray();
            Assert.Equal(new[] { 2.0, 1.0, 0.0, 0.0, 1.0, 2.0 }, MovesX(Runner.Solve("MirCutTrans", five.Concat(new[] { "Mi=-2" }).ToArray()), 0));
            Assert.Equal(new[] { 4.0, 3.0, 2.0, 3.0, 4.0 },
                MovesX(Runner.Solve("MirCutTrans", five.Concat(new[] { "Mi=2", "F=true", "J=true" }).ToArray()), 0));
        }

        [Fact]
        public void RecursiveTransformRepeatsTheTransform()
        {
            var doc = Solved.Doc(("p", new Point(new Point3d(1, 2, 3))));
            var component = Runner.Solve("ReTrans", doc, "G=@p", "X=" + Move(1), "N=2");
            Assert.Equal(new[] { new Point3d(1, 2, 3), new Point3d(2, 2, 3), new Point3d(3, 2, 3) }, component.Items<Point3d>(0));
            var last = Runner.Solve("ReTrans", doc, "G=@p", "X=" + Move(1), "N=2", "L=true");
            Assert.Equal(new[] { new Point3d(3, 2, 3) }, last.Items<Point3d>(0));
        }

        [Fact]
        public void ZeroedTransformIsTheIdentity()
        {
            Assert.Equal(Transform.Identity, Runner.Solve("ZeroTran").Items<Transform>(0).Single());
        }

        [Fact]
        public void MoveToPointMovesByBMinusA()
        {
            var doc = Solved.Doc(("p", new Point(new Point3d(1, 2, 3))));
            var component = Runner.Solve("Move2Pt", doc, "G=@p", "A=1,1,1", "B=2,1,3");
            Assert.Equal(new[] { new Point3d(2, 2, 5) }, component.Items<Point3d>(0));
            Assert.Equal(new[] { new Vector3d(1, 0, 2) }, component.Items<Vector3d>(1));
            Assert.Equal(Transform.Translation(1, 0, 2), component.Items<Transform>(2).Single());
        }

        [Fact]
        public void RotateEulerTurnsAboutTheRotatedAxes()
        {
            // 90° about X, then 90° about the turned Y (world Z): (1,2,3) -> (3,1,2).
            var doc = Solved.Doc(("p", new Point(new Point3d(1, 2, 3))));
            var component = Runner.Solve("RotEuler", doc, "G=@p", "D¹=90", "D²=90");
            Assert.True(component.Items<Point3d>(0).Single().EpsilonEquals(new Point3d(3, 1, 2), 1e-9));
            Assert.True(component.Items<Plane>(3).Single().ZAxis.EpsilonEquals(Vector3d.XAxis, 1e-9));
        }

        [Fact]
        public void RotateWorldTurnsAboutTheBaseAxes()
        {
            // 90° about X, then 90° about the base Y: (1,2,3) -> (2,-3,-1).
            var doc = Solved.Doc(("p", new Point(new Point3d(1, 2, 3))));
            var component = Runner.Solve("RotWorld", doc, "G=@p", "D¹=90", "D²=90");
            Assert.True(component.Items<Point3d>(0).Single().EpsilonEquals(new Point3d(2, -3, -1), 1e-9));
        }

        [Fact]
        public void RotateQuaternionTurnsPartWay()
        {
            // WorldXY to WorldYZ is 120° about (1,1,1); half of it takes (1,2,3) to (2,1,3).
            var doc = Solved.Doc(("p", new Point(new Point3d(1, 2, 3))));
            var component = Runner.Solve("RotQuat", doc, "G=@p");
            Assert.True(component.Items<Point3d>(0).Single().EpsilonEquals(new Point3d(2, 1, 3), 1e-9));
            Assert.Equal(120, component.Items<double>(3).Single(), 9);
        }

        [Fact]
        public void RotationAxisOutOfRangeFallsBackToX()
        {
            var component = Runner.Solve("RotEuler", "A¹=5", "D¹=90");
            Assert.Equal(new[] { "Valid axis 1 values are 0,1,2. {x} axis will be used because the current axis 1 value is not in this range." },
                component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.True(component.Items<Plane>(1).Single().ZAxis.EpsilonEquals(-Vector3d.YAxis, 1e-9));
        }

        [Fact]
        public void MorphToTwistedBoxMapsReferenceOntoTarget()
        {
            var doc = Solved.Doc(("c", new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0))),
                ("r", new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10), new Interval(0, 10)).ToBrep()),
                ("t", new Box(Plane.WorldXY, new Interval(10, 30), new Interval(0, 10), new Interval(0, 10)).ToBrep()));
            var curve = Runner.Solve("Morph2Tbox", doc, "G=@c", "R=@r", "TB=@t").Items<Curve>(0).Single();
            Assert.True(curve.PointAtStart.EpsilonEquals(new Point3d(10, 0, 0), 1e-9));
            Assert.True(curve.PointAtEnd.EpsilonEquals(new Point3d(30, 0, 0), 1e-9));
        }

        [Fact]
        public void MorphToTwistedBoxKeepsABoxBrepClosed()
        {
            // One top corner of a 2 x 2 x 2 box raised by 1: volume 8 + 1.
            var box = new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10), new Interval(0, 10)).ToBrep();
            var doc = Solved.Doc(("b", box), ("t", Brep.CreateFromBox(new[] { new Point3d(0, 0, 0), new Point3d(2, 0, 0),
                new Point3d(2, 2, 0), new Point3d(0, 2, 0), new Point3d(0, 0, 2), new Point3d(2, 0, 2), new Point3d(2, 2, 3), new Point3d(0, 2, 2) })));
            var brep = Runner.Solve("Morph2Tbox", doc, "G=@b", "R=@b", "TB=@t").Items<Brep>(0).Single();
            Assert.True(brep.IsSolid);
            Assert.Equal(9, VolumeMassProperties.Compute(brep).Volume, 6);
        }

        [Fact]
        public void TransformTwistedBoxMovesEveryCorner()
        {
            var doc = Solved.Doc(("t", new Box(Plane.WorldXY, new Interval(10, 20), new Interval(0, 10), new Interval(0, 10)).ToBrep()));
            var box = Runner.Solve("TranTBox", doc, "TB=@t", "X=" + Move(1, 2, 3)).Items<GH_TwistedBox>(0).Single();
            var corners = Enumerable.Range(0, 8).Select(box.Corner).ToList();
            Assert.Equal(new Point3d(11, 2, 3), new Point3d(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z)));
            Assert.Equal(new Point3d(21, 12, 13), new Point3d(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z)));
        }

        [Fact]
        public void TransformErrorPathsReportTheirMessages()
        {
            var single = Runner.Solve("AvrTran", "X=" + Move(1, 2, 3));
            Assert.Equal(new[] { "Average Transform requires atleast two transforms, the output transform will be the same as the input transform." },
                single.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(Transform.Translation(1, 2, 3), single.Items<Transform>(0).Single());

            var uneven = Runner.Solve("WavTran", "X=" + Move(1), "X=" + Move(2), "W=1");
            Assert.Equal(new[] { "You must supply equal amounts of weights and transforms." }, uneven.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            var zero = Runner.Solve("WavTran", "X=" + Move(1), "X=" + Move(2), "W=1", "W=-1");
            Assert.Equal(new[] { "The added weights of all transforms equals zero, this is not valid." }, zero.RuntimeMessages(GH_RuntimeMessageLevel.Error));

            var cut = Runner.Solve("MirCutTrans", "X=" + Move(0), "X=" + Move(1), "Mi=9");
            Assert.Equal(new[] { "Mirror index is outside of the transform set range, transform set cannot be further mirror cut." },
                cut.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Equal(new[] { false }, cut.Items<bool>(2));

            var through = Runner.Solve("TwnThruTrans", "X=" + Move(1));
            Assert.Equal(new[] { "Tween Through Transforms requires atleast two transforms. Tweens will be null in lists containing only one transform." },
                through.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(through.Items<Transform>(0));
        }
    }
}
