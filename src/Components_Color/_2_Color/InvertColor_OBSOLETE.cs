using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace Braravel.Components.Components_Color._2_Color
{
    /// <summary>
    /// Replaces each channel with 255 minus its value; alpha is inverted only when the flag is set.
    /// </summary>
    public class InvertColor_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the InvertColor class.
        /// </summary>
        public InvertColor_OBSOLETE()
          : base("Invert Color", "InvCol",
              "Invert a color.",
              "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Color", "C", "Color to invert", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparency (alpha value) of the color", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Inverted", "I", "Resulting inverted color", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //1. Declare placeholder variables and assign input data
            Color InputColor = new Color();
            DA.GetData(0, ref InputColor);
            bool InputInvertAlpha = false;
            DA.GetData(1, ref InputInvertAlpha);

            //2. Declare output variables
            Color InvertedColor = new Color();

            //4. Arrange into new variables
            int a = InputColor.A;
            if (InputInvertAlpha == true)
            {
                // Setting this flag inverts alpha: 200 becomes 55.
                a = Math.Abs(InputColor.A - 255);
            }
            // Channels are 0..255, so Abs(x - 255) equals 255 - x: 30 becomes 225.
            int r = Math.Abs(InputColor.R - 255);
            int g = Math.Abs(InputColor.G - 255);
            int b = Math.Abs(InputColor.B - 255);

            InvertedColor = Color.FromArgb(a, r, g, b);

            //5. Assign output data
            DA.SetData(0, InvertedColor);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfInvColIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1057b0b9-a3d7-485b-bfc7-8fb4543c1795"); }
        }
    }
}
