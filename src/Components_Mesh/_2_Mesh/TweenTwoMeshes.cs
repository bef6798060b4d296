/*
 * Builds a mesh between two meshes by moving each vertex of mesh A toward the vertex with the same
 * index in mesh B by a factor, and reuses mesh A's faces. On request it also blends vertex colors
 * through TweenTwoMeshColors. The meshes are matched only by vertex count and index. When the
 * counts differ, an error is raised and no output is set. When colors are requested but either
 * mesh lacks them, a warning is raised and the mesh is output uncolored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System.Drawing;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class TweenTwoMeshes : GH_Component
    {
        public TweenTwoMeshes()
            : base("Tween Two Meshes", "Twn2Mshs",
                "Tween between two meshes, meshes must have the same topology. Can also tween mesh vertex colors.",
                "Braravel", "Mesh")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh A", "A", "Mesh to tween from", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh B", "B", "Mesh to tween to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Mesh A, 1.0 = Mesh B)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Colored", "C", "Tween the mesh vertex colors", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Tween", "T", "Resulting tween mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh meshA = new Mesh();
            DA.GetData<Mesh>(0, ref meshA);

            Mesh meshB = new Mesh();
            DA.GetData<Mesh>(1, ref meshB);

            Double tween = 0;
            DA.GetData<Double>(2, ref tween);

            Boolean color = false;
            DA.GetData<Boolean>(3, ref color);


            Point3d[] aPts = meshA.Vertices.ToPoint3dArray();
            Point3d[] bPts = meshB.Vertices.ToPoint3dArray();

            // Only vertex counts are compared, not faces, so meshes with equal counts but
            // different vertex order still tween, paired by index.
            if(aPts.Length != bPts.Length)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh A and B are required to have the same topology. Tweens will be null between meshes with different topologies.");
            }
            else
            {
                Point3d[] tPts = new Point3d[aPts.Length];

                for (int i = 0; i < aPts.Length; i++)
                {
                    // Position is a + (b - a) * factor; for example, a = (0,0,0), b = (10,0,0) and
                    // factor 0.25 give (2.5,0,0). The factor is not clamped here, so 1.5 gives
                    // (15,0,0).
                    Vector3d dif = (bPts[i] - aPts[i]) * tween;
                    tPts[i] = aPts[i] + dif;
                }

                Mesh tweenMesh = new Mesh();

                tweenMesh.Vertices.AddVertices(tPts);
                // Mesh A's faces index the new vertex list correctly because it has the same count
                // and order as A's vertices.
                tweenMesh.Faces.AddFaces(meshA.Faces.ToArray());
                
                if (color)
                {
                    // Both meshes must carry vertex colors; otherwise the tween is output without
                    // colors.
                    if(meshA.VertexColors.Count == 0 || meshB.VertexColors.Count == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh A and B must both have vertex colors assigned to them to tween mesh colors. Tweens will be made without mesh colors.");
                    }
                    else
                    {
                        tweenMesh.VertexColors.SetColors(TweenTwoMeshColors(meshA, meshB, tween).ToArray());
                    }
                }

                // Normals are computed only after the vertices and faces are in place, because the
                // new mesh starts with none.
                tweenMesh.Normals.ComputeNormals();
                tweenMesh.FaceNormals.ComputeFaceNormals();
                tweenMesh.Compact();

                DA.SetData(0, tweenMesh);
            }
        }

        /// <summary>
        /// Returns one blended color per vertex color of mesh A, indexing B's colors by the same
        /// index, so B must have at least as many. The factor is clamped to 0..1 so that each
        /// channel stays between its two source values and inside the 0..255 range that FromArgb
        /// accepts.
        /// </summary>
        private List<System.Drawing.Color> TweenTwoMeshColors(Mesh meshA, Mesh meshB, double factor)
        {
            List<Color> tweenColors = new List<Color>();
            Color[] colorsA = meshA.VertexColors.ToArray();
            Color[] colorsB = meshB.VertexColors.ToArray();

            for (int i = 0; i < meshA.VertexColors.Count; i++)
            {
                if (factor < 0)
                {
                    factor = 0;
                }
                if (factor > 1)
                {
                    factor = 1;
                }

                int aA = colorsA[i].A;
                int aR = colorsA[i].R;
                int aG = colorsA[i].G;
                int aB = colorsA[i].B;

                int bA = colorsB[i].A;
                int bR = colorsB[i].R;
                int bG = colorsB[i].G;
                int bB = colorsB[i].B;

                // Each channel is a + factor * (b - a), rounded by Convert.ToInt32. Red values 100
                // and 200 at factor 0.5 give 150, and a midpoint such as 100.5 rounds to the even
                // value 100.
                int tA = Convert.ToInt32(aA + (factor * (bA - aA)));
                int tR = Convert.ToInt32(aR + (factor * (bR - aR)));
                int tG = Convert.ToInt32(aG + (factor * (bG - aG)));
                int tB = Convert.ToInt32(aB + (factor * (bB - aB)));

                tweenColors.Add(Color.FromArgb(tA, tR, tG, tB));
            }
            return tweenColors;
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfTwn2MshsIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        public override Guid ComponentGuid { get { return new Guid("5cd45ee4-dfa3-4897-95e1-0061379b0713"); } }
    }
}
