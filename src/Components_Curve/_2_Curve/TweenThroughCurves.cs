/*
 * Builds tween curves along a path through an ordered list of curves as a Grasshopper component,
 * one per factor, where a factor addresses a position along the whole list. SolveInstance prepares
 * the curves with an optional rebuild or refit, raises degree-2 pieces to degree 4, and trims
 * closed curves open. Equalized lofts all curves once and reads each factor as surface u.
 * Otherwise each factor is split into a pair index and a weight, which is either placed in that
 * pair's estimated u span on one lofted surface or applied to that pair's own straight loft.
 * Near-closed tweens are then closed, and every tween gets the combined input domain.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Output holds one tween per factor, in factor order, on every path through SolveInstance.
    /// </summary>
    public class TweenThroughCurves : GH_Component
    {
        public TweenThroughCurves()
          : base("Tween Through Curves", "TwnThruCrvs",
              "Tween through a set of curves.",
              "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // AddCurveParameter
            pManager.AddCurveParameter(
                "Curves", "C", "Set of curves to tween through",
                GH_ParamAccess.list);

            // AddNumberParameter
            pManager.AddNumberParameter(
                "Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False",
                GH_ParamAccess.list, 0.5);

            // AddBooleanParameter                       
            pManager.AddBooleanParameter(
                "Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" +
                System.Environment.NewLine + System.Environment.NewLine + "The tween factor range from one curve to the next curve in the list is:" +
                System.Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." +
                System.Environment.NewLine + System.Environment.NewLine + "For instance:" +
                System.Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.",
                GH_ParamAccess.item, true);

            // AddBooleanParameter                       
            pManager.AddBooleanParameter(
                "Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input curve set",
                GH_ParamAccess.item, false);

            // AddBooleanParameter                       
            pManager.AddBooleanParameter(
                "Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + System.Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)",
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
                "Tween", "T", "Resulting tween curve",
                GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);
            List<double> factor = new List<double>();
            DA.GetDataList(1, factor);
            Boolean normalized = false;
            DA.GetData(2, ref normalized);
            Boolean equalized = false;
            DA.GetData(3, ref equalized);
            Boolean loopback = false;
            DA.GetData(4, ref loopback);
            int interpolationType = 0;
            DA.GetData(5, ref interpolationType);
            int refit = 0;
            DA.GetData(6, ref refit);
            int pointSample = 0;
            DA.GetData(7, ref pointSample);

            List<Curve> tweens = new List<Curve>();

            if (curves.Count == 1)
            {
                // A single curve gives no path to tween through, so an error is reported and the
                // output stays empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            }
            else if (interpolationType < 0 || interpolationType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                // Out-of-range values fall back to Straight, keeping the loftTypes lookup within
                // its four entries.
                interpolationType = 0;
            }

            if (loopback)
            {
                // Appending the first curve again extends the path from the final curve back to
                // the start, which is why the non-normalized factor range grows by one; 3 curves
                // with loopback accept factors 0 to 3.
                curves.Add(curves[0]);
            }

            // Domains are recorded before any rebuild or fit, because the tweens get the span from
            // the smallest start to the largest end.
            List<double> startDomains = new List<double>();
            List<double> endDomains = new List<double>();
            for (int i = 0; i < curves.Count; i++)
            {
                startDomains.Add(curves[i].Domain.T0);
                endDomains.Add(curves[i].Domain.T1);
            }

            // The trim multiplier carries across all curves without reset and is read again in the
            // final closing tolerance.
            int tolMult1 = 1;

            List<Curve> preppedCurve = new List<Curve>();

            for (int i = 0; i < curves.Count; i++)
            {
                if (pointSample > 0)
                {
                    // Rebuild keeps the curve's degree and sets the control point count without
                    // keeping end tangents; a null result keeps the curve.
                    curves[i] = (Curve)curves[i].Rebuild(pointSample, curves[i].Degree, false) ?? curves[i];
                }

                if (refit > 0)
                {
                    // Refit follows any rebuild and fits to the given degree within document
                    // tolerances, keeping the curve if Fit returns null.
                    curves[i] = curves[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? curves[i];
                }

                Curve cFit;

                Curve[] segs = curves[i].DuplicateSegments();

                // Multi-segment curves get each degree-2 segment refit to degree 4. They are then
                // joined, have the seam moved to the point nearest the original start, and take
                // back the input domain.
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

                    joinedFit[0].ClosestPoint(startPoint, out double t);
                    joinedFit[0].ChangeClosedCurveSeam(t);
                    joinedFit[0].Domain = curveDom;

                    cFit = joinedFit[0];
                }
                else
                {
                    if (curves[i].Degree == 2)
                    {
                        // A single-segment degree-2 curve is refit to degree 4; others pass
                        // through unchanged.
                        cFit = curves[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                    else
                    {
                        cFit = curves[i];
                    }
                }

                // Closed curves are trimmed open by tolerance times multiplier of length at each
                // end, retrying with a larger multiplier while still closed and stopping when it
                // reaches 1000. With tolerance 0.01, the first pass keeps length 0.01 to length
                // minus 0.01.
                while (cFit.IsClosed == true)
                {
                    Point3d trimPoint1 = cFit.PointAtLength(DocumentTolerance() * tolMult1);
                    Point3d trimPoint2 = cFit.PointAtLength(cFit.GetLength() - (DocumentTolerance() * tolMult1));

                    cFit.ClosestPoint(trimPoint1, out double st1);
                    cFit.ClosestPoint(trimPoint2, out double st2);

                    Interval trimInt = new Interval(st1, st2);
                    // MakeIncreasing swaps reversed ends so Trim gets an ascending interval.
                    trimInt.MakeIncreasing();

                    cFit = cFit.Trim(trimInt);

                    tolMult1 += 1;

                    if (tolMult1 == 1000)
                    {
                        break;
                    }
                }

                preppedCurve.Add(cFit);
            }

            // Indices 0 to 3 select Straight, Normal, Tight and Uniform, matching the
            // interpolation input.
            List<LoftType> loftTypes = new List<LoftType>();
            loftTypes.Add(LoftType.Straight);
            loftTypes.Add(LoftType.Normal);
            loftTypes.Add(LoftType.Tight);
            loftTypes.Add(LoftType.Uniform);

            // One surface through all curves is needed by every non-straight type and by
            // Equalized; with type 0, Equalized lofts all curves straight into that one surface.
            if (interpolationType > 0 || (interpolationType == 0 && equalized == true))
            {
                Brep[] facet;

                if (loopback == false)
                {
                    facet = Brep.CreateFromLoft(preppedCurve, Point3d.Unset, Point3d.Unset, loftTypes[interpolationType], false);
                }
                else
                {
                    List<Curve> loftCurve = new List<Curve>();

                    for (int i = 0; i < preppedCurve.Count - 1; i++)
                    {
                        loftCurve.Add(preppedCurve[i]);
                    }

                    // With loopback the appended copy is dropped in favour of a closed loft that
                    // wraps from the last curve to the first.
                    facet = Brep.CreateFromLoft(loftCurve, Point3d.Unset, Point3d.Unset, loftTypes[interpolationType], true);
                }

                Surface facetSurface = facet[0].Surfaces[0];

                // set facet surface domain u,v from 0 to 1
                Interval newFacetDom = new Interval(0.0, 1.0);
                facetSurface.SetDomain(0, newFacetDom);
                facetSurface.SetDomain(1, newFacetDom);

                // Equalized reads factors as u on the whole unit-domain surface, ignoring where
                // interior curves lie, so equal factor steps follow the surface parameter rather
                // than the curve positions.
                if (equalized == true)
                {
                    if (normalized == false)
                    {
                        double oldMin = 0.0;
                        double oldMax = preppedCurve.Count - 1;
                        double newMin = 0.0;
                        double newMax = 1.0;

                        for (int i = 0; i < factor.Count; i++)
                        {
                            // Non-normalized factors count curves, so they are divided by the last
                            // index; with 4 prepared curves, factor 1.5 becomes 0.5.
                            factor[i] = newMin + (factor[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    for (int i = 0; i < factor.Count; i++)
                    {
                        // Factors outside 0 to 1 clamp to the first or last curve, as when not
                        // equalized, instead of reading the surface beyond its ends.
                        Curve isoCrv = facetSurface.IsoCurve(1, Math.Min(Math.Max(factor[i], 0.0), 1.0));

                        tweens.Add(isoCrv);
                    }
                }

                // Without Equalized, factors are located by curve index and then placed in the u
                // span between the two curves they fall between.
                if (equalized == false)
                {
                    if (normalized == true)
                    {
                        double oldMin = 0.0;
                        double oldMax = 1.0;
                        double newMin = 0.0;
                        double newMax = preppedCurve.Count - 1;

                        for (int i = 0; i < factor.Count; i++)
                        {
                            // Normalized factors are scaled to curve index units; with 4 prepared
                            // curves, 0.5 becomes 1.5.
                            factor[i] = newMin + (factor[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    List<int> whichCurve = new List<int>();
                    List<double> whatWeight = new List<double>();

                    // Each factor becomes a pair index and a weight within that pair. For example,
                    // 2.5 gives pair 2 at weight 0.5. Values at or below 0 give pair 0 at 0, and
                    // values at or above the last index give the last pair at 1, so results never
                    // go past the end curves.
                    for (int i = 0; i < factor.Count; i++)
                    {
                        int sort1 = 0;
                        double sort2 = 0;

                        if (factor[i] <= 0.0)
                        {
                            sort1 = 0;
                            sort2 = 0.0;
                        }
                        else if (factor[i] >= preppedCurve.Count - 1)
                        {
                            sort1 = preppedCurve.Count - 2;
                            sort2 = 1.0;
                        }
                        else
                        {
                            sort1 = (int)Math.Floor(factor[i]);
                            // Only factors strictly between 0 and the last index reach here, so
                            // the remainder is the fractional part.
                            sort2 = factor[i] % 1.0;
                        }

                        whichCurve.Add(sort1);
                        whatWeight.Add(sort2);
                    }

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
                            // Dividing into 99 spans yields 100 points including both ends, and
                            // each is projected onto the surface for its u value.
                            double[] pointParams = preppedCurve[i].DivideByCount(getPointCount - 1, true, out pointsOnCurve);

                            for (int o = 0; o < pointsOnCurve.Length; o++)
                            {
                                facetSurface.ClosestPoint(pointsOnCurve[o], out double s1, out double s2);
                                addAVG.Add(s1);
                            }

                            List<double> s1Vals = new List<double>();
                            List<int> valCount = new List<int>();

                            // Values pool only under exact double equality, so u values differing
                            // in the last digit count separately.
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

                            // Sorting counts ascending moves the u values with them, so the last
                            // entry is a u with the highest count.
                            Array.Sort(countArray, s1ValArray);

                            curveParams.Add(s1ValArray[s1ValArray.Length - 1]);
                        }
                    }

                    // use curveParams to set the factors range

                    for (int i = 0; i < factor.Count; i++)
                    {
                        double oldMin = whichCurve[i];
                        double oldMax = whichCurve[i] + 1;
                        double newMin = curveParams[whichCurve[i]];
                        double newMax = curveParams[whichCurve[i] + 1];

                        // Only the weight is scaled into the pair's u span, since the index terms
                        // cancel; weight 0.5 between u 0.55 and 1.0 gives 0.55 + 0.5 * 0.45 =
                        // 0.775.
                        factor[i] = newMin + (whichCurve[i] + whatWeight[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);

                        // On the unit domain ParameterAt returns the same u, and the isocurve
                        // keeps u fixed while running along the lofted curves.
                        double iso1 = facetSurface.Domain(0).ParameterAt(factor[i]);
                        Curve isoCrv = facetSurface.IsoCurve(1, iso1);

                        tweens.Add(isoCrv);
                    }
                }
            }

            // Straight, non-equalized tweens use one straight loft per adjacent pair, so the
            // weight maps directly onto that pair's surface with no u sampling.
            if (interpolationType == 0 && equalized == false)
            {
                // The earlier normalized scaling sits inside the block that is skipped for this
                // case, so it is repeated here.
                if (normalized == true)
                {
                    double oldMin = 0.0;
                    double oldMax = 1.0;
                    double newMin = 0.0;
                    double newMax = preppedCurve.Count - 1;

                    for (int i = 0; i < factor.Count; i++)
                    {
                        factor[i] = newMin + (factor[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                    }
                }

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

                List<int> whichCurve = new List<int>();
                List<double> whatWeight = new List<double>();

                // Same split as the one-surface path: the pair index comes from the floor and the
                // weight from the remainder, with ends clamped to the first and last curves.
                for (int i = 0; i < factor.Count; i++)
                {
                    int sort1 = 0;
                    double sort2 = 0;

                    if (factor[i] <= 0.0)
                    {
                        sort1 = 0;
                        sort2 = 0.0;
                    }
                    else if (factor[i] >= preppedCurve.Count - 1)
                    {
                        sort1 = preppedCurve.Count - 2;
                        sort2 = 1.0;
                    }
                    else
                    {
                        sort1 = (int)Math.Floor(factor[i]);
                        sort2 = factor[i] % 1.0;
                    }

                    whichCurve.Add(sort1);
                    whatWeight.Add(sort2);
                }

                for (int i = 0; i < factor.Count; i++)
                {
                    // The weight runs over the chosen pair's u domain; weight 0 gives that pair's
                    // first curve and 1 its second.
                    double iso1 = facets[whichCurve[i]].Domain(0).ParameterAt(whatWeight[i]);
                    Curve isoCrv = facets[whichCurve[i]].IsoCurve(1, iso1);

                    tweens.Add(isoCrv);
                }
            }

            // if a curve is closable within the tolerance, move its end point to match its start point
            for (int i = 0; i < tweens.Count; i++)
            {
                // Tweens that are closable within twice the tolerance times the final multiplier
                // have their end moved onto the start; with tolerance 0.01 and one curve trimmed
                // once, that tolerance is 0.04.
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
                return Properties.Resources.PfTwnThruCrvsIcon;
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
                return new Guid("fd6b93fc-45ad-4ec9-9928-a871c3f0429c");
            }
        }
    }
}
