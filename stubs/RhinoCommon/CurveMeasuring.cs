// Stands in for the RhinoCommon curve-measuring members that Rhino3dm lacks (lengths, parameters
// and points at lengths, divisions, closest points, perpendicular frames, segments, polylines),
// written from the plug-in's calls. Lengths are integrated numerically (adaptive Gauss-Legendre
// per span), parameters at lengths found by inverting that integral, closest points by sampling
// and Newton steps. Where a result cannot match Rhino exactly (which of two equally close points
// is returned, the turn of the first perpendicular frame, where polyline vertices fall), it gives
// the plainest honest result.
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

/// <summary>
/// The members as extension members. The class is in the global namespace so that, like the real
/// instance members, they are found wherever a Curve is, also in files that name Rhino.Geometry in
/// full instead of importing it.
/// </summary>
public static class CurveMeasuring
{
    extension(Curve curve)
    {
        /// <summary>Arc length of the whole curve; 0 on failure.</summary>
        public double GetLength()
        {
            if (!CurveMeasure.Usable(curve))
                return 0.0;
            Interval d = curve.Domain;
            return CurveMeasure.Length(curve, d.T0, d.T1);
        }

        /// <summary>Arc length over a sub-interval of the domain (clamped to it); 0 on failure.</summary>
        public double GetLength(Interval subdomain)
        {
            if (!CurveMeasure.Usable(curve) || !subdomain.IsValid || subdomain.T0 > subdomain.T1)
                return 0.0;
            Interval d = curve.Domain;
            double a = Math.Max(d.T0, Math.Min(d.T1, subdomain.T0));
            double b = Math.Max(d.T0, Math.Min(d.T1, subdomain.T1));
            return CurveMeasure.Length(curve, a, b);
        }

        /// <summary>Parameter at a fraction (0..1) of the arc length.</summary>
        public bool NormalizedLengthParameter(double s, out double t)
        {
            t = RhinoMath.UnsetValue;
            if (!CurveMeasure.Usable(curve) || !CurveMeasure.ClampFraction(ref s))
                return false;
            var table = new CurveMeasure.LengthTable(curve);
            t = table.ParameterAt(s * table.Total);
            return true;
        }

        /// <summary>Parameters at fractions (0..1) of the arc length, to full precision (absoluteTolerance is not used); null on failure.</summary>
        public double[] NormalizedLengthParameters(double[] s, double absoluteTolerance)
        {
            if (!CurveMeasure.Usable(curve) || s == null)
                return null;
            var table = new CurveMeasure.LengthTable(curve);
            var ts = new double[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                double f = s[i];
                if (!CurveMeasure.ClampFraction(ref f))
                    return null;
                ts[i] = table.ParameterAt(f * table.Total);
            }
            return ts;
        }

        /// <summary>Point at a fraction (0..1) of the arc length; Point3d.Unset on failure.</summary>
        public Point3d PointAtNormalizedLength(double length)
        {
            double t;
            if (!curve.NormalizedLengthParameter(length, out t))
                return Point3d.Unset;
            return curve.PointAt(t);
        }

        /// <summary>Point at an arc length (0..GetLength()) from the start; Point3d.Unset on failure.</summary>
        public Point3d PointAtLength(double length)
        {
            if (!CurveMeasure.Usable(curve) || double.IsNaN(length))
                return Point3d.Unset;
            var table = new CurveMeasure.LengthTable(curve);
            double slack = CurveMeasure.FractionSlack * Math.Max(table.Total, 1.0);
            if (length < -slack || length > table.Total + slack)
                return Point3d.Unset;
            return curve.PointAt(table.ParameterAt(length));
        }

        /// <summary>
        /// Parameters (and points) dividing the curve into segmentCount pieces of equal arc length.
        /// An open curve gives segmentCount + 1 points with the ends, segmentCount - 1 without; a
        /// closed curve gives segmentCount points with its start, segmentCount - 1 without.
        /// </summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
        {
            points = null;
            if (!CurveMeasure.Usable(curve) || segmentCount < 1)
                return null;
            var table = new CurveMeasure.LengthTable(curve);
            if (!(table.Total > 0.0))
                return null;
            bool closed = curve.IsClosed;
            var ts = new List<double>();
            int first = includeEnds ? 0 : 1;
            int last = (closed || !includeEnds) ? segmentCount - 1 : segmentCount;
            for (int k = first; k <= last; k++)
            {
                if (k == 0)
                    ts.Add(curve.Domain.T0);
                else if (k == segmentCount)
                    ts.Add(curve.Domain.T1);
                else
                    ts.Add(table.ParameterAt(table.Total * k / segmentCount));
            }
            var result = ts.ToArray();
            points = new Point3d[result.Length];
            for (int i = 0; i < result.Length; i++)
                points[i] = curve.PointAt(result[i]);
            return result;
        }

