/*
 * Builds a shell of twisted boxes inside one twisted box. SolveInstance shrinks the input box
 * about the average of its eight corners to form an inner box. It lays out the six faces of both
 * boxes with matching corner order and runs a straight line from each outer face corner to the
 * matching inner corner. Each consecutive pair of w values cuts those four lines into one layer
 * box per face. The output holds 6 × (count of w − 1) boxes, plus the inner box itself when Hollow
 * is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class ThickenTwistedBox_OBSOLETE : GH_Component
    {
        public ThickenTwistedBox_OBSOLETE() : base("Thicken Twisted Box", "ThickTBox", "Thicken a twisted box with layers of twisted boxes from thickness domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Twisted Box", "TB", "Twisted Box to thicken", GH_ParamAccess.item);

            // Defaults to 0, 0.5, 1, which gives two layers per face and 12 boxes in all.
            pManager.AddNumberParameter("Parameters W", "w", "Division parameters for layers along thickness {w} domain (0.0 = Input Twisted Box, 1.0 = Thickness)" + Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.0, 0.5, 1.0 });

            pManager.AddNumberParameter("Thickness", "T", "Thickness factor (0.0 = No Thickness, 1.0 = Full Thickness)", GH_ParamAccess.item, 0.5);

            pManager.AddBooleanParameter("Hollow", "H", "Remove the center twisted box", GH_ParamAccess.item, true);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Thickened", "T", "Resulting thickness twisted boxes", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            SquishyXMorphs.GH_TwistedBox squishy_twisted_box = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref squishy_twisted_box);

            List<double> layer_parameters = new List<double>();
            DA.GetDataList(1, layer_parameters);

            double thickness_factor = 0.0;
            DA.GetData(2, ref thickness_factor);

            bool hollow = false;
            DA.GetData(3, ref hollow);

            // Worked numbers: T 0.5 gives scale 0.5, and T 0 gives scale 1, so the inner box
            // equals the input. T above 1, e.g. 1.2, gives -0.2, which is clamped to 0, so the
            // inner box collapses onto the centroid. Negative T is not clamped: -0.5 gives scale
            // 1.5 and an inner box larger than the input.
            thickness_factor = 1 - thickness_factor; //flip the thickness factor into a scale factor for the inner twisted box
            if (thickness_factor < 0)
            {
                thickness_factor = 0.0;
            }

            // A single w such as 0.7 becomes 0, 0.7, giving one layer per face from the outer face
            // to 70% of the way in. An empty list produces no layer boxes, since the layer loop
            // then never runs.
            if (layer_parameters.Count == 1)
            {
                layer_parameters.Insert(0, 0.0);
            }

            List<SquishyXMorphs.GH_TwistedBox> thickness_twisted_boxes = new List<SquishyXMorphs.GH_TwistedBox>();

            //centroid of the outer twisted box
            Point3d centroid = new Point3d(0, 0, 0);
            List<Point3d> corners = new List<Point3d>();
            corners.Add(squishy_twisted_box.Corner(0));
            corners.Add(squishy_twisted_box.Corner(1));
            corners.Add(squishy_twisted_box.Corner(2));
            corners.Add(squishy_twisted_box.Corner(3));
            corners.Add(squishy_twisted_box.Corner(4));
            corners.Add(squishy_twisted_box.Corner(5));
            corners.Add(squishy_twisted_box.Corner(6));
            corners.Add(squishy_twisted_box.Corner(7));
            // The centroid is the plain average of the eight corners, e.g. the corners of the unit
            // cube give (0.5, 0.5, 0.5). It is the fixed point of the scaling below.
            for (int i = 0; i < 8; i++)
            {
                centroid = centroid + corners[i];
            }
            centroid = centroid / 8;

            //centroid connected inner twisted box
            List<Point3d> corners_scaled = new List<Point3d>();
            for (int i = 0; i < corners.Count; i++)
            {
                Point3d corner_scaled = new Point3d(corners[i]);
                // Uniform scale about the centroid: with factor 0.5, a corner at distance 2 from
                // the centroid ends up at distance 1 along the same direction.
                corner_scaled.Transform(Transform.Scale(centroid, thickness_factor));
                corners_scaled.Add(corner_scaled);
            }
            // The inner box is built from the scaled corners in the same 0-7 order, so inner
            // corner k sits on the line from the centroid to outer corner k.
            SquishyXMorphs.GH_TwistedBox squishy_twisted_box_scaled = new SquishyXMorphs.GH_TwistedBox(corners_scaled);


            //divide each curve segment of the outer and inner twisted boxes by the layer parameters to create new corners

            //assume curve directions and starting parameters
            List<Polyline> line_polys = new List<Polyline>();
            // Each face lists its corners in the same order for the outer and inner box, so vertex
            // k of outer face i pairs with vertex k of inner face i. Only vertices 0 to 3 are read
            // below; the closing repeat is unused.
            line_polys.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(0) }));//abcd
            line_polys.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(4), squishy_twisted_box.Corner(7), squishy_twisted_box.Corner(6), squishy_twisted_box.Corner(5), squishy_twisted_box.Corner(4) }));//egfh
            line_polys.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(4), squishy_twisted_box.Corner(5), squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(0) }));//aebf
            line_polys.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(1), squishy_twisted_box.Corner(5), squishy_twisted_box.Corner(6), squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(1) }));//bfcg
            line_polys.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(2), squishy_twisted_box.Corner(6), squishy_twisted_box.Corner(7), squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(2) }));//cgdh
            line_polys.Add(new Polyline(new List<Point3d> { squishy_twisted_box.Corner(3), squishy_twisted_box.Corner(7), squishy_twisted_box.Corner(4), squishy_twisted_box.Corner(0), squishy_twisted_box.Corner(3) }));//dhea

            List<Polyline> line_polys_scaled = new List<Polyline>();
            line_polys_scaled.Add(new Polyline(new List<Point3d> { squishy_twisted_box_scaled.Corner(0), squishy_twisted_box_scaled.Corner(1), squishy_twisted_box_scaled.Corner(2), squishy_twisted_box_scaled.Corner(3), squishy_twisted_box_scaled.Corner(0) }));//abcd
            line_polys_scaled.Add(new Polyline(new List<Point3d> { squishy_twisted_box_scaled.Corner(4), squishy_twisted_box_scaled.Corner(7), squishy_twisted_box_scaled.Corner(6), squishy_twisted_box_scaled.Corner(5), squishy_twisted_box_scaled.Corner(4) }));//egfh
            line_polys_scaled.Add(new Polyline(new List<Point3d> { squishy_twisted_box_scaled.Corner(0), squishy_twisted_box_scaled.Corner(4), squishy_twisted_box_scaled.Corner(5), squishy_twisted_box_scaled.Corner(1), squishy_twisted_box_scaled.Corner(0) }));//aebf
            line_polys_scaled.Add(new Polyline(new List<Point3d> { squishy_twisted_box_scaled.Corner(1), squishy_twisted_box_scaled.Corner(5), squishy_twisted_box_scaled.Corner(6), squishy_twisted_box_scaled.Corner(2), squishy_twisted_box_scaled.Corner(1) }));///bfcg
            line_polys_scaled.Add(new Polyline(new List<Point3d> { squishy_twisted_box_scaled.Corner(2), squishy_twisted_box_scaled.Corner(6), squishy_twisted_box_scaled.Corner(7), squishy_twisted_box_scaled.Corner(3), squishy_twisted_box_scaled.Corner(2) }));///cgdh
            line_polys_scaled.Add(new Polyline(new List<Point3d> { squishy_twisted_box_scaled.Corner(3), squishy_twisted_box_scaled.Corner(7), squishy_twisted_box_scaled.Corner(4), squishy_twisted_box_scaled.Corner(0), squishy_twisted_box_scaled.Corner(3) }));///dhea

            for (int i = 0; i < 6; i++)
            {
                // Polyline.PointAt with a whole number returns that vertex, so these four lines
                // run from the outer face corners to the inner face corners. On each line,
                // normalized length 0 is the outer corner and 1 is the inner corner.
                Line a_line_long = new Line(line_polys[i].PointAt(0), line_polys_scaled[i].PointAt(0));
                Line b_line_long = new Line(line_polys[i].PointAt(1), line_polys_scaled[i].PointAt(1));
                Line c_line_long = new Line(line_polys[i].PointAt(2), line_polys_scaled[i].PointAt(2));
                Line d_line_long = new Line(line_polys[i].PointAt(3), line_polys_scaled[i].PointAt(3));
                NurbsCurve a_curve_long = a_line_long.ToNurbsCurve();
                NurbsCurve b_curve_long = b_line_long.ToNurbsCurve();
                NurbsCurve c_curve_long = c_line_long.ToNurbsCurve();
                NurbsCurve d_curve_long = d_line_long.ToNurbsCurve();

                // Layer j spans w[j] to w[j+1]: corners 0-3 sit at w[j] and corners 4-7 at w[j+1]
                // on the same four lines, keeping the 0-3/4-7 loop layout. E.g. with w 0, 0.5, 1
                // and scale 0.5, the first layer runs from the outer face halfway toward the inner
                // face, and the second from there to the inner face.
                for (int j = 0; j < layer_parameters.Count - 1; j++)
                {
                    SquishyXMorphs.GH_TwistedBox twisted_box = new SquishyXMorphs.GH_TwistedBox();
                    twisted_box.Corner(0, a_curve_long.PointAtNormalizedLength(layer_parameters[j]));
                    twisted_box.Corner(1, b_curve_long.PointAtNormalizedLength(layer_parameters[j]));
                    twisted_box.Corner(2, c_curve_long.PointAtNormalizedLength(layer_parameters[j]));
                    twisted_box.Corner(3, d_curve_long.PointAtNormalizedLength(layer_parameters[j]));
                    twisted_box.Corner(4, a_curve_long.PointAtNormalizedLength(layer_parameters[j + 1]));
                    twisted_box.Corner(5, b_curve_long.PointAtNormalizedLength(layer_parameters[j + 1]));
                    twisted_box.Corner(6, c_curve_long.PointAtNormalizedLength(layer_parameters[j + 1]));
                    twisted_box.Corner(7, d_curve_long.PointAtNormalizedLength(layer_parameters[j + 1]));

                    thickness_twisted_boxes.Add(twisted_box);
                }
            }

            // Hollow true leaves the inner box out, so only the shell layers are output.
            if (!hollow)
            {
                thickness_twisted_boxes.Add(squishy_twisted_box_scaled);
            }

            DA.SetDataList(0, thickness_twisted_boxes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfThickTBoxIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("6ceee200-3f14-4c6a-888b-8d8d8bf2b80c");
            }
        }
    }
}
