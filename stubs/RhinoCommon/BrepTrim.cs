// Stands in for the RhinoCommon members that cut breps which Rhino3dm lacks: Brep.Trim(Plane),
// Intersection.BrepPlane and BrepFaceList.SplitKinkyFaces, written from the plug-in's calls. Each
// face is cut in its parameter plane: the signed distance to the plane (or the distance to a crease
// line) is found where it changes sign along the trim loops, the zero contour is traced across the
// face from there (predictor steps refined by Newton), and the part on the kept side is built again
// as a trimmed face through Rhino3dm's brep construction, edges along the cut being lines where the
// section is straight and cubics through the traced points elsewhere. Where a result cannot match
// Rhino exactly (how a curved section is approximated, a plane through a vertex, a face lying in
// the plane), it gives the plainest honest result.
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

/// <summary>
/// Intersection.BrepPlane as an extension member. The class is in the global namespace so that,
/// like the real static member, it is found wherever Intersection is, also in files that name
/// Rhino.Geometry.Intersect in full instead of importing it.
/// </summary>
public static class BrepPlaneIntersection
{
    extension(Intersection)
    {
        /// <summary>
        /// Section of a brep by an infinite plane: the curves (joined where they meet) in
        /// intersectionCurves; intersectionPoints is empty (isolated touching points are not sought).
        /// </summary>
        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = new Curve[0];
            // Left empty on every path here, whereas RhinoCommon can also return isolated points
            // where the plane only touches the brep.
            intersectionPoints = new Point3d[0];
            if (brep == null || !plane.IsValid)
                return false;
            intersectionCurves = BrepTrimming.Section(brep, plane, tolerance);
            return true;
        }
    }
}

namespace Rhino.Geometry
{
    /// <summary>A scalar field over a face's parameter plane, with its gradient.</summary>
    internal delegate double BrepField(double u, double v, out double fu, out double fv);

    internal static class BrepTrimming
    {
        internal static Brep[] TrimWithPlane(Brep brep, Plane cutter, double tolerance)
        {
            if (brep == null || !cutter.IsValid)
                return new Brep[0];
            double tol = BrepModel.Tol(tolerance);
            var kept = new List<BrepEditFace>();
            bool whole = true;
            foreach (var face in BrepModel.Decompose(brep))
            {
                var pieces = CutFace(face, cutter, tol, out _);
                if (pieces != null)
                    kept.AddRange(pieces);
                whole &= pieces != null && pieces.Count == 1 && pieces[0] == face;
            }
            // nothing cut (the brep wholly behind the plane) gives no result, as a plane missing it
            if (kept.Count == 0 || whole)
                return new Brep[0];
            return BrepModel.Build(kept, tol, true, -1).ToArray();
        }

        internal static Curve[] Section(Brep brep, Plane plane, double tolerance)
        {
            double tol = BrepModel.Tol(tolerance);
            var curves = new List<Curve>();
            foreach (var face in BrepModel.Decompose(brep))
            {
                List<Curve> cuts;
                CutFace(face, plane, tol, out cuts);
                curves.AddRange(cuts);
            }
            if (curves.Count == 0)
                return new Curve[0];
            var joined = Curve.JoinCurves(curves, tol);
            return joined ?? curves.ToArray();
        }

        /// <summary>
        /// The pieces of a face behind the plane (kept), and the section curves (cuts). A face
        /// lying in the plane is kept when its normal points along the plane's, and gives no cut.
        /// </summary>
        static List<BrepEditFace> CutFace(BrepEditFace face, Plane plane, double tol, out List<Curve> cuts)
        {
            cuts = new List<Curve>();
            Surface s = face.Surface;
            Vector3d n = plane.ZAxis;
            n.Unitize();
            Point3d o = plane.Origin;
            double delta = tol * 1e-6;

            // a face lying in the plane
            double fmin = double.MaxValue, fmax = double.MinValue;
            foreach (var p in FaceSamples(face))
            {
                double f = (p - o) * n;
                fmin = Math.Min(fmin, f);
                fmax = Math.Max(fmax, f);
            }
            if (fmax <= tol && fmin >= -tol)
            {
                Interval du = s.Domain(0), dv = s.Domain(1);
                var sample = FirstInside(face);
                Vector3d fn = BrepGeom.Normal(s, sample.X, sample.Y);
                if (face.Reversed)
                    fn = -fn;
                return fn * n > 0 ? new List<BrepEditFace> { face } : new List<BrepEditFace>();
            }
            if (fmax < -tol * 1e-3 && BrepGeom.IsAffine(s, out _))
                return new List<BrepEditFace> { face };
            if (fmin > 0 && BrepGeom.IsAffine(s, out _))
                return new List<BrepEditFace>();

            BrepField field = (double u, double v, out double fu, out double fv) =>
            {
                Point3d p;
                Vector3d su, sv;
                BrepGeom.Eval(s, u, v, out p, out su, out sv);
                fu = su * n;
                fv = sv * n;
                return (p - o) * n - delta;
            };
            BrepField exact = (double u, double v, out double fu, out double fv) =>
            {
                Point3d p;
                Vector3d su, sv;
                BrepGeom.Eval(s, u, v, out p, out su, out sv);
                fu = su * n;
                fv = sv * n;
                return (p - o) * n;
            };
            Func<Point3d, double> band = p => Math.Abs((p - o) * n);
            var clipper = new BrepClipper(face, field, exact, tol, !BrepGeom.IsAffine(s, out _), band, tol);
            var pieces = clipper.Run();
            if (pieces == null)
            {
                // the cut failed: keep the face when its middle is behind the plane
                var m = FirstInside(face);
                double f = (s.PointAt(m.X, m.Y) - o) * n;
                return f <= 0 ? new List<BrepEditFace> { face } : new List<BrepEditFace>();
            }
            cuts.AddRange(clipper.CutCurves);
            for (int i = 0; i < pieces.Count; i++)
                if (pieces[i] != face)
                    pieces[i] = Shrink(pieces[i]);
            return pieces;
        }

