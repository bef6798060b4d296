/*
 * Turns a list of colors into tween colors, one for each requested factor, as a Grasshopper
 * component. SolveInstance reads the five inputs and can remap normalized factors to index form.
 * It then splits each factor into a start color index and a 0 to 1 fraction toward the next color.
 * Red, green and blue are then either mixed linearly between that pair, or read from a cubic curve
 * through the colors' RGB points that is split into one piece for each pair of differing
 * neighbours. Alpha is always mixed linearly between the pair, and the output is only set when at
 * least two colors arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Color._1_Color
{
    public class TweenThroughColors_OBSOLETE_3 : GH_Component
    {       
        /// <summary>
        /// Initializes a new instance of the TweenThroughColors_OBSOLETE_3 class.
        /// </summary>
        public TweenThroughColors_OBSOLETE_3()
          : base("Tween Through Colors", "TwnThruCols", "Tween through a set of colors.", "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to tween through", GH_ParamAccess.list);
            // The default of 0.5 means halfway between colors 0 and 1 in index form, but halfway
            // along the whole list when Normalized is true.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color at index 0, Index number of last color = Color at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine + "The tween factor range from one color to the next color in the list is:" + Environment.NewLine + "Index number of a color = the color at that index, Index number of the next color = the next color in the list, factors between the color index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween color halfway between the color at index 2 and the color at index 3.", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Color at C start, Factor 1.0 = Color at C end)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Tween the transparencies (alpha values) of the colors", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Tween", "T", "Resulting tween color", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Inputs are read by the index they were registered at (0 to 4), so reordering the
            // registrations means renumbering every GetData call.
            List<Color> colors = new List<Color>();
            DA.GetDataList(0, colors);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            // These starting values are only kept if GetData finds no data. The registered
            // defaults (false, 0, true) normally replace them.
            bool normalized = false;
            DA.GetData(2, ref normalized);

            int interpolationType = 0;
            DA.GetData(3, ref interpolationType);

            bool tweenAlpha = false;
            DA.GetData(4, ref tweenAlpha);

            // Nullable colors match the list type the output is set from. Each factor adds exactly
            // one entry.
            List<Color?> tweenColors = new List<Color?>();

            // An empty colors list takes this branch too, so both one color and no colors end
            // without setting the output.
            if (colors.Count < 2)
            {
                // Nothing is written to the output on this path, so the Tween output stays empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Colors requires atleast two colors. Tweens will be null in lists containing only one color.");
            }
            else
            {
                /// Check valid interpolation values
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    // The error is reported, but the solve carries on with linear mixing instead
                    // of stopping.
                    interpolationType = 0;
                }

                /// Remap tween factors from list format into normalized format, if necessary 
                if (normalized)
                {
                    double oldMin = 0;
                    double oldMax = 1;
                    double newMin = 0;
                    // Maps 0..1 onto 0..last index. For example, with 4 colors newMax is 3 and a
                    // factor of 0.5 becomes 1.5, halfway between colors 1 and 2. Factors outside
                    // 0..1 land outside the index range and are clamped by the loop below.
                    double newMax = colors.Count - 1;

                    for (int t = 0; t < factors.Count; t++)
                    {
                        factors[t] = newMin + (factors[t] - oldMin) * (newMax - newMin) / (oldMax - oldMin);  
                    }
                }
               
                Color tween = new Color();

                List<int> startIndices = new List<int>();
                List<double> tFactors = new List<double>();

                // Each factor becomes a pair index plus a fraction. For example, 2.5 gives
                // startIndex 2 and tFactor 0.5. Factors at or below 0 give the first color.
                // Factors at or beyond the last index give startIndex Count - 2 with tFactor 1, so
                // with 4 colors a factor of 7 gives the last color. Either way startIndex + 1
                // always stays inside the list.
                for (int f = 0; f < factors.Count; f++)
                {
                    int startIndex = 0;
                    double tFactor = 0;

                    if (factors[f] <= 0.0)
                    {
                        startIndex = 0;
                        tFactor = 0;
                    }
                    else if (factors[f] >= colors.Count - 1)
                    {
                        startIndex = colors.Count - 2;
                        tFactor = 1.0;
                    }
                    else
                    {
                        startIndex = (int)Math.Floor(factors[f]);
                        // For the positive, in-range factors reaching here, % 1.0 is the
                        // fractional part. A whole number such as 2.0 gives startIndex 2 and
                        // tFactor 0, which is exactly color 2.
                        tFactor = factors[f] % 1.0;
                    }
                    
                    startIndices.Add(startIndex); 
                    
                    tFactors.Add(tFactor);
                }

                /// Linear tween algorithm 
                if (interpolationType == 0 || colors.Count < 3)
                {
                    for (int f = 0; f < factors.Count; f++)
                    {

                        int aStart = colors[startIndices[f]].A;
                        int rStart = colors[startIndices[f]].R;
                        int gStart = colors[startIndices[f]].G;
                        int bStart = colors[startIndices[f]].B;

                        int aEnd = colors[startIndices[f] +1].A;
                        int rEnd = colors[startIndices[f] +1].R;
                        int gEnd = colors[startIndices[f] +1].G;
                        int bEnd = colors[startIndices[f] +1].B;

                        int a = 255;
                        if (tweenAlpha)
                        {
                            // Convert.ToInt32 rounds to the nearest integer, with halves going to
                            // the even neighbour. For example, alpha 0 to 255 at 0.5 gives 127.5,
                            // which becomes 128. With tFactor in 0..1 the result stays within
                            // 0..255.
                            a = Convert.ToInt32(aStart + (tFactors[f] * (aEnd - aStart)));
                        }

                        int r = Convert.ToInt32(rStart + (tFactors[f] * (rEnd - rStart)));
                        int g = Convert.ToInt32(gStart + (tFactors[f] * (gEnd - gStart)));
                        int b = Convert.ToInt32(bStart + (tFactors[f] * (bEnd - bStart)));

                        tween = Color.FromArgb(a, r, g, b);
                        tweenColors.Add(tween);
                    }
                }

                /// Advanced tween algorithm 
                else
                {                    
                    /// Create a curve through the color points
                    List<Point3d> points = new List<Point3d>();
                    // Only red, green and blue become the x, y and z coordinates, so the curve
                    // shapes those channels alone and alpha is handled separately.
                    for (int c = 0; c < colors.Count; c++)
                    {
                        int r = colors[c].R;
                        int g = colors[c].G;
                        int b = colors[c].B;
                        Point3d pt = new Point3d(r, g, b);
                        points.Add(pt);
                    }

                    /// Select interpolation type
                    List<CurveKnotStyle> curveKnotStyle = new List<CurveKnotStyle>();
                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                    
                    // The list is indexed by interpolationType - 1, so 1 picks Chord, 2
                    // ChordSquareRoot and 3 Uniform. Type 0 never gets here.
                    curveKnotStyle.Add(chord);
                    curveKnotStyle.Add(sqrt);
                    curveKnotStyle.Add(uniform);

                    /// Create curve 
                    Curve interpolatedCurve = Curve.CreateInterpolatedCurve(points, 3, curveKnotStyle[interpolationType - 1]);
                    
                    /// Get existing color points on the curve and find their parameters on the curve 
                    List<double> existingColorParameters = new List<double>() { interpolatedCurve.Domain.T0 };

                    // Only the inner colors that differ from the previous color become split
                    // points, each looked for after the previous split, so the split pieces line
                    // up with the pairs of differing colors; the start parameter cuts a closed
                    // curve at its seam.
                    for (int c = 1; c < colors.Count - 1; c++)
                    {
                        if (points[c] == points[c - 1])
                        {
                            continue;
                        }
                        double t = 0;
                        interpolatedCurve.Trim(existingColorParameters[existingColorParameters.Count - 1], interpolatedCurve.Domain.T1).ClosestPoint(points[c], out t);
                        existingColorParameters.Add(t);
                    }

                    /// Split curve at the parameters of existing color points
                    Curve[] moarCurves = interpolatedCurve.Split(existingColorParameters);
                    // Falling back to the whole curve as a single piece keeps moarCurves[0] valid
                    // when Split returns nothing.
                    if (moarCurves == null || moarCurves.Length == 0)
                    {
                        moarCurves = new Curve[] { interpolatedCurve };
                    }

                    for (int f = 0; f < factors.Count; f++)
                    {
                        Interval interval = new Interval(0.0, 1.0);
                        // The piece index is startIndex minus the number of equal neighbour pairs
                        // before it, since equal pairs produced no split. For example, with colors
                        // A, A, B, C and startIndex 2, one equal pair is counted, giving piece 1
                        // (B to C). For startIndex 0 the range is empty and the piece is 0.
                        int piece = startIndices[f] - Enumerable.Range(1, startIndices[f]).Count(k => points[k] == points[k - 1]);
                        Point3d tweenColor_Brep = points[startIndices[f]];
                        // When two neighbouring colors are equal there is no piece for them, so
                        // the tween stays at that color for every factor.
                        if (points[startIndices[f]] != points[startIndices[f] + 1])
                        {
                            moarCurves[piece].Domain = interval;
                            // With the domain set to 0..1, PointAtNormalizedLength treats tFactor
                            // as a fraction of the piece's arc length. A value of 0.5 is therefore
                            // the point halfway along the piece, not halfway in parameter.
                            tweenColor_Brep = moarCurves[piece].PointAtNormalizedLength(tFactors[f]);
                        }

                        int a = 255;
                        if (tweenAlpha)
                        {
                            int aStart = colors[startIndices[f]].A;
                            int aEnd = colors[startIndices[f] + 1].A;
                            a = Convert.ToInt32(aStart + (tFactors[f] * (aEnd - aStart)));
                        }

                        int r2 = Convert.ToInt32(tweenColor_Brep.X);
                        int g2 = Convert.ToInt32(tweenColor_Brep.Y);
                        int b2 = Convert.ToInt32(tweenColor_Brep.Z);

                        // The curve can swing outside the 0..255 cube between the color points.
                        // Clamping keeps Color.FromArgb from throwing on out-of-range channels.
                        r2 = r2 > 255 ? 255 : r2;
                        r2 = r2 < 0 ? 0 : r2;
                        g2 = g2 > 255 ? 255 : g2;
                        g2 = g2 < 0 ? 0 : g2;
                        b2 = b2 > 255 ? 255 : b2; 
                        b2 = b2 < 0 ? 0 : b2;

                        tween = Color.FromArgb(a, r2, g2, b2);
                        tweenColors.Add(tween);
                    }
                }

                // All tweens are set together, in the same order as the factors.
                DA.SetDataList(0, tweenColors);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruColsIcon;
               
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this GUID.
            get { return new Guid("70b0fef5-c29f-455c-93f2-6dc396fff166"); }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
