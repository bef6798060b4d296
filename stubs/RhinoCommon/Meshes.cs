// Stands in for RhinoCommon Mesh members that Rhino3dm lacks (offset, reduce), written from the
// plug-in's calls. Where a result cannot match Rhino exactly, these members give the plainest
// honest result: an offset moves every vertex the given distance against its averaged normal (the
// documented direction); a reduction collapses the shortest edges until the face count is reached.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

/// <summary>
/// The members as extension members. The class is in the global namespace so that, like the real
/// members, they are found wherever a Mesh is, also in files that name Rhino.Geometry in full or
/// through an alias instead of importing it.
/// </summary>
public static class MeshShapeExtensions
{
    extension(Mesh mesh)
    {
        /// <summary>
        /// A copy of the mesh with every vertex moved by distance OPPOSITE its normal (the
        /// normal averaged, area-weighted, over the faces around the vertex's position, so
        /// coincident vertices move together). The plug-in negates the distance it hands over
        /// (OffsetMesh: "a positive distance moves opposite to the mesh's offset direction")
        /// so that its own positive distances go along the normals; this follows the member's
        /// documented direction. Vertex count and order are kept (callers pair the vertices of
        /// the offset with the original's by index).
        /// </summary>
        public Mesh Offset(double distance)
        {
            if (mesh == null || mesh.Faces.Count == 0 || mesh.Vertices.Count == 0)
                return null;
            var result = mesh.DuplicateMesh();
            var normals = TopologyNormals(mesh);
            var topo = mesh.TopologyVertices;
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                Vector3d n = normals[topo.TopologyVertexIndex(i)];
                Point3d p = MeshAlgorithms.Vertex(mesh, i) - distance * n;
                result.Vertices.SetVertex(i, p);
            }
            result.Normals.ComputeNormals();
            result.FaceNormals.ComputeFaceNormals();
            result.DestroyTopology();
            return result;
        }

        /// <summary>
        /// With solidify, the offset, the original and a strip of quads along every naked edge
        /// joined into one mesh, the shell on the back side flipped so that all faces point out
        /// of the solid. Without (or at distance 0), the same as Offset(distance).
        /// </summary>
        public Mesh Offset(double distance, bool solidify)
        {
            Mesh offset = mesh.Offset(distance);
            if (!solidify || offset == null || distance == 0)
                return offset;
            int n = mesh.Vertices.Count;
            var original = mesh.DuplicateMesh();
            // A positive distance moves the offset behind the original: the offset shell is
            // then the inner one and is flipped; a negative distance flips the original.
            if (distance > 0)
                offset.Flip(true, true, true);
            else
                original.Flip(true, true, true);
            var result = new Mesh();
            for (int i = 0; i < n; i++)
                result.Vertices.Add(MeshAlgorithms.Vertex(offset, i));
            for (int i = 0; i < n; i++)
                result.Vertices.Add(MeshAlgorithms.Vertex(original, i));
            foreach (MeshFace f in offset.Faces)
                result.Faces.AddFace(f);
            foreach (MeshFace f in original.Faces)
                result.Faces.AddFace(Shift(f, n));

            // Side strips: naked edge a->b in the winding of its (unflipped) face.
            var cycles = MeshAlgorithms.FaceTopologyCycles(mesh);
            foreach (var uses in MeshAlgorithms.EdgeMap(cycles).Values)
            {
                if (uses.Count != 1)
                    continue;
                MeshFace f = mesh.Faces[uses[0].Face];
                int count = MeshAlgorithms.CornerCount(f);
                int a = f[uses[0].Corner];
                int b = f[(uses[0].Corner + 1) % count];
                if (distance > 0)
                    result.Faces.AddFace(n + b, n + a, a, b);
                else
                    result.Faces.AddFace(n + a, n + b, b, a);
            }
            result.Normals.ComputeNormals();
            result.FaceNormals.ComputeFaceNormals();
            return result;
        }

