/*
 * Builds a chain of connected twisted boxes along one curve, with one X size, one Y size and two
 * rotation angles shared by every division. SolveInstance reparameterizes the curve to 0–1 and
 * turns each division parameter into a curve parameter. It takes a perpendicular frame at each
 * one, places a rotated rectangle on it, and joins neighbouring rectangles into GH_TwistedBox
 * items, so N parameters give N−1 boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxCurve_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// The first three strings set the display name, nickname and description, and the last two
        /// set the tab and panel.
        /// </summary>
        public TwistedBoxCurve_OBSOLETE_2()
          : base("Twisted Box Curve", "TBoxCrv",
              "Create connected twisted boxes along a curve from domain dividing parameters.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);

            // The default is 31 evenly spaced values from 0 to 1, which gives 30 boxes when
            // nothing is connected.
            pManager.AddNumberParameter("Parameters T", "t",
                "Division parameters along curve {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine
                + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0.000000, 0.033333, 0.066667, 0.100000, 0.133333, 0.166667, 0.200000, 0.233333, 0.266667, 0.300000, 0.333333, 0.366667, 0.400000, 0.433333, 0.466667, 0.500000, 0.533333, 0.566667, 0.600000, 0.633333, 0.666667, 0.700000, 0.733333, 0.766667, 0.800000, 0.833333, 0.866667, 0.900000, 0.933333, 0.966667, 1.000000 });

            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);

            // The default of −0.5 to 0.5 in both X and Y makes each cross-section a unit square
            // centred on the curve.
            pManager.AddIntervalParameter("Size X", "X",
                "Domain size of the twisted box curve {x} dimension", GH_ParamAccess.item, new Interval(-0.5, 0.5));

            pManager.AddIntervalParameter("Size Y", "Y",
                "Domain size of the twisted box curve {y} dimension", GH_ParamAccess.item, new Interval(-0.5, 0.5));

            pManager.AddNumberParameter("Rotation 1", "R¹", "Rotation of the twisted box curve around the twisted box centers, in degrees", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Rotation 2", "R²", "Rotation of the twisted box curve around the curve, in degrees"
                + Environment.NewLine + "(if the twisted box curve is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.item, 0.0);
            
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_tbox = new Parameter_TwistedBox();
            pManager.AddParameter(param_tbox, "Twisted Boxes", "TB", "Resulting twisted boxes along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gh_curve = null;
            if (!DA.GetData(0, ref gh_curve)) return;
            // An invalid curve ends the solve with no output and no runtime message.
            if (!gh_curve.IsValid) return;

            Curve crv = null;
            gh_curve.CastTo(out crv);
            DA.GetData(0, ref crv);

            List<double> curveDivision_t = new List<double>();
            DA.GetDataList(1, curveDivision_t);

            bool weighted = false;
            DA.GetData(2, ref weighted);

            Interval x_size = new Interval();
            DA.GetData(3, ref x_size);

            Interval y_size = new Interval();
            DA.GetData(4, ref y_size);

            double rotation_1 = new double();
            DA.GetData(5, ref rotation_1);

            double rotation_2 = new double();
            DA.GetData(6, ref rotation_2);

            // With a single t, the inserted 0.0 yields two frames and so one box from the curve
            // start to t. An empty list builds no boxes.
            if (curveDivision_t.Count == 1) //if there is only one curveDivision_t, 
            {
                curveDivision_t.Insert(0, 0.0); //add a 0.0 parameter, to start from
            }

            List<GH_TwistedBox> ggbs_bef_rot = new List<GH_TwistedBox>();

            //use curve parameters instead of normalized length parameters, since they're easier for accurate rectangle creation
            Interval curveDomain = new Interval(0.0, 1.0);
            // Reparameterizing to 0–1 keeps the shape but lets t values act directly as curve
            // parameters, matching the 0.0 and 1.0 range ends used below.
            crv.Domain = curveDomain;

            List<double> curveDivision_t_norm = new List<double>();
            for (int i = 0; i < curveDivision_t.Count; i++)
            {
                // When weighted, t is used directly as a curve parameter. Otherwise it is treated
                // as a fraction of arc length and converted.
                if (weighted == true)
                {
                    curveDivision_t_norm.Add(curveDivision_t[i]);
                }
                else
                {
                    double norm_l_param = 0.0;
                    List<double> params_c = new List<double>();
                    // The converted value is picked out of a two-value increasing array. A t of 0
                    // pairs with 1.0 and is read at index 0, so two zeros are never passed; any
                    // other t, such as 0.5, passes {0.0, 0.5} and is read at index 1.
                    if (curveDivision_t[i] == 0.0)
                    {
                        params_c.Add(curveDivision_t[i]);
                        params_c.Add(1.0);
                        double[] normLParams = crv.NormalizedLengthParameters(params_c.ToArray(), DocumentTolerance());
                        norm_l_param = normLParams[0];
                    }
                    else
                    {
                        params_c.Add(0.0);
                        params_c.Add(curveDivision_t[i]);
                        double[] normLParams = crv.NormalizedLengthParameters(params_c.ToArray(), DocumentTolerance());
                        norm_l_param = normLParams[1];
                    }
                    curveDivision_t_norm.Add(norm_l_param);
                }
            }

            //create frames on curve
            List<Plane> frames = new List<Plane>();
            for (int i = 0; i < curveDivision_t_norm.Count; i++)
            {
                List<double> params_c = new List<double>();
                Plane frame;
                frame = new Plane();
                // Each frame comes from a GetPerpendicularFrames call paired with the curve start
                // or end, never the previous division, and is selected by index.
                if (curveDivision_t_norm[i] == 0.0)
                {
                    params_c.Add(curveDivision_t_norm[i]);
                    params_c.Add(1.0);
                    Plane[] frames_out = crv.GetPerpendicularFrames(params_c);
                    frame = frames_out[0];
                }
                else
                {
                    params_c.Add(0.0);
                    params_c.Add(curveDivision_t_norm[i]);
                    Plane[] frames_out = crv.GetPerpendicularFrames(params_c);
                    frame = frames_out[1];
                }
                frames.Add(frame);

            }

            //create the twisted boxes
            List<Rectangle3d> rectangles = new List<Rectangle3d>();
            for (int i = 0; i < frames.Count; i++)
            {
                // Every rectangle uses the same sizes and angles. For example, rotation_1 = 90
                // becomes π/2 and turns each rectangle a quarter turn about its centre, while
                // rotation_2 turns it about the curve point, both around the frame Z axis.
                Rectangle3d rectangle = new Rectangle3d(frames[i], x_size, y_size);
                rectangle.Transform(Transform.Rotation((Math.PI / 180.0) * rotation_1, frames[i].ZAxis, rectangle.Center));
                rectangle.Transform(Transform.Rotation((Math.PI / 180.0) * rotation_2, frames[i].ZAxis, frames[i].Origin));
                rectangles.Add(rectangle);
            }
            // Rectangle i and rectangle i+1 form one box, so N rectangles give N−1 boxes.
            for (int i = 0; i < rectangles.Count-1; i++)
            {
                List<Point3d> pts_1 = new List<Point3d>();
                List<Point3d> pts_2 = new List<Point3d>();
                // The first four control points of a rectangle's closed degree-1 NURBS form are
                // its corners. Rectangle i supplies the first four box points and rectangle i+1
                // the last four.
                for (int j = 0; j < 4; j++)
                {
                    pts_1.Add(rectangles[i + 1].ToNurbsCurve().Points[j].Location);
                    pts_2.Add(rectangles[i].ToNurbsCurve().Points[j].Location);
                }
                List<Point3d> bef_pts = new List<Point3d>();
                bef_pts.AddRange(pts_2);
                bef_pts.AddRange(pts_1);

                GH_TwistedBox ggb_bef = new GH_TwistedBox(bef_pts);
                ggbs_bef_rot.Add(ggb_bef);
            }

            //correct twisted box points for SquishyX
            List<GH_TwistedBox> ggbs = new List<GH_TwistedBox>();
            // Each box is rebuilt from the eight points its Corner accessor returns for indices 0
            // to 7, in that order.
            for (int k = 0; k < ggbs_bef_rot.Count; k++)
            {
                List<Point3d> pts_2 = new List<Point3d>();
                pts_2.Add(ggbs_bef_rot[k].Corner(0)); //bottom four
                pts_2.Add(ggbs_bef_rot[k].Corner(1));
                pts_2.Add(ggbs_bef_rot[k].Corner(2));
                pts_2.Add(ggbs_bef_rot[k].Corner(3));

                pts_2.Add(ggbs_bef_rot[k].Corner(4)); //top four
                pts_2.Add(ggbs_bef_rot[k].Corner(5));
                pts_2.Add(ggbs_bef_rot[k].Corner(6));
                pts_2.Add(ggbs_bef_rot[k].Corner(7));

                GH_TwistedBox ggb = new GH_TwistedBox(pts_2);
                ggbs.Add(ggb);
            }

            DA.SetDataList(0, ggbs);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The canvas icon is read from the project's embedded resources.
                return Braravel.Properties.Resources.PfTBoxCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar, while definitions that already contain
            // it still load.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved components by this GUID, so it must stay unchanged for
            // existing definitions to keep finding this component.
            get { return new Guid("4f4242f9-4918-4c6b-b81d-6255ef53c736"); }
        }
    }
}
