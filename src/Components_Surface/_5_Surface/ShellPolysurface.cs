/*
 * Hollows a closed Brep into a shell of a given thickness by removing chosen faces with
 * Brep.CreateShell, and can merge coplanar faces of each result. SolveInstance reads the Brep, the
 * list of face indices to remove, the thickness (default 1.0) and the merge flag. It reports
 * removal indices that are too large, then builds the shell and outputs the resulting Brep array.
 * If CreateShell returns null, the component records an error and sets no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._5_Surface
{
    public class ShellPolysurface : GH_Component
    {
        public ShellPolysurface()
            : base("Shell Polysurface", "ShellPsrf",
            "Creates a hallowed out thickened shell from a closed polysurface (Brep).",
            "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Polysurface", "Ps", "Closed polysurface to shell (Brep)", GH_ParamAccess.item);
            // The indices point into the Brep's face list, so valid values run from 0 to the face
            // count minus 1.
            pManager.AddIntegerParameter("Removal", "R", "Indicies of closed polysurface faces to remove for shelling, atleast one face must be removed", GH_ParamAccess.list);
            pManager.AddNumberParameter("Thickness", "T", "Thickness of the shell", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter
                (
                "Face Merge",
                "F",
                "Merge coplanar polysurface faces into single surfaces" + Environment.NewLine + Environment.NewLine +
                "WARNING: this option may be heavy depending on the amount of coplanar faces, please be sure to save before use",
                GH_ParamAccess.item,
                false
                );
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Shell", "S", "Resulting polysurface shell (Brep)", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            Rhino.Geometry.Brep ps = new Rhino.Geometry.Brep();
            List<int> rind = new List<int>();
            double t = 0;
            bool fm = false;

            DA.GetData<Rhino.Geometry.Brep>(0, ref ps);
            DA.GetDataList<int>(1, rind);
            DA.GetData<double>(2, ref t);
            DA.GetData<bool>(3, ref fm);

            //Process

            for (int i = 0; i < rind.Count; i++)
            {
                // Each index past the last face adds its own error message. The solve still goes
                // on, and CreateShell receives the whole list.
                if (rind[i] > ps.Faces.Count - 1)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Faces removal index exceeds the polysurface (Brep) face count.");
                }
            }

            // The shell is built with the document tolerance. The thickness is passed exactly as
            // given.
            Brep[] shell = Brep.CreateShell(ps, rind, t, GH_Component.DocumentTolerance());

            // A null result stops the solve before any output is set, so the Shell output stays
            // empty.
            if (shell == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Shell could not be created from the given inputs.");
                return;
            }

            // Each shell Brep is merged in place with the document tolerance. With many coplanar
            // faces this can be slow, as the input description warns.
            if (fm == true)
            {
                for (int i = 0; i < shell.Length; i++)
                {
                    shell[i].MergeCoplanarFaces(GH_Component.DocumentTolerance());
                }
            }

            //Output
            DA.SetDataList(0, shell);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfShellPsrfIcon;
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
            get { return new Guid("91378322-5913-446b-8847-8f905951e9c5"); }
        }
    }
}
