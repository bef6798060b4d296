/*
 * Grasshopper component that sweeps a surface through a set of section curves along one or two
 * guide curves, then returns isocurves of that surface as in-between curves at the requested
 * factors. SolveInstance first reshapes each section: optional rebuild and fit, then degree-2
 * curves refit to degree 4. If exactly one guide is closed, it opens that guide. It smooths
 * multi-segment guides with PrudeCurve and then sweeps. The surface domain is reset to 0..1, so
 * equalized factors map straight onto the sweep's U range; otherwise each factor is interpolated
 * piecewise between the U positions where the input sections lie on the surface.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO.Compression;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Braravel;

namespace Braravel.Components.Components_Curve._3_Curve
{
    public class TweenThroughCurvesAlongCurve_OBSOLETE_6 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughCurvesAlongCurve_OBSOLETE_6 class.
        /// </summary>
        public TweenThroughCurvesAlongCurve_OBSOLETE_6()
          : base("Tween Through Curves Along Curve", "TwnThruCrvsCrv",
              "Tween through a set of curves along a guide curve (or optionally along two guide curves).",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // List access: one tween is output per factor, in factor order.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            // Only the unit of F changes. SolveInstance converts between the 0..1 and the
            // 0..(count-1) scales depending on whether E is set.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" +
                                                            Environment.NewLine + Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine + "Index number of a curve = " +
                                                            "the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." + Environment.NewLine +
                                                            Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the guides between the curve extremes without considering the locations of the input curve set", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine +
               Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine +
                Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
            // Only Guide 2 is optional; leaving it empty selects the one-rail sweep.
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            // Section curves are replaced in this list by their rebuilt or fitted versions below.
            // Only the domains recorded first reflect the original inputs.
            DA.GetDataList(0, curves);

            GH_Curve gh_guide1 = null;
            if (!DA.GetData(1, ref gh_guide1)) return;
            if (!gh_guide1.IsValid) return;
            Curve guide1 = null;
            gh_guide1.CastTo<Curve>(out guide1);
            DA.GetData(1, ref guide1);
            GH_Curve gh_guide2 = null;
            Curve guide2 = null;
            // Guide 2 is read only when data is present, so an empty input leaves guide2 null.
            bool guide2Get = DA.GetData(2, ref gh_guide2);
            if (guide2Get)
            {
                if (!DA.GetData(2, ref gh_guide2)) return;
                if (!gh_guide2.IsValid) return;
                gh_guide2.CastTo<Curve>(out guide2);
                DA.GetData(2, ref guide2);
            }

            List<double> factors = new List<double>();
            DA.GetDataList(3, factors);

            bool normalized = false;
            DA.GetData(4, ref normalized);

            bool equalized = false;
            DA.GetData(5, ref equalized);

            int refit = 0;
            DA.GetData(6, ref refit);

            int pointSample = 0;
            DA.GetData(7, ref pointSample);

            List<Curve> tween = new List<Curve>();
            // Exactly one curve is rejected with an error, and nothing is output in that case.
            if (curves.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                // Domains are recorded before any rebuild or fit, so the tweens can take a domain
                // spanning the original inputs. For example, inputs on [0,1] and [0,5] give tweens
                // on [0,5].
                List<double> curveStarts = new List<double>();
                List<double> curveEnds = new List<double>();

                for (int c = 0; c < curves.Count; c++)
                {
                    curveStarts.Add(curves[c].Domain.T0);
                    curveEnds.Add(curves[c].Domain.T1);
                }

                List<Curve> curvesReMatch = new List<Curve>();
                for (int m = 0; m < curves.Count; m++)
                {
                    if (pointSample> 0)
                    {
                        // Rebuild uses pointSample control points and keeps the curve's degree. A
                        // null result keeps the previous curve.
                        curves[m] = curves[m].Rebuild(pointSample, curves[m].Degree, false) ?? curves[m];
                    }

                    if (refit > 0)
                    {
                        // Fit uses refit as the target degree with the document tolerances, and
                        // again falls back to the current curve on null.
                        curves[m] = curves[m].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[m];
                    }

                    Curve curveMatch;

                    // A polycurve is handled per segment. Degree-2 segments are refit to degree 4
                    // and the pieces are rejoined. The seam and domain are then restored, so the
                    // matched curve starts and is parameterized like the section it replaces.
                    Curve[] segs = curves[m].DuplicateSegments();
                    if (segs.Length > 1)
                    {
                        Point3d os = curves[m].PointAtStart;
                        Interval ds = curves[m].Domain;

                        for (int s = 0; s < segs.Length; s++)
                        {
                            if (segs[s].Degree == 2)
                            {
                                segs[s] = segs[s].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        Curve[] joinedSegment = Curve.JoinCurves(segs);
                        double t;
                        joinedSegment[0].ClosestPoint(os, out t);
                        // For a closed section, this moves the seam to the point on the rejoined
                        // curve nearest the original start point.
                        joinedSegment[0].ChangeClosedCurveSeam(t);
                        joinedSegment[0].Domain = ds;
                        curveMatch = joinedSegment[0];

                    }
                    else
                    {
                        // A single-span degree-2 curve is refit to degree 4, the same treatment
                        // its segments would get in a polycurve.
                        if (curves[m].Degree == 2)
                        {
                            curveMatch = curves[m].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            curveMatch = curves[m];
                        }
                    }
                    curvesReMatch.Add(curveMatch);
                }

                Surface tweenThruCurves = null;

                if (guide2 != null)
                {
                    if (guide1.IsClosed && !guide2.IsClosed)
                    {
                        // When only Guide 1 is closed, it is cut open around its seam. Pass i
                        // trims i tolerances of length from each end, until the curve no longer
                        // reports closed or 999 passes have run. With tolerance 0.01, the first
                        // pass keeps the stretch from length 0.01 to length L minus 0.01.
                        int i = 1;

                        while (guide1.IsClosed)
                        {
                            Point3d p0 = guide1.PointAtLength(DocumentTolerance() * i);
                            Point3d p1 = guide1.PointAtLength(guide1.GetLength() - DocumentTolerance() * i);
                            double t0;
                            guide1.ClosestPoint(p0, out t0);
                            double t1;
                            guide1.ClosestPoint(p1, out t1);
                            Interval trimT = new Interval(t0, t1);
                            trimT.MakeIncreasing();
                            guide1 = guide1.Trim(trimT);

                            i++;
                            if (i == 1000) break;
                        }

                    }

                    // Mirror of the loop above, applied to Guide 2 when only it is closed.
                    if (guide2.IsClosed && !guide1.IsClosed)
                    {
                        int i = 1;

                        while (guide2.IsClosed)
                        {
                            Point3d p0 = guide2.PointAtLength(DocumentTolerance() * i);
                            Point3d p1 = guide2.PointAtLength(guide2.GetLength() - DocumentTolerance() * i);
                            double t0;
                            guide2.ClosestPoint(p0, out t0);
                            double t1;
                            guide2.ClosestPoint(p1, out t1);
                            Interval trimT = new Interval(t0, t1);
                            trimT.MakeIncreasing();
                            guide2 = guide2.Trim(trimT);
                            i++;
                            if (i == 1000) break;
                        }
                    }
                    // A guide with more than one segment goes through PrudeCurve with a 0.01 blend
                    // length to round its joints before sweeping. A single-segment guide is swept
                    // as converted.
                    NurbsCurve guide1Prep = guide1.ToNurbsCurve();
                    Curve[] gd1segs = guide1.DuplicateSegments();
                    if (gd1segs.Length > 1)
                    {
                        guide1Prep = PrudeCurve(guide1Prep, 0.01);
                    }

                    NurbsCurve guide2Prep = guide2.ToNurbsCurve();
                    Curve[] gd2segs = guide2.DuplicateSegments();
                    if (gd2segs.Length > 1)
                    {
                        guide2Prep = PrudeCurve(guide2Prep, 0.01);
                    }

                    // Two-rail sweep of the matched sections. Only the first surface of the first
                    // brep is used later.
                    Brep[] loftThroughGuides = Brep.CreateFromSweep(guide1Prep, guide2Prep, curvesReMatch, true, DocumentTolerance());
                    // On failure the component reports an error and sets no output.
                    if (loftThroughGuides == null || loftThroughGuides.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    tweenThruCurves = loftThroughGuides[0].Surfaces[0];
                }
                else
                {
                    NurbsCurve guide1Prep = guide1.ToNurbsCurve();
                    Curve[] gd1segs = guide1.DuplicateSegments();
                    if (gd1segs.Length > 1)
                    {
                        guide1Prep = PrudeCurve(guide1Prep, 0.01);
                    }

                    // One-rail sweep along Guide 1, used when no second guide is given.
                    Brep[] sweepOnGuide = Brep.CreateFromSweep(guide1Prep, curvesReMatch, true, DocumentTolerance());
                    if (sweepOnGuide == null || sweepOnGuide.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    tweenThruCurves = sweepOnGuide[0].Surfaces[0];
                }

                // Both surface directions are reparameterized to 0..1, so a factor in that range
                // can be used directly as a surface parameter.
                Interval interval = new Interval(0, 1);
                tweenThruCurves.SetDomain(0, interval);
                tweenThruCurves.SetDomain(1, interval);

                if (equalized)
                {
                    if (!normalized)
                    {
                        // Factors on the index scale are converted to 0..1. With 4 curves, F = 1.5
                        // becomes 0 + 1.5 * 1 / 3 = 0.5.
                        double cur0 = 0;
                        double cur1 = curves.Count - 1;
                        double sur0 = 0;
                        double sur1 = 1;

                        for (int i = 0; i < factors.Count; i++)
                        {
                            factors[i] = sur0 + (factors[i] - cur0) * (sur1 - sur0) / (cur1 - cur0);
                        }
                    }

                    for (int i = 0; i < factors.Count; i++)
                    {
                        // Direction 1 isocurves run across the sweep, and each one is a tween
                        // curve. Factors outside 0..1 clamp to the first or last curve, as when
                        // not equalized.
                        Curve iso = tweenThruCurves.IsoCurve(1, Math.Min(Math.Max(factors[i], 0.0), 1.0));
                        // Tweens take the widest original section domain rather than the
                        // isocurve's own parameter range.
                        iso.Domain = new Interval(curveStarts.Min(), curveEnds.Max());
                        tween.Add(iso);
                    }
                }

                if (!equalized)
                {
                    if (normalized)
                    {
                        // Normalized factors are scaled up to the index scale. With 4 curves, F =
                        // 0.5 becomes 0 + 0.5 * 3 / 1 = 1.5.
                        double cur0 = 0;
                        double cur1 = 1;
                        double sur0 = 0;
                        double sur1 = curves.Count - 1;

                        for (int i = 0; i < factors.Count; i++)
                        {
                            factors[i] = sur0 + (factors[i] - cur0) * (sur1 - sur0) / (cur1 - cur0);
                        }
                    }

                    List<int> factorsPrepIndex = new List<int>();
                    List<double> factorsPrepCurveDist = new List<double>();

                    // Each factor is split into the index of the section pair it falls between and
                    // the fraction across that pair. Values at or below 0 clamp to the start of
                    // the first pair, and values at or above count - 1 clamp to the end of the
                    // last pair. For example, 1.5 gives pair 1 with fraction 0.5, and 2 gives pair
                    // 2 with fraction 0.
                    for (int i = 0; i < factors.Count; i++)
                    {
                        int curveFactorIndex = 0;
                        double curveFactorDist = 0;

                        if (factors[i] <= 0)
                        {
                            curveFactorIndex = 0;
                            curveFactorDist = 0;
                        }
                        else if (factors[i] >= curves.Count - 1)
                        {
                            curveFactorIndex = curves.Count - 2;
                            curveFactorDist = 1;
                        }
                        else
                        {
                            curveFactorIndex = (int)Math.Floor(factors[i]);
                            curveFactorDist = factors[i] % 1;
                        }
                        factorsPrepIndex.Add(curveFactorIndex);
                        factorsPrepCurveDist.Add(curveFactorDist);
                    }

                    // intervalPrep holds the U position of each section on the swept surface. The
                    // first and last sections are pinned to 0 and 1. Each inner section gets the U
                    // value hit most often when points sampled along it are projected onto the
                    // surface.
                    List<double> intervalPrep = new List<double>();
                    for (int n = 0; n < curvesReMatch.Count; n++)
                    {
                        if (n == 0)
                        {
                            intervalPrep.Add(0);
                        }
                        else if (n == curvesReMatch.Count - 1)
                        {
                            intervalPrep.Add(1);
                        }
                        else
                        {
                            List<double> points = new List<double>();
                            int divs = 100;
                            Point3d[] ptPrep = new Point3d[divs];
                            // Dividing into 99 segments with ends included samples up to 100
                            // points along the matched section.
                            double[] parameters = curvesReMatch[n].DivideByCount(divs - 1, true, out ptPrep);

                            for (int p = 0; p < ptPrep.Length; p++)
                            {
                                double u = 0;
                                double v = 0;
                                tweenThruCurves.ClosestPoint(ptPrep[p], out u, out v);
                                points.Add(u);
                            }

                            List<double> uniquePointsPrep = new List<double>();
                            List<int> uniquePointsPrepCount = new List<int>();

                            // Counts how often each projected U value occurs. Equality is exact,
                            // so values that differ only by rounding are counted separately.
                            for (int g = 0; g < points.Count; g++)
                            {
                                bool alreadyInList = false;

                                for (int l = 0; l < uniquePointsPrep.Count; l++)
                                {
                                    if (uniquePointsPrep[l] == points[g])
                                    {
                                        uniquePointsPrepCount[l] = uniquePointsPrepCount[l] + 1;
                                        alreadyInList = true;
                                        break;
                                    }
                                }

                                if (!alreadyInList)
                                {
                                    uniquePointsPrep.Add(points[g]);
                                    uniquePointsPrepCount.Add(1);
                                }
                            }

                            var oldArray = uniquePointsPrep.ToArray();
                            var countArray = uniquePointsPrepCount.ToArray();

                            // Sorting the U values by their counts in ascending order leaves the
                            // most frequent value last. Array.Sort is not stable, so among equal
                            // counts the order is not defined.
                            Array.Sort(countArray, oldArray);

                            intervalPrep.Add(oldArray[oldArray.Length - 1]);
                        }
                    }

                    for (int i = 0; i < factors.Count; i++)
                    {
                        double curFactorIndexMin = factorsPrepIndex[i];
                        double curFactorIndexMax = factorsPrepIndex[i] + 1;
                        double surInterval01 = intervalPrep[factorsPrepIndex[i]];
                        double surInterval02 = intervalPrep[factorsPrepIndex[i] + 1];

                        // Linear interpolation between the pair's two surface positions; the
                        // denominator is always 1, because the pair indices differ by one. With
                        // intervalPrep [0, 0.3, 0.7, 1], pair 1 with fraction 0.5 gives 0.3 + 0.5
                        // * 0.4 = 0.5.
                        factors[i] = surInterval01 + factorsPrepCurveDist[i] * (surInterval02 - surInterval01) / (curFactorIndexMax - curFactorIndexMin);

                        // Domain 0 was set to 0..1, so ParameterAt returns the factor unchanged;
                        // for example, 0.5 stays 0.5.
                        double surFactor = tweenThruCurves.Domain(0).ParameterAt(factors[i]);

                        // No clamp is applied here. The index clamping above, together with
                        // intervalPrep values taken from the 0..1 domain, keeps the parameter
                        // within 0..1.
                        Curve iso = tweenThruCurves.IsoCurve(1, surFactor);

                        iso.Domain = new Interval(curveStarts.Min(), curveEnds.Max());

                        tween.Add(iso);
                    }
                }
                
                DA.SetDataList(0, tween);
            }
        }
        /// <summary>
        /// Rounds the joints of a multi-segment curve. Each segment is shortened at every joint by
        /// up to length, bridged to its neighbor by a tangency blend with 0.5 bulges, and all
        /// pieces are joined; the first joined result is returned as NURBS. A single-segment curve,
        /// or a length of 0 or less, is only converted to NURBS.
        /// </summary>
        public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
        {
            NurbsCurve def = null;

            List<Curve> trimmedSegments = new List<Curve>();
            Curve[] segments = curve.DuplicateSegments();
            List<Curve> segmentsList = segments.ToList();

            if (segmentsList.Count <= 1 || length <= 0)
            {
                def = curve.ToNurbsCurve();
                return def;
            }
            else
            {
                List<double> curveLength = new List<double>();
                for (int i = 0; i < segmentsList.Count; i++)
                {
                    curveLength.Add(segmentsList[i].GetLength());
                }

                if (!curve.IsClosed)
                {
                    for (int j = 0; j < segmentsList.Count; j++)
                    {
                        if (j == 0)
                        {
                            // The trim at a joint is capped at 49.9% of the shorter of the two
                            // segments meeting there, so the two trims on one segment cannot meet.
                            // With lengths 2 and 0.004 and length 0.01, min(0.998, 0.001996) =
                            // 0.001996 is used instead of 0.01.
                            double halfLength0 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j + 1] * (499d / 1000d));
                            double trimLength0 = Math.Min(halfLength0, length);
                            segmentsList[j].SetEndPoint(segmentsList[j].PointAtLength(segmentsList[j].GetLength() - trimLength0));
                            trimmedSegments.Add(segmentsList[j]);
                        }
                        else if (j == segmentsList.Count - 1)
                        {
                            double halfLength1 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j - 1] * (499d / 1000d));
                            double trimLength1 = Math.Min(halfLength1, length);
                            // The last segment is trimmed only at its start, because the open
                            // curve's end point stays where it is.
                            segmentsList[j].SetStartPoint(segmentsList[j].PointAtLength(trimLength1));
                            trimmedSegments.Add(segmentsList[j]);
                        }
                        else
                        {
                            double halfLength2 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j + 1] * (499d / 1000d));
                            double trimLength2 = Math.Min(halfLength2, length);
                            double halfLength3 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j - 1] * (499d / 1000d));
                            double trimLength3 = Math.Min(halfLength3, length);
                            // Inner segments are trimmed at both joints, and each end's cap uses
                            // the neighbor on that side.
                            segmentsList[j].SetEndPoint(segmentsList[j ].PointAtLength(segmentsList[j ].GetLength() - trimLength2));
                            segmentsList[j].SetStartPoint(segmentsList[j ].PointAtLength(trimLength3));
                            trimmedSegments.Add(segmentsList[j ]);
                        }
                    }

                    // Blends are appended after all the segments. JoinCurves matches ends to find
                    // the order, and only its first result is kept.
                    List<Curve> blendList = new List<Curve>();
                    blendList.AddRange(segmentsList);

                    for (int i = 0; i < segmentsList.Count - 1; i++)
                    {
                        Curve blend = Curve.CreateBlendCurve(segmentsList[i], segmentsList[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        blendList.Add(blend);
                    }
                    Curve[] joinBlend = Curve.JoinCurves(blendList);
                    def = joinBlend[0].ToNurbsCurve();

                    return def;
                }
                else
                {
                    // On a closed curve the last and first segments are also neighbors, so the
                    // seam joint is trimmed on both sides like any other joint.
                    for (int j = 0; j < segmentsList.Count; j++)
                    {
                        if (j == 0)
                        {
                            double halfLength0 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j + 1] * (499d / 1000d));
                            double trimLength0 = Math.Min(halfLength0, length);
                            double halfLength1 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[segmentsList.Count - 1] * (499d / 1000d));
                            double trimLength1 = Math.Min(halfLength1, length);
                            segmentsList[j].SetEndPoint(segmentsList[j].PointAtLength(segmentsList[j].GetLength() - trimLength0));
                            segmentsList[j].SetStartPoint(segmentsList[j].PointAtLength(trimLength1));
                            trimmedSegments.Add(segmentsList[j]);
                        }
                        else if (j == segmentsList.Count - 1)
                        {
                            double halfLength2 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[0] * (499d / 1000d));
                            double trimLength2 = Math.Min(halfLength2, length);
                            double halfLength3 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j - 1] * (499d / 1000d));
                            double trimLength3 = Math.Min(halfLength3, length);
                            segmentsList[j].SetEndPoint(segmentsList[j].PointAtLength(segmentsList[j].GetLength() - trimLength2));
                            segmentsList[j].SetStartPoint(segmentsList[j].PointAtLength(trimLength3));
                            trimmedSegments.Add(segmentsList[j]);
                        }
                        else
                        {
                            double halfLength4 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j + 1] * (499d / 1000d));
                            double trimLength4 = Math.Min(halfLength4, length);
                            double halfLength5 = Math.Min(curveLength[j] * (499d / 1000d), curveLength[j - 1] * (499d / 1000d));
                            double trimLength5 = Math.Min(halfLength5, length);
                            segmentsList[j].SetEndPoint(segmentsList[j].PointAtLength(segmentsList[j].GetLength() - trimLength4));
                            segmentsList[j].SetStartPoint(segmentsList[j].PointAtLength(trimLength5));
                            trimmedSegments.Add(segmentsList[j]);
                        }
                    }

                    List<Curve> blendList = new List<Curve>();
                    blendList.AddRange(segmentsList);
                    // The first segment is appended again so the loop can blend the last segment
                    // into the first, which gives as many blends as segments.
                    List<Curve> blendListRepeat = new List<Curve>();
                    blendListRepeat.AddRange(segmentsList);
                    blendListRepeat.Add(segmentsList[0]);

                    for (int i = 0; i < segmentsList.Count; i++)
                    {
                        Curve blend = Curve.CreateBlendCurve(blendListRepeat[i], blendListRepeat[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
                        blendList.Add(blend);
                    }

                    Curve[] repeatBlend = Curve.JoinCurves(blendList);
                    def = repeatBlend[0].ToNurbsCurve();

                    return def;
                }
            }
        }

        protected override System.Drawing.Bitmap Icon => Braravel.Properties.Resources.PfTwnThruCrvsCrvIcon;
        
        /// <summary>
        /// Hidden from the toolbar, while definitions that already use it still load through its
        /// ComponentGuid.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Must stay unchanged so that saved definitions resolve to this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("62836aa1-957e-44dc-9e22-42adf91312a2");
    }
}
