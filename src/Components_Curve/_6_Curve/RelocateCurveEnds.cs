/*
 * Outputs a copy of the input curve with its start and/or end moved to optional input points,
 * leaving the input curve unchanged. Each end moves only when its point input has data. A failed
 * move raises a warning and falls back to the input curve or an unmodified copy of it.
 */
using System;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class RelocateCurveEnds : GH_Component
    {
        public RelocateCurveEnds()
            : base("Relocate Curve Ends", "ReCrvEnds",
                "Relocate a curves ends to new start and end point locations without having to rebuild the curve.",
                "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to relocate end points of", GH_ParamAccess.item);
            pManager.AddPointParameter("Start", "S", "Point to relocate the curves start to (if no point it supplied then the curve start will not be relocated)", GH_ParamAccess.item);
            pManager.AddPointParameter("End", "E", "Point to relocate the curves end to (if no point it supplied then the curve end will not be relocated)", GH_ParamAccess.item);

            // Both point inputs may be left empty; SolveInstance reads the GetData return value to
            // tell when that end should be skipped.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Relocated", "R", "Resulting relocated ends curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_curve = null;
            if (!DA.GetData(0, ref gh_curve)) return;
            if (!gh_curve.IsValid) return;

            Curve curve = null;
            gh_curve.CastTo(out curve);

            // Reads input 0 again, now straight into a Curve, replacing what CastTo assigned.
            DA.GetData(0, ref curve);

            Point3d start = new Point3d();
            DA.GetData(1, ref start);

            Point3d end = new Point3d();
            DA.GetData(2, ref end);

            // The edits go to a duplicate so that the curve held by the input is not modified.
            Curve reLocatedCurve = curve.DuplicateCurve();

            // GetData returns false when the optional input has no data, so an empty input leaves
            // that end where it is.
            Boolean startpointSet = DA.GetData(1, ref start);

            Boolean endpointSet = DA.GetData(2, ref end);

            if (startpointSet)
            {
                reLocatedCurve.SetStartPoint(start);

                // SetStartPoint is called a second time here, and its return value decides
                // failure; on failure the output is reset to a fresh copy of the input.
                if (reLocatedCurve == null || !reLocatedCurve.IsValid || !reLocatedCurve.SetStartPoint(start))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve start could not be relocated.");
                    reLocatedCurve = curve.DuplicateCurve();
                }
            }

            if (endpointSet)
            {
                reLocatedCurve.SetEndPoint(end);

                if (reLocatedCurve == null || !reLocatedCurve.IsValid || !reLocatedCurve.SetEndPoint(end))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve end could not be relocated.");
                    // On end failure the output becomes the input curve itself, so a start
                    // relocation made above is dropped as well.
                    reLocatedCurve = curve;
                }
            }

            DA.SetData(0, reLocatedCurve);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfReCrvEndsIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }
        public override Guid ComponentGuid { get { return new Guid("d6f189fd-87b2-4e6d-97fe-f42793344c52"); } }
    }

}
