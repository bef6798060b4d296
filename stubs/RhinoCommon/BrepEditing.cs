// Stands in for the RhinoCommon brep-editing members that Rhino3dm lacks (plane trims, joins,
// merging coplanar faces, shells, offset faces, copied trims, kinky-face splits), written from the
// plug-in's calls; this file holds the members, the offsets, shells and trim copies, and the
// model the others share (the cuts are in BrepTrim.cs, joins and merges in BrepJoin.cs). Every
// result is put together through Rhino3dm's own brep construction (AddSurface, AddTrimCurve,
// AddEdgeCurve, Vertices, Edges, Faces, Loops, Trims): faces are taken apart into a surface and
// its trim loops, edited, and built again, trim ends within the tolerance sharing a vertex and
// trims whose edge curves coincide sharing an edge. Offset faces lie on the surface moved along
// its normals (Surface.Offset; planes translated; creased surfaces interpolated through offset
// points on their own breaks, creases kept), with the face's trims; solids are closed by ruled
// walls; shells offset the kept faces inward and meet them where the offset surfaces meet.
// Where a result cannot match Rhino exactly (how new edges and offset surfaces are approximated,
// where fitted control points fall, trims copied by normalised parameters, reversed or swapped
// with a surface lying on the face's own shape), it gives the plainest honest result.
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

/// <summary>
/// The brep-editing members. The class is in the global namespace so that they are found also in
/// files that name Rhino.Geometry in full or through an alias.
/// </summary>
public static class BrepEditing
{
    extension(Brep brep)
    {
        /// <summary>
        /// The parts of the brep behind the plane (opposite its normal); what lies in front is
        /// cut away; none when the plane cuts nothing. The brep itself is not changed.
        /// </summary>
        public Brep[] Trim(Plane cutter, double intersectionTolerance)
        {
            return BrepTrimming.TrimWithPlane(brep, cutter, intersectionTolerance);
        }

        /// <summary>Merges adjacent faces lying in one plane, in place; true when any were merged.</summary>
        public bool MergeCoplanarFaces(double tolerance)
        {
            return BrepJoining.MergeCoplanar(brep, tolerance);
        }
    }

    extension(Brep)
    {
        /// <summary>Joins the breps along edges that coincide within the tolerance.</summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            return BrepJoining.Join(brepsToJoin, tolerance);
        }

        /// <summary>
        /// Hollows a closed brep: the listed faces are removed and the others offset inward by
        /// distance, the opening closed by rim faces.
        /// </summary>
        public static Brep[] CreateShell(Brep brep, IEnumerable<int> facesToRemove, double distance, double tolerance)
        {
            return BrepOffsetting.Shell(brep, facesToRemove, distance, tolerance);
        }

        /// <summary>A brep with the shape of surfaceSource and the trim loops of trimSource.</summary>
        public static Brep CopyTrimCurves(BrepFace trimSource, Surface surfaceSource, double tolerance)
        {
            return BrepOffsetting.CopyTrims(trimSource, surfaceSource, tolerance);
        }

        /// <summary>A brep with the shape of surfaceSource and the trim loops of trimSource.</summary>
        public static Brep CreateTrimmedSurface(BrepFace trimSource, Surface surfaceSource)
        {
            return BrepOffsetting.CopyTrims(trimSource, surfaceSource, CurveFitting.DefaultTolerance);
        }

        /// <summary>
        /// The face offset along its normal (honouring its orientation); bothSides offsets both
        /// ways, createSolid closes the space between the two sheets with ruled side walls.
        /// </summary>
        public static Brep CreateFromOffsetFace(BrepFace face, double offsetDistance, double offsetTolerance, bool bothSides, bool createSolid)
        {
            // A tolerance of 0.0, or anything up to 1e-9, goes through BrepModel.Tol and becomes
            // CurveFitting.DefaultTolerance, so in this stub an offsetTolerance of 0.0 gives an
            // offset fitted to that default, unlike RhinoCommon, where 0.0 asks for a loose
            // offset.
            return BrepOffsetting.OffsetFace(face, offsetDistance, offsetTolerance, bothSides, createSolid);
        }
    }

    extension(BrepFaceList faces)
    {
        /// <summary>Splits faces at the creases of their surfaces (G1 breaks), in place.</summary>
        public bool SplitKinkyFaces()
        {
            return BrepTrimming.SplitKinky(faces);
        }
    }
}

namespace Rhino.Geometry
{
    /// <summary>One trim of a loop: its curve in the face's parameter plane and its edge curve.</summary>
    internal sealed class BrepEditSeg
    {
        /// <summary>Trim curve, points (u, v, 0).</summary>
        public Curve C2;
        /// <summary>Edge curve running the way the trim runs; null for a singular trim.</summary>
        public Curve C3;
        /// <summary>Made along a cut.</summary>
        public bool Cut;
    }

    internal sealed class BrepEditLoop
    {
        public readonly List<BrepEditSeg> Segs = new List<BrepEditSeg>();
        public bool Outer;
    }

    /// <summary>A face taken apart: surface, orientation and trim loops (outer loop first).</summary>
    internal sealed class BrepEditFace
    {
        public Surface Surface;
        public bool Reversed;
        public readonly List<BrepEditLoop> Loops = new List<BrepEditLoop>();

        public BrepEditFace ShallowCopy(Surface surface, bool reversed)
        {
            var f = new BrepEditFace { Surface = surface, Reversed = reversed };
            f.Loops.AddRange(Loops);
            return f;
        }
    }

    /// <summary>Taking breps apart into faces and building breps from faces.</summary>
    internal static class BrepModel
    {
        internal static double Tol(double tolerance)
        {
            return tolerance > 1e-9 ? tolerance : CurveFitting.DefaultTolerance;
        }

        /// <summary>The root of i in a union-find forest of faces (halving the path on the way).</summary>
        internal static int Find(int[] parent, int i)
        {
            while (parent[i] != i)
            {
                parent[i] = parent[parent[i]];
                i = parent[i];
            }
            return i;
        }

        internal static List<BrepEditFace> Decompose(Brep brep)
        {
            var faces = new List<BrepEditFace>();
            if (brep == null)
                return faces;
            foreach (BrepFace f in brep.Faces)
                faces.Add(DecomposeFace(f));
            return faces;
        }

        internal static BrepEditFace DecomposeFace(BrepFace f)
        {
            var ef = new BrepEditFace { Surface = (Surface)f.UnderlyingSurface().Duplicate(), Reversed = f.OrientationIsReversed };
            var loops = new List<BrepEditLoop>();
            foreach (BrepLoop l in f.Loops)
            {
                if (l.LoopType != BrepLoopType.Outer && l.LoopType != BrepLoopType.Inner)
                    continue;
                var el = new BrepEditLoop { Outer = l.LoopType == BrepLoopType.Outer };
                foreach (BrepTrim t in l.Trims)
                {
                    if (t.TrimType == BrepTrimType.CurveOnSurface || t.TrimType == BrepTrimType.PointOnSurface)
                        continue;
                    Curve c2 = t.DuplicateCurve();
                    if (c2.Dimension != 3)
                        c2.ChangeDimension(3);
                    var seg = new BrepEditSeg { C2 = c2 };
                    BrepEdge e = t.Edge;
                    if (e != null && t.TrimType != BrepTrimType.Singular)
                    {
                        seg.C3 = e.DuplicateCurve();
                        if (t.IsReversed())
                            seg.C3.Reverse();
                    }
                    el.Segs.Add(seg);
                }
                if (el.Segs.Count > 0)
                    loops.Add(el);
            }
            // outer loop first, the others in their order
            ef.Loops.AddRange(loops.FindAll(l => l.Outer));
            ef.Loops.AddRange(loops.FindAll(l => !l.Outer));
            return ef;
        }

        sealed class SegUse
        {
            public int Face;
            public BrepEditSeg Seg;
            public int V0, V1;
            public int Edge = -1;
            public bool Rev;
        }

        sealed class EdgeRec
        {
            public Curve Curve;
            public int V0, V1;
            public readonly List<SegUse> Uses = new List<SegUse>();
        }

