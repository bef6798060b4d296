/*
 * Grasshopper component that moves each vertex of a mesh along its vertex normal by a per-vertex
 * distance, then outputs the rebuilt mesh and the vectors it applied. SolveInstance pads the
 * distance list up to the vertex count and makes sure normals exist, computing them on a copy if
 * needed. It shifts the vertex points in place, then builds a new mesh from those points with the
 * original faces and vertex colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._4_Mesh
{
    public class DisplaceMesh : GH_Component
    {
        // Constructor
        public DisplaceMesh() : base("Displace Mesh", "DisMsh", "Displace a mesh by its vertices with a set of displacement distances where each distance controls the displacement amount of each vertex along its normal direction.", "Braravel", "Mesh") { }

        // Input Parameters
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to displace", GH_ParamAccess.item);
            // Distances are paired with vertices by index; entries beyond the vertex count are
            // ignored because the displacement loop only runs over the vertices.
            pManager.AddNumberParameter("Distances", "D", "Displacement distances, one distance for each vertex", GH_ParamAccess.list);
        }

        // Output Parameters
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Displaced", "D", "Resulting displaced mesh", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vectors", "V", "Resulting displacing normal vectors", GH_ParamAccess.list);
        }

        // Solution
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);
            List<double> distances = new List<double>();
            DA.GetDataList(1, distances);

            // Variables
            Mesh displaced = new Mesh();
            // Point order follows the vertex list, so index i pairs this point with normal i and
            // distance i.
            Point3d[] pts = mesh.Vertices.ToPoint3dArray();

            // Distances list smoothing
            if (distances.Count < pts.Length)
            {
                // The distance list is shorter here, so this is the vertex count minus the list
                // length; e.g. 3 distances for 5 vertices gives 2, and the last distance is
                // appended twice.
                double remaining = Math.Abs(distances.Count - pts.Length);
                for (int i = 0; i < remaining; i++)
                {
                    distances.Add(distances[distances.Count - 1]);
                }
            }

            // Displace vertices
            if (mesh.Normals.Count != mesh.Vertices.Count)
            {
                // Normals are computed on a duplicate so the input mesh, which other components
                // may share, is left unchanged.
                mesh = mesh.DuplicateMesh();
                mesh.Normals.ComputeNormals();
            }
            Vector3d[] vectors = new Vector3d[mesh.Normals.Count];
            for (int i = 0; i < pts.Length; i++)
            {
                // E.g. normal (0,0,1) and distance 2 give vector (0,0,2), which moves vertex
                // (1,1,0) to (1,1,2); a negative distance moves the vertex against its normal.
                Vector3d vector = new Vector3d(mesh.Normals[i]) * distances[i];
                pts[i] += vector;
                vectors[i] = vector;
            }

            // Modify mesh
            displaced.Vertices.AddVertices(pts);
            // The vertices keep their original order, so the reused face indices still point at
            // the right vertices and the topology is preserved.
            displaced.Faces.AddFaces(mesh.Faces.ToArray());

            // Color
            displaced.VertexColors.SetColors(mesh.VertexColors.ToArray());

            // Output
            DA.SetData(0, displaced);
            // Each vector is the vertex normal scaled by that vertex's distance, in vertex order.
            DA.SetDataList(1, vectors);

        }

        // Thumbnail
        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfDisMshIcon;

        // Component exposure
        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        // Component GUID
        public override Guid ComponentGuid => new Guid("40fc3b75-fbdf-4680-b1ab-65b1650c2059");

    }
}
