/*
 * Builds a planar ellipse whose enclosed area equals a requested value, and uses the two factors
 * only to set the ratio of its radii. SolveInstance reads the plane, area and factors. If the area
 * is not positive or either factor is zero, it reports an error and writes no output. Otherwise it
 * draws an ellipse with the absolute factors as radii, measures that ellipse's area, and scales it
 * uniformly about the plane origin so the area lands on the target. Equal factors therefore give a
 * circle.
 */
using System;
using System.Drawing;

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
    public class ConstrainedAreaEllipse : GH_Component
    {
        public ConstrainedAreaEllipse()
            : base("Constrained Area Ellipse", "ConsAreaEli",
                "Create an ellipse or circle the size of a specified area with {x} and {y} proportion factors, centered on a plane.",
                "Braravel", "Curve")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for ellipse", GH_ParamAccess.item, Rhino.Geometry.Plane.WorldXY);
            pManager.AddNumberParameter("Area", "A", "Area of the ellipse", GH_ParamAccess.item, 8);
            pManager.AddNumberParameter("Factor X", "x", "Proportion factor in the plane {x} direction (use the same value for {x} and {y} for circle)", GH_ParamAccess.item, 0.15);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion factor in the plane {y} direction (use the same value for {x} and {y} for circle)", GH_ParamAccess.item, 0.3);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Ellipse", "E", "Resulting constrained area ellipse", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane polyPlane = new Plane();
            DA.GetData(0, ref polyPlane);

            Double polyArea = 0;
            DA.GetData(1, ref polyArea);

            Double proportionX = 0;
            DA.GetData(2, ref proportionX);

            Double proportionY = 0;
            DA.GetData(3, ref proportionY);

            // Only the first failing check is reported, and neither error branch calls SetData, so
            // the output stays empty for that solution.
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
                //Ensure {x} and {y} proportion factors are unsigned
                proportionX = Math.Abs(proportionX);
                // Negative factors pass the zero check and become positive here, so a factor's
                // sign never changes the shape.
                proportionY = Math.Abs(proportionY);

                //Generate a base ellipse with radii defined by the proportion factors
                Ellipse baseEllipse = new Ellipse(polyPlane, proportionX, proportionY);
                NurbsCurve baseEllipseCurve = baseEllipse.ToNurbsCurve();

                //Compute the area of the ellipse
                AreaMassProperties baseCurveArea = AreaMassProperties.Compute(baseEllipseCurve);
                Double baseCurveAreaComputed = baseCurveArea.Area;

                //Compute a scale value from the target-defined area and the ellipse area
                Double areaScaleValue = polyArea / baseCurveAreaComputed;
                // A uniform scale by s multiplies area by s squared, so s is the square root of
                // target over measured area. With the defaults 0.15 and 0.3, the base area is pi
                // times 0.045, about 0.1414. Then 8 divided by that is about 56.6, whose root is
                // about 7.52. The radii become about 1.13 and 2.26, and pi times their product is
                // 8.
                areaScaleValue = Math.Sqrt(areaScaleValue);

                //Scale the ellipse up from the plane origin by the computed scale value
                baseEllipseCurve.Transform(Transform.Scale(polyPlane, areaScaleValue, areaScaleValue, 0));

                //Return resulting ellipse curve
                DA.SetData(0, baseEllipseCurve);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfConsAreaEliIcon;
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
            get { return new Guid("a88e2151-6eda-4e31-bb9c-3306bd473c14"); }
        }
    }
}