        /// <summary>Points along the loops and over the parameter grid of a face.</summary>
        internal static IEnumerable<Point3d> FaceSamples(BrepEditFace face)
        {
            Surface s = face.Surface;
            foreach (var loop in face.Loops)
                foreach (var seg in loop.Segs)
                    for (int k = 0; k <= 8; k++)
                    {
                        Point3d uv = seg.C2.PointAt(seg.C2.Domain.ParameterAt(k / 8.0));
                        yield return s.PointAt(uv.X, uv.Y);
                    }
            var polys = BrepClipper.LoopPolygons(face);
            Interval du = s.Domain(0), dv = s.Domain(1);
            for (int i = 0; i <= 10; i++)
                for (int j = 0; j <= 10; j++)
                {
                    var uv = new Point2d(du.ParameterAt(i / 10.0), dv.ParameterAt(j / 10.0));
                    if (BrepGeom.Inside(polys, uv))
                        yield return s.PointAt(uv.X, uv.Y);
                }
        }

        /// <summary>A parameter point inside the face's trimmed region.</summary>
        internal static Point2d FirstInside(BrepEditFace face)
        {
            Surface s = face.Surface;
            var polys = BrepClipper.LoopPolygons(face);
            Interval du = s.Domain(0), dv = s.Domain(1);
            var mid = new Point2d(du.Mid, dv.Mid);
            if (BrepGeom.Inside(polys, mid))
                return mid;
            for (int n = 4; n <= 64; n *= 2)
                for (int i = 0; i < n; i++)
                    for (int j = 0; j < n; j++)
                    {
                        var uv = new Point2d(du.ParameterAt((i + 0.5) / n), dv.ParameterAt((j + 0.5) / n));
                        if (BrepGeom.Inside(polys, uv))
                            return uv;
                    }
            return mid;
        }

        /// <summary>Splits every face at the creases (full-multiplicity knots with a normal break) of its surface.</summary>
        internal static bool SplitKinky(BrepFaceList faceList)
        {
            if (faceList == null || faceList.Count == 0)
                return true;
            Brep brep = faceList[0].Brep;
            if (brep == null)
                return false;
            double tol = CurveFitting.DefaultTolerance;
            double angle = RhinoMath.ToRadians(1.0);
            bool any = false;
            var result = new List<BrepEditFace>();
            foreach (var face in BrepModel.Decompose(brep))
            {
                var pieces = new List<BrepEditFace> { face };
                for (int dir = 0; dir < 2; dir++)
                {
                    foreach (double k in Kinks(face.Surface, dir, angle))
                    {
                        var next = new List<BrepEditFace>();
                        foreach (var piece in pieces)
                        {
                            var split = SplitAt(piece, dir, k, tol);
                            if (split == null)
                            {
                                next.Add(piece);
                                continue;
                            }
                            if (split.Count > 1)
                                any = true;
                            next.AddRange(split);
                        }
                        pieces = next;
                    }
                }
                result.AddRange(pieces);
            }
            if (!any)
                return true;
            var built = BrepModel.Build(result, tol, false, -1);
            if (built.Count != 1)
                return false;
            BrepModel.Replace(brep, built[0]);
            return true;
        }

        /// <summary>Interior parameters in one direction where the surface has a crease.</summary>
        internal static List<double> Kinks(Surface s, int dir, double angle)
        {
            var result = new List<double>();
            NurbsSurface ns = s as NurbsSurface ?? s.ToNurbsSurface();
            if (ns == null)
                return result;
            int deg = ns.Degree(dir);
            NurbsSurfaceKnotList knots = dir == 0 ? ns.KnotsU : ns.KnotsV;
            Interval d = ns.Domain(dir), other = ns.Domain(1 - dir);
            double eps = 1e-7 * d.Length;
            int i = 0;
            while (i < knots.Count)
            {
                double k = knots[i];
                int m = 1;
                while (i + m < knots.Count && Math.Abs(knots[i + m] - k) <= 1e-12 * Math.Max(1.0, d.Length))
                    m++;
                i += m;
                if (k <= d.T0 + eps * 10 || k >= d.T1 - eps * 10 || m < deg)
                    continue;
                bool kink = false;
                for (int j = 0; j <= 8 && !kink; j++)
                {
                    double w = other.ParameterAt(j / 8.0);
                    Vector3d n0 = dir == 0 ? ns.NormalAt(k - eps, w) : ns.NormalAt(w, k - eps);
                    Vector3d n1 = dir == 0 ? ns.NormalAt(k + eps, w) : ns.NormalAt(w, k + eps);
                    if (n0.IsValid && n1.IsValid && n0.Length > 0.5 && n1.Length > 0.5 && Vector3d.VectorAngle(n0, n1) > angle)
                        kink = true;
                }
                if (!kink)
                    continue;
                double sp, dummy;
                double su = k, sv = other.Mid;
                if (s != ns)
                {
                    if (dir == 0 && s.GetSurfaceParameterFromNurbsFormParameter(k, other.Mid, out sp, out dummy))
                        su = sp;
                    else if (dir == 1 && s.GetSurfaceParameterFromNurbsFormParameter(other.Mid, k, out dummy, out sp))
                        su = sp;
                }
                result.Add(su);
            }
            return result;
        }

