/*
 * Fills the inside of a pipe-like surface with a chain of twisted boxes. SolveInstance can
 * transpose the surface first, then sets both of its domains to 0..1 and extracts four iso-curves
 * that run in the u direction at the v values V1 to V4. Each consecutive pair of u values cuts one
 * box out of those four curves, so N u values yield N-1 boxes. Corners 0-3 lie on the V2 and V3
 * curves and corners 4-7 on the V1 and V4 curves. The Weighted flag only chooses between
 * arc-length and raw-parameter evaluation along the curves.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Types;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxPipe : GH_Component
    {

        public TwistedBoxPipe()
          : base("Twisted Box Pipe", "TBoxPipe",
            "Create connected twisted boxes along the inside of a pipe-like surface from domain dividing parameters.",
            "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Pipe-like surface to create twisted boxes along the inside of", GH_ParamAccess.item);
            // The default list is 16 evenly spaced values from 0 to 1, which gives 15 boxes.
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along pipe-like surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.066667, 0.133333, 0.200000, 0.266667, 0.333333, 0.400000, 0.466667, 0.533333, 0.600000, 0.666667, 0.733333, 0.800000, 0.866667, 0.933333, 1 });
            // The defaults for V1 to V4 are 0, 0.25, 0.5 and 0.75, which place the four iso-curves
            // a quarter of the v domain apart.
            pManager.AddNumberParameter("Parameter V1", "v¹", "Division parameter along pipe-like surface {v} domain that the first and fifth corners of the twisted boxes are on" + System.Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameter should be between 0 and 1 and be the lowest number of the {v} parameters", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Parameter V2", "v²", "Division parameter along pipe-like surface {v} domain that the second and sixth corners of the twisted boxes are on" + System.Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameter should be between 0 and 1 and be a larger number than parameter {v1} but a lower number than parameter {v3}", GH_ParamAccess.item, 0.25);
            pManager.AddNumberParameter("Parameter V3", "v³", "Division parameter along pipe-like surface {v} domain that the third and seventh corners of the twisted boxes are on" + System.Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameter should be between 0 and 1 and be a larger number than parameter {v2} but a lower number than parameter {v4}", GH_ParamAccess.item, 0.50);
            pManager.AddNumberParameter("Parameter V4", "v⁴", "Division parameter along pipe-like surface {v} domain that the fourth and eigth corners of the twisted boxes are on" + System.Environment.NewLine + "(0.0 = {v}start, 1.0 = {v}end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameter should be between 0 and 1 and be the largest number of the {v} parameters", GH_ParamAccess.item, 0.75);
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {u} distribution is weighted by the input pipe-like surface curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Flip", "F", "Flip the twisted box flow if they are not flowing in the correct direction along the the inside of the pipe-like surface", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_LayeredGeometry = new Parameter_TwistedBox();
            pManager.AddParameter(param_LayeredGeometry, "Twisted Boxes", "TB", "Resulting twisted boxes along the inside of the pipe-like surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface gH_Surface = null;
            // Stops with no output when the surface input is missing or invalid.
            if (!DA.GetData(0, ref gH_Surface) || !gH_Surface.IsValid)
            {
                return;
            }

            Surface surface = null;
            gH_Surface.CastTo<Surface>(out surface);
            DA.GetData(0, ref surface);

            List<double> param_U = new List<double>();
            DA.GetDataList(1, param_U);

            double param_V1 =0;
            DA.GetData(2, ref param_V1);

            double param_V2 = 0;
            DA.GetData(3, ref param_V2);

            double param_V3 = 0;
            DA.GetData(4, ref param_V3);

            double param_V4 = 0;
            DA.GetData(5, ref param_V4);

            bool bool_Weighted = false;
            DA.GetData(6, ref bool_Weighted);

            bool bool_Flip = false;
            DA.GetData(7, ref bool_Flip);

            List<GH_TwistedBox> boxes = new List<GH_TwistedBox> { };

            // A single u value becomes {0, value}, so one box runs from the u start to that value.
            if(param_U.Count==1)
            {
                param_U.Insert(0, 0);
            }

            NurbsSurface nurbsSurface;
            // Transposing swaps u and v, so the boxes run along the former v direction and the v
            // inputs pick iso-curves across the former u direction.
            if (bool_Flip)
            {
                nurbsSurface = surface.Transpose().ToNurbsSurface();
            }
            else
            {
                nurbsSurface = surface.ToNurbsSurface();
            }

            Interval domain_01 = new Interval(0, 1);
            // With both domains set to 0..1, the v inputs (and the u inputs in weighted mode) are
            // fractions of each domain, whatever the surface's original parameterization was.
            nurbsSurface.SetDomain(0, domain_01);
            nurbsSurface.SetDomain(1, domain_01);

            // IsoCurve with direction 0 holds v constant and lets u vary, so each curve runs along
            // the pipe at one v position. Each curve's own domain is then reset to 0..1 as well.
            Curve curve_00 = nurbsSurface.IsoCurve(0, param_V1);
            curve_00.Domain = domain_01;

            Curve curve_01 = nurbsSurface.IsoCurve(0, param_V2);
            curve_01.Domain = domain_01;

            Curve curve_02 = nurbsSurface.IsoCurve(0, param_V3);
            curve_02.Domain = domain_01;

            Curve curve_03 = nurbsSurface.IsoCurve(0, param_V4);
            curve_03.Domain = domain_01;

            // Stops at Count-1 because box i spans u[i] to u[i+1]; an empty list yields no boxes.
            for (int i = 0; i < param_U.Count-1; i++)
            {
                // PointAtNormalizedLength places corners by fraction of each curve's length, so
                // evenly spaced u values give evenly spaced sections; for example, 0.5 is the
                // midpoint by length.
                if(bool_Weighted!=true)
                {
                    GH_TwistedBox boxCorners = new GH_TwistedBox();
                    // Corners 0 and 3 come from the V2 curve and corners 1 and 2 from the V3
                    // curve, at u[i] and u[i+1]. Corners 4 and 7 repeat that pattern on the V1
                    // curve, and corners 5 and 6 on the V4 curve.
                    boxCorners.Corner(0, curve_01.PointAtNormalizedLength(param_U[i]));
                    boxCorners.Corner(1, curve_02.PointAtNormalizedLength(param_U[i]));
                    boxCorners.Corner(2, curve_02.PointAtNormalizedLength(param_U[i + 1]));
                    boxCorners.Corner(3, curve_01.PointAtNormalizedLength(param_U[i + 1]));
                    boxCorners.Corner(4, curve_00.PointAtNormalizedLength(param_U[i]));
                    boxCorners.Corner(5, curve_03.PointAtNormalizedLength(param_U[i]));
                    boxCorners.Corner(6, curve_03.PointAtNormalizedLength(param_U[i + 1]));
                    boxCorners.Corner(7, curve_00.PointAtNormalizedLength(param_U[i + 1]));
                    boxes.Add(boxCorners);
                }
                else
                {
                    // PointAt reads the u values as raw parameters on each curve's 0..1 domain, so
                    // the spacing follows the surface's parameterization rather than arc length.
                    GH_TwistedBox boxCorners = new GH_TwistedBox();
                    boxCorners.Corner(0, curve_01.PointAt(param_U[i]));
                    boxCorners.Corner(1, curve_02.PointAt(param_U[i]));
                    boxCorners.Corner(2, curve_02.PointAt(param_U[i + 1]));
                    boxCorners.Corner(3, curve_01.PointAt(param_U[i + 1]));
                    boxCorners.Corner(4, curve_00.PointAt(param_U[i]));
                    boxCorners.Corner(5, curve_03.PointAt(param_U[i]));
                    boxCorners.Corner(6, curve_03.PointAt(param_U[i + 1]));
                    boxCorners.Corner(7, curve_00.PointAt(param_U[i + 1]));
                    boxes.Add(boxCorners);
                }
            }

            // Boxes are output in u order, one per consecutive pair of values.
            DA.SetDataList(0, boxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxPipeIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Quarternary exposure places the component in the fourth section of its toolbar
            // panel.
            get { return GH_Exposure.quarternary; }
        }


        public override Guid ComponentGuid
        {
            // This value must stay fixed so that saved definitions keep resolving to this
            // component.
            get { return new Guid("5aeebace-201d-45b9-8e36-a7be94fda324"); }
        }
    }
}
