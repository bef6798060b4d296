using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;

using Rhino.Geometry;

namespace Braravel.Components.Components_Mesh._3_Mesh
{

    /// <summary>
    /// generate planar mesh from rectangle using rectangle parameters, 
    /// note there are conversions of mesh faces into triangles for better domain parameter distribution
    /// </summary>
    public class ParameterRectangleMesh_OBSOLETE: GH_Component
    {
        #region Constructors

        /// <summary> Constructor </summary>
        public ParameterRectangleMesh_OBSOLETE() : base("Parameter Rectangle Mesh","ParamRecMsh",
            "Generate a planar mesh in a rectangle from domain dividing {x} and {y} parameters.",
            "Braravel", "Mesh")
        {
        }

        #endregion

        #region Inputs and outputs

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            var defaultRec = new Rectangle3d(Plane.WorldXY, new Interval(0.0, 10.0), new Interval(0.0, 10.0));

            pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to divide",
                GH_ParamAccess.item, defaultRec);

            pManager.AddNumberParameter("Parameters X", "x",
                "Division parameters along rectangle {x} domain (0.0 = {x}start, 1.0 = {x}end)" + Environment.NewLine + Environment.NewLine + "For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>(){0, 0.25, 0.5, 0.75, 1.0});
            pManager.AddNumberParameter("Parameters Y", "y",
                "Division parameters along rectangle {y} domain (0.0 = {y}start, 1.0 = {y}end)" + Environment.NewLine + Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>(){0, 0.25, 0.5, 0.75, 1.0});

            pManager.AddBooleanParameter("Triangulate", "T",
                "Triangulate the mesh faces",
                GH_ParamAccess.item, false);

            // just to declutter from droping a rectangle into the component and having to delete the rectangle geometry then
            pManager.HideParameter(0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M",
                "Resulting planar mesh from rectangle",
                GH_ParamAccess.item);
        }

        #endregion

        #region Solution

        /// <summary>
        /// Builds a grid with vertices ordered x-major: vertex index = i * yCount + j for x
        /// parameter i and y parameter j.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var rectangle = new Rectangle3d();
            DA.GetData(0, ref rectangle);
            var xParameters = new List<double>();
            DA.GetDataList(1, xParameters);
            var yParameters = new List<double>();
            DA.GetDataList(2, yParameters);
            bool triangles = false;
            DA.GetData(3, ref triangles);

            // rectangles at least have two parameters spanning its opposing sides along its x and y domains
            if (xParameters.Count == 1)
            {
                xParameters.Insert(0, 0.0);
            }

            if (yParameters.Count == 1)
            {
                yParameters.Insert(0, 0.0);
            }

            var mesh = new Mesh();

            // get vertices by rectangle parameters and store
            // get vertices by going throughout {x} parameters and a subset of {y} parameters
            for (int i = 0; i < xParameters.Count; i++)
            {
                for (int j = 0; j < yParameters.Count; j++)
                {
                    mesh.Vertices.Add(rectangle.PointAt(xParameters[i], yParameters[j]));
                }
            }

            // Each face joins vertex i, the same y in the next x column (i + yCount), that
            // vertex's next y, and i + 1; with 5 y values, i = 0 gives face 0, 5, 6, 1.
            for (int i = 0; i < ((xParameters.Count - 1) * yParameters.Count); i++)
            {
                // Skips the last vertex of each column, since i + 1 there would wrap into the next
                // column; e.g. with 5 y values, i = 4, 9, 14 are skipped.
                if ((i + 1) % yParameters.Count != 0)
                {
                    var a = i;
                    var b = i + yParameters.Count;
                    var c = i + (yParameters.Count + 1);
                    var d = i + 1;
                    mesh.Faces.AddFace(a, b, c, d);
                }
            }

            if (triangles)
            {
                mesh.Faces.ConvertQuadsToTriangles();
            }

            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            // Duplicate or equal parameters give zero-area faces and coincident vertices; they are
            // culled and merged here, then normals are computed again for the cleaned mesh.
            mesh.Faces.CullDegenerateFaces();
            mesh.Vertices.CullUnused();
            mesh.Vertices.CombineIdentical(true, true);
            mesh.Normals.ComputeNormals();
            mesh.FaceNormals.ComputeFaceNormals();
            mesh.Compact();

            DA.SetData(0, mesh);
        }

        #endregion

        #region (De)Properties

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.PfParamPlnMshIcon;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid { get; } = new Guid("42988c31-caf8-4284-96cf-adf2a5ea4008");

        /// <summary>
        /// The Exposure property controls where in the panel a component icon
        /// will appear. There are seven possible locations (primary to septenary), each of 
        /// which can be combined with the GH_Exposure.obscure flag, which ensures the component 
        /// will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        #endregion
    }
}