        /// <summary>The face cut along the iso line (dir = 0: u = k), pieces on sub-surfaces; null when not cut.</summary>
        static List<BrepEditFace> SplitAt(BrepEditFace face, int dir, double k, double tol)
        {
            Interval d = face.Surface.Domain(dir);
            if (k <= d.T0 || k >= d.T1)
                return null;
            double delta = 1e-10 * d.Length;
            var result = new List<BrepEditFace>();
            bool cut = false;
            foreach (double sign in new[] { 1.0, -1.0 })
            {
                BrepField field = (double u, double v, out double fu, out double fv) =>
                {
                    fu = dir == 0 ? sign : 0.0;
                    fv = dir == 1 ? sign : 0.0;
                    return sign * ((dir == 0 ? u : v) - k) + delta;
                };
                BrepField exact = (double u, double v, out double fu, out double fv) =>
                {
                    fu = dir == 0 ? sign : 0.0;
                    fv = dir == 1 ? sign : 0.0;
                    return sign * ((dir == 0 ? u : v) - k);
                };
                var clipper = new BrepClipper(face, field, exact, tol, false, null, 0.0);
                var pieces = clipper.Run();
                if (pieces == null)
                    return null;
                if (clipper.CutCurves.Count > 0)
                    cut = true;
                foreach (var p in pieces)
                    result.Add(Shrink(p));
            }
            return cut ? result : null;
        }

        /// <summary>The face on the part of its surface its loops span.</summary>
        static BrepEditFace Shrink(BrepEditFace face)
        {
            var box = BoundingBox.Empty;
            foreach (var loop in face.Loops)
                foreach (var seg in loop.Segs)
                    box.Union(seg.C2.GetBoundingBox(true));
            Surface s = face.Surface;
            Interval du = s.Domain(0), dv = s.Domain(1);
            double u0 = Math.Max(du.T0, box.Min.X), u1 = Math.Min(du.T1, box.Max.X);
            double v0 = Math.Max(dv.T0, box.Min.Y), v1 = Math.Min(dv.T1, box.Max.Y);
            if (!(u1 > u0) || !(v1 > v0) || (u0 <= du.T0 && u1 >= du.T1 && v0 <= dv.T0 && v1 >= dv.T1))
                return face;
            Surface sub = s.Trim(new Interval(u0, u1), new Interval(v0, v1));
            if (sub == null)
                return face;
            Interval su = sub.Domain(0), sv = sub.Domain(1);
            if (Math.Abs(su.T0 - u0) > 1e-9 * du.Length || Math.Abs(su.T1 - u1) > 1e-9 * du.Length ||
                Math.Abs(sv.T0 - v0) > 1e-9 * dv.Length || Math.Abs(sv.T1 - v1) > 1e-9 * dv.Length)
                return face;
            return face.ShallowCopy(sub, face.Reversed);
        }
    }

    /// <summary>
    /// Cuts one face by a field: keeps where the field is negative. Crossings of the zero level
    /// along the loops are joined by contours traced across the face; closed contours (on curved
    /// faces) are found from a grid of samples.
    /// </summary>
    internal sealed class BrepClipper
    {
        sealed class Crossing
        {
            public int Loop, Seg;
            public double T;
            public Point2d Uv;
            public bool Entry;
            public bool Used;
        }

        readonly BrepEditFace face;
        readonly Surface srf;
        readonly BrepField field;
        readonly BrepField exact;
        readonly double tol;
        readonly bool closedContours;
        readonly Func<Point3d, double> band;
        readonly double bandTol;
        readonly Interval du, dv;
        readonly List<List<Point2d>> polys;
        readonly List<List<Crossing>> crossings = new List<List<Crossing>>();
        readonly List<List<Point2d>> traced = new List<List<Point2d>>();
        double step3d;

        /// <summary>The 3D curves made along the cut.</summary>
        public readonly List<Curve> CutCurves = new List<Curve>();

        /// <summary>
        /// field decides the sides (it is shifted slightly so that what lies on the cut counts as
        /// kept); the cut itself is placed on the zero level of exact.
        /// </summary>
        public BrepClipper(BrepEditFace face, BrepField field, BrepField exact, double tol, bool closedContours, Func<Point3d, double> band, double bandTol)
        {
            this.face = face;
            srf = face.Surface;
            this.field = field;
            this.exact = exact;
            this.tol = tol;
            this.closedContours = closedContours;
            this.band = band;
            this.bandTol = bandTol;
            du = srf.Domain(0);
            dv = srf.Domain(1);
            polys = LoopPolygons(face);
        }

        internal static List<List<Point2d>> LoopPolygons(BrepEditFace face)
        {
            var polys = new List<List<Point2d>>();
            foreach (var loop in face.Loops)
                polys.Add(LoopPolygon(loop.Segs));
            return polys;
        }

