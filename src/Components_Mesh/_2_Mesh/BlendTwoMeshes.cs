/*
 * Builds one mesh whose vertices lie between the matching vertices of two meshes, each pair moved
 * by its own factor, and can also blend vertex colours. SolveInstance reads the inputs, checks
 * that both meshes have the same vertex count, pads the factor list, places each blended vertex,
 * then puts the faces of Mesh A onto the new vertices. When colouring is requested and both meshes
 * carry vertex colours, TweenTwoMeshColors fills in colours from the same factor list after the
 * positions are done. Normals are then recomputed and the mesh compacted before output.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Mesh._2_Mesh
{
    public class BlendTwoMeshes : GH_Component
    {
        public BlendTwoMeshes() : base("Blend Two Meshes", "Blnd2Mshs", "Blend between two meshes by their vertices with a set of blend " +
        "factors where each factor controls the blend amount between each pair of vertices which share the same vertex index from one " +
        "mesh to the other, meshes must have the same topology. Can also blend mesh vertex colors.", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh A", "A", "Mesh to blend from", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh B", "B", "Mesh to blend to", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factors", "F", "Blend factors, one factor for each pair of vertices which share the same vertex index from one mesh to the other" + Environment.NewLine + "(0.0 = Mesh A vertices, 1.0 = Mesh B vertices)", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Colored", "C", "Blend the mesh vertex colors", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Blend", "B", "Resulting blend mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh MshA = new Mesh();
            DA.GetData<Mesh>(0, ref MshA);

            Mesh MshB = new Mesh();
            DA.GetData<Mesh>(1, ref MshB);

            List<double> fctrs = new List<double>();
            DA.GetDataList<double>(2, fctrs);

            bool clrd = false;
            DA.GetData<bool>(3, ref clrd);

            Point3d[] aVrts = MshA.Vertices.ToPoint3dArray(); //X
            Point3d[] bVrts = MshB.Vertices.ToPoint3dArray(); //X + 1
            // Only vertex counts are compared, and faces are later taken from Mesh A alone, so the
            // pairing assumes both meshes index their vertices the same way. On a mismatch the
            // output is left unset.
            if (aVrts.Length != bVrts.Length)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh A and B are required to have the same topology. Blends will be null between meshes with different topologies.");
                return;
            }

            // A short factor list is padded by repeating its last value. For example, 3 factors
            // and 5 vertices add the third factor twice, giving 5 entries; factors beyond the
            // vertex count are ignored.
            if (fctrs.Count < aVrts.Length)
            {
                double vrtsDff = System.Math.Abs(fctrs.Count - aVrts.Length);
                for (int i = 0; i < vrtsDff; i++)
                    fctrs.Add(fctrs[fctrs.Count - 1]);
            }

            Point3d[] bldVrts = new Point3d[aVrts.Length];

            for (int i = 0; i < aVrts.Length; i++)
            {
                // Factors are not clamped here, so values outside 0..1 extrapolate past A or B.
                // With A at (0,0,0), B at (10,0,0) and factor 0.25, the move is (2.5,0,0) and the
                // vertex lands there.
                Vector3d tmpMove = (bVrts[i] - aVrts[i]) * fctrs[i];
                bldVrts[i] = aVrts[i] + tmpMove;
            }

            Mesh bldMsh = new Mesh();
            bldMsh.Vertices.AddVertices(bldVrts);
            bldMsh.Faces.AddFaces(MshA.Faces.ToArray()); //meshes must have same topology

            // Colours are blended after positions because TweenTwoMeshColors clamps the shared
            // factor list in place; calling it earlier would also clamp the geometry.
            if (clrd == true)
            {
                if ((MshA.VertexColors.Count == 0) || (MshB.VertexColors.Count == 0))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh A and B must both have vertex colors assigned to them to blend mesh colors. Blend will be made without mesh colors.");
                }
                else
                    bldMsh.VertexColors.SetColors(TweenTwoMeshColors(MshA, MshB, fctrs).ToArray());
            }

            // The new mesh starts with vertices and faces only, so vertex and face normals are
            // rebuilt here before Compact trims the arrays.
            bldMsh.Normals.ComputeNormals();
            bldMsh.FaceNormals.ComputeFaceNormals();
            bldMsh.Compact();

            DA.SetData(0, bldMsh);
        }

        #region Methods (1)

        /// <summary>
        /// Interpolates each ARGB channel linearly from A's colour to B's colour at the same vertex
        /// index, after clamping that factor to 0..1 and writing the clamped value back into the
        /// caller's list. Channels are rounded with Convert.ToInt32, which rounds halves to even:
        /// red 100 to 200 at factor 0.25 gives 125, and alpha 0 to 255 at 0.5 gives 127.5, which
        /// becomes 128.
        /// </summary>
        private List<System.Drawing.Color> TweenTwoMeshColors(Mesh meshA, Mesh meshB, List<double> factors)
        {
            List<System.Drawing.Color> tmpClrs = new List<System.Drawing.Color>();

            System.Drawing.Color[] aClrs = meshA.VertexColors.ToArray();
            System.Drawing.Color[] bClrs = meshB.VertexColors.ToArray();

            for (int i = 0; i < meshA.VertexColors.Count; i++)
            {
                if (factors[i] < 0.0)
                {
                    factors[i] = 0.0;
                }
                if (factors[i] > 1.0)
                {
                    factors[i] = 1.0;
                }

                int aA = aClrs[i].A;
                int aR = aClrs[i].R;
                int aG = aClrs[i].G;
                int aB = aClrs[i].B;

                int bA = bClrs[i].A;
                int bR = bClrs[i].R;
                int bG = bClrs[i].G;
                int bB = bClrs[i].B;

                int a = Convert.ToInt32(aA + (factors[i] * (bA - aA)));
                int r = Convert.ToInt32(aR + (factors[i] * (bR - aR)));
                int g = Convert.ToInt32(aG + (factors[i] * (bG - aG)));
                int b = Convert.ToInt32(aB + (factors[i] * (bB - aB)));

                tmpClrs.Add(System.Drawing.Color.FromArgb(a, r, g, b));
            }

            return tmpClrs;
        }

        #endregion

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfBlnd2MshsIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("9EBC131B-448E-41E7-8676-1D67F6CAAD23"); }
        }
    }
}
