// Stands in for the RhinoCommon surface members that Rhino3dm lacks (closest point, rebuild, fit,
// offset, extrusions, surface size, curves through surface parameters, closest side, and the
// NurbsSurface constructors through a point grid, from corners, from a curve network and by rail
// revolve), written from the plug-in's calls. Closest points are found by sampling a grid and then
// Newton steps clamped to the domain; rebuild, fit and offset are tensor-product least squares over
// a sample grid (fit and offset add control points until the tolerance is met; a surface that is
// degree 1 and creased in either direction, whose offset parts at its creases, is offset by moving its
// control points along the normal at their Greville points, so it is exact only where they lie on it,
// as at its corners); surfaces through points are tensor-product global
// interpolation; network surfaces blend the two curve families Gordon-style; rail revolves place
// affine copies of the profile around the axis and interpolate them. Where a result cannot match
// Rhino exactly (the knots and control points a fit chooses, the parameterisation and domains of
// made surfaces, closed directions made with a seam rather than periodic, which of two equally
// close points is returned), it gives the plainest honest result.
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

/// <summary>
/// The members as extension members. The class is in the global namespace so that, like the real
/// members, they are found wherever a Surface is, also in files that name Rhino.Geometry in full or
/// through an alias instead of importing it.
/// </summary>
public static class SurfaceMembers
{
    extension(Surface surface)
    {
        /// <summary>Parameters of the point on the (untrimmed) surface closest to testPoint.</summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            return SurfaceWork.ClosestPoint(surface, testPoint, out u, out v);
        }

        /// <summary>Least-squares NURBS with the given degrees and control point counts, on the same domain.</summary>
        public NurbsSurface Rebuild(int uDegree, int vDegree, int uPointCount, int vPointCount)
        {
            return SurfaceWork.Rebuild(surface, uDegree, vDegree, uPointCount, vPointCount);
        }

        /// <summary>NURBS of the given degrees with the fewest control points found that keep it within fitTolerance; null when none is found.</summary>
        public Surface Fit(int uDegree, int vDegree, double fitTolerance)
        {
            return SurfaceWork.Fit(surface, uDegree, vDegree, fitTolerance);
        }

        /// <summary>Surface moved distance along its normals, fitted within tolerance (a surface degree 1 and creased in either direction moves its control points).</summary>
        public Surface Offset(double distance, double tolerance)
        {
            return SurfaceWork.Offset(surface, distance, tolerance);
        }

        /// <summary>Largest arc length of the u iso-curves (width) and of the v iso-curves (height).</summary>
        public bool GetSurfaceSize(out double width, out double height)
        {
            return SurfaceWork.GetSurfaceSize(surface, out width, out height);
        }

        /// <summary>Curve on the surface through the points at the given (u, v) parameters.</summary>
        public NurbsCurve InterpolatedCurveOnSurfaceUV(IEnumerable<Point2d> points, double tolerance)
        {
            return SurfaceWork.InterpolatedCurveOnSurfaceUV(surface, points, tolerance);
        }

        /// <summary>The side (West, South, East, North) nearest in space to the point at (u, v).</summary>
        public IsoStatus ClosestSide(double u, double v)
        {
            return SurfaceWork.ClosestSide(surface, u, v);
        }
    }

    extension(Surface)
    {
        /// <summary>Ruled surface from the profile (u) to the profile moved by direction (v, domain 0..length).</summary>
        public static Surface CreateExtrusion(Curve profile, Vector3d direction)
        {
            return SurfaceWork.Extrusion(profile, direction, Point3d.Unset);
        }

        /// <summary>Ruled surface from the profile (u) to the apex point (v, domain 0..1).</summary>
        public static Surface CreateExtrusionToPoint(Curve profile, Point3d apexPoint)
        {
            if (!apexPoint.IsValid)
            {
                return null;
            }
            return SurfaceWork.Extrusion(profile, Vector3d.Zero, apexPoint);
        }
    }

    extension(NurbsSurface)
    {
        /// <summary>Surface interpolating a uCount x vCount grid, point index = iu * vCount + iv.</summary>
        public static NurbsSurface CreateThroughPoints(IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree, bool uClosed, bool vClosed)
        {
            return SurfaceWork.ThroughPoints(points, uCount, vCount, uDegree, vDegree, uClosed, vClosed);
        }

        /// <summary>Bilinear surface: corner1 at (0,0), corner2 at (1,0), corner3 at (1,1), corner4 at (0,1).</summary>
        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
        {
            return SurfaceWork.FromCorners(corner1, corner2, corner3, corner4);
        }

        /// <summary>Surface through a network of two crossing curve families; error 0 ok, 1 sorting failed, 3 build failed, 4 invalid result. continuity and angleTolerance are not used.</summary>
        public static NurbsSurface CreateNetworkSurface(IEnumerable<Curve> curves, int continuity, double edgeTolerance, double interiorTolerance, double angleTolerance, out int error)
        {
            return SurfaceWork.NetworkSurface(curves, edgeTolerance, interiorTolerance, out error);
        }

        /// <summary>Profile revolved about the axis, following the rail's angle, radius and height.</summary>
        public static NurbsSurface CreateRailRevolvedSurface(Curve profile, Curve rail, Line axis, bool scaleHeight)
        {
            return SurfaceWork.RailRevolve(profile, rail, axis, scaleHeight);
        }
    }
}

namespace Rhino.Geometry
{
    /// <summary>The numerical work behind SurfaceMembers (its span lists are also used by the mass properties).</summary>
    internal static class SurfaceWork
    {
        const int MaxPointCount = 1000;
        const int MaxFitPointCount = 200;

        internal static bool Usable(Surface s)
        {
            return s != null && s.IsValid;
        }

        /// <summary>Break parameters of the spans in one direction (at least the domain ends).</summary>
        internal static double[] Spans(Surface s, int direction)
        {
            double[] spans;
            try
            {
                spans = s.GetSpanVector(direction);
            }
            catch (Exception)
            {
                spans = null;
            }
            Interval d = s.Domain(direction);
            if (spans == null || spans.Length < 2)
            {
                return new[] { d.T0, d.T1 };
            }
            return spans;
        }

        static double Clamp(double t, Interval d)
        {
            return Math.Max(d.T0, Math.Min(d.T1, t));
        }

        // ---------------------------------------------------------------- closest point

        internal static bool ClosestPoint(Surface s, Point3d p, out double u, out double v)
        {
            u = 0.0;
            v = 0.0;
            if (!Usable(s) || !p.IsValid)
            {
                return false;
            }
            Interval du = s.Domain(0), dv = s.Domain(1);
            int nu = Math.Max(8, Math.Min(64, 6 * s.SpanCount(0)));
            int nv = Math.Max(8, Math.Min(64, 6 * s.SpanCount(1)));

            // The few grid points nearest the test point start the Newton steps.
            const int starts = 4;
            var best = new List<KeyValuePair<double, Point2d>>();
            // Newton runs start only from the four nearest of at most 65 x 65 grid samples. A
            // closer point lying between the samples, away from these starts, can therefore be
            // missed, and a local minimum returned instead. RhinoCommon's ClosestPoint gives the
            // point that is closest.
            for (int i = 0; i <= nu; i++)
            {
                double a = du.ParameterAt((double)i / nu);
                for (int j = 0; j <= nv; j++)
                {
                    double b = dv.ParameterAt((double)j / nv);
                    double d2 = s.PointAt(a, b).DistanceToSquared(p);
                    if (best.Count < starts || d2 < best[best.Count - 1].Key)
                    {
                        best.Add(new KeyValuePair<double, Point2d>(d2, new Point2d(a, b)));
                        best.Sort((x, y) => x.Key.CompareTo(y.Key));
                        if (best.Count > starts)
                        {
                            best.RemoveAt(best.Count - 1);
                        }
                    }
                }
            }
            if (best.Count == 0)
            {
                return false;
            }

            double bestDistance = double.MaxValue;
            foreach (var start in best)
            {
                double a = start.Value.X, b = start.Value.Y;
                double d2 = Newton(s, p, du, dv, ref a, ref b);
                if (d2 < bestDistance)
                {
                    bestDistance = d2;
                    u = a;
                    v = b;
                }
            }
            return true;
        }

