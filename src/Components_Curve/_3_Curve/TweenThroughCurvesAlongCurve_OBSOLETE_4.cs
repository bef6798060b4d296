/*
 * Places tween curves anywhere across an ordered set of curves by sweeping them along one or two
 * guide rails and cutting the sweep surface. Each factor is optionally scaled from 0–1 to the
 * range from 0 to the last index, then split into a pair index and a fraction before any geometry
 * is built. The curves are optionally rebuilt or refit, degree-2 geometry is refit to degree 4,
 * the sections are swept, and the surface is reparameterized to 0–1. Each section's u position
 * comes from the most frequent closest-point u of its samples, and each factor's fraction is
 * interpolated between the u values of its pair, giving one isocurve per factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing;

namespace Braravel.Components.Components_Curve._3_Curve
{
    /// <summary>
    /// <para>Tweens through a set of curves with input factors along a guide curve. 
    /// Optionally uses a second guide curve to sweep the set of curves.</para>
    /// </summary>
    public class TweenThroughCurvesAlongCurve_OBSOLETE_4 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughCurvesAlongCurve_OBSOLETE_4 class.
        /// </summary>
        public TweenThroughCurvesAlongCurve_OBSOLETE_4()
          : base("Tween Through Curves Along Curve", "TwnThruCrvsCrv",
              "Tween through a set of curves along a guide curve (or optionally along two guide curves).",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registration order sets the SolveInstance indexes: 0 curves, 1 guide 1, 2 guide 2, 3
        /// factors, 4 normalized, 5 refit degree, 6 point sample count.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves along guide curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from first Curve in C to last Curve in C)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
            // With Normalized on, the 0.5 default gives one tween halfway along the whole set, not
            // one per pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.list, .5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + System.Environment.NewLine +
                System.Environment.NewLine +
                "The tween factor range from one curve to the next curve in the list is:" + System.Environment.NewLine +
                "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, " +
                "factors between the curve index numbers will be the corresponding tweens." + System.Environment.NewLine +
                System.Environment.NewLine +
                "For instance:" + System.Environment.NewLine +
                "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + System.Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + System.Environment.NewLine +
                System.Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control" +
                " points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while" +
                " trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + System.Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + System.Environment.NewLine +
                System.Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control " +
                "points are recreated by equally dividing the curve by the input integer point count. Point Sample results in " +
                "looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);

            // Only Guide 2 is optional; the other non-curve inputs have registered defaults.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // One curve per factor, in factor order.
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve along curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> C = new List<Curve>();
            DA.GetDataList(0, C);

            GH_Curve GC1 = null;
            // A missing or invalid first guide ends the solve with no message and no output.
            if (!DA.GetData(1, ref GC1)) { return; }
            if (!GC1.IsValid) { return; }
            Curve guide1 = null;
            GC1.CastTo(out guide1);
            DA.GetData(1, ref guide1);

            GH_Curve GC2 = null;
            Curve guide2 = null;
            // Guide 2 is used only when connected; a supplied but invalid Guide 2 ends the solve
            // instead of falling back to a single rail.
            bool validInput = DA.GetData(2, ref GC2);
            if (validInput)
            {
                if (!DA.GetData(2, ref GC2)) { return; }
                if (!GC2.IsValid) { return; }
                GC2.CastTo(out guide2);
                DA.GetData(2, ref guide2);
            }
                       
            List<double> factors = new List<double>();
            DA.GetDataList(3, factors);

            // When unconnected this takes the registered default of true, not this initial false.
            bool normalize = false;
            DA.GetData(4, ref normalize);

            int nonZeroDegree = 0;
            DA.GetData(5, ref nonZeroDegree);

            int pointSample = 0;
            DA.GetData(6, ref pointSample);

            // A single curve reports an error and sets no output.
            if (C.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two " +
                    "curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {

                // Scales 0–1 onto 0 to C.Count − 1. Example: with 4 curves, factor 0.5 becomes
                // 1.5, between indices 1 and 2.
                if (normalize)
                {
                    double A = 0.0;
                    double B = 1.0;
                    double C_1 = 0.0;
                    double D = C.Count - 1;
                    for (int i = 0; i < factors.Count; i++)
                    {
                        factors[i] = C_1 + ((factors[i] - A) * (D - C_1)) / (B - A);
                    }
                }
                List<Curve> Tweens = new List<Curve>();
                List<int> factorIndex = new List<int>();
                List<double> factorRange = new List<double>();
                // Each factor becomes a pair index and a fraction within that pair. Factors at or
                // below 0 clamp to the first curve; those at or above the last index clamp to the
                // last curve. Example: 1.5 gives index 1, fraction 0.5; 5.2 with 4 curves gives
                // index 2, fraction 1.
                for (int i = 0; i < factors.Count; i++)
                {
                    int index = 0;
                    double range = 0.0;
                    if (factors[i] <= 0.0)
                    {
                        index = 0;
                        range = 0.0;
                    }
                    else if (factors[i] >= C.Count - 1)
                    {
                        index = C.Count - 2;
                        range = 1.0;
                    }
                    else
                    {
                        // Floor and % 1 agree here because the factor is strictly positive, so the
                        // fraction lies from 0 up to but not including 1.
                        index = (int)Math.Floor(factors[i]);
                        range = factors[i] % 1;
                    }
                    factorIndex.Add(index);
                    factorRange.Add(range);
                }

                List<Curve> Extended = new List<Curve>();
                for (int i = 0; i < C.Count; i++)
                {
                    // Rebuild precedes Fit, and either step returning null leaves the curve from
                    // the step before.
                    if (pointSample > 0)
                    {
                        C[i] = C[i].Rebuild(pointSample, C[i].Degree, false) ?? C[i];
                    }
                    if (nonZeroDegree > 0)
                    {
                        C[i] = C[i].Fit(nonZeroDegree, DocumentTolerance(), DocumentAngleTolerance()) ?? C[i];
                    }
                    Curve adjusted;
                    Curve[] segments = C[i].DuplicateSegments();
                    // Multi-segment curves have each degree-2 piece refit to degree 4, then are
                    // rejoined, keeping only the first joined curve.
                    if (segments.Length > 1)
                    {
                        Point3d start = C[i].PointAtStart;
                        Interval domain = C[i].Domain;
                        for (int j = 0; j < segments.Length; j++)
                        {
                            if (segments[j].Degree == 2)
                            {
                                segments[j] = segments[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }
                        Curve[] joined = Curve.JoinCurves(segments);
                        double param = 0.0;
                        // Moves a closed result's seam to the point nearest the original start and
                        // restores the original domain.
                        joined[0].ClosestPoint(start, out param);
                        joined[0].ChangeClosedCurveSeam(param);
                        joined[0].Domain = domain;
                        adjusted = joined[0];
                    }
                    else if (C[i].Degree == 2)
                    {
                        // Single-segment degree-2 curves are refit to degree 4; curves of other
                        // degrees are used as they are.
                        adjusted = C[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                    }
                    else
                    {
                        adjusted = C[i];
                    }
                    Extended.Add(adjusted);
                }
                Surface sweepSurface = null;
                if (guide2 != null)
                {
                    Brep[] o = new Brep[1];

                    // When exactly one rail is closed it is trimmed until open; each pass cuts
                    // tolerance × pass number from both ends of the current rail, for at most 999
                    // passes.
                    if (guide1.IsClosed && !guide2.IsClosed)
                    {
                        int loops = 1;
                        while (guide1.IsClosed)
                        {
                            Point3d begin = guide1.PointAtLength(DocumentTolerance() * loops);
                            Point3d end = guide1.PointAtLength(guide1.GetLength() - DocumentTolerance() * loops);
                            double paramA;
                            guide1.ClosestPoint(begin, out paramA);
                            double paramB;
                            guide1.ClosestPoint(end, out paramB);
                            Interval interval = new Interval(paramA, paramB);
                            interval.MakeIncreasing();
                            guide1 = guide1.Trim(interval);
                            loops ++;
                            if (loops == 1000) { break; }
                        }
                    }
                    if (guide2.IsClosed && !guide1.IsClosed)
                    {
                        int loops = 1;
                        while (guide2.IsClosed)
                        {
                            Point3d begin = guide2.PointAtLength(DocumentTolerance() * loops);
                            Point3d end = guide2.PointAtLength(guide2.GetLength() - DocumentTolerance() * loops);
                            double paramA;
                            guide2.ClosestPoint(begin, out paramA);
                            double paramB;
                            guide2.ClosestPoint(end, out paramB);
                            Interval interval = new Interval(paramA, paramB);
                            interval.MakeIncreasing();
                            guide2 = guide2.Trim(interval);
                            loops ++;
                            if (loops == 1000) { break; }
                        }
                    }
                    
                    // A null or empty sweep reports "Sweep failed." and leaves the output unset.
                    o = Brep.CreateFromSweep(guide1, guide2, Extended, true, DocumentTolerance());
                    if (o == null || o.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    // Only the first surface of the first brep is used from here on.
                    sweepSurface = o[0].Surfaces[0];
                }
                else
                {
                    Brep[] o = Brep.CreateFromSweep(guide1, Extended, true, DocumentTolerance());
                    if (o == null || o.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Sweep failed."); return; }
                    sweepSurface = o[0].Surfaces[0];
                }

                // Reparameterizing to 0–1 puts the first section at u 0 and the last at u 1, and
                // makes the later ParameterAt call return its argument.
                Interval newdomain = new Interval(0.0, 1.0);
                sweepSurface.SetDomain(0, newdomain);
                sweepSurface.SetDomain(1, newdomain);

                List<double> edgeParams = new List<double>();

                // edgeParams maps each section index to its u on the surface; inner sections are
                // measured, and the two end sections are fixed.
                for (int i = 0; i < Extended.Count; i++)
                {
                    if (i == 0)
                    {
                        edgeParams.Add(0.0);
                    }
                    else if (i == Extended.Count - 1)
                    {
                        edgeParams.Add(1.0);
                    }
                    else
                    {
                        List<double> Match = new List<double>();
                        int matchSamples = 100;
                        Point3d[] sampledMatch = new Point3d[matchSamples];
                        // 99 divisions with ends included give 100 points, whose closest points on
                        // the surface supply candidate u values.
                        double[] matchParams = Extended[i].DivideByCount(matchSamples - 1, true, out sampledMatch);
                        for (int j = 0; j < sampledMatch.Length; j++)
                        {
                            double surfaceU;
                            double surfaceV;
                            sweepSurface.ClosestPoint(sampledMatch[j], out surfaceU, out surfaceV);
                            Match.Add(surfaceU);
                        }
                        // Exact-value tally of those u values; the value with the most hits stands
                        // for the section's position.
                        List<double> NoRepeatMatch = new List<double>();
                        List<int> NoRepeatMatchCount = new List<int>();
                        for (int j = 0; j < Match.Count; j++)
                        {
                            bool repeat = false;
                            for (int k = 0; k < NoRepeatMatch.Count; k++)
                            {
                                if (NoRepeatMatch[k] == Match[j])
                                {
                                    NoRepeatMatchCount[k]++;
                                    repeat = true;
                                    break;
                                }
                            }
                            if (!repeat)
                            {
                                NoRepeatMatch.Add(Match[j]);
                                NoRepeatMatchCount.Add(1);
                            }
                        }

                        double[] edgeparam = NoRepeatMatch.ToArray();
                        int[] count = NoRepeatMatchCount.ToArray();

                        // Ascending sort by count moves the most frequent u to the last slot.
                        Array.Sort(count, edgeparam);
                        edgeParams.Add(edgeparam[edgeparam.Length - 1]);
                    }
                }

                // Interpolates within the factor's pair. B − A is always 1, so this is
                // edgeParams[index] plus the fraction times the pair's u span. Example: edgeParams
                // 0, 0.3, 0.8, 1 with index 1 and fraction 0.5 give u 0.55.
                for (int i = 0; i < factors.Count; i++)
                {
                    double A = factorIndex[i];
                    double B = factorIndex[i] + 1;
                    double C_1 = edgeParams[factorIndex[i]];
                    double D = edgeParams[factorIndex[i] + 1];
                    factors[i] = C_1 + (factorRange[i] * (D - C_1)) / (B - A);
                    double surfaceParam = sweepSurface.Domain(0).ParameterAt(factors[i]);
                    // Direction 1 keeps u fixed, so the result is an isocurve across the sweep at
                    // that u.
                    Curve Tween = sweepSurface.IsoCurve(1, surfaceParam);

                    Tweens.Add(Tween);
                }   

                DA.SetDataList(0, Tweens);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruCrvsCrvIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar panels.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // The GUID identifies this component in saved definitions; changing it stops existing
            // files from finding it.
            get { return new Guid("6977d550-fb9d-4a5a-8687-55c978429012"); }
        }
    }
}
