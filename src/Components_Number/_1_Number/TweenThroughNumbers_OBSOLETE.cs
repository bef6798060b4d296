using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

// Component
// ------------------------------------------

namespace Braravel.Components.Components_Number._1_Number
{
    /// <summary>
    /// Oldest through-numbers variant: takes one index-space factor and outputs a single tween.
    /// </summary>
    public class TweenThroughNumbers_OBSOLETE : GH_Component
    {
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        public TweenThroughNumbers_OBSOLETE()
          : base("Tween Through Numbers", "TwnThruNums",
              "Tween through a set of numbers.",
              "Braravel", "Number")
        {
        }

        // ==============================

        // Registers all the input parameters for this component.
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter
                ("Numbers", "N", "Set of numbers to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter
                (
                "Factor", "F", 
                "Tween factor (0.0 = Number at index 0, Index number of last number = Number at last index)" +
                Environment.NewLine +
                Environment.NewLine +
                "The tween factor range from one number to the next number in the list is:" +
                Environment.NewLine +
                "Index number of a number = the number at that index, Index number of the next number = the next number in the list, numbers between the number index numbers will be the corresponding tweens." +
                Environment.NewLine +
                Environment.NewLine +
                "For instance:" +
                Environment.NewLine +
                "A tween factor of 2.5 will result in a tween number halfway between the number at index 2 and the number at index 3.",
                GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter
                ("Integer", "I", "Round result to nearest integer", GH_ParamAccess.item, false);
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
            List<double> numbers = new List<double>();
            DA.GetDataList(0, numbers);

            double tweenFactor = 0;
            DA.GetData(1, ref tweenFactor);

            bool integer = false;
            DA.GetData(2, ref integer);

            // ------------------------------------------

            #region error Handling

            if (numbers.Count == 1)
            {
                // Only a single value is caught; an empty list reaches numbers[0] below and throws.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                  "Tween Through Numbers requires atleast two points. Tweens will be null in lists containing " +
                  "only one number.");
                return;
            }

            #endregion

            int z = 0;
            double microTweenNum = 0;

            // Out-of-range factors clamp to the first or last value instead of extrapolating.
            if (tweenFactor <= 0)
            {
                z = 0;
                microTweenNum = 0;
            }
            else if (tweenFactor >= numbers.Count - 1)
            {
                // Count - 2 selects the final pair so numbers[z + 1] exists.
                z = numbers.Count - 2;
                microTweenNum = 1;
            }
            else
            {
                z = (int)Math.Floor(tweenFactor);
                // With numbers {0, 10, 20} and a factor of 1.5, z is 1, the fraction is 0.5, and
                // the result is 15.
                microTweenNum = (tweenFactor) % 1;
            }

            double factorRange = (numbers[z + 1] - numbers[z]) * (microTweenNum);

            double tweenNum = numbers[z] + factorRange;

            if (integer)
            {
                // Banker's rounding: 0.5 gives 0 and 1.5 gives 2.
                tweenNum = Math.Round(tweenNum);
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
                return Resources.PfTwnThruNumsIcon;
            }
        }

        // Exposure defines where the component is shown
        public override GH_Exposure Exposure => GH_Exposure.hidden;
 
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        public override Guid ComponentGuid
        {
            get { return new Guid("3c81de9c-b61f-4a01-8f54-6aa39da05491"); }
        }
    }
}
