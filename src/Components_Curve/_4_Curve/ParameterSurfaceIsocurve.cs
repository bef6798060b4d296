using System;
using System.Linq;

using Braravel.Properties;
using GH = Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using System.Drawing;

namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Grasshopper component that returns a surface isocurve at a parameter given in a normalized 0
    /// to 1 range.
    /// </summary>
    public class ParameterSurfaceIsocurve : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public ParameterSurfaceIsocurve()
            : base("Parameter Surface Isocurve", "ParamSrfIso",
                "Generate an isocurve on a surface from a domain dividing {u} or {v} parameter.",
                "Braravel", "Curve") {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to get isocurve of", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "t", "Isocurve parameter along surface (0.0 = Surface direction start, 1.0 = Surface direction end)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Direction", "D",
                "If True, get isocurve flowing in the surface {u} direction" + Environment.NewLine +
                "If False, get isocurve flowing in the surface {v} direction", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
            pManager.AddCurveParameter("Isocurve", "I", "Resulting isocurve on surface", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        /// The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA) {
            GH_Surface srfGH = null;
            if (!DA.GetData(0, ref srfGH)) { return; }
            if (!srfGH.IsValid) { return; }

            Rhino.Geometry.Surface srf = null;
            srfGH.CastTo(out srf);

            // Reads input 0 again straight into the surface, replacing the value obtained by the
            // cast above.
            DA.GetData(0, ref srf);

            double uvLoc = 0.0;
            DA.GetData(1, ref uvLoc);

            bool drct = false;
            DA.GetData(2, ref drct);

            // Set srf domain from 0 to 1 so that any similarly domained srfs will have the same intervals for u & v values (ya... domain is domain, but u & v values are distinct on different sized srfs).
            Interval uvDmn = new Interval(0, 1);
            srf.SetDomain(0, uvDmn);
            srf.SetDomain(1, uvDmn);

            Rhino.Geometry.Curve isoCrv = null;

            // Get isocurve in the chosen direction.
            if (drct) {
                isoCrv = srf.IsoCurve(0, uvLoc);
            }
            else {
                isoCrv = srf.IsoCurve(1, uvLoc);
            }

            DA.SetData(0, isoCrv);

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon {
            get {
                return Resources.PfParamSrfIsoIcon;
            }
        }

        public override GH_Exposure Exposure {
            get {
                return GH_Exposure.quarternary;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid {
            get { return new Guid("e20b0f5f-7dde-433c-bd15-5898d254fbc0"); }
        }
    }
}
