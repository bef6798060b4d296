/*
 * Grasshopper component that builds a rectangle of a given area whose sides keep the ratio of two
 * proportion factors, centered on a plane. It first builds a rectangle of factor-sized sides
 * around the plane origin. It then scales that rectangle uniformly about the origin by the square
 * root of area divided by the product of the factors. It outputs the rectangle and its two side
 * lengths. Non-positive areas and zero factors stop the solve with an error.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._5_Curve
{
    /// <summary>
    /// ConstrainedAreaRectangle component
    /// </summary>
    public class ConstrainedAreaRectangle : GH_Component
    {
        /// <summary>
        /// ConstrainedAreaRectangle Constructor
        /// </summary>
        public ConstrainedAreaRectangle()
            : base("Constrained Area Rectangle", "ConsAreaRec", "Create a rectangle or square the size of a specified area with {x} and {y} proportion factors, centered on a plane.", "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for rectangle", GH_ParamAccess.item, Plane.WorldXY);
            // Defaults give area 8 with factors 0.15 and 0.3, which yields a 2 by 4 rectangle.
            pManager.AddNumberParameter("Area", "A", "Area of the rectangle", GH_ParamAccess.item, 8);
            pManager.AddNumberParameter("Factor X", "x", "Proportion factor in the plane {x} direction (use the same value for {x} and {y} for square)", GH_ParamAccess.item, 0.15);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion factor in the plane {y} direction (use the same value for {x} and {y} for square)", GH_ParamAccess.item, 0.3);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("Rectangle", "R", "Resulting constrained area rectangle", GH_ParamAccess.item);
            pManager.AddNumberParameter("Dimension X", "X", "Plane {x} dimension of the rectangle", GH_ParamAccess.item);
            pManager.AddNumberParameter("Dimension Y", "Y", "Plane {y} dimension of the rectangle", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Variable
            Plane plane = new Plane();
            double area = 0.0;
            double xFactor = 0.0;
            double yFactor = 0.0;

            //Access data
            DA.GetData(0, ref plane);
            DA.GetData(1, ref area);
            DA.GetData(2, ref xFactor);
            DA.GetData(3, ref yFactor);

            // Zero or negative areas stop here with an error, so no rectangle is output.
            if (area <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Area cannot be less than or equal to zero");
                return;
            }

            // A zero factor would make the factor product zero and the scale division below
            // undefined.
            if (xFactor == 0 || yFactor == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "{x} or {y} proportion factors cannot be zero");
                return;
            }

            // Negative factors are accepted and only their size is used, so -0.15 acts like 0.15.
            xFactor = Math.Abs(xFactor);
            yFactor = Math.Abs(yFactor);

            //Initial rectangle about plane
            Polyline rectPlaneCenter = new Polyline();
            // The corners run counter-clockwise from the lower left, and the first corner is
            // repeated to close the polyline. The first edge lies along x and the second along y.
            rectPlaneCenter.Add(-0.5 * xFactor, -0.5 * yFactor, 0);
            rectPlaneCenter.Add(0.5 * xFactor, -0.5 * yFactor, 0);
            rectPlaneCenter.Add(0.5 * xFactor, 0.5 * yFactor, 0);
            rectPlaneCenter.Add(-0.5 * xFactor, 0.5 * yFactor, 0);
            rectPlaneCenter.Add(-0.5 * xFactor, -0.5 * yFactor, 0);

            // Maps the corners, built as plane coordinates, onto the plane so the rectangle is
            // centered on its origin.
            rectPlaneCenter.Transform(Transform.ChangeBasis(plane, Plane.WorldXY));

            //Scale factor
            double scale = area / (xFactor * yFactor);
            // Area grows with the square of a uniform scale, so the square root is needed. For 8,
            // 0.15 and 0.3: 8 / 0.045 = 177.78, and its square root is 13.333.
            scale = Math.Sqrt(scale);

            // Scaling about the plane keeps the center on the plane origin; the zero factor along
            // the plane normal keeps the corners flat on the plane. With 13.333 the sides become
            // 0.15 × 13.333 = 2 and 0.3 × 13.333 = 4, area 8.
            rectPlaneCenter.Transform(Transform.Scale(plane, scale, scale, 0));

            // Because of the corner order, segment 0 measures the plane x side and segment 1 the
            // plane y side.
            Line[] segs = rectPlaneCenter.GetSegments();
            double x = segs[0].Length;
            double y = segs[1].Length;

            // Built from the closed five-point polyline, so its corners match the scaled ones.
            Rectangle3d rect = Rectangle3d.CreateFromPolyline(rectPlaneCenter);

            DA.SetData(0, rect);
            DA.SetData(1, x);
            DA.SetData(2, y);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfConsAreaRecIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("43037154-9a41-44d8-a1c3-de9817cbd31c"); }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.quinary; } }
    }
}
