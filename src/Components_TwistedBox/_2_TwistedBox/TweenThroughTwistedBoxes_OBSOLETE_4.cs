/*
 * Produces tween twisted boxes at positions along a whole ordered set of boxes, one per factor,
 * rather than per consecutive pair. Interpolation type and degree are cleaned up first. A path is
 * then built through each of the eight corner indices across all boxes and reparameterised to
 * 0..1. Without Equalized, each factor becomes a span index plus a 0..1 fraction within that span,
 * applied either as a straight move between two boxes or on the matching split piece of the curved
 * path. With Equalized, factors are sampled on the whole unsplit path. Normalized chooses whether
 * factors are read on a 0..1 scale or on a 0..Count-1 index scale.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Braravel.Properties;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._2_TwistedBox
{
    public class TweenThroughTwistedBoxes_OBSOLETE_4 : GH_Component
    {
        public TweenThroughTwistedBoxes_OBSOLETE_4() : base("Tween Through Twisted Boxes", "TwnThruTBoxs", "Tween through a set of twisted boxes.", "Braravel", "Twisted Box") {}

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox pTweenBox = new[] {
                new Parameter_TwistedBox()
            }[0]; 
            pManager.AddParameter(pTweenBox, "Twisted Boxes", "TB", "Set of twisted boxes to tween through", GH_ParamAccess.list);

            pManager.AddNumberParameter("Factor", "F", 
                "Tween factor (0.0 = Twisted Box at TB start, 1.0 = Twisted Box at TB end), unless Normalized is False", GH_ParamAccess.list, 0.5);

            // The default true means factors run 0..1 across the whole set; false reads them as
            // box indices.
            pManager.AddBooleanParameter("Normalized", "N", 
                "If False, the rules for factor are (0.0 = Twisted Box at index 0, Index number of last twisted box = Twisted Box at last index)" + Environment.NewLine + 
                Environment.NewLine +
                "The tween factor range from one twisted box to the next twisted box in the list is:" + Environment.NewLine +
                "Index number of a twisted box = the twisted box at that index, Index number of the next twisted box = the next twisted box in the list, factors between the twisted box index numbers will be the corresponding tweens." + Environment.NewLine +
                Environment.NewLine +
                "For instance:" + Environment.NewLine +
                "A tween factor of 2.5 will result in a tween twisted box halfway between the twisted box at index 2 and the twisted box at index 3.", GH_ParamAccess.item, true);

            // Equalized skips the span split and samples each corner's full path, so tweens are
            // not anchored to the inner boxes.
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input twisted box set", GH_ParamAccess.item, false);
            
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input twisted box set and the tween path curvature", GH_ParamAccess.item, false);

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
            pManager.AddParameter(pTween, "Tween", "T", "Resulting tween twisted box", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_TwistedBox> twistedBoxInput = new List<GH_TwistedBox>();
            DA.GetDataList<GH_TwistedBox>(0, twistedBoxInput);

            List<double> tweenFactorsInput = new List<double>();
            DA.GetDataList<double>(1, tweenFactorsInput);

            bool normalizedInput = false;
            DA.GetData<bool>(2, ref normalizedInput);

            bool equalizedInput = false;
            DA.GetData<bool>(3, ref equalizedInput);

            bool weightedInput = false;
            DA.GetData<bool>(4, ref weightedInput);

            int degreeInput = 0;
            DA.GetData(5, ref degreeInput);

            int interpolateInput = 0;
            DA.GetData(6, ref interpolateInput);

            List<GH_TwistedBox> tweenOutput = new List<GH_TwistedBox>();

            //ERROR CHECKING.

            if (twistedBoxInput.Count == 1)
            {
                // With one box only a remark is added. Everything else, including setting the
                // output, is in the else branch.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Twisted Boxes requires atleast two twisted boxes. Tweens will be null in lists containing only one twisted box.");
            }

            else
            {
                if (interpolateInput < 0 || interpolateInput > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolateInput = 0;
                }

                // A negative degree takes its magnitude here. The check below then raises zero or
                // even values by one, so 2 becomes 3 and -4 becomes 5.
                degreeInput = Math.Abs(degreeInput);

                if (degreeInput <= 0 || degreeInput % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degreeInput++;
                }

                // Without Equalized, these cases use straight lines. The warning is skipped under
                // Equalized because that mode applies Weighted to the full path, even when it is a
                // polyline.
                if (interpolateInput == 0 || twistedBoxInput.Count < 3 || degreeInput == 1)
                {
                    if (weightedInput == true && equalizedInput == false)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                    }
                }

                //ERROR CHECKING.

                //TWEEN PATHING.

                Interval unitDomain = new Interval(0.0, 1.0);
                NurbsCurve tweenPath = null;
                List<NurbsCurve> tweenCurves = new List<NurbsCurve>();
                List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();

                // Equalized forces path building even for a linear, two-box, degree-1 input, since
                // that mode always samples the paths.
                if (interpolateInput != 0 || twistedBoxInput.Count >= 3 || degreeInput != 1 || equalizedInput == true)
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

                        // Type 0 makes a polyline through the corners. Types 1 to 3 choose Chord,
                        // ChordSquareRoot and Uniform knots.
                        if (interpolateInput == 0)
                        {
                            Polyline tweenPolyline = new Polyline(tweenPathPoints);
                            tweenPath = tweenPolyline.ToNurbsCurve();
                        }

                        else
                        {
                            Curve tweenInterpolateCurve = Curve.CreateInterpolatedCurve(tweenPathPoints, degreeInput, knotStyles[interpolateInput - 1]);
                            tweenPath = tweenInterpolateCurve.ToNurbsCurve();
                        }

                        // The full path is reparameterised to 0..1; both the split parameters and
                        // the Equalized PointAt calls depend on this.
                        tweenPath.Domain = unitDomain;
                        tweenCurves.Add(tweenPath);
                    }
                }

                //TWEEN PATHING.

                //TWEEN EVALUATION. 

                if (equalizedInput == false)
                {
                    if (normalizedInput == true)
                    {
                        // Normalized factors are rescaled from 0..1 to 0..Count-1, overwriting the
                        // factor list in place. With five boxes, 0.5 becomes 2.0 and 0.625 becomes
                        // 2.5.
                        double oldMin = 0.0;
                        double oldMax = 1.0;
                        double newMin = 0.0;
                        double newMax = twistedBoxInput.Count - 1;

                        for (int i = 0; i < tweenFactorsInput.Count; i++)
                        {
                            tweenFactorsInput[i] = newMin + (tweenFactorsInput[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    List<int> tweenIndices = new List<int>();
                    List<double> tweenFactorIndex = new List<double>();

                    for (int i = 0; i < tweenFactorsInput.Count; i++)
                    {
                        int index = 0;
                        double factorIndex = 0.0;

                        // Each factor becomes a span index and a fraction inside that span. Values
                        // at or below 0 pin to the start of span 0.
                        if (tweenFactorsInput[i] <= 0.0)
                        {
                            index = 0;
                            factorIndex = 0.0;
                        }

                        else if (tweenFactorsInput[i] >= twistedBoxInput.Count - 1)
                        {
                            // Values at or past the last box pin to the end of the last span:
                            // index Count - 2 with fraction 1.0. With four boxes, 3.7 gives span 2
                            // at 1.0 rather than an index past the list.
                            index = twistedBoxInput.Count - 2;
                            factorIndex = 1.0;
                        }

                        else
                        {
                            // In range, the integer part picks the span and the remainder is the
                            // fraction: 2.5 gives span 2 at 0.5, and an exact 2.0 gives the start
                            // of span 2.
                            index = (int)Math.Floor(tweenFactorsInput[i]);
                            factorIndex = tweenFactorsInput[i] % 1.0;
                        }

                        tweenIndices.Add(index);
                        tweenFactorIndex.Add(factorIndex);
                    }

                    // The fractions are already within 0..1, so each straight-line corner lies on
                    // the segment between the two boxes of its span.
                    if (interpolateInput == 0 || twistedBoxInput.Count < 3 || degreeInput == 1)
                    {
                        for (int i = 0; i < tweenFactorsInput.Count; i++)
                        {
                            GH_TwistedBox tweenOutputBox = new GH_TwistedBox();
                            List<Point3d> tweenOutputPoints = new List<Point3d>();

                            for (int j = 0; j < 8; j++)
                            {
                                // Example with Normalized off: corner (0,0,0) on box 1 and (0,6,0)
                                // on box 2 with factor 1.5 give span 1, fraction 0.5, and corner
                                // (0,3,0).
                                Vector3d vector = (twistedBoxInput[tweenIndices[i] + 1].Corner(j) - twistedBoxInput[tweenIndices[i]].Corner(j)) * tweenFactorIndex[i];
                                Point3d corner = twistedBoxInput[tweenIndices[i]].Corner(j) + vector;
                                tweenOutputPoints.Add(corner);
                            }

                            tweenOutputBox.Set(tweenOutputPoints);
                            tweenOutput.Add(tweenOutputBox);
                        }
                    }

                    else
                    {
                        List<Curve> splitCurves = new List<Curve>();

                        // The inner boxes' closest-point parameters cut each corner path into
                        // Count - 1 spans, which are appended corner by corner.
                        for (int j = 0; j < 8; j++)
                        {
                            List<double> tParams = new List<double>();

                            for (int i = 1; i < twistedBoxInput.Count - 1; i++)
                            {
                                double tParam = 0.0;
                                tweenCurves[j].ClosestPoint(twistedBoxInput[i].Corner(j), out tParam);
                                tParams.Add(tParam);
                            }

                            Curve[] split = tweenCurves[j].Split(tParams);
                            splitCurves.AddRange(split);
                        }

                        for (int i = 0; i < tweenFactorsInput.Count; i++)
                        {
                            GH_TwistedBox tweenOutputBox = new GH_TwistedBox();
                            List<Point3d> tweenOutputPoints = new List<Point3d>();
                            Point3d corner = new Point3d();

                            for (int j = 0; j < 8; j++)
                            {
                                // Index j * (Count - 1) + span finds this corner's piece for the
                                // factor's span, assuming Count - 1 pieces per corner. Each piece
                                // is reset to 0..1 so the fraction maps onto it.
                                splitCurves[j * (twistedBoxInput.Count - 1) + tweenIndices[i]].Domain = unitDomain;

                                if (weightedInput == true)
                                {
                                    // Weighted reads the fraction as a parameter, so spacing
                                    // follows the span's parameterisation. Otherwise the fraction
                                    // is taken of the span's arc length.
                                    corner = splitCurves[j * (twistedBoxInput.Count - 1) + tweenIndices[i]].PointAt(tweenFactorIndex[i]);
                                }

                                else
                                {
                                    corner = splitCurves[j * (twistedBoxInput.Count - 1) + tweenIndices[i]].PointAtNormalizedLength(tweenFactorIndex[i]);
                                }

                                tweenOutputPoints.Add(corner);
                            }

                            tweenOutputBox.Set(tweenOutputPoints);
                            tweenOutput.Add(tweenOutputBox);
                        }
                    }
                }

                else
                {
                    // Equalized works on a 0..1 scale, so index-scale factors are mapped down:
                    // with five boxes, 2.0 becomes 0.5. Normalized factors are used unchanged.
                    if (normalizedInput == false)
                    {
                        double oldMin = 0.0;
                        double oldMax = twistedBoxInput.Count - 1;
                        double newMin = 0.0;
                        double newMax = 1.0;

                        for (int i = 0; i < tweenFactorsInput.Count; i++)
                        {
                            tweenFactorsInput[i] = newMin + (tweenFactorsInput[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    // Factors here are neither clamped nor split into spans; each one is applied
                    // to the full corner path.
                    for (int i = 0; i < tweenFactorsInput.Count; i++)
                    {
                        GH_TwistedBox tweenOutputBox = new GH_TwistedBox();
                        List<Point3d> tweenOutputPoints = new List<Point3d>();
                        Point3d corner = new Point3d();

                        for (int j = 0; j < 8; j++)
                        {
                            // With Weighted, the factor is a parameter on the whole path, so
                            // spacing follows its parameterisation. Without it, the factor is a
                            // fraction of total arc length, wherever the inner boxes lie.
                            if (weightedInput == true)
                            {
                                corner = tweenCurves[j].PointAt(tweenFactorsInput[i]);
                            }

                            else
                            {
                                corner = tweenCurves[j].PointAtNormalizedLength(tweenFactorsInput[i]);
                            }

                            tweenOutputPoints.Add(corner);
                        }

                        tweenOutputBox.Set(tweenOutputPoints);
                        tweenOutput.Add(tweenOutputBox);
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
                return Resources.PfTwnThruTBoxsIcon;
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
            get { return new Guid("53ba0e35-4d6a-4323-9962-47322236b6dc"); }
        }
    }
}
