/*
 * Moves the seam of one closed curve to the corner nearest a reference point. The reference is the
 * optional guide point, or else the curve's current start. The component outputs the curve, the
 * seam point and whether a corner seam was set. SolveInstance checks closedness, calls CornerPts
 * to list the tangent breaks and picks the nearest with Point3dList.ClosestIndex. It then projects
 * that corner back for a parameter, moves the seam and restores the original parameter range. Open
 * curves and curves with fewer than two corner points pass through unchanged, reporting their
 * start point and false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Braravel.Properties;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Curve._6_Curve
{
    public class SeamToCurveCorner_OBSOLETE : GH_Component
    {
        public SeamToCurveCorner_OBSOLETE() : base("Seam To Curve Corner", "Seam2CrvCorn", "Adjust the seam of a closed curve with corners so that the seam is on the closest corner from the initial seam location (or optionally from a guide point), if curve is not closed or has no corners it will output with no change.", "Braravel", "Curve") { } //While this component works as intended, it is largely obsolete and limited by the other component "Curve Align Curve Seams". The converse of this is that curve align can't change the seam point on each curve to something besides the closest curve corner, which this component achieves. 

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Despite the name Curves, this input takes one curve per solve.
            pManager.AddCurveParameter("Curves", "C", "Closed curve with corners to adjust the seam of", GH_ParamAccess.item);
            pManager.AddPointParameter("Guide", "G", "Optional guide point to find the closest corner to (will override the initial seam location)", GH_ParamAccess.item);
            pManager[1].Optional = true;
            }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Adjusted", "A", "Resulting curve with seam adjusted to the closest corner", GH_ParamAccess.item);
            pManager.AddPointParameter("Points", "P", "Point at the curve seam adjusted to the closest corner", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if curve is closed with a seam at a corner, False if curve is opened or does not have corners", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve curveGH = null;
            Curve curve = null;
            if (!DA.GetData(0, ref curveGH)) { return; }
            if (!curveGH.IsValid) { return; }
            curveGH.CastTo(out curve);
            DA.GetData(0, ref curve);


            Point3d guidePoint = new Point3d();
            // First read of the guide point. The same call is repeated below to test whether a
            // point was given.
            DA.GetData(1, ref guidePoint);

            // Saved so the range can be put back after ChangeClosedCurveSeam.
            Interval originalDomain = curve.Domain;

            Point3d seamPoint = new Point3d();
            bool validResult = false;
            if (curve.IsClosed)
            {
                Point3d defaultPoint = new Point3d();
                // Read again only for its return value, which is true when the optional guide has
                // data. That value decides the reference point.
                bool guidePointExists = DA.GetData(1, ref guidePoint);
                if (guidePointExists)
                {
                    defaultPoint = guidePoint;
                }
                else
                {
                    // Without a guide, the reference is the current seam. The seam therefore moves
                    // to the corner nearest where it already is, and stays put if it already sits
                    // on a corner.
                    defaultPoint = curve.PointAtStart;
                }

                List<Point3d> cornerPts = CornerPts(curve);

                // Fewer than two corner points counts as no corners; a circle, for example, gives
                // none.
                if (cornerPts.Count > 1)
                {
                    
                    validResult = true;
                    double closestCornerRemap = 0;

                    Point3dList curveCornerPts = new Point3dList(cornerPts);
                    int closestIdx = curveCornerPts.ClosestIndex(defaultPoint);

                    double closestParam;
                    // CornerPts returns points only, so the chosen corner is projected back onto
                    // the curve to get the parameter for the new seam.
                    curve.ClosestPoint(curveCornerPts[closestIdx], out closestParam);

                    closestCornerRemap = closestParam;

                    // Taken before the seam change, at the chosen parameter, which is where the
                    // new start will be.
                    seamPoint = curve.PointAt(closestCornerRemap);

                    curve.ChangeClosedCurveSeam(closestCornerRemap);

                    // Puts the curve back on its input parameter range after the seam move.
                    curve.Domain = originalDomain;
                }

                else
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve does not have corners so the seam will not be adjusted.");
                    validResult = false;
                    // The start point is reported so the Points output still has a value when the
                    // seam is left alone.
                    seamPoint = curve.PointAtStart;

                }

            }

            else
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve is open, open curves do not have a seam so it will not be adjusted.");
                validResult = false;
                seamPoint = curve.PointAtStart;
            }

            DA.SetData(0, curve);
            DA.SetData(1, seamPoint);
            DA.SetData(2, validResult);
        }

        /// <summary>
        /// Lists the points where the curve's tangent breaks, plus the start and end for an open
        /// curve. It steps through C1 locus discontinuities and keeps those whose tangents just
        /// before and after are neither parallel nor antiparallel. Unlike the version in
        /// CurveAlignCurveSeams, it reads the given curve directly, with no duplicate and no
        /// reversal.
        /// </summary>
        public List<Point3d> CornerPts(Curve curve)
        {
            List<Point3d> points = new List<Point3d>();

            double t0 = curve.Domain.Min;
            double t1 = curve.Domain.Max;
            double t_i = t0;
            double tol = 1e-08;
            Continuity continuityType = Continuity.C1_locus_continuous;

            if (!curve.IsClosed)
            {
                points.Add(curve.PointAt(t0));
            }

            // Each discontinuity found becomes the next search start, so the loop moves forward
            // until none remains or t0 reaches t1.
            while (t0 < t1 && curve.GetNextDiscontinuity(continuityType, t0, t1, out t_i))
            {
                t0 = t_i;
                if (t_i < t1 || curve.IsClosed)
                {
                    // Tangents a tolerance each side of t_i; the modulo by the domain length wraps the samples
                    // around a closed curve's seam.
                    Vector3d t_i_tangentBefore = curve.TangentAt(curve.Domain.Min + (t_i - tol - curve.Domain.Min + curve.Domain.Length) % curve.Domain.Length);
                    Vector3d t_i_tangentAfter = curve.TangentAt(curve.Domain.Min + (t_i + tol - curve.Domain.Min) % curve.Domain.Length);

                    // VectorAngle > 0 drops identical tangents. IsParallelTo == 0 rejects parallel
                    // (1) and antiparallel (-1) pairs, so a cusp that turns straight back is not
                    // kept.
                    if (Vector3d.VectorAngle(t_i_tangentBefore, t_i_tangentAfter) > 0 && (t_i_tangentBefore.IsParallelTo(t_i_tangentAfter)) == 0)
                    {
                        points.Add(curve.PointAt(t_i));
                    }
                }
                else
                {
                    // For an open curve, the end point at t1 is added without a tangent test.
                    points.Add(curve.PointAt(t_i));
                }

            }

            return points;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfSeam2CrvCornIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden; //This component is largely obsolete
            }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so changing
            // it breaks existing files that use it.
            get { return new Guid("702ba2d8-079b-4ac4-b749-7c4a37696db4"); }
        }

    }
}
