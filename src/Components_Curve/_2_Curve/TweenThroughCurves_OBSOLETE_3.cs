/*
 * Creates tween curves through an ordered set of curves at global factors, where the whole part of
 * a factor picks the curve pair and the fractional part gives the position between them. Factors
 * can be given in curve-index units or, when Normalized is set, scaled from 0..1 across the whole
 * set. Each factor is first split into a pair index and a local fraction. Every input curve is
 * then prepared: optionally rebuilt or refit, degree-2 pieces refit to degree 4, and closed curves
 * opened by a small trim. The curves are lofted either all at once (Normal, Tight, Uniform), where
 * each curve's u position is estimated by sampling, or pair by pair (Straight). One isocurve is
 * taken per factor. Tweens whose ends lie within the trim-based distance are closed again.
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
    /// Hidden Grasshopper component that returns exactly one tween curve for each input factor, in
    /// factor order.
    /// </summary>
    public class TweenThroughCurves_OBSOLETE_3 : GH_Component
    {
        public TweenThroughCurves_OBSOLETE_3()
          : base("Tween Through Curves", "TwnThruCrvs", "Tween through a set of curves.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to tween through", GH_ParamAccess.list);
            // A factor of k.f falls between curve k and curve k+1. Values below 0 or above the
            // last index are clamped to the first or last curve.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at index 0, Index number of last curve = Curve at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one curve to the next curve in the list is:" + Environment.NewLine + "Index number of a curve = the curve at that index, Index number of the next curve = the next curve in the list, factors between the curve index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween curve halfway between the curve at index 2 and the curve at index 3.", GH_ParamAccess.list, 0.5);
            // When true, factors are scaled from 0..1 to 0..(curve count - 1) before anything else
            // uses them.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Curve at C start, Factor 1.0 = Curve at C end)", GH_ParamAccess.item, false);
            // The value indexes the loft-type list built in SolveInstance, so the order here has
            // to match that list.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Straight" + Environment.NewLine + "1 = Normal" + Environment.NewLine + "2 = Tight" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            // A positive value is used as the Curve.Fit target degree. Zero or less leaves curves
            // unfitted.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine +
            "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
            // A positive value is the control point count passed to Curve.Rebuild, keeping each
            // curve's degree.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine +
            "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curve", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curvesList = new List<Curve>();
            // Defaults cover any missing optional inputs. Zero for refit and point sample means
            // those steps are skipped.
            DA.GetDataList(0, curvesList);
            List<double> factor = new List<double>();
            DA.GetDataList(1, factor);
            bool normalize = false;
            DA.GetData(2, ref normalize);
            int interpolation = 0;
            DA.GetData(3, ref interpolation);
            int refitInt = 0;
            DA.GetData(4, ref refitInt);
            int pointsInt = 0;
            DA.GetData(5, ref pointsInt);

            // Only exactly one curve is rejected with an error, and in that case nothing is
            // written to the output.
            if (curvesList.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
            }
            else
            {

                // An out-of-range interpolation would index past the loft-type list, so it is
                // reset to Straight.
                if (interpolation < 0 || interpolation > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                    interpolation = 0;
                }

                /////////////////////////////////////////////

                if (normalize)
                {
                    double mapFrom_0 = 0;
                    double mapFrom_1 = 1;
                    double mapTo_0 = 0;
                    // The factors are scaled in place from [0,1] to [0, n-1]. For example, with 4
                    // curves a factor of 0.5 becomes 1.5, halfway between curve 1 and curve 2.
                    double mapTo_1 = curvesList.Count - 1;

                    for (int i = 0; i < factor.Count; i++)
                    {
                        factor[i] = (mapTo_0 + ((factor[i] - mapFrom_0) * (mapTo_1 - mapTo_0) / (mapFrom_1 - mapFrom_0)));
                    }
                }
                
                /////////////////////////////////////////////

                List<Curve> curvesA_tweenCntList = new List<Curve>();
                // indexList and tsectionarray stay parallel to factor. They hold the pair index A
                // and the local fraction t inside that pair.
                List<int> indexList = new List<int>();
                List<double> tsectionarray = new List<double>();

                // Splits each factor. For example, 2.5 gives A=2 and t=0.5. A factor of 0 or below
                // gives A=0 and t=0. A factor at or above the last index gives A=n-2 and t=1,
                // which is the last curve.
                for (int i = 0; i < factor.Count; i++)
                {
                    int A = 0;
                    double t = 0.0;

                    if (factor[i] <= 0)
                    {
                        A = 0;
                        t = 0;
                    }
                    else if (factor[i] >= curvesList.Count - 1)
                    {
                        A = curvesList.Count - 2;
                        t = 1;
                    }
                    else
                    {
                        A = (int)Math.Floor(factor[i]);
                        // The % 1 operator leaves the fractional part, because the factor is
                        // positive in this branch.
                        t = factor[i] % 1;
                    }

                    indexList.Add(A);
                    tsectionarray.Add(t);

                }

                // This counter is shared by all curves and not reset between them. It sets the
                // trim length used to open closed curves and, later, the distance used to close
                // tweens again.
                int index = 1;

                /////////////////////////////////////////////
                //curves working with (modified for compatible closed curve tweening)
                List<Curve> workCurves = new List<Curve>();

                // Rebuild and then Fit are applied to curvesList in place. When one returns null,
                // the curve from before that step is kept.
                for (int i = 0; i < curvesList.Count; i++)
                {
                    if (pointsInt > 0)
                    {
                        curvesList[i] = curvesList[i].Rebuild(pointsInt, curvesList[i].Degree, false) ?? curvesList[i];
                    }

                    if (refitInt > 0)
                    {
                        curvesList[i] = curvesList[i].Fit(refitInt, DocumentTolerance(), DocumentAngleTolerance()) ?? curvesList[i];
                    }

                    Curve workCrv;

                    // Several segments mean a curve made of joined pieces. Those pieces are
                    // handled one by one and then joined back together.
                    Curve[] segments = curvesList[i].DuplicateSegments();

                    if (segments.Length > 1)
                    {

                        //hold curve info
                        Point3d startPt = curvesList[i].PointAtStart;
                        // The start point and domain are stored so the joined curve can be put
                        // back on the input's seam and parameter range.
                        Interval crvDom = curvesList[i].Domain;

                        //make sure curves are refit if they are newton degree 2 curves
                        for (int j = 0; j < segments.Length; j++)
                        {
                            {
                                if (segments[j].Degree == 2)
                                {
                                    // Degree-2 segments are replaced by degree-4 fits before they
                                    // are joined.
                                    segments[j] = segments[j].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                                }
                            }
                        }
                        
                        //join the segments back together
                        Curve[] joinedCurve = Curve.JoinCurves(segments);

                        //adjust to keep closed curve shape same
                        double crvT;
                        joinedCurve[0].ClosestPoint(startPt, out crvT);
                        // Putting the seam at the point closest to the original start keeps closed
                        // sections aligned start to start when lofted.
                        joinedCurve[0].ChangeClosedCurveSeam(crvT);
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

                    // Trims DocumentTolerance()*index of length from each end until the curve is
                    // open, growing index on each pass and stopping at 1000. For example, with
                    // tolerance 0.01 and index 3, 0.03 is removed from each end.
                    while (workCrv.IsClosed)
                    {
                        Point3d startPt = workCrv.PointAtLength(DocumentTolerance() * index);
                        Point3d endPt = workCrv.PointAtLength(workCrv.GetLength() - DocumentTolerance() * index);

                        double startFull;
                        workCrv.ClosestPoint(startPt, out startFull);
                        double endFull;
                        workCrv.ClosestPoint(endPt, out endFull);

                        Interval crvTrim = new Interval(startFull, endFull);
                        // The closest-point parameters can come back in reverse order.
                        // MakeIncreasing gives Trim an increasing interval.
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
                // Entries 0..3 are Straight, Normal, Tight and Uniform, matching the interpolation
                // input.
                loftLs.Add(LoftType.Straight);
                loftLs.Add(LoftType.Normal);
                loftLs.Add(LoftType.Tight);
                loftLs.Add(LoftType.Uniform);

                // Normal, Tight and Uniform use a single loft through every work curve.
                if (interpolation > 0)
                {

                    //create loft Brep for surface tweening
                    Brep[] loftBrep = Brep.CreateFromLoft(workCurves, Point3d.Unset, Point3d.Unset, loftLs[interpolation], false);
                    // The first surface of the loft is used, with both domains set to [0,1] so u
                    // values act as normalized positions.
                    Surface surface_0 = loftBrep[0].Surfaces[0];
                    Interval interval1 = new Interval(0, 1);
                    surface_0.SetDomain(0, interval1);
                    surface_0.SetDomain(1, interval1);

                    //get surface T mapped to work curves for Grasshopper factoring
                    //get largest join as guessed T 

                    List<double> clsTs = new List<double>();

                    // clsTs holds one u value per curve: 0 for the first, 1 for the last, and for
                    // each inner curve the most frequent u among 100 sampled closest points.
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
                            // Dividing into 99 segments with ends included gives 100 sample
                            // points.
                            double[] dividT = workCurves[i].DivideByCount(sample-1, true, out testPts);
                            
                            for (int j = 0; j < testPts.Length; j++)
                            {
                               double testU = 0;
                               double testV = 0;
                               // Only u is recorded, because u runs across the lofted sections.
                               surface_0.ClosestPoint(testPts[j], out testU, out testV);
                               sampleT.Add(testU);
                            }

                            // get counts, pick number
                            List<double> uniqueTs = new List<double>();
                            List<int> uniqueCounts = new List<int>();

                            // Counts repeats of each sampled u using exact double equality, in
                            // parallel value and count lists.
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
                            // Sorting counts ascending together with their u values leaves the
                            // most frequent u in the last slot.
                            Array.Sort(uniqueCntsArr, uniqueTsAray);

                            clsTs.Add(uniqueTsAray[uniqueTsAray.Length - 1]);

                        }
                    }

                    // mapFrom_1 - mapFrom_0 is always 1, so the local t is scaled onto the pair's
                    // u span [clsTs[A], clsTs[A+1]]. For example, with clsTs = {0, 0.3, 1}, A=1
                    // and t=0.5, the result is 0.65. factor[i] is overwritten with this surface u.
                    for (int i = 0; i < factor.Count; i++)
                    {
                        double mapFrom_0 = indexList[i];
                        double mapFrom_1 = (indexList[i] + 1);
                        double mapTo_0 = (clsTs[indexList[i]]);
                        double mapTo_1 = (clsTs[indexList[i] + 1]);
                        factor[i] = ((mapTo_0 + ((tsectionarray[i]) * (mapTo_1 - mapTo_0) / (mapFrom_1 - mapFrom_0))));

                        // On the [0,1] domain, ParameterAt returns the value unchanged.
                        double t = surface_0.Domain(0).ParameterAt((factor[i]));
                        // Direction 1 holds u at t, so the isocurve is the section at that u.
                        Curve curve_0 = surface_0.IsoCurve(1, t);
                        
                        curvesA_tweenCntList.Add(curve_0);
                    }
                }

                // Straight interpolation builds one surface for each consecutive pair, so
                // srflist[k] runs between curve k and curve k+1.
                if (interpolation == 0)
                {
                    // create single loft Brep for each surface and then grab uniform isocurve
                    List<Surface> srflist = new List<Surface>();
                    
                    for (int i = 0; i < workCurves.Count - 1; i++)
                    {
                        List<Curve> loftCrvs = new List<Curve>();
                        loftCrvs.Add(workCurves[i]);
                        loftCrvs.Add(workCurves[i + 1]);

                        // loftLs[0] is Straight because interpolation is 0 in this branch.
                        Brep[] loftBrep = Brep.CreateFromLoft(loftCrvs, Point3d.Unset, Point3d.Unset, loftLs[interpolation], false);
                        Surface surface_0 = loftBrep[0].Surfaces[0];

                        srflist.Add(surface_0);
                    }

                    for (int i = 0; i < factor.Count; i++)
                    {
                        // The local fraction is mapped into the pair surface's own u domain. For
                        // example, a domain of [0,4] with t=0.25 gives 1.
                        double t = srflist[indexList[i]].Domain(0).ParameterAt(tsectionarray[i]);
                        Curve curve_0 = srflist[indexList[i]].IsoCurve(1, t);

                        curvesA_tweenCntList.Add(curve_0);
                    }
                }

                // There is one tween per factor, so factor.Count is also the output count. Tweens
                // whose ends lie within twice the final trim length have their end moved onto
                // their start.
                for (int i = 0; i < factor.Count; i++)
                {
                    if (curvesA_tweenCntList[i].IsClosable((DocumentTolerance()) * (index * 2)))
                    {
                        curvesA_tweenCntList[i].SetEndPoint(curvesA_tweenCntList[i].PointAtLength(0));
                    }
                }
                /////////////////////////////////////////////
                DA.SetDataList(0, curvesA_tweenCntList);
            }
        }

        /// <summary>
        /// Component icon from the project's resources.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruCrvsIcon;
            }
        }
        /// <summary>
        /// Hidden keeps this component off the toolbar while it still loads in saved definitions.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        /// <summary>
        /// A constant id that Grasshopper uses to match saved instances to this class.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0855A8AE-0660-48DC-A366-ABA22DCCD364"); }
        }
    }
}
