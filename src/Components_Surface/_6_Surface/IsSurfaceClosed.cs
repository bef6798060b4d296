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
    /// Test if a surface is closed and if its edges are closed in the {u} or {v} directions.
    /// </summary>
    public class IsSurfaceClosed : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IsSurfaceClosed class.
        /// </summary>
        public IsSurfaceClosed()
            : base("Is Surface Closed", "SrfClsd",
                "Test if a surface is closed and if its edges are closed in the {u} or {v} directions.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to test if it is closed", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Closed", "C", "True if surface is closed as a solid", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Closed U", "U", "True if surface edge is closed in {u} direction", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Closed V", "V", "True if surface edge is closed in {v} direction", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface inputSrf = null;
            // Missing or invalid input stops the solve and leaves all outputs empty.
            if (!DA.GetData(0, ref inputSrf) || !inputSrf.IsValid) return;

            Surface srfGeo = null;
            inputSrf.CastTo<Surface>(out srfGeo);
            DA.GetData(0, ref srfGeo);

            // IsSolid can be true even when IsClosed is false in both directions. For example, a
            // sphere is solid through closure in one direction combined with singular poles.
            bool isClosed = srfGeo.IsSolid;
            // Direction 0 is {u} and direction 1 is {v}. Each one is tested on its own.
            bool isClosedU = srfGeo.IsClosed(0);
            bool isClosedV = srfGeo.IsClosed(1);

            DA.SetData(0, isClosed);
            DA.SetData(1, isClosedU);
            DA.SetData(2, isClosedV);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfSrfClsdIcon; }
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
            // Saved definitions identify the component by this ID.
            get { return new Guid("6f0249e8-a1c7-4e88-b544-97370758301f"); }
        }
    }
}
