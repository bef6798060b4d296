/*
 * Turns one mesh into a Brep with RhinoCommon's Brep.CreateFromMesh and can then merge the
 * coplanar faces of the result. Two Boolean inputs control this, and both default to false: one
 * chooses whether triangular mesh faces become trimmed triangle surfaces, and the other turns the
 * merge on. SolveInstance reads the three inputs in order, builds the Brep, merges it in place
 * when asked and writes that single Brep to the output.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._5_Surface
{
    public class MeshToPolysurface : GH_Component
    {
        public MeshToPolysurface()
            : base("Mesh To Polysurface", "Msh2Psrf",
            "Convert a mesh into a nurbs polysurface (Brep).",
            "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to convert into polysurface", GH_ParamAccess.item);
            // This flag goes unchanged to the trimmed-triangles argument of Brep.CreateFromMesh.
            // When it is false, each triangle becomes a four-corner surface with two corners at
            // the same point.
            pManager.AddBooleanParameter
                (
                "Triangles",
                "T",
                "If true, triangle faces will be converted into trimmed triangle surfaces" + Environment.NewLine +
                "If false, triangle faces will be converted into untrimmed surfaces where the first and fourth corner points overlap",
                GH_ParamAccess.item,
                false
                );
            pManager.AddBooleanParameter
                (
                "Face Merge",
                "F",
                "Merge coplanar polysurface faces into single surfaces" + Environment.NewLine + Environment.NewLine + 
                "WARNING: this option may be heavy depending on the amount of coplanar mesh faces, please be sure to save before use",
                GH_ParamAccess.item,
                false
                );
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The parameter is declared as a list, but SolveInstance writes only the one Brep it
            // builds.
            pManager.AddBrepParameter("Polysurface", "Ps", "Resulting polysurface (Brep)", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            Rhino.Geometry.Mesh m = new Rhino.Geometry.Mesh();
            bool t = false;
            bool fm = false;

            DA.GetData<Rhino.Geometry.Mesh>(0, ref m);
            DA.GetData<bool>(1, ref t);
            DA.GetData<bool>(2, ref fm);

            //Process
            Brep ps = Brep.CreateFromMesh(m, t);

            // MergeCoplanarFaces changes the Brep in place, using the document tolerance to decide
            // which faces count as coplanar. The cost grows with the number of such faces, which
            // is why the input description warns about it.
            if (fm == true)
            {
                ps.MergeCoplanarFaces(GH_Component.DocumentTolerance());
            }

            //Output
            DA.SetData(0, ps);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfMsh2PsrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("1c7ad36f-8d9e-4925-b15e-6f82568e1f96"); }
        }
    }
}
