/*
 * Produces tween curves between each consecutive pair of input curves by lofting a surface and
 * extracting isocurves across it at the given factors. SolveInstance reads the curves, factors and
 * matching settings, optionally rebuilds or refits each curve, refits quadratic parts at degree 4,
 * and opens closed curves by trimming a short piece at their seam. Interpolation type 0 lofts each
 * pair separately with a straight loft. Types 1 to 3 loft all curves at once and map each pair's
 * factors onto the stretch of surface between that pair. Tweens that nearly close are snapped
 * shut, and all of them get the combined domain of the inputs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;


namespace Braravel.Components.Components_Curve._2_Curve
{
    /// <summary>
    /// Component with hidden exposure; its work happens in SolveInstance, which outputs a list of
    /// tweens.
    /// </summary>
    public class TweenConsecutiveCurves_OBSOLETE_3 : GH_Component
    {
        public TweenConsecutiveCurves_OBSOLETE_3()
            : base("Tween Consecutive Curves", "TwnConCrvs", "Tween consecutively between a set of curves.", "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves to tween between", GH_ParamAccess.list);
            // Every factor is applied to every consecutive pair, so n curves and k factors give (n
            // − 1) × k tweens.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Curve at C, 1.0 = Curve at C +1)", GH_ParamAccess.list, 0.5);
            // The value is used as an index into the loft type list built later.
            pManager.AddIntegerParameter("Interpolation Type", "I",
                "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
                "0 = Straight" + Environment.NewLine +
                "1 = Normal" + Environment.NewLine +
                "2 = Tight" + Environment.NewLine +
                "3 = Uniform",
                GH_ParamAccess.item, 0);
            // Unlike the sampling step, refit here applies to curves of any degree when enabled.
            pManager.AddIntegerParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" +
                Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.",
                GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Point Sample", "P",
                "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
                Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Tween", "T", "Resulting tween curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Collect input data from GH
            List<Curve> crvIn = new List<Curve>();
            DA.GetDataList(0, crvIn);
            List<double> tIn = new List<double>();
            DA.GetDataList(1, tIn);
            int interpTypeIn = new int();
            DA.GetData(2, ref interpTypeIn);
            int refitDegreeIn = new int();
            DA.GetData(3, ref refitDegreeIn);
            int sampleSizeIn = new int();
            DA.GetData(4, ref sampleSizeIn);

            List<Curve> consecutiveBoundary = new List<Curve>();

            //Check for errors on input data
            if (crvIn.Count == 1)
            {
                // Exactly one curve is rejected, and nothing is output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Curves requires atleast two curves. Tweens will be null in lists containing only one curve.");
                return;
            }
            else if (interpTypeIn < 0 || interpTypeIn > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Straight interpolation will be used because the current interpolation value is not in this range.");
                // An out-of-range type falls back to 0, the pairwise straight loft.
                interpTypeIn = 0;
            }

            //Get curve domains
            List<double> startDomainCnt = new List<double>();
            // Domains are recorded before reshaping, so the output domain reflects the curves as
            // supplied.
            List<double> endDomainCnt = new List<double>();
            for (int i = 0; i < crvIn.Count; i++)
            {
                startDomainCnt.Add(crvIn[i].Domain.T0);
                endDomainCnt.Add(crvIn[i].Domain.T1);
            }

            //Match option checks
            int offsetFactor = 1;
            List<Curve> equalCrvsList = new List<Curve>();
            for (int i = 0; i < crvIn.Count; i++)
            {
                if (sampleSizeIn > 0)
                {
                    //Match function boolean for curve read
                    crvIn[i] = crvIn[i].Rebuild(sampleSizeIn, crvIn[i].Degree, false) ?? crvIn[i];
                }

                if (refitDegreeIn > 0)
                {
                    crvIn[i] = crvIn[i].Fit(refitDegreeIn, Grasshopper.Kernel.GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? crvIn[i];
                }

                Curve tempCrvL;
                // A multi-segment curve has its quadratic segments refit at degree 4. It is then
                // rejoined, its seam is moved back to the original start, and its original domain
                // is restored.
                Curve[] splitCrv = crvIn[i].DuplicateSegments();
                if (splitCrv.Length > 1)
                {
                    Point3d startPt = crvIn[i].PointAtStart;
                    Interval startDomain = crvIn[i].Domain;
                    for (int p = 0; p < splitCrv.Length; p++)
                    {
                        if (splitCrv[p].Degree == 2)
                        {
                            splitCrv[p] = splitCrv[p].Fit(4, Grasshopper.Kernel.GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                        }
                    }
                    Curve[] joinedCrv = Curve.JoinCurves(splitCrv);

                    double startParm;
                    joinedCrv[0].ClosestPoint(startPt, out startParm);
                    joinedCrv[0].ChangeClosedCurveSeam(startParm);
                    joinedCrv[0].Domain = startDomain;

                    tempCrvL = joinedCrv[0];
                }
                else if (crvIn[i].Degree == 2)
                {
                    // A single-span quadratic curve is also refit at degree 4.
                    tempCrvL = crvIn[i].Fit(4, Grasshopper.Kernel.GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                }
                else
                {
                    tempCrvL = crvIn[i];
                }

                //Seam checking algorithm
                while (tempCrvL.IsClosed == true)
                {
                    // offsetFactor is shared by all curves and never reset, so each closed curve
                    // is trimmed by a longer piece than the one before. The first trim removes one
                    // document tolerance at each side of the seam, the next one two tolerances,
                    // and so on.
                    Point3d startPtCheck = tempCrvL.PointAtLength(Grasshopper.Kernel.GH_Component.DocumentTolerance() * offsetFactor);
                    Point3d endPtCheck = tempCrvL.PointAtLength(tempCrvL.GetLength() - Grasshopper.Kernel.GH_Component.DocumentTolerance() * offsetFactor);

                    double startPtParm;
                    tempCrvL.ClosestPoint(startPtCheck, out startPtParm);
                    double endPtParm;
                    tempCrvL.ClosestPoint(endPtCheck, out endPtParm);

                    // The curve is trimmed to the span between the two nearby points, which
                    // removes the seam piece; MakeIncreasing handles an end parameter that is
                    // smaller than the start parameter.
                    Interval seamInterval = new Interval(startPtParm, endPtParm);
                    seamInterval.MakeIncreasing();

                    tempCrvL = tempCrvL.Trim(seamInterval);

                    offsetFactor += 1;
                    // The loop ends after 1000 increments even if the curve still reports as
                    // closed.
                    if (offsetFactor == 1000)
                    {
                        break;
                    }
                }
                consecutiveBoundary.Add(tempCrvL);
            }

            //Create loft
            List<LoftType> loftTypes = new List<LoftType>();
            // The list order matches interpTypeIn: 0 Straight, 1 Normal, 2 Tight, 3 Uniform.
            loftTypes.Add(LoftType.Straight);
            loftTypes.Add(LoftType.Normal);
            loftTypes.Add(LoftType.Tight);
            loftTypes.Add(LoftType.Uniform);

            List<Curve> tweens = new List<Curve>();
            if (interpTypeIn > 0)
            {
                // One loft runs through all boundary curves, so its shape reflects the chosen
                // interpolation across the whole set.
                Brep[] sweepTween = Brep.CreateFromLoft(consecutiveBoundary, Point3d.Unset, Point3d.Unset, loftTypes[interpTypeIn], false);
                Surface sweepSrf = sweepTween[0].Surfaces[0];

                // Both surface directions get the unit domain, so u values can be compared
                // directly with tween factors.
                Interval loftDomain = new Interval(0, 1);
                sweepSrf.SetDomain(0, loftDomain);
                sweepSrf.SetDomain(1, loftDomain);

                //Build surface tween line, based on point sampling from guide curve parameter to the surface line index
                List<double> guideMatch = new List<double>();
                for (int i = 0; i < consecutiveBoundary.Count; i++)
                {
                    // The first boundary sits at u = 0 and the last at u = 1; interior boundaries
                    // are located by sampling.
                    if (i == 0)
                    {
                        guideMatch.Add(0);
                    }
                    else if (i == (consecutiveBoundary.Count - 1))
                    {
                        guideMatch.Add(1);
                    }
                    else
                    {
                        List<double> ptParmSrf = new List<double>();
                        int ptSrfCount = 100;
                        Point3d[] ptDivSrf = new Point3d[ptSrfCount];

                        //Surface
                        double[] ptParmD = consecutiveBoundary[i].DivideByCount(ptSrfCount - 1, true, out ptDivSrf);
                        for (int p = 0; p < ptDivSrf.Length; p++)
                        {
                            double ptParmU_Srf = 0.0;
                            double ptParmV_Srf = 0.0;
                            // Only the u parameter of each closest surface point is kept as the
                            // candidate location of the boundary.
                            sweepSrf.ClosestPoint(ptDivSrf[p], out ptParmU_Srf, out ptParmV_Srf);
                            ptParmSrf.Add(ptParmU_Srf);
                        }

                        List<double> flipParmsSrf = new List<double>();
                        List<int> flipCountsSrf = new List<int>();

                        // Counts how often each exact u value occurs among the 100 samples.
                        for (int p = 0; p < ptParmSrf.Count; p++)
                        {
                            bool parmMatch = false;
                            for (int u = 0; u < flipParmsSrf.Count; u++)
                            {

                                if (flipParmsSrf[u] == ptParmSrf[p])
                                {
                                    flipCountsSrf[u] += 1;
                                    parmMatch = true;
                                    break;
                                }
                            }

                            if (parmMatch == false)
                            {
                                flipParmsSrf.Add(ptParmSrf[p]);
                                flipCountsSrf.Add(1);
                            }
                        }

                        double[] flipParmArraySrf = flipParmsSrf.ToArray();
                        int[] flipCountArraySrf = flipCountsSrf.ToArray();
                        // Sorting by count in ascending order puts a most frequent u last, and
                        // that value is taken as the boundary's position.
                        Array.Sort(flipCountArraySrf, flipParmArraySrf);

                        guideMatch.Add(flipParmArraySrf[flipParmArraySrf.Length - 1]);
                    }
                }
                for (int i = 0; i < (consecutiveBoundary.Count - 1); i++)
                {
                    for (int p = 0; p < tIn.Count; p++)
                    {
                        double offset = 0.0;
                        double domainSize = 1.0;
                        double innerPar = guideMatch[i];
                        double outerPar = guideMatch[i + 1];
                        double remapPar = tIn[p];
                        // With offset 0 and domainSize 1, this reduces to inner + t × (outer −
                        // inner); boundaries at 0.4 and 1 with t = 0.5 give 0.7.
                        remapPar = innerPar + (tIn[p] - offset) * (outerPar - innerPar) / (domainSize - offset);
                        double ptParmU_Srf = sweepSrf.Domain(0).ParameterAt(remapPar);
                        // An isocurve at constant u runs across the loft, parallel to the section
                        // curves.
                        Curve tweenLinePathSrf = sweepSrf.IsoCurve(direction: 1, constantParameter: ptParmU_Srf);
                        tweens.Add(tweenLinePathSrf);
                    }
                }
            }

            if (interpTypeIn == 0)
            {
                List<Surface> planarGuides = new List<Surface>();
                for (int i = 0; i < (crvIn.Count - 1); i++)
                {
                    List<Curve> planarCrvsIn = new List<Curve>();
                    planarCrvsIn.Add(consecutiveBoundary[i]);
                    planarCrvsIn.Add(consecutiveBoundary[i + 1]);

                    // Each pair gets its own straight loft, so tweens between one pair do not
                    // depend on the other curves.
                    Brep[] brepTween = Brep.CreateFromLoft(planarCrvsIn, Point3d.Unset, Point3d.Unset, loftTypes[interpTypeIn], false);

                    Surface tweenSrf = brepTween[0].Surfaces[0];
                    planarGuides.Add(tweenSrf);
                }
                for (int i = 0; i < planarGuides.Count; i++)
                {
                    for (int p = 0; p < tIn.Count; p++)
                    {
                        // ParameterAt maps a factor onto the surface's u domain, where 0 lies at
                        // the first curve of the pair and 1 at the second.
                        double planarPar = planarGuides[i].Domain(0).ParameterAt(tIn[p]);
                        Curve tweenLinePathPlanar = planarGuides[i].IsoCurve(direction: 1, constantParameter: planarPar);
                        tweens.Add(tweenLinePathPlanar);
                    }
                }
            }
            //Output tween curves
            for (int i = 0; i < tweens.Count; i++)
            {
                // The closing tolerance grows with offsetFactor; after two closed curves were
                // trimmed once each, offsetFactor is 3, and the tolerance is 6 × document
                // tolerance.
                if (tweens[i].IsClosable(Grasshopper.Kernel.GH_Component.DocumentTolerance() * (offsetFactor * 2)) == true)
                {
                    // The end point is moved onto the start point, which closes the gap left by
                    // the seam trim.
                    tweens[i].SetEndPoint(tweens[i].PointAtLength(0));
                }

                // Every tween spans the union of all input domains.
                tweens[i].Domain = new Interval(startDomainCnt.Min(), endDomainCnt.Max());
            }
            DA.SetDataList(0, tweens);
        }

        //Icon and GUID
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConCrvsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component out of the ribbon; it can still be found by
            // search and loaded from files.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // The fixed GUID is how Grasshopper identifies this component in saved definitions.
            get { return new Guid("1cfc4933-5932-4485-b7fb-4acb2eb28569"); }
        }
    }
}
