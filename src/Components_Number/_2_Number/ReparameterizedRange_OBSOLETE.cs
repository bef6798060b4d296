/*
 * Produces evenly spaced numbers between 0 and 1. There is no list input, so the range end is
 * fixed at 1. Steps sets the spacing, and Include chooses between returning both ends and
 * returning only interior values.
 */
using System;
using System.Collections.Generic;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino;

namespace Braravel.Components.Components_Number._2_Number
{
    /// <summary>
    /// Defines the <see cref="ReparameterizedRange_OBSOLETE" />.
    /// </summary>
    public class ReparameterizedRange_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReparameterizedRange_OBSOLETE"/> class.
        /// </summary>
        public ReparameterizedRange_OBSOLETE()
          : base("Reparameterized Range", "RepRange", "Create a range of numbers between 0 and 1.", "Braravel", "Number") { }
        /// <summary>
        /// The RegisterInputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_InputParamManager"/>.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // A negative Steps value makes every loop below run zero times, so an empty list is
            // sent out.
            pManager.AddIntegerParameter("Steps", "N", "Number of steps in the range", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Include", "I", "Include 0 and 1 in the range", GH_ParamAccess.item, true);
        }
        /// <summary>
        /// The RegisterOutputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_OutputParamManager"/>.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Range", "R", "Range of numbers between 0 and 1", GH_ParamAccess.list);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int steps = 0;
            DA.GetData(0, ref steps);
            bool include = false;
            DA.GetData(1, ref include);

            List<double> ranj = new List<double>();
            double rangeEnd = 1.0;

            if (include == true)
            {
                // With zero steps and Include true, the output is only 0, not both 0 and 1.
                if (steps == 0)
                {
                    ranj.Add(0.0);
                }
                else
                {
                    // Gives steps + 1 values from 0 to 1 inclusive. With 4 steps, the step size is
                    // 0.25 and the values are 0, 0.25, 0.5, 0.75, 1.
                    double stepsize = rangeEnd / steps;
                    for (int i = 0; i < steps + 1; i++)
                    {
                        double stepsizemult = stepsize * i;
                        ranj.Add(stepsizemult);
                    }
                }
            }
            if (include == false)
            {
                if (steps == 0)
                {
                    // Zero steps with Include false yields only the midpoint, 0.5.
                    ranj.Add(rangeEnd / 2);
                }
                else
                {
                    // Dividing by steps + 2 and starting at i = 1 excludes 0 and 1 but keeps steps
                    // + 1 values. With 4 steps, the step size is 1/6 and the values run from 1/6
                    // to 5/6.
                    double stepsize = rangeEnd / (steps + 2);
                    for (int i = 1; i < steps + 2; i++)
                    {
                        double stepsizemult = stepsize * i;
                        ranj.Add(stepsizemult);
                    }
                }
            }
            DA.SetDataList(0, ranj);
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfRepRangeIcon;
            }
        }
        /// <summary>
        /// Gets the Exposure.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar panel, while its GUID still
                // identifies it in saved definitions.
                return GH_Exposure.hidden;
            }
        }
        /// <summary>
        /// Gets the ComponentGuid.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("bf39f8e3-e25a-4fd3-9d13-904930046a03");
            }
        }
    }
}
