using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._5_Curve
{
    /// <summary>
    /// RebuildCurve component
    /// </summary>
    public class RebuildCurve_OBSOLETE : GH_Component
    {
        /// <summary>
        /// RebuildCurve Constructor
        /// </summary>
        public RebuildCurve_OBSOLETE()
            : base("Rebuild Curve", "RebCrv", "Rebuild a curve to a given point count, degree, and domain.", "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to rebuild", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count", "P", "Control point count (if omitted input curve control point count is used)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Degree", "D", "Degree of curve (if omitted input curve degree is used)", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "I", "Domain of curve (if omitted input curve domain is used)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("End Tangents", "E", "Preserve the end tangents of the curve", GH_ParamAccess.item, false);

            // Optional inputs let GetData return false when unconnected, so the defaults below
            // apply.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Rebuilt", "R", "Resulting rebuilt curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Variables
            GH_Curve gCrv = null;
            int pCount = 0;
            int dCount = 0;
            Interval domain = new Interval();
            bool endTang = false;

            if (!DA.GetData(0, ref gCrv)) return;
            if (gCrv == null || !gCrv.IsValid) return;
            // Converts the Grasshopper wrapper to a RhinoCommon curve for the rebuild.
            gCrv.CastTo<Curve>(out Curve preCurve);

            //Access data
            DA.GetData(0, ref preCurve);
            DA.GetData(1, ref pCount);
            DA.GetData(2, ref dCount);
            DA.GetData(3, ref domain);
            DA.GetData(4, ref endTang);

            //Default control point count
            if (pCount == 0)
            {
                pCount = preCurve.ToNurbsCurve().Points.Count;
            }

            //Default degree count
            if (dCount == 0)
            {
                dCount = preCurve.ToNurbsCurve().Degree;
            }

            //Rebuild curve
            NurbsCurve rebCurve = preCurve.Rebuild(pCount, dCount, endTang);
            if (rebCurve == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be rebuilt; control point count must be greater than degree.");
                return;
            }

            //Default domain
            if (domain.IsSingleton)
            {
                Interval def = new Interval(preCurve.Domain.T0, preCurve.Domain.T1);
                rebCurve.Domain = def;
            }
            else
            {
                // Reverses a decreasing interval so the assigned domain runs low to high.
                domain.MakeIncreasing();
                Interval revised = new Interval(domain.T0, domain.T1);
                rebCurve.Domain = revised;
            }

            //Set value
            DA.SetData(0, rebCurve);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfRebCrvIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("11150941-3f0d-4106-bdc5-e9615e72a95e"); }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
    }
}
