// Stands in for the RhinoCommon curve offset and projection members that Rhino3dm lacks (offset in
// a plane with corner styles, offset along surface normals, projection onto a brep), written from
// the plug-in's calls. Lines and arcs are offset exactly; other curves by moving samples along the
// in-plane normal (or the surface normal) and fitting within the tolerance; loops where an offset
// turns back on itself are cut out, inner corners trimmed, outer corners filled by the corner style.
// Projection moves the curve along the direction onto each face: exactly onto planar faces, by
// Newton steps on the face's surface otherwise, kept where it lands inside the face's trims. Where a
// result cannot match Rhino exactly (crossings between offset pieces that are not neighbours are
// left as they are, where fitted control points fall, how pieces are joined), it gives the plainest
// honest result.
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

/// <summary>
/// The members as extension members. The class is in the global namespace so that, like the real
/// members, they are found wherever a Curve is, also in files that name Rhino.Geometry in full or
/// through an alias instead of importing it.
/// </summary>
public static class CurveOffsetMembers
{
    extension(Curve)
    {
        /// <summary>The curve projected along direction onto the brep's faces; empty when nothing lands.</summary>
        public static Curve[] ProjectToBrep(Curve curve, Brep brep, Vector3d direction, double tolerance)
        {
            return CurveOffsetting.ProjectToBrep(curve, brep, direction, tolerance);
        }
    }

    extension(Curve curve)
    {
        /// <summary>
        /// Offset in the plane: positive distances go to the side of tangent x plane normal (outward
        /// on a counter-clockwise closed curve); kinks are filled or cut by the corner style.
        /// </summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            return CurveOffsetting.Offset(curve, plane, distance, tolerance, cornerStyle);
        }

        /// <summary>The curve (lying on the surface) moved height along the surface normals.</summary>
        public Curve OffsetNormalToSurface(Surface surface, double height)
        {
            return CurveOffsetting.OffsetNormalToSurface(curve, surface, height);
        }
    }
}

namespace Rhino.Geometry
{
    internal static class CurveOffsetting
    {
        // -----------------------------------------------------------------------------------------
        // Offset in a plane
        // -----------------------------------------------------------------------------------------

        static Vector3d SideNormal(Vector3d tangent, Vector3d z)
        {
            Vector3d n = Vector3d.CrossProduct(tangent, z);
            if (!n.Unitize())
                return Vector3d.Unset;
            return n;
        }

        static double Size(Curve c)
        {
            var box = c.GetBoundingBox(false);
            return box.IsValid ? Math.Max(box.Diagonal.Length, 1e-9) : 1.0;
        }

        /// <summary>
        /// One kink-free segment offset, in order along it: lines and arcs exactly, other curves by
        /// fitting (several pieces where stretches nearer to the curve than d had to go).
        /// </summary>
        static Curve[] OffsetSegment(Curve seg, Vector3d z, double d, double tol)
        {
            double exact = 1e-9 * Size(seg);
            if (seg.IsLinear(exact))
            {
                Point3d a = seg.PointAtStart, b = seg.PointAtEnd;
                Vector3d n = SideNormal(b - a, z);
                if (!n.IsValid)
                    return null;
                return new Curve[] { new LineCurve(a + d * n, b + d * n) };
            }
            Circle circle;
            if (seg.IsClosed && seg.TryGetCircle(out circle, exact))
            {
                double cos = circle.Plane.ZAxis * z;
                if (Math.Abs(Math.Abs(cos) - 1.0) < 1e-9)
                {
                    // A circle turning counter-clockwise about z has tangent x z pointing outward.
                    double r = circle.Radius + Math.Sign(cos) * d;
                    if (!(r > tol))
                        return null;
                    circle.Radius = r;
                    return new Curve[] { new ArcCurve(circle) };
                }
            }
            Arc arc;
            if (!seg.IsClosed && seg.TryGetArc(out arc, exact))
            {
                double cos = arc.Plane.ZAxis * z;
                if (Math.Abs(Math.Abs(cos) - 1.0) < 1e-9)
                {
                    double r = arc.Radius + Math.Sign(cos) * d;
                    if (!(r > tol))
                        return null;
                    arc.Radius = r;
                    return new Curve[] { new ArcCurve(arc) };
                }
            }
            bool closed = seg.IsClosed;
            int count = Math.Min(Math.Max(64, 16 * (seg.SpanCount + seg.Degree)), 2000);
            var pts = new List<Point3d>();
            Interval dom = seg.Domain;
            int last = closed ? count - 1 : count;
            for (int i = 0; i <= last; i++)
            {
                double t = dom.ParameterAt((double)i / count);
                Vector3d n = SideNormal(seg.TangentAt(t), z);
                if (!n.IsValid)
                    continue;
                pts.Add(seg.PointAt(t) + d * n);
            }
            if (pts.Count < 2)
                return null;
            // Loops (where d passes the radius of curvature) are cut out of the samples before
            // fitting, and samples still nearer to the curve than d are dropped: a fit through a
            // cusp swings far off. What is left is fitted run by run.
            if (closed)
                pts.Add(pts[0]);
            var runs = DropInside(CutLoops(pts, seg, z, Math.Abs(d), tol), seg, Math.Abs(d), Math.Max(10.0 * tol, 1e-2 * Math.Abs(d)));
            if (runs.Count == 0)
                return null;
            if (runs.Count == 1 && runs[0].Count == pts.Count)
            {
                if (closed)
                    pts.RemoveAt(pts.Count - 1);
                var whole = CurveFitting.FitPoints(pts, 3, tol, closed);
                return whole == null ? null : new[] { RemoveLoops(whole, seg, Math.Abs(d), tol) };
            }
            var fits = new List<Curve>();
            foreach (var run in runs)
            {
                Curve f = run.Count == 2 ? new LineCurve(run[0], run[1]) : CurveFitting.FitPoints(run, 3, tol, false);
                if (f != null)
                    fits.Add(f);
            }
            if (fits.Count < 2)
                return fits.Count == 0 ? null : fits.ToArray();
            return Curve.JoinCurves(fits, Math.Max(tol, 1e-9 * Size(seg)), true);
        }

