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
using System.Windows.Forms;

namespace Braravel.Components.Components_Point._5_Point
{
    /// <summary>
    /// Classifies a point against a surface using the surface frame at the closest point as a local
    /// plane.
    /// </summary>
    public class PointSurfaceSide : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public PointSurfaceSide()
            : base("Point Surface Side", "PtSrfSide",
                "Find on which side of a surface a point exists.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point to find on which side of the surface it is located", GH_ParamAccess.item);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to determine on which side the point is located", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Side", "S", "Side of surface on which the point was found (-1=Back, 0=On Surface, 1=Front)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Front", "F", "Boolean indicating whether the point is to the front of the surface (also true if point is on surface)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Back", "B", "Boolean indicating whether the point is to the back of the surface (also true if point is on surface)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance between the point and surface (Negative distance = Back of Surface, Positive distance = Front of Surface)", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d pointToCheck = new Point3d();
            DA.GetData(0, ref pointToCheck);
            GH_Surface ghSurface = null;
            // Stops before any geometry call when the surface input is missing or invalid.
            if (!DA.GetData(1, ref ghSurface) || !ghSurface.IsValid) return;
            Surface surfaceToCheck = null;
            ghSurface.CastTo(out surfaceToCheck);
            DA.GetData(1, ref surfaceToCheck);
            double u = 0.0;
            double v = 0.0;
            surfaceToCheck.ClosestPoint(pointToCheck, out u, out v);
            Plane uvPlane;
            // The frame's normal follows the surface normal at (u, v), so front is the side the
            // surface normal points to.
            surfaceToCheck.FrameAt(u, v, out uvPlane);
            // This is the distance to the tangent plane at the closest point, so on a curved
            // surface it is measured along that local normal only.
            double uvPlaneDistance = uvPlane.DistanceTo(pointToCheck);
            int ptSide = 0;
            bool front = false;
            bool back = false;
            // Inside the band of plus or minus the document tolerance the point counts as on the
            // surface, and then both Front and Back are true.
            if ((uvPlaneDistance <= GH_Component.DocumentTolerance() && 
                (uvPlaneDistance >= -GH_Component.DocumentTolerance())))
            {
                ptSide = 0;
                front = true;
                back = true;
            }
            else if (uvPlaneDistance > GH_Component.DocumentTolerance())
            {
                ptSide = 1;
                front = true;
                back = false;
            }
            else
            {
                ptSide = -1;
                front = false;
                back = true;
            }
            DA.SetData(0, ptSide);
            DA.SetData(1, front);
            DA.SetData(2, back);
            DA.SetData(3, uvPlaneDistance);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfPtSrfSideIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this ID to match the component in saved definitions.
            get { return new Guid("07322b3a-a808-47de-a7d9-2a6c1aed3f40"); }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
    }
}
