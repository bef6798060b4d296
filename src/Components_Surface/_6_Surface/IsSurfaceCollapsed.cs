using System;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;


namespace Braravel.Components.Components_Surface._6_Surface
{
    /// <summary>
    /// Test if a surface has singularities (ends collapsed to a point).
    /// </summary>
    public class IsSurfaceCollapsed : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IsSurfaceCollapsed class.
        /// </summary>
        public IsSurfaceCollapsed()
            : base("Is Surface Collapsed", "SrfCollapsed",
                "Test if a surface has edges collapsed to a point (singularities).",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to test for collapsed edges", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The outputs are numbered 1 to 4, while the sides are indexed 0 to 3. Edge n reports
            // IsSingular(n-1).
            pManager.AddBooleanParameter("Edge 1", "E¹", "True if surface edge 1 (south) is collapsed", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Edge 2", "E²", "True if surface edge 2 (east) is collapsed", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Edge 3", "E³", "True if surface edge 3 (north) is collapsed", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Edge 4", "E⁴", "True if surface edge 4 (west) is collapsed", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface inputSrf = null;
            // Missing or invalid input stops the solve and leaves all four outputs empty.
            if (!DA.GetData(0, ref inputSrf) || !inputSrf.IsValid) return;

            Surface srfGeo = null;
            inputSrf.CastTo<Surface>(out srfGeo);
            DA.GetData(0, ref srfGeo);

            // This is the same test as IsSurfaceSingular_OBSOLETE, with the sides in RhinoCommon's
            // order: 0 south, 1 east, 2 north, 3 west.
            bool singularSide0 = srfGeo.IsSingular(0); // south
            bool singularSide1 = srfGeo.IsSingular(1); // east
            bool singularSide2 = srfGeo.IsSingular(2); // north
            bool singularSide3 = srfGeo.IsSingular(3); // west

            DA.SetData(0, singularSide0);
            DA.SetData(1, singularSide1);
            DA.SetData(2, singularSide2);
            DA.SetData(3, singularSide3);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            // This shares its icon resource with the hidden IsSurfaceSingular_OBSOLETE component.
            get { return Braravel.Properties.Resources.PfSrfSinglrIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // This ID is separate from the hidden predecessor's, so both components can load side
            // by side.
            get { return new Guid("c9a32556-5e03-4b6f-87a0-34dc5f29921d"); }
        }
    }
}
