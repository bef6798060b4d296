/*
 * Places a single plane on a curve between two input planes at one factor. Both origins are
 * projected to the curve, and the curve is reversed if needed so the trimmed piece runs from A to
 * B. The factor then picks a point on that piece, either as a fraction of its length or, when
 * weighted, as a raw parameter. Orientation is interpolated separately, by quaternion rotation or
 * axis blending, and the resulting axes are attached to the curve point.
 */
using System;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino;

namespace Braravel.Components.Components_Plane._3_Plane
{
    public class TweenTwoPlanesOnCurve : GH_Component
    {
        public TweenTwoPlanesOnCurve() : base("Tween Two Planes On Curve", "Twn2PlnsCrv", "Tween between two planes on a curve, if plane origins are not on the curve they will be pulled to it.", "Braravel", "Plane") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane A", "A", "Plane on curve to tween from", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane B", "B", "Plane on curve to tween to", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween plane on", GH_ParamAccess.item);
            // The factor is passed on without clamping in this component.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane A, 1.0 = Plane B)",GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane o_planeA = new Plane();
            DA.GetData(0, ref o_planeA);
            Plane o_planeB = new Plane();
            DA.GetData(1, ref o_planeB);

            Grasshopper.Kernel.Types.GH_Curve o_goocurve = null;
            // Ends the solve with no output when no curve arrives or the curve fails its validity
            // check.
            if (!DA.GetData(2, ref o_goocurve) || !o_goocurve.IsValid) { return; }

            Curve o_curve = null;
            o_goocurve.CastTo(out o_curve);
            DA.GetData(2, ref o_curve);

            double o_factor = 0;
            DA.GetData(3, ref o_factor);

            bool o_weight = false;
            DA.GetData(4, ref o_weight);

            bool o_quat = false;
            DA.GetData(5, ref o_quat);

            Plane twPl = new Plane();

            // Weighting a straight or degree-1 curve only raises a warning; the weighted path
            // still runs.
            if ((o_curve.IsLinear() || o_curve.Degree == 1) && o_weight)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature.");
            }

            Point3d twPt = new Point3d();
            Interval domaiN = new Interval(0, 1);
            Point3d twPtA = new Point3d();
            //points to create vector
            Point3d ptA = o_planeA.Origin;
            Point3d ptB = o_planeB.Origin;
            Vector3d twV = (ptB - ptA) * o_factor;
            twPtA = ptB + twV;
            double parHA;
            o_curve.ClosestPoint(ptA, out parHA);
            double parHB;
            o_curve.ClosestPoint(ptB, out parHB);
            // Reverses the curve when A projects after B so the trim runs from A to B, then
            // re-projects both origins because reversal changes the parameters.
            if (parHA > parHB)
            {
                o_curve.Reverse();
            }
            double parHAA;
            o_curve.ClosestPoint(ptA, out parHAA);
            double parHBB;
            o_curve.ClosestPoint(ptB, out parHBB);
            Curve trimH = o_curve.Trim(parHAA, parHBB);
            // Trim returns null when both origins project to the same parameter, so the solve
            // warns and stops before the trim is used.
            if (trimH == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane origins must project to different points on the curve."); return; }
            // The 0..1 domain lets the factor double as a curve parameter in the weighted case.
            trimH.Domain = domaiN;
            // Weighted: the point sits at the raw parameter, then the factor is replaced by the
            // share of arc length reached. For example, 4 of 8 units gives 0.5, and the rotation
            // below uses that value.
            if (o_weight)
            {
                twPt = trimH.PointAt(o_factor);
                //----update factor for arc length uv retrieval
                Interval liN = new Interval(0, o_factor);
                //linear length along factor
                double l = trimH.GetLength(liN);
                //linear length of total curve for computing weighted difference
                double oldmin = 0;
                double oldmax = trimH.GetLength();
                double newmin = 0;
                double newmax = 1;
                double weightlength = newmin + (l - oldmin) * (newmax - newmin) / (oldmax - oldmin);
                o_factor = weightlength;
            }
            else
            {
                // Unweighted: the factor is read as a fraction of the trimmed length.
                twPt = trimH.PointAtNormalizedLength(o_factor);
            }
            //plane between planes
            if (o_quat)
            {
                //quat algorithm
                Plane xA = new Plane(o_planeA);
                Plane xB = new Plane(o_planeB);
                Plane xAA = new Plane(xA);
                double angle = 0;
                Vector3d axis = new Vector3d();
                Quaternion.Rotation(xA, xB).GetRotation(out angle, out axis);
                // Angles above pi are wrapped to their negative equivalent so the tween turns the
                // short way round.
                angle = angle > Math.PI ? angle - (2 * Math.PI) : angle;
                xAA.Rotate(o_factor * angle, axis, xAA.Origin);
                Plane twAPl = new Plane(twPtA, xAA.XAxis, xAA.YAxis);
                // Only the rotated axes are kept; the plane is rebuilt with its origin at the
                // curve point twPt.
                Plane twPln = new Plane(twPt, twAPl.XAxis, twAPl.YAxis);
                twPl = twPln;
            }
            else
            {
                //algorithm to tween and correct frame between components of plane
                //tween X
                Vector3d XA = o_planeA.XAxis;
                Vector3d XB = o_planeB.XAxis;
                // The X and Y axes are blended linearly by the possibly reweighted factor.
                Vector3d twX = (XB - XA) * o_factor;
                Vector3d twXN = (XA + twX);
                //tween Y
                Vector3d YA = o_planeA.YAxis;
                Vector3d YB = o_planeB.YAxis;
                Vector3d twY = (YB - YA) * o_factor;
                Vector3d twYN = (YA + twY);
                //prelim tween plane
                Plane twPlN = new Plane(twPtA, twXN, twYN);
                //correct Y for tween at center and upright framing
                twYN.Unitize();
                twPlN.YAxis.Unitize();
                // Takes the midpoint of the unit blended Y and the constructor's perpendicular Y,
                // then rotates the frame so its Y points along that midpoint.
                Vector3d twN = (twYN - twPlN.YAxis) * 0.5;
                Vector3d YAxN = twPlN.YAxis + twN;
                twPlN.Transform(Transform.Rotation(twPlN.YAxis, YAxN, twPtA));
                // As in the quaternion path, only the axes carry over and the origin becomes the
                // curve point twPt.
                twPl = new Plane(twPt, twPlN.XAxis, twPlN.YAxis);
            }
            DA.SetData(0, twPl);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwn2PlnsCrvIcon;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this fixed GUID.
            get { return new Guid("84300180-bab7-4654-b2a5-91a01b062bec"); }
        }
    }
}
