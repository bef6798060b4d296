/*
 * Hidden Grasshopper component that returns the point a given fraction of the way, by arc length,
 * between the projections of points A and B on a curve. SolveInstance projects both points,
 * reverses the curve if B's parameter comes before A's, projects again, trims between the two
 * parameters and evaluates the factor on the trimmed piece.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;

namespace Braravel.Components.Components_Point._2_Point
{
    public class TweenTwoPointsOnCurve_OBSOLETE : GH_Component
    {
        public TweenTwoPointsOnCurve_OBSOLETE() : base("Tween Two Points On Curve", "Twn2PtsCrv", "Tween between two points on a curve, if points are not on the curve they will be pulled to it.", "Braravel", "Point") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point A", "A", "Point on curve to tween from", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "Point on curve to tween to", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween point on", GH_ParamAccess.item);
            // Default 0.5 gives the arc-length midpoint between the projections of A and B.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point A, 1.0 = Point B)", GH_ParamAccess.item, 0.5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The GetData results for A and B are not checked, so an unconnected point stays at
            // the origin.
            Point3d pointA = new Point3d();
            DA.GetData(0, ref pointA);
            Point3d pointB = new Point3d();
            DA.GetData(1, ref pointB);
            GH_Curve gh_crv = null;
            if (!DA.GetData(2, ref gh_crv)) { return; }
            if (!gh_crv.IsValid) { return; }
            Curve crv = null;
            gh_crv.CastTo(out crv);
            DA.GetData(2, ref crv);
            double factor = 0.0;
            DA.GetData(3, ref factor);

            crv.ClosestPoint(pointA, out double paramTS);
            crv.ClosestPoint(pointB, out double paramTE);
            // Reversal flips the parameterization, so both points are projected again below to
            // obtain an sParam that precedes eParam.
            if (paramTS > paramTE)
            {
                crv.Reverse();
            }
            crv.ClosestPoint(pointA, out double sParam);
            crv.ClosestPoint(pointB, out double eParam);
            Curve testSegment = crv.Trim(sParam, eParam);
            // A null trim, as when A and B project to the same parameter, outputs that projected
            // point instead.
            if (testSegment == null)
            {
                DA.SetData(0, crv.PointAt(sParam));
                return;
            }

            // Factor 0 gives A's projection, 1 gives B's and 0.5 the point halfway along the
            // trimmed arc.
            Point3d tween = testSegment.PointAtNormalizedLength(factor);
            DA.SetData(0, tween);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwn2PtsCrvIcon; } }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid { get { return new Guid("7a35b545-340a-4a60-86e3-50149a146526"); } }
    }
}
