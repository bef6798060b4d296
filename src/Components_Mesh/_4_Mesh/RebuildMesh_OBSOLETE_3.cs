/*
 * Rebuilds a mesh by applying optional repair steps in a fixed order: normals recompute, cull,
 * identical-vertex combine, proximity weld, unify and flip. Each enabled step recomputes normals
 * and compacts the mesh, so later steps see the result of earlier ones. The weld step shares three
 * fields with CallBack. It searches an RTree of naked-edge vertices within a sphere of the weld
 * radius, and CallBack records each vertex index it has not already claimed. Every vertex in a
 * group is moved onto the first one found, and CombineIdentical then merges them.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class RebuildMesh_OBSOLETE_3 : GH_Component
    {
        public RebuildMesh_OBSOLETE_3()
          : base("Rebuild Mesh", "RebMsh",
            "Rebuild a mesh with various operations, good for fixing invalid meshes",
                "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Fields are filled during the weld step: history lists every vertex index already
        /// claimed, allPointsFound holds the groups of indices to merge, and tempIDList collects
        /// the current search's hits for CallBack.
        /// </summary>
        List<int> history;
        List<List<int>> allPointsFound;
        private List<int> tempIDList;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to rebuild", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Rebuild Normals", "R", "Recompute the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cull Unused", "C", "Remove unused vertices and faces from the mesh", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Identical Combine", "I", "Merge duplicate mesh vertices", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Unify Normals", "U", "Fix inconsistencies in the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip Normals", "F", "Reverse the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Weld Vertices", "W", "Weld mesh vertices that are within a specified proximity of eachother" + Environment.NewLine + "(0.0 = No weld, Number greater than 0 = Weld vertices within proximity of the number)", GH_ParamAccess.item, 0.0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Rebuilt", "R", "Resulting rebuilt mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Parameters----------------------------------------------------
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);
            bool recompute = false;
            DA.GetData(1, ref recompute);
            bool cull = false;
            DA.GetData(2, ref cull);
            bool identical = false;
            DA.GetData(3, ref identical);
            bool unify = false;
            DA.GetData(4, ref unify);
            bool flip = false;
            DA.GetData(5, ref flip);
            double weld = 0.0;
            DA.GetData(6, ref weld);
            //Parameters----------------------------------------------------

            if (recompute)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (cull)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // Culling degenerate faces can leave vertices unreferenced, so unused vertices are
                // culled afterwards.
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
                // Merges vertices that sit at exactly the same location; a weld radius is needed
                // for near matches.
                mesh.Vertices.CombineIdentical(true, true);
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            // A negative radius is treated like its absolute value; only exactly 0.0 skips
            // welding.
            if (weld != 0.0)
            {
                weld = Math.Abs(weld);

                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();

                //your points--------------------------------------------------------------------------------------------
                history = new List<int>();      //Cull duplicate Rtree ouput IDs
                allPointsFound = new List<List<int>>();     //Apend new and increasing collections of IDs each Rtree search
                List<Point3f> vertices = new List<Point3f>();
                // Only vertices on naked edges are candidates, so interior vertices are never
                // moved by the weld.
                bool[] isNaked = mesh.GetNakedEdgePointStatus();
                allPointsFound = new List<List<int>>();
                RTree tree = new RTree();
                for (int i = 0; i < isNaked.Length; i++)
                {
                    if (isNaked[i])
                    {
                        // The RTree id is the vertex index in the mesh, which lets CallBack report
                        // mesh indices directly.
                        tree.Insert(mesh.Vertices[i], i);   //Add Rtree input Reference Point, with ouput ID to be the vertices[] index of the naked edge Point, so ID[1] will be Point[1], tell you which one it found
                        vertices.Add(mesh.Vertices[i]);
                    }
                }
                for (int i = 0; i < vertices.Count; i++)
                {
                    tempIDList = new List<int>();       //Makes an empty collection for a new query set 
                    // The sphere is centred on the query vertex, so the query vertex itself is
                    // reported unless an earlier group already claimed it.
                    tree.Search(new Sphere(vertices[i], weld), CallBack);       //Searching all points withen Tolerance of Query Point
                    // A search with one hit or none has nothing to merge.
                    if (tempIDList.Count > 1)
                        allPointsFound.Add(tempIDList);         //Adds query point instance set of points(array) to collection of sets
                    // Once every vertex index has been claimed, later searches cannot add
                    // anything, so the loop stops early.
                    if (history.Count == mesh.Vertices.Count)  //All Points have been searched and culled
                        break;
                }

                foreach (List<int> cSet in allPointsFound)
                {
                    // Groups do not chain: a vertex claimed by an earlier group is not added to a
                    // later one, even if it is also within range. For example, with naked vertices
                    // 3 and 7 within the radius, the search from 3 yields {3, 7}, 7 is moved onto
                    // 3's position, and the later search from 7 finds nothing new.
                    for (int i = 1; i < cSet.Count; i++)
                        mesh.Vertices[cSet[i]] = mesh.Vertices[cSet[0]];
                }

                // Moved vertices now coincide exactly, so combining identical vertices performs
                // the actual weld.
                mesh.Vertices.CombineIdentical(true, true);
                mesh.UnifyNormals();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (unify)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // Makes face orientations consistent across the mesh, and normals are recomputed
                // afterwards to match.
                mesh.UnifyNormals();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (flip)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // Reverses vertex normals, face normals and face orientation together.
                mesh.Flip(true, true, true);
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            //Set Outputs
            DA.SetData(0, mesh);
        }

        /// <summary>
        /// Called by the RTree for each hit; history prevents the same vertex from joining more
        /// than one group.
        /// </summary>
        void CallBack(Object sender, RTreeEventArgs e)
        {
            if (!history.Contains(e.Id))
            {
                tempIDList.Add(e.Id);          //Create Path is IDs, to ensure no duplicates and no loop
                history.Add(e.Id);              //Add this value to a list of all found vertices to cull
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfRebMshIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("f033b613-f1fb-4951-9ce9-796fe2f86c01"); }
        }
    }
}
