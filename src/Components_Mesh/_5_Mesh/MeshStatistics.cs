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
    /// Component to get mesh statistics.
    /// </summary>
    public class MeshStatistics : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the MeshStatistics class.
        /// </summary>
        public MeshStatistics()
            : base("Mesh Statistics", "MshStats", "Get statistics about a mesh such as vertex count, face count, quad face count, triangle face count, color count, and piece count.", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to get statistics of", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Vertex Count", "V", "Number of mesh vertices", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face Count", "F", "Number of mesh faces", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Quad Face Count", "Q", "Number of quad mesh faces", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Triangle Face Count", "T", "Number of triangle mesh faces", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Color Count", "C", "Number of mesh colors", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Piece Count", "P", "Number of disjoint mesh pieces", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // If no mesh is supplied, the empty mesh reports zero for every count.
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            DA.SetData(0, mesh.Vertices.Count);
            DA.SetData(1, mesh.Faces.Count);
            // Quad and triangle counts always sum to the face count, since every face is one or
            // the other.
            DA.SetData(2, mesh.Faces.QuadCount);
            DA.SetData(3, mesh.Faces.TriangleCount);
            // This is the number of vertex colors, one per colored vertex, not the number of
            // distinct colors; it is 0 when the mesh has none.
            DA.SetData(4, mesh.VertexColors.Count);
            // The piece count is computed from face connectivity, so duplicate unwelded vertices
            // along a seam can split what looks like one piece into several.
            DA.SetData(5, mesh.DisjointMeshCount);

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
                return Braravel.Properties.Resources.PfMshStatsIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("46deafe6-52e4-4071-8522-f56cbe926af9"); }
        }

    }

}
