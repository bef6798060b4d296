using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;
using System.Drawing;

namespace Braravel.Components.Components_Color._3_Color
{
    /// <summary>
    /// Turns a point into a color; coordinates are wrapped into 0..255 rather than clamped.
    /// </summary>
    public class PointToColor : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PointToColor class.
        /// </summary>
        public PointToColor()
          : base("Point To Color", "Pt2Col",
              "Convert a point to a color by using the points XYZ values for the colors RGB values.",
              "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P",
            "Point to convert to color",
            GH_ParamAccess.item);
            pManager.AddIntegerParameter("Alpha", "a",
            "Alpha transparency value for the color" +
            " (0 = Full Transparency, 255 = No Transparency)",
            GH_ParamAccess.item, 255);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Color", "Cl", "Resulting color from point",
            GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //1. Declare placeholder variables and assign input data
            Point3d InputPoint = new Point3d();
            DA.GetData(0, ref InputPoint);
            int InputAlpha = 0;
            DA.GetData(1, ref InputAlpha);

            //2. Declare output variables: none

            //no negative rgb, no rgb values over 255
            double r = Math.Abs(InputPoint.X % (255 + 1));
            // Remainder by 256 wraps large values, and Abs folds negatives: 300 becomes 44, and
            // -10 becomes 10.
            double g = Math.Abs(InputPoint.Y % (255 + 1));
            double b = Math.Abs(InputPoint.Z % (255 + 1));

            //4. Arrange into new variables
            Color OutputColor = Color.FromArgb(InputAlpha, Math.Min(255, (int)Math.Round(r)), Math.Min(255, (int)Math.Round(g)), Math.Min(255, (int)Math.Round(b)));

            //5. Assign output data
            DA.SetData(0, OutputColor);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfPt2ColIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("a4efd1e0-7b63-4dc7-b93a-46c26fa20389"); }
        }
    }
}
