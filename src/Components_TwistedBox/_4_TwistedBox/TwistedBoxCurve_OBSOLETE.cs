/*
 * Builds a chain of twisted boxes along one curve. SolveInstance reads the curve and a list of
 * division values and turns those values into curve parameters. It then takes a perpendicular
 * frame at each parameter and draws an X-by-Y rectangle on every frame, rotated about the frame's
 * Z axis. Each pair of neighbouring rectangles becomes one box: the earlier rectangle gives the
 * first four points and the later one the last four, so N values give N-1 boxes. A descending list
 * is reversed for the frame calculation, and the frames are reversed back afterwards, so the boxes
 * keep the given order.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Types;
using SquishyXMorphs;
using System.Linq;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Grasshopper component with hidden exposure, so it stays out of the toolbar but still loads
    /// wherever a saved definition refers to its ComponentGuid.
    /// </summary>
    public class TwistedBoxCurve_OBSOLETE : GH_Component
    {

        public TwistedBoxCurve_OBSOLETE()
          : base("Twisted Box Curve", "TBoxCrv",
            "Create connected twisted boxes along a curve from domain dividing parameters.",
            "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);
            // The default list is 31 evenly spaced values from 0 to 1, which gives 30 boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along curve {t} domain (0.0 = Curve start, 1.0 = Curve end)" + System.Environment.NewLine + System.Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.033333, 0.066667, 0.100000, 0.133333, 0.166667, 0.200000, 0.233333, 0.266667, 0.300000, 0.333333, 0.366667, 0.400000, 0.433333, 0.466667, 0.500000, 0.533333, 0.566667, 0.600000, 0.633333, 0.666667, 0.700000, 0.733333, 0.766667, 0.800000, 0.833333, 0.866667, 0.900000, 0.933333, 0.966667, 1});
            pManager.AddBooleanParameter("Normalized", "N", "If True, the parameters {t} input is used as normalized lengths (0.5 = Curve middle)." + System.Environment.NewLine + "If False, the parameters {t} input is used as curve parameters. (0.5 = Domain middle).", GH_ParamAccess.item, true);
            pManager.AddNumberParameter("Size X", "X", "Size of the twisted box curve {x} dimension", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Size Y", "Y", "Size of the twisted box curve {y} dimension", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Rotation", "R", "Rotation around curve of the twisted box curve, in degrees", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param_LayeredGeometry = new Parameter_TwistedBox();
            pManager.AddParameter(param_LayeredGeometry, "Twisted Boxes", "TB", "Resulting twisted boxes along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve gH_Curve = null;
            // Stops with no output when the curve input is missing or invalid; every later step
            // assumes a usable curve.
            if (!DA.GetData(0, ref gH_Curve) || !gH_Curve.IsValid)
            {
                return;
            }

            Curve curve = null;
            gH_Curve.CastTo<Curve>(out curve);
            DA.GetData(0, ref curve);

            List<double> param_T = new List<double>();
            DA.GetDataList(1, param_T);

            Boolean bool_Normalized = false;
            DA.GetData(2, ref bool_Normalized);

            double param_X = 0;
            DA.GetData(3, ref param_X);

            double param_Y = 0;
            DA.GetData(4, ref param_Y);

            double param_Rotation = 0;
            DA.GetData(5, ref param_Rotation);

            // A single value becomes the pair {0, value}, so one box runs from the curve start to
            // that point; for example, [0.4] becomes [0, 0.4].
            if(param_T.Count == 1)
            {
                param_T.Insert(0, 0);
            }

            List<GH_TwistedBox> boxes = new List<GH_TwistedBox> { };

            Interval domain_01 = new Interval(0, 1);
            // Reparameterizing to 0..1 means that, when Normalized is false, the raw values are
            // read as fractions of the curve domain.
            curve.Domain = domain_01;
            Boolean bool_Flip = false;

            // Only the first and last values are compared. If the list runs downward it is
            // reversed to ascending order, and bool_Flip records this so the planes can be put
            // back in the given order later.
            if (param_T[0] > param_T[param_T.Count-1])
            {
                param_T.Reverse();
                bool_Flip = true;
            }

            List<double> normalizedLength = new List<double>();

            // NormalizedLengthParameters turns fractions of arc length into curve parameters, so
            // 0.5 becomes the parameter of the point halfway along the length. Otherwise the list
            // simply holds the raw values as parameters.
            if (bool_Normalized)
            {
                double[] param_Array = param_T.ToArray();
                double[] normalizedArray = curve.NormalizedLengthParameters(param_Array, DocumentTolerance());
                normalizedLength.AddRange(normalizedArray);
            }
            else
            {
                normalizedLength.AddRange(param_T);
            }

            Boolean _bool_StartTrim = false;
            // When the first parameter lies past the start, 0 is prepended so the frame sequence
            // begins at the curve start, and _bool_StartTrim marks that extra frame for removal;
            // for example, {0.2, 0.6} is evaluated as {0, 0.2, 0.6}.
            if (normalizedLength[0] > 0)
            {
                normalizedLength.Insert(0, 0);
                _bool_StartTrim = true;
            }

            var frames = curve.GetPerpendicularFrames(normalizedLength);
            List<Plane> planes = frames.ToList();

            if (_bool_StartTrim)
            {
                // Drops the frame added at 0 so the planes again match the requested values one to
                // one.
                planes.RemoveAt(0);
            }

            if (bool_Flip)
            {
                // Puts the planes back in the original descending order so the boxes follow the
                // input direction.
                planes.Reverse();
            }

            List<Rectangle3d> rectangles = new List<Rectangle3d>();

            // Intervals centred on zero put each rectangle's centre on its plane origin; for
            // example, X = 2 gives -1..1.
            Interval xInterval = new Interval(-param_X / 2, param_X / 2);
            Interval yInterval = new Interval(-param_Y / 2, param_Y / 2);

            for (int i = 0; i < planes.Count; i++)
            {
                Rectangle3d rec = new Rectangle3d(planes[i], xInterval, yInterval);

                // Degrees are converted to radians (90 becomes π/2). The rotation turns the
                // rectangle about its own frame's Z axis through the frame origin, so every
                // section gets the same angle relative to its frame.
                rec.Transform(Transform.Rotation((Math.PI / 180 )* param_Rotation, planes[i].ZAxis, planes[i].Origin));

                rectangles.Add(rec);
            }

            // Stops at Count-1 because each box joins rectangle i to rectangle i+1.
            for (int i = 0; i < rectangles.Count-1; i++)
            {
                List<Point3d> pt = new List<Point3d> { };
                List<Point3d> pb = new List<Point3d> { };

                // A rectangle's NURBS curve is a closed degree-1 polyline whose first four control
                // points are the corners; the fifth repeats the first and is not read.
                for (int p = 0; p < 4; p++)
                {
                    pt.Add(rectangles[i+1].ToNurbsCurve().Points[p].Location);
                    pb.Add(rectangles[i].ToNurbsCurve().Points[p].Location);
                }
                
                

                List<Point3d> box = new List<Point3d> { };
                box.AddRange(pb);
                box.AddRange(pt);

                // Points 0-3 come from the earlier rectangle and points 4-7 from the later one.
                GH_TwistedBox twistedBox = new GH_TwistedBox(box);
                boxes.Add(twistedBox);

            }

            List<GH_TwistedBox> boxOut = new List<GH_TwistedBox> { };
            // Rebuilds every box from the eight corners it reports through Corner(0) to Corner(7),
            // in index order, and outputs these new boxes.
            for (int i = 0; i < boxes.Count; i++)
            {
                List<Point3d> pt = new List<Point3d> { };

                pt.Add(boxes[i].Corner(0));
                pt.Add(boxes[i].Corner(1));
                pt.Add(boxes[i].Corner(2));
                pt.Add(boxes[i].Corner(3));
                pt.Add(boxes[i].Corner(4));
                pt.Add(boxes[i].Corner(5));
                pt.Add(boxes[i].Corner(6));
                pt.Add(boxes[i].Corner(7));

                GH_TwistedBox twistedBox = new GH_TwistedBox(pt);
                boxOut.Add(twistedBox);
            }
            DA.SetDataList(0, boxOut);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTBoxCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }


        public override Guid ComponentGuid
        {
            // This value must stay fixed so that saved definitions keep resolving to this
            // component.
            get { return new Guid("55c45ce3-5026-4ecc-adc4-9aa6301d9b8e"); }
        }
    }
}
