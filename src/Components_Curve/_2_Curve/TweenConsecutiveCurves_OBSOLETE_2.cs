/*
 * Builds tween curves between each consecutive pair of input curves by lofting them and taking
 * isocurves of the loft surface. SolveInstance prepares every input curve in turn: it optionally
 * rebuilds or refits it, refits degree-2 pieces to degree 4, and opens closed curves with a small
 * trim. The prepared list is lofted in one of two ways. For Normal, Tight or Uniform
 * interpolation, one surface is lofted through all the curves, and each curve's position along it
 * is estimated from sampled points. For Straight interpolation, a separate two-curve loft is built
 * for each pair. The shared trim counter `index` later sets how wide a gap counts as closable when
 * the tweens are closed again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Hidden Grasshopper component: one output list holds, for each consecutive curve pair, one
    /// tween per factor.
    /// </summary>
    public class TweenConsecutiveCurves_OBSOLETE_2 : GH_Component
    {
        public TweenConsecutiveCurves_OBSOLETE_2()
          : base("Tween Consecutive Curves", "TwnConCrvs", "Tween consecutively between a set of curves.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to tween between", GH_ParamAccess.list);
            // A list input. Every factor is applied to every consecutive pair, so n curves and f
            // factors give (n-1)*f tweens.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list, 0.5);
            // The value is used directly as an index into the loft-type list built in
            // SolveInstance, so the order 0..3 must match that list.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // A positive value is passed to Curve.Fit as the target degree. Zero or less skips the
            // step.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine +
            "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            // A positive value is passed to Curve.Rebuild as the control point count. The curve
            // keeps its current degree.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
            "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curvesList = new List<Curve>();
            // The inputs are read into locals with defaults already set. A missing optional
            // integer therefore stays 0, which turns its step off.
            DA.GetDataList(0, curvesList);
            List<double> factor = new List<double>();
            DA.GetDataList(1, factor);
            int interpolation = 0;
            DA.GetData(2, ref interpolation);
            int refitInt = 0;
            DA.GetData(3, ref refitInt);
            int pointsInt = 0;
            DA.GetData(4, ref pointsInt);

            // Only a count of exactly one stops the solve with an error. The output list is then
            // never set.
            if (curvesList.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {

                // Values outside 0..3 would index past the loft-type list, so they fall back to
                // Straight (0).
                if (interpolation < 0 || interpolation > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    interpolation = 0;
                }

                /////////////////////////////////////////////

                List<Curve> tweenCurves = new List<Curve>();

                //curves working with (modified for compatible closed curve tweening)
                int index = 1;
                // Holds the prepared curves in input order. The `index` counter declared just
                // above is not reset between curves, so each closed curve is trimmed using the
                // count reached by the earlier ones.
                List<Curve> workCurves = new List<Curve>();

                for (int i = 0; i < curvesList.Count; i++)
                {

                    // Rebuild runs before Fit, so when both inputs are set the refit works on the
                    // rebuilt curve. A null result keeps the previous curve.
                    if (pointsInt > 0)
                    {
                        curvesList[i] = curvesList[i].Rebuild(pointsInt, curvesList[i].Degree, false) ?? curvesList[i];
                    }

                    if (refitInt > 0)
                    {
                        // Fits to degree refitInt within the document tolerances. A null result
                        // keeps the unfitted curve.
                        curvesList[i] = curvesList[i].Fit(refitInt, DocumentTolerance(), DocumentAngleTolerance()) ?? curvesList[i];
                    }

                    Curve workCrv;

                    // A curve made of several pieces gives more than one segment here and is
                    // rebuilt piece by piece. A single curve takes the else branch.
                    Curve[] segments = curvesList[i].DuplicateSegments();

                    if (segments.Length > 1)
                    {

                        //hold curve info
                        Point3d startPt = curvesList[i].PointAtStart;
                        // The start point and domain are saved before joining so the joined curve
                        // can get back its seam position and parameter range.
                        Interval crvDom = curvesList[i].Domain;

                        //make sure curves are refit if they are newton degree 2 curves
                        for (int j = 0; j < segments.Length; j++)
                        {
                            {
                                if (segments[j].Degree == 2)
                                {
                                    // Each degree-2 segment is replaced by a degree-4 fit before
                                    // the segments are joined again.
                                    segments[j] = segments[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                                }
                            }
                        }

                        //join the segments back together
                        Curve[] joinedCurve = Curve.JoinCurves(segments);

                        //adjust to keep closed curve shape same and direction the same
                        double crvT;
                        // Moving the seam to the parameter nearest the saved start keeps a closed
                        // curve starting where the input did. Lofted curves then line up start to
                        // start.
                        joinedCurve[0].ClosestPoint(startPt, out crvT);
                        joinedCurve[0].ChangeClosedCurveSeam(crvT);
                        // Restoring the original domain keeps the joined curve's parameters in the
                        // input's range.
                        joinedCurve[0].Domain = crvDom;

                        workCrv = joinedCurve[0];

                    }
                    else
                    {
                        //make sure curves are refit if they are newton degree 2 curves
                        if (curvesList[i].Degree == 2)
                        {
                            // A single-piece degree-2 curve is fitted to degree 4, the same as the
                            // segments above.
                            workCrv = curvesList[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        }
                        else
                        {
                            workCrv = curvesList[i];
                        }
                    }

                    // A closed curve is opened by trimming DocumentTolerance()*index of length off
                    // each end. For example, with tolerance 0.01 and index 1, 0.01 is cut from
                    // each end, leaving a 0.02 gap. If the result is still closed, index grows and
                    // a wider cut is tried. The loop stops at index 1000.
                    while (workCrv.IsClosed)
                    {
                        Point3d startPt = workCrv.PointAtLength(DocumentTolerance() * index);
                        Point3d endPt = workCrv.PointAtLength(workCrv.GetLength() - DocumentTolerance() * index);

                        double startFull;
                        workCrv.ClosestPoint(startPt, out startFull);
                        double endFull;
                        workCrv.ClosestPoint(endPt, out endFull);

                        // The closest-point parameters may come back in reverse order.
                        // MakeIncreasing makes sure Trim gets an increasing interval.
                        Interval crvTrim = new Interval(startFull, endFull);
                        crvTrim.MakeIncreasing();

                        workCrv = workCrv.Trim(crvTrim);
                        index++;
                        if (index == 1000)
                        {
                            break;
                        }
                    }

                    workCurves.Add(workCrv);
                }

                // build seleciton list for Brep lofts
                List<LoftType> loftLs = new List<LoftType>();
                // The list order Straight, Normal, Tight, Uniform matches interpolation values 0,
                // 1, 2 and 3.
                loftLs.Add(LoftType.Straight);
                loftLs.Add(LoftType.Normal);
                loftLs.Add(LoftType.Tight);
                loftLs.Add(LoftType.Uniform);

                // Normal, Tight and Uniform loft all the curves together, so each tween is shaped
                // by the whole set.
                if (interpolation > 0)
                {

                    //create loft Brep for surface tweening
                    Brep[] loftBrep = Brep.CreateFromLoft(workCurves, Point3d.Unset, Point3d.Unset, loftLs[interpolation], false);
                    // Only the first surface of the first loft result is used. Both domains are
                    // set to [0,1], so u values can be used directly as normalized positions.
                    Surface surface_0 = loftBrep[0].Surfaces[0];
                    Interval interval1 = new Interval(0, 1);
                    surface_0.SetDomain(0, interval1);
                    surface_0.SetDomain(1, interval1);

                    //get surface T mapped to work curves for Grasshopper factoring
                    //get largest join as guessed T 

                    List<double> clsTs = new List<double>();

                    // clsTs gets one u value per work curve. The first curve is fixed at 0 and the
                    // last at 1. Each inner curve takes the u value seen most often among its
                    // sample points.
                    for (int i = 0; i < workCurves.Count; i++)
                    {
                        if (i == 0)
                        {
                            clsTs.Add(0);
                        }
                        
                        else if (i == workCurves.Count - 1)
                        {
                            clsTs.Add(1);
                        }
                        else
                        {
                            // sample T's from curve and get joins count
                            List<double> sampleT = new List<double>();

                            //get include point sample
                            int sample = 100;
                            Point3d[] testPts = new Point3d[sample];
                            // DivideByCount with 99 segments and ends included gives 100 points on
                            // the curve.
                            double[] dividT = workCurves[i].DivideByCount(sample-1, true, out testPts);
                            
                            for (int j = 0; j < testPts.Length; j++)
                            {
                               double testU = 0;
                               double testV = 0;
                               // Only the u of each closest surface point is kept. It stands for
                               // where along the loft this curve lies.
                               surface_0.ClosestPoint(testPts[j], out testU, out testV);
                               sampleT.Add(testU);
                            }

                            // get counts, pick number
                            List<double> uniqueTs = new List<double>();
                            List<int> uniqueCounts = new List<int>();

                            // Builds a histogram of the sampled u values, using exact double
                            // equality, into parallel lists of values and counts.
                            for (int j = 0; j < sampleT.Count; j++)
                            {
                                bool exists = false;

                                for (int k = 0; k < uniqueTs.Count; k++)
                                {
                                    if (uniqueTs[k] == sampleT[j])
                                    {
                                        uniqueCounts[k] += 1;
                                        exists = true;
                                        break;
                                    }
                                }

                                if (!exists)
                                {
                                    uniqueTs.Add(sampleT[j]);
                                    uniqueCounts.Add(1);
                                }
                            }

                            double[] uniqueTsAray = uniqueTs.ToArray();
                            int[] uniqueCntsArr = uniqueCounts.ToArray();
                            // Array.Sort orders the counts ascending and moves the u values with
                            // them. The last element is therefore the most frequent u.
                            Array.Sort(uniqueCntsArr, uniqueTsAray);

                            clsTs.Add(uniqueTsAray[uniqueTsAray.Length - 1]);

                        }
                    }

                    // The outer loop runs over pairs and the inner loop over factors. Output is
                    // grouped by pair, with factors in input order inside each group.
                    for (int i = 0; i < workCurves.Count - 1; i++)
                    {

                            for (int j = 0; j < factor.Count; j++)
                            {
                                double mapFrom_0 = 0;
                                double mapFrom_1 = 1;
                                double mapTo_0 = (clsTs[i]);
                                double mapTo_1 = (clsTs[i + 1]);
                                double uFactor = factor[j];
                                // Remaps the factor from [0,1] onto this pair's u span. For
                                // example, with clsTs = {0, 0.4, 1} and factor 0.5, pair 0 gives
                                // 0.2 and pair 1 gives 0.7.
                                uFactor = ((mapTo_0 + ((factor[j] - mapFrom_0) * (mapTo_1 - mapTo_0) / (mapFrom_1 - mapFrom_0))));
                                
                                // The domain is [0,1], so ParameterAt returns the same value.
                                double t = surface_0.Domain(0).ParameterAt((uFactor));
                                // IsoCurve with direction 1 holds u at t and runs along v, which
                                // gives the section curve at that u.
                                Curve curve_0 = surface_0.IsoCurve(1, t);
                                
                                tweenCurves.Add(curve_0);
                            }
                        
                    }
                }

                // Straight interpolation lofts each pair on its own, so every tween depends only
                // on its two neighbouring curves.
                if (interpolation == 0)
                {
                    // create single loft Brep for each surface and then grab uniform isocurve
                    List<Surface> srflist = new List<Surface>();

                    for (int i = 0; i < workCurves.Count - 1; i++)
                    {
                        List<Curve> loftCrvs = new List<Curve>();
                        loftCrvs.Add(workCurves[i]);
                        loftCrvs.Add(workCurves[i + 1]);

                        // loftLs[interpolation] is Straight here because interpolation is 0.
                        Brep[] loftBrep = Brep.CreateFromLoft(loftCrvs, Point3d.Unset, Point3d.Unset, loftLs[interpolation], false);
                        Surface surface_0 = loftBrep[0].Surfaces[0];

                        srflist.Add(surface_0);
                    }

                    for (int i = 0; i < srflist.Count; i++)
                    {
                        for (int j = 0; j < factor.Count; j++)
                        {
                            // These surfaces keep their loft domains, so ParameterAt maps the
                            // normalized factor into that domain. For example, a domain of [2,5]
                            // with factor 0.5 gives 3.5.
                            double t = srflist[i].Domain(0).ParameterAt(factor[j]);
                            Curve curve_0 = srflist[i].IsoCurve(1, t);

                            tweenCurves.Add(curve_0);
                        }
                    }
                }

                // Tweens whose ends lie within twice the final trim distance are closed again.
                // This closes the gap left by opening closed inputs.
                for (int i = 0; i < tweenCurves.Count; i++)
                {
                    if (tweenCurves[i].IsClosable((DocumentTolerance()) * (index * 2)))
                    {
                        // Moves the end point onto the start point to close the curve.
                        tweenCurves[i].SetEndPoint(tweenCurves[i].PointAtLength(0));
                    }
                }

                /////////////////////////////////////////////
                DA.SetDataList(0, tweenCurves);
            }
        }

        /// <summary>
        /// Icon shown for the component, taken from the project's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConCrvsIcon;
            }
        }

        /// <summary>
        /// Hidden keeps this component off the toolbar while still letting it load in existing
        /// definitions.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// A fixed id that saved Grasshopper files use to find this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("8AA6EE9E-B83D-45CE-9856-5FD4C63992CF"); }
        }
    }
}
