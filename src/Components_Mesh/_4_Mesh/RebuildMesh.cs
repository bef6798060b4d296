/*
 * Rebuilds a mesh by running the chosen operations in a fixed order, whatever order the inputs
 * appear in: recompute normals, cull unused parts, merge identical vertices, weld nearby vertices,
 * unify normals, then flip normals. Each stage recomputes vertex and face normals around its edit
 * and compacts the mesh, so the next stage starts from current data. Welding builds an RTree of
 * the vertex positions and gathers the vertices within the weld distance into clusters. It
 * replaces each cluster with its average point and rebuilds the faces on a new mesh through an
 * old-to-new index table. The same mesh variable is edited stage by stage and then set as the
 * single output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class RebuildMesh : GH_Component
    {
        public RebuildMesh() : base("Rebuild Mesh", "RebMsh", "Rebuild a mesh with options for recomputing normals, removing unused faces and vertices, combining duplicate vertices, unifying normals, flipping normals, and welding vertices within proximity of eachother.", "Braravel", "Mesh") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to rebuild", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Rebuild Normals", "R", "Recompute the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cull Unused", "C", "Remove unused vertices and faces from the mesh", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Unify Normals", "U", "Fix inconsistencies in the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip Normals", "F", "Reverse the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Identical Combine", "I", "Merge duplicate mesh vertices", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { pManager.AddMeshParameter("Rebuilt", "R", "Resulting rebuilt mesh", GH_ParamAccess.item); }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var M = new Mesh();
            DA.GetData(0, ref M);
            var R = false;
            DA.GetData(1, ref R);
            var C = false;
            DA.GetData(2, ref C);
            var U = false;
            DA.GetData(3, ref U);
            var F = false;
            DA.GetData(4, ref F);
            var I = false;
            DA.GetData(5, ref I);
            var W = 0.0;
            DA.GetData(6, ref W);

            if (R)
            {
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                M.Compact();
            }
            if (C)
            {
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                // Degenerate faces are removed before unused vertices are culled, so vertices that
                // only those faces used are culled as well.
                M.Faces.CullDegenerateFaces();
                M.Vertices.CullUnused();
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                M.Compact();
            }
            if (I)
            {
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                M.Faces.CullDegenerateFaces();
                M.Vertices.CullUnused();
                // Both flags are true, so vertices merge by position alone, even when their
                // normals or other per-vertex data differ.
                M.Vertices.CombineIdentical(true, true);
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                M.Compact();
            }
            // Zero turns welding off; a negative distance is treated as its absolute value, so
            // -0.5 welds like 0.5.
            if (W != 0.0)
            {
                W = Math.Abs(W);
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                // The helper's point list and tree ids follow the mesh vertex order, so an id
                // returned by a search can index done and indexConverter directly.
                var treeHelper = new RTreeHelper(M);
                // done marks the vertices already taken into a cluster, so no vertex is averaged
                // twice; indexConverter maps each old vertex index to the index of its welded
                // vertex in weldMesh.
                var done = new bool[M.Vertices.Count];
                var indexConverter = new int[M.Vertices.Count];
                var weldMesh = new Mesh();

                // Each unvisited vertex gathers every unvisited vertex within W of it, and they
                // collapse to their average, so each vertex joins one cluster only. For example,
                // two vertices at (0,0,0) and (0.2,0,0) with W = 0.5 become one vertex at
                // (0.1,0,0).
                for (var vert = 0; vert < treeHelper.Points.Count; vert++) { if (!done[vert]) { var ids = treeHelper.IndicesInRange(treeHelper.Points[vert], W); ids.RemoveAll(id => done[id]); var sum = new Point3d(0, 0, 0); foreach (var id in ids) { sum += treeHelper.Points[id]; done[id] = true; indexConverter[id] = weldMesh.Vertices.Count; } weldMesh.Vertices.Add(sum / (double)ids.Count); } }

                // Faces are rebuilt from their old corners through indexConverter, keeping
                // triangles as triangles and quads as quads; only vertex positions and faces are
                // carried into weldMesh. A face whose corners land in the same cluster, such as a
                // triangle with two corners welded together, becomes degenerate here.
                foreach (var face in M.Faces)
                {
                    var a = indexConverter[face.A];
                    var b = indexConverter[face.B];
                    var c = indexConverter[face.C];
                    if (face.IsTriangle) { weldMesh.Faces.AddFace(a, b, c); }
                    else { var d = indexConverter[face.D]; weldMesh.Faces.AddFace(a, b, c, d); }
                }

                M = weldMesh;
                // Culling removes the faces that welding collapsed, and CombineIdentical merges
                // welded vertices that ended up at the same position.
                M.Faces.CullDegenerateFaces();
                M.Vertices.CullUnused();
                M.Vertices.CombineIdentical(true, true);
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                M.Compact();
            }
            if (U)
            {
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                // Normals are computed first so that UnifyNormals works on current face data; it
                // reorients faces so that neighbours agree, and the normals are then recomputed to
                // match.
                M.UnifyNormals();
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                M.Compact();
            }
            if (F)
            {
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                // All three flags are true, so vertex normals, face normals and face orientation
                // are reversed together, and the winding stays consistent with the normals.
                M.Flip(true, true, true);
                M.Normals.ComputeNormals();
                M.FaceNormals.ComputeFaceNormals();
                M.Compact();
            }

            DA.SetData(0, M);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfRebMshIcon;
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        public override Guid ComponentGuid { get { return new Guid("5f93ac5d-4470-4389-b121-9ec6e41290c5"); } }

        public class RTreeHelper
        {
            /// <summary>
            /// Each vertex is copied into Points as a Point3d and inserted into the tree with its
            /// vertex index as the id, so an id from a search is both a position in Points and a
            /// mesh vertex index.
            /// </summary>
            public RTreeHelper(Mesh mesh)
            {
                Points = new Point3dList();
                Tree = new RTree();

                for (var i = 0; i < mesh.Vertices.Count; i++)
                {
                    var v3f = new Point3d(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z);
                    Points.Add(v3f);
                    Tree.Insert(v3f, i);
                }
            }
            public RTree Tree { get; set; }
            public Point3dList Points { get; set; }
            /// <summary>
            /// A new DistanceSearchData is passed as the tag for each query, so each call returns
            /// only the ids found by that search, for a sphere of radius range around searchPoint.
            /// </summary>
            public List<int> IndicesInRange(Point3d searchPoint, double range)
            {
                var searchData = new DistanceSearchData();
                Tree.Search(new Sphere(searchPoint, range), DistanceCallback, searchData);
                return searchData.Ids;
            }
            /// <summary>
            /// Called by the tree for each hit; it takes the list from the tag that was passed to
            /// Search and appends the hit id to it.
            /// </summary>
            static void DistanceCallback(object sender, RTreeEventArgs e) { var tag = e.Tag as DistanceSearchData; tag.Ids.Add(e.Id); }
        }
        public class DistanceSearchData { public DistanceSearchData() { Ids = new List<int>(); } public List<int> Ids { get; set; } }
    }
}
