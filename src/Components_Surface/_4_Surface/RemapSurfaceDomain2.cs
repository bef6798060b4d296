/*
 * Remaps a surface's u and v parameter domains. It takes the first face of the input Brep,
 * converts it to a NURBS surface and sets its domains, using the guide surface's domains when a
 * guide is supplied and the input domain² otherwise. It then rebuilds a Brep that carries the
 * face's trim curves where possible, and outputs it along with the domain ranges from before and
 * after the change.
 */
using System;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Braravel.Components.Components_Surface._4_Surface
{
    /// <summary>
    /// Represents ReSrfDom component information.
    /// </summary>
    public class RemapSurfaceDomain2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Remap Surface Domain²  class.
        /// </summary>
        public RemapSurfaceDomain2()
            : base("Remap Surface Domain²", "ReSrfDom²", 
            "Remap a surfaces {uv} domain² range to an input domain² range with the option of matching the" +
            " {uv} domain² range of a guide surface, also works with trimmed surfaces.",
            "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface to remap the {uv} domain² range of", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Guide", "G", "Optional guide surface to match the {uv} domain² range of" +
                " (will override domain² if a domain² is also input)", GH_ParamAccess.item);
            pManager.AddInterval2DParameter("Domain²", "I²", "Domain² range to remap the surface to", GH_ParamAccess.item);
            // Both inputs are optional, and a connected guide takes precedence over the domain² in
            // SolveInstance.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Remapped", "R", "Resulting surface with remapped {uv} domain² range", GH_ParamAccess.item);
            pManager.AddInterval2DParameter("Original", "O", "The original {uv} domain² range of the surface", GH_ParamAccess.item);
            pManager.AddInterval2DParameter("New", "N", "The new {uv} domain² range of the surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep BS = new Brep();
            DA.GetData(0, ref BS);

            GH_Surface IG = null;
            Surface Gz = null;
            // The guide flag is true only when the optional guide input actually delivered data,
            // and it selects the branch taken at 188.
            bool guide = DA.GetData(1, ref IG);
            if (guide)
            {
                if (!DA.GetData(1, ref IG)) return;
                // An invalid guide ends the solve early without setting any output.
                if (!IG.IsValid) return;
                IG.CastTo(out Gz);
                DA.GetData(1, ref Gz);
            }

            // When neither a guide nor a domain² is supplied, this default value is still applied
            // to the surface at 195.
            UVInterval I = default(UVInterval);
            DA.GetData(2, ref I);

            // Only the first face is remapped, so any other faces of a polysurface are not part of
            // the result.
            NurbsSurface S = BS.Faces[0].ToNurbsSurface();

            // Captured before SetDomain so it reports the untouched range. For example, u 0..10
            // and v 0..5 remapped to 0..1 by 0..1 gives Original 0..10×0..5 and New 0..1×0..1.
            UVInterval o = new UVInterval(S.Domain(0), S.Domain(1));

            if (guide)
            {                       
                S.SetDomain(0, Gz.Domain(0));
                S.SetDomain(1, Gz.Domain(1));
            }
            else
            {
                S.SetDomain(0, I.U);
                S.SetDomain(1, I.V);
            }

            // Read back from the surface after the change, so it reflects the domains the surface
            // actually holds.
            UVInterval n = new UVInterval(S.Domain(0), S.Domain(1));

            // Rebuilds the trimmed face on the remapped surface within the document tolerance.
            Brep rS = Brep.CopyTrimCurves(BS.Faces[0], S, DocumentTolerance());
            if (rS == null)
            {
                // If the trims cannot be copied, the untrimmed remapped surface is returned
                // instead.
                rS = S.ToBrep();
            }

            DA.SetData(0, rS);
            DA.SetData(1, o);
            DA.SetData(2, n);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfReSrfDom2Icon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify its type.
        /// IMPORTANT: Do not modify this Guid after release.
        /// This Guid should be unique for each component but should be persistent for each component type.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("75c3cb8e-6c39-4bd3-bde5-c5216be4bf5f"); }
        }
    }
}
