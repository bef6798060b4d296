using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Braravel.Properties;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime;
using System.Windows.Forms;

namespace Braravel.Components.Components_Point._5_Point
{
    /// <summary>
    /// Finds which edge of a surface lies nearest a point. It uses the surface's closest side in
    /// parameter space and returns the matching edge curve of the surface converted to a Brep.
    /// </summary>
    public class PointSurfaceEdge : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public PointSurfaceEdge()
            : base("Point Surface Edge", "PtSrfEdge",
                "Find the surface edge which is closest to a point.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point to find the closest surface edge to", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to find the closest edge to point of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Edge", "E", "Closest surface edge to the point", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Edge Index", "i", "Index of the closest surface edge", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d point = new Point3d();
            DA.GetData(0, ref point);
            GH_Surface ghSurface = null;
            // Stops before any geometry call when the surface input is missing or invalid.
            if (!DA.GetData(1, ref ghSurface) || !ghSurface.IsValid) return;
            Surface surface = null;
            ghSurface.CastTo(out surface);
            DA.GetData(1, ref surface);
            double u = 0.0;
            double v = 0.0;
            surface.ClosestPoint(point, out u, out v);
            // Closest side is judged from the (u, v) parameters of the closest point on the
            // surface.
            IsoStatus isoStatus = surface.ClosestSide(u, v);
            string isoName = isoStatus.ToString();
            // Maps each side name to an edge index: South 0, East 1, North
            // 2, West 3. Any other status keeps 0.
            int isoEdge = 0;
            if (isoName == "North")
            {
                isoEdge = 2;
            }
            if (isoName == "East")
            {
                isoEdge = 1;
            }
            if (isoName == "South")
            {
                isoEdge = 0;
            }
            if (isoName == "West")
            {
                isoEdge = 3;
            }
            Brep brep = surface.ToBrep();
            // The edge is taken from the trim lying on the closest side, so a seam edge shared
            // by two sides of a closed surface is still found.
            BrepTrim trim = brep.Trims.FirstOrDefault(t => t.IsoStatus == isoStatus && t.Edge != null);
            if (trim == null) return;
            Curve result = trim.Edge.DuplicateCurve();
            DA.SetData(0, result);
            DA.SetData(1, isoEdge);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfPtSrfEdgeIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this ID to match the component in saved definitions.
            get { return new Guid("c072f9f5-7e21-48eb-8e64-be7756a7183b"); }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
    }
}
