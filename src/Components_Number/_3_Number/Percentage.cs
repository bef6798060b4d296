/*
 * Computes a given percent of a number by reading N and P and writing P / 100 × N as the single
 * output.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

namespace Braravel.Components.Components_Number._3_Number
{
    public class Percentage : GH_Component
    {
        public Percentage()
            : base("Percentage", "Pcent", "Calculate the percentage of a number.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number", "N", "Number to calculate the percentage of", GH_ParamAccess.item);
            pManager.AddNumberParameter("Percent", "P", "Percent to calculate", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Percentage", "%", "Resulting percentage", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double n = 0.0;
            DA.GetData(0, ref n);

            double p = 0.0;
            DA.GetData(1, ref p);

            // P is read as a whole-number percent, so N = 80 and P = 25 give 0.25 × 80 = 20. A P
            // above 100 scales N up, and a negative P flips its sign.
            double perc = (p / 100) * n;

            DA.SetData(0, perc);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfPcentIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            // Saved definitions locate the component by this GUID, so it stays unchanged.
            get { return new Guid("488bca2c-90ad-4650-91f6-92f1ea63aa8b"); }
        }
    }
}
