// Stands in for the RhinoCommon Brep members that Rhino3dm lacks for lofts, sweeps and edge
// surfaces, written from the plug-in's calls. Lofts make the sections compatible (one degree, one
// knot vector, by degree raising and knot insertion; sections that would need too many knots are
// rebuilt to one point count) and then interpolate or take their control points across as the loft
// type asks. Sweeps place the shapes in frames along the rail(s) at enough stations to meet the
// tolerance and loft those. Edge surfaces are Coons patches built from the boundary curves. Where a
// result cannot match Rhino exactly (the parameterisation across the sections, how shapes blend
// between stations, which side of a three-sided patch is the degenerate one), it gives the plainest
// honest result.
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

/// <summary>
/// The static members as extension members. The class is in the global namespace so that, like
/// the real static members, they are found wherever Brep is, also in files that name Rhino.Geometry
/// in full or through an alias instead of importing it.
/// </summary>
public static class Lofts
{
    extension(Brep)
    {
        /// <summary>
        /// Surface through the curves in the given order (U across them, from the first to the last;
        /// V along them), with optional apex points before the first / after the last
        /// (Point3d.Unset = none). Empty on failure.
        /// </summary>
        public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
        {
            return LoftMaking.AsBreps(LoftMaking.Loft(curves, start, end, loftType, closed));
        }

        /// <summary>One-rail sweep of one shape (U along the rail, V along the shape). Empty on failure.</summary>
        public static Brep[] CreateFromSweep(Curve rail, Curve shape, bool closed, double tolerance)
        {
            return LoftMaking.AsBreps(LoftMaking.Sweep1(rail, new[] { shape }, closed, tolerance));
        }

        /// <summary>One-rail sweep through several shapes placed along the rail. Empty on failure.</summary>
        public static Brep[] CreateFromSweep(Curve rail, IEnumerable<Curve> shapes, bool closed, double tolerance)
        {
            return LoftMaking.AsBreps(LoftMaking.Sweep1(rail, shapes, closed, tolerance));
        }

        /// <summary>Two-rail sweep of one shape spanning rail1 to rail2. Empty on failure.</summary>
        public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, Curve shape, bool closed, double tolerance)
        {
            return LoftMaking.AsBreps(LoftMaking.Sweep2(rail1, rail2, new[] { shape }, closed, tolerance));
        }

        /// <summary>Two-rail sweep through several shapes spanning rail1 to rail2. Empty on failure.</summary>
        public static Brep[] CreateFromSweep(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool closed, double tolerance)
        {
            return LoftMaking.AsBreps(LoftMaking.Sweep2(rail1, rail2, shapes, closed, tolerance));
        }

        /// <summary>
        /// Coons patch bounded by 2, 3 or 4 curves (2: ruled between them; 3: one side collapsed to a
        /// point; 4: all four sides). Null on failure.
        /// </summary>
        public static Brep CreateEdgeSurface(IEnumerable<Curve> curves)
        {
            NurbsSurface s = LoftMaking.EdgeSurface(curves);
            return s == null ? null : Brep.CreateFromSurface(s);
        }
    }
}

namespace Rhino.Geometry
{
    /// <summary>The numerical work behind Lofts.</summary>
    internal static class LoftMaking
    {
        const double KnotEps = 1e-9;
        const int MaxMergedCount = 200;
        const int MaxStations = 512;

        /// <summary>Compatible sections: one degree, one knot vector (openNURBS form, on [0,1]), homogeneous CVs.</summary>
        internal sealed class Sections
        {
            public int Degree;
            public double[] Knots;
            public bool Rational;
            public Interval Domain;
            public List<Point4d[]> Cvs = new List<Point4d[]>();
            public int Count => Knots.Length - Degree + 1;
        }

        internal static Brep[] AsBreps(NurbsSurface s)
        {
            if (s == null)
                return new Brep[0];
            Brep b = Brep.CreateFromSurface(s);
            return b == null ? new Brep[0] : new[] { b };
        }

        // ---------------------------------------------------------------- lofts

        internal static NurbsSurface Loft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
        {
            if (curves == null)
                return null;
            var list = new List<Curve>(curves);
            if (list.Count == 0 || list.Exists(c => c == null))
                return null;
            if (closed && list.Count < 3)
                closed = false;
            bool useStart = !closed && start.IsValid;
            bool useEnd = !closed && end.IsValid;
            if (list.Count + (useStart ? 1 : 0) + (useEnd ? 1 : 0) < 2)
                return null;

            for (int attempt = 0; attempt < 2; attempt++)
            {
                Sections sec = Compatible(list, attempt == 1);
                if (sec == null)
                    return null;
                var rows = new List<Point4d[]>(sec.Cvs);
                if (useStart)
                    rows.Insert(0, Apex(start, rows[0]));
                if (useEnd)
                    rows.Add(Apex(end, rows[rows.Count - 1]));
                NurbsSurface s = LoftRows(sec, rows, loftType, closed);
                if (s != null)
                    return s;
                if (!sec.Rational)
                    return null;
                // Rational sections whose weights interpolate to zero or below: loft non-rational rebuilds.
            }
            return null;
        }

        static Point4d[] Apex(Point3d p, Point4d[] like)
        {
            var row = new Point4d[like.Length];
            for (int i = 0; i < like.Length; i++)
                row[i] = new Point4d(p.X * like[i].W, p.Y * like[i].W, p.Z * like[i].W, like[i].W);
            return row;
        }

