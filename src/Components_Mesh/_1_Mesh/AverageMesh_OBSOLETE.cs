/*
 * Averages a list of meshes vertex by vertex with equal weight. SolveInstance keeps only meshes
 * whose vertex count matches the first. It flattens their positions vertex-major, takes the mean
 * of each group, and builds the output from those points and the first kept mesh's faces, with
 * normals recomputed. One input mesh goes through this same path and comes out rebuilt from its
 * own vertices and faces.
 */
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._1_Mesh
{
    public class AverageMesh_OBSOLETE : GH_Component
    {
        public AverageMesh_OBSOLETE() : base(
          "Average Mesh",
          "AvrMsh",
          "Solve the arithmetic average for a set of meshes, " +
          "meshes must have the same topology.",
          "Braravel",
          "Mesh")
        { }

        protected override void RegisterInputParams(
          GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter(
              "Meshes",
              "M",
              "Meshes for averaging",
              GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(
          GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter(
              "Arithmetic mean",
              "AM", "Arithmetic mean (average) of all input meshes",
              GH_ParamAccess.item);
        }

        protected override void SolveInstance(
          IGH_DataAccess DA)
        {
            var meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);

            var validMeshes = new List<Mesh>();

            for (int i = 0; i < meshes.Count; i++)
            {
                // Only vertex counts are checked against the first mesh; the first mesh always
                // passes, and any other mismatch only adds a warning.
                if (meshes[0].Vertices.Count != meshes[i].Vertices.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
                        "Meshes are required to have the same topology as the first mesh in the list, meshes with different topologies will be omitted from the mesh averaging.");
                }
                else
                {
                    validMeshes.Add(meshes[i]);
                }
            }
            
            // Vertex i of mesh j lands at index i*n+j for n kept meshes, which is the layout the
            // averaging loop below reads back.
            var vectors = new List<Point3d>();
            for (int i = 0; i < validMeshes[0].Vertices.Count; i++)
            {
                for (int j = 0; j < validMeshes.Count; j++)
                {
                    Point3d pt = validMeshes[j].Vertices[i];
                    vectors.Add(pt);
                }
            }

            
            var averagePoints = new List<Point3d>();
            for (int i = 0; i < vectors.Count / validMeshes.Count; i++)
            {
                var x_values = new List<double>();
                var y_values = new List<double>();
                var z_values = new List<double>();
                for (int j = 0; j < validMeshes.Count; j++)
                {
                    var x = vectors[i * validMeshes.Count + j].X;
                    var y = vectors[i * validMeshes.Count + j].Y;
                    var z = vectors[i * validMeshes.Count + j].Z;
                    x_values.Add(x);
                    y_values.Add(y);
                    z_values.Add(z);
                }
                // Sum then divide: with two meshes, vertices (0,0,0) and (4,2,0) become (2,1,0).
                Point3d pt= new Point3d(x_values.Sum(), y_values.Sum(), z_values.Sum());
                pt = pt / validMeshes.Count;
                averagePoints.Add(pt);
            }

            Mesh outputMesh = new Mesh();
            outputMesh.Vertices.AddVertices(averagePoints);
            // The first kept mesh's faces index the averaged points in the same vertex order.
            outputMesh.Faces.AddFaces(validMeshes[0].Faces.ToArray()); // Assign faces from original 
            outputMesh.Normals.ComputeNormals();
            outputMesh.FaceNormals.ComputeFaceNormals();
            // Compact drops unreferenced items and reindexes the mesh arrays before output.
            outputMesh.Compact();

            DA.SetData(0, outputMesh);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfAvrMshIcon;
            }
        }

        public override GH_Exposure Exposure
        { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved components by this GUID, so it must stay fixed.
            get { return new Guid("31cc40f2-8cd2-49de-95d2-b6b309cffa5e"); }
        }
    }
}
