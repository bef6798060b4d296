using System;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface
{
    /// <summary>
    /// Represents ReparamSrf component information.
    /// </summary>
    public class ReparameterizeSurface_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the Reparameterize Surface class.
        /// </summary>
        public ReparameterizeSurface_OBSOLETE()
            : base("Reparameterize Surface", "ReparamSrf", "Reparameterize a surface's {u} and {v} directions to have a domain range from 0 to 1.",
            "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to reparameterize", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Reparameterized", "R", "Resulting reparameterized surface with a domain range in the {u} and {v} directions from 0 to 1", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original U", "uO", "The original domain range of the surface {u} direction", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Original V", "vO", "The original domain range of the surface {v} direction", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface IG = null;
            // Stops the solve without output when nothing arrives or the surface is invalid.
            if (!DA.GetData(0, ref IG)) return;
            if (!IG.IsValid) return;
            Surface G = null;
            IG.CastTo(out G);
            DA.GetData(0, ref G);

            // Capture both directions before SetDomain overwrites them, so uO and vO report the
            // input ranges.
            Interval oU = G.Domain(0);
            Interval oV = G.Domain(1);

            // The same 0–1 interval goes to u and v. For example, a v range of 2–6 becomes 0–1,
            // with the old v = 4 at 0.5.
            Interval uv = new Interval(0, 1);
            G.SetDomain(0, uv);
            G.SetDomain(1, uv);

            DA.SetData(0, G);
            DA.SetData(1, oU);
            DA.SetData(2, oV);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfReparamSrfIcon; }
        }
        /// <summary>
        /// Hidden keeps it off the toolbar, and the GUID below still lets saved definitions find
        /// it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify its type.
        /// IMPORTANT: Do not modify this Guid after release.
        /// This Guid should be unique for each component but should be persistent for each component type.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("32081ea3-7862-4f4a-810b-1321f6b10d9f"); }
        }
    }
}