        /// <summary>
        /// Builds breps from the faces. Segment ends within tol share a vertex, segments whose curves
        /// coincide share an edge. splitComponents gives one brep per connected group of faces.
        /// orientRoot &gt;= 0 makes the faces' orientations agree with that face's.
        /// </summary>
        internal static List<Brep> Build(IList<BrepEditFace> faces, double tol, bool splitComponents, int orientRoot)
        {
            tol = Tol(tol);
            var vpts = new List<Point3d>();
            var grid = new Dictionary<long, List<int>>();
            double cell = tol * 4.0;

            int VertexOf(Point3d p)
            {
                long ix = (long)Math.Floor(p.X / cell), iy = (long)Math.Floor(p.Y / cell), iz = (long)Math.Floor(p.Z / cell);
                int best = -1;
                double bestD = tol;
                for (long a = ix - 1; a <= ix + 1; a++)
                    for (long b = iy - 1; b <= iy + 1; b++)
                        for (long c = iz - 1; c <= iz + 1; c++)
                        {
                            List<int> list;
                            if (!grid.TryGetValue(Key(a, b, c), out list))
                                continue;
                            foreach (int i in list)
                            {
                                double d = vpts[i].DistanceTo(p);
                                if (d <= bestD)
                                {
                                    bestD = d;
                                    best = i;
                                }
                            }
                        }
                if (best >= 0)
                    return best;
                vpts.Add(p);
                long k = Key(ix, iy, iz);
                List<int> l2;
                if (!grid.TryGetValue(k, out l2))
                {
                    l2 = new List<int>();
                    grid[k] = l2;
                }
                l2.Add(vpts.Count - 1);
                return vpts.Count - 1;
            }

            // every trim end is a vertex; trims passing through another trim's vertex are split there
            foreach (var face in faces)
                foreach (var loop in face.Loops)
                    foreach (var seg in loop.Segs)
                    {
                        if (seg.C3 != null)
                        {
                            VertexOf(seg.C3.PointAtStart);
                            VertexOf(seg.C3.PointAtEnd);
                        }
                    }
            var segLists = new List<List<List<BrepEditSeg>>>();
            foreach (var face in faces)
            {
                var fl = new List<List<BrepEditSeg>>();
                foreach (var loop in face.Loops)
                {
                    var ll = new List<BrepEditSeg>();
                    foreach (var seg in loop.Segs)
                        ll.AddRange(SplitAtVertices(face.Surface, seg, vpts, tol));
                    fl.Add(ll);
                }
                segLists.Add(fl);
            }

            var uses = new List<List<List<SegUse>>>();
            var edges = new List<EdgeRec>();
            var byPair = new Dictionary<long, List<int>>();
            for (int fi = 0; fi < faces.Count; fi++)
            {
                var face = faces[fi];
                var fl = new List<List<SegUse>>();
                for (int li = 0; li < face.Loops.Count; li++)
                {
                    var ll = new List<SegUse>();
                    foreach (var seg in segLists[fi][li])
                    {
                        var u = new SegUse { Face = fi, Seg = seg };
                        if (seg.C3 == null)
                        {
                            Point3d uv = seg.C2.PointAtStart;
                            u.V0 = u.V1 = VertexOf(face.Surface.PointAt(uv.X, uv.Y));
                            ll.Add(u);
                            continue;
                        }
                        u.V0 = VertexOf(seg.C3.PointAtStart);
                        u.V1 = VertexOf(seg.C3.PointAtEnd);
                        long key = PairKey(u.V0, u.V1);
                        List<int> cands;
                        if (!byPair.TryGetValue(key, out cands))
                        {
                            cands = new List<int>();
                            byPair[key] = cands;
                        }
                        foreach (int ei in cands)
                        {
                            var e = edges[ei];
                            if (e.Uses.Count >= 2 || !SameCurve(e.Curve, seg.C3, tol))
                                continue;
                            u.Edge = ei;
                            if (u.V0 != u.V1)
                                u.Rev = e.V0 != u.V0;
                            else
                            {
                                // closed: compare directions where the curves pass one point
                                double tm = seg.C3.Domain.Mid, te;
                                if (!e.Curve.ClosestPoint(seg.C3.PointAt(tm), out te))
                                    te = e.Curve.Domain.Mid;
                                u.Rev = e.Curve.TangentAt(te) * seg.C3.TangentAt(tm) < 0.0;
                            }
                            break;
                        }
                        if (u.Edge < 0)
                        {
                            var e = new EdgeRec { Curve = seg.C3, V0 = u.V0, V1 = u.V1 };
                            edges.Add(e);
                            u.Edge = edges.Count - 1;
                            cands.Add(u.Edge);
                        }
                        edges[u.Edge].Uses.Add(u);
                        ll.Add(u);
                    }
                    fl.Add(ll);
                }
                uses.Add(fl);
            }

            // groups of faces connected through shared edges
            var parent = new int[faces.Count];
            for (int i = 0; i < parent.Length; i++)
                parent[i] = i;
            if (splitComponents)
            {
                foreach (var e in edges)
                    for (int k = 1; k < e.Uses.Count; k++)
                    {
                        int a = Find(parent, e.Uses[0].Face), b = Find(parent, e.Uses[k].Face);
                        if (a != b)
                            parent[Math.Max(a, b)] = Math.Min(a, b);
                    }
            }
            var groups = new List<List<int>>();
            var groupOf = new Dictionary<int, int>();
            for (int fi = 0; fi < faces.Count; fi++)
            {
                int r = splitComponents ? Find(parent, fi) : 0;
                int g;
                if (!groupOf.TryGetValue(r, out g))
                {
                    g = groups.Count;
                    groupOf[r] = g;
                    groups.Add(new List<int>());
                }
                groups[g].Add(fi);
            }

            var result = new List<Brep>();
            foreach (var group in groups)
            {
                var b = new Brep();
                var vmap = new Dictionary<int, BrepVertex>();
                var emap = new Dictionary<int, BrepEdge>();
                BrepVertex V(int vi)
                {
                    BrepVertex v;
                    if (!vmap.TryGetValue(vi, out v))
                    {
                        v = b.Vertices.Add(vpts[vi], 0.0);
                        vmap[vi] = v;
                    }
                    return v;
                }
                BrepEdge E(int ei)
                {
                    BrepEdge be;
                    if (!emap.TryGetValue(ei, out be))
                    {
                        var rec = edges[ei];
                        Curve c = rec.Curve.DuplicateCurve();
                        if (rec.V0 != rec.V1 || !c.IsClosed)
                        {
                            c.SetStartPoint(vpts[rec.V0]);
                            c.SetEndPoint(vpts[rec.V1]);
                        }
                        int ci = b.AddEdgeCurve(c);
                        be = b.Edges.Add(V(rec.V0), V(rec.V1), ci, 0.0);
                        emap[ei] = be;
                    }
                    return be;
                }
                int rootInGroup = -1;
                foreach (int fi in group)
                {
                    var face = faces[fi];
                    int si = b.AddSurface(face.Surface);
                    BrepFace bf = b.Faces.Add(si);
                    if (fi == orientRoot)
                        rootInGroup = bf.FaceIndex;
                    for (int li = 0; li < face.Loops.Count; li++)
                    {
                        var loop = face.Loops[li];
                        BrepLoop bl = b.Loops.Add(loop.Outer ? BrepLoopType.Outer : BrepLoopType.Inner, bf);
                        foreach (var u in uses[fi][li])
                        {
                            int c2i = b.AddTrimCurve(u.Seg.C2);
                            BrepTrim tr;
                            if (u.Seg.C3 == null)
                                tr = b.Trims.AddSingularTrim(V(u.V0), bl, IsoOf(face.Surface, u.Seg.C2), c2i);
                            else
                                tr = b.Trims.Add(E(u.Edge), u.Rev, bl, c2i);
                            tr.SetTolerances(0.0, 0.0);
                        }
                    }
                    bf.OrientationIsReversed = face.Reversed;
                }
                b.SetTrimIsoFlags();
                b.SetTolerancesBoxesAndFlags(true, false, false, false, true, true, true, true);
                if (!b.IsValid)
                {
                    b.Trims.MatchEnds();
                    b.SetTolerancesBoxesAndFlags(true, false, false, false, true, true, true, true);
                }
                if (orientRoot >= 0)
                    Orient(b, rootInGroup >= 0 ? rootInGroup : 0);
                result.Add(b);
            }
            return result;
        }

        /// <summary>The trim cut at the vertices lying on its edge's interior (T-junctions).</summary>
        static List<BrepEditSeg> SplitAtVertices(Surface s, BrepEditSeg seg, List<Point3d> vpts, double tol)
        {
            var result = new List<BrepEditSeg>();
            if (seg.C3 == null)
            {
                result.Add(seg);
                return result;
            }
            var box = seg.C3.GetBoundingBox(false);
            box.Inflate(tol);
            Point3d a = seg.C3.PointAtStart, b = seg.C3.PointAtEnd;
            var ts = new List<double>();
            foreach (var p in vpts)
            {
                if (!box.Contains(p) || p.DistanceTo(a) <= tol || p.DistanceTo(b) <= tol)
                    continue;
                double t;
                if (!seg.C3.ClosestPoint(p, out t) || seg.C3.PointAt(t).DistanceTo(p) > tol)
                    continue;
                ts.Add(t);
            }
            if (ts.Count == 0)
            {
                result.Add(seg);
                return result;
            }
            ts.Sort();
            var t3 = new List<double> { seg.C3.Domain.T0 };
            var t2 = new List<double> { seg.C2.Domain.T0 };
            foreach (double t in ts)
            {
                Point3d p = seg.C3.PointAt(t);
                if (t3.Count > 0 && seg.C3.PointAt(t3[t3.Count - 1]).DistanceTo(p) <= tol)
                    continue;
                double u = TrimParameter(s, seg.C2, p);
                if (u <= t2[t2.Count - 1])
                    continue;
                t3.Add(t);
                t2.Add(u);
            }
            t3.Add(seg.C3.Domain.T1);
            t2.Add(seg.C2.Domain.T1);
            for (int i = 0; i + 1 < t3.Count; i++)
            {
                Curve c3 = BrepGeom.SubCurve(seg.C3, t3[i], t3[i + 1]);
                Curve c2 = BrepGeom.SubCurve(seg.C2, t2[i], t2[i + 1]);
                if (c3 == null || c2 == null)
                {
                    result.Clear();
                    result.Add(seg);
                    return result;
                }
                result.Add(new BrepEditSeg { C2 = c2, C3 = c3, Cut = seg.Cut });
            }
            return result;
        }

