/*
 * Produces a list of evenly spaced numbers between 0 and 1 as a Grasshopper component output.
 * SolveInstance reads a step count and an include flag. It then builds the list by multiplying a
 * fixed step size by a loop index. The flag decides whether the list reaches 0 and 1 or stays
 * strictly between them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;

namespace Braravel.Components.Components_Number._2_Number
{
    public class ReparameterizedRange : GH_Component
    {
        public ReparameterizedRange()
            : base("Reparameterized Range", "RepaRange", "Create a range of numbers between 0 and 1.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default of 0 means an unconnected input still gives one value: 0 with endpoints,
            // 0.5 without.
            pManager.AddIntegerParameter("Steps", "N", "Number of steps in the range", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Include", "I", "Include 0 and 1 in the range", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Range", "R", "Range of numbers between 0 and 1", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int n = 0;
            DA.GetData(0, ref n);
            bool bInclude = false;
            DA.GetData(1, ref bInclude);

            List<double> range = new List<double>();
            double rangeEnd = 1;

            if (bInclude)
            {
                if (n == 0)
                {
                    range.Add(0);
                }
                else
                {
                    // Both endpoints are kept, so the unit interval is cut into n parts and n + 1
                    // values come out; for n = 4 the step is 0.25 and the list is 0, 0.25, 0.5,
                    // 0.75, 1.
                    double part = rangeEnd / n;
                    for (int i = 0; i < n + 1; i++)
                    {
                        double value = part * i;
                        range.Add(value);
                    }
                }
            }
            if (!bInclude)
            {
                if (n == 0)
                {
                    range.Add(rangeEnd / 2);
                }
                else
                {
                    // Dividing by n + 2 and starting at i = 1 drops both endpoints and leaves n +
                    // 1 interior values; for n = 2 the step is 0.25 and the list is 0.25, 0.5,
                    // 0.75.
                    double part = rangeEnd / (n + 2);
                    for (int i = 1; i < n + 2; i++)
                    {
                        double value = part * i;
                        range.Add(value);
                    }
                }
            }

            DA.SetDataList(0, range);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfRepRangeIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved instances to this class by the GUID, so it must stay
            // fixed.
            get { return new Guid("ff6a68a3-e772-4433-a2d2-394888bc5371"); }
        }
    }
}
