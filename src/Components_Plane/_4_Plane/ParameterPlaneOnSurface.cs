/*
 * Grasshopper component that turns a surface and two parameters into a plane and a normal vector
 * at that spot on the surface. SolveInstance reads the inputs by the indexes set in
 * RegisterInputParams, resets both surface domains to 0.0–1.0 so that u and v act as fractions of
 * each direction, then evaluates the frame and the normal at the same (u, v) and writes them to
 * outputs 0 and 1.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Plane._4_Plane
{
    public class ParameterPlaneOnSurface : GH_Component
    {
        // Initialization
        public ParameterPlaneOnSurface()
            : base("Parameter Plane On Surface", "ParamPlnOnSrf",
                "Locate a surface normal oriented plane on a surface from a domain dividing {u} and {v} parameter.",
                "Braravel", "Plane"){}

        // Register Input Parameters
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to locate plane on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter U", "u", "Parameter along surface {u} domain ({u}0.0 = Surface start, {u}1.0 = Surface end)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameter V", "v", "Parameter along surface {v} domain ({v}0.0 = Surface start, {v}1.0 = Surface end)", GH_ParamAccess.item, 0.5);

        }

        // Register Output Parameters
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Resulting plane on surface", GH_ParamAccess.item);
            pManager.AddVectorParameter("Normal", "N", "Resulting surface normal vector at plane", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input
            GH_Surface ghSrf = null;
            // With no surface on input 0 the method returns and both outputs stay empty.
            if (!DA.GetData(0, ref ghSrf)) return;
            if (!ghSrf.IsValid) return;
            Surface srf = null;
            ghSrf.CastTo<Surface>(out srf);
            // Reads input 0 again as a Surface, replacing the value set by the cast above.
            DA.GetData(0, ref srf);

            double u = 0;
            // The registered default of 0.5 applies when nothing is connected, so u = v = 0.5
            // samples the middle of both directions.
            DA.GetData(1, ref u);
            double v = 0;
            DA.GetData(2, ref v);

            // Before operations make sure the surface domain is set between 0.0 and 1.0
            // Sending the parameters to the surface class during operations do not properly calculate without this value set
            Interval domain = new Interval(0.0, 1.0);
            // Parameters are not clamped, so values outside 0.0–1.0 fall outside the reset domain.
            srf.SetDomain(0, domain);
            srf.SetDomain(1, domain);

            // Operate
            Plane plane = new Plane();
            // The bool result of FrameAt is ignored; the plane's origin is the evaluated point.
            srf.FrameAt(u, v, out plane);

            Vector3d normal = srf.NormalAt(u, v);

            // Output
            DA.SetData(0, plane);
            DA.SetData(1, normal);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfParamPlnOnSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed GUID to identify the component in saved definitions, so
            // it must not change.
            get { return new Guid("89b36e77-7b5c-4c74-bc43-d2bac9e97d7a"); }
        }
    }
}
