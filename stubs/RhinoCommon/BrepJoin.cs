// Stands in for the RhinoCommon members that join breps and merge their faces which Rhino3dm lacks
// (Brep.JoinBreps, Brep.MergeCoplanarFaces), written from the plug-in's calls. Joining takes all
// faces apart and builds them again through Rhino3dm's brep construction, vertices within the
// tolerance becoming one and edges whose curves coincide (same end vertices, meeting in the middle)
// becoming one shared edge; faces are turned to agree with the first face of each joined piece.
// Merging rebuilds each group of adjacent faces lying in one plane as a single planar face bounded
// by the group's outline. Where a result cannot match Rhino exactly (edges that only partly overlap
// are not split to join, collinear outline edges stay separate), it gives the plainest honest result.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    internal static class BrepJoining
    {
        internal static Brep[] Join(IEnumerable<Brep> breps, double tolerance)
        {
            if (breps == null)
                return null;
            double tol = BrepModel.Tol(tolerance);
            var faces = new List<BrepEditFace>();
            foreach (var b in breps)
                if (b != null)
                    faces.AddRange(BrepModel.Decompose(b));
            if (faces.Count == 0)
                return new Brep[0];
            var built = BrepModel.Build(faces, tol, true, 0);
            foreach (var b in built)
            {
                if (b.IsSolid && BrepModel.SignedVolume(b) < 0)
                    b.Flip();
            }
            return built.ToArray();
        }

        internal static bool MergeCoplanar(Brep brep, double tolerance)
        {
            if (brep == null || brep.Faces.Count < 2)
                return false;
            double tol = BrepModel.Tol(tolerance);
            int n = brep.Faces.Count;
            var planes = new Plane[n];
            var planar = new bool[n];
            for (int i = 0; i < n; i++)
            {
                BrepFace f = brep.Faces[i];
                Plane pl;
                if (!f.TryGetPlane(out pl, tol))
                    continue;
                Surface s = f.UnderlyingSurface();
                Vector3d sn = BrepGeom.Normal(s, s.Domain(0).Mid, s.Domain(1).Mid);
                if (pl.ZAxis * sn < 0)
                    pl.Flip();
                if (f.OrientationIsReversed)
                    pl.Flip();
                planes[i] = pl;
                planar[i] = true;
            }

            var parent = new int[n];
            for (int i = 0; i < n; i++)
                parent[i] = i;
            foreach (BrepEdge e in brep.Edges)
            {
                int[] af = e.AdjacentFaces();
                if (af.Length != 2 || af[0] == af[1] || !planar[af[0]] || !planar[af[1]])
                    continue;
                if (!Coplanar(brep, af[0], af[1], planes, tol))
                    continue;
                int a = BrepModel.Find(parent, af[0]), b = BrepModel.Find(parent, af[1]);
                if (a != b)
                    parent[Math.Max(a, b)] = Math.Min(a, b);
            }
            var clusters = new Dictionary<int, List<int>>();
            for (int i = 0; i < n; i++)
            {
                int r = BrepModel.Find(parent, i);
                List<int> l;
                if (!clusters.TryGetValue(r, out l))
                {
                    l = new List<int>();
                    clusters[r] = l;
                }
                l.Add(i);
            }

            bool any = false;
            var decomposed = BrepModel.Decompose(brep);
            var result = new List<BrepEditFace>();
            for (int i = 0; i < n; i++)
            {
                var cluster = clusters[BrepModel.Find(parent, i)];
                if (cluster.Count == 1)
                {
                    result.Add(decomposed[i]);
                    continue;
                }
                if (cluster[0] != i)
                    continue;
                var merged = MergeFaces(brep, cluster, planes[i], tol);
                if (merged == null)
                {
                    foreach (int fi in cluster)
                        result.Add(decomposed[fi]);
                    continue;
                }
                any = true;
                result.Add(merged);
            }
            if (!any)
                return false;
            var built = BrepModel.Build(result, tol, false, -1);
            if (built.Count != 1)
                return false;
            BrepModel.Replace(brep, built[0]);
            return true;
        }

        /// <summary>Same facing, and each face's vertices within tol of the other's plane.</summary>
        static bool Coplanar(Brep brep, int a, int b, Plane[] planes, double tol)
        {
            if (planes[a].ZAxis * planes[b].ZAxis <= 0)
                return false;
            foreach (var pair in new[] { new[] { a, b }, new[] { b, a } })
            {
                Plane pl = planes[pair[0]];
                foreach (BrepLoop l in brep.Faces[pair[1]].Loops)
                    foreach (BrepTrim t in l.Trims)
                    {
                        if (t.Edge == null)
                            continue;
                        foreach (double s in new[] { 0.0, 0.5, 1.0 })
                        {
                            Point3d p = t.Edge.PointAt(t.Edge.Domain.ParameterAt(s));
                            if (Math.Abs(pl.DistanceTo(p)) > tol)
                                return false;
                        }
                    }
            }
            return true;
        }

        sealed class Piece
        {
            public Curve Curve;
            public int V0, V1;
            public bool Used;
        }

        /// <summary>One planar face bounded by the outline of the faces (edges between two of them dropped).</summary>
        static BrepEditFace MergeFaces(Brep brep, List<int> cluster, Plane plane, double tol)
        {
            var inCluster = new HashSet<int>(cluster);
            var pieces = new List<Piece>();
            foreach (int fi in cluster)
            {
                BrepFace f = brep.Faces[fi];
                Surface s = f.UnderlyingSurface();
                Vector3d sn = BrepGeom.Normal(s, s.Domain(0).Mid, s.Domain(1).Mid);
                // loops run counter-clockwise about the surface normal; seen about the plane's
                // normal they run the other way when the two differ
                bool flip = sn * plane.ZAxis < 0;
                foreach (BrepLoop l in f.Loops)
                    foreach (BrepTrim t in l.Trims)
                    {
                        BrepEdge e = t.Edge;
                        if (e == null)
                            continue;
                        int[] af = e.AdjacentFaces();
                        if (af.Length == 2 && af[0] != af[1] && inCluster.Contains(af[0]) && inCluster.Contains(af[1]))
                            continue;
                        Curve c = e.DuplicateCurve();
                        int v0 = e.StartVertex.VertexIndex, v1 = e.EndVertex.VertexIndex;
                        bool rev = t.IsReversed() ^ flip;
                        if (rev)
                        {
                            c.Reverse();
                            int tmp = v0;
                            v0 = v1;
                            v1 = tmp;
                        }
                        pieces.Add(new Piece { Curve = c, V0 = v0, V1 = v1 });
                    }
            }
            if (pieces.Count == 0)
                return null;

            // chain the outline pieces into closed loops
            var chains = new List<List<Piece>>();
            foreach (var p0 in pieces)
            {
                if (p0.Used)
                    continue;
                var chain = new List<Piece> { p0 };
                p0.Used = true;
                int guard = 0;
                while (chain[chain.Count - 1].V1 != p0.V0 && guard++ < pieces.Count)
                {
                    int end = chain[chain.Count - 1].V1;
                    Piece next = null;
                    foreach (var q in pieces)
                        if (!q.Used && q.V0 == end)
                        {
                            next = q;
                            break;
                        }
                    if (next == null)
                        return null;
                    next.Used = true;
                    chain.Add(next);
                }
                if (chain[chain.Count - 1].V1 != p0.V0)
                    return null;
                chains.Add(chain);
            }

            Transform toPlane = Transform.PlanarProjection(Plane.WorldXY) * Transform.PlaneToPlane(plane, Plane.WorldXY);
            var polys = new List<List<Point2d>>();
            var areas = new List<double>();
            var box = BoundingBox.Empty;
            foreach (var chain in chains)
            {
                var poly = new List<Point2d>();
                foreach (var p in chain)
                    for (int k = 0; k < 8; k++)
                    {
                        Point3d q = p.Curve.PointAt(p.Curve.Domain.ParameterAt(k / 8.0));
                        q.Transform(toPlane);
                        poly.Add(new Point2d(q.X, q.Y));
                        box.Union(q);
                    }
                polys.Add(poly);
                areas.Add(BrepGeom.Area(poly));
            }
            int outer = 0;
            for (int i = 1; i < chains.Count; i++)
                if (Math.Abs(areas[i]) > Math.Abs(areas[outer]))
                    outer = i;
            if (!box.IsValid || box.Max.X - box.Min.X <= 0 || box.Max.Y - box.Min.Y <= 0)
                return null;

            var srf = new PlaneSurface(plane, new Interval(box.Min.X, box.Max.X), new Interval(box.Min.Y, box.Max.Y));
            var face = new BrepEditFace { Surface = srf, Reversed = false };
            var order = new List<int> { outer };
            for (int i = 0; i < chains.Count; i++)
                if (i != outer)
                    order.Add(i);
            foreach (int ci in order)
            {
                bool isOuter = ci == outer;
                bool reverse = isOuter ? areas[ci] < 0 : areas[ci] > 0;
                var chain = chains[ci];
                var loop = new BrepEditLoop { Outer = isOuter };
                var curves = new List<Curve>();
                foreach (var p in chain)
                    curves.Add(p.Curve.DuplicateCurve());
                if (reverse)
                {
                    curves.Reverse();
                    foreach (var c in curves)
                        c.Reverse();
                }
                foreach (var c3 in curves)
                {
                    Curve c2 = c3.DuplicateCurve();
                    c2.Transform(toPlane);
                    loop.Segs.Add(new BrepEditSeg { C2 = c2, C3 = c3 });
                }
                face.Loops.Add(loop);
            }
            return face;
        }
    }
}