        static NurbsSurface LoftRows(Sections sec, List<Point4d[]> rows, LoftType loftType, bool closed)
        {
            int n = rows.Count;
            int gapCount = closed ? n : n - 1;
            var gaps = new double[gapCount];
            double total = 0.0;
            for (int i = 0; i < gapCount; i++)
            {
                gaps[i] = RowDistance(rows[i], rows[(i + 1) % n]);
                total += gaps[i];
            }
            for (int i = 0; i < gapCount; i++)
            {
                if (total <= 1e-300)
                    gaps[i] = 1.0;
                else if (gaps[i] < 1e-9 * total)
                    gaps[i] = 1e-9 * total;
                switch (loftType)
                {
                    case LoftType.Tight:
                        gaps[i] = Math.Sqrt(gaps[i]);
                        break;
                    case LoftType.Uniform:
                    case LoftType.Loose:
                        gaps[i] = 1.0;
                        break;
                }
            }
            var t = new double[gapCount + 1];
            for (int i = 0; i < gapCount; i++)
                t[i + 1] = t[i] + gaps[i];

            int degree = loftType == LoftType.Straight ? 1 : Math.Min(3, n - 1);
            double[] knots;
            Point4d[][] across;
            bool ok = loftType == LoftType.Loose
                ? ControlPointsAcross(rows, degree, closed, out knots, out across)
                : InterpolateAcross(rows, t, degree, closed, out knots, out across);
            if (!ok)
                return null;
            return BuildSurface(sec, knots, degree, across, true);
        }

        /// <summary>Mean distance between corresponding control points of two rows.</summary>
        static double RowDistance(Point4d[] a, Point4d[] b)
        {
            double sum = 0.0;
            for (int i = 0; i < a.Length; i++)
                sum += Euclid(a[i]).DistanceTo(Euclid(b[i]));
            return sum / a.Length;
        }

        static Point3d Euclid(Point4d h)
        {
            double w = h.W == 0.0 ? 1.0 : h.W;
            return new Point3d(h.X / w, h.Y / w, h.Z / w);
        }

        /// <summary>
        /// Curves made compatible: periodic ones clamped, domains normalised, degrees raised to the
        /// highest, all rational when one is, knot vectors merged by insertion. When that would need
        /// too many control points (or rebuild is asked), each curve is first rebuilt as a cubic
        /// with the largest control point count among them.
        /// </summary>
        internal static Sections Compatible(IList<Curve> curves, bool rebuild)
        {
            var list = new List<NurbsCurve>();
            int maxCount = 0;
            foreach (Curve c in curves)
            {
                if (c == null || !c.IsValid)
                    return null;
                NurbsCurve nc = c.ToNurbsCurve();
                if (nc == null)
                    return null;
                list.Add(nc);
                maxCount = Math.Max(maxCount, nc.Points.Count);
            }
            if (list.Count == 0)
                return null;
            Interval domain = list[0].Domain;
            if (rebuild)
            {
                int count = Math.Max(4, maxCount);
                for (int i = 0; i < list.Count; i++)
                {
                    NurbsCurve r = list[i].Rebuild(count, 3, false);
                    if (r == null)
                        return null;
                    list[i] = r;
                }
            }

            int degree = 1;
            bool rational = false;
            foreach (NurbsCurve nc in list)
            {
                if (nc.IsPeriodic)
                    nc.Knots.ClampEnd(CurveEnd.Both);
                nc.Domain = new Interval(0.0, 1.0);
                degree = Math.Max(degree, nc.Degree);
                rational |= nc.IsRational;
            }
            foreach (NurbsCurve nc in list)
            {
                if (nc.Degree < degree && !nc.IncreaseDegree(degree))
                    return null;
                if (rational && !nc.IsRational)
                    nc.Points.MakeRational();
            }

            var merged = new List<double>();
            var mults = new List<int>();
            foreach (NurbsCurve nc in list)
            {
                foreach (var km in InteriorKnots(nc))
                {
                    int j = merged.FindIndex(v => Math.Abs(v - km.Key) < KnotEps);
                    if (j >= 0)
                    {
                        mults[j] = Math.Max(mults[j], km.Value);
                        continue;
                    }
                    int at = 0;
                    while (at < merged.Count && merged[at] < km.Key)
                        at++;
                    merged.Insert(at, km.Key);
                    mults.Insert(at, km.Value);
                }
            }
            int mergedCount = list[0].Points.Count;
            foreach (int m in mults)
                mergedCount += m;
            foreach (var km in InteriorKnots(list[0]))
                mergedCount -= km.Value;
            if (!rebuild && list.Count > 1 && mergedCount > Math.Max(MaxMergedCount, 3 * maxCount))
                return Compatible(curves, true);

            foreach (NurbsCurve nc in list)
            {
                for (int j = 0; j < merged.Count; j++)
                {
                    double at;
                    int have = Multiplicity(nc, merged[j], out at);
                    if (have < mults[j] && !nc.Knots.InsertKnot(have > 0 ? at : merged[j], mults[j]))
                        return null;
                }
            }
            int cvCount = list[0].Points.Count;
            foreach (NurbsCurve nc in list)
            {
                if (nc.Points.Count != cvCount || nc.Degree != degree)
                    return rebuild ? null : Compatible(curves, true);
            }

            var sec = new Sections { Degree = degree, Rational = rational };
            sec.Domain = domain.IsValid && domain.T1 > domain.T0 ? domain : new Interval(0.0, 1.0);
            sec.Knots = new double[list[0].Knots.Count];
            for (int i = 0; i < sec.Knots.Length; i++)
                sec.Knots[i] = list[0].Knots[i];
            foreach (NurbsCurve nc in list)
            {
                var row = new Point4d[cvCount];
                for (int i = 0; i < cvCount; i++)
                {
                    Point4d h;
                    nc.Points.GetPoint(i, out h);
                    if (!rational)
                        h.W = 1.0;
                    row[i] = h;
                }
                sec.Cvs.Add(row);
            }
            return sec;
        }