        /// <summary>
        /// Parameters at every whole multiple of segmentLength along the curve (the last piece holds
        /// the remainder); includeEnds adds the start. null when the length does not fit.
        /// </summary>
        public double[] DivideByLength(double segmentLength, bool includeEnds)
        {
            if (!CurveMeasure.Usable(curve) || !(segmentLength > 0.0))
                return null;
            var table = new CurveMeasure.LengthTable(curve);
            double total = table.Total;
            double slack = 1e-9 * Math.Max(total, segmentLength);
            // (More than ten million pieces is taken as a mistake rather than run.)
            if (!(total > 0.0) || segmentLength > total + slack || total / segmentLength > 1e7)
                return null;
            var ts = new List<double>();
            if (includeEnds)
                ts.Add(curve.Domain.T0);
            for (int k = 1; ; k++)
            {
                double s = k * segmentLength;
                if (s > total + slack)
                    break;
                if (s >= total - slack)
                {
                    // A whole number of pieces: the last division point is the end, which on a
                    // closed curve is the start again and is given only once.
                    if (!(curve.IsClosed && includeEnds))
                        ts.Add(curve.Domain.T1);
                    break;
                }
                ts.Add(table.ParameterAt(s));
            }
            return ts.ToArray();
        }

        /// <summary>Parameter of the point on the curve closest to testPoint.</summary>
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = RhinoMath.UnsetValue;
            if (!CurveMeasure.Usable(curve) || !testPoint.IsValid)
                return false;
            return CurveMeasure.Closest(curve, testPoint, out t, out _);
        }

        /// <summary>The closest pair of points between this curve and another.</summary>
        public bool ClosestPoints(Curve otherCurve, out Point3d pointOnThisCurve, out Point3d pointOnOtherCurve)
        {
            pointOnThisCurve = Point3d.Unset;
            pointOnOtherCurve = Point3d.Unset;
            if (!CurveMeasure.Usable(curve) || !CurveMeasure.Usable(otherCurve))
                return false;
            double ta, tb;
            if (!CurveMeasure.ClosestPair(curve, otherCurve, out ta, out tb))
                return false;
            pointOnThisCurve = curve.PointAt(ta);
            pointOnOtherCurve = otherCurve.PointAt(tb);
            return true;
        }

        /// <summary>
        /// Frames at the given (strictly increasing) parameters: origin on the curve, normal along
        /// the tangent, the X axis carried from frame to frame without twist (rotation-minimising).
        /// </summary>
        public Plane[] GetPerpendicularFrames(IEnumerable<double> parameters)
        {
            if (!CurveMeasure.Usable(curve) || parameters == null)
                return null;
            var ts = new List<double>(parameters);
            for (int i = 1; i < ts.Count; i++)
            {
                if (!(ts[i] > ts[i - 1]))
                    throw new InvalidOperationException("Curve parameters must be strictly increasing");
            }
            if (ts.Count == 0)
                return null;
            return CurveMeasure.PerpendicularFrames(curve, ts);
        }

        /// <summary>
        /// The curve's segments: polycurve segments, polyline edges (as lines), NURBS pieces between
        /// kinks; a single smooth curve comes back as a one-element copy.
        /// </summary>
        public Curve[] DuplicateSegments()
        {
            if (!CurveMeasure.Usable(curve))
                return new Curve[0];
            var result = new List<Curve>();
            CurveMeasure.Segments(curve, result);
            return result.ToArray();
        }

        /// <summary>
        /// A polyline through points of the curve. mainSegmentCount &gt; 0 cuts the curve into that
        /// many pieces of equal length first, each split into at most subSegmentCount parts to meet
        /// the other limits (0 = no further split); otherwise the curve's spans are split until every
        /// given limit holds (maximum turn between vertex tangents, sag / chord ratio, sag, edge length).
        /// A limit of 0 is not applied; with none at all, tangents turn at most 5 degrees between
        /// vertices. maxAspectRatio is not used, and the start point is always kept.
        /// </summary>
        public PolylineCurve ToPolyline(int mainSegmentCount, int subSegmentCount, double maxAngleRadians,
            double maxChordLengthRatio, double maxAspectRatio, double tolerance, double minEdgeLength,
            double maxEdgeLength, bool keepStartPoint)
        {
            if (!CurveMeasure.Usable(curve))
                return null;
            var limits = new CurveMeasure.PolylineLimits
            {
                MaxAngle = maxAngleRadians > 0.0 ? Math.Min(maxAngleRadians, Math.PI) : 0.0,
                MaxChordRatio = Math.Max(maxChordLengthRatio, 0.0),
                Tolerance = Math.Max(tolerance, 0.0),
                MinEdge = Math.Max(minEdgeLength, 0.0),
                MaxEdge = Math.Max(maxEdgeLength, 0.0),
            };
            var ts = CurveMeasure.PolylineParameters(curve, mainSegmentCount, subSegmentCount, limits);
            if (ts == null || ts.Count < 2)
                return null;
            var pts = new List<Point3d>(ts.Count);
            foreach (double t in ts)
                pts.Add(curve.PointAt(t));
            if (curve.IsClosed)
                pts[pts.Count - 1] = pts[0];
            return new PolylineCurve(pts);
        }
    }
}

