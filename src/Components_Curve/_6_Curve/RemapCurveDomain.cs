/*
 * Sets one curve's parameter range either to a guide curve's range or to an input interval. It
 * outputs the curve together with its old and new ranges. A guide takes precedence over the
 * interval. Reassigning Domain rescales the parameters without changing the shape: a curve on 0 to
 * 10 given 0 to 1 has its old parameter 5 at 0.5.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class RemapCurveDomain : GH_Component
    {
        public RemapCurveDomain() : base("Remap Curve Domain", "ReCrvDom", "Remap a curves {t} domain range to an input domain range with the option of matching the {t} domain range of a guide curve.", "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to remap the {t} domain range of", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide", "G", "Optional guide curve to match the {t} domain range of (will override domain if a domain is also input)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "I", "Domain range to remap the curve to", GH_ParamAccess.item);
            // Both the guide and the interval are optional, so the component still runs with only
            // a curve wired in.
            pManager[1].Optional = true;
            pManager[2].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Remapped", "R", "Resulting curve with remapped {t} domain range", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original", "O", "The original {t} domain range of the curve", GH_ParamAccess.item);
            pManager.AddIntervalParameter("New", "N", "The new {t} domain range of the curve", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveGH = null;
            Curve curve = null;
            if (!DA.GetData(0, ref curveGH)) { return; }
            if (!curveGH.IsValid) { return; }
            curveGH.CastTo(out curve);
            DA.GetData(0, ref curve);

            GH_Curve guideCurveGH = null;
            Curve guideCurve = null;

            // The return value shows whether the optional guide actually has data. This flag, not
            // the interval, decides which range is applied below.
            bool guideExists = DA.GetData(1, ref guideCurveGH);
            if (guideExists)
            {
                if (!DA.GetData(1, ref guideCurveGH)) { return; }
                if (!guideCurveGH.IsValid) { return; }
                guideCurveGH.CastTo(out guideCurve);
                DA.GetData(1, ref guideCurve);
            }


            Interval domain = new Interval();
            DA.GetData(2, ref domain);

            // The range is read before reassignment, so Original reports the range the curve came
            // in with.
            Interval originalDomain = curve.Domain;
            if (guideExists)
            {
                curve.Domain = guideCurve.Domain;
            }
            else
            {
                curve.Domain = domain;
            }

            // New is read back from the curve after the assignment, not taken from the input, so
            // it shows the range the curve actually holds.
            Interval newDomain = curve.Domain;

            DA.SetData(0, curve);
            DA.SetData(1, originalDomain);
            DA.SetData(2, newDomain);


        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfReCrvDomIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.senary;
            }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so changing
            // it breaks existing files that use it.
            get { return new Guid("e8cdd39f-8ee1-4645-9772-6bd687d0e15f"); }
        }
    }
}