        /// <summary>Distinct knots strictly inside the domain, with their multiplicities.</summary>
        static List<KeyValuePair<double, int>> InteriorKnots(NurbsCurve nc)
        {
            var result = new List<KeyValuePair<double, int>>();
            int p = nc.Degree;
            int count = nc.Knots.Count;
            double t0 = nc.Knots[p - 1], t1 = nc.Knots[count - p];
            for (int i = p; i <= count - p - 1; i++)
            {
                double k = nc.Knots[i];
                if (k - t0 < KnotEps || t1 - k < KnotEps)
                    continue;
                if (result.Count > 0 && Math.Abs(result[result.Count - 1].Key - k) < KnotEps)
                    result[result.Count - 1] = new KeyValuePair<double, int>(result[result.Count - 1].Key, result[result.Count - 1].Value + 1);
                else
                    result.Add(new KeyValuePair<double, int>(k, 1));
            }
            return result;
        }

        static int Multiplicity(NurbsCurve nc, double value, out double at)
        {
            at = value;
            int m = 0;
            for (int i = 0; i < nc.Knots.Count; i++)
            {
                if (Math.Abs(nc.Knots[i] - value) < KnotEps)
                {
                    at = nc.Knots[i];
                    m++;
                }
            }
            return m;
        }

        // ---------------------------------------------------------------- across the sections

        /// <summary>
        /// Interpolates each column of the rows at the parameters t (open: one per row, knots by
        /// averaging; closed: t has one more value, the period's end, and the result is periodic).
        /// Returns the full knot vector (with the end knots) and the control point rows.
        /// </summary>
        internal static bool InterpolateAcross(List<Point4d[]> rows, double[] t, int p, bool closed, out double[] knots, out Point4d[][] cvs)
        {
            int n = rows.Count;
            int m = rows[0].Length;
            knots = null;
            cvs = null;
            var a = new double[n, n];
            if (!closed)
            {
                knots = SplineBasis.AveragedKnots(t, p);
                var basis = new SplineBasis(p, knots);
                for (int k = 0; k < n; k++)
                {
                    int span = basis.FindSpan(t[k]);
                    double[] nb = basis.BasisAt(span, t[k]);
                    for (int r = 0; r <= p; r++)
                        a[k, span - p + r] += nb[r];
                }
            }
            else
            {
                knots = PeriodicKnots(t, p, out double[] fundamental);
                var basis = new SplineBasis(p, knots);
                double period = t[n] - t[0];
                for (int k = 0; k < n; k++)
                {
                    double u = Wrap(t[k], fundamental[0], period);
                    int span = basis.FindSpan(u);
                    double[] nb = basis.BasisAt(span, u);
                    for (int r = 0; r <= p; r++)
                        a[k, (span - p + r) % n] += nb[r];
                }
            }

            var b = new double[n, 4 * m];
            for (int k = 0; k < n; k++)
            {
                for (int i = 0; i < m; i++)
                {
                    b[k, 4 * i] = rows[k][i].X;
                    b[k, 4 * i + 1] = rows[k][i].Y;
                    b[k, 4 * i + 2] = rows[k][i].Z;
                    b[k, 4 * i + 3] = rows[k][i].W;
                }
            }
            if (!Solve(a, b))
                return false;
            if (closed && p % 2 == 0)
            {
                // Even degree: a knot inserted at t[0] (the same curve) puts the seam on section 0.
                var c = new double[n + 1, 4 * m];
                for (int j = 0; j <= n; j++)
                {
                    double alpha = j < p ? (t[0] - knots[j]) / (knots[j + p] - knots[j]) : 0.0;
                    for (int i = 0; i < 4 * m; i++)
                        c[j, i] = alpha * b[j % n, i] + (1.0 - alpha) * b[(j + n - 1) % n, i];
                }
                knots = PeriodicKnots(t, p, out _, true);
                b = c;
                n++;
            }
            int count = closed ? n + p : n;
            cvs = new Point4d[count][];
            for (int j = 0; j < count; j++)
            {
                int k = j % n;
                cvs[j] = new Point4d[m];
                for (int i = 0; i < m; i++)
                    cvs[j][i] = new Point4d(b[k, 4 * i], b[k, 4 * i + 1], b[k, 4 * i + 2], b[k, 4 * i + 3]);
            }
            return true;
        }

        /// <summary>The rows themselves as control points across, uniform knots (periodic when closed).</summary>
        static bool ControlPointsAcross(List<Point4d[]> rows, int p, bool closed, out double[] knots, out Point4d[][] cvs)
        {
            int n = rows.Count;
            if (!closed)
            {
                knots = new double[n + p + 1];
                for (int i = 0; i <= p; i++)
                {
                    knots[i] = 0.0;
                    knots[n + i] = n - p;
                }
                for (int j = 1; j < n - p; j++)
                    knots[j + p] = j;
                cvs = rows.ToArray();
                return true;
            }
            var t = new double[n + 1];
            for (int i = 0; i <= n; i++)
                t[i] = i;
            knots = PeriodicKnots(t, p, out _);
            cvs = new Point4d[n + p][];
            for (int j = 0; j < n + p; j++)
                cvs[j] = rows[j % n];
            return true;
        }