namespace Rhino.Geometry
{
    /// <summary>The numerical work behind CurveMeasuring (also used by the curve/plane intersection; its Gauss rule by the surface and mass-property integrals).</summary>
    internal static class CurveMeasure
    {
        internal const double FractionSlack = 1e-9;

        /// <summary>
        /// A curve that can be measured: it exists and has an increasing domain. (Validity in the
        /// strict sense is not asked for: a polyline with a repeated point still has a length.)
        /// </summary>
        internal static bool Usable(Curve c)
        {
            if (c == null)
                return false;
            Interval d = c.Domain;
            return d.IsValid && d.T1 > d.T0;
        }

        // 8-point Gauss-Legendre nodes and weights on [-1, 1].
        internal static readonly double[] GaussX =
        {
            -0.9602898564975363, -0.7966664774136267, -0.5255324099163290, -0.1834346424956498,
            0.1834346424956498, 0.5255324099163290, 0.7966664774136267, 0.9602898564975363,
        };
        internal static readonly double[] GaussW =
        {
            0.1012285362903763, 0.2223810344533745, 0.3137066458778873, 0.3626837833783620,
            0.3626837833783620, 0.3137066458778873, 0.2223810344533745, 0.1012285362903763,
        };

        /// <summary>Accepts a length fraction in 0..1 (within a hair, clamped); false outside.</summary>
        internal static bool ClampFraction(ref double s)
        {
            if (double.IsNaN(s) || s < -FractionSlack || s > 1.0 + FractionSlack)
                return false;
            s = Math.Max(0.0, Math.Min(1.0, s));
            return true;
        }

        /// <summary>Sorted span boundaries of the curve, from Domain.T0 to Domain.T1.</summary>
        internal static double[] Spans(Curve c)
        {
            var list = new List<double>();
            Interval d = c.Domain;
            list.Add(d.T0);
            int n = c.SpanCount;
            for (int i = 0; i < n; i++)
            {
                double t = c.SpanDomain(i).T1;
                if (t > list[list.Count - 1] && t < d.T1)
                    list.Add(t);
            }
            if (d.T1 > list[list.Count - 1])
                list.Add(d.T1);
            return list.ToArray();
        }

        /// <summary>True when every span of the curve is a straight segment in its own parameter.</summary>
        static bool IsPiecewiseLinear(Curve c)
        {
            return c is LineCurve || c is PolylineCurve || (c is NurbsCurve && c.Degree == 1);
        }

        internal static Vector3d Derivative(Curve c, double t)
        {
            var d = c.DerivativeAt(t, 1);
            return d != null && d.Length > 1 ? d[1] : Vector3d.Zero;
        }

        static double Speed(Curve c, double t)
        {
            return Derivative(c, t).Length;
        }

        static double Gauss(Curve c, double a, double b)
        {
            double h = 0.5 * (b - a), m = 0.5 * (a + b), sum = 0.0;
            for (int i = 0; i < GaussX.Length; i++)
                sum += GaussW[i] * Speed(c, m + h * GaussX[i]);
            return sum * h;
        }

        static double Adaptive(Curve c, double a, double b, double whole, double tol, int depth)
        {
            double m = 0.5 * (a + b);
            double left = Gauss(c, a, m), right = Gauss(c, m, b);
            double both = left + right;
            if (Math.Abs(both - whole) <= tol || depth >= 24 || !(m > a && m < b))
                return both;
            return Adaptive(c, a, m, left, 0.5 * tol, depth + 1) + Adaptive(c, m, b, right, 0.5 * tol, depth + 1);
        }

        /// <summary>Arc length between a and b inside one span (a &lt;= b).</summary>
        static double SpanPieceLength(Curve c, double a, double b, bool linear)
        {
            if (!(b > a))
                return 0.0;
            if (linear)
                return c.PointAt(a).DistanceTo(c.PointAt(b));
            double whole = Gauss(c, a, b);
            double tol = Math.Max(1e-12 * Math.Abs(whole), 1e-15);
            return Adaptive(c, a, b, whole, tol, 0);
        }

        /// <summary>Arc length of the curve between parameters a and b (a &lt;= b, inside the domain).</summary>
        internal static double Length(Curve c, double a, double b)
        {
            if (!(b > a))
                return 0.0;
            bool linear = IsPiecewiseLinear(c);
            var spans = Spans(c);
            double sum = 0.0;
            for (int i = 0; i + 1 < spans.Length; i++)
            {
                double lo = Math.Max(a, spans[i]), hi = Math.Min(b, spans[i + 1]);
                if (hi > lo)
                    sum += SpanPieceLength(c, lo, hi, linear);
            }
            return sum;
        }

        /// <summary>Cumulative arc length at the span boundaries, and its inverse.</summary>
        internal sealed class LengthTable
        {
            readonly Curve curve;
            readonly bool linear;
            readonly double[] spans;
            readonly double[] cumulative;

