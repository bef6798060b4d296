/*
 * Builds a Grasshopper component that lofts a surface through a list of curves and fills the strip
 * between each consecutive pair of curves with a layered grid of eight-corner twisted boxes.
 * SolveInstance reads ten inputs and cleans each curve: an optional rebuild or refit, degree-2
 * pieces raised to degree 4, and closed curves trimmed open. It then lofts the curves and sets
 * both surface domains to 0..1. It finds where each curve lies across the loft, divides the span
 * between neighbours by the u values, samples those iso-curves at the v values, offsets the
 * samples along the surface normal by the thickness, and interpolates layers at the w values.
 * Corner points from eight index-shifted lists become GH_TwistedBox objects, which are output as
 * one list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Rhino;
using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using SquishyXMorphs;
using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._3_TwistedBox
{
    public class TwistedBoxConsecutiveCurves : GH_Component
    {
        /// <summary>
        /// Passes name, nickname, description, category and subcategory to the base component. All
        /// geometry work happens in SolveInstance.
        /// </summary>
        public TwistedBoxConsecutiveCurves()
            : base("Twisted Box Consecutive Curves", "TBoxConCrvs", "Create a layered array of connected twisted boxes consecutively between curves from a thickness and domain dividing parameters.", "Braravel", "Twisted Box")
        {
        }

        /// <summary>
        /// The registration order fixes the input indices 0 to 9 that SolveInstance reads with
        /// DA.GetData. Inserting or reordering a parameter here needs the same change there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to create twisted box array between", GH_ParamAccess.list);

            pManager.AddNumberParameter("Thickness", "T", "Overall thickness of the twisted box array, offset from the curves", GH_ParamAccess.item, 2.0);

            // u values are later rescaled into the span between two neighbouring curves, so 0 and
            // 1 land on those curves rather than on the ends of the whole loft.
            pManager.AddNumberParameter("Parameters U", "u", @"Division parameters between each curves {u} domain ({u}0.0 = Curve at C, {u}1.0 = Curve at C +1)" +
                Environment.NewLine + Environment.NewLine + @"For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters V", "v", @"Division parameters along curve {v} domains ({v}0.0 = Curve starts, {v}1.0 = Curve ends)" +
                Environment.NewLine + Environment.NewLine + @"For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters W", "w", @"Division parameters along thickness {w} domain ({w}0.0 = Curves, {w}1.0 = Thickness)" +
                Environment.NewLine + Environment.NewLine + @"For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate",
                GH_ParamAccess.list, new List<double>() { 0.0, 0.5, 1.0 });

            // Weighted switches v sampling on each iso-curve from arc-length fractions to raw
            // curve parameters.
            pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {v} distribution is weighted by the input curves curvatures", GH_ParamAccess.item, false);

            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the parameters {u} interpolation path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);

            pManager.AddIntegerParameter("Interpolation Type", "I", @"Determines how the {u} interpolation path is interpolated" +
                Environment.NewLine + Environment.NewLine + @"0 = Straight" +
                Environment.NewLine + @"1 = Normal" +
                Environment.NewLine + @"2 = Tight" +
                Environment.NewLine + @"3 = Uniform", GH_ParamAccess.item, 1);

            pManager.AddIntegerParameter("Refit", "R", @"Optional Refit match method." +
                Environment.NewLine + @"(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" +
                Environment.NewLine + Environment.NewLine +
                @"If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);

            pManager.AddIntegerParameter("Point Sample", "P", @"Optional Point Sample match method." +
                Environment.NewLine + @"(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
                Environment.NewLine + Environment.NewLine +
                @"If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The single output list holds every box of every curve pair, in curve-pair order.
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Resulting twisted box array consecutively between curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            var curves = new List<Curve>();
            DA.GetDataList(0, curves);

            var width = 0.0;
            DA.GetData(1, ref width);

            var uParams = new List<double>();
            DA.GetDataList(2, uParams);

            var vParams = new List<double>();
            DA.GetDataList(3, vParams);

            var wParams = new List<double>();
            DA.GetDataList(4, wParams);

            var weightedDist = false;
            DA.GetData(5, ref weightedDist);

            // new bool() is false, so loopback stays off unless the input supplies true.
            var isLoopback = new bool();
            DA.GetData(6, ref isLoopback);

            var loftType = 0;
            DA.GetData(7, ref loftType);

            var refitMethod = 0;
            DA.GetData(8, ref refitMethod);

            var sampleMethod = 0;
            DA.GetData(9, ref sampleMethod);

            //Global variables
            var twistedBoxes = new List<GH_TwistedBox>();

            //Sort
            if (curves.Count < 2)
            {
                // With fewer than two curves only this error is raised and no output is set,
                // because a loft needs at least two sections.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Curves requires atleast two curves.");
            }
            else
            {
                if (loftType < 0 || loftType > 3)
                {
                    // Out-of-range values fall back to 0, so loftTypes[loftType] below always
                    // indexes one of its four entries.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    loftType = 0;
                }
                if (isLoopback == true)
                {
                    // Appending the first curve makes the span from the last curve back to the
                    // first one more curve pair in the box loop. The duplicate itself is kept out
                    // of the loft, which is built closed instead.
                    curves.Add(curves[0]);
                }
                // A single value becomes a span from 0 to that value. For example, u = {0.6} turns
                // into {0.0, 0.6}, giving one division instead of none, since every grid loop
                // below works on Count - 1 intervals.
                if (uParams.Count == 1)
                {
                    uParams.Insert(0, 0.0);
                }
                if (vParams.Count == 1)
                {
                    vParams.Insert(0, 0.0);
                }
                if (wParams.Count == 1)
                {
                    wParams.Insert(0, 0.0);
                }

                //Prepare Curves
                var setFactor = 1;
                // setFactor, declared just above, is shared by all curves in this loop and never
                // reset between them, so each closed curve starts trimming at the multiple left by
                // earlier ones. Its final value also widens the closable tolerance used later for
                // the iso-curves. cleanedCurves keeps one curve per input, in input order, which
                // the index-based steps below rely on.
                List<Curve> cleanedCurves = new List<Curve>();
                for (int i = 0; i < curves.Count; i++)
                {
                    if (sampleMethod > 0)
                    {
                        // Rebuilds with the sample count as the control-point count and keeps the
                        // current degree. A null result leaves the curve unchanged. When Refit is
                        // also above zero, the rebuilt curve is then fitted as well.
                        curves[i] = curves[i].Rebuild(sampleMethod, curves[i].Degree, false) ?? curves[i];
                    }
                    if (refitMethod > 0)
                    {
                        // Fits at the given degree within the document tolerances, falling back to
                        // the current curve on null.
                        curves[i] = curves[i].Fit(refitMethod, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? curves[i];
                    }

                    Curve pCurve;
                    var segments = curves[i].DuplicateSegments();
                    // A curve made of several segments is split so each degree-2 piece can be
                    // refit at degree 4, then rejoined. The seam is moved to the point nearest the
                    // original start and the original domain restored, so later steps see the same
                    // start point and parameter range.
                    if (segments.Length > 1)
                    {
                        var st = curves[i].PointAtStart;
                        var dom = curves[i].Domain;

                        //Fix Degree2
                        for (int j = 0; j < segments.Length; j++)
                        {
                            if (segments[j].Degree == 2)
                            {
                                segments[j] = segments[j].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                            }
                        }
                        var joined = Curve.JoinCurves(segments);
                        // Only the first joined curve is carried forward.
                        joined[0].ClosestPoint(st, out double t);
                        joined[0].ChangeClosedCurveSeam(t);
                        joined[0].Domain = dom;
                        pCurve = joined[0];
                    }
                    else if (curves[i].Degree == 2)
                    {
                        // A single degree-2 curve is refit at degree 4, the same treatment the
                        // segments above receive.
                        pCurve = curves[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                    }
                    else
                    {
                        pCurve = curves[i];
                    }

                    // Closed curves are opened by trimming a length of tolerance × setFactor off
                    // each end. For example, with tolerance 0.01 and setFactor 1, the kept piece
                    // runs from length 0.01 to length L − 0.01. setFactor grows after every pass,
                    // and the loop ends once the curve is open or setFactor reaches 1000.
                    while (pCurve.IsClosed)
                    {
                        var st = pCurve.PointAtLength(GH_Component.DocumentTolerance() * setFactor);
                        var end = pCurve.PointAtLength(pCurve.GetLength() - GH_Component.DocumentTolerance() * setFactor);
                        pCurve.ClosestPoint(st, out double t1);
                        pCurve.ClosestPoint(end, out double t2);
                        var interval = new Interval(t1, t2);
                        // The two closest-point parameters are put in increasing order before
                        // trimming.
                        interval.MakeIncreasing();
                        pCurve = pCurve.Trim(interval);
                        setFactor += 1;
                        if (setFactor == 1000)
                        {
                            break;
                        }
                    }

                    cleanedCurves.Add(pCurve);
                }

                // Index order matches the Interpolation Type input: 0 Straight, 1 Normal, 2 Tight,
                // 3 Uniform.
                List<LoftType> loftTypes = new List<LoftType>();
                loftTypes.Add(LoftType.Straight);
                loftTypes.Add(LoftType.Normal);
                loftTypes.Add(LoftType.Tight);
                loftTypes.Add(LoftType.Uniform);

                //Create Surface
                Brep[] surfaceBrep;
                if (isLoopback == false)
                {
                    // Lofts every cleaned curve as an open loft.
                    surfaceBrep = Brep.CreateFromLoft(cleanedCurves, Point3d.Unset, Point3d.Unset, loftTypes[loftType], false);
                }
                else
                {
                    // Copies all but the last cleaned curve, leaving out the appended copy of the
                    // first, and lofts them with closed set to true so the surface wraps back to
                    // the start.
                    List<Curve> preLoopCurves = new List<Curve>();
                    for (int i = 0; i < cleanedCurves.Count - 1; i++)
                    {
                        preLoopCurves.Add(cleanedCurves[i]);
                    }
                    surfaceBrep = Brep.CreateFromLoft(preLoopCurves, Point3d.Unset, Point3d.Unset, loftTypes[loftType], true);
                }
                if (surfaceBrep == null || surfaceBrep.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The loft between the curves could not be created.");
                    return;
                }
                // Only the first surface of the first brep is used. Setting both of its domains to
                // 0..1 lets curve positions, the u remap and ParameterAt all work in normalized
                // values.
                var surface = surfaceBrep[0].Surfaces[0];
                var surfaceInterval = new Interval(0, 1);
                surface.SetDomain(0, surfaceInterval);
                surface.SetDomain(1, surfaceInterval);

                //Set VParams
                var isoCrvVParams = new List<double>();
                // Records where each cleaned curve lies along the first surface parameter. The
                // first and last curves are fixed at 0 and 1, and each inner curve is sampled to
                // find its value.
                for (int i = 0; i < cleanedCurves.Count; i++)
                {
                    if (i == 0)
                    {
                        isoCrvVParams.Add(0.0);
                    }
                    else if (i == cleanedCurves.Count - 1)
                    {
                        isoCrvVParams.Add(1.0);
                    }
                    else
                    {
                        //VParams
                        List<double> rawVParams = new List<double>();
                        var sampleRes = 100;
                        var pts = new Point3d[sampleRes];
                        // 99 segments with ends included give 100 sample points. Only pts is used;
                        // the returned parameters are not.
                        var params2 = cleanedCurves[i].DivideByCount(sampleRes - 1, true, out pts);

                        for (int j = 0; j < pts.Length; j++)
                        {
                            var out1 = 0.0;
                            var out2 = 0.0;
                            // Only the first surface coordinate of each projected sample is kept.
                            surface.ClosestPoint(pts[j], out out1, out out2);
                            rawVParams.Add(out1);
                        }

                        //Weighting
                        List<double> rawSetVParams = new List<double>();
                        List<int> rawSetVCount = new List<int>();
                        // Groups samples by their coordinate and counts each group. The comparison
                        // is exact equality, so only identical doubles share a count.
                        for (int j = 0; j < rawVParams.Count; j++)
                        {
                            var flag = false;
                            for (int k = 0; k < rawSetVParams.Count; k++)
                            {
                                if (rawSetVParams[k] == rawVParams[j])
                                {
                                    rawSetVCount[k] += 1;
                                    flag = true;
                                    break;
                                }
                            }
                            if (flag == false)
                            {
                                rawSetVParams.Add(rawVParams[j]);
                                rawSetVCount.Add(1);
                            }
                        }

                        //Create IsoCurve Params
                        var setVParams = rawSetVParams.ToArray();
                        var setVCount = rawSetVCount.ToArray();
                        // Sorting the counts ascending, with the values as companion items, puts a
                        // most frequent coordinate last. For example, counts {3, 90, 7} for values
                        // {0.31, 0.33, 0.35} select 0.33 as this curve's position.
                        Array.Sort(setVCount, setVParams);
                        isoCrvVParams.Add(setVParams[setVParams.Length - 1]);
                    }
                }

                //Create Twisted Box
                for (int k = 0; k < cleanedCurves.Count - 1; k++)
                {
                    //Create IsoCurves
                    var isoCurves = new List<Curve>();
                    // Each pass of the outer loop builds the boxes between curve k and curve k +
                    // 1. With loopback, the last pass runs from the last input curve to the
                    // appended copy of the first.
                    for (int i = 0; i < uParams.Count; i++)
                    {
                        //Dynamic U Range Width
                        var desiredRangeMin = 0.0;
                        var desiredRangeMax = 1.0;
                        var desiredWidthMin = isoCrvVParams[k];
                        var desiredWidthMax = isoCrvVParams[k + 1];
                        var uParam = uParams[i];
                        // Linear remap of u from 0..1 into the pair's span. For example, with
                        // positions 0.0 and 0.5, u = 0.25 becomes 0 + (0.25 − 0) × (0.5 − 0) / (1
                        // − 0) = 0.125. The value assigned to uParam just above is overwritten
                        // here.
                        uParam = desiredWidthMin + (uParams[i] - desiredRangeMin) * (desiredWidthMax - desiredWidthMin) / (desiredRangeMax - desiredRangeMin);

                        var uParameter = surface.Domain(0).ParameterAt(uParam);
                        // With the domain at 0..1, ParameterAt returns uParam unchanged. IsoCurve
                        // with direction 1 holds the first surface parameter at that value and
                        // runs along the second.
                        var curve = surface.IsoCurve(1, uParameter);
                        isoCurves.Add(curve);
                    }

                    //Closed Curve Check
                    for (int i = 0; i < isoCurves.Count; i++)
                    {
                        // Iso-curves whose ends lie within 2 × setFactor × tolerance are snapped
                        // shut by moving the end point onto the start, so this tolerance grows
                        // with the trimming done earlier.
                        if (isoCurves[i].IsClosable(GH_Component.DocumentTolerance() * (setFactor * 2)))
                        {
                            isoCurves[i].SetEndPoint(isoCurves[i].PointAtLength(0.00));
                        }
                    }

                    //Create VSegments
                    var vSegPolylines = new List<Polyline>();
                    var wSegPolylines = new List<Polyline>();
                    for (int i = 0; i < isoCurves.Count; i++)
                    {
                        var vSegPolyline = new Polyline();
                        var wSegPolyline = new Polyline();
                        // Resetting each iso-curve to 0..1 lets v values used as raw parameters in
                        // weighted mode span the whole curve.
                        isoCurves[i].Domain = surfaceInterval;
                        for (int j = 0; j < vParams.Count; j++)
                        {
                            var init = new Point3d();
                            var endDesiredWidth = new Point3d();
                            // Weighted mode samples by curve parameter, so spacing follows the
                            // curve's parameterization. Otherwise v is a fraction of arc length,
                            // giving even spacing.
                            if (weightedDist == true)
                            {
                                init = isoCurves[i].PointAt(vParams[j]);
                            }
                            else
                            {
                                init = isoCurves[i].PointAtNormalizedLength(vParams[j]);
                            }
                            // The sample is projected back onto the surface to get its normal
                            // there, which is scaled by the thickness. vSegPolyline holds the
                            // surface points and wSegPolyline the matching offset points at the
                            // same index.
                            surface.ClosestPoint(init, out double outU, out double outV);
                            var normal = new Vector3d();
                            normal = surface.NormalAt(outU, outV) * width;
                            endDesiredWidth = init + normal;
                            vSegPolyline.Add(init);
                            wSegPolyline.Add(endDesiredWidth);
                        }
                        vSegPolylines.Add(vSegPolyline);
                        wSegPolylines.Add(wSegPolyline);
                    }

                    //Create Corners
                    var sets1 = new List<Point3d>();
                    var sets2 = new List<Point3d>();
                    for (int i = 0; i < isoCurves.Count - 1; i++)
                    {
                        for (int j = 0; j < vParams.Count - 1; j++)
                        {
                            sets1.Add(vSegPolylines[i].PointAt(j));
                            sets2.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegPoints = new List<Point3d>();
                    for (int i = 0; i < wParams.Count - 1; i++)
                    {
                        for (int j = 0; j < sets1.Count; j++)
                        {
                            // A corner lies at fraction wParams of the way from the surface point
                            // to its offset point; thickness 2 and w 0.5 place it 1 unit along the
                            // normal. Lists built with w indices 0..count−2 form a box's lower
                            // layer and those with 1..count−1 its upper layer. Because the w loop
                            // is outermost, the final index is w × (isoCount − 1)(vCount − 1) +
                            // iso × (vCount − 1) + v.
                            var expectedDistance = (sets2[j] - sets1[j]) * wParams[i];
                            var newPoint = sets1[j] + expectedDistance;
                            UVSegPoints.Add(newPoint);
                        }
                    }

                    // Same iso-curve, next v sample, lower w: corner (0,1,0).
                    var sets3 = new List<Point3d>();
                    var sets4 = new List<Point3d>();
                    for (int i = 0; i < isoCurves.Count - 1; i++)
                    {
                        for (int j = 1; j < vParams.Count; j++)
                        {
                            sets3.Add(vSegPolylines[i].PointAt(j));
                            sets4.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegNegSidePoints = new List<Point3d>();
                    for (int i = 0; i < wParams.Count - 1; i++)
                    {
                        for (int j = 0; j < sets3.Count; j++)
                        {
                            var expectedDistanceReversed = (sets4[j] - sets3[j]) * wParams[i];
                            var newPointReverse = sets3[j] + expectedDistanceReversed;
                            UVSegNegSidePoints.Add(newPointReverse);
                        }
                    }

                    // Next iso-curve and next v sample, lower w: corner (1,1,0).
                    var sets5 = new List<Point3d>();
                    var sets6 = new List<Point3d>();
                    for (int i = 1; i < isoCurves.Count; i++)
                    {
                        for (int j = 1; j < vParams.Count; j++)
                        {
                            sets5.Add(vSegPolylines[i].PointAt(j));
                            sets6.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegUVMaxSidePoints = new List<Point3d>();
                    for (int i = 0; i < wParams.Count - 1; i++)
                    {
                        for (int j = 0; j < sets5.Count; j++)
                        {
                            var expectedDistance = (sets6[j] - sets5[j]) * wParams[i];
                            var newPoint = sets5[j] + expectedDistance;
                            UVSegUVMaxSidePoints.Add(newPoint);
                        }
                    }

                    // Next iso-curve, same v sample, lower w: corner (1,0,0).
                    var sets7 = new List<Point3d>();
                    var sets8 = new List<Point3d>();
                    for (int i = 1; i < isoCurves.Count; i++)
                    {
                        for (int j = 0; j < vParams.Count - 1; j++)
                        {
                            sets7.Add(vSegPolylines[i].PointAt(j));
                            sets8.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegSideU1V2Points = new List<Point3d>();
                    for (int i = 0; i < wParams.Count - 1; i++)
                    {
                        for (int j = 0; j < sets7.Count; j++)
                        {
                            var expectedDistanceReversed = (sets8[j] - sets7[j]) * wParams[i];
                            var newPointReverse = sets7[j] + expectedDistanceReversed;
                            UVSegSideU1V2Points.Add(newPointReverse);
                        }
                    }

                    // Same pairs as sets5/sets6, interpolated at the upper w values: corner
                    // (1,1,1).
                    var sets9 = new List<Point3d>();
                    var sets10 = new List<Point3d>();
                    for (int i = 1; i < isoCurves.Count; i++)
                    {
                        for (int j = 1; j < vParams.Count; j++)
                        {
                            sets9.Add(vSegPolylines[i].PointAt(j));
                            sets10.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegReversedPoints = new List<Point3d>();
                    for (int i = 1; i < wParams.Count; i++)
                    {
                        for (int j = 0; j < sets9.Count; j++)
                        {
                            var expectedDistanceReversed = (sets10[j] - sets9[j]) * wParams[i];
                            var newPointReverse = sets9[j] + expectedDistanceReversed;
                            UVSegReversedPoints.Add(newPointReverse);
                        }
                    }

                    // Same pairs as sets7/sets8 at the upper w values: corner (1,0,1).
                    var sets11 = new List<Point3d>();
                    var sets12 = new List<Point3d>();
                    for (int i = 1; i < isoCurves.Count; i++)
                    {
                        for (int j = 0; j < vParams.Count - 1; j++)
                        {
                            sets11.Add(vSegPolylines[i].PointAt(j));
                            sets12.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegSideU1V1Points = new List<Point3d>();
                    for (int i = 1; i < wParams.Count; i++)
                    {
                        for (int j = 0; j < sets11.Count; j++)
                        {
                            var expectedDistanceReversed = (sets12[j] - sets11[j]) * wParams[i];
                            var newPointReverse = sets11[j] + expectedDistanceReversed;
                            UVSegSideU1V1Points.Add(newPointReverse);
                        }
                    }

                    // Same pairs as sets1/sets2 at the upper w values: corner (0,0,1).
                    var sets13 = new List<Point3d>();
                    var sets14 = new List<Point3d>();
                    for (int i = 0; i < isoCurves.Count - 1; i++)
                    {
                        for (int j = 0; j < vParams.Count - 1; j++)
                        {
                            sets13.Add(vSegPolylines[i].PointAt(j));
                            sets14.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegSideU2V1Points = new List<Point3d>();
                    for (int i = 1; i < wParams.Count; i++)
                    {
                        for (int j = 0; j < sets13.Count; j++)
                        {
                            var expectedDistanceReversed = (sets14[j] - sets13[j]) * wParams[i];
                            var newPointReverse = sets13[j] + expectedDistanceReversed;
                            UVSegSideU2V1Points.Add(newPointReverse);
                        }
                    }

                    // Same pairs as sets3/sets4 at the upper w values: corner (0,1,1).
                    var sets15 = new List<Point3d>();
                    var sets16 = new List<Point3d>();
                    for (int i = 0; i < isoCurves.Count - 1; i++)
                    {
                        for (int j = 1; j < vParams.Count; j++)
                        {
                            sets15.Add(vSegPolylines[i].PointAt(j));
                            sets16.Add(wSegPolylines[i].PointAt(j));
                        }
                    }
                    var UVSegSideU2V2Points = new List<Point3d>();
                    for (int i = 1; i < wParams.Count; i++)
                    {
                        for (int j = 0; j < sets15.Count; j++)
                        {
                            var expectedDistanceReversed = (sets16[j] - sets15[j]) * wParams[i];
                            var newPointReverse = sets15[j] + expectedDistanceReversed;
                            UVSegSideU2V2Points.Add(newPointReverse);
                        }
                    }

                    //Create Box
                    var boxLimit = (isoCurves.Count - 1) * (wParams.Count - 1) * (vParams.Count - 1);
                    // boxLimit equals the length of every corner list. With the default five u,
                    // five v and three w values it is 4 × 2 × 4 = 32 boxes per curve pair, so
                    // three curves without loopback give 64.
                    for (int i = 0; i < boxLimit; i++)
                    {
                        var boxPts = new List<Point3d>();
                        // Corners are added as the lower layer (0,0,0), (1,0,0), (1,1,0), (0,1,0),
                        // then the upper layer in the same turning order, written as (iso, v, w)
                        // offsets. GH_TwistedBox receives them in this order.
                        boxPts.Add(UVSegPoints[i]);
                        boxPts.Add(UVSegSideU1V2Points[i]);
                        boxPts.Add(UVSegUVMaxSidePoints[i]);
                        boxPts.Add(UVSegNegSidePoints[i]);
                        boxPts.Add(UVSegSideU2V1Points[i]);
                        boxPts.Add(UVSegSideU1V1Points[i]);
                        boxPts.Add(UVSegReversedPoints[i]);
                        boxPts.Add(UVSegSideU2V2Points[i]);
                        var twistedBox = new GH_TwistedBox(boxPts);
                        twistedBoxes.Add(twistedBox);
                    }
                }

                // Set once, after every curve pair has added its boxes.
                DA.SetDataList(0, twistedBoxes);     
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                // Toolbar and canvas icon taken from the project resources.
                return Resources.PfTBoxConCrvsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // tertiary places the component in the third group of its subcategory panel.
                return GH_Exposure.tertiary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper uses this id to find the component in saved definitions, so it must
                // stay the same.
                return new Guid("e47d27fc-d5c5-4648-8fbe-1aca19bd57ee");
            }
        }
    }
}
