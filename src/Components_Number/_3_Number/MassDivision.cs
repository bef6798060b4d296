/*
 * Folds a list of numbers from left to right by division. The first number is the starting value,
 * and each later number divides the running total. Every running total, the starting value
 * included, goes to Partial, and the last one goes to Divided. A zero anywhere after the first
 * entry stops the solve with a warning and leaves both outputs empty. A zero as the first entry is
 * accepted and gives zero results.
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
    /// Number division of a selected group of numbers.
    /// </summary>
    public class MassDivision : GH_Component
    {
        public MassDivision()
            : base("Mass Division", "MDiv",
                  "Perform mass division on a set of numbers.",
                  "Braravel", "Number")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers", "N", "Set of numbers to mass divide", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Divided", "D", "Resulting mass division", GH_ParamAccess.item);
            pManager.AddNumberParameter("Partial", "P", "Partial results (steps) of the mass division", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> numbers = new List<double>();
            DA.GetDataList(0, numbers);

            // The first entry is the dividend, not a divisor, so it seeds both the total and the
            // step list. For [100, 2, 5] the steps are [100, 50, 10] and the result is 10.
            double Mass_division_total = numbers[0];
            List<double> Mass_division_steps = new List<double>();
            Mass_division_steps.Add(Mass_division_total);

            // Runs Count - 1 times and reads numbers[i + 1], so a one-item list skips the loop and
            // outputs that item unchanged.
            for (int i = 0; i < numbers.Count - 1; i++)
            {
                // Checked before dividing. The return comes before any SetData call, so steps
                // already computed are not published either.
                if (numbers[i + 1] == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There is a zero in your list, you cannot divide by zero, are you trying to implode the universe?");
                    return;
                }
                Mass_division_total = Mass_division_total / numbers[i + 1];
                Mass_division_steps.Add(Mass_division_total);
            }

            DA.SetData(0, Mass_division_total);
            DA.SetDataList(1, Mass_division_steps);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfMDivIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }

        /// <summary>
        /// Grasshopper matches saved definitions to this component by this GUID, so it has to stay
        /// the same.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8babe1e7-8605-4b48-8625-1e4b4018a55b"); }
        }
    }
}
