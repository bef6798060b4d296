/*
 * Builds a list of colors between each consecutive pair of input colors, with one output per pair
 * per tween factor, in pair order and then factor order. With linear type or fewer than three
 * colors, each channel is blended straight between the two colors. Otherwise the RGB values become
 * points of a polyline or interpolated NURBS curve, and the curve is split at the inner colors.
 * Each factor then picks a point on its pair's segment, either by parameter (weighted) or by
 * normalized arc length. Alpha never takes part in the curve: it is blended linearly or fixed at
 * 255, and factors are clamped to 0..1 first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using System.Drawing;

namespace Braravel.Components.Components_Color._1_Color
{
    public class TweenConsecutiveColors_OBSOLETE_2 : GH_Component
    {
        public TweenConsecutiveColors_OBSOLETE_2()
          : base("Tween Consecutive Colors", "TwnConCols",
              "Tween consecutively between a set of colors.",
              "Braravel", "Color")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Cl", "Set of colors to tween between", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color at Cl, 1.0 = Color at Cl +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input color " +
                "set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, " +
                "degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Include the transparencies (alpha values) of the colors in the tweening",
                GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween colors", GH_ParamAccess.list);
        }
        /// <summary>
        /// Order matters here. Interpolation type and degree are corrected before the curve is
        /// built. Factors are clamped before the copy in givenTweenFactors is taken, so every
        /// segment restarts from clamped values.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Color> colorSet = new List<Color>();
            DA.GetDataList(0, colorSet);

            List<double> tweenFactors = new List<double>();
            DA.GetDataList(1, tweenFactors);

            bool weighted = false;
            DA.GetData(2, ref weighted);

            int degree = 0;
            DA.GetData(3, ref degree);

            int interpolationType = 0;
            DA.GetData(4, ref interpolationType);

            bool includeAlpha = false;
            DA.GetData(5, ref includeAlpha);


            List<Color?> tweenColors = new List<Color?>();

            if (colorSet.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Tween Consecutive Colors requires atleast two colors. " +
                    "Tweens will be null in lists containing only one color.");
                tweenColors.Add(null);
            }

            else
            {

                if (interpolationType < 0 || interpolationType > 3)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                        "Valid interpolation values are 0,1,2,3. " +
                        "Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }

                // Negative degrees are made positive, and then 0 or an even value is raised by
                // one: -4 becomes 4 and then 5, and 0 becomes 1. Despite the Error level, solving
                // continues with the corrected value.
                degree = Math.Abs(degree);
                if (degree <= 0 || degree % 2 == 0)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        "Degree cannot be less than or equal to 0 and must be an odd number. " +
                        "The next highest positive odd number will be used.");
                    degree = degree + 1;
                }

                // This only posts a message; the weighted flag is not cleared, and the
                // straight-blend branch below never reads it.
                if ((interpolationType == 0 || colorSet.Count < 3 || degree == 1) && weighted)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                        "Linear interpolation and degree 1 tween paths cannot be weighted, " +
                        "weighted distribution requires a tween path with curvature.");
                }

                // Factors outside 0..1 are clamped, e.g. 1.3 becomes 1 and -0.2 becomes 0, so each
                // one addresses a point within its pair.
                for (int i = 0; i < tweenFactors.Count; i++)
                {
                    if (tweenFactors[i] < 0)
                    {
                        tweenFactors[i] = 0;
                    }

                    if (tweenFactors[i] > 1)
                    {
                        tweenFactors[i] = 1;
                    }
                }
                // Snapshot of the clamped factors. The weighted path overwrites tweenFactors
                // within a segment, and each pair restores them from this copy.
                List<double> givenTweenFactors = new List<double>(tweenFactors);

                Point3d weightedCurvePoint = new Point3d();
                Color tween = new Color();
                Interval weightedCurveDomain = new Interval(0.0, 1.0);
                NurbsCurve curve = null;
                List<Point3d> interpolationPts = new List<Point3d>();

                // The curve is skipped only for linear type with fewer than three colors and
                // degree 1. Every case that reaches the curve branch below is non-linear with
                // three or more colors, which makes the first clause true, so the curve is built
                // whenever it is used.
                if (!(interpolationType == 0 && colorSet.Count < 3) || degree != 1)
                {
                    List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                    knotStyles.Add(chord);
                    knotStyles.Add(sqrt);
                    knotStyles.Add(uniform);

                    // Each color maps to a point whose X, Y and Z are its R, G and B; alpha is
                    // left out of the curve.
                    for (int i = 0; i < colorSet.Count; i++)
                    {
                        int pointR = colorSet[i].R;
                        int pointG = colorSet[i].G;
                        int pointB = colorSet[i].B;
                        Point3d point = new Point3d(pointR, pointG, pointB);
                        interpolationPts.Add(point);
                    }

                    // Type 0 joins the points with straight spans. Types 1 to 3 pass through the
                    // points with knot styles Chord, ChordSquareRoot and Uniform, picked by
                    // interpolationType - 1.
                    if (interpolationType == 0)
                    {
                        Polyline colorPoly = new Polyline(interpolationPts);
                        curve = colorPoly.ToNurbsCurve();
                    }

                    else
                    {
                        Curve colorCurve =
                            Curve.CreateInterpolatedCurve(interpolationPts, degree, knotStyles[interpolationType - 1]);
                        curve = colorCurve.ToNurbsCurve();
                    }
                    // Reparameterizing to 0..1 puts the closest-point parameters and the tween
                    // factors on one scale.
                    curve.Domain = weightedCurveDomain;
                }

                // Straight per-channel blending; the curve is not used here. For r going from 0 to
                // 255 at factor 0.5, 127.5 goes through Convert.ToInt32, which rounds half to
                // even, giving 128.
                if (interpolationType == 0 || colorSet.Count < 3)
                {
                    for (int i = 0; i < colorSet.Count - 1; i++)
                    {
                        for (int j = 0; j < tweenFactors.Count; j++)
                        {
                            int aOld = colorSet[i].A;
                            int rOld = colorSet[i].R;
                            int gOld = colorSet[i].G;
                            int bOld = colorSet[i].B;
                            int aNew = colorSet[i + 1].A;
                            int rNew = colorSet[i + 1].R;
                            int gNew = colorSet[i + 1].G;
                            int bNew = colorSet[i + 1].B;

                            int a = 255;
                            if (includeAlpha)
                            {
                                a = Convert.ToInt32(aOld + tweenFactors[j] * (aNew - aOld));
                            }
                            int r = Convert.ToInt32(rOld + tweenFactors[j] * (rNew - rOld));
                            int g = Convert.ToInt32(gOld + tweenFactors[j] * (gNew - gOld));
                            int b = Convert.ToInt32(bOld + tweenFactors[j] * (bNew - bOld));

                            tween = Color.FromArgb(a, r, g, b);
                            tweenColors.Add(tween);
                        }
                    }
                }

                else
                {
                    // The split list starts with the domain start so that the first trim begins at
                    // 0.
                    List<double> curveParams = new List<double>() { curve.Domain.T0 };

                    // Closest-point parameters of the inner colors, each looked for after the
                    // previous one, split the curve into one segment for each consecutive pair of
                    // differing colors; a repeated color adds no split, and the start parameter
                    // cuts a closed curve at its seam.
                    for (int i = 1; i < colorSet.Count - 1; i++)
                    {
                        if (interpolationPts[i] == interpolationPts[i - 1])
                        {
                            continue;
                        }
                        double t = 0.0;
                        curve.Trim(curveParams[curveParams.Count - 1], curve.Domain.T1).ClosestPoint(interpolationPts[i], out t);
                        curveParams.Add(t);
                    }
                    // If splitting yields nothing, the whole curve serves as the only segment.
                    Curve[] curves = curve.Split(curveParams);
                    if (curves == null || curves.Length == 0)
                    {
                        curves = new Curve[] { curve };
                    }
                    // seg counts the differing pairs seen so far. It starts at -1 so the first
                    // differing pair uses segment 0, and equal pairs, which added no split, do not
                    // advance it.
                    int seg = -1;

                    for (int i = 0; i < colorSet.Count - 1; i++)
                    {
                        bool samePoint = interpolationPts[i] == interpolationPts[i + 1];
                        if (!samePoint)
                        {
                            seg++;
                            // Each segment gets the domain 0..1, so a factor is a parameter along
                            // that one segment.
                            curves[seg].Domain = weightedCurveDomain;
                        }
                        tweenFactors = new List<double>(givenTweenFactors);
                        for (int j = 0; j < tweenFactors.Count; j++)
                        {
                            // Two equal colors give that same color for every factor; only alpha
                            // can still vary.
                            if (samePoint)
                            {
                                weightedCurvePoint = interpolationPts[i];
                            }
                            else if (weighted)
                            {
                                // Weighted: the factor is used as a curve parameter, so spacing
                                // follows the curve's parameterization rather than its length.
                                weightedCurvePoint = curves[seg].PointAt(tweenFactors[j]);
                                Interval length = new Interval(0, tweenFactors[j]);

                                double dimLength = curves[seg].GetLength(length);
                                double dimMin = 0.0;
                                double dimMax = curves[seg].GetLength();

                                double remapMin = 0.0;
                                double remapMax = 1.0;

                                // With both minimums zero, this is the arc length up to the factor
                                // divided by the segment length. For example, 40 of 100 gives 0.4,
                                // and that ratio then drives the alpha blend.
                                double remappedLength =
                                      remapMin + ((dimLength - dimMin) * (remapMax - remapMin) / (dimMax - dimMin));

                                // This overwrites the factor for this segment's alpha tween; each
                                // segment starts again from the factors as given.
                                tweenFactors[j] = remappedLength;
                            }

                            else
                            {
                                // Unweighted: the factor is a fraction of arc length, so tweens
                                // are spaced evenly along the segment.
                                weightedCurvePoint = curves[seg].PointAtNormalizedLength(tweenFactors[j]);
                            }

                            int a = 255;
                            if (includeAlpha)
                            {
                                int aOld = colorSet[i].A;
                                int aNew = colorSet[i + 1].A;
                                a = Convert.ToInt32(aOld + tweenFactors[j] * (aNew - aOld));
                            }
                            int r = Convert.ToInt32(weightedCurvePoint.X);
                            int g = Convert.ToInt32(weightedCurvePoint.Y);
                            int b = Convert.ToInt32(weightedCurvePoint.Z);

                            // An interpolated curve can overshoot the 0..255 cube between colors,
                            // so each channel is clamped before Color.FromArgb, which rejects
                            // values outside 0..255.
                            r = r > 255 ? 255 : r;
                            r = r < 0 ? 0 : r;
                            g = g > 255 ? 255 : g;
                            g = g < 0 ? 0 : g;
                            b = b > 255 ? 255 : b;
                            b = b < 0 ? 0 : b;

                            tween = Color.FromArgb(a, r, g, b);
                            tweenColors.Add(tween);
                        }
                    }
                }
                DA.SetDataList(0, tweenColors);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Braravel.Properties.Resources.PfTwnConColsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // manages visibility state of the control on the toolbar
            get
            {
                // Hidden keeps this component off the toolbar.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it has to
            // stay fixed.
            get { return new Guid("3351cf6f-32d6-42c3-b017-797ce7558a30"); }
        }
    }
}
