/*
 * Fits a new surface to an input surface at chosen U and V degrees within a tolerance. A degree
 * left at 0 falls back to the input's own degree, and the result of Surface.Fit is checked before
 * output. If fitting fails, the unchanged input surface goes to F and R reports false, so a valid
 * input always gives F a surface.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class FitSurface_OBSOLETE : GH_Component
    {
        public FitSurface_OBSOLETE() : base("Fit Surface", "FitSrf", "Fit a new surface through an existing surface when possible, without changing the general shape.", "Braravel", "Surface") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Surface", "S", "Surface to fit", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree U", "U", "Optional {u} degree of surface (if omitted input surface {u} degree is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree V", "V", "Optional {v} degree of surface (if omitted input surface {v} degree is used)", GH_ParamAccess.item);
            // Only Tolerance gets a registration default, the document tolerance; the two degree
            // inputs have none and are marked optional below instead.
            pManager.AddNumberParameter("Tolerance", "t", "Tolerance for fitting (if omitted document tolerance is used)", GH_ParamAccess.item, DocumentTolerance());

            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Fitted", "F", "Resulting fitted surface", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if surface was fitted", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //NOTE: Surface input
            GH_Surface ghGeo = null;
            // Solving stops when the surface input is missing or invalid, so the code below runs
            // only with a usable surface.
            if (!DA.GetData(0, ref ghGeo) || !ghGeo.IsValid) return;
            Rhino.Geometry.Surface inSurface = null;
            ghGeo.CastTo(out inSurface);
            DA.GetData(0, ref inSurface);


            //NOTE: Degree U & V
            int inDegU = 0;
            DA.GetData(1, ref inDegU);
            int inDegV = 0;
            DA.GetData(2, ref inDegV);

            //NOTE: Fit Tolerance
            double inTol = 0.0;
            DA.GetData(3, ref inTol);

            // A degree of 0 counts as omitted, whether it was left empty or typed in. For example,
            // with U omitted on a degree-3 input, inDegU becomes 3 from the NURBS form's u
            // direction (index 0).
            if (inDegU == 0)
            {
                inDegU = inSurface.ToNurbsSurface().Degree(0);
            }

            if (inDegV == 0)
            {
                inDegV = inSurface.ToNurbsSurface().Degree(1);
            }

            //NOTE:Fit Surface
            Rhino.Geometry.Surface fitSurfaceV = inSurface.Fit(inDegU, inDegV, inTol);
            // F gets a surface in both branches below, so R is the only output that shows whether
            // fitting succeeded.
            bool fbool = false;

            //NOTE: If input surface is fit, return fitted surface, if not return input surface, and false for bool
            if (fitSurfaceV == null)
            {
                fitSurfaceV = inSurface;
                fbool = false;
            }
            else
            {
                fbool = true;
            }

            //NOTE: Output
            DA.SetData(0, fitSurfaceV);
            DA.SetData(1, fbool);
        }

        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfFitSrfIcon;

        /// <summary>
        /// Hidden components are left off the toolbar, but saved definitions that contain them
        /// still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Saved definitions find this component by this GUID, so changing it stops existing files
        /// from resolving it.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2c81c593-71ac-42ee-be64-be7933ad5850");
    }
}
