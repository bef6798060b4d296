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
    public class IsSurfaceSingular_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IsSurfaceSingular_OBSOLETE class.
        /// </summary>
        public IsSurfaceSingular_OBSOLETE()
            : base("Is Surface Singular", "SrfSinglr",
                "Test if a surface has singularities (sides collapsed to a point).",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to test for singular sides", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Singular 0", "0", "True if surface side 0 (south) is singular", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Singular 1", "1", "True if surface side 1 (east) is singular", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Singular 2", "2", "True if surface side 2 (north) is singular", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Singular 3", "3", "True if surface side 3 (west) is singular", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface inputSrf = null;
            // Missing or invalid input stops the solve and leaves the outputs empty.
            if (!DA.GetData(0, ref inputSrf) || !inputSrf.IsValid) return;

            Surface srfGeo = null;
            inputSrf.CastTo<Surface>(out srfGeo);
            DA.GetData(0, ref srfGeo);

            // The side indices follow RhinoCommon's order: 0 south, 1 east, 2 north, 3 west.
            // Output index i reports side i.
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
            get { return Braravel.Properties.Resources.PfSrfSinglrIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden keeps existing definitions loading while removing the component from the
            // toolbar. IsSurfaceCollapsed performs the same test.
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Definitions that still hold this component find it by this ID, so it must stay the
            // same.
            get { return new Guid("d67acec6-d4b0-4c15-9285-9c1498826463"); }
        }
    }
}
