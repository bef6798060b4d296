/*
 * Averages a list of meshes vertex by vertex into one mesh, with each mesh weighted by its weight
 * divided by the sum of the kept weights. SolveInstance reads the meshes, the weights and a colour
 * flag. A single mesh is passed through with a warning. Otherwise every mesh whose vertex count
 * differs from the first is dropped along with its weight, and the averaged points go onto a new
 * mesh that takes its faces from the first kept mesh. With the flag on and colours on every mesh,
 * WeightedAverageMeshColors averages the ARGB channels using the same weights and index layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;

using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._1_Mesh
{
    /// <summary>
    /// weighted average of a set of meshes
    /// </summary>
    public class WeightedAverageMesh : GH_Component
   {
        #region Constructors

        /// <summary> Constructor </summary>
        public WeightedAverageMesh() : base("Weighted Average Mesh", "WavMsh",
          "Solve the arithmetic weighted average for a set of meshes, " +
          "meshes must have the same topology. Can also average mesh vertex colors.",
          "Braravel", "Mesh")
        {
        }

        #endregion

        #region Inputs and outputs

        /// <summary>
        /// Registration order fixes the indices SolveInstance reads: 0 meshes, 1 weights, 2 colour
        /// flag (default false).
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "M", "Set of meshes for averaging",
                GH_ParamAccess.list);
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each mesh",
                GH_ParamAccess.list);
            pManager.AddBooleanParameter("Colored", "C", "Average the mesh vertex colors",
                GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Arithmetic mean", "AM",
                "Arithmetic mean (average) of all input meshes",
                GH_ParamAccess.item);
        }

        #endregion

        #region Solution

        /// <summary>
        /// Weight i belongs to mesh i. Both lists are read by position and kept aligned through
        /// filtering, so reordering one list without the other changes which mesh gets which
        /// weight.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var meshes = new List<Mesh>();
            DA.GetDataList(0, meshes);

            var weights = new List<double>();
            DA.GetDataList(1, weights);

            bool coloredMesh = false;
            DA.GetData(2, ref coloredMesh);

            var mesh = new Mesh();

            // if one mesh is provoded, this remains a valid output
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Weighted Average Mesh requires atleast two meshes, the output mesh will be the same as the input mesh.");

                // With a single mesh and colours off, its colours are cleared so the output
                // matches the colours-off case; this clears them on a copy of the input mesh.
                if (!coloredMesh)
                {
                    meshes[0] = meshes[0].DuplicateMesh();
                    meshes[0].VertexColors.Clear();
                }

                mesh = meshes[0];
            }
            else
            {
                // quit if meshes and weights counts don't match
                if (meshes.Count != weights.Count &&
                    meshes.Count != 0 &&
                    weights.Count != 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "You must supply equal amounts of weights and meshes.");
                    return;
                }

                var fMeshes = new List<Mesh>();
                var fWeights = new List<double>();

                for (int i = 0; i < meshes.Count; i++)
                {
                    // Only vertex counts are compared with the first mesh. A mesh with the same
                    // count is kept even if its faces differ, and its vertices are averaged under
                    // the first mesh's faces.
                    if (meshes[0].Vertices.Count != meshes[i].Vertices.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                            "Meshes are required to have the same topology as the first mesh in the list, " +
                            "meshes with different topologies and their corresponding weight will be omitted from the mesh averaging.");
                    }
                    else
                    {
                        fMeshes.Add(meshes[i]);
                        // Adding the weight at the same position keeps fMeshes[k] and fWeights[k]
                        // paired for the weighted sum below.
                        fWeights.Add(weights[i]);
                    }
                }

                // vertices is filled vertex by vertex: with 3 kept meshes, entries 0..2 hold
                // vertex 0 of meshes 0, 1 and 2, entries 3..5 hold vertex 1, and so on.
                var vertices = new List<Point3d>();
                for (int j = 0; j < fMeshes[0].Vertices.Count; j++)
                {
                    for (int k = 0; k < fMeshes.Count; k++)
                    {
                        var vertex = (Point3d) fMeshes[k].Vertices[j];
                        vertices.Add(vertex);
                    }
                }

                var averagedVertices = new List<Point3d>();
                // Each weight is divided by this sum, so the factors add up to 1, and a zero sum
                // would make every factor a division by zero, hence the error below. Example:
                // weights 1 and 3 give factors 0.25 and 0.75, so points (0,0,0) and (4,0,0)
                // average to (3,0,0).
                var wSum = fWeights.Sum();
                if (wSum == 0 && fWeights.Count != 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "The added weights of all meshes equals zero, this is not valid.");
                    return;
                }

                // vertices.Count / fMeshes.Count is the shared vertex count, and index i *
                // fMeshes.Count + j picks vertex i of kept mesh j from the gathered list.
                for (int i = 0; i < vertices.Count / fMeshes.Count; i++)
                {
                    var temp = new List<Point3d>();
                    for (int j = 0; j < fMeshes.Count; j++)
                    {
                        var vertex = vertices[(i * fMeshes.Count) + j];
                        temp.Add(vertex);
                    }

                    var tempV =  new Point3d(0, 0, 0);
                    for (int j = 0; j < fMeshes.Count; j++)
                    {
                        tempV += temp[j] * (fWeights[j] / wSum);
                    }

                    averagedVertices.Add(tempV);
                }

                mesh.Vertices.AddVertices(averagedVertices);
                // Faces of the first kept mesh can index the averaged vertices directly because
                // every kept mesh has the same vertex count, and vertex i of the result comes from
                // vertex i of each input.
                mesh.Faces.AddFaces(fMeshes[0].Faces.ToArray());

                if (coloredMesh)
                {
                    // Colours are averaged only when the total colour count equals vertices times
                    // meshes. For example, 3 meshes of 100 vertices need 300 colours, and a mesh
                    // with no colours lowers the total, so the result stays uncoloured.
                    double vCount = 0;
                    for (int i = 0; i < fMeshes.Count; i++)
                    {
                        vCount += fMeshes[i].VertexColors.Count;
                    }

                    if (vCount != (fMeshes[0].Vertices.Count * fMeshes.Count))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                            "Meshes must all have vertex colors assigned"
                            + " to them to average mesh colors. Average will be made without mesh colors.");
                    }
                    else
                    {
                        mesh.VertexColors.SetColors(
                            WeightedAverageMeshColors(fMeshes, fWeights).ToArray());
                    }
                }

                // The new mesh starts without normals, so vertex and face normals are computed
                // from the averaged positions before Compact.
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            DA.SetData(0, mesh);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Uses the same vertex-by-vertex gathering and sum-normalised weights as the vertex
        /// average, applied per channel. Example: (255,255,0,0) and (255,0,0,255) with weights 1
        /// and 1 give A 255, R 127.5, G 0, B 127.5, and Convert.ToInt32 rounds 127.5 to the even
        /// value 128.
        /// </summary>
        private List<Color> WeightedAverageMeshColors(List<Mesh> meshes, List<double> weights)
        {
            var averageVertexColors = new List<Color>();
            var vertexColors = new List<Color>();
            // Gathering runs over the first mesh's colour count, and the caller reaches this
            // method only after its colour-total check has passed.
            for (int j = 0; j < meshes[0].VertexColors.Count; j++)
            {
                for (int k = 0; k < meshes.Count; k++)
                {
                    var color = meshes[k].VertexColors[j];
                    vertexColors.Add(color);
                }
            }

            var wSum = weights.Sum();
            for (int i = 0; i < vertexColors.Count / meshes.Count; i++)
            {
                var temp = new List<Color>();
                for (int j = 0; j < meshes.Count; j++)
                {
                    var vCol = vertexColors[(i * meshes.Count) + j];
                    temp.Add(vCol);
                }

                double tempA = 0;
                double tempR = 0;
                double tempG = 0;
                double tempB = 0;
                for (int j = 0; j < meshes.Count; j++)
                {
                    // Negative weights are accepted, so a channel sum can fall outside 0..255,
                    // which is why the clamp below follows.
                    tempA += temp[j].A * (weights[j] / wSum);
                    tempR += temp[j].R * (weights[j] / wSum);
                    tempG += temp[j].G * (weights[j] / wSum);
                    tempB += temp[j].B * (weights[j] / wSum);
                }

                // FromArgb accepts 0..255 per channel, so each channel is limited to that range.
                var tempC = Color.FromArgb(Convert.ToInt32(Math.Max(0, Math.Min(255, tempA))),
                    Convert.ToInt32(Math.Max(0, Math.Min(255, tempR))),
                    Convert.ToInt32(Math.Max(0, Math.Min(255, tempG))),
                    Convert.ToInt32(Math.Max(0, Math.Min(255, tempB))));
                averageVertexColors.Add(tempC);
            }

            return averageVertexColors;
        }
        #endregion

        #region (De)Properties

        protected override Bitmap Icon => Properties.Resources.PfWavMshIcon;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Grasshopper identifies this component in saved definitions by this Guid, so it must stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid { get; } = new Guid("03b96c74-a8f5-4601-80d0-3b0821603030");
        #endregion
   }
}