        /// <summary>The trim parameter whose surface point is closest to p (sampling, then golden-section search).</summary>
        static double TrimParameter(Surface s, Curve c2, Point3d p)
        {
            Interval d = c2.Domain;
            int n = 64;
            double best = double.MaxValue;
            int bi = 0;
            for (int k = 0; k <= n; k++)
            {
                Point3d uv = c2.PointAt(d.ParameterAt((double)k / n));
                double dist = s.PointAt(uv.X, uv.Y).DistanceTo(p);
                if (dist < best)
                {
                    best = dist;
                    bi = k;
                }
            }
            double lo = d.ParameterAt(Math.Max(0, bi - 1) / (double)n), hi = d.ParameterAt(Math.Min(n, bi + 1) / (double)n);
            double Dist(double t)
            {
                Point3d uv = c2.PointAt(t);
                return s.PointAt(uv.X, uv.Y).DistanceTo(p);
            }
            double g = (Math.Sqrt(5) - 1) / 2;
            double x1 = hi - g * (hi - lo), x2 = lo + g * (hi - lo);
            double f1 = Dist(x1), f2 = Dist(x2);
            for (int it = 0; it < 80 && hi - lo > 1e-15 * Math.Max(1.0, Math.Abs(lo)); it++)
            {
                if (f1 < f2)
                {
                    hi = x2;
                    x2 = x1;
                    f2 = f1;
                    x1 = hi - g * (hi - lo);
                    f1 = Dist(x1);
                }
                else
                {
                    lo = x1;
                    x1 = x2;
                    f1 = f2;
                    x2 = lo + g * (hi - lo);
                    f2 = Dist(x2);
                }
            }
            return 0.5 * (lo + hi);
        }

        static long Key(long a, long b, long c)
        {
            return ((a & 0x1FFFFF) << 42) | ((b & 0x1FFFFF) << 21) | (c & 0x1FFFFF);
        }

        static long PairKey(int a, int b)
        {
            int lo = Math.Min(a, b), hi = Math.Max(a, b);
            return ((long)lo << 32) | (uint)hi;
        }

        /// <summary>Two curves with matching ends (already checked) that also meet in the middle.</summary>
        static bool SameCurve(Curve a, Curve b, double tol)
        {
            if (a.IsLinear(tol * 0.01) && b.IsLinear(tol * 0.01))
                return true;
            foreach (double s in new[] { 0.5, 0.25 })
            {
                Point3d p = b.PointAt(b.Domain.ParameterAt(s));
                double t;
                if (!a.ClosestPoint(p, out t) || a.PointAt(t).DistanceTo(p) > tol)
                    return false;
            }
            return true;
        }

        static IsoStatus IsoOf(Surface s, Curve c2)
        {
            Point3d a = c2.PointAtStart, b = c2.PointAtEnd;
            Interval du = s.Domain(0), dv = s.Domain(1);
            double eu = 1e-9 * Math.Max(1.0, du.Length), ev = 1e-9 * Math.Max(1.0, dv.Length);
            if (Math.Abs(a.X - b.X) <= eu)
            {
                if (Math.Abs(a.X - du.T0) <= eu * 100) return IsoStatus.West;
                if (Math.Abs(a.X - du.T1) <= eu * 100) return IsoStatus.East;
                return IsoStatus.X;
            }
            if (Math.Abs(a.Y - b.Y) <= ev)
            {
                if (Math.Abs(a.Y - dv.T0) <= ev * 100) return IsoStatus.South;
                if (Math.Abs(a.Y - dv.T1) <= ev * 100) return IsoStatus.North;
                return IsoStatus.Y;
            }
            return IsoStatus.None;
        }

        /// <summary>
        /// Makes the faces' orientations agree across shared edges, keeping the root face's: two
        /// faces agree when they run along their shared edge in opposite directions.
        /// </summary>
        internal static void Orient(Brep b, int root)
        {
            int n = b.Faces.Count;
            if (n == 0)
                return;
            var flip = new int[n];
            for (int start = 0; start < n; start++)
            {
                int s0 = start == 0 ? Math.Max(0, Math.Min(root, n - 1)) : start;
                if (flip[s0] != 0)
                    continue;
                flip[s0] = 1;
                var queue = new Queue<int>();
                queue.Enqueue(s0);
                while (queue.Count > 0)
                {
                    int f = queue.Dequeue();
                    foreach (int ei in b.Faces[f].AdjacentEdges())
                    {
                        int[] ti = b.Edges[ei].TrimIndices();
                        if (ti.Length != 2)
                            continue;
                        BrepTrim t1 = b.Trims[ti[0]], t2 = b.Trims[ti[1]];
                        if (t1.Face.FaceIndex == t2.Face.FaceIndex)
                            continue;
                        if (t1.Face.FaceIndex != f)
                        {
                            var tmp = t1;
                            t1 = t2;
                            t2 = tmp;
                        }
                        int g = t2.Face.FaceIndex;
                        int s1 = (t1.IsReversed() ? -1 : 1) * (t1.Face.OrientationIsReversed ? -1 : 1);
                        int s2 = (t2.IsReversed() ? -1 : 1) * (t2.Face.OrientationIsReversed ? -1 : 1);
                        int want = -s1 * flip[f] * s2;
                        if (flip[g] == 0)
                        {
                            flip[g] = want;
                            queue.Enqueue(g);
                        }
                    }
                }
            }
            for (int f = 0; f < n; f++)
                if (flip[f] < 0)
                    b.Faces[f].OrientationIsReversed = !b.Faces[f].OrientationIsReversed;
        }

        /// <summary>Puts the content of source into target (in-place edits).</summary>
        internal static void Replace(Brep target, Brep source)
        {
            for (int i = target.Faces.Count - 1; i >= 0; i--)
                target.Faces.RemoveAt(i);
            target.Compact();
            target.Append(source);
        }

        /// <summary>
        /// Signed volume estimate of a closed brep (positive when its faces point outward), from a
        /// grid quadrature of P·N over each face's trimmed domain.
        /// </summary>
        internal static double SignedVolume(Brep b)
        {
            double vol = 0.0;
            foreach (BrepFace f in b.Faces)
            {
                Surface s = f.UnderlyingSurface();
                Interval du = s.Domain(0), dv = s.Domain(1);
                var polys = new List<List<Point2d>>();
                bool plainRect = f.Loops.Count == 1;
                foreach (BrepLoop l in f.Loops)
                {
                    var poly = new List<Point2d>();
                    foreach (BrepTrim t in l.Trims)
                    {
                        IsoStatus iso = t.IsoStatus;
                        if (iso != IsoStatus.West && iso != IsoStatus.East && iso != IsoStatus.North && iso != IsoStatus.South)
                            plainRect = false;
                        for (int k = 0; k < 16; k++)
                        {
                            Point3d p = t.PointAt(t.Domain.ParameterAt(k / 16.0));
                            poly.Add(new Point2d(p.X, p.Y));
                        }
                    }
                    polys.Add(poly);
                }
                int n = plainRect ? 8 : 48;
                double hu = du.Length / n, hv = dv.Length / n;
                double o = f.OrientationIsReversed ? -1.0 : 1.0;
                for (int i = 0; i < n; i++)
                    for (int j = 0; j < n; j++)
                    {
                        double u = du.T0 + (i + 0.5) * hu, v = dv.T0 + (j + 0.5) * hv;
                        if (!plainRect && !BrepGeom.Inside(polys, new Point2d(u, v)))
                            continue;
                        Point3d p;
                        Vector3d su, sv;
                        if (!BrepGeom.Eval(s, u, v, out p, out su, out sv))
                            continue;
                        Vector3d nn = Vector3d.CrossProduct(su, sv);
                        vol += o * (new Vector3d(p) * nn) * hu * hv;
                    }
            }
            return vol / 3.0;
        }
    }

