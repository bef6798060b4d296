/*
 * Checks the number components one output at a time. Each test solves a component by nickname with
 * name=value inputs, repeating a name to build a list. Typed outputs are read by index with Items,
 * and messages by level with RuntimeMessages. Expected values are traced from the inputs, and
 * results of division or rounding are compared to a set number of decimal places rather than
 * exactly.
 */
using System;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class NumberTests
    {
        [Fact]
        public void TweenTwoNumbersExtrapolatesPastB()
        {
            // A + F * (B - A): 10 + 0.25 * 10 = 12.5, and 1.5 runs on past B to 25.
            var component = Runner.Solve("Twn2Nums", "A=10", "B=20", "F=0.25", "F=1.5");
            Assert.Equal(new[] { 12.5, 25.0 }, component.Items<double>(0));
        }

        [Fact]
        public void TweenConsecutiveNumbersTweensEachPairByEachFactor()
        {
            // Results go pair by pair, each pair taking every factor: (1, 5) gives 2 and 3, and
            // (5, 9) gives 6 and 7.
            var component = Runner.Solve("TwnConNums", "N=1", "N=5", "N=9", "F=0.25", "F=0.5");
            Assert.Equal(new[] { 2.0, 3.0, 6.0, 7.0 }, component.Items<double>(0));
        }

        [Fact]
        public void TweenThroughNumbersMapsNormalizedFactorsOntoIndices()
        {
            // Four numbers: 0.5 -> index 1.5 (between 10 and 4), 0.25 -> 0.75 (between 0 and 10).
            var component = Runner.Solve("TwnThruNums", "N=0", "N=10", "N=4", "N=8", "F=0.5", "F=0.25");
            Assert.Equal(new[] { 7.0, 7.5 }, component.Items<double>(0));
        }

        [Fact]
        public void LastIndexRangeSpansZeroToLastIndex()
        {
            // Five items have last index 4, and N=2 steps make 0, 2, 4.
            var component = Runner.Solve("LastRange", "L=a", "L=b", "L=c", "L=d", "L=e", "N=2");
            Assert.Equal(new[] { 0.0, 2.0, 4.0 }, component.Items<double>(0));
        }

        [Fact]
        public void ListLengthRangeSpansZeroToLength()
        {
            // Length 3 split into N=3 steps gives four values, 0 to 3 inclusive.
            var component = Runner.Solve("LengRange", "L=a", "L=b", "L=c", "N=3");
            Assert.Equal(new[] { 0.0, 1.0, 2.0, 3.0 }, component.Items<double>(0));
        }

        [Fact]
        public void ReparameterizedRangeSplitsTheUnit()
        {
            // Runs 0 to 1 in N=4 steps of 0.25.
            var component = Runner.Solve("RepaRange", "N=4");
            Assert.Equal(new[] { 0.0, 0.25, 0.5, 0.75, 1.0 }, component.Items<double>(0));
        }

        [Fact]
        public void RangesWithoutEndsKeepInteriorValues()
        {
            // Without ends the span is split into N + 2 steps and only the N + 1 interior values
            // stay. So 0 to 4 in four steps leaves 1, 2, 3, and N=0 on length 4 splits 0 to 4 in
            // two, leaving 2.
            Assert.Equal(new[] { 1.0, 2.0, 3.0 },
                Runner.Solve("LastRange", "L=a", "L=b", "L=c", "L=d", "L=e", "N=2", "I=false").Items<double>(0));
            Assert.Equal(new[] { 0.25, 0.5, 0.75 }, Runner.Solve("RepaRange", "N=2", "I=false").Items<double>(0));
            Assert.Equal(new[] { 2.0 }, Runner.Solve("LengRange", "L=a", "L=b", "L=c", "L=d", "N=0", "I=false").Items<double>(0));
        }

        [Fact]
        public void EqualityWithinToleranceIncludesTheBound()
        {
            // |1 - 2.5| = 1.5 exceeds t, while |3 - 2.5| = 0.5 equals it and still counts as
            // equal. Output 1 holds the opposite of output 0.
            var component = Runner.Solve("EqualsT", "A=1", "A=3", "B=2.5", "t=0.5");
            Assert.Equal(new[] { false, true }, component.Items<bool>(0));
            Assert.Equal(new[] { true, false }, component.Items<bool>(1));
        }

        [Fact]
        public void InvertBooleanGivesInverseAndItsNumber()
        {
            var component = Runner.Solve("InvBool", "B=true", "B=false");
            Assert.Equal(new[] { false, true }, component.Items<bool>(0));
            // Output 1 gives each inverse as 0 or 1.
            Assert.Equal(new[] { 0, 1 }, component.Items<int>(1));
        }

        [Fact]
        public void MassDivisionDividesInTurn()
        {
            // 100 / 2 / 5 = 10, and output 1 lists every step starting with the first number.
            var component = Runner.Solve("MDiv", "N=100", "N=2", "N=5");
            Assert.Equal(new[] { 10.0 }, component.Items<double>(0));
            Assert.Equal(new[] { 100.0, 50.0, 10.0 }, component.Items<double>(1));
        }

        [Fact]
        public void MassSubtractionSubtractsInTurn()
        {
            // 10 - 3 - 2 = 5, with the running values in output 1.
            var component = Runner.Solve("MSub", "N=10", "N=3", "N=2");
            Assert.Equal(new[] { 5.0 }, component.Items<double>(0));
            Assert.Equal(new[] { 10.0, 7.0, 5.0 }, component.Items<double>(1));
        }

        [Fact]
        public void PercentageTakesPOfN()
        {
            // 25 percent of 80 is 20, and P is not limited to 100, so 150 gives 120.
            Assert.Equal(new[] { 20.0, 120.0 }, Runner.Solve("Pcent", "N=80", "P=25", "P=150").Items<double>(0));
        }

        [Fact]
        public void RoundToDecimalPlaceFloorsAtThePlace()
        {
            // T=1 floors 3.789 to 3.78. Output 1 is the 0.009 cut off, compared to 12 places to
            // allow for floating-point error.
            var component = Runner.Solve("RoundD", "x=3.789", "d=2", "T=1");
            Assert.Equal(3.78, component.Items<double>(0).Single(), 12);
            Assert.Equal(0.009, component.Items<double>(1).Single(), 12);
        }

        [Fact]
        public void RoundToDecimalPlaceNearestTakesPlacesOutsideZeroToFifteen()
        {
            // d=-2 rounds to hundreds, a place count System.Math.Round would not accept. The
            // obsolete component and RoundD both give 1200.
            var hidden = Runner.Solve("RoundToDecimalPlace_OBSOLETE", "x=1234.567", "d=-2");
            Assert.Equal(1200.0, hidden.Items<double>(0).Single(), 9);
            Assert.Equal(1200.0, Runner.Solve("RoundD", "x=1234.567", "d=-2").Items<double>(0).Single(), 9);
        }

        [Fact]
        public void RoundToFactorGivesMultipleAndMultipliers()
        {
            // 17 / 5 = 3.4 in output 3 rounds to 3 in output 2. That makes 15 the multiple, 2 away
            // from 17 in output 1.
            var component = Runner.Solve("RoundF", "x=17", "f=5");
            Assert.Equal(new[] { 15.0 }, component.Items<double>(0));
            Assert.Equal(new[] { 2.0 }, component.Items<double>(1));
            Assert.Equal(new[] { 3.0 }, component.Items<double>(2));
            Assert.Equal(3.4, component.Items<double>(3).Single(), 12);
        }

        [Fact]
        public void RoundTypesNearestFloorCeilingAndFallback()
        {
            var component = Runner.Solve("RoundD", "x=3.784", "d=2", "T=0", "T=1", "T=2", "T=5");
            var rounded = component.Items<double>(0);
            // T=0 is nearest, 1 is floor and 2 is ceiling; 5 is out of range, so it warns and
            // rounds to nearest. Math.Round to 12 places clears floating-point noise before
            // comparing.
            Assert.Equal(new[] { 3.78, 3.78, 3.79, 3.78 }, rounded.Select(r => Math.Round(r, 12)));
            Assert.Contains("Valid round values are 0,1,2. Nearest rounding will be used because the current round value is not in this range.",
                component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            // Midpoints round away from zero.
            Assert.Equal(new[] { 15.0, -15.0 }, Runner.Solve("RoundF", "x=12.5", "x=-12.5", "f=5").Items<double>(0));
            // Math.Round's default would take 2.5 to 2; here 12.5 / 5 = 2.5 goes to 3 and 15, and
            // 2.5 itself to 3.
            Assert.Equal(new[] { 3.0, -3.0 }, Runner.Solve("RoundD", "x=2.5", "x=-2.5", "d=0").Items<double>(0));
        }

        [Fact]
        public void RoundToNearestPicksClosestY()
        {
            var component = Runner.Solve("RoundN", "x=0", "x=3", "x=10", "y=100", "y=150", "y=200", "y=7");
            // Without remapping every x is nearest to 7, at index 3, and output 2 is |x - 7|.
            Assert.Equal(new[] { 7.0, 7.0, 7.0 }, component.Items<double>(0));
            Assert.Equal(new[] { 3, 3, 3 }, component.Items<int>(1));
            Assert.Equal(new[] { 7.0, 4.0, 3.0 }, component.Items<double>(2));
        }

        [Fact]
        public void RoundToNearestRemapsXOntoTheRangeOfY()
        {
            // x 0..10 onto y 7..200: 3 -> 64.9, nearest 100; differences are to the original x.
            var component = Runner.Solve("RoundN", "x=0", "x=3", "x=10", "y=100", "y=150", "y=200", "y=7", "R=true");
            // 0 maps to 7, 3 to 64.9 and 10 to 200, whose nearest y values sit at indices 3, 0 and
            // 2.
            Assert.Equal(new[] { 7.0, 100.0, 200.0 }, component.Items<double>(0));
            Assert.Equal(new[] { 3, 0, 2 }, component.Items<int>(1));
            Assert.Equal(new[] { 7.0, 97.0, 190.0 }, component.Items<double>(2));
            Assert.Equal(64.9, component.Items<double>(3)[1], 12);
        }

        [Fact]
        public void XMinusOneSubtractsOne()
        {
            Assert.Equal(new[] { 2.0, -1.5 }, Runner.Solve("x-1", "x=3", "x=-0.5").Items<double>(0));
        }

        [Fact]
        public void XPlusOneAddsOneKeepingBranches()
        {
            // x{0} and x{1} put the values on separate branches, and the output keeps both paths.
            var component = Runner.Solve("x+1", "x{0}=3", "x{1}=-0.5");
            Assert.Equal(new[] { 4.0, 0.5 }, component.Items<double>(0));
            Assert.Equal(2, component.Params.Output[0].VolatileData.PathCount);
        }

        [Fact]
        public void LinearizeNumbersFitsRunningSumsToTheDomain()
        {
            // Running sums of 1, -1, 2 are 1, 0, 2, fitted into 10 To 20.
            var component = Runner.Solve("LinearNums", "N=1", "N=-1", "N=2", "I=10 To 20");
            // The running sum 1 maps halfway, to 15. Output 1 is the span of the running sums and
            // output 2 the span of the inputs.
            Assert.Equal(new[] { 15.0, 10.0, 20.0 }, component.Items<double>(0));
            Assert.Equal(new Interval(0, 2), component.Items<Interval>(1).Single());
            Assert.Equal(new Interval(-1, 2), component.Items<Interval>(2).Single());
        }

        [Fact]
        public void OddEvenNumbersSplitsByRemainder()
        {
            var component = Runner.Solve("OddEveNums", "N=1", "N=2", "N=-3", "N=2.5", "N=4");
            // Anything not divisible by 2 counts as odd, including -3 and 2.5.
            Assert.Equal(new[] { 1.0, -3.0, 2.5 }, component.Items<double>(0));
            Assert.Equal(new[] { 2.0, 4.0 }, component.Items<double>(1));
        }

        [Fact]
        public void OddEvenPlaceholdersKeepInputOrder()
        {
            var component = Runner.Solve("OddEveNums", "N=1", "N=2", "N=-3", "P=true");
            // With placeholders each output keeps one slot per input, null where the number went
            // to the other list.
            Assert.Equal(new double?[] { 1, null, -3 }, component.Items<GH_Number>(0).Select(n => n?.Value));
            Assert.Equal(new double?[] { null, 2, null }, component.Items<GH_Number>(1).Select(n => n?.Value));
        }

        [Fact]
        public void DefaultAngleToleranceIsOneDegree()
        {
            var component = Runner.Solve("DefAt");
            // The fixed angle is 1 in degrees and pi / 180 in radians.
            Assert.Equal(new[] { 1.0 }, component.Items<double>(0));
            Assert.Equal(Math.PI / 180, component.Items<double>(1).Single(), 15);
        }

        [Fact]
        public void DocumentAngleToleranceInDegreesAndRadians()
        {
            // The runner's default document angle tolerance is one degree.
            var component = Runner.Solve("DocAt");
            Assert.Equal(1.0, component.Items<double>(0).Single(), 12);
            Assert.Equal(Math.PI / 180, component.Items<double>(1).Single(), 15);
        }

        [Fact]
        public void DocumentDistanceToleranceIsTheDocuments()
        {
            Assert.Equal(new[] { 0.001 }, Runner.Solve("DocDt").Items<double>(0));
        }

        [Fact]
        public void ZeroDistanceToleranceIsFixed()
        {
            Assert.Equal(new[] { 1e-12 }, Runner.Solve("ZeroDt").Items<double>(0));
        }

        [Fact]
        public void TweenLoopbackAddsTheClosingPair()
        {
            // With no F, the pairs (1, 5) and (5, 9) and the closing pair (9, 1) each give their
            // midpoint.
            Assert.Equal(new[] { 3.0, 7.0, 5.0 }, Runner.Solve("TwnConNums", "N=1", "N=5", "N=9", "L=true").Items<double>(0));
            // Four numbers and the first again: 0.875 -> index 3.5, halfway from 8 back to 0.
            Assert.Equal(new[] { 4.0 },
                Runner.Solve("TwnThruNums", "N=0", "N=10", "N=4", "N=8", "F=0.875", "L=true").Items<double>(0));
        }

        [Fact]
        public void TweenThroughNumbersClampsWhereTweenTwoExtrapolates()
        {
            var through = Runner.Solve("TwnThruNums", "N=0", "N=10", "N=4", "N=8", "F=-0.2", "F=1", "F=2");
            // -0.2 clamps to the first number, and 1 and 2 both clamp to the last, unlike Tween
            // Two Numbers.
            Assert.Equal(new[] { 0.0, 8.0, 8.0 }, through.Items<double>(0));
            // Equalized: the factor runs from the least to the greatest number, clamped there too.
            var equalized = Runner.Solve("TwnThruNums", "N=0", "N=10", "N=4", "N=8", "F=0.5", "F=1.5", "E=true");
            // 0.5 of 0 to 10 is 5, and 1.5 stops at 10.
            Assert.Equal(new[] { 5.0, 10.0 }, equalized.Items<double>(0));
        }

        [Fact]
        public void NumberErrorPathsReportTheirMessages()
        {
            // A zero anywhere in the list warns and leaves output 0 empty.
            var division = Runner.Solve("MDiv", "N=100", "N=0", "N=5");
            Assert.Equal(new[] { "There is a zero in your list, you cannot divide by zero, are you trying to implode the universe?" },
                division.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(division.Items<double>(0));

            // A single number is an error for Tween Through Numbers but only a Blank-level message
            // for Tween Consecutive Numbers; both outputs stay empty.
            var through = Runner.Solve("TwnThruNums", "N=5");
            Assert.Equal(new[] { "Tween Through Numbers requires atleast two numbers. Tweens will be null in lists containing only one number." },
                through.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(through.Items<double>(0));

            var consecutive = Runner.Solve("TwnConNums", "N=3");
            Assert.Equal(new[] { "Tween Consecutive Numbers requires atleast two numbers. Tweens will be null in lists containing only one number." },
                consecutive.RuntimeMessages(GH_RuntimeMessageLevel.Blank));
            Assert.Empty(consecutive.Items<double>(0));
        }
    }
}
