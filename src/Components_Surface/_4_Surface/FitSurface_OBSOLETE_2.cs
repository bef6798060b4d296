/*
 * Fits a new surface to an input surface at chosen U and V degrees within a tolerance. An omitted
 * degree is replaced by the input surface's degree. Whether a degree was omitted is judged by
 * whether its input held data, not by its value. Surface.Fit does the fitting. On failure, the
 * input surface passes through unchanged and R is false.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class FitSurface_OBSOLETE_2 : GH_Component
    {

        public FitSurface_OBSOLETE_2() : base("Fit Surface", "FitSrf", "Fit a new surface through an existing surface when possible, without changing the general shape.", "Braravel", "Surface") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Surface", "S", "Surface to fit", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree U", "U", "Degree to fit the surface {u} direction to (if omitted input surface {u} degree is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree V", "V", "Degree to fit the surface {v} direction to (if omitted input surface {v} degree is used)", GH_ParamAccess.item);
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
            //NOTE: Input Surface
            GH_Surface ghGeo = null;
            if (!DA.GetData(0, ref ghGeo) || !ghGeo.IsValid) return;
            Rhino.Geometry.Surface surface = null;
            ghGeo.CastTo(out surface);
            DA.GetData(0, ref surface); //NOTE: datainput

            //GET INPUT
            int inDegU = 0;
            // These reads fill the values. The repeated reads below return the same data and are
            // kept for their success flags.
            DA.GetData(1, ref inDegU);
            int inDegV = 0;
            DA.GetData(2, ref inDegV);
            double inTol = 0.0;
            DA.GetData(3, ref inTol);

            // Set optional input defaults.
            bool inDegUdefault = DA.GetData(1, ref inDegU);
            bool inDegVdefault = DA.GetData(2, ref inDegV);

            if (!inDegUdefault)
            {
                // For example, with U not supplied on a degree-2 surface, the NURBS form's u
                // degree gives inDegU = 2.
                inDegU = surface.ToNurbsSurface().Degree(0);
            }

            if (!inDegVdefault)
            {
                inDegV = surface.ToNurbsSurface().Degree(1);
            }

            //NOTE: Fit Surface
            Surface fitSurfaceV = surface.Fit(inDegU, inDegV, inTol);
            // When Fit yields null, the input surface is output in its place. That makes R, not F,
            // the signal of success.
            bool fbool = false;

            //NOTE: If input surface is fit, return fitted surface, if not return input surface, and false for bool
            if (fitSurfaceV == null)
            {
                fitSurfaceV = surface;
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

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Saved definitions resolve this component by this GUID, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("b68be650-f29c-4876-a0a1-23335430db37");
    }
}
