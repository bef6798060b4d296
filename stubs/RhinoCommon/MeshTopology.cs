// Stands in for RhinoCommon Mesh members that Rhino3dm lacks (connected pieces, face orientation,
// naked edges), written from the plug-in's calls. Where a result cannot match Rhino exactly, these
// members give the plainest honest result: pieces are faces joined through shared edges, naked
// edges are chained into polylines in the winding of their faces.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

/// <summary>
/// The members as extension members. The class is in the global namespace so that, like the real
/// members, they are found wherever a Mesh is, also in files that name Rhino.Geometry in full or
/// through an alias instead of importing it.
/// </summary>
public static class MeshTopologyExtensions
{
    extension(Mesh mesh)
    {
        /// <summary>Number of pieces whose faces are joined through shared edges.</summary>
        public int DisjointMeshCount
        {
            get
            {
                int count;
                MeshAlgorithms.FaceComponents(mesh, out count);
                return count;
            }
        }

        /// <summary>
        /// Makes the winding of neighbouring faces agree, piece by piece, walking from face to
        /// face over manifold edges. In each piece the orientation held by most faces is kept.
        /// Returns the number of faces flipped. Vertex normals are left as they are.
        /// </summary>
        public int UnifyNormals()
        {
            if (mesh == null || mesh.Faces.Count == 0)
                return 0;
            var cycles = MeshAlgorithms.FaceTopologyCycles(mesh);
            var edges = MeshAlgorithms.EdgeMap(cycles);
            int faceCount = cycles.Length;
            var flip = new bool[faceCount];
            var visited = new bool[faceCount];
            int flipped = 0;
            var queue = new Queue<int>();
            var piece = new List<int>();
            for (int seed = 0; seed < faceCount; seed++)
            {
                if (visited[seed])
                    continue;
                piece.Clear();
                visited[seed] = true;
                queue.Enqueue(seed);
                while (queue.Count > 0)
                {
                    int f = queue.Dequeue();
                    piece.Add(f);
                    int[] c = cycles[f];
                    for (int k = 0; k < c.Length; k++)
                    {
                        int a = c[k];
                        int b = c[(k + 1) % c.Length];
                        if (a == b)
                            continue;
                        List<MeshAlgorithms.EdgeUse> uses = edges[MeshAlgorithms.EdgeKey(a, b)];
                        if (uses.Count != 2)
                            continue;
                        MeshAlgorithms.EdgeUse other = uses[0].Face == f ? uses[1] : uses[0];
                        if (other.Face == f || visited[other.Face])
                            continue;
                        // Direction of the edge in f as it will be after f's own flip.
                        int start = flip[f] ? b : a;
                        // The neighbour must run the edge the other way; if it runs it the
                        // same way it is flipped.
                        flip[other.Face] = other.From == start;
                        visited[other.Face] = true;
                        queue.Enqueue(other.Face);
                    }
                }
                int count = 0;
                foreach (int f in piece)
                    if (flip[f])
                        count++;
                if (2 * count > piece.Count)
                {
                    foreach (int f in piece)
                        flip[f] = !flip[f];
                    count = piece.Count - count;
                }
                flipped += count;
            }
            if (flipped == 0)
                return 0;
            for (int f = 0; f < faceCount; f++)
            {
                if (flip[f])
                    mesh.Faces.SetFace(f, mesh.Faces[f].Flip());
            }
            if (mesh.FaceNormals.Count > 0)
                mesh.FaceNormals.ComputeFaceNormals();
            mesh.DestroyTopology();
            return flipped;
        }

        /// <summary>
        /// Edges with exactly one adjacent face, chained into polylines (closed loops around
        /// holes, open chains where the boundary runs into a non-manifold spot). An empty array
        /// for a mesh without naked edges.
        /// </summary>
        public Polyline[] GetNakedEdges()
        {
            if (mesh == null)
                return null;
            var cycles = MeshAlgorithms.FaceTopologyCycles(mesh);
            var edges = MeshAlgorithms.EdgeMap(cycles);
            var naked = new List<MeshAlgorithms.EdgeUse>();
            foreach (var uses in edges.Values)
                if (uses.Count == 1)
                    naked.Add(uses[0]);
            if (naked.Count == 0)
                return new Polyline[0];
            // Keep the order stable: by face, then by position in the face.
            naked.Sort((x, y) => x.Face != y.Face ? x.Face.CompareTo(y.Face) : x.Corner.CompareTo(y.Corner));

            var atVertex = new Dictionary<int, List<int>>();
            for (int i = 0; i < naked.Count; i++)
            {
                AddTo(atVertex, naked[i].From, i);
                AddTo(atVertex, naked[i].To, i);
            }
            var used = new bool[naked.Count];
            var topo = mesh.TopologyVertices;
            var result = new List<Polyline>();
            for (int e = 0; e < naked.Count; e++)
            {
                if (used[e])
                    continue;
                used[e] = true;
                var chain = new List<int> { naked[e].From, naked[e].To };
                // Walk forward from the edge's end, preferring edges that leave the vertex.
                int current = naked[e].To;
                while (current != chain[0])
                {
                    int next = NextEdge(naked, atVertex, used, current, true);
                    if (next < 0)
                        break;
                    used[next] = true;
                    current = naked[next].From == current ? naked[next].To : naked[next].From;
                    chain.Add(current);
                }
                if (current != chain[0])
                {
                    // Open chain: walk backward from the start as well.
                    current = chain[0];
                    while (true)
                    {
                        int next = NextEdge(naked, atVertex, used, current, false);
                        if (next < 0)
                            break;
                        used[next] = true;
                        current = naked[next].To == current ? naked[next].From : naked[next].To;
                        chain.Insert(0, current);
                    }
                }
                var polyline = new Polyline(chain.Count);
                foreach (int tv in chain)
                    polyline.Add(mesh.Vertices.Point3dAt(topo.MeshVertexIndices(tv)[0]));
                result.Add(polyline);
            }
            return result.ToArray();
        }