        /// <summary>
        /// Splits offset samples into runs at the loops they make: where a segment crosses a later
        /// one and a sample between lies nearer to the original than the offset distance, the
        /// loop is dropped and the runs meet at the crossing.
        /// </summary>
        static List<List<Point3d>> CutLoops(List<Point3d> pts, Curve original, Vector3d z, double distance, double tol)
        {
            int n = pts.Count;
            var plane = new Plane(pts[0], z);
            var p2 = new Point2d[n];
            for (int i = 0; i < n; i++)
                p2[i] = To2d(plane, pts[i]);
            double slack = Math.Max(tol, 1e-6 * distance);
            var runs = new List<List<Point3d>>();
            var current = new List<Point3d> { pts[0] };
            int k = 0;
            while (k + 1 < n)
            {
                int cutAt = -1;
                double cutU = 0.0;
                for (int j = n - 2; j >= k + 2; j--)
                {
                    if (k == 0 && j == n - 2 && pts[0].DistanceTo(pts[n - 1]) <= 1e-12)
                        continue;
                    double u, v;
                    if (!SegmentCross(p2[k], p2[k + 1], p2[j], p2[j + 1], out u, out v))
                        continue;
                    bool inside = false;
                    for (int m = k + 1; m <= j && !inside; m++)
                    {
                        double t;
                        inside = original.ClosestPoint(pts[m], out t) && original.PointAt(t).DistanceTo(pts[m]) < distance - slack;
                    }
                    if (inside)
                    {
                        cutAt = j;
                        cutU = u;
                        break;
                    }
                }
                if (cutAt < 0)
                {
                    current.Add(pts[k + 1]);
                    k++;
                    continue;
                }
                Point3d x = pts[k] + cutU * (pts[k + 1] - pts[k]);
                current.Add(x);
                runs.Add(current);
                current = new List<Point3d> { x, pts[cutAt + 1] };
                k = cutAt + 1;
            }
            runs.Add(current);
            runs.RemoveAll(r => r.Count < 2);
            return runs;
        }

        /// <summary>Splits runs where samples (not their end points) lie nearer to the original than distance.</summary>
        static List<List<Point3d>> DropInside(List<List<Point3d>> runs, Curve original, double distance, double slack)
        {
            var result = new List<List<Point3d>>();
            foreach (var run in runs)
            {
                var current = new List<Point3d>();
                for (int m = 0; m < run.Count; m++)
                {
                    double t;
                    bool inside = m > 0 && m < run.Count - 1 && original.ClosestPoint(run[m], out t)
                        && original.PointAt(t).DistanceTo(run[m]) < distance - slack;
                    if (!inside)
                    {
                        current.Add(run[m]);
                        continue;
                    }
                    if (current.Count >= 2)
                        result.Add(current);
                    current = new List<Point3d>();
                }
                if (current.Count >= 2)
                    result.Add(current);
            }
            return result;
        }

