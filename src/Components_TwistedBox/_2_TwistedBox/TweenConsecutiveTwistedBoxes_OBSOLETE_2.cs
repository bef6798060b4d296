/*
 * Produces tween twisted boxes between each consecutive pair of an input list, with a choice of
 * path degree, knot style and weighting. Inputs are cleaned first: an out-of-range interpolation
 * type falls back to linear, and the degree is made a positive odd number. Each of the eight
 * corner indices gets a path through that corner of every box, reparameterised to 0..1. When the
 * path is curved, it is split at the inner boxes and each span is sampled either by parameter
 * (Weighted) or by a clamped arc-length fraction. Linear type, degree 1, or fewer than three boxes
 * instead move each corner straight toward the next box.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._2_TwistedBox
{
    public class TweenConsecutiveTwistedBoxes_OBSOLETE_2 : GH_Component
    {
        public TweenConsecutiveTwistedBoxes_OBSOLETE_2() : base("Tween Consecutive Twisted Boxes", "TwnConTBoxs", "Tween consecutively between a set of twisted boxes.", "Braravel", "Twisted Box") {}

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox pTweenBox = new[] {
                new Parameter_TwistedBox()
            }[0]; 
            pManager.AddParameter(pTweenBox, "Twisted Boxes", "TB", "Set of twisted boxes to tween between", GH_ParamAccess.list);

            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Twisted Box at TB, 1.0 = Twisted Box at TB +1)", GH_ParamAccess.list, 0.5);

            // Weighted only matters on the curved-path branch; the straight-line branch ignores
            // it.
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input twisted box set and the tween path curvature", GH_ParamAccess.item, false);

            // The default 3 already passes the odd-number check below, so it is used as given.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);

            pManager.AddIntegerParameter("Interpolation Type", "I", 
                "Determines how the tween path is interpolated" + Environment.NewLine + 
                Environment.NewLine +
                "0 = Linear" + Environment.NewLine +
                "1 = Chord" + Environment.NewLine +
                "2 = Square Root" + Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);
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

            bool weightedInput = false;
            DA.GetData<bool>(2, ref weightedInput);

            int degreeInput = 0;
            DA.GetData(3, ref degreeInput);

            int interpolateInput = 0;
            DA.GetData(4, ref interpolateInput);

            List<GH_TwistedBox> tweenOutput = new List<GH_TwistedBox>();

            //ERROR CHECKING.

            if (twistedBoxInput.Count == 1)
            {
                // With one box nothing else runs, since all path building, tweening and output
                // setting sit in the else branch below.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Consecutive Twisted Boxes requires atleast two twisted boxes. Tweens will be null in lists containing only one twisted box.");
                tweenOutput.Add(null);
            }

            else
            {
                if (interpolateInput < 0 || interpolateInput > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolateInput = 0;
                }

                // Taking the absolute value first means a negative degree is treated by its
                // magnitude.
                degreeInput = Math.Abs(degreeInput);

                // Odd values pass through unchanged, while zero and even values go up by one: 0
                // becomes 1, 2 becomes 3, and -4 becomes 4, then 5.
                if (degreeInput <= 0 || degreeInput % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degreeInput++;
                }

                // This is the same test that later picks straight-line tweening, so a true
                // Weighted would have no effect. The warning reports this without changing any
                // input.
                if (interpolateInput == 0 || twistedBoxInput.Count < 3 || degreeInput == 1)
                {
                    if (weightedInput == true)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                    }
                }

                //ERROR CHECKING.

                //TWEEN PATHING.

                Interval unitDomain = new Interval(0.0, 1.0);
                // This variable is reused across corners; each iteration assigns a fresh curve to
                // it before storing it.
                NurbsCurve tweenPath = null;
                List<NurbsCurve> tweenCurves = new List<NurbsCurve>();
                List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();

                // With the operands of the warning test above flipped to "or", paths are built for every
                // two-box input except linear degree-1 ones.
                if (interpolateInput != 0 || twistedBoxInput.Count >= 3 || degreeInput != 1)
                {
                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;

                    knotStyles.Add(chord);
                    knotStyles.Add(sqrt);
                    knotStyles.Add(uniform);

                    for (int j = 0; j < 8; j++)
                    {
                        List<Point3d> tweenPathPoints = new List<Point3d>();

                        for (int t = 0; t < twistedBoxInput.Count; t++)
                        {
                            tweenPathPoints.Add(twistedBoxInput[t].Corner(j));
                        }

                        // Type 0 gives a polyline path through the corners. Types 1 to 3 index
                        // knotStyles as Chord, ChordSquareRoot and Uniform.
                        if (interpolateInput == 0)
                        {
                            Polyline tweenPolyline = new Polyline(tweenPathPoints);
                            tweenPath = tweenPolyline.ToNurbsCurve();
                        }

                        else
                        {
                            // The interpolated curve passes through every corner, which the
                            // closest-point splitting below depends on to land exactly on the
                            // boxes.
                            Curve tweenInterpolateCurve = Curve.CreateInterpolatedCurve(tweenPathPoints, degreeInput, knotStyles[interpolateInput - 1]);
                            tweenPath = tweenInterpolateCurve.ToNurbsCurve();
                        }

                        // Setting the whole path's domain to 0..1 puts the split parameters found
                        // below in that range.
                        tweenPath.Domain = unitDomain;
                        tweenCurves.Add(tweenPath);
                    }
                }

                //TWEEN PATHING.

                //TWEEN EVALUATION.

                if (interpolateInput == 0 || twistedBoxInput.Count < 3 || degreeInput == 1)
                {
                    // Straight-line tweening runs per span and per factor and is unclamped: a
                    // factor of 1.5 lands half a span beyond the next box's corner.
                    for (int b = 0; b < twistedBoxInput.Count - 1; b++)
                    {
                        for (int f = 0; f < tweenFactorsInput.Count; f++)
                        {
                            List<Point3d> tweenOutputPoints = new List<Point3d>();

                            for (int i = 0; i < 8; i++)
                            {
                                // Example: corners (0,0,0) and (2,4,0) at factor 0.5 give (1,2,0).
                                Vector3d vector = (twistedBoxInput[b + 1].Corner(i) - twistedBoxInput[b].Corner(i)) * tweenFactorsInput[f];
                                Point3d corner = twistedBoxInput[b].Corner(i) + vector;
                                tweenOutputPoints.Add(corner);
                            }

                            GH_TwistedBox tweenOutputBox = new GH_TwistedBox(tweenOutputPoints);
                            tweenOutput.Add(tweenOutputBox);
                        }
                    }
                }

                else
                {
                    List<Curve> splitCurves = new List<Curve>();

                    for (int j = 0; j < 8; j++)
                    {
                        List<double> tParams = new List<double>();

                        // Only inner boxes are used here. Their corners lie on the path, so each
                        // closest-point parameter is where that box sits, and splitting there
                        // leaves Count - 1 spans per corner path.
                        for (int i = 1; i < twistedBoxInput.Count - 1; i++)
                        {
                            double tParam = 0.0;
                            tweenCurves[j].ClosestPoint(twistedBoxInput[i].Corner(j), out tParam);
                            tParams.Add(tParam);
                        }

                        // Spans are appended per corner, so corner i's span b lands at i * (Count
                        // - 1) + b, as long as each split yields Count - 1 pieces.
                        Curve[] split = tweenCurves[j].Split(tParams);
                        splitCurves.AddRange(split);
                    }

                    for (int b = 0; b < twistedBoxInput.Count - 1; b++)
                    {
                        for (int f = 0; f < tweenFactorsInput.Count; f++)
                        {
                            List<Point3d> tweenOutputPoints = new List<Point3d>();

                            for (int i = 0; i < 8; i++)
                            {
                                Interval unitInterval = new Interval(0.0, 1.0);
                                // Each span is reparameterised to 0..1 so that a factor maps
                                // directly onto it. With five boxes, corner 3's span b = 2 is
                                // index 3 * 4 + 2 = 14.
                                splitCurves[i * (twistedBoxInput.Count - 1) + b].Domain = unitInterval;

                                Point3d corner = new Point3d();

                                if (weightedInput == true)
                                {
                                    // Weighted reads the factor as a parameter on the span, so
                                    // spacing follows the span's parameterisation rather than its
                                    // length. The factor is not clamped in this case.
                                    corner = splitCurves[i * (twistedBoxInput.Count - 1) + b].PointAt(tweenFactorsInput[f]);
                                }
                                else
                                {
                                    // Unweighted factors are clamped to 0..1 as arc-length
                                    // fractions. The clamped value is written back into the shared
                                    // factor list, so later corners and spans read it; clamping it
                                    // again leaves it unchanged.
                                    if (tweenFactorsInput[f] < 0.0)
                                    {
                                        tweenFactorsInput[f] = 0.0;
                                    }

                                    else if (tweenFactorsInput[f] > 1.0)
                                    {
                                        tweenFactorsInput[f] = 1.0;
                                    }

                                    // PointAtNormalizedLength places each corner at that fraction
                                    // of the span's length, so factors spread evenly along the
                                    // span.
                                    corner = splitCurves[i * (twistedBoxInput.Count - 1) + b].PointAtNormalizedLength(tweenFactorsInput[f]);
                                }

                                tweenOutputPoints.Add(corner);
                            }

                            GH_TwistedBox tweenOutputBox = new GH_TwistedBox(tweenOutputPoints);
                            tweenOutput.Add(tweenOutputBox);
                        }
                    }
                }

                //TWEEN EVALUATION.

                DA.SetDataList(0, tweenOutput);
            }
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
            get { return new Guid("e5145bb1-1d6a-452e-9251-ad6187da552f"); }
        }
    }
}
