using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Braravel.Components.Components_Point._1_Point
{
    public class TweenTwoPoints : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear,
        /// Subcategory the panel. If you use non-existing tab or panel names,
        /// new tabs/panels will bection automatically created.
        /// </summary>
        public TweenTwoPoints()
          : base("Tween Two Points", "Twn2Pts", "Tween between two points.", "Braravel", "Point")
        {
        }

        // This method registers all input parameters for this component.
        // Overrides RegisterInputParams from class GH_Component.
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point A", "A", "Point to tween from", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "Point to tween to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point A, 1.0 = Point B)", GH_ParamAccess.item, 0.5);
        }

        // This method registers all output parameters for this component.
        // Overrides RegisterOutputParams from class GH_Component.
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point", GH_ParamAccess.item);
        }

        // This is the method that actually does the work.
        // Overrides SolveInstance from class GH_Component.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //get first point from first input
            Point3d pointA = new Point3d();
            DA.GetData(0, ref pointA);
            //get second point from second input
            Point3d pointB = new Point3d();
            DA.GetData(1, ref pointB);
            //get tween factor from textbox input
            double factor = 0;
            // If the factor input is empty the default 0.5 applies; GetData leaves the variable
            // unchanged when no value is read.
            DA.GetData(2, ref factor);

            //get direction vector
            Vector3d direction = (pointB - pointA) * factor;

            //add direction vector to point A
            Point3d tween = pointA + direction;

            //set the output
            DA.SetData(0, tween);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return Resources.PfTwn2PtsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("30e4680a-3ca8-4a5f-a7b2-8deaf2ed7698"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
    }
}