        static List<Point2d> LoopPolygon(List<BrepEditSeg> segs)
        {
            var poly = new List<Point2d>();
            foreach (var seg in segs)
            {
                int n = seg.C2 is LineCurve ? 1 : Math.Max(8, Math.Min(64, 4 * seg.C2.SpanCount * Math.Max(1, seg.C2.Degree)));
                if (seg.C2 is PolylineCurve pc)
                {
                    for (int k = 0; k < pc.PointCount - 1; k++)
                    {
                        Point3d p = pc.Point(k);
                        poly.Add(new Point2d(p.X, p.Y));
                    }
                    continue;
                }
                for (int k = 0; k < n; k++)
                {
                    Point3d p = seg.C2.PointAt(seg.C2.Domain.ParameterAt((double)k / n));
                    poly.Add(new Point2d(p.X, p.Y));
                }
            }
            return poly;
        }

        double F(Point2d p)
        {
            double fu, fv;
            return field(p.X, p.Y, out fu, out fv);
        }

        /// <summary>The kept pieces; null when the cut could not be made consistently.</summary>
        public List<BrepEditFace> Run()
        {
            var bbox = BoundingBox.Empty;
            foreach (var poly in polys)
                foreach (var p in poly)
                    bbox.Union(srf.PointAt(p.X, p.Y));
            Interval ru = du, rv = dv;
            for (int i = 0; i <= 4; i++)
                for (int j = 0; j <= 4; j++)
                    bbox.Union(srf.PointAt(ru.ParameterAt(i / 4.0), rv.ParameterAt(j / 4.0)));
            double diag = bbox.IsValid ? bbox.Diagonal.Length : 1.0;
            step3d = Math.Max(diag / 64.0, tol);

            // crossings along each loop
            int totalCrossings = 0;
            for (int li = 0; li < face.Loops.Count; li++)
            {
                var list = new List<Crossing>();
                var segs = face.Loops[li].Segs;
                for (int si = 0; si < segs.Count; si++)
                    FindCrossings(li, si, segs[si].C2, list);
                Clean(list);
                if (list.Count % 2 != 0)
                    return null;
                crossings.Add(list);
                totalCrossings += list.Count;
            }

            var loops = new List<List<BrepEditSeg>>();
            // loops made of kept runs and traced contours
            for (int li = 0; li < crossings.Count; li++)
            {
                foreach (var start in crossings[li])
                {
                    if (!start.Entry || start.Used)
                        continue;
                    var segs = new List<BrepEditSeg>();
                    Crossing cur = start;
                    int guard = 0;
                    do
                    {
                        cur.Used = true;
                        Crossing exit = NextCrossing(cur);
                        if (exit == null || exit.Entry)
                            return null;
                        segs.AddRange(Run(cur, exit));
                        Crossing next;
                        var path = Trace(exit.Uv, true, out next);
                        if (path == null || next == null)
                            return null;
                        var cutSeg = CutSeg(path);
                        if (cutSeg != null)
                            segs.Add(cutSeg);
                        cur = next;
                        if (++guard > 1000)
                            return null;
                    }
                    while (cur != start && !cur.Used);
                    if (cur != start)
                        return null;
                    loops.Add(segs);
                }
            }
            // loops with no crossing, kept whole or dropped
            for (int li = 0; li < face.Loops.Count; li++)
            {
                if (crossings[li].Count > 0)
                    continue;
                var segs = face.Loops[li].Segs;
                Point3d p = segs[0].C2.PointAt(segs[0].C2.Domain.Mid);
                if (F(new Point2d(p.X, p.Y)) < 0)
                    loops.Add(new List<BrepEditSeg>(segs));
            }
            if (closedContours)
                loops.AddRange(ClosedContours());
            if (totalCrossings == 0 && loops.Count == face.Loops.Count && CutCurves.Count == 0)
                return new List<BrepEditFace> { face };

            // outer loops and holes
            var outers = new List<List<BrepEditSeg>>();
            var outerPolys = new List<List<Point2d>>();
            var outerAreas = new List<double>();
            var holes = new List<List<BrepEditSeg>>();
            foreach (var l in loops)
            {
                Tidy(l);
                if (l.Count == 0)
                    continue;
                var poly = LoopPolygon(l);
                double a = BrepGeom.Area(poly);
                if (a > 0)
                {
                    outers.Add(l);
                    outerPolys.Add(poly);
                    outerAreas.Add(a);
                }
                else
                    holes.Add(l);
            }
            var pieces = new List<BrepEditFace>();
            var pieceOf = new BrepEditFace[outers.Count];
            for (int i = 0; i < outers.Count; i++)
            {
                var f = new BrepEditFace { Surface = srf, Reversed = face.Reversed };
                f.Loops.Add(MakeLoop(outers[i], true));
                pieceOf[i] = f;
            }
            foreach (var h in holes)
            {
                Point3d p = h[0].C2.PointAtStart;
                var hp = LoopPolygon(h);
                Point2d q = hp.Count > 1 ? new Point2d(0.5 * (hp[0].X + hp[hp.Count / 2].X), 0.5 * (hp[0].Y + hp[hp.Count / 2].Y)) : new Point2d(p.X, p.Y);
                int best = -1;
                for (int i = 0; i < outers.Count; i++)
                {
                    var single = new List<List<Point2d>> { outerPolys[i] };
                    if ((BrepGeom.Inside(single, new Point2d(p.X, p.Y)) || BrepGeom.Inside(single, q)) && (best < 0 || outerAreas[i] < outerAreas[best]))
                        best = i;
                }
                if (best >= 0)
                    pieceOf[best].Loops.Add(MakeLoop(h, false));
            }
            foreach (var f in pieceOf)
            {
                if (band != null && IsSliver(f))
                    continue;
                pieces.Add(f);
            }
            return pieces;
        }

