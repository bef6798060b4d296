using System;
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
    /// Component to rebuild a mesh.
    /// </summary>
    public class RebuildMesh_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the RebuildMesh class.
        /// </summary>
        public RebuildMesh_OBSOLETE()
            : base("Rebuild Mesh", "RebMsh", "Rebuild a mesh with various operations", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddMeshParameter("Mesh", "M", "Mesh to rebuild", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Rebuild Normals", "R", "Recompute the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Cull Unused", "C", "Remove unused vertices and faces from the mesh", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Identical Combine", "I", "Merge duplicate mesh vertices", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Unify Normals", "U", "Fix inconsistencies in the mesh vertex and face normals", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip Normals", "F", "Reverse the mesh vertex and face normals", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddMeshParameter("Rebuilt", "R", "Resulting rebuilt mesh", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            bool recomputenormals = false;
            DA.GetData(1, ref recomputenormals);

            bool cull = false;
            DA.GetData(2, ref cull);

            bool combineident = false;
            DA.GetData(3, ref combineident);

            bool unify = false;
            DA.GetData(4, ref unify);

            bool flip = false;
            DA.GetData(5, ref flip);

            // The operations run in a fixed order (normals, cull, combine, unify, flip) whatever
            // inputs are set, and each ends by recomputing normals because it can change vertices
            // or winding.
            if (recomputenormals)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (cull)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // Degenerate faces are culled before unused vertices, because removing those faces
                // can leave vertices that no face uses.
                mesh.Faces.CullDegenerateFaces();
                mesh.Vertices.CullUnused();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (combineident)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // The flags passed here are the same ones used for welding in the other mesh
                // components.
                mesh.Vertices.CombineIdentical(true, true);
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (unify)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // Unify runs after combining, so with both enabled the orientation is made
                // consistent across faces that were just welded.
                mesh.UnifyNormals();
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            if (flip)
            {
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                // Flips vertex normals, face normals and face orientation together so that they
                // stay consistent.
                mesh.Flip(true, true, true);
                mesh.Normals.ComputeNormals();
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Compact();
            }

            DA.SetData(0, mesh);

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
                return Braravel.Properties.Resources.PfRebMshIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("e9f33935-7296-428c-9d73-17d717fa55e0"); }
        }

    }

}
