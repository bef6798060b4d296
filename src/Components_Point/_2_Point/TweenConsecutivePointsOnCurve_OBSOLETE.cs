/*
 * Hidden Grasshopper component that, for every consecutive pair in a point list, returns points on
 * a curve at each given fraction of the arc length between the pair's projections. SolveInstance
 * loops over pairs, and for each pair over factors, projecting, trimming and evaluating anew each
 * time. Output is pair-major: all factors for pair 0, then all factors for pair 1, so n points and
 * f factors give (n − 1) × f tweens.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Point._2_Point
{
    public class TweenConsecutivePointsOnCurve_OBSOLETE : GH_Component
    {
        public TweenConsecutivePointsOnCurve_OBSOLETE() : base("Tween Consecutive Points On Curve", "TwnConPtsCrv", "Tween consecutively between a set of points on a curve, if points are not on the curve they will be pulled to it.", "Braravel", "Point") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on curve to tween between", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween points on", GH_ParamAccess.item);
            // Factor is a list with default 0.5, so each pair gets its arc-length midpoint when F
            // is unconnected.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P, 1.0 = Point at P +1)", GH_ParamAccess.list, 0.5);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween points on curve", GH_ParamAccess.list);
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



            // A single point yields one null entry; with no points the loops do not run and the
            // output list is empty.
            if (pointsCurve.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");
                tweensList.Add(null);
            }
            for (int i = 0; i < pointsCurve.Count - 1; i++)
            {
                for (int j = 0; j < factorCurve.Count; j++)
                {
                    // The pair is projected twice: first to compare parameters and reverse crv in
                    // place if the second point comes earlier, then again because reversal changes
                    // the parameterization; later pairs see the curve in whatever direction it was
                    // left.
                    crv.ClosestPoint(pointsCurve[i], out double paramTS);
                    crv.ClosestPoint(pointsCurve[i + 1], out double paramTE);
                    if (paramTS > paramTE)
                    {
                        crv.Reverse();
                    }
                    crv.ClosestPoint(pointsCurve[i], out double sParam);
                    crv.ClosestPoint(pointsCurve[i + 1], out double eParam);
                    // Trims between the projected parameters; when the trim returns null, for
                    // example because both points project to the same parameter, the projected
                    // point itself is output.
                    Curve testSegment = crv.Trim(sParam, eParam);
                    if (testSegment == null)
                    {
                        tweensList.Add(crv.PointAt(sParam));
                        continue;
                    }

                    // The factor is a fraction of the trimmed segment's arc length, so 0 gives the
                    // pair's first point and 1 its second.
                    Point3d tween = testSegment.PointAtNormalizedLength(factorCurve[j]);
                    tweensList.Add(tween);

                }


            }



            DA.SetDataList(0, tweensList);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwnConPtsCrvIcon; } }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid { get { return new Guid("4b40c48d-ee3f-45ab-963d-57e3c963924a"); } }
    }
}