        /// <summary>Newton steps on the distance from p, clamped to the domain; returns the squared distance.</summary>
        static double Newton(Surface s, Point3d p, Interval du, Interval dv, ref double u, ref double v)
        {
            double current = s.PointAt(u, v).DistanceToSquared(p);
            double tinyU = 1e-15 * Math.Max(1.0, Math.Abs(du.T0) + Math.Abs(du.T1));
            double tinyV = 1e-15 * Math.Max(1.0, Math.Abs(dv.T0) + Math.Abs(dv.T1));
            for (int iter = 0; iter < 50; iter++)
            {
                Point3d pt;
                Vector3d[] d;
                if (!s.Evaluate(u, v, 2, out pt, out d) || d == null || d.Length < 5)
                {
                    break;
                }
                Vector3d su = d[0], sv = d[1], suu = d[2], suv = d[3], svv = d[4];
                Vector3d r = pt - p;
                double g1 = r * su, g2 = r * sv;
                double a11 = su * su + r * suu, a12 = su * sv + r * suv, a22 = sv * sv + r * svv;
                double det = a11 * a22 - a12 * a12;
                if (!(det > 1e-24 * Math.Max(1.0, a11 * a22)) || a11 <= 0.0 || a22 <= 0.0)
                {
                    // Not convex here: Gauss-Newton (drop the second-derivative terms).
                    a11 = su * su;
                    a12 = su * sv;
                    a22 = sv * sv;
                    det = a11 * a22 - a12 * a12;
                }
                double stepU, stepV;
                if (det > 1e-300)
                {
                    stepU = (-g1 * a22 + g2 * a12) / det;
                    stepV = (-g2 * a11 + g1 * a12) / det;
                }
                else
                {
                    stepU = a11 > 1e-300 ? -g1 / a11 : 0.0;
                    stepV = a22 > 1e-300 ? -g2 / a22 : 0.0;
                }
                // On a side with the step pointing out, hold that parameter and step in the other.
                bool holdU = (u <= du.T0 && stepU < 0.0) || (u >= du.T1 && stepU > 0.0);
                bool holdV = (v <= dv.T0 && stepV < 0.0) || (v >= dv.T1 && stepV > 0.0);
                if (holdU && holdV)
                {
                    break;
                }
                if (holdU)
                {
                    stepU = 0.0;
                    stepV = a22 > 1e-300 ? -g2 / a22 : 0.0;
                }
                else if (holdV)
                {
                    stepV = 0.0;
                    stepU = a11 > 1e-300 ? -g1 / a11 : 0.0;
                }

                double nu = u, nv = v, next = current;
                bool moved = false;
                for (int half = 0; half < 30; half++)
                {
                    nu = Clamp(u + stepU, du);
                    nv = Clamp(v + stepV, dv);
                    next = s.PointAt(nu, nv).DistanceToSquared(p);
                    // Near the minimum the squared distance changes below rounding: allow for it.
                    if (next <= current * (1.0 + 1e-13) + 1e-300)
                    {
                        moved = true;
                        break;
                    }
                    stepU *= 0.5;
                    stepV *= 0.5;
                }
                if (!moved)
                {
                    break;
                }
                bool small = Math.Abs(nu - u) <= tinyU && Math.Abs(nv - v) <= tinyV;
                u = nu;
                v = nv;
                current = next;
                if (small)
                {
                    break;
                }
            }
            return current;
        }

        // ---------------------------------------------------------------- rebuild, fit, offset

        /// <summary>Samples per direction for a least-squares fit with count control points.</summary>
        static int SampleCount(Surface s, int direction, int count, int degree)
        {
            int detail = 6 * Math.Max(1, s.SpanCount(direction)) * Math.Max(1, s.Degree(direction)) + 1;
            int perSpan = 6 * (count - degree) + 1;
            return Math.Max(2 * count + 1, Math.Min(1200, Math.Max(17, Math.Max(detail, perSpan))));
        }

        internal static NurbsSurface Rebuild(Surface s, int uDegree, int vDegree, int uCount, int vCount)
        {
            if (!Usable(s) || uDegree < 1 || vDegree < 1 || uCount <= uDegree || vCount <= vDegree
                || uCount > MaxPointCount || vCount > MaxPointCount)
            {
                return null;
            }
            Interval du = s.Domain(0), dv = s.Domain(1);
            int mu = SampleCount(s, 0, uCount, uDegree);
            int mv = SampleCount(s, 1, vCount, vDegree);
            Point3d[,] data = Sample(s.PointAt, du, dv, mu, mv);
            double err, errU, errV;
            return FitGrid(data, du, dv, uDegree, vDegree, uCount, vCount, out err, out errU, out errV);
        }

        internal static Surface Fit(Surface s, int uDegree, int vDegree, double tolerance)
        {
            if (!Usable(s) || uDegree < 1 || vDegree < 1 || double.IsNaN(tolerance))
            {
                return null;
            }
            return FitToTolerance(s, s.PointAt, uDegree, vDegree, uDegree + 1, vDegree + 1, tolerance);
        }

        internal static Surface Offset(Surface s, double distance, double tolerance)
        {
            if (!Usable(s) || !RhinoMath.IsValidDouble(distance))
            {
                return null;
            }
            NurbsSurface nurbs = s.ToNurbsSurface();
            if (nurbs == null)
            {
                return null;
            }
            Interval du = s.Domain(0), dv = s.Domain(1);
            if (distance == 0.0)
            {
                return nurbs;
            }
            // A face's normal follows its orientation; the offset goes along its surface's own normal.
            if (s is BrepFace face && face.OrientationIsReversed)
            {
                distance = -distance;
            }
            if (s.IsPlanar(1e-9 * Math.Max(1.0, s.GetBoundingBox(false).Diagonal.Length)))
            {
                // A plane moves as a whole: the exact offset.
                Vector3d n = Normal(s, du.Mid, dv.Mid, du, dv);
                if (n.IsZero)
                {
                    return null;
                }
                nurbs.Translate(n * distance);
                return nurbs;
            }
            if ((s.Degree(0) == 1 && s.SpanCount(0) > 1) || (s.Degree(1) == 1 && s.SpanCount(1) > 1))
            {
                // Degree 1 creases at its inner knots, where the normal jumps and the offset parts, so no
                // fit keeps within tolerance: its control points move along the normal at their Greville points.
                for (int i = 0; i < nurbs.Points.CountU; i++)
                {
                    for (int j = 0; j < nurbs.Points.CountV; j++)
                    {
                        Point2d g = nurbs.Points.GetGrevillePoint(i, j);
                        ControlPoint cp = nurbs.Points.GetControlPoint(i, j);
                        nurbs.Points.SetControlPoint(i, j, new ControlPoint(cp.Location + Normal(s, g.X, g.Y, du, dv) * distance, cp.Weight));
                    }
                }
                return nurbs;
            }
            Func<double, double, Point3d> offset = (a, b) => s.PointAt(a, b) + Normal(s, a, b, du, dv) * distance;
            int uDegree = Math.Max(3, s.Degree(0)), vDegree = Math.Max(3, s.Degree(1));
            int uCount = Math.Max(nurbs.Points.CountU, uDegree + 1), vCount = Math.Max(nurbs.Points.CountV, vDegree + 1);
            return FitToTolerance(s, offset, uDegree, vDegree, uCount, vCount, tolerance);
        }