            internal LengthTable(Curve c)
            {
                curve = c;
                linear = IsPiecewiseLinear(c);
                spans = Spans(c);
                cumulative = new double[spans.Length];
                for (int i = 1; i < spans.Length; i++)
                    cumulative[i] = cumulative[i - 1] + SpanPieceLength(c, spans[i - 1], spans[i], linear);
            }

            internal double Total => cumulative[cumulative.Length - 1];

            /// <summary>Parameter at which the arc length from the start equals length.</summary>
            internal double ParameterAt(double length)
            {
                if (length <= 0.0 || spans.Length < 2)
                    return spans[0];
                if (length >= Total)
                    return spans[spans.Length - 1];
                int k = 0;
                while (k + 2 < cumulative.Length && cumulative[k + 1] <= length)
                    k++;
                double a = spans[k], b = spans[k + 1];
                double spanLength = cumulative[k + 1] - cumulative[k];
                double r = length - cumulative[k];
                if (!(spanLength > 0.0))
                    return a;
                if (r >= spanLength)
                    return b;

                // Newton steps on g(t) = length(a..t) - r, kept inside a bracket by bisection.
                double lo = a, hi = b;
                double t = a + (b - a) * (r / spanLength);
                double g = SpanPieceLength(curve, a, t, linear) - r;
                double goal = 1e-12 * Math.Max(Total, 1e-300);
                for (int iter = 0; iter < 100; iter++)
                {
                    if (Math.Abs(g) <= goal)
                        break;
                    if (g > 0.0)
                        hi = t;
                    else
                        lo = t;
                    if (!(hi - lo > 4e-16 * (Math.Abs(lo) + Math.Abs(hi) + 1e-300)))
                        break;
                    double speed = Speed(curve, t);
                    double next = speed > 0.0 ? t - g / speed : double.NaN;
                    if (!(next > lo && next < hi))
                        next = 0.5 * (lo + hi);
                    double step = next > t ? SpanPieceLength(curve, t, next, linear) : -SpanPieceLength(curve, next, t, linear);
                    g += step;
                    t = next;
                }
                return t;
            }
        }

        // ---------------------------------------------------------------------------------------
        // Closest points
        // ---------------------------------------------------------------------------------------

        /// <summary>Global closest point of c to p: parameter and distance.</summary>
        internal static bool Closest(Curve c, Point3d p, out double t, out double distance)
        {
            t = c.Domain.T0;
            distance = double.MaxValue;
            if (c is PolyCurve pc)
            {
                bool found = false;
                for (int i = 0; i < pc.SegmentCount; i++)
                {
                    Curve seg = pc.SegmentCurve(i);
                    double st, sd;
                    if (seg == null || !Closest(seg, p, out st, out sd))
                        continue;
                    if (sd < distance)
                    {
                        distance = sd;
                        t = SegmentToPolyParameter(pc, i, seg, st);
                        found = true;
                    }
                }
                return found;
            }
            if (c is LineCurve lc)
            {
                Line line = lc.Line;
                double s = Math.Max(0.0, Math.Min(1.0, line.ClosestParameter(p)));
                t = lc.Domain.ParameterAt(s);
                distance = line.PointAt(s).DistanceTo(p);
                return true;
            }
            if (c is PolylineCurve plc)
            {
                int n = plc.PointCount;
                if (n < 1)
                    return false;
                t = plc.Parameter(0);
                distance = plc.Point(0).DistanceTo(p);
                for (int i = 0; i + 1 < n; i++)
                {
                    var seg = new Line(plc.Point(i), plc.Point(i + 1));
                    double s = seg.Length > 0.0 ? Math.Max(0.0, Math.Min(1.0, seg.ClosestParameter(p))) : 0.0;
                    double d = seg.PointAt(s).DistanceTo(p);
                    if (d < distance)
                    {
                        distance = d;
                        t = plc.Parameter(i) + s * (plc.Parameter(i + 1) - plc.Parameter(i));
                    }
                }
                return true;
            }
            return ClosestNumeric(c, p, out t, out distance);
        }

        static double SegmentToPolyParameter(PolyCurve pc, int index, Curve seg, double segT)
        {
            Interval own = seg.Domain, poly = pc.SegmentDomain(index);
            double s = own.Length > 0.0 ? (segT - own.T0) / own.Length : 0.0;
            return poly.T0 + s * poly.Length;
        }

