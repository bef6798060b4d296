/*
 * Computes a single tween color from a list of colors and one factor. The factor's integer part
 * picks the pair of neighbouring colors and its fractional part sets the position between them.
 * Factors at or below 0 give the first color, and factors at or beyond the last index give the
 * last color. With type 0 or fewer than three colors the ARGB channels are blended linearly.
 * Otherwise a degree-3 curve through the colors as RGB points is split at each interior color, and
 * the pair's segment is sampled by arc length. Fewer than two colors raise an error and set no
 * output.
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
    public class TweenThroughColors_OBSOLETE : GH_Component
    {
        public TweenThroughColors_OBSOLETE()
            : base("Tween Through Colors", "TwnThruCols",
                    "Tween through a set of colors.",
                    "Braravel", "Color")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to tween through", GH_ParamAccess.list);
            // The factor spans the whole list, from 0 at the first color to Count - 1 at the last,
            // so 2.5 falls halfway between index 2 and index 3.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color at index 0, Index number of last color = Color at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one color to the next color in the list is:" + Environment.NewLine + "Index number of a color = the color at that index, Index number of the next color = the next color in the list, numbers between the color index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween color halfway between the color at index 2 and the color at index 3.", GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Tween the transparencies (alpha values) of the colors", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween color", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //inputs
            List<Color> Clrs = new List<Color>();
            DA.GetDataList(0, Clrs);

            double factor = new double();
            DA.GetData(1, ref factor);

            int rgb_interpolation = 0;
            DA.GetData(2, ref rgb_interpolation);

            bool tweenAlpha = new bool();
            DA.GetData(3, ref tweenAlpha);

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

                //find the which two colors the factor is inbetween
                int floor = 0;
                double remainder = 0.0;
                // Example with five colors: 2.5 gives floor 2 and remainder 0.5; 7.0 gives floor 3
                // and remainder 1.0, which is the last color; -1.0 gives floor 0 and remainder
                // 0.0, which is the first color.
                if (factor <= 0.0)
                {
                    floor = 0;
                    remainder = 0.0;
                }
                else if (factor >= Clrs.Count - 1)
                {
                    floor = Clrs.Count - 2;
                    remainder = 1.0;
                }
                else
                {
                    floor = (int)Math.Floor(factor);
                    // For a positive factor, % 1 leaves the fractional part, so 1.75 gives 0.75
                    // and floor + 1 always stays a valid index.
                    remainder = factor % 1;
                }

                //linear rgb interpolation             
                if ((rgb_interpolation == 0) || (Clrs.Count < 3))
                {
                    //get argb values
                    int colorA_a = Clrs[floor].A;
                    int colorA_r = Clrs[floor].R;
                    int colorA_g = Clrs[floor].G;
                    int colorA_b = Clrs[floor].B;

                    int colorB_a = Clrs[floor + 1].A;
                    int colorB_r = Clrs[floor + 1].R;
                    int colorB_g = Clrs[floor + 1].G;
                    int colorB_b = Clrs[floor + 1].B;

                    //tween argb values
                    int tweenColor_a = 255;
                    if (tweenAlpha)
                    {
                        // The remainder lies in 0..1, so each blended channel stays between the
                        // pair's values and within the range FromArgb accepts.
                        tweenColor_a = Convert.ToInt32(colorA_a + (remainder * (colorB_a - colorA_a)));
                    }
                    int tweenColor_r = Convert.ToInt32(colorA_r + (remainder * (colorB_r - colorA_r)));
                    int tweenColor_g = Convert.ToInt32(colorA_g + (remainder * (colorB_g - colorA_g)));
                    int tweenColor_b = Convert.ToInt32(colorA_b + (remainder * (colorB_b - colorA_b)));

                    //create tween color
                    tweenColor = Color.FromArgb(tweenColor_a, tweenColor_r, tweenColor_g, tweenColor_b);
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
                    Curve tweenCurve = Curve.CreateInterpolatedCurve(colors3d, 3, curveKnotStyles[rgb_interpolation-1]);

                    //split curve at colors3d to ensure evenness of tweens regardless of interpolation
                    List<Double> splitPts = new List<double>() { tweenCurve.Domain.T0 };
                    //the start parameter cuts a closed curve at its seam; each color is looked for after the previous split, and a repeated color adds no split
                    for (int i = 1; i < Clrs.Count-1; i++)
                    {
                        if (colors3d[i] == colors3d[i - 1])
                        {
                            continue;
                        }
                        double splitPt = 0.0;
                        // The search starts at the last split and runs to the curve's end, so each
                        // interior color is located after the previous one.
                        tweenCurve.Trim(splitPts[splitPts.Count - 1], tweenCurve.Domain.T1).ClosestPoint(colors3d[i], out splitPt);
                        splitPts.Add(splitPt);
                    }
                    Curve[] curveSeg = tweenCurve.Split(splitPts);
                    if (curveSeg == null || curveSeg.Length == 0)
                    {
                        // If Split yields no pieces, the whole curve serves as the only segment.
                        curveSeg = new Curve[] { tweenCurve };
                    }

                    //get tween color on tween path segment
                    Interval unitDomain = new Interval(0.0, 1.0);
                    // Pairs of equal colors have no segment, so the segment index is floor minus
                    // the number of such pairs before it. Example: with colors A, A, B, C and
                    // floor 2, one repeat gives seg 1, the B to C piece.
                    int seg = floor - Enumerable.Range(1, floor).Count(k => colors3d[k] == colors3d[k - 1]);
                    Point3d curvePoint = colors3d[floor];
                    // For a pair of equal colors the RGB stays at that color and no segment is
                    // sampled.
                    if (colors3d[floor] != colors3d[floor + 1])
                    {
                        curveSeg[seg].Domain = unitDomain;
                        // With the domain at 0..1 the remainder is read as a fraction of arc
                        // length, so 0.5 is halfway along the segment.
                        curvePoint = curveSeg[seg].PointAtNormalizedLength(remainder);
                    }

                    //tween alpha value
                    int tweenColor_a = 255;
                    if (tweenAlpha)
                    {
                        int alphaA = Clrs[floor].A;
                        int alphaB = Clrs[floor + 1].A;
                        // Alpha is blended linearly by the remainder, independent of the curve, or
                        // fixed at 255 when Alpha is false.
                        tweenColor_a = Convert.ToInt32(alphaA + (remainder * (alphaB - alphaA)));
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
                }

                DA.SetData(0, tweenColor);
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
        /// Hidden exposure keeps the component out of the toolbar while existing definitions can
        /// still load it by its GUID.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        public override Guid ComponentGuid
        {
            get { return new Guid("f01e4251-6273-41fd-89e2-45f9ecb0ce17"); }
        }
    }
}
