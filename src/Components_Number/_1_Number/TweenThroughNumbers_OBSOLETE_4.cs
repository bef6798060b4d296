using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

// Component
// ------------------------------------------

namespace Braravel.Components.Components_Number._1_Number
{
    /// <summary>
    /// Retired list-based variant: maps each factor to a position along the list, optionally
    /// scaling a 0 to 1 factor to the index range, or spreading it evenly between the set's minimum
    /// and maximum. Hidden from the toolbar by Exposure.
    /// </summary>
    public class TweenThroughNumbers_OBSOLETE_4 : GH_Component
    {
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        public TweenThroughNumbers_OBSOLETE_4()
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
                "Tween factor (0.0 = Number at N start, 1.0 = Number at N end), unless Normalized is False.",
                GH_ParamAccess.list, 0.5);
            // The nickname "N" repeats the one on the Numbers input; inputs are read by position,
            // so the clash does not change which value is read.
            pManager.AddBooleanParameter
                (
                "Normalized", "N",
                "If False, the rules for factor are (0.0 = Number at index 0, Index number of last number = Number at last index)" +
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
                GH_ParamAccess.item, true);
            pManager.AddBooleanParameter
                (
                "Equalized", "E",
                "If True, tween distribution is evaluated between the extremes of the input number set without considering the locations of the input number set",
                GH_ParamAccess.item, false);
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

            bool equalize = false;
            DA.GetData(3, ref equalize);

            List<double?> tweenList = new List<double?>();


            #region error Handling

            // Only a single number is caught here; an empty list passes on, and with Equalized on,
            // Min() on an empty list throws, while with it off any factor indexes numbers[0] and
            // fails.
            if (numbers.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                  "Tween Through Numbers requires atleast two numbers. Tweens will be null in lists containing " +
                  "only one number.");
                // Returning without setting the output leaves Tween empty for this solution.
                return;
            }

            #endregion

            double tweenNum = 0;

            if (normalized)
            {
                double normStart = 0;
                double normEnd = 1;

                double numStart = 0;
                // Maps a 0 to 1 factor onto 0 to Count-1, for example with 5 numbers a factor of
                // 0.5 becomes index position 2.0.
                double numEnd = numbers.Count - 1; // to set the max factor at the last number

                for (int f = 0; f < tweenFactor.Count; f++)
                {
                    // Overwrites the factors in place, so the branches below always see
                    // index-space factors, whichever mode was chosen.
                    tweenFactor[f] = (numStart + (tweenFactor[f] - normStart) * (numEnd - numStart) / (normEnd - normStart));
                }
            }

            if (!equalize)
            {
                for (int f = 0; f < tweenFactor.Count; f++)
                {
                    int z = 0;
                    double microTweenNum = 0;

                    // Factors at or below zero clamp to the first number, so results never
                    // extrapolate below the start of the list.
                    if (tweenFactor[f] <= 0)
                    {
                        z = 0;
                        microTweenNum = 0;
                    }
                    else if (tweenFactor[f] >= numbers.Count - 1)
                    {
                        // Factors at or past the last index clamp to the end of the final pair,
                        // which keeps z + 1 inside the list.
                        z = numbers.Count - 2;
                        microTweenNum = 1;
                    }
                    else
                    {
                        z = (int)Math.Floor(tweenFactor[f]);
                        // The fractional part gives the position inside pair z; for 2.5, z is 2
                        // and the tween is halfway between numbers[2] and numbers[3].
                        microTweenNum = (tweenFactor[f]) % 1;
                    }

                    double factorRange = (numbers[z + 1] - numbers[z]) * (microTweenNum);

                    tweenNum = numbers[z] + factorRange;

                    tweenList.Add(tweenNum);
                }
            }
            else
            {
                // Equalized mode ignores the stored values in between and maps the factor linearly
                // from the index range 0 to Count-1 onto Min to Max; with numbers {0, 10, 4} a
                // factor of 1 gives 5, not 10.
                double inputFactorNormStart = 0;
                double inputFactorNormEnd = numbers.Count - 1;
                double inputNumMin = numbers.Min();
                double inputNumMax = numbers.Max();

                for (int f = 0; f < tweenFactor.Count; f++)
                {
                    // takes the input factor and evaluates it against the input number range
                    // (if outside of input factor range then it will get the overall min / max of the input numbers set)
                    tweenNum = inputNumMin + (tweenFactor[f] - inputFactorNormStart) * (inputNumMax - inputNumMin) / (inputFactorNormEnd - inputFactorNormStart);

                    // Clamps results so factors outside 0 to Count-1 still yield the set's minimum
                    // or maximum.
                    if (tweenNum < numbers.Min()) tweenNum = numbers.Min();    // obsolete if a normalized factor is used
                    if (tweenNum > numbers.Max()) tweenNum = numbers.Max();    // obsolete if a normalized factor is used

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
            get { return new Guid("b00a27fe-b221-4d33-bef9-aae78b26dda0"); }
        }
    }
}
