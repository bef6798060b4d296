/*
 * Builds a quad mesh on a surface from lists of normalized u and v parameters, with one vertex per
 * (u, v) pair, optionally split into triangles. The surface is duplicated and reparameterized to
 * 0..1 in both directions, so the inputs act as fractions of each domain. Vertices are laid out
 * u-major. A counter loop then stitches neighbouring grid points into quads, after which normals
 * are computed and the mesh is compacted.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    public class ParameterSurfaceMesh_OBSOLETE : GH_Component
    {
        public ParameterSurfaceMesh_OBSOLETE() : base("Parameter Surface Mesh", "ParamSrfMsh", "Generate a mesh on a surface from domain dividing {u} and {v} parameters.", "Braravel", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.50, 0.75, 1 });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain (0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.50, 0.75, 1 });
            pManager.AddBooleanParameter("Triangulate", "T", "Triangulate the mesh faces", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Resulting mesh from surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_Surface surfaceInput = new Grasshopper.Kernel.Types.GH_Surface();
            if (!DA.GetData(0, ref surfaceInput))
                return;

            if (!surfaceInput.IsValid)
                return;

            Rhino.Geometry.Surface convertSrf = null;
            surfaceInput.CastTo(out convertSrf);

            DA.GetData(0, ref convertSrf);

            List<double> pU = new List<double>();
            DA.GetDataList(1, pU);

            List<double> pV = new List<double>();
            DA.GetDataList(2, pV);

            bool triangulate = false;
            DA.GetData(3, ref triangulate);

            // A single u parameter gets 0 inserted in front so at least one row of faces can form;
            // for example {0.5} becomes {0, 0.5}. The v list below is handled the same way.
            if (pU.Count == 1)
            {
                pU.Insert(0, 0);
            }

            if (pV.Count == 1)
            {
                pV.Insert(0, 0);
            }

            Interval iv = new Interval(0.0, 1.0);

            // Working on a duplicate leaves the incoming surface's domain unchanged while the
            // parameters are read as fractions of 0..1.
            convertSrf = (Rhino.Geometry.Surface)convertSrf.Duplicate();
            convertSrf.SetDomain(0, iv);
            convertSrf.SetDomain(1, iv);

            Mesh meshResult = new Mesh();

            // Vertex index is i * pV.Count + j, so consecutive vertices run along v for a fixed u.
            // The face indices below depend on this layout.
            for (int i = 0; i < pU.Count; i++)
            {
                for (int j = 0; j < pV.Count; j++)
                {
                    meshResult.Vertices.Add(convertSrf.PointAt(pU[i], pV[j]));
                }
            }

            // C walks every vertex except those in the last u column, which has no next column to
            // join; with 5 u and 5 v values, C runs from 0 to 19.
            int C = 0;

            while (C < ((pU.Count - 1) * pV.Count))
            {
                // When C is the last vertex of a v run ((C + 1) divisible by pV.Count), there is
                // no next vertex in v, so no face starts there. In the 5 by 5 example, C = 4, 9,
                // 14 and 19 are skipped, leaving 16 quads.
                if (((C + 1) % pV.Count) == 0)
                {
                }
                else
                {
                    // The quad corners are (u_i, v_j), (u_i+1, v_j), (u_i+1, v_j+1) and (u_i,
                    // v_j+1), taken from the index layout: adding pV.Count moves one step in u,
                    // and adding 1 moves one step in v.
                    int i = C;
                    int ii = C + pV.Count;
                    int iii = C + pV.Count + 1;
                    int iv1 = C + 1;
                    meshResult.Faces.AddFace(i, ii, iii, iv1);
                }
                C++;
            }

            if (triangulate)
            {
                // Each quad becomes two triangles here, so the face count doubles when
                // triangulating.
                meshResult.Faces.ConvertQuadsToTriangles();
            }

            meshResult.Normals.ComputeNormals();
            meshResult.FaceNormals.ComputeFaceNormals();
            meshResult.Compact();

            DA.SetData(0, meshResult);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfParamMshDivSrfIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("4eeeab7e-2999-4052-a557-e5a19342fab7");
    }
}
