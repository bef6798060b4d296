/*
 * Linearly rescales a list of numbers so that the smallest becomes 0 and the largest becomes 1,
 * and also outputs the interval the numbers first spanned. SolveInstance captures that interval
 * first, then edits the list in place. When all values are equal it clamps them; otherwise it
 * applies a min–max mapping. The hidden exposure keeps it off the toolbar, while existing
 * definitions still load it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Number._3_Number
{
    public class ReparameterizeNumbers_OBSOLETE : GH_Component
    {
        public ReparameterizeNumbers_OBSOLETE()
            : base("Reparameterize Numbers", "ReparamNums", "Reparameterize a set of numbers to have a domain range from 0 to 1.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers", "N", "Set of numbers to reparameterize", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Reparameterized", "R", "Resulting reparameterized set of numbers with a domain range from 0 to 1", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Original", "O", "The original domain range of the set of numbers", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> numbers = new List<double>();
            DA.GetDataList(0, numbers);

            // The interval is built before the loops overwrite numbers, so O reports the range of
            // the input. Min and Max throw InvalidOperationException on an empty list.
            Interval interval = new Interval(numbers.Min(), numbers.Max());

            // When all values are equal, the mapping below would divide by zero, so each value is
            // clamped into [0, 1] instead: all 5 become 1, all -2 become 0, and all 0.3 stay 0.3.
            if (numbers.Min() == numbers.Max())
            {
                for (int i = 0; i < numbers.Count; i++)
                {
                    if (numbers[i] >= 1)
                    {
                        numbers[i] = 1;
                    }
                    else if (numbers[i] <= 0)
                    {
                        numbers[i] = 0;
                    }
                    else
                    {
                        numbers[i] = numbers[i];
                    }
                }
            }
            else
            {
                double n1 = numbers.Min();
                double n2 = numbers.Max();
                double r1 = 0;
                double r2 = 1;

                for (int i = 0; i < numbers.Count; i++)
                {
                    // Remaps from [n1, n2] onto [r1, r2]; inputs 2, 4, 6 become 0, 0.5, 1.
                    numbers[i] = r1 + (numbers[i] - n1) * (r2 - r1) / (n2 - n1);
                }
            }

            DA.SetDataList(0, numbers);
            DA.SetData(1, interval);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfReparamIcon; }
        }

        public override GH_Exposure Exposure
        {
            get 
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("35e3e310-91c9-44cc-989d-848afa94aaa5"); }
        }
    }
}
