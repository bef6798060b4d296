/*
 * Hidden Grasshopper component that turns each tween factor into a point on a curve, measured
 * along a point list laid over that curve. When Normalized is set, factors are first rescaled from
 * 0–1 to the index range 0 to Count − 1. Each factor is then split into a segment index and
 * fraction. The segment's bounding points are projected, the curve is trimmed between them and the
 * fraction is evaluated by arc length, giving one output point per factor in factor order.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Point._2_Point
{
    public class TweenThroughPointsOnCurve_OBSOLETE_3 : GH_Component
    {
        public TweenThroughPointsOnCurve_OBSOLETE_3() : base("Tween Through Points On Curve", "TwnThruPtsCrv", "Tween through a set of points on a curve, if points are not on the curve they will be pulled to it.", "Braravel", "Point") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween point on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", $@"Tween factor (0.0 = Point at index 0, Index number of last point = Point at last index), unless Normalized is true

The tween factor range from one point to the next point in the list is:
Index number of a point = the point at that index, Index number of the next point = the next point in the list, factors between the point index numbers will be the corresponding tweens.

For instance:
A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.", GH_ParamAccess.list, 0.5);
            // Defaults to false, so factors are read as point indices unless N is set.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Point at P start, Factor 1.0 = Point at P end)", GH_ParamAccess.item, false);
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
            bool normalized = false;
            DA.GetData(3, ref normalized);

            List<Point3d?> tweensList = new List<Point3d?>();

            // No points gives no output; a single point gives only a warning and no output, since
            // no segment exists.
            if (pointsCurve.Count == 0) { return; }
            if (pointsCurve.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
                return;
            }

            if (normalized)
            {
                double setMin = 0;
                double setMax = 1;
                double min = 0;
                double max = pointsCurve.Count - 1;
                for (int i = 0; i < factorCurve.Count; i++)
                {
                    // Linear remap of [setMin, setMax] = [0, 1] onto [min, max] = [0, Count − 1],
                    // written back into factorCurve; with 5 points, 0.625 becomes 0.625 × 4 = 2.5,
                    // halfway between points 2 and 3, and values outside 0–1 land outside the
                    // index range and are clamped by the next loop.
                    factorCurve[i] = min + (factorCurve[i] - setMin) * (max - min) / (setMax - setMin);
                }
            }

            Point3d tween = new Point3d();

            List<int> pointVal = new List<int>();
            List<double> factors = new List<double>();

            // Splits each factor into a segment index and a fraction within it; with 5 points, 2.5
            // gives segment 2 fraction 0.5, 6 gives segment 3 fraction 1 and −1 gives segment 0
            // fraction 0.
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
                    // Only positive factors below the last index reach here, so % 1 yields the
                    // fractional part, e.g. 2.5 % 1 = 0.5.
                    testValFactors = factorCurve[i] % 1;
                }
                pointVal.Add(testValPoints);
                factors.Add(testValFactors);
            }

            for (int i = 0; i < factorCurve.Count; i++)
            {
                // Projects the segment's endpoints, reverses crv in place if the second comes
                // first, then projects again on the new parameterization; the reversal carries
                // over to later factors.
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
        public override Guid ComponentGuid { get { return new Guid("6c4e779b-9293-4ab2-9db9-fdd6d0908084"); } }
    }
}
