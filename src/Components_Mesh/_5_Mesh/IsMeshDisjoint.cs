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
    /// Component to test if a mesh has disjoint pieces.
    /// </summary>
    public class IsMeshDisjoint : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the IsMeshDisjoint class.
        /// </summary>
        public IsMeshDisjoint()
            : base("Is Mesh Disjoint", "MshDisjn", "Test if a mesh has disjoint pieces.", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to test if it has disjoint pieces", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Disjoint", "D", "True if mesh has disjoint pieces" + Environment.NewLine + Environment.NewLine + "To extract each disjoint piece as a separate mesh use the input mesh with Grasshopper's Disjoint Mesh component.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Amount", "A", "Amount of disjoint mesh pieces", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // If no mesh is supplied, the empty mesh gives a count of 0 and Disjoint false.
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            var count = mesh.DisjointMeshCount;

            var disjoint = false;

            // One piece counts as connected, so only counts of 2 or more are disjoint.
            if (count > 1)
            {

                disjoint = true;

            }

            DA.SetData(0, disjoint);
            // The count is output even when it is 0 or 1, so it can be used apart from the
            // Disjoint flag.
            DA.SetData(1, count);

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
                return Braravel.Properties.Resources.PfMshDisjntIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("d87e91ad-ea5f-41f1-9c9d-64ffb10c02d6"); }
        }

    }

}
