/*
 * Blends two colours channel by channel at a factor clamped to 0..1 and outputs one colour per
 * call. With Alpha off, the result is fully opaque.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

using Braravel.Properties;

namespace Braravel.Components.Components_Color._1_Color
{
    public class TweenTwoColors : GH_Component
    {
        public TweenTwoColors() : base("Tween Two Colors", "Twn2Cols",
            "Tween between two colors.", "Braravel", "Color")
        {
        }

        /// <summary>
        /// Input indices 0 to 3 here match the GetData indices in SolveInstance.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Color A", "A", "Color to tween from", GH_ParamAccess.item);
            pManager.AddColourParameter("Color B", "B", "Color to tween to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color A, 1.0 = Color B)",
                GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Alpha", "a",
                "Include the transparencies (alpha values) of the colors in the tweening", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween color", GH_ParamAccess.item);
        }

        // <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //variables
            Color colorA = new Color();
            Color colorB = new Color();
            double tweenFactor = 0;
            bool includeAlpha = false;
            Color resultTween = new Color();

            //input
            DA.GetData(0, ref colorA);
            DA.GetData(1, ref colorB);
            DA.GetData(2, ref tweenFactor);
            DA.GetData(3, ref includeAlpha);

            //solve

            //factors should only have a range from 0.0 to 1.0
            if (tweenFactor < 0.0)
            {
                // Clamping keeps each blended channel between the two inputs, and so within 0..255
                // for Color.FromArgb; a factor of 1.5 is read as 1.0 and yields Color B's
                // channels.
                tweenFactor = 0.0;
            }
            if (tweenFactor > 1.0)
            {
                tweenFactor = 1.0;
            }

            //argb values of color A
            int colorAa = colorA.A;
            int colorAr = colorA.R;
            int colorAg = colorA.G;
            int colorAb = colorA.B;

            //argb values of color B
            int colorBa = colorB.A;
            int colorBr = colorB.R;
            int colorBg = colorB.G;
            int colorBb = colorB.B;

            // Without Alpha, the result is opaque regardless of either input's alpha.
            int allTweenTo = 255;
            if (includeAlpha)
            {
                allTweenTo = Convert.ToInt32(colorAa + (tweenFactor * (colorBa - colorAa)));
            }
            // Each channel is A + factor × (B − A), rounded by Convert.ToInt32 with halves to
            // even; red from 0 to 255 at 0.25 gives 63.75, stored as 64.
            int redTweenTo = Convert.ToInt32(colorAr + (tweenFactor * (colorBr - colorAr)));
            int greenTweenTo = Convert.ToInt32(colorAg + (tweenFactor * (colorBg - colorAg)));
            int blueTweenTo = Convert.ToInt32(colorAb + (tweenFactor * (colorBb - colorAb)));

            resultTween = Color.FromArgb(allTweenTo, redTweenTo, greenTweenTo, blueTweenTo);

            DA.SetData(0, resultTween);
        }

        protected override System.Drawing.Bitmap Icon => Resources.PfTwn2ColsIcon;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// The GUID identifies the component in saved definitions, so it must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("083476fe-af1f-4879-abf7-f6a1ab187db4");
    }
}
