using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._1_Curve
{
  /// <summary>
  /// Grasshopper component that blends a list of curves into one curve. Each curve's points are
  /// scaled by its weight divided by the sum of all weights.
  /// </summary>
  public class WeightedAverageCurve_OBSOLETE_2 : GH_Component
  {
    public WeightedAverageCurve_OBSOLETE_2()
      : base("Weighted Average Curve", "WavCrv", "Solve the arithmetic weighted average for a set of curves.", "Braravel", "Curve")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curves", "C", "Set of curves for averaging", GH_ParamAccess.list);
      pManager.AddNumberParameter("Weights", "W", "Collection of weights for each curve", GH_ParamAccess.list);
      pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and curve degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input curves are refit their control points are redistributed, added to, and removed from based on the curves curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped averages, with curvature based control point distribution.", GH_ParamAccess.item, 3);
      pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input curves are sampled their control points are recreated by equally dividing the curve by the input integer point count. Point Sample results in looser shaped averages, with uniform control point distribution.", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input curves", GH_ParamAccess.item);
    }

    /// <summary>
    /// Pipeline: optionally rebuild or refit each curve, then sample every curve at the same count
    /// of positions. The samples are averaged with weights and interpolated into the result.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)

    {
      // reset variables. declare input variables
      
      List<Curve> curves = new List<Curve> { };
      DA.GetDataList(0, curves);
      List<double> weights = new List<double> { };
      DA.GetDataList(1, weights);
      int refit = 0;
      DA.GetData(2, ref refit);
      int sample = 0;
      DA.GetData(3, ref sample);

      // declare output parameters
      NurbsCurve avrCrv;


      // Input domains are recorded before any rebuild, fit or reparameterisation, because the
      // final curve takes its domain from their overall span.
      List<double> t0 = new List<double> { };
      List<double> t1 = new List<double> { };
      for (int i = 0; i < curves.Count; i++)
      {
        t0.Add(curves[i].Domain.T0);
        t1.Add(curves[i].Domain.T1);
      }

      Interval beamDom = new Interval(0, 1);

      // checking input

      // special case if only one input curve is provided
      if (curves.Count == 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Weighted Average Curve requires atleast two curves, the output curve will be the same as the input curve.");
        avrCrv = curves[0].ToNurbsCurve();
      }

      // checks if there are as many weights as curves
      if (curves.Count != weights.Count && curves.Count != 0 && weights.Count != 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of weights and curves.");
      }
      else if (weights.Sum() == 0 && weights.Count != 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The added weights of all curves equals zero, this is not valid.");
      }

      else
      {
        // find curves that carry the whole weight
        List<int> redomainCrvIndex = new List<int> { };
        // A curve whose weight equals the total within 0.0001 carries all the weight, because the
        // other weights add up to zero. For example, weights 2, 0, 0 give index 0.
        for (int i = 0; i < curves.Count; i++)
        {
          if (Math.Abs(weights[i] - weights.Sum()) < 0.0001)
          {
            redomainCrvIndex.Add(i);
          }
        }

        // special case if only one of the input is relevant as all the other weights are by this curve are 0
        if (redomainCrvIndex.Count == 1)
        {
          int x = redomainCrvIndex[0];
          avrCrv = curves[x].ToNurbsCurve();
        }
        else
        {
          /*REFITTING CRUVES IF INPUT*/
          // this is to make sure the match curve point function works better, as all curves need the same amount of control points.
          List<NurbsCurve> adjCrv = new List<NurbsCurve> { };

          for (int i = 0; i < curves.Count; i++)
          {
            // rebuild curve if sample input
            if (sample > 0)
            {
              curves[i] = curves[i].Rebuild(sample, curves[i].Degree, false) ?? curves[i];
            }

            // refit curve if refit input
            if (refit > 0)
            {
              curves[i] = curves[i].Fit(refit, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance()) ?? curves[i];
            }

            // join curves into one
            Curve[] curveSeg = curves[i].DuplicateSegments();
            // Multi-segment curves are joined into one NURBS curve. Degree-2 segments are first
            // refit to degree 4.
            if (curveSeg.Length > 1)
            {
              Point3d st = curves[i].PointAtStart;
              Interval dom = curves[i].Domain;
              for (int j = 0; j < curveSeg.Length; j++)
              {
                if (curveSeg[j].Degree == 2)
                {
                  curveSeg[j] = curveSeg[j].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
                }
              }
              Curve[] crv;

              crv = Curve.JoinCurves(curveSeg);

              // relocates the curve seam to the original seam point and domain
              crv[0].ClosestPoint(st, out double t);
              crv[0].ChangeClosedCurveSeam(t);
              crv[0].Domain = dom;


              adjCrv.Add(crv[0].ToNurbsCurve());
            }
            else if (curves[i].Degree == 2)
            {
              Curve fcrv = curves[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
              NurbsCurve newCrv = fcrv.ToNurbsCurve();
              adjCrv.Add(newCrv);
            }
            else
            {
              NurbsCurve newCrv = curves[i].ToNurbsCurve();
              adjCrv.Add(newCrv);
            }
          }

          // find the curve with the most amount of control points
          List<int> controlPointCount = new List<int> { };
          for (int i = 0; i < curves.Count; i++)
          {
            Polyline tempPl = adjCrv[i].Points.ControlPolygon();
            NurbsCurve tempCrv = tempPl.ToNurbsCurve();
            int numberCP = tempCrv.Points.Count;
            controlPointCount.Add(numberCP);
          }
          // Every curve is sampled at twice the largest control-point count. For example, a
          // largest count of 5 gives 10 samples per curve.
          int totalCP = controlPointCount.Max() * 2;

          // we now have a list of curves that are all matched regarding control points and domains

          List<NurbsCurve> crvList = new List<NurbsCurve> { };
          // Smooth curves are sampled by parameter later on. Polylines instead get exactly totalCP
          // vertices here, so that vertex i can be read directly.
          for (int i = 0; i < curves.Count; i++)
          {
            if (!adjCrv[i].IsPolyline())
            {
              crvList.Add(adjCrv[i]);
            }
            else
            {
              if (controlPointCount[i] == totalCP)
              {
                crvList.Add(adjCrv[i]);
              }
              else
              {
                // we need to create a new polyline with custom location of control points to match curves.

                // if polyline has only 2 control points, we just rebuild it with the total amount of control points rather than matching
                if (controlPointCount[i] == 2)
                {
                  // A two-point line is rebuilt as a degree-1 curve with totalCP evenly spaced
                  // control points.
                  NurbsCurve curve2 = ((Curve)adjCrv[i]).Rebuild(totalCP, 1, false);
                  crvList.Add(curve2);
                }
                else
                {
                  // find the difference between amount of control points on initial curve, and total amount of control points    
                  int diff = Math.Abs(controlPointCount[i] - totalCP);
                  // make a list of points
                  List<Point3d> points1 = new List<Point3d> { };
                  // make a list of points at control points
                  List<Point3d> points2 = new List<Point3d> { };

                  // make a list of parameters including 0 and 1
                  List<double> param = new List<double> { };
                  Curve[] curveSeg = adjCrv[i].DuplicateSegments();
                  int curveSegCount = curveSeg.Length;

                  for (int j = 0; j < curveSegCount; j++)
                  {
                    // Each segment is set to the domain 0..1, so PointAt(0.5) is the segment
                    // midpoint and fractions are spread evenly along it.
                    curveSeg[j].Domain = beamDom;
                  }

                  // When diff is no larger than the segment count, one midpoint is added to each
                  // of the first diff segments.
                  if (!(diff > curveSegCount))
                  {
                    // divides the polyline into closest equal segments
                    for (int j = 0; j < diff; j++)
                    {
                      Point3d pt = curveSeg[j].PointAt(0.5);
                      points1.Add(pt);
                    }
                  }
                  else
                  {
                    // divides the polyline into equal segments
                    int amountPointsEach = diff / curveSegCount;
                    int remainderPoints = diff % curveSegCount;
                    List<int> remainders = new List<int> { };
                    for (int j = 0; j < curveSegCount; j++)
                    {
                      remainders.Add(amountPointsEach);
                    }

                    for (int j = 0; j < remainderPoints; j++)
                    {
                      remainders[j] += 1;
                    }

                    for (int j = 0; j < curveSegCount; j++)
                    {
                      int remainder = remainders[j];
                      for (int k = 0; k < remainder; k++)
                      {
                        Point3d pt = curveSeg[j].PointAt((1.00 / (remainder + 1)) * (k + 1));
                        points1.Add(pt);
                      }
                    }
                  }

                  for (int j = 0; j < controlPointCount[i]; j++)
                  {
                    points2.Add(adjCrv[i].Points[j].Location);
                  }

                  points1.AddRange(points2);

                  // The new points and the original vertices are mixed together, so each one is
                  // ordered by its closest-point parameter on the polyline.
                  for (int j = 0; j < points1.Count; j++)
                  {
                    ((Curve)adjCrv[i]).ClosestPoint(points1[j], out double t);
                    param.Add(t);
                  }

                  Point3d[] points = points1.ToArray();
                  double[] parameter = param.ToArray();

                  Array.Sort(parameter, points);

                  List<Point3d> list = points.ToList();

                  // remove duplicate point from start of curve for closed curves
                  if (((Curve)adjCrv[i]).IsClosed)
                  {
                    Point3d temp = list[0];
                    list.RemoveAt(0);
                    list.Insert(list.Count, temp);
                  }

                  // The result is a degree-1 curve whose control points are the merged vertices,
                  // so its shape stays the same as the polyline.
                  Curve fitCrv = Curve.CreateControlPointCurve(list, 1);

                  NurbsCurve curve = fitCrv.ToNurbsCurve();

                  crvList.Add(curve);
                }
              }
            }
          }

          // Divide into points and find average points
          // Create empty list for storing points
          List<Point3d> pts = new List<Point3d> { };
          // pts is filled row by row, one row per sample index i. The point for curve j in row i
          // is at i * curves.Count + j.
          for (int i = 0; i < totalCP; i++)
          {
            for (int j = 0; j < curves.Count; j++)
            {
              // if polyline don't normalize parameter
              if (crvList[j].IsPolyline())
              {
                // Reading Points[i] requires each polyline to have at least totalCP control points
                // after the matching step.
                pts.Add(crvList[j].Points[i].Location);
              }
              else
              {
                // Non-polylines are reparameterised to 0..1 and sampled evenly, including both
                // ends. For example, totalCP 10 gives a step of 1/9.
                double stepSize = 1 / ((double)totalCP - 1);
                crvList[j].Domain = beamDom;
                Point3d pt = (crvList[j]).PointAt((double)i * stepSize);
                pts.Add(pt);
              }
            }
          }
          List<Point3d> avrPts = new List<Point3d> { };
          for (int i = 0; i < pts.Count / curves.Count; i++)
          {
            List<Point3d> ptsToAvr = new List<Point3d> { };
            // collects points with same parameter on each curve into new list
            for (int j = 0; j < curves.Count; j++)
            {
              Point3d pt = pts[i * curves.Count + j];
              ptsToAvr.Add(pt);
            }

            // calculates the average of the list with points, with weight applied
            Point3d summedPt = new Point3d(0, 0, 0);
            for (int j = 0; j < curves.Count; j++)
            {
              // Each weight is normalised by the total. For example, weights 1 and 3 contribute
              // 0.25 and 0.75 of each point.
              summedPt = summedPt + ptsToAvr[j] * (weights[j] / weights.Sum());
            }

            // add it to list
            avrPts.Add(summedPt);
          }

          /*Degree checker*/
          /* This is to test if all input curves have all been degree 1 or all input curves have all been degree 3, 
           * if they have all been the same checker it will avoid artifacs. */
          List<int> degreeChecker = new List<int> { };
          List<int> secondChecker = new List<int> { };
          for (int i = 0; i < curves.Count; i++)
          {
            if (adjCrv[i].Degree == 1)
            {
              secondChecker.Add(i);
            }
            else
            {
              degreeChecker.Add(i);
            }
          }

          if (degreeChecker.Count == curves.Count && degreeChecker.All(k => adjCrv[k].Degree == 3))
          {
            Curve avc = Curve.CreateInterpolatedCurve(avrPts, 3);
            avrCrv = avc.ToNurbsCurve();
          }
          else
          {
            // Sometimes this soultion doest work properly, due to the tolerance of the curve being to big in some sections, 
            // so we remove unesarry control points in these sections.
            PolyCurve crvPl = new Rhino.Geometry.PolyCurve();
            Point3dList crvList1 = null;
            Vector3d lastVector = Vector3d.Unset;
            for (int i = 0; i < avrPts.Count; i++)
            {
              if (crvList1 == null)
              {
                crvList1 = new Point3dList();
                crvList1.Add(avrPts[i]);
                continue;
              }

              if (!lastVector.IsValid)
              {
                crvList1.Add(avrPts[i]);
                lastVector = avrPts[i] - avrPts[i - 1];
                lastVector.Unitize();
                continue;
              }

              // test the angle between the current curvelist's last segment and this new point
              Vector3d tempVector = avrPts[i] - avrPts[i - 1];
              tempVector.Unitize();
              double dot = tempVector * lastVector;
              // Rounding can push the dot product of two unit vectors slightly outside -1..1, and
              // Math.Acos returns NaN for values outside that range.
              if (dot < -1)
              {
                dot = -1;
              }

              if (dot > 1)
              {
                dot = 1;
              }

              double angle = Math.Acos(dot);

              // angle differs too much so we rebuild add resume
              if (angle < (1 * (Math.PI / 180)))
              {
                lastVector = tempVector;
                crvList1.Add(avrPts[i]);
              }
              else
              {
                Curve crv = Curve.CreateInterpolatedCurve(crvList1, 3);

                if (crv != null)
                {
                  _ = crvPl.Append(crv);
                }
                lastVector = Vector3d.Unset;
                crvList1 = null;
                // i -= 2 works together with the loop's i++, so the next run restarts at the
                // previous point. This makes consecutive runs share an endpoint, which lets them
                // append as a connected polycurve.
                i -= 2;
              }
            }

            if (crvList1 != null)
            {
              // A run with a single point cannot be interpolated, so it is dropped.
              if (crvList1.Count > 1)
              {
                Curve crv = Curve.CreateInterpolatedCurve(crvList1, 3);

                if (crv != null)
                {
                  _ = crvPl.Append(crv);
                }
              }
            }

            // Messy Workaround:
            if (crvPl.SegmentCount == 0)
            {
              return;
            }
            else
            {
              avrCrv = crvPl.ToNurbsCurve();
            }
          }
        }

        // The result takes the span from the smallest input start to the largest input end. For
        // example, inputs [0,1] and [2,5] give [0,5].
        avrCrv.Domain = new Interval(t0.Min(), t1.Max());

        DA.SetData(0, avrCrv);
      }
    }
  
  protected override System.Drawing.Bitmap Icon => Properties.Resources.PfWavCrvIcon;

    public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;


    public override Guid ComponentGuid => new Guid("cf4004c5-73cc-45f9-a5ec-fac0c3d449e9");
  }
}
