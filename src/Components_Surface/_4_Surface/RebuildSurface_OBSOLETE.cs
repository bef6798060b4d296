/*
 * A hidden Grasshopper component that rebuilds a surface as a NURBS surface with a chosen
 * control-point count and degree in each direction, then sets its u and v domains. Each omitted or
 * zero count or degree falls back to the value from the input surface's NURBS form. Each omitted
 * or single-valued domain falls back to the input surface's own domain. A failed rebuild gives an
 * error and no output.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._4_Surface
{
    public class RebuildSurface_OBSOLETE: GH_Component
    {
        #region Name and Ribbon Layout

        public RebuildSurface_OBSOLETE()
            : base("Rebuild Surface", "RebSrf", "Rebuild a surface to a given point count, degree, and domain in the {u} and {v} directions.", "Braravel", "Surface")
        {
        }

        #endregion Name and Ribbon Layout

        #region Input and output

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to rebuild", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count U", "uP", "Control point count {u} direction (if omitted input surface {u} control point count is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count V", "vP", "Control point count {v} direction (if omitted input surface {v} control point count is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree U", "uD", "Degree of surface {u} direction (if omitted input surface {u} degree is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree V", "vD", "Degree of surface {v} direction (if omitted input surface {v} degree is used)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain U", "uI", "Domain of surface {u} direction (if omitted input surface {u} domain is used)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain V", "vI", "Domain of surface {v} direction (if omitted input surface {v} domain is used)", GH_ParamAccess.item);
            // Only the surface is required; inputs 1 to 6 may stay empty and keep the zero or
            // default values that SolveInstance starts them with.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Rebuilt", "R", "Resulting rebuilt surface" + Environment.NewLine + Environment.NewLine + "To include surface trims use this surface as the target input with Grasshopper's Retrim or Copy Trim components.", GH_ParamAccess.item);
        }

        #endregion Input and output

        #region Processing

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Check Input
            GH_Surface ghSrf = new GH_Surface();
            if (!DA.GetData(0, ref ghSrf)) return; if (!ghSrf.IsValid) { return; }
            Surface srf = null;
            ghSrf.CastTo(out srf);

            DA.GetData(0, ref srf);
            int uPoints = 0;
            DA.GetData(1, ref uPoints);
            int vPoints = 0;
            DA.GetData(2, ref vPoints);
            int uDegree = 0;
            DA.GetData(3, ref uDegree);
            int vDegree = 0;
            DA.GetData(4, ref vDegree);
            Interval uDomain = new Interval();
            DA.GetData(5, ref uDomain);
            Interval vDomain = new Interval();
            DA.GetData(6, ref vDomain);

            //Get the surface original values
            //Check domain
            if(uPoints == 0)
            {
                // Zero stands for omitted, so an explicit 0 also falls back. Each fallback
                // converts the surface to NURBS again to read the count or degree.
                uPoints = srf.ToNurbsSurface().Points.CountU;
            }
            if(vPoints == 0)
            {
                vPoints = srf.ToNurbsSurface().Points.CountV;
            }
            if(uDegree == 0)
            {
                uDegree = srf.ToNurbsSurface().Degree(0);
            }
            if(vDegree == 0)
            {
                vDegree = srf.ToNurbsSurface().Degree(1);
            }
            //Make the input
            NurbsSurface srfOut = srf.Rebuild(uDegree, vDegree, uPoints, vPoints);
            // Rebuild returns null when it cannot build the surface; for example, degree 3 with
            // only 3 points in a direction ends the solve here with no output.
            if (srfOut == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The surface could not be rebuilt; each point count has to be larger than its degree.");
                return;
            }

            //Set the domain
            if (uDomain.IsSingleton)
            {
                // A default Interval runs from 0 to 0 and is therefore singleton, so an omitted
                // domain lands here; a supplied interval with equal ends does the same.
                Interval uDomainCurrent = new Interval(srf.Domain(0).T0, srf.Domain(0).T1);
                srfOut.SetDomain(0, uDomainCurrent);
            }
            else
            {
                // A decreasing interval such as 5 to 1 is turned into 1 to 5 before it is applied.
                uDomain.MakeIncreasing();
                Interval uDomainInc = new Interval(uDomain.T0, uDomain.T1);
                srfOut.SetDomain(0, uDomainInc);
            }
            if (vDomain.IsSingleton)
            {
                Interval vDomainCurrent = new Interval(srf.Domain(1).T0, srf.Domain(1).T1);
                srfOut.SetDomain(1, vDomainCurrent);
            }
            else
            {
                vDomain.MakeIncreasing();
                Interval vDomainInc = new Interval(vDomain.T0, vDomain.T1);
                srfOut.SetDomain(1, vDomainInc);
            }

            DA.SetData(0, srfOut);
        }
        #endregion Processing

        #region (De)Serialization

        #endregion (De)Serialization

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfRebSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar, while the fixed GUID below still lets
            // documents that already contain it load.
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("b38cd3a8-aaae-4b01-93b7-df8a316106e2"); }
        }
    }
}