        static BrepEditLoop MakeLoop(List<BrepEditSeg> segs, bool outer)
        {
            var l = new BrepEditLoop { Outer = outer };
            l.Segs.AddRange(segs);
            return l;
        }

        /// <summary>A piece lying within the tolerance band of the cut (what a plane through an edge leaves).</summary>
        bool IsSliver(BrepEditFace f)
        {
            foreach (var loop in f.Loops)
                foreach (var seg in loop.Segs)
                    for (int k = 0; k <= 4; k++)
                    {
                        Point3d uv = seg.C2.PointAt(seg.C2.Domain.ParameterAt(k / 4.0));
                        if (band(srf.PointAt(uv.X, uv.Y)) > bandTol)
                            return false;
                    }
            var polys = LoopPolygons(f);
            var box = BoundingBox.Empty;
            foreach (var poly in polys)
                foreach (var p in poly)
                    box.Union(new Point3d(p.X, p.Y, 0));
            int n = 12;
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    var uv = new Point2d(box.Min.X + (i + 0.5) / n * (box.Max.X - box.Min.X), box.Min.Y + (j + 0.5) / n * (box.Max.Y - box.Min.Y));
                    if (BrepGeom.Inside(polys, uv) && band(srf.PointAt(uv.X, uv.Y)) > bandTol)
                        return false;
                }
            return true;
        }

        void FindCrossings(int li, int si, Curve c2, List<Crossing> list)
        {
            int n;
            if (c2 is LineCurve)
                n = 8;
            else if (c2 is PolylineCurve pc)
                n = Math.Max(8, 2 * pc.PointCount);
            else
                n = Math.Max(16, Math.Min(128, 4 * c2.SpanCount * Math.Max(1, c2.Degree)));
            n += 2 * (srf.SpanCount(0) + srf.SpanCount(1));
            Interval d = c2.Domain;
            double tPrev = d.T0;
            double fPrev = F(P2(c2.PointAt(tPrev)));
            for (int k = 1; k <= n; k++)
            {
                double t = d.ParameterAt((double)k / n);
                double f = F(P2(c2.PointAt(t)));
                if ((fPrev < 0) != (f < 0))
                {
                    double a = tPrev, b = t, fa = fPrev;
                    for (int it = 0; it < 100 && b - a > 1e-15 * Math.Max(1.0, Math.Abs(a)); it++)
                    {
                        double m = 0.5 * (a + b);
                        double fm = F(P2(c2.PointAt(m)));
                        if ((fm < 0) == (fa < 0))
                        {
                            a = m;
                            fa = fm;
                        }
                        else
                            b = m;
                    }
                    double tc = Exact(c2, 0.5 * (a + b));
                    list.Add(new Crossing { Loop = li, Seg = si, T = tc, Uv = P2(c2.PointAt(tc)), Entry = fPrev >= 0 });
                }
                tPrev = t;
                fPrev = f;
            }
        }

        /// <summary>The parameter near t where the exact field is zero along the curve (t when none is found close by).</summary>
        double Exact(Curve c2, double t)
        {
            if (exact == null)
                return t;
            Interval d = c2.Domain;
            double h = 1e-7 * d.Length, x = t;
            for (int it = 0; it < 20; it++)
            {
                double fu, fv;
                Point3d p = c2.PointAt(x);
                double f = exact(p.X, p.Y, out fu, out fv);
                double xa = Math.Max(d.T0, x - h), xb = Math.Min(d.T1, x + h);
                Point3d pa = c2.PointAt(xa), pb = c2.PointAt(xb);
                double df = (exact(pb.X, pb.Y, out fu, out fv) - exact(pa.X, pa.Y, out fu, out fv)) / (xb - xa);
                if (df == 0 || double.IsNaN(df))
                    return t;
                double nx = Math.Max(d.T0, Math.Min(d.T1, x - f / df));
                if (Math.Abs(nx - x) <= 1e-15 * Math.Max(1.0, Math.Abs(x)))
                {
                    x = nx;
                    break;
                }
                x = nx;
            }
            return Math.Abs(x - t) <= 1e-3 * d.Length ? x : t;
        }

        /// <summary>Newton steps along the gradient onto the zero level of the exact field.</summary>
        Point2d OnExact(Point2d q)
        {
            return exact == null ? q : Clamp(Correct(exact, q));
        }

        static Point2d P2(Point3d p)
        {
            return new Point2d(p.X, p.Y);
        }

        /// <summary>Crossings in loop order alternate entry / exit; a missed one leaves two alike in a row.</summary>
        static void Clean(List<Crossing> list)
        {
            list.Sort((a, b) => a.Seg != b.Seg ? a.Seg.CompareTo(b.Seg) : a.T.CompareTo(b.T));
            bool changed = true;
            while (changed && list.Count > 1)
            {
                changed = false;
                for (int i = 0; i < list.Count; i++)
                {
                    int j = (i + 1) % list.Count;
                    if (list[i].Entry == list[j].Entry)
                    {
                        list.RemoveAt(i);
                        changed = true;
                        break;
                    }
                }
            }
            if (list.Count == 1)
                list.Clear();
        }

