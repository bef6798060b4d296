/*
 * Returns one straight isocurve across a rectangle at a fractional position. SolveInstance turns
 * the rectangle's four corners into a surface with both domains reset to 0 to 1. The Boolean then
 * chooses which surface parameter stays fixed at t, and the curve runs along the other one.
 */
using System;
using System.Drawing;

using System.Linq;
using System.Data;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.UI;
using Rhino.Display;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Curve._5_Curve
{
    public class ParameterRectangleIsocurve : GH_Component
    {
        public ParameterRectangleIsocurve()
            : base("Parameter Rectangle Isocurve", "ParamRecIso",
                "Generate an isocurve on a rectangle from a domain dividing {x} or {y} parameter.",
                "Braravel", "Curve")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to get isocurve of", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameter", "t", "Isocurve parameter along rectangle (0.0 = Rectangle direction start, 1.0 = Rectangle direction end)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Direction", "D", "If True, get isocurve flowing in the rectangle {x} direction" + Environment.NewLine + "If False, get isocurve flowing in the rectangle {y} direction", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Isocurve", "I", "Resulting isocurve on rectangle", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rectangle3d recIn = new Rectangle3d();
            DA.GetData(0, ref recIn);

            Double t = 0;
            DA.GetData(1, ref t);

            Boolean dir = false;
            DA.GetData(2, ref dir);

            //Create rectangle surface
            NurbsSurface recSrf = NurbsSurface.CreateFromCorners(recIn.Corner(0), recIn.Corner(1), recIn.Corner(2), recIn.Corner(3));
            Interval surfIntervalUV = new Interval(0, 1);
            // Because the domains span 0 to 1, t goes to IsoCurve directly as a fraction of the
            // side it is measured along. For example, 0.25 on a rectangle 4 high lies 1 unit up
            // from the start edge.
            recSrf.SetDomain(0, surfIntervalUV);
            recSrf.SetDomain(1, surfIntervalUV);

            Curve iso = null;
            //IF the direction parameter is true, get isocurve flowing in the {x} direction
            if (dir)
            {
                // Direction 0 holds v at t and varies u, so the curve spans the full x width at
                // fraction t of the y side. The defaults, t 0.5 and True, give the midline
                // parallel to the rectangle x axis.
                iso = recSrf.IsoCurve(0, t);
            }
            //IF the direction parameter is false, get isocurve flowing in the {y} direction
            else
            {
                // Direction 1 holds u at t and varies v, so the curve spans the full y height at
                // fraction t of the x side.
                iso = recSrf.IsoCurve(1, t);
            }

            DA.SetData(0, iso);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfParamRecIsoIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies saved instances of this component by this value, so it must
            // stay fixed and differ from every other component's.
            get { return new Guid("669a639c-2dd5-49dd-9bff-a6515d09f3c7"); }
        }
    }
}
