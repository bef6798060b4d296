/*
 * Builds one curve that is the point-by-point mean of a list of input curves, as a Grasshopper
 * component. SolveInstance first normalises every curve: an optional rebuild by sample count, an
 * optional refit, then degree-2 pieces lifted to degree 4. It then takes one of two paths. When
 * every normalised curve is a polyline with the same number of control points, the vertices are
 * averaged index by index. Otherwise polylines are densified, every curve is sampled to a shared
 * point count of twice the largest control-point count, the samples are averaged, and the result
 * is rebuilt from cubic interpolations between sharp turns, with its domain stretched to span the
 * inputs' domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;


namespace Braravel.Components.Components_Curve._1_Curve
{
    /// <summary>
    /// Grasshopper component shown under the "Braravel" tab in the "Curve" panel. All work happens
    /// inside SolveInstance, and nothing is kept between solves.
    /// </summary>
    public class AverageCurve : GH_Component
    {

        #region Component Setup

        public AverageCurve()
          : base("Average Curve", "AvrCrv", "Solve the arithmetic average for a set of curves.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Set of curves for averaging", GH_ParamAccess.list);
            // Defaults to 3, so refit is on unless the user wires in 0 or less. The value is both
            // the on/off switch and the degree passed to Curve.Fit.
            pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped averages, with curvature based control point distribution.", GH_ParamAccess.item, 3);
            // Defaults to 0 (off). A positive value is the point count handed to Curve.Rebuild,
            // which runs before any refit.
            pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped averages, with uniform control point distribution.", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input curves", GH_ParamAccess.item);
        }


        /// <summary>
        /// Reads the inputs in order, rewrites each curve into nurbsList, builds the average, then
        /// resets the domain. A single input curve is passed through with a remark. If assembly
        /// produces no segments, the method returns without setting the output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curveCollection = new List<Curve>();
            DA.GetDataList(0, curveCollection);

            int refitOrNot = 0;
            DA.GetData(1, ref refitOrNot);

            int sampleOrNot = 0;
            DA.GetData(2, ref sampleOrNot);
            NurbsCurve output;

            #region domains

            // The original domains are captured before any rebuild or refit changes them, because
            // they set the final output domain.
            List<double> allDomainStart = new List<double>();
            List<double> allDomainEnd = new List<double>();

            for (int i = 0; i < curveCollection.Count; i++)
            {
                allDomainStart.Add(curveCollection[i].Domain.T0);
                allDomainEnd.Add(curveCollection[i].Domain.T1);

            }

            #endregion

            // Shared [0,1] interval used to reparameterise segments and sampled curves, so that
            // equal fractions mean the same relative position on every curve.
            Interval newDomain = new Interval(0, 1);

            #region Multiple Curves
            if (curveCollection.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Average Curve requires atleast two curves, the output curve will be the same as the input curve.");
                output = curveCollection[0].ToNurbsCurve();
            }
            else
            {
                //Create list for unwrapping/re-rebuilt curves in the next step
                List<NurbsCurve> nurbsList = new List<NurbsCurve>();

                for (int i = 0; i < curveCollection.Count; i++)
                {
                    //If sample is greater than zero
                    if (sampleOrNot > 0)
                    {
                        // Rebuild keeps the curve's degree and only changes its control-point
                        // count. A null result leaves the curve unchanged.
                        curveCollection[i] = curveCollection[i].Rebuild(sampleOrNot, curveCollection[i].Degree, false) ?? curveCollection[i];
                    }

                    //if refit is greater than zero
                    if (refitOrNot > 0 && curveCollection[i].Degree > 1)
                    {
                        // Degree-1 curves are skipped so polylines keep their corners. A failed
                        // fit (null) keeps the previous curve.
                        curveCollection[i] = curveCollection[i].Fit(refitOrNot, DocumentTolerance(), DocumentAngleTolerance()) ?? curveCollection[i];
                    }

                    // More than one segment means a polycurve or a kinked curve, which is
                    // unwrapped piece by piece. Single-segment curves take the simpler branches
                    // below.
                    Curve[] crvexplodearray = curveCollection[i].DuplicateSegments();
                    if (crvexplodearray.Length > 1)
                    {
                        //Make degree 4
                        Point3d pt = curveCollection[i].PointAtStart;
                        // The start point and domain are saved so the joined result can be put
                        // back on the same seam and parameter range.
                        Interval domain = curveCollection[i].Domain;
                        for (int n = 0; n < crvexplodearray.Length; n++)
                        {
                            if (crvexplodearray[n].Degree == 2)
                            {
                                // Only degree-2 segments are lifted to degree 4; segments of any
                                // other degree are kept as they are.
                                crvexplodearray[n] = crvexplodearray[n].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        // Only the first joined curve is used, so any segments that fail to join
                        // into it are left out of the average.
                        Curve[] joinedCurves = Curve.JoinCurves(crvexplodearray);
                        double t;
                        // For a closed result, the seam is moved to the parameter nearest the
                        // original start point, which keeps sampled positions aligned with the
                        // input's start.
                        joinedCurves[0].ClosestPoint(pt, out t);
                        joinedCurves[0].ChangeClosedCurveSeam(t);
                        joinedCurves[0].Domain = domain;
                        NurbsCurve unwrappedCrv = joinedCurves[0].ToNurbsCurve();

                        nurbsList.Add(unwrappedCrv);
                    }
                    else if (curveCollection[i].Degree == 2)
                    {
                        // A single-segment degree-2 curve is fitted to degree 4, matching how
                        // degree-2 segments are treated above.
                        Curve crv1 = curveCollection[i].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        NurbsCurve rb1 = crv1.ToNurbsCurve();
                        nurbsList.Add(rb1);
                    }
                    else
                    {
                        NurbsCurve rb1u = curveCollection[i].ToNurbsCurve();
                        nurbsList.Add(rb1u);
                    }

                }

                // The first curve's control-point count is the reference for the equal-count test.
                int startCtrlPtCount = nurbsList[0].Points.Count;
                //All curves are polylines
                bool allPolylines = nurbsList.All(isPline => isPline.IsPolyline());
                bool allSame = nurbsList.All(isSame => isSame.Points.Count == startCtrlPtCount);


                // Fast path: polylines with identical point counts can be averaged vertex by
                // vertex, and the result is an exact polyline. Example: two closed triangles with
                // 4 points each give 4 averaged vertices.
                if ( allPolylines & allSame)
                {
                    List<Polyline> polylineList = new List<Polyline>();
                        

                    for (int i = 0; i < curveCollection.Count; i++)
                    {
                        Polyline degree1CrvCtrlPts = nurbsList[i].Points.ControlPolygon();
                        polylineList.Add(degree1CrvCtrlPts);
                    }
                    
                        
                    //Get all control points
                    List<Point3d> pointListx = new List<Point3d>();
                    for (int i = 0; i < startCtrlPtCount; i++)
                    {
                        for (int i2 = 0; i2 < polylineList.Count; i2++)
                        {
                            // Polyline.PointAt with a whole-number parameter returns that vertex.
                            // Points are stored interleaved (point i of every curve, then point
                            // i+1), so each block of nurbsList.Count entries belongs to one index.
                            Point3d crvPoint = polylineList[i2].PointAt(i);
                            pointListx.Add(crvPoint);
                        }
                    }

                    List<Point3d> avgCtrlPtList = new List<Point3d>();

                    // Each block of nurbsList.Count points is summed per axis and divided by the
                    // count. For example, vertices (0,0,0) and (2,4,0) average to (1,2,0).
                    for (int k = 0; k < (pointListx.Count/nurbsList.Count); k++)
                    {
                        List<double> sumX = new List<double>();
                        List<double> sumY = new List<double>();
                        List<double> sumZ = new List<double>();

                        for (int i = 0; i < nurbsList.Count; i++)
                        {
                            double a1 = pointListx[(k * nurbsList.Count) + i].X;
                            double a2 = pointListx[(k * nurbsList.Count) + i].Y;
                            double a3 = pointListx[(k * nurbsList.Count) + i].Z;

                            sumX.Add(a1);
                            sumY.Add(a2);
                            sumZ.Add(a3);
                              
                        }
                        Point3d sumPoints = new Point3d(sumX.Sum(), sumY.Sum(), sumZ.Sum());
                        sumPoints = sumPoints / (double) nurbsList.Count;
                        avgCtrlPtList.Add(sumPoints);
                    }
                    Polyline newPolyline = new Polyline(avgCtrlPtList);
                    output = newPolyline.ToNurbsCurve();
                }
                else
                { 
                // General path for mixed or unequal inputs. Each curve's control-polygon point
                // count is recorded to size the shared sampling.
                List<int> numOfCtrlPts = new List<int>();
                //Iterate through curve list
                for (int i = 0; i < curveCollection.Count; i++)
                {

                    var degree1CrvCtrlPts = nurbsList[i].Points.ControlPolygon();
                    int numOfPts = degree1CrvCtrlPts.Count;
                    numOfCtrlPts.Add(numOfPts);
                }

                //find largest control point number and double it
                int maxCtrlPtNum = numOfCtrlPts.Max() * 2;

                //create list of curves to feed into averaging method
                List<NurbsCurve> nurbsAvgList = new List<NurbsCurve>();
                //Iterate through input curves
                for (int i = 0; i < curveCollection.Count; i++)
                {
                    // Polylines whose count differs from the target are densified with extra
                    // vertices, so their control points can later be read directly by index.
                    // Smooth curves, and polylines already at the target, pass through unchanged.
                    if (nurbsList[i].IsPolyline() && numOfCtrlPts[i] != maxCtrlPtNum)
                    {
                        if (numOfCtrlPts[i] == 2)
                        {
                            // A two-point polyline (a single line) is simply rebuilt as a degree-1
                            // curve with maxCtrlPtNum points.
                            NurbsCurve rb1 = nurbsList[i].Rebuild(maxCtrlPtNum, 1, false);
                            nurbsAvgList.Add(rb1);
                        }
                        else
                        {

                            //GET DIFFERENCE
                            int difference = Math.Abs(numOfCtrlPts[i] - maxCtrlPtNum);

                            //Create lists for creating a single averaging input curve
                            List<Point3d> initialPts = new List<Point3d>();
                            List<Point3d> ctrlPts = new List<Point3d>();
                            List<double> closestT = new List<double>();


                            // Segments are reparameterised to [0,1] so that fractional PointAt
                            // values place points at relative positions within each segment.
                            Curve[] segments = nurbsList[i].DuplicateSegments();
                                int length = segments.Length;
                                for (int j = 0; j < length; j++)
                                {
                                    segments[j].Domain = newDomain;
                                }

                            if (difference <= length)
                            {

                                for (int n = 0; n < difference; n++)
                                {
                                    Point3d midPt = segments[n].PointAt(.5);
                                    initialPts.Add(midPt);
                                }
                            }
                            else
                            {
                                // Extra points are spread over the segments: each gets difference
                                // / length, and the first remainder segments get one more.
                                // Example: 5 control points (4 segments) with a target of 10 gives
                                // difference 5, so 1 per segment plus 1 more on the first. The
                                // first segment gets points at 1/3 and 2/3, the others at 1/2, for
                                // 5 + 5 = 10 points in total.
                                int amountPointsEach = difference / length;
                                int remainderPoints = difference % length;


                                List<int> midPtsPerSegment = new List<int>();
                                for (int j = 0; j < length; j++)
                                {
                                    midPtsPerSegment.Add(amountPointsEach);
                                }

                                for (int k = 0; k < remainderPoints; k++)
                                {
                                    midPtsPerSegment[k] = midPtsPerSegment[k] + 1;
                                }

                                for (int i4 = 0; i4 < length; i4++)
                                {
                                    for (int i2 = 0; i2 < midPtsPerSegment[i4]; i2++)
                                    {
                                        // With c points in a segment, they sit at 1/(c+1), 2/(c+1)
                                        // … c/(c+1), splitting the segment into c+1 equal parts.
                                        Point3d midPoints = segments[i4].PointAt(1.0 / (midPtsPerSegment[i4]+1) * (i2 + 1));
                                        initialPts.Add(midPoints);
                                    }
                                }
                            }
                        
                            // The original vertices are added after the new points so the corners
                            // survive; the combined list is then ordered along the curve.
                            for (int j = 0; j < numOfCtrlPts[i]; j++)
                            {
                                ctrlPts.Add(nurbsList[i].Points[j].Location);
                            }

                            initialPts.AddRange(ctrlPts);

                            for (int k = 0; k < initialPts.Count; k++)
                            {
                                double set;
                                // Each point's closest parameter on the polyline gives its
                                // position along the curve, which is used for sorting.
                                nurbsList[i].ClosestPoint(initialPts[k], out set);
                                closestT.Add(set);
                            }

                            Point3d[] array1 = initialPts.ToArray();
                            Double[] array2 = closestT.ToArray();
                            // Array.Sort uses the parameters as keys and reorders the points in
                            // step with them, leaving the points in curve order.
                            Array.Sort(array2, array1);
                            List<Point3d> orderedPts = array1.ToList();

                            // For a closed polyline, the leading point is moved to the end so the
                            // vertex list finishes back at the seam and the new polyline closes.
                            if (nurbsList[i].IsClosed)
                            {
                                Point3d firstPt = orderedPts[0];
                                orderedPts.RemoveAt(0);
                                orderedPts.Insert(orderedPts.Count, firstPt);
                            }
                            // The ordered points become a degree-1 curve whose control points are
                            // exactly these vertices.
                            NurbsCurve curveFromControlPointCurve = Curve.CreateControlPointCurve(orderedPts, 1).ToNurbsCurve();
                            nurbsAvgList.Add(curveFromControlPointCurve);
                        }
                    }
                    else
                    {
                        nurbsAvgList.Add(nurbsList[i]);
                    }
                }

                //sample matching points on every curve
                List<Point3d> pointTest = new List<Point3d>();

                //Iterate through curves
                for (int j = 0; j < maxCtrlPtNum; j++)
                {
                    // For each sample index j, one point is taken from every curve in input order,
                    // giving the same interleaved layout as the fast path.
                    for (int i = 0; i < curveCollection.Count; i++)
                    {
                        // Densified polylines are read by control-point index j, which requires
                        // them to hold at least maxCtrlPtNum points.
                        if (nurbsAvgList[i].IsPolyline())
                        {
                            pointTest.Add(nurbsAvgList[i].Points[j].Location);
                        }
                        else
                        {
                            // Smooth curves are reparameterised to [0,1] and sampled at evenly
                            // spaced parameters j/(maxCtrlPtNum - 1), both ends included. With a
                            // target of 10, the parameters are 0, 1/9 … 1. Even parameter spacing
                            // is not, in general, even spacing along the curve.
                            double d = 1.0 / (maxCtrlPtNum - 1);
                            nurbsAvgList[i].Domain = newDomain;
                            Point3d ptt = nurbsAvgList[i].PointAt(j * d);
                            pointTest.Add(ptt);
                        }
                    }
                }
                //create point list for averaged control points
                List<Point3d> avgCtrlPtList = new List<Point3d>();
                // Each block of curveCollection.Count points is combined into one averaged point.
                for (int k = 0; k < (pointTest.Count / curveCollection.Count); k++)
                {
                    List<Point3d> ptTestCol = new List<Point3d>();

                    for (int i = 0; i < curveCollection.Count; i++)
                    {
                        Point3d a1 = pointTest[(k * curveCollection.Count) + i];
                        ptTestCol.Add(a1);
                    }
                    Point3d sumPoints = new Point3d(0, 0, 0);
                    for (int i = 0; i < curveCollection.Count; i++)
                    {

                        // The factor .5/(Count*.5) equals 1/Count, so this is a plain mean. With 3
                        // curves, each point is scaled by 1/3 before summing.
                        sumPoints = sumPoints + (ptTestCol[i] * (.5/(curveCollection.Count*.5)));
                    }
                    avgCtrlPtList.Add(sumPoints);

                }


                // The averaged points are split into runs that keep a steady direction, and each
                // run becomes one cubic interpolated segment of a polycurve. This keeps sharp
                // turns in the average as corners instead of smoothing them over.
                PolyCurve polyCurve = new PolyCurve();
                Point3dList ptList = null;
                Vector3d pufAverageVec = Vector3d.Unset;
                for (int m = 0; m < avgCtrlPtList.Count; m++)
                {

                    // A run starts with one point, and its second point sets the reference
                    // direction. Every later point's step is compared against the direction of the
                    // step before it.
                    if (ptList == null)
                    {

                        ptList = new Point3dList();

                        ptList.Add(avgCtrlPtList[m]);
                    }

                    else if (!(pufAverageVec.IsValid))
                    {

                        ptList.Add(avgCtrlPtList[m]);
                        pufAverageVec = (avgCtrlPtList[m] - avgCtrlPtList[m - 1]);
                        pufAverageVec.Unitize();

                    }
                    else
                    {
                        Vector3d nextVec = (avgCtrlPtList[m] - avgCtrlPtList[m - 1]);

                        nextVec.Unitize();
                        double dot = (nextVec) * (pufAverageVec);
                        // Clamping stops rounding error from pushing the dot product outside the
                        // domain of Acos, which would return NaN.
                        if (dot < -1.0) { dot = -1.0; }
                        if (dot > 1.0) { dot = 1.0; }

                        double angle = Math.Acos(dot);
                        // 0.0174… radians is one degree. The reference direction follows each
                        // accepted step, so a run can bend gradually rather than being held to its
                        // starting direction.
                        if (angle < 0.017453292519943295) // less than 1 degree, keep the current run going
                        {
                            pufAverageVec = nextVec;
                            ptList.Add(avgCtrlPtList[m]);
                        }
                        else
                        {
                            // Interpolation can return null; only successful curves are appended.
                            Curve interpolated = Curve.CreateInterpolatedCurve(ptList, 3);
                            if (interpolated != null)
                            { polyCurve.Append(interpolated); }

                            pufAverageVec = Vector3d.Unset;
                            ptList = null;
                            // After the loop increment, m points at the last point of the finished
                            // run. The new run therefore starts on that shared corner, so segments
                            // meet end to end, and the point that failed the turn test sets the
                            // new run's direction.
                            m -= 2; // back the index up by two
                        }
                    }
                }
                // The final run is added if it has at least two points.
                if (ptList != null && ptList.Count > 1)
                {
                    Curve interpolated = Curve.CreateInterpolatedCurve(ptList, 3);
                    if (interpolated != null)
                    { polyCurve.Append(interpolated); }
                }
                // No segment means nothing could be interpolated, so the output is left unset for
                // this solve.
                if (polyCurve.SegmentCount == 0)
                { return; }
                output = polyCurve.ToNurbsCurve();
                }

            }
            #endregion



            // The output domain spans the smallest start and the largest end of the input domains.
            // For example, [0,1] and [2,5] give [0,5].
            output.Domain = new Interval(allDomainStart.Min(), allDomainEnd.Max());
            DA.SetData(0, output);
        }
        #endregion

        #region Properties

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfAvrCrvIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Primary exposure places the component in the first group of its panel.
            get { return GH_Exposure.primary; }
        }

        public override Guid ComponentGuid
        {
            // Fixed GUID that saved definitions use to find this component. Changing it breaks
            // existing files that contain it.
            get { return new Guid("dcdeac12-1a33-4759-9109-b2b7d5b51fb6"); }
        }

        #endregion

    }
}