        /// <summary>Samples every span, then refines each local minimum of the sampled distance.</summary>
        static bool ClosestNumeric(Curve c, Point3d p, out double t, out double distance)
        {
            var spans = Spans(c);
            int per = Math.Max(8, 2 * c.Degree + 4);
            if (spans.Length == 2)
                per = Math.Max(per, 24);
            t = spans[0];
            distance = double.MaxValue;
            var ts = new List<double>();
            var ds = new List<double>();
            for (int k = 0; k + 1 < spans.Length; k++)
            {
                ts.Clear();
                ds.Clear();
                for (int j = 0; j <= per; j++)
                {
                    double s = j == per ? spans[k + 1] : spans[k] + (spans[k + 1] - spans[k]) * j / per;
                    ts.Add(s);
                    ds.Add(c.PointAt(s).DistanceTo(p));
                }
                for (int j = 0; j <= per; j++)
                {
                    bool localMin = (j == 0 || ds[j] <= ds[j - 1]) && (j == per || ds[j] <= ds[j + 1]);
                    if (!localMin)
                        continue;
                    double lo = ts[Math.Max(j - 1, 0)], hi = ts[Math.Min(j + 1, per)];
                    double rt = RefineClosest(c, p, ts[j], lo, hi);
                    double rd = c.PointAt(rt).DistanceTo(p);
                    if (ds[j] < rd)
                    {
                        rt = ts[j];
                        rd = ds[j];
                    }
                    if (rd < distance)
                    {
                        distance = rd;
                        t = rt;
                    }
                }
            }
            return distance < double.MaxValue;
        }

        /// <summary>
        /// Newton steps on f(t) = C'(t)·(C(t) - p) inside [lo, hi], guarded by bisection when f changes
        /// sign over the bracket; the better bracket end when it does not.
        /// </summary>
        internal static double RefineClosest(Curve c, Point3d p, double t, double lo, double hi)
        {
            // Each bracket end is evaluated from inside the bracket, so a kink at the end does not
            // lend it the next span's tangent.
            Func<double, CurveEvaluationSide, double> f = (s, side) =>
            {
                var d = c.DerivativeAt(s, 1, side);
                return d[1] * (d[0] - new Vector3d(p));
            };
            double flo = f(lo, CurveEvaluationSide.Above), fhi = f(hi, CurveEvaluationSide.Below);
            if (!(flo < 0.0 && fhi > 0.0))
            {
                // No minimum strictly inside: one of the ends (or t itself) is the best.
                double best = t, bd = c.PointAt(t).DistanceTo(p);
                foreach (double s in new[] { lo, hi })
                {
                    double sd = c.PointAt(s).DistanceTo(p);
                    if (sd < bd)
                    {
                        bd = sd;
                        best = s;
                    }
                }
                return best;
            }
            double x = t > lo && t < hi ? t : 0.5 * (lo + hi);
            for (int iter = 0; iter < 100; iter++)
            {
                var d = c.DerivativeAt(x, 2);
                Vector3d r = d[0] - new Vector3d(p);
                double fx = d[1] * r;
                if (fx == 0.0)
                    break;
                if (fx < 0.0)
                    lo = x;
                else
                    hi = x;
                double fp = d[2] * r + d[1] * d[1];
                double next = fp > 0.0 ? x - fx / fp : double.NaN;
                if (Math.Abs(next - x) <= 1e-15 * (Math.Abs(x) + 1.0))
                {
                    x = Math.Max(lo, Math.Min(hi, next));
                    break;
                }
                if (!(next > lo && next < hi))
                    next = 0.5 * (lo + hi);
                if (!(hi - lo > 1e-15 * (Math.Abs(x) + 1.0)))
                    break;
                x = next;
            }
            return x;
        }

        /// <summary>
        /// Closest pair between two curves: the best pair of samples, then alternating closest points
        /// until the pair stops moving.
        /// </summary>
        internal static bool ClosestPair(Curve a, Curve b, out double ta, out double tb)
        {
            var sa = SampleParameters(a, 16);
            var sb = SampleParameters(b, 16);
            var pa = new Point3d[sa.Count];
            var pb = new Point3d[sb.Count];
            for (int i = 0; i < sa.Count; i++)
                pa[i] = a.PointAt(sa[i]);
            for (int j = 0; j < sb.Count; j++)
                pb[j] = b.PointAt(sb[j]);

            // Start from the few best sample pairs (their ranks by distance).
            var starts = new List<KeyValuePair<double, int>>();
            for (int i = 0; i < pa.Length; i++)
            {
                for (int j = 0; j < pb.Length; j++)
                    starts.Add(new KeyValuePair<double, int>(pa[i].DistanceTo(pb[j]), i * pb.Length + j));
            }
            starts.Sort((x, y) => x.Key.CompareTo(y.Key));

            ta = sa[0];
            tb = sb[0];
            double best = double.MaxValue;
            for (int s = 0; s < Math.Min(4, starts.Count); s++)
            {
                double ca = sa[starts[s].Value / pb.Length], cb = sb[starts[s].Value % pb.Length];
                RefinePair(a, b, ref ca, ref cb);
                double d = a.PointAt(ca).DistanceTo(b.PointAt(cb));
                if (d < best)
                {
                    best = d;
                    ta = ca;
                    tb = cb;
                }
            }
            return best < double.MaxValue;
        }

