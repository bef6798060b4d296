/*
 * Grasshopper component that sweeps a surface through a list of profile curves along one or two
 * guide curves, and returns curves cut from that surface at the requested tween factors.
 * SolveInstance reads the inputs and can rebuild or refit each profile. It replaces degree-2
 * geometry with degree-4 fits and trims a closed guide when the other guide is open. Guides made
 * of several segments go through PrudeCurve, which rounds their joints with short tangent blends
 * before the sweep. The surface's domains are reset to 0..1, and each factor becomes a U value
 * whose isocurve is one output tween. In equalized mode the factor is used as U directly;
 * otherwise it is first mapped between the U positions where the input profiles actually sit on
 * the surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Braravel.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// Braravel Component to tween through curves along guides.
    /// </summary>
    public class TweenThroughCurvesAlongCurve : GH_Component
    {
        /// <summary>
        /// Passes the component name, nickname and description, then the Braravel tab and its Curve
        /// panel, to the Grasshopper base component.
        /// </summary>
        public TweenThroughCurvesAlongCurve() :
            base(
                "Tween Through Curves Along Curve",
                "TwnThruCrvsCrv",
                "Tween through a set of curves along a guide curve (or optionally along two guide curves).",
                "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Eight inputs are registered in this order, and SolveInstance reads them by position 0 to
        /// 7, so reordering them here means changing every index there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(
                "Curves",
                "C",
                "Set of curves along guide curve to tween through",
                GH_ParamAccess.list);

            pManager.AddCurveParameter(
                "Guide 1",
                "G¹",
                "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)",
                GH_ParamAccess.item);

            pManager.AddCurveParameter(
                "Guide 2",
                "G²",
                "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)",
                GH_ParamAccess.item);

            // Factor is a list, so one solve can output several tweens, one per factor, in the
            // same order as the factors.
            pManager.AddNumberParameter(
                "Factor",
                "F",
                "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False",
                GH_ParamAccess.list, 0.5);

            // Defaults to True, which makes Factor run from 0 to 1 over the whole profile list
            // instead of counting by curve index.
            pManager.AddBooleanParameter(
                "Normalized",
                "N",
                "If False, the rules for factor are " +
                "(0.0 = Curve at index 0, Index number of last curve = Curve at last index)" +
                Environment.NewLine +
                Environment.NewLine +
                "The tween factor range from one curve to the next curve in the list is:" +
                Environment.NewLine +
                "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." +
                Environment.NewLine +
                Environment.NewLine +
                "For instance:" +
                Environment.NewLine +
                "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.",
                GH_ParamAccess.item, true);

            // Equalized mode skips the per-profile U measurement in SolveInstance and reads the
            // factor straight as a surface U value.
            pManager.AddBooleanParameter(
                "Equalized",
                "E",
                "If True, tween distribution is evaluated along the guides between the curve extremes " +
                "without considering the locations of the input curve set",
                GH_ParamAccess.item, false);

            // The Refit value is passed to Curve.Fit as the target degree; the Point Sample value
            // below is the control point count given to Rebuild, which runs first when both are
            // set.
            pManager.AddIntegerParameter(
                "Refit",
                "R",
                "Optional Refit match method." +
                Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" +
                Environment.NewLine +
                Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit " +
                "their control points are redistributed, added to, and removed from based on the curves curvature and " +
                "the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped " +
                "tweens, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);

            pManager.AddIntegerParameter(
                "Point Sample",
                "P",
                "Optional Point Sample match method." +
                Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
                Environment.NewLine +
                Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled " +
                "their control points are recreated by equally dividing the curve by the input integer point count. " +
                "Point Sample results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item, 0);

            // Only Guide 2 may be left empty; Curves and Guide 1 have no defaults, and the rest
            // fall back to the defaults given above.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter(
                    "Tween",
                    "T",
                    "Resulting tween curve along curve",
                    GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads the inputs, prepares the profiles and guides, sweeps them into one surface, and
        /// writes one isocurve per factor to the single output. Every early return leaves the
        /// output empty for this solve.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Assign inputs to local variables.

            List<Curve> crvContainer = new List<Curve>();
            // The return value is not checked, so an unconnected list leaves crvContainer empty.
            DA.GetDataList(0, crvContainer);

            // Guide 1 curve.
            GH_Curve crvgContainer = null;
            // A missing or invalid Guide 1 ends the solve with no output and no message.
            if (!DA.GetData(1, ref crvgContainer))
                return;
            if (!crvgContainer.IsValid)
                return;

            Curve guide1 = null;
            crvgContainer.CastTo(out guide1);
            DA.GetData(1, ref guide1);

            // Guide 2 curve.
            GH_Curve crvgContainer2 = null;
            Curve guide2 = null;

            // twoGuides records whether Guide 2 supplied data, but the later choice of sweep tests
            // guide2 for null instead.
            bool twoGuides = DA.GetData(2, ref crvgContainer2);
            if (twoGuides)
            {
                if (!DA.GetData(2, ref crvgContainer2))
                    return;
                if (!crvgContainer2.IsValid)
                    return;

                crvgContainer2.CastTo(out guide2);
                DA.GetData(2, ref guide2);
            }

            // Tween factor.
            List<double> tw = new List<double>();
            // Factors stay in this list and are overwritten in place as they are mapped to surface
            // parameters below.
            DA.GetDataList(3, tw);

            // Normalized tween factor
            bool normalize = false;
            DA.GetData(4, ref normalize);

            // Equalized tween factor
            bool equalized = false;
            DA.GetData(5, ref equalized);

            // Refit integer.
            int refit = 0;
            DA.GetData(6, ref refit);

            // Sample point integer.
            int sample = 0;
            DA.GetData(7, ref sample);

            // Initialize output container.
            List<Curve> tws = new List<Curve>();

            // Exactly one profile raises an error and produces no output, because a sweep needs at
            // least two profiles to interpolate between.
            if (crvContainer.Count == 1)
            {
                AddRuntimeMessage(
                    GH_RuntimeMessageLevel.Error,
                    "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // LIST PROCESSING

                // List of domain starts.
                List<double> domainStarts = new List<double>();

                // List of domain ends.
                List<double> domainEnds = new List<double>();

                // Domains are captured before any rebuild or refit changes them, so each output
                // tween later gets a domain spanning the lowest original start to the highest
                // original end.
                for (int i = 0; i < crvContainer.Count; i++)
                {
                    domainStarts.Add(crvContainer[i].Domain.T0);
                    domainEnds.Add(crvContainer[i].Domain.T1);
                }

                // List of Curves
                List<Curve> crvList = new List<Curve>();

                for (int i = 0; i < crvContainer.Count; i++)
                {
                    // Rebuild keeps each curve's degree but gives it sample control points,
                    // without preserving end tangents; a failed rebuild keeps the original curve
                    // and adds a warning.
                    if (sample > 0)
                    {
                        Curve rebuilt = crvContainer[i].Rebuild(sample, crvContainer[i].Degree, false);
                        if (rebuilt != null)
                            crvContainer[i] = rebuilt;
                        else
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Point Sample could not rebuild a curve; the curve was used as is.");
                    }
                    if (refit > 0)
                    {
                        // Refit uses refit as the target degree, and when Fit returns null the
                        // curve from the previous step is kept.
                        crvContainer[i] = crvContainer[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? crvContainer[i];
                    }

                    Curve newCrv;
                    // Curves made of several segments are split, their degree-2 segments refit to
                    // degree 4, and rejoined. The joined curve's seam is then moved to the point
                    // nearest the original start, and the original domain is restored, so its
                    // parameters line up with the unprocessed curve.
                    if (crvContainer[i].DuplicateSegments().Length > 1)
                    {
                        // normalize curve seams
                        Point3d ptStart = crvContainer[i].PointAtStart;
                        Interval oldDomain = crvContainer[i].Domain;

                        Curve[] crvs = crvContainer[i].DuplicateSegments();
                        for (int j = 0; j < crvs.Length; j++)
                        {
                            if (crvs[j].Degree == 2)
                            {
                                crvs[j] = crvs[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        // Only the first joined curve is kept; segments that do not join into it
                        // are dropped.
                        Curve[] newCrvs = Curve.JoinCurves(crvs);
                        double nCrvParam;
                        newCrvs[0].ClosestPoint(ptStart, out nCrvParam);
                        // nCrvParam is the joined curve's parameter closest to the old start
                        // point, and for a closed curve the seam is moved there so the start is
                        // where it was before splitting.
                        newCrvs[0].ChangeClosedCurveSeam(nCrvParam);
                        newCrvs[0].Domain = oldDomain;

                        newCrv = newCrvs[0];
                    }
                    else if (crvContainer[i].Degree == 2)
                    {
                        // A single-segment degree-2 curve is also replaced by a degree-4 fit;
                        // every other curve passes through unchanged.
                        newCrv = crvContainer[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                    else
                    {
                        newCrv = crvContainer[i];
                    }

                    crvList.Add(newCrv);
                }

                // TWEEN SURFACE CREATION

                Surface sweepSrf = null;

                // Two-rail sweep when Guide 2 is present, otherwise a one-rail sweep along Guide
                // 1.
                if (guide2 != null)
                {

                    // make sure closed curves are trimmed before sent to sweep
                    if (guide1.IsClosed && !guide2.IsClosed)
                    {
                        int loopNum = 1;
                        while (guide1.IsClosed)
                        {
                            Point3d tStart = guide1.PointAtLength(DocumentTolerance() * loopNum);
                            // The end point is measured back from the current length, so tStart
                            // and tEnd sit the same distance from the seam on either side.
                            Point3d tEnd = guide1.PointAtLength(guide1.GetLength() - (DocumentTolerance() * loopNum));

                            double StartDomain;
                            guide1.ClosestPoint(tStart, out StartDomain);
                            double EndDomain;
                            guide1.ClosestPoint(tEnd, out EndDomain);

                            Interval trimDomain = new Interval(StartDomain, EndDomain);
                            // MakeIncreasing keeps the trim interval valid if the closest-point
                            // parameters come back in reverse order.
                            trimDomain.MakeIncreasing();

                            guide1 = guide1.Trim(trimDomain);

                            // Avoid possible infinite loop
                            loopNum++;
                            if (loopNum == 1000)
                                break;
                        }
                    }
                    // The same trimming is applied to Guide 2 when it is the only closed guide; if
                    // both guides are closed, neither is trimmed.
                    if (guide2.IsClosed && !guide1.IsClosed)
                    {
                        int loopNum = 1;
                        while (guide2.IsClosed)
                        {
                            Point3d tStart = guide2.PointAtLength(DocumentTolerance() * loopNum);
                            Point3d tEnd = guide2.PointAtLength(guide2.GetLength() - (DocumentTolerance() * loopNum));

                            double StartDomain;
                            guide2.ClosestPoint(tStart, out StartDomain);
                            double EndDomain;
                            guide2.ClosestPoint(tEnd, out EndDomain);

                            Interval trimDomain = new Interval(StartDomain, EndDomain);
                            trimDomain.MakeIncreasing();

                            guide2 = guide2.Trim(trimDomain);

                            // Avoid possible infinite loop
                            loopNum++;
                            if (loopNum == 1000)
                                break;
                        }
                    }

                    // enforce a closed curve as nurbscurve so that it does not overshoot its seam

                    // for guide curve 1
                    NurbsCurve nCrv1 = guide1.ToNurbsCurve();
                    // Only guides with more than one segment go through PrudeCurve, where each
                    // joint is blended over up to 0.01 units along the adjoining segments.
                    Curve[] crvsCrv1 = guide1.DuplicateSegments();

                    if (crvsCrv1.Length > 1)
                    {
                        nCrv1 = PrudeCurve(nCrv1, 0.01);
                    }

                    // for guide curve 2
                    NurbsCurve nCrv2 = guide2.ToNurbsCurve();
                    Curve[] crvsCrv2 = guide2.DuplicateSegments();

                    if (crvsCrv2.Length > 1)
                    {
                        nCrv2 = PrudeCurve(nCrv2, 0.01);
                    }

                    // Only the first surface of the first sweep brep is used; a sweep that returns
                    // nothing ends the solve with an error.
                    Brep[] sweep2 = Brep.CreateFromSweep(nCrv1, nCrv2, crvList, false, DocumentTolerance());
                    if (sweep2 == null || sweep2.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    sweepSrf = sweep2[0].Surfaces[0];
                }
                else
                {
                    // enforce a closed curve as nurbscurve so that it does not overshoot its seam
                    NurbsCurve nCrv = guide1.ToNurbsCurve();
                    Curve[] segments = guide1.DuplicateSegments();

                    if (segments.Length > 1)
                    {
                        nCrv = PrudeCurve(nCrv, 0.01);
                    }

                    // One-rail sweep along Guide 1, corner-blended if it had several segments,
                    // through all prepared profiles, with the same closed flag and tolerance as
                    // the two-rail case; again only the first surface is kept.
                    Brep[] sweep2 = Brep.CreateFromSweep(nCrv, crvList, false, DocumentTolerance());
                    if (sweep2 == null || sweep2.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    sweepSrf = sweep2[0].Surfaces[0];
                }

                // Both surface directions are reset to 0..1 so a factor can be used as a parameter
                // without further scaling; U 0.5 is then the middle of the first direction's
                // parameter range.
                Interval newCrvDom = new Interval(0, 1);
                sweepSrf.SetDomain(0, newCrvDom);
                sweepSrf.SetDomain(1, newCrvDom);

                // EQUALIZED TWEENS
                if (equalized)
                {
                    // With Normalized False the factor is a curve index, so it is divided by the
                    // last index to land in 0..1; with three profiles a factor of 1.5 becomes 1.5
                    // / 2 = 0.75.
                    if (!normalize)
                    {
                        // map curve index factors into the normalized surface domain
                        double tweenMin = 0;
                        double tweenMax = crvContainer.Count - 1;
                        double sweepMin = 0;
                        double sweepMax = 1;
                        for (int i = 0; i < tw.Count; i++)
                        {
                            tw[i] = sweepMin + (tw[i] - tweenMin) * (sweepMax - sweepMin) / (tweenMax - tweenMin);
                        }
                    }

                    // In equalized mode the factor is the U parameter itself, so the spacing
                    // follows the surface and ignores where the profiles sit. Factors outside
                    // 0..1 clamp to the first or last profile, as when not equalized.
                    for (int i = 0; i < tw.Count; i++)
                    {
                        // IsoCurve in direction 1 holds U fixed and returns the curve running
                        // across the surface at that U.
                        Curve twCrv = sweepSrf.IsoCurve(1, Math.Min(Math.Max(tw[i], 0.0), 1.0));
                        // Each tween receives the span from the smallest original start to the
                        // largest original end recorded before preprocessing.
                        twCrv.Domain = new Interval(domainStarts.Min(), domainEnds.Max());
                        tws.Add(twCrv);
                    }
                }

                // TRUE TWEENS
                if (!equalized)
                {
                    // With Normalized True the 0..1 factor is stretched to a curve index; with
                    // five profiles a factor of 0.5 becomes 0.5 × 4 = 2.0, the third profile.
                    if (normalize)
                    {
                        // map normalized factors into curve index factors
                        double tweenMin = 0;
                        double tweenMax = 1;
                        double sweepMin = 0;
                        double sweepMax = crvList.Count - 1;

                        for (int i = 0; i < tw.Count; i++)
                        {
                            tw[i] = sweepMin + (tw[i] - tweenMin) * (sweepMax - sweepMin) / (tweenMax - tweenMin);
                        }
                    }

                    // convert tween factors into indexes and scaling factors
                    List<int> iFloor = new List<int>();
                    List<double> scaleFactors = new List<double>();

                    // Each factor is split into the index of the profile pair it falls between and
                    // a fraction within that pair. Factors at or below 0 pin to the first profile,
                    // factors at or beyond the last index pin to the end of the last pair, and 2.5
                    // gives pair 2 with fraction 0.5. iF never exceeds Count - 2, so iF + 1 stays
                    // a valid index below.
                    for (int i = 0; i < tw.Count; i++)
                    {
                        int iF = 0;
                        double sF = 0;

                        if (tw[i] <= 0.0)
                        {
                            iF = 0;
                            sF = 0;
                        }
                        else if (tw[i] >= crvContainer.Count - 1)
                        {
                            iF = crvContainer.Count - 2;
                            sF = 1;
                        }
                        else
                        {
                            iF = (int)Math.Floor(tw[i]);
                            sF = tw[i] % 1.0;
                        }

                        iFloor.Add(iF);
                        scaleFactors.Add(sF);
                    }

                    // equalize tween factors to guide curves

                    List<double> equalVs = new List<double>();

                    // equalVs holds the U value where each profile sits on the swept surface: 0
                    // for the first, 1 for the last, and a measured value for each profile in
                    // between.
                    for (int i = 0; i < crvList.Count; i++)
                    {
                        if (i == 0)
                        {
                            equalVs.Add(0.0);
                        }
                        else if (i == crvList.Count - 1)
                        {
                            equalVs.Add(1.0);
                        }
                        else
                        {
                            // create a list of tweenfactors of this curve point at 
                            // 100 equally spaced points from start to finish
                            // get the tween factor from its closestpoint on sweepsrf
                            // store all tweenfactors in a list 
                            List<double> pF = new List<double>();

                            int ptCnt = 100;
                            Point3d[] pts = new Point3d[ptCnt];
                            // Dividing into 99 segments with ends included yields 100 points along
                            // the profile; the closest-point U of each point on the surface goes
                            // into pF.
                            double[] ptDs = crvList[i].DivideByCount(ptCnt - 1, true, out pts);

                            for (int j = 0; j < pts.Length; j++)
                            {
                                double u, v;
                                sweepSrf.ClosestPoint(pts[j], out u, out v);

                                pF.Add(u);
                            }

                            // find out which values occur most in the list of tween factors
                            // record the count and value into two lists
                            // sort the value list based on it's occurances in the count list
                            // retrieve the most occured value which will be first in the 
                            // sorted value list

                            // list of unique values
                            List<double> uV = new List<double>();
                            // list of how numerous that value occurs in the tweenfactor list
                            List<int> kV = new List<int>();

                            // Counts how often each U value occurs, comparing doubles for exact
                            // equality, so uV ends with one entry per distinct value and kV holds
                            // each value's count.
                            for (int j = 0; j < pF.Count; j++)
                            {
                                bool found = false;
                                for (int k = 0; k < uV.Count; k++)
                                {
                                    if (uV[k] == pF[j])
                                    {
                                        kV[k] += 1;
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    uV.Add(pF[j]);
                                    kV.Add(1);
                                }
                            }

                            // sort the uV list by occurances of kV
                            double[] uVa = uV.ToArray();
                            int[] kVa = kV.ToArray();
                            // Array.Sort orders kVa ascending and reorders uVa alongside it, so
                            // the last uVa entry is a value with the highest count, taken as that
                            // profile's U.
                            Array.Sort(kVa, uVa);

                            // search for uV at index max(kV) which is now 
                            // at the end of the sorted array

                            equalVs.Add(uVa[uVa.Length - 1]);
                        }
                    }


                    // adjust the initial tween factors using the equalized points

                    for (int i = 0; i < tw.Count; i++)
                    {
                        // Linear interpolation between the U values of the two bracketing
                        // profiles, where eInext - eI is always 1. With equalVs 0, 0.4, 1 and
                        // factor 1.5 (pair 1, fraction 0.5) the result is 0.4 + 0.5 × (1 - 0.4) =
                        // 0.7.
                        double eI = iFloor[i];
                        double eInext = iFloor[i] + 1;
                        double eVi = equalVs[iFloor[i]];
                        double eVinext = equalVs[iFloor[i] + 1];

                        tw[i] = eVi + scaleFactors[i] * (eVinext - eVi) / (eInext - eI);

                        // create a tween curve out of the tween factor

                        double tweenValueLocal = sweepSrf.Domain(0).ParameterAt(tw[i]);

                        // The surface U domain was set to 0..1 above, so ParameterAt returns tw[i]
                        // unchanged, and the isocurve at that U is the tween.
                        Curve twCrv = sweepSrf.IsoCurve(1, tweenValueLocal);
                        twCrv.Domain = new Interval(domainStarts.Min(), domainEnds.Max());
                        tws.Add(twCrv);
                    }
                }

                // The output is set only on this path; when exactly one profile is given nothing
                // is written.
                DA.SetDataList(0, tws);

            }

        }

        // smooths the corners between curve segments by trimming the segments back and blending them
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            // Returns a NURBS copy unchanged when there is at most one segment or length is not
            // positive. Otherwise each joint is cut back on both sides and bridged with a tangent
            // blend, and the first curve from joining everything is returned.
            NurbsCurve rC = null;

            List<Curve> p = new List<Curve>();
            // The segments are duplicates, so pulling their ends below does not alter the curve
            // passed in.
            Curve[] crvSegs = curve.DuplicateSegments();
            List<Curve> crvRes = crvSegs.ToList();

            // if no adjust or no segments...
            if (crvRes.Count <= 1 || length <= 0)
            {
                rC = curve.ToNurbsCurve();
            }
            else
            {
                List<double> crvLens = new List<double>();
                // Lengths are recorded before any segment is altered, so every cut uses the
                // original lengths even after a neighbour has been shortened.
                for (int i = 0; i < crvRes.Count; i++)
                {
                    crvLens.Add(crvRes[i].GetLength());
                }

                // if its open
                if (!curve.IsClosed)
                {
                    // In an open chain the first segment is shortened only at its end and the last
                    // only at its start, while middle segments lose both ends. Each cut is the
                    // smaller of length and 0.499 of either segment at that joint; with length
                    // 0.01 and a 0.008 neighbour the cut is about 0.004. SetEndPoint and
                    // SetStartPoint pull the segment end to a point measured along it.
                    for (int i = 0; i < crvRes.Count; i++)
                    {
                        // if its the start
                        if (i == 0)
                        {
                            // find the max vals that are equal to the desired, but to prevent  
                            // flipping give it just under half of the current and next segment, the smallest val wins
                            double l2 = Math.Min(crvLens[i] * 0.499, crvLens[i + 1] * 0.499);
                            double lL = Math.Min(l2, length);

                            //end
                            crvRes[i].SetEndPoint(crvRes[i].PointAtLength(crvRes[i].GetLength() - lL));
                            p.Add(crvRes[i]);
                        }
                        // if its the end
                        else if (i == crvRes.Count - 1)
                        {
                            // start
                            double l2 = Math.Min(crvLens[i] * 0.499, crvLens[i - 1] * 0.499);
                            double lL = Math.Min(l2, length);

                            // start
                            crvRes[i].SetStartPoint(crvRes[i].PointAtLength(lL));
                            p.Add(crvRes[i]);
                        }
                        // if its in the middle of the chain
                        else
                        {
                            // start and end
                            double lE = Math.Min(crvLens[i] * 0.499, crvLens[i + 1] * 0.499);
                            double lLE = Math.Min(lE, length);
                            double lS = Math.Min(crvLens[i] * 0.499, crvLens[i - 1] * 0.499);
                            double lLS = Math.Min(lS, length);

                            //end
                            crvRes[i].SetEndPoint(crvRes[i].PointAtLength(crvRes[i].GetLength() - lLE));
                            //start
                            crvRes[i].SetStartPoint(crvRes[i].PointAtLength(lLS));
                            p.Add(crvRes[i]);
                        }
                    }

                    // first add in the trimmed curves
                    List<Curve> crvs = new List<Curve>();
                    crvs.AddRange(crvRes);

                    // create the segment blends
                    for (int j = 0; j < crvRes.Count - 1; j++)
                    {
                        // Each consecutive pair of shortened segments is bridged by a
                        // tangent-continuous blend with bulge 0.5 at both ends, filling the gap
                        // opened at the joint.
                        Curve blendCrv = Curve.CreateBlendCurve(crvRes[j], crvRes[j + 1],
                            BlendContinuity.Tangency, 0.5, 0.5);
                        crvs.Add(blendCrv);
                    }

                    // join into a curve
                    Curve[] joinedCrvs = Curve.JoinCurves(crvs);
                    // Only the first curve from the join is returned, converted to NURBS.
                    rC = joinedCrvs[0].ToNurbsCurve();

                }

                // if its closed
                else
                {
                    // In a closed chain every segment is shortened at both ends; the first
                    // segment's start uses the last segment as its neighbour, and the last
                    // segment's end uses the first.
                    for (int i = 0; i < crvRes.Count; i++)
                    {
                        // if its the start
                        if (i == 0)
                        {
                            // start and end
                            double l1 = Math.Min(crvLens[i] * 0.499, crvLens[i + 1] * 0.499);
                            double lE = Math.Min(l1, length);
                            double l2 = Math.Min(crvLens[i] * 0.499, crvLens[crvRes.Count - 1] * 0.499);
                            double lS = Math.Min(l2, length);

                            crvRes[i].SetEndPoint(crvRes[i].PointAtLength(crvRes[i].GetLength() - lE));
                            crvRes[i].SetStartPoint(crvRes[i].PointAtLength(lS));
                            p.Add(crvRes[i]);
                        }

                        // if its the end
                        else if (i == crvRes.Count - 1)
                        {
                            // start and end
                            double l1 = Math.Min(crvLens[i] * 0.499, crvLens[0] * 0.499);
                            double lE = Math.Min(l1, length);
                            double l2 = Math.Min(crvLens[i] * 0.499, crvLens[i - 1] * 0.499);
                            double lS = Math.Min(l2, length);

                            crvRes[i].SetEndPoint(crvRes[i].PointAtLength(crvRes[i].GetLength() - lE));
                            crvRes[i].SetStartPoint(crvRes[i].PointAtLength(lS));
                            p.Add(crvRes[i]);
                        }
                        // if its in the middle of the chain
                        else
                        {
                            // start and end
                            double l1 = Math.Min(crvLens[i] * 0.499, crvLens[i + 1] * 0.499);
                            double lE = Math.Min(l1, length);
                            double l2 = Math.Min(crvLens[i] * 0.499, crvLens[i - 1] * 0.499);
                            double lS = Math.Min(l2, length);

                            //end
                            crvRes[i].SetEndPoint(crvRes[i].PointAtLength(crvRes[i].GetLength() - lE));
                            //start
                            crvRes[i].SetStartPoint(crvRes[i].PointAtLength(lS));
                            p.Add(crvRes[i]);
                        }
                    }

                    // now add in the trimmed curves
                    List<Curve> crvs = new List<Curve>();
                    crvs.AddRange(crvRes);

                    // for closed curves, add the start curve so we can easily access the next one for blending
                    List<Curve> crvRes2 = new List<Curve>();
                    // Appending the first segment to a copy of the list lets the loop blend the
                    // last segment back into the first, giving one blend per joint including the
                    // seam.
                    crvRes2.AddRange(crvRes);
                    crvRes2.Add(crvRes[0]);

                    for (int j = 0; j < crvRes.Count; j++)
                    {
                        Curve blendCrv = Curve.CreateBlendCurve(crvRes2[j], crvRes2[j + 1],
                            BlendContinuity.Tangency, 0.5, 0.5);
                        crvs.Add(blendCrv);
                    }

                    // join into a curve
                    Curve[] joinedCrvs = Curve.JoinCurves(crvs);
                    rC = joinedCrvs[0].ToNurbsCurve();
                }
            }
            return rC;
        }

        // Icon and Exposure and GUID
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // The toolbar icon comes from the project's embedded resources.
                return Resources.PfTwnThruCrvsCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // tertiary places the component in the third group of its panel.
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // Grasshopper identifies this component in saved definitions by this GUID, so it
                // has to stay unique and unchanged.
                return new Guid("1fd0c841-d081-45ff-918c-7384fc4371be");
            }
        }
    }
}