        Crossing NextCrossing(Crossing c)
        {
            var list = crossings[c.Loop];
            int i = list.IndexOf(c);
            return list.Count > 1 ? list[(i + 1) % list.Count] : null;
        }

        /// <summary>The loop's trims from an entry crossing to the following exit crossing.</summary>
        List<BrepEditSeg> Run(Crossing a, Crossing x)
        {
            var segs = face.Loops[a.Loop].Segs;
            var result = new List<BrepEditSeg>();
            if (a.Seg == x.Seg && a.T <= x.T)
            {
                Add(result, Piece(segs[a.Seg], a.T, x.T));
                return result;
            }
            Add(result, Piece(segs[a.Seg], a.T, segs[a.Seg].C2.Domain.T1));
            int i = (a.Seg + 1) % segs.Count;
            int guard = 0;
            while (i != x.Seg && guard++ < segs.Count)
            {
                result.Add(segs[i]);
                i = (i + 1) % segs.Count;
            }
            Add(result, Piece(segs[x.Seg], segs[x.Seg].C2.Domain.T0, x.T));
            return result;
        }

        static void Add(List<BrepEditSeg> list, BrepEditSeg s)
        {
            if (s != null)
                list.Add(s);
        }

        BrepEditSeg Piece(BrepEditSeg seg, double t0, double t1)
        {
            Interval d = seg.C2.Domain;
            if (t1 - t0 <= 1e-13 * Math.Max(1.0, d.Length))
                return null;
            if (t0 <= d.T0 && t1 >= d.T1)
                return seg;
            Curve c2 = BrepGeom.SubCurve(seg.C2, t0, t1);
            if (c2 == null)
                return null;
            var piece = new BrepEditSeg { C2 = c2, Cut = seg.Cut };
            if (seg.C3 != null)
            {
                Point3d a = BrepGeom.At(srf, P2(seg.C2.PointAt(t0))), b = BrepGeom.At(srf, P2(seg.C2.PointAt(t1)));
                Interval e = seg.C3.Domain;
                double s0 = e.T0, s1 = e.T1;
                if (t0 > d.T0 && !seg.C3.ClosestPoint(a, out s0))
                    return null;
                if (t1 < d.T1 && !seg.C3.ClosestPoint(b, out s1))
                    return null;
                if (t0 <= d.T0)
                    s0 = e.T0;
                if (t1 >= d.T1)
                    s1 = e.T1;
                if (seg.C3.IsClosed && t1 >= d.T1 && s0 >= e.T1 - 1e-12 * e.Length)
                    s0 = e.T0;
                piece.C3 = BrepGeom.SubCurve(seg.C3, s0, s1);
                if (piece.C3 == null)
                    piece.C3 = BrepGeom.EdgeFromUv(srf, c2, tol * 1e-3);
                if (piece.C3 == null)
                    return null;
            }
            return piece;
        }

        /// <summary>
        /// Follows the zero contour from a point, keeping the negative side on the left, until it
        /// meets a loop (then snapped to the nearest unused entry crossing) or, for a closed
        /// contour, comes back to where it began.
        /// </summary>
        List<Point2d> Trace(Point2d start, bool toBoundary, out Crossing hit)
        {
            hit = null;
            var path = new List<Point2d> { start };
            Point2d p = start;
            Vector2d prevDir = Vector2d.Zero;
            double travelled = 0.0;
            double su = du.Length, sv = dv.Length;
            for (int stepNo = 0; stepNo < 20000; stepNo++)
            {
                double fu, fv;
                field(p.X, p.Y, out fu, out fv);
                var dir = new Vector2d(-fv, fu);
                if (dir.Length <= 0)
                    return null;
                dir.Unitize();
                Point3d sp;
                Vector3d vu, vv;
                BrepGeom.Eval(srf, p.X, p.Y, out sp, out vu, out vv);
                double speed = (vu * dir.X + vv * dir.Y).Length;
                double huv = speed > 1e-300 ? step3d / speed : 0.05 * Math.Max(su, sv);
                huv = Math.Min(huv, 0.1 * Math.Max(su, sv));
                Point2d q = p;
                for (int tries = 0; tries < 20; tries++)
                {
                    q = Correct(field, new Point2d(p.X + dir.X * huv, p.Y + dir.Y * huv));
                    var moved = new Vector2d(q.X - p.X, q.Y - p.Y);
                    double ml = moved.Length;
                    double fu2, fv2;
                    field(q.X, q.Y, out fu2, out fv2);
                    var dir2 = new Vector2d(-fv2, fu2);
                    bool ok = ml > 0 && dir2.Length > 0;
                    if (ok)
                    {
                        dir2.Unitize();
                        moved.Unitize();
                        ok = moved * dir > Math.Cos(RhinoMath.ToRadians(10)) && dir2 * dir > Math.Cos(RhinoMath.ToRadians(15));
                    }
                    if (ok)
                    {
                        // the straight step in the parameter plane stays within a tenth of the
                        // tolerance of the contour on the surface
                        var chordMid = new Point2d(0.5 * (p.X + q.X), 0.5 * (p.Y + q.Y));
                        Point2d onMid = Correct(field, chordMid);
                        ok = srf.PointAt(chordMid.X, chordMid.Y).DistanceTo(srf.PointAt(onMid.X, onMid.Y)) <= 0.1 * tol;
                    }
                    if (ok || tries == 19)
                        break;
                    huv *= 0.5;
                }
                // meeting a loop
                double bestS = double.MaxValue;
                Point2d bestPt = Point2d.Unset;
                foreach (var poly in polys)
                {
                    for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                    {
                        double s, t;
                        if (!SegSeg(p, q, poly[j], poly[i], out s, out t))
                            continue;
                        if (stepNo == 0 && s < 1e-6)
                            continue;
                        if (s < bestS)
                        {
                            bestS = s;
                            bestPt = new Point2d(p.X + s * (q.X - p.X), p.Y + s * (q.Y - p.Y));
                        }
                    }
                }
                bool outside = q.X < du.T0 - 1e-12 * su || q.X > du.T1 + 1e-12 * su || q.Y < dv.T0 - 1e-12 * sv || q.Y > dv.T1 + 1e-12 * sv;
                if (bestS <= 1.0 || outside)
                {
                    if (!toBoundary)
                        return null;
                    Point2d at = bestS <= 1.0 ? bestPt : Clamp(q);
                    hit = NearestEntry(at);
                    if (hit == null)
                        return null;
                    path.Add(hit.Uv);
                    traced.Add(path);
                    return path;
                }
                travelled += p.DistanceTo(q);
                if (!toBoundary && stepNo >= 3 && q.DistanceTo(start) < 1.5 * huv && travelled > 3 * huv)
                {
                    path.Add(start);
                    traced.Add(path);
                    return path;
                }
                path.Add(q);
                p = q;
            }
            return null;
        }

