/*
 * Produces one tween color for each factor by walking a path through the input colors placed as
 * RGB points, as a Grasshopper component with eight inputs. When the path is needed it is built
 * first: a polyline for interpolation type 0, otherwise an interpolated curve of the chosen
 * degree, with its domain set to 0..1. Without Equalized, each factor is reduced to a color pair
 * plus a fraction. Red, green and blue then come either from plain channel mixing or from the
 * split curve piece for that pair, read by length or, when Weighted, by raw parameter. With
 * Equalized, factors are positions along the whole path, and alpha is mixed inside whichever color
 * segment the position falls in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Color._1_Color
{
    public class TweenThroughColors_OBSOLETE_4 : GH_Component
    {       
        /// <summary>
        /// Initializes a new instance of the TweenThroughColors_OBSOLETE_4 class.
        /// </summary>
        public TweenThroughColors_OBSOLETE_4()
          : base("Tween Through Colors", "TwnThruCols", "Tween through a set of colors.", "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Cl", "Set of colors to tween through", GH_ParamAccess.list);
            // Normalized defaults to true here, so the default 0.5 means halfway along the whole
            // color list.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Color at Cl start, 1.0 = Color at Cl end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Color at index 0, Index number of last color = Color at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one color to the next color in the list is:" + Environment.NewLine + "Index number of a color = the color at that index, Index number of the next color = the next color in the list, factors between the color index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween color halfway between the color at index 2 and the color at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input color set", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input color set and the tween path curvature", GH_ParamAccess.item, false);
            // The default degree of 3 gives a cubic path when a non-linear interpolation type is
            // chosen.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine +  Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Include the transparencies (alpha values) of the colors in the tweening", GH_ParamAccess.item, true);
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
            // Inputs are read by registration index 0 to 7, so reordering the registrations means
            // renumbering every GetData call.
            List<Color> colors = new List<Color>();
            DA.GetDataList(0, colors);

            List<double> factors = new List<double>();
            DA.GetDataList(1, factors);

            bool normalized = false;
            DA.GetData(2, ref normalized);

            bool equalized = false;
            DA.GetData(3, ref equalized);

            bool weighted = false;
            DA.GetData(4, ref weighted);

            int degree = 0;
            DA.GetData(5, ref degree);

            int interpolationType = 0;
            DA.GetData(6, ref interpolationType);

            bool tweenAlpha = false;
            DA.GetData(7, ref tweenAlpha);

            List<Color?> tweenColors = new List<Color?>();

            // With fewer than two colors, including none, only the warning is raised and the
            // output is never set.
            if (colors.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Colors requires atleast two colors. Tweens will be null in lists containing only one color.");
            }
            else
            {
                /// Check valid interpolation values
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }

                /// Correct degree value
                degree = Math.Abs(degree);
                // After Math.Abs, any even value, including 0, is raised by one. For example, -4
                // becomes 4 and then 5, 0 becomes 1, and 2 becomes 3. Odd values such as 3 pass
                // unchanged.
                if (degree <= 0 || degree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree = degree + 1;
                }

                /// Remind that weighted distibution is only used with curved paths
                if ((!(interpolationType != 0 && colors.Count >= 3) || degree == 1) && weighted && !equalized)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                /// Create a curve through the color points
                Point3d tweenColor_Brep = new Point3d();

                Color tween = new Color();

                Interval interval = new Interval(0.0, 1.0);

                NurbsCurve nurbsCurve = null;

                List<Point3d> points = new List<Point3d>();
                
                // The only case that skips building the path is: not equalized, linear type, fewer
                // than three colors and degree 1. That case always takes the simple branch below,
                // which does not touch points or nurbsCurve.
                if (equalized || !(interpolationType == 0 && colors.Count < 3) || degree != 1)
                {
                    List<CurveKnotStyle> curveKnotStyle = new List<CurveKnotStyle>();
                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;

                    curveKnotStyle.Add(chord);
                    curveKnotStyle.Add(sqrt);
                    curveKnotStyle.Add(uniform);

                    // Red, green and blue become x, y and z. Alpha stays out of the geometry.
                    for (int i = 0; i < colors.Count; i++)
                    {
                        int r = colors[i].R;
                        int g = colors[i].G;
                        int b = colors[i].B;
                        Point3d pt = new Point3d(r, g, b);
                        points.Add(pt);
                    }

                    /// If interpolation type is linear we don't need to interpolate the curve through points, we only need to connect the points.
                    if (interpolationType == 0)
                    {
                        // For type 0 the degree input has no effect, since the path is the
                        // straight polyline through the points.
                        Polyline poly = new Polyline(points);
                        nurbsCurve = poly.ToNurbsCurve();
                    }
                    else
                    {
                        // The knot list is indexed by interpolationType - 1 (1 Chord, 2
                        // ChordSquareRoot, 3 Uniform). The corrected odd degree is passed on.
                        Curve interpolatedCurve = Curve.CreateInterpolatedCurve(points, degree, curveKnotStyle[interpolationType - 1]);
                        nurbsCurve = interpolatedCurve.ToNurbsCurve();
                    }

                    // Setting the domain to 0..1 makes factors, split parameters and closest-point
                    // parameters all share one range. This matters for the raw PointAt evaluations
                    // below.
                    nurbsCurve.Domain = interval;
                }

                /// Check if evaluation is equalized,remap factors to length range if necessary
                if (equalized == false)
                {   
                    /// Remap tween factors from a list format into normalized format, if necessary 
                    if (normalized)
                    {
                        double oldMin = 0;
                        double oldMax = 1;
                        double newMin = 0;
                        // Converts a 0..1 factor into index form. For example, with 5 colors a
                        // factor of 0.25 becomes 1.0, which is exactly color 1 (startIndex 1,
                        // tFactor 0).
                        double newMax = colors.Count - 1;

                        for (int t = 0; t < factors.Count; t++)
                        {
                            factors[t] = newMin + (factors[t] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }
                    
                    /// Find ccurrent factor segments
                    List<int> startIndices = new List<int>();
                    List<double> tFactors = new List<double>();

                    // Factors are split into a pair index and a fraction, the same way as in index
                    // form. For example, 2.5 gives pair 2 at 0.5. Out-of-range values pin to the
                    // first color, or to the last pair at fraction 1, so startIndex + 1 always
                    // stays inside the list.
                    for (int i = 0; i < factors.Count; i++)
                    {
                        int startIndex = 0;
                        double tFactor = 0;

                        if (factors[i] <= 0.0)
                        {
                            startIndex = 0;
                            tFactor = 0;
                        }
                        else if (factors[i] >= colors.Count - 1)
                        {
                            startIndex = colors.Count - 2;
                            tFactor = 1.0;
                        }
                        else
                        {
                            startIndex = (int)Math.Floor(factors[i]);
                            tFactor = factors[i] % 1.0;
                        }

                        startIndices.Add(startIndex);

                        tFactors.Add(tFactor);
                    }

                    // For a straight path, mixing each channel between the pair matches moving
                    // along a straight segment, so no curve work is done.
                    if ((!(interpolationType != 0 && colors.Count >= 3) || degree == 1))
                    {
                        /// Simple tween algorithm 
                        for (int i = 0; i < factors.Count; i++)
                        {

                            int aStart = colors[startIndices[i]].A;
                            int rStart = colors[startIndices[i]].R;
                            int gStart = colors[startIndices[i]].G;
                            int bStart = colors[startIndices[i]].B;

                            int aEnd = colors[startIndices[i] + 1].A;
                            int rEnd = colors[startIndices[i] + 1].R;
                            int gEnd = colors[startIndices[i] + 1].G;
                            int bEnd = colors[startIndices[i] + 1].B;

                            int a = 255;
                            if (tweenAlpha)
                            {
                                // Convert.ToInt32 rounds to the nearest integer with halves going
                                // to even. With tFactor in 0..1, each channel stays within 0..255.
                                a = Convert.ToInt32(aStart + (tFactors[i] * (aEnd - aStart)));
                            }

                            int r = Convert.ToInt32(rStart + (tFactors[i] * (rEnd - rStart)));
                            int g = Convert.ToInt32(gStart + (tFactors[i] * (gEnd - gStart)));
                            int b = Convert.ToInt32(bStart + (tFactors[i] * (bEnd - bStart)));

                            tween = Color.FromArgb(a, r, g, b);
                            tweenColors.Add(tween);
                        }
                    }

                    /// Advanced tween algorithm
                    else
                    {
                        // The list starts at the path's start parameter, which is 0 because the
                        // domain was set to 0..1 above.
                        List<double> existingColorParameters = new List<double>() { nurbsCurve.Domain.T0 };

                        // The curve is split at the inner colors that differ from the previous
                        // color, each looked for after the previous split, so each split piece
                        // belongs to a pair of differing colors; the start parameter cuts a closed
                        // curve at its seam.
                        for (int i = 1; i < colors.Count - 1; i++)
                        {
                            if (points[i] == points[i - 1])
                            {
                                continue;
                            }
                            double t = 0;
                            nurbsCurve.Trim(existingColorParameters[existingColorParameters.Count - 1], nurbsCurve.Domain.T1).ClosestPoint(points[i], out t);
                            existingColorParameters.Add(t);
                        }

                        /// Split curve at the existing color point parameters
                        Curve[] moarCurves = nurbsCurve.Split(existingColorParameters);
                        if (moarCurves == null || moarCurves.Length == 0)
                        {
                            moarCurves = new Curve[] { nurbsCurve };
                        }

                        for (int i = 0; i < factors.Count; i++)
                        {
                            // The piece index is startIndex minus the number of equal neighbour
                            // pairs before it, because equal pairs produce no split. For example,
                            // with colors A, A, B, C and startIndex 2, this gives piece 1.
                            int piece = startIndices[i] - Enumerable.Range(1, startIndices[i]).Count(k => points[k] == points[k - 1]);
                            bool samePoint = points[startIndices[i]] == points[startIndices[i] + 1];
                            if (!samePoint)
                            {
                                // Each piece gets its own 0..1 domain so that tFactor can act
                                // directly as a parameter on it. Equal neighbours have no piece,
                                // so they are skipped.
                                moarCurves[piece].Domain = interval;
                            }

                            if (samePoint)
                            {
                                tweenColor_Brep = points[startIndices[i]];
                            }
                            else if (weighted)
                            {
                                /// Evaluation is weighted by the input color set and distances between the color points in it 
                                tweenColor_Brep = moarCurves[piece].PointAt(tFactors[i]);

                                /// Get lengths of the parameters individually, and their ratio to each other
                                Interval interval_part = new Interval(0.0, tFactors[i]);
                                double par1 = moarCurves[piece].GetLength(interval_part);
                                double par2 = 0;
                                double par123 = moarCurves[piece].GetLength();
                                double par123_1 = 0;
                                double par123_2 = 1;

                                /// New factor that shows the ratio of the parameters
                                double newfactor = par123_1 + (par1 - par2) * (par123_2 - par123_1) / (par123 - par2);
                                // Overwriting tFactor makes the alpha below follow the point's
                                // length position along the piece rather than its raw parameter.
                                tFactors[i] = newfactor;
                            }
                            else
                            {
                                // Without weighting, tFactor is a fraction of arc length, so equal
                                // factor steps give equally spaced points along the piece.
                                tweenColor_Brep = moarCurves[piece].PointAtNormalizedLength(tFactors[i]);
                            }

                            int a = 255;
                            if (tweenAlpha)
                            {
                                int aStart = colors[startIndices[i]].A;
                                int aEnd = colors[startIndices[i] + 1].A;
                                a = Convert.ToInt32(aStart + (tFactors[i] * (aEnd - aStart)));
                            }

                            // The curve can leave the 0..255 cube between color points, so each
                            // channel is clamped before Color.FromArgb, which would throw on
                            // out-of-range values.
                            int r2 = Convert.ToInt32(tweenColor_Brep.X);
                            int g2 = Convert.ToInt32(tweenColor_Brep.Y);
                            int b2 = Convert.ToInt32(tweenColor_Brep.Z);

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
                }
                /// Prepare normalized factors for length calculations
                else
                {
                    if (!normalized)
                    {
                        double oldMin = 0;
                        // Equalized mode needs factors as 0..1 positions along the whole path. For
                        // example, with 5 colors an index factor of 2 becomes 0.5.
                        double oldMax = colors.Count - 1;
                        double newMin = 0;
                        double newMax = 1;

                        for (int f = 0; f < factors.Count; f++)
                        {
                            factors[f] = newMin + (factors[f] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    /// Evaluate tweens using the length ratio format of the factors
                    for (int i = 0; i < factors.Count; i++)
                    {
                        // Factors at or beyond the ends are pinned to the path's first and last
                        // points.
                        if (factors[i] <= 0.0)
                        {
                            tweenColor_Brep = nurbsCurve.PointAtStart;
                        }
                        else if (factors[i] >= 1.0)
                        {
                            tweenColor_Brep = nurbsCurve.PointAtEnd;
                        }
                        else
                        {
                            if (weighted)
                            {
                                // On the 0..1 domain, a weighted factor is used directly as a
                                // curve parameter.
                                tweenColor_Brep = nurbsCurve.PointAt(factors[i]);
                            }
                            else
                            {
                                tweenColor_Brep = nurbsCurve.PointAtNormalizedLength(factors[i]);

                                double newt_parameter = 0;
                                // The length fraction is swapped for the matching curve parameter,
                                // so it can be compared with the parameters ClosestPoint returns
                                // below.
                                nurbsCurve.NormalizedLengthParameter(factors[i], out newt_parameter);
                                factors[i] = newt_parameter;
                            }
                        }

                        /// Indexing points by their normalized length
                        List<double> colorp_match_parameter_array = new List<double>();
                        // The segment boundaries are 0, the curve parameter of each inner color
                        // point on the whole path, and 1, which are the domain ends. The points
                        // list is always filled here because equalized mode always builds the
                        // path.
                        colorp_match_parameter_array.Add(0);

                        for (int c = 1; c < colors.Count - 1; c++)
                        {
                            double normalizedlengthparameter_existingcolorpoints = 0;
                            nurbsCurve.ClosestPoint(points[c], out normalizedlengthparameter_existingcolorpoints);
                            colorp_match_parameter_array.Add(normalizedlengthparameter_existingcolorpoints);
                        }

                        colorp_match_parameter_array.Add(1);

                        int which_segment_tquery = 0;

                        if (factors[i] <= 0.0)
                        {
                            which_segment_tquery = 0;
                        }
                        else if (factors[i] >= 1.0)
                        {
                            which_segment_tquery = colors.Count - 2;
                        }
                        else
                        {
                            // Finds the first boundary at or above the factor; the segment is the
                            // one ending there. For example, with boundaries 0, 0.4, 0.7, 1 and a
                            // factor of 0.5, c is 2, giving segment 1, between colors 1 and 2. A
                            // factor exactly at 0.4 gives segment 0.
                            for (int c = 0; c < colorp_match_parameter_array.Count; c++)
                            {
                                if (factors[i] <= colorp_match_parameter_array[c])
                                {
                                    which_segment_tquery = c - 1;
                                    break;
                                }
                            }
                        }

                        /// Old length of the parameter 
                        double oldmin = 0.0;                        
                        double oldmax = colorp_match_parameter_array[which_segment_tquery + 1];
                        double oldlen = colorp_match_parameter_array[which_segment_tquery];                        
                        /// New length of the parameter                       
                        double newmin = 0;
                        double newmax = 1;
                        // With newmin 0 and newmax 1, this is the factor's position inside its
                        // segment. For example, (0.5 - 0.4) / (0.7 - 0.4) is about 0.333. It is
                        // then clamped to 0..1.
                        double newlen = newmin + (((factors[i] - oldlen) * (newmax - newmin)) / (oldmax - oldlen));
                        
                        if (newlen <= 0.0)
                        {
                            newlen = 0;
                        }
                        if (newlen >= 1.0)
                        {
                            newlen = 1;
                        }                        
                        
                        /// Alpha channel handling here 
                        int a = 255;
                        if (tweenAlpha)
                        {
                            int aStart = colors[which_segment_tquery].A;
                            int aEnd = colors[which_segment_tquery + 1].A;
                            // An alpha factor of 0 gives the segment's first color.
                            a = Convert.ToInt32(aStart + (aEnd - aStart) * newlen);
                        }

                        // The path point supplies red, green and blue, clamped to 0..255 for
                        // Color.FromArgb.
                        int r2 = Convert.ToInt32(tweenColor_Brep.X);
                        int g2 = Convert.ToInt32(tweenColor_Brep.Y);
                        int b2 = Convert.ToInt32(tweenColor_Brep.Z);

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

                // The output gets one color per factor, in factor order.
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
            get { return new Guid("8b68f584-1a9f-446c-9add-dc0f471426e8"); }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
}
