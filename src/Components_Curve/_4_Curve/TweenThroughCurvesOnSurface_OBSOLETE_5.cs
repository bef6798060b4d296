/*
 * Tweens curves across a surface by working in the surface's parameter space. The surface is
 * reparameterized to the unit square, and each input curve's control points are moved to the (u,
 * v) of their closest surface point, giving flat curves at z = 0. The flat curves are lofted,
 * isocurves are taken from the loft at the requested factors, and their control points are
 * evaluated back on the surface. Before flattening, the input curves may be rebuilt or refit,
 * multi-segment curves are rejoined, and closed curves are trimmed open. The trim size reached
 * there sets the tolerance used later to close the tweens again, so the trimming must run before
 * that closing step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._4_Curve
{
    public class TweenThroughCurvesOnSurface_OBSOLETE_5 : GH_Component
    {
        public TweenThroughCurvesOnSurface_OBSOLETE_5() : base("Tween Through Curves On Surface", "TwnThruCrvsSrf", "Tween through a set of curves on a surface, if curves are not on the surface they will be pulled to it.", "Braravel", "Curve") { }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween curve on", GH_ParamAccess.item);
            // The factor list defaults to a single 0.5. With Normalized left at True, that is the
            // tween halfway between the first and last curve.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C start, 1.0 = Curve at C end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Curve at index 0, Index number of last curve = Curve at last index)" + Environment.NewLine + Environment.NewLine +
                                                            "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine +
                                                            "Index number of a curve = the curve at that index, " +
                                                            "Index number of the next curve = the next curve in the list, " +
                                                            "factors between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                                                            "For instance:" + Environment.NewLine +
                                                            "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input curve set", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // The default of 3 turns refit on by default and refits to degree 3. Point Sample
            // below defaults to 0, which leaves it off.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve on surface", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The curves are read straight into the list. They are replaced in place by rebuilt or
            // refit versions further down, and their count sets the factor ranges.
            List<Curve> ghCrvs = new List<Curve>(); DA.GetDataList(0, ghCrvs);
            // Without a valid surface the method returns early and the output is left unset.
            GH_Surface ghSrf = new GH_Surface(); if (!DA.GetData(1, ref ghSrf) || !ghSrf.IsValid) { return; }
            Surface srf = null; ghSrf.CastTo(out srf); DA.GetData(1, ref srf);
            List<double> factors = new List<double>(); DA.GetDataList(2, factors);
            Boolean factorNormalized = false; DA.GetData(3, ref factorNormalized);
            Boolean equalized = false; DA.GetData(4, ref equalized);
            Int32 iType = 0; DA.GetData(5, ref iType);
            Int32 refit = 0; DA.GetData(6, ref refit);
            Int32 pointSample = 0; DA.GetData(7, ref pointSample);

            List<NurbsCurve> tweens = new List<NurbsCurve>();

            // With exactly one curve there is nothing to tween between, so only an error is raised
            // and no output is written.
            if (ghCrvs.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {
                if (iType < 0 || iType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    iType = 0;
                }

                // The original domains are stored before any rebuild or trim changes them. The
                // output tweens get a domain from the smallest start to the largest end.
                List<double> domainT0s = new List<double>();
                List<double> domainT1s = new List<double>();
                for (int i = 0; i < ghCrvs.Count; i++)
                {
                    domainT0s.Add(ghCrvs[i].Domain.T0); domainT1s.Add(ghCrvs[i].Domain.T1);
                }

                //attempt to address overlaping seams by determining higher tolerance, then refitting curves to 1 degree, then back to original if not refit, then joining, and finally resetting domain.
                int toleranceMultiple = 1;
                List<Curve> toTween = new List<Curve>();
                for (int i = 0; i < ghCrvs.Count; i++)
                {
                    if (pointSample > 0)
                    {
                        // Rebuild makes a curve with pointSample control points at the curve's own
                        // degree. A null result keeps the previous curve.
                        ghCrvs[i] = ghCrvs[i].Rebuild(pointSample, ghCrvs[i].Degree, false) ?? ghCrvs[i];
                    }
                    if (refit > 0)
                    {
                        // Fit returns null when it fails. The null-coalescing keeps the unfitted
                        // curve in that case, so the list never holds null here.
                        ghCrvs[i] = ghCrvs[i].Fit(refit, DocumentTolerance(), DocumentAngleTolerance()) ?? ghCrvs[i];
                    }
                    Curve fitOpenCrv;

                    // More than one segment means a polycurve or polyline. Each segment is handled
                    // separately and then joined back into one curve.
                    Curve[] duplicated = ghCrvs[i].DuplicateSegments();
                    if (duplicated.Length > 1)
                    {
                        Point3d pnt = ghCrvs[i].PointAtStart;
                        Interval dom = ghCrvs[i].Domain;
                        for (int j = 0; j < duplicated.Length; j++)
                        {
                            // Degree-2 segments are refit to degree 4 before joining. Other
                            // degrees join as they are.
                            if (duplicated[j].Degree == 2)
                            {
                                duplicated[j] = duplicated[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }
                        Curve[] joined = Curve.JoinCurves(duplicated);
                        // Only the first joined curve is kept. Its seam is moved to the parameter
                        // nearest the original start point and its original domain is restored, so
                        // the start and parameter range match the input curve.
                        double pnt1; joined[0].ClosestPoint(pnt, out pnt1);
                        joined[0].ChangeClosedCurveSeam(pnt1);
                        joined[0].Domain = dom;
                        fitOpenCrv = joined[0];
                    }
                    else
                    {
                        // A single-segment degree-2 curve gets the same degree-4 refit as the
                        // segments above.
                        if (ghCrvs[i].Degree == 2)
                        {
                            fitOpenCrv = ghCrvs[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            fitOpenCrv = ghCrvs[i];
                        }
                    }

                    //make curves openish, on surface
                    while (fitOpenCrv.IsClosed)
                    {
                        // Each pass trims toleranceMultiple times the document tolerance off each
                        // end by arc length. For example, with a tolerance of 0.01, the first pass
                        // cuts 0.01 from both ends; if the curve still reads as closed, the next
                        // pass cuts 0.02 from the already trimmed curve.
                        Point3d pnt = fitOpenCrv.PointAtLength(DocumentTolerance() * toleranceMultiple);
                        Point3d pnt2 = fitOpenCrv.PointAtLength(fitOpenCrv.GetLength() - DocumentTolerance() * toleranceMultiple);
                        double param1; fitOpenCrv.ClosestPoint(pnt, out param1);
                        double param2; fitOpenCrv.ClosestPoint(pnt2, out param2);
                        // MakeIncreasing keeps the trim interval valid when the parameter found
                        // near the end is smaller than the one near the start.
                        Interval range = new Interval(param1, param2); range.MakeIncreasing();
                        fitOpenCrv = fitOpenCrv.Trim(range);
                        toleranceMultiple += 1;

                        // The counter stops at 1000 so a curve that keeps reporting closed cannot
                        // loop forever.
                        if (toleranceMultiple == 1000)
                        {
                            break;
                        }
                    }
                    toTween.Add(fitOpenCrv);
                }



                // Setting both surface directions to 0..1 makes every flattened curve lie in the
                // unit square. The change is made to srf itself, which is also the surface used to
                // lift the tweens back, so both steps share this parameterization.
                Interval toPlane = new Interval(0, 1);
                srf.SetDomain(0, toPlane);
                srf.SetDomain(1, toPlane);

                List<NurbsCurve> curves = new List<NurbsCurve>();

                //convert to plane
                for (int i = 0; i < toTween.Count; i++)
                {
                    // Only control points are mapped, not curve points. The flat curve is
                    // therefore an approximation of the curve's image in parameter space, built
                    // from the same weights and knots.
                    NurbsCurve nCrv = toTween[i].ToNurbsCurve();

                    List<Point3d> pts = new List<Point3d>();
                    List<double> weights = new List<double>();
                    List<double> knots = new List<double>();

                    for (int j = 0; j < nCrv.Points.Count; j++)
                    {
                        Point3d pt = nCrv.Points[j].Location;
                        double u= 0;
                        double v = 0;
                        // The closest point's u and v become the flat point's x and y. How far the
                        // curve sits off the surface is dropped, which is how off-surface curves
                        // are pulled onto it.
                        srf.ClosestPoint(pt, out u, out v);

                        Point3d planeUV = new Point3d(u, v, 0);

                        pts.Add(planeUV);

                        double w = nCrv.Points[j].Weight;
                        weights.Add(w);
                    }


                    for (int j = 0; j < nCrv.Knots.Count; j++)
                    {
                        double k = nCrv.Knots[j];
                        knots.Add(k);
                    }

                    // The curve is created with the same degree and control-point count as the
                    // source. Its control points and knot vector are then overwritten with the
                    // mapped points, the copied weights and the copied knots.
                    NurbsCurve planeCrv = NurbsCurve.Create(false, nCrv.Degree, pts);

                    for (int j = 0; j < planeCrv.Points.Count; j++)
                    {
                        planeCrv.Points[j] = new ControlPoint(pts[j], weights[j]);
                    }

                    for (int j = 0; j < planeCrv.Knots.Count; j++)
                    {
                        planeCrv.Knots[j] = knots[j];
                    }

                    curves.Add(planeCrv);
                }

                //create tweens on plane
                List<LoftType> lts = new List<LoftType>();
                // The list order matches the Interpolation Type input: index 0 is Straight, 1
                // Normal, 2 Tight and 3 Uniform.
                lts.Add(Rhino.Geometry.LoftType.Straight);
                lts.Add(Rhino.Geometry.LoftType.Normal);
                lts.Add(Rhino.Geometry.LoftType.Tight);
                lts.Add(Rhino.Geometry.LoftType.Uniform);

                //if interpolation is not straight, or straight and equalized, generate loft and flowalongsrf on loft
                if (iType > 0 || (iType == 0 && equalized))
                {
                    // One loft is made through all flat curves, and only the first face's surface
                    // is used. Its u direction runs across the sections, which is why tweens are
                    // read with IsoCurve(1, u), where u is held fixed.
                    Brep[] created = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, lts[iType], false); //this will crash due to abilty of curves to loft
                    Surface tweenSrf = created[0].Surfaces[0];

                    Interval toZeroOneDomain = new Interval(0, 1);
                    // With the loft on 0..1, a tween's u value doubles as a fraction of the way
                    // from the first section to the last.
                    tweenSrf.SetDomain(0, toZeroOneDomain);
                    tweenSrf.SetDomain(1, toZeroOneDomain);

                    //equalized true
                    if (equalized)
                    {
                        // Index-based factors are scaled to 0..1. For example, with 5 curves a
                        // factor of 2 maps to 2 / 4 = 0.5.
                        if (!factorNormalized)
                        {
                            double iDomT0 = 0;
                            double iDomT1 = ghCrvs.Count - 1;
                            double otherDomT0 = 0;
                            double otherDomT1 = 1;
                            for (int i = 0; i < factors.Count; i++)
                            {
                                factors[i] = otherDomT0 + (factors[i] - iDomT0) * (otherDomT1 - otherDomT0) / (iDomT1 - iDomT0);
                            }
                        }
                        for (int i = 0; i < factors.Count; i++)
                        {
                            // With equalized tweens the factor is used as the loft parameter
                            // directly, ignoring where the input curves sit on the loft. Factors
                            // outside 0..1 clamp to the first or last curve, as when not equalized.
                            Curve tween = tweenSrf.IsoCurve(1, Math.Min(Math.Max(factors[i], 0.0), 1.0));
                            NurbsCurve nTween = tween.ToNurbsCurve();
                            tweens.Add(nTween);
                        }
                    }
                    //equalized false
                    if (!equalized)
                    {
                        // Normalized factors are scaled up to the index range. For example, with 5
                        // curves a factor of 0.5 maps to 0.5 × 4 = 2.0.
                        if (factorNormalized)
                        {
                            double iDomT0 = 0;
                            double iDomT1 = 1;
                            double otherDomT0 = 0;
                            double otherDomT1 = ghCrvs.Count - 1;
                            for (int i = 0; i < factors.Count; i++)
                            {
                                factors[i] = otherDomT0 + (factors[i] - iDomT0) * (otherDomT1 - otherDomT0) / (iDomT1 - iDomT0);
                            }
                        }

                        List<int> indexes = new List<int>();
                        List<double> ts = new List<double>();
                        //come up with indexes and ts
                        for (int i = 0; i < factors.Count; i++)
                        {
                            int index = 0;
                            double t = 0;

                            // Each factor is split into a span index and a fraction within that
                            // span. A factor at or below 0 pins to the start of span 0, and a
                            // factor at or above the last index pins to the end of the last span.
                            if (factors[i] <= 0)
                            {
                                index = 0;
                                t = 0;
                            }
                            else if (factors[i] >= ghCrvs.Count - 1)
                            {
                                index = ghCrvs.Count - 2;
                                t = 1;
                            }
                            else
                            {
                                // For example, a factor of 2.5 gives index 2 and t = 0.5, which is
                                // halfway between curves 2 and 3.
                                index = (int)Math.Floor(factors[i]);
                                t = factors[i] % 1;
                            }
                            indexes.Add(index);
                            ts.Add(t);
                        }

                        //come up with factor tweenedOnCurveComponent
                        List<double> factorTweenedOnCurveComponent = new List<double>();
                        // Each input curve's position along the loft is found here. The first
                        // curve is fixed at u = 0 and the last at u = 1; each middle curve gets
                        // the u value measured below.
                        for (int i = 0; i < curves.Count; i++)
                        {
                            if (i == 0)
                            {
                                factorTweenedOnCurveComponent.Add(0);
                            }
                            else if (i == curves.Count - 1)
                            {
                                factorTweenedOnCurveComponent.Add(1);
                            }
                            else
                            {
                                List<double> pointsAsTs = new List<double>();
                                //based on flowalongsrfcomponent
                                //keep in mind these are on domain 0, 1
                                int pointCount = 100;
                                Point3d[] polyPoints = new Point3d[pointCount];
                                // Each middle curve is divided into 99 spans, which gives 100
                                // sample points including both ends.
                                double[] parameters = curves[i].DivideByCount(pointCount - 1, true, out polyPoints);

                                //calc ts
                                for (int j = 0; j < polyPoints.Length; j++)
                                {
                                    double u = 0;
                                    double v = 0;
                                    // The u of each sample's closest loft point estimates where
                                    // that curve lies along the loft.
                                    tweenSrf.ClosestPoint(polyPoints[j], out u, out v);
                                    pointsAsTs.Add(u);
                                }

                                //freq
                                List<double> uniquePointsAsTs = new List<double>();
                                List<int> uniquePointsAsTsFreq = new List<int>();

                                for (int j = 0; j < pointsAsTs.Count; j++)
                                {
                                    bool match = false;
                                    // The u values are counted by exact equality, so only values
                                    // that match exactly add to the same count.
                                    for (int k = 0; k < uniquePointsAsTs.Count; k++)
                                    {
                                        if (uniquePointsAsTs[k] == pointsAsTs[j])
                                        {
                                            uniquePointsAsTsFreq[k] += 1;
                                            match = true;
                                            break;
                                        }
                                    }

                                    if (!match)
                                    {
                                        uniquePointsAsTs.Add(pointsAsTs[j]);
                                        uniquePointsAsTsFreq.Add(1);
                                    }
                                }

                                double[] uniquePointsAsTsArray = uniquePointsAsTs.ToArray();
                                int[] uniquePointsAsTsFreqArray = uniquePointsAsTsFreq.ToArray();

                                // Array.Sort orders the counts ascending and moves the u values
                                // with them. The last entry is therefore the u value seen most
                                // often, and it is taken as the curve's loft position.
                                Array.Sort(uniquePointsAsTsFreqArray, uniquePointsAsTsArray);
                                factorTweenedOnCurveComponent.Add(uniquePointsAsTsArray[uniquePointsAsTsArray.Length - 1]);
                            }
                        }

                        for (int i = 0; i < factors.Count; i++)
                        {
                            double iDomT0 = indexes[i];
                            double iDomT1 = indexes[i] + 1; //since zero-based
                            // The span's fraction is mapped between the loft positions of its two
                            // curves. For example, with curve 2 at u = 0.4, curve 3 at u = 0.7 and
                            // t = 0.5, the result is 0.4 + 0.5 × 0.3 = 0.55. The divisor is always
                            // 1, because a span covers exactly one index.
                            double otherDomT0 = factorTweenedOnCurveComponent[indexes[i]];
                            double otherDomT1 = factorTweenedOnCurveComponent[indexes[i] + 1];

                            factors[i] = otherDomT0 + ts[i] * (otherDomT1 - otherDomT0) / (iDomT1 - iDomT0);

                            // The loft domain is 0..1, so ParameterAt returns the factor itself as
                            // the u of the tween isocurve.
                            double finalT = tweenSrf.Domain(0).ParameterAt(factors[i]);
                            Curve tween = tweenSrf.IsoCurve(1, finalT);
                            NurbsCurve nTween = tween.ToNurbsCurve();
                            tweens.Add(nTween);
                        }
                    }
                }
                //if interpolation is straight, use surfaces between the isocurves
                else
                {
                    // For Straight interpolation without equalizing, each neighboring pair of
                    // curves gets its own loft. A tween is then taken from the loft of its span.
                    List<int> indexes = new List<int>();
                    List<double> ts = new List<double>();

                    // This is the same scaling to the index range as in the equalized-false branch
                    // above.
                    if (factorNormalized)
                    {
                        double iDomT0 = 0;
                        double iDomT1 = 1;
                        double otherDomT0 = 0;
                        double otherDomT1 = ghCrvs.Count - 1;
                        for (int i = 0; i < factors.Count; i++)
                        {
                            factors[i] = otherDomT0 + (factors[i] - iDomT0) * (otherDomT1 - otherDomT0) / (iDomT1 - iDomT0);
                        }
                    }

                    //come up with indexes and ts
                    for (int i = 0; i < factors.Count; i++)
                    {
                        int index = 0;
                        double t = 0;

                        if (factors[i] <= 0)
                        {
                            index = 0;
                            t = 0;
                        }
                        else if (factors[i] >= ghCrvs.Count - 1)
                        {
                            index = ghCrvs.Count - 2;
                            t = 1;
                        }
                        else
                        {
                            index = (int)Math.Floor(factors[i]);
                            t = factors[i] % 1;
                        }
                        indexes.Add(index);
                        ts.Add(t);
                    }

                    List<Surface> tweenSrfs = new List<Surface>();
                    for (int i = 0; i < curves.Count - 1; i++)
                    {
                        List<Curve> crvPair = new List<Curve>();
                        crvPair.Add(curves[i]);
                        crvPair.Add(curves[i + 1]);
                        // Each pair is lofted on its own, so span i's surface runs from curve i to
                        // curve i + 1. The span index chosen above selects it directly.
                        Brep[] created = Brep.CreateFromLoft(crvPair, Point3d.Unset, Point3d.Unset, lts[iType], false);
                        Surface tweenSrf = created[0].Surfaces[0];
                        tweenSrfs.Add(tweenSrf);
                    }

                    for (int i = 0; i < factors.Count; i++)
                    {
                        // The span fraction is turned into that span surface's own u parameter.
                        // For example, t = 0.5 picks the middle of the span's u domain.
                        double finalT = tweenSrfs[indexes[i]].Domain(0).ParameterAt(ts[i]);
                        Curve tween = tweenSrfs[indexes[i]].IsoCurve(1, finalT);
                        NurbsCurve nTween = tween.ToNurbsCurve();
                        tweens.Add(nTween);
                    }
                }

                for (int i = 0; i < tweens.Count; i++)
                {
                    // The input curves were trimmed open, so tween ends can be up to about twice
                    // the trimmed length apart. Tweens with ends within twice the final multiple
                    // of the tolerance have their end moved onto their start, which closes them
                    // again.
                    if (tweens[i].IsClosable((DocumentTolerance() * (toleranceMultiple * 2))))
                    {
                        tweens[i].SetEndPoint(tweens[i].PointAtLength(0));
                    }
                }

                //putting the tweens off surface
                List<NurbsCurve> tweensOffSauce = new List<NurbsCurve>();

                for (int i = 0; i < tweens.Count; i++)
                {
                    List<Point3d> pts = new List<Point3d>();
                    List<double> weights = new List<double>();
                    List<double> knots = new List<double>();

                    for (int j = 0; j < tweens[i].Points.Count; j++)
                    {
                        Point3d pt = tweens[i].Points[j].Location;
                        // The flat control point's x and y are read as surface u and v, which
                        // lifts the point back onto the surface. The weights and knots carry over
                        // unchanged.
                        Point3d pt3d = srf.PointAt(pt.X, pt.Y);

                        pts.Add(pt3d);

                        double w = tweens[i].Points[j].Weight;
                        weights.Add(w);
                    }


                    for (int j = 0; j < tweens[i].Knots.Count; j++)
                    {
                        double k = tweens[i].Knots[j];
                        knots.Add(k);
                    }

                    // A NURBS curve has control points + degree − 1 knots, so the degree is found
                    // as knots − points + 1. For example, 10 points and 12 knots give degree 3.
                    int tweenDegree = knots.Count - pts.Count + 1;
                    NurbsCurve tweenOffSauce = NurbsCurve.Create(false, tweenDegree, pts);

                    for (int j = 0; j < tweenOffSauce.Points.Count; j++)
                    {
                        tweenOffSauce.Points[j] = new ControlPoint(pts[j], weights[j]);
                    }

                    for (int j = 0; j < tweenOffSauce.Knots.Count; j++)
                    {
                        tweenOffSauce.Knots[j] = knots[j];
                    }

                    // Every tween gets the same domain, running from the earliest input start to
                    // the latest input end.
                    tweenOffSauce.Domain = new Interval(domainT0s.Min(), domainT1s.Max());
                    tweensOffSauce.Add(tweenOffSauce);
                }

                DA.SetDataList(0, tweensOffSauce);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfTwnThruCrvsSrfIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        /// <summary>
        /// The GUID identifies the component in saved definitions, so changing it would stop
        /// existing files from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("7cefb80f-034b-4a7f-9af6-a55741ef9bc7"); }
        }
    }
}