        /// <summary>
        /// Newton steps on the squared distance between a(ta) and b(tb) (kept inside the domains),
        /// falling back to a round of closest points from one curve to the other when a step does
        /// not bring the pair closer.
        /// </summary>
        static void RefinePair(Curve a, Curve b, ref double ta, ref double tb)
        {
            Interval da = a.Domain, db = b.Domain;
            double dist = a.PointAt(ta).DistanceTo(b.PointAt(tb));
            for (int iter = 0; iter < 200 && dist > 0.0; iter++)
            {
                var ea = a.DerivativeAt(ta, 2);
                var eb = b.DerivativeAt(tb, 2);
                Vector3d r = ea[0] - eb[0];
                double g1 = ea[1] * r, g2 = -(eb[1] * r);
                double h11 = ea[2] * r + ea[1] * ea[1];
                double h22 = -(eb[2] * r) + eb[1] * eb[1];
                double h12 = -(ea[1] * eb[1]);
                double det = h11 * h22 - h12 * h12;
                double na = ta, nb = tb, nd = dist;
                if (det > 0.0 && h11 > 0.0)
                {
                    na = Math.Max(da.Min, Math.Min(da.Max, ta - (h22 * g1 - h12 * g2) / det));
                    nb = Math.Max(db.Min, Math.Min(db.Max, tb - (h11 * g2 - h12 * g1) / det));
                    nd = a.PointAt(na).DistanceTo(b.PointAt(nb));
                }
                if (!(nd < dist))
                {
                    if (!Closest(b, a.PointAt(ta), out nb, out _) || !Closest(a, b.PointAt(nb), out na, out _))
                        return;
                    nd = a.PointAt(na).DistanceTo(b.PointAt(nb));
                    if (!(nd < dist))
                        return;
                }
                bool small = dist - nd <= 1e-15 * (1.0 + dist);
                ta = na;
                tb = nb;
                dist = nd;
                if (small)
                    return;
            }
        }

        /// <summary>Span boundaries plus perSpan evenly spaced parameters inside each span.</summary>
        internal static List<double> SampleParameters(Curve c, int perSpan)
        {
            var spans = Spans(c);
            var ts = new List<double>();
            for (int k = 0; k + 1 < spans.Length; k++)
            {
                for (int j = 0; j < perSpan; j++)
                    ts.Add(spans[k] + (spans[k + 1] - spans[k]) * j / perSpan);
            }
            ts.Add(spans[spans.Length - 1]);
            return ts;
        }

        // ---------------------------------------------------------------------------------------
        // Perpendicular frames
        // ---------------------------------------------------------------------------------------

        static Vector3d Tangent(Curve c, double t, CurveEvaluationSide side)
        {
            var d = c.DerivativeAt(t, 1, side);
            Vector3d v = d[1];
            if (!v.Unitize())
                v = c.TangentAt(t);
            return v;
        }

        static Vector3d Reflect(Vector3d v, Vector3d n, double nn)
        {
            return v - (2.0 * (n * v) / nn) * n;
        }

        /// <summary>
        /// Rotation-minimising frames: the first X axis is the curvature direction (or any perpendicular
        /// on a straight start); it is carried along by double reflection over small steps inside spans,
        /// and by the least rotation from one tangent to the next across kinks.
        /// </summary>
        internal static Plane[] PerpendicularFrames(Curve c, List<double> ts)
        {
            var spans = Spans(c);
            var frames = new Plane[ts.Count];
            double t = ts[0];
            Point3d x = c.PointAt(t);
            Vector3d tan = Tangent(c, t, CurveEvaluationSide.Above);
            Vector3d r = FirstAxis(c, t, x, tan);
            frames[0] = MakeFrame(x, tan, r);
            for (int i = 1; i < ts.Count; i++)
            {
                double t1 = ts[i];
                // Stations between t and t1: small steps, plus every span boundary in between.
                var stops = new List<double>();
                foreach (double s in spans)
                {
                    if (s > t && s < t1)
                        stops.Add(s);
                }
                stops.Add(t1);
                double from = t;
                foreach (double stop in stops)
                {
                    int steps = 16;
                    for (int j = 1; j <= steps; j++)
                    {
                        double s = j == steps ? stop : from + (stop - from) * j / steps;
                        Point3d xs = c.PointAt(s);
                        Vector3d ts1 = Tangent(c, s, CurveEvaluationSide.Below);
                        Vector3d v1 = xs - x;
                        double c1 = v1 * v1;
                        if (c1 > 1e-300)
                        {
                            Vector3d rl = Reflect(r, v1, c1);
                            Vector3d tl = Reflect(tan, v1, c1);
                            Vector3d v2 = ts1 - tl;
                            double c2 = v2 * v2;
                            r = c2 > 1e-300 ? Reflect(rl, v2, c2) : rl;
                        }
                        else
                        {
                            r = MinimalRotation(r, tan, ts1);
                        }
                        x = xs;
                        tan = ts1;
                    }
                    // Across a kink the frame turns by the least rotation from one side to the other.
                    Vector3d above = Tangent(c, stop, CurveEvaluationSide.Above);
                    r = MinimalRotation(r, tan, above);
                    tan = above;
                    from = stop;
                }
                t = t1;
                Vector3d zt = c.TangentAt(t1);
                if (zt.IsZero)
                    zt = tan;
                r = MinimalRotation(r, tan, zt);
                tan = zt;
                frames[i] = MakeFrame(x, tan, r);
            }
            return frames;
        }