        /// <summary>Unit normal; at a singular point, the normal just inside the domain.</summary>
        static Vector3d Normal(Surface s, double u, double v, Interval du, Interval dv)
        {
            Vector3d n = s.NormalAt(u, v);
            for (int k = 0; k < 6 && (!n.IsValid || n.Length < 1e-12); k++)
            {
                double f = 1e-8 * Math.Pow(10, k);
                u += (du.Mid - u) * f;
                v += (dv.Mid - v) * f;
                n = s.NormalAt(u, v);
            }
            if (!n.IsValid || n.Length < 1e-12)
            {
                return Vector3d.Zero;
            }
            n.Unitize();
            return n;
        }

        /// <summary>Grows the control point counts (doubling the spans of the worse direction) until the fit is within tolerance.</summary>
        static Surface FitToTolerance(Surface s, Func<double, double, Point3d> target, int uDegree, int vDegree, int uCount, int vCount, double tolerance)
        {
            double tol = Math.Max(tolerance, 1e-9);
            Interval du = s.Domain(0), dv = s.Domain(1);
            for (int iter = 0; iter < 30; iter++)
            {
                int mu = SampleCount(s, 0, uCount, uDegree);
                int mv = SampleCount(s, 1, vCount, vDegree);
                Point3d[,] data = Sample(target, du, dv, mu, mv);
                double err, errU, errV;
                NurbsSurface fit = FitGrid(data, du, dv, uDegree, vDegree, uCount, vCount, out err, out errU, out errV);
                if (fit == null)
                {
                    return null;
                }
                if (err <= tol)
                {
                    return fit;
                }
                bool growU = errU > 0.5 * tol, growV = errV > 0.5 * tol;
                if (!growU && !growV)
                {
                    growU = growV = true;
                }
                if ((growU && uCount >= MaxFitPointCount) || (growV && vCount >= MaxFitPointCount))
                {
                    return null;
                }
                if (growU)
                {
                    uCount = Math.Min(MaxFitPointCount, uDegree + 2 * (uCount - uDegree));
                }
                if (growV)
                {
                    vCount = Math.Min(MaxFitPointCount, vDegree + 2 * (vCount - vDegree));
                }
            }
            return null;
        }

        static Point3d[,] Sample(Func<double, double, Point3d> f, Interval du, Interval dv, int mu, int mv)
        {
            var data = new Point3d[mu, mv];
            for (int a = 0; a < mu; a++)
            {
                double u = du.ParameterAt((double)a / (mu - 1));
                for (int b = 0; b < mv; b++)
                {
                    data[a, b] = f(u, dv.ParameterAt((double)b / (mv - 1)));
                }
            }
            return data;
        }

        static double[] UniformParameters(Interval d, int m)
        {
            var t = new double[m];
            for (int a = 0; a < m; a++)
            {
                t[a] = d.ParameterAt((double)a / (m - 1));
            }
            t[m - 1] = d.T1;
            return t;
        }

        /// <summary>
        /// Tensor-product least squares (first along u for every v sample, then along v) with clamped
        /// uniform knots on the domain, grid corners and edge ends kept. err is the largest distance at
        /// the samples; errU and errV the largest residuals of the two passes.
        /// </summary>
        static NurbsSurface FitGrid(Point3d[,] data, Interval du, Interval dv, int uDegree, int vDegree, int uCount, int vCount,
            out double err, out double errU, out double errV)
        {
            err = errU = errV = double.MaxValue;
            int mu = data.GetLength(0), mv = data.GetLength(1);
            var bu = new SplineBasis(uDegree, SplineBasis.UniformKnots(uDegree, uCount, du.T0, du.T1));
            var bv = new SplineBasis(vDegree, SplineBasis.UniformKnots(vDegree, vCount, dv.T0, dv.T1));
            var su = SplineSolver.Create(bu, UniformParameters(du, mu), true);
            var sv = SplineSolver.Create(bv, UniformParameters(dv, mv), true);
            if (su == null || sv == null)
            {
                return null;
            }
            var mid = new Point3d[uCount, mv];
            errU = 0.0;
            for (int b = 0; b < mv; b++)
            {
                var column = new Point3d[mu];
                for (int a = 0; a < mu; a++)
                {
                    column[a] = data[a, b];
                }
                Point3d[] cv = su.Solve(column);
                for (int i = 0; i < uCount; i++)
                {
                    mid[i, b] = cv[i];
                }
                for (int a = 0; a < mu; a++)
                {
                    errU = Math.Max(errU, su.ValueAt(a, cv).DistanceTo(column[a]));
                }
            }
            var cvs = new Point3d[uCount, vCount];
            var rows = new Point3d[uCount][];
            errV = 0.0;
            for (int i = 0; i < uCount; i++)
            {
                var row = new Point3d[mv];
                for (int b = 0; b < mv; b++)
                {
                    row[b] = mid[i, b];
                }
                Point3d[] cv = sv.Solve(row);
                rows[i] = cv;
                for (int j = 0; j < vCount; j++)
                {
                    cvs[i, j] = cv[j];
                }
                for (int b = 0; b < mv; b++)
                {
                    errV = Math.Max(errV, sv.ValueAt(b, cv).DistanceTo(row[b]));
                }
            }
            // Distance of the fitted surface from the samples.
            err = 0.0;
            var columnCvs = new Point3d[uCount];
            for (int b = 0; b < mv; b++)
            {
                for (int i = 0; i < uCount; i++)
                {
                    columnCvs[i] = sv.ValueAt(b, rows[i]);
                }
                for (int a = 0; a < mu; a++)
                {
                    err = Math.Max(err, su.ValueAt(a, columnCvs).DistanceTo(data[a, b]));
                }
            }
            return MakeNurbs(bu, bv, cvs, null);
        }

        internal static NurbsSurface MakeNurbs(SplineBasis bu, SplineBasis bv, Point3d[,] cvs, double[,] weights)
        {
            NurbsSurface ns = NurbsSurface.Create(3, weights != null, bu.Degree + 1, bv.Degree + 1, bu.Count, bv.Count);
            if (ns == null)
            {
                return null;
            }
            for (int i = 0; i < ns.KnotsU.Count; i++)
            {
                ns.KnotsU[i] = bu.Knots[i + 1];
            }
            for (int j = 0; j < ns.KnotsV.Count; j++)
            {
                ns.KnotsV[j] = bv.Knots[j + 1];
            }
            for (int i = 0; i < bu.Count; i++)
            {
                for (int j = 0; j < bv.Count; j++)
                {
                    if (weights != null)
                    {
                        ns.Points.SetControlPoint(i, j, new ControlPoint(cvs[i, j], weights[i, j]));
                    }
                    else
                    {
                        ns.Points.SetPoint(i, j, cvs[i, j]);
                    }
                }
            }
            return ns.IsValid ? ns : null;
        }

