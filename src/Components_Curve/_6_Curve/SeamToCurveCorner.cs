/*
 * Moves the seam of a closed curve onto the corner nearest a reference point, which is the guide
 * point when given and the current seam otherwise. SolveInstance gets corner positions from
 * CornerPts and picks the nearest by straight-line distance. It finds that corner's parameter on
 * the curve with ClosestPoint, changes the seam there, and restores the original domain. Open
 * curves and curves with fewer than two corners are returned as they came, with their start point
 * and a false result.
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
    public class SeamToCurveCorner : GH_Component
    {
        public SeamToCurveCorner()
            : base("Seam To Curve Corner", "Seam2CrvCorn", "Adjust the seam of a closed curve with corners so that the seam is on the closest corner from the initial seam location (or optionally from a guide point), if curve is not closed or has no corners it will output with no change.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Closed curve with corners to adjust the seam of", GH_ParamAccess.item);
            pManager.AddPointParameter("Guide", "G", "Optional guide point to find the closest corner to (will override the initial seam location)", GH_ParamAccess.item);

            // With no guide, the curve's current start point is the reference.
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Adjusted", "A", "Resulting curve with seam adjusted to the closest corner", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P", "Point at the curve seam adjusted to the closest corner", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if curve is closed with a seam at a corner, False if curve is opened or does not have corners", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get input 
            GH_Curve ghcurve = null;
            if (!DA.GetData(0, ref ghcurve) || !ghcurve.IsValid)
                return;

            Curve curve = null;
            ghcurve.CastTo(out curve);

            DA.GetData(0, ref curve);

            Point3d guide = Point3d.Unset;
            DA.GetData(1, ref guide);

            // Store domain of curve
            Interval normDom = curve.Domain;

            Point3d output = new Point3d();

            bool checkSeam = false;
            if (curve.IsClosed)
            {
                Point3d guideGiven = Point3d.Unset;
                // The return value of GetData shows whether the guide input holds data.
                bool guideFound = DA.GetData(1, ref guideGiven);
                
                Point3d tmpGuide = Point3d.Unset;
                if (guideFound == true)
                {
                    tmpGuide = guideGiven;
                }
                else
                {
                    tmpGuide = curve.PointAtStart;
                }

                List<Point3d> corners = CornerPts(curve);

                // A single corner is not enough to snap. The curve is then left unchanged with a
                // remark.
                if (corners.Count > 1)
                {
                    checkSeam = true;
                    double newSeam = 0.0;
                    Point3dList cornersPL = new Point3dList(corners);
                    // Example: for a square whose upper right corner is nearest the guide, that
                    // corner is chosen as the new seam.
                    int closestCorner = cornersPL.ClosestIndex(tmpGuide);

                    double parameter2;
                    // The corner was found on a duplicate that may have been reversed, so its
                    // parameter is recomputed on the original curve from its position.
                    curve.ClosestPoint(cornersPL[closestCorner], out parameter2);
                    newSeam = parameter2;

                    // The output point is taken before the seam changes, while the parameter still
                    // refers to the corner.
                    output = curve.PointAt(newSeam);

                    curve.ChangeClosedCurveSeam(newSeam);
                    curve.Domain = normDom;

                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve does not have corners so the seam will not be adjusted.");

                    checkSeam = false;
                    output = curve.PointAtStart;
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Curve is open, open curves do not have a seam so it will not be adjusted.");

                checkSeam = false;
                output = curve.PointAtStart;
            }

            // The curve is output whether or not its seam moved; the Result output says which.
            DA.SetData(0, curve);
            DA.SetData(1, output);
            DA.SetData(2, checkSeam);
        }

        /// <summary>
        /// Method to find the corner points of a curve at its tangency discontinuities
        /// </summary>
        public List<Point3d> CornerPts(Curve curve)
        {
            // initialize list of corner points to be returned by method
            List<Point3d> corners = new List<Point3d>();

            // Corners are searched on a copy so the input curve is not reversed. A domain that
            // starts below zero is reversed.
            Curve duplicateCrv = curve.DuplicateCurve();
            if (duplicateCrv.Domain.T0 < 0.0)
            {
                duplicateCrv.Reverse();
            }

            // initialize domain of the curve
            double startParam = duplicateCrv.Domain.Min;
            double endParam = duplicateCrv.Domain.Max;

            // initialize discontinuity detection
            double nextParam = startParam;
            // testT is the parameter offset on each side of a break at which tangents are sampled.
            double testT = 0.00000001;
            // Locus continuity also checks the end of a closed curve, so the seam itself can be
            // tested as a corner.
            Continuity continuityType = Continuity.C1_locus_continuous;


            // if curve is open add the starting point to the list of corners/divides
            if (!duplicateCrv.IsClosed)
            {
                corners.Add(duplicateCrv.PointAt(startParam));
            }

            // Each break found becomes the new search start. The loop ends at the domain end or
            // when no break remains.
            while (startParam < endParam && duplicateCrv.GetNextDiscontinuity(continuityType, startParam, endParam, out nextParam))
            {
                startParam = nextParam;

                // On an open curve, a break at the domain end adds the end point without a tangent
                // test.
                if (nextParam < endParam || duplicateCrv.IsClosed)
                {

                    // Wrapping the offset from the domain start by the domain length maps a sample
                    // past either end back into the domain, so the seam corner of a closed curve is
                    // compared with the tangent on its other side.
                    Vector3d v1 = duplicateCrv.TangentAt(duplicateCrv.Domain.T0 + (nextParam - testT - duplicateCrv.Domain.T0 + duplicateCrv.Domain.Length) % duplicateCrv.Domain.Length);

                    // Example: with domain [0,4] and the seam reported at 4, v1 is sampled at 4 -
                    // 1e-8 and v2 at (4 + 1e-8) % 4 = 1e-8, on the far side of the seam.
                    Vector3d v2 = duplicateCrv.TangentAt(duplicateCrv.Domain.T0 + (nextParam + testT - duplicateCrv.Domain.T0) % duplicateCrv.Domain.Length);

                    double ang = Vector3d.VectorAngle(v1, v2);
                    // Only tangent changes that are neither parallel nor opposite within the
                    // library's angle tolerance count as corners.
                    if (ang > 0 && v1.IsParallelTo(v2) == 0)
                    {
                        corners.Add(duplicateCrv.PointAt(nextParam));
                    }

                }
                else
                {
                    corners.Add(duplicateCrv.PointAt(nextParam));
                }
            }
            return corners;
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfSeam2CrvCornIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // This component is placed in the sixth toolbar section instead of being hidden.
                return GH_Exposure.senary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("1296c260-aff7-4fc7-87ff-a46cabfcae53");
            }
        }
    }
}
