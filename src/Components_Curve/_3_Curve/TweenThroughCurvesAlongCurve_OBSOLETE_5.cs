/*
 * Produces in-between curves that tween through an ordered list of section curves. It sweeps them
 * along one or two guide rails and cuts the sweep surface at chosen positions. SolveInstance reads
 * the inputs, optionally remaps factors from the 0–1 range to the curve-index range, and splits
 * each factor into a segment index and a fraction. It then point-samples, refits or re-segments
 * every section curve. The conditioned sections are swept along the guide, or between two guides
 * after one closed guide is opened to match an open partner; multi-segment guides are first
 * smoothed by PrudeCurve. Each section's position on the sweep's first parameter is measured, the
 * fractions are mapped between neighbouring positions, and an isocurve is cut at each result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Grasshopper component whose whole computation runs in SolveInstance, with PrudeCurve as the
    /// helper that rounds the joints of multi-segment guides.
    /// </summary>
    public class TweenThroughCurvesAlongCurve_OBSOLETE_5 : GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, and places the component on the
        /// Braravel tab in its Curve panel.
        /// </summary>
        public TweenThroughCurvesAlongCurve_OBSOLETE_5() : base("Tween Through Curves Along Curve", "TwnThruCrvsCrv", "Tween through a set of curves along a guide curve (or optionally along two guide curves).", "Braravel", "Curve")
        {
        }
        /// <summary>
        /// The input order registered here is the numbering SolveInstance reads through DA, so
        /// reordering these calls would shift every index used below.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // With the defaults (Normalized true), the 0.5 is stretched over the index range and
            // lands halfway along the whole list of curves.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + Environment.NewLine +
                         Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." +
                         Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine +
                        Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine +
                Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
            // Only Guide 2 may be left unconnected; Factor, Normalized, Refit and Point Sample
            // fall back to their defaults, while Curves and Guide 1 must be supplied.
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // One tween curve is output for each factor value, in factor order.
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //_______________________________Input Declaration__________________________________
            //Input data type declaration(s).

            var curves = new List<Curve>();
            // Guides are read first as GH_Curve wrappers so their IsValid flag can be checked
            // before casting to a RhinoCommon Curve.
            GH_Curve guide1G = new GH_Curve();
            GH_Curve guide2G = new GH_Curve();

            //____________________________Reading Input Information____________________________
            //Input request(s) taken from Grasshopper placeholder(s) and converted into "workable" data.(Grasshopper Data -> RhinoCommon Data)

            DA.GetDataList(0, curves);
            // A missing or invalid first guide ends the solve with no output and no runtime
            // message.
            if (!DA.GetData(1, ref guide1G) || !guide1G.IsValid) { return; }
            Curve guide1 = null;
            guide1G.CastTo(out guide1);
            DA.GetData(1, ref guide1);
            Curve guide2 = null;
            // Guide 2 is only cast when something is connected; otherwise guide2 stays null, which
            // later selects the one-rail sweep. An invalid second guide ends the solve silently.
            if (DA.GetData(2, ref guide2G))
            {
                if (!DA.GetData(2, ref guide2G) || !guide2G.IsValid) { return; }
                guide2G.CastTo(out guide2);
                DA.GetData(2, ref guide2);
            }

            // Factors are collected as a list, so each factor yields its own tween.
            var tweens = new List<double>();
            DA.GetDataList(3, tweens);
            // The starting false is replaced by the input, whose registered default is true.
            bool normalized = false;
            DA.GetData(4, ref normalized);
            // Zero or a negative value leaves refitting off.
            int refitGiver = 0;
            DA.GetData(5, ref refitGiver);
            // Zero or a negative value leaves point sampling off.
            int pointGiver = 0;
            DA.GetData(6, ref pointGiver);

            //_______Check if there's only one curve, give a warning and return if so.

            if (curves.Count == 1)
            {
                // With a single curve there is no segment to tween within, so the warning is added
                // and nothing is output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            }
            //__________________________________________Component code_______________________________________

            if (normalized)
            {
                //Normalized

                //Calculate old max and new min, multiply tween param for each and divide by old range times new range.
                double oldMin = 0.0;
                double oldMax = 1.0;
                double newMin = 0.0;
                // The index range runs from 0 to count − 1; with five curves newMax is 4.
                double newMax = curves.Count - 1;
                for (int i = 0; i < tweens.Count; i++)
                {
                    // Linear remap from 0–1 onto the index range: with five curves, 0.5 becomes
                    // 2.0 and 0.25 becomes 1.0.
                    tweens[i] = newMin + (tweens[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                }
            }

            //Set lists
            var curveTweens = new List<Curve>();
            // Parallel lists, one entry per factor: segmentNum holds the index of the curve where
            // the segment starts, segmentTw the fraction toward the next curve.
            var segmentNum = new List<int>();
            var segmentTw = new List<double>();

            //Set new lists for tweens

            //Slider Tween factor
            for (int index = 0; index < tweens.Count; index++)
            {

                int segmentNumIndex = 0;
                double segmentTwIndex = 0;

                // Factors at or below zero clamp to the start of the first segment.
                if (tweens[index] <= 0)
                {
                    segmentNumIndex = 0;
                    segmentTwIndex = 0;
                }
                else if (tweens[index] >= curves.Count - 1)
                {
                    // Factors at or beyond the last index clamp to the end of the last segment:
                    // with five curves, both 4.0 and 7.3 give segment 3 with fraction 1.
                    segmentNumIndex = curves.Count - 2;
                    segmentTwIndex = 1;
                }
                else
                {
                    // Interior factors split into whole and fractional parts: 2.5 gives segment 2
                    // and fraction 0.5, while exactly 2.0 gives segment 2 and fraction 0.
                    segmentNumIndex = (int)Math.Floor(tweens[index]);
                    segmentTwIndex = tweens[index] % 1;
                }
                segmentNum.Add(segmentNumIndex);
                segmentTw.Add(segmentTwIndex);
            }

            //Refit and point sample

            var refitPointCrvs = new List<Curve>();

            // Each section is conditioned in place and added to refitPointCrvs at the same index,
            // which later pairs section i with surface position curvePS[i].
            for (int i = 0; i < curves.Count; i++)
            {
                //Point sample
                if (pointGiver > 0)
                {
                    // Rebuilds with the Point Sample count as control points and the curve's own
                    // degree, without preserving end tangents; a null result keeps the curve as it
                    // was.
                    curves[i] = curves[i].Rebuild(pointGiver, curves[i].Degree, false) ?? curves[i];
                }
                //Refit
                if (refitGiver > 0)
                {
                    // Runs after point sampling when both are on, so the fit starts from the
                    // rebuilt curve; degree comes from Refit, tolerances from the Rhino document,
                    // and a null result keeps the previous curve.
                    curves[i] = curves[i].Fit(refitGiver, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[i];
                }

                //Weird issue where is degree 1 and has duplicate segments, create new curve "Re-set chord" fixes issue
                Curve joinedPolyline;
                // A curve with more than one segment, such as a polycurve or a kinked curve, is
                // broken into its segments and rebuilt below.
                var duplicateSegments = curves[i].DuplicateSegments();
                if (duplicateSegments.Length > 1)
                {
                    Point3d oldStart = curves[i].PointAtStart;
                    Interval oldDomain = curves[i].Domain;
                    for (int s = 0; s < duplicateSegments.Length; s++)
                    {
                        // Degree-2 segments are fitted to degree 4 before being joined back
                        // together.
                        if (duplicateSegments[s].Degree == 2)
                        {
                            duplicateSegments[s] = duplicateSegments[s].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }
                    // Only the first joined piece is kept as the section.
                    var joinedPolylineArray = Curve.JoinCurves(duplicateSegments);
                    double newStartTw = 0;
                    // The seam is moved back to the point nearest the old start, and the old
                    // domain is restored, so the section keeps its start point and parameter
                    // range.
                    joinedPolylineArray[0].ClosestPoint(oldStart, out newStartTw);
                    joinedPolylineArray[0].ChangeClosedCurveSeam(newStartTw);
                    joinedPolylineArray[0].Domain = oldDomain;
                    joinedPolyline = joinedPolylineArray[0];
                }
                else if (curves[i].Degree == 2)
                {
                    // A single-segment degree-2 curve is also fitted to degree 4 with document
                    // tolerances.
                    joinedPolyline = curves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                }
                else
                {
                    joinedPolyline = curves[i];
                }
                refitPointCrvs.Add(joinedPolyline);
            }
            //Create sweep to get a surface from the curve list
            //Check if there's two guide curves, if so create a two rail sweep.
            Surface rail = null;
            // A connected second guide selects the two-rail sweep; otherwise only Guide 1 is used.
            if (guide2 != null)
            {
                NurbsCurve guide1Nurb;
                Curve[] duplicateSegments;
                // When only Guide 1 is closed, it is trimmed open so that it matches the open
                // Guide 2.
                if (guide1.IsClosed && !guide2.IsClosed)
                {
                    int iteration = 1;
                    while (guide1.IsClosed)
                    {
                        // Each pass picks points that are tolerance × pass number in from both
                        // ends by length on the current curve, then trims to the span between
                        // them. With tolerance 0.01, the first pass removes 0.01 at each end and
                        // the second a further 0.02; the loop stops once the curve is open or
                        // after 999 passes.
                        Point3d testguidePoint = guide1.PointAtLength(DocumentTolerance() * iteration);
                        Point3d testguideEndPoint = guide1.PointAtLength(guide1.GetLength() - DocumentTolerance() * iteration);
                        double rail1CFace1STw;
                        {
                            guide1.ClosestPoint(testguidePoint, out rail1CFace1STw);
                        }
                        double rail1CFace1ETw;
                        {
                            guide1.ClosestPoint(testguideEndPoint, out rail1CFace1ETw);
                        }
                        Interval testguideInt = new Interval(rail1CFace1STw, rail1CFace1ETw);
                        // MakeIncreasing keeps the interval usable for Trim when the two
                        // parameters come back in reverse order.
                        testguideInt.MakeIncreasing();
                        guide1 = guide1.Trim(testguideInt);
                        iteration++;
                        if (iteration == 1000) { break; }
                    }
                }
                // Mirror of the loop above, for a closed Guide 2 paired with an open Guide 1.
                if (guide2.IsClosed && !guide1.IsClosed)
                {
                    int iteration = 1;
                    while (guide2.IsClosed)
                    {
                        Point3d testguidePoint = guide2.PointAtLength(DocumentTolerance() * iteration);
                        Point3d testguideEndPoint = guide2.PointAtLength(guide2.GetLength() - DocumentTolerance() * iteration);
                        double rail1CFace1STw;
                        {
                            guide2.ClosestPoint(testguidePoint, out rail1CFace1STw);
                        }
                        double rail1CFace1ETw;
                        {
                            guide2.ClosestPoint(testguideEndPoint, out rail1CFace1ETw);
                        }
                        Interval testguideInt = new Interval(rail1CFace1STw, rail1CFace1ETw);
                        testguideInt.MakeIncreasing();
                        guide2 = guide2.Trim(testguideInt);
                        iteration++;
                        if (iteration == 1000) { break; }
                    }
                }
                guide1Nurb = guide1.ToNurbsCurve();
                duplicateSegments = guide1.DuplicateSegments();
                // Guides with more than one segment are smoothed by PrudeCurve, which rounds each
                // joint over at most 0.01 units per side; single-segment guides reach the sweep as
                // plain NURBS.
                if (duplicateSegments.Length > 1)
                {
                    guide1Nurb = PrudeCurve(guide1Nurb, 0.01);
                }
                NurbsCurve guide2Nurb;
                guide2Nurb = guide2.ToNurbsCurve();
                var duplicateSegments2 = guide2.DuplicateSegments();
                if (duplicateSegments2.Length > 1)
                {
                    guide2Nurb = PrudeCurve(guide2Nurb, 0.01);
                }
                // Two-rail sweep with the conditioned sections as shapes; the boolean is the
                // sweep's closed flag, and the document tolerance is passed for fitting.
                var rail2 = Brep.CreateFromSweep(guide1Nurb, guide2Nurb, refitPointCrvs, true, DocumentTolerance());
                if (rail2 == null || rail2.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sweep through the curves along the guides failed.");
                    return;
                }
                // Only the first surface of the first resulting Brep serves as the tween surface.
                rail = rail2[0].Surfaces[0];
            }
            else
            {
                NurbsCurve guide1Nurb;
                guide1Nurb = guide1.ToNurbsCurve();
                Curve[] duplicateSegments;
                duplicateSegments = guide1.DuplicateSegments();
                if (duplicateSegments.Length > 1)
                {
                    guide1Nurb = PrudeCurve(guide1Nurb, 0.01);
                }
                // One-rail sweep with the same shapes, closed flag and tolerance as the two-rail
                // case.
                var rail3 = Brep.CreateFromSweep(guide1Nurb, refitPointCrvs, true, DocumentTolerance());
                if (rail3 == null || rail3.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sweep through the curves along the guide failed.");
                    return;
                }
                // As in the two-rail case, only the first surface of the first Brep is kept.
                rail = rail3[0].Surfaces[0];
            }

            //Set domains.
            Interval newRailDomain = new Interval(0.0, 1.0);
            // Both directions are reset to 0–1, so section positions measured below and factors
            // mapped from them are fractions of the surface, whatever the sweep's own
            // parameterisation.
            rail.SetDomain(0, newRailDomain);
            rail.SetDomain(1, newRailDomain);

            //Create tween list
            var curvePS = new List<double>();
            // curvePS receives one position on direction 0 of the surface per section, in section
            // order; the first and last sections are fixed at 0 and 1.
            for (int i = 0; i < refitPointCrvs.Count; i++)
            {
                if (i == 0)
                {
                    curvePS.Add(0);
                }
                else if (i == refitPointCrvs.Count - 1)
                {
                    curvePS.Add(1);
                }
                else
                {
                    //Center
                    var zeroTWPts = new List<double>();
                    //Initialize number of test centers.
                    int testcenternums = 100;
                    //Create array to store test centers.
                    Point3d[] testcenters = new Point3d[testcenternums];
                    //Initialize and set evenly spaced test centers.
                    double[] testcenterstws = refitPointCrvs[i].DivideByCount(testcenternums - 1, true, out testcenters);
                    for (int t = 0; t < testcenters.Length; t++)
                    {
                        var tw1 = 0.0;
                        var tw2 = 0.0;
                        // Only the first surface parameter is kept, since positions along the
                        // sweep are read from direction 0.
                        rail.ClosestPoint(testcenters[t], out tw1, out tw2);
                        zeroTWPts.Add(tw1);
                    }

                    var stws = new List<double>();
                    var stwcounts = new List<int>();
                    //Sorting array to determine the number of times (sws) each tw appears of the testcenterstws and its value as well.
                    for (int index = 0; index < zeroTWPts.Count; index++)
                    {
                        // Counts exact repeats of each parameter; values that differ only by
                        // floating-point noise count as distinct.
                        bool freq = false;
                        for (int index2 = 0; index2 < stws.Count; index2++)
                        {
                            if (stws[index2] == zeroTWPts[index])
                            {
                                stwcounts[index2]++;
                                freq = true;
                                break;
                            }
                        }
                        if (!freq)
                        {
                            stws.Add(zeroTWPts[index]);
                            stwcounts.Add(1);
                        }
                    }

                    // Array.Sort below orders the values by their counts, ascending, so the last
                    // entry is the most frequent parameter and is taken as the section's position.
                    // Array.Sort is not stable, so among equal counts the value picked is not set
                    // by input order.
                    double[] uniqueStws = stws.ToArray();
                    int[] freqStws = stwcounts.ToArray();

                    //Binding the frequency of stws and the value stws together into a single unit by the shared index.
                    Array.Sort(freqStws, uniqueStws);

                    //Retrieving the value of a tw who has the highest frequency (represents the center curve index i.e. 0 = start/end point)
                    curvePS.Add(uniqueStws[uniqueStws.Length - 1]);

                }
            }

            //Re-assign new tween factor for Tween curve
            for (int y = 0; y < tweens.Count; y++)
            {
                double oldMin = segmentNum[y];
                double oldMax = segmentNum[y] + 1;
                // segmentNum never exceeds count − 2, so segmentNum + 1 stays within curvePS.
                double newMin = curvePS[segmentNum[y]];
                double newMax = curvePS[segmentNum[y] + 1];
                // Maps the segment fraction between the two section positions. With curvePS [0,
                // 0.3, 0.7, 1] and factor 1.5, segment 1 and fraction 0.5 give 0.3 + 0.5 × 0.4 =
                // 0.5; the old range is always one unit wide.
                tweens[y] = newMin + segmentTw[y] * (newMax - newMin) / (oldMax - oldMin);

                //Create isocurveline in U direction where v is the new tween factor
                //Old tween factor hypothetically: line is tween factor percentage of distance between first index and second index
                var zeroVw = rail.Domain(0).ParameterAt(tweens[y]);
                //returns iso at param v1(s) in "x, or u" direction 
                var tweenLine = rail.IsoCurve(1, zeroVw);
                // In RhinoCommon, IsoCurve(1, u) holds the first parameter at u and runs along the
                // second, so each tween is the surface's cross-section there; ParameterAt on the
                // 0–1 domain returns the factor unchanged.
                curveTweens.Add(tweenLine);
            }

            //________________________________________________________________________________________
            //_______________________________________Output___________________________________________

            DA.SetDataList(0, curveTweens);
        }
        /// <summary>
        /// Rounds the joints of a multi-segment curve: each segment is shortened near every joint,
        /// neighbours are bridged with tangent blends, and all pieces are rejoined into one NURBS
        /// curve. The trim at a joint is the smaller of length and 49.9% of either adjoining
        /// segment, so two trims on one segment never overlap. With length 0.01 and segments 10 and
        /// 0.004 long, the trim is 0.001996. One segment or a non-positive length just converts the
        /// curve.
        /// </summary>
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            NurbsCurve curveN = null;
            var trimmedCurves = new List<Curve>();
            Curve[] duplicateSegments = curve.DuplicateSegments();
            List<Curve> segments = duplicateSegments.ToList();
            if (segments.Count > 1 && length > 0)
            {
                var segmentsLength = new List<double>();
                for (int i = 0; i < segments.Count; i++)
                {
                    segmentsLength.Add(segments[i].GetLength());
                }

                // Open curve: the first segment is trimmed only at its end, the last only at its
                // start, and middle segments at both ends.
                if (!curve.IsClosed)
                {
                    for (int i = 0; i < segments.Count; i++)
                    {
                        if (i == 0)
                        {
                            double prevSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i + 1] * 0.499);
                            double trimLength = Math.Min(prevSeg, length);
                            // Moves the segment's end to the point trimLength before it by arc
                            // length; the change lands in segments, which is the list joined
                            // below.
                            segments[i].SetEndPoint(segments[i].PointAtLength(segments[i].GetLength() - trimLength));
                            trimmedCurves.Add(segments[i]);
                        }
                        else if (i == segments.Count - 1)
                        {
                            double nextSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i - 1] * 0.499);
                            double trimLength = Math.Min(nextSeg, length);
                            segments[i].SetStartPoint(segments[i].PointAtLength(trimLength));
                            trimmedCurves.Add(segments[i]);
                        }
                        else
                        {
                            double prevSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i + 1] * 0.499);
                            double prevLength = Math.Min(prevSeg, length);
                            double nextSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i - 1] * 0.499);
                            double nextLength = Math.Min(nextSeg, length);
                            segments[i].SetEndPoint(segments[i].PointAtLength(segments[i].GetLength() - prevLength));
                            segments[i].SetStartPoint(segments[i].PointAtLength(nextLength));
                            trimmedCurves.Add(segments[i]);
                        }
                    }
                    var blendConnect = new List<Curve>();
                    blendConnect.AddRange(segments);
                    // One blend per joint, with tangency continuity and a bulge of 0.5 on each
                    // side, so n segments give n − 1 blends.
                    for (int i = 0; i < segments.Count - 1; i++)
                    {
                        Curve blend = Curve.CreateBlendCurve(segments[i], segments[i + 1], Rhino.Geometry.BlendContinuity.Tangency, 0.5, 0.5);
                        blendConnect.Add(blend);
                    }
                    var joinedCurves = Curve.JoinCurves(blendConnect);
                    // The first joined piece is returned as the smoothed curve.
                    curveN = joinedCurves[0].ToNurbsCurve();
                }
                else
                {
                    // Closed curve: every segment is trimmed at both ends, and the first and last
                    // segments count each other as neighbours across the seam.
                    for (int i = 0; i < segments.Count; i++)
                    {
                        if (i == 0)
                        {
                            double prevSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i + 1] * 0.499);
                            double prevLength = Math.Min(prevSeg, length);
                            double nextSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[segments.Count - 1] * 0.499);
                            double nextLength = Math.Min(nextSeg, length);

                            segments[i].SetEndPoint(segments[i].PointAtLength(segments[i].GetLength() - prevLength));
                            segments[i].SetStartPoint(segments[i].PointAtLength(nextLength));
                            trimmedCurves.Add(segments[i]);
                        }
                        else if (i == segments.Count - 1)
                        {
                            double prevSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[0] * 0.499);
                            double prevLength = Math.Min(prevSeg, length);
                            double nextSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i - 1] * 0.499);
                            double nextLength = Math.Min(nextSeg, length);

                            segments[i].SetEndPoint(segments[i].PointAtLength(segments[i].GetLength() - prevLength));
                            segments[i].SetStartPoint(segments[i].PointAtLength(nextLength));
                            trimmedCurves.Add(segments[i]);
                        }
                        else
                        {
                            double prevSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i + 1] * 0.499);
                            double prevLength = Math.Min(prevSeg, length);
                            double nextSeg = Math.Min(segmentsLength[i] * 0.499, segmentsLength[i - 1] * 0.499);
                            double nextLength = Math.Min(nextSeg, length);

                            segments[i].SetEndPoint(segments[i].PointAtLength(segments[i].GetLength() - prevLength));
                            segments[i].SetStartPoint(segments[i].PointAtLength(nextLength));
                            trimmedCurves.Add(segments[i]);
                        }
                    }
                    var blendConnect = new List<Curve>();
                    blendConnect.AddRange(segments);
                    var blendConnectClosed = new List<Curve>();
                    blendConnectClosed.AddRange(segments);
                    // Appending the first segment again lets blend i connect segment i to segment
                    // i + 1 and the last segment back to the first, giving n blends for n
                    // segments.
                    blendConnectClosed.Add(segments[0]);
                    for (int i = 0; i < segments.Count; i++)
                    {
                        Curve blend = Curve.CreateBlendCurve(blendConnectClosed[i], blendConnectClosed[i + 1], Rhino.Geometry.BlendContinuity.Tangency, 0.5, 0.5);
                        blendConnect.Add(blend);
                    }
                    var joinedCurves = Curve.JoinCurves(blendConnect);
                    curveN = joinedCurves[0].ToNurbsCurve();
                }
            }
            else
            {
                // With nothing to round, the curve is returned as NURBS unchanged in shape.
                curveN = curve.ToNurbsCurve();
            }

            return curveN;
        }
        /// <summary>
        /// Toolbar icon taken from the project resources.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                // return Resources.IconForThisComponent;
                return Braravel.Properties.Resources.PfTwnThruCrvsCrvIcon;
            }
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar while saved definitions that use it
        /// still load.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        /// <summary>
        /// Grasshopper identifies this component in saved files by this Guid, so changing it would
        /// break those files.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("107c5df0-248d-4f94-b6e9-dc93e78afc6e"); }
        }
    }
}
