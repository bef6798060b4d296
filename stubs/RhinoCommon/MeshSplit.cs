// Stands in for RhinoCommon Mesh members that Rhino3dm lacks (plane split, inside test, closest
// point), written from the plug-in's calls. Where a result cannot match Rhino exactly, these
// members give the plainest honest result: faces are cut where their edges cross the plane, the
// inside test counts ray crossings, the closest point is found face by face.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

/// <summary>
/// The members as extension members. The class is in the global namespace so that, like the real
/// members, they are found wherever a Mesh is, also in files that name Rhino.Geometry in full or
/// through an alias instead of importing it.
/// </summary>
public static class MeshSplitExtensions
{
    // Ray directions for the inside test: fixed, not along any axis or diagonal.
    private static readonly Vector3d[] RayDirections =
    {
        Unit(0.5773, 0.5412, 0.6111),
        Unit(-0.3119, 0.8378, -0.4481),
        Unit(0.7071, -0.3203, -0.6303),
        Unit(-0.6528, -0.5531, 0.5177),
        Unit(0.1327, -0.9162, 0.3781),
    };

    extension(Mesh mesh)
    {
        /// <summary>
        /// Cuts the mesh with an infinite plane. Faces crossing the plane are cut, with new
        /// vertices where their edges cross it. The callers keep element 0 as the side the
        /// plane's normal points to and split it into pieces themselves, so the result is one
        /// mesh per side: [0] the part on the plane's positive side (faces lying in the plane
        /// go here), [1] the part on its negative side; each may hold several pieces. An empty
        /// array when the plane does not cut the mesh (everything on one side).
        /// </summary>
        public Mesh[] Split(Plane plane)
        {
            if (mesh == null || !plane.IsValid || mesh.Faces.Count == 0)
                return new Mesh[0];
            int vc = mesh.Vertices.Count;
            var positions = new Point3d[vc];
            var distance = new double[vc];
            var side = new int[vc];
            BoundingBox box = mesh.GetBoundingBox(false);
            double eps = 1e-7 * Math.Max(1.0, box.Diagonal.Length);
            for (int i = 0; i < vc; i++)
            {
                positions[i] = MeshAlgorithms.Vertex(mesh, i);
                distance[i] = plane.DistanceTo(positions[i]);
                side[i] = distance[i] > eps ? 1 : (distance[i] < -eps ? -1 : 0);
            }
            bool normals = mesh.Normals.Count == vc;
            var above = new SideBuilder(mesh, positions, distance, normals);
            var below = new SideBuilder(mesh, positions, distance, normals);
            var refs = new List<long>();
            for (int fi = 0; fi < mesh.Faces.Count; fi++)
            {
                MeshFace f = mesh.Faces[fi];
                int count = MeshAlgorithms.CornerCount(f);
                bool anyAbove = false;
                bool anyBelow = false;
                for (int k = 0; k < count; k++)
                {
                    anyAbove |= side[f[k]] > 0;
                    anyBelow |= side[f[k]] < 0;
                }
                if (!anyBelow)
                {
                    above.AddPolygon(Corners(f, count));
                    continue;
                }
                if (!anyAbove)
                {
                    below.AddPolygon(Corners(f, count));
                    continue;
                }
                for (int s = 1; s >= -1; s -= 2)
                {
                    // Clip the face to one side; a reference is a vertex index (>= 0) or an
                    // edge crossing (encoded negative).
                    refs.Clear();
                    for (int k = 0; k < count; k++)
                    {
                        int p = f[k];
                        int q = f[(k + 1) % count];
                        if (s * side[p] >= 0)
                            refs.Add(p);
                        if (side[p] * side[q] < 0)
                            refs.Add(-1 - MeshAlgorithms.EdgeKey(p, q));
                    }
                    (s > 0 ? above : below).AddPolygon(refs);
                }
            }
            if (above.Result.Faces.Count == 0 || below.Result.Faces.Count == 0)
                return new Mesh[0];
            above.Finish();
            below.Finish();
            return new[] { above.Result, below.Result };
        }

