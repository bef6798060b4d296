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
    /// Get the degree value of a surface for its {u} and {v} directions.
    /// </summary>
    public class SurfaceDegree : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the SurfaceDegree class.
        /// </summary>
        public SurfaceDegree()
            : base("Surface Degree", "SrfDeg",
                "Get the degree value of a surface for its {u} and {v} directions.",
                "Braravel", "Surface")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to get the {u} and {v} degree value of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Degree U", "U", "Degree value of the surface in the {u} direction", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree V", "V", "Degree value of the surface in the {v} direction", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface inputSrf = null;
            // Missing or invalid input stops the solve and leaves both outputs empty.
            if (!DA.GetData(0, ref inputSrf) || !inputSrf.IsValid) return;

            Surface srfGeo = null;
            inputSrf.CastTo<Surface>(out srfGeo);
            DA.GetData(0, ref srfGeo);

            // Direction 0 is {u} and direction 1 is {v}. For trimmed input the degree comes from
            // the underlying surface.
            DA.SetData(0, srfGeo.Degree(0));
            DA.SetData(1, srfGeo.Degree(1));
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfSrfDegIcon; }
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
            get { return new Guid("94c58869-cc3a-442d-b8fe-ce4f4905a1a6"); }
        }
    }
}