        Point2d Clamp(Point2d q)
        {
            return new Point2d(Math.Max(du.T0, Math.Min(du.T1, q.X)), Math.Max(dv.T0, Math.Min(dv.T1, q.Y)));
        }

        /// <summary>Newton steps along the gradient onto the zero level of the field given.</summary>
        static Point2d Correct(BrepField level, Point2d q)
        {
            for (int it = 0; it < 12; it++)
            {
                double fu, fv;
                double f = level(q.X, q.Y, out fu, out fv);
                double g2 = fu * fu + fv * fv;
                if (g2 <= 0)
                    break;
                double k = f / g2;
                q = new Point2d(q.X - k * fu, q.Y - k * fv);
                if (Math.Abs(k) * Math.Sqrt(g2) < 1e-15 * Math.Max(1.0, Math.Abs(q.X) + Math.Abs(q.Y)))
                    break;
            }
            return q;
        }

        static bool SegSeg(Point2d a, Point2d b, Point2d c, Point2d d, out double s, out double t)
        {
            s = t = 0;
            double rx = b.X - a.X, ry = b.Y - a.Y, qx = d.X - c.X, qy = d.Y - c.Y;
            double den = rx * qy - ry * qx;
            if (Math.Abs(den) < 1e-300)
                return false;
            double ex = c.X - a.X, ey = c.Y - a.Y;
            s = (ex * qy - ey * qx) / den;
            t = (ex * ry - ey * rx) / den;
            return s >= 0 && s <= 1 && t >= -1e-12 && t <= 1 + 1e-12;
        }

        Crossing NearestEntry(Point2d at)
        {
            Crossing best = null;
            double bestD = double.MaxValue;
            double su = du.Length, sv = dv.Length;
            foreach (var list in crossings)
                foreach (var c in list)
                {
                    if (!c.Entry)
                        continue;
                    double x = (c.Uv.X - at.X) / su, y = (c.Uv.Y - at.Y) / sv;
                    double d = x * x + y * y;
                    if (d < bestD)
                    {
                        bestD = d;
                        best = c;
                    }
                }
            return best;
        }

        /// <summary>A trim along a traced contour: lines where straight, a cubic edge through the points elsewhere.</summary>
        BrepEditSeg CutSeg(List<Point2d> path)
        {
            bool closedPath = path.Count > 2 && path[0].DistanceTo(path[path.Count - 1]) <= 0;
            for (int i = closedPath ? 0 : 1; i < path.Count - 1; i++)
                path[i] = OnExact(path[i]);
            if (closedPath)
                path[path.Count - 1] = path[0];
            var pts = new List<Point3d>(path.Count);
            foreach (var p in path)
                pts.Add(BrepGeom.At(srf, p));
            double len = 0;
            for (int i = 1; i < pts.Count; i++)
                len += pts[i - 1].DistanceTo(pts[i]);
            if (len < tol * 0.5)
                return null;
            var seg = new BrepEditSeg { Cut = true };
            bool closed = path.Count > 2 && path[0].DistanceTo(path[path.Count - 1]) <= 0;
            bool isoU = true, isoV = true;
            foreach (var p in path)
            {
                isoU &= Math.Abs(p.X - path[0].X) <= 1e-12 * Math.Max(1.0, du.Length);
                isoV &= Math.Abs(p.Y - path[0].Y) <= 1e-12 * Math.Max(1.0, dv.Length);
            }
            Curve iso = null;
            if (!closed && (isoU || isoV))
            {
                // along an iso line: the surface's own iso curve
                var line = new LineCurve(BrepGeom.Uv(path[0]), BrepGeom.Uv(path[path.Count - 1]));
                iso = BrepGeom.EdgeFromUv(srf, line, tol * 1e-3);
                if (iso != null)
                {
                    seg.C2 = line;
                    seg.C3 = iso;
                }
            }
            if (iso == null && !closed && BrepGeom.Collinear(pts, Math.Min(tol * 1e-3, len * 1e-9)))
            {
                seg.C2 = new LineCurve(BrepGeom.Uv(path[0]), BrepGeom.Uv(path[path.Count - 1]));
                seg.C3 = new LineCurve(pts[0], pts[pts.Count - 1]);
            }
            else if (iso == null)
            {
                var uv = new List<Point3d>(path.Count);
                foreach (var p in path)
                    uv.Add(BrepGeom.Uv(p));
                seg.C2 = new PolylineCurve(uv);
                seg.C3 = BrepGeom.CurveThrough(pts, tol * 1e-3);
                if (seg.C3 == null)
                    return null;
                if (closed && !seg.C3.IsClosed)
                    seg.C3.SetEndPoint(seg.C3.PointAtStart);
            }
            CutCurves.Add(seg.C3.DuplicateCurve());
            return seg;
        }

