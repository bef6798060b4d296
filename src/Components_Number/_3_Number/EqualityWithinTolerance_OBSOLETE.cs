/*
 * Tests whether two numbers differ by no more than a tolerance and outputs a single boolean. The
 * tolerance input falls back to the document tolerance when nothing is connected. The comparison
 * is one absolute-difference check in SolveInstance. The hidden exposure keeps the component off
 * the toolbar, while definitions that already use it still open.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

namespace Braravel.Components.Components_Number._3_Number
{
    public class EqualityWithinTolerance_OBSOLETE : GH_Component
    {
        public EqualityWithinTolerance_OBSOLETE()
            : base("Equality Within Tolerance", "EqualsT", "Test for equality of two numbers within a tolerance (|A - B| <= t).", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("First Number", "A", "Number to compare", GH_ParamAccess.item);
            pManager.AddNumberParameter("Second Number", "B", "Number to compare to", GH_ParamAccess.item);
            // DocumentTolerance() is evaluated here, once at registration, so the default stored
            // on the input is the tolerance in effect when the component was created.
            pManager.AddNumberParameter("Tolerance", "t", "Acceptable maximum difference between A and B to be considered as equal (if omitted document tolerance is used)", GH_ParamAccess.item, DocumentTolerance());
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Equality", "=", "True if A is within the tolerance of B", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double A = 0.0;
            DA.GetData(0, ref A);
            double B = 0.0;
            DA.GetData(1, ref B);
            double tolerance = 0.0;
            DA.GetData(2, ref tolerance);

            bool isEqual = false;
            // The bound is inclusive: A = 1.0, B = 1.5, t = 0.5 gives true. A negative tolerance
            // makes the test false for every pair, since an absolute difference is never below
            // zero.
            if (Math.Abs(A - B) <= tolerance)
            {
                isEqual = true;
            }
            else
            {
                isEqual = false;
            }

            DA.SetData(0, isEqual);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfEqualsTIcon; }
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
            // Saved definitions find this component by its GUID, so changing it would stop them
            // from loading it.
            get { return new Guid("5a115d7d-9e9e-494e-8eae-790ab25b6aa5"); }
        }
    }
}
