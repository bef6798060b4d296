/*
 * Averages a list of curves into one NURBS curve inside a Grasshopper component. SolveInstance can
 * rebuild and refit each input. It raises curves that split into several pieces, and degree-2
 * curves, to degree-4 pieces, and it brings polyline inputs to a shared control point count by
 * inserting points along their segments. It then samples every curve at the same number of
 * stations and averages the samples station by station. A smooth curve is rebuilt by interpolating
 * runs of nearly collinear averaged points into a polycurve, and the result takes the widest
 * domain found among the inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._1_Curve
{
    /// <summary>
    /// Component with one curve list input and two integer options; all the work happens in
    /// SolveInstance, and no state is kept between solutions.
    /// </summary>
    public class AverageCurve_OBSOLETE_2 : GH_Component
    {
        public AverageCurve_OBSOLETE_2()
            : base("Average Curve", "AvrCrv", "Solve the arithmetic average for a set of curves.", "Braravel",
                "Curve")
        {
        }

        /// <summary>
        /// Registration order fixes the indices read in SolveInstance: 0 is the curves, 1 the refit
        /// degree (default 3, so refitting is on unless set to 0) and 2 the sample count (default
        /// 0, off).
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // curves
            pManager.AddCurveParameter("Curves", "C", "Set of curves for averaging", GH_ParamAccess.list);
            // Refit or Resample
            pManager.AddIntegerParameter("Refit", "R",
                "Optional Refit match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" +
                Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped averages, with curvature based control point distribution.",
                GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Point Sample", "P",
                "Optional Point Sample match method." + Environment.NewLine +
                "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " +
                Environment.NewLine + Environment.NewLine +
                "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped averages, with uniform control point distribution.",
                GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input curves",
                GH_ParamAccess.item);
        }

        /// <summary>
        /// Any value of 0 or below on inputs 1 and 2 turns that option off. Both options can be on
        /// at once, and then rebuilding runs before fitting.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var dupInput = new List<Curve>();
            DA.GetDataList(0, dupInput);

            var fitByRefitCurve = 0;
            DA.GetData(1, ref fitByRefitCurve);
            var fitByPoints = 0;
            DA.GetData(2, ref fitByPoints);

            NurbsCurve output;

            // Domain ends are collected before any rebuilding changes the curves, so the output
            // spans from the smallest start to the largest end; domains [0,1] and [2,5] give
            // [0,5].
            var startPointEndPointList1 = new List<double>();
            var startPointEndPointList2 = new List<double>();

            for (var a = 0; a < dupInput.Count; a++)
            {
                startPointEndPointList1.Add(dupInput[a].Domain.T0);
                startPointEndPointList2.Add(dupInput[a].Domain.T1);
            }

            // Shared unit interval that normalizes segment and curve domains, so a parameter such
            // as 0.5 means the same relative position on every piece.
            var inToutDomain = new Interval(0, 1);

            // With a single curve there is nothing to average, so the curve passes through as
            // NURBS but still gets the domain assignment at the end.
            if (dupInput.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Average Curve requires atleast two curves, the output curve will be the same as the input curve.");
                output = dupInput[0].ToNurbsCurve();
            }
            else
            {
                var dupInputRefitOrResample = new List<NurbsCurve>();

                for (var i = 0; i < dupInput.Count; i++)
                {
                    // refit the input curve to regper control point positions
                    if (fitByPoints > 0)
                    {
                        // Rebuild keeps the curve's degree and sets its control point count to the
                        // sample value; a null result leaves the curve unchanged.
                        dupInput[i] = (Curve) dupInput[i]
                            .Rebuild(fitByPoints, dupInput[i].Degree, false) ?? dupInput[i];
                    }

                    // Fitting uses the document's distance and angle tolerances. It runs after any
                    // rebuild, so with both options positive it refits the sampled curve, and it
                    // also falls back to the input on null.
                    if (fitByRefitCurve > 0)
                    {
                        dupInput[i] = dupInput[i]
                            .Fit(fitByRefitCurve, DocumentTolerance(), DocumentAngleTolerance()) ?? dupInput[i];
                    }

                    // More than one segment means each degree-2 piece is refit to degree 4 and the
                    // pieces are rejoined. The seam and domain are then restored so the joined
                    // curve starts where the input did.
                    var segment = dupInput[i].DuplicateSegments();
                    if (segment.Length > 1)
                    {
                        var seamStartPoint = dupInput[i].PointAtStart;
                        var domain = dupInput[i].Domain;

                        for (var s = 0; s < segment.Length; s++)
                        {
                            if (segment[s].Degree == 2)
                            {
                                segment[s] = segment[s]
                                    .Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                            }
                        }

                        var crv = Curve.JoinCurves(segment);

                        // Only the first curve returned by JoinCurves is used. Its seam is moved
                        // to the parameter nearest the saved start point before the saved domain
                        // is reapplied.
                        double pa;
                        crv[0].ClosestPoint(seamStartPoint, out pa);
                        crv[0].ChangeClosedCurveSeam(pa);
                        crv[0].Domain = domain;

                        var dupNurbsCrvGoo = crv[0].ToNurbsCurve();
                        dupInputRefitOrResample.Add(dupNurbsCrvGoo);
                    }
                    else if (dupInput[i].Degree == 2)
                    {
                        // refit the curve so the control point positions align
                        var dupCrvGoo = dupInput[i]
                            .Fit(4, DocumentTolerance(), DocumentAngleTolerance());
                        // Degree-2 curves become degree 4 through the fit above, and the fitted
                        // result is converted to NURBS.
                        var dupNurbsCrvGoo = dupCrvGoo.ToNurbsCurve();
                        dupInputRefitOrResample.Add(dupNurbsCrvGoo);
                    }
                    else
                    {
                        // All other curves are only converted to NURBS, with no change of shape.
                        var dupNurbsCrvGoo = dupInput[i].ToNurbsCurve();
                        dupInputRefitOrResample.Add(dupNurbsCrvGoo);
                    }
                }

                var controlPointCountList = new List<int>();

                // find the control point count of each curve
                for (var i = 0; i < dupInput.Count; i++)
                {
                    // The count comes from the control polygon turned into a degree-1 NURBS, which
                    // gives one point per polygon vertex.
                    var polyline =
                        dupInputRefitOrResample[i].Points.ControlPolygon();
                    var polylineNurb = polyline.ToNurbsCurve();
                    var controlPointCount = polylineNurb.Points.Count;
                    controlPointCountList.Add(controlPointCount);
                }

                // Doubling the largest count gives every polyline a positive number of points to
                // insert; counts 4, 6 and 5 give a target of 12.
                var controlPointCountMax = controlPointCountList.Max() * 2;

                // turn all the curves into polylines with (controlPointCountMax) control points.
                var allPolylineCrv1 = new List<NurbsCurve>();

                for (var i = 0; i < dupInput.Count; i++)
                {
                    // curves that are not polylines or already match controlPointCountMax are kept as they are
                    if (!dupInputRefitOrResample[i].IsPolyline() ||
                        controlPointCountList[i] == controlPointCountMax)
                    {
                        var output1 = dupInputRefitOrResample[i];
                        allPolylineCrv1.Add(output1);
                    }

                    // a line will need to rebuild with just two points
                    else if (controlPointCountList[i] == 2)
                    {
                        // A two-point polyline is a single segment, so it is rebuilt as a degree-1
                        // curve carrying the target number of points.
                        var output1 = dupInputRefitOrResample[i]
                            .Rebuild(controlPointCountMax, 1, false);
                        allPolylineCrv1.Add(output1);
                    }
                    // manipulate data by extracting control points
                    else
                    {
                        // making a list of points for reconstructing a curve
                        var ptListFirstBatch = new List<Point3d>();
                        // new curve point added at equal distance between segments
                        var ptListInBetween = new List<Point3d>();
                        // all the points added with the computation of the closest point
                        var ptListAllOrdered1 = new List<Point3d>();
                        // list of parameters of ptlist for use in the computation of the closest point
                        var parA = new List<double>();

                        // Each segment gets the unit domain, so PointAt(.5) is its parameter
                        // midpoint and the fractions below divide it evenly in parameter.
                        var segment = dupInputRefitOrResample[i].DuplicateSegments();
                        var segCount = segment.Length;

                        for (var j = 0; j < segCount; j++)
                        {
                            segment[j].Domain = inToutDomain;
                        }

                        // Here this always equals the target minus the current count, because the
                        // target is twice the maximum.
                        var controlPointNeeded = Math.Abs(controlPointCountList[i] - controlPointCountMax);

                        // When no more points are missing than there are segments, one midpoint
                        // goes into each of the first segments in order.
                        if (controlPointNeeded <= segCount)
                        {
                            for (var j = 0; j < controlPointNeeded; j++)
                            {
                                var pt = segment[j].PointAt(.5);
                                ptListInBetween.Add(pt);
                            }
                        }
                        else
                        {
                            // Otherwise every segment gets the quotient and the first rem segments
                            // get one more, placed at equal fractions inside each segment. For
                            // example, 7 points over 3 segments give counts 3, 2 and 2: segment 0
                            // gets 1/4, 2/4 and 3/4, and the others get 1/3 and 2/3.
                            var div = controlPointNeeded / segCount;
                            var rem = controlPointNeeded % segCount;

                            var lst = new List<int>();
                            for (var j = 0; j < segCount; j++)
                            {
                                lst.Add(div);
                            }

                            for (var j = 0; j < rem; j++)
                            {
                                lst[j] = lst[j] + 1;
                            }

                            for (var j = 0; j < segCount; j++)
                            {
                                for (var k = 0; k < lst[j]; k++)
                                {
                                    var pt = segment[j].PointAt(1.0 / (lst[j] + 1.0) * (k + 1.0));
                                    ptListInBetween.Add(pt);
                                }
                            }
                        }

                        // The original control points are added after the new ones; their order
                        // does not matter yet, because the next step sorts by curve parameter.
                        for (var j = 0; j < controlPointCountList[i]; j++)
                        {
                            ptListFirstBatch.Add(dupInputRefitOrResample[i].Points[j].Location);
                        }

                        ptListInBetween.AddRange(ptListFirstBatch);

                        // Each point is projected back onto the source curve to get its parameter.
                        // Array.Sort then reorders the points by those keys, so each new vertex
                        // lands between the right original ones.
                        for (var j = 0; j < ptListInBetween.Count; j++)
                        {
                            double a;
                            dupInputRefitOrResample[i].ClosestPoint(ptListInBetween[j], out a);
                            parA.Add(a);
                        }

                        var arrayA = ptListInBetween.ToArray();
                        var paramA = parA.ToArray();

                        Array.Sort(paramA, arrayA);
                        ptListAllOrdered1 = arrayA.ToList();

                        // The first and last vertices of a closed polyline coincide; moving the
                        // first sorted point to the end keeps the rebuilt polygon closed.
                        if (dupInputRefitOrResample[i].IsClosed)
                        {
                            var ptLast = ptListAllOrdered1[0];
                            ptListAllOrdered1.RemoveAt(0);
                            ptListAllOrdered1.Insert(ptListAllOrdered1.Count, ptLast);
                        }

                        // A degree-1 control point curve through the ordered points, which is a
                        // polyline with the target vertex count.
                        var output1 = Curve.CreateControlPointCurve(ptListAllOrdered1, 1).ToNurbsCurve();

                        allPolylineCrv1.Add(output1);
                    }
                }

                // evaulte the points on each curve
                var ptList2 = new List<Point3d>();
                // Samples are stored station by station, so curve j at station i sits at index i*N
                // + j. Polylines use their i-th control point, while other curves are
                // reparameterized to [0,1] and evaluated at i/(target-1); a target of 12 gives
                // steps of 1/11 from 0 to 1.
                for (var i = 0; i < controlPointCountMax; i++)
                {
                    for (var j = 0; j < dupInput.Count; j++)
                    {
                        if (allPolylineCrv1[j].IsPolyline())
                        {
                            ptList2.Add(allPolylineCrv1[j].Points[i].Location);
                        }
                        else
                        {
                            var parTime = 1.0 / (controlPointCountMax - 1.0);
                            allPolylineCrv1[j].Domain = inToutDomain;
                            var pt = allPolylineCrv1[j].PointAt(i * parTime);
                            ptList2.Add(pt);
                        }
                    }
                }

                // add all the evaluated point to create an average point and create a polyline
                var ptList3 = new List<Point3d>();
                // Each group of N consecutive samples is averaged. The weight .5/(N*.5) equals
                // 1/N, so with 4 curves each point contributes a quarter.
                for (var i = 0; i < ptList2.Count / dupInput.Count; i++)
                {
                    var lsta = new List<Point3d>();
                    for (var j = 0; j < dupInput.Count; j++)
                    {
                        var pt = ptList2[i * dupInput.Count + j];
                        lsta.Add(pt);
                    }

                    var combinePt = new Point3d(0, 0, 0);
                    for (var j = 0; j < dupInput.Count; j++)
                    {
                        combinePt = combinePt +
                                    lsta[j]*(.5/(dupInput.Count*.5));
                    }

                    ptList3.Add(combinePt);
                }

                // attempt to smooth the polyline
                var polyCrv = new PolyCurve();
                // A null list means no run of points is open, and an unset previousVector means
                // the open run holds only its first point.
                Point3dList controlPointsForCurve = null;
                var previousVector = Vector3d.Unset;
                // Points are grouped into runs whose successive directions turn by less than one
                // degree. Each run is closed by interpolating a degree-3 curve through it and
                // appending that curve to the polycurve.
                for (var a = 0; a < ptList3.Count; a++)
                {
                    if (controlPointsForCurve == null)
                    {
                        controlPointsForCurve = new Point3dList();
                        controlPointsForCurve.Add(ptList3[a]);
                    }
                    else if (!previousVector.IsValid)
                    {
                        controlPointsForCurve.Add(ptList3[a]);
                        previousVector = ptList3[a] - ptList3[a - 1];
                        previousVector.Unitize();
                    }
                    else
                    {
                        var vector = ptList3[a] - ptList3[a - 1];
                        vector.Unitize();
                        var dotProduct = vector * previousVector;
                        // Clamping keeps rounding error from pushing the dot product outside the
                        // range Acos accepts, which would yield NaN.
                        if (dotProduct < -1.0)
                        {
                            dotProduct = -1.0;
                        }

                        if (dotProduct > 1.0)
                        {
                            dotProduct = 1.0;
                        }

                        var angleRadian = Math.Acos(dotProduct);

                        if (angleRadian < 1.0*(Math.PI/180.0))
                        {
                            previousVector = vector;
                            controlPointsForCurve.Add(ptList3[a]);
                        }
                        else
                        {
                            var curve1 = Curve.CreateInterpolatedCurve(controlPointsForCurve, 3);
                            if (curve1 != null)
                            {
                                polyCrv.Append(curve1);
                            }

                            previousVector = Vector3d.Unset;
                            controlPointsForCurve = null;
                            // Stepping back two, then taking the loop's increment, restarts at the
                            // previous point. The next run therefore begins at the last point of
                            // the closed run, and the appended pieces meet end to end.
                            a = a - 2;
                        }
                    }
                }

                // The last open run is turned into a curve only if it has at least two points.
                if (controlPointsForCurve != null && controlPointsForCurve.Count > 1)
                {
                    var curve1 = Curve.CreateInterpolatedCurve(controlPointsForCurve, 3);
                    if (curve1 != null)
                    {
                        polyCrv.Append(curve1);
                    }
                }

                // If no piece was built, the component ends without setting its output.
                if (polyCrv.SegmentCount == 0)
                {
                    return;
                }

                output = polyCrv.ToNurbsCurve();
            }

            output.Domain = new Interval(startPointEndPointList1.Min(), startPointEndPointList2.Max());

            DA.SetData(0, output);
        }

        protected override Bitmap Icon
        {
            get { return Braravel.Properties.Resources.PfAvrCrvIcon; }
        }

        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Fixed identifier that saved definitions use to find this component; changing it
            // breaks that link.
            get { return new Guid("6c1ca2b4-cea9-4f22-b098-cfcd07818f1e"); }
        }
    }
}
