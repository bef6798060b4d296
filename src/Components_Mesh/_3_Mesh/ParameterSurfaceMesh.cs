using System;
using System.Collections.Generic;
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
    /// Component to make a mesh from surface division paramters.
    /// </summary>
    public class ParameterSurfaceMesh : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the ParameterSurfaceMesh class.
        /// </summary>
        public ParameterSurfaceMesh()
            : base("Parameter Surface Mesh", "ParamSrfMsh", "Generate a mesh on a surface from domain dividing {u} and {v} parameters.", "Braravel", "Mesh")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddSurfaceParameter("Surface", "S", "Surface to divide as mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain ({u}0.0 = Surface start, {u}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine
                + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, 
                new List<double>() { 
                    0.0,0.25,0.50,0.75,1.0
                });
            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain ({v}0.0 = Surface start, {v}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine
                + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list,
                new List<double>() { 
                    0.0,0.25,0.50,0.75,1.0
                });
            pManager.AddBooleanParameter("Triangulate", "T", "Triangulate the mesh faces", GH_ParamAccess.item, false);

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddMeshParameter("Mesh", "M", "Resulting mesh from surface", GH_ParamAccess.item);

        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            GH_Surface surface = default(GH_Surface);
            if (!DA.GetData(0, ref surface)) { return; }
            if (!surface.IsValid) { return; }

            Surface s = null;
            surface.CastTo(out s);

            // The surface is read again here, replacing the cast result with Grasshopper's own
            // conversion of the same input.
            DA.GetData(0, ref s);

            List<double> u = new List<double>();
            DA.GetDataList(1, u);

            List<double> v = new List<double>();
            DA.GetDataList(2, v);

            bool tri = false;
            DA.GetData(3, ref tri);

            // A single parameter cannot form a row of faces, so 0 is added in front; an input of
            // {0.5} becomes {0, 0.5}.
            if (u.Count == 1)
            {
                u.Insert(0, 0);
            }

            if (v.Count == 1)
            {
                v.Insert(0, 0);
            }

            // Reparameterising both directions to 0 to 1 makes the inputs fractions of the
            // surface; the domain is changed on a copy so the surface read from the input is kept.
            Interval dom = new Interval(0,1);
            s = (Surface)s.Duplicate();
            s.SetDomain(0, dom);
            s.SetDomain(1, dom);

            Mesh mesh = new Mesh();

            // Vertices are stored u-major, so the vertex at (i, j) has index i * v.Count + j; with
            // 5 v values, (2, 3) is index 13.
            for (int i = 0; i < u.Count; i++)
            {

                for (int j = 0; j < v.Count; j++)
                {

                    mesh.Vertices.Add(s.PointAt(u[i], v[j]));

                }

            }

            // Each of the first u.Count - 1 rows of vertices starts one row of faces.
            for (int i = 0; i < (u.Count - 1) * (v.Count); i++)
            {

                // The last vertex of each row has no neighbour in the next column, so it starts no
                // face; with 5 v values, indices 4, 9, 14 and so on are skipped.
                if ((i + 1) % (v.Count) == 0)
                {
                   
                } else
                {

                    // The corners go i, next row, next row plus one, then back, so the corners of
                    // each face are visited in one consistent winding order.
                    var p1 = i;
                    var p2 = i + (v.Count);
                    var p3 = i + (v.Count + 1);
                    var p4 = i + (1);

                    mesh.Faces.AddFace(p1, p2, p3, p4);

                }

            }

            if (tri)
            {
                mesh.Faces.ConvertQuadsToTriangles();
            }

            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            // Repeated or unordered parameters make zero-area faces, which are culled here
            // together with any vertices they leave unused.
            mesh.Faces.CullDegenerateFaces();
            mesh.Vertices.CullUnused();
            // Welding joins the coincident vertices produced at a closed or collapsed edge of the
            // surface.
            mesh.Vertices.CombineIdentical(true, true);
            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Compact();

            DA.SetData(0, mesh);

        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfParamMshDivSrfIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("55a3569d-d949-48eb-9d5f-a338abe2463a"); }
        }

    }

}