        /// <summary>
        /// Full knot vector of a periodic B-spline with n distinct control points: knots at the
        /// parameters (odd degree) or halfway between them (even degree), repeated by the period;
        /// seam adds a knot at t[0] first (n + 1 distinct control points).
        /// </summary>
        static double[] PeriodicKnots(double[] t, int p, out double[] fundamental, bool seam = false)
        {
            int n = t.Length - 1;
            double period = t[n] - t[0];
            int s = seam ? 1 : 0;
            fundamental = new double[n + s];
            if (seam) fundamental[0] = t[0];
            for (int i = 0; i < n; i++)
                fundamental[i + s] = p % 2 == 1 ? t[i] : 0.5 * (t[i] + t[i + 1]);
            n += s;
            var knots = new double[n + 2 * p + 1];
            for (int j = 0; j < knots.Length; j++)
            {
                int i = j - p;
                int wrap = (int)Math.Floor((double)i / n);
                knots[j] = fundamental[i - wrap * n] + wrap * period;
            }
            return knots;
        }

        static double Wrap(double u, double start, double period)
        {
            double x = (u - start) % period;
            if (x < 0.0)
                x += period;
            return start + x;
        }

        /// <summary>Solves a x = b in place (b holds the solution), each column on one LU factorisation of a.</summary>
        static bool Solve(double[,] a, double[,] b)
        {
            int n = a.GetLength(0);
            if (!CurveFitting.Factor(a, n, 1e-14, out int[] pivot))
                return false;
            var column = new double[n];
            for (int k = 0; k < b.GetLength(1); k++)
            {
                for (int r = 0; r < n; r++)
                    column[r] = b[r, k];
                CurveFitting.Substitute(a, pivot, column);
                for (int r = 0; r < n; r++)
                    b[r, k] = column[r];
            }
            return true;
        }

        /// <summary>
        /// The NURBS surface of the sections (one direction) and the rows across (other direction).
        /// acrossFirst puts the across direction on U (lofts: U across the sections; sweeps: U along the rail). Null when a weight
        /// is not positive or the surface is not valid.
        /// </summary>
        internal static NurbsSurface BuildSurface(Sections sec, double[] acrossKnots, int acrossDegree, Point4d[][] across, bool acrossFirst)
        {
            int m = sec.Count;
            int count = across.Length;
            bool rational = sec.Rational;
            foreach (Point4d[] row in across)
            {
                foreach (Point4d h in row)
                {
                    if (!(h.W > 1e-12))
                        return null;
                    if (Math.Abs(h.W - 1.0) > 1e-12)
                        rational = true;
                }
            }
            int orderS = sec.Degree + 1, orderA = acrossDegree + 1;
            NurbsSurface s = acrossFirst
                ? NurbsSurface.Create(3, rational, orderA, orderS, count, m)
                : NurbsSurface.Create(3, rational, orderS, orderA, m, count);
            if (s == null)
                return null;
            var ks = acrossFirst ? s.KnotsV : s.KnotsU;
            var ka = acrossFirst ? s.KnotsU : s.KnotsV;
            for (int i = 0; i < sec.Knots.Length; i++)
                ks[i] = sec.Domain.T0 + sec.Knots[i] * sec.Domain.Length;
            for (int i = 0; i < ka.Count; i++)
                ka[i] = acrossKnots[i + 1];
            for (int j = 0; j < count; j++)
            {
                for (int i = 0; i < m; i++)
                {
                    Point4d h = across[j][i];
                    if (!rational)
                        h = new Point4d(h.X / h.W, h.Y / h.W, h.Z / h.W, 1.0);
                    if (acrossFirst)
                        s.Points.SetPoint(j, i, h);
                    else
                        s.Points.SetPoint(i, j, h);
                }
            }
            return s.IsValid ? s : null;
        }

        // ---------------------------------------------------------------- sweeps

        /// <summary>A placement frame at a station: origin, axes (Z along the sweep) and scale.</summary>
        internal struct Frame
        {
            public Point3d O;
            public Vector3d X, Y, Z;
            public double Scale;

            public Point3d ToLocal(Point3d p)
            {
                Vector3d d = p - O;
                double s = Scale > 1e-300 ? Scale : 1.0;
                return new Point3d(d * X / s, d * Y / s, d * Z / s);
            }

            public Point3d ToWorld(Point3d l)
            {
                return O + Scale * (l.X * X + l.Y * Y + l.Z * Z);
            }
        }

        internal static NurbsSurface Sweep1(Curve rail, IEnumerable<Curve> shapes, bool closed, double tolerance)
        {
            if (rail == null || !rail.IsValid || shapes == null)
                return null;
            var list = new List<Curve>(shapes);
            if (list.Count == 0 || list.Exists(c => c == null))
                return null;
            double tol = tolerance > 0.0 ? tolerance : CurveFitting.DefaultTolerance;
            double length = rail.GetLength();
            if (!(length > 0.0))
                return null;

            var pos = new double[list.Count];
            for (int k = 0; k < list.Count; k++)
            {
                double t;
                if (!ShapeOnRail(rail, list[k], tol, out t))
                    return null;
                pos[k] = NormalizedLength(rail, t, length);
            }
            bool railClosed = rail.IsClosed;
            Func<double[], Frame[]> frames = s => RailFrames(rail, s, railClosed);
            return Sweep(list, pos, frames, length, closed && railClosed, tol, rail.SpanCount);
        }

