/*
 * Returns a point inside a rectangle at the given x and y values, and the rectangle's normal. The
 * point comes from Rectangle3d.PointAt, with 0 to 1 spanning each side as the input descriptions
 * state, so the defaults of 0.5 give the centre. The normal is the Z axis of the rectangle's
 * plane, so every point of one rectangle gets the same vector.
 */
using System;

// Grasshopper Libraries
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

// Rhino Libraries
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Point._2_Point
{
    public class ParameterPointInRectangle : GH_Component
    {
        #region Constructor
        public ParameterPointInRectangle()
            : base("Parameter Point In Rectangle", "ParamPtInRec", "Locate a point in a rectangle from a domain dividing {x} and {y} parameter.", "Braravel", "Point")
        {
        }
        #endregion

        #region GH_Component Methods
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to locate point in", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter X", "x", "Parameter along rectangle {x} domain ({x}0.0 = Rectangle start, {x}1.0 = Rectangle end)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Parameter Y", "y", "Parameter along rectangle {y} domain ({y}0.0 = Rectangle start, {y}1.0 = Rectangle end)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Resulting point in rectangle", GH_ParamAccess.item);
            pManager.AddVectorParameter("Normal", "N", "Resulting rectangle normal vector at point", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // declare variables
            Rectangle3d R = new Rectangle3d();
            double x = new double();
            double y = new double();

            // collect input
            DA.GetData(0, ref R);
            DA.GetData(1, ref x);
            DA.GetData(2, ref y);

            // process script
            Point3d pt = R.PointAt(x, y);
            // The normal comes from the plane and not from the point, so it stays the same for any
            // x and y.
            Vector3d nrml = R.Plane.ZAxis;

            // set output
            DA.SetData(0, pt);
            DA.SetData(1, nrml);
        }
        #endregion

        #region GH_Component Properties
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            { return Properties.Resources.PfParamPtInRecIcon; }
        }

        /// <summary>
        /// Gets the exposure of the component.
        /// </summary>
        public override GH_Exposure Exposure
        { get { return GH_Exposure.secondary; } }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("85998482-3abf-4a19-a302-f5246d76a997"); }
        }
        #endregion
    }
}
