/*
 * Tweens through an ordered set of points on a surface, placing one output point per factor along
 * the whole chain. Input points are pulled to the surface and handled as uv parameters. Without
 * Equalized, each factor becomes a pair index and a fraction. That pair is then sampled either by
 * straight uv interpolation or on the matching piece of a curve fitted through the uv points and
 * split at the interior points. With Equalized, the fitted curve is sampled as a whole, regardless
 * of where the input points lie along it. Each sampled uv pair is evaluated back on the surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
namespace Braravel.Components.Components_Point._3_Point
{
    public class TweenThroughPointsOnSurface_OBSOLETE_4 : GH_Component

    {
        public TweenThroughPointsOnSurface_OBSOLETE_4()
          : base("Tween Through Points On Surface", "TwnThruPtsSrf",
              "Tween through a set of points on a surface, if points are not on the surface they will be pulled to it.",
              "Braravel", "Point")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween point on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P start, 1.0 = Point at P end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Point at index 0, Index number of last point = Point at last index)" +
                Environment.NewLine + Environment.NewLine + "The tween factor range from one point to the next point in the list is:" +
                Environment.NewLine + "Index number of a point = the point at that index, Index number of the next point = the next point in the list," +
                " factors between the point index numbers will be the corresponding tweens." +
                Environment.NewLine + Environment.NewLine + "For instance:" +
                Environment.NewLine + "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.",
                GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input point set", GH_ParamAccess.item, false);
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
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on surface", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var Points = new List<Point3d>();
            DA.GetDataList(0, Points);
            GH_Surface surface = null;
            if (!DA.GetData(1, ref surface))
                return;
            if (!surface.IsValid)
                return;
            Surface Surface = null;
            surface.CastTo(out Surface);
            DA.GetData(1, ref Surface);
            var Factor = new List<double>();
            DA.GetDataList(2, Factor);
            bool Normalized = false;
            DA.GetData(3, ref Normalized);
            bool Equalized = false;
            DA.GetData(4, ref Equalized);
            bool Weighted = false;
            DA.GetData(5, ref Weighted);
            int Degree = 0;
            DA.GetData(6, ref Degree);
            int Interpolation = 0;
            DA.GetData(7, ref Interpolation);
            var Tweens = new List<Point3d?>();
            // A single point returns before any output is set. An empty list returns an empty output.
            if (Points.Count == 0)
            {
                DA.SetDataList(0, Tweens);
                return;
            }
            // Later steps read Points[index + 1] and split at interior points, so at least two
            // points are required past this check.
            if (Points.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
                return;
            }
            if (Interpolation < 0 || Interpolation > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3." +
                    " Linear interpolation will be used because the current interpolation value is not in this range.");
                Interpolation = 0;
            }
            // Abs followed by one increment makes the degree positive and odd: -2 becomes 2 and
            // then 3, and 0 becomes 1.
            Degree = Math.Abs(Degree);
            if (Degree <= 0 || Degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number." +
                " The next highest positive odd number will be used.");
                Degree++;
            }
            // The warning fires only when the straight uv branch would be used and Equalized is
            // off, since the Equalized branch always samples a curve.
            if (!(Interpolation != 0 && Points.Count >= 3) || Degree == 1)
            {
                if (Weighted && !Equalized)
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
            // Equalized is part of this condition because its branch samples Curve for any
            // interpolation or degree; the non-equalized curve branch also only runs when this
            // holds.
            if (Equalized || !(Interpolation == 0 && Points.Count < 3) || !(Degree == 1))
            {
                for (int i = 0; i < Points.Count; i++)
                {
                    double u2 = 0;
                    double v2 = 0;
                    // Curve points are the uv parameters of each input's closest surface point,
                    // with Z set to 0; the linear option builds its polyline from these same uv
                    // points.
                    Surface.ClosestPoint(Points[i], out u2, out v2);
                    var Point2 = new Point3d(u2, v2, 0);
                    CurvePoints.Add(Point2);
                }
                // The list is indexed with Interpolation - 1: 1 is Chord, 2 is ChordSquareRoot and
                // 3 is Uniform.
                var ParameterTypes = new List<CurveKnotStyle>();
                var type1 = CurveKnotStyle.Chord;
                var type2 = CurveKnotStyle.ChordSquareRoot;
                var type3 = CurveKnotStyle.Uniform;
                ParameterTypes.Add(type1);
                ParameterTypes.Add(type2);
                ParameterTypes.Add(type3);
                if (Interpolation == 0)
                {
                    var Polyline = new Polyline(CurvePoints);
                    Curve = Polyline.ToNurbsCurve();
                }
                else
                {
                    var NurbsCurve = Rhino.Geometry.Curve.CreateInterpolatedCurve(CurvePoints, Degree, ParameterTypes[Interpolation - 1]);
                    Curve = NurbsCurve.ToNurbsCurve();
                }
                Curve.Domain = Domain;
            }
            if (!(Equalized))
            {
                // Normalized factors are rescaled from 0 to 1 onto 0 to Count - 1: with 4 points,
                // 0.5 becomes 1.5. The rescaled value is written back into Factor.
                if (Normalized)
                {
                    double xLower = 0;
                    double xUpper = 1;
                    double yLower = 0;
                    double yUpper = Points.Count - 1;
                    for (int n = 0; n < Factor.Count; n++)
                    {
                        Factor[n] = yLower + (Factor[n] - xLower) * (yUpper - yLower) / (xUpper - xLower);
                    }
                }
                var PointIndexes = new List<int>();
                var TweenFactors = new List<double>();
                // Each factor splits into a pair index and a fraction: 2.5 gives pair 2 at 0.5.
                // Values at or below 0 pin to the first point. Values at or above Count - 1 pin to
                // the last point through pair Count - 2 at fraction 1, so index + 1 is always a
                // valid point.
                for (int n = 0; n < Factor.Count; n++)
                {
                    int PointIndex = 0;
                    double TweenFactor = 0;
                    if (Factor[n] <= 0)
                    {
                        PointIndex = 0;
                        TweenFactor = 0;
                    }
                    else if (Factor[n] >= Points.Count - 1)
                    {
                        PointIndex = Points.Count - 2;
                        TweenFactor = 1;
                    }
                    else
                    {
                        PointIndex = (int)Math.Floor(Factor[n]);
                        // Modulo 1 keeps only the fractional part; the factor is positive here, so
                        // the result stays between 0 and 1.
                        TweenFactor = Factor[n] % 1;
                    }
                    PointIndexes.Add(PointIndex);
                    TweenFactors.Add(TweenFactor);
                }
                // In the straight branch the fraction interpolates the two pulled uv pairs, so u
                // values of 0.1 and 0.5 at fraction 0.25 give u 0.2. Output order matches factor
                // order.
                if (!(Interpolation != 0 && Points.Count >= 3) || Degree == 1)
                {
                    for (int n = 0; n < Factor.Count; n++)
                    {
                        double u1 = 0;
                        double v1 = 0;
                        Surface.ClosestPoint(Points[PointIndexes[n]], out u1, out v1);
                        double u2 = 0;
                        double v2 = 0;
                        Surface.ClosestPoint(Points[PointIndexes[n] + 1], out u2, out v2);
                        double u = u1 + (u2 - u1) * TweenFactors[n];
                        double v = v1 + (v2 - v1) * TweenFactors[n];
                        Tween3 = Surface.PointAt(u, v);
                        Tweens.Add(Tween3);
                    }
                }
                else
                {
                    var Parameters = new List<double>();
                    // Split parameters come from interior points only, one at each junction
                    // between consecutive pairs, and the resulting pieces are indexed by
                    // PointIndexes.
                    for (int i = 1; i < CurvePoints.Count - 1; i++)
                    {
                        double Parameter = 0;
                        Curve.ClosestPoint(CurvePoints[i], out Parameter);
                        Parameters.Add(Parameter);
                    }
                    var Curves = Curve.Split(Parameters);
                    for (int n = 0; n < Factor.Count; n++)
                    {
                        // Each piece is set to a 0 to 1 domain before sampling, so the fraction
                        // reads as a piece parameter; a piece hit by several factors is simply
                        // reset again.
                        Curves[PointIndexes[n]].Domain = Domain;
                        if (Weighted)
                        {
                            // Weighted samples by parameter, which follows knot spacing and
                            // curvature; otherwise the fraction is an arc-length share, with 0.5
                            // as the midpoint by length.
                            Tween2 = Curves[PointIndexes[n]].PointAt(TweenFactors[n]);
                        }
                        else
                        {
                            Tween2 = Curves[PointIndexes[n]].PointAtNormalizedLength(TweenFactors[n]);
                        }
                        Tween3 = Surface.PointAt(Tween2.X, Tween2.Y);
                        Tweens.Add(Tween3);
                    }
                }
            }
            else
            {
                // Equalized works on the whole path's 0 to 1 range, so non-normalized factors are
                // scaled down from 0 to Count - 1: with 4 points, 1.5 becomes 0.5. Count is at
                // least 2 here, so the divisor is never 0.
                if (!Normalized)
                {
                    double xLower = 0;
                    double xUpper = Points.Count - 1;
                    double yLower = 0;
                    double yUpper = 1;
                    for (int n = 0; n < Factor.Count; n++)
                    {
                        Factor[n] = yLower + (Factor[n] - xLower) * (yUpper - yLower) / (xUpper - xLower);
                    }
                }
                for (int n = 0; n < Factor.Count; n++)
                {
                    // Ends are pinned to the curve's start and end points. Interior factors are
                    // sampled by parameter when Weighted and by arc-length share otherwise, with
                    // no regard to where the input points fall.
                    if (Factor[n] <= 0)
                    {
                        Tween2 = Curve.PointAtStart;
                    }
                    else if (Factor[n] >= 1)
                    {
                        Tween2 = Curve.PointAtEnd;
                    }
                    else
                    {
                        if (Weighted)
                        {
                            Tween2 = Curve.PointAt(Factor[n]);
                        }
                        else
                        {
                            Tween2 = Curve.PointAtNormalizedLength(Factor[n]);
                        }
                    }
                    // The sampled X and Y are the u and v evaluated on the surface.
                    Tween3 = Surface.PointAt(Tween2.X, Tween2.Y);
                    Tweens.Add(Tween3);
                }
            }
            // Every branch past the two-point check gives one tween per factor, in factor order.
            DA.SetDataList(0, Tweens);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruPtsSrfIcon;
            }
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid
        {
            get { return new Guid("8088bfb7-c77f-454a-a811-0d3969ef0992"); }
        }
    }
}