        /// <summary>
        /// Inside test by ray parity: a point within tolerance of the mesh counts as inside
        /// unless strictlyIn; otherwise rays are cast in five fixed directions and the point is
        /// inside when most of them cross the mesh an odd number of times. Meant for closed
        /// meshes; for open ones the answer is only what the rays find.
        /// </summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (mesh == null || mesh.Faces.Count == 0 || !point.IsValid)
                return false;
            if (tolerance < 0)
                tolerance = 0;
            double dist;
            ClosestOnMesh(mesh, point, out _, out _, out dist);
            if (dist <= tolerance)
                return !strictlyIn;
            Point3d[] v = mesh.Vertices.ToPoint3dArray();
            var faces = new MeshFace[mesh.Faces.Count];
            for (int fi = 0; fi < faces.Length; fi++)
                faces[fi] = mesh.Faces[fi];
            var hits = new int[RayDirections.Length];
            for (int r = 0; r < RayDirections.Length; r++)
            {
                // Vertices seen along the ray, relative to the point: a face can only be hit
                // when its corners surround the ray in this view.
                Vector3d dir = RayDirections[r];
                var plane = new Plane(point, dir);
                var x = new double[v.Length];
                var y = new double[v.Length];
                for (int i = 0; i < v.Length; i++)
                {
                    Vector3d d = v[i] - point;
                    x[i] = d * plane.XAxis;
                    y[i] = d * plane.YAxis;
                }
                foreach (MeshFace f in faces)
                {
                    int last = f.IsQuad ? f.D : f.C;
                    if (Math.Min(Math.Min(x[f.A], x[f.B]), Math.Min(x[f.C], x[last])) > 0
                        || Math.Max(Math.Max(x[f.A], x[f.B]), Math.Max(x[f.C], x[last])) < 0
                        || Math.Min(Math.Min(y[f.A], y[f.B]), Math.Min(y[f.C], y[last])) > 0
                        || Math.Max(Math.Max(y[f.A], y[f.B]), Math.Max(y[f.C], y[last])) < 0)
                        continue;
                    if (RayHitsTriangle(point, dir, v[f.A], v[f.B], v[f.C]))
                        hits[r]++;
                    if (f.IsQuad && RayHitsTriangle(point, dir, v[f.A], v[f.C], v[f.D]))
                        hits[r]++;
                }
            }
            int odd = 0;
            foreach (int h in hits)
                if (h % 2 == 1)
                    odd++;
            return 2 * odd > RayDirections.Length;
        }

