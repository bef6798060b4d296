using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;
using System.Drawing;

namespace Braravel.Components.Components_Color._3_Color
{
    /// <summary>
    /// Maps a color's R, G, B channels (0..255) straight onto X, Y, Z; alpha goes out separately so
    /// the point can be turned back into the same color.
    /// </summary>
    public class ColorToPoint : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ColorToPoint class.
        /// </summary>
        public ColorToPoint()
          : base("Color To Point", "Col2Pt",
              "Convert a color to a point by using the colors RGB values for the points XYZ values.",
              "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Color", "Cl",
            "Color to convert to point",
            GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Resulting point from color",
            GH_ParamAccess.item);
            pManager.AddIntegerParameter("Alpha", "a", "Alpha transparency value of the color" +
            " (0 = Full Transparency, 255 = No Transparency)", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //1. Declare placeholder variables and assign input data
            Color InputColor = new Color();
            DA.GetData(0, ref InputColor);

            //2. Declare output variables: none

            //3. Separate rgba
            int r = InputColor.R;
            int g = InputColor.G;
            int b = InputColor.B;

            //4. Arrange into new variables
            Point3d OutputPoint = new Point3d(r, g, b);

            //5. Assign output data
            DA.SetData(0, OutputPoint);
            // Alpha is output apart from the point, since a point has only three coordinates.
            DA.SetData(1, InputColor.A);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfCol2PtIcon;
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
            get { return new Guid("74f12c05-a614-4b26-a178-8ebcd140d4be"); }
        }
    }
}
