using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace Braravel.Components.Components_Color._2_Color
{
    /// <summary>
    /// Collapses a color to one gray level from weighted R, G, B, writing it to all three channels.
    /// </summary>
    public class GrayscaleColor : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the GrayscaleColor class.
        /// </summary>
        public GrayscaleColor()
          : base("Grayscale Color", "GrayCol",
              "Convert a color to grayscale by a variety of common luminosity weighting schemes.",
              "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Color", "Cl", "Color to convert to grayscale",
            GH_ParamAccess.item);
            pManager.AddIntegerParameter("Luminosity Type", "L",
            "Determines which common grayscale luminosity weighting scheme to use" + Environment.NewLine +
            Environment.NewLine +
            "0 = R*0.2989, G*0.5870, B*0.1140" + Environment.NewLine +
            "1 = R*0.2627, G*0.6780, B*0.0593" + Environment.NewLine +
            "2 = R*0.2126, G*0.7152, B*0.0722" + Environment.NewLine +
            "3 = R*0.3333, G*0.3333, B*0.3333", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a",
            "Remove the transparency (alpha value) of the color", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Grayscaled", "G", "Resulting grayscale color",
            GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //1. Declare placeholder variables and assign input data
            Color InputColor = new Color();
            DA.GetData(0, ref InputColor);
            int inputLuminosityType = 0;
            DA.GetData(1, ref inputLuminosityType);
            bool InputDisableTransparency = false;
            DA.GetData(2, ref InputDisableTransparency);

            //2. Declare output variables
            Color GrayscaleColor = new Color();

            // Out-of-range types fall back to type 0 with a warning, so exactly one branch below
            // always runs.
            if (inputLuminosityType < 0 || inputLuminosityType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Valid luminosity values are 0,1,2,3. R*0.2989, G*0.5870,"
                    + " B*0.1140 luminosity weighting will be used because the current"
                    + " luminosity value is not in this range.");
                inputLuminosityType = 0;
            }

            //4. Arrange into new variables
            int a = InputColor.A;
            if (InputDisableTransparency == true)
            {
                a = 255;
            }

            int g = 0;
            if (inputLuminosityType == 0)
            {
                // Away-from-zero rounding makes a .5 result go up; weights sum to about 1, so
                // white gives 255 and g stays within range.
                g = (int)Math.Round(((double)InputColor.R * 0.2989) + ((double)InputColor.G * 0.5870) + ((double)InputColor.B * 0.1140), MidpointRounding.AwayFromZero);
                GrayscaleColor = Color.FromArgb(a, g, g, g);
            }
            if (inputLuminosityType == 1)
            {
                g = (int)Math.Round(((double)InputColor.R * 0.2627) + ((double)InputColor.G * 0.6780) + ((double)InputColor.B * 0.0593), MidpointRounding.AwayFromZero);
                GrayscaleColor = Color.FromArgb(a, g, g, g);
            }
            if (inputLuminosityType == 2)
            {
                g = (int)Math.Round(((double)InputColor.R * 0.2126) + ((double)InputColor.G * 0.7152) + ((double)InputColor.B * 0.0722), MidpointRounding.AwayFromZero);
                GrayscaleColor = Color.FromArgb(a, g, g, g);
            }
            if (inputLuminosityType == 3)
            {
                // 0.3333 * 765 = 254.97, which rounds to 255, so white still maps to 255.
                g = (int)Math.Round(((double)InputColor.R + (double)InputColor.G + (double)InputColor.B) * 0.3333, MidpointRounding.AwayFromZero);
                GrayscaleColor = Color.FromArgb(a, g, g, g);
            }

            //5. Assign output data
            DA.SetData(0, GrayscaleColor);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfGrayColIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("10b939b9-834a-4402-9ac7-664911ff26c3"); }
        }
    }
}
