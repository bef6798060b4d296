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
    /// Current consecutive-tween component, shown in the toolbar; it drops rounding and adds an
    /// optional closing segment from the last value back to the first.
    /// </summary>
    public class TweenConsecutiveNumbers : GH_Component
    {
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        public TweenConsecutiveNumbers()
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
                ("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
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

            bool loopback = false;
            DA.GetData(2, ref loopback);

            // ------------------------------------------

            List<double?> tweenList = new List<double?>();

            // A single number yields a null entry and no output is set; an empty list skips both
            // branches' work and sets no output either.
            if (numbers.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                    "Tween Consecutive Numbers requires atleast two numbers. Tweens will be null in lists containing only one number.");
                tweenList.Add(null);
            }
            else
            {
                if (loopback)
                {
                    // Appending the first value adds a closing pair; with {1, 5, 9} and a factor
                    // of 0.5 the output is 3, 7, 5. This mutates the local list only after the
                    // single-number check, so one number never loops onto itself.
                    numbers.Add(numbers[0]);
                }

                // Loops through the entire numbers list (consecutive sections between numbers)
                for (int p = 0; p < numbers.Count - 1; p++)
                {
                    for (int f = 0; f < tweenFactor.Count; f++)
                    {
                        // Factors are not clamped, so values outside 0 to 1 extrapolate beyond the
                        // pair.
                        double factorRange = (numbers[p + 1] - numbers[p]) * (tweenFactor[f]);

                        double tweenNum = numbers[p] + factorRange;

                        tweenList.Add(tweenNum);
                    }
                }

                DA.SetDataList(0, tweenList);
            }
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
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        public override Guid ComponentGuid
        {
            get { return new Guid("096aee55-9acf-4ce9-b8cd-7c077ca673ca"); }
        }
    }
}
