/*
 * Hidden Grasshopper component that maps each global tween factor onto a point list laid along a
 * curve and returns the matching point on the curve. The first loop splits every factor into a
 * segment index and a fraction, clamped to the list's range. The second loop projects the two
 * points bounding that segment onto the curve, trims between them and evaluates the fraction by
 * arc length. Output holds one point per factor, in factor order.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Point._2_Point
{
    public class TweenThroughPointsOnCurve_OBSOLETE_2 : GH_Component
    {
        public TweenThroughPointsOnCurve_OBSOLETE_2() : base("Tween Through Points On Curve", "TwnThruPtsCrv", "Tween through a set of points on a curve, if points are not on the curve they will be pulled to it.", "Braravel", "Point") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween point on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", $@"Tween factor (0.0 = Point at index 0, Index number of last point = Point at last index)

The tween factor range from one point to the next point in the list is:
Index number of a point = the point at that index, Index number of the next point = the next point in the list, numbers between the point index numbers will be the corresponding tweens.

For instance:
A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.", GH_ParamAccess.list, 0.5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pointsCurve = new List<Point3d>();
            DA.GetDataList(0, pointsCurve);
            GH_Curve gh_crv = null;
            if (!DA.GetData(1, ref gh_crv)) { return; }
            if (!gh_crv.IsValid) { return; }
            Curve crv = null;
            gh_crv.CastTo(out crv);
            DA.GetData(1, ref crv);
            List<double> factorCurve = new List<double>();
            DA.GetDataList(2, factorCurve);

            List<Point3d?> tweensList = new List<Point3d?>();


            // No points gives no output; a single point gives only a warning and no output, since
            // no segment exists.
            if (pointsCurve.Count == 0) { return; }
            if (pointsCurve.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
                return;
            }
            Point3d tween = new Point3d();

            List<int> pointVal = new List<int>();
            List<double> factors = new List<double>();

            // Factors at or below 0 map to segment 0 fraction 0, factors at or above the last
            // index map to segment Count − 2 fraction 1, and all others to floor and remainder;
            // with 5 points, 2.5 gives segment 2 fraction 0.5, 7 gives segment 3 fraction 1 and −1
            // gives segment 0 fraction 0.
            for (int i = 0; i < factorCurve.Count; i++)
            {
                int testValPoints = 0;
                double testValFactors = 0;
                if (factorCurve[i] <= 0.0)
                {
                    testValPoints = 0;
                    testValFactors = 0;
                }
                else if (factorCurve[i] >= pointsCurve.Count - 1)
                {
                    // Clamping to Count − 2 keeps pointVal[i] + 1 a valid index for the segment's
                    // second point.
                    testValPoints = pointsCurve.Count - 2;
                    testValFactors = 1;
                }
                else
                {
                    testValPoints = (int)Math.Floor(factorCurve[i]);
                    testValFactors = factorCurve[i] % 1;
                }
                pointVal.Add(testValPoints);
                factors.Add(testValFactors);
            }

            for (int i = 0; i < factorCurve.Count; i++)
            {
                // Projects the segment's endpoints, reverses crv in place if they are out of
                // order, then projects again on the reversed parameterization; the reversal
                // carries over to later factors.
                crv.ClosestPoint(pointsCurve[pointVal[i]], out double paramTS);
                crv.ClosestPoint(pointsCurve[pointVal[i] + 1], out double paramTE);
                if (paramTS > paramTE)
                {
                    crv.Reverse();
                }
                crv.ClosestPoint(pointsCurve[pointVal[i]], out double sParam);
                crv.ClosestPoint(pointsCurve[pointVal[i] + 1], out double eParam);
                Curve testSegment = crv.Trim(sParam, eParam);

                // A null trim means no segment could be cut, as when both endpoints project to the
                // same parameter; the projected start point is output instead.
                tween = testSegment == null ? crv.PointAt(sParam) : testSegment.PointAtNormalizedLength(factors[i]);
                tweensList.Add(tween);

            }



            DA.SetDataList(0, tweensList);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwnThruPtsCrvIcon; } }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid { get { return new Guid("805bc89c-bc88-4e3a-a566-123c90433938"); } }
    }
}