        static Vector3d FirstAxis(Curve c, double t, Point3d x, Vector3d tan)
        {
            Vector3d k = c.CurvatureAt(t);
            k -= (k * tan) * tan;
            if (k.Length > 1e-12 && k.Unitize())
                return k;
            return new Plane(x, tan).XAxis;
        }

        static Vector3d MinimalRotation(Vector3d r, Vector3d from, Vector3d to)
        {
            Vector3d axis = Vector3d.CrossProduct(from, to);
            double sin = axis.Length, cos = from * to;
            if (sin < 1e-15)
                return r;
            axis /= sin;
            double angle = Math.Atan2(sin, cos);
            // Rodrigues' rotation of r about axis by angle.
            return r * Math.Cos(angle) + Vector3d.CrossProduct(axis, r) * Math.Sin(angle) + axis * ((axis * r) * (1.0 - Math.Cos(angle)));
        }

        static Plane MakeFrame(Point3d origin, Vector3d normal, Vector3d xAxis)
        {
            Vector3d z = normal;
            z.Unitize();
            Vector3d xa = xAxis - (xAxis * z) * z;
            if (!xa.Unitize())
                return new Plane(origin, z);
            Vector3d ya = Vector3d.CrossProduct(z, xa);
            return new Plane(origin, xa, ya);
        }

        // ---------------------------------------------------------------------------------------
        // Segments
        // ---------------------------------------------------------------------------------------

        internal static void Segments(Curve c, List<Curve> result)
        {
            if (c is PolyCurve pc)
            {
                var parts = pc.Explode();
                if (parts == null || parts.Length == 0)
                {
                    result.Add(c.DuplicateCurve());
                    return;
                }
                foreach (var part in parts)
                {
                    if (part != null)
                        Segments(part, result);
                }
                return;
            }
            if (c is PolylineCurve plc)
            {
                for (int i = 0; i + 1 < plc.PointCount; i++)
                {
                    Point3d a = plc.Point(i), b = plc.Point(i + 1);
                    if (a.DistanceTo(b) <= 0.0)
                        continue;
                    var line = new LineCurve(a, b);
                    line.Domain = new Interval(plc.Parameter(i), plc.Parameter(i + 1));
                    result.Add(line);
                }
                return;
            }
            if (c is LineCurve || c is ArcCurve)
            {
                result.Add(c.DuplicateCurve());
                return;
            }
            if (!(c is NurbsCurve))
            {
                // A proxy (an edge, a trimmed piece): work on the curve it stands for.
                Curve dup = c.DuplicateCurve();
                if (dup != null && dup.GetType() != c.GetType())
                {
                    Segments(dup, result);
                    return;
                }
            }
            // A NURBS curve (or anything else) is cut where it is not G1 continuous.
            var kinks = new List<double>();
            Interval d = c.Domain;
            double from = d.T0, kink;
            while (c.GetNextDiscontinuity(Continuity.G1_continuous, from, d.T1, out kink))
            {
                if (!(kink > from) || kink >= d.T1)
                    break;
                kinks.Add(kink);
                from = kink;
            }
            if (kinks.Count == 0)
            {
                result.Add(c.DuplicateCurve());
                return;
            }
            // Trimmed piece by piece: a closed curve is also cut at its seam.
            kinks.Insert(0, d.T0);
            kinks.Add(d.T1);
            for (int i = 0; i + 1 < kinks.Count; i++)
            {
                Curve piece = c.Trim(kinks[i], kinks[i + 1]);
                if (piece != null)
                    result.Add(piece);
            }
        }

        // ---------------------------------------------------------------------------------------
        // Polylines
        // ---------------------------------------------------------------------------------------

        internal sealed class PolylineLimits
        {
            internal double MaxAngle, MaxChordRatio, Tolerance, MinEdge, MaxEdge;

            internal bool Any => MaxAngle > 0.0 || MaxChordRatio > 0.0 || Tolerance > 0.0 || MaxEdge > 0.0;
        }

        /// <summary>Vertex parameters of ToPolyline, start to end.</summary>
        internal static List<double> PolylineParameters(Curve c, int main, int sub, PolylineLimits limits)
        {
            var ts = new List<double>();
            if (main > 0)
            {
                var table = new LengthTable(c);
                var cuts = new List<double>();
                for (int k = 0; k <= main; k++)
                    cuts.Add(k == 0 ? c.Domain.T0 : k == main ? c.Domain.T1 : table.ParameterAt(table.Total * k / main));
                ts.Add(cuts[0]);
                for (int k = 0; k < main; k++)
                {
                    if (sub > 0 && limits.Any)
                        SplitPiece(c, cuts[k], cuts[k + 1], limits, sub, ts);
                    else
                        ts.Add(cuts[k + 1]);
                }
                return ts;
            }

            if (!limits.Any)
            {
                // Nothing limits the polyline: let tangents turn at most 5 degrees between vertices,
                // so that a curved span still gives a polyline that follows it.
                limits.MaxAngle = Math.PI / 36.0;
            }
            var spans = Spans(c);
            ts.Add(spans[0]);
            for (int k = 0; k + 1 < spans.Length; k++)
                SplitPiece(c, spans[k], spans[k + 1], limits, int.MaxValue, ts);
            return ts;
        }

