/*
 * Builds tween curves between each adjacent pair in an ordered list of curves as a Grasshopper
 * component, with one tween per factor per pair. SolveInstance reads the inputs and prepares each
 * curve: an optional rebuild or refit, degree-2 pieces raised to degree 4, and closed curves
 * trimmed open. Straight interpolation lofts each pair into its own surface and takes isocurves at
 * the factors. The other types loft all curves into one surface, estimate where each interior
 * curve sits in u, and remap the factors into each pair's u span. Near-closed tweens are then
 * closed, and every tween gets the combined input domain.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Output is grouped by pair: all factors for pair 0 come first, then pair 1, and so on. That
    /// gives (curve count - 1) times factor count curves, where the count includes any loopback
    /// copy.
    /// </summary>
    public class TweenConsecutiveCurves : GH_Component
    {
        public TweenConsecutiveCurves()
          : base("Tween Consecutive Curves", "TwnConCrvs",
              "Tween consecutively between a set of curves.",
              "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // AddCurveParameter
            pManager.AddCurveParameter(
                "Curves", "C", "Set of curves to tween between",
                GH_ParamAccess.list);

            // AddNumberParameter
            pManager.AddNumberParameter(
                "Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)",
                GH_ParamAccess.list, 0.5);

            // AddBooleanParameter
            pManager.AddBooleanParameter(
                "Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop",
                GH_ParamAccess.item, false);

            // AddIntegerParameter
            pManager.AddIntegerParameter(
                "Interpolation Type", "I", "Determines how the tween path is interpolated" +
                  System.Environment.NewLine + System.Environment.NewLine +
                  "0 = Straight" + System.Environment.NewLine +
                  "1 = Normal" + System.Environment.NewLine +
                  "2 = Tight" + System.Environment.NewLine +
                  "3 = Uniform",
                GH_ParamAccess.item, 0);

            // AddIntegerParameter
            pManager.AddIntegerParameter(
                "Refit", "R", "Optional Refit match method." + System.Environment.NewLine +
              "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" +
              System.Environment.NewLine + System.Environment.NewLine +
              "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);

            // AddIntegerParameter
            pManager.AddIntegerParameter(
                "Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine +
              "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
              System.Environment.NewLine + System.Environment.NewLine +
              "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // AddCurveParameter
            pManager.AddCurveParameter(
                "Tween", "T", "Resulting tween curves",
                GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);
            List<double> factor = new List<double>();
            DA.GetDataList(1, factor);
            Boolean loopback = false;
            DA.GetData(2, ref loopback);
            int interpolationType = 0;
            DA.GetData(3, ref interpolationType);
            int refit = 0;
            DA.GetData(4, ref refit);
            int pointSample = 0;
            DA.GetData(5, ref pointSample);

            List<Curve> tweens = new List<Curve>();

            // A single curve has no pair to tween, so the component reports an error and returns
            // with no output.
            if (curves.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            }
            else if (interpolationType < 0 || interpolationType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                // Out-of-range values fall back to Straight, which also keeps the loftTypes lookup
                // within its four entries.
                interpolationType = 0;
            }

            if (loopback)
            {
                // The first curve is appended again so the last pair runs from the final curve
                // back to the start; the copy goes through the same preparation as the others.
                curves.Add(curves[0]);
            }

            // Domains are captured before any rebuild or fit because the tweens receive the span
            // from the smallest start to the largest end; inputs on [0,1] and [0,5] give tweens on
            // [0,5].
            List<double> startDomains = new List<double>();
            List<double> endDomains = new List<double>();
            for (int i = 0; i < curves.Count; i++)
            {
                startDomains.Add(curves[i].Domain.T0);
                endDomains.Add(curves[i].Domain.T1);
            }

            // The trim multiplier is never reset between curves. Trim passes on one closed curve
            // therefore widen the first trim of later closed curves, and its final value scales
            // the closing tolerance at the end.
            int tolMult1 = 1;

            List<Curve> preppedCurve = new List<Curve>();

            for (int i = 0; i < curves.Count; i++)
            {
                if (pointSample > 0)
                {
                    // Rebuild uses the given control point count at the curve's own degree without
                    // keeping end tangents; a null result keeps the curve as it was.
                    curves[i] = (Curve)curves[i].Rebuild(pointSample, curves[i].Degree, false) ?? curves[i];
                }

                if (refit > 0)
                {
                    // Refit runs after the rebuild when both are set, fitting to the given degree
                    // within document tolerances, and a null Fit keeps the curve.
                    curves[i] = curves[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[i];
                }

                Curve cFit;

                Curve[] segs = curves[i].DuplicateSegments();

                // Curves with several segments have each degree-2 segment refit to degree 4 and
                // are then joined back together.
                if (segs.Length > 1)
                {
                    Point3d startPoint = curves[i].PointAtStart;
                    Interval curveDom = curves[i].Domain;

                    for (int o = 0; o < segs.Length; o++)
                    {
                        if (segs[o].Degree == 2)
                        {
                            segs[o] = segs[o].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                    }

                    Curve[] joinedFit = Curve.JoinCurves(segs);

                    // The seam of the joined result is moved to the point nearest the original
                    // start, so a closed joined curve begins where the input did; the input domain
                    // is then restored.
                    joinedFit[0].ClosestPoint(startPoint, out double t);
                    joinedFit[0].ChangeClosedCurveSeam(t);
                    joinedFit[0].Domain = curveDom;

                    cFit = joinedFit[0];
                }
                else
                {
                    if (curves[i].Degree == 2)
                    {
                        // A single-segment degree-2 curve gets the same degree-4 refit; every
                        // other curve passes through unchanged.
                        cFit = curves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                    else
                    {
                        cFit = curves[i];
                    }
                }

                // Closed curves are opened by cutting tolerance times multiplier of length off
                // each end. With tolerance 0.01 and multiplier 1, the kept part runs from length
                // 0.01 to length minus 0.01. Passes repeat with a larger multiplier while the
                // result is still closed and end when the multiplier reaches 1000.
                while (cFit.IsClosed == true)
                {
                    Point3d trimPoint1 = cFit.PointAtLength(DocumentTolerance() * tolMult1);
                    Point3d trimPoint2 = cFit.PointAtLength(cFit.GetLength() - (DocumentTolerance() * tolMult1));

                    cFit.ClosestPoint(trimPoint1, out double st1);
                    cFit.ClosestPoint(trimPoint2, out double st2);

                    Interval trimInt = new Interval(st1, st2);
                    // MakeIncreasing swaps the ends if st1 exceeds st2, so Trim gets an ascending
                    // interval.
                    trimInt.MakeIncreasing();

                    cFit = cFit.Trim(trimInt);

                    // The multiplier grows after every pass, including the one that opens the
                    // curve, so each closed curve raises it by at least one.
                    tolMult1 += 1;

                    if (tolMult1 == 1000)
                    {
                        break;
                    }
                }

                preppedCurve.Add(cFit);
            }

            // Order matches the interpolation input: 0 to 3 select Straight, Normal, Tight and
            // Uniform.
            List<LoftType> loftTypes = new List<LoftType>();
            loftTypes.Add(LoftType.Straight);
            loftTypes.Add(LoftType.Normal);
            loftTypes.Add(LoftType.Tight);
            loftTypes.Add(LoftType.Uniform);

            if (interpolationType > 0)
            {
                Brep[] facet;

                if (loopback == false)
                {
                    facet = Brep.CreateFromLoft(preppedCurve, Point3d.Unset, Point3d.Unset, loftTypes[interpolationType], false);
                }
                else
                {
                    // With loopback the appended copy is left out and a closed loft is made
                    // instead, so the surface wraps from the last curve back to the first.
                    List<Curve> loftCurve = new List<Curve>();

                    for (int i = 0; i < preppedCurve.Count - 1; i++)
                    {
                        loftCurve.Add(preppedCurve[i]);
                    }

                    facet = Brep.CreateFromLoft(loftCurve, Point3d.Unset, Point3d.Unset, loftTypes[interpolationType], true);
                }

                Surface facetSurface = facet[0].Surfaces[0];

                // set facet surface domain u,v from 0 to 1
                Interval newFacetDom = new Interval(0.0, 1.0);
                facetSurface.SetDomain(0, newFacetDom);
                facetSurface.SetDomain(1, newFacetDom);

                // Holds each prepared curve's u on the unit-domain surface, so pair i spans
                // curveParams[i] to curveParams[i+1]. With loopback, the final 1.0 is the closing
                // edge at the first curve.
                List<double> curveParams = new List<double>();

                // the u parameter on the facet surface at curves at index 0 and index count - 1 is 0 and 1, other curves
                // will be at the most frequent u parameter of their points closest to the facet surface

                for (int i = 0; i < preppedCurve.Count; i++)
                {
                    if (i == 0)
                    {
                        curveParams.Add(0.0);
                    }
                    else if (i == preppedCurve.Count - 1)
                    {
                        curveParams.Add(1.0);
                    }
                    else
                    {
                        List<double> addAVG = new List<double>();

                        int getPointCount = 100;
                        Point3d[] pointsOnCurve = new Point3d[getPointCount];
                        // Dividing into 99 spans yields 100 points including both ends, and each
                        // is projected onto the surface for its u value.
                        double[] pointParams = preppedCurve[i].DivideByCount(getPointCount - 1, true, out pointsOnCurve);

                        for (int o = 0; o < pointsOnCurve.Length; o++)
                        {
                            facetSurface.ClosestPoint(pointsOnCurve[o], out double s1, out double s2);
                            addAVG.Add(s1);
                        }

                        List<double> s1Vals = new List<double>();
                        List<int> valCount = new List<int>();

                        // Values pool only under exact double equality, so u values that differ in
                        // the last digit count separately.
                        for (int o = 0; o < addAVG.Count; o++)
                        {
                            bool found = false;

                            for (int w = 0; w < s1Vals.Count; w++)
                            {
                                if (s1Vals[w] == addAVG[o])
                                {
                                    valCount[w] += 1;
                                    found = true;
                                    break;
                                }
                            }

                            if (found == false)
                            {
                                s1Vals.Add(addAVG[o]);
                                valCount.Add(1);
                            }
                        }

                        double[] s1ValArray = s1Vals.ToArray();
                        int[] countArray = valCount.ToArray();

                        // Sorting counts ascending carries the u values along, so the last entry
                        // is a u with the highest count.
                        Array.Sort(countArray, s1ValArray);

                        curveParams.Add(s1ValArray[s1ValArray.Length - 1]);
                    }
                }

                // use curveParams to set the factors range

                for (int i = 0; i < preppedCurve.Count - 1; i++)
                {
                    for (int k = 0; k < factor.Count; k++)
                    {
                        double oldMin = 0.0;
                        double oldMax = 1.0;
                        double newMin = curveParams[i];
                        double newMax = curveParams[i + 1];
                        double oldValue = factor[k];

                        // Linear remap of the factor into this pair's u span: factor 0.5 with span
                        // 0.3 to 0.7 gives 0.3 + 0.5 * 0.4 = 0.5. Factors outside 0 to 1 land
                        // outside the span.
                        oldValue = newMin + (factor[k] - oldMin) * (newMax - newMin) / (oldMax - oldMin);

                        // On the unit domain ParameterAt returns the same value; the isocurve
                        // keeps u fixed and runs along v, the direction of the lofted curves.
                        double iso1 = facetSurface.Domain(0).ParameterAt(oldValue);
                        Curve isoCrv = facetSurface.IsoCurve(1, iso1);

                        tweens.Add(isoCrv);
                    }
                }
            }

            // Straight interpolation lofts each adjacent pair into its own surface, so a factor
            // maps directly onto that pair's u domain with no u sampling.
            if (interpolationType == 0)
            {
                List<Surface> facets = new List<Surface>();

                for (int i = 0; i < preppedCurve.Count - 1; i++)
                {
                    List<Curve> loftPair = new List<Curve>();

                    loftPair.Add(preppedCurve[i]);
                    loftPair.Add(preppedCurve[i + 1]);

                    Brep[] facetSingle = Brep.CreateFromLoft(loftPair, Point3d.Unset, Point3d.Unset, loftTypes[interpolationType], false);
                    Surface facetSurface = facetSingle[0].Surfaces[0];

                    facets.Add(facetSurface);
                }

                for (int i = 0; i < facets.Count; i++)
                {
                    for (int k = 0; k < factor.Count; k++)
                    {
                        // ParameterAt maps factor 0 to the pair's first curve and 1 to its second;
                        // 0.25 on a u domain of 0 to 2 gives 0.5.
                        double iso1 = facets[i].Domain(0).ParameterAt(factor[k]);
                        Curve isoCrv = facets[i].IsoCurve(1, iso1);

                        tweens.Add(isoCrv);
                    }
                }
            }

            // if a curve is closable within the tolerance, move its end point to match its start point
            for (int i = 0; i < tweens.Count; i++)
            {
                // The closing tolerance is twice the tolerance times the final multiplier. With
                // tolerance 0.01 and one input curve trimmed once, the multiplier ends at 2 and
                // the tolerance is 0.04. A closable tween has its end moved onto its start point.
                if (tweens[i].IsClosable(DocumentTolerance() * (tolMult1 * 2)) == true)
                {
                    tweens[i].SetEndPoint(tweens[i].PointAtLength(0.0));
                }

                // reset curve domains
                tweens[i].Domain = new Interval(startDomains.Min(), endDomains.Max());
            }

            DA.SetDataList(0, tweens);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConCrvsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                // The component is identified by this Guid in saved definitions, so it must stay
                // fixed.
                return new Guid("37075d58-5dd4-4561-b1d2-c64d0a2b6868");
            }
        }
    }
}
