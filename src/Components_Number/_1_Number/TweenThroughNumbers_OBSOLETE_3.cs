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
    /// Retired variant: tweens through the list by index-space factor, with an optional normalized
    /// 0 to 1 factor and optional rounding.
    /// </summary>
    public class TweenThroughNumbers_OBSOLETE_3 : GH_Component
    {
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        public TweenThroughNumbers_OBSOLETE_3()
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
                "Tween factor (0.0 = Number at index 0, Index number of last number = Number at last index), unless Normalized is true" +
                Environment.NewLine +
                Environment.NewLine +
                "The tween factor range from one number to the next number in the list is:" +
                Environment.NewLine +
                "Index number of a number = the number at that index, Index number of the next number = the next number in the list, factors between the number index numbers will be the corresponding tweens." +
                Environment.NewLine +
                Environment.NewLine +
                "For instance:" +
                Environment.NewLine +
                "A tween factor of 2.5 will result in a tween number halfway between the number at index 2 and the number at index 3.",
                GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter
                ("Normalized", "N", 
                "If True, use a normalized tween factor (Factor 0.0 = Number at N start, Factor 1.0 = Number at N end)", 
                GH_ParamAccess.item, false);
            pManager.AddBooleanParameter
                ("Integer", "I", "Round result to nearest integer", GH_ParamAccess.item, false);
        }

        // Registers all the output parameters for this component.
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter
                ("Tween", "T", "Resulting tween number", GH_ParamAccess.list);
        }

        // =========================================================

        // This is the method that actually does the work.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> numbers = new List<double>();
            DA.GetDataList(0, numbers);

            List<double> tweenFactor = new List<double>();
            DA.GetDataList(1, tweenFactor);

            bool normalized = false;
            DA.GetData(2, ref normalized);

            bool integer = false;
            DA.GetData(3, ref integer);

            List<double?> tweenList = new List<double?>();


            #region error Handling

            // Only a single value is caught; an empty list reaches numbers[0] below and throws.
            if (numbers.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                  "Tween Through Numbers requires atleast two points. Tweens will be null in lists containing " +
                  "only one number.");
                return;
            }

            #endregion

            if (normalized)
            {
                double normStart = 0;
                double normEnd = 1;

                double numStart = 0;
                // With 4 values a normalized factor of 1.0 becomes 3.0, the last index.
                double numEnd = numbers.Count - 1; // to set the max factor at the last number

                for(int f = 0; f < tweenFactor.Count; f++)
                {
                    // Factors are rewritten in place, so the clamping below always works in index
                    // space.
                    tweenFactor[f] = (numStart + (tweenFactor[f] - normStart) * (numEnd - numStart) / (normEnd - normStart));
                }
            }

            for (int f = 0; f < tweenFactor.Count; f++)
            {
                int z = 0;
                double microTweenNum = 0;

                // Out-of-range factors clamp to the first or last number rather than
                // extrapolating.
                if (tweenFactor[f] <= 0) 
               {
                    z = 0;
                    microTweenNum = 0;
                }
                else if (tweenFactor[f] >= numbers.Count - 1)
                {
                    // Count - 2 selects the final pair so that z + 1 stays within the list.
                    z = numbers.Count - 2;
                    microTweenNum = 1;
                }
                else
                {
                    z = (int)Math.Floor(tweenFactor[f]);
                    // For a factor of 1.25, z is 1 and the result lies a quarter of the way from
                    // numbers[1] to numbers[2].
                    microTweenNum = (tweenFactor[f]) % 1;
                }

                double factorRange = (numbers[z + 1] - numbers[z]) * (microTweenNum);

                double tweenNum = numbers[z] + factorRange;

                if (integer)
                {
                    // Midpoints round away from zero, so 0.5 gives 1, not 0.
                    tweenNum = Math.Round(tweenNum, MidpointRounding.AwayFromZero);
                }

                tweenList.Add(tweenNum);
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
            get { return new Guid("a256dbd7-e48c-4929-b92c-a0a222eee37b"); }
        }
    }
}
