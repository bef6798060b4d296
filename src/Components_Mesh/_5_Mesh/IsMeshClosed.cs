using System;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Intersect;

namespace Braravel.Components.Components_Mesh._5_Mesh
{
    /// <summary>
    /// Component to test if a mesh is closed.
    /// </summary>
    public class IsMeshClosed : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the IsMeshClosed class.
        /// </summary>
        public IsMeshClosed()
            : base("Is Mesh Closed", "MshClsd", "Test if a mesh is closed.", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to test if it is closed", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Closed", "C", "True if mesh is closed", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // If no mesh is supplied, the test runs on an empty mesh instead of being skipped.
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            // Vertices are not welded first, so a mesh that is closed in shape but has duplicated
            // seam vertices reports false.
            var closed = mesh.IsClosed;

            DA.SetData(0, closed);

        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfMshClsdIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("309d8b95-77bb-4ed0-be7c-c49bbbd2650c"); }
        }

    }

}