        /// <summary>
        /// Cuts out the loops an offset makes where it turns back on itself (offset distance larger
        /// than the radius of curvature): a stretch between two crossings of the offset whose middle
        /// lies nearer to the original curve than the offset distance.
        /// </summary>
        static Curve RemoveLoops(Curve off, Curve original, double distance, double tol)
        {
            var ts = Samples(off, Math.Max(8, 600 / Math.Max(1, off.SpanCount)));
            int n = ts.Count;
            var pts = new Point3d[n];
            for (int i = 0; i < n; i++)
                pts[i] = off.PointAt(ts[i]);
            Plane plane;
            if (!off.TryGetPlane(out plane, Math.Max(tol, 1e-9 * Size(off))))
                return off;
            var p2 = new Point2d[n];
            for (int i = 0; i < n; i++)
                p2[i] = To2d(plane, pts[i]);
            var crossings = new List<Interval>();
            for (int i = 0; i + 1 < n; i++)
            {
                double minX = Math.Min(p2[i].X, p2[i + 1].X), maxX = Math.Max(p2[i].X, p2[i + 1].X);
                double minY = Math.Min(p2[i].Y, p2[i + 1].Y), maxY = Math.Max(p2[i].Y, p2[i + 1].Y);
                for (int j = i + 2; j + 1 < n; j++)
                {
                    if (off.IsClosed && i == 0 && j == n - 2)
                        continue;
                    if (Math.Max(p2[j].X, p2[j + 1].X) < minX || Math.Min(p2[j].X, p2[j + 1].X) > maxX
                        || Math.Max(p2[j].Y, p2[j + 1].Y) < minY || Math.Min(p2[j].Y, p2[j + 1].Y) > maxY)
                        continue;
                    double u, v;
                    if (SegmentCross(p2[i], p2[i + 1], p2[j], p2[j + 1], out u, out v))
                        crossings.Add(new Interval(ts[i] + u * (ts[i + 1] - ts[i]), ts[j] + v * (ts[j + 1] - ts[j])));
                }
            }
            if (crossings.Count == 0)
                return off;
            crossings.Sort((a, b) => a.T0.CompareTo(b.T0));
            var cuts = new List<Interval>();
            foreach (var iv in crossings)
            {
                if (cuts.Count > 0 && iv.T0 < cuts[cuts.Count - 1].T1)
                    continue;
                Point3d mid = off.PointAt(0.5 * (iv.T0 + iv.T1));
                double t;
                if (!original.ClosestPoint(mid, out t))
                    continue;
                if (original.PointAt(t).DistanceTo(mid) < distance - Math.Max(10.0 * tol, 1e-3 * distance))
                    cuts.Add(iv);
            }
            if (cuts.Count == 0)
                return off;
            var pieces = new List<Curve>();
            double from = off.Domain.T0;
            foreach (var cut in cuts)
            {
                if (cut.T0 > from)
                    pieces.Add(off.Trim(from, cut.T0));
                from = cut.T1;
            }
            if (off.Domain.T1 > from)
                pieces.Add(off.Trim(from, off.Domain.T1));
            pieces.RemoveAll(c => c == null);
            if (pieces.Count == 0)
                return null;
            var joined = Curve.JoinCurves(pieces, Math.Max(10.0 * tol, 1e-6 * Size(off)), true);
            return joined != null && joined.Length == 1 ? joined[0] : off;
        }

        static Point2d To2d(Plane plane, Point3d p)
        {
            Vector3d v = p - plane.Origin;
            return new Point2d(v * plane.XAxis, v * plane.YAxis);
        }

        /// <summary>Parameters of the curve at about n even parameter steps (span boundaries included).</summary>
        static List<double> Samples(Curve c, int perSpan)
        {
            var ts = new List<double>();
            Interval dom = c.Domain;
            int spans = Math.Max(1, c.SpanCount);
            for (int s = 0; s < spans; s++)
            {
                Interval sd = c.SpanCount > 0 ? c.SpanDomain(s) : dom;
                for (int j = 0; j < perSpan; j++)
                    ts.Add(sd.ParameterAt((double)j / perSpan));
            }
            ts.Add(dom.T1);
            return ts;
        }

        static bool SegmentCross(Point2d a0, Point2d a1, Point2d b0, Point2d b1, out double sa, out double sb)
        {
            sa = sb = 0.0;
            double dax = a1.X - a0.X, day = a1.Y - a0.Y;
            double dbx = b1.X - b0.X, dby = b1.Y - b0.Y;
            double den = dax * dby - day * dbx;
            if (Math.Abs(den) < 1e-300)
                return false;
            double ex = b0.X - a0.X, ey = b0.Y - a0.Y;
            sa = (ex * dby - ey * dbx) / den;
            sb = (ex * day - ey * dax) / den;
            return sa >= -1e-12 && sa <= 1.0 + 1e-12 && sb >= -1e-12 && sb <= 1.0 + 1e-12;
        }

