/*
 * Creates tween points between each pair of consecutive input points on a surface, once for every
 * factor in the Factor list. Every input point is first pulled to the surface by its closest-point
 * parameters. With linear interpolation, or with only two points, the (u, v) pair is blended
 * straight between the two ends. Otherwise a degree-3 curve is interpolated through all the uv
 * pairs in parameter space and split at the interior points. Each factor is then taken as a
 * fraction of arc length along a segment. The resulting parameter pairs are evaluated back on the
 * surface.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Point._3_Point
{
    public class TweenConsecutivePointsOnSurface_OBSOLETE : GH_Component
    {
        public TweenConsecutivePointsOnSurface_OBSOLETE()
            : base("Tween Consecutive Points On Surface", "TwnConPtsSrf",
                 "Tween consecutively between a set of points on a surface, " +
                 "if points are not on the surface they will be pulled to it.",
                   "Braravel", "Point")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween points on", GH_ParamAccess.item);
            // Each factor applies to every segment: 0 gives the segment's start point and 1 gives
            // its end point. With 4 points and 3 factors the output holds 3 × 3 = 9 points,
            // grouped segment by segment.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P, 1.0 = Point at P +1)", GH_ParamAccess.list, 0.5);
            // Types 1 to 3 select the knot style of the interpolated curve. Type 0 skips the curve
            // entirely.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" +
            System.Environment.NewLine + "1 = Chord" + System.Environment.NewLine +
            "2 = Square Root" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween points on surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            /////////////////////////////////////////////////
            // -INPUT DATA PROCESSING -
            /////////////////////////////////////////////////

            // Input 0 : Points

            List<Point3d> points = new List<Point3d>();
            DA.GetDataList(0, points);


            // Input 1 : Surface

            GH_Surface Srf = null;
            if (!DA.GetData(1, ref Srf)) { return; }
            if (!Srf.IsValid) { return; }
            Surface surface = null;
            Srf.CastTo(out surface);
            DA.GetData(1, ref surface);

            // Input 2 : Factor

            List<double> factor = new List<double>();
            DA.GetDataList(2, factor);

            // Input 3: Interpolation Type

            int interpolationType = 0;
            DA.GetData(3, ref interpolationType);

            /////////////////////////////////////////////////
            // -FUNCTION-
            /////////////////////////////////////////////////

            List<Point3d?> normalTween = new List<Point3d?>();
            // With one point no segment exists, so the output is a single null entry. With no
            // points the output list stays empty.
            if (points.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");
                normalTween.Add(null);
            }

            // Out-of-range values fall back to 0, which also keeps the later lookup at
            // interpolationType - 1 inside the three-entry style list.
            if (interpolationType < 0 || interpolationType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolationType = 0;
            }

            // This branch also runs for the single-point case, where the loop makes no iterations.
            if (interpolationType == 0 || points.Count < 3) // if interpolation type is 0 (linear) or there are only two points do a simple tween for speed.
            {
                for (int i = 0; i < points.Count - 1; i++)
                {
                    for (int j = 0; j < factor.Count; j++)
                    {
                        double u1 = 0;
                        double v1 = 0;
                        // ClosestPoint returns the parameters of the nearest surface point, which
                        // is how off-surface points are pulled onto it.
                        surface.ClosestPoint(points[i], out u1, out v1);

                        double u2 = 0;
                        double v2 = 0;
                        surface.ClosestPoint(points[i + 1], out u2, out v2);

                        // The blend is linear in parameter space, not in 3D. With u1 = 0, u2 = 4
                        // and factor 0.25 the tween uses u = 1, whose 3D position depends on how
                        // the surface is parameterized.
                        double t1 = u1 + ((u2 - u1) * factor[j]);
                        double t2 = v1 + ((v2 - v1) * factor[j]);

                        Point3d tweenPoint = surface.PointAt(t1, t2);
                        normalTween.Add(tweenPoint);
                    }
                }
            }
            else
            {
                // The list index is interpolationType - 1, so 1 gives Chord, 2 gives
                // ChordSquareRoot and 3 gives Uniform.
                List<CurveKnotStyle> curveKnotStyles = new List<CurveKnotStyle>();

                CurveKnotStyle chord = CurveKnotStyle.Chord;
                CurveKnotStyle sqrrt = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                curveKnotStyles.Add(chord);
                curveKnotStyles.Add(sqrrt);
                curveKnotStyles.Add(uniform);

                List<Point3d> tweenPointsUV = new List<Point3d>();
                for (int i = 0; i < points.Count; i++)
                {
                    double u = 0;
                    double v = 0;
                    surface.ClosestPoint(points[i], out u, out v);
                    Point3d pointsUV = new Point3d(u, v, 0);
                    tweenPointsUV.Add(pointsUV);
                }

                // The curve lies in the z = 0 plane of parameter space, so its X and Y can later
                // be used directly as surface (u, v) parameters.
                Curve curveUV = Curve.CreateInterpolatedCurve(tweenPointsUV, 3, curveKnotStyles[interpolationType - 1]);

                List<double> knotParametersUV = new List<double>();
                // Only interior points become split parameters. With n points this gives n - 2
                // splits, and so n - 1 segments, each running between two consecutive input
                // points.
                for (int i = 1; i < tweenPointsUV.Count - 1; i++)
                {
                    double tOut = 0;
                    curveUV.ClosestPoint(tweenPointsUV[i], out tOut);
                    knotParametersUV.Add(tOut);
                }
                Curve[] curveSegments = curveUV.Split(knotParametersUV);
                // curveSegments[i] is taken to be the segment from points[i] to points[i + 1],
                // which relies on Split returning exactly one piece per consecutive pair.
                for (int i = 0; i < points.Count - 1; i++)
                {
                    for (int j = 0; j < factor.Count; j++)
                    {
                        Interval domain = new Interval(0, 1);
                        // The domain is reset to 0..1 on each segment. PointAtNormalizedLength
                        // then reads the factor as a fraction of that segment's arc length in
                        // parameter space.
                        curveSegments[i].Domain = domain;
                        Point3d tweenPointUV = curveSegments[i].PointAtNormalizedLength(factor[j]);

                        Point3d tweenPoint = surface.PointAt(tweenPointUV.X, tweenPointUV.Y);
                        normalTween.Add(tweenPoint);
                    }
                }
            }
            /////////////////////////////////////////////////
            // -OUTPUT-
            /////////////////////////////////////////////////

            DA.SetDataList(0, normalTween);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnConPtsSrfIcon; }
        }
        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar, while saved definitions that
            // use it still load.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("7d2a7ec5-21c7-49fc-98f6-c40e949e7495"); }
        }
    }
}