        /// <summary>
        /// Closest point on the mesh, searched face by face (quads as two triangles). Returns
        /// the index of the face holding it, or -1 when the mesh is empty or the point is
        /// farther than maximumDistance (when that is above 0). The normal is the vertex normals
        /// blended at the point when the mesh has them, else the face normal.
        /// </summary>
        public int ClosestPoint(Point3d testPoint, out Point3d pointOnMesh, out Vector3d normalAtPoint, double maximumDistance)
        {
            double dist;
            int face = ClosestOnMesh(mesh, testPoint, out pointOnMesh, out normalAtPoint, out dist);
            if (face < 0 || (maximumDistance > 0 && dist > maximumDistance))
            {
                pointOnMesh = Point3d.Unset;
                normalAtPoint = Vector3d.Unset;
                return -1;
            }
            return face;
        }
    }

    private static Vector3d Unit(double x, double y, double z)
    {
        var v = new Vector3d(x, y, z);
        v.Unitize();
        return v;
    }

    private static List<long> Corners(MeshFace f, int count)
    {
        var list = new List<long>(count);
        for (int k = 0; k < count; k++)
            list.Add(f[k]);
        return list;
    }

    /// <summary>Collects one side of a plane split: kept vertices, edge crossings, faces.</summary>
    private sealed class SideBuilder
    {
        private readonly Mesh source;
        private readonly Point3d[] positions;
        private readonly double[] distance;
        private readonly bool normals;
        private readonly Dictionary<long, int> map = new Dictionary<long, int>(MeshAlgorithms.KeyComparer.Instance);
        public readonly Mesh Result = new Mesh();

        public SideBuilder(Mesh source, Point3d[] positions, double[] distance, bool normals)
        {
            this.source = source;
            this.positions = positions;
            this.distance = distance;
            this.normals = normals;
        }

        public void AddPolygon(List<long> refs)
        {
            if (refs.Count < 3)
                return;
            var idx = new int[refs.Count];
            for (int i = 0; i < refs.Count; i++)
                idx[i] = VertexFor(refs[i]);
            if (idx.Length == 3)
                Result.Faces.AddFace(idx[0], idx[1], idx[2]);
            else if (idx.Length == 4)
                Result.Faces.AddFace(idx[0], idx[1], idx[2], idx[3]);
            else
            {
                // A cut quad can leave five corners: fan them from the first.
                for (int i = 1; i + 1 < idx.Length; i += 2)
                {
                    if (i + 2 < idx.Length)
                        Result.Faces.AddFace(idx[0], idx[i], idx[i + 1], idx[i + 2]);
                    else
                        Result.Faces.AddFace(idx[0], idx[i], idx[i + 1]);
                }
            }
        }

        private int VertexFor(long r)
        {
            int index;
            if (map.TryGetValue(r, out index))
                return index;
            if (r >= 0)
            {
                int v = (int)r;
                index = Result.Vertices.Add(positions[v]);
                if (normals)
                    Result.Normals.Add(source.Normals[v]);
            }
            else
            {
                long key = -1 - r;
                int p = (int)(key >> 32);
                int q = (int)(key & 0xffffffffL);
                // Order the ends by position so that coincident edges of unwelded faces get the
                // very same crossing point.
                if (Compare(positions[p], positions[q]) > 0)
                {
                    int t = p;
                    p = q;
                    q = t;
                }
                double s = distance[p] / (distance[p] - distance[q]);
                Point3d point = positions[p] + s * (positions[q] - positions[p]);
                index = Result.Vertices.Add(point);
                if (normals)
                {
                    Vector3d n = (1 - s) * new Vector3d(source.Normals[p]) + s * new Vector3d(source.Normals[q]);
                    n.Unitize();
                    Result.Normals.Add(n);
                }
            }
            map[r] = index;
            return index;
        }

        public void Finish()
        {
            Result.FaceNormals.ComputeFaceNormals();
        }

        private static int Compare(Point3d a, Point3d b)
        {
            if (a.X != b.X)
                return a.X.CompareTo(b.X);
            if (a.Y != b.Y)
                return a.Y.CompareTo(b.Y);
            return a.Z.CompareTo(b.Z);
        }
    }

    /// <summary>Closest point over all faces; returns the face index or -1.</summary>
    private static int ClosestOnMesh(Mesh mesh, Point3d p, out Point3d best, out Vector3d normal, out double bestDistance)
    {
        best = Point3d.Unset;
        normal = Vector3d.Unset;
        bestDistance = double.MaxValue;
        if (mesh == null || mesh.Faces.Count == 0 || !p.IsValid)
            return -1;
        bool normals = mesh.Normals.Count == mesh.Vertices.Count;
        Point3d[] vertices = mesh.Vertices.ToPoint3dArray();
        int bestFace = -1;
        int[] bestTri = null;
        double bu = 0, bv = 0, bw = 0;
        var tri = new int[3];
        for (int fi = 0; fi < mesh.Faces.Count; fi++)
        {
            MeshFace f = mesh.Faces[fi];
            for (int half = 0; half < (f.IsQuad ? 2 : 1); half++)
            {
                // Quads as two triangles, A-B-C and A-C-D.
                tri[0] = f.A;
                tri[1] = half == 0 ? f.B : f.C;
                tri[2] = half == 0 ? f.C : f.D;
                double u, v, w;
                Point3d q = ClosestOnTriangle(p, vertices[tri[0]], vertices[tri[1]], vertices[tri[2]], out u, out v, out w);
                double d = p.DistanceTo(q);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = q;
                    bestFace = fi;
                    bestTri = (int[])tri.Clone();
                    bu = u;
                    bv = v;
                    bw = w;
                }
            }
        }
        if (bestFace < 0)
            return -1;
        Vector3d n = Vector3d.Zero;
        if (normals)
        {
            n = bu * new Vector3d(mesh.Normals[bestTri[0]]) + bv * new Vector3d(mesh.Normals[bestTri[1]]) + bw * new Vector3d(mesh.Normals[bestTri[2]]);
        }
        if (!normals || n.Length < 1e-12)
        {
            n = MeshAlgorithms.FaceAreaNormal(mesh, mesh.Faces[bestFace]);
            if (n.Length < 1e-300)
            {
                Point3d a = MeshAlgorithms.Vertex(mesh, bestTri[0]);
                n = Vector3d.CrossProduct(MeshAlgorithms.Vertex(mesh, bestTri[1]) - a, MeshAlgorithms.Vertex(mesh, bestTri[2]) - a);
            }
        }
        n.Unitize();
        normal = n;
        return bestFace;
    }

    /// <summary>Closest point on triangle abc, with its barycentric weights (u for a, v for b,
    /// w for c).</summary>
    private static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c, out double u, out double v, out double w)
    {
        Vector3d ab = b - a;
        Vector3d ac = c - a;
        Vector3d ap = p - a;
        double d1 = ab * ap;
        double d2 = ac * ap;
        if (d1 <= 0 && d2 <= 0)
        {
            u = 1; v = 0; w = 0;
            return a;
        }
        Vector3d bp = p - b;
        double d3 = ab * bp;
        double d4 = ac * bp;
        if (d3 >= 0 && d4 <= d3)
        {
            u = 0; v = 1; w = 0;
            return b;
        }
        double vc = d1 * d4 - d3 * d2;
        if (vc <= 0 && d1 >= 0 && d3 <= 0)
        {
            double t = d1 / (d1 - d3);
            u = 1 - t; v = t; w = 0;
            return a + t * ab;
        }
        Vector3d cp = p - c;
        double d5 = ab * cp;
        double d6 = ac * cp;
        if (d6 >= 0 && d5 <= d6)
        {
            u = 0; v = 0; w = 1;
            return c;
        }
        double vb = d5 * d2 - d1 * d6;
        if (vb <= 0 && d2 >= 0 && d6 <= 0)
        {
            double t = d2 / (d2 - d6);
            u = 1 - t; v = 0; w = t;
            return a + t * ac;
        }
        double va = d3 * d6 - d5 * d4;
        if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0)
        {
            double t = (d4 - d3) / ((d4 - d3) + (d5 - d6));
            u = 0; v = 1 - t; w = t;
            return b + t * (c - b);
        }
        double denom = va + vb + vc;
        if (Math.Abs(denom) < 1e-300)
        {
            // Degenerate triangle: fall back to its first corner.
            u = 1; v = 0; w = 0;
            return a;
        }
        double sv = vb / denom;
        double sw = vc / denom;
        u = 1 - sv - sw; v = sv; w = sw;
        return a + sv * ab + sw * ac;
    }

    /// <summary>Whether the ray from origin along dir crosses triangle abc (ahead of the
    /// origin).</summary>
    private static bool RayHitsTriangle(Point3d origin, Vector3d dir, Point3d a, Point3d b, Point3d c)
    {
        Vector3d e1 = b - a;
        Vector3d e2 = c - a;
        Vector3d pv = Vector3d.CrossProduct(dir, e2);
        double det = e1 * pv;
        double scale = e1.Length * e2.Length;
        if (Math.Abs(det) <= 1e-14 * scale)
            return false;
        double inv = 1.0 / det;
        Vector3d tv = origin - a;
        double u = (tv * pv) * inv;
        if (u < 0 || u > 1)
            return false;
        Vector3d qv = Vector3d.CrossProduct(tv, e1);
        double v = (dir * qv) * inv;
        if (v < 0 || u + v > 1)
            return false;
        double t = (e2 * qv) * inv;
        return t > 0;
    }
}
