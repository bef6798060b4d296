/*
 * Blends two colors into one by a single factor clamped to 0..1. Each channel moves from A toward
 * B in proportion to the factor. Alpha is blended the same way, or fixed at 255 when Alpha is
 * false. The component is hidden from the toolbar.
 */
using System;
using System.Linq;

using System.Drawing;
using Grasshopper.Kernel;

namespace Braravel.Components.Components_Color._1_Color
{
    /// <summary>
    /// creates an interpolated color between two input colors by using a factor. This component is obsolete and no longer visible on the Grasshopper toolbar.
    /// </summary>
    public class TweenTwoColors_OBSOLETE : GH_Component
    {
        public TweenTwoColors_OBSOLETE()
            : base("Tween Two Colors", "Twn2Cols",
                    "Tween between two colors.",
                    "Braravel", "Color")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Color A", "A", "Color to tween from", GH_ParamAccess.item);
            pManager.AddColourParameter("Color B", "B", "Color to tween to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color A, 1.0 = Color B)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Alpha", "a", "Tween the transparencies (alpha values) of the colors", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween color", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //inputs
            Color colorA = new Color();
            DA.GetData(0, ref colorA);

            Color colorB = new Color();
            DA.GetData(1, ref colorB);

            double factor = new double();
            DA.GetData(2, ref factor);

            bool tweenAlpha = new bool();
            DA.GetData(3, ref tweenAlpha);

            //clamp data
            if (factor < 0.0)
            {
                factor = 0.0;
            }
            if (factor > 1.0)
            {
                factor = 1.0;
            }

            //get argb values
            int colorA_a = colorA.A;
            int colorA_r = colorA.R;
            int colorA_g = colorA.G;
            int colorA_b = colorA.B;

            int colorB_a = colorB.A;
            int colorB_r = colorB.R;
            int colorB_g = colorB.G;
            int colorB_b = colorB.B;

            //tween argb values
            int tweenColor_a = 255;
            if (tweenAlpha)
            {
                // Example: alpha from 0 to 255 at factor 0.5 gives 127.5, which Convert.ToInt32
                // rounds to 128, the even neighbour.
                tweenColor_a = Convert.ToInt32(colorA_a + (factor * (colorB_a - colorA_a)));
            }
            // At factor 0 the result equals A's channels and at factor 1 it equals B's channels.
            int tweenColor_r = Convert.ToInt32(colorA_r + (factor * (colorB_r - colorA_r)));
            int tweenColor_g = Convert.ToInt32(colorA_g + (factor * (colorB_g - colorA_g)));
            int tweenColor_b = Convert.ToInt32(colorA_b + (factor * (colorB_b - colorA_b)));

            //create tween color
            Color tweenColor = Color.FromArgb(tweenColor_a, tweenColor_r, tweenColor_g, tweenColor_b);
            DA.SetData(0, tweenColor);
        }

        // This component's icon
        protected override System.Drawing.Bitmap Icon
        {
	        get
	        {
		        //You can add image files to your project resources and access them like this:
		
		        return Properties.Resources.PfTwn2ColsIcon;
	        }
        }
        /// <summary>
        /// Hidden exposure removes the component from the toolbar, while its GUID still lets saved
        /// definitions load it.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("6f81fb6e-5239-4ed5-9445-720a9fc26bbf"); }
        }
    }
}
