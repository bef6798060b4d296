/*
 * Grasshopper component that builds a weighted mean of a list of curves, scaling each curve's
 * sampled points by its weight divided by the weight total. After the input checks, a curve that
 * carries the whole weight is passed through. Otherwise each curve is normalised: multi-segment
 * curves have their non-linear pieces fitted to degree 4 and rejoined, and smooth single curves
 * are fitted to degree 4. Polylines are then densified, and all curves are sampled at twice the
 * largest control-point count. The weighted points become a single cubic interpolation when no
 * normalised curve is degree 1, or otherwise a polycurve split wherever the direction turns by one
 * degree or more.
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
    /// Shown under the "Braravel" tab in the "Curve" panel but with hidden exposure. Nothing is
    /// kept between solves.
    /// </summary>
    public class WeightedAverageCurve_OBSOLETE : GH_Component
    {

        #region Component Setup

        public WeightedAverageCurve_OBSOLETE()
          : base("Weighted Average Curve", "WavCrv", "Solve the arithmetic weighted average for a set of curves.", "Braravel", "Curve")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curves for averaging", GH_ParamAccess.list);
            // One weight per curve, paired by list position.
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each curve", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input curves", GH_ParamAccess.item);
        }


        /// <summary>
        /// Reads the curves and weights, validates them, then either passes one curve through or
        /// computes the average. It returns without output after a warning, or when no segment can
        /// be built.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Get List of Curves
            List<Curve> curveCollection = new List<Curve>();
            DA.GetDataList(0, curveCollection);

            //Get List of Numbers
            List<double> weightingList = new List<double>();
            DA.GetDataList(1, weightingList);
            NurbsCurve pufAvrCrv;


            //Check if the amount of curves in each list is valid
            #region checkAmounts

            if (curveCollection.Count != weightingList.Count && curveCollection.Count != 0 && weightingList.Count != 0)
            {
                // Mismatched lengths stop the solve only when both lists are non-empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You must supply equal amounts of weights and curves.");
                return;
            }

            //check if weights are not all zero
            if (weightingList.Sum() == 0 && weightingList.Count != 0)
            {
                // A zero total would divide every weight by zero in the averaging step, so the
                // solve stops here. Negative weights are accepted as long as the total is not
                // zero.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The added weights of all curves equals zero, this is not valid.");
                return;
            }
            #endregion

            //Create a list for the weights that correspond to curve weight inputs with a weight of 100%
            List<int> maxWeightIndex = new List<int>();


            //Iterate through curves
            for (int i = 0; i < curveCollection.Count; i++)
            {

                //Check if weight is 100%, used to pass through single input curve as the output if true
                if (Math.Abs(weightingList[i] - weightingList.Sum()) < 0.0001)
                {
                    // A weight within 0.0001 of the total means the other weights sum to about
                    // zero. For example, with weights {0, 5, 0} the total is 5, so only index 1 is
                    // recorded.
                    maxWeightIndex.Add(i);
                }
            }
            //if exactly one curve carries the full weight, pass it through, otherwise perform subsequent operations
            if (maxWeightIndex.Count == 1)
            {

                // Exactly one such curve is returned unchanged apart from NURBS conversion. With
                // none, or with several, the full average is computed.
                int j = maxWeightIndex[0];
                pufAvrCrv = curveCollection[j].ToNurbsCurve();
            }
            else
            {
                //Create list for unwrapping/re-rebuilt curves in the next step
                List<NurbsCurve> nurbsList = new List<NurbsCurve>();

                //Iterate through list of input curves again to account for the new weight index
                for (int i = 0; i < curveCollection.Count; i++)
                {
                    //unwrap the exploded curves and then re-rebuild
                    Curve[] crvexplodearray = curveCollection[i].DuplicateSegments();

                    // For multi-segment curves, every segment above degree 1 is fitted to degree
                    // 4, straight pieces keep their corners, and the pieces are rejoined. Unlike
                    // AverageCurve, the seam and domain are not restored.
                    if (crvexplodearray.Length > 1)
                    {
                        //Make degree 4
                        for (int n = 0; n < crvexplodearray.Length; n++)
                        {
                            if (crvexplodearray[n].Degree > 1)
                            {
                                crvexplodearray[n] = crvexplodearray[n].Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        Curve[] joinedCurves = Curve.JoinCurves(crvexplodearray);
                        // Only the first joined curve is kept.
                        NurbsCurve unwrappedCrv = joinedCurves[0].ToNurbsCurve();
                        nurbsList.Add(unwrappedCrv);
                    }
                    else if (curveCollection[i].IsPolyline() == false)
                    {
                        // A single-segment curve that is not a polyline is fitted to degree 4;
                        // polylines keep their corners in the branch below.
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

                List<int> numOfCtrlPts = new List<int>();
                //Iterate through curve list
                for (int i = 0; i < curveCollection.Count; i++)
                {

                    var degree1CrvCtrlPts = nurbsList[i].Points.ControlPolygon();
                    // The count is taken from the control polygon converted back to NURBS, which
                    // gives the number of polygon vertices.
                    var nurbsDeg1CurvePts = degree1CrvCtrlPts.ToNurbsCurve();
                    int numOfPts = nurbsDeg1CurvePts.Points.Count;
                    numOfCtrlPts.Add(numOfPts);
                }

                //find largest control point number and double it
                int maxCtrlPtNum = numOfCtrlPts.Max() * 2;

                //create list of curves to feed into averaging method
                List<NurbsCurve> nurbsAvgList = new List<NurbsCurve>();
                //Iterate through input curves
                for (int i = 0; i < curveCollection.Count; i++)
                {
                    // Polylines whose count differs from the target get extra vertices so they can
                    // later be read by index; smooth curves, and polylines already at the target,
                    // pass through.
                    if (((Curve)nurbsList[i]).IsPolyline() && numOfCtrlPts[i] != maxCtrlPtNum)
                    {
                        if (numOfCtrlPts[i] == 2)
                        {
                            // A single line is rebuilt as a degree-1 curve with maxCtrlPtNum
                            // points.
                            NurbsCurve rb1 = ((Curve)nurbsList[i]).Rebuild(maxCtrlPtNum, 1, false);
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


                            // Segments get the domain [0,1] so fractional parameters place points
                            // proportionally within each one.
                            Curve[] segments = ((Curve)nurbsList[i]).DuplicateSegments();
                            int length = segments.Length;
                            for (int j = 0; j < length; j++)
                            {
                                segments[j].Domain = new Interval(0, 1);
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
                                // Extra points are spread out at difference / length per segment,
                                // with one more on each of the first remainder segments. Example:
                                // 4 vertices (3 segments) with a target of 10 gives difference 6,
                                // so two per segment at 1/3 and 2/3, for 6 + 4 = 10 points.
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
                                        Point3d midPoints = segments[i4].PointAt(1.0 / (midPtsPerSegment[i4] + 1) * (i2 + 1));
                                        initialPts.Add(midPoints);
                                    }
                                }

                            }
                            // The original vertices are kept. Every point is then ordered by its
                            // closest parameter on the polyline, using Array.Sort with the
                            // parameters as keys.
                            for (int j = 0; j < numOfCtrlPts[i]; j++)
                            {
                                ctrlPts.Add(nurbsList[i].Points[j].Location);
                            }

                            initialPts.AddRange(ctrlPts);

                            for (int k = 0; k < initialPts.Count; k++)
                            {
                                double set;
                                ((Curve)nurbsList[i]).ClosestPoint(initialPts[k], out set);
                                closestT.Add(set);
                            }

                            Point3d[] array1 = initialPts.ToArray();
                            Double[] array2 = closestT.ToArray();
                            Array.Sort(array2, array1);
                            List<Point3d> orderedPts = array1.ToList();

                            // For closed polylines, the first sorted point is moved to the end so
                            // the vertex list ends at the seam.
                            if (((Curve)nurbsList[i]).IsClosed)
                            {
                                Point3d firstPt = orderedPts[0];
                                orderedPts.RemoveAt(0);
                                orderedPts.Insert(orderedPts.Count, firstPt);
                            }
                            // Degree-1 control-point curve through exactly the ordered vertices.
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
                    // Points are stored interleaved: sample j of every curve, then sample j+1.
                    for (int i = 0; i < curveCollection.Count; i++)
                    {
                        if (((Curve)nurbsAvgList[i]).IsPolyline())
                        {
                            pointTest.Add(nurbsAvgList[i].Points[j].Location);
                        }
                        else
                        {
                            // Non-polyline curves are given a [0,1] domain and sampled at evenly
                            // spaced parameters j/(maxCtrlPtNum - 1). For a target of 10 these are
                            // 0, 1/9 … 1.
                            double d = 1.0 / (maxCtrlPtNum - 1);
                            ((Curve)nurbsAvgList[i]).Domain = new Interval(0, 1);
                            Point3d ptt = ((Curve)nurbsAvgList[i]).PointAt(j * d);
                            pointTest.Add(ptt);
                        }
                    }
                }

                //create point list for averaged control points
                List<Point3d> avgCtrlPtList = new List<Point3d>();
                // Each block of curveCollection.Count points is merged into one point.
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
                        // Each point is scaled by its weight over the total. Weights 1 and 3 give
                        // factors 0.25 and 0.75, so the mean sits three quarters of the way toward
                        // the second curve's point.
                        sumPoints = sumPoints + (ptTestCol[i] * (weightingList[i] / weightingList.Sum()));
                    }
                    avgCtrlPtList.Add(sumPoints);

                }
                //find degree one curves it should not be interpolated with
                List<int> indexInfo1 = new List<int>();
                List<int> indexInfo2 = new List<int>();

                //Iterate through curves
                for (int i = 0; i < curveCollection.Count; i++)
                {
                    // Degree is read from nurbsList, before densification, to decide how the
                    // averaged points are joined.
                    if (((Curve)nurbsList[i]).Degree == 1)
                    {
                        indexInfo2.Add(i);
                    }
                    else
                    {
                        indexInfo1.Add(i);
                    }
                }

                // Smooth interpolation is used only when no input curve is of degree 1.
                if (indexInfo1.Count == curveCollection.Count)
                {
                    // When every curve is smooth, one cubic curve interpolates all the averaged
                    // points.
                    Curve curveFromInterpolatedCurve = Curve.CreateInterpolatedCurve(avgCtrlPtList, 3);
                    pufAvrCrv = curveFromInterpolatedCurve.ToNurbsCurve();
                }
                else
                {
                    // When any curve is degree 1, the points are grouped into runs whose step
                    // direction turns by less than one degree, and each run becomes a cubic
                    // interpolation appended to a polycurve.
                    PolyCurve polyCurve = new PolyCurve();
                    Point3dList ptList = null;
                    Vector3d pufAverageVec = Vector3d.Unset;
                    for (int m = 0; m < avgCtrlPtList.Count; m++)
                    {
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
                            Vector3d nextVec = avgCtrlPtList[m] - avgCtrlPtList[m - 1];
                            nextVec.Unitize();
                            double dot = (nextVec) * (pufAverageVec);
                            // Clamping keeps the value inside the domain of Acos despite rounding.
                            if (dot < -1.0) {dot = -1.0;}                            
                            if (dot > 1.0) {dot = 1.0;}

                            double angle = Math.Acos(dot);
                            if (angle < 0.017453292519943295) // less than 1 degree, keep the current run going
                            {
                                pufAverageVec = nextVec;
                                ptList.Add(avgCtrlPtList[m]);
                            }
                            else
                            {
                                // Interpolations that return null are skipped.
                                Curve interpolated = Curve.CreateInterpolatedCurve(ptList, 3);
                                if (interpolated != null)
                                {
                                    polyCurve.Append(interpolated);
                                }

                                pufAverageVec = Vector3d.Unset;
                                ptList = null;
                                // After the increment, m lands on the run's last point, so the
                                // next run starts at that shared corner and consecutive segments
                                // meet.
                                m -= 2; // back the index up by two
                            }
                        }
                    }
                    // The trailing run is added if it holds two or more points.
                    if (ptList != null && ptList.Count > 1)
                    {
                        Curve interpolated = Curve.CreateInterpolatedCurve(ptList, 3);
                        if (interpolated != null) { polyCurve.Append(interpolated); }
                    }
                    // Without any segments, the output stays unset.
                    if (polyCurve.SegmentCount == 0)
                    {
                        return;
                    }
                    pufAvrCrv = polyCurve.ToNurbsCurve();
                }
            }
            // Unlike AverageCurve, the output keeps the domain produced by the build steps.
            DA.SetData(0, pufAvrCrv);
        }
        #endregion

        #region Properties

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfWavCrvIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar, while existing definitions can
            // still find it by its GUID.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Fixed GUID that saved definitions use to find this component.
            get { return new Guid("395fda9d-306a-4437-82db-d03543d9f137"); }
        }

        #endregion
    }
}
