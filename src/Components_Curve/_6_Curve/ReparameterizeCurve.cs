/*
 * Rescales a curve's parameter domain to run from 0 to 1 and reports the domain it had before. The
 * old interval is read first, and then the Domain property is replaced, which changes the
 * parameter values but not the shape. The same curve object is then output together with the old
 * interval.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using System.Windows.Forms;
using Braravel.Properties;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class ReparameterizeCurve : GH_Component
    {

        public ReparameterizeCurve()
            : base("Reparameterize Curve", "ReparamCrv", "Reparameterize a curve "
                + "to have a (t) domain range from 0 to 1.", "Braravel", "Curve")
        {
        }

        //Parameter Names and Descriptions

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to reparameterize"
                , GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddCurveParameter("Reparameterized", "R", "Resulting reparameterized curve" +
                " with a (t) domain range from 0 to 1", GH_ParamAccess.item);

            pManager.AddIntervalParameter("Original", "O", "The original (t) domain" +
                " range of the curve", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Declaring input variables
            Curve C = null;
            GH_Curve ghCurve = null;
            // A missing or invalid curve ends the solve with no outputs set.
            if (!DA.GetData(0, ref ghCurve)) { return; }
            if (!ghCurve.IsValid) { return; }
            ghCurve.CastTo<Curve>(out C);
            DA.GetData(0, ref C);

            //Getting original domain of curve
            Interval oldDomain = C.Domain;

            //New domain for curve
            Interval newDomain = new Interval(0, 1);

            //Resetting curve domain to new domain (0-1)
            C.Domain = newDomain;

            //Setting output data
            DA.SetData(0, C);
            // The interval captured before the reassignment is reported; for example, an old
            // domain [2, 7] is output while the curve now runs over [0, 1], and the old parameter
            // 4.5 corresponds to 0.5.
            DA.SetData(1, oldDomain);

        }

        //Icon, Exposure, & GUID

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfReparamCrvIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override System.Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved definitions, so it
            // must stay the same.
            get { return new System.Guid("a0f1429e-4dfc-4c44-a552-40ef52fe87d5"); }
        }
    }
}
