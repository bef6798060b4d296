using System.Drawing;
using System.Linq;

using Braravel.Run;
using Grasshopper.Kernel.Types;
using Xunit;

namespace Braravel.Tests
{
    public class ColorTests
    {
        [Fact]
        public void TweenTwoColorsBlendsEachFactor()
        {
            var component = Runner.Solve("Twn2Cols", "A=255,0,0", "B=0,0,255", "a=true", "F=0.25", "F=0.75");

            Assert.Empty(component.AllRuntimeMessages);
            var tween = component.Params.Output[0].VolatileData;
            var colours = tween.Paths.SelectMany(p => tween.get_Branch(p).Cast<GH_Colour>()).Select(c => c.Value.ToArgb());
            int[] expected = { Color.FromArgb(255, 191, 0, 64).ToArgb(), Color.FromArgb(255, 64, 0, 191).ToArgb() };
            Assert.Equal(expected, colours.ToArray());
        }
    }
}
