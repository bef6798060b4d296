/*
 * Produces tween colors from a list of colors and a list of factors: for each neighbouring pair of
 * colors, in order, one color per factor, so the output holds (pairs × factors) colors.
 * SolveInstance first reads and adjusts the inputs. It resets out-of-range interpolation types to
 * 0, makes the degree positive and odd, clamps factors to 0..1, and with Loopback appends the
 * first color again. It then either blends the ARGB channels of each pair in a straight line, or
 * builds a curve through the colors as RGB points, splits it at each interior color and samples
 * one segment per pair. Alpha is blended linearly between the pair's alphas, or fixed at 255 when
 * Alpha is false. Exactly one color raises an error and sets no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Color._1_Color
{
    public class TweenConsecutiveColors : GH_Component
    {
        public TweenConsecutiveColors()
            : base("Tween Consecutive Colors", "TwnConCols",
                    "Tween consecutively between a set of colors.",
                    "Braravel", "Color")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Cl", "Set of colors to tween between", GH_ParamAccess.list);
            // The same factor list is applied to every pair; the default single factor 0.5 gives
            // one midpoint tween per pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color at Cl, 1.0 = Color at Cl +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input color set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            // Used only by CreateInterpolatedCurve for types 1 to 3; SolveInstance forces it
            // positive and odd before use.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Type 0 joins the colors with a polyline; types 1 to 3 pick a knot style by index
            // rgb_interpolation - 1 from curveKnotStyles.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Include the transparencies (alpha values) of the colors in the tweening", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween colors", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //inputs
            List<Color> Clrs = new List<Color>();
            DA.GetDataList(0, Clrs);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            bool weightedDistribution = new bool();
            DA.GetData(2, ref weightedDistribution);

            bool loopback = new bool();
            DA.GetData(3, ref loopback);

            int degree = new int();
            DA.GetData(4, ref degree);

            int rgb_interpolation = 0;
            DA.GetData(5, ref rgb_interpolation);

            bool tweenAlpha = new bool();
            DA.GetData(6, ref tweenAlpha);

            //outputs
            List<Color?> tweenColorOutput = new List<Color?>();

            // Only a count of exactly one is caught here; any other count continues to the else
            // branch.
            if (Clrs.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Colors requires atleast two colors. Tweens will be null in lists containing only one color.");
                tweenColorOutput.Add(null);
            }

            else
            {
                //clamp data
                if ((rgb_interpolation < 0) || (rgb_interpolation > 3))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    rgb_interpolation = 0;
                }
                // Example: -4 becomes 4, which is even, so 5 is used; 0 becomes 1; 7 is kept as it
                // is.
                degree = Math.Abs(degree);
                if ((degree <= 0) || (degree % 2 == 0))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree += 1;
                }
                // This only adds a warning; weightedDistribution is not changed and is still read
                // in the curved branch.
                if (((!((rgb_interpolation != 0) && (Clrs.Count >= 3))) || degree == 1) && (weightedDistribution == true))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }
                // Appending the first color adds a closing pair: [A, B, C] becomes [A, B, C, A],
                // which gives three pairs instead of two.
                if (loopback == true)
                {
                    Clrs.Add(Clrs[0]);
                }
                // Clamps each factor in place, so -0.2 becomes 0.0 (the first color of a pair) and
                // 1.3 becomes 1.0 (the second).
                for (int i = 0; i < factors.Count; i++)
                {
                    if (factors[i] < 0.0)
                    {
                        factors[i] = 0.0;
                    }
                    if (factors[i] > 1.0)
                    {
                        factors[i] = 1.0;
                    }
                }
                List<double> givenFactors = new List<double>(factors);

                Point3d tweenPoint = new Point3d();
                Color tweenColor = new Color();
                Interval unitDomain = new Interval(0.0, 1.0);
                NurbsCurve spine = null;
                List<Point3d> colors3d = new List<Point3d>();

                // The condition is false only when the type is 0, there are fewer than three
                // colors and the degree is 1. In every other case a spine is built, even when the
                // linear branch below is used.
                if (!((rgb_interpolation == 0) && (Clrs.Count < 3)) || !(degree == 1))
                {
                    //generate path from interpolation type
                    List<CurveKnotStyle> curveKnotStyles = new List<CurveKnotStyle>();
                    // With Loopback the periodic knot styles are used, so the curve through the
                    // appended first color closes smoothly; the list order matches types 1, 2 and
                    // 3.
                    if (loopback == false)
                    {
                        CurveKnotStyle surveyorChord = CurveKnotStyle.Chord;
                        CurveKnotStyle surveyorSqrt = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                        curveKnotStyles.Add(surveyorChord);
                        curveKnotStyles.Add(surveyorSqrt);
                        curveKnotStyles.Add(uniform);
                    }
                    else
                    {
                        CurveKnotStyle closedChord = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle closedSqrt = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle closedUniform = CurveKnotStyle.UniformPeriodic;
                        curveKnotStyles.Add(closedChord);
                        curveKnotStyles.Add(closedSqrt);
                        curveKnotStyles.Add(closedUniform);
                    }

                    //create 3dpt representing each color in clrs
                    for (int i = 0; i < Clrs.Count; i++)
                    {
                        // Only R, G and B become X, Y and Z; alpha is not part of the path and is
                        // blended separately.
                        int col_r = Clrs[i].R;
                        int col_g = Clrs[i].G;
                        int col_b = Clrs[i].B;
                        Point3d color3d = new Point3d(col_r, col_g, col_b);
                        colors3d.Add(color3d);
                    }

                    //cre8 tween path
                    //linear
                    if (rgb_interpolation == 0)
                    {
                        Polyline polyline = new Polyline(colors3d);
                        spine = polyline.ToNurbsCurve();
                    }

                    //other curve interpolation
                    else
                    {
                        // Example: type 2 reads index 1, which is ChordSquareRoot, or
                        // ChordSquareRootPeriodic with Loopback.
                        Curve tempSpine = Curve.CreateInterpolatedCurve(colors3d, degree, curveKnotStyles[rgb_interpolation-1]);
                        spine = tempSpine.ToNurbsCurve();
                    }
                    // Setting the domain to 0..1 means the trims and closest-point parameters
                    // below all lie in the unit range, with 1.0 as the end.
                    spine.Domain = unitDomain;
                }

                //linear rgb interpolation             
                if ((rgb_interpolation == 0) || (Clrs.Count < 3))
                {
                    //do this for every first color
                    for (int j = 0; j < Clrs.Count - 1; j++)
                    {
                        // Each channel is a + f × (b - a), rounded by Convert.ToInt32 to the
                        // nearest integer with ties to even. Example: R from 0 to 255 at f = 0.5
                        // gives 127.5, which becomes 128. Because f lies in 0..1, each value stays
                        // between the two inputs and so within 0..255.
                        for (int i = 0; i < factors.Count; i++)
                        {
                            //get argb values
                            int colorA_a = Clrs[j].A;
                            int colorA_r = Clrs[j].R;
                            int colorA_g = Clrs[j].G;
                            int colorA_b = Clrs[j].B;

                            int colorB_a = Clrs[j + 1].A;
                            int colorB_r = Clrs[j + 1].R;
                            int colorB_g = Clrs[j + 1].G;
                            int colorB_b = Clrs[j + 1].B;

                            //tween argb values
                            int tweenColor_a = 255;
                            if (tweenAlpha)
                            {
                                tweenColor_a = Convert.ToInt32(colorA_a + (factors[i] * (colorB_a - colorA_a)));
                            }
                            int tweenColor_r = Convert.ToInt32(colorA_r + (factors[i] * (colorB_r - colorA_r)));
                            int tweenColor_g = Convert.ToInt32(colorA_g + (factors[i] * (colorB_g - colorA_g)));
                            int tweenColor_b = Convert.ToInt32(colorA_b + (factors[i] * (colorB_b - colorA_b)));

                            //create tween color
                            tweenColor = Color.FromArgb(tweenColor_a, tweenColor_r, tweenColor_g, tweenColor_b);
                            tweenColorOutput.Add(tweenColor);
                        }
                    }
                }

                //chord, squareroot, or uniform rgb interpolation             
                else
                {
                    //split curve at colors3d to ensure evenness of tweens regardless of interpolation
                    List<Double> splitPts = new List<double>() { 0.0 };                   
                    // Each interior color's closest parameter on the spine, looked for after the
                    // previous split, becomes a split point, giving one segment per neighbouring
                    // pair of differing colors; a repeated color adds no split.
                    for (int i = 1; i < Clrs.Count - 1; i++)
                    {
                        // A color equal to the one before it gets no split, so the pair between
                        // them has no segment of its own.
                        if (colors3d[i] == colors3d[i - 1])
                        {
                            continue;
                        }
                        double splitPt = 0.0;
                        // Only the spine after the last split is searched, so the parameter found
                        // lies after that split even where the curve passes near the color more
                        // than once.
                        spine.Trim(splitPts[splitPts.Count - 1], 1.0).ClosestPoint(colors3d[i], out splitPt);
                        splitPts.Add(splitPt);
                    }
                    Curve[] curveSeg = spine.Split(splitPts);
                    // If Split yields no pieces, the whole spine serves as the only segment.
                    if (curveSeg == null || curveSeg.Length == 0)
                    {
                        curveSeg = new Curve[] { spine };
                    }
                    // Starts at -1 so the first pair of differing colors advances it to 0. Pairs
                    // of equal colors do not advance it, which matches the splits that were
                    // skipped above.
                    int seg = -1;

                    //get argb values
                    for (int j = 0; j < Clrs.Count - 1; j++)                  
                    {
                        // For a pair of equal colors every tween takes that RGB value, while alpha
                        // is still blended between the pair's alphas.
                        bool samePoint = colors3d[j] == colors3d[j + 1];
                        if (!samePoint)
                        {
                            seg++;
                            // Each segment is reparameterized to 0..1 so a factor can be used
                            // directly as a curve parameter or as a length fraction.
                            curveSeg[seg].Domain = unitDomain;
                        }
                        // Restores the clamped factors, because the weighted branch replaced them
                        // while handling the previous pair.
                        factors = new List<double>(givenFactors);
                        for (int i = 0; i < factors.Count; i++)
                        {
                            if (samePoint)
                            {
                                tweenPoint = colors3d[j];
                            }
                            else if (weightedDistribution)
                            {
                                // Weighted: the point sits at parameter f, so spacing follows the
                                // segment's parameterization and not its length.
                                tweenPoint = curveSeg[seg].PointAt(factors[i]);
                                Interval tempDomain = new Interval(0.0, factors[i]);
                                double A = curveSeg[seg].GetLength(tempDomain);           //length from 0 to temp
                                double B = 0.0;                                                      //min
                                double C = curveSeg[seg].GetLength();                            //length from 0 to 1
                                double x = 0.0;                                                      //min
                                double y = 1.0;                                                     //max
                                // This is the length from the segment's start to the point,
                                // divided by the full segment length. Example: 3 out of 12 gives
                                // 0.25. The result replaces the factor and drives the alpha blend;
                                // each pair starts again from the factors as given.
                                double r = x + (A - B) * (y - x) / (C - B);                 //and name it r for range (a pair of x,y) 
                                factors[i] = r;
                            }
                            else
                            {
                                // Unweighted: the point sits at fraction f of the segment's arc
                                // length, so f = 0.5 lands halfway along the curve between the two
                                // colors.
                                tweenPoint = curveSeg[seg].PointAtNormalizedLength(factors[i]);
                            }

                            //tween alpha value
                            int tweenColor_a = 255;
                            if (tweenAlpha)
                            {
                                int alphaA = Clrs[j].A;
                                int alphaB = Clrs[j + 1].A;
                                tweenColor_a = Convert.ToInt32(alphaA + (factors[i] * (alphaB - alphaA)));
                            }

                            //tween rgb values
                            int tweenColor_r = Convert.ToInt32(tweenPoint.X);
                            int tweenColor_g = Convert.ToInt32(tweenPoint.Y);
                            int tweenColor_b = Convert.ToInt32(tweenPoint.Z);

                            //clamp
                            tweenColor_r = (tweenColor_r > 255) ? 255 : tweenColor_r;
                            tweenColor_r = (tweenColor_r < 0) ? 0 : tweenColor_r;
                            tweenColor_g = (tweenColor_g > 255) ? 255 : tweenColor_g;
                            tweenColor_g = (tweenColor_g < 0) ? 0 : tweenColor_g;
                            tweenColor_b = (tweenColor_b > 255) ? 255 : tweenColor_b;
                            tweenColor_b = (tweenColor_b < 0) ? 0 : tweenColor_b;

                            //create tween color
                            tweenColor = Color.FromArgb(tweenColor_a, tweenColor_r, tweenColor_g, tweenColor_b);
                            tweenColorOutput.Add(tweenColor);
                        }
                    }
                }
                // Output order is pair by pair, with factors in input order within each pair.
                DA.SetDataList(0, tweenColorOutput);
            }
        }
        
        // This component's icon
        protected override System.Drawing.Bitmap Icon
        {
	        get
	        {
		        //You can add image files to your project resources and access them like this:
		
		        return Properties.Resources.PfTwnConColsIcon;
	        }
        }
        /// <summary>
        /// Primary exposure places this component in the first group of its toolbar panel.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed GUID to recognise the component in saved definitions, so
            // it must not change.
            get { return new Guid("c977c28a-d19a-4893-95e3-bd97825e3336"); }
        }
    }
}
