/*
 * Refits a single curve with Curve.Fit, passing the chosen degree, the deviation tolerance and an
 * angle tolerance. The user enters the angle tolerance in degrees and the method receives it in
 * radians. When Degree is empty, the input curve's own degree is used.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class FitCurveSmooth : GH_Component
    {
        public FitCurveSmooth()
            : base("Fit Curve Smooth", "FitCrvSmo",
            "Fit a new curve through an existing curve with kink angle smoothing, without changing the general shape.",
            "Braravel", "Curve")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to fit", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree", "D", "Degree to fit the curve to (if omitted input curve degree is used)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Deviation Tolerance", "d", "Tolerance distance the fit curve is allowed to deviate from the curve to fit (if omitted document tolerance is used)", GH_ParamAccess.item, DocumentTolerance());
            // The default converts the document angle tolerance from radians to degrees so the
            // user works in degrees; SolveInstance converts the value back before fitting.
            pManager.AddNumberParameter("Angle Tolerance", "a", "Tolerance angle in degrees for kink smoothing (if omitted document angle tolerance is used)", GH_ParamAccess.item, DocumentAngleTolerance()*(180/Math.PI));

            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Fitted", "F", "Resulting fitted curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve crv = null;
            if (!DA.GetData(0, ref crv) || !crv.IsValid)
                return;
              
            Curve curve = null;
            crv.CastTo(out curve);

            DA.GetData(0, ref curve);

            int deg = 0;
            DA.GetData(1, ref deg);

            double devTol = 0.0;
            DA.GetData(2, ref devTol);

            double angTol = 0.0;
            DA.GetData(3, ref angTol);

            // A false return means Degree had no data, so the curve's own degree is used instead.
            bool deg_bool = DA.GetData(1, ref deg);

            if (deg_bool == false)
            {
                deg = curve.Degree;
            }

            // Degrees are converted to radians for Curve.Fit; for example, 5 becomes 5 / 57.2958 ≈
            // 0.0873.
            angTol = angTol/(180/Math.PI);

            // The deviation tolerance is passed exactly as entered, so its default is the document
            // tolerance read at registration.
            Curve fit = curve.Fit(deg, devTol, angTol);

            DA.SetData(0, fit);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfFitCrvSmoIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get{ return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("90f8f0a7-659d-486d-8f65-192a4190828f"); }
        }
    }
}