    /// <summary>Small geometric tools shared by the brep edits.</summary>
    internal static class BrepGeom
    {
        internal static bool Eval(Surface s, double u, double v, out Point3d p, out Vector3d su, out Vector3d sv)
        {
            Vector3d[] d;
            if (s.Evaluate(u, v, 1, out p, out d) && d != null && d.Length >= 2)
            {
                su = d[0];
                sv = d[1];
                return true;
            }
            // finite differences where the evaluator declines (at some domain ends)
            p = s.PointAt(u, v);
            Interval du = s.Domain(0), dv = s.Domain(1);
            double hu = du.Length * 1e-7, hv = dv.Length * 1e-7;
            double u0 = Math.Max(du.T0, u - hu), u1 = Math.Min(du.T1, u + hu), v0 = Math.Max(dv.T0, v - hv), v1 = Math.Min(dv.T1, v + hv);
            su = (s.PointAt(u1, v) - s.PointAt(u0, v)) / (u1 - u0);
            sv = (s.PointAt(u, v1) - s.PointAt(u, v0)) / (v1 - v0);
            return su.IsValid && sv.IsValid;
        }

        internal static Point3d Uv(Point2d p)
        {
            return new Point3d(p.X, p.Y, 0.0);
        }

        internal static Point3d At(Surface s, Point2d uv)
        {
            return s.PointAt(uv.X, uv.Y);
        }

        /// <summary>Even-odd point-in-region test against closed UV polygons.</summary>
        internal static bool Inside(List<List<Point2d>> polys, Point2d p)
        {
            bool inside = false;
            foreach (var poly in polys)
            {
                int n = poly.Count;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    Point2d a = poly[i], b = poly[j];
                    if ((a.Y > p.Y) != (b.Y > p.Y))
                    {
                        double x = a.X + (p.Y - a.Y) / (b.Y - a.Y) * (b.X - a.X);
                        if (p.X < x)
                            inside = !inside;
                    }
                }
            }
            return inside;
        }

        internal static double Area(List<Point2d> poly)
        {
            double a = 0.0;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                a += (poly[j].X * poly[i].Y - poly[i].X * poly[j].Y);
            return 0.5 * a;
        }

        /// <summary>
        /// The map (u, v, 0) -&gt; surface point when the surface is affine in its parameters (planes
        /// and parallelogram patches), else false.
        /// </summary>
        internal static bool IsAffine(Surface s, out Transform map)
        {
            map = Transform.Identity;
            Interval du = s.Domain(0), dv = s.Domain(1);
            if (du.Length <= 0 || dv.Length <= 0)
                return false;
            Point3d p00 = s.PointAt(du.T0, dv.T0), p10 = s.PointAt(du.T1, dv.T0), p01 = s.PointAt(du.T0, dv.T1);
            Vector3d a = (p10 - p00) / du.Length, b = (p01 - p00) / dv.Length;
            double size = Math.Max(p00.DistanceTo(p10) + p00.DistanceTo(p01), 1e-12);
            foreach (var f in new[] { new[] { 1.0, 1.0 }, new[] { 0.5, 0.5 }, new[] { 0.25, 0.75 }, new[] { 0.8, 0.3 }, new[] { 0.1, 0.05 } })
            {
                double u = du.ParameterAt(f[0]), v = dv.ParameterAt(f[1]);
                Point3d q = p00 + a * (u - du.T0) + b * (v - dv.T0);
                if (q.DistanceTo(s.PointAt(u, v)) > 1e-9 * size)
                    return false;
            }
            Vector3d c = Vector3d.CrossProduct(a, b);
            if (c.IsZero)
                return false;
            c.Unitize();
            Point3d o = p00 - a * du.T0 - b * dv.T0;
            map = new Transform(1.0);
            map[0, 0] = a.X; map[0, 1] = b.X; map[0, 2] = c.X; map[0, 3] = o.X;
            map[1, 0] = a.Y; map[1, 1] = b.Y; map[1, 2] = c.Y; map[1, 3] = o.Y;
            map[2, 0] = a.Z; map[2, 1] = b.Z; map[2, 2] = c.Z; map[2, 3] = o.Z;
            return true;
        }

        /// <summary>The piece of a curve between two parameters; across the seam of a closed curve when a &gt; b.</summary>
        internal static Curve SubCurve(Curve c, double a, double b)
        {
            Interval d = c.Domain;
            double eps = 1e-11 * Math.Max(1.0, Math.Abs(d.T0) + Math.Abs(d.T1));
            a = Math.Max(d.T0, Math.Min(d.T1, a));
            b = Math.Max(d.T0, Math.Min(d.T1, b));
            if (a < b - eps)
            {
                if (a <= d.T0 + eps && b >= d.T1 - eps)
                    return c.DuplicateCurve();
                Curve r = c.Trim(a, b);
                if (r != null)
                    return r;
                return null;
            }
            if (a > b + eps && c.IsClosed)
            {
                Curve p1 = a < d.T1 - eps ? c.Trim(a, d.T1) : null;
                Curve p2 = b > d.T0 + eps ? c.Trim(d.T0, b) : null;
                if (p1 == null)
                    return p2;
                if (p2 == null)
                    return p1;
                var j = Curve.JoinCurves(new[] { p1, p2 }, 1e-6);
                return j != null && j.Length == 1 ? j[0] : null;
            }
            return null;
        }

        /// <summary>
        /// The 3D edge over a trim curve: mapped exactly on affine surfaces, the iso curve for
        /// isoparametric lines, else a line or cubic through sampled surface points. null when it is
        /// shorter than tol (a singular side).
        /// </summary>
        internal static Curve EdgeFromUv(Surface s, Curve c2, double tol)
        {
            Transform map;
            if (IsAffine(s, out map))
            {
                Curve c = map.SimilarityType == TransformSimilarityType.NotSimilarity ? c2.ToNurbsCurve() : c2.DuplicateCurve();
                if (c.Dimension != 3)
                    c.ChangeDimension(3);
                c.Transform(map);
                return c.GetLength() < tol ? null : c;
            }
            Point3d a = c2.PointAtStart, b = c2.PointAtEnd;
            if (c2.IsLinear(1e-12))
            {
                Interval du = s.Domain(0), dv = s.Domain(1);
                Curve iso = null;
                double lo = 0, hi = 0;
                bool rev = false;
                if (Math.Abs(a.X - b.X) <= 1e-12 * Math.Max(1.0, du.Length))
                {
                    iso = s.IsoCurve(1, a.X);
                    lo = Math.Min(a.Y, b.Y);
                    hi = Math.Max(a.Y, b.Y);
                    rev = a.Y > b.Y;
                }
                else if (Math.Abs(a.Y - b.Y) <= 1e-12 * Math.Max(1.0, dv.Length))
                {
                    iso = s.IsoCurve(0, a.Y);
                    lo = Math.Min(a.X, b.X);
                    hi = Math.Max(a.X, b.X);
                    rev = a.X > b.X;
                }
                if (iso != null)
                {
                    Curve piece = SubCurve(iso, lo, hi);
                    if (piece != null)
                    {
                        if (rev)
                            piece.Reverse();
                        if (piece.GetLength() < tol)
                            return null;
                        return piece;
                    }
                }
            }
            int n = Math.Max(16, Math.Min(128, 8 * Math.Max(1, c2.SpanCount) + 8 * (s.SpanCount(0) + s.SpanCount(1))));
            var pts = new List<Point3d>(n + 1);
            for (int k = 0; k <= n; k++)
            {
                Point3d uv = c2.PointAt(c2.Domain.ParameterAt((double)k / n));
                pts.Add(s.PointAt(uv.X, uv.Y));
            }
            return CurveThrough(pts, tol);
        }

        /// <summary>
        /// A line when the points are collinear, else a cubic through them, split at sharp corners
        /// (a crease of the surface the points lie on); null when shorter than tol.
        /// </summary>
        internal static Curve CurveThrough(List<Point3d> pts, double tol)
        {
            var runs = SplitAtCorners(pts);
            if (runs.Count == 1)
                return SmoothThrough(pts, tol);
            var pieces = new List<Curve>();
            foreach (var run in runs)
            {
                Curve c = SmoothThrough(run, tol * 1e-3);
                if (c != null)
                    pieces.Add(c);
            }
            if (pieces.Count == 0)
                return null;
            if (pieces.Count == 1)
                return pieces[0];
            var pc = new PolyCurve();
            foreach (var c in pieces)
                pc.AppendSegment(c);
            return pc.GetLength() < tol ? null : pc;
        }

