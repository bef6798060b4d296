/*
 * Tweens between each consecutive pair of input points on a surface, producing one point per
 * factor for every pair. Input points are pulled to the surface by closest point and handled as uv
 * parameters. With a linear path, degree 1 or fewer than three points, each tween is a straight
 * interpolation between two uv pairs. Otherwise a curve is fitted through all uv points in
 * parameter space, split at the interior points, and each piece is sampled by factor. Every
 * sampled uv pair is evaluated back on the surface.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
namespace Braravel.Components.Components_Point._3_Point
{
    public class TweenConsecutivePointsOnSurface_OBSOLETE_2 : GH_Component

    {
        public TweenConsecutivePointsOnSurface_OBSOLETE_2()
          : base("Tween Consecutive Points On Surface", "TwnConPtsSrf",
              "Tween consecutively between a set of points on a surface, if points are not on the surface they will be pulled to it.",
              "Braravel", "Point")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween points on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P, 1.0 = Point at P +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input point set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" +
                Environment.NewLine + Environment.NewLine + "0 = Linear" +
                Environment.NewLine + "1 = Chord" +
                Environment.NewLine + "2 = Square Root" +
                Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);

        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween points on surface", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var Points = new List<Point3d>();
            DA.GetDataList(0, Points);
            GH_Surface surface = null;
            if (!DA.GetData(1, ref surface))
            { return; }
            if (!surface.IsValid)
            { return; }
            Surface Surface = null;
            surface.CastTo(out Surface);
            DA.GetData(1, ref Surface);
            var Factor = new List<double>();
            DA.GetDataList(2, Factor);
            bool Weighted = false;
            DA.GetData(3, ref Weighted);
            int Degree = 0;
            DA.GetData(4, ref Degree);
            int Interpolation = 0;
            DA.GetData(5, ref Interpolation);
            var Tweens = new List<Point3d?>();
            // A single point stops the solve with an error before any output is set. An empty list
            // passes on and yields an empty output, because no pair loop runs.
            if (Points.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");
                Tweens.Add(null);
                return;
            }
            // Out-of-range interpolation values fall back to 0, the linear path.
            if (Interpolation < 0 || Interpolation > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3." +
                    " Linear interpolation will be used because the current interpolation value is not in this range.");
                Interpolation = 0;
            }
            // Degree is made positive and odd with one increment: -4 becomes 4 and then 5, and 0
            // becomes 1, while 3 and 7 pass unchanged.
            Degree = Math.Abs(Degree);
            if (Degree <= 0 || Degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number." +
                " The next highest positive odd number will be used.");
                Degree++;
            }
            // This is the same test that later picks the straight uv branch, which never reads
            // Weighted, so the warning appears exactly when Weighted would have no effect.
            if (!(Interpolation != 0 && Points.Count >= 3) || Degree == 1)
            {
                if (Weighted)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths" +
                        " cannot be weighted, weighted distribution requires a tween path with curvature.");
                }
            }
            Point3d Tween2 = new Point3d();
            Point3d Tween3 = new Point3d();
            Interval Domain = new Interval(0, 1);
            NurbsCurve Curve = null;
            List<Point3d> CurvePoints = new List<Point3d>();
            // Whenever the curve branch below runs, this condition also holds, so Curve is set
            // before that branch uses it.
            if (Points.Count >= 2 && (!(Interpolation == 0 && Points.Count < 3) || !(Degree == 1)))
            {
                for (int i = 0; i < Points.Count; i++)
                {
                    double u2 = 0;
                    double v2 = 0;
                    // Closest point yields each input's surface parameters, stored with Z set to
                    // 0, so the fitted path lives in parameter space.
                    Surface.ClosestPoint(Points[i], out u2, out v2);
                    var Point2 = new Point3d(u2, v2, 0);
                    CurvePoints.Add(Point2);
                }
                // The list is read at Interpolation - 1, so 1 selects Chord, 2 selects
                // ChordSquareRoot and 3 selects Uniform knot spacing.
                var ParameterTypes = new List<CurveKnotStyle>();
                var type1 = CurveKnotStyle.Chord;
                var type2 = CurveKnotStyle.ChordSquareRoot;
                var type3 = CurveKnotStyle.Uniform;
                ParameterTypes.Add(type1);
                ParameterTypes.Add(type2);
                ParameterTypes.Add(type3);
                if (Interpolation == 0)
                {
                    var Polyline = new Polyline(Points);
                    Curve = Polyline.ToNurbsCurve();
                }
                else
                {
                    var NurbsCurve = Rhino.Geometry.Curve.CreateInterpolatedCurve(CurvePoints, Degree, ParameterTypes[Interpolation - 1]);
                    Curve = NurbsCurve.ToNurbsCurve();
                }
                // The whole path gets a 0 to 1 domain before its split parameters are found.
                Curve.Domain = Domain;
            }
            if (!(Interpolation != 0 && Points.Count >= 3) || Degree == 1)
            {
                // Output is ordered by pair and then by factor: three points and two factors give
                // four tweens, pair 0 at both factors and then pair 1.
                for (int i = 0; i < Points.Count - 1; i++)
                {
                    for (int n = 0; n < Factor.Count; n++)
                    {
                        double u1 = 0;
                        double v1 = 0;
                        Surface.ClosestPoint(Points[i], out u1, out v1);
                        double u2 = 0;
                        double v2 = 0;
                        Surface.ClosestPoint(Points[i + 1], out u2, out v2);
                        // Factors are not clamped here and act linearly in uv space: u1 0.2, u2
                        // 0.6 and factor 0.5 give u 0.4.
                        double u = u1 + (u2 - u1) * Factor[n];
                        double v = v1 + (v2 - v1) * Factor[n];
                        Tween3 = Surface.PointAt(u, v);
                        Tweens.Add(Tween3);
                    }
                }
            }
            else
            {
                var Parameters = new List<double>();
                // Only interior points become split parameters, so n points give n - 2 of them,
                // one at each junction between neighbouring pairs.
                for (int i = 1; i < Points.Count - 1; i++)
                {
                    double Parameter = 0;
                    Curve.ClosestPoint(CurvePoints[i], out Parameter);
                    Parameters.Add(Parameter);
                }
                var Curves = Curve.Split(Parameters);
                for (int i = 0; i < Points.Count - 1; i++)
                {
                    for (int n = 0; n < Factor.Count; n++)
                    {
                        // Each piece gets a 0 to 1 domain, so a factor reads directly as a piece
                        // parameter.
                        Curves[i].Domain = Domain;
                        if (Weighted)
                        {
                            // Weighted samples by curve parameter, so spacing follows the knot
                            // style and the curve's shape rather than length; factors are not
                            // clamped on this path.
                            Tween2 = Curves[i].PointAt(Factor[n]);
                        }
                        else
                        {
                            // The clamp writes back into Factor, so later pairs see the clamped
                            // value; arc-length sampling then treats 0.5 as the midpoint by
                            // length.
                            if (Factor[n] < 0)
                            {
                                Factor[n] = 0;
                            }
                            else if (Factor[n] > 1)
                            {
                                Factor[n] = 1;
                            }
                            Tween2 = Curves[i].PointAtNormalizedLength(Factor[n]);
                        }
                        // The X and Y of the sampled curve point are the u and v to evaluate on
                        // the surface.
                        Tween3 = Surface.PointAt(Tween2.X, Tween2.Y);
                        Tweens.Add(Tween3);
                    }
                }
            }
            DA.SetDataList(0, Tweens);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConPtsSrfIcon;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid
        {
            get { return new Guid("c7bd5af3-a982-491a-b073-fbe2a30aaf0a"); }
        }
    }
}