        /// <summary>
        /// The pieces of the mesh (faces joined through shared edges) as separate meshes, in the
        /// order of their lowest face index. Vertex normals, colours and texture coordinates
        /// are carried over.
        /// </summary>
        public Mesh[] SplitDisjointPieces()
        {
            if (mesh == null)
                return null;
            int count;
            int[] piece = MeshAlgorithms.FaceComponents(mesh, out count);
            if (count == 0)
                return new Mesh[0];
            if (count == 1)
                return new[] { mesh.DuplicateMesh() };
            var faces = new List<int>[count];
            for (int i = 0; i < count; i++)
                faces[i] = new List<int>();
            for (int f = 0; f < piece.Length; f++)
                faces[piece[f]].Add(f);
            var result = new Mesh[count];
            for (int i = 0; i < count; i++)
                result[i] = MeshAlgorithms.SubMesh(mesh, faces[i]);
            return result;
        }
    }

    private static void AddTo(Dictionary<int, List<int>> map, int key, int value)
    {
        List<int> list;
        if (!map.TryGetValue(key, out list))
        {
            list = new List<int>();
            map[key] = list;
        }
        list.Add(value);
    }

    private static int NextEdge(List<MeshAlgorithms.EdgeUse> naked, Dictionary<int, List<int>> atVertex, bool[] used, int vertex, bool forward)
    {
        int fallback = -1;
        foreach (int i in atVertex[vertex])
        {
            if (used[i])
                continue;
            bool preferred = forward ? naked[i].From == vertex : naked[i].To == vertex;
            if (preferred)
                return i;
            if (fallback < 0)
                fallback = i;
        }
        return fallback;
    }
}

namespace Rhino.Geometry
{
    /// <summary>Shared plumbing for the mesh stand-ins: topology cycles, edge maps, pieces.</summary>
    internal static class MeshAlgorithms
    {
        internal struct EdgeUse
        {
            public int Face;
            public int Corner;
            public int From;
            public int To;
        }

        /// <summary>Hashes edge keys well (the default hash of a long folds the two vertex
        /// indices together, which collides badly for neighbouring vertices).</summary>
        internal sealed class KeyComparer : IEqualityComparer<long>
        {
            public static readonly KeyComparer Instance = new KeyComparer();

            public bool Equals(long x, long y)
            {
                return x == y;
            }

            public int GetHashCode(long x)
            {
                ulong h = (ulong)x * 0x9E3779B97F4A7C15UL;
                return (int)(h >> 32) ^ (int)h;
            }
        }

        internal static long EdgeKey(int a, int b)
        {
            int lo = Math.Min(a, b);
            int hi = Math.Max(a, b);
            return ((long)lo << 32) | (uint)hi;
        }

        /// <summary>Corner count of a face: 4 for a quad, else 3.</summary>
        internal static int CornerCount(MeshFace f)
        {
            return f.IsQuad ? 4 : 3;
        }

        /// <summary>Topology vertex indices of each face, in the face's winding.</summary>
        internal static int[][] FaceTopologyCycles(Mesh mesh)
        {
            var topo = mesh.TopologyVertices;
            int n = mesh.Faces.Count;
            var result = new int[n][];
            for (int i = 0; i < n; i++)
            {
                MeshFace f = mesh.Faces[i];
                int count = CornerCount(f);
                var c = new int[count];
                for (int k = 0; k < count; k++)
                    c[k] = topo.TopologyVertexIndex(f[k]);
                result[i] = c;
            }
            return result;
        }

