/*
 * Runs vector components by name through Runner.Solve with "Name=value" input strings, then checks
 * each output by index with Items<T> and warnings with RuntimeMessages. A name given more than
 * once supplies several items to one input, so the two "F=" values below give two tweened vectors.
 */
using System;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class VectorTests
    {
        private static Vector3d V(double x, double y, double z) => new Vector3d(x, y, z);

        /// <summary>
        /// Shared input set for the mirror-cut tests. With concatenates into a new array, so adding
        /// extra inputs never alters Four.
        /// </summary>
        private static readonly string[] Four = { "V=1,0,0", "V=0,1,0", "V=0,0,1", "V=1,1,1" };

        private static string[] With(string[] set, params string[] more) => set.Concat(more).ToArray();

        [Fact]
        public void TweenTwoVectorsBlendsByTheFactor()
        {
            // Each result is A + (B - A) * F: 0.25 * (2,4,0) = (0.5,1,0), and 1.5 extrapolates
            // past B to (3,6,0).
            var component = Runner.Solve("Twn2Vecs", "A=0,0,0", "B=2,4,0", "F=0.25", "F=1.5");

            Assert.Equal(new[] { V(0.5, 1, 0), V(3, 6, 0) }, component.Items<Vector3d>(0));
        }

        [Fact]
        public void ClosestVectorFindsTheSmallestAngle()
        {
            // Against reference (2,0,0) the targets lie at 90°, 45° and 180°, so index 1 wins with
            // an angle of π/4. Without K the target is returned at its own length.
            var component = Runner.Solve("CVec", "R=2,0,0", "T=0,1,0", "T=1,1,0", "T=-1,0,0");

            Assert.Equal(new[] { V(1, 1, 0) }, component.Items<Vector3d>(0));
            Assert.Equal(new[] { 1 }, component.Items<int>(1));
            Assert.Equal(Math.PI / 4, component.Items<double>(2).Single(), 12);
        }

        [Fact]
        public void MirrorCombineVectorsAppendsTheReversedSet()
        {
            var component = Runner.Solve("MirComVecs", "V=1,0,1", "V=0,1,2");

            // The two inputs are followed by the same two in reverse, and output 1 reports the
            // size of the original set.
            Assert.Equal(new[] { V(1, 0, 1), V(0, 1, 2), V(0, 1, 2), V(1, 0, 1) }, component.Items<Vector3d>(0));
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
        }

        [Fact]
        public void MirrorCutVectorsMirrorsTheKeptSide()
        {
            // With Mi=1 the result is the first two vectors of Four followed by the same pair
            // reversed.
            var component = Runner.Solve("MirCutVecs", With(Four, "Mi=1"));

            Assert.Equal(new[] { V(1, 0, 0), V(0, 1, 0), V(0, 1, 0), V(1, 0, 0) }, component.Items<Vector3d>(0));
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
            Assert.Equal(new[] { true }, component.Items<bool>(2));
        }

        [Fact]
        public void ReparameterizeVectorsMapsLengthsToUnit()
        {
            // Lengths 2, 3, 6 over 2..6.
            var component = Runner.Solve("ReparamVecs", "V=2,0,0", "V=0,3,0", "V=0,0,6");

            // Each length L maps to (L - 2) / 4 over the range 2..6, giving 0, 0.25 and 1. Every
            // vector keeps its direction, so the shortest becomes zero.
            Assert.Equal(new[] { V(0, 0, 0), V(0, 0.25, 0), V(0, 0, 1) }, component.Items<Vector3d>(0));
            Assert.Equal(new[] { new Interval(2, 6) }, component.Items<Interval>(1));
        }

        [Fact]
        public void ClosestVectorKeepsTheReferenceLengthAndNeedsTargets()
        {
            // K=true rescales the chosen (1,1,0) to the reference length 2, making each component
            // √2. The tolerance absorbs square-root rounding.
            var kept = Runner.Solve("CVec", "R=2,0,0", "T=0,1,0", "T=1,1,0", "K=true");
            var none = Runner.Solve("CVec", "R=2,0,0");

            Assert.True(kept.Items<Vector3d>(0).Single().EpsilonEquals(V(Math.Sqrt(2), Math.Sqrt(2), 0), 1e-12));
            Assert.Equal(new[] { "Input parameter Targets failed to collect data" }, none.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void MirrorCombineVectorsReflectsInAPlaneOrInverts()
        {
            var reflected = Runner.Solve("MirComVecs", "V=1,0,1", "V=0,1,2", "Pl=0,0,0");
            var inverted = Runner.Solve("MirComVecs", "V=1,0,1", "V=0,1,2", "Pl=0,0,0", "T=1", "F=true", "J=true");

            // A plane at the origin reflects the appended copies by negating z.
            Assert.Equal(new[] { V(1, 0, 1), V(0, 1, 2), V(0, 1, -2), V(1, 0, -1) }, reflected.Items<Vector3d>(0));
            // Inverted ignores the plane; flipped and joined drops the mirrored first vector.
            Assert.Equal(new[] { V(0, -1, -2), V(1, 0, 1), V(0, 1, 2) }, inverted.Items<Vector3d>(0));
            Assert.Equal(new int?[] { null }, inverted.Items<int?>(1));
        }

        [Fact]
        public void MirrorCutVectorsNegativeFlipInvertedAndOneVector()
        {
            var negative = Runner.Solve("MirCutVecs", With(Four, "Mi=-2", "F=true", "J=true", "Pl=0,0,0"));
            var inverted = Runner.Solve("MirCutVecs", With(Four, "Mi=1", "T=1"));
            var single = Runner.Solve("MirCutVecs", "V=1,0,0", "Mi=3", "T=1");

            Assert.Equal(new[] { V(0, 0, 1), V(1, 1, 1), V(0, 0, -1) }, negative.Items<Vector3d>(0));
            Assert.Equal(new[] { V(1, 0, 0), V(0, 1, 0), V(0, -1, 0), V(-1, 0, 0) }, inverted.Items<Vector3d>(0));
            // A single vector falls back to a normal mirror, here inverted by T=1, and raises the
            // warning below.
            Assert.Equal(new[] { V(1, 0, 0), V(-1, 0, 0) }, single.Items<Vector3d>(0));
            Assert.Equal(new[] { "Cannot mirror cut with one vector, it will be mirrored normally." },
                single.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void ReparameterizeVectorsInvertsAndClampsEqualLengths()
        {
            var inverted = Runner.Solve("ReparamVecs", "V=2,0,0", "V=0,3,0", "V=0,0,6", "I=true");
            var equal = Runner.Solve("ReparamVecs", "V=0.5,0,0", "V=0,0.5,0", "I=true");

            // Inversion maps each length to 1 - t: 1, 0.75 and 0. When all lengths are equal the
            // range is empty, so both vectors come back unchanged.
            Assert.Equal(new[] { V(1, 0, 0), V(0, 0.75, 0), V(0, 0, 0) }, inverted.Items<Vector3d>(0));
            Assert.Equal(new[] { V(0.5, 0, 0), V(0, 0.5, 0) }, equal.Items<Vector3d>(0));
            Assert.Equal(new[] { new Interval(0.5, 0.5) }, equal.Items<Interval>(1));
        }
    }
}
