/*
 * Builds a closed polygon with a given number of corners whose area equals a requested value.
 * SolveInstance treats a non-positive area or a zero factor as an error and raises a side count
 * below 3 to 3 with a warning. It then draws an ellipse with the absolute factors as radii and
 * places corners at equal arc-length steps around it. Finally it closes the polyline, measures its
 * area and scales it uniformly about the plane origin to hit the target. Equal factors give a
 * regular polygon; unequal ones give corners evenly spaced along the ellipse outline rather than
 * at equal angles.
 */
using System;
using System.Drawing;

using System.Collections.Generic;
using System.Linq;
using System.Data;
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
    public class ConstrainedAreaPolygon : GH_Component
    {
        public ConstrainedAreaPolygon()
            : base("Constrained Area Polygon", "ConsAreaPly",
                "Create an irregular or regular polygon the size of a specified area with {x} and {y} proportion factors, centered on a plane.",
                "Braravel", "Curve")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for polygon", GH_ParamAccess.item, Rhino.Geometry.Plane.WorldXY);
            pManager.AddIntegerParameter("Sides", "S", "Number of sides of the polygon", GH_ParamAccess.item, 6);
            pManager.AddNumberParameter("Area", "A", "Area of the polygon", GH_ParamAccess.item, 8);
            pManager.AddNumberParameter("Factor X", "x", "Proportion factor in the plane {x} direction (use the same value for {x} and {y} for regular polygon)", GH_ParamAccess.item, 0.15);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion factor in the plane {y} direction (use the same value for {x} and {y} for regular polygon)", GH_ParamAccess.item, 0.3);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Polygon", "P", "Resulting constrained area polygon", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane polyPlane = new Plane();
            DA.GetData(0, ref polyPlane);

            Int32 polySides = 0;
            DA.GetData(1, ref polySides);

            Double polyArea = 0;
            DA.GetData(2, ref polyArea);

            Double proportionX = 0;
            DA.GetData(3, ref proportionX);

            Double proportionY = 0;
            DA.GetData(4, ref proportionY);

            // The side count is corrected only after both checks pass, so an invalid area or
            // factor reports its error without the side warning.
            if (polyArea <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Area cannot be less than or equal to zero");
            }
            else if (proportionX == 0 || proportionY == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "{x} or {y} proportion factors cannot be zero");
            }
            else
            {
                //Check that the polygon doesn't have less than 3 sides, if it does generate a triangle (3 sides)
                if (polySides < 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polygon cannot have less than 3 sides (triangle), a side count of 3 will be used.");
                    polySides = 3;
                }

                //Ensure {x} and {y} proportion factors are unsigned
                proportionX = Math.Abs(proportionX);
                // Negative factors pass the zero check and become positive here, so a factor's
                // sign never changes the shape.
                proportionY = Math.Abs(proportionY);

                //Generate a base ellipse with radii defined by the proportion factors
                Ellipse baseEllipse = new Ellipse(polyPlane, proportionX, proportionY);

                NurbsCurve baseEllipseCurve = baseEllipse.ToNurbsCurve();

                //Divide the ellipse to get points, then generate a polyline from the resulting divison points
                Point3d[] baseEllipseDivPts = null;
                // On this closed curve, dividing into polySides segments returns polySides points
                // with no repeated end point, which is why the start point has to be appended
                // below.
                Double[] baseEllipseDivParam = baseEllipseCurve.DivideByCount(polySides, true, out baseEllipseDivPts);
                List<Point3d> baseEllipseDivPtsList = baseEllipseDivPts.ToList();
                // Appending the first point again closes the outline; the area computation needs a
                // closed curve.
                baseEllipseDivPtsList.Add(baseEllipseDivPts[0]);
                Polyline basePolyline = new Polyline(baseEllipseDivPtsList);

                NurbsCurve basePolylineCurve = basePolyline.ToNurbsCurve();

                //Compute the area of the polyline
                AreaMassProperties baseCurveArea = AreaMassProperties.Compute(basePolylineCurve);
                Double baseCurveAreaComputed = baseCurveArea.Area;

                //Compute a scale value from the target-defined area and the polyline area
                Double areaScaleValue = polyArea / baseCurveAreaComputed;
                // For example, six sides with both factors 1 give a regular hexagon inscribed in a
                // unit circle, with area about 2.598. Then 8 over that is about 3.08, whose root
                // is about 1.755, so every corner ends up about 1.755 from the plane origin.
                areaScaleValue = Math.Sqrt(areaScaleValue);

                //Scale the polyline up from the plane origin by the computed scale value
                basePolylineCurve.Transform(Transform.Scale(polyPlane, areaScaleValue, areaScaleValue, 0));

                //Return resulting polyline curve
                DA.SetData(0, basePolylineCurve);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfConsAreaPlyIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
        /// <summary>
        /// Grasshopper identifies saved instances of this component by this value, so it must stay
        /// fixed and differ from every other component's.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("f08c5259-aa02-48a9-8a0f-23d2a37b6edc"); }
        }
    }
}
