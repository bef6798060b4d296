/*
 * Reads one Brep and reports on a single Boolean output whether RhinoCommon counts it as solid,
 * that is closed, by returning its IsSolid property unchanged; nothing else is computed.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._5_Surface
{
    public class IsPolysurfaceClosed : GH_Component
    {
        public IsPolysurfaceClosed()
            : base("Is Polysurface Closed", "PsrfClsd",
            "Test if a polysurface (Brep) is closed.",
            "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("Polysurface", "Ps", "Polysurface (Brep) to test if it is closed", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Closed", "C", "True if polysurface (Brep) is closed", GH_ParamAccess.item);
        }

        /// <summary>
        /// The local starts as an empty Brep so that a reference exists before GetData fills it; if
        /// no Brep is read, the IsSolid test runs on that empty Brep instead.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            Rhino.Geometry.Brep ps = new Rhino.Geometry.Brep();

            DA.GetData<Rhino.Geometry.Brep>(0, ref ps);

            //Process
            bool cls = ps.IsSolid;

            //Output
            DA.SetData(0, cls);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfPsrfClsdIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }

        /// <summary>
        /// Grasshopper uses this GUID to find the component in saved definitions, so it has to stay
        /// fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("d367ca23-02ad-4878-8286-293a2afb8a28"); }
        }
    }
}
