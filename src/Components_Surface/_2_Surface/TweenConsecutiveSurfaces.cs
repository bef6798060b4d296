/*
 * Produces in-between surfaces for each consecutive pair in a list of surfaces, with one result
 * per pair and per factor, ordered pair by pair. The inputs are transposed and can be resampled or
 * refit. Any surface of degree 2 or less is rebuilt to degree 3, and all are converted to NURBS
 * with unit domains so that the same (u, v) values line up across surfaces. A curved path is used
 * when the interpolation type is 1–3, there are at least three surfaces and the degree is above 1.
 * In that case each output point comes from a curve interpolated through the matching point of
 * every surface; otherwise each pair is joined by ruled strips and a loft. Every result is
 * transposed back before output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._2_Surface
{
  /// <summary>
  /// Grasshopper component in the Braravel tab, Surface group, with list access for surfaces and
  /// factors.
  /// </summary>
  public class TweenConsecutiveSurfaces : GH_Component
  {
    public TweenConsecutiveSurfaces()
      : base("Tween Consecutive Surfaces", "TwnConSrfs", "Tween consecutively between a set of surfaces, trimmed surfaces will be treated as untrimmed.", "Braravel", "Surface")
    {
    }

    /// <summary>
    /// Parameter indices 0–7 here are the indices SolveInstance reads with GetData, so reordering
    /// inputs means changing both places.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to tween between", GH_ParamAccess.list);
      // Every factor is applied to every consecutive pair, so the output count is (pairs) ×
      // (factors).
      pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface at S, 1.0 = Surface at S +1)", GH_ParamAccess.list, 0.5);
      pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input surface set and the tween path curvature", GH_ParamAccess.item, false);
      pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);

      pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
      // Type 0 selects the ruled and loft branch, while types 1–3 pick knotList entries as
      // interpolType - 1.
      pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);

      pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
      pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surfaces", GH_ParamAccess.list);
    }


    /// <summary>
    /// GetData results are not checked, so any input left empty keeps either its registered default
    /// or the local initial value.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<Surface> surfList = new List<Surface>();
      DA.GetDataList(0, surfList);

      List<double> factorList = new List<double>();
      DA.GetDataList(1, factorList);

      bool weighted = false;
      DA.GetData(2, ref weighted);

      bool loop = false;
      DA.GetData(3, ref loop);

      int degree = 0;
      DA.GetData(4, ref degree);

      int interpolType = 0;
      DA.GetData(5, ref interpolType);

      int refit = 0;
      DA.GetData(6, ref refit);

      int sample = 0;
      DA.GetData(7, ref sample);
      /////////////////
      // Surface Functions
      List<Surface> outSrfs = new List<Surface>();

      // Only a list of exactly one surface stops the solve. With Loopback off, an empty list forms
      // no pair and yields an empty output.
      if (surfList.Count == 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Surfaces requires atleast two surfaces. Tweens will be null in lists containing only one surface.");
        return;
      }

      if (interpolType < 0 || interpolType > 3)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
        interpolType = 0;
      }

      // Degree is made positive, then 0 or an even value is raised by one. For example, -4 becomes
      // 4 and then 5, 0 becomes 1, and 2 becomes 3.
      degree = Math.Abs(degree);

      if (degree <= 0 || degree % 2 == 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
        degree = degree + 1;
      }

      // This only warns: weighting is read solely in the curved-path branch, which needs a nonzero
      // type, three or more surfaces and a degree above 1.
      if ((!(interpolType != 0 && surfList.Count >= 3) || degree == 1) && weighted == true)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
      }

      if (loop)
      {
        // Appending the first surface adds one more pair, from the last surface back to the first,
        // and makes the periodic knot styles be chosen below.
        surfList.Add(surfList[0]);
      }

      Surface outSrf;
      Interval unit = new Interval(0.0, 1.0);

      for (int i = 0; i < surfList.Count; i++)
      {
        // Transposing swaps u and v, so all u-direction work below acts on the inputs' v
        // direction. Every returned surface is transposed again to restore the input orientation.
        surfList[i] = surfList[i].Transpose();
      }

      if (sample > 0)
      {
        for (int i = 0; i < surfList.Count; i++)
        {
          // Keeps each surface's degrees but recreates it with sample × sample control points, and
          // a null result leaves the surface as it was.
          Surface sampledSrf = surfList[i].Rebuild(surfList[i].Degree(0), surfList[i].Degree(1), sample, sample);

          if (sampledSrf != null)
          {
            surfList[i] = sampledSrf;
          }
        }
      }

      if (refit > 0)
      {
        // Attempt to refit all provided surfaces to the target surface degree,
        // surfaces that cannot be refit are kept as they are
        for (int i = 0; i < surfList.Count; i++)
        {
          // The same degree is used in both directions at document tolerance. Because this runs
          // after sampling, enabling both refits the sampled surface.
          Surface baseSrf = surfList[i].Fit(refit, refit, GH_Component.DocumentTolerance());

          if (baseSrf != null)
          {
            surfList[i] = baseSrf;
          }
        }
      }
      /////////////////
      // Rebuild Surfaces if control point count low
      List<NurbsSurface> rebuildSrfs = new List<NurbsSurface>();

      for (int i = 0; i < surfList.Count; i++)
      {
        // A degree of 1 or 2 in either direction triggers a degree-3 rebuild with three times the
        // control points in each direction; for example, a 4 × 5 point surface becomes 12 × 15.
        if (surfList[i].Degree(0) <= 2 || surfList[i].Degree(1) <= 2)
        {
          NurbsSurface tempSrf = surfList[i].Rebuild(3, 3, surfList[i].ToNurbsSurface().Points.CountU * 3, surfList[i].ToNurbsSurface().Points.CountV * 3);

          rebuildSrfs.Add(tempSrf);
        }
        else
        {
          NurbsSurface tempSrf = surfList[i].ToNurbsSurface();

          rebuildSrfs.Add(tempSrf);
        }
      }
      /////////////////
      // Domain Remap
      for (int i = 0; i < rebuildSrfs.Count; i++)
      {
        // Unit domains let the same (u, v) sample address corresponding locations on every
        // surface, whatever its original parameterisation.
        rebuildSrfs[i].SetDomain(0, unit);
        rebuildSrfs[i].SetDomain(1, unit);
      }
      /////////////////
      // Interpolate Curve

      NurbsCurve interpolCrv = null;
      List<CurveKnotStyle> knotList = new List<CurveKnotStyle>();

      // This is false only when type 0, fewer than three surfaces and degree 1 all hold. knotList
      // is read only in the curved branch.
      if (!(interpolType == 0 && surfList.Count < 3) || !(degree == 1))
      {
        // Open paths get the plain styles and Loopback gets their periodic counterparts, in the
        // same order, so interpolType - 1 picks the matching entry.
        if (loop == false)
        {
          CurveKnotStyle style1 = new CurveKnotStyle();
          style1 = CurveKnotStyle.Chord;
          CurveKnotStyle style2 = new CurveKnotStyle();
          style2 = CurveKnotStyle.ChordSquareRoot;
          CurveKnotStyle style3 = new CurveKnotStyle();
          style3 = CurveKnotStyle.Uniform;

          knotList.Add(style1);
          knotList.Add(style2);
          knotList.Add(style3);
        }
        else
        {
          CurveKnotStyle style4 = new CurveKnotStyle();
          style4 = CurveKnotStyle.ChordPeriodic;
          CurveKnotStyle style5 = new CurveKnotStyle();
          style5 = CurveKnotStyle.ChordSquareRootPeriodic;
          CurveKnotStyle style6 = new CurveKnotStyle();
          style6 = CurveKnotStyle.UniformPeriodic;

          knotList.Add(style4);
          knotList.Add(style5);
          knotList.Add(style6);
        }
      }
      /////////////////
      // Tween Distribution
      if ((interpolType != 0 && surfList.Count >= 3) && degree > 1)
      {

        #region Point Count System
        List<int> uCounts = new List<int>();
        List<int> vCounts = new List<int>();

        for (int i = 0; i < rebuildSrfs.Count; i++)
        {

          // The grid size per surface is 2·(control points − 1) − 1 spans. For example, 4 points
          // in u give 3 and then 5 spans, so 6 sample rows. The largest value over all surfaces
          // gives one common grid.
          int uCount = rebuildSrfs[i].Points.CountU - 1;
          int vCount = rebuildSrfs[i].Points.CountV - 1;

          uCount = (uCount * 2) - 1;
          vCount = (vCount * 2) - 1;

          uCounts.Add(uCount);
          vCounts.Add(vCount);
        }

        int maxU = uCounts.Max();
        int maxV = vCounts.Max();

        // Even spacing over the unit domain means i runs from 0 to maxU and reaches u = 1.0
        // exactly on the last row.
        double spacingU = 1.0 / (double)maxU;
        double spacingV = 1.0 / (double)maxV;

        List<int> uDegrees = new List<int>();
        List<int> vDegrees = new List<int>();

        for (int i = 0; i < rebuildSrfs.Count; i++)
        {
          int uDegree = rebuildSrfs[i].Degree(0);
          int vDegree = rebuildSrfs[i].Degree(1);

          uDegrees.Add(uDegree);
          vDegrees.Add(vDegree);
        }


        // The tween surface takes the highest degree found in each direction, and after the
        // rebuild step this is at least 3.
        int maxDegreeU = uDegrees.Max();
        int maxDegreeV = vDegrees.Max();
        #endregion

        // Rebuilt Surface Count // -1
        for (int l = 0; l < rebuildSrfs.Count - 1; l++)
        {
          // Factors
          for (int f = 0; f < factorList.Count; f++)
          {
            // An exact 0 or 1 returns the processed neighbour itself, after sampling or refit,
            // transposed back, instead of a rebuilt surface.
            if (factorList[f] == 0)
            {
              outSrf = surfList[l];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
            else if (factorList[f] == 1)
            {
              outSrf = surfList[l + 1];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
            else
            {
              List<Point3d> newPtGrid = new List<Point3d>();

              // Point Count U// +1
              for (int i = 0; i < maxU + 1; i++)
              {
                // Point Count V // +1
                for (int j = 0; j < maxV + 1; j++)
                {
                  List<Point3d> tempPoints = new List<Point3d>();

                  // Rebuilt Surfaces
                  for (int k = 0; k < rebuildSrfs.Count; k++)
                  {

                    // One point per surface, in list order, forms the path for this grid position.
                    // With Loopback on, the first surface's point appears again at the end.
                    Point3d pt = rebuildSrfs[k].PointAt(i * spacingU, j * spacingV);
                    tempPoints.Add(pt);
                  }

                  Curve interpolInterCrv = Curve.CreateInterpolatedCurve(tempPoints, degree, knotList[interpolType - 1]);
                  interpolCrv = interpolInterCrv.ToNurbsCurve();

                  // The path is put on 0..1 before the interior surface points are located on it.
                  interpolCrv.Domain = unit;

                  List<double> crvParams = new List<double>();
                  // The split parameters are 0.0 plus the parameter of each interior surface
                  // point; the path's endpoints are excluded. Piece l is then taken as the path
                  // for pair l.
                  crvParams.Add(0.0);

                  for (int k = 1; k < tempPoints.Count - 1; k++)
                  {
                    double param;
                    interpolCrv.ClosestPoint(tempPoints[k], out param);

                    crvParams.Add(param);
                  }

                  Curve[] crvs = interpolCrv.Split(crvParams);
                  crvs[l].Domain = unit;

                  Point3d tweenPt;
                  // In weighted mode the factor is used as a parameter on the piece after its
                  // domain is set to 0..1, so spacing follows the curve's parameterisation rather
                  // than its length.
                  if (weighted == true)
                  {
                    tweenPt = crvs[l].PointAt(factorList[f]);
                  }
                  else
                  {
                    // In unweighted mode the factor is clamped into 0..1 and measured by arc
                    // length. The clamp writes back into factorList, so a factor of -0.2 becomes
                    // 0.0, and every later pair then takes the exact-0 branch for it.
                    if (factorList[f] < 0)
                    {
                      factorList[f] = 0.0;
                    }
                    else if (factorList[f] > 1)
                    {
                      factorList[f] = 1.0;
                    }

                    tweenPt = crvs[l].PointAtNormalizedLength(factorList[f]);
                  }

                  newPtGrid.Add(tweenPt);
                }
              }

              // Points were added with j varying fastest within each i, which matches the (maxU +
              // 1) × (maxV + 1) grid passed here as open in both directions.
              Surface newIntermediateSrf = NurbsSurface.CreateThroughPoints(newPtGrid, maxU + 1, maxV + 1, maxDegreeU, maxDegreeV, false, false);

              // The surface is taken from its Brep conversion and transposed back to the input
              // orientation.
              outSrf = (newIntermediateSrf.ToBrep()).Surfaces[0];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
          }
        }
      }
      /////////////////
      // Ruled Surface // Loft
      else
      {
        // Ruled branch: each pair is handled alone, so only the two neighbours shape a tween and
        // the Weighted input has no effect.
        for (int l = 0; l < rebuildSrfs.Count - 1; l++)
        {
          #region Point Count Matching
          //(Rebuilding surfaces and increasing control points to that of the higher count so that tween functions properly)
          int inputAPtCount = rebuildSrfs[l].Points.CountU - 1;
          // The larger u control point count minus one goes through the same 2n − 1 rule. For
          // example, 6 and 4 points give 5, then 9 spans, so 10 ruled strips.
          int inputBPtCount = rebuildSrfs[l + 1].Points.CountU - 1;

          int finalPtCount = inputAPtCount > inputBPtCount ? inputAPtCount : inputBPtCount;
          finalPtCount = (finalPtCount * 2) - 1;
          #endregion
          /////////////////
          #region Ruled Surface Creation
          List<Surface> ruleSrfs = new List<Surface>();
          double spacing = 1.0 / (double)finalPtCount;

          // Point Count
          for (int i = 0; i < finalPtCount + 1; i++)
          {
            // Equal fractions of each domain give isocurves running along v at the same relative u
            // on both surfaces, and each ruled strip connects one such pair.
            double param1 = rebuildSrfs[l].Domain(0).ParameterAt(i * spacing);
            double param2 = rebuildSrfs[l + 1].Domain(0).ParameterAt(i * spacing);

            Curve curve1 = rebuildSrfs[l].IsoCurve(1, param1);
            Curve curve2 = rebuildSrfs[l + 1].IsoCurve(1, param2);

            Surface ruleSrf = NurbsSurface.CreateRuledSurface(curve1, curve2);

            ruleSrfs.Add(ruleSrf);
          }
          #endregion
          /////////////////
          #region Tween Profile Creation // Loft
          for (int j = 0; j < factorList.Count; j++)
          {
            List<Curve> ruleSrfCurves = new List<Curve>();

            for (int k = 0; k < ruleSrfs.Count; k++)
            {
              // The factor is mapped linearly into each strip's cross direction, and the isocurve
              // there is the in-between profile. The strips are built once per pair and reused for
              // every factor.
              double ruleSrfParam = ruleSrfs[k].Domain(1).ParameterAt(factorList[j]);
              Curve resultCrv = ruleSrfs[k].IsoCurve(0, ruleSrfParam);

              ruleSrfCurves.Add(resultCrv);
            }
            #region Output Formatting
            // An exact 0 or 1 bypasses the loft and returns the processed neighbour.
            if (factorList[j] == 0)
            {
              outSrf = surfList[l];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
            else if (factorList[j] == 1)
            {
              outSrf = surfList[l + 1];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
            #endregion
            else if (rebuildSrfs[l].IsClosed(0) && rebuildSrfs[l + 1].IsClosed(0))
            {
              Brep[] loftSrf = new Brep[1];

              // When both surfaces are closed in u, sampling reaches u = 1.0, whose profile
              // coincides with the one at 0.0. That last profile is dropped and the loft is closed
              // instead.
              ruleSrfCurves.RemoveAt(ruleSrfCurves.Count - 1);

              loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: true);

              outSrf = loftSrf[0].Surfaces[0];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
            else if (rebuildSrfs[l].IsClosed(0) && factorList[j] < 0.001)
            {
              Brep[] loftSrf = new Brep[1];

              // With only the first surface closed, the loft closes only when the factor is below
              // 0.001. For example, F = 0.0005 drops the last profile and closes, while F = 0.5
              // falls through to the open loft.
              ruleSrfCurves.RemoveAt(ruleSrfCurves.Count - 1);

              loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: true);

              outSrf = loftSrf[0].Surfaces[0];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
            else if (rebuildSrfs[l + 1].IsClosed(0) && factorList[j] > 0.999)
            {
              Brep[] loftSrf = new Brep[1];

              // This mirrors the previous case, for a closed second surface with factors above
              // 0.999.
              ruleSrfCurves.RemoveAt(ruleSrfCurves.Count - 1);

              loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: true);

              outSrf = loftSrf[0].Surfaces[0];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
            else
            {
              Brep[] loftSrf = new Brep[1];

              // Straight open loft through the profiles in u order; the first face surface of the
              // first Brep becomes the tween.
              loftSrf = Brep.CreateFromLoft(ruleSrfCurves, Point3d.Unset, Point3d.Unset, LoftType.Straight, closed: false);

              outSrf = loftSrf[0].Surfaces[0];
              outSrf = outSrf.Transpose();
              outSrfs.Add(outSrf);
            }
          }
          #endregion
        }
      }
      #region Output Formatting
      // Results are ordered by pair, then by factor. For example, three surfaces with factors
      // {0.25, 0.75} give four surfaces: pair 0's two, then pair 1's two.
      DA.SetDataList(0, outSrfs);
      #endregion
    }

    /// <summary>
    /// Provides an Icon for the component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Braravel.Properties.Resources.PfTwnConSrfsIcon;
      }
    }

    public override GH_Exposure Exposure
    {
      // Secondary exposure places the component in the second section of its panel.
      get { return GH_Exposure.secondary; }
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      // This GUID identifies the component in saved definitions.
      get { return new Guid("4bde7c68-429f-4317-b812-7ea0b1329fdb"); }
    }
  }
}
