/*
 * Turns a list of colours plus tween factors into one blended colour per factor, by treating each
 * colour's red, green and blue as an X, Y, Z point and reading colours off a path through those
 * points. SolveInstance reads the nine inputs, corrects an out-of-range interpolation type and
 * degree, and can close the list by repeating the first colour. It then builds a NURBS path with
 * domain 0 to 1, either as a polyline or as an interpolated curve. With Equalized off, each factor
 * is split into a colour index plus a fraction, then blended channel by channel when the tween is
 * linear, or else evaluated on the path piece between those two colours; with Equalized on, the
 * factor is evaluated along the whole path. Alpha never enters the path; it is blended linearly
 * between the two bounding colours, or fixed at 255.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

using Braravel.Properties;

namespace Braravel.Components.Components_Color._1_Color
{
    /// <summary>
    /// All work happens in SolveInstance; each call receives the Colors and Factor inputs as whole
    /// lists and emits one colour per factor, in factor order.
    /// </summary>
    public class TweenThroughColors : GH_Component
    {
        /// <summary>
        /// The arguments are the display name, nickname, description, tab and panel under which the
        /// component appears.
        /// </summary>
        public TweenThroughColors() : base("Tween Through Colors", "TwnThruCols",
            "Tween through a set of colors.", "Braravel", "Color")
        {
        }

        /// <summary>
        /// Registration order fixes the input indices 0 to 8 that SolveInstance reads with GetData
        /// and GetDataList; reordering or inserting a parameter here needs the same change there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Cl", "Set of colors to tween through",
                GH_ParamAccess.list);
            // Factor is a list with a default of 0.5, so with nothing connected the component
            // returns the single colour halfway along the whole set, since Normalized defaults to
            // true.
            pManager.AddNumberParameter("Factor", "F",
                "Tween factor (0.0 = Color at Cl start, 1.0 = Color at Cl end), unless Normalized is False",
                GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N",
                "If False, the rules for factor are (0.0 = Color at index 0, Index number of last color = Color at last index)" +
                Environment.NewLine +
                Environment.NewLine +
                "The tween factor range from one color to the next color in the list is:" + Environment.NewLine +
                "Index number of a color = the color at that index, Index number of the next color = the next color in the list, factors between the color index numbers will be the corresponding tweens." +
                Environment.NewLine +
                Environment.NewLine + "For instance:" + Environment.NewLine +
                "A tween factor of 2.5 will result in a tween color halfway between the color at index 2 and the color at index 3.",
                GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E",
                "If True, tween distribution is evaluated along the tween path without considering the locations of the input color set",
                GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W",
                "If True, tween distribution is weighted by the input color set and the tween path curvature",
                GH_ParamAccess.item, false);
            // Loopback works by appending a copy of the first colour in SolveInstance, which is
            // why the unnormalized factor maximum grows by one.
            pManager.AddBooleanParameter("Loopback", "L",
                "If True, allow the tween path to continue from the end back to the start as a closed loop" +
                Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)",
                GH_ParamAccess.item, false);
            // Degree matters for the interpolated types 1 to 3, and a degree of 1 forces the
            // straight channel blend; SolveInstance turns negative or even values into an odd
            // positive number.
            pManager.AddIntegerParameter("Degree", "D",
                "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I",
                "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Linear" + Environment.NewLine +
                "1 = Chord" + Environment.NewLine +
                "2 = Square Root" + Environment.NewLine +
                "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a",
                "Include the transparencies (alpha values) of the colors in the tweening", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // One colour per factor, in the same order as the Factor list.
            pManager.AddColourParameter("Tween", "T", "Resulting tween color", GH_ParamAccess.list);
        }

        // <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //variables
            List<Color> colorList = new List<Color>();
            // The range mappings below rewrite these factors in place, so later steps see the
            // mapped values, not the input ones.
            List<double> tweenFactor = new List<double>();
            bool normalized = false;
            bool eqFactor = false;
            bool weighted = false;
            bool loopback = false;
            int degree = 0;
            int interpolationType = 0;
            bool includeAlpha = false;
            // Output buffer; each branch below adds exactly one colour per factor.
            List<Color?> tweenColors = new List<Color?>(); //list of tween colors
            Color resultTween;

            //input
            DA.GetDataList(0, colorList);
            DA.GetDataList(1, tweenFactor);
            DA.GetData(2, ref normalized);
            DA.GetData(3, ref eqFactor);
            DA.GetData(4, ref weighted);
            DA.GetData(5, ref loopback);
            DA.GetData(6, ref degree);
            DA.GetData(7, ref interpolationType);
            DA.GetData(8, ref includeAlpha);

            //solve
            if (colorList.Count < 2)
            {
                // With fewer than two colours there is no pair to blend between; the early return
                // leaves the output empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Colors requires atleast two colors. Tweens will be null in lists containing only one color.");
                return;
            }
            // Types 1 to 3 index the knot-style list below as interpolationType - 1, so any other
            // value falls back to the polyline path.
            if (interpolationType < 0 || interpolationType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                interpolationType = 0;
            }
            degree = Math.Abs(degree);
            // Combined with the Math.Abs above: -4 becomes 4 and then 5, 0 becomes 1, and 2
            // becomes 3, while 3 and -3 both end up as 3.
            if (degree <= 0 || degree % 2 == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                degree = degree + 1; //Math.Abs() fixed the negative number, degree + 1 will increase the even number to the next odd number
            }
            // Weighting only changes the result on the curved per-piece branch, which is skipped
            // for linear type, fewer than three colours or degree 1; this test mirrors that branch
            // test and changes no value.
            if ((!(interpolationType != 0 && colorList.Count >= 3) || degree == 1) && weighted && !eqFactor)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
            }

            if (loopback)
            {
                // Repeating the first colour as the last closes the set: colours A, B, C become A,
                // B, C, A, the count becomes 4, and a normalized factor of 1.0 lands back on A.
                colorList.Add(colorList[0]);
            }

            Point3d resultPt = new Point3d();

            // Shared parameter range: the full path and each split piece are set to it, so a
            // fraction from 0 to 1 can be passed straight to PointAt.
            Interval domain = new Interval(0.0000000, 1.0000000);
            NurbsCurve tweenPath = null;

            // This list is filled only when the path is built, and the curved and Equalized
            // branches that read it are only reached in that case.
            List<Point3d> colorPoints = new List<Point3d>();

            // The path is needed by the curved branch and by the Equalized branch. It is only
            // skipped for linear interpolation with fewer than three colours at degree 1 when
            // Equalized is off.
            if (!(interpolationType == 0 && colorList.Count < 3) || !(degree == 1) || eqFactor)
            {
                //curve knot style for when there are duplicate points such as in a loopback
                List<CurveKnotStyle> knots = new List<CurveKnotStyle>();
                // The three styles line up with interpolation types 1, 2 and 3 through
                // knots[interpolationType - 1]; for example, type 2 picks ChordSquareRoot, or
                // ChordSquareRootPeriodic when looping back. Linear type 0 never reads this list.
                if (!loopback)
                {
                    CurveKnotStyle setX = CurveKnotStyle.Chord;
                    CurveKnotStyle setY = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle setZ = CurveKnotStyle.Uniform;

                    knots.Add(setX);
                    knots.Add(setY);
                    knots.Add(setZ);
                }
                else
                {
                    CurveKnotStyle setX2 = CurveKnotStyle.ChordPeriodic;
                    CurveKnotStyle setY2 = CurveKnotStyle.ChordSquareRootPeriodic;
                    CurveKnotStyle setZ2 = CurveKnotStyle.UniformPeriodic;

                    knots.Add(setX2);
                    knots.Add(setY2);
                    knots.Add(setZ2);
                }

                

                //color point list
                for (int clp = 0; clp < colorList.Count; clp ++)
                {
                    // Red, green and blue become X, Y and Z, so the path lives in a 0 to 255 cube
                    // on each axis, and alpha is left out of the geometry.
                    int colorX = colorList[clp].R;
                    int colorY = colorList[clp].G;
                    int colorZ = colorList[clp].B;

                    Point3d colorPt = new Point3d(colorX, colorY, colorZ);
                    colorPoints.Add(colorPt);
                }

                //conditional statements to create a path with curvature
                if (interpolationType == 0) //if linear interpolation type
                {
                    //create a polyline out of the list of color points
                    Polyline colorPoly = new Polyline(colorPoints);

                    //convert polyline to nurbs curve
                    tweenPath = colorPoly.ToNurbsCurve();
                }
                else
                {
                    //create an interpolated curve out of the list of color points
                    Curve colorCrv = Curve.CreateInterpolatedCurve(colorPoints, degree, knots[interpolationType - 1]);

                    //convert nurbs curve to nurbs curve, (checks if nurbs curve)
                    tweenPath = colorCrv.ToNurbsCurve();
                }
                // A 0 to 1 domain makes curve parameters directly comparable with normalized
                // factors and with the split parameters computed later.
                tweenPath.Domain = domain;
            }

            // With Equalized off, each factor first selects a pair of neighbouring colours and a
            // fraction between them, so each input colour is reached exactly at a whole-number
            // factor.
            if (!eqFactor) //if the tween distribution considers the locations of the input color set
            {
                //factor range mapping
                if (normalized)
                {
                    // Maps 0..1 onto 0..count-1; with four colours, a factor of 0.5 becomes 1.5
                    // and 1.0 becomes 3.
                    double oldMin = 0;
                    double oldMax = 1;
                    double newMin = 0;
                    double newMax = colorList.Count - 1;

                    for (int fb = 0; fb < tweenFactor.Count; fb ++)
                    {
                        tweenFactor[fb] = newMin + (tweenFactor[fb] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                    }
                }

                //divide a tween factor into the correct color's segment
                List<int> colorIndex = new List<int>();
                List<double> curveFactor = new List<double>();
                // Values at or below 0 clamp to the first pair at fraction 0. Values at or above
                // count-1 clamp to the last pair, index count-2, at fraction 1, so index + 1 is
                // always a valid colour. Otherwise 1.5 gives index 1 and fraction 0.5, and 2.0
                // gives index 2 and fraction 0.
                for (int cib = 0; cib < tweenFactor.Count; cib ++)
                {
                    int index = 0;
                    double factor = 0;
                    if (tweenFactor[cib] <= 0)
                    {
                        index = 0; //set the first color index
                        factor = 0;
                    }
                    else
                    {
                        if (tweenFactor[cib] >= colorList.Count - 1)
                        {
                            index = colorList.Count - 2; //set the last color index
                            factor = 1;
                        }
                        else
                        {
                            index = (int)Math.Floor(tweenFactor[cib]);
                            factor = tweenFactor[cib] % 1; //get the decimals of a tween factor
                        }
                    }
                    colorIndex.Add(index);
                    curveFactor.Add(factor);
                }

                //results
                if (!(interpolationType != 0 && colorList.Count >= 3) || degree == 1)
                {
                    // This straight per-channel blend does not read the path. Each channel is
                    // start + fraction × (end − start), so results stay between the two colours'
                    // values.
                    for (int rb = 0; rb < tweenFactor.Count; rb ++)
                    {
                        int rA1 = colorList[colorIndex[rb]].A;
                        int rR1 = colorList[colorIndex[rb]].R;
                        int rG1 = colorList[colorIndex[rb]].G;
                        int rB1 = colorList[colorIndex[rb]].B;

                        int rA2 = colorList[colorIndex[rb] + 1].A;
                        int rR2 = colorList[colorIndex[rb] + 1].R;
                        int rG2 = colorList[colorIndex[rb] + 1].G;
                        int rB2 = colorList[colorIndex[rb] + 1].B;

                        // Alpha stays fully opaque unless the Alpha input is on.
                        int allD = 255;
                        if (includeAlpha)
                        {
                            allD = Convert.ToInt32(rA1 + (curveFactor[rb] * (rA2 - rA1)));
                        }
                        // Convert.ToInt32 rounds halves to even: red from 0 to 255 at fraction 0.5
                        // gives 127.5, stored as 128, while 126.5 would be stored as 126.
                        int rColorX = Convert.ToInt32(rR1 + (curveFactor[rb] * (rR2 - rR1)));
                        int rColorY = Convert.ToInt32(rG1 + (curveFactor[rb] * (rG2 - rG1)));
                        int rColorZ = Convert.ToInt32(rB1 + (curveFactor[rb] * (rB2 - rB1)));

                        resultTween = Color.FromArgb(allD, rColorX, rColorY, rColorZ);
                        tweenColors.Add(resultTween);
                    }
                }
                else //if tweening over a curve
                {
                    // The path is cut at the parameter closest to each interior colour point, looked
                    // for after the previous cut. This gives one piece for each pair of differing
                    // colours; a repeated colour adds no cut and its pair has no piece.
                    List<double> splitParams = new List<double>() { 0 };
                    // The loop starts at 1 and stops before the last colour because the path ends
                    // already mark the first and last colours. Searching only the part after the
                    // previous cut keeps each new cut at or after the last one, even when the path
                    // passes near a colour twice.
                    for (int por = 1; por < colorList.Count - 1; por ++)
                    {
                        // The comparison is on R, G and B only, so two colours that differ only in
                        // alpha count as the same point here.
                        if (colorPoints[por] == colorPoints[por - 1])
                        {
                            continue;
                        }
                        double splitParam = 0;
                        tweenPath.Trim(splitParams[splitParams.Count - 1], 1.0).ClosestPoint(colorPoints[por], out splitParam);
                        splitParams.Add(splitParam);
                    }

                    //split our tween path in between each color
                    Curve[] tweenPrts = tweenPath.Split(splitParams);
                    // When Split yields no pieces, the whole path is used as the only piece.
                    if (tweenPrts == null || tweenPrts.Length == 0)
                    {
                        tweenPrts = new Curve[] { tweenPath };
                    }
                    for (int tpb = 0; tpb < tweenFactor.Count; tpb ++)
                    {
                        // The piece number is the pair index minus the repeated colours before it.
                        // For example, with colours A, A, B, C and pair index 2 (B to C), k = 1
                        // matches A = A and k = 2 does not, so the result is piece 1, the B to C
                        // piece, because the A to A pair added no cut.
                        int piece = colorIndex[tpb] - Enumerable.Range(1, colorIndex[tpb]).Count(k => colorPoints[k] == colorPoints[k - 1]);
                        // A pair of identical points has no piece of its own, so its RGB is the
                        // colour point itself and only alpha is blended.
                        bool samePoint = colorPoints[colorIndex[tpb]] == colorPoints[colorIndex[tpb] + 1];

                        //set the curve part parameters to be normal again
                        if (!samePoint)
                        {
                            // Resetting the piece domain to 0 to 1 lets the fraction be used
                            // directly as the piece's parameter.
                            tweenPrts[piece].Domain = domain;
                        }

                        if (samePoint)
                        {
                            resultPt = colorPoints[colorIndex[tpb]];
                        }
                        else if (!weighted) //if unweighted
                        {
                            // Unweighted: the fraction is taken as a share of the piece's arc
                            // length, so equal factor steps give equal distances in RGB space.
                            resultPt = tweenPrts[piece].PointAtNormalizedLength(curveFactor[tpb]);
                        }
                        else //if weighted
                        {
                            // Weighted: the fraction is used as the raw curve parameter, so
                            // spacing follows the curve's parameterization, and with it the knot
                            // style and curvature, rather than length.
                            resultPt = tweenPrts[piece].PointAt(curveFactor[tpb]);

                            Interval factorDomain = new Interval(0, curveFactor[tpb]);
                            // The fraction is then replaced by the share of arc length up to that
                            // parameter, so alpha blends by how far along the piece the colour
                            // lies; if the parameter-0.5 point sits at 30% of the length, alpha
                            // uses 0.3.
                            double splitLength = tweenPrts[piece].GetLength(factorDomain);
                            double oldMin = 0;
                            double oldMax = tweenPrts[piece].GetLength();
                            double newMin = 0;
                            double newMax = 1;
                            double unitLength = newMin + (splitLength - oldMin) * (newMax - newMin) / (oldMax - oldMin);

                            curveFactor[tpb] = unitLength;
                        }

                        // Alpha uses the pair's start and end colours, not the path.
                        int alpD = 255;
                        if (includeAlpha)
                        {
                            int a1 = colorList[colorIndex[tpb]].A;
                            int a2 = colorList[colorIndex[tpb] + 1].A;
                            alpD = Convert.ToInt32(a1 + (curveFactor[tpb] * (a2 - a1)));
                        }

                        //clamp the resulting color vector
                        int resultX = Convert.ToInt32(resultPt.X);
                        int resultY = Convert.ToInt32(resultPt.Y);
                        int resultZ = Convert.ToInt32(resultPt.Z);

                        // Interpolated curves above degree 1 can swing outside the 0 to 255 cube
                        // between points, and Color.FromArgb throws on channel values outside that
                        // range, so each rounded coordinate is clamped.
                        resultX = resultX > 255 ? 255 : resultX;
                        resultX = resultX < 0 ? 0 : resultX;

                        resultY = resultY > 255 ? 255 : resultY;
                        resultY = resultY < 0 ? 0 : resultY;

                        resultZ = resultZ > 255 ? 255 : resultZ;
                        resultZ = resultZ < 0 ? 0 : resultZ;

                        resultTween = Color.FromArgb(alpD, resultX, resultY, resultZ);
                        tweenColors.Add(resultTween);
                    }
                }
            } //end if the tween distribution considers the locations of the input color set
            else //if the curve is evaluated in remapped normalized tween factor space
            {
                // With Equalized on, unnormalized factors are brought back to 0..1 so they can be
                // read against the whole path; with four colours, 1.5 becomes 0.5.
                if (!normalized)
                {
                    double oldMin = 0;
                    double oldMax = colorList.Count - 1;
                    double newMin = 0;
                    double newMax = 1;

                    for (int fb = 0; fb < tweenFactor.Count; fb ++)
                    {
                        tweenFactor[fb] = newMin + (tweenFactor[fb] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                    }
                }

                // Each factor's RGB comes from the whole path; the colour pair found afterwards
                // only serves the alpha blend.
                for (int tpb = 0; tpb < tweenFactor.Count; tpb ++)
                {
                    //if the tween factor is for the first color
                    if (tweenFactor[tpb] <= 0)
                    {
                        // Factors at or beyond 0 or 1 take the path's start or end point.
                        resultPt = tweenPath.PointAtStart;
                    }
                    else if (tweenFactor[tpb] >= 1) //if tween factor is for the last color
                    {
                        resultPt = tweenPath.PointAtEnd;
                    }
                    else
                    {
                        if (weighted)
                        {
                            // Weighted: the factor is the raw path parameter, so spacing follows
                            // the parameterization rather than length.
                            resultPt = tweenPath.PointAt(tweenFactor[tpb]);
                        }
                        else
                        {
                            // Unweighted: the point lies at that share of the total length, and
                            // the factor is then swapped for the matching curve parameter so that
                            // it can be compared with the split parameters, which are also curve
                            // parameters.
                            resultPt = tweenPath.PointAtNormalizedLength(tweenFactor[tpb]);
                            double newParam = 0;
                            tweenPath.NormalizedLengthParameter(tweenFactor[tpb], out newParam);
                            tweenFactor[tpb] = newParam;
                        }
                    }

                    //split our tween path in between each color
                    List<double> splitParams = new List<double>() { 0 };
                    // Holds the closest-point parameter of each interior colour on the whole path,
                    // framed by 0 and 1; for example, three colours whose middle point sits at
                    // parameter 0.4 give 0, 0.4, 1.
                    for (int por = 1; por < colorList.Count - 1; por++)
                    {
                        double splitParam = 0;
                        tweenPath.ClosestPoint(colorPoints[por], out splitParam);
                        splitParams.Add(splitParam);
                    }
                    splitParams.Add(1);

                    //conditional statements to find out the color's index based on the tween factor value
                    int colorIndex = 0;

                    // The search finds the first split parameter at or above the factor and takes
                    // the pair before it: with 0, 0.4, 1, a factor of 0.5 stops at entry 2 and
                    // picks pair 1. Factors at the ends clamp to the first and last pair, as in
                    // the other branch.
                    if (tweenFactor[tpb] <= 0)
                    {
                        //we know the color with the index of 0 can't be tweened through
                        colorIndex = 0;
                    }
                    else if (tweenFactor[tpb] >= 1)
                    {
                        //we know the color with the highest index can't be tweened through
                        colorIndex = colorList.Count - 2;
                    }
                    else
                    {
                        for (int in1 = 0; in1 < splitParams.Count; in1++)
                        {
                            if (tweenFactor[tpb] <= splitParams[in1])
                            {
                                colorIndex = in1 - 1;
                                break;
                            }
                        }
                    }

                    //remap the tween factor to the specific color's curve parameter (set the tween factor into the correct segment)
                    double factorResult = 0;
                    // Rescales the factor within its pair's parameter span: 0.5 in the span 0.4..1
                    // gives (0.5 − 0.4) / 0.6 ≈ 0.167, which is then clamped to 0..1 and used only
                    // for alpha.
                    double oldFmin = splitParams[colorIndex];
                    double oldFmax = splitParams[colorIndex + 1];
                    double newFmin = 0;
                    double newFmax = 1;

                    factorResult = newFmin + (tweenFactor[tpb] - oldFmin) * (newFmax - newFmin) / (oldFmax - oldFmin);

                    //clamp the calculated segment curve parameter
                    if (factorResult <= 0)
                    {
                        factorResult = 0;
                    }
                    if (factorResult >= 1)
                    {
                        factorResult = 1;
                    }

                    //alphas
                    int alphD = 255;
                    // RGB comes from the path point, while alpha is blended between the pair, or
                    // stays at 255 when Alpha is off.
                    if (includeAlpha)
                    {
                        int cA = colorList[colorIndex].A;
                        int cB = colorList[colorIndex + 1].A;
                        alphD = Convert.ToInt32(cA + (cB - cA) * factorResult);
                    }

                    //clamp the resulting color vector
                    int rsultX = Convert.ToInt32(resultPt.X);
                    int rsultY = Convert.ToInt32(resultPt.Y);
                    int rsultZ = Convert.ToInt32(resultPt.Z);

                    // This is the same 0 to 255 clamp as in the per-piece branch, needed for the
                    // same reason.
                    rsultX = rsultX > 255 ? 255 : rsultX;
                    rsultX = rsultX < 0 ? 0 : rsultX;

                    rsultY = rsultY > 255 ? 255 : rsultY;
                    rsultY = rsultY < 0 ? 0 : rsultY;

                    rsultZ = rsultZ > 255 ? 255 : rsultZ;
                    rsultZ = rsultZ < 0 ? 0 : rsultZ;

                    //final result
                    resultTween = Color.FromArgb(alphD, rsultX, rsultY, rsultZ);
                    tweenColors.Add(resultTween);
                }
            }

            // The early return for fewer than two colours skips this call entirely.
            DA.SetDataList(0, tweenColors);
        }

        protected override System.Drawing.Bitmap Icon => Resources.PfTwnThruColsIcon;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// The GUID identifies the component in saved definitions, so it must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("681193eb-a952-4722-b961-95a5890acda3");
    }
}
