/*
 * Snaps each number in one list to the closest number in a second list. It can first stretch the
 * first list linearly onto the second list's min–max range. SolveInstance remaps numsX in place
 * when asked, then ranks the y values by distance for each x and takes the closest one. It outputs
 * the snapped values along with the x list, remapped or not. Hidden from the toolbar, but existing
 * definitions still load it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;

namespace Braravel.Components.Components_Number._3_Number
{
    public class RoundToNearest_OBSOLETE_2 : GH_Component
    {
        public RoundToNearest_OBSOLETE_2()
            : base("Round To Nearest", "RoundN", "Round numbers in x to nearest numbers in y with the option to remap numbers in x to the domain of numbers in y.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Numbers X", "x", "Numbers to round", GH_ParamAccess.list);
            pManager.AddNumberParameter("Numbers Y", "y", "Numbers to round nearest to", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Remap x", "R", "Remap numbers x to domain of numbers y", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Nearest", "N", "Number in y nearest to number x (if Remap(R) is set to true then number in y nearest to remapped number x)", GH_ParamAccess.list);
            pManager.AddNumberParameter("Remapped x", "xR", "Remapped number x to domain of numbers y if Remap(R) is true. Same number as number x if Remap(R) is false", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> numsX = new List<double>();
            DA.GetDataList(0, numsX);

            List<double> numsY = new List<double>();
            DA.GetDataList(1, numsY);

            bool bRemap = false;
            DA.GetData(2, ref bRemap);

            if (bRemap)
            {
                // When every x is equal, the remap would divide by zero, so the list is left
                // unchanged. Min and Max throw on an empty list, for x here and for y below.
                if (numsX.Min() != numsX.Max())
                {
                    double n1 = numsX.Min();
                    double n2 = numsX.Max();
                    double r1 = numsY.Min();
                    double r2 = numsY.Max();

                    for (int i = 0; i < numsX.Count; i++)
                    {
                        // Maps [min x, max x] onto [min y, max y]: x = 0, 5, 10 with y = 100, 200
                        // becomes 100, 150, 200.
                        numsX[i] = r1 + (numsX[i] - n1) * (r2 - r1) / (n2 - n1);
                    }
                }
            }

            double[] nearestNumsY = new double[numsX.Count];

            for (int i = 0; i < numsX.Count; i++)
            {
                // A fresh copy is needed for each x because the sort below reorders it in place,
                // while the distances are indexed by the unsorted numsY.
                double[] arrCopyY = numsY.ToArray();
                double[] arrAbs = new double[arrCopyY.Length];
                for (int j = 0; j < arrCopyY.Length; j++)
                {
                    arrAbs[j] = Math.Abs(numsX[i] - numsY[j]);
                }
                // Sorting the copy of y by distance puts the nearest value first: with y = 0, 10,
                // 20, x = 3 gives 0 and x = 16 gives 20. Array.Sort is not stable, so when two
                // distances are equal the chosen y does not follow list order. An empty y list
                // makes arrCopyY[0] throw.
                Array.Sort(arrAbs, arrCopyY);
                nearestNumsY[i] = arrCopyY[0];
            }

            DA.SetDataList(0, nearestNumsY);
            // This returns the x values after any remap, so xR equals the input when R is false.
            DA.SetDataList(1, numsX);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfRoundNIcon; }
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
            get { return new Guid("fc10b477-c61d-4381-9d8c-a8a3e59cd3ff"); }
        }
    }
}
