/*
 * Moves the seam of each input curve to the spot where it comes closest to a single guide curve,
 * and can snap that spot to the nearest corner instead. It outputs the curves, the seam points and
 * a closed flag for each curve. SolveInstance walks the curve list once. For each curve it saves
 * the parameter range, finds the closest point pair between the curve and the guide, and picks a
 * parameter: either that closest point or the CornerPts corner nearest to it. It then records the
 * point at that parameter, moves the seam there and restores the saved range. The three output
 * lists stay index-aligned with the input list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Braravel;
using Rhino.Collections;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class CurveAlignCurveSeams : GH_Component
    {
        public CurveAlignCurveSeams() : base("Curve Align Curve Seams", "CrvAliCrvSeams",
            "Align the seams for a set of closed curves along a guide curve with the option of snapping to corners, if curve is not closed it will output with no change.",
            "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of closed curves to align seams of", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide", "G", "Guide curve to align the seams along", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Snap", "S", "If curve has corners, snap the aligned seam to the closest corner or kink", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Aligned", "A", "Resulting curves with aligned seams", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Points at the aligned curve seams", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if curve is closed with an aligned seam, False if curve is opened", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curveSet = new List<Curve>();
            DA.GetDataList(0, curveSet);

            GH_Curve guideCurve = null;
            // Without a valid guide the component stops here and sets no outputs.
            if (!DA.GetData(1, ref guideCurve)) { return; }
            if (!guideCurve.IsValid) { return; }
            Curve guiderCurve = null;
            guideCurve.CastTo(out guiderCurve);

            // Reads the guide input again, this time straight into a Curve, after the cast just
            // above.
            DA.GetData(1, ref guiderCurve);

            bool snap = false;
            DA.GetData(2, ref snap);

            //Remember the curve domains so they can be reset at the end of the component
            List<Interval> curveDomains = new List<Interval>();
            for (int i = 0; i < curveSet.Count; i++)
            {
                Interval curveDomain = curveSet[i].Domain;
                curveDomains.Add(curveDomain);
            }

            List<Point3d> alignedCurvePts = new List<Point3d>();
            List<double> closestGuideCurveParams = new List<double>();

            //Test if curves are closed and warn otherwise
            List<bool> closedCrvBool = new List<bool>();
            // One pass handles every curve. An open curve still goes through the closest-point
            // search and the seam step, and its entry in the Result list is false.
            for (int i = 0; i < curveSet.Count; i++)
            {
                if (curveSet[i].IsClosed)
                {
                    closedCrvBool.Add(true);
                }
                else
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve set includes open curves, open curves do not have a seam so they will not be adjusted.");
                    closedCrvBool.Add(false);
                }

                double curveParameter = 0.0;
                Point3d closestAlignedCurvePt = new Point3d();
                Point3d closestGuideCurvePt = new Point3d();

                // ClosestPoints returns the pair of points, one on this curve and one on the
                // guide, that lie nearest each other. Only the point on this curve is used below.
                curveSet[i].ClosestPoints(guiderCurve, out closestAlignedCurvePt, out closestGuideCurvePt);

                // Corners are computed for every curve, even when snapping is off.
                List<Point3d> curveCornerPts = CornerPts(curveSet[i]);

                // A curve with fewer than two corner points, such as a circle with none, falls
                // through to the plain closest point.
                if (snap && curveCornerPts.Count > 1) //This if statement forces the alignment to a curve corner if snap is enabled and the curve has corners, which will effect the "straight" alignments in some circumstances
                {
                    Point3dList curveCornerPtsList = new Point3dList(curveCornerPts);
                    // ClosestIndex picks the corner nearest the point found against the guide, not
                    // the corner nearest the guide itself. For example, if a square's closest
                    // point is the middle of one side, the two corners at the ends of that side
                    // are equally near.
                    int closestIdx = curveCornerPtsList.ClosestIndex(closestAlignedCurvePt);

                    // CornerPts returns points only, and it works on a copy that may have been
                    // reversed. So the chosen corner is projected back onto this curve to get its
                    // parameter here.
                    curveSet[i].ClosestPoint(curveCornerPtsList[closestIdx], out curveParameter);
                }
                else //This aligns to the closest point
                {
                    curveSet[i].ClosestPoint(closestAlignedCurvePt, out curveParameter);
                }



                // The seam point is taken before the seam moves, at the chosen parameter, so it
                // lies where the new start will be.
                alignedCurvePts.Add(curveSet[i].PointAt(curveParameter));

                curveSet[i].ChangeClosedCurveSeam(curveParameter);

                // Restoring the saved interval puts each output curve back on its input parameter
                // range after the seam move.
                curveSet[i].Domain = curveDomains[i];

            }

            DA.SetDataList(0, curveSet);
            DA.SetDataList(1, alignedCurvePts);
            DA.SetDataList(2, closedCrvBool);

        }

        /// <summary>
        /// Returns the points where the curve's tangent breaks: C1 locus discontinuities whose
        /// tangents on either side are neither parallel nor antiparallel. An open curve also gets
        /// its start and end points. It works on a duplicate, so the input curve is left as it is.
        /// </summary>
        public List<Point3d> CornerPts(Curve curve)
        {
            List<Point3d> points = new List<Point3d>();
            Curve crv = curve.DuplicateCurve();

            // In RhinoCommon, Reverse also negates the domain, so a range such as -4 to 0 on the
            // copy becomes 0 to 4. The direction of the copy flips, but the corner points in space
            // stay the same.
            if (crv.Domain.T0 < 0)
            {
                crv.Reverse();
            }

            double t0 = crv.Domain.Min;
            double t1 = crv.Domain.Max;
            double t_i = t0;
            // Parameter offset used for the two tangent samples taken either side of each
            // discontinuity.
            double tol = 1e-08;
            Continuity continuityType = Continuity.C1_locus_continuous;

            if (!crv.IsClosed)
            {
                points.Add(crv.PointAt(t0));
            }

            // Each discontinuity found becomes the new search start, so the loop moves forward
            // until none is left or t0 reaches t1.
            while (t0 < t1 && crv.GetNextDiscontinuity(continuityType, t0, t1, out t_i))
            {
                t0 = t_i;
                if (t_i < t1 || crv.IsClosed)
                {
                    // Tangents are sampled a tolerance either side of t_i; the modulo by the domain
                    // length wraps a sample for a closed curve, e.g. t_i = 0 on a domain 0 to 4
                    // gives just under 4.
                    Vector3d t_i_tangentBefore = crv.TangentAt(crv.Domain.Min + (t_i - tol - crv.Domain.Min + crv.Domain.Length) % crv.Domain.Length);
                    Vector3d t_i_tangentAfter = crv.TangentAt(crv.Domain.Min + (t_i + tol - crv.Domain.Min) % crv.Domain.Length);

                    // VectorAngle > 0 drops identical tangents. IsParallelTo == 0 keeps only pairs
                    // that are neither parallel (1) nor antiparallel (-1), so a cusp where the
                    // curve turns straight back is not counted.
                    if (Vector3d.VectorAngle(t_i_tangentBefore, t_i_tangentAfter) > 0 && (t_i_tangentBefore.IsParallelTo(t_i_tangentAfter)) == 0)
                    {
                        points.Add(crv.PointAt(t_i));
                    }
                }
                else
                {
                    // For an open curve, a discontinuity at t1 is its end point, and it is added
                    // without a tangent test.
                    points.Add(crv.PointAt(t_i));
                }

            }

            return points;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfAliCrvSeamsCrvIcon;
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
            get
            {
                // Grasshopper identifies the component by this GUID in saved definitions, so
                // changing it breaks existing files that use it.
                return new Guid("4b8112b4-4942-4446-abc3-a65c19967b0a");
            }
        }

    }
}