        /// <summary>
        /// Where curves a and b cross in the plane, nearest to the end of a and the start of b
        /// (polyline search, then Newton steps on the two parameters).
        /// </summary>
        static bool CrossingNearJoint(Curve a, Curve b, Plane plane, out double ta, out double tb)
        {
            ta = tb = 0.0;
            var sa = Samples(a, 32);
            var sb = Samples(b, 32);
            var pa = new Point2d[sa.Count];
            var pb = new Point2d[sb.Count];
            for (int i = 0; i < sa.Count; i++)
                pa[i] = To2d(plane, a.PointAt(sa[i]));
            for (int j = 0; j < sb.Count; j++)
                pb[j] = To2d(plane, b.PointAt(sb[j]));
            bool found = false;
            int bestRank = int.MaxValue;
            for (int i = sa.Count - 2; i >= 0; i--)
            {
                int fromEnd = sa.Count - 2 - i;
                if (fromEnd >= bestRank)
                    break;
                for (int j = 0; j + 1 < sb.Count; j++)
                {
                    if (fromEnd + j >= bestRank)
                        break;
                    double u, v;
                    if (SegmentCross(pa[i], pa[i + 1], pb[j], pb[j + 1], out u, out v))
                    {
                        bestRank = fromEnd + j;
                        ta = sa[i] + u * (sa[i + 1] - sa[i]);
                        tb = sb[j] + v * (sb[j + 1] - sb[j]);
                        found = true;
                    }
                }
            }
            if (!found)
                return false;
            // Newton on A(ta) - B(tb) = 0 in plane coordinates.
            for (int it = 0; it < 20; it++)
            {
                Point2d qa = To2d(plane, a.PointAt(ta)), qb = To2d(plane, b.PointAt(tb));
                Vector3d da = a.DerivativeAt(ta, 1)[1], db = b.DerivativeAt(tb, 1)[1];
                double ax = da * plane.XAxis, ay = da * plane.YAxis;
                double bx = db * plane.XAxis, by = db * plane.YAxis;
                double fx = qa.X - qb.X, fy = qa.Y - qb.Y;
                if (Math.Abs(fx) + Math.Abs(fy) < 1e-13)
                    break;
                // [ax -bx; ay -by] [dta; dtb] = -[fx; fy]
                double den = ax * (-by) - (-bx) * ay;
                if (Math.Abs(den) < 1e-300)
                    break;
                double dta = (-fx * (-by) - (-bx) * (-fy)) / den;
                double dtb = (ax * (-fy) - ay * (-fx)) / den;
                ta = Math.Max(a.Domain.T0, Math.Min(a.Domain.T1, ta + dta));
                tb = Math.Max(b.Domain.T0, Math.Min(b.Domain.T1, tb + dtb));
            }
            return true;
        }

        static bool IsLine(Curve c)
        {
            return c is LineCurve;
        }

        internal static Curve[] Offset(Curve c, Plane plane, double distance, double tolerance, CurveOffsetCornerStyle style)
        {
            if (c == null || !c.IsValid || !plane.IsValid || double.IsNaN(distance))
                return null;
            if (distance == 0.0)
                return new[] { c.DuplicateCurve() };
            double tol = tolerance > 0.0 ? tolerance : CurveFitting.DefaultTolerance;
            Vector3d z = plane.ZAxis;
            Curve[] segs = c.DuplicateSegments();
            if (segs == null || segs.Length == 0)
                return null;
            int n = segs.Length;
            // Each segment's offset pieces in order; corners work on the last piece of one segment
            // and the first of the next.
            var parts = new List<Curve>[n];
            for (int i = 0; i < n; i++)
                parts[i] = new List<Curve>(OffsetSegment(segs[i], z, distance, tol) ?? new Curve[0]);
            bool closed = c.IsClosed;
            var fills = new List<Curve>[n];
            int corners = closed ? n : n - 1;
            if (n == 1 && closed)
                corners = 0;
            for (int i = 0; i < corners; i++)
            {
                int j = (i + 1) % n;
                fills[i] = new List<Curve>();
                if (parts[i].Count == 0 || parts[j].Count == 0)
                    continue;
                int li = parts[i].Count - 1;
                Curve a = parts[i][li], b = parts[j][0];
                Vector3d ta = segs[i].TangentAtEnd, tb = segs[j].TangentAtStart;
                double angle = Vector3d.VectorAngle(ta, tb);
                if (!(angle > 1e-6) || a.PointAtEnd.DistanceTo(b.PointAtStart) <= 1e-9 * Size(c))
                    continue;
                double turn = Vector3d.CrossProduct(ta, tb) * z;
                bool outer = (turn > 0.0) == (distance > 0.0);
                if (!outer)
                {
                    // Inner corner: the two offsets overlap; cut both where they cross.
                    double xa, xb;
                    if (CrossingNearJoint(a, b, plane, out xa, out xb)
                        && xa > a.Domain.T0 && xb < b.Domain.T1)
                    {
                        var ca = a.Trim(a.Domain.T0, xa);
                        var cb = b.Trim(xb, b.Domain.T1);
                        if (ca != null && cb != null)
                        {
                            parts[i][li] = ca;
                            parts[j][0] = cb;
                        }
                    }
                    continue;
                }
                Point3d pa = a.PointAtEnd, pb = b.PointAtStart;
                switch (style)
                {
                    case CurveOffsetCornerStyle.Sharp:
                    {
                        Vector3d da = a.TangentAtEnd, db = b.TangentAtStart;
                        double sa, sb;
                        var la = new Line(pa, pa + da);
                        var lb = new Line(pb, pb + db);
                        if (Intersection.LineLine(la, lb, out sa, out sb) && sa > 0.0 && sb < 0.0
                            && sa < 1e3 * Math.Abs(distance) + pa.DistanceTo(pb) * 1e3)
                        {
                            Point3d x = la.PointAt(sa);
                            if (IsLine(a))
                                parts[i][li] = new LineCurve(parts[i][li].PointAtStart, x);
                            else
                                fills[i].Add(new LineCurve(pa, x));
                            if (IsLine(parts[j][0]))
                                parts[j][0] = new LineCurve(x, parts[j][0].PointAtEnd);
                            else
                                fills[i].Add(new LineCurve(x, pb));
                        }
                        else
                        {
                            fills[i].Add(new LineCurve(pa, pb));
                        }
                        break;
                    }
                    case CurveOffsetCornerStyle.Round:
                    {
                        var arc = new Arc(pa, a.TangentAtEnd, pb);
                        if (arc.IsValid)
                            fills[i].Add(new ArcCurve(arc));
                        else
                            fills[i].Add(new LineCurve(pa, pb));
                        break;
                    }
                    case CurveOffsetCornerStyle.Smooth:
                    {
                        var blend = CurveFitting.Blend(a, b, BlendContinuity.Tangency, 1.0, 1.0);
                        if (blend != null)
                            fills[i].Add(blend);
                        break;
                    }
                    case CurveOffsetCornerStyle.Chamfer:
                        fills[i].Add(new LineCurve(pa, pb));
                        break;
                    default:
                        // None: the corner is left open.
                        break;
                }
            }
            var pieces = new List<Curve>();
            bool allLines = true;
            double reach = Math.Abs(distance) - Math.Max(10.0 * tol, 1e-3 * Math.Abs(distance));
            for (int i = 0; i < n; i++)
            {
                foreach (var part in parts[i])
                {
                    // A piece whose middle came nearer to the curve than the distance was turned
                    // inside out by the corners (an inward offset wider than the shape): it goes.
                    double t;
                    Point3d mid = part.PointAtNormalizedLength(0.5);
                    if (c.ClosestPoint(mid, out t) && c.PointAt(t).DistanceTo(mid) < reach)
                        continue;
                    pieces.Add(part);
                    allLines &= IsLine(part);
                }
                if (fills[i] != null)
                {
                    foreach (var f in fills[i])
                    {
                        pieces.Add(f);
                        allLines &= IsLine(f);
                    }
                }
            }
            if (pieces.Count == 0)
                return null;
            double joinTol = Math.Max(tol, 1e-9 * Size(c));
            Curve[] joined = pieces.Count == 1 ? pieces.ToArray() : Curve.JoinCurves(pieces, joinTol, true);
            if (joined == null || joined.Length == 0)
                return pieces.ToArray();
            if (allLines)
            {
                for (int i = 0; i < joined.Length; i++)
                {
                    Polyline pl;
                    if (!(joined[i] is LineCurve) && joined[i].TryGetPolyline(out pl))
                        joined[i] = new PolylineCurve(pl);
                }
            }
            return joined;
        }

