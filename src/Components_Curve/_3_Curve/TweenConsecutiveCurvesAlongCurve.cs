/*
 * Builds intermediate curves between each consecutive pair of input section curves by sweeping the
 * sections along one or two guide rails and cutting isocurves out of the resulting surface.
 * SolveInstance first normalizes the sections with an optional point-count rebuild, an optional
 * refit, and degree-2 parts raised to degree 4. It then rounds the corners of multi-segment guides
 * through PrudeCurve, sweeps, and reparameterizes the surface to [0,1] in both directions. Each
 * section is located along the sweep as a U value, every factor is mapped into the U span between
 * two neighbouring sections, and the isocurve at that U is output, all factors of one pair before
 * the next pair.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// A Grasshopper component whose whole solve runs in SolveInstance. PrudeCurve is a public
    /// helper used there to smooth multi-segment guides before they are swept.
    /// </summary>
    public class TweenConsecutiveCurvesAlongCurve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutiveCurvesAlongCurve class.
        /// </summary>
        public TweenConsecutiveCurvesAlongCurve()
          : base("Tween Consecutive Curves Along Curve", "TwnConCrvsCrv",
              "Tween consecutively between a set of curves along a guide curve (or optionally along two guide curves).",
              "Braravel", "Curve")
        {
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConCrvsCrvIcon;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("36e02cc3-b5e6-470f-8744-f57f1087752f"); }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// The registration order fixes the indices SolveInstance reads: 0 curves, 1 first guide, 2
        /// second guide, 3 factors, 4 refit degree and 5 point sample count. Only the second guide
        /// is marked optional; the numeric inputs fall back to their defaults.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween between", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // Every factor is applied to every consecutive pair of curves. Values are not clamped
            // to [0,1].
            pManager.AddNumberParameter("Factor", "F", string.Concat("Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)"), GH_ParamAccess.list, 0.5);
            // A value above zero is passed as the degree argument of Curve.Fit. Zero or less skips
            // the refit.
            pManager.AddIntegerParameter("Refit", "R", string.Concat("Optional Refit match method.", Environment.NewLine, "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)", Environment.NewLine, Environment.NewLine, "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution."), GH_ParamAccess.item, 0);
            // A value above zero is passed to Rebuild as the control point count, and each curve
            // keeps its own degree.
            pManager.AddIntegerParameter("Point Sample", "P", string.Concat("Optional Point Sample match method.", Environment.NewLine, "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) ", Environment.NewLine, Environment.NewLine, "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution."), GH_ParamAccess.item, 0);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves along curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads the inputs and returns with no output when the first guide is missing or invalid.
        /// The tween list is written only when the curve count is not exactly one and the sweep
        /// succeeds.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Rhino.Geometry.Curve> curvesList = new List<Rhino.Geometry.Curve>();
            DA.GetDataList(0, curvesList);

            // The guide is read as goo first, so an invalid curve stops the solve before it is
            // cast to a Rhino curve.
            GH_Curve guideGH = null;
            if (!DA.GetData(1, ref guideGH) || !guideGH.IsValid)
                return;
            Rhino.Geometry.Curve guide = null;
            guideGH.CastTo(out guide);
            DA.GetData(1, ref guide);

            GH_Curve guide2GH = null;
            Rhino.Geometry.Curve guide2 = null;
            // GetData returns false when nothing is connected to the optional second guide. guide2
            // then stays null, which selects the single-rail sweep further down.
            bool twoGuides = DA.GetData(2, ref guide2GH);
            if (twoGuides)
            {
                if (!DA.GetData(2, ref guide2GH) || !guide2GH.IsValid)
                    return;
                guide2GH.CastTo(out guide2);
                DA.GetData(2, ref guide2);
            }

            List<double> Factor = new List<double>();
            DA.GetDataList(3, Factor);

            int refit = 0;
            DA.GetData(4, ref refit);
            int pointsample = 0;
            DA.GetData(5, ref pointsample);

            List<Rhino.Geometry.Curve> tweens = new List<Rhino.Geometry.Curve>();

            //Too few curves
            if (curvesList.Count == 1)
            {
                // A single curve gives no pair to tween between, so only a remark is raised and
                // the output is left unset.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                //Store the input curve domains
                List<double> low = new List<double>();
                // The domains are captured before any rebuild or refit. Every tween later gets the
                // span from the smallest of these starts to the largest of these ends.
                List<double> high = new List<double>();
                for (int i = 0; i < curvesList.Count; i++)
                {
                    low.Add(curvesList[i].Domain.T0);
                    high.Add(curvesList[i].Domain.T1);
                }

                //Prepare the input curves for sweeping
                List<Rhino.Geometry.Curve> crvs = new List<Rhino.Geometry.Curve>();
                for (int i = 0; i < curvesList.Count; i++)
                {
                    // Point sample runs before refit, so when both are on, the refit works on the
                    // rebuilt curve.
                    if (pointsample > 0)
                    {
                        // For example, P = 20 turns every section into a 20-control-point curve of
                        // its own degree. Sections of equal degree then share a control point
                        // count.
                        Rhino.Geometry.Curve rebuilt = curvesList[i].Rebuild(pointsample, curvesList[i].Degree, false);
                        if (rebuilt != null)
                            curvesList[i] = rebuilt;
                        else
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Point Sample could not rebuild a curve; the curve was used as is.");
                    }
                    if (refit > 0)
                        curvesList[i] = curvesList[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? curvesList[i];
                    Rhino.Geometry.Curve c;

                    Rhino.Geometry.Curve[] segments = curvesList[i].DuplicateSegments();
                    // A curve made of several segments is handled segment by segment, so that each
                    // degree-2 part can be raised before the segments are joined back.
                    if (segments.Length > 1)
                    {
                        //Store the current start point
                        Point3d startPt = curvesList[i].PointAtStart;
                        //Store the current domain
                        Interval domain = curvesList[i].Domain;

                        //Ensures grade 3 or higher curves
                        for (int k = 0; k < segments.Length; ++k)
                        {
                            if (segments[k].Degree == 2)//If degree 2, rebuild to lowest grade 3
                            {
                                // Degree-2 segments are refit to degree 4 within the document
                                // tolerances. Segments of any other degree stay as they are.
                                segments[k] = segments[k].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        //Join lowest grade 3 curves
                        var joined = Rhino.Geometry.Curve.JoinCurves(segments);

                        //Fix domain and start point of curve if closed or wrong order
                        double param;
                        // Joining can place the seam of a closed result elsewhere. The seam is
                        // therefore moved to the point nearest the original start, and the domain
                        // is set back to the pre-join domain, so parameters stay comparable with
                        // the input.
                        joined[0].ClosestPoint(startPt, out param);
                        joined[0].ChangeClosedCurveSeam(param);
                        joined[0].Domain = domain;

                        //Output the first curve in the array with grade 3 or higher and reproducable hopefully as input
                        c = joined[0];
                    }
                    else
                    {
                        // This is the same degree-2 to degree-4 refit, applied to a single-segment
                        // curve.
                        if (curvesList[i].Degree == 2)//If degree 2, rebuild to lowest grade 3
                        {
                            c = curvesList[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            c = curvesList[i];
                        }
                    }

                    // crvs keeps the input order. Its first and last entries later mark the ends
                    // of the surface's U range.
                    crvs.Add(c);
                }

                //Create tween-line
                Surface tweenSrf = null;
                // A second guide switches to a two-rail sweep. When one rail is closed and the
                // other open, the closed rail is cut open first by the loops below.
                if (guide2 != null)
                {
                    //If first guide is closed and the second is not, open the first guide by trimming its ends
                    if (guide.IsClosed == true && guide2.IsClosed == false)
                    {
                        // Each pass trims DocumentTolerance times the pass number from both ends
                        // of the already trimmed guide, so the cuts grow as tol, 2·tol, 3·tol and
                        // so on. With tolerance 0.01, three passes remove 0.06 in total from each
                        // end. The loop ends once the guide reports open, or after 999 passes when
                        // the counter reaches 1000.
                        int startNudgeFactor = 1;
                        while (guide.IsClosed == true)
                        {
                            Point3d startPt = guide.PointAtLength(DocumentTolerance() * startNudgeFactor);
                            Point3d endPt = guide.PointAtLength(guide.GetLength() - DocumentTolerance() * startNudgeFactor);
                            double startPtParam;
                            guide.ClosestPoint(startPt, out startPtParam);
                            double endPtParam;
                            guide.ClosestPoint(endPt, out endPtParam);
                            Interval startEnd = new Interval(startPtParam, endPtParam);
                            // The closest-point parameters are put in increasing order, so that
                            // Trim gets the span running forward from the nudged start to the
                            // nudged end.
                            startEnd.MakeIncreasing();
                            guide = guide.Trim(startEnd);
                            startNudgeFactor += 1;
                            if (startNudgeFactor == 1000)
                                break;
                        }
                    }
                    //If second guide is closed and the first is not, open the second guide by trimming its ends
                    if (guide2.IsClosed == true && guide.IsClosed == false)
                    {
                        // This mirrors the loop above for the second guide. When both guides are
                        // closed, or both are open, neither loop runs.
                        int startNudgeFactor = 1;
                        while (guide2.IsClosed == true)
                        {
                            Point3d startPt = guide2.PointAtLength(DocumentTolerance() * startNudgeFactor);
                            Point3d endPt = guide2.PointAtLength(guide2.GetLength() - DocumentTolerance() * startNudgeFactor);
                            double startPtParam;
                            guide2.ClosestPoint(startPt, out startPtParam);
                            double endPtParam;
                            guide2.ClosestPoint(endPt, out endPtParam);
                            Interval startEnd = new Interval(startPtParam, endPtParam);
                            startEnd.MakeIncreasing();
                            guide2 = guide2.Trim(startEnd);
                            startNudgeFactor += 1;
                            if (startNudgeFactor == 1000)
                                break;
                        }
                    }

                    NurbsCurve guideNurbs = guide.ToNurbsCurve();
                    Rhino.Geometry.Curve[] segments = guide.DuplicateSegments();
                    // A guide with several segments has its joints rounded by PrudeCurve, with
                    // 0.01 curve-length units as the trim length. A single-segment guide goes into
                    // the sweep as a plain NURBS copy.
                    if (segments.Length > 1) guideNurbs = PrudeCurve(guideNurbs, 0.01);

                    NurbsCurve guideNurbs2 = guide2.ToNurbsCurve();
                    Rhino.Geometry.Curve[] segments2 = guide2.DuplicateSegments();
                    if (segments2.Length > 1) guideNurbs2 = PrudeCurve(guideNurbs2, 0.01);

                    // The false argument is the sweep's closed flag. Only the first face of the
                    // first brep is used as the tween surface.
                    Brep[] tweenLine = Brep.CreateFromSweep(guideNurbs, guideNurbs2, crvs, false, DocumentTolerance());
                    if (tweenLine == null || tweenLine.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep along the two guide curves failed.");
                        return;
                    }
                    tweenSrf = tweenLine[0].Surfaces[0];
                }
                else
                {
                    NurbsCurve guideNurbs = guide.ToNurbsCurve();
                    Rhino.Geometry.Curve[] segments = guide.DuplicateSegments();
                    if (segments.Length > 1) guideNurbs = PrudeCurve(guideNurbs, 0.01);
                    // This is the single-rail sweep on the same prepared sections, with the same
                    // closed flag and the same first-face choice.
                    Brep[] tweenLine = Brep.CreateFromSweep(guideNurbs, crvs, false, DocumentTolerance());
                    if (tweenLine == null || tweenLine.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep along the guide curve failed.");
                        return;
                    }
                    tweenSrf = tweenLine[0].Surfaces[0];
                }

                //Fix to parametric interval to ensure direct relation to tween factor
                Interval i2 = new Interval(0.0, 1.0);
                // With both directions on [0,1], a U value is directly the fraction along the
                // sweep. The factor mapping below relies on this.
                tweenSrf.SetDomain(0, i2);
                tweenSrf.SetDomain(1, i2);

                //Distance lerp translation list
                List<double> lerpTransVal = new List<double>();

                //Compute ClosestPoints and chainlengths for translated blend factor
                for (int i = 0; i < crvs.Count; i++)
                {
                    // The first and last sections are pinned to U = 0 and U = 1, the two ends of
                    // the sweep.
                    if (i == 0)
                    {
                        lerpTransVal.Add(0.0);
                    }
                    else if (i == crvs.Count - 1)
                    {
                        lerpTransVal.Add(1.0);
                    }
                    else
                    {
                        List<double> closestPtsVUMAP = new List<double>();

                        //Create array list of points from curve based on sample count
                        int refitCrvArrayCount = 100;
                        Point3d[] refitClosestPtis = new Point3d[refitCrvArrayCount];
                        // Each inner section is divided into 99 equal-length pieces, which gives
                        // 100 sample points including both ends.
                        double[] refitCrvParam = crvs[i].DivideByCount(refitCrvArrayCount - 1, true, out refitClosestPtis);

                        //Loop linear closest points from split point and get estimated U VMap
                        for (int c = 0; c < refitClosestPtis.Length; c++)
                        {
                            double closestU = 0;
                            double closestV = 0;
                            // Only the U of each sample's closest surface point is kept. U runs
                            // along the sweep, so it locates the section.
                            tweenSrf.ClosestPoint(refitClosestPtis[c], out closestU, out closestV);
                            closestPtsVUMAP.Add(closestU);
                        }

                        //Get U values and count them
                        List<double> closestU_vals = new List<double>();
                        List<int> closestUValsCounting = new List<int>();
                        // This is a tally by exact equality of the U values. For example, samples
                        // giving 0.4, 0.4 and 0.41 yield the values [0.4, 0.41] with counts [2,
                        // 1].
                        for (int v = 0; v < closestPtsVUMAP.Count; v++)
                        {
                            bool found = false;
                            for (int vCount = 0; vCount < closestU_vals.Count; vCount++)
                            {
                                if (closestU_vals[vCount] == closestPtsVUMAP[v])
                                {
                                    closestUValsCounting[vCount] += 1;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                closestU_vals.Add(closestPtsVUMAP[v]);
                                closestUValsCounting.Add(1);
                            }
                        }

                        //Convert lists to arrays
                        double[] closestUValsCountingArray = closestU_vals.ToArray();
                        int[] closestUValsCountingArray2 = closestUValsCounting.ToArray();

                        //Sort counting array from splitpoint value array
                        System.Array.Sort(closestUValsCountingArray2, closestUValsCountingArray);

                        // That most frequent U becomes the section's position. With sections at U
                        // 0, 0.4 and 1, lerpTransVal is [0, 0.4, 1].
                        lerpTransVal.Add(closestUValsCountingArray[closestUValsCountingArray.Length - 1]);
                    }
                }

                //Tween section
                for (int i = 0; i < crvs.Count - 1; i++)
                {
                    // The loops run pair by pair, each pair taking every factor. n curves and k
                    // factors therefore give (n − 1)·k tweens.
                    for (int ii = 0; ii < Factor.Count; ii++)
                    {

                        double oldMin = 0.0;
                        double oldMax = 1.0;
                        double newMin = lerpTransVal[i];
                        double newMax = lerpTransVal[i + 1];
                        double oval = Factor[ii];

                        // The factor is mapped linearly from [0,1] into the pair's U span. For
                        // example, pair 1 with lerpTransVal [0, 0.4, 1] and F = 0.5 gives 0.4 +
                        // 0.5·0.6 = 0.7. A factor outside [0,1] lands outside the pair's span.
                        oval = newMin + ((Factor[ii] - oldMin) * (newMax - newMin) / (oldMax - oldMin));
                        // On the [0,1] domain, ParameterAt returns the normalized value unchanged,
                        // so u equals oval here.
                        double u = tweenSrf.Domain(0).ParameterAt(oval);
                        // Direction 1 holds U constant, which gives the cross-section of the sweep
                        // at that position along the guide.
                        Rhino.Geometry.Curve isoCrv = tweenSrf.IsoCurve(1, u);
                        // Every tween gets the same domain spanning all the input domains. For
                        // example, inputs on [0,1] and [2,5] give [0,5].
                        isoCrv.Domain = new Interval(low.Min(), high.Max());
                        tweens.Add(isoCrv);
                    }
                }
                DA.SetDataList(0, tweens);
            }
        }

        /// <summary>
        /// Replaces each joint of a multi-segment curve with a tangent blend. Every segment is cut
        /// back near its joints by at most length, the gaps are bridged by CreateBlendCurve with
        /// bulge 0.5 at both ends, and the pieces are joined. A curve of one segment, or a length
        /// of zero or less, comes back as a NURBS copy of the input.
        /// </summary>
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            NurbsCurve newNurbs = null;
            List<Rhino.Geometry.Curve> preppedSegments = new List<Rhino.Geometry.Curve>();

            //Separate curve into segments
            Rhino.Geometry.Curve[] segments = ((Rhino.Geometry.Curve)curve).DuplicateSegments();
            List<Rhino.Geometry.Curve> CrvSegments = segments.ToList();

            //If only one segment, return identical
            if (CrvSegments.Count <= 1 || length <= 0)
            {
                newNurbs = ((Rhino.Geometry.Curve)curve).ToNurbsCurve();
            }
            else
            {
                //If more than one segment
                //Generate segment lengths based on input parameters
                List<double> crvLength = new List<double>();
                // The lengths are measured before any trimming, so the per-joint limits below use
                // the original segment lengths.
                for (int i = 0; i < CrvSegments.Count; i++)
                {
                    crvLength.Add(CrvSegments[i].GetLength());
                }

                //Not closed
                if (!((Rhino.Geometry.Curve)curve).IsClosed)
                {
                    //Trim start and end of segments
                    for (int i = 0; i < CrvSegments.Count; i++)
                    {
                        if (i == 0)//Start
                        {
                            double sCrv;
                            // The cut at a joint is at most 49.9 % of the shorter of the two
                            // segments meeting there, and at most length. For example, lengths 10
                            // and 0.015 with length 0.01 give min(4.99, 0.007485, 0.01) =
                            // 0.007485. Because each cut stays under half a segment, the two cuts
                            // on one segment add up to less than its length.
                            double L1 = Math.Min(crvLength[i] * 0.499, crvLength[i + 1] * 0.499);
                            sCrv = Math.Min(L1, length);
                            Rhino.Geometry.Point3d Pkp1 = CrvSegments[i].PointAtLength(CrvSegments[i].GetLength() - sCrv);
                            // SetEndPoint changes the segment in place, so CrvSegments itself
                            // holds the trimmed pieces used for blending.
                            CrvSegments[i].SetEndPoint(Pkp1);
                            preppedSegments.Add(CrvSegments[i]);
                        }
                        else if (i == CrvSegments.Count - 1)//End
                        {
                            double eCrv;
                            double L1 = Math.Min(crvLength[i] * 0.499, crvLength[i - 1] * 0.499);
                            eCrv = Math.Min(L1, length);
                            // On an open curve, the last segment is cut only at its start, so the
                            // curve's end point stays fixed.
                            Rhino.Geometry.Point3d Pk = CrvSegments[i].PointAtLength(eCrv);
                            CrvSegments[i].SetStartPoint(Pk);
                            preppedSegments.Add(CrvSegments[i]);
                        }
                        else//In between
                        {
                            double sCrv;
                            double L1 = Math.Min(crvLength[i] * 0.499, crvLength[i + 1] * 0.499);
                            sCrv = Math.Min(L1, length);
                            Rhino.Geometry.Point3d Pkp1 = CrvSegments[i].PointAtLength(CrvSegments[i].GetLength() - sCrv);
                            // Inner segments are cut at both joints. The end is moved first, and
                            // the start point is then measured along the shortened segment.
                            CrvSegments[i].SetEndPoint(Pkp1);

                            double eCrv;
                            double L2 = Math.Min(crvLength[i] * 0.499, crvLength[i - 1] * 0.499);
                            eCrv = Math.Min(L2, length);
                            Rhino.Geometry.Point3d Pk = CrvSegments[i].PointAtLength(eCrv);
                            CrvSegments[i].SetStartPoint(Pk);

                            preppedSegments.Add(CrvSegments[i]);
                        }
                    }

                    //Get blendlines to prepared segments
                    List<Rhino.Geometry.Curve> blendedCRV = new List<Rhino.Geometry.Curve>();
                    // The trimmed segments plus one blend per joint give n segments and n − 1
                    // blends for an open curve. Only the first curve returned by JoinCurves is
                    // kept.
                    blendedCRV.AddRange(CrvSegments);
                    for (int i = 0; i < CrvSegments.Count - 1; i++)
                    {
                        var blend = Rhino.Geometry.Curve.CreateBlendCurve(CrvSegments[i], CrvSegments[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        blendedCRV.Add(blend);
                    }

                    //Join blended curves
                    var joinBlended = Rhino.Geometry.Curve.JoinCurves(blendedCRV);

                    //Sets Nurbs to blended output
                    newNurbs = joinBlended[0].ToNurbsCurve();
                }
                else //If the original curve is closed
                {
                    //Trim start and end of segments
                    for (int i = 0; i < CrvSegments.Count; i++)
                    {
                        // On a closed curve, the last segment also meets the first, so the first
                        // segment is cut at its start as well. That cut is limited by the last
                        // segment's original length.
                        if (i == 0)//Start
                        {
                            double sCrv;
                            double L1 = Math.Min(crvLength[i] * 0.499, crvLength[i + 1] * 0.499);
                            sCrv = Math.Min(L1, length);
                            Rhino.Geometry.Point3d Pkp1 = CrvSegments[i].PointAtLength(CrvSegments[i].GetLength() - sCrv);
                            CrvSegments[i].SetEndPoint(Pkp1);

                            double L1a = Math.Min(crvLength[i] * 0.499, crvLength[CrvSegments.Count - 1] * 0.499);
                            double sCrva = Math.Min(L1a, length);
                            Rhino.Geometry.Point3d Pkp1x = CrvSegments[i].PointAtLength(sCrva);
                            CrvSegments[i].SetStartPoint(Pkp1x);

                            preppedSegments.Add(CrvSegments[i]);
                        }
                        else if (i == CrvSegments.Count - 1)//End
                        {
                            double eCrv;
                            // The last segment's end meets the first segment, so its end cut is
                            // limited by the first segment's original length.
                            double L1 = Math.Min(crvLength[i] * 0.499, crvLength[0] * 0.499);
                            eCrv = Math.Min(L1, length);
                            Rhino.Geometry.Point3d Pk = CrvSegments[i].PointAtLength(CrvSegments[i].GetLength() - eCrv);
                            CrvSegments[i].SetEndPoint(Pk);

                            double L1a = Math.Min(crvLength[i] * 0.499, crvLength[i - 1] * 0.499);
                            double eCrva = Math.Min(L1a, length);
                            Rhino.Geometry.Point3d Pkx = CrvSegments[i].PointAtLength(eCrva);
                            CrvSegments[i].SetStartPoint(Pkx);

                            preppedSegments.Add(CrvSegments[i]);
                        }
                        else//In between
                        {
                            double sCrv;
                            double L1 = Math.Min(crvLength[i] * 0.499, crvLength[i + 1] * 0.499);
                            sCrv = Math.Min(L1, length);
                            Rhino.Geometry.Point3d Pkp1 = CrvSegments[i].PointAtLength(CrvSegments[i].GetLength() - sCrv);
                            CrvSegments[i].SetEndPoint(Pkp1);

                            double eCrv;
                            double L2 = Math.Min(crvLength[i] * 0.499, crvLength[i - 1] * 0.499);
                            eCrv = Math.Min(L2, length);
                            Rhino.Geometry.Point3d Pk = CrvSegments[i].PointAtLength(eCrv);
                            CrvSegments[i].SetStartPoint(Pk);

                            preppedSegments.Add(CrvSegments[i]);
                        }
                    }

                    //Get blendlines to prepared segments
                    List<Rhino.Geometry.Curve> blendedCRV = new List<Rhino.Geometry.Curve>();
                    blendedCRV.AddRange(CrvSegments);

                    List<Rhino.Geometry.Curve> blendTo = new List<Rhino.Geometry.Curve>();
                    blendTo.AddRange(CrvSegments);
                    // Appending the first segment makes blendTo wrap around. The loop therefore
                    // builds n blends, including one from the last segment back to the first.
                    blendTo.Add(CrvSegments[0]);

                    for (int i = 0; i < CrvSegments.Count; i++)
                    {
                        var blend = Rhino.Geometry.Curve.CreateBlendCurve(blendTo[i], blendTo[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        blendedCRV.Add(blend);
                    }

                    //Join blended curves
                    var joinBlended = Rhino.Geometry.Curve.JoinCurves(blendedCRV);

                    //Sets Nurbs to blended output
                    newNurbs = joinBlended[0].ToNurbsCurve();
                }
            }

            //Return shortened curvepruned nurbs
            return newNurbs;
        }
    }
}
