/*
 * Builds one mesh whose every vertex is the plain mean of the matching vertices of the input
 * meshes, with optional averaging of vertex colors. SolveInstance keeps only the meshes whose
 * vertex count equals the first mesh's. It gathers their positions into one flat list ordered
 * vertex by vertex and averages each group. It then builds the result from those points and the
 * faces of the first kept mesh. When colors are requested and every kept mesh carries a full color
 * set, AverageMeshColors averages them by channel.
 */
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_Mesh._1_Mesh
{
    public class AverageMesh : GH_Component
    {
        /// <summary>
        /// The name, nickname, description, tab "Braravel" and panel "Mesh" passed here are what
        /// Grasshopper shows for this component.
        /// </summary>
        public AverageMesh() : base(
          "Average Mesh",
          "AvrMsh",
          "Solve the arithmetic average for a set of meshes, " +
          "meshes must have the same topology. Can also average mesh vertex colors.",
          "Braravel",
          "Mesh")
        { }

        protected override void RegisterInputParams(
            GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter(
                "Meshes",
                "M",
                "Set of meshes for averaging",
                GH_ParamAccess.list);

            // Defaults to false, so vertex colors are dropped unless this input is set to true.
            pManager.AddBooleanParameter("Colored", "C", "Average the mesh vertex colors", GH_ParamAccess.item, false);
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

            bool colored = false;
            DA.GetData(1, ref colored);

            Mesh outputMesh = new Mesh();

            // With exactly one mesh there is nothing to average, so it is passed through; two or
            // more meshes take the averaging branch.
            if (meshes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Average Mesh requires atleast two meshes, the output mesh will be the same as the input mesh.");
                if (!colored)
                {
                    // This clears colours on a copy of the input mesh, so the input keeps them.
                    meshes[0] = meshes[0].DuplicateMesh();
                    meshes[0].VertexColors.Clear();
                }

                // With colors kept, the output is the same mesh object that came in, not a copy.
                outputMesh = meshes[0];
            }
            else
            {

                var validMeshes = new List<Mesh>();

                for (int i = 0; i < meshes.Count; i++)
                {
                    // Only vertex counts are compared, not faces, so meshes with equal counts but
                    // different face layouts are still averaged; the first mesh always passes this
                    // test.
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

                // Positions are stored vertex-major: with n kept meshes, vertex i of mesh j sits
                // at index i*n+j, e.g. with 3 meshes vertex 2 of mesh 1 is at index 7.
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
                // The bound equals the first mesh's vertex count, so one averaged point is made
                // per vertex, in the original vertex order.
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

                    // Sums each coordinate, then divides by the mesh count: (0,0,0) and (2,4,6)
                    // give (3,2,3)... scaled to (1,2,3).
                    Point3d pt = new Point3d(x_values.Sum(), y_values.Sum(), z_values.Sum());
                    pt = pt / validMeshes.Count;
                    averagePoints.Add(pt);
                }

                outputMesh.Vertices.AddVertices(averagePoints);
                // Faces refer to vertices by index, and the averaged points keep the first mesh's
                // vertex order, so its faces fit the new vertices.
                outputMesh.Faces.AddFaces(validMeshes[0].Faces.ToArray()); // Assign faces from original 

                if (colored)
                {
                    // Counts color entries over all kept meshes; with 2 meshes of 100 vertices the
                    // total must be 200, so one mesh without colors leaves 100 and triggers the
                    // warning.
                    double vertexColorProcess = 0;
                    for (int i = 0; i < validMeshes.Count; i++)
                    {
                        vertexColorProcess += validMeshes[i].VertexColors.Count;
                    }

                    if (vertexColorProcess != validMeshes[0].Vertices.Count * validMeshes.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                            "Meshes must all have vertex colors assigned to them to average mesh colors. Average will be made without mesh colors.");
                    }
                    else
                    {
                        outputMesh.VertexColors.SetColors(AverageMeshColors(validMeshes).ToArray());
                    }
                }

                // Normals are computed from the averaged positions, because moving the vertices
                // makes the input normals stale.
                outputMesh.Normals.ComputeNormals();
                outputMesh.FaceNormals.ComputeFaceNormals();
                outputMesh.Compact();
            }

            DA.SetData(0, outputMesh);
        }

        /// <summary>
        /// Reads colors in the same vertex-major layout as the positions, looping over the first
        /// mesh's color count. Each channel is summed as an int and divided by the mesh count with
        /// truncation, e.g. alpha 255 and 0 gives 127.
        /// </summary>
        private List<Color> AverageMeshColors(List<Mesh> meshes)
        {
            var outputColors = new List<Color>();

            var colors = new List<Color>();
            for (int i = 0; i < meshes[0].VertexColors.Count; i++)
            {
                for (int j = 0; j < meshes.Count; j++)
                {
                    Color clr = meshes[j].VertexColors[i];
                    colors.Add(clr);
                }
            }

            for (int i = 0; i < colors.Count / meshes.Count; i++)
            {
                var a_values = new List<int>();
                var r_values = new List<int>();
                var g_values = new List<int>();
                var b_values = new List<int>();
                for (int j = 0; j < meshes.Count; j++)
                {
                    var a = colors[i * meshes.Count + j].A;
                    var r = colors[i * meshes.Count + j].R;
                    var g = colors[i * meshes.Count + j].G;
                    var b = colors[i * meshes.Count + j].B;
                    a_values.Add(a);
                    r_values.Add(r);
                    g_values.Add(g);
                    b_values.Add(b);
                }

                int A = a_values.Sum() / meshes.Count;
                int R = r_values.Sum() / meshes.Count;
                int G = g_values.Sum() / meshes.Count;
                int B = b_values.Sum() / meshes.Count;

                var average = Color.FromArgb(A, R, G, B);
                outputColors.Add(average);
            }

            return outputColors;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfAvrMshIcon;
            }
        }

        public override GH_Exposure Exposure
        { get { return GH_Exposure.primary; } }

        /// <summary>
        /// Grasshopper identifies this component in saved definitions by this GUID, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("adca0e36-d530-4907-88f1-0c2f0f7dbc74"); }
        }
    }
}
