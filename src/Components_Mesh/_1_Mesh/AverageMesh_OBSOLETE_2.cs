/*
 * Averages a list of meshes vertex by vertex with equal weight, passing a lone input mesh straight
 * through with a warning. For two or more meshes, SolveInstance keeps those whose vertex count
 * matches the first and flattens their positions vertex-major. It averages each vertex group and
 * builds the output from those points and the first kept mesh's faces. Normals are then recomputed
 * and the mesh compacted. Vertex colors are not handled on either path.
 */
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._1_Mesh
{
    public class AverageMesh_OBSOLETE_2 : GH_Component
    {
        public AverageMesh_OBSOLETE_2() : base(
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

            Mesh outputMesh = new Mesh();

            // Exactly one mesh skips averaging; the output is that same input mesh object, not a
            // copy.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Average Mesh requires atleast two meshes, the output mesh will be the same as the input mesh.");
                outputMesh = meshes[0];
            }
            else
            {
                var validMeshes = new List<Mesh>();

                for (int i = 0; i < meshes.Count; i++)
                {
                    // Only vertex counts are compared, so meshes with equal counts but different
                    // faces still count as matching.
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

                // With n kept meshes, vertex i of mesh j is stored at index i*n+j; e.g. with 2
                // meshes, vertex 3 of mesh 1 is at index 7.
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
                // The bound works out to the first mesh's vertex count, giving one averaged point
                // per vertex.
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
                    // Sum then divide by the mesh count: (0,0,0), (3,0,0) and (0,6,0) average to
                    // (1,2,0).
                    Point3d pt = new Point3d(x_values.Sum(), y_values.Sum(), z_values.Sum());
                    pt = pt / validMeshes.Count;
                    averagePoints.Add(pt);
                }

                outputMesh.Vertices.AddVertices(averagePoints);
                // Reuses the first kept mesh's faces, which fit because the averaged points keep
                // its vertex order.
                outputMesh.Faces.AddFaces(validMeshes[0].Faces.ToArray()); // Assign faces from original 
                // Normals come from the new averaged positions, not from any input.
                outputMesh.Normals.ComputeNormals();
                outputMesh.FaceNormals.ComputeFaceNormals();
                outputMesh.Compact();
            }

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
            get { return new Guid("dc95ca3b-3d99-41f4-9886-b4447d8b742c"); }
        }
    }
}
