/*
 * Solves the domain and domain² components through Runner.Solve and checks the intervals, numbers
 * and messages they return. A domain input is written "a To b" or "a,b". A domain² input is four
 * numbers: u start, u end, v start, v end. Many cases share the sets Three and Three2, whose u
 * parts are [0,10], [10,20] and [20,40].
 */
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class DomainTests
    {
        private static Interval I(double t0, double t1) => new Interval(t0, t1);

        private static UVInterval UV(double u0, double u1, double v0, double v1) => new UVInterval(I(u0, u1), I(v0, v1));

        private static readonly string[] Three = { "I=0 To 10", "I=10 To 20", "I=20 To 40" };

        /// <summary>
        /// The v parts [0,1], [1,3] and [3,7] differ from the u parts, so each u and v result can
        /// be told apart.
        /// </summary>
        private static readonly string[] Three2 = { "I²=0,10,0,1", "I²=10,20,1,3", "I²=20,40,3,7" };

        private static string[] With(string[] set, params string[] more) => set.Concat(more).ToArray();

        [Fact]
        public void AverageDomainAveragesEachEnd()
        {
            // The starts 0, 4 and 2 average to 2, and the ends 10, 6 and 5 average to 7.
            var component = Runner.Solve("AvrDom", "I=0 To 10", "I=4 To 6", "I=2,5");

            Assert.Equal(new[] { I(2, 7) }, component.Items<Interval>(0));
        }

        [Fact]
        public void WeightedAverageDomainNormalisesTheWeights()
        {
            // Weights 1 and 3 become 0.25 and 0.75. The start is 0 × 0.25 + 10 × 0.75 = 7.5 and
            // the end is 10 × 0.25 + 20 × 0.75 = 17.5.
            var component = Runner.Solve("WavDom", "I=0 To 10", "I=10 To 20", "W=1", "W=3");

            Assert.Equal(new[] { I(7.5, 17.5) }, component.Items<Interval>(0));
        }

        [Fact]
        public void SlideWithinDomainEvaluatesTheFactor()
        {
            var component = Runner.Solve("SlideInDom", "I=10 To 20", "F=0.25");

            Assert.Equal(new[] { 12.5 }, component.Items<double>(0));
        }

        [Fact]
        public void TweenConsecutiveDomainsTweensEachPair()
        {
            // Each neighbouring pair is tweened at 0.5: [0,10] and [10,20] give [5,15], and
            // [10,20] and [20,40] give [15,30].
            var component = Runner.Solve("TwnConDoms", With(Three, "F=0.5"));

            Assert.Equal(new[] { I(5, 15), I(15, 30) }, component.Items<Interval>(0));
        }

        [Fact]
        public void TweenThroughDomainsMapsNormalisedFactors()
        {
            // 0.75 of 0..2 is 1.5: halfway between [10,20] and [20,40].
            var component = Runner.Solve("TwnThruDoms", With(Three, "F=0.75", "F=0.25"));

            // 0.25 of 0..2 is 0.5, which lies halfway between [0,10] and [10,20] and gives [5,15].
            // The results keep the order of the factors.
            Assert.Equal(new[] { I(15, 30), I(5, 15) }, component.Items<Interval>(0));
        }

        [Fact]
        public void TweenTwoDomainsBlendsBothEnds()
        {
            var component = Runner.Solve("Twn2Doms", "A=0 To 10", "B=10 To 30", "F=0.5");

            Assert.Equal(new[] { I(5, 20) }, component.Items<Interval>(0));
        }

        [Fact]
        public void MirrorCombineDomainsAppendsTheReversedSet()
        {
            var component = Runner.Solve("MirComDoms", "I=1 To 3", "I=4 To 5");

            Assert.Equal(new[] { I(1, 3), I(4, 5), I(4, 5), I(1, 3) }, component.Items<Interval>(0));
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
        }

        [Fact]
        public void MirrorCutDomainsMirrorsTheKeptSide()
        {
            // Mi=1 keeps items 0 and 1 and mirrors them, and the third output reports that a cut
            // was made.
            var component = Runner.Solve("MirCutDoms", "I=1 To 3", "I=4 To 5", "I=6 To 9", "Mi=1");

            Assert.Equal(new[] { I(1, 3), I(4, 5), I(4, 5), I(1, 3) }, component.Items<Interval>(0));
            Assert.Equal(new[] { true }, component.Items<bool>(2));
        }

        [Fact]
        public void ReparameterizeDomainsMapsStartsAndEndsToUnit()
        {
            // Starts 2, 4 and 6 map over 2..6 to 0, 0.5 and 1, and ends 10, 20 and 30 map over
            // 10..30 the same way. Each result therefore has equal ends, and the ranges used go to
            // outputs 1 and 2.
            var component = Runner.Solve("ReparamDoms", "I=2 To 10", "I=4 To 20", "I=6 To 30");

            Assert.Equal(new[] { I(0, 0), I(0.5, 0.5), I(1, 1) }, component.Items<Interval>(0));
            Assert.Equal(new[] { I(2, 6) }, component.Items<Interval>(1));
            Assert.Equal(new[] { I(10, 30) }, component.Items<Interval>(2));
        }

        [Fact]
        public void TwoWayDomainSpansTheExtentBothWays()
        {
            var component = Runner.Solve("2WayDom", "E=-3");

            Assert.Equal(new[] { I(-3, 3) }, component.Items<Interval>(0));
        }

        [Fact]
        public void AverageDomain2AveragesUAndV()
        {
            var component = Runner.Solve("AvrDom²", "I²=0,2,10,20", "I²=2,4,0,4");

            // For u, (0 + 2)/2 = 1 and (2 + 4)/2 = 3. For v, (10 + 0)/2 = 5 and (20 + 4)/2 = 12.
            Assert.Equal(new[] { UV(1, 3, 5, 12) }, component.Items<UVInterval>(0));
        }

        [Fact]
        public void WeightedAverageDomain2WeighsUAndVApart()
        {
            var component = Runner.Solve("WavDom²", "I²=0,10,0,2", "I²=4,20,10,20", "uW=1", "uW=3", "vW=1", "vW=1");

            // The u weights 1 and 3 give 0 × 0.25 + 4 × 0.75 = 3 and 10 × 0.25 + 20 × 0.75 = 17.5.
            // The equal v weights give plain averages, 5 and 11.
            Assert.Equal(new[] { UV(3, 17.5, 5, 11) }, component.Items<UVInterval>(0));
        }

        [Fact]
        public void SlideWithinDomain2EvaluatesUAndV()
        {
            var component = Runner.Solve("SlideInDom²", "I²=2,6,0,10", "uF=0.25", "vF=0.5");

            Assert.Equal(new[] { 3.0 }, component.Items<double>(0));
            Assert.Equal(new[] { 5.0 }, component.Items<double>(1));
        }

        [Fact]
        public void TweenConsecutiveDomains2PadsTheShorterFactorList()
        {
            // vF has one value against two uF values, so that single value is reused. Both results
            // keep v at the second domain's [1,3], while u gives [5,15] at 0.5 and [2.5,12.5] at
            // 0.25.
            var component = Runner.Solve("TwnConDoms²", "I²=0,10,0,1", "I²=10,20,1,3", "uF=0.5", "uF=0.25", "vF=1");

            Assert.Equal(new[] { UV(5, 15, 1, 3), UV(2.5, 12.5, 1, 3) }, component.Items<UVInterval>(0));
        }

        [Fact]
        public void TweenThroughDomains2MapsUAndVFactorsApart()
        {
            var component = Runner.Solve("TwnThruDoms²", With(Three2, "uF=0.75", "vF=0.25"));

            // u at 0.75 lands halfway between [10,20] and [20,40]. v at 0.25 lands halfway between
            // [0,1] and [1,3], which gives [0.5,2].
            Assert.Equal(new[] { UV(15, 30, 0.5, 2) }, component.Items<UVInterval>(0));
        }

        [Fact]
        public void TweenTwoDomains2ExtrapolatesUnclampedFactors()
        {
            var component = Runner.Solve("Twn2Doms²", "A=0,10,0,1", "B=10,20,1,3", "uF=1.5", "vF=0.5");

            // A u factor of 1.5 runs past B: 0 + 1.5 × 10 = 15 and 10 + 1.5 × 10 = 25.
            Assert.Equal(new[] { UV(15, 25, 0.5, 2) }, component.Items<UVInterval>(0));
        }

        [Fact]
        public void MirrorCombineDomains2NegatesTheInvertedCopy()
        {
            var component = Runner.Solve("MirComDoms²", "I²=1,2,0,1", "I²=3,4,0,1", "T=1");

            // T=1 negates every end of the reversed copy, so the v part [0,1] becomes [0,−1].
            var expected = new[] { UV(1, 2, 0, 1), UV(3, 4, 0, 1), UV(-3, -4, 0, -1), UV(-1, -2, 0, -1) };
            Assert.Equal(expected, component.Items<UVInterval>(0));
        }

        [Fact]
        public void MirrorCutDomains2MirrorsTheKeptSide()
        {
            var component = Runner.Solve("MirCutDoms²", With(Three2, "Mi=1"));

            var expected = new[] { UV(0, 10, 0, 1), UV(10, 20, 1, 3), UV(10, 20, 1, 3), UV(0, 10, 0, 1) };
            Assert.Equal(expected, component.Items<UVInterval>(0));
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
        }

        [Fact]
        public void ReparameterizeDomains2MapsEachEndToUnit()
        {
            var component = Runner.Solve("ReparamDoms²", "I²=2,10,1,4", "I²=6,20,3,8");

            Assert.Equal(new[] { UV(0, 0, 0, 0), UV(1, 1, 1, 1) }, component.Items<UVInterval>(0));
            // Outputs 1 to 4 hold the ranges of the u starts, u ends, v starts and v ends.
            Assert.Equal(new[] { I(2, 6), I(10, 20), I(1, 3), I(4, 8) },
                Enumerable.Range(1, 4).Select(o => component.Items<Interval>(o).Single()));
        }

        [Fact]
        public void TwoWayDomain2DecreasesWhenAsked()
        {
            var component = Runner.Solve("2WayDom²", "uE=2", "vE=-5", "D=false");

            // With D=false each direction runs downward, from the size of the extent to its
            // negative. u runs 2 to −2, and v runs 5 to −5 even though vE is −5.
            Assert.Equal(new[] { UV(2, -2, 5, -5) }, component.Items<UVInterval>(0));
        }

        [Fact]
        public void TweenThroughDomainsUnnormalisedClampedEqualizedAndLoopback()
        {
            // Unnormalised factors index the set directly. 1.5 falls halfway between items 1 and
            // 2, −1 clamps to item 0, and 5 clamps to item 2.
            var raw = Runner.Solve("TwnThruDoms", With(Three, "N=false", "F=1.5", "F=-1", "F=5"));
            // E=true spreads starts and ends evenly from the first domain to the last instead of
            // passing through the middle one. At a factor of 1 the end is therefore 25, not the
            // middle domain's 20.
            var equal = Runner.Solve("TwnThruDoms", With(Three, "N=false", "E=true", "F=1"));
            var loop = Runner.Solve("TwnThruDoms", With(Three, "L=true", "F=0.875"));
            // The domain² form loops the same way in u, and vF=0 gives the first v part, [0,1].
            var loop2 = Runner.Solve("TwnThruDoms²", With(Three2, "L=true", "uF=0.875", "vF=0"));

            Assert.Equal(new[] { I(15, 30), I(0, 10), I(20, 40) }, raw.Items<Interval>(0));
            // Starts spread 0..20 and ends 10..40 over 0..2.
            Assert.Equal(new[] { I(10, 25) }, equal.Items<Interval>(0));
            // 0.875 of 0..3 is 2.625: from [20,40] back toward [0,10].
            Assert.Equal(new[] { I(7.5, 21.25) }, loop.Items<Interval>(0));
            Assert.Equal(new[] { UV(7.5, 21.25, 0, 1) }, loop2.Items<UVInterval>(0));
        }

        [Fact]
        public void TweenConsecutiveDomainsLoopbackAndSingleDomain()
        {
            // L=true adds a pair from the last domain back to the first, and [20,40] with [0,10]
            // at 0.5 gives [10,25].
            var loop = Runner.Solve("TwnConDoms", With(Three, "L=true", "F=0.5"));
            var single = Runner.Solve("TwnConDoms", "I=0 To 10");
            var through = Runner.Solve("TwnThruDoms", "I=0 To 10");

            Assert.Equal(new[] { I(5, 15), I(15, 30), I(10, 25) }, loop.Items<Interval>(0));
            Assert.Empty(single.Items<Interval>(0));
            // A single domain gives no output in either case. The consecutive tween reports a
            // warning, while the through tween reports an error.
            Assert.StartsWith("Tween Consecutive Domains requires atleast two domains.", Assert.Single(single.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
            Assert.StartsWith("Tween Through Domains requires atleast two domains.", Assert.Single(through.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
        }

        [Fact]
        public void AveragesRejectBadWeightsAndPassASingleDomain()
        {
            // Two domains with only one weight raise an error and give no output.
            var counts = Runner.Solve("WavDom", "I=0 To 10", "I=10 To 20", "W=1");
            // The v weights 1 and −1 add up to 0, which raises an error.
            var zero = Runner.Solve("WavDom²", "I²=0,1,0,1", "I²=2,3,2,3", "uW=1", "uW=1", "vW=1", "vW=-1");
            var single = Runner.Solve("AvrDom", "I=3 To 4");

            Assert.Equal(new[] { "You must supply equal amounts of weights and domains." }, counts.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(counts.Items<Interval>(0));
            Assert.StartsWith("The added weights of all domain²s", Assert.Single(zero.RuntimeMessages(GH_RuntimeMessageLevel.Error)));
            Assert.Equal(new[] { I(3, 4) }, single.Items<Interval>(0));
            Assert.Single(single.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void ReparameterizeInvertsClampsEqualValuesAndSkipsUnchosenEnds()
        {
            // I=true inverts the mapping, so u starts 2 and 6 map to 1 and 0, and u ends 10 and 20
            // do the same. v starts 1 and 3 also map to 1 and 0, while vE=false leaves the v ends
            // at 4 and 8.
            var inverted = Runner.Solve("ReparamDoms²", "I²=2,10,1,4", "I²=6,20,3,8", "I=true", "vE=false");
            // The ends 8, 0 and 2 span 0..8, so they map to 1, 0 and 2/8 = 0.25.
            var equal = Runner.Solve("ReparamDoms", "I=2 To 8", "I=2 To 0", "I=2 To 2");

            Assert.Equal(new[] { UV(1, 1, 1, 4), UV(0, 0, 0, 8) }, inverted.Items<UVInterval>(0));
            // All starts are 2: clamped to 1, not mapped.
            Assert.Equal(new[] { I(1, 1), I(1, 0), I(1, 0.25) }, equal.Items<Interval>(0));
        }

        [Fact]
        public void MirrorCutDomainsFlipNegativeIndexInvertedAndOutOfRange()
        {
            string[] set = { "I=1 To 2", "I=3 To 4", "I=5 To 6" };
            var flipped = Runner.Solve("MirCutDoms", With(set, "Mi=1", "F=true", "T=1"));
            var flipped2 = Runner.Solve("MirCutDoms²", "I²=1,2,0,1", "I²=3,4,0,1", "I²=5,6,0,1", "Mi=1", "F=true", "T=1");
            // With Mi=-1 and F=true, items 1 and 2 are kept. J=true shares [5,6], so only [3,4] is
            // mirrored and negated after them.
            var negative = Runner.Solve("MirCutDoms", With(set, "Mi=-1", "F=true", "J=true", "T=1"));
            // Index 7 is past the three domains, so no cut is made. Six domains come out, the
            // third output is false, and a warning is raised.
            var outside = Runner.Solve("MirCutDoms", With(set, "Mi=7"));

            // The mirrored (reversed) half is the one negated, in one and two dimensions alike.
            Assert.Equal(new[] { I(-5, -6), I(-3, -4), I(3, 4), I(5, 6) }, flipped.Items<Interval>(0));
            Assert.Equal(new[] { I(-5, -6), I(-3, -4), I(3, 4), I(5, 6) }, flipped2.Items<UVInterval>(0).Select(d => d.U));
            Assert.Equal(new[] { I(3, 4), I(5, 6), I(-3, -4) }, negative.Items<Interval>(0));
            Assert.Equal(6, outside.Items<Interval>(0).Count);
            Assert.Equal(new[] { false }, outside.Items<bool>(2));
            Assert.StartsWith("Mirror index is outside of the domain set range", Assert.Single(outside.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
        }

        [Fact]
        public void MirrorCombineDomainsFlipsJoinsAndFallsBackToReflected()
        {
            // F=true puts the reversed copy first, and J=true shares [1,3]. T=2 is not a valid
            // type, so it warns and the copy is reflected without negation.
            var component = Runner.Solve("MirComDoms", "I=1 To 3", "I=4 To 5", "I=6 To 9", "F=true", "J=true", "T=2");

            Assert.Equal(new[] { I(6, 9), I(4, 5), I(1, 3), I(4, 5), I(6, 9) }, component.Items<Interval>(0));
            Assert.Equal(new int?[] { null }, component.Items<int?>(1));
            Assert.StartsWith("Valid mirror type values are 0,1.", Assert.Single(component.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
        }
    }
}