        /// <summary>
        /// Reduces the mesh in place, collapsing the shortest edges (of the mesh welded at
        /// coincident vertices and split into triangles) until the face count is at or just
        /// below desiredPolygonCount. A collapse that would fold a face over, pinch the mesh or
        /// tear its border is skipped. With allowDistortion false only collapses that keep the
        /// shape (a vertex merged into a neighbour where all its faces are flat, and its border
        /// straight) are made, so the target may not be reached. accuracy and normalizeSize do
        /// not change this shortest-edge order and are not used. The result is all triangles,
        /// with fresh normals; vertex colours and texture coordinates are dropped. Returns true
        /// when faces were removed; when the collapses leave no fewer faces than the mesh had
        /// (its quads counted as one), the mesh is left unchanged and false is returned.
        /// </summary>
        public bool Reduce(int desiredPolygonCount, bool allowDistortion, int accuracy, bool normalizeSize)
        {
            if (mesh == null || mesh.Faces.Count == 0 || desiredPolygonCount < 1)
                return false;
            if (mesh.Faces.Count <= desiredPolygonCount)
                return false;
            var reducer = new Reducer(mesh, allowDistortion);
            reducer.Run(desiredPolygonCount);
            // Splitting quads into triangles may leave more faces than there were: then the
            // mesh is left as it was.
            if (reducer.FaceCount >= mesh.Faces.Count)
                return false;
            reducer.WriteTo(mesh);
            return true;
        }
    }

    private static MeshFace Shift(MeshFace f, int n)
    {
        return f.IsQuad ? new MeshFace(f.A + n, f.B + n, f.C + n, f.D + n) : new MeshFace(f.A + n, f.B + n, f.C + n);
    }

    /// <summary>Unit normal per topology vertex: area-weighted sum of its faces' normals.</summary>
    private static Vector3d[] TopologyNormals(Mesh mesh)
    {
        var cycles = MeshAlgorithms.FaceTopologyCycles(mesh);
        var sums = new Vector3d[mesh.TopologyVertices.Count];
        for (int fi = 0; fi < cycles.Length; fi++)
        {
            Vector3d fn = MeshAlgorithms.FaceAreaNormal(mesh, mesh.Faces[fi]);
            int[] c = cycles[fi];
            for (int k = 0; k < c.Length; k++)
            {
                // A degenerate quad may repeat a vertex; count it once.
                bool seen = false;
                for (int j = 0; j < k; j++)
                    seen |= c[j] == c[k];
                if (!seen)
                    sums[c[k]] += fn;
            }
        }
        for (int i = 0; i < sums.Length; i++)
            sums[i].Unitize();
        return sums;
    }

    /// <summary>Shortest-edge collapse on a welded triangle mesh.</summary>
    private sealed class Reducer
    {
        private const double FlatCosine = 0.99999985; // about 0.03 degrees
        private readonly bool allowDistortion;
        private readonly List<Point3d> position = new List<Point3d>();
        private readonly List<bool> vertexAlive = new List<bool>();
        private readonly List<int[]> face = new List<int[]>();
        private readonly List<bool> faceAlive = new List<bool>();
        private readonly List<HashSet<int>> vertexFaces = new List<HashSet<int>>();
        private readonly SortedSet<(double, int, int)> queue = new SortedSet<(double, int, int)>();
        private int aliveFaces;

        public int FaceCount => aliveFaces;

        public Reducer(Mesh mesh, bool allowDistortion)
        {
            this.allowDistortion = allowDistortion;
            var topo = mesh.TopologyVertices;
            for (int i = 0; i < topo.Count; i++)
            {
                position.Add(new Point3d(topo[i]));
                vertexAlive.Add(true);
                vertexFaces.Add(new HashSet<int>());
            }
            var cycles = MeshAlgorithms.FaceTopologyCycles(mesh);
            foreach (int[] c in cycles)
            {
                if (c.Length == 4)
                {
                    // Split along the shorter diagonal.
                    if (position[c[0]].DistanceTo(position[c[2]]) <= position[c[1]].DistanceTo(position[c[3]]))
                    {
                        AddFace(c[0], c[1], c[2]);
                        AddFace(c[0], c[2], c[3]);
                    }
                    else
                    {
                        AddFace(c[0], c[1], c[3]);
                        AddFace(c[1], c[2], c[3]);
                    }
                }
                else
                    AddFace(c[0], c[1], c[2]);
            }
            for (int v = 0; v < position.Count; v++)
                foreach (int w in Neighbours(v))
                    if (v < w)
                        queue.Add((position[v].DistanceTo(position[w]), v, w));
        }

        private void AddFace(int a, int b, int c)
        {
            if (a == b || b == c || a == c)
                return;
            int index = face.Count;
            face.Add(new[] { a, b, c });
            faceAlive.Add(true);
            vertexFaces[a].Add(index);
            vertexFaces[b].Add(index);
            vertexFaces[c].Add(index);
            aliveFaces++;
        }

        private HashSet<int> Neighbours(int v)
        {
            var set = new HashSet<int>();
            foreach (int f in vertexFaces[v])
                foreach (int w in face[f])
                    if (w != v)
                        set.Add(w);
            return set;
        }

        private List<int> SharedFaces(int a, int b)
        {
            var list = new List<int>();
            foreach (int f in vertexFaces[a])
                if (vertexFaces[b].Contains(f))
                    list.Add(f);
            return list;
        }

        private bool IsBoundaryVertex(int v)
        {
            foreach (int w in Neighbours(v))
                if (SharedFaces(v, w).Count == 1)
                    return true;
            return false;
        }

        private Vector3d CurrentNormal(int f)
        {
            int[] t = face[f];
            return Vector3d.CrossProduct(position[t[1]] - position[t[0]], position[t[2]] - position[t[0]]);
        }

        public void Run(int target)
        {
            while (aliveFaces > target && queue.Count > 0)
            {
                var entry = queue.Min;
                queue.Remove(entry);
                int a = entry.Item2;
                int b = entry.Item3;
                if (!vertexAlive[a] || !vertexAlive[b])
                    continue;
                if (Math.Abs(position[a].DistanceTo(position[b]) - entry.Item1) > 1e-12 * Math.Max(1.0, entry.Item1))
                    continue;
                TryCollapse(a, b);
            }
        }

        private void TryCollapse(int a, int b)
        {
            List<int> shared = SharedFaces(a, b);
            if (shared.Count == 0 || shared.Count > 2)
                return;
            // Link condition: the only common neighbours are the opposite corners of the
            // faces on the edge, else the collapse pinches the mesh.
            var opposite = new HashSet<int>();
            foreach (int f in shared)
                foreach (int w in face[f])
                    if (w != a && w != b)
                        opposite.Add(w);
            var na = Neighbours(a);
            foreach (int w in Neighbours(b))
                if (na.Contains(w) && !opposite.Contains(w))
                    return;
            bool boundaryEdge = shared.Count == 1;
            bool ba = IsBoundaryVertex(a);
            bool bb = IsBoundaryVertex(b);
            if (ba && bb && !boundaryEdge)
                return;

            if (allowDistortion)
            {
                int keep = a, drop = b;
                Point3d at;
                if (ba && !bb)
                    at = position[a];
                else if (bb && !ba)
                {
                    keep = b;
                    drop = a;
                    at = position[b];
                }
                else
                    at = 0.5 * (position[a] + position[b]);
                if (NoFold(keep, drop, at, shared))
                    Collapse(keep, drop, at, shared);
                return;
            }
            // Shape-keeping: merge one end into the other, where every face around it keeps
            // its plane (checked in NoFold) and a border runs straight through it.
            if (KeepsShape(b, a, boundaryEdge, bb) && NoFold(a, b, position[a], shared))
                Collapse(a, b, position[a], shared);
            else if (KeepsShape(a, b, boundaryEdge, ba) && NoFold(b, a, position[b], shared))
                Collapse(b, a, position[b], shared);
        }

        /// <summary>Whether merging drop into keep can keep the shape as far as the border goes:
        /// an inner vertex always can (its faces are checked to keep their planes); a border
        /// vertex only along its border, where the border runs straight through it.</summary>
        private bool KeepsShape(int drop, int keep, bool boundaryEdge, bool dropOnBoundary)
        {
            if (!dropOnBoundary)
                return true;
            if (!boundaryEdge)
                return false;
            foreach (int w in Neighbours(drop))
            {
                if (w == keep || SharedFaces(drop, w).Count != 1)
                    continue;
                Vector3d d1 = position[drop] - position[keep];
                Vector3d d2 = position[w] - position[drop];
                if (!d1.Unitize() || !d2.Unitize() || d1 * d2 < FlatCosine)
                    return false;
            }
            return true;
        }

        private bool NoFold(int keep, int drop, Point3d at, List<int> shared)
        {
            foreach (int v in new[] { keep, drop })
            {
                foreach (int f in vertexFaces[v])
                {
                    if (shared.Contains(f))
                        continue;
                    Vector3d before = CurrentNormal(f);
                    int[] t = face[f];
                    var p = new Point3d[3];
                    for (int k = 0; k < 3; k++)
                        p[k] = t[k] == keep || t[k] == drop ? at : position[t[k]];
                    Vector3d after = Vector3d.CrossProduct(p[1] - p[0], p[2] - p[0]);
                    double scale = before.Length;
                    if (after.Length <= 1e-12 * Math.Max(scale, 1e-300) || before * after <= 0)
                        return false;
                    if (!allowDistortion)
                    {
                        before.Unitize();
                        after.Unitize();
                        if (before * after < FlatCosine)
                            return false;
                    }
                }
            }
            return true;
        }

        private void Collapse(int keep, int drop, Point3d at, List<int> shared)
        {
            foreach (int f in shared)
            {
                faceAlive[f] = false;
                foreach (int w in face[f])
                    vertexFaces[w].Remove(f);
                aliveFaces--;
            }
            foreach (int f in vertexFaces[drop])
            {
                int[] t = face[f];
                for (int k = 0; k < 3; k++)
                    if (t[k] == drop)
                        t[k] = keep;
                vertexFaces[keep].Add(f);
            }
            vertexFaces[drop].Clear();
            vertexAlive[drop] = false;
            position[keep] = at;
            foreach (int w in Neighbours(keep))
                queue.Add((position[keep].DistanceTo(position[w]), Math.Min(keep, w), Math.Max(keep, w)));
        }

        public void WriteTo(Mesh mesh)
        {
            mesh.Ngons.Clear();
            mesh.Faces.Clear();
            mesh.Vertices.Clear();
            mesh.Normals.Clear();
            mesh.FaceNormals.Clear();
            mesh.VertexColors.Clear();
            mesh.TextureCoordinates.Clear();
            var map = new int[position.Count];
            for (int v = 0; v < position.Count; v++)
                map[v] = -1;
            for (int f = 0; f < face.Count; f++)
            {
                if (!faceAlive[f])
                    continue;
                int[] t = face[f];
                for (int k = 0; k < 3; k++)
                    if (map[t[k]] < 0)
                        map[t[k]] = mesh.Vertices.Add(position[t[k]]);
                mesh.Faces.AddFace(map[t[0]], map[t[1]], map[t[2]]);
            }
            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.DestroyTopology();
        }
    }
}
