/*
 * Rescales one curve's parameter range to 0 to 1, keeping its shape, and outputs the rescaled
 * curve with its previous range. It is registered as hidden, so it still loads in existing
 * definitions but does not appear on the toolbar.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._6_Curve //This component has been replaced by Curve Remap
{
    public class ReparameterizeCurve_OBSOLETE : GH_Component
    {
        public ReparameterizeCurve_OBSOLETE() : base("Reparameterize Curve", "ReparamCrv", "Reparameterize a curve to have a domain range from 0 to 1.", "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to reparameterize", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Reparameterized", "R", "Resulting reparameterized curve with a domain range from 0 to 1", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original", "O", "The original domain range of the curve", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveGH = null;
            Curve curve = null;
            if (!DA.GetData(0, ref curveGH)) { return; }
            if (!curveGH.IsValid) { return; }
            curveGH.CastTo(out curve);
            DA.GetData(0, ref curve);

            // Captured before the reassignment. For example, a curve on 2 to 6 comes out on 0 to 1
            // with Original 2 to 6, and its old parameter 4 becomes 0.5.
            Interval originalDomain = curve.Domain;
            Interval newDomain = new Interval(0, 1);

            curve.Domain = newDomain;

            DA.SetData(0, curve);
            DA.SetData(1, originalDomain);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfReparamCrvIcon; //This component has been replaced by Curve Remap
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden; //This component has been replaced by Curve Remap
            }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so changing
            // it breaks existing files that use it.
            get { return new Guid("3682a272-5c4f-4699-9d31-eef64e3516bb"); }
        }
    }
}
