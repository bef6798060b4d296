using Grasshopper.Kernel;
using Braravel.Properties;
using System;
using System.Drawing;

// Component
// ------------------------------------------

namespace Braravel.Components.Components_Number._1_Number
{
    /// <summary>
    /// Retired single-item linear tween between A and B with optional rounding to an integer.
    /// </summary>
    public class TweenTwoNumbers_OBSOLETE_2 : GH_Component
    {
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        public TweenTwoNumbers_OBSOLETE_2()
          : base("Tween Two Numbers", "Twn2Nums",
              "Tween between two numbers.",
              "Braravel", "Number")
        {
        }

        // ==============================

        // Registers all the input parameters for this component.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter
                ("Number A", "A", "Number to tween from", GH_ParamAccess.item);
            pManager.AddNumberParameter
                ("Number B", "B", "Number to tween to", GH_ParamAccess.item);
            pManager.AddNumberParameter
                (
                "Factor", "F", 
                "Tween factor (0.0 = Number A, 1.0 = Number B)", 
                GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter
                ("Integer", "I", "Round results to nearest integers", GH_ParamAccess.item, false);
        }

        // Registers all the output parameters for this component.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter
                ("Tween", "T", "Resulting tween number", GH_ParamAccess.item);
        }

        // =========================================================

        // This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double numA = 0;
            DA.GetData(0, ref numA);

            double numB = 0;
            DA.GetData(1, ref numB);

            double factor = 0;
            DA.GetData(2, ref factor);

            bool integer = false;
            DA.GetData(3, ref integer);

            // ------------------------------------------

            double factorRange = (numB - numA) * (factor);

            double tweenNum = numA + factorRange;

            if (integer)
            {
                // AwayFromZero makes 2.5 round to 3; the older variant uses Math.Round's default
                // banker's rounding, which gives 2.
                tweenNum = Math.Round(tweenNum, MidpointRounding.AwayFromZero);
            }

            DA.SetData(0, tweenNum);
        }

        // ======================
        // ======================

        /// Provides an Icon for the component.
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwn2NumsIcon;
            }
        }

        // Exposure defines where the component is shown
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        public override Guid ComponentGuid
        {
            get { return new Guid("65b2631c-5cc4-4dd1-a870-37644c6612fa"); }
        }
    }
}
