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
    /// Classifies a point against a mesh using the mesh as given, with no normal unification. Mixed
    /// face directions can therefore flip the reported side from one face to the next.
    /// </summary>
    public class PointMeshSide : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public PointMeshSide()
            : base("Point Mesh Side", "PtMshSide",
                "Find on which side of a mesh a point exists.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point to find on which side of the mesh it is located", GH_ParamAccess.item);
            pManager.AddMeshParameter("Mesh", "M", "Mesh to determine on which side the point is located", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Side", "S", "Side of mesh on which the point was found (-1=Back, 0=On Mesh, 1=Front)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Front", "F", "Boolean indicating whether the point is to the front of the mesh (also true if point is on mesh)", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Back", "B", "Boolean indicating whether the point is to the back of the mesh (also true if point is on mesh)", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Distance between the point and mesh (Negative distance = Back of Mesh, Positive distance = Front of Mesh)", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d pointToCheck = new Point3d();
            DA.GetData(0, ref pointToCheck);
            Mesh meshToCheck = new Mesh();
            DA.GetData(1, ref meshToCheck);
            Point3d closestPtOnMesh = new Point3d();
            Vector3d normalToMeshAtPt = new Vector3d();
            // The normal at the closest point defines a local plane. The signed distance to it
            // gives both the side and the Distance output.
            meshToCheck.ClosestPoint(pointToCheck, out closestPtOnMesh, out normalToMeshAtPt, 0.0);
            Plane plane = new Plane(closestPtOnMesh, normalToMeshAtPt);
            double planeDistance = plane.DistanceTo(pointToCheck);
            int ptSide = 0;
            bool front = false;
            bool back = false;
            // Inside the band of plus or minus the document tolerance the point counts as on the
            // mesh, and then both Front and Back are true.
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
                return Resources.PfPtMshSideIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this ID to match the component in saved definitions.
            get { return new Guid("a30e90ab-b16d-4775-838a-4756d5faa545"); }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
    }
}
