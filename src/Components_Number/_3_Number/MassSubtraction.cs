/*
 * Folds a list of numbers from left to right by subtraction. The first number is the starting
 * value, and each later number is taken away from the running total. Every running total, the
 * starting value included, goes to Partial, and the last one goes to Subtracted. Unlike the
 * division component, there is no guard against any input value.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

using Braravel.Properties;

namespace Braravel.Components.Components_Number._3_Number
{
    /// <summary>
    /// Number subtraction of a selected group of numbers.
    /// </summary>
    public class MassSubtraction : GH_Component
    {
        public MassSubtraction()
            : base("Mass Subtraction", "MSub",
                  "Perform mass subtraction on a set of numbers.",
                  "Braravel", "Number")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers", "N", "Set of numbers to mass subtract", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Subtracted", "S", "Resulting mass subtraction", GH_ParamAccess.item);
            pManager.AddNumberParameter("Partial", "P", "Partial results (steps) of the mass subtraction", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> numbers = new List<double>();
            DA.GetDataList(0, numbers);

            // The first entry is the minuend and seeds both the total and the step list. For [10,
            // 3, 2] the steps are [10, 7, 5] and the result is 5.
            double Mass_subtraction_total = numbers[0];
            List<double> Mass_subtraction_steps = new List<double>();
            Mass_subtraction_steps.Add(Mass_subtraction_total);

            // Reads numbers[i + 1], so Partial holds one value per input and a single input passes
            // through unchanged.
            for (int i = 0; i < numbers.Count - 1; i++)
            {
                Mass_subtraction_total = Mass_subtraction_total - numbers[i + 1];
                Mass_subtraction_steps.Add(Mass_subtraction_total);
            }

            DA.SetData(0, Mass_subtraction_total);
            DA.SetDataList(1, Mass_subtraction_steps);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfMSubIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this GUID, so it has to stay the same.
            get { return new Guid("d479ac6e-acdb-40d7-a1d6-bd926bc91f45"); }
        }
    }
}
