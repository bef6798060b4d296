/*
 * Builds a chain of twisted boxes along a curve as a hidden Grasshopper component. SolveInstance
 * maps each normalized {t} value to a curve parameter, either directly or by arc length, and takes
 * a perpendicular frame there. In each frame it draws a rectangle from the X and Y size intervals
 * and turns it by the two rotation angles. Each pair of consecutive rectangles becomes one
 * eight-corner box, and each box is then rebuilt with its corners reordered to form the output
 * list.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    /// <summary>
    /// Grasshopper component whose geometry work happens only in SolveInstance; the other members
    /// describe it to Grasshopper.
    /// </summary>
    public class TwistedBoxCurve_OBSOLETE_3 : GH_Component
    {

        /// <summary>
        /// Sets the display name, nickname, description, and the tab and panel under which
        /// Grasshopper lists the component.
        /// </summary>
        public TwistedBoxCurve_OBSOLETE_3()
            : base("Twisted Box Curve", "TBoxCrv", "Create connected twisted boxes along a curve from domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);
            // The default list holds 31 evenly spaced values from 0 to 1 in steps of about 1/30.
            // That gives 31 frames and so 30 boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along curve {t} domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine +
                "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() {
                0,
                0.033333,
                0.066667,
                0.1,
                0.133333,
                0.166667,
                0.2,
                0.233333,
                0.266667,
                0.3,
                0.333333,
                0.366667,
                0.4,
                0.433333,
                0.466667,
                0.5,
                0.533333,
                0.566667,
                0.6,
                0.633333,
                0.666667,
                0.7,
                0.733333,
                0.766667,
                0.8,
                0.833333,
                0.866667,
                0.9,
                0.933333,
                0.966667,
                1
                }
            );
            // When true, SolveInstance uses the {t} values directly as curve parameters instead of
            // converting them from normalized length.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            // Both intervals are read as plane coordinates of the rectangle in each curve frame,
            // so the default -0.5 to 0.5 centers a unit square on the curve.
            pManager.AddIntervalParameter("Size X", "X", "Domain size of the twisted box curve {x} dimension", GH_ParamAccess.item, new Interval(-0.5, 0.5));
            pManager.AddIntervalParameter("Size Y", "Y", "Domain size of the twisted box curve {y} dimension", GH_ParamAccess.item, new Interval(-0.5, 0.5));
            // Both angles are converted from degrees to radians in SolveInstance and turn about
            // the frame's Z axis. Rotation 1 turns about the rectangle's center, and rotation 2
            // turns about the curve point.
            pManager.AddNumberParameter("Rotation 1", "R¹", "Rotation of the twisted box curve around the twisted box centers, in degrees", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Rotation 2", "R²", "Rotation of the twisted box curve around the curve, in degrees" + Environment.NewLine +
                                                         "(if the twisted box curve is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output is a list of the custom twisted box type, with one item per pair of
            // consecutive frames.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Resulting twisted boxes along curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Runs every step in one pass: read inputs, pad the {t} list, build frames, build
        /// rectangles, build boxes, then reorder corners. Nothing is kept between solves.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            //_____________________________________________________________________
            //Get input data

            Grasshopper.Kernel.Types.GH_Curve CurveGH = null;
            // Without a curve, or with an invalid one, the component returns and sets no output.
            if (!DA.GetData(0, ref CurveGH)) { return; }
            if (!CurveGH.IsValid) { return; }

            Curve CurveSource = null;
            CurveGH.CastTo(out CurveSource);
            // Input 0 is read a second time, this time directly as a Curve, into the same variable
            // the cast just filled.
            DA.GetData(0, ref CurveSource);

            List<double> ParametersT = new List<double>();
            DA.GetDataList(1, ParametersT);
            bool WeightT = false; DA.GetData(2, ref WeightT);

            Interval SizeX = new Interval(); DA.GetData(3, ref SizeX);
            Interval SizeY = new Interval(); DA.GetData(4, ref SizeY);

            double Rotate1 = 0; DA.GetData(5, ref Rotate1);
            double Rotate2 = 0; DA.GetData(6, ref Rotate2);

            //_____________________________________________________________________
            //Compute

            //Make sure there are at least 2 {t} parameters for two angle creations
            if (ParametersT.Count == 1) { ParametersT.Insert(0, 0); }

            // Create Twisted Boxes from normalized {t} angles
            List<SquishyXMorphs.GH_TwistedBox> UnityBoxes = new List<SquishyXMorphs.GH_TwistedBox>();

            // With the domain set to 0..1, raw {t} values can serve as curve parameters in
            // weighted mode, and 0 and 1 fall on the curve ends.
            Interval crvDom = new Interval(0, 1); CurveSource.Domain = crvDom;

            List<double> crvParameters = new List<double>();
            // Builds one curve parameter per {t} value, in input order; an empty list yields no
            // parameters and so no boxes.
            for (int i = 0; i < ParametersT.Count; i++)
            {
                if (WeightT == true)
                {
                    crvParameters.Add(ParametersT[i]);
                }
                else
                {
                    // Without weighting, {t} is a fraction of the curve's length, and
                    // NormalizedLengthParameters turns it into a curve parameter. Each call gets a
                    // two-value array: the wanted value sits at index 0 when it is 0 (paired with
                    // 1) and at index 1 otherwise (paired with 0). Only that entry is kept. On a
                    // curve with uneven parameter speed, t = 0.5 gives the parameter at half the
                    // arc length, which need not be 0.5.
                    double T = 0;
                    List<double> P = new List<double>();
                    if (ParametersT[i] == 0)
                    {
                        P.Add(ParametersT[i]); P.Add(1);
                        double[] param = CurveSource.NormalizedLengthParameters(P.ToArray(), GH_Component.DocumentTolerance());
                        T = param[0];
                    }
                    else
                    {
                        P.Add(0); P.Add(ParametersT[i]);
                        double[] param = CurveSource.NormalizedLengthParameters(P.ToArray(), GH_Component.DocumentTolerance());
                        T = param[1];
                    }
                    crvParameters.Add(T);
                }
            }
            List<Plane> CrvPlanes = new List<Plane>();
            // GetPerpendicularFrames returns frames that minimize twist from one listed parameter
            // to the next. Each frame here comes from a pair that includes the curve start, so its
            // orientation follows the start frame rather than the neighbouring {t} values. For 0,
            // the kept frame is the start frame itself.
            for (int i = 0; i < crvParameters.Count; i++)
            {
                List<double> P = new List<double>();
                Plane tPlane = new Plane();
                if (crvParameters[i] == 0)
                {
                    P.Add(crvParameters[i]); P.Add(1);
                    Plane[] param = CurveSource.GetPerpendicularFrames(P);
                    tPlane = param[0];
                }
                else
                {
                    P.Add(0); P.Add(crvParameters[i]);
                    Plane[] param = CurveSource.GetPerpendicularFrames(P);
                    tPlane = param[1];
                }
                CrvPlanes.Add(tPlane);
            }
            List<Rectangle3d> Rect1 = new List<Rectangle3d>();
            for (int i = 0; i < CrvPlanes.Count; i++)
            {
                // The rectangle lies in the frame's plane, so SizeX and SizeY are measured along
                // the frame's X and Y axes from the curve point.
                Rectangle3d tRect = new Rectangle3d(CrvPlanes[i], SizeX, SizeY);
                // Degrees become radians, so 90 gives π/2. When the size intervals are symmetric
                // about 0, the rectangle center equals the frame origin, and the two rotations act
                // the same way and add up.
                tRect.Transform(Transform.Rotation(Math.PI / 180 * Rotate1, CrvPlanes[i].ZAxis, tRect.Center));
                tRect.Transform(Transform.Rotation(Math.PI / 180 * Rotate2, CrvPlanes[i].ZAxis, CrvPlanes[i].Origin));
                Rect1.Add(tRect);
            }
            // Each consecutive pair of rectangles i and i+1 gives one box, so n frames give n - 1
            // boxes and a single rectangle gives none.
            for (int i = 0; i < Rect1.Count - 1; i++)
            {
                List<Point3d> Points1 = new List<Point3d>();
                List<Point3d> Points2 = new List<Point3d>();
                // A rectangle's NURBS curve is a closed polyline that repeats its start point at
                // the end. Control points 0 to 3 are therefore its four distinct corners in order.
                for (int j = 0; j < 4; j++)
                {
                    Points1.Add(Rect1[i + 1].ToNurbsCurve().Points[j].Location);
                    Points2.Add(Rect1[i].ToNurbsCurve().Points[j].Location); //Keep box order bottom1-3, top1-3
                }
                // The corners of rectangle i come first and those of rectangle i+1 last, so the
                // first four points lie on the earlier frame.
                List<Point3d> AllPoints = new List<Point3d>();
                AllPoints.AddRange(Points2);
                AllPoints.AddRange(Points1);

                SquishyXMorphs.GH_TwistedBox TBox = new SquishyXMorphs.GH_TwistedBox(AllPoints);
                UnityBoxes.Add(TBox);
            }

            // Flip wrong side up boxes
            List<SquishyXMorphs.GH_TwistedBox> FinalBoxes = new List<SquishyXMorphs.GH_TwistedBox>();
            // Each box is rebuilt from its own corners in the order 0, 3, 7, 4, 1, 2, 6, 5. The
            // new box's first four points are therefore corners 0, 3, 7 and 4 of the previous box,
            // and the number of boxes stays the same.
            for (int i = 0; i < UnityBoxes.Count; i++)
            {
                List<Point3d> tPoints = new List<Point3d>();
                tPoints.Add(UnityBoxes[i].Corner(0));
                tPoints.Add(UnityBoxes[i].Corner(3));
                tPoints.Add(UnityBoxes[i].Corner(7));
                tPoints.Add(UnityBoxes[i].Corner(4));
                tPoints.Add(UnityBoxes[i].Corner(1));
                tPoints.Add(UnityBoxes[i].Corner(2));
                tPoints.Add(UnityBoxes[i].Corner(6));
                tPoints.Add(UnityBoxes[i].Corner(5));

                SquishyXMorphs.GH_TwistedBox TBox = new SquishyXMorphs.GH_TwistedBox(tPoints);
                FinalBoxes.Add(TBox);
            }

            //_____________________________________________________________________
            //Output data

            DA.SetDataList(0, FinalBoxes);
        }

        /// <summary>
        /// Canvas icon, read from the assembly's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxCrvIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while documents that already contain
        /// it can still load it.
        /// </summary>
        public override GH_Exposure Exposure {  get { return GH_Exposure.hidden; } }

        /// <summary>
        /// Grasshopper identifies the component in saved files by this GUID, so changing it would
        /// stop existing documents from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("fa5a4059-9714-442d-8791-799945e840bc");
            }
        }
    }
}
