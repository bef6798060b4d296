/*
 * Hidden Grasshopper component that turns one surface into a Brep, splits that Brep's faces at
 * kinks and reports whether any split took place. The face count after splitting decides the
 * boolean: one face means unchanged, and more than one means split.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class SplitKinkySurface_OBSOLETE : GH_Component
    {
        public SplitKinkySurface_OBSOLETE()
          : base("Split Kinky Surface", "SplitKinkySrf",
              "Split the output surface from an unsplit surface component into a polysurface(Brep) if it has kinks, if surface has no kinks it will output with no change.",
              "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to split at kinks into a polysurface(Brep)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Polysurface", "Ps", "Resulting polysurface(Brep) split at kinks", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if surface had kinks and was split, False if surface had no kinks and was not split", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface surface_goo = null;
            // A missing or invalid surface ends the solve silently, and both outputs stay empty.
            if (!DA.GetData(0, ref surface_goo)) { return; }
            if (!surface_goo.IsValid) { return; }
            Surface surface = null; surface_goo.CastTo(out surface);
            DA.GetData(0, ref surface);

            Brep resultBrep = surface.ToBrep();
            // SplitKinkyFaces changes resultBrep in place, so the face count read next reflects
            // the split.
            resultBrep.Faces.SplitKinkyFaces();

            int resultBrepFacesCount = resultBrep.Faces.Count;
            bool results = false;
            // For example, a surface with one crease splits into two faces and gives true, while a
            // smooth surface keeps one face and gives false.
            if (resultBrepFacesCount == 1)
            {
                results = false;
            }
            else
            {
                results = true;
            }

            // The Brep is output in both cases, whether it was split or not.
            DA.SetData(0, resultBrep);
            DA.SetData(1, results);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfSplitKinkySrfIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("57cce790-28c7-466b-9593-d10720fe9471"); }
        }
    }
}
