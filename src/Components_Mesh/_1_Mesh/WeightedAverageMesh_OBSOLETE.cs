/*
 * Blends a list of meshes into one, placing each vertex at the weighted mean of the matching input
 * vertices. SolveInstance pairs each mesh with the weight at the same index. It drops pairs whose
 * mesh vertex count differs from the first mesh. It then divides every weight by the sum of the
 * kept weights, so the factors add up to one. Unequal list lengths or a zero weight sum stop the
 * solution with an error and no output. The result uses the first kept mesh's faces and freshly
 * computed normals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._1_Mesh
{
    public class WeightedAverageMesh_OBSOLETE : GH_Component
    {
        public WeightedAverageMesh_OBSOLETE() : base(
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
            // One weight per mesh, matched by list position.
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

            // Errors only when both lists are non-empty and their lengths differ, e.g. 3 meshes
            // with 2 weights.
            if (meshes.Count != weights.Count && meshes.Count != 0 && weights.Count !=0)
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

            // Positions are stored vertex-major: vertex i of mesh j is at index i*n+j for n kept
            // meshes.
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

            // Each weight is divided by this sum, so weights 1 and 3 become factors 0.25 and 0.75.
            double sumweights = validWeights.Sum();

            // A zero sum would mean dividing by zero; weights such as 2 and -2 trigger this error.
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
                
                Point3d averagePoint = new Point3d(0,0,0);
                for (int j = 0; j < validMeshes.Count; j++)
                {
                    // Accumulates factor-scaled points: with factors 0.25 and 0.75, vertices
                    // (0,0,0) and (4,0,0) give (3,0,0).
                    averagePoint =  averagePoint + pts[j]*(validWeights[j] / sumweights);
                }

                averagePoints.Add(averagePoint);
            }

            Mesh outputMesh = new Mesh();
            outputMesh.Vertices.AddVertices(averagePoints);
            // The first kept mesh's faces fit because the weighted points keep its vertex order.
            outputMesh.Faces.AddFaces(validMeshes[0].Faces.ToArray()); // Assign faces from original 
            outputMesh.Normals.ComputeNormals();
            outputMesh.FaceNormals.ComputeFaceNormals();
            outputMesh.Compact();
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
            get { return new Guid("02ca767a-3c31-489a-928a-6e914375000f"); }
        }
    }
}