        // ---------------------------------------------------------------- sizes, sides, curves on surfaces

        /// <summary>Arc length of the iso-curve running in direction (0: u varies) at the other parameter c.</summary>
        static double IsoLength(Surface s, int direction, double c)
        {
            double[] spans = Spans(s, direction);
            double length = 0.0;
            for (int k = 0; k + 1 < spans.Length; k++)
            {
                double a = spans[k], b = spans[k + 1];
                if (b <= a)
                {
                    continue;
                }
                double half = 0.5 * (b - a), mid = 0.5 * (a + b);
                for (int g = 0; g < CurveMeasure.GaussX.Length; g++)
                {
                    double t = mid + half * CurveMeasure.GaussX[g];
                    Vector3d[] d;
                    bool ok = direction == 0 ? s.Evaluate(t, c, 1, out _, out d) : s.Evaluate(c, t, 1, out _, out d);
                    if (ok && d != null && d.Length >= 2)
                    {
                        length += CurveMeasure.GaussW[g] * half * d[direction].Length;
                    }
                }
            }
            return length;
        }

        internal static bool GetSurfaceSize(Surface s, out double width, out double height)
        {
            width = 0.0;
            height = 0.0;
            if (!Usable(s))
            {
                return false;
            }
            Interval du = s.Domain(0), dv = s.Domain(1);
            const int n = 8;
            for (int k = 0; k <= n; k++)
            {
                width = Math.Max(width, IsoLength(s, 0, dv.ParameterAt((double)k / n)));
                height = Math.Max(height, IsoLength(s, 1, du.ParameterAt((double)k / n)));
            }
            return true;
        }

        internal static IsoStatus ClosestSide(Surface s, double u, double v)
        {
            if (!Usable(s))
            {
                return IsoStatus.None;
            }
            Interval du = s.Domain(0), dv = s.Domain(1);
            Point3d p = s.PointAt(u, v);
            var sides = new[] { IsoStatus.West, IsoStatus.South, IsoStatus.East, IsoStatus.North };
            IsoStatus result = IsoStatus.None;
            double best = double.MaxValue;
            foreach (IsoStatus side in sides)
            {
                // West/East: u held at its min/max (v varies); South/North: v held at its min/max.
                int direction = side == IsoStatus.West || side == IsoStatus.East ? 1 : 0;
                double c = side == IsoStatus.West ? du.T0 : side == IsoStatus.East ? du.T1 : side == IsoStatus.South ? dv.T0 : dv.T1;
                double d = DistanceToIso(s, direction, c, p);
                if (d < best)
                {
                    best = d;
                    result = side;
                }
            }
            return result;
        }

        static double DistanceToIso(Surface s, int direction, double c, Point3d p)
        {
            Interval d = s.Domain(direction);
            Func<double, Point3d> at = t => direction == 0 ? s.PointAt(t, c) : s.PointAt(c, t);
            Curve iso;
            try
            {
                iso = s.IsoCurve(direction, c);
            }
            catch (Exception)
            {
                iso = null;
            }
            if (iso != null && iso.IsValid && iso.GetLength() > RhinoMath.ZeroTolerance)
            {
                double t;
                if (iso.ClosestPoint(p, out t))
                {
                    return iso.PointAt(t).DistanceTo(p);
                }
            }
            // A singular side (or no iso-curve): the nearest of dense samples.
            double best = double.MaxValue;
            const int n = 64;
            for (int k = 0; k <= n; k++)
            {
                best = Math.Min(best, at(d.ParameterAt((double)k / n)).DistanceTo(p));
            }
            return best;
        }

        internal static NurbsCurve InterpolatedCurveOnSurfaceUV(Surface s, IEnumerable<Point2d> points, double tolerance)
        {
            if (!Usable(s) || points == null)
            {
                return null;
            }
            var uv = new List<Point3d>();
            Interval du = s.Domain(0), dv = s.Domain(1);
            double slackU = 1e-9 * Math.Max(1.0, du.Length), slackV = 1e-9 * Math.Max(1.0, dv.Length);
            foreach (Point2d q in points)
            {
                if (!q.IsValid || q.X < du.T0 - slackU || q.X > du.T1 + slackU || q.Y < dv.T0 - slackV || q.Y > dv.T1 + slackV)
                {
                    return null;
                }
                var pt = new Point3d(Clamp(q.X, du), Clamp(q.Y, dv), 0.0);
                if (uv.Count == 0 || pt.DistanceTo(uv[uv.Count - 1]) > 1e-12)
                {
                    uv.Add(pt);
                }
            }
            if (uv.Count < 2)
            {
                return null;
            }
            // The path in parameter space, then its image sampled ever more densely and interpolated.
            Curve path = Curve.CreateInterpolatedCurve(uv, Math.Min(3, uv.Count - 1));
            if (path == null)
            {
                return null;
            }
            var nodes = new double[uv.Count];
            for (int i = 0; i < uv.Count; i++)
            {
                double t;
                nodes[i] = path.ClosestPoint(uv[i], out t) ? t : path.Domain.ParameterAt((double)i / (uv.Count - 1));
            }
            nodes[0] = path.Domain.T0;
            nodes[uv.Count - 1] = path.Domain.T1;
            double tol = Math.Max(tolerance, 1e-9);
            Curve result = null;
            // At most about a thousand samples, checked at no more than 64 places, so that a tolerance
            // the samples cannot reach costs bounded time.
            for (int per = 2; per <= 256 && (per == 2 || per * (nodes.Length - 1) <= 1024); per *= 2)
            {
                var samples = new List<Point3d>();
                var checks = new List<Point3d>();
                for (int i = 0; i + 1 < nodes.Length; i++)
                {
                    for (int k = 0; k < per; k++)
                    {
                        double t = nodes[i] + (nodes[i + 1] - nodes[i]) * k / per;
                        double tm = nodes[i] + (nodes[i + 1] - nodes[i]) * (k + 0.5) / per;
                        samples.Add(OnSurface(s, path, t, du, dv));
                        checks.Add(OnSurface(s, path, tm, du, dv));
                    }
                }
                samples.Add(OnSurface(s, path, nodes[nodes.Length - 1], du, dv));
                Curve c = Curve.CreateInterpolatedCurve(samples, 3);
                if (c == null)
                {
                    break;
                }
                result = c;
                double err = 0.0;
                int stride = Math.Max(1, checks.Count / 64);
                for (int j = 0; j < checks.Count; j += stride)
                {
                    double t;
                    if (c.ClosestPoint(checks[j], out t))
                    {
                        err = Math.Max(err, c.PointAt(t).DistanceTo(checks[j]));
                    }
                }
                if (err <= tol)
                {
                    break;
                }
            }
            return result == null ? null : result.ToNurbsCurve();
        }

        static Point3d OnSurface(Surface s, Curve path, double t, Interval du, Interval dv)
        {
            Point3d q = path.PointAt(t);
            return s.PointAt(Clamp(q.X, du), Clamp(q.Y, dv));
        }