        internal static NurbsSurface Sweep2(Curve rail1, Curve rail2, IEnumerable<Curve> shapes, bool closed, double tolerance)
        {
            if (rail1 == null || rail2 == null || !rail1.IsValid || !rail2.IsValid || shapes == null)
                return null;
            var list = new List<Curve>(shapes);
            if (list.Count == 0 || list.Exists(c => c == null))
                return null;
            double tol = tolerance > 0.0 ? tolerance : CurveFitting.DefaultTolerance;
            double length1 = rail1.GetLength(), length2 = rail2.GetLength();
            if (!(length1 > 0.0) || !(length2 > 0.0))
                return null;

            var pos1 = new double[list.Count];
            var pos2 = new double[list.Count];
            for (int k = 0; k < list.Count; k++)
            {
                double t1, t2;
                if (!ShapeOnRail(rail1, list[k], tol, out t1) || !ShapeOnRail(rail2, list[k], tol, out t2))
                    return null;
                pos1[k] = NormalizedLength(rail1, t1, length1);
                pos2[k] = NormalizedLength(rail2, t2, length2);
            }

            // Where a station on rail1 meets rail2: piecewise linear in normalised length through the
            // shapes' positions (the rails' ends match); straight proportion if that is not monotone.
            var map1 = new List<double> { 0.0 };
            var map2 = new List<double> { 0.0 };
            var order = SortedOrder(pos1);
            foreach (int k in order)
            {
                if (pos1[k] - map1[map1.Count - 1] < 1e-9 || 1.0 - pos1[k] < 1e-9)
                    continue;
                map1.Add(pos1[k]);
                map2.Add(pos2[k]);
            }
            map1.Add(1.0);
            map2.Add(1.0);
            for (int i = 1; i < map2.Count; i++)
            {
                if (map2[i] <= map2[i - 1])
                {
                    map1 = new List<double> { 0.0, 1.0 };
                    map2 = new List<double> { 0.0, 1.0 };
                    break;
                }
            }

            Func<double[], Frame[]> frames = s =>
            {
                var result = new Frame[s.Length];
                for (int i = 0; i < s.Length; i++)
                {
                    double s2 = PiecewiseLinear(map1, map2, s[i]);
                    double t1 = LengthParameter(rail1, s[i]), t2 = LengthParameter(rail2, s2);
                    Point3d a = rail1.PointAt(t1), b = rail2.PointAt(t2);
                    Vector3d x = b - a;
                    double d = x.Length;
                    if (d > 1e-300)
                        x /= d;
                    else
                        x = i > 0 ? result[i - 1].X : Perpendicular(rail1.TangentAt(t1));
                    Vector3d tan = rail1.TangentAt(t1) + rail2.TangentAt(t2);
                    Vector3d z = tan - (tan * x) * x;
                    if (!z.Unitize())
                    {
                        z = i > 0 ? result[i - 1].Z : Perpendicular(x);
                        z = z - (z * x) * x;
                        z.Unitize();
                    }
                    Vector3d y = Vector3d.CrossProduct(z, x);
                    result[i] = new Frame { O = a, X = x, Y = y, Z = z, Scale = d };
                }
                return result;
            };
            bool periodic = closed && rail1.IsClosed && rail2.IsClosed;
            return Sweep(list, pos1, frames, length1, periodic, tol, Math.Max(rail1.SpanCount, rail2.SpanCount));
        }