        // -----------------------------------------------------------------------------------------
        // Closest points and ray hits on surfaces
        // -----------------------------------------------------------------------------------------

        /// <summary>Ray hits on a surface by Newton steps (closest points come from Surface.ClosestPoint).</summary>
        internal sealed class SurfaceSearch
        {
            readonly Surface srf;
            readonly Interval du, dv;

            internal SurfaceSearch(Surface s)
            {
                srf = s;
                du = s.Domain(0);
                dv = s.Domain(1);
            }

            internal Surface Surface => srf;

            internal Interval U => du;

            internal Interval V => dv;

            double Clamp(Interval d, double x)
            {
                return Math.Max(d.Min, Math.Min(d.Max, x));
            }

            /// <summary>
            /// Newton steps on S(u, v) = p + s dir from (u, v); true when they land on the surface
            /// (within tol) inside its domain.
            /// </summary>
            internal bool Ray(Point3d p, Vector3d dir, ref double u, ref double v, out double s, double tol)
            {
                s = (srf.PointAt(u, v) - p) * dir;
                for (int it = 0; it < 40; it++)
                {
                    Point3d q;
                    Vector3d[] d;
                    if (!srf.Evaluate(u, v, 1, out q, out d) || d == null || d.Length < 2)
                        return false;
                    Vector3d f = q - (p + s * dir);
                    if (f.Length <= 0.01 * tol)
                        return true;
                    // Solve [Su Sv -dir] [du dv ds] = -f by Cramer's rule.
                    Vector3d a = d[0], b = d[1], c = -dir;
                    double det = a * Vector3d.CrossProduct(b, c);
                    if (Math.Abs(det) < 1e-300)
                        return false;
                    Vector3d g = -f;
                    double x = g * Vector3d.CrossProduct(b, c) / det;
                    double y = a * Vector3d.CrossProduct(g, c) / det;
                    double z = a * Vector3d.CrossProduct(b, g) / det;
                    double nu = u + x, nv = v + y;
                    if (nu < du.Min - 0.5 * du.Length || nu > du.Max + 0.5 * du.Length
                        || nv < dv.Min - 0.5 * dv.Length || nv > dv.Max + 0.5 * dv.Length)
                        return false;
                    u = Clamp(du, nu);
                    v = Clamp(dv, nv);
                    s += z;
                }
                Point3d last = srf.PointAt(u, v);
                return (last - (p + s * dir)).Length <= 0.01 * tol;
            }
        }