        // ---------------------------------------------------------------- made surfaces

        internal static Surface Extrusion(Curve profile, Vector3d direction, Point3d apex)
        {
            if (profile == null || !profile.IsValid)
            {
                return null;
            }
            bool toPoint = apex.IsValid;
            if (!toPoint && (!direction.IsValid || direction.Length <= RhinoMath.ZeroTolerance))
            {
                return null;
            }
            NurbsCurve nc = profile.ToNurbsCurve();
            if (nc == null)
            {
                return null;
            }
            int count = nc.Points.Count;
            NurbsSurface ns = NurbsSurface.Create(3, nc.IsRational, nc.Order, 2, count, 2);
            if (ns == null)
            {
                return null;
            }
            for (int i = 0; i < nc.Knots.Count; i++)
            {
                ns.KnotsU[i] = nc.Knots[i];
            }
            ns.KnotsV[0] = 0.0;
            ns.KnotsV[1] = toPoint ? 1.0 : direction.Length;
            for (int i = 0; i < count; i++)
            {
                ControlPoint cp = nc.Points[i];
                Point3d start = cp.Location;
                Point3d end = toPoint ? apex : start + direction;
                ns.Points.SetControlPoint(i, 0, new ControlPoint(start, cp.Weight));
                ns.Points.SetControlPoint(i, 1, new ControlPoint(end, cp.Weight));
            }
            return ns.IsValid ? ns : null;
        }

        internal static NurbsSurface FromCorners(Point3d c1, Point3d c2, Point3d c3, Point3d c4)
        {
            if (!c1.IsValid || !c2.IsValid || !c3.IsValid || !c4.IsValid)
            {
                return null;
            }
            // No surface when all four corners lie on one line.
            double size = Math.Max(Math.Max(c1.DistanceTo(c2), c2.DistanceTo(c3)), Math.Max(c3.DistanceTo(c4), c4.DistanceTo(c1)));
            double area = Vector3d.CrossProduct(c3 - c1, c4 - c2).Length;
            double spread = Math.Max(Vector3d.CrossProduct(c2 - c1, c3 - c1).Length, Vector3d.CrossProduct(c2 - c1, c4 - c1).Length);
            spread = Math.Max(spread, Math.Max(Vector3d.CrossProduct(c3 - c1, c4 - c1).Length, area));
            if (size <= RhinoMath.ZeroTolerance || spread <= 1e-12 * size * size)
            {
                return null;
            }
            var bu = new SplineBasis(1, SplineBasis.UniformKnots(1, 2, 0.0, 1.0));
            var cvs = new Point3d[2, 2];
            cvs[0, 0] = c1;
            cvs[1, 0] = c2;
            cvs[1, 1] = c3;
            cvs[0, 1] = c4;
            return MakeNurbs(bu, bu, cvs, null);
        }

        /// <summary>Chord-length parameters in [0, 1], averaged over the lines of the grid (uniform when degenerate).</summary>
        static double[] GridParameters(Point3d[,] grid, int direction)
        {
            int n = grid.GetLength(direction), other = grid.GetLength(1 - direction);
            var t = new double[n];
            int used = 0;
            for (int k = 0; k < other; k++)
            {
                var chord = new double[n];
                for (int i = 1; i < n; i++)
                {
                    Point3d a = direction == 0 ? grid[i - 1, k] : grid[k, i - 1];
                    Point3d b = direction == 0 ? grid[i, k] : grid[k, i];
                    chord[i] = chord[i - 1] + a.DistanceTo(b);
                }
                if (chord[n - 1] <= 1e-12)
                {
                    continue;
                }
                for (int i = 0; i < n; i++)
                {
                    t[i] += chord[i] / chord[n - 1];
                }
                used++;
            }
            bool uniform = used == 0;
            if (!uniform)
            {
                for (int i = 0; i < n; i++)
                {
                    t[i] /= used;
                }
                for (int i = 1; i < n && !uniform; i++)
                {
                    uniform = t[i] - t[i - 1] <= 1e-9;
                }
            }
            if (uniform)
            {
                for (int i = 0; i < n; i++)
                {
                    t[i] = (double)i / (n - 1);
                }
            }
            t[0] = 0.0;
            t[n - 1] = 1.0;
            return t;
        }

        /// <summary>Tensor-product interpolation of a grid at the given parameters.</summary>
        internal static NurbsSurface InterpolateGrid(Point3d[,] grid, double[] tu, double[] tv, int uDegree, int vDegree)
        {
            int nu = grid.GetLength(0), nv = grid.GetLength(1);
            uDegree = Math.Min(uDegree, nu - 1);
            vDegree = Math.Min(vDegree, nv - 1);
            var bu = new SplineBasis(uDegree, SplineBasis.AveragedKnots(tu, uDegree));
            var bv = new SplineBasis(vDegree, SplineBasis.AveragedKnots(tv, vDegree));
            var su = SplineSolver.Create(bu, tu, false);
            var sv = SplineSolver.Create(bv, tv, false);
            if (su == null || sv == null)
            {
                return null;
            }
            var mid = new Point3d[nu, nv];
            for (int b = 0; b < nv; b++)
            {
                var column = new Point3d[nu];
                for (int a = 0; a < nu; a++)
                {
                    column[a] = grid[a, b];
                }
                Point3d[] cv = su.Solve(column);
                for (int a = 0; a < nu; a++)
                {
                    mid[a, b] = cv[a];
                }
            }
            var cvs = new Point3d[nu, nv];
            for (int a = 0; a < nu; a++)
            {
                var row = new Point3d[nv];
                for (int b = 0; b < nv; b++)
                {
                    row[b] = mid[a, b];
                }
                Point3d[] cv = sv.Solve(row);
                for (int b = 0; b < nv; b++)
                {
                    cvs[a, b] = cv[b];
                }
            }
            return MakeNurbs(bu, bv, cvs, null);
        }

        internal static NurbsSurface ThroughPoints(IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree, bool uClosed, bool vClosed)
        {
            if (points == null || uCount < 2 || vCount < 2 || uDegree < 1 || vDegree < 1)
            {
                return null;
            }
            var list = new List<Point3d>(points);
            if (list.Count != uCount * vCount)
            {
                return null;
            }
            foreach (Point3d p in list)
            {
                if (!p.IsValid)
                {
                    return null;
                }
            }
            // A closed direction repeats its first line at the end (a closed surface with a seam).
            bool addU = uClosed && !SameLine(list, uCount, vCount, 0);
            bool addV = vClosed && !SameLine(list, uCount, vCount, 1);
            int nu = uCount + (addU ? 1 : 0), nv = vCount + (addV ? 1 : 0);
            var grid = new Point3d[nu, nv];
            for (int a = 0; a < nu; a++)
            {
                for (int b = 0; b < nv; b++)
                {
                    grid[a, b] = list[(a % uCount) * vCount + (b % vCount)];
                }
            }
            return InterpolateGrid(grid, GridParameters(grid, 0), GridParameters(grid, 1), uDegree, vDegree);
        }

