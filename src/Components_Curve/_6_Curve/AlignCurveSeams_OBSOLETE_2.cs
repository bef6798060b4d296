/*
 * Aligns the seams of a list of curves so each one starts as close as possible to a common start
 * point, with an option to snap the seam to a corner. SolveInstance first picks the start point:
 * the first curve's start by default, the point at the Seam parameter on that curve if Seam is
 * given, or the guide point if one is given. It then walks the curves in order and finds, for each
 * one, the parameter nearest the start point, or with Snap on, the parameter of the curve's corner
 * nearest that point as found by CornerPts. In iterative mode each found point becomes the start
 * point for the next curve. Only after every parameter is found are the seams moved, and each
 * curve's original domain is then put back.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_Curve._6_Curve
{
    public class AlignCurveSeams_OBSOLETE_2 : GH_Component
    {
        public AlignCurveSeams_OBSOLETE_2()
            : base("Align Curve Seams", "AliCrvSeams", "Iteratively or non-iteratively align the seams for a set of closed curves starting from the first curve in the set (or optionally from a guide start point) with the option of snapping to corners, if curve is not closed it will output with no change.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of closed curves to align seams of", GH_ParamAccess.list);
            pManager.AddPointParameter("Guide", "G", "Optional guide point for the start of the seam alignment (will override the seam location of the first curve in the set)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Seam", "t", "Parameter to adjust the seam of the first curve in the set (unless a guide point is used)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Snap", "S", "If curve has corners, snap the aligned seam to the closest corner", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Iterative", "I", "If True, each curves seam is aligned in progression to the adjusted seam of the previous curve in the set" + Environment.NewLine + "If False, each curves seam is aligned directly to the first curves seam or to the optional guide start point", GH_ParamAccess.item, true);

            // Guide and Seam may be left empty. SolveInstance tests whether each one holds data to
            // decide how the start point is chosen.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Aligned", "A", "Resulting curves with aligned seams", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Points at the aligned curve seams", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if curve is closed with an aligned seam, False if curve is opened", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> crvSet = new List<Curve>();
            DA.GetDataList(0, crvSet);

            Point3d guide = Point3d.Unset;
            DA.GetData(1, ref guide);

            double seam = 0.0;
            DA.GetData(2, ref seam);

            bool snap = false;
            DA.GetData(3, ref snap);

            bool iter = false;
            DA.GetData(4, ref iter);

            // Domains are saved before any seam moves, so the second loop can give each curve back
            // its original parameter range after ChangeClosedCurveSeam.
            List<Interval> domSet = new List<Interval>();
            for (int i = 0; i < crvSet.Count; i++)
            {
                Interval dom = crvSet[i].Domain;
                domSet.Add(dom);
            }

            List<Point3d> points = new List<Point3d>();
            List<double> parameters = new List<double>();
            List<bool> isClosedList = new List<bool>();

            // The guide is applied after the seam, so a guide point overrides a Seam value. The
            // Seam value is read as a parameter in the first curve's own domain.
            Point3d startPt = crvSet[0].PointAtStart;
            bool seamGiven = DA.GetData(2, ref seam);
            bool guideGiven = DA.GetData(1, ref guide);
            if (seamGiven)
            {
                startPt = crvSet[0].PointAt(seam);
            }
            if (guideGiven)
            {
                startPt = guide;
            }

            for (int i = 0; i < crvSet.Count; i++)
            {
                // An open curve still gets a parameter and a point. It is flagged false in the
                // Result output and a remark is added.
                if (crvSet[i].IsClosed)
                {
                    isClosedList.Add(true);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve set includes open curves, open curves do not have a seam so they will not be adjusted.");
                    
                    isClosedList.Add(false);
                }

                double parameter = 0.0;
                // Snapping needs at least two corners. With one corner or none, the seam falls
                // back to the point on the curve closest to the start point.
                List<Point3d> corners = CornerPts(crvSet[i]);
                if (snap && corners.Count > 1)
                {
                    Point3dList cornerPL = new Point3dList(corners);
                    // The nearest corner is picked by straight-line distance. ClosestPoint then
                    // turns that corner back into a parameter on this curve.
                    int closestCorner = cornerPL.ClosestIndex(startPt);
                    double parameter2;
                    crvSet[i].ClosestPoint(cornerPL[closestCorner], out parameter2);
                    parameter = parameter2;
                }
                else
                {
                    double parameter3;
                    crvSet[i].ClosestPoint(startPt, out parameter3);
                    parameter = parameter3;
                }
                // The point and the parameter both come from the curve before its seam is changed,
                // so they refer to the same location.
                points.Add(crvSet[i].PointAt(parameter));
                parameters.Add(parameter);

                // Iterative mode carries this curve's seam point forward as the start point for
                // the next curve. Without it, startPt keeps its first value and every curve is
                // matched to that same point.
                if (iter)
                {
                    startPt = crvSet[i].PointAt(parameter);
                }

            }

            // Seams change only once all parameters are known. Right after each change the saved
            // domain is reassigned, so each output curve keeps its input parameter range.
            for (int i = 0; i < crvSet.Count; i++)
            {
                crvSet[i].ChangeClosedCurveSeam(parameters[i]);
                crvSet[i].Domain = domSet[i];
            }

            // The three outputs are parallel lists in input order, with one entry per curve.
            DA.SetDataList(0, crvSet);
            DA.SetDataList(1, points);
            DA.SetDataList(2, isClosedList);
        }

        /// <summary>
        /// Method to find the corner points of a curve at its tangency discontinuities
        /// </summary>
        public List<Point3d> CornerPts(Curve curve)
        {

            // initialize list of corner points to be returned by method
            List<Point3d> corners = new List<Point3d>();

            // initialize domain of the curve
            double startParam = curve.Domain.Min;
            double endParam = curve.Domain.Max;

            // initialize discontinuity detection
            double nextParam = startParam;
            // testT is the parameter offset on each side of a break at which tangents are sampled.
            double testT = 0.00000001;
            // Locus continuity also checks the end of a closed curve, so the seam itself can be
            // reported and then tested as a corner.
            Continuity continuityType = Continuity.C1_locus_continuous;

            // if curve is open add the starting point to the list of corners/divides
            if (!curve.IsClosed)
            {
                corners.Add(curve.PointAt(startParam));
            }

            // Each break found becomes the new search start, so the loop moves along the domain.
            // It stops at the domain end or when no break remains.
            while (startParam < endParam && curve.GetNextDiscontinuity(continuityType, startParam, endParam, out nextParam))
            {
                startParam = nextParam;

                // Interior breaks, and on a closed curve a break at the domain end, are tested by
                // comparing tangents. On an open curve a break reported at the end adds the end
                // point directly, matching the start point added above.
                if (nextParam < endParam || curve.IsClosed)
                {

                    // Adding the domain length before the modulo wraps a sample before the domain
                    // start around to the end, so a seam corner on a closed curve is tested against
                    // the tangent at its other side; samples are taken relative to the domain
                    // start so the wrap holds for any domain.
                    Vector3d v1 = curve.TangentAt(curve.Domain.Min + (nextParam - testT - curve.Domain.Min + curve.Domain.Length) % curve.Domain.Length);

                    // Example: on a closed curve with domain [0,10] and a break reported at 10, v1
                    // is sampled at 10 - 1e-8 and v2 at (10 + 1e-8) % 10 = 1e-8, just past the
                    // start.
                    Vector3d v2 = curve.TangentAt(curve.Domain.Min + (nextParam + testT - curve.Domain.Min) % curve.Domain.Length);

                    double ang = Vector3d.VectorAngle(v1, v2);
                    // A break counts as a corner only if the tangents differ and are neither
                    // parallel nor opposite within the library's angle tolerance. A pure reversal
                    // of direction is therefore not recorded.
                    if (ang > 0 && v1.IsParallelTo(v2) == 0)
                    {
                        corners.Add(curve.PointAt(nextParam));
                    }

                }
                else
                {
                    corners.Add(curve.PointAt(nextParam));
                }
            }
            // Points are returned in the order they are found along the domain. Callers use only
            // their positions.
            return corners;
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfAliCrvSeamsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("7b3415a2-06be-417f-9909-163236c5dfce");
            }
        }
    }
}