        /// <summary>
        /// Places the shapes (made compatible) at stations along the sweep, blending linearly between
        /// consecutive shapes and carrying the first / last to the ends, and interpolates the stations
        /// (arc-length parameters, so U runs in proportion to the rail's length). The stations are
        /// doubled until the surface halfway between stations is within tol of the placed shape there.
        /// </summary>
        static NurbsSurface Sweep(List<Curve> shapes, double[] pos, Func<double[], Frame[]> frames, double length, bool periodic, double tol, int railSpans)
        {
            Sections sec = Compatible(shapes, false);
            if (sec == null)
                return null;
            int[] order = SortedOrder(pos);
            var keys = new List<double> { 0.0 };
            var keyShapes = new List<int>();
            var shapeKeys = new List<double>();
            foreach (int k in order)
            {
                double s = Math.Max(0.0, Math.Min(1.0, pos[k]));
                if (shapeKeys.Count > 0 && s - shapeKeys[shapeKeys.Count - 1] < 1e-9)
                    continue;
                keyShapes.Add(k);
                shapeKeys.Add(s);
                if (s - keys[keys.Count - 1] >= 1e-9 && 1.0 - s >= 1e-9)
                    keys.Add(s);
            }
            keys.Add(1.0);

            int target = Math.Max(12, 4 * Math.Max(1, railSpans));
            NurbsSurface best = null;
            while (true)
            {
                var stations = new List<double>();
                for (int g = 0; g + 1 < keys.Count; g++)
                {
                    double a = keys[g], b = keys[g + 1];
                    int pieces = Math.Max(1, (int)Math.Ceiling(target * (b - a) - 1e-9));
                    for (int i = 0; i < pieces; i++)
                        stations.Add(a + (b - a) * i / pieces);
                }
                stations.Add(1.0);
                if (stations.Count < 4)
                {
                    target *= 2;
                    continue;
                }

                // Stations and the checks halfway between them, framed in one pass.
                var all = new double[2 * stations.Count - 1];
                for (int i = 0; i < stations.Count; i++)
                {
                    all[2 * i] = stations[i];
                    if (i + 1 < stations.Count)
                        all[2 * i + 1] = 0.5 * (stations[i] + stations[i + 1]);
                }
                Frame[] f = frames(all);
                if (f == null)
                    return null;

                // Each shape in the frame of its own station.
                var locals = new List<Point4d[]>();
                for (int q = 0; q < keyShapes.Count; q++)
                {
                    int at = NearestIndex(all, shapeKeys[q]);
                    Point4d[] row = sec.Cvs[keyShapes[q]];
                    var local = new Point4d[row.Length];
                    for (int i = 0; i < row.Length; i++)
                    {
                        Point3d l = f[at].ToLocal(Euclid(row[i]));
                        local[i] = new Point4d(l.X, l.Y, l.Z, row[i].W);
                    }
                    locals.Add(local);
                }

                var placed = new Point4d[all.Length][];
                for (int i = 0; i < all.Length; i++)
                    placed[i] = Place(locals, shapeKeys, all[i], f[i]);

                var rows = new List<Point4d[]>();
                int rowCount = periodic ? stations.Count - 1 : stations.Count;
                var t = new double[periodic ? rowCount + 1 : rowCount];
                for (int i = 0; i < rowCount; i++)
                {
                    rows.Add(placed[2 * i]);
                    t[i] = stations[i] * length;
                }
                if (periodic)
                    t[rowCount] = length;
                int degree = Math.Min(3, rowCount - 1);
                double[] knots;
                Point4d[][] across;
                if (!InterpolateAcross(rows, t, degree, periodic, out knots, out across))
                    return best;
                NurbsSurface s = BuildSurface(sec, knots, degree, across, true);
                if (s == null)
                    return best;
                best = s;

                double error = 0.0;
                var basis = new SplineBasis(degree, knots);
                for (int i = 0; i + 1 < stations.Count; i++)
                {
                    double v = all[2 * i + 1] * length;
                    if (periodic)
                        v = Wrap(v, knots[degree], length);
                    int span = basis.FindSpan(v);
                    double[] nb = basis.BasisAt(span, v);
                    Point4d[] exact = placed[2 * i + 1];
                    for (int c = 0; c < exact.Length; c++)
                    {
                        double x = 0.0, y = 0.0, z = 0.0, w = 0.0;
                        for (int r = 0; r <= degree; r++)
                        {
                            Point4d q = across[span - degree + r][c];
                            x += q.X * nb[r];
                            y += q.Y * nb[r];
                            z += q.Z * nb[r];
                            w += q.W * nb[r];
                        }
                        var h = new Point4d(x, y, z, w);
                        error = Math.Max(error, Euclid(h).DistanceTo(Euclid(exact[c])));
                    }
                }
                if (error <= tol || stations.Count >= MaxStations)
                    return best;
                target *= 2;
            }
        }

        /// <summary>The shapes' local control points blended for station s and placed in its frame.</summary>
        static Point4d[] Place(List<Point4d[]> locals, List<double> keys, double s, Frame f)
        {
            Point4d[] a = locals[0], b = locals[0];
            double w = 0.0;
            if (s >= keys[keys.Count - 1])
            {
                a = b = locals[locals.Count - 1];
            }
            else if (s > keys[0])
            {
                int q = 0;
                while (q + 1 < keys.Count && keys[q + 1] <= s)
                    q++;
                a = locals[q];
                b = locals[q + 1];
                w = (s - keys[q]) / (keys[q + 1] - keys[q]);
            }
            var row = new Point4d[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                var l = new Point3d(a[i].X + w * (b[i].X - a[i].X), a[i].Y + w * (b[i].Y - a[i].Y), a[i].Z + w * (b[i].Z - a[i].Z));
                double weight = a[i].W + w * (b[i].W - a[i].W);
                Point3d p = f.ToWorld(l);
                row[i] = new Point4d(p.X * weight, p.Y * weight, p.Z * weight, weight);
            }
            return row;
        }

        /// <summary>
        /// Rotation-minimising frames of the rail at normalised lengths s; on a closed smooth rail the
        /// twist left over after one round is spread evenly so that the last frame meets the first.
        /// </summary>
        static Frame[] RailFrames(Curve rail, double[] s, bool railClosed)
        {
            var ts = new double[s.Length];
            for (int i = 0; i < s.Length; i++)
                ts[i] = LengthParameter(rail, s[i]);
            for (int i = 1; i < ts.Length; i++)
            {
                if (!(ts[i] > ts[i - 1]))
                    ts[i] = ts[i - 1] + 1e-12 * Math.Max(1.0, rail.Domain.Length);
            }
            Plane[] planes = rail.GetPerpendicularFrames(ts);
            if (planes == null || planes.Length != s.Length)
                return null;
            double twist = 0.0;
            Plane first = planes[0], last = planes[planes.Length - 1];
            if (railClosed && s[0] <= 1e-12 && s[s.Length - 1] >= 1.0 - 1e-12 && first.ZAxis * last.ZAxis > 0.9999)
            {
                Vector3d x0 = first.XAxis - (first.XAxis * last.ZAxis) * last.ZAxis;
                double cos = x0 * last.XAxis, sin = Vector3d.CrossProduct(last.XAxis, x0) * last.ZAxis;
                twist = Math.Atan2(sin, cos);
            }
            var result = new Frame[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                Plane p = planes[i];
                Vector3d x = p.XAxis, y = p.YAxis;
                if (twist != 0.0)
                {
                    double a = twist * s[i];
                    Vector3d xr = Math.Cos(a) * x + Math.Sin(a) * y;
                    y = Vector3d.CrossProduct(p.ZAxis, xr);
                    x = xr;
                }
                result[i] = new Frame { O = p.Origin, X = x, Y = y, Z = p.ZAxis, Scale = 1.0 };
            }
            return result;
        }

