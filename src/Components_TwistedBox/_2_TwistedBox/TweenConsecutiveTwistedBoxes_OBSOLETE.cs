/*
 * Builds intermediate twisted boxes between each consecutive pair in an input list, one per tween
 * factor per pair. Each box is handled as its eight corners. With linear interpolation or fewer
 * than three boxes, each corner moves straight toward the matching corner of the next box.
 * Otherwise a degree-3 curve is interpolated through each corner index across all boxes, cut at
 * the inner boxes, and each span is sampled by arc length. Results come out span by span, with all
 * factors of a span grouped together.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._2_TwistedBox
{
    public class TweenConsecutiveTwistedBoxes_OBSOLETE : GH_Component
    {
        public TweenConsecutiveTwistedBoxes_OBSOLETE() : base("Tween Consecutive Twisted Boxes", "TwnConTBoxs", "Tween consecutively between a set of twisted boxes.", "Braravel", "Twisted Box") {}

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The one-element array is indexed at once, so this yields a single new
            // Parameter_TwistedBox, the same as constructing it directly.
            Parameter_TwistedBox pTweenBox = new[] {
                new Parameter_TwistedBox()
            }[0]; 
            pManager.AddParameter(pTweenBox, "Twisted Boxes", "TB", "Set of twisted boxes to tween between", GH_ParamAccess.list);

            // Factors are a list, so one run yields several tweens per pair. The default 0.5 gives
            // the midpoint of each pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Twisted Box at TB, 1.0 = Twisted Box at TB +1)", GH_ParamAccess.list, 0.5);

            // SolveInstance resets values outside 0 to 3 to linear. Values 1 to 3 select an entry
            // of the knot style list built in the curve branch.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox pTween = new[] {
                new Parameter_TwistedBox()
            }[0]; 
            pManager.AddParameter(pTween, "Tween", "T", "Resulting tween twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_TwistedBox> twistedBoxInput = new List<GH_TwistedBox>();
            DA.GetDataList<GH_TwistedBox>(0, twistedBoxInput);

            List<double> tweenFactorsInput = new List<double>();
            DA.GetDataList<double>(1, tweenFactorsInput);

            int interpolateInput = 0;
            DA.GetData(2, ref interpolateInput);

            List<GH_TwistedBox> tweenOutput = new List<GH_TwistedBox>();

            // With one box there is no pair, so the output is a single null. The linear loop below
            // then runs zero times because Count - 1 is 0. An empty input list gives an empty
            // output.
            if (twistedBoxInput.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Consecutive Twisted Boxes requires atleast two twisted boxes. Tweens will be null in lists containing only one twisted box.");
                tweenOutput.Add(null);
            }

            if (interpolateInput < 0 || interpolateInput > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolateInput = 0;
            }

            // With fewer than three boxes there is no inner box to split at, so even a spline
            // choice falls back to straight-line tweening.
            if (interpolateInput == 0 || twistedBoxInput.Count < 3)
            {
                for (int i = 0; i < twistedBoxInput.Count - 1; i++)
                {
                    // Output order is span first, then factor. Three boxes with factors {0.25,
                    // 0.75} give four boxes: span 0 at 0.25 and 0.75, then span 1 at 0.25 and
                    // 0.75.
                    for (int j = 0; j < tweenFactorsInput.Count; j++)
                    {
                        List<Point3d> tweenOutputPoints = new List<Point3d>();

                        for (int k = 0; k < 8; k++)
                        {
                            // Factors are not clamped. Corners (0,0,0) and (4,0,0) at 0.25 give
                            // (1,0,0), while 1.5 extrapolates to (6,0,0).
                            Vector3d vector = (twistedBoxInput[i + 1].Corner(k) - twistedBoxInput[i].Corner(k)) * tweenFactorsInput[j];
                            Point3d corner = twistedBoxInput[i].Corner(k) + vector;
                            tweenOutputPoints.Add(corner);
                        }

                        GH_TwistedBox tweenOutputBox = new GH_TwistedBox(tweenOutputPoints);
                        tweenOutput.Add(tweenOutputBox);
                    }
                }
            }

            else
            {
                // Index interpolateInput - 1 picks the style: 1 is Chord, 2 is ChordSquareRoot, 3
                // is Uniform. Type 0 never reaches this branch.
                List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                CurveKnotStyle chord = CurveKnotStyle.Chord;
                CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                CurveKnotStyle uniform = CurveKnotStyle.Uniform;

                knotStyles.Add(chord);
                knotStyles.Add(sqrt);
                knotStyles.Add(uniform);

                List<Curve> tweenCurves = new List<Curve>();

                // There is one path per corner index: curve i runs through corner i of every box
                // in list order, with the degree fixed at 3.
                for (int i = 0; i < 8; i++)
                {
                    List<Point3d> tweenPathPoints = new List<Point3d>();

                    for (int j = 0; j < twistedBoxInput.Count; j++)
                    {
                        tweenPathPoints.Add(twistedBoxInput[j].Corner(i));
                    }

                    Curve tweenPath = Curve.CreateInterpolatedCurve(tweenPathPoints, 3, knotStyles[interpolateInput - 1]);
                    tweenCurves.Add(tweenPath);
                }

                List<Curve> splitCurves = new List<Curve>();

                for (int i = 0; i < 8; i++)
                {
                    List<double> tParams = new List<double>();

                    // Only inner boxes supply split points. An interpolated curve passes through
                    // its points, so the closest-point parameter of box j's corner marks where
                    // that box sits on the path. The first and last boxes are the curve's ends.
                    for (int j = 1; j < twistedBoxInput.Count - 1; j++)
                    {
                        double tParam = 0.0;
                        tweenCurves[i].ClosestPoint(twistedBoxInput[j].Corner(i), out tParam);
                        tParams.Add(tParam);
                    }

                    // Splitting at Count - 2 parameters leaves the pieces between consecutive
                    // boxes. They are appended per corner, so splitCurves holds corner 0's spans,
                    // then corner 1's, and so on.
                    Curve[] split = tweenCurves[i].Split(tParams);
                    splitCurves.AddRange(split);
                }

                for (int i = 0; i < twistedBoxInput.Count - 1; i++)
                {
                    for (int j = 0; j < tweenFactorsInput.Count; j++)
                    {
                        List<Point3d> tweenOutputPoints = new List<Point3d>();

                        for (int k = 0; k < 8; k++)
                        {
                            Interval unitInterval = new Interval(0.0, 1.0);
                            // The index relies on each corner path yielding Count - 1 pieces. With
                            // four boxes, corner 2's span between boxes 1 and 2 is at 2 * 3 + 1 =
                            // 7. The domain is reset to 0..1 on every visit, once per factor.
                            splitCurves[k * (twistedBoxInput.Count - 1) + i].Domain = unitInterval;
                            // The factor is a fraction of the span's arc length rather than a
                            // parameter, so tweens spread evenly along each span however its knots
                            // fall.
                            Point3d corner = splitCurves[k * (twistedBoxInput.Count - 1) + i].PointAtNormalizedLength(tweenFactorsInput[j]);
                            tweenOutputPoints.Add(corner);
                        }

                        GH_TwistedBox tweenOutputBox = new GH_TwistedBox(tweenOutputPoints);
                        tweenOutput.Add(tweenOutputBox);
                    }
                }
            }

            DA.SetDataList(0, tweenOutput);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnConTBoxsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved components by this Guid, so it must stay unchanged for
            // existing definitions to find this component.
            get { return new Guid("2c79b4c5-3d96-4afe-997f-c442c7bd9a60"); }
        }
    }
}