        /// <summary>Every edge (by its two topology vertices) with the faces that use it.</summary>
        internal static Dictionary<long, List<EdgeUse>> EdgeMap(int[][] cycles)
        {
            var map = new Dictionary<long, List<EdgeUse>>(KeyComparer.Instance);
            for (int f = 0; f < cycles.Length; f++)
            {
                int[] c = cycles[f];
                for (int k = 0; k < c.Length; k++)
                {
                    int a = c[k];
                    int b = c[(k + 1) % c.Length];
                    if (a == b)
                        continue;
                    long key = EdgeKey(a, b);
                    List<EdgeUse> list;
                    if (!map.TryGetValue(key, out list))
                    {
                        list = new List<EdgeUse>(2);
                        map[key] = list;
                    }
                    list.Add(new EdgeUse { Face = f, Corner = k, From = a, To = b });
                }
            }
            return map;
        }

        /// <summary>Piece index of every face (faces joined through shared edges), numbered in
        /// the order of each piece's lowest face index.</summary>
        internal static int[] FaceComponents(Mesh mesh, out int count)
        {
            count = 0;
            if (mesh == null || mesh.Faces.Count == 0)
                return new int[0];
            var cycles = FaceTopologyCycles(mesh);
            int n = cycles.Length;
            var parent = new int[n];
            for (int i = 0; i < n; i++)
                parent[i] = i;
            foreach (var uses in EdgeMap(cycles).Values)
                for (int i = 1; i < uses.Count; i++)
                    Union(parent, uses[0].Face, uses[i].Face);
            var label = new int[n];
            var rootLabel = new Dictionary<int, int>();
            for (int f = 0; f < n; f++)
            {
                int root = Find(parent, f);
                int l;
                if (!rootLabel.TryGetValue(root, out l))
                {
                    l = rootLabel.Count;
                    rootLabel[root] = l;
                }
                label[f] = l;
            }
            count = rootLabel.Count;
            return label;
        }

        private static int Find(int[] parent, int i)
        {
            while (parent[i] != i)
            {
                parent[i] = parent[parent[i]];
                i = parent[i];
            }
            return i;
        }

        private static void Union(int[] parent, int a, int b)
        {
            int ra = Find(parent, a);
            int rb = Find(parent, b);
            if (ra != rb)
                parent[Math.Max(ra, rb)] = Math.Min(ra, rb);
        }

        /// <summary>A new mesh of the given faces and only the vertices they use.</summary>
        internal static Mesh SubMesh(Mesh mesh, IList<int> faceIndices)
        {
            var result = new Mesh();
            int vc = mesh.Vertices.Count;
            bool doubles = mesh.Vertices.UseDoublePrecisionVertices;
            bool normals = mesh.Normals.Count == vc;
            bool colors = mesh.VertexColors.Count == vc;
            bool texture = mesh.TextureCoordinates.Count == vc;
            var map = new Dictionary<int, int>();
            foreach (int fi in faceIndices)
            {
                MeshFace f = mesh.Faces[fi];
                int count = CornerCount(f);
                var idx = new int[count];
                for (int k = 0; k < count; k++)
                {
                    int v = f[k];
                    int nv;
                    if (!map.TryGetValue(v, out nv))
                    {
                        nv = doubles ? result.Vertices.Add(mesh.Vertices.Point3dAt(v)) : result.Vertices.Add(mesh.Vertices[v]);
                        if (normals)
                            result.Normals.Add(mesh.Normals[v]);
                        if (colors)
                            result.VertexColors.Add(mesh.VertexColors[v]);
                        if (texture)
                            result.TextureCoordinates.Add(mesh.TextureCoordinates[v]);
                        map[v] = nv;
                    }
                    idx[k] = nv;
                }
                if (count == 4)
                    result.Faces.AddFace(idx[0], idx[1], idx[2], idx[3]);
                else
                    result.Faces.AddFace(idx[0], idx[1], idx[2]);
            }
            if (mesh.FaceNormals.Count > 0)
                result.FaceNormals.ComputeFaceNormals();
            return result;
        }

        /// <summary>Vertex position, in double precision.</summary>
        internal static Point3d Vertex(Mesh mesh, int index)
        {
            return mesh.Vertices.Point3dAt(index);
        }

        /// <summary>Area-weighted normal of a face (length = twice the area for planar faces).</summary>
        internal static Vector3d FaceAreaNormal(Mesh mesh, MeshFace f)
        {
            Point3d a = Vertex(mesh, f.A);
            Point3d b = Vertex(mesh, f.B);
            Point3d c = Vertex(mesh, f.C);
            if (f.IsQuad)
            {
                Point3d d = Vertex(mesh, f.D);
                return Vector3d.CrossProduct(c - a, d - b);
            }
            return Vector3d.CrossProduct(b - a, c - a);
        }
    }
}