        /// <summary>
        /// Rail parameter where a shape sits: where it touches the rail, else (a planar shape the rail
        /// passes through, like a circle around it) where the rail pierces its plane nearest to it,
        /// else the rail's point closest to it.
        /// </summary>
        static bool ShapeOnRail(Curve rail, Curve shape, double tol, out double t)
        {
            t = rail.Domain.T0;
            Point3d onShape, onRail;
            if (!shape.ClosestPoints(rail, out onShape, out onRail))
                return false;
            if (onShape.DistanceTo(onRail) > tol)
            {
                Plane plane;
                if (shape.TryGetPlane(out plane, tol))
                {
                    CurveIntersections hits = Intersection.CurvePlane(rail, plane, tol);
                    double best = double.MaxValue;
                    if (hits != null)
                    {
                        for (int i = 0; i < hits.Count; i++)
                        {
                            IntersectionEvent e = hits[i];
                            if (e.IsOverlap)
                                continue;
                            double ts;
                            if (!shape.ClosestPoint(e.PointA, out ts))
                                continue;
                            double d = shape.PointAt(ts).DistanceTo(e.PointA);
                            if (d < best)
                            {
                                best = d;
                                t = e.ParameterA;
                            }
                        }
                    }
                    if (best < double.MaxValue)
                        return true;
                }
            }
            return rail.ClosestPoint(onRail, out t);
        }

        static double NormalizedLength(Curve rail, double t, double length)
        {
            Interval d = rail.Domain;
            if (t <= d.T0)
                return 0.0;
            if (t >= d.T1)
                return 1.0;
            return Math.Max(0.0, Math.Min(1.0, rail.GetLength(new Interval(d.T0, t)) / length));
        }

        static double LengthParameter(Curve rail, double s)
        {
            Interval d = rail.Domain;
            if (s <= 0.0)
                return d.T0;
            if (s >= 1.0)
                return d.T1;
            double t;
            return rail.NormalizedLengthParameter(s, out t) ? t : d.ParameterAt(s);
        }

        static double PiecewiseLinear(List<double> xs, List<double> ys, double x)
        {
            if (x <= xs[0])
                return ys[0];
            for (int i = 1; i < xs.Count; i++)
            {
                if (x <= xs[i])
                    return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
            }
            return ys[ys.Count - 1];
        }

        static int[] SortedOrder(double[] values)
        {
            var order = new int[values.Length];
            for (int i = 0; i < order.Length; i++)
                order[i] = i;
            Array.Sort((double[])values.Clone(), order);
            return order;
        }

        static int NearestIndex(double[] values, double x)
        {
            int best = 0;
            for (int i = 1; i < values.Length; i++)
            {
                if (Math.Abs(values[i] - x) < Math.Abs(values[best] - x))
                    best = i;
            }
            return best;
        }

