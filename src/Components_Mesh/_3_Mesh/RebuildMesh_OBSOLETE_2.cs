/*
 * Applies a chosen set of repair operations to one mesh in a fixed order: recompute normals, cull
 * degenerate faces and unused vertices, combine identical vertices, weld nearby naked vertices,
 * unify normals, then flip. Each enabled step recomputes normals around its work and compacts the
 * mesh, so later steps see the result of earlier ones. The weld step shares three fields with the
 * RTree callback: the vertex indices already claimed, the group being built by the current search,
 * and all groups found. The same mesh object is modified step by step and then set as the output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    public class RebuildMesh_OBSOLETE_2 : GH_Component
    {
        public RebuildMesh_OBSOLETE_2() : base("Rebuild Mesh", "RebMsh", "Rebuild a mesh with various operations", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to rebuild", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Rebuild Normals", "R", "Recompute the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cull Unused", "C", "Remove unused vertices and faces from the mesh", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Identical Combine", "I", "Merge duplicate mesh vertices", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Unify Normals", "U", "Fix inconsistencies in the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip Normals", "F", "Reverse the mesh vertex and face normals", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Rebuilt", "R", "Resulting rebuilt mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Mesh meshInput = new Rhino.Geometry.Mesh();
            DA.GetData(0, ref meshInput);

            bool computeNormals = false;
            DA.GetData(1, ref computeNormals);

            bool cullUnused = false;
            DA.GetData(2, ref cullUnused);

            bool identicalCombine = false;
            DA.GetData(3, ref identicalCombine);

            double weldFactor = 0;
            DA.GetData(4, ref weldFactor);

            bool unifyNormals = false;
            DA.GetData(5, ref unifyNormals);

            bool flipNormals = false;
            DA.GetData(6, ref flipNormals);

            // The blocks below run in this order whatever flags are set, so a flip always comes
            // after unify, and welding after combining.
            if (computeNormals)
            {
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Compact();
            }

            if (cullUnused)
            {
                // Degenerate faces are culled before unused vertices, so vertices left orphaned by
                // the removed faces are also dropped.
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Faces.CullDegenerateFaces();
                meshInput.Vertices.CullUnused();
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Compact();
            }

            if (identicalCombine)
            {
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Vertices.CombineIdentical(true, true);
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Compact();
            }

            // Any nonzero weld value turns welding on. A negative value acts as its absolute size,
            // so -0.5 welds like 0.5.
            if (!(weldFactor == 0))
            {
                weldFactor = Math.Abs(weldFactor);
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();

                // The weld fields are reset on each solve so groups and claimed indices from an
                // earlier run do not carry over.
                history = new List<int>();
                allPointsFound = new List<List<int>> { };
                List<Point3f> points = new List<Point3f> { };

                // Only vertices on naked edges are candidates. They go into the RTree keyed by
                // their vertex index, and into points, whose positions serve as search centres; an
                // index into points is not a vertex index.
                bool[] nakedPointStatus = meshInput.GetNakedEdgePointStatus();

                allPointsFound = new List<List<int>> { };

                RTree rTree = new RTree();
                for (int i = 0; i < nakedPointStatus.Length; i++)
                {
                    if (nakedPointStatus[i])
                    {
                        rTree.Insert(meshInput.Vertices[i], i);
                        points.Add(meshInput.Vertices[i]);
                    }
                }

                for (int i = 0; i < points.Count; i++)
                {
                    // A fresh group list must exist before each search, because the callback
                    // appends to tempIDList.
                    tempIDList = new List<int>();
                    // The sphere of radius weldFactor contains its own centre, so an unclaimed
                    // centre vertex joins its own group, and only groups with more than one member
                    // are kept. For naked vertices 3 and 7 lying 0.05 apart with weld 0.1, the
                    // search from 3 yields {3, 7}; the later search from 7 yields nothing, because
                    // both are already claimed.
                    rTree.Search(new Sphere(points[i], weldFactor), new EventHandler<RTreeEventArgs>(this.CallBack));
                    if (tempIDList.Count > 1)
                        allPointsFound.Add(tempIDList);
                    // The loop stops early once every vertex of the mesh has been claimed by some
                    // group.
                    if (history.Count == meshInput.Vertices.Count)
                    {
                        break;
                    }
                }
                // Each member of a group is moved onto the position of the first index reported
                // for that group. CombineIdentical then merges the now coincident vertices into
                // one.
                foreach (List<int> sublist in allPointsFound)
                {
                    for (int i = 1; i < sublist.Count; i++)
                        meshInput.Vertices[sublist[i]] = meshInput.Vertices[sublist[0]];
                }
                meshInput.Vertices.CombineIdentical(true, true);
                meshInput.UnifyNormals();
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Compact();
            }

            if (unifyNormals)
            {
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.UnifyNormals();
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Compact();
            }

            if (flipNormals)
            {
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                // The three flags reverse vertex normals, face normals and face orientation
                // together.
                meshInput.Flip(true, true, true);
                meshInput.Normals.ComputeNormals();
                meshInput.FaceNormals.ComputeFaceNormals();
                meshInput.Compact();
            }

            DA.SetData(0, meshInput);
        }
        #region Weld functions
        /// <summary>
        /// Vertex indices already placed in some weld group during the current solve.
        /// </summary>
        private List<int> history;
        /// <summary>
        /// Called by RTree.Search for each hit. An index is added to the current group only if no
        /// earlier search claimed it, so each vertex ends up in at most one group.
        /// </summary>
        private void CallBack(object sender, RTreeEventArgs e)
        {
            if (!history.Contains(e.Id))
            {
                tempIDList.Add(e.Id);
                history.Add(e.Id);
            }
        }
        /// <summary>
        /// Weld groups of two or more vertex indices; the first index in each gives the position
        /// the others move to.
        /// </summary>
        private List<List<int>> allPointsFound;
        /// <summary>
        /// The group being filled by the callback during the current search.
        /// </summary>
        private List<int> tempIDList;
        #endregion
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfRebMshIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("90b69fa0-6591-40d7-bd06-f391b2b5898d");
    }
}
