/*
 * Builds a chain of twisted boxes along one curve. Each division parameter becomes a perpendicular
 * frame on the curve. Each frame carries a rectangle sized by its own X and Y intervals and turned
 * by two rotations, and each pair of neighbouring rectangles becomes one box. SolveInstance does
 * all the work in a fixed order: read the inputs, check list lengths, pad the shorter lists,
 * reparameterize the curve, map the parameters, then build frames, rectangles and boxes, and
 * finally reorder each box's corners before output. Shorter size and rotation lists are padded by
 * repeating their last entry, so a single value can stand for every section.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._4_TwistedBox
{
    public class TwistedBoxCurveVariable_OBSOLETE_3
    : GH_Component
    {
        public TwistedBoxCurveVariable_OBSOLETE_3()
          : base("Twisted Box Curve Variable", "TBoxCrvVar",
              "Create connected twisted boxes along a curve from domain dividing parameters, with variable sizes and rotations.",
              "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to create twisted boxes along", GH_ParamAccess.item);
            // The default is 31 evenly spaced values from 0 to 1 in steps of 1/30, which yields 30
            // boxes.
            pManager.AddNumberParameter("Parameters T", "t", "Division parameters along curve domain (0.0 = Curve start, 1.0 = Curve end)" + Environment.NewLine + Environment.NewLine + "For best results parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double> { 0.000000, 0.033333, 0.066667, 0.100000, 0.133333, 0.166667, 0.200000, 0.233333, 0.266667, 0.300000, 0.333333, 0.366667, 0.400000, 0.433333, 0.466667, 0.500000, 0.533333, 0.566667, 0.600000, 0.633333, 0.666667, 0.700000, 0.733333, 0.766667, 0.800000, 0.833333, 0.866667, 0.900000, 0.933333, 0.966667, 1.000000, });
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {t} distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
            // The defaults grow by 0.1 per section, from ±0.1 to ±3.1, one interval per default t
            // value. Intervals are in the frame's own x coordinates, so an interval not centred on
            // 0 shifts the rectangle off the curve.
            pManager.AddIntervalParameter("Sizes X", "X", "A list of domain sizes for the twisted box curve {x} dimensions at every {t} division parameter", GH_ParamAccess.list, new List<Interval>{ new Interval(-0.1, 0.1), new Interval(-0.2, 0.2), new Interval(-0.3, 0.3), new Interval(-0.4, 0.4), new Interval(-0.5, 0.5), new Interval(-0.6, 0.6), new Interval(-0.7, 0.7), new Interval(-0.8, 0.8), new Interval(-0.9, 0.9), new Interval(-1, 1), new Interval(-1.1, 1.1), new Interval(-1.2, 1.2), new Interval(-1.3, 1.3), new Interval(-1.4, 1.4), new Interval(-1.5, 1.5), new Interval(-1.6, 1.6), new Interval(-1.7, 1.7), new Interval(-1.8, 1.8), new Interval(-1.9, 1.9), new Interval(-2, 2), new Interval(-2.1, 2.1), new Interval(-2.2, 2.2), new Interval(-2.3, 2.3), new Interval(-2.4, 2.4), new Interval(-2.5, 2.5), new Interval(-2.6, 2.6), new Interval(-2.7, 2.7), new Interval(-2.8, 2.8), new Interval(-2.9, 2.9), new Interval(-3, 3), new Interval(-3.1, 3.1), });
            pManager.AddIntervalParameter("Sizes Y", "Y", "A list of domain sizes for the twisted box curve {y} dimensions at every {t} division parameter", GH_ParamAccess.list, new List<Interval> { new Interval(-0.1, 0.1), new Interval(-0.2, 0.2), new Interval(-0.3, 0.3), new Interval(-0.4, 0.4), new Interval(-0.5, 0.5), new Interval(-0.6, 0.6), new Interval(-0.7, 0.7), new Interval(-0.8, 0.8), new Interval(-0.9, 0.9), new Interval(-1, 1), new Interval(-1.1, 1.1), new Interval(-1.2, 1.2), new Interval(-1.3, 1.3), new Interval(-1.4, 1.4), new Interval(-1.5, 1.5), new Interval(-1.6, 1.6), new Interval(-1.7, 1.7), new Interval(-1.8, 1.8), new Interval(-1.9, 1.9), new Interval(-2, 2), new Interval(-2.1, 2.1), new Interval(-2.2, 2.2), new Interval(-2.3, 2.3), new Interval(-2.4, 2.4), new Interval(-2.5, 2.5), new Interval(-2.6, 2.6), new Interval(-2.7, 2.7), new Interval(-2.8, 2.8), new Interval(-2.9, 2.9), new Interval(-3, 3), new Interval(-3.1, 3.1) });
            // The default steps 12 degrees per section, so the 31 sections turn through a full 360
            // degrees.
            pManager.AddNumberParameter("Rotations 1", "R¹", "A list of rotations of the twisted box curve around the twisted box centers at every {t} division parameter, in degrees", GH_ParamAccess.list, new List<double> { 0, 12, 24, 36, 48, 60, 72, 84, 96, 108, 120, 132, 144, 156, 168, 180, 192, 204, 216, 228, 240, 252, 264, 276, 288, 300, 312, 324, 336, 348, 360 });
            // The single default 0 is padded to every section in SolveInstance, so by default
            // there is no second rotation.
            pManager.AddNumberParameter("Rotations 2", "R¹", "A list of rotations of the twisted box curve around the curve at every {t} division parameter, in degrees" + Environment.NewLine + "(if the twisted box curve is centered on the curve the effect will look the same as rotation 1)", GH_ParamAccess.list, new List<double> { 0 });
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param = new Parameter_TwistedBox();
            pManager.AddParameter(param, "Twisted Boxes", "TB", "Resulting twisted boxes along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Grasshopper.Kernel.Types.GH_Curve crv = null;
            // With no curve, or an invalid one, the method returns before setting any output.
            if (!DA.GetData(0, ref crv)) return;
            if (!crv.IsValid) return;

            Curve crvIn = null;
            crv.CastTo(out crvIn);
            DA.GetData(0, ref crvIn);

            List<double> tParamsIn = new List<double>();
            DA.GetDataList(1, tParamsIn);
            bool weighted = false;
            DA.GetData(2, ref weighted);
            List<Interval> sizesX = new List<Interval>();
            DA.GetDataList(3, sizesX);
            List<Interval> sizesY = new List<Interval>();
            DA.GetDataList(4, sizesY);
            List<double> rotations1 = new List<double>();
            DA.GetDataList(5, rotations1);
            List<double> rotations2 = new List<double>();
            DA.GetDataList(6, rotations2);

            // Every other list may be shorter than the t list but not longer. For example, 31 t
            // values with 40 X sizes fail here: no boxes are output, only one error for each list
            // that is too long.
            bool pass = (tParamsIn.Count >= sizesX.Count) && (tParamsIn.Count >= sizesY.Count) && (tParamsIn.Count >= rotations1.Count) && (tParamsIn.Count >= rotations2.Count);
            if (!pass)
            {
                if (tParamsIn.Count < sizesX.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more {x} sizes than {t} curve division parameters.");
                }
                if (tParamsIn.Count < sizesY.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more {y} sizes than {t} curve division parameters.");
                }
                if (tParamsIn.Count < rotations1.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more rotation 1's than {t} curve division parameters.");
                }
                if (tParamsIn.Count < rotations2.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You cannot supply more rotation 2's than {t} curve division parameters.");
                }
            }
            else
            {
                if (tParamsIn.Count == 1)
                {
                    // A lone parameter becomes the pair [0, t], so it yields one box from the
                    // curve start to t. The length check has already run, so the other lists are
                    // padded to this new count of two.
                    tParamsIn.Insert(0, 0.0);
                }
                List<GH_TwistedBox> crvTwBoxes = new List<GH_TwistedBox>();

                // Each list shorter than the t list is padded by repeating its last entry. For
                // example, Rotations 2 = {0} with 31 t values becomes 31 zeros.
                if (tParamsIn.Count > sizesX.Count)
                {
                    int diff = Math.Abs(tParamsIn.Count - sizesX.Count);
                    for (int i = 0; i < diff; i++)
                    {
                        sizesX.Add(sizesX[sizesX.Count - 1]);
                    }
                }
                if (tParamsIn.Count > sizesY.Count)
                {
                    int diff = Math.Abs(tParamsIn.Count - sizesY.Count);
                    for (int i = 0; i < diff; i++)
                    {
                        sizesY.Add(sizesY[sizesY.Count - 1]);
                    }
                }
                if (tParamsIn.Count > rotations1.Count)
                {
                    int diff = Math.Abs(tParamsIn.Count - rotations1.Count);
                    for (int i = 0; i < diff; i++)
                    {
                        rotations1.Add(rotations1[rotations1.Count - 1]);
                    }
                }
                if (tParamsIn.Count > rotations2.Count)
                {
                    int diff = Math.Abs(tParamsIn.Count - rotations2.Count);
                    for (int i = 0; i < diff; i++)
                    {
                        rotations2.Add(rotations2[rotations2.Count - 1]);
                    }
                }

                Interval crvInterval = new Interval(0.0, 1.0);
                // Setting the domain to 0..1 lets the raw t inputs act as curve parameters in the
                // weighted branch. It also puts the normalized-length lookups in the same range.
                // This changes the curve object read from the input.
                crvIn.Domain = crvInterval;

                List<double> tParams = new List<double>();

                for (int i = 0; i < tParamsIn.Count; i++)
                {
                    // Weighted keeps t as a plain curve parameter, so points crowd wherever the
                    // curve's parameterization does. Unweighted treats t as a fraction of arc
                    // length; for example, 0.5 maps to the parameter at the curve's length
                    // midpoint.
                    if (weighted)
                    {
                        tParams.Add(tParamsIn[i]);
                    }
                    else
                    {
                        double curveTParams = 0;
                        List<double> tVals = new List<double>();
                        // The value is paired with the opposite end of the range and read back
                        // from its own slot: index 0 when t is 0, index 1 otherwise.
                        if (tParamsIn[i] == 0)
                        {
                            tVals.Add(tParamsIn[i]);
                            tVals.Add(1.0);
                            double[] curveTs = crvIn.NormalizedLengthParameters(tVals.ToArray(), Grasshopper.Kernel.GH_Component.DocumentTolerance());
                            curveTParams = curveTs[0];
                        }
                        else
                        {
                            tVals.Add(0.0);
                            tVals.Add(tParamsIn[i]);
                            double[] curveTs = crvIn.NormalizedLengthParameters(tVals.ToArray(), Grasshopper.Kernel.GH_Component.DocumentTolerance());
                            curveTParams = curveTs[1];
                        }
                        tParams.Add(curveTParams);
                    }
                }

                List<Plane> plnsU = new List<Plane>();
                for (int i = 0; i < tParams.Count; i++)
                {
                    List<double> tVals = new List<double>();
                    Plane plnU = new Plane();
                    // Each frame is requested in its own two-entry list together with a curve end
                    // and read back from its slot, the same pairing as above. Frames are therefore
                    // computed per parameter rather than from the whole list at once.
                    if (tParams[i] == 0)
                    {
                        tVals.Add(tParams[i]);
                        tVals.Add(1.0);
                        Plane[] plns = crvIn.GetPerpendicularFrames(tVals);
                        plnU = plns[0];
                    }
                    else
                    {
                        tVals.Add(0.0);
                        tVals.Add(tParams[i]);
                        Plane[] plns = crvIn.GetPerpendicularFrames(tVals);
                        plnU = plns[1];
                    }
                    plnsU.Add(plnU);
                }

                List<Rectangle3d> rects = new List<Rectangle3d>();
                for (int i = 0; i < plnsU.Count; i++)
                {
                    // The rectangle lies in the frame plane, with its x and y extents taken from
                    // the intervals in frame coordinates. For example, ±1 by ±0.5 gives a 2 by 1
                    // rectangle centred on the curve point.
                    Rectangle3d rect = new Rectangle3d(plnsU[i], sizesX[i], sizesY[i]);
                    // Rotation 1 turns the rectangle about its own centre, then rotation 2 turns
                    // it about the curve point, both around the frame normal. Degrees convert to
                    // radians, so 90 becomes π/2. When the intervals are centred on 0 both centres
                    // coincide and the two rotations simply add.
                    rect.Transform(Transform.Rotation((Math.PI / 180) * rotations1[i], plnsU[i].ZAxis, rect.Center));
                    rect.Transform(Transform.Rotation((Math.PI / 180) * rotations2[i], plnsU[i].ZAxis, plnsU[i].Origin));
                    rects.Add(rect);
                }

                // Each neighbouring pair of rectangles forms one box, so n parameters give n-1
                // boxes. The first four control points of a rectangle's NURBS curve are its four
                // corners; the box takes section i's corners first, then section i+1's.
                for (int i = 0; i < rects.Count - 1; i++)
                {
                    List<Point3d> rectPts1 = new List<Point3d>();
                    List<Point3d> rectPts0 = new List<Point3d>();
                    for (int j = 0; j < 4; j++)
                    {
                        rectPts1.Add(rects[i + 1].ToNurbsCurve().Points[j].Location);
                        rectPts0.Add(rects[i].ToNurbsCurve().Points[j].Location);
                    }
                    List<Point3d> twPts = new List<Point3d>();
                    twPts.AddRange(rectPts0);
                    twPts.AddRange(rectPts1);
                    GH_TwistedBox twBox = new GH_TwistedBox(twPts);
                    crvTwBoxes.Add(twBox);
                }

                List<GH_TwistedBox> crvTwBoxesResult = new List<GH_TwistedBox>();

                // Corners are rebuilt in the order 0,3,7,4,1,2,6,5. New corners 0–3 are points 0
                // and 3 of section i followed by points 3 and 0 of section i+1. New corners 4–7
                // are points 1 and 2 of section i followed by points 2 and 1 of section i+1.
                for (int i = 0; i < crvTwBoxes.Count; i++)
                {
                    List<Point3d> twPts = new List<Point3d>();
                    twPts.Add(crvTwBoxes[i].Corner(0));
                    twPts.Add(crvTwBoxes[i].Corner(3));
                    twPts.Add(crvTwBoxes[i].Corner(7));
                    twPts.Add(crvTwBoxes[i].Corner(4));
                    twPts.Add(crvTwBoxes[i].Corner(1));
                    twPts.Add(crvTwBoxes[i].Corner(2));
                    twPts.Add(crvTwBoxes[i].Corner(6));
                    twPts.Add(crvTwBoxes[i].Corner(5));
                    GH_TwistedBox twBox = new GH_TwistedBox(twPts);
                    crvTwBoxesResult.Add(twBox);
                }
                DA.SetDataList(0, crvTwBoxesResult);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTBoxCrvVarIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // This id ties saved definitions to this component, so it must stay unchanged.
            get { return new Guid("2ac4587b-006a-47d0-8a69-e8cf2591af42"); }
        }
    }
}