        /// <summary>Whether the first and last lines of the grid across direction coincide.</summary>
        static bool SameLine(List<Point3d> list, int uCount, int vCount, int direction)
        {
            int n = direction == 0 ? vCount : uCount;
            for (int k = 0; k < n; k++)
            {
                Point3d first = direction == 0 ? list[k] : list[k * vCount];
                Point3d last = direction == 0 ? list[(uCount - 1) * vCount + k] : list[k * vCount + vCount - 1];
                if (first.DistanceTo(last) > RhinoMath.ZeroTolerance)
                {
                    return false;
                }
            }
            return true;
        }

        // ---------------------------------------------------------------- network surface

        internal static NurbsSurface NetworkSurface(IEnumerable<Curve> curves, double edgeTolerance, double interiorTolerance, out int error)
        {
            error = 1;
            var all = new List<Curve>();
            if (curves != null)
            {
                foreach (Curve c in curves)
                {
                    if (c != null && c.IsValid)
                    {
                        all.Add(c.DuplicateCurve());
                    }
                }
            }
            if (all.Count < 4)
            {
                return null;
            }
            double tol = Math.Max(Math.Max(edgeTolerance, interiorTolerance), 1e-9);

            // Sort: the curves crossing the first curve form the second family, the rest the first.
            var first = new List<Curve> { all[0] };
            var second = new List<Curve>();
            for (int k = 1; k < all.Count; k++)
            {
                double s, t;
                if (Crossing(all[0], all[k], tol, out s, out t))
                {
                    second.Add(all[k]);
                }
                else
                {
                    first.Add(all[k]);
                }
            }
            if (first.Count < 2 || second.Count < 2)
            {
                return null;
            }
            // Order the second family along the first curve and turn the first family's curves to
            // cross it in that order; then the same the other way round.
            if (!OrderFamily(second, first[0], tol) || !TurnFamily(first, second, tol)
                || !OrderFamily(first, second[0], tol) || !TurnFamily(second, first, tol))
            {
                return null;
            }
            int m = first.Count, n = second.Count;
            var s01 = new double[m, n];
            var t01 = new double[m, n];
            var crossing = new Point3d[m, n];
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    double s, t;
                    if (!Crossing(first[i], second[j], tol, out s, out t))
                    {
                        return null;
                    }
                    s01[i, j] = s;
                    t01[i, j] = t;
                    crossing[i, j] = (first[i].PointAt(s) + second[j].PointAt(t)) * 0.5;
                }
            }
            for (int i = 0; i < m; i++)
            {
                if (!Increasing(k => s01[i, k], n) )
                {
                    return null;
                }
            }
            for (int j = 0; j < n; j++)
            {
                if (!Increasing(k => t01[k, j], m))
                {
                    return null;
                }
            }

