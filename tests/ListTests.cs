/*
 * Runs list components by name through Runner.Solve, passing inputs as "name=value" strings and
 * reading each output by index with Items<T>, together with the warnings and remarks from
 * RuntimeMessages. Most tests build on the shared five-item list Five and extend it per test with
 * With. Each test checks the output order, the counts, or the messages raised for duplicate,
 * out-of-range or too-short input.
 */
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Five string items a to e, at indices 0 to 4, which the index and count tests below refer
        /// to.
        /// </summary>
        private static readonly string[] Five = { "L=a", "L=b", "L=c", "L=d", "L=e" };

        /// <summary>
        /// Builds a new array of set followed by more, so Five itself is left unchanged between
        /// tests.
        /// </summary>
        private static string[] With(string[] set, params string[] more) => set.Concat(more).ToArray();

        [Fact]
        public void DispatchIndicesSplitsInIndexOrder()
        {
            // Indices 3 then 1 pick d then b. Output 0 follows the order the indices were given
            // in, and output 1 keeps the remaining items in list order.
            var component = Runner.Solve("DispDexs", With(Five, "i=3", "i=1"));

            Assert.Equal(new[] { "d", "b" }, component.Items<string>(0));
            Assert.Equal(new[] { "a", "c", "e" }, component.Items<string>(1));
        }

        [Fact]
        public void SiftIndicesKeepsPositionsWithNulls()
        {
            // Unlike DispDexs, both outputs keep all five slots. A picked item stays at its own
            // position in output 0, and null takes its place in output 1.
            var component = Runner.Solve("SiftDexs", With(Five, "i=3", "i=1"));

            Assert.Equal(new[] { null, "b", null, "d", null }, component.Items<string>(0));
            Assert.Equal(new[] { "a", null, "c", null, "e" }, component.Items<string>(1));
        }

        [Fact]
        public void MirrorCombineItemsAppendsTheReversedList()
        {
            // Output 1 is 3, the count of the input list, and the reversed copy follows right
            // after it.
            var component = Runner.Solve("MirComItems", "L=a", "L=b", "L=c");

            Assert.Equal(new[] { "a", "b", "c", "c", "b", "a" }, component.Items<string>(0));
            Assert.Equal(new[] { 3 }, component.Items<int>(1));
        }

        [Fact]
        public void MirrorCutItemsMirrorsTheKeptSide()
        {
            // With Mi=2, items A, B and C up to index 2 are mirrored and D is dropped. Output 2 is
            // true here, and it is false for the out-of-range Mi=7 case below.
            var component = Runner.Solve("MirCutItems", "L=A", "L=B", "L=C", "L=D", "Mi=2");

            Assert.Equal(new[] { "A", "B", "C", "C", "B", "A" }, component.Items<string>(0));
            Assert.Equal(new[] { 3 }, component.Items<int>(1));
            Assert.Equal(new[] { true }, component.Items<bool>(2));
        }

        [Fact]
        public void PointSortItemsChainsFromPointToNearestPoint()
        {
            // From the origin: (1,0,0), then (3,0,0) (2 away, nearer than (0,2,0)), then (5,0,0).
            var component = Runner.Solve("PtSortItems", "L=p", "L=q", "L=r", "L=s", "S=0,0,0",
                "P=5,0,0", "P=1,0,0", "P=3,0,0", "P=0,2,0");

            // Items follow the points' new order: points 1, 2, 0, 3 in input order give q, r, p,
            // s, and output 1 holds those input indices.
            Assert.Equal(new[] { "q", "r", "p", "s" }, component.Items<string>(0));
            Assert.Equal(new[] { 1, 2, 0, 3 }, component.Items<int>(1));
            Assert.Equal(new[] { new Point3d(1, 0, 0), new Point3d(3, 0, 0), new Point3d(5, 0, 0), new Point3d(0, 2, 0) },
                component.Items<Point3d>(2));
        }

        [Fact]
        public void LastIndexIsCountLessOne()
        {
            // Five items give 4.
            var component = Runner.Solve("LastDex", Five);

            Assert.Equal(new[] { 4 }, component.Items<int>(0));
        }

        [Fact]
        public void ListIndicesCountsFromZero()
        {
            // Each "L=" entry is one item whatever its text, so "L=1,2,3" counts once and three
            // entries give indices 0 to 2.
            var component = Runner.Solve("ListDexs", "L=x", "L=5", "L=1,2,3");

            Assert.Equal(new[] { 0, 1, 2 }, component.Items<int>(0));
        }

        [Fact]
        public void NullPlaceholderGivesOneNullItem()
        {
            // With no inputs at all, output 0 still holds exactly one item, a null.
            var component = Runner.Solve("Null");

            Assert.Equal(new object[] { null }, component.Items<object>(0));
        }

        [Fact]
        public void DispatchAndSiftUseFirstOfDuplicatesAndDropOutOfBoundsIndices()
        {
            // i=3 appears twice and i=9 lies beyond index 4. d is dispatched only once and two
            // warnings are counted.
            var dispatch = Runner.Solve("DispDexs", With(Five, "i=3", "i=3", "i=9"));
            // i=-1 lies below 0 and i=1 appears twice. Only b is picked, and the duplicate warning
            // comes before the out-of-range one.
            var sift = Runner.Solve("SiftDexs", With(Five, "i=-1", "i=1", "i=1"));

            Assert.Equal(new[] { "d" }, dispatch.Items<string>(0));
            Assert.Equal(new[] { "a", "b", "c", "e" }, dispatch.Items<string>(1));
            Assert.Equal(2, dispatch.RuntimeMessages(GH_RuntimeMessageLevel.Warning).Count);
            Assert.Equal(new[] { null, "b", null, null, null }, sift.Items<string>(0));
            var warnings = sift.RuntimeMessages(GH_RuntimeMessageLevel.Warning);
            Assert.StartsWith("Sifting indices set contains duplicate index values.", warnings[0]);
            Assert.StartsWith("Sifting indices set contains index values higher or lower", warnings[1]);
        }

        [Fact]
        public void MirrorCutItemsFlipNegativeIndexOneItemAndOutOfRange()
        {
            string[] set = { "L=A", "L=B", "L=C", "L=D" };
            var flipped = Runner.Solve("MirCutItems", With(set, "Mi=2", "F=true"));
            var negative = Runner.Solve("MirCutItems", With(set, "Mi=-2", "J=true"));
            var single = Runner.Solve("MirCutItems", "L=a", "Mi=2");
            var outside = Runner.Solve("MirCutItems", With(set, "Mi=7"));

            // With F=true, the side from index 2 to the end, C and D, is kept and given as D, C,
            // C, D.
            Assert.Equal(new[] { "D", "C", "C", "D" }, flipped.Items<string>(0));
            // With Mi=-2 and J=true, the middle item A appears once in C, B, A, B, C, and output 1
            // becomes a single null.
            Assert.Equal(new[] { "C", "B", "A", "B", "C" }, negative.Items<string>(0));
            Assert.Equal(new int?[] { null }, negative.Items<int?>(1));
            // A one-item list cannot be cut, so it is mirrored to a, a with exactly one remark.
            Assert.Equal(new[] { "a", "a" }, single.Items<string>(0));
            Assert.Equal(new[] { "Cannot mirror cut with one list item, it will be mirrored normally." },
                single.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            // Mi=7 lies past the last index, so the whole list is mirrored and output 2 is false.
            Assert.Equal(new[] { "A", "B", "C", "D", "D", "C", "B", "A" }, outside.Items<string>(0));
            Assert.Equal(new[] { false }, outside.Items<bool>(2));
        }

        [Fact]
        public void MirrorCombineItemsFlipsAndJoins()
        {
            // F=true and J=true on a, b, c give c, b, a, b, c. Output 1 is then a single null
            // instead of the count.
            var component = Runner.Solve("MirComItems", "L=a", "L=b", "L=c", "F=true", "J=true");

            Assert.Equal(new[] { "c", "b", "a", "b", "c" }, component.Items<string>(0));
            Assert.Equal(new int?[] { null }, component.Items<int?>(1));
        }

        [Fact]
        public void PointSortItemsSortsOnlyPointsWhenItemCountDiffers()
        {
            // One item against two points: output 0 is empty, but the points are still sorted,
            // (1,0,0) first, and one warning is raised.
            var component = Runner.Solve("PtSortItems", "L=p", "S=0,0,0", "P=5,0,0", "P=1,0,0");

            Assert.Empty(component.Items<string>(0));
            Assert.Equal(new[] { 1, 0 }, component.Items<int>(1));
            Assert.StartsWith("Set of list items to sort synchronously", Assert.Single(component.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
        }
    }
}
