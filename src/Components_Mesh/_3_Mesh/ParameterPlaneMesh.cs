using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Braravel.Properties;

namespace Braravel.Components.Components_Mesh._3_Mesh
{
    /// <summary>
    /// GH component: Grasshopper component class.
    /// </summary>
    public class ParameterPlaneMesh : GH_Component
    {
        /// <summary>
        /// Exposure of the component in its panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        /// <summary>
        /// The Guid is used for serialization and should be unquie for each component. Do not copy this Guid to new components. Online GUID generators can be used.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("fe4f006a-55f5-4090-b875-d83a38cdf201"); } }

        /// <summary>
        /// Any icon must be 24 pixels by 24 pixels
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return Braravel.Properties.Resources.PfParamPlnMshIcon; } }

        /// <summary>
        /// Initializes a new instance of the GUI class.
        /// Subcatagory the name(s) of the panel(s) this GH component is to be exposed to.
        /// The last string is the Subcategory the GH component will be added to.
        /// Example with one panel "Mesh", Example with three panels "Mesh", "Triangulation", "New1"
        /// </summary>
        public ParameterPlaneMesh()
            : base("Parameter Plane Mesh", "ParamPlnMsh", "Generate a planar mesh in a rectangle from domain dividing {x} and {y} parameters.", "Braravel", "Mesh") { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // input _ rectangle
            pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to divide as mesh", GH_ParamAccess.item, new Rectangle3d(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10)));

            // input _ parameters
            pManager.AddNumberParameter("Parameters X", "x", "Division parameters along rectangle {x} domain ({x}0.0 = Rectangle start, {x}1.0 = Rectangle end)" + Environment.NewLine + Environment.NewLine + "For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.25, .50, 0.75, 1 });

            // input _ parameters
            pManager.AddNumberParameter("Parameters Y", "y", "Division parameters along rectangle {y} domain ({y}0.0 = Rectangle start, {y}1.0 = Rectangle end)" + Environment.NewLine + Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0, 0.25, .50, 0.75, 1 });

            // input _ boolean for triangulation
            pManager.AddBooleanParameter("Triangulate", "T", "Triangulate the mesh faces", GH_ParamAccess.item, false);

            // hide param
            pManager.HideParameter(0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // output _ meshes
            pManager.AddMeshParameter("Mesh", "M", "Resulting planar mesh from rectangle", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region input

            // rectangle
            Rectangle3d rect = new Rectangle3d();
            DA.GetData(0, ref rect);

            // x parameters
            List<double> parameters_x = new List<double>();
            DA.GetDataList(1, parameters_x);

            // y parameters
            List<double> parameters_y = new List<double>();
            DA.GetDataList(2, parameters_y);

            // boolean
            bool triangulate = false;
            DA.GetData(3, ref triangulate);

            #endregion

            #region add 0 to mesh parameters if count is 1

            // x 0.0 paramater check
            if (parameters_x.Count == 1)
            {
                // A single parameter gets 0.0 put in front so there are at least two divisions and
                // one row of faces; a list of 0.5 becomes {0, 0.5}.
                parameters_x.Insert(0, 0.0);
            }

            // y 0.0 paramater check
            if (parameters_y.Count == 1)
            {
                parameters_y.Insert(0, 0.0);
            }

            #endregion

            #region construct mesh from rectangle

            // create mesh
            Mesh mesh = new Mesh();

            // add vertices in loop
            for (int i = 0; i < parameters_x.Count; i++)
            {
                for (int j = 0; j < parameters_y.Count; j++)
                {
                    // evaluate the points of the rectangle geometry from divided parameters and add to mesh
                    mesh.Vertices.Add(rect.PointAt(parameters_x[i], parameters_y[j]));
                }
            }

            // add faces in loop
            for (int i = 0; i < ((parameters_x.Count - 1) * parameters_y.Count); i++)
            {
                // Index i is the top of a column when (i + 1) is a multiple of yCount; it has no
                // vertex above it in that column, so no face starts there.
                if ((i + 1) % (parameters_y.Count) == 0)
                {
                    continue;
                }
                else
                {
                    int x = (i);
                    // Corners go (x, y) → (x+1, y) → (x+1, y+1) → (x, y+1), e.g. with yCount 5, i
                    // = 0 gives face 0, 5, 6, 1.
                    int y = (i + (parameters_y.Count));
                    int z = (i + (parameters_y.Count + 1));
                    int w = (i + 1);
                    mesh.Faces.AddFace(x, y, z, w);
                }
            }

            #endregion

            #region triangulate

            if (triangulate)
            {
                // Each quad is split into two triangles; the vertices stay the same.
                mesh.Faces.ConvertQuadsToTriangles();
            }

            #endregion

            #region cull/weld/compute/output mesh

            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            // Normals are computed again after culling and combining, because those steps can
            // change vertex indices.
            mesh.Faces.CullDegenerateFaces();
            mesh.Vertices.CullUnused();
            mesh.Vertices.CombineIdentical(true, true);
            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Compact();
            DA.SetData(0, mesh);

            #endregion
        }
    }
}
