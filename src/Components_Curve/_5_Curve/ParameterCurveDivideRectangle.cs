/*
 * Turns a rectangle into a surface with unit domains and extracts straight isocurves at fractional
 * positions to form a grid. SolveInstance builds the surface from the four rectangle corners and
 * resets both domains to 0 to 1. It then turns each y value into a curve running along the
 * rectangle x direction and each x value into a curve running along the y direction. Either list
 * may be empty or left unconnected, which simply leaves the matching output empty; one value in a
 * list gives a single isocurve.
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
    public class ParameterCurveDivideRectangle : GH_Component
    {
        public ParameterCurveDivideRectangle()
            : base("Parameter Curve Divide Rectangle", "ParamCrvDivRec",
                "Generate a grid of curves on a rectangle from domain dividing {x} and {y} parameters, or generate a rectangle isocurve.",
                "Braravel", "Curve")
        {

        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters X", "x", "Division parameters along rectangle {x} domain for curves flowing in the rectangle {y} direction, use one parameter value to make a rectangle isocurve ({x}0.0 = Rectangle start, {y}1.0 = Rectangle end)" + Environment.NewLine + Environment.NewLine + "For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameters Y", "y", "Division parameters along rectangle {y} domain for curves flowing in the rectangle {x} direction, use one parameter value to make a rectangle isocurve ({y}0.0 = Rectangle start, {y}1.0 = Rectangle end)" + Environment.NewLine + Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves X", "X", "Resulting division curves on rectangle flowing in {x} direction", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves Y", "Y", "Resulting division curves on rectangle flowing in {y} direction", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rectangle3d recIn = new Rectangle3d();
            DA.GetData(0, ref recIn);

            List<double> xParams = new List<double>();
            DA.GetDataList(1, xParams);

            List<double> yParams = new List<double>();
            DA.GetDataList(2, yParams);

            //Create rectangle surface
            NurbsSurface recSrf = NurbsSurface.CreateFromCorners(recIn.Corner(0), recIn.Corner(1), recIn.Corner(2), recIn.Corner(3));
            Interval surfIntervalUV = new Interval(0, 1);
            // With both domains at 0 to 1, input values act as fractions of a side. For example,
            // 0.25 on a 10 by 4 rectangle means 2.5 along x or 1 along y.
            recSrf.SetDomain(0, surfIntervalUV);
            recSrf.SetDomain(1, surfIntervalUV);

            List<Curve> crvsFlowingInY = new List<Curve>();
            List<Curve> crvsFlowingInX = new List<Curve>();

            //For each y parameter, generate a curve flowing in the {x} direction
            for (int j = 0; j < yParams.Count; j++)
            {
                // ParameterAt on a 0 to 1 domain returns the value unchanged, so yParams[j]
                // becomes the fixed v. IsoCurve direction 0 holds v and lets u vary, giving a
                // curve across the full x width.
                double crvSrfParamX = recSrf.Domain(1).ParameterAt(yParams[j]);
                Curve isoX = recSrf.IsoCurve(0, crvSrfParamX);
                crvsFlowingInX.Add(isoX);
            }
            //For each x parameter, generate a curve flowing in the {y} direction
            for (int j = 0; j < xParams.Count; j++)
            {
                // Here xParams[j] becomes the fixed u, and direction 1 lets v vary, giving a curve
                // across the full y height.
                double crvSrfParamY = recSrf.Domain(0).ParameterAt(xParams[j]);
                Curve isoY = recSrf.IsoCurve(1, crvSrfParamY);
                crvsFlowingInY.Add(isoY);
            }

            // Output 0, Curves X, is filled from the y parameters and output 1 from the x
            // parameters, because each output is named for the curves' flow direction rather than
            // for the list that placed them.
            DA.SetDataList(0, crvsFlowingInX);
            DA.SetDataList(1, crvsFlowingInY);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfParamCrvDivRecIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("16a07609-615d-47d0-ba98-5a067b9ce39a"); }
        }
    }
}
