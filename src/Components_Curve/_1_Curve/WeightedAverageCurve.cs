/*
 * Averages a list of Grasshopper curves into one curve by weighting the points that correspond
 * across the curves. SolveInstance reads the curves, the weights and two optional matching
 * settings. It stops with an error on unequal weight and curve counts or on a zero weight sum, and
 * it returns a curve directly when that one curve carries the whole weight sum. Otherwise each
 * curve is optionally rebuilt or refit, and its quadratic parts are refit at degree 4. Polylines
 * with equal vertex counts are averaged vertex by vertex; any other set is first resampled to
 * twice the largest control-point count. The averaged points become either one cubic interpolation
 * or a chain of interpolated runs, and the result takes the combined parameter domain of all
 * inputs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

namespace Braravel.Components.Components_Curve._1_Curve
{
    /// <summary>
    /// Grasshopper component whose whole computation happens in SolveInstance, from a curve list
    /// and a weight list to one output curve.
    /// </summary>
    public class WeightedAverageCurve : GH_Component
    {
        public WeightedAverageCurve()
            : base("Weighted Average Curve", "WavCrv", "Solve the arithmetic weighted average for a set of curves.", "Braravel", "Curve") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access delivers every curve in a single SolveInstance call, so all of them are
            // averaged together.
            pManager.AddCurveParameter("Curves", "C", "Set of curves for averaging", GH_ParamAccess.list);
            // Weights pair with curves by index and are divided by their sum, so they need not add
            // up to 1.
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each curve", GH_ParamAccess.list);
            // The default of 3 means refit runs unless the user enters 0; further down, it is
            // applied only to curves of degree above 1.
            pManager.AddIntegerParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" +
                Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped averages, with curvature based control point distribution.",
                GH_ParamAccess.item, 3);
            // The default of 0 leaves sampling off; when it is on, it runs before refit on the
            // same curve.
            pManager.AddIntegerParameter("Point Sample", "P",
                "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
                Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped averages, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input curves", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Collect input data from GH
            List<Curve> crvIn = new List<Curve>();
            DA.GetDataList(0, crvIn);
            List<double> wIn = new List<double>();
            DA.GetDataList(1, wIn);
            // When nothing is connected, the parameter default supplies the value (3 for refit, 0
            // for sampling).
            int refitDegreeIn = new int();
            DA.GetData(2, ref refitDegreeIn);
            int sampleSizeIn = new int();
            DA.GetData(3, ref sampleSizeIn);
            // Set by the branches below, then given its final domain at the end.
            NurbsCurve averageCrv;

            //Get curve domains
            List<double> startDomainCnt = new List<double>();
            List<double> endDomainCnt = new List<double>();
            // Domains are recorded before any rebuild or refit, so the output domain reflects the
            // curves as supplied.
            for (int i = 0; i < crvIn.Count; i++)
            {
                startDomainCnt.Add(crvIn[i].Domain.T0);
                endDomainCnt.Add(crvIn[i].Domain.T1);
            }
            // A shared unit interval lets a fraction such as 0.5 address the same relative
            // position on every segment or curve it is assigned to.
            Interval domain = new Interval(0, 1);

            //Check for errors on input data
            if (crvIn.Count == 1)
            {
                // With a single curve, its weight equals the weight sum, so the check below
                // selects that same curve again.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Weighted Average Curve requires atleast two curves, the output curve will be the same as the input curve.");
                averageCrv = crvIn[0].ToNurbsCurve();
            }
            // The count mismatch is reported only when both lists are non-empty.
            if (crvIn.Count != wIn.Count && crvIn.Count != 0 && wIn.Count != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of weights and curves.");
                return;
            }
            else if (wIn.Sum() == 0 && wIn.Count != 0)
            {
                // A zero sum would make every normalized weight w / sum infinite or undefined.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The added weights of all curves equals zero, this is not valid.");
                return;
            }

            //Check for duplicate curves, and set equal weights or single curves accordingly
            List<int> equalIndices = new List<int>();
            for (int i = 0; i < crvIn.Count; i++)
            {
                // Marks a curve whose weight equals the whole sum within 0.0001, meaning the other
                // weights cancel to zero; for example, weights [0, 5, 0] mark index 1 only.
                if (Math.Abs(wIn[i] - wIn.Sum()) < 0.0001) equalIndices.Add(i);
            }
            // Exactly one marked curve is returned as it is. With weights such as [2, 2, -2], two
            // indices match and full averaging still runs.
            if (equalIndices.Count == 1)
            {
                int u = equalIndices[0];
                averageCrv = crvIn[u].ToNurbsCurve();
            }
            else
            {
                List<NurbsCurve> nurbsCrvs = new List<NurbsCurve>();
                for (int i = 0; i < crvIn.Count; i++)
                {
                    // Rebuild gives the curve sampleSizeIn control points at its own degree
                    // without keeping end tangents; a null result keeps the original curve.
                    if (sampleSizeIn > 0)
                    {
                        //Match function boolean for curve read

                        crvIn[i] = crvIn[i].Rebuild(sampleSizeIn, crvIn[i].Degree, false) ?? crvIn[i];
                    }

                    // Degree-1 curves are not refit, so polylines keep their exact vertices for
                    // the vertex-by-vertex path.
                    if (refitDegreeIn > 0 && crvIn[i].Degree > 1)
                    {
                        crvIn[i] = crvIn[i].Fit(refitDegreeIn, Grasshopper.Kernel.GH_Component.DocumentTolerance(), Grasshopper.Kernel.GH_Component.DocumentAngleTolerance()) ?? crvIn[i];
                    }


                    // More than one segment means a polycurve or a curve with kinks, which is
                    // split and rejoined.
                    Curve[] splitCrv = crvIn[i].DuplicateSegments();
                    if (splitCrv.Length > 1)
                    {
                        Point3d startPt = crvIn[i].PointAtStart;
                        Interval startDomain = crvIn[i].Domain;
                        for (int p = 0; p < splitCrv.Length; p++)
                        {
                            if (splitCrv[p].Degree == 2)
                            {
                                // Quadratic segments are refit at degree 4 before joining, so no
                                // degree-2 piece remains.
                                splitCrv[p] = splitCrv[p].Fit(4, Grasshopper.Kernel.GH_Component.DocumentTolerance(), Grasshopper.Kernel.GH_Component.DocumentAngleTolerance());
                            }
                        }
                        Curve[] joinedCrv = Curve.JoinCurves(splitCrv);

                        double startParm;
                        // The seam is moved to the parameter nearest the original start point, and
                        // then the original domain is restored. The rebuilt curve therefore starts
                        // where the input started and spans its parameter range. Moving the seam
                        // has an effect only on closed curves.
                        joinedCrv[0].ClosestPoint(startPt, out startParm);
                        joinedCrv[0].ChangeClosedCurveSeam(startParm);
                        joinedCrv[0].Domain = startDomain;

                        NurbsCurve fixedNurbsCrv = joinedCrv[0].ToNurbsCurve();

                        nurbsCrvs.Add(fixedNurbsCrv);
                    }
                    else if (crvIn[i].Degree == 2)
                    {
                        // A single-span quadratic curve is also refit at degree 4.
                        Curve degreeCrv = crvIn[i].Fit(4, Grasshopper.Kernel.GH_Component.DocumentTolerance(), Grasshopper.Kernel.GH_Component.DocumentAngleTolerance());
                        NurbsCurve nurbsDegreeCrv = degreeCrv.ToNurbsCurve();
                        nurbsCrvs.Add(nurbsDegreeCrv);
                    }
                    else
                    {
                        // All other curves are converted directly, with no change in shape.
                        NurbsCurve nurbsCrv = crvIn[i].ToNurbsCurve();
                        nurbsCrvs.Add(nurbsCrv);
                    }
                }

                //Get starting control point list
                int startCtrlPtCount = nurbsCrvs[0].Points.Count;

                //Check for polylines and for control points and if all same conditions are met, avg control points
                bool arePolylines = nurbsCrvs.All(isPline => isPline.IsPolyline());
                // Every count is compared with the first curve's count, startCtrlPtCount.
                bool areSame = nurbsCrvs.All(isSame => isSame.Points.Count == startCtrlPtCount);

                // Averaging vertex by vertex needs every curve to be a polyline with the same
                // number of vertices.
                if (arePolylines & areSame == true)
                {
                    List<Polyline> pLines = new List<Polyline>();
                    for (int i = 0; i < crvIn.Count; i++)
                    {
                        // For a degree-1 curve, the control polygon is its list of vertices.
                        Polyline cPolyCrv = nurbsCrvs[i].Points.ControlPolygon();
                        pLines.Add(cPolyCrv);
                    }



                    // Points are interleaved so that consecutivePts[i * n + j] holds vertex i of
                    // curve j; two 3-vertex curves A and B give A0, B0, A1, B1, A2, B2.
                    List<Point3d> consecutivePts = new List<Point3d>();
                    for (int i = 0; i < startCtrlPtCount; i++)
                    {
                        for (int j = 0; j < pLines.Count; j++)
                        {
                            Point3d consecutivePt = pLines[j].PointAt(i);
                            consecutivePts.Add(consecutivePt);
                        }

                    }
                    List<Point3d> averagedPts = new List<Point3d>();
                    double sumWeight = wIn.Sum();
                    // Runs once per vertex index, because the list holds exactly curveCount points
                    // for each index.
                    for (int i = 0; i < consecutivePts.Count / nurbsCrvs.Count; i++)
                    {
                        List<Point3d> controlGroup = new List<Point3d>();
                        for (int u = 0; u < nurbsCrvs.Count; u++)
                        {
                            Point3d ctrlPt = consecutivePts[i * nurbsCrvs.Count + u];
                            controlGroup.Add(ctrlPt);
                        }

                        Point3d averagePt = new Point3d(0, 0, 0);
                        for (int u = 0; u < nurbsCrvs.Count; u++)
                        {
                            // Each point is scaled by its normalized weight: weights 1 and 3 give
                            // 0.25 × A + 0.75 × B. Negative weights are accepted if the sum is not
                            // zero, and they push the result beyond the inputs.
                            averagePt = averagePt + controlGroup[u] * (wIn[u] / sumWeight);
                        }
                        averagedPts.Add(averagePt);
                    }
                    // The average of polylines stays a polyline, so no interpolation is applied
                    // here.
                    Polyline averagedPline = new Polyline(averagedPts);
                    averageCrv = averagedPline.ToNurbsCurve();
                }
                else
                {
                    //Get maximum count of control points from all curves
                    List<int> arrayList = new List<int>();
                    for (int i = 0; i < crvIn.Count; i++)
                    {
                        // The number of control points of each curve is recorded for the target
                        // count and for deciding how to pad each polyline.
                        Polyline cPolyCrv = nurbsCrvs[i].Points.ControlPolygon();
                        int cPolyPtCount = cPolyCrv.Count;
                        arrayList.Add(cPolyPtCount);
                    }
                    // The target is twice the largest count; a largest count of 5 gives 10 points
                    // for every curve.
                    int maximumCtrlPtCount = (arrayList.Max() * 2);

                    //Match control points to maximum, and add to list
                    List<NurbsCurve> equalCrv = new List<NurbsCurve>();
                    for (int i = 0; i < crvIn.Count; i++)
                    {

                        // Only polylines get explicit extra vertices; other curves are later
                        // sampled by parameter.
                        if (nurbsCrvs[i].IsPolyline()) //if crv type is polyline 
                        {
                            if (arrayList[i] == maximumCtrlPtCount)
                            {
                                equalCrv.Add(nurbsCrvs[i]);
                            }
                            else if (arrayList[i] == 2)
                            {
                                // A single line segment is rebuilt as a degree-1 curve with the
                                // target number of control points spread along it.
                                NurbsCurve rebuildPline = nurbsCrvs[i].Rebuild(maximumCtrlPtCount, 1, false);
                                equalCrv.Add(rebuildPline);
                            }
                            else
                            {
                                // The number of vertices that must be inserted to reach the
                                // target.
                                int ptDifference = Math.Abs(arrayList[i] - maximumCtrlPtCount);
                                List<Point3d> ptsToAdd = new List<Point3d>();
                                List<Point3d> chkPts = new List<Point3d>();
                                List<double> parmList = new List<double>();

                                Curve[] splitPline = nurbsCrvs[i].DuplicateSegments();
                                int plineSegCnt = splitPline.Length;

                                // Each segment gets the unit domain, so PointAt(0.5) is its
                                // midpoint and fractions place points evenly along it.
                                for (int u = 0; u < plineSegCnt; u++) { splitPline[u].Domain = domain; }

                                // When there are no more new points than segments, one midpoint
                                // goes on each of the first ptDifference segments.
                                if (ptDifference <= plineSegCnt)
                                {
                                    for (int u = 0; u < ptDifference; u++)
                                    {
                                        Point3d genPts = splitPline[u].PointAt(0.5);
                                        ptsToAdd.Add(genPts);
                                    }
                                }
                                else
                                {
                                    // The extra points are spread evenly, and the remainder goes
                                    // to the first segments; 7 points over 3 segments gives 3, 2,
                                    // 2.
                                    int splitAmount = ptDifference / plineSegCnt;
                                    int splitExtra = ptDifference % plineSegCnt;
                                    List<int> splitCount = new List<int>();
                                    for (int u = 0; u < plineSegCnt; u++)
                                    {
                                        splitCount.Add(splitAmount);
                                    }
                                    for (int u = 0; u < splitExtra; u++)
                                    {
                                        splitCount[u] += 1;
                                    }
                                    for (int u = 0; u < plineSegCnt; u++)
                                    {
                                        for (int p = 0; p < splitCount[u]; p++)
                                        {
                                            double divideLn = new double();
                                            // (p + 1) / (k + 1) places k points evenly inside a
                                            // segment without touching its ends; k = 3 gives 0.25,
                                            // 0.5 and 0.75.
                                            divideLn = (1.0d / (splitCount[u] + 1)) * (p + 1);
                                            Point3d genPts = splitPline[u].PointAt(divideLn);
                                            ptsToAdd.Add(genPts);
                                        }
                                    }

                                }

                                // The original vertices join the new points, and all of them are
                                // ordered by their closest parameter on the polyline.
                                for (int u = 0; u < arrayList[i]; u++)
                                {
                                    chkPts.Add(nurbsCrvs[i].Points[u].Location);
                                }
                                ptsToAdd.AddRange(chkPts);
                                for (int u = 0; u < ptsToAdd.Count; u++)
                                {
                                    double ptParm;
                                    nurbsCrvs[i].ClosestPoint(ptsToAdd[u], out ptParm);
                                    parmList.Add(ptParm);
                                }
                                Point3d[] ptsSorted = ptsToAdd.ToArray();
                                double[] ptParmsSorted = parmList.ToArray();
                                // Array.Sort uses the parameters as keys and reorders the points
                                // in step with them.
                                Array.Sort(ptParmsSorted, ptsSorted);
                                List<Point3d> fPtsSorted = ptsSorted.ToList();
                                // On a closed polyline, the first and closing vertices share a
                                // location, so both can sort to the front. Moving the first sorted
                                // point to the end lets the rebuilt curve close again.
                                if (nurbsCrvs[i].IsClosed == true)
                                {
                                    Point3d moveStart = fPtsSorted[0];
                                    fPtsSorted.RemoveAt(0);
                                    fPtsSorted.Insert(fPtsSorted.Count, moveStart);

                                }
                                // A degree-1 control-point curve passes through each sorted point,
                                // so its control-point count equals the target.
                                NurbsCurve curveFromControlPointCurve = Curve.CreateControlPointCurve(fPtsSorted, 1).ToNurbsCurve();
                                equalCrv.Add(curveFromControlPointCurve);
                            }
                        }
                        else
                        {
                            // Curves that are not polylines pass through unchanged and are sampled
                            // below.
                            equalCrv.Add(nurbsCrvs[i]);
                        }
                    }

                    //Sample all control pts to openning points
                    List<Point3d> ptsConsecutive = new List<Point3d>();
                    for (int i = 0; i < maximumCtrlPtCount; i++)
                    {
                        for (int p = 0; p < crvIn.Count; p++)
                        {
                            // Polylines already hold the target number of control points and are
                            // read by index. Other curves get the unit domain and are evaluated at
                            // i / (target − 1), so the first and last samples fall on their ends;
                            // a target of 10 gives a step of 1/9.
                            if (equalCrv[p].IsPolyline()) //if crv type is polyline
                            {
                                ptsConsecutive.Add(equalCrv[p].Points[i].Location);
                            }
                            else
                            {
                                double divide = new double();
                                divide = 1.0 / (maximumCtrlPtCount - 1);
                                equalCrv[p].Domain = domain;
                                Point3d point = equalCrv[p].PointAt(i * divide);
                                ptsConsecutive.Add(point);
                            }
                        }
                    }
                    //Averaging rebuilt point list
                    List<Point3d> averagePts = new List<Point3d>();
                    for (int i = 0; i < (ptsConsecutive.Count / crvIn.Count); i++)
                    {
                        List<Point3d> controlGroup = new List<Point3d>();
                        for (int p = 0; p < crvIn.Count; p++)
                        {
                            // Same interleaved layout as above, with index i * curveCount + p.
                            Point3d ctrlPt = ptsConsecutive[i * crvIn.Count + p];
                            controlGroup.Add(ctrlPt);
                        }

                        Point3d averagePt = new Point3d(0, 0, 0);
                        for (int p = 0; p < crvIn.Count; p++)
                        {
                            // Same weight normalization as the polyline path; weight p applies to
                            // curve p.
                            averagePt = averagePt + controlGroup[p] * (wIn[p] / wIn.Sum());
                        }
                        averagePts.Add(averagePt);
                    }

                    List<int> cDegreeList = new List<int>();
                    List<int> lDegreeList = new List<int>();

                    for (int i = 0; i < crvIn.Count; i++)
                    {
                        // Curves are separated into degree 1 and higher degrees for the cubic test
                        // below.
                        if (nurbsCrvs[i].Degree == 1)
                        {
                            lDegreeList.Add(i);
                        }
                        else
                        {
                            cDegreeList.Add(i);
                        }
                    }

                    // This sums the degrees of the curves listed in cDegreeList. The cubic
                    // interpolation is chosen only when that sum equals three times the curve
                    // count.
                    if (cDegreeList.Sum(idx => nurbsCrvs[idx].Degree) == crvIn.Count * 3)
                    {
                        // Cubic interpolation passes through every averaged point.
                        Curve interpCrv = Curve.CreateInterpolatedCurve(averagePts, 3);
                        averageCrv = interpCrv.ToNurbsCurve();
                    }
                    else
                    {
                        // The result is built from runs of nearly aligned points, each
                        // interpolated separately and appended to one polycurve.
                        PolyCurve pCrv = new PolyCurve();
                        Point3dList temp = null;
                        Vector3d lineDir = Vector3d.Unset;

                        for (int i = 0; i < averagePts.Count; i++)
                        {
                            // One degree, in radians, is the largest turn still counted as the
                            // same direction.
                            const double vectorTestAngleTolerance = 1.0 * Math.PI / 180.0;

                            if (temp == null)
                            {
                                //We are starting fresh
                                temp = new Point3dList();
                                // A new run is seeded with a single point and has no direction
                                // yet.
                                temp.Add(averagePts[i]);
                            }
                            else if (!lineDir.IsValid)
                            {
                                //We did not get a valid direction on previos iteration
                                temp.Add(averagePts[i]);
                                // The run's second point fixes its direction.
                                lineDir = averagePts[i] - averagePts[i - 1];
                                lineDir.Unitize();
                            }
                            else
                            {
                                Vector3d newDir = averagePts[i] - averagePts[i - 1];
                                newDir.Unitize();
                                // The dot product of the two unit vectors gives the cosine of the
                                // turn between consecutive steps.
                                double dot = newDir * lineDir;
                                // Clamping keeps Acos from returning NaN when rounding pushes the
                                // value just outside [-1, 1].
                                if (dot < -1.0)
                                {
                                    dot = -1.0;
                                }
                                if (dot > 1.0)
                                {
                                    dot = 1.0;
                                }
                                double angle = Math.Acos(dot);
                                if (angle < vectorTestAngleTolerance)
                                {
                                    // The direction is updated to the latest step, so slow drift
                                    // can stay in the same run.
                                    lineDir = newDir;
                                    temp.Add(averagePts[i]);
                                }
                                else
                                {
                                    // A turn ends the run, which is interpolated at degree 3; a
                                    // null result is skipped.
                                    Curve newCrv = Curve.CreateInterpolatedCurve(temp, 3);
                                    if (newCrv != null)
                                    {
                                        pCrv.Append(newCrv);
                                    }
                                    lineDir = Vector3d.Unset;
                                    temp = null;
                                    // After the loop increments, i points to the previous point
                                    // again, which then seeds the next run, so neighboring runs
                                    // share their corner. For example, a break at i = 5 reseeds
                                    // with point 4, and point 5 then sets the new direction.
                                    i -= 2;
                                }
                            }
                        }
                        // The last run is kept only if it has at least two points.
                        if (temp != null && temp.Count > 1)
                        {
                            Curve finalCrv = Curve.CreateInterpolatedCurve(temp, 3);
                            if (finalCrv != null)
                            {
                                pCrv.Append(finalCrv);
                            }
                        }

                        if (pCrv.SegmentCount == 0)
                        {
                            // With no segments, nothing is output and the component returns early.
                            return;
                        }
                        averageCrv = pCrv.ToNurbsCurve();
                    }
                }
            }

            // The output spans the union of all input domains; [0, 1] and [2, 5] give [0, 5].
            averageCrv.Domain = new Interval(startDomainCnt.Min(), endDomainCnt.Max());

            DA.SetData(0, averageCrv);
        }

        //Icon and GUID
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfWavCrvIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // Secondary exposure places the component in the second group of its ribbon panel.
            get { return GH_Exposure.secondary; }
        }

        public override Guid ComponentGuid
        {
            // The fixed GUID is how Grasshopper identifies this component in saved definitions.
            get { return new Guid("046b132a-5362-439b-a57a-d4dbb32ff590"); }
        }
    }
}
