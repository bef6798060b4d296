/*
 * Builds a chain of connected twisted boxes along one curve, with its own X size, Y size and two
 * rotation angles at each division parameter. SolveInstance reads the curve and the lists. If any
 * per-division list is longer than the parameter list, it raises warnings and outputs nothing;
 * otherwise it pads shorter lists by repeating their last entry. It then reparameterizes the curve
 * to 0–1, turns each parameter into a curve parameter, takes a perpendicular frame there and
 * places a rotated rectangle on it. Each pair of neighbouring rectangles becomes one
 * GH_TwistedBox, so N parameters give N−1 boxes on the single output.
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
    public class TwistedBoxCurveVariable_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// The first three strings set the display name, nickname and description, and the last two
        /// set the tab and panel the component is filed under.
        /// </summary>
        public TwistedBoxCurveVariable_OBSOLETE_4()
          : base("Twisted Box Curve Variable", "TBoxCrvVar",
              "Create connected twisted boxes along a curve from domain dividing parameters, with variable sizes and rotations.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);

            // The default is 31 evenly spaced values from 0 to 1, which gives 30 boxes. The other
            // list defaults are also 31 long, so each default division gets its own entry.
            pManager.AddNumberParameter("Parameters T", "t",
                "Division parameters along curve domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine
                + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double> { 0.000000, 0.033333, 0.066667, 0.100000, 0.133333, 0.166667, 0.200000, 0.233333, 0.266667, 0.300000, 0.333333, 0.366667, 0.400000, 0.433333, 0.466667, 0.500000, 0.533333, 0.566667, 0.600000, 0.633333, 0.666667, 0.700000, 0.733333, 0.766667, 0.800000, 0.833333, 0.866667, 0.900000, 0.933333, 0.966667, 1.000000 });

            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);

            // Default half-widths grow from 0.1 to 3.1 in steps of 0.1, one per default parameter,
            // so the default boxes widen steadily along the curve.
            pManager.AddIntervalParameter("Sizes X", "X",
                "A list of domain sizes for the twisted box curve {x} dimensions at every {t} division parameter", GH_ParamAccess.list,
                new List<Interval> { new Interval(-0.1, 0.1), new Interval(-0.2, 0.2), new Interval(-0.3, 0.3), new Interval(-0.4, 0.4), new Interval(-0.5, 0.5), new Interval(-0.6, 0.6), new Interval(-0.7, 0.7), new Interval(-0.8, 0.8), new Interval(-0.9, 0.9), new Interval(-1.0, 1.0),
                                   new Interval(-1.1, 1.1), new Interval(-1.2, 1.2), new Interval(-1.3, 1.3), new Interval(-1.4, 1.4), new Interval(-1.5, 1.5), new Interval(-1.6, 1.6), new Interval(-1.7, 1.7), new Interval(-1.8, 1.8), new Interval(-1.9, 1.9), new Interval(-2.0, 2.0),
                                   new Interval(-2.1, 2.1), new Interval(-2.2, 2.2), new Interval(-2.3, 2.3), new Interval(-2.4, 2.4), new Interval(-2.5, 2.5), new Interval(-2.6, 2.6), new Interval(-2.7, 2.7), new Interval(-2.8, 2.8), new Interval(-2.9, 2.9), new Interval(-3.0, 3.0),
                                   new Interval(-3.1, 3.1)
                                   });

            pManager.AddIntervalParameter("Sizes Y", "Y",
                "A list of domain sizes for the twisted box curve {y} dimensions at every {t} division parameter", GH_ParamAccess.list,
                new List<Interval> { new Interval(-0.1, 0.1), new Interval(-0.2, 0.2), new Interval(-0.3, 0.3), new Interval(-0.4, 0.4), new Interval(-0.5, 0.5), new Interval(-0.6, 0.6), new Interval(-0.7, 0.7), new Interval(-0.8, 0.8), new Interval(-0.9, 0.9), new Interval(-1.0, 1.0),
                                   new Interval(-1.1, 1.1), new Interval(-1.2, 1.2), new Interval(-1.3, 1.3), new Interval(-1.4, 1.4), new Interval(-1.5, 1.5), new Interval(-1.6, 1.6), new Interval(-1.7, 1.7), new Interval(-1.8, 1.8), new Interval(-1.9, 1.9), new Interval(-2.0, 2.0),
                                   new Interval(-2.1, 2.1), new Interval(-2.2, 2.2), new Interval(-2.3, 2.3), new Interval(-2.4, 2.4), new Interval(-2.5, 2.5), new Interval(-2.6, 2.6), new Interval(-2.7, 2.7), new Interval(-2.8, 2.8), new Interval(-2.9, 2.9), new Interval(-3.0, 3.0),
                                   new Interval(-3.1, 3.1)
                                   });

            // Defaults step by 12 degrees from 0 to 360, which gives one full turn over the 31
            // default divisions.
            pManager.AddNumberParameter("Rotations 1", "R¹", "A list of rotations of the twisted box curve around the twisted box centers at every {t} division parameter, in degrees", GH_ParamAccess.list, new List<double> { 0.000000, 12.000000, 24.000000, 36.000000, 48.000000, 60.000000, 72.000000, 84.000000, 96.000000, 108.000000, 120.000000, 132.000000, 144.000000, 156.000000, 168.000000, 180.000000, 192.000000, 204.000000, 216.000000, 228.000000, 240.000000, 252.000000, 264.000000, 276.000000, 288.000000, 300.000000, 312.000000, 324.000000, 336.000000, 348.000000, 360.000000 });
            // The single default of 0 is padded in SolveInstance to one zero per parameter, so by
            // default there is no rotation around the curve.
            pManager.AddNumberParameter("Rotations 2", "R¹", "A list of rotations of the twisted box curve around the curve at every {t} division parameter, in degrees"
                + Environment.NewLine + "(if the twisted box curve is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.list, new List<double> { 0.000000 });
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // A Parameter_TwistedBox instance is registered instead of a generic parameter, so the
            // output carries GH_TwistedBox items.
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

            List<Interval> x_sizes = new List<Interval>();
            DA.GetDataList(3, x_sizes);

            List<Interval> y_sizes = new List<Interval>();
            DA.GetDataList(4, y_sizes);

            List<double> rotations_1 = new List<double>();
            DA.GetDataList(5, rotations_1);

            List<double> rotations_2 = new List<double>();
            DA.GetDataList(6, rotations_2);

            // No per-division list may be longer than the parameter list. If any is, a warning is
            // added for each offending list and nothing is written to the output.
            if (!(curveDivision_t.Count >= x_sizes.Count && curveDivision_t.Count >= y_sizes.Count && curveDivision_t.Count >= rotations_1.Count && curveDivision_t.Count >= rotations_2.Count))
            {
                if (curveDivision_t.Count < x_sizes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You cannot supply more {x} sizes than {t} curve division parameters.");
                }
                if (curveDivision_t.Count < y_sizes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You cannot supply more {y} sizes than {t} curve division parameters.");
                }
                if (curveDivision_t.Count < rotations_1.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You cannot supply more rotation 1's than {t} curve division parameters.");
                }
                if (curveDivision_t.Count < rotations_2.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You cannot supply more rotation 2's than {t} curve division parameters.");
                }

            }
            else
            {
                // This runs after the length check. A single t with single size and rotation
                // values therefore passes, and those lists are then padded below to two entries to
                // match the inserted 0.0.
                if (curveDivision_t.Count == 1) //if there is only one curveDivision_t, 
                {
                    curveDivision_t.Insert(0, 0.0); //add a 0.0 parameter, to start from
                }

                //make sure all values are the same, to create rectangles
                if (curveDivision_t.Count > x_sizes.Count)
                {
                    // Shorter lists are padded by repeating their last entry. For example, 31
                    // parameters with 3 X sizes append the third size 28 times, so every frame
                    // index has a size.
                    for (int i = 0, offset_count = Math.Abs(curveDivision_t.Count - x_sizes.Count); i < offset_count; i++)
                    {
                        x_sizes.Add(x_sizes[x_sizes.Count - 1]);
                    }
                }
                if (curveDivision_t.Count > y_sizes.Count)
                {
                    for (int i = 0, offset_count = Math.Abs(curveDivision_t.Count - y_sizes.Count); i < offset_count; i++)
                    {
                        y_sizes.Add(y_sizes[y_sizes.Count - 1]);
                    }
                }
                if (curveDivision_t.Count > rotations_1.Count)
                {
                    for (int i = 0, offset_count = Math.Abs(curveDivision_t.Count - rotations_1.Count); i < offset_count; i++)
                    {
                        rotations_1.Add(rotations_1[rotations_1.Count - 1]);
                    }
                }
                if (curveDivision_t.Count > rotations_2.Count)
                {
                    for (int i = 0, offset_count = Math.Abs(curveDivision_t.Count - rotations_2.Count); i < offset_count; i++)
                    {
                        rotations_2.Add(rotations_2[rotations_2.Count - 1]);
                    }
                }

                List<GH_TwistedBox> ggbs_bef_rot = new List<GH_TwistedBox>();

                //use curve parameters instead of normalized length parameters, since they're easier for accurate rectangle creation
                Interval curveDomain = new Interval(0.0, 1.0);
                // Reparameterizing to 0–1 leaves the curve's shape unchanged but lets t values act
                // directly as curve parameters, matching the 0.0 and 1.0 range ends used below.
                crv.Domain = curveDomain;

                List<double> curveDivision_t_norm = new List<double>();
                for (int i = 0; i < curveDivision_t.Count; i++)
                {
                    // When weighted, t is used directly as a curve parameter, so spacing follows
                    // the curve's own parameterization. Otherwise t is taken as a fraction of arc
                    // length and converted to a curve parameter.
                    if (weighted == true)
                    {
                        curveDivision_t_norm.Add(curveDivision_t[i]);
                    }
                    else
                    {
                        double norm_l_param = 0.0;
                        List<double> params_c = new List<double>();
                        // NormalizedLengthParameters receives a two-value increasing array, and
                        // the converted value for t is picked out. A t of 0 is paired with 1.0 and
                        // read at index 0, so the array never holds two zeros. Any other t is
                        // paired with 0.0 and read at index 1; for example, t = 0.5 passes {0.0,
                        // 0.5} and keeps the curve parameter at half the curve length.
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
                    // This uses the same pairing as above. Each frame comes from a
                    // GetPerpendicularFrames call whose other entry is the curve start or end,
                    // never the previous division, and the frame for this parameter is selected by
                    // index.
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
                    // The rectangle spans x_sizes[i] along the frame X axis and y_sizes[i] along
                    // its Y axis, measured from the curve point. Rotation 1 turns it about its own
                    // centre and rotation 2 about the curve point, both around the frame Z axis,
                    // with degrees converted to radians (12 degrees becomes about 0.209).
                    Rectangle3d rectangle = new Rectangle3d(frames[i], x_sizes[i], y_sizes[i]);
                    rectangle.Transform(Transform.Rotation((Math.PI / 180.0) * rotations_1[i], frames[i].ZAxis, rectangle.Center));
                    rectangle.Transform(Transform.Rotation((Math.PI / 180.0) * rotations_2[i], frames[i].ZAxis, frames[i].Origin));
                    rectangles.Add(rectangle);
                }
                // Each box joins rectangle i to rectangle i+1, so N rectangles give N−1 boxes and
                // a single rectangle gives none.
                for (int i = 0; i < rectangles.Count - 1; i++)
                {
                    List<Point3d> pts_1 = new List<Point3d>();
                    List<Point3d> pts_2 = new List<Point3d>();
                    // A rectangle's NURBS form is a closed degree-1 curve whose first four control
                    // points are its corners. Rectangle i supplies the first four box points and
                    // rectangle i+1 the last four.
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
                // Each box is rebuilt from the eight points its Corner accessor returns for
                // indices 0 to 7, so the output boxes hold their points in that order.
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

                // The output is only set on this branch, so a failed length check leaves it empty.
                DA.SetDataList(0, ggbs);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The canvas icon is read from the project's embedded resources.
                return Braravel.Properties.Resources.PfTBoxCrvVarIcon;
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
            // Grasshopper matches saved components by this GUID, so it must not change or existing
            // definitions will no longer find this component.
            get { return new Guid("abbed346-b8bb-4acd-b452-56da613e8231"); }
        }
    }
}
