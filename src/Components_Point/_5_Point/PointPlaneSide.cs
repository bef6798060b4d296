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
    /// Classifies a point against a plane by the signed distance along the plane's normal.
    /// </summary>
    public class PointPlaneSide : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public PointPlaneSide()
            : base("Point Plane Side", "PtPlnSide",
                "Find on which side of a plane a point exists.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point to find on which side of the plane it is located", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to determine on which side the point is located", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Side", "S", "Side of plane on which the point was found (-1=Back, 0=On Plane, 1=Front)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Front", "F", "Boolean indicating whether the point is to the front of the plane (also true if point is on plane)",GH_ParamAccess.item);
            pManager.AddBooleanParameter("Back", "B", "Boolean indicating whether the point is to the back of the plane (also true if point is on plane)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance between the point and plane (Negative distance = Back of Plane, Positive distance = Front of Plane)", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d pointToCheck = new Point3d();
            DA.GetData(0, ref pointToCheck);
            Plane planeToCheck = new Plane();
            DA.GetData(1, ref planeToCheck);
            // The distance is signed: positive on the side the normal points to, negative behind
            // the plane.
            double planeDistance = planeToCheck.DistanceTo(pointToCheck);
            int ptSide = 0;
            bool front = false;
            bool back = false;
            // Inside the band of plus or minus the document tolerance the point counts as on the
            // plane, and then both Front and Back are true. For example, with a tolerance of 0.01
            // a distance of -0.005 gives Side 0.
            if ((planeDistance <= GH_Component.DocumentTolerance() && (planeDistance >= -GH_Component.DocumentTolerance())))
            {
                ptSide = 0;
                front = true;
                back = true;
            }
            else if (planeDistance > GH_Component.DocumentTolerance())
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
            DA.SetData(3, planeDistance);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfPtPlnSideIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this ID to match the component in saved definitions.
            get { return new Guid("4cdb6c3f-eb63-4e50-9070-0e7f6b161936"); }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
    }
}
