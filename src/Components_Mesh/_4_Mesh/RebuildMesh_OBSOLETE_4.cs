using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Collections;
using System.Linq;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    /// <summary>
    /// Grasshopper component that applies each enabled rebuild step to one mesh in a fixed order:
    /// rebuild normals, cull, combine identical, weld, unify, flip. Flip runs after unify, so the
    /// flipped result is not re-unified.
    /// </summary>
    public class RebuildMesh_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the RebuildMesh_OBSOLETE_4 class.
        /// </summary>
        public RebuildMesh_OBSOLETE_4()
          : base("Rebuild Mesh", "RebMsh",
           "Rebuild a mesh with options for recomputing normals, removing unused faces and vertices, combining duplicate vertices, unifying normals, flipping normals, and welding vertices within proximity of eachother.",
           "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to rebuild", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Rebuild Normals", "R", "Recompute the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cull Unused", "C", "Remove unused vertices and faces from the mesh", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Unify Normals", "U", "Fix inconsistencies in the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip Normals", "F", "Reverse the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Identical Combine", "I", "Merge duplicate mesh vertices", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine
                + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Rebuilt", "R", "Resulting rebuilt mesh", GH_ParamAccess.item);
        }

        /// <summary>
        /// Each enabled step recomputes vertex and face normals before and after its edit and ends
        /// with Compact, so each later step starts from normals that match the current geometry.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region global variable collection
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            bool rebuildNormals = false;
            DA.GetData(1, ref rebuildNormals);

            bool cull = false;
            DA.GetData(2, ref cull);

            bool unify = false;
            DA.GetData(3, ref unify);

            bool flip = false;
            DA.GetData(4, ref flip);

            bool identical = false;
            DA.GetData(5, ref identical);

            double weld = 0.0;
            DA.GetData(6, ref weld);
            #endregion

            if (rebuildNormals)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (cull)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Faces.CullDegenerateFaces();
                mesh.Vertices.CullUnused();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (identical)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Vertices.CombineIdentical(true, true);
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            // Any nonzero weld enables welding. A negative value is treated as its absolute value,
            // so -0.5 welds the same as 0.5.
            if (weld != 0.0)
            {
                weld = Math.Abs(weld);
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // Degenerate faces and unused vertices are removed and identical vertices merged
                // before the tree is built. This keeps vertex indices stable while used and
                // indexConverter are sized from Vertices.Count.
                mesh.Faces.CullDegenerateFaces();
                mesh.Vertices.CullUnused();
                mesh.Vertices.CombineIdentical(true, true);
                var helper = new RTreeHelper(mesh);

                // used marks vertices already assigned to a cluster, and indexConverter maps each
                // old vertex index to its new index in processed.
                var used = new bool[mesh.Vertices.Count];
                var indexConverter = new int[mesh.Vertices.Count];
                Mesh processed = new Mesh();

                for (var i = 0; i < helper.Points.Count; i++)
                {
                    // A vertex already absorbed into an earlier cluster gets no cluster of its
                    // own. Its mapping stays as set by that earlier cluster.
                    if (used[i])
                        continue;

                    // The search sphere includes vertex i itself, so neighbors is never empty for
                    // a nonnegative radius and the division below never divides by zero.
                    var neighbors = helper.IndicesInRange(helper.Points[i], weld);
                    neighbors.RemoveAll(n => used[n]);
                    var sum = new Point3d(0, 0, 0);
                    foreach (var n in neighbors)
                    {
                        // Vertices an earlier cluster already claimed are left out, so each
                        // vertex joins one cluster only.
                        sum += helper.Points[n];
                        used[n] = true;
                        indexConverter[n] = processed.Vertices.Count;
                    }
                    // The cluster collapses to its centroid. For example, points (0,0,0) and
                    // (0.1,0,0) within range give one vertex at (0.05,0,0).
                    processed.Vertices.Add(sum / neighbors.Count);
                }
                // Faces are rebuilt on the new vertex indices. A face whose corners fall in the
                // same cluster becomes degenerate here.
                foreach (var face in mesh.Faces)
                {
                    var a = indexConverter[face.A];
                    var b = indexConverter[face.B];
                    var c = indexConverter[face.C];
                    if (face.IsTriangle)
                        processed.Faces.AddFace(a, b, c);
                    else
                    {
                        var d = indexConverter[face.D];
                        processed.Faces.AddFace(a, b, c, d);
                    }
                }
                // The welded mesh replaces the input. It carries only vertices and faces, so
                // normals are recomputed from scratch.
                mesh = processed;
                mesh.Faces.CullDegenerateFaces();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (unify)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.UnifyNormals();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (flip)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Flip(true, true, true);
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            DA.SetData(0, mesh);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfRebMshIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
          }

        public override Guid ComponentGuid
        {
            get { return new Guid("21456230-43df-434d-afa3-38970341cb1e"); }
        }

        #region RTree helper classes
        /// <summary>
        /// Encapsulates a Mesh and RTree structure. The RTree contains all vertices in the mesh.
        /// </summary>
        public class RTreeHelper
        {
            /// <summary>
            /// RTree containing all mesh vertices.
            /// Use each vertex's id to get the mesh vertex index.
            /// </summary>
            public RTree Tree { get; set; }

            /// <summary>
            /// The Mesh vertices
            /// </summary>
            public Point3dList Points { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="RTreeHelper"/> class.
            /// All mesh vertices are inserted into the tree
            /// </summary>
            /// <param name="mesh">The mesh.</param>
            public RTreeHelper(Mesh mesh)
            {
                Points = new Point3dList();
                Tree = new RTree();
                for (var i = 0; i < mesh.Vertices.Count; i++)
                {
                    // Vertices are copied from single to double precision so the same coordinates
                    // are used for both the tree and Points.
                    var pt = new Point3d(mesh.Vertices[i].X, mesh.Vertices[i].Y, mesh.Vertices[i].Z);
                    Points.Add(pt);
                    Tree.Insert(pt, i);
                }
            }

            /// <summary>
            /// Search the RTree for indices (tree ids) that are within a specified distance of the provided position
            /// </summary>
            /// <param name="searchPoint">The search point.</param>
            /// <param name="range">The search distance.</param>
            /// <returns>A <see cref="List{T}"/> or mesh indices (tree id) for points that are within the specified distance of the search point.</returns>
            public List<int> IndicesInRange(Point3d searchPoint, double range)
            {
                // A fresh result holder is created per call and passed as the tag, so concurrent
                // or repeated searches do not share id lists.
                var searchData = new DistanceSearchData();
                Tree.Search(new Sphere(searchPoint, range), DistanceCallback, searchData);
                return searchData.Ids;
            }

            /// <summary>
            /// Custom callback that stores the valid neighbors in the passed over distance search data.
            /// </summary>
            /// <param name="sender">Routine than invokes the Event</param>
            /// <param name="e">An <see cref="RTreeEventArgs"/> that contains the event data.</param>
            private static void DistanceCallback(object sender, RTreeEventArgs e)
            {
                // The tag is always the DistanceSearchData passed by IndicesInRange.
                var sd = e.Tag as DistanceSearchData;
                sd.Ids.Add(e.Id);
            }
        }

        /// <summary>
        /// Holds the ids found by one sphere search.
        /// </summary>
        public class DistanceSearchData
        {
            public DistanceSearchData()
            {
                Ids = new List<int>();
            }
            public List<int> Ids { get; set; }
        }
        #endregion
    }
}