        /// <summary>Runs of points between corners: a turn over 20 degrees and over three times the turns two points away.</summary>
        static List<List<Point3d>> SplitAtCorners(List<Point3d> pts)
        {
            var runs = new List<List<Point3d>>();
            int n = pts.Count;
            var turn = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                Vector3d a = pts[i] - pts[i - 1], b = pts[i + 1] - pts[i];
                turn[i] = a.IsTiny() || b.IsTiny() ? 0.0 : Vector3d.VectorAngle(a, b);
            }
            var run = new List<Point3d> { pts[0] };
            double limit = RhinoMath.ToRadians(20.0);
            for (int i = 1; i < n; i++)
            {
                run.Add(pts[i]);
                if (i == n - 1)
                    break;
                double around = Math.Max(i >= 2 ? turn[i - 2] : 0.0, i + 2 < n ? turn[i + 2] : 0.0);
                if (turn[i] > limit && turn[i] > 3.0 * around)
                {
                    runs.Add(run);
                    run = new List<Point3d> { pts[i] };
                }
            }
            runs.Add(run);
            return runs;
        }

        static Curve SmoothThrough(List<Point3d> pts, double tol)
        {
            double len = 0.0;
            for (int i = 1; i < pts.Count; i++)
                len += pts[i - 1].DistanceTo(pts[i]);
            if (len < tol)
                return null;
            if (Collinear(pts, Math.Min(tol * 1e-3, len * 1e-9)))
                return new LineCurve(pts[0], pts[pts.Count - 1]);
            // points closer than a small fraction of the length would only make the cubic wiggle
            double gap = Math.Min(len * 1e-3, tol * 0.5);
            var clean = new List<Point3d> { pts[0] };
            for (int i = 1; i < pts.Count - 1; i++)
                if (pts[i].DistanceTo(clean[clean.Count - 1]) > gap)
                    clean.Add(pts[i]);
            if (clean.Count > 1 && clean[clean.Count - 1].DistanceTo(pts[pts.Count - 1]) <= gap)
                clean.RemoveAt(clean.Count - 1);
            clean.Add(pts[pts.Count - 1]);
            if (clean.Count < 3)
                return new LineCurve(pts[0], pts[pts.Count - 1]);
            bool closed = pts[0].DistanceTo(pts[pts.Count - 1]) <= len * 1e-9;
            if (closed)
                clean[clean.Count - 1] = clean[0];
            Curve c = Curve.CreateInterpolatedCurve(clean, 3, CurveKnotStyle.Chord);
            if (c == null)
                c = new PolylineCurve(clean);
            if (closed && !c.IsClosed)
                c.SetEndPoint(c.PointAtStart);
            return c;
        }

        internal static bool Collinear(List<Point3d> pts, double eps)
        {
            Point3d a = pts[0], b = pts[pts.Count - 1];
            if (a.DistanceTo(b) <= eps)
                return pts.Count <= 2;
            var line = new Line(a, b);
            foreach (var p in pts)
                if (line.DistanceTo(p, true) > eps)
                    return false;
            // all within the segment span too
            return true;
        }

        /// <summary>Newton steps from a guess to the surface point closest to q (local).</summary>
        internal static Point2d Closest(Surface s, Point3d q, Point2d guess)
        {
            Interval du = s.Domain(0), dv = s.Domain(1);
            double u = guess.X, v = guess.Y;
            for (int it = 0; it < 30; it++)
            {
                Point3d p;
                Vector3d su, sv;
                if (!Eval(s, u, v, out p, out su, out sv))
                    break;
                Vector3d r = q - p;
                double a = su * su, b = su * sv, c = sv * sv, g1 = r * su, g2 = r * sv;
                double det = a * c - b * b;
                if (Math.Abs(det) < 1e-30)
                    break;
                double dU = (c * g1 - b * g2) / det, dV = (a * g2 - b * g1) / det;
                double nu = Math.Max(du.T0, Math.Min(du.T1, u + dU)), nv = Math.Max(dv.T0, Math.Min(dv.T1, v + dV));
                double moved = Math.Abs(nu - u) / Math.Max(du.Length, 1e-300) + Math.Abs(nv - v) / Math.Max(dv.Length, 1e-300);
                u = nu;
                v = nv;
                if (moved < 1e-14)
                    break;
            }
            return new Point2d(u, v);
        }

        /// <summary>A grid search followed by Newton steps: the surface point closest to q.</summary>
        internal static Point2d ClosestGlobal(Surface s, Point3d q)
        {
            Interval du = s.Domain(0), dv = s.Domain(1);
            int n = 16;
            double best = double.MaxValue;
            Point2d bestUv = new Point2d(du.Mid, dv.Mid);
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                {
                    double u = du.ParameterAt((double)i / n), v = dv.ParameterAt((double)j / n);
                    double d = s.PointAt(u, v).DistanceTo(q);
                    if (d < best)
                    {
                        best = d;
                        bestUv = new Point2d(u, v);
                    }
                }
            return Closest(s, q, bestUv);
        }

        /// <summary>Unit normal of the surface at (u, v), falling back to nearby points at singular spots.</summary>
        internal static Vector3d Normal(Surface s, double u, double v)
        {
            Vector3d n = s.NormalAt(u, v);
            if (n.IsValid && n.Length > 0.5)
            {
                n.Unitize();
                return n;
            }
            Interval du = s.Domain(0), dv = s.Domain(1);
            double eu = du.Length * 1e-6, ev = dv.Length * 1e-6;
            double uu = Math.Max(du.T0 + eu, Math.Min(du.T1 - eu, u)), vv = Math.Max(dv.T0 + ev, Math.Min(dv.T1 - ev, v));
            n = s.NormalAt(uu, vv);
            n.Unitize();
            return n;
        }
    }

    /// <summary>Offset faces, shells and trims copied onto other surfaces.</summary>
    internal static class BrepOffsetting
    {
        /// <summary>
        /// The surface moved by d along its normal: planes translated; smooth surfaces through
        /// Surface.Offset; a surface with creases (full-multiplicity knots with a normal break) as
        /// a NURBS surface on its own breaks interpolating offset points (mean normal at a
        /// crease), so the creases stay creases.
        /// </summary>
        internal static Surface OffsetSurface(Surface s, double d, double tol)
        {
            if (d == 0)
                return (Surface)s.Duplicate();
            Transform map;
            if (BrepGeom.IsAffine(s, out map))
            {
                var dup = (Surface)s.Duplicate();
                Vector3d n = BrepGeom.Normal(s, s.Domain(0).Mid, s.Domain(1).Mid);
                dup.Translate(n * d);
                return dup;
            }
            bool creased = BrepTrimming.Kinks(s, 0, RhinoMath.ToRadians(1.0)).Count > 0 || BrepTrimming.Kinks(s, 1, RhinoMath.ToRadians(1.0)).Count > 0;
            if (!creased)
            {
                Surface off = s.Offset(d, tol);
                if (off != null)
                    return off;
            }
            return FitOffset(s, d);
        }

        static NurbsSurface FitOffset(Surface s, double d)
        {
            Interval du = s.Domain(0), dv = s.Domain(1);
            int pu = s.Degree(0) <= 1 ? 1 : 3, pv = s.Degree(1) <= 1 ? 1 : 3;
            double[] bu = Breaks(s, 0, pu == 1 ? 1 : 4), bv = Breaks(s, 1, pv == 1 ? 1 : 4);
            double[] ku = Knots(bu, pu), kv = Knots(bv, pv);
            int cu = bu.Length - 1 + pu, cv = bv.Length - 1 + pv;
            double[] gu = Greville(ku, pu, cu), gv = Greville(kv, pv, cv);
            var target = new Point3d[cu, cv];
            double eu = du.Length * 1e-8, ev = dv.Length * 1e-8;
            for (int i = 0; i < cu; i++)
                for (int j = 0; j < cv; j++)
                {
                    double u = gu[i], v = gv[j];
                    Vector3d n = Vector3d.Zero;
                    var near = new List<Vector3d>();
                    foreach (double a in new[] { -1.0, 1.0 })
                        foreach (double b in new[] { -1.0, 1.0 })
                        {
                            double uu = Math.Max(du.T0, Math.Min(du.T1, u + a * eu)), vv = Math.Max(dv.T0, Math.Min(dv.T1, v + b * ev));
                            near.Add(BrepGeom.Normal(s, uu, vv));
                            n += near[near.Count - 1];
                        }
                    if (!n.Unitize())
                        n = BrepGeom.Normal(s, u, v);
                    // on a crease the point goes out along the mean normal as far as the offsets of
                    // the faces on either side meet (d over the cosine of the half angle)
                    double c = 1.0;
                    foreach (var m in near)
                        c = Math.Min(c, n * m);
                    target[i, j] = s.PointAt(u, v) + n * (d / Math.Max(c, 0.2));
                }
            // interpolate along u for each v column, then along v
            var su = SplineSolver.Create(new SplineBasis(pu, CurveFitting.FullKnots(ku)), gu, false);
            var sv = SplineSolver.Create(new SplineBasis(pv, CurveFitting.FullKnots(kv)), gv, false);
            if (su == null || sv == null)
                return null;
            var mid = new Point3d[cu, cv];
            for (int j = 0; j < cv; j++)
            {
                var rhs = new Point3d[cu];
                for (int i = 0; i < cu; i++)
                    rhs[i] = target[i, j];
                var x = su.Solve(rhs);
                for (int i = 0; i < cu; i++)
                    mid[i, j] = x[i];
            }
            var ns = NurbsSurface.Create(3, false, pu + 1, pv + 1, cu, cv);
            for (int i = 0; i < ku.Length; i++)
                ns.KnotsU[i] = ku[i];
            for (int i = 0; i < kv.Length; i++)
                ns.KnotsV[i] = kv[i];
            for (int i = 0; i < cu; i++)
            {
                var rhs = new Point3d[cv];
                for (int j = 0; j < cv; j++)
                    rhs[j] = mid[i, j];
                var y = sv.Solve(rhs);
                for (int j = 0; j < cv; j++)
                    ns.Points.SetPoint(i, j, y[j]);
            }
            // a closed direction stays exactly closed
            if (s.IsClosed(0))
                for (int j = 0; j < cv; j++)
                    ns.Points.SetPoint(cu - 1, j, ns.Points.GetControlPoint(0, j).Location);
            if (s.IsClosed(1))
                for (int i = 0; i < cu; i++)
                    ns.Points.SetPoint(i, cv - 1, ns.Points.GetControlPoint(i, 0).Location);
            return ns.IsValid ? ns : null;
        }

        static double[] Breaks(Surface s, int dir, int split)
        {
            double[] spans = s.GetSpanVector(dir);
            Interval d = s.Domain(dir);
            if (spans == null || spans.Length < 2)
                spans = new[] { d.T0, d.T1 };
            var list = new List<double>();
            int per = split;
            if (split > 1 && (spans.Length - 1) * split < 8)
                per = (int)Math.Ceiling(8.0 / (spans.Length - 1));
            for (int i = 0; i + 1 < spans.Length; i++)
                for (int k = 0; k < per; k++)
                    list.Add(spans[i] + (spans[i + 1] - spans[i]) * k / per);
            list.Add(spans[spans.Length - 1]);
            return list.ToArray();
        }

        /// <summary>Clamped knots in the convention without end phantoms (degree - 1 + breaks + degree - 1).</summary>
        static double[] Knots(double[] b, int p)
        {
            var k = new List<double>();
            for (int i = 0; i < p - 1; i++)
                k.Add(b[0]);
            k.AddRange(b);
            for (int i = 0; i < p - 1; i++)
                k.Add(b[b.Length - 1]);
            return k.ToArray();
        }

        static double[] Greville(double[] k, int p, int count)
        {
            var g = new double[count];
            for (int i = 0; i < count; i++)
            {
                double sum = 0;
                for (int j = 0; j < p; j++)
                    sum += k[i + j];
                g[i] = sum / p;
            }
            return g;
        }

        /// <summary>
        /// The face's loops on another surface (parameters mapped by normalising the domains), edges
        /// rebuilt on it. With match, a target lying on the source's shape but reversed or
        /// transposed gets the loops reversed or transposed with it, so they keep their place.
        /// </summary>
        static BrepEditFace OnSurface(BrepEditFace src, Surface target, bool reversed, double tol, bool match = false)
        {
            Interval a0 = src.Surface.Domain(0), a1 = src.Surface.Domain(1);
            Interval b0 = target.Domain(0), b1 = target.Domain(1);
            Transform Map(int k)
            {
                // normalised source (s, t) to normalised target: bit 0 flips s, bit 1 flips t, bit 2 swaps
                var n = Transform.Identity;
                n[0, 0] = 1.0 / a0.Length;
                n[0, 3] = -a0.T0 / a0.Length;
                n[1, 1] = 1.0 / a1.Length;
                n[1, 3] = -a1.T0 / a1.Length;
                var f = Transform.Identity;
                if ((k & 1) != 0) { f[0, 0] = -1; f[0, 3] = 1; }
                if ((k & 2) != 0) { f[1, 1] = -1; f[1, 3] = 1; }
                var w = Transform.Identity;
                if ((k & 4) != 0) { w[0, 0] = 0; w[0, 1] = 1; w[1, 0] = 1; w[1, 1] = 0; }
                var d = Transform.Identity;
                d[0, 0] = b0.Length;
                d[0, 3] = b0.T0;
                d[1, 1] = b1.Length;
                d[1, 3] = b1.T0;
                return d * w * f * n;
            }
            double Misfit(Transform m)
            {
                double worst = 0;
                for (int i = 0; i <= 4; i++)
                    for (int j = 0; j <= 4; j++)
                    {
                        var uv = new Point3d(a0.ParameterAt(i / 4.0), a1.ParameterAt(j / 4.0), 0);
                        var q = m * uv;
                        worst = Math.Max(worst, src.Surface.PointAt(uv.X, uv.Y).DistanceTo(target.PointAt(q.X, q.Y)));
                    }
                return worst;
            }
            int pick = 0;
            if (match)
            {
                double best = Misfit(Map(0));
                for (int k = 1; k < 8 && best > tol; k++)
                {
                    double e = Misfit(Map(k));
                    if (e <= 10 * tol && e < best)
                    {
                        best = e;
                        pick = k;
                    }
                }
            }
            var xf = Map(pick);
            // a single flip or a swap mirrors the loops, which then run backwards
            bool mirrored = ((pick & 1) ^ ((pick >> 1) & 1) ^ ((pick >> 2) & 1)) != 0;
            bool same = pick == 0 && a0.EpsilonEquals(b0, 1e-12) && a1.EpsilonEquals(b1, 1e-12);
            var face = new BrepEditFace { Surface = target, Reversed = reversed };
            foreach (var loop in src.Loops)
            {
                var nl = new BrepEditLoop { Outer = loop.Outer };
                foreach (var seg in loop.Segs)
                {
                    Curve c2 = !same && xf.SimilarityType == TransformSimilarityType.NotSimilarity ? seg.C2.ToNurbsCurve() : seg.C2.DuplicateCurve();
                    if (!same)
                        c2.Transform(xf);
                    if (mirrored)
                        c2.Reverse();
                    nl.Segs.Add(new BrepEditSeg { C2 = c2, C3 = BrepGeom.EdgeFromUv(target, c2, tol) });
                }
                if (mirrored)
                    nl.Segs.Reverse();
                face.Loops.Add(nl);
            }
            return face;
        }

        internal static Brep CopyTrims(BrepFace trimSource, Surface surfaceSource, double tolerance)
        {
            if (trimSource == null || surfaceSource == null)
                return null;
            double tol = BrepModel.Tol(tolerance);
            var src = BrepModel.DecomposeFace(trimSource);
            var face = OnSurface(src, (Surface)surfaceSource.Duplicate(), src.Reversed, tol, true);
            var built = BrepModel.Build(new[] { face }, tol, false, -1);
            if (built.Count != 1 || !built[0].IsValid)
                return null;
            return built[0];
        }

        internal static Brep OffsetFace(BrepFace bface, double d, double tolerance, bool bothSides, bool createSolid)
        {
            if (bface == null)
                return null;
            double tol = BrepModel.Tol(tolerance);
            if (d == 0)
                return bface.DuplicateFace(false);
            var src = BrepModel.DecomposeFace(bface);
            double o = src.Reversed ? -1.0 : 1.0;
            Surface s = src.Surface;
            var faces = new List<BrepEditFace>();
            if (!bothSides)
            {
                Surface off = OffsetSurface(s, o * d, tol);
                if (off == null)
                    return null;
                var a = OnSurface(src, off, src.Reversed, tol);
                faces.Add(a);
                if (createSolid)
                {
                    a.Reversed = o * Math.Sign(d) < 0;
                    var b = src.ShallowCopy(src.Surface, -o * Math.Sign(d) < 0);
                    faces.Add(b);
                    faces.AddRange(Walls(a, b, tol));
                }
            }
            else
            {
                Surface offA = OffsetSurface(s, o * d, tol), offB = OffsetSurface(s, -o * d, tol);
                if (offA == null || offB == null)
                    return null;
                var a = OnSurface(src, offA, src.Reversed, tol);
                var b = OnSurface(src, offB, src.Reversed, tol);
                faces.Add(a);
                faces.Add(b);
                if (createSolid)
                {
                    a.Reversed = o * Math.Sign(d) < 0;
                    b.Reversed = o * Math.Sign(d) > 0;
                    faces.AddRange(Walls(a, b, tol));
                }
            }
            var built = BrepModel.Build(faces, tol, false, createSolid ? 0 : -1);
            return built.Count == 1 ? built[0] : null;
        }

        /// <summary>Ruled faces between the matching trims of two faces with the same loops.</summary>
        static List<BrepEditFace> Walls(BrepEditFace x, BrepEditFace y, double tol)
        {
            var walls = new List<BrepEditFace>();
            for (int li = 0; li < x.Loops.Count && li < y.Loops.Count; li++)
                for (int si = 0; si < x.Loops[li].Segs.Count && si < y.Loops[li].Segs.Count; si++)
                {
                    Curve a = x.Loops[li].Segs[si].C3, b = y.Loops[li].Segs[si].C3;
                    var w = Ruled(a, b, tol);
                    if (w != null)
                        walls.Add(w);
                }
            return walls;
        }

        static BrepEditFace Ruled(Curve a, Curve b, double tol)
        {
            if (a == null || b == null)
                return null;
            var rs = NurbsSurface.CreateRuledSurface(a, b);
            return rs == null ? null : Untrimmed(rs, tol);
        }

        /// <summary>A face over the whole surface, sides shorter than tol singular.</summary>
        internal static BrepEditFace Untrimmed(Surface s, double tol)
        {
            Interval du = s.Domain(0), dv = s.Domain(1);
            var corners = new[]
            {
                new Point3d(du.T0, dv.T0, 0), new Point3d(du.T1, dv.T0, 0),
                new Point3d(du.T1, dv.T1, 0), new Point3d(du.T0, dv.T1, 0),
            };
            var face = new BrepEditFace { Surface = s };
            var loop = new BrepEditLoop { Outer = true };
            for (int i = 0; i < 4; i++)
            {
                var c2 = new LineCurve(corners[i], corners[(i + 1) % 4]);
                loop.Segs.Add(new BrepEditSeg { C2 = c2, C3 = BrepGeom.EdgeFromUv(s, c2, tol) });
            }
            int real = 0;
            foreach (var seg in loop.Segs)
                if (seg.C3 != null)
                    real++;
            if (real < 2)
                return null;
            face.Loops.Add(loop);
            return face;
        }

        sealed class Sheet
        {
            public Surface Surface;
            public double Offset;
            public Point2d Uv;
            public bool Removed;
        }

        /// <summary>
        /// The point on all the sheets (surfaces moved by their offsets) and extra planes, by
        /// least squares over tangent planes, repeated as the contact points move.
        /// </summary>
        static Point3d Solve(Point3d start, List<Sheet> sheets, List<Plane> extra)
        {
            Point3d q = start;
            for (int it = 0; it < 12; it++)
            {
                var m = new double[3, 3];
                var r = new double[3];
                void AddPlane(Point3d c, Vector3d n)
                {
                    double dn = n * new Vector3d(c);
                    m[0, 0] += n.X * n.X; m[0, 1] += n.X * n.Y; m[0, 2] += n.X * n.Z;
                    m[1, 0] += n.Y * n.X; m[1, 1] += n.Y * n.Y; m[1, 2] += n.Y * n.Z;
                    m[2, 0] += n.Z * n.X; m[2, 1] += n.Z * n.Y; m[2, 2] += n.Z * n.Z;
                    r[0] += n.X * dn; r[1] += n.Y * dn; r[2] += n.Z * dn;
                }
                foreach (var sh in sheets)
                {
                    sh.Uv = BrepGeom.Closest(sh.Surface, q, sh.Uv);
                    Vector3d n = BrepGeom.Normal(sh.Surface, sh.Uv.X, sh.Uv.Y);
                    AddPlane(sh.Surface.PointAt(sh.Uv.X, sh.Uv.Y) + n * sh.Offset, n);
                }
                foreach (var pl in extra)
                {
                    Vector3d n = pl.ZAxis;
                    n.Unitize();
                    AddPlane(pl.Origin, n);
                }
                double lambda = 1e-9 * (m[0, 0] + m[1, 1] + m[2, 2] + 1e-30);
                for (int i = 0; i < 3; i++)
                {
                    m[i, i] += lambda;
                    r[i] += lambda * (i == 0 ? q.X : i == 1 ? q.Y : q.Z);
                }
                var a = new double[3, 3];
                Array.Copy(m, a, 9);
                var x = Solve3(a, r);
                if (x == null)
                    break;
                var nq = new Point3d(x[0], x[1], x[2]);
                double moved = nq.DistanceTo(q);
                q = nq;
                if (moved < 1e-12 * Math.Max(1.0, new Vector3d(q).Length))
                    break;
            }
            return q;
        }

        static double[] Solve3(double[,] m, double[] r)
        {
            double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
            if (Math.Abs(det) < 1e-300)
                return null;
            var x = new double[3];
            for (int c = 0; c < 3; c++)
            {
                var a = (double[,])m.Clone();
                for (int i = 0; i < 3; i++)
                    a[i, c] = r[i];
                double dc = a[0, 0] * (a[1, 1] * a[2, 2] - a[1, 2] * a[2, 1]) - a[0, 1] * (a[1, 0] * a[2, 2] - a[1, 2] * a[2, 0]) + a[0, 2] * (a[1, 0] * a[2, 1] - a[1, 1] * a[2, 0]);
                x[c] = dc / det;
            }
            return x;
        }

        /// <summary>The loops of a face as the brep's trims, in the order BrepModel.DecomposeFace keeps.</summary>
        static List<List<BrepTrim>> TrimLoops(BrepFace f)
        {
            var loops = new List<List<BrepTrim>>();
            var outer = new List<List<BrepTrim>>();
            foreach (BrepLoop l in f.Loops)
            {
                if (l.LoopType != BrepLoopType.Outer && l.LoopType != BrepLoopType.Inner)
                    continue;
                var list = new List<BrepTrim>();
                foreach (BrepTrim t in l.Trims)
                    if (t.TrimType != BrepTrimType.CurveOnSurface && t.TrimType != BrepTrimType.PointOnSurface)
                        list.Add(t);
                if (list.Count == 0)
                    continue;
                if (l.LoopType == BrepLoopType.Outer)
                    outer.Add(list);
                else
                    loops.Add(list);
            }
            outer.AddRange(loops);
            return outer;
        }

        internal static Brep[] Shell(Brep brep, IEnumerable<int> facesToRemove, double distance, double tolerance)
        {
            if (brep == null || facesToRemove == null || !brep.IsSolid || distance == 0)
                return new Brep[0];
            double tol = BrepModel.Tol(tolerance);
            int nf = brep.Faces.Count;
            var removed = new HashSet<int>();
            foreach (int i in facesToRemove)
                if (i >= 0 && i < nf)
                    removed.Add(i);
            if (removed.Count == 0 || removed.Count == nf)
                return new Brep[0];
            double sigma = BrepModel.SignedVolume(brep) >= 0 ? 1.0 : -1.0;
            var faces = BrepModel.Decompose(brep);
            var trimLoops = new List<List<List<BrepTrim>>>();
            var offsets = new double[nf];
            var offSrf = new Surface[nf];
            for (int f = 0; f < nf; f++)
            {
                trimLoops.Add(TrimLoops(brep.Faces[f]));
                if (removed.Contains(f))
                    continue;
                double o = brep.Faces[f].OrientationIsReversed ? -1.0 : 1.0;
                offsets[f] = -distance * sigma * o;
                offSrf[f] = OffsetSurface(faces[f].Surface, offsets[f], tol);
                if (offSrf[f] == null)
                    return new Brep[0];
            }

            // where a face's trims start, per vertex
            var startUv = new Dictionary<long, Point2d>();
            for (int f = 0; f < nf; f++)
                foreach (var loop in trimLoops[f])
                    foreach (var t in loop)
                    {
                        if (t.StartVertex == null)
                            continue;
                        Point3d p = t.PointAtStart;
                        startUv[(long)f << 32 | (uint)t.StartVertex.VertexIndex] = new Point2d(p.X, p.Y);
                    }

            List<Sheet> Sheets(IEnumerable<int> around, Point3d near, int vertex)
            {
                var list = new List<Sheet>();
                var seen = new HashSet<int>();
                foreach (int f in around)
                {
                    if (!seen.Add(f))
                        continue;
                    Point2d uv;
                    if (vertex < 0 || !startUv.TryGetValue((long)f << 32 | (uint)vertex, out uv))
                        uv = BrepGeom.ClosestGlobal(faces[f].Surface, near);
                    list.Add(new Sheet { Surface = faces[f].Surface, Offset = removed.Contains(f) ? 0.0 : offsets[f], Uv = uv, Removed = removed.Contains(f) });
                }
                // a removed face running on tangent to a kept one cannot close it: the kept
                // face's offset decides there
                double cosTol = Math.Cos(RhinoMath.ToRadians(1.0));
                list.RemoveAll(r => r.Removed && list.Exists(k => !k.Removed &&
                    Math.Abs(BrepGeom.Normal(r.Surface, r.Uv.X, r.Uv.Y) * BrepGeom.Normal(k.Surface, k.Uv.X, k.Uv.Y)) > cosTol));
                return list;
            }

            Point3d Start(Point3d p, List<Sheet> sheets)
            {
                // one move per distinct normal direction
                Vector3d move = Vector3d.Zero;
                var used = new List<Vector3d>();
                double cosTol = Math.Cos(RhinoMath.ToRadians(1.0));
                foreach (var sh in sheets)
                {
                    if (sh.Offset == 0)
                        continue;
                    Vector3d n = BrepGeom.Normal(sh.Surface, sh.Uv.X, sh.Uv.Y);
                    if (used.Exists(m => Math.Abs(m * n) > cosTol))
                        continue;
                    used.Add(n);
                    move += n * sh.Offset;
                }
                return p + move;
            }

            // inner corners
            var corner = new Point3d[brep.Vertices.Count];
            var hasCorner = new bool[brep.Vertices.Count];
            foreach (BrepVertex v in brep.Vertices)
            {
                var around = new List<int>();
                foreach (int ei in v.EdgeIndices())
                    around.AddRange(brep.Edges[ei].AdjacentFaces());
                bool anyKept = false;
                foreach (int f in around)
                    if (!removed.Contains(f))
                        anyKept = true;
                if (!anyKept)
                    continue;
                var sheets = Sheets(around, v.Location, v.VertexIndex);
                corner[v.VertexIndex] = Solve(Start(v.Location, sheets), sheets, new List<Plane>());
                hasCorner[v.VertexIndex] = true;
            }

            // inner edges
            var inner = new Curve[brep.Edges.Count];
            foreach (BrepEdge e in brep.Edges)
            {
                int[] af = e.AdjacentFaces();
                bool anyKept = false, allAffine = true;
                foreach (int f in af)
                {
                    if (!removed.Contains(f))
                        anyKept = true;
                    if (!BrepGeom.IsAffine(faces[f].Surface, out _))
                        allAffine = false;
                }
                if (!anyKept || !hasCorner[e.StartVertex.VertexIndex] || !hasCorner[e.EndVertex.VertexIndex])
                    continue;
                var pts = new List<Point3d> { corner[e.StartVertex.VertexIndex] };
                if (!(allAffine && e.IsLinear(tol * 1e-3)))
                {
                    int m = 16;
                    List<Sheet> sheets = null;
                    for (int k = 1; k < m; k++)
                    {
                        double t = e.Domain.ParameterAt((double)k / m);
                        Point3d p = e.PointAt(t);
                        if (sheets == null)
                            sheets = Sheets(af, p, -1);
                        Vector3d tan = e.TangentAt(t);
                        var extra = new List<Plane> { new Plane(p, tan) };
                        pts.Add(Solve(Start(p, sheets), sheets, extra));
                    }
                }
                pts.Add(corner[e.EndVertex.VertexIndex]);
                if (e.IsClosed)
                    pts[pts.Count - 1] = pts[0];
                inner[e.EdgeIndex] = BrepGeom.CurveThrough(pts, tol * 1e-3);
            }

            var result = new List<BrepEditFace>();
            var innerFaces = new List<BrepEditFace>();
            var rims = new List<BrepEditFace>();
            for (int f = 0; f < nf; f++)
            {
                if (removed.Contains(f))
                    continue;
                result.Add(faces[f]);
                Surface os = offSrf[f];
                Transform map, inv = Transform.Identity;
                bool affine = BrepGeom.IsAffine(os, out map) && map.TryGetInverse(out inv);
                var face = new BrepEditFace { Surface = os, Reversed = !faces[f].Reversed };
                for (int li = 0; li < trimLoops[f].Count; li++)
                {
                    var loop = new BrepEditLoop { Outer = faces[f].Loops[li].Outer };
                    for (int ti = 0; ti < trimLoops[f][li].Count; ti++)
                    {
                        BrepTrim t = trimLoops[f][li][ti];
                        var srcSeg = faces[f].Loops[li].Segs[ti];
                        if (t.Edge == null || t.TrimType == BrepTrimType.Singular || srcSeg.C3 == null)
                        {
                            loop.Segs.Add(new BrepEditSeg { C2 = srcSeg.C2.DuplicateCurve() });
                            continue;
                        }
                        Curve c3 = inner[t.Edge.EdgeIndex];
                        if (c3 == null)
                            return new Brep[0];
                        c3 = c3.DuplicateCurve();
                        if (t.IsReversed())
                            c3.Reverse();
                        Curve c2;
                        if (affine)
                        {
                            c2 = c3.DuplicateCurve();
                            c2.Transform(Transform.PlanarProjection(Plane.WorldXY) * inv);
                        }
                        else
                        {
                            // an isoparametric trim (a side or a seam) keeps its constant parameter
                            Point3d s0 = srcSeg.C2.PointAtStart, s1 = srcSeg.C2.PointAtEnd;
                            bool lin = srcSeg.C2.IsLinear(1e-12);
                            bool isoU = lin && Math.Abs(s0.X - s1.X) <= 1e-12 * Math.Max(1.0, os.Domain(0).Length);
                            bool isoV = lin && !isoU && Math.Abs(s0.Y - s1.Y) <= 1e-12 * Math.Max(1.0, os.Domain(1).Length);
                            Interval odu = os.Domain(0), odv = os.Domain(1);
                            bool closedU = faces[f].Surface.IsClosed(0), closedV = faces[f].Surface.IsClosed(1);
                            bool AtSide(double x, Interval d) => Math.Abs(x - d.T0) <= 1e-9 * d.Length || Math.Abs(x - d.T1) <= 1e-9 * d.Length;
                            var uvs = new List<Point3d>();
                            int m = 24;
                            double sumU = 0, sumV = 0;
                            for (int k = 0; k <= m; k++)
                            {
                                double fr = (double)k / m;
                                Point3d g = srcSeg.C2.PointAt(srcSeg.C2.Domain.ParameterAt(fr));
                                Point2d uv = BrepGeom.Closest(os, c3.PointAt(c3.Domain.ParameterAt(fr)), new Point2d(g.X, g.Y));
                                // on the seam of a closed direction the parameter stays on the original's side
                                if (closedU && AtSide(g.X, odu))
                                    uv = new Point2d(g.X, uv.Y);
                                if (closedV && AtSide(g.Y, odv))
                                    uv = new Point2d(uv.X, g.Y);
                                sumU += uv.X;
                                sumV += uv.Y;
                                uvs.Add(new Point3d(uv.X, uv.Y, 0));
                            }
                            // an isoparametric trim (a side, a seam) stays isoparametric
                            if (isoU || isoV)
                            {
                                double cu = closedU && AtSide(s0.X, odu) ? s0.X : sumU / (m + 1);
                                double cv = closedV && AtSide(s0.Y, odv) ? s0.Y : sumV / (m + 1);
                                for (int k = 0; k <= m; k++)
                                    uvs[k] = isoU ? new Point3d(cu, uvs[k].Y, 0) : new Point3d(uvs[k].X, cv, 0);
                            }
                            c2 = isoU || isoV ? (Curve)new LineCurve(uvs[0], uvs[m]) : new PolylineCurve(uvs);
                        }
                        loop.Segs.Add(new BrepEditSeg { C2 = c2, C3 = c3 });

                        // a rim where the neighbour across this edge is removed
                        int[] af = t.Edge.AdjacentFaces();
                        bool opening = false;
                        foreach (int g in af)
                            if (removed.Contains(g))
                                opening = true;
                        if (opening)
                        {
                            Curve outerC = srcSeg.C3.DuplicateCurve();
                            var rim = Ruled(outerC, c3, tol);
                            if (rim != null)
                                rims.Add(rim);
                        }
                    }
                    face.Loops.Add(loop);
                }
                // the inner face's loops meet: snap consecutive 2D ends together
                foreach (var loop in face.Loops)
                    for (int i = 0; i < loop.Segs.Count; i++)
                    {
                        var a = loop.Segs[i];
                        var b = loop.Segs[(i + 1) % loop.Segs.Count];
                        if (a.C2.PointAtEnd.DistanceTo(b.C2.PointAtStart) > 0)
                            b.C2.SetStartPoint(a.C2.PointAtEnd);
                    }
                // thickened outward a plane's trims reach past its sides: the plane grows to hold them
                if (affine)
                {
                    Interval du = os.Domain(0), dv = os.Domain(1);
                    foreach (var loop in face.Loops)
                        foreach (var seg in loop.Segs)
                        {
                            var box = seg.C2.GetBoundingBox(true);
                            du = Interval.FromUnion(du, new Interval(box.Min.X, box.Max.X));
                            dv = Interval.FromUnion(dv, new Interval(box.Min.Y, box.Max.Y));
                        }
                    if (du != os.Domain(0) || dv != os.Domain(1))
                    {
                        var grown = NurbsSurface.Create(3, false, 2, 2, 2, 2);
                        grown.KnotsU[0] = du.T0;
                        grown.KnotsU[1] = du.T1;
                        grown.KnotsV[0] = dv.T0;
                        grown.KnotsV[1] = dv.T1;
                        for (int i = 0; i < 2; i++)
                            for (int j = 0; j < 2; j++)
                                grown.Points.SetPoint(i, j, map * new Point3d(du[i], dv[j], 0));
                        face.Surface = grown;
                    }
                }
                innerFaces.Add(face);
            }
            result.AddRange(innerFaces);
            result.AddRange(rims);
            var built = BrepModel.Build(result, tol, false, 0);
            if (built.Count != 1)
                return new Brep[0];
            built[0].Faces.ShrinkFaces();
            // thickened outward, the original faces are the inside: turn the whole shell
            if (distance < 0 && BrepModel.SignedVolume(built[0]) * sigma < 0)
                built[0].Flip();
            return new[] { built[0] };
        }
    }
}
