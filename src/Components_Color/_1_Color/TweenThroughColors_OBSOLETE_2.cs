/*
 * Computes one tween color per factor from a list of colors, with each factor read across the
 * whole list. The integer part of a factor picks a pair of neighbouring colors and the fractional
 * part sets the position within it. All floor and remainder pairs are worked out first; then
 * either the ARGB channels are blended linearly or each factor is sampled on a degree-3 curve
 * through the colors as RGB points. The curve is built and split only once for all factors. Fewer
 * than two colors raise an error and set no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Color._1_Color
{
    /// <summary>
    /// creates interpolated colors between sequential input colors by using a list of factors. This component is obsolete and no longer visible on the Grasshopper toolbar.
    /// </summary>
    public class TweenThroughColors_OBSOLETE_2 : GH_Component
    {
        public TweenThroughColors_OBSOLETE_2()
            : base("Tween Through Colors", "TwnThruCols",
                    "Tween through a set of colors.",
                    "Braravel", "Color")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to tween through", GH_ParamAccess.list);
            // A list of factors, each measured in color indices; 0.5 is the default when nothing
            // is connected.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color at index 0, Index number of last color = Color at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one color to the next color in the list is:" + Environment.NewLine + "Index number of a color = the color at that index, Index number of the next color = the next color in the list, numbers between the color index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween color halfway between the color at index 2 and the color at index 3.", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Tween the transparencies (alpha values) of the colors", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween color", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //inputs
            List<Color> Clrs = new List<Color>();
            DA.GetDataList(0, Clrs);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            int rgb_interpolation = 0;
            DA.GetData(2, ref rgb_interpolation);

            bool tweenAlpha = new bool();
            DA.GetData(3, ref tweenAlpha);

            //outputs
            List<Color?> tweenColorOutput = new List<Color?>();

            // A single color or none is caught here. In that case no output is set.
            if (Clrs.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Colors requires atleast two colors. Tweens will be null in lists containing only one color.");
            }
            else
            {
                //clamp data
                if ((rgb_interpolation < 0) || (rgb_interpolation > 3))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    rgb_interpolation = 0;
                }

                Color tweenColor = new Color();

                //find the inputed factor's colors range
                List<int> floor = new List<int>();
                List<double> remainder = new List<double>();
                // Builds floor and remainder lists parallel to factors, so entry i of each list
                // belongs to factor i.
                for (int i = 0; i < factors.Count; i++)
                {
                    int f = 0;
                    double r = 0.0;
                    // Example with four colors: -2 gives 0 and 0.0; 1.25 gives 1 and 0.25; 3 or
                    // more gives 2 and 1.0, which is the last color.
                    if (factors[i] <= 0.0)
                    {
                        f = 0;
                        r = 0.0;
                    }
                    else if (factors[i] >= Clrs.Count - 1)
                    {
                        f = Clrs.Count - 2;
                        r = 1.0;
                    }
                    else
                    {
                        f = (int)Math.Floor(factors[i]);
                        r = factors[i] % 1;
                    }

                    floor.Add(f);
                    remainder.Add(r);
                }

                //linear rgb interpolation             
                if ((rgb_interpolation == 0) || (Clrs.Count < 3))
                {
                    for (int i = 0; i < factors.Count; i++)
                    {
                        //get argb values
                        int colorA_a = Clrs[floor[i]].A;
                        int colorA_r = Clrs[floor[i]].R;
                        int colorA_g = Clrs[floor[i]].G;
                        int colorA_b = Clrs[floor[i]].B;

                        int colorB_a = Clrs[floor[i] + 1].A;
                        int colorB_r = Clrs[floor[i] + 1].R;
                        int colorB_g = Clrs[floor[i] + 1].G;
                        int colorB_b = Clrs[floor[i] + 1].B;

                        //tween argb values
                        int tweenColor_a = 255;
                        if (tweenAlpha)
                        {
                            // Each channel is a + r × (b - a), rounded by Convert.ToInt32, for
                            // example 10 + 0.25 × (50 - 10) = 20.
                            tweenColor_a = Convert.ToInt32(colorA_a + (remainder[i] * (colorB_a - colorA_a)));
                        }
                        int tweenColor_r = Convert.ToInt32(colorA_r + (remainder[i] * (colorB_r - colorA_r)));
                        int tweenColor_g = Convert.ToInt32(colorA_g + (remainder[i] * (colorB_g - colorA_g)));
                        int tweenColor_b = Convert.ToInt32(colorA_b + (remainder[i] * (colorB_b - colorA_b)));

                        //create tween color
                        tweenColor = Color.FromArgb(tweenColor_a, tweenColor_r, tweenColor_g, tweenColor_b);
                        tweenColorOutput.Add(tweenColor);
                    }
                }

                //chord, squareroot, or uniform rgb interpolation             
                else
                {
                    //create 3dpt representing each color
                    List<Point3d> colors3d = new List<Point3d>();
                    for (int i = 0; i < Clrs.Count; i++)
                    {
                        int col_r = Clrs[i].R;
                        int col_g = Clrs[i].G;
                        int col_b = Clrs[i].B;
                        Point3d color3d = new Point3d(col_r, col_g, col_b);
                        colors3d.Add(color3d);
                    }

                    //generate path from interpolation type
                    List<CurveKnotStyle> curveKnotStyles = new List<CurveKnotStyle>();
                    CurveKnotStyle surveyorChord = CurveKnotStyle.Chord;
                    CurveKnotStyle surveyorSqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                    curveKnotStyles.Add(surveyorChord);
                    curveKnotStyles.Add(surveyorSqrt);
                    curveKnotStyles.Add(uniform);

                    //interpolate curve from colors3d
                    Curve tweenCurve = Curve.CreateInterpolatedCurve(colors3d, 3, curveKnotStyles[rgb_interpolation - 1]);

                    //split curve at colors3d to ensure evenness of tweens regardless of interpolation
                    List<Double> splitPts = new List<double>() { tweenCurve.Domain.T0 };
                    //the start parameter cuts a closed curve at its seam; each color is looked for after the previous split, and a repeated color adds no split
                    for (int i = 1; i < Clrs.Count - 1; i++)
                    {
                        if (colors3d[i] == colors3d[i - 1])
                        {
                            continue;
                        }
                        double splitPt = 0.0;
                        // Searching from the last split onward keeps the split parameters in
                        // increasing order along the curve.
                        tweenCurve.Trim(splitPts[splitPts.Count - 1], tweenCurve.Domain.T1).ClosestPoint(colors3d[i], out splitPt);
                        splitPts.Add(splitPt);
                    }
                    Curve[] curveSeg = tweenCurve.Split(splitPts);
                    if (curveSeg == null || curveSeg.Length == 0)
                    {
                        // If Split yields no pieces, the whole curve is used as a single segment.
                        curveSeg = new Curve[] { tweenCurve };
                    }

                    //get argb values
                    for (int i = 0; i < factors.Count; i++)
                    {
                        //get tween color on tween path segment
                        Interval unitDomain = new Interval(0.0, 1.0);
                        // Subtracts the number of equal-color pairs before this factor's pair,
                        // because those pairs were given no split. Enumerable.Range(1, 0) is
                        // empty, so floor 0 maps to segment 0.
                        int seg = floor[i] - Enumerable.Range(1, floor[i]).Count(k => colors3d[k] == colors3d[k - 1]);
                        Point3d curvePoint = colors3d[floor[i]];
                        if (colors3d[floor[i]] != colors3d[floor[i] + 1])
                        {
                            // Resetting the domain on each use is harmless, because every factor
                            // that reaches this segment sets it to the same 0..1 range.
                            curveSeg[seg].Domain = unitDomain;
                            // The remainder is a fraction of arc length, so evenly spaced factors
                            // land at evenly spaced distances along the segment.
                            curvePoint = curveSeg[seg].PointAtNormalizedLength(remainder[i]);
                        }

                        //tween alpha value
                        int tweenColor_a = 255;
                        if (tweenAlpha)
                        {
                            int alphaA = Clrs[floor[i]].A;
                            int alphaB = Clrs[floor[i] + 1].A;
                            // Alpha follows the remainder linearly and is not taken from the
                            // curve.
                            tweenColor_a = Convert.ToInt32(alphaA + (remainder[i] * (alphaB - alphaA)));
                        }

                        //tween rgb values
                        int tweenColor_r = Convert.ToInt32(curvePoint.X);
                        int tweenColor_g = Convert.ToInt32(curvePoint.Y);
                        int tweenColor_b = Convert.ToInt32(curvePoint.Z);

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
                // The output keeps factor order: one color per input factor.
                DA.SetDataList(0, tweenColorOutput);
            }
        }

        // This component's icon
        protected override System.Drawing.Bitmap Icon
        {
	        get
	        {
		        //You can add image files to your project resources and access them like this:
		
		        return Properties.Resources.PfTwnThruColsIcon;
	        }
        }
        /// <summary>
        /// Hidden from the toolbar, while the GUID below keeps saved definitions that use it
        /// loadable.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("5a196ca8-87a7-4ce8-9bf8-798dbcbe9c65"); }
        }
    }
}
