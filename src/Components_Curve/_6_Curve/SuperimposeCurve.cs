/*
 * Rebuilds a target curve so that it takes the control point count, degree and domain of a
 * reference curve, each chosen by its own boolean input. Point count and degree come from the
 * reference when their flags are set, and otherwise from the target. If neither is taken, the
 * target is only converted to NURBS; otherwise it is rebuilt, optionally keeping its end tangents.
 * The domain is then set from whichever curve the domain flag selects.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class SuperimposeCurve : GH_Component
    {
        public SuperimposeCurve()
            : base("Superimpose Curve", "SuperCrv",
                "Superimpose the control point count, degree, and domain properties of a reference curve onto a target curve.",
                "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Reference", "R", "Reference curve to take properties from", GH_ParamAccess.item);
            pManager.AddCurveParameter("Target", "T", "Target curve to superimpose properties onto",
                GH_ParamAccess.item);
            // Inputs 2 to 4 default to true, so by default all three properties are copied;
            // keeping end tangents defaults to false.
            pManager.AddBooleanParameter("Points", "P",
                "Superimpose the control points from reference curve to target curve", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Degree", "D",
                "Superimpose the curve degree from reference curve to target curve", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Domain", "I",
                "Superimpose the curve domain from reference curve to target curve", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("End Tangents", "E", "Preserve the end tangents of target curve",
                GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Superimposed", "S", "Resulting superimposed curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// A missing or invalid curve on either input ends the solution with no output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve refCurveGoo = null;
            if (!DA.GetData(0, ref refCurveGoo)) return;
            if (!refCurveGoo.IsValid) return;

            // refCrv is filled by the cast and then read again directly from input 0, and in both
            // cases it holds the reference curve.
            Curve refCrv = null;
            refCurveGoo.CastTo(out refCrv);
            DA.GetData(0, ref refCrv);

            GH_Curve tarCurveGoo = null;
            if (!DA.GetData(1, ref tarCurveGoo)) return;
            if (!tarCurveGoo.IsValid) return;

            Curve tarCrv = null;
            tarCurveGoo.CastTo(out tarCrv);
            DA.GetData(1, ref tarCrv);

            var copyPoints = false;
            DA.GetData(2, ref copyPoints);

            var copyDegree = false;
            DA.GetData(3, ref copyDegree);

            var copyDomain = false;
            DA.GetData(4, ref copyDomain);

            var preserveEndTan = false;
            DA.GetData(5, ref preserveEndTan);

            // Example: a reference with 8 control points and a degree-3 target give ptCount 8 and
            // degree 3 when only Points is set.
            int ptCount;
            if (copyPoints)
            {
                ptCount = refCrv.ToNurbsCurve().Points.Count;
            }
            else
            {
                ptCount = tarCrv.ToNurbsCurve().Points.Count;
            }

            int degree;
            if (copyDegree)
            {
                degree = refCrv.ToNurbsCurve().Degree;
            }
            else
            {
                degree = tarCrv.ToNurbsCurve().Degree;
            }

            NurbsCurve superCrv;
            // Skipping Rebuild when nothing is copied keeps the target's exact shape instead of an
            // approximation.
            if (!copyPoints && !copyDegree)
            {
                superCrv = tarCrv.ToNurbsCurve();
            }
            else
            {
                superCrv = tarCrv.Rebuild(ptCount, degree, preserveEndTan);
            }

            // Rebuild can return null for a count and degree it cannot use, and the error stops
            // the solution.
            if (superCrv == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    "The curve could not be rebuilt with the given control point count and degree.");
                return;
            }

            // The domain is always assigned, even when it comes from the target itself, so the
            // output's interval matches the chosen curve after rebuilding.
            if (copyDomain)
            {
                var dm = new Interval(refCrv.Domain.T0, refCrv.Domain.T1);
                superCrv.Domain = dm;
            }
            else
            {
                var dm = new Interval(tarCrv.Domain.T0, tarCrv.Domain.T1);
                superCrv.Domain = dm;
            }

            DA.SetData(0, superCrv);
        }

        protected override Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfSuperCrvIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        public override Guid ComponentGuid
        {
            // Fixed identifier that saved definitions use to find this component; changing it
            // breaks that link.
            get { return new Guid("f4c483f1-81dd-484a-93c6-bf92b5874197"); }
        }
    }
}
