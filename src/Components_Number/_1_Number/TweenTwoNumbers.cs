using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Number._1_Number
{
    /// <summary>
    /// Linear interpolation between A and B; factors outside 0..1 extrapolate past either end.
    /// </summary>
    public class TweenTwoNumbers : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenTwoNumbers class.
        /// </summary>
        public TweenTwoNumbers()
          : base("Tween Two Numbers", "Twn2Nums",
              "Tween between two numbers.",
              "Braravel", "Number")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number A", "A", "Number to tween from", GH_ParamAccess.item);
            pManager.AddNumberParameter("Number B", "B", "Number to tween to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Number A, 1.0 = Number B)", GH_ParamAccess.item, 0.5);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Tween", "T", "Resulting tween number", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double Number_1 = 0.0;
            DA.GetData(0, ref Number_1);
            double Number_2 = 0.0;
            DA.GetData(1, ref Number_2);
            double Factor = 0.0;
            DA.GetData(2, ref Factor);

            //lerp, for linear interpolation between two numbers
            double MagnitudeToNumber2 = (Number_2 - Number_1) * Factor;
            // A = 10, B = 20, F = 0.25 gives 10 + 10 * 0.25 = 12.5; F = 1.5 gives 25.
            double Tween = Number_1 + MagnitudeToNumber2;

            DA.SetData(0, Tween);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwn2NumsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it.
        /// It is vital this Guid doesn't change otherwise old ghx files
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0d2b3d38-68fc-4dfe-9bb9-4c07624eb4f3"); }
        }
    }
}
