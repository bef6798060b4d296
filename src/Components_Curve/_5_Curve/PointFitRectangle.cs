/*
 * Fits a rectangle to a list of points: it fits a plane, measures every point's extents in that
 * plane's coordinates, and places a box with those extents on the plane. When the box is flat
 * within document tolerance, the rectangle is built directly from the box's X and Y sizes around
 * its center. Otherwise the box is cut by the fit plane and the section outline gives opposite
 * corners. A single point, all-coincident points or a failed section each produce an error message
 * and no rectangle.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._5_Curve
{
    /// <summary>
    /// Fit a rectangle through a set of points
    /// </summary>
    public class PointFitRectangle : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the PointFitRectangle class.
        /// </summary>
        public PointFitRectangle() : base("Point Fit Rectangle", "PtFitRec", "Fit a rectangle through a set of points.", "Braravel", "Curve") { }

        /// <summary>
        /// Input panel
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to fit rectangle through", GH_ParamAccess.list);
        }

        /// <summary>
        /// Output panel
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("Fit", "F", "Resulting rectangle fit through the point set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            List<Point3d> input_pts = new List<Point3d>();
            DA.GetDataList(0, input_pts);
            Rectangle3d out_rect = new Rectangle3d();

            if (input_pts.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle fitting requires atleast two points.");
                return;
            }

            // Two points are padded to three by repeating the first at the front before the plane
            // fit; the duplicate cannot change the extents measured below.
            if (input_pts.Count == 2)
            {
                input_pts.Insert(0, input_pts[0]);
            }

            //Algorithm
            //Fit a plane through all points
            BoundingBox base_box = BoundingBox.Unset;
            Plane base_plane = new Plane();
            Plane.FitPlaneToPoints(input_pts, out base_plane);

            //Measure distances from points to plane on plane coordinates for bounding box
            for (int i = 0; i < input_pts.Count; i++)
            {
                GeometryBase pt_dist = new Point(input_pts[i]);
                // A box taken in base_plane's coordinates, so after the loop base_box spans the
                // minimum and maximum plane X, Y and Z of all points.
                BoundingBox bb = pt_dist.GetBoundingBox(base_plane);

                base_box.Union(bb);
            }
            //Orient the box on the fit plane
            Box minBox = new Box(base_box);
            // new Box places the intervals on world XY, and replacing the plane reinterprets the
            // same intervals along the fit plane's axes, moving the box around the points.
            minBox.Plane = base_plane;

            //Avoid unwanted errors from no points, point, or line check
            if ((minBox.X.IsSingleton == true) && (minBox.Y.IsSingleton == true) && (minBox.Z.IsSingleton == true))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle fitting requires atleast two points that are not duplicate.");
            }
            else
            {
                // A Z extent below tolerance means the points lie in the fit plane, so the box's X
                // and Y extents are the rectangle itself.
                if (Math.Abs(minBox.Z.Length) < GH_Component.DocumentTolerance())
                {
                    Plane rect_plane = new Plane(minBox.Center, base_plane.XAxis, base_plane.YAxis);
                    // Centered on zero because the plane origin is the box center: a box 4 long in
                    // X and 2 in Y gives -2 to 2 and -1 to 1; Abs covers intervals that run
                    // backwards.
                    Interval intx = new Interval(-Math.Abs(minBox.X.Length * 0.5), Math.Abs(minBox.X.Length * 0.5));
                    Interval inty = new Interval(-Math.Abs(minBox.Y.Length * 0.5), Math.Abs(minBox.Y.Length * 0.5));
                    out_rect = new Rectangle3d(rect_plane, intx, inty);
                    out_rect.Plane = new Plane(rect_plane.Origin, rect_plane.XAxis, rect_plane.YAxis);
                }
                else
                {
                    //Intersect the box with the base plane to get the rectangle outline
                    Brep def_plane_box = minBox.ToBrep();
                    Curve[] rect_isect;
                    Point3d[] rect_pts;

                    // Points off the plane give the box thickness, and the fit plane's section
                    // through it is used as the rectangle outline.
                    Rhino.Geometry.Intersect.Intersection.BrepPlane(def_plane_box, base_plane, GH_Component.DocumentTolerance(), out rect_isect, out rect_pts);

                    if ((rect_isect == null) || (rect_isect.Length == 0))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle could not be fit through points.");
                        return;
                    }
                    else
                    {
                        Polyline outPl = new Polyline();
                        rect_isect[0].TryGetPolyline(out outPl);
                        // Points 0 and 2 of the section polyline are taken as opposite corners
                        // spanning the rectangle on base_plane.
                        out_rect = new Rectangle3d(base_plane, outPl.PointAt(0), outPl.PointAt(2));
                    }
                }
                DA.SetData(0, out_rect);
            }
        }

        /// <summary>
        /// Specific properties
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfRecFitIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("63dea32d-ef17-4b1a-bee9-1cff2e39e85a"); }
        }
    }
}
