using Grasshopper.Kernel;
using Braravel.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;

// Component
// ------------------------------------------

namespace Braravel.Components.Components_Number._1_Number
{
    /// <summary>
    /// Retired variant: for every consecutive pair of numbers it outputs one tween for each factor,
    /// with optional rounding.
    /// </summary>
    public class TweenConsecutiveNumbers_OBSOLETE_2 : GH_Component
    {
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        public TweenConsecutiveNumbers_OBSOLETE_2()
          : base("Tween Consecutive Numbers", "TwnConNums",
              "Tween consecutively between a set of numbers.",
              "Braravel", "Number")
        {
        }

        // ==============================

        // Registers all the input parameters for this component.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter
                ("Numbers", "N", "Set of numbers to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter
                (
                "Factor", "F", 
                "Tween factor (0.0 = Number at N, 1.0 = Number at N +1)",
                GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter
                ("Integer", "I", "Round results to nearest integers", GH_ParamAccess.item, false);
        }

        // Registers all the output parameters for this component.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter
                ("Tween", "T", "Resulting tween numbers", GH_ParamAccess.list);
        }

        // =========================================================

        // This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> numbers = new List<double>();
            DA.GetDataList(0, numbers);

            List<double> tweenFactor = new List<double>();
            DA.GetDataList(1, tweenFactor);

            bool integer = false;
            DA.GetData(2, ref integer);

            // ------------------------------------------

            List<double?> tweenList = new List<double?>();

            // A single number yields one null entry instead of tweens; the loop below then runs
            // zero times because Count - 1 is 0.
            if (numbers.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                    "Tween Consecutive Numbers requires atleast two numbers. Tweens will be null in lists containing only one number.");
                tweenList.Add(null);
            }

            // Loops through the entire numbers list (consecutive sections between numbers)
            for (int p = 0; p < numbers.Count - 1; p++)
            {
                for (int f = 0; f < tweenFactor.Count; f++)
                {
                    // Factors are not clamped, so values outside 0 to 1 extrapolate past the
                    // pair's ends.
                    double factorRange = (numbers[p + 1] - numbers[p]) * (tweenFactor[f]);

                    double tweenNum = numbers[p] + factorRange;

                    if (integer)
                    {
                        // AwayFromZero rounds 2.5 to 3 and -2.5 to -3, where the default banker's
                        // rounding would give 2 and -2.
                        tweenNum = Math.Round(tweenNum, MidpointRounding.AwayFromZero);
                    }

                    tweenList.Add(tweenNum);
                }
            }

            DA.SetDataList(0, tweenList);
        }

        // ======================
        // ======================

        /// Provides an Icon for the component.
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnConNumsIcon;
            }
        }

        // Exposure defines where the component is shown
        public override GH_Exposure Exposure => GH_Exposure.hidden;
      
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        public override Guid ComponentGuid
        {
            get { return new Guid("e2b7375f-2e02-47ae-ae6d-663e65559582"); }
        }
    }
}