        // -----------------------------------------------------------------------------------------
        // Offset along surface normals
        // -----------------------------------------------------------------------------------------

        internal static Curve OffsetNormalToSurface(Curve c, Surface s, double height)
        {
            if (c == null || s == null || !c.IsValid || !s.IsValid || double.IsNaN(height))
                return null;
            bool closed = c.IsClosed;
            int count = Math.Min(Math.Max(48, 8 * (c.SpanCount + c.Degree)), 400);
            var pts = new List<Point3d>();
            Interval dom = c.Domain;
            int last = closed ? count - 1 : count;
            for (int i = 0; i <= last; i++)
            {
                Point3d p = c.PointAt(dom.ParameterAt((double)i / count));
                double u, v;
                if (!s.ClosestPoint(p, out u, out v))
                    return null;
                Vector3d n = s.NormalAt(u, v);
                if (!n.Unitize())
                    return null;
                pts.Add(p + height * n);
            }
            double tol = Math.Min(CurveFitting.DefaultTolerance, 1e-5 * Size(c));
            return CurveFitting.FitPoints(pts, 3, tol, closed);
        }

        // -----------------------------------------------------------------------------------------
        // Projection onto a brep
        // -----------------------------------------------------------------------------------------

        /// <summary>A face's trim loops as polygons in its surface parameters, for inside tests.</summary>
        sealed class FaceRegion
        {
            readonly List<Point2d[]> loops = new List<Point2d[]>();
            internal readonly SurfaceSearch Search;
            readonly double tol;

            internal FaceRegion(BrepFace face, double tolerance)
            {
                tol = tolerance;
                Search = new SurfaceSearch(face);
                foreach (BrepLoop loop in face.Loops)
                {
                    Curve c2 = loop.To2dCurve();
                    if (c2 == null)
                        continue;
                    var ts = Samples(c2, 48);
                    var poly = new Point2d[ts.Count];
                    for (int i = 0; i < ts.Count; i++)
                    {
                        Point3d q = c2.PointAt(ts[i]);
                        poly[i] = new Point2d(q.X, q.Y);
                    }
                    loops.Add(poly);
                }
            }