            // Node parameters: the mean normalised crossing parameters of each family.
            var sigma = new double[n];
            var tau = new double[m];
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < m; i++)
                {
                    sigma[j] += first[i].Domain.NormalizedParameterAt(s01[i, j]) / m;
                }
            }
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    tau[i] += second[j].Domain.NormalizedParameterAt(t01[i, j]) / n;
                }
            }
            if (!Increasing(k => sigma[k], n) || !Increasing(k => tau[k], m))
            {
                return null;
            }

            // From here on a failure reports 3. This stub never sets 2, which RhinoCommon
            // documents as the network failing to initialise. Every failure above this line
            // reports 1, the curve-sorting code: too few curves, families that do not cross, or
            // crossings out of order.
            error = 3;
            // Grid parameters: each node interval split into equal steps, so the grid holds the nodes.
            double[] gs = Refine(sigma, Steps(first, n));
            double[] gt = Refine(tau, Steps(second, m));
            var cardS = Cardinal.Create(sigma, Math.Min(3, n - 1));
            var cardT = Cardinal.Create(tau, Math.Min(3, m - 1));
            if (cardS == null || cardT == null)
            {
                return null;
            }
            // The first-family curves at grid parameter gs[a], the second family at gt[b].
            var firstAt = new Point3d[m, gs.Length];
            for (int i = 0; i < m; i++)
            {
                for (int a = 0; a < gs.Length; a++)
                {
                    firstAt[i, a] = first[i].PointAt(Reparameterise(gs[a], sigma, k => s01[i, k]));
                }
            }
            var secondAt = new Point3d[n, gt.Length];
            for (int j = 0; j < n; j++)
            {
                for (int b = 0; b < gt.Length; b++)
                {
                    secondAt[j, b] = second[j].PointAt(Reparameterise(gt[b], tau, k => t01[k, j]));
                }
            }
            // Gordon blend: both families interpolated across, minus the interpolated crossings.
            var grid = new Point3d[gs.Length, gt.Length];
            for (int a = 0; a < gs.Length; a++)
            {
                double[] ws = cardS.Weights(gs[a]);
                for (int b = 0; b < gt.Length; b++)
                {
                    double[] wt = cardT.Weights(gt[b]);
                    double x = 0.0, y = 0.0, z = 0.0;
                    for (int i = 0; i < m; i++)
                    {
                        x += wt[i] * firstAt[i, a].X;
                        y += wt[i] * firstAt[i, a].Y;
                        z += wt[i] * firstAt[i, a].Z;
                    }
                    for (int j = 0; j < n; j++)
                    {
                        x += ws[j] * secondAt[j, b].X;
                        y += ws[j] * secondAt[j, b].Y;
                        z += ws[j] * secondAt[j, b].Z;
                    }
                    for (int i = 0; i < m; i++)
                    {
                        for (int j = 0; j < n; j++)
                        {
                            double w = wt[i] * ws[j];
                            x -= w * crossing[i, j].X;
                            y -= w * crossing[i, j].Y;
                            z -= w * crossing[i, j].Z;
                        }
                    }
                    grid[a, b] = new Point3d(x, y, z);
                }
            }
            NurbsSurface result = InterpolateGrid(grid, gs, gt, 3, 3);
            if (result == null)
            {
                return null;
            }
            if (!result.IsValid)
            {
                error = 4;
                return null;
            }
            error = 0;
            return result;
        }

        static bool Increasing(Func<int, double> value, int count)
        {
            for (int k = 1; k < count; k++)
            {
                if (!(value(k) > value(k - 1)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Whether the curves cross (closest points within tol), and the parameters there.</summary>
        static bool Crossing(Curve a, Curve b, double tol, out double s, out double t)
        {
            s = t = 0.0;
            Point3d pa, pb;
            if (!a.ClosestPoints(b, out pa, out pb) || pa.DistanceTo(pb) > tol)
            {
                return false;
            }
            return a.ClosestPoint(pa, out s) && b.ClosestPoint(pb, out t);
        }

        /// <summary>Sorts the family by where its curves cross guide, then turns each so that it crosses the other family in order.</summary>
        static bool OrderFamily(List<Curve> family, Curve guide, double tol)
        {
            var keys = new List<KeyValuePair<double, Curve>>();
            foreach (Curve c in family)
            {
                double s, t;
                if (!Crossing(guide, c, tol, out s, out t))
                {
                    return false;
                }
                keys.Add(new KeyValuePair<double, Curve>(s, c));
            }
            keys.Sort((x, y) => x.Key.CompareTo(y.Key));
            family.Clear();
            foreach (var k in keys)
            {
                family.Add(k.Value);
            }
            return true;
        }

        /// <summary>Reverses the curves of family that cross the first curve of others after its last.</summary>
        static bool TurnFamily(List<Curve> family, List<Curve> others, double tol)
        {
            foreach (Curve c in family)
            {
                double s0, s1;
                if (!Crossing(c, others[0], tol, out s0, out _) || !Crossing(c, others[others.Count - 1], tol, out s1, out _))
                {
                    return false;
                }
                if (s0 > s1 && !c.Reverse())
                {
                    return false;
                }
            }
            return true;
        }

        static int Steps(List<Curve> family, int nodes)
        {
            int detail = 0;
            foreach (Curve c in family)
            {
                NurbsCurve nc = c.ToNurbsCurve();
                detail = Math.Max(detail, nc == null ? 4 : nc.Points.Count * 2);
            }
            return Math.Max(4, Math.Min(24, (int)Math.Ceiling((double)detail / (nodes - 1))));
        }

        static double[] Refine(double[] nodes, int steps)
        {
            var t = new List<double>();
            for (int k = 0; k + 1 < nodes.Length; k++)
            {
                for (int q = 0; q < steps; q++)
                {
                    t.Add(nodes[k] + (nodes[k + 1] - nodes[k]) * q / steps);
                }
            }
            t.Add(nodes[nodes.Length - 1]);
            return t.ToArray();
        }

        /// <summary>Curve parameter for grid parameter x: piecewise linear through (node k, crossing parameter k).</summary>
        static double Reparameterise(double x, double[] nodes, Func<int, double> crossingParameter)
        {
            int n = nodes.Length;
            int k = 0;
            while (k < n - 2 && x > nodes[k + 1])
            {
                k++;
            }
            double f = (x - nodes[k]) / (nodes[k + 1] - nodes[k]);
            f = Math.Max(0.0, Math.Min(1.0, f));
            return crossingParameter(k) + (crossingParameter(k + 1) - crossingParameter(k)) * f;
        }

        /// <summary>Cardinal functions of spline interpolation at given nodes: Weights(x)[k] blends value k.</summary>
        sealed class Cardinal
        {
            SplineBasis basis;
            double[,] inverse;

            internal static Cardinal Create(double[] nodes, int degree)
            {
                var basis = new SplineBasis(degree, SplineBasis.AveragedKnots(nodes, degree));
                int n = nodes.Length;
                var solver = SplineSolver.Create(basis, nodes, false);
                if (solver == null)
                {
                    return null;
                }
                // Columns of the inverse interpolation matrix: interpolate each unit vector.
                var inverse = new double[n, n];
                for (int k = 0; k < n; k++)
                {
                    var unit = new Point3d[n];
                    unit[k] = new Point3d(1.0, 0.0, 0.0);
                    Point3d[] cv = solver.Solve(unit);
                    for (int i = 0; i < n; i++)
                    {
                        inverse[i, k] = cv[i].X;
                    }
                }
                return new Cardinal { basis = basis, inverse = inverse };
            }

            internal double[] Weights(double x)
            {
                int n = inverse.GetLength(0);
                int span = basis.FindSpan(x);
                double[] values = basis.BasisAt(span, x);
                var w = new double[n];
                for (int r = 0; r <= basis.Degree; r++)
                {
                    int i = span - basis.Degree + r;
                    for (int k = 0; k < n; k++)
                    {
                        w[k] += values[r] * inverse[i, k];
                    }
                }
                return w;
            }
        }

        // ---------------------------------------------------------------- rail revolve

        internal static NurbsSurface RailRevolve(Curve profile, Curve rail, Line axis, bool scaleHeight)
        {
            if (profile == null || rail == null || !profile.IsValid || !rail.IsValid || !axis.IsValid || axis.Length <= RhinoMath.ZeroTolerance)
            {
                return null;
            }
            NurbsCurve nc = profile.ToNurbsCurve();
            if (nc == null)
            {
                return null;
            }
            Point3d origin = axis.From;
            Vector3d a = axis.Direction;
            a.Unitize();

            // The rail's radius, angle (unwound) and height about the axis, densely sampled.
            Interval rd = rail.Domain;
            Point3d r0 = rail.PointAtStart;
            double h0 = (r0 - origin) * a;
            Vector3d x0 = r0 - origin - a * h0;
            double radius0 = x0.Length;
            if (radius0 <= RhinoMath.ZeroTolerance)
            {
                return null;
            }
            x0.Unitize();
            Vector3d y0 = Vector3d.CrossProduct(a, x0);
            const int dense = 512;
            double turn = 0.0, last = 0.0;
            for (int k = 1; k <= dense; k++)
            {
                double angle = AngleAbout(rail.PointAt(rd.ParameterAt((double)k / dense)), origin, x0, y0);
                turn += Math.Abs(Unwind(angle, last) - last);
                last = Unwind(angle, last);
            }
            NurbsCurve railNurbs = rail.ToNurbsCurve();
            int railDetail = railNurbs == null ? 8 : 4 * railNurbs.Points.Count;
            int sections = Math.Max(8, Math.Min(512, Math.Max(railDetail, (int)Math.Ceiling(turn / (Math.PI / 32)))));

            int count = nc.Points.Count;
            var grid = new Point3d[sections + 1, count];
            var weights = new double[sections + 1, count];
            var tu = new double[sections + 1];
            double previous = 0.0;
            for (int k = 0; k <= sections; k++)
            {
                double t = k == sections ? rd.T1 : rd.ParameterAt((double)k / sections);
                tu[k] = (double)k / sections;
                Point3d r = rail.PointAt(t);
                double h = (r - origin) * a;
                Vector3d radial = r - origin - a * h;
                double scale = radial.Length / radius0;
                double angle = k == 0 ? 0.0 : Unwind(AngleAbout(r, origin, x0, y0), previous);
                previous = angle;
                Transform rotation = Transform.Rotation(angle, a, origin);
                for (int i = 0; i < count; i++)
                {
                    ControlPoint cp = nc.Points[i];
                    Point3d p = cp.Location;
                    double z = (p - origin) * a;
                    Vector3d w = p - origin - a * z;
                    w.Transform(rotation);
                    double zNew = scaleHeight ? h + (z - h0) * scale : z + (h - h0);
                    grid[k, i] = origin + a * zNew + w * scale;
                    weights[k, i] = cp.Weight;
                }
            }
            // Across the sections: interpolation of the control points; along the profile: its own knots.
            int uDegree = Math.Min(3, sections);
            var bu = new SplineBasis(uDegree, SplineBasis.AveragedKnots(tu, uDegree));
            var su = SplineSolver.Create(bu, tu, false);
            if (su == null)
            {
                return null;
            }
            var cvs = new Point3d[sections + 1, count];
            for (int i = 0; i < count; i++)
            {
                var column = new Point3d[sections + 1];
                for (int k = 0; k <= sections; k++)
                {
                    column[k] = grid[k, i];
                }
                Point3d[] cv = su.Solve(column);
                for (int k = 0; k <= sections; k++)
                {
                    cvs[k, i] = cv[k];
                }
            }
            var profileKnots = new double[nc.Knots.Count + 2];
            for (int i = 0; i < nc.Knots.Count; i++)
            {
                profileKnots[i + 1] = nc.Knots[i];
            }
            profileKnots[0] = profileKnots[1];
            profileKnots[profileKnots.Length - 1] = profileKnots[profileKnots.Length - 2];
            var bv = new SplineBasis(nc.Degree, profileKnots);
            return MakeNurbs(bu, bv, cvs, nc.IsRational ? weights : null);
        }

        static double AngleAbout(Point3d p, Point3d origin, Vector3d x0, Vector3d y0)
        {
            Vector3d d = p - origin;
            return Math.Atan2(d * y0, d * x0);
        }

        /// <summary>The angle plus the whole turns that bring it nearest to previous.</summary>
        static double Unwind(double angle, double previous)
        {
            while (angle - previous > Math.PI)
            {
                angle -= 2.0 * Math.PI;
            }
            while (angle - previous < -Math.PI)
            {
                angle += 2.0 * Math.PI;
            }
            return angle;
        }
    }

    /// <summary>B-spline basis on a full knot vector of Count + Degree + 1 knots (clamped, or periodic as the lofts use).</summary>
    internal sealed class SplineBasis
    {
        internal readonly int Degree;
        internal readonly int Count;
        internal readonly double[] Knots;

        internal SplineBasis(int degree, double[] fullKnots)
        {
            Degree = degree;
            Knots = fullKnots;
            Count = fullKnots.Length - degree - 1;
        }

        /// <summary>Clamped knots with uniform interior spacing on [t0, t1].</summary>
        internal static double[] UniformKnots(int degree, int count, double t0, double t1)
        {
            var k = new double[count + degree + 1];
            int spans = count - degree;
            for (int i = 0; i < k.Length; i++)
            {
                if (i <= degree)
                {
                    k[i] = t0;
                }
                else if (i >= count)
                {
                    k[i] = t1;
                }
                else
                {
                    k[i] = t0 + (t1 - t0) * (i - degree) / spans;
                }
            }
            return k;
        }

        /// <summary>Clamped knots for interpolation at parameters t (interior knots: averages of degree parameters).</summary>
        internal static double[] AveragedKnots(double[] t, int degree)
        {
            int n = t.Length;
            var k = new double[n + degree + 1];
            for (int i = 0; i <= degree; i++)
            {
                k[i] = t[0];
                k[n + i] = t[n - 1];
            }
            for (int j = 1; j < n - degree; j++)
            {
                double sum = 0.0;
                for (int i = j; i < j + degree; i++)
                {
                    sum += t[i];
                }
                k[j + degree] = sum / degree;
            }
            return k;
        }

        internal int FindSpan(double t)
        {
            return CurveFitting.FindSpan(Knots, Degree, Count, t);
        }

        /// <summary>The Degree + 1 nonzero basis values at t for functions span - Degree .. span.</summary>
        internal double[] BasisAt(int span, double t)
        {
            double[,] d = CurveFitting.Basis(Knots, Degree, span, t, 0);
            var values = new double[Degree + 1];
            for (int r = 0; r <= Degree; r++)
            {
                values[r] = d[0, r];
            }
            return values;
        }
    }

    /// <summary>
    /// Interpolation (as many parameters as control points) or least squares (more parameters, the
    /// end control points held at the end data points) for one B-spline basis and one set of
    /// parameters, factored once for many data sets.
    /// </summary>
    internal sealed class SplineSolver
    {
        SplineBasis basis;
        int[] spans;
        double[][] values;
        bool fixEnds;
        double[,] lu;
        int[] pivot;

        internal static SplineSolver Create(SplineBasis basis, double[] t, bool fixEnds)
        {
            int m = t.Length, n = basis.Count;
            if (m < n)
            {
                return null;
            }
            var solver = new SplineSolver { basis = basis, spans = new int[m], values = new double[m][] };
            for (int a = 0; a < m; a++)
            {
                solver.spans[a] = basis.FindSpan(t[a]);
                solver.values[a] = basis.BasisAt(solver.spans[a], t[a]);
            }
            solver.fixEnds = fixEnds && m > n && n >= 2;
            int size;
            double[,] matrix;
            if (m == n)
            {
                size = n;
                matrix = new double[n, n];
                for (int a = 0; a < m; a++)
                {
                    for (int r = 0; r <= basis.Degree; r++)
                    {
                        matrix[a, solver.spans[a] - basis.Degree + r] += solver.values[a][r];
                    }
                }
            }
            else
            {
                int first = solver.fixEnds ? 1 : 0, last = solver.fixEnds ? n - 2 : n - 1;
                size = last - first + 1;
                matrix = new double[Math.Max(size, 0), Math.Max(size, 0)];
                for (int a = 0; a < m; a++)
                {
                    int s0 = solver.spans[a] - basis.Degree;
                    for (int r = 0; r <= basis.Degree; r++)
                    {
                        int i = s0 + r - first;
                        if (i < 0 || i >= size)
                        {
                            continue;
                        }
                        for (int q = 0; q <= basis.Degree; q++)
                        {
                            int j = s0 + q - first;
                            if (j < 0 || j >= size)
                            {
                                continue;
                            }
                            matrix[i, j] += solver.values[a][r] * solver.values[a][q];
                        }
                    }
                }
            }
            if (size > 0 && !CurveFitting.Factor(matrix, size, 1e-14, out solver.pivot))
            {
                return null;
            }
            solver.lu = matrix;
            return solver;
        }

        /// <summary>Control points for the data (one point per parameter).</summary>
        internal Point3d[] Solve(IList<Point3d> data)
        {
            int m = values.Length, n = basis.Count, p = basis.Degree;
            var result = new Point3d[n];
            if (m == n)
            {
                for (int c = 0; c < 3; c++)
                {
                    var b = new double[n];
                    for (int a = 0; a < m; a++)
                    {
                        b[a] = data[a][c];
                    }
                    CurveFitting.Substitute(lu, pivot, b);
                    for (int i = 0; i < n; i++)
                    {
                        result[i][c] = b[i];
                    }
                }
                return result;
            }
            int first = fixEnds ? 1 : 0, last = fixEnds ? n - 2 : n - 1;
            int size = last - first + 1;
            if (fixEnds)
            {
                result[0] = data[0];
                result[n - 1] = data[m - 1];
            }
            for (int c = 0; c < 3; c++)
            {
                var b = new double[size];
                for (int a = 0; a < m; a++)
                {
                    int s0 = spans[a] - p;
                    double rhs = data[a][c];
                    if (fixEnds)
                    {
                        for (int r = 0; r <= p; r++)
                        {
                            int i = s0 + r;
                            if (i == 0)
                            {
                                rhs -= values[a][r] * data[0][c];
                            }
                            else if (i == n - 1)
                            {
                                rhs -= values[a][r] * data[m - 1][c];
                            }
                        }
                    }
                    for (int r = 0; r <= p; r++)
                    {
                        int i = s0 + r - first;
                        if (i >= 0 && i < size)
                        {
                            b[i] += values[a][r] * rhs;
                        }
                    }
                }
                if (size > 0)
                {
                    CurveFitting.Substitute(lu, pivot, b);
                }
                for (int i = 0; i < size; i++)
                {
                    result[i + first][c] = b[i];
                }
            }
            return result;
        }

        /// <summary>The spline with control points cvs at the a-th parameter.</summary>
        internal Point3d ValueAt(int a, IList<Point3d> cvs)
        {
            int s0 = spans[a] - basis.Degree;
            double x = 0.0, y = 0.0, z = 0.0;
            for (int r = 0; r <= basis.Degree; r++)
            {
                Point3d c = cvs[s0 + r];
                x += values[a][r] * c.X;
                y += values[a][r] * c.Y;
                z += values[a][r] * c.Z;
            }
            return new Point3d(x, y, z);
        }
    }
}