        /// <summary>
        /// Splits [a, b] into equal parameter parts: as many as the turn, edge length and sag call for
        /// (at most maxParts), then halves any part that still breaks a limit; adds the vertices after a.
        /// </summary>
        static void SplitPiece(Curve c, double a, double b, PolylineLimits limits, int maxParts, List<double> ts)
        {
            const int samples = 16;
            double turn = 0.0, length = 0.0, bend = 0.0;
            Vector3d prevT = Tangent(c, a, CurveEvaluationSide.Above);
            Point3d prevP = c.PointAt(a);
            for (int j = 1; j <= samples; j++)
            {
                double s = a + (b - a) * j / samples;
                Vector3d tj = Tangent(c, s, CurveEvaluationSide.Below);
                Point3d pj = c.PointAt(s);
                turn += Vector3d.VectorAngle(prevT, tj);
                length += pj.DistanceTo(prevP);
                bend = Math.Max(bend, c.CurvatureAt(s).Length);
                prevT = tj;
                prevP = pj;
            }
            double n = 1.0;
            if (limits.MaxAngle > 0.0)
                n = Math.Max(n, Math.Ceiling(turn / limits.MaxAngle - 1e-9));
            if (limits.MaxEdge > 0.0)
                n = Math.Max(n, Math.Ceiling(length / limits.MaxEdge - 1e-9));
            // A chord of length h on a bend of curvature k sags about k h^2 / 8.
            if (limits.Tolerance > 0.0 && bend > 0.0)
                n = Math.Max(n, Math.Ceiling(length * Math.Sqrt(bend / (8.0 * limits.Tolerance)) - 1e-9));
            if (limits.MaxChordRatio > 0.0 && bend > 0.0)
                n = Math.Max(n, Math.Ceiling(length * bend / (8.0 * limits.MaxChordRatio) - 1e-9));
            if (limits.MinEdge > 0.0)
                n = Math.Min(n, Math.Max(1.0, Math.Floor(length / limits.MinEdge)));
            int parts = (int)Math.Min(Math.Min(n, maxParts), 4096);
            for (int k = 1; k <= parts; k++)
            {
                double lo = a + (b - a) * (k - 1) / parts;
                double hi = k == parts ? b : a + (b - a) * k / parts;
                Refine(c, lo, hi, limits, maxParts / parts, 0, ts);
            }
        }

        static void Refine(Curve c, double a, double b, PolylineLimits limits, int budget, int depth, List<double> ts)
        {
            if (budget >= 2 && depth < 12 && !PieceOk(c, a, b, limits))
            {
                double m = 0.5 * (a + b);
                Refine(c, a, m, limits, budget / 2, depth + 1, ts);
                Refine(c, m, b, limits, budget / 2, depth + 1, ts);
                return;
            }
            ts.Add(b);
        }

        static bool PieceOk(Curve c, double a, double b, PolylineLimits limits)
        {
            Point3d pa = c.PointAt(a), pb = c.PointAt(b);
            double chord = pa.DistanceTo(pb);
            if (limits.MinEdge > 0.0 && chord < 2.0 * limits.MinEdge)
                return true;
            if (limits.MaxEdge > 0.0 && chord > limits.MaxEdge * (1.0 + 1e-9))
                return false;
            if (limits.MaxAngle > 0.0)
            {
                Vector3d ta = Tangent(c, a, CurveEvaluationSide.Above), tb = Tangent(c, b, CurveEvaluationSide.Below);
                Vector3d tm = Tangent(c, 0.5 * (a + b), CurveEvaluationSide.Default);
                if (Vector3d.VectorAngle(ta, tb) > limits.MaxAngle * (1.0 + 1e-9)
                    || Vector3d.VectorAngle(ta, tm) > limits.MaxAngle * (1.0 + 1e-9)
                    || Vector3d.VectorAngle(tm, tb) > limits.MaxAngle * (1.0 + 1e-9))
                    return false;
            }
            if (limits.Tolerance > 0.0 || limits.MaxChordRatio > 0.0)
            {
                var chordLine = new Line(pa, pb);
                double sag = 0.0;
                for (int j = 1; j < 8; j++)
                {
                    Point3d q = c.PointAt(a + (b - a) * j / 8.0);
                    sag = Math.Max(sag, chord > 0.0 ? chordLine.DistanceTo(q, true) : q.DistanceTo(pa));
                }
                if (limits.Tolerance > 0.0 && sag > limits.Tolerance)
                    return false;
                if (limits.MaxChordRatio > 0.0 && sag > limits.MaxChordRatio * chord)
                    return false;
            }
            return true;
        }
    }
}
