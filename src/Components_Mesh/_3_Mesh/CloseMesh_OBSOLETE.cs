using System;
using Rhino;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Intersect;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    /// <summary>
    /// Component to close an open mesh.
    /// </summary>
    public class CloseMesh_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the CloseMesh_OBSOLETE class.
        /// </summary>
        public CloseMesh_OBSOLETE()
            : base("Close Mesh", "ClsMsh", "Close an open mesh by filling its openings with new mesh faces, if mesh is already closed it will output with no change.", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to close", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Quadrangulate", "Q", "Make quad mesh faces where possible", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Closed", "C", "Resulting closed mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Result Boolean", "R", "True if open mesh was closed, False if mesh did not close or already was closed", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Starts from an empty mesh so that a failed read still leaves a non-null object;
            // nothing here returns early when the input is missing.
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            // The local default is false, but the registered input default on the Quadrangulate
            // parameter is true, so an unconnected input still yields true.
            bool quad = false;
            DA.GetData(1, ref quad);

            // Vertex and face normals are computed before and after merging and unifying, because
            // CombineIdentical and UnifyNormals change the vertex list and face winding, and stale
            // normals would not match the new topology.
            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            // Merging coincident vertices first joins faces that only touch at duplicated points,
            // so IsClosed and GetNakedEdges see the real openings rather than seams.
            mesh.Vertices.CombineIdentical(true, true);
            mesh.UnifyNormals();
            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();

            bool isclosed = false;

            if (!mesh.IsClosed)
            {

                // Each naked edge loop comes back as one polyline, so a mesh with three holes
                // gives three polylines and three patches.
                Polyline[] pline = mesh.GetNakedEdges();

                for (int i = 0; i < pline.Length; i++)
                {

                    // CreateFromClosedPolyline returns null when a loop cannot be triangulated;
                    // that hole is reported and skipped, and the other holes are still filled.
                    var segmesh = Mesh.CreateFromClosedPolyline(pline[i]);

                    if (segmesh == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh hole could not be filled.");
                        continue;
                    }
       
                    if (quad)
                    {
                        // Two degrees is the angle tolerance for merging triangle pairs, and 0.875
                        // is the ratio passed as the second limit on which pairs may become quads.
                        segmesh.Faces.ConvertTrianglesToQuads(2 * (RhinoMath.ToRadians(1)), 0.875);
                    }

                    // Appended patches share positions with the border but not vertex indices, so
                    // the CombineIdentical below is what welds them to the mesh.
                    mesh.Append(segmesh);

                }

                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Vertices.CombineIdentical(true, true);
                mesh.UnifyNormals();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();


                // Filling can still leave the mesh open, for example when a hole was skipped
                // above, so the result is checked again instead of assumed.
                if (mesh.IsClosed == false)
                {

                    isclosed = false;

                } else
                {

                    isclosed = true;

                }

            }
            else
            {

                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh is already closed.");
                // The R output is false here even though the mesh is closed, since it reports
                // whether this component closed it.
                isclosed = false;

            }

            DA.SetData(0, mesh);
            DA.SetData(1, isclosed);

        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfClsMshIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("9996f571-8b60-4a08-af8b-c662b6f2834d"); }
        }

    }

}
