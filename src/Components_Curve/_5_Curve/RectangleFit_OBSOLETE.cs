using System;
using System.Drawing;

using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.UI;
using Rhino.Display;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Curve._5_Curve
{
    /// <summary>
    /// Fits a rectangle by bounding the points in a plane fitted to them. With hidden exposure the
    /// component still loads in saved definitions under its GUID but is not shown on the toolbar.
    /// </summary>
    public class RectangleFit_OBSOLETE : GH_Component
    {
        public RectangleFit_OBSOLETE()
            : base("Rectangle Fit", "RecFit",
                "Fit a rectangle through a set of points.",
                "Braravel", "Curve")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to fit rectangle through", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("Fit", "F", "Resulting rectangle fit through the point set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pointsIn = new List<Point3d>();
            DA.GetDataList(0, pointsIn);

            Rectangle3d rectangle = new Rectangle3d();
            //If there is only one point, report an error
            if (pointsIn.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle fitting requires atleast two points.");
                return;
            }
            //If there are only two points, duplicate the first point into a third
            else if (pointsIn.Count == 2)
            {
                // The list then holds three points, with the first one twice. The extra copy does
                // not change the bounding box.
                pointsIn.Insert(0, pointsIn[0]);
            }
            //Generate a bounding box of all of the points, rotated relative to a plane computed from the point input
            BoundingBox pointsBbox = BoundingBox.Unset;
            Plane pointsPlane = new Plane();
            Plane.FitPlaneToPoints(pointsIn, out pointsPlane);
            for(int i = 0; i < pointsIn.Count; i++)
            {
                GeometryBase pointGeo = new Rhino.Geometry.Point(pointsIn[i]);
                // This box is measured in the coordinates of the fitted plane, not world
                // coordinates.
                BoundingBox pointBbox = pointGeo.GetBoundingBox(pointsPlane);
                pointsBbox.Union(pointBbox);
            }

            Box preRect = new Box(pointsBbox);
            // Assigning the plane keeps the intervals and places them in the fitted plane, which
            // gives the oriented box.
            preRect.Plane = pointsPlane;

            //If the bounding box is a point, report an error
            if (preRect.X.IsSingleton && preRect.Y.IsSingleton && preRect.Z.IsSingleton)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle fitting requires atleast two points that are not duplicate.");
                return;
            }
            //If the height of the box is zero, then the box is planar and can be converted into a rectangle
            else if (Math.Abs(preRect.Z.Length) < GH_Component.DocumentTolerance())
            {
                Plane recPlane = new Plane(preRect.Center, pointsPlane.XAxis, pointsPlane.YAxis);
                // Interval.Length is negative for a decreasing interval, hence Abs. An X interval
                // of -1 to 3 becomes -2 to 2 about the box center.
                Interval recX = new Interval(-Math.Abs(preRect.X.Length * 0.5), Math.Abs(preRect.X.Length * 0.5));
                Interval recY = new Interval(-Math.Abs(preRect.Y.Length * 0.5), Math.Abs(preRect.Y.Length * 0.5));
                rectangle = new Rectangle3d(recPlane, recX, recY);
                rectangle.Plane = new Plane(recPlane.Origin, recPlane.XAxis, recPlane.YAxis);
            }
            //If the height of the box is not zero, then the box is not planar and will have to be converted into a rectangle
            else
            {
                //Convert the bounding box into a Brep
                Brep preRectBrep = preRect.ToBrep();

                //Compute the planar cross of the Brep on the transformed coordinate system plane
                Curve[] preRectCrvIntersection = null;
                Point3d[] preRectPtIntersection = null;
                // Sectioning the thick box with the fitted plane gives its four-sided outline in
                // that plane.
                Intersection.BrepPlane(preRectBrep, pointsPlane, GH_Component.DocumentTolerance(), out preRectCrvIntersection, out preRectPtIntersection);

                if (preRectCrvIntersection == null || preRectCrvIntersection.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle could not be fit through points.");
                    return;
                }

                //Get the polyline of the planar cross geometry
                Polyline preRectPolyIntersection = new Polyline();
                preRectCrvIntersection[0].TryGetPolyline(out preRectPolyIntersection);

                //Generate the rectangle from the transformed planar cross geometry
                rectangle = new Rectangle3d(pointsPlane, preRectPolyIntersection.PointAt(0), preRectPolyIntersection.PointAt(2));
            }

            //Return resulting rectangle
            DA.SetData(0, rectangle);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfRecFitIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("d5866ce7-3b2e-4a02-a603-63e6d638f968"); }
        }
    }
}
