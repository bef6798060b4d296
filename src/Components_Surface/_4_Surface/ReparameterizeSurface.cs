/*
 * Rescales both parameter directions of the first face of an input Brep to 0 to 1 and outputs the
 * result with the source trims put back, along with the domain the surface had before. The
 * original domain is captured before SetDomain changes the surface, so that order must be kept.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class ReparameterizeSurface : GH_Component
    {
        
        public ReparameterizeSurface()
            : base
            (
                "Reparameterize Surface",
                "ReparamSrf",
                "Reparameterize a surface to have a (uv) domain\x00B2 range from 0 to 1, also works with trimmed surfaces.",
                "Braravel",
                "Surface"
            ) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Surface", "S", "Surface to reparameterize", GH_ParamAccess.item);
        }
        
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Reparameterized", "R", "Resulting reparameterized surface " +
                                      "with a {uv} domain\x00B2 range from 0 to 1", GH_ParamAccess.item);
            // This lets later components map values back to the old parameters; for example, with
            // an original {u} domain of 0 to 8, the new parameter 0.5 corresponds to 4.
            pManager.AddInterval2DParameter("Original", "O", "The original {uv} domain\x00B2 range of the surface", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Brep sourceBrep = new Brep();
            DA.GetData(0, ref sourceBrep);

            // Only the first face is reparameterized; other faces do not reach the output.
            BrepFace sourceFacePlaceHolder = sourceBrep.Faces[0];
            NurbsSurface sourceSrf = sourceFacePlaceHolder.ToNurbsSurface();

            // This must be read before the SetDomain calls below, which change the surface's
            // domains.
            UVInterval domainOriginal = new UVInterval(sourceSrf.Domain(0), sourceSrf.Domain(1)); // The existing surface {uv} domains
            Interval domainNew = new Interval(0.0, 1.0); // The surface's new {uv} domains

            sourceSrf.SetDomain(0, domainNew); // Reset the surface {u} domain
            sourceSrf.SetDomain(1, domainNew); // Reset the surface {v} domain
            // Carries the trims of the original face onto the rescaled surface; a null result
            // means they could not be carried over.
            Brep reparamSurface = Brep.CopyTrimCurves(sourceBrep.Faces[0],sourceSrf, DocumentTolerance());

            if (reparamSurface == null)
            {
                // Falls back to the untrimmed rescaled surface so that there is always a Brep
                // output.
                reparamSurface = sourceSrf.ToBrep(); // reparameterized Brep
            }

            DA.SetData(0, reparamSurface); // reparameterized surface
            DA.SetData(1, domainOriginal); // the original {uv} domain of the surface
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfReparamSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{2AE728DD-4FC9-4F15-AF94-7A39335B16BD}"); }
        }
    }
}