            /// <summary>Even-odd test of (u, v) against every loop (outer and holes).</summary>
            internal bool InsideTrims(double u, double v)
            {
                if (loops.Count == 0)
                    return true;
                bool inside = false;
                foreach (var poly in loops)
                {
                    for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                    {
                        if ((poly[i].Y > v) != (poly[j].Y > v)
                            && u < (poly[j].X - poly[i].X) * (v - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                            inside = !inside;
                    }
                }
                return inside;
            }

            /// <summary>
            /// True when p (a point on the face's plane) lies on the face: its closest point is p
            /// itself (not clamped to an edge of the surface) and inside the trims.
            /// </summary>
            internal bool Contains(Point3d p)
            {
                double u, v;
                if (!Search.Surface.ClosestPoint(p, out u, out v))
                    return false;
                if (Search.Surface.PointAt(u, v).DistanceTo(p) > 1e-3 * tol)
                    return false;
                return InsideTrims(u, v);
            }
        }

        /// <summary>
        /// Parameter intervals of c where inside(t) holds: 32 even samples per span, then bisection at each change.
        /// </summary>
        static List<Interval> InsideIntervals(Curve c, Func<double, bool> inside)
        {
            var ts = Samples(c, 32);
            var flags = new bool[ts.Count];
            for (int i = 0; i < ts.Count; i++)
                flags[i] = inside(ts[i]);
            var result = new List<Interval>();
            int k = 0;
            while (k < ts.Count)
            {
                if (!flags[k])
                {
                    k++;
                    continue;
                }
                int start = k;
                while (k + 1 < ts.Count && flags[k + 1])
                    k++;
                int end = k;
                double a = ts[start], b = ts[end];
                if (start > 0)
                    a = Boundary(inside, ts[start - 1], ts[start]);
                if (end + 1 < ts.Count)
                    b = Boundary(inside, ts[end + 1], ts[end]);
                if (b > a)
                    result.Add(new Interval(a, b));
                k++;
            }
            return result;
        }

        /// <summary>Bisection between an outside parameter and an inside one; returns the inside side.</summary>
        static double Boundary(Func<double, bool> inside, double outside, double insideT)
        {
            double o = outside, i = insideT;
            for (int it = 0; it < 40; it++)
            {
                double m = 0.5 * (o + i);
                if (inside(m))
                    i = m;
                else
                    o = m;
            }
            return i;
        }

        /// <summary>Pieces of seg projected along dir onto a planar face.</summary>
        static void ProjectOntoPlanarFace(Curve seg, FaceRegion region, Plane plane, Vector3d dir, double tol, List<Curve> result)
        {
            var pc = seg.DuplicateCurve();
            if (pc == null || !pc.Transform(Transform.ProjectAlong(plane, dir)))
                return;
            Func<double, bool> inside = t => region.Contains(pc.PointAt(t));
            foreach (var iv in InsideIntervals(pc, inside))
            {
                var piece = iv.T0 <= pc.Domain.T0 && iv.T1 >= pc.Domain.T1 ? pc : pc.Trim(iv);
                if (piece != null && piece.GetLength() > tol)
                    result.Add(piece);
            }
        }

        sealed class Hit
        {
            internal int Index;
            internal double T, U, V;
            internal Point3d Point;
        }

        /// <summary>Every place where the line through p along dir meets the face (inside its trims).</summary>
        static List<Hit> RayHits(FaceRegion region, Point3d p, Vector3d dir, double tol, List<Hit> previous)
        {
            var search = region.Search;
            var hits = new List<Hit>();
            var starts = new List<Point2d>();
            if (previous != null)
            {
                foreach (var h in previous)
                    starts.Add(new Point2d(h.U, h.V));
            }
            const int g = 4;
            for (int i = 0; i <= g; i++)
            {
                for (int j = 0; j <= g; j++)
                    starts.Add(new Point2d(search.U.ParameterAt((double)i / g), search.V.ParameterAt((double)j / g)));
            }
            foreach (var st in starts)
            {
                double u = st.X, v = st.Y, s;
                if (!search.Ray(p, dir, ref u, ref v, out s, tol))
                    continue;
                if (!region.InsideTrims(u, v))
                    continue;
                Point3d q = p + s * dir;
                bool dup = false;
                foreach (var h in hits)
                {
                    if (h.Point.DistanceTo(q) <= tol)
                    {
                        dup = true;
                        break;
                    }
                }
                if (!dup)
                    hits.Add(new Hit { U = u, V = v, Point = q });
            }
            return hits;
        }

        /// <summary>
        /// Pieces of seg projected along dir onto a curved face: ray hits at samples of the curve are
        /// chained (each hit continues the nearest chain of the samples just before), thickened where
        /// the projection stretches, pushed out to the face's edges at their ends, and fitted.
        /// </summary>
        static void ProjectOntoFace(Curve seg, FaceRegion region, Vector3d dir, double tol, List<Curve> result)
        {
            var ts = Samples(seg, Math.Max(8, 64 / Math.Max(1, seg.SpanCount)));
            var chains = new List<List<Hit>>();
            List<Hit> previous = null;
            double step = 0.0;
            for (int i = 1; i < ts.Count; i++)
                step = Math.Max(step, seg.PointAt(ts[i]).DistanceTo(seg.PointAt(ts[i - 1])));
            double reach = 20.0 * step + 10.0 * tol;
            for (int i = 0; i < ts.Count; i++)
            {
                Point3d p = seg.PointAt(ts[i]);
                var hits = RayHits(region, p, dir, tol, previous);
                var taken = new HashSet<List<Hit>>();
                foreach (var h in hits)
                {
                    h.Index = i;
                    h.T = ts[i];
                    List<Hit> best = null;
                    double bestD = double.MaxValue;
                    foreach (var ch in chains)
                    {
                        var lastHit = ch[ch.Count - 1];
                        // A chain may skip one sample where a hit was missed.
                        if (lastHit.Index < i - 2 || lastHit.Index == i || taken.Contains(ch))
                            continue;
                        double dd = lastHit.Point.DistanceTo(h.Point);
                        if (dd < bestD)
                        {
                            bestD = dd;
                            best = ch;
                        }
                    }
                    if (best != null && bestD <= reach)
                    {
                        best.Add(h);
                        taken.Add(best);
                    }
                    else
                    {
                        var ch = new List<Hit> { h };
                        chains.Add(ch);
                        taken.Add(ch);
                    }
                }
                if (hits.Count > 0)
                    previous = hits;
            }
            chains.Sort((x, y) => y.Count.CompareTo(x.Count));
            var kept = new List<List<Point3d>>();
            foreach (var ch in chains)
            {
                var pts = new List<Point3d>();
                var hits = new List<Hit>(ch);
                Hit e;
                if (ch[0].Index > 0 && EdgePoint(seg, region, dir, tol, ts[ch[0].Index - 1], ch[0], out e))
                    hits.Insert(0, e);
                var lastHit = ch[ch.Count - 1];
                if (lastHit.Index + 1 < ts.Count && EdgePoint(seg, region, dir, tol, ts[lastHit.Index + 1], lastHit, out e))
                    hits.Add(e);
                for (int k = 0; k < hits.Count; k++)
                {
                    pts.Add(hits[k].Point);
                    if (k + 1 < hits.Count)
                        Thicken(seg, region, dir, tol, hits[k], hits[k + 1], pts, 0);
                }
                for (int i = pts.Count - 1; i > 0; i--)
                {
                    if (pts[i].DistanceTo(pts[i - 1]) <= 1e-3 * tol)
                        pts.RemoveAt(i);
                }
                if (pts.Count < 2 || Covered(pts, kept, 10.0 * tol))
                    continue;
                kept.Add(pts);
                var fitted = CurveFitting.FitPoints(pts, Math.Min(3, pts.Count - 1), tol, false);
                if (fitted != null && fitted.GetLength() > tol)
                    result.Add(fitted);
            }
        }

        /// <summary>Adds hits between two chained hits wherever the projection stretches the curve.</summary>
        static void Thicken(Curve seg, FaceRegion region, Vector3d dir, double tol, Hit a, Hit b, List<Point3d> pts, int depth)
        {
            double onCurve = seg.PointAt(a.T).DistanceTo(seg.PointAt(b.T));
            if (depth >= 8 || a.Point.DistanceTo(b.Point) <= 2.0 * onCurve + 10.0 * tol)
                return;
            double m = 0.5 * (a.T + b.T);
            Point3d p = seg.PointAt(m);
            double gap = a.Point.DistanceTo(b.Point);
            Point3d half = 0.5 * (a.Point + b.Point);
            Hit mid = null;
            var starts = new[] { new Point2d(0.5 * (a.U + b.U), 0.5 * (a.V + b.V)), new Point2d(b.U, b.V), new Point2d(a.U, a.V) };
            foreach (var st in starts)
            {
                double u = st.X, v = st.Y, s;
                if (!region.Search.Ray(p, dir, ref u, ref v, out s, tol) || !region.InsideTrims(u, v))
                    continue;
                Point3d q = p + s * dir;
                // A point between the two: nearer to each of them than they are to each other.
                if (q.DistanceTo(a.Point) >= gap || q.DistanceTo(b.Point) >= gap)
                    continue;
                if (mid == null || q.DistanceTo(half) < mid.Point.DistanceTo(half))
                    mid = new Hit { T = m, U = u, V = v, Point = q };
            }
            if (mid == null)
                return;
            Thicken(seg, region, dir, tol, a, mid, pts, depth + 1);
            pts.Add(mid.Point);
            Thicken(seg, region, dir, tol, mid, b, pts, depth + 1);
        }

        /// <summary>True when every point lies within reach of one of the polylines already kept.</summary>
        static bool Covered(List<Point3d> pts, List<List<Point3d>> kept, double reach)
        {
            foreach (var poly in kept)
            {
                bool all = true;
                foreach (var p in pts)
                {
                    double best = double.MaxValue;
                    for (int i = 0; i + 1 < poly.Count && best > reach; i++)
                        best = Math.Min(best, new Line(poly[i], poly[i + 1]).DistanceTo(p, true));
                    if (poly.Count == 1)
                        best = poly[0].DistanceTo(p);
                    if (best > reach)
                    {
                        all = false;
                        break;
                    }
                }
                if (all)
                    return true;
            }
            return false;
        }

        /// <summary>Bisection on the curve parameter between a hit and a miss, following the hit's surface point.</summary>
        static bool EdgePoint(Curve seg, FaceRegion region, Vector3d dir, double tol, double missT, Hit hit, out Hit edge)
        {
            double inT = hit.T, outT = missT;
            edge = null;
            double u = hit.U, v = hit.V;
            for (int it = 0; it < 40; it++)
            {
                double m = 0.5 * (inT + outT);
                Point3d p = seg.PointAt(m);
                double tu = u, tv = v, s;
                if (region.Search.Ray(p, dir, ref tu, ref tv, out s, tol) && region.InsideTrims(tu, tv))
                {
                    inT = m;
                    u = tu;
                    v = tv;
                    edge = new Hit { Index = hit.Index, T = m, U = tu, V = tv, Point = p + s * dir };
                }
                else
                {
                    outT = m;
                }
            }
            return edge != null;
        }

        internal static Curve[] ProjectToBrep(Curve c, Brep brep, Vector3d direction, double tolerance)
        {
            if (c == null || brep == null || !c.IsValid || !brep.IsValid || !direction.IsValid || direction.IsZero)
                return new Curve[0];
            double tol = tolerance > 0.0 ? tolerance : CurveFitting.DefaultTolerance;
            Vector3d dir = direction;
            dir.Unitize();
            Curve[] segs = c.DuplicateSegments();
            if (segs == null || segs.Length == 0)
                return new Curve[0];
            var pieces = new List<Curve>();
            foreach (BrepFace face in brep.Faces)
            {
                var region = new FaceRegion(face, tol);
                Plane plane;
                bool planar = face.TryGetPlane(out plane, tol);
                foreach (var seg in segs)
                {
                    if (planar)
                    {
                        if (Math.Abs(plane.ZAxis * dir) > 1e-9)
                            ProjectOntoPlanarFace(seg, region, plane, dir, tol, pieces);
                    }
                    else
                    {
                        ProjectOntoFace(seg, region, dir, tol, pieces);
                    }
                }
            }
            if (pieces.Count <= 1)
                return pieces.ToArray();
            var joined = Curve.JoinCurves(pieces, 2.0 * tol, true);
            return joined ?? pieces.ToArray();
        }
    }
}
