using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._1_Curve
{
  /// <summary>
  /// Grasshopper component that takes the plain, unweighted mean of a list of curves. It uses the
  /// same matching, sampling and run-splitting steps as the weighted version.
  /// </summary>
  public class AverageCurve_OBSOLETE : GH_Component
  {
    public AverageCurve_OBSOLETE()
      : base("Average Curve", "AvrCrv", "Solve the arithmetic average for a set of curves.", "Braravel", "Curve")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curves", "C", "Curves for averaging", GH_ParamAccess.list);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input curves", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)

    {
      // reset variables
      List<Curve> orgCrv = new List<Curve> { };

      // Extract Curves
      // Set output parameters

      DA.GetDataList(0, orgCrv);

      NurbsCurve avrCrv;

      Interval beamDom = new Interval(0, 1);

      // With a single input curve, the result is that curve converted to NURBS.
      if (orgCrv.Count == 1)
      {
        avrCrv = orgCrv[0].ToNurbsCurve();
      }

      else
      {
        // REFITTING CRUVES
        // this is to make sure the match curve point function works better, as all curves need the same amount of control points.
        List<NurbsCurve> adjCrv = new List<NurbsCurve> { };

        for (int i = 0; i < orgCrv.Count; i++)
        {
          // join curves into one
          Curve[] curveSeg = orgCrv[i].DuplicateSegments();
          if (curveSeg.Length > 1)
          {
            // Here every segment above degree 1 is refit to degree 4 before joining, not only
            // degree-2 segments. The seam and domain are not restored afterwards.
            for (int j = 0; j < curveSeg.Length; j++)
            {
              if (curveSeg[j].Degree > 1)
              {
                curveSeg[j] = curveSeg[j].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
              }
            }
            Curve[] crv;
            crv = Curve.JoinCurves(curveSeg);

            NurbsCurve newCrv = crv[0].ToNurbsCurve();

            adjCrv.Add(newCrv);
          }
          else if (!orgCrv[i].IsPolyline())
          {
            Curve fcrv = orgCrv[i].Fit(4, GH_Component.DocumentTolerance(), GH_Component.DocumentAngleTolerance());
            NurbsCurve newCrv = fcrv.ToNurbsCurve();
            adjCrv.Add(newCrv);
          }
          else
          {
            NurbsCurve newCrv = orgCrv[i].ToNurbsCurve();
            adjCrv.Add(newCrv);
          }
        }

        // find the curve with the most amount of control points
        List<int> controlPointCount = new List<int> { };
        for (int i = 0; i < orgCrv.Count; i++)
        {
          Polyline tempPl = adjCrv[i].Points.ControlPolygon();
          NurbsCurve tempCrv = tempPl.ToNurbsCurve();
          int numberCP = tempCrv.Points.Count;
          controlPointCount.Add(numberCP);
        }
        // Every curve is sampled at twice the largest control-point count. For example, a largest
        // count of 6 gives 12 samples.
        int totalCP = controlPointCount.Max() * 2;

        // we now have a list of curves that are all matched regarding control points and domains

        List<NurbsCurve> crvList = new List<NurbsCurve> { };
        for (int i = 0; i < orgCrv.Count; i++)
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
                  curveSeg[j].Domain = beamDom;
                }

                // The extra vertices go either as midpoints on the first diff segments, or spread
                // evenly with the remainder going to the leading segments.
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

                // Ordering by closest-point parameter puts the new points and the original
                // vertices in their correct order along the polyline.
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

        // The points are stored row by row, one row per sample index. The point for curve j in row
        // i is at i * orgCrv.Count + j.
        for (int i = 0; i < totalCP; i++)
        {
          for (int j = 0; j < orgCrv.Count; j++)
          {
            // if polyline don't normalize parameter
            if (crvList[j].IsPolyline())
            {
              pts.Add(crvList[j].Points[i].Location);
            }
            else
            {
              // Non-polylines are set to the domain 0..1 and sampled evenly, including both ends.
              // For example, totalCP 12 gives a step of 1/11.
              double stepSize = 1 / ((double)totalCP - 1);
              crvList[j].Domain = beamDom;
              Point3d pt = (crvList[j]).PointAt((double)i * stepSize);
              pts.Add(pt);
            }
          }
        }

        List<Point3d> avrPts = new List<Point3d> { };

        for (int i = 0; i < pts.Count / orgCrv.Count; i++)
        {
          List<Point3d> ptsToAvr = new List<Point3d> { };

          // collects points with same parameter on each curve into new list
          for (int j = 0; j < orgCrv.Count; j++)
          {
            Point3d pt = pts[i * orgCrv.Count + j];
            ptsToAvr.Add(pt);
          }

          // calculates the average of the list with points
          Point3d summedPt = new Point3d(0, 0, 0);
          for (int j = 0; j < orgCrv.Count; j++)
          {
            // 0.5 / (n * 0.5) equals 1/n. For example, with 4 curves each point contributes 0.25.
            summedPt = summedPt + ptsToAvr[j] * (0.5 / (orgCrv.Count * 0.5));
          }

          // add it to list
          avrPts.Add(summedPt);
        }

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
          // The dot product is clamped to -1..1 so that Math.Acos does not return NaN when
          // rounding leaves it just outside that range.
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
            // Together with the loop's i++, this restarts the next run at the previous point, so
            // consecutive runs share an endpoint.
            i -= 2;
          }
        }

        if (crvList1 != null)
        {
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

      DA.SetData(0, avrCrv);
    }
  
  protected override System.Drawing.Bitmap Icon => Properties.Resources.PfAvrCrvIcon;

    public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;


    public override Guid ComponentGuid => new Guid("5dfde112-f7e0-4b98-a16e-fd93077d9bf1");
  }
}
