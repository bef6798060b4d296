/*
 * Computes one plane for a single index-based factor between two consecutive planes of a list, and
 * this copy is hidden from the toolbar. The factor selects a pair of planes and a local fraction.
 * Orientation is blended between those two planes, either by quaternion rotation or by axis
 * blending, around a temporary origin on the straight line between them. The final plane keeps
 * those axes but is moved onto the curve piece trimmed between the two projected origins, at the
 * same fraction of that piece's length.
 */
using System;
using Rhino.Geometry;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace Braravel.Components.Components_Plane._3_Plane
{
    public class TweenThroughPlanesOnCurve_OBSOLETE : GH_Component
    {
        public TweenThroughPlanesOnCurve_OBSOLETE() : base("Tween Through Planes On Curve", "TwnThruPlnsCrv", "Tween through a set of planes on a curve, if plane origins are not on the curve they will be pulled to it.", "Braravel", "Plane") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween plane on", GH_ParamAccess.item);
            // The factor is always index-based here: 2.5 means halfway between planes 2 and 3.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + System.Environment.NewLine + System.Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + System.Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, numbers between the plane index numbers will be the corresponding tweens." + System.Environment.NewLine + System.Environment.NewLine + "For instance:" + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on curve", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Plane> o_planes = new List<Plane>();
            DA.GetDataList(0, o_planes);

            Grasshopper.Kernel.Types.GH_Curve o_goocurve = null;
            // Ends the solve with no output when no curve arrives or the curve fails its validity
            // check.
            if (!DA.GetData(1, ref o_goocurve) || !o_goocurve.IsValid) { return; }

            Curve o_curve = null;
            o_goocurve.CastTo(out o_curve);
            DA.GetData(1, ref o_curve);

            double o_factor = 0;
            DA.GetData(2, ref o_factor);

            bool o_quat = false;
            DA.GetData(3, ref o_quat);

            // Exactly one plane is reported as an error and produces no output.
            if (o_planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            }
            else
            {
                Plane twPl = new Plane();
                int i = 0;
                double fac = 0;
                // Values at or below 0 clamp to the first plane. Values at or above Count-1 clamp
                // to the end of the last segment, which keeps i + 1 a valid index.
                if (o_factor <= 0)
                {
                    i = 0;
                    fac = 0;
                }
                else if (o_factor >= o_planes.Count - 1)
                {
                    i = o_planes.Count - 2;
                    fac = 1;
                }
                else
                {
                    i = (int)Math.Floor(o_factor);
                    fac = o_factor % 1;
                }

                Point3d twPt = new Point3d();
                Point3d ptA = o_planes[i].Origin;
                Point3d ptB = o_planes[i + 1].Origin;
                // Linear interpolation between the two origins; this point only anchors the
                // intermediate frame, because the output is later moved onto the curve.
                Vector3d twV = (ptB - ptA) * fac;

                twPt = ptA + twV;
                //plane between planes
                if (o_quat)
                {
                    Plane xA = new Plane(o_planes[i]);
                    Plane xB = new Plane(o_planes[i + 1]);

                    Plane xAA = new Plane(xA);

                    double angle = 0;
                    Vector3d axis = new Vector3d();
                    Quaternion.Rotation(xA, xB).GetRotation(out angle, out axis);
                    // Wraps angles above pi to their negative counterpart so the rotation goes the
                    // shorter way round.
                    angle = angle > Math.PI ? angle - (2 * Math.PI) : angle;

                    xAA.Rotate(fac * angle, axis, xAA.Origin);
                    Plane twAPl = new Plane(twPt, xAA.XAxis, xAA.YAxis);
                    twPl = twAPl;
                }
                else
                {
                    //tween X
                    Vector3d XA = o_planes[i].XAxis;
                    Vector3d XB = o_planes[i + 1].XAxis;
                    Vector3d twX = (XB - XA) * fac;
                    Vector3d twXN = (XA + twX);
                    //tween Y
                    Vector3d YA = o_planes[i].YAxis;
                    Vector3d YB = o_planes[i + 1].YAxis;
                    Vector3d twY = (YB - YA) * fac;
                    // The X and Y axes are blended linearly by the same fraction before being
                    // combined into a frame.
                    Vector3d twYN = (YA + twY);

                    //prelim tween plane
                    Plane twPlN = new Plane(twPt, twXN, twYN);

                    //correct Y for tween at center and upright framing

                    twYN.Unitize();
                    twPlN.YAxis.Unitize();

                    // The constructor has made Y perpendicular to X, so the frame is rotated until
                    // its Y lies halfway toward the blended Y.
                    Vector3d twN = (twYN - twPlN.YAxis) * 0.5;
                    Vector3d YAxN = twPlN.YAxis + twN;

                    twPlN.Transform(Transform.Rotation(twPlN.YAxis, YAxN, twPt));

                    twPl = twPlN;
                }

                //curve tween

                double parA;
                double parB;

                o_curve.ClosestPoint(ptA, out parA);
                o_curve.ClosestPoint(ptB, out parB);

                // If plane A projects after plane B, the curve is reversed so the trim runs from A
                // to B. The parameters are then read again because reversal changes them.
                if (parA > parB)
                {
                    o_curve.Reverse();
                }

                double parAN;
                double parBN;


                o_curve.ClosestPoint(ptA, out parAN);
                o_curve.ClosestPoint(ptB, out parBN);

                // The trim keeps its own domain, which is fine here because
                // PointAtNormalizedLength works on length fractions rather than parameters.
                Curve trim = o_curve.Trim(parAN, parBN);

                Point3d p = trim.PointAtNormalizedLength(fac);
                // Combines the curve point with the tweened axes; the temporary origin twPt is
                // dropped at this step.
                Plane twPln = new Plane(p, twPl.XAxis, twPl.YAxis);

                DA.SetData(0, twPln);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruPlnsCrvIcon;
            }
        }

        /// <summary>
        /// hidden keeps the component out of the toolbar, while its GUID still lets existing
        /// definitions load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid
        {
            get { return new Guid("346d6500-aed1-4b87-b05d-d49fef463d09"); }
        }
    }
}
