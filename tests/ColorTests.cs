/*
 * Solves each colour component through Runner.Solve with name=value input strings, then checks
 * outputs read with Items and messages read with RuntimeMessages. Colours are compared as packed
 * ToArgb integers, so all four channels must match. A colour input of three numbers gives red,
 * green and blue with alpha 255, as the expected values show. A colour input of four numbers puts
 * alpha first.
 */
using System.Drawing;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Braravel.Tests
{
    public class ColorTests
    {
        /// <summary>
        /// Takes the channels in alpha, red, green, blue order, the same order as a four-number
        /// colour input.
        /// </summary>
        private static Color C(int a, int r, int g, int b) => Color.FromArgb(a, r, g, b);

        /// <summary>
        /// Packs each colour on an output into an ARGB integer, so whole lists compare by value and
        /// by order.
        /// </summary>
        private static int[] Argb(GH_Component component, int output) =>
            component.Items<Color>(output).Select(c => c.ToArgb()).ToArray();

        private static int[] Argb(params Color[] colours) => colours.Select(c => c.ToArgb()).ToArray();

        [Fact]
        public void TweenTwoColorsBlendsEachFactor()
        {
            // One colour comes out per factor. At 0.25, red is 255 × 0.75 = 191.25 → 191 and blue
            // is 255 × 0.25 = 63.75 → 64, and 0.75 gives the reverse.
            var component = Runner.Solve("Twn2Cols", "A=255,0,0", "B=0,0,255", "a=true", "F=0.25", "F=0.75");

            Assert.Empty(component.AllRuntimeMessages);
            var tween = component.Params.Output[0].VolatileData;
            var colours = tween.Paths.SelectMany(p => tween.get_Branch(p).Cast<GH_Colour>()).Select(c => c.Value.ToArgb());
            int[] expected = { Color.FromArgb(255, 191, 0, 64).ToArgb(), Color.FromArgb(255, 64, 0, 191).ToArgb() };
            Assert.Equal(expected, colours.ToArray());
        }

        [Fact]
        public void TweenThroughColorsEqualizesTwoColorsAtDegreeOne()
        {
            // Two colours at degree 1 must give the same result as a plain two-colour tween, so
            // 0.25 again gives 191, 0, 64.
            var component = Runner.Solve("TwnThruCols", "Cl=255,0,0", "Cl=0,0,255", "F=0.25", "E=true", "D=1");

            Assert.Equal(Argb(C(255, 191, 0, 64)), Argb(component, 0));
            Assert.Equal(Argb(C(255, 191, 0, 64)), Argb(Runner.Solve("TweenThroughColors_OBSOLETE_4", "Cl=255,0,0", "Cl=0,0,255", "F=0.25", "E=true", "D=1"), 0));
        }

        [Fact]
        public void TweenThroughColorsKeepsARepeatedColor()
        {
            // The first two colours are the same red, and with N=false the factor 0.5 lies between
            // them. The first result is therefore that red, which shows the repeat is kept rather
            // than collapsed.
            var component = Runner.Solve("TwnThruCols", "Cl=255,0,0", "Cl=255,0,0", "Cl=0,255,0", "Cl=0,0,255", "F=0.5", "F=2.5", "N=false", "I=1");

            Assert.Equal(2, component.Items<Color>(0).Count);
            Assert.Equal(C(255, 255, 0, 0).ToArgb(), Argb(component, 0)[0]);
        }

        [Fact]
        public void InvertColorTakesEachChannelFrom255()
        {
            // Alpha 200 stays, and the channels become 255 − 0 = 255, 255 − 100 = 155 and 255 −
            // 255 = 0.
            var component = Runner.Solve("InvCol", "Cl=200,0,100,255");

            Assert.Equal(Argb(C(200, 255, 155, 0)), Argb(component, 0));
        }

        [Fact]
        public void MirrorCombineColorsAppendsTheReversedSet()
        {
            var component = Runner.Solve("MirComCols", "Cl=255,0,0", "Cl=0,255,0", "Cl=0,0,255");

            Color r = C(255, 255, 0, 0), g = C(255, 0, 255, 0), b = C(255, 0, 0, 255);
            Assert.Equal(Argb(r, g, b, b, g, r), Argb(component, 0));
            Assert.Equal(new[] { 3 }, component.Items<int>(1));
        }

        [Fact]
        public void GrayscaleColorWeightsTheChannels()
        {
            // 10*0.2989 + 20*0.5870 + 30*0.1140 = 18.149
            var component = Runner.Solve("GrayCol", "Cl=100,10,20,30");

            Assert.Equal(Argb(C(100, 18, 18, 18)), Argb(component, 0));
        }

        [Fact]
        public void MirrorCutColorsMirrorsTheKeptSide()
        {
            // Mi=1 keeps items 0 and 1 and mirrors them. The second output is the kept count, and
            // the third reports that a cut was made.
            var component = Runner.Solve("MirCutCols", "Cl=10,10,10", "Cl=20,20,20", "Cl=30,30,30", "Cl=40,40,40", "Mi=1");

            Color c0 = C(255, 10, 10, 10), c1 = C(255, 20, 20, 20);
            Assert.Equal(Argb(c0, c1, c1, c0), Argb(component, 0));
            Assert.Equal(new[] { 2 }, component.Items<int>(1));
            Assert.Equal(new[] { true }, component.Items<bool>(2));
        }

        [Fact]
        public void ColorToPointUsesRgbForXyz()
        {
            var component = Runner.Solve("Col2Pt", "Cl=7,1,2,3");

            Assert.Equal(new[] { new Point3d(1, 2, 3) }, component.Items<Point3d>(0));
            Assert.Equal(new[] { 7 }, component.Items<int>(1));
        }

        [Fact]
        public void PointToColorWrapsAndFoldsCoordinates()
        {
            // 300 % 256 = 44, |-10| = 10, 5.6 rounds to 6.
            var component = Runner.Solve("Pt2Col", "P=300,-10,5.6", "a=100");

            Assert.Equal(Argb(C(100, 44, 10, 6)), Argb(component, 0));
        }

        [Fact]
        public void TweenTwoColorsClampsTheFactorAndTweensAlphaOnlyWhenAsked()
        {
            // A factor of −1 clamps to 0 and gives A, and 1.5 clamps to 1 and gives B. A factor of
            // 0.5 gives alpha halfway between 100 and 200, which is 150.
            var on = Runner.Solve("Twn2Cols", "A=100,255,0,0", "B=200,0,0,255", "F=-1", "F=0.5", "F=1.5");
            // With a=false the result is opaque, alpha 255, rather than A's alpha of 100.
            var off = Runner.Solve("Twn2Cols", "A=100,255,0,0", "B=200,0,0,255", "F=0.5", "a=false");

            // 127.5 rounds half to even: 128.
            Assert.Equal(Argb(C(100, 255, 0, 0), C(150, 128, 0, 128), C(200, 0, 0, 255)), Argb(on, 0));
            Assert.Equal(Argb(C(255, 128, 0, 128)), Argb(off, 0));
        }

        [Fact]
        public void GrayscaleColorLuminosityTypesAlphaAndOutOfRangeType()
        {
            var types = Runner.Solve("GrayCol", "Cl=200,100,50", "L=0", "L=1", "L=2", "L=3");
            // L=7 is out of range, so it warns once and yields 124, the type 0 value for this
            // colour. Here a=true sets alpha to 255 in place of 100.
            var opaque = Runner.Solve("GrayCol", "Cl=100,200,100,50", "L=7", "a=true");

            // 124.18, 123.305, 117.65, 116.655
            Assert.Equal(new[] { 124, 123, 118, 117 }, types.Items<Color>(0).Select(c => (int)c.R));
            Assert.Equal(Argb(C(255, 124, 124, 124)), Argb(opaque, 0));
            Assert.StartsWith("Valid luminosity values are 0,1,2,3.", Assert.Single(opaque.RuntimeMessages(GH_RuntimeMessageLevel.Warning)));
        }

        [Fact]
        public void MirrorCombineColorsInvertsTheMirroredCopyAndJoins()
        {
            // T=1 inverts the mirrored copy, and a=true inverts alpha as well. The alpha 100 blue
            // becomes 255 − 100 = 155 yellow, and opaque red becomes alpha 0 cyan.
            var inverted = Runner.Solve("MirComCols", "Cl=255,0,0", "Cl=100,0,0,255", "T=1", "a=true");
            // F=true puts the reversed copy first and J=true shares the middle red, so five
            // colours come out instead of six.
            var joined = Runner.Solve("MirComCols", "Cl=255,0,0", "Cl=0,255,0", "Cl=0,0,255", "F=true", "J=true", "T=2");

            Color r = C(255, 255, 0, 0), g = C(255, 0, 255, 0), b = C(255, 0, 0, 255);
            Assert.Equal(Argb(r, C(100, 0, 0, 255), C(155, 255, 255, 0), C(0, 0, 255, 255)), Argb(inverted, 0));
            Assert.Equal(Argb(b, g, r, g, b), Argb(joined, 0));
            Assert.Equal(new int?[] { null }, joined.Items<int?>(1));
            Assert.Single(joined.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void MirrorCutColorsFlipNegativeIndexAndOutOfRange()
        {
            string[] set = { "Cl=10,10,10", "Cl=20,20,20", "Cl=30,30,30", "Cl=40,40,40", "Cl=50,50,50" };
            // Mi=2 with F=true keeps items 2 to 4. J=true joins the reversed copy at item 2, so
            // that item is listed once.
            var flipped = Runner.Solve("MirCutCols", set.Concat(new[] { "Mi=2", "F=true", "J=true", "a=true" }).ToArray());
            // T=1 places an inverted, reversed copy before the kept 10, 20 and 30: 255 − 30 = 225,
            // 255 − 20 = 235 and 255 − 10 = 245.
            var negative = Runner.Solve("MirCutCols", set.Concat(new[] { "Mi=-2", "T=1" }).ToArray());
            // Index 9 lies past the two colours, so no cut is made. The third output is false, a
            // remark rather than a warning is raised, and four colours still come out.
            var outside = Runner.Solve("MirCutCols", "Cl=1,2,3", "Cl=4,5,6", "Mi=9");

            Color c2 = C(255, 30, 30, 30), c3 = C(255, 40, 40, 40), c4 = C(255, 50, 50, 50);
            Assert.Equal(Argb(C(0, 50, 50, 50), C(0, 40, 40, 40), c2, c3, c4), Argb(flipped, 0));
            Assert.Equal(Argb(C(255, 225, 225, 225), C(255, 235, 235, 235), C(255, 245, 245, 245),
                C(255, 10, 10, 10), C(255, 20, 20, 20), c2), Argb(negative, 0));
            Assert.Equal(4, outside.Items<Color>(0).Count);
            Assert.Equal(new[] { false }, outside.Items<bool>(2));
            Assert.Equal(new[] { "Mirror index is outside of the color set range, color set cannot be further mirror cut." },
                outside.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
        }

        [Fact]
        public void TweenConsecutiveColorsWeightedStartsEachPairFromTheGivenFactor()
        {
            // The second pair mirrors the first: it does not start from the first pair's remapped factor.
            var component = Runner.Solve("TwnConCols", "Cl=0,0,0", "Cl=100,200,0", "Cl=200,0,0", "F=0.5", "I=1", "W=true");

            Assert.Equal(Argb(C(255, 50, 138, 0), C(255, 150, 138, 0)), Argb(component, 0));
        }

        [Fact]
        public void TweenConsecutiveColorsKeepsARepeatedColor()
        {
            // Four colours make three consecutive pairs, so one factor gives three colours. The
            // first pair is red to red and gives red.
            var component = Runner.Solve("TweenConsecutiveColors_OBSOLETE", "C=255,0,0", "C=255,0,0", "C=0,255,0", "C=0,0,255", "F=0.5", "I=1");

            Assert.Equal(3, component.Items<Color>(0).Count);
            Assert.Equal(C(255, 255, 0, 0).ToArgb(), Argb(component, 0)[0]);
            // Two factors over the same three pairs give 3 × 2 = 6 colours.
            Assert.Equal(6, Runner.Solve("TwnConCols", "Cl=255,0,0", "Cl=255,0,0", "Cl=0,255,0", "Cl=0,0,255", "F=0.3", "F=0.8", "I=1").Items<Color>(0).Count);
        }
    }
}
