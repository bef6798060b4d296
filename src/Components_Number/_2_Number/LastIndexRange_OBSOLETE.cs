/*
 * Produces evenly spaced numbers from 0 to the last index of the incoming list, which is its count
 * minus one. Only the list's count is used. Steps sets the spacing, and Include chooses between
 * returning both ends and returning only interior values.
 */
using System;
using System.Collections.Generic;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino;

namespace Braravel.Components.Components_Number._2_Number
{
    /// <summary>
    /// Defines the <see cref="LastIndexRange_OBSOLETE" />.
    /// </summary>
    public class LastIndexRange_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LastIndexRange_OBSOLETE"/> class.
        /// </summary>
        public LastIndexRange_OBSOLETE()
          : base("Last Index Range", "LstRange", "Create a range of numbers between 0 and the last index of a list (list length -1).", "Braravel", "Number") { }
        /// <summary>
        /// The RegisterInputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_InputParamManager"/>.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of data to obtain the last index of", GH_ParamAccess.list);
            // A negative Steps value makes every loop below run zero times, so an empty list is
            // sent out.
            pManager.AddIntegerParameter("Steps", "N", "Number of steps in the range", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Include", "I", "Include 0 and the last index in the range", GH_ParamAccess.item, true);
        }
        /// <summary>
        /// The RegisterOutputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_OutputParamManager"/>.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Range", "R", "Range of numbers between 0 and the last index", GH_ParamAccess.list);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<object> input = new List<object>();
            DA.GetDataList(0, input);
            int steps = 0;
            DA.GetData(1, ref steps);
            bool include = false;
            DA.GetData(2, ref include);

            List<double> ranj = new List<double>();
            double rangeEnd = 0.0;
            // An empty list falls back to a range end of 1. A single-item list gives a range end
            // of 0, so every output value is 0.
            if (input.Count > 0)
            {
                rangeEnd = input.Count - 1;
            }
            else
            {
                rangeEnd = 1.0;
            }

            if (include == true)
            {
                // With zero steps and Include true, the output is only 0, not both ends.
                if (steps == 0)
                {
                    ranj.Add(0.0);
                }
                else
                {
                    // Gives steps + 1 values from 0 to rangeEnd inclusive. For five items (range
                    // end 4) and 2 steps, the step size is 2 and the values are 0, 2, 4.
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
                    // Zero steps with Include false yields only the midpoint, for example 2 for
                    // five items.
                    ranj.Add(rangeEnd / 2);
                }
                else
                {
                    // Dividing by steps + 2 and starting at i = 1 leaves out both 0 and rangeEnd
                    // while still returning steps + 1 values. For five items and 2 steps, the step
                    // size is 1 and the values are 1, 2, 3.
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
                return Resources.PfLstRangeIcon;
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
                return new Guid("9be1ba5e-8908-4560-b51d-b7bff823d082");
            }
        }
    }
}