        static Vector3d Perpendicular(Vector3d v)
        {
            Vector3d p = Vector3d.CrossProduct(v, Math.Abs(v.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.XAxis);
            p.Unitize();
            return p;
        }

        // ---------------------------------------------------------------- edge surfaces

        /// <summary>
        /// Coons patch of 2-4 boundary curves. The curves are chained end to end from the first one
        /// (which becomes the side v = 0, running along U); with 3 curves the side opposite the first
        /// collapses to the point where the second and third meet. When one pair of opposite sides is
        /// straight the patch is the ruled surface between the other pair (exact, rational curves
        /// kept); otherwise rational sides are first rebuilt as non-rational cubics.
        /// </summary>
        internal static NurbsSurface EdgeSurface(IEnumerable<Curve> curves)
        {
            if (curves == null)
                return null;
            var input = new List<NurbsCurve>();
            foreach (Curve c in curves)
            {
                if (c == null || !c.IsValid || c.IsClosed)
                    return null;
                NurbsCurve nc = c.ToNurbsCurve();
                if (nc == null)
                    return null;
                input.Add(nc);
            }
            if (input.Count < 2 || input.Count > 4)
                return null;

            NurbsCurve bottom, right, top, left;
            if (input.Count == 2)
            {
                bottom = input[0];
                top = input[1];
                double same = bottom.PointAtStart.DistanceTo(top.PointAtStart) + bottom.PointAtEnd.DistanceTo(top.PointAtEnd);
                double flipped = bottom.PointAtStart.DistanceTo(top.PointAtEnd) + bottom.PointAtEnd.DistanceTo(top.PointAtStart);
                if (flipped < same)
                    top.Reverse();
                return Ruled(bottom, top);
            }

            // Chain the curves end to end from the first.
            var chain = new List<NurbsCurve> { input[0] };
            var rest = input.GetRange(1, input.Count - 1);
            while (rest.Count > 0)
            {
                Point3d e = chain[chain.Count - 1].PointAtEnd;
                int best = 0;
                bool reverse = false;
                double bestD = double.MaxValue;
                for (int i = 0; i < rest.Count; i++)
                {
                    double ds = rest[i].PointAtStart.DistanceTo(e), de = rest[i].PointAtEnd.DistanceTo(e);
                    if (ds < bestD)
                    {
                        bestD = ds; best = i; reverse = false;
                    }
                    if (de < bestD)
                    {
                        bestD = de; best = i; reverse = true;
                    }
                }
                NurbsCurve next = rest[best];
                rest.RemoveAt(best);
                if (reverse)
                    next.Reverse();
                chain.Add(next);
            }

            bottom = chain[0];
            right = chain[1];
            if (chain.Count == 4)
            {
                top = chain[2];
                top.Reverse();
                left = chain[3];
                left.Reverse();
            }
            else
            {
                left = chain[2];
                left.Reverse();
                top = null;
            }

            double size = 0.0;
            foreach (NurbsCurve nc in chain)
                size = Math.Max(size, nc.GetBoundingBox(false).Diagonal.Length);
            double lineTol = 1e-8 * Math.Max(1.0, size);
            // The point a three-sided patch collapses its fourth side to.
            Point3d apex = Mid(right.PointAtEnd, left.PointAtEnd);

            if (left.IsLinear(lineTol) && right.IsLinear(lineTol))
                return Ruled(bottom, top ?? PointLike(bottom, apex));
            if (top != null && bottom.IsLinear(lineTol) && top.IsLinear(lineTol))
            {
                NurbsSurface s = Ruled(left, right);
                return s == null ? null : s.Transpose() as NurbsSurface;
            }

            // General Coons patch on non-rational sides.
            bottom = NonRational(bottom);
            right = NonRational(right);
            left = NonRational(left);
            top = top == null ? PointLike(bottom, apex) : NonRational(top);
            if (bottom == null || right == null || left == null || top == null)
                return null;
            Sections bt = Compatible(new Curve[] { bottom, top }, false);
            Sections lr = Compatible(new Curve[] { left, right }, false);
            if (bt == null || lr == null)
                return null;
            Point3d p00 = Mid(bottom.PointAtStart, left.PointAtStart);
            Point3d p10 = Mid(bottom.PointAtEnd, right.PointAtStart);
            Point3d p01 = Mid(top.PointAtStart, left.PointAtEnd);
            Point3d p11 = Mid(top.PointAtEnd, right.PointAtEnd);
            double[] gu = Greville(bt), gv = Greville(lr);
            int mu = gu.Length, mv = gv.Length;
            var across = new Point4d[mv][];
            for (int j = 0; j < mv; j++)
            {
                across[j] = new Point4d[mu];
                double v = gv[j];
                Point3d lf = Euclid(lr.Cvs[0][j]), rt = Euclid(lr.Cvs[1][j]);
                for (int i = 0; i < mu; i++)
                {
                    double u = gu[i];
                    Point3d b = Euclid(bt.Cvs[0][i]), tp = Euclid(bt.Cvs[1][i]);
                    Vector3d p = (1 - v) * (Vector3d)b + v * (Vector3d)tp
                        + (1 - u) * (Vector3d)lf + u * (Vector3d)rt
                        - ((1 - u) * (1 - v) * (Vector3d)p00 + u * (1 - v) * (Vector3d)p10
                           + (1 - u) * v * (Vector3d)p01 + u * v * (Vector3d)p11);
                    across[j][i] = new Point4d(p.X, p.Y, p.Z, 1.0);
                }
            }
            var vKnots = new double[lr.Knots.Length + 2];
            vKnots[0] = lr.Knots[0];
            Array.Copy(lr.Knots, 0, vKnots, 1, lr.Knots.Length);
            vKnots[vKnots.Length - 1] = lr.Knots[lr.Knots.Length - 1];
            bt.Domain = new Interval(0.0, 1.0);
            return BuildSurface(bt, vKnots, lr.Degree, across, false);
        }

        /// <summary>Ruled surface between two curves (U along them, V straight from a to b, on [0,1]).</summary>
        static NurbsSurface Ruled(NurbsCurve a, NurbsCurve b)
        {
            Sections sec = Compatible(new Curve[] { a, b }, false);
            if (sec == null)
                return null;
            sec.Domain = new Interval(0.0, 1.0);
            return BuildSurface(sec, new[] { 0.0, 0.0, 1.0, 1.0 }, 1, new[] { sec.Cvs[0], sec.Cvs[1] }, false);
        }

        /// <summary>A copy of the curve with every control point moved onto p (weights kept): a collapsed side.</summary>
        static NurbsCurve PointLike(NurbsCurve like, Point3d p)
        {
            var nc = new NurbsCurve(like);
            for (int i = 0; i < nc.Points.Count; i++)
                nc.Points.SetPoint(i, p, nc.Points.GetWeight(i));
            return nc;
        }

        static NurbsCurve NonRational(NurbsCurve nc)
        {
            if (!nc.IsRational)
                return nc;
            return nc.Rebuild(Math.Max(8, 2 * nc.Points.Count), 3, false);
        }

        static Point3d Mid(Point3d a, Point3d b)
        {
            return new Point3d(0.5 * (a.X + b.X), 0.5 * (a.Y + b.Y), 0.5 * (a.Z + b.Z));
        }

        /// <summary>Greville abscissae of the sections' knot vector (on [0,1]).</summary>
        static double[] Greville(Sections sec)
        {
            int m = sec.Count;
            var g = new double[m];
            for (int i = 0; i < m; i++)
            {
                double sum = 0.0;
                for (int k = 0; k < sec.Degree; k++)
                    sum += sec.Knots[i + k];
                g[i] = sum / sec.Degree;
            }
            return g;
        }
    }
}
