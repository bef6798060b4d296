/*
 * Turns one input surface into a Brep split at its kinks and reports whether that split changed
 * anything. Two separate Breps are made from the same surface, and only the second has its kinky
 * faces split. Comparing the face counts of the two gives the Boolean output. The split Brep is
 * output either way, so a smooth surface passes through as a single-face Brep.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class SplitKinkySurface : GH_Component
    {
        public SplitKinkySurface()
          : base("Split Kinky Surface", "SplitKinkySrf",
              "Split the output surface from an unsplit surface component into a polysurface(Brep) if it has kinks, if surface has no kinks it will output with no change.",
              "Braravel", "Surface")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to split at kinks into a polysurface(Brep)", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Polysurface", "Ps", "Resulting polysurface(Brep) split at kinks", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if surface had kinks and was split, False if surface had no kinks and was not split", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface surfaceGoo = null;
            // A missing or invalid input ends the solve with no output set.
            if (!DA.GetData(0, ref surfaceGoo) || !surfaceGoo.IsValid) { return; }

            Surface surface = null;
            surfaceGoo.CastTo(out surface);
            DA.GetData(0, ref surface);

            // This copy stays unsplit and serves only as the face-count baseline. It has to be a
            // separate Brep because SplitKinkyFaces is called for its effect on the second Brep's
            // faces and its return value is not used.
            Brep breps = surface.ToBrep();
            Brep unkinkedBreps = surface.ToBrep();
            unkinkedBreps.Faces.SplitKinkyFaces();

            int breps1FaceCount = breps.Faces.Count;

            int breps2FaceCount = unkinkedBreps.Faces.Count;

            bool booleanOk = false;
            // Equal counts mean no face was split. For example, a surface with one crease has 1
            // face before the split and 2 after, so the result is true.
            if (breps1FaceCount == breps2FaceCount)
            {
                booleanOk = false;
            }
            else
            {
                booleanOk = true;
            }

            DA.SetData(0, unkinkedBreps);
            DA.SetData(1, booleanOk);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfSplitKinkySrfIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("ac250696-a1d6-4372-8341-72d95d0546d4");
            }
        }
    }
}
