/*
 * Blends a list of meshes into one, placing each vertex at the weighted mean of the matching input
 * vertices. A single mesh is passed through with a warning. For more meshes, SolveInstance checks
 * that the mesh and weight lists match in length. It drops mesh–weight pairs whose vertex count
 * differs from the first mesh and normalises the kept weights by their sum. Unequal list lengths
 * or a zero weight sum stop the solution with an error and no output. The result uses the first
 * kept mesh's faces and recomputed normals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._1_Mesh
{
    public class WeightedAverageMesh_OBSOLETE_2 : GH_Component
    {
        public WeightedAverageMesh_OBSOLETE_2() : base(
          "Weighted Average Mesh",
          "WavMsh",
          "Solve the arithmetic weighted average for a set of meshes, " +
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
            pManager.AddNumberParameter(
              "Weights",
              "W",
              "Collection of weights for each mesh",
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
            var weights = new List<double>();
            DA.GetDataList(1, weights);

            Mesh outputMesh = new Mesh();

            // With exactly one mesh the weights are not read at all, and the output is that same
            // input mesh object.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Weighted Average Mesh requires atleast two meshes, the output mesh will be the same as the input mesh.");
                outputMesh = meshes[0];
            }
            else
            {
                // Errors only when both lists are non-empty and their lengths differ, e.g. 4
                // meshes with 3 weights.
                if (meshes.Count != weights.Count && meshes.Count != 0 && weights.Count != 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "You must supply equal amounts of weights and meshes.");
                    return;
                }

                var validMeshes = new List<Mesh>();
                var validWeights = new List<double>();

                for (int i = 0; i < meshes.Count; i++)
                {
                    // A mesh and its weight are kept or dropped together, so validMeshes[j] and
                    // validWeights[j] stay paired.
                    if (meshes[0].Vertices.Count != meshes[i].Vertices.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
"Meshes are required to have the same topology as the first mesh in the list, meshes with different topologies and their corresponding weight will be omitted from the mesh averaging.");
                    }
                    else
                    {
                        validMeshes.Add(meshes[i]);
                        validWeights.Add(weights[i]);
                    }
                }

                // With n kept meshes, vertex i of mesh j is stored at index i*n+j, the layout the
                // weighting loop reads back.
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

                double sumweights = validWeights.Sum();

                // Weights are divided by their sum, so a zero sum is rejected; weights 1 and -1
                // would trigger it.
                if (sumweights == 0 && validWeights.Count != 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "The added weights of all meshes equals zero, this is not valid.");
                    return;
                }

                for (int i = 0; i < vectors.Count / validMeshes.Count; i++)
                {

                    var pts = new List<Point3d>();

                    for (int j = 0; j < validMeshes.Count; j++)
                    {
                        var pt = vectors[i * validMeshes.Count + j];
                        pts.Add(pt);
                    }

                    Point3d averagePoint = new Point3d(0, 0, 0);
                    for (int j = 0; j < validMeshes.Count; j++)
                    {
                        // Factors are weight over sum and may be negative: weights 2 and -1 sum to
                        // 1, so vertices (0,0,0) and (1,0,0) give (-1,0,0), outside both inputs.
                        averagePoint = averagePoint + pts[j] * (validWeights[j] / sumweights);
                    }
                    averagePoints.Add(averagePoint);
                }
                
                outputMesh.Vertices.AddVertices(averagePoints);
                // The first kept mesh's faces fit because the weighted points keep its vertex
                // order.
                outputMesh.Faces.AddFaces(validMeshes[0].Faces.ToArray()); // Assign faces from original 
                // Normals are computed from the weighted positions, since the input normals no
                // longer match.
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
                return Resources.PfWavMshIcon;
            }
        }

        public override GH_Exposure Exposure
        { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved components by this GUID, so it must stay fixed.
            get { return new Guid("2cd34278-cfac-4155-b336-0e1d5a77d135"); }
        }
    }
}