        /// <summary>Contours that close inside the face, seeded from sign changes on a grid.</summary>
        List<List<BrepEditSeg>> ClosedContours()
        {
            var result = new List<List<BrepEditSeg>>();
            int n = Math.Max(24, Math.Min(64, 4 * (srf.SpanCount(0) + srf.SpanCount(1))));
            double hu = du.Length / n, hv = dv.Length / n;
            var vals = new double[n + 1, n + 1];
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                    vals[i, j] = F(new Point2d(du.T0 + i * hu, dv.T0 + j * hv));
            var seeds = new List<Point2d>();
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                {
                    if (i < n && (vals[i, j] < 0) != (vals[i + 1, j] < 0))
                    {
                        double t = vals[i, j] / (vals[i, j] - vals[i + 1, j]);
                        seeds.Add(new Point2d(du.T0 + (i + t) * hu, dv.T0 + j * hv));
                    }
                    if (j < n && (vals[i, j] < 0) != (vals[i, j + 1] < 0))
                    {
                        double t = vals[i, j] / (vals[i, j] - vals[i, j + 1]);
                        seeds.Add(new Point2d(du.T0 + i * hu, dv.T0 + (j + t) * hv));
                    }
                }
            foreach (var s0 in seeds)
            {
                if (!BrepGeom.Inside(polys, s0))
                    continue;
                Point2d s = Correct(field, s0);
                if (!BrepGeom.Inside(polys, s) || NearTraced(s, 1.5 * Math.Max(hu, hv)))
                    continue;
                Crossing dummy;
                var path = Trace(s, false, out dummy);
                if (path == null)
                {
                    // not closed: remember the seed so its neighbours are not tried again
                    traced.Add(new List<Point2d> { s });
                    continue;
                }
                var seg = CutSeg(path);
                if (seg != null)
                    result.Add(new List<BrepEditSeg> { seg });
            }
            return result;
        }

        bool NearTraced(Point2d p, double d)
        {
            foreach (var path in traced)
            {
                if (path.Count == 1 && path[0].DistanceTo(p) < d)
                    return true;
                for (int i = 1; i < path.Count; i++)
                    if (DistToSeg(p, path[i - 1], path[i]) < d)
                        return true;
            }
            return false;
        }

        static double DistToSeg(Point2d p, Point2d a, Point2d b)
        {
            double vx = b.X - a.X, vy = b.Y - a.Y;
            double l2 = vx * vx + vy * vy;
            double t = l2 > 0 ? ((p.X - a.X) * vx + (p.Y - a.Y) * vy) / l2 : 0;
            t = Math.Max(0, Math.Min(1, t));
            return p.DistanceTo(new Point2d(a.X + t * vx, a.Y + t * vy));
        }

        /// <summary>
        /// Drops trims shorter than the tolerance (a cut passing within it of a vertex) and closes
        /// the gap they leave.
        /// </summary>
        void Tidy(List<BrepEditSeg> segs)
        {
            if (segs.Count < 2)
                return;
            for (int i = 0; i < segs.Count && segs.Count > 1; i++)
            {
                var s = segs[i];
                double len3 = s.C3 != null ? s.C3.GetLength() : 0.0;
                if (s.C3 == null)
                    continue;
                if (len3 >= tol * 0.5)
                    continue;
                var prev = segs[(i - 1 + segs.Count) % segs.Count];
                var next = segs[(i + 1) % segs.Count];
                segs.RemoveAt(i);
                i--;
                // move the cut trim's end (or the next trim's start) onto the previous trim's end
                if (next.Cut || !prev.Cut)
                {
                    next.C2 = Moved(next.C2, prev.C2.PointAtEnd, true);
                    if (next.C3 != null && prev.C3 != null)
                        next.C3 = Moved(next.C3, prev.C3.PointAtEnd, true);
                }
                else
                {
                    prev.C2 = Moved(prev.C2, next.C2.PointAtStart, false);
                    if (next.C3 != null && prev.C3 != null)
                        prev.C3 = Moved(prev.C3, next.C3.PointAtStart, false);
                }
            }
        }

        static Curve Moved(Curve c, Point3d p, bool start)
        {
            Curve d = c.DuplicateCurve();
            if (start)
                d.SetStartPoint(p);
            else
                d.SetEndPoint(p);
            return d;
        }
    }
}
