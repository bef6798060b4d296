/*
 * Builds layered arrays of eight-point twisted boxes between each consecutive pair of input
 * surfaces, as a Grasshopper component. SolveInstance reads the surfaces and the u, v and w
 * division lists. It can resample or refit the surfaces, then rebuilds each as a NURBS surface on
 * the unit square, so the u and v values act as relative positions. For every cell corner it
 * samples the same (u, v) point on all surfaces, interpolates a path curve through those points,
 * and evaluates the span between surfaces t and t+1 at the w values. Eight corner lists are filled
 * in one shared order, then read out index by index into boxes that go out as one list.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_TwistedBox
{
  namespace _3_TwistedBox
  {
    /// <summary>
    /// Grasshopper component with nine inputs and one list output; all geometry work happens in
    /// SolveInstance, and the class holds no fields, so nothing carries over between solutions.
    /// </summary>
    public class TwistedBoxConsecutiveSurfaces_OBSOLETE_2 : GH_Component
    {
      /// <summary>
      /// Initializes a new instance of the TwistedBoxConsecutiveSurfaces_OBSOLETE_2 class.
      /// </summary>
      public TwistedBoxConsecutiveSurfaces_OBSOLETE_2()
        : base("Twisted Box Consecutive Surfaces", "TBoxConSrfs",
            "Create a layered array of connected twisted boxes consecutively between a set of surfaces from domain dividing parameters.",
            "Braravel", "Twisted Box")
      {      

      }

      /// <summary>
      /// Registers all the input parameters for this component.
      /// </summary>
      protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
      {
        // SolveInstance reads inputs by position, so this registration order fixes indices 0 to 8
        // (surfaces, u, v, w, weighted, degree, interpolation type, refit, point sample);
        // reordering means changing every DA.GetData index. The defaults below give 4 u cells, 4 v
        // cells and 2 w cells.
        pManager.AddSurfaceParameter("Surfaces", "S", "Set of surfaces to create twisted box array between", GH_ParamAccess.list);
        pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domains ({u}0.0 = Surface starts, {u}1.0 = Surface ends)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
        pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domains ({v}0.0 = Surface starts, {v}1.0 = Surface ends)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
        // Unlike u and v, the w values divide the path from one surface to the next; with
        // weighting off, values outside 0 to 1 are clamped during evaluation.
        pManager.AddNumberParameter("Parameters W", "w", "Division parameters between each surfaces {w} domain ({w}0.0 = Surface at S, {w}1.0 = Surface at S +1)"+Environment.NewLine + Environment.NewLine + "For best results {w} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.5, 1.0 });
        pManager.AddBooleanParameter("Weighted", "W", "If True, parameters {w} distribution is weighted by the input surface set and the interpolation path curvature", GH_ParamAccess.item, false);
        pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the {w} interpolation path, degree should be a positive odd number", GH_ParamAccess.item, 3);
        // Value 0 builds degree-1 paths; values 1 to 3 pick a knot style from the list built in
        // SolveInstance at index interpType - 1.
        pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the {w} interpolation path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        // Zero or negative leaves the surfaces unchanged; a positive value becomes the fit degree
        // in both directions.
        pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped twisted boxes, with curvature based control point distribution.", GH_ParamAccess.item, 0);
        // A positive value becomes the control point count per direction when each surface is
        // rebuilt.
        pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped twisted boxes, with uniform control point distribution.", GH_ParamAccess.item, 0);
      }

      /// <summary>
      /// Registers all the output parameters for this component.
      /// </summary>
      protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
      {
        // The output is flat: boxes for surface pair 0 come first, then pair 1, and so on, each
        // block in u, v, w cell order.
        pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Resulting twisted box array consecutively between surfaces", GH_ParamAccess.list);
      }

      /// <summary>
      /// This is the method that actually does the work.
      /// </summary>
      /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
      protected override void SolveInstance(IGH_DataAccess DA)
      {
        #region Set Variable Space

        // With zero surfaces the count check below does not fire; the pair loop then runs no times
        // and an empty list is output.
        List<Surface> surfaces = new List<Surface>();
        DA.GetDataList(0, surfaces);

        List<double> pu = new List<double>();
        DA.GetDataList(1, pu);

        List<double> pv = new List<double>();
        DA.GetDataList(2, pv);

        List<double> pw = new List<double>();
        DA.GetDataList(3, pw);

        // Index 4 is the Weighted input. True evaluates path segments by curve parameter; false
        // evaluates them by arc length.
        bool normalized = false;
        DA.GetData(4, ref normalized);

        int deg = 0;
        DA.GetData(5, ref deg);

        int interpType = 0;
        DA.GetData(6, ref interpType);

        int refit = 0;
        DA.GetData(7, ref refit);

        int pointSampling = 0;
        DA.GetData(8, ref pointSampling);

        // Collects boxes across every consecutive surface pair, so its final count is num times
        // (surface count - 1).
        List<SquishyXMorphs.GH_TwistedBox> output = new List<SquishyXMorphs.GH_TwistedBox>();

        #endregion

        // Each path needs at least two points, one per surface.
        if (surfaces.Count == 1)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Twisted Box Consecutive Surfaces requires atleast two surfaces.");
          return;
        }

        #region Input Conditions

        // Out-of-range types fall back to 0. The linear branch then handles them, so curveStyle is
        // never indexed outside 0 to 2.
        if (interpType < 0 || interpType > 3)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
          interpType = 0;
        }

        // One increment is enough because an even number plus one is odd: 0 becomes 1, 4 becomes
        // 5, and -2 becomes 2 then 3.
        deg = Math.Abs(deg);

        if (deg <= 0 || deg % 2 == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
          deg++;
        }

        // This is only a warning. The Weighted flag is not changed, and evaluation below still
        // follows it.
        if (((interpType == 0 || surfaces.Count < 3 || deg == 1)) && normalized == true)
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 {w} interpolation paths cannot be weighted, weighted distribution requires a {w} interpolation path with curvature.");

        // A single value becomes a one-cell range starting at 0: u = {0.6} becomes {0.0, 0.6}, one
        // cell from 0 to 0.6. Lists of two or more values are used as given, order and duplicates
        // included.
        if (pu.Count == 1)
          pu.Insert(0, 0.0);
        if (pv.Count == 1)
          pv.Insert(0, 0.0);
        if (pw.Count == 1)
          pw.Insert(0, 0.0);

        // Boxes per surface pair: u cells times v cells times w cells. The defaults give 4 * 4 * 2
        // = 32. This is also the bound for reading the eight corner lists together.
        double num = (pu.Count - 1) * (pv.Count - 1) * (pw.Count - 1);

        #endregion

        #region Surface Matching Methods

        // Each surface is rebuilt with its own degrees but pointSampling control points per
        // direction. This step runs before refit, so both can apply in turn.
        if (pointSampling > 0)
        {
          for (int i = 0; i < surfaces.Count; i++)
          {
            // If Rebuild returns null, the input surface is kept.
            NurbsSurface sampled = surfaces[i].Rebuild(surfaces[i].Degree(0), surfaces[i].Degree(1), pointSampling, pointSampling);
            if (sampled != null)
              surfaces[i] = sampled;
          }
        }

        if (refit > 0)
        {
          for (int i = 0; i < surfaces.Count; i++)
          {
            // The input integer is used as the degree in both directions, within the document
            // tolerance. A null result keeps the surface from the previous step.
            Surface srf = surfaces[i].Fit(refit, refit, GH_Component.DocumentTolerance());
            if (srf != null)
              surfaces[i] = srf;

          }
        }

        #endregion

        #region Rebuild Input Surfaces as NURBS in Normalized Interval To Match Surface Domain

        // Surface domains, path domains and each path piece are all set to this interval, so every
        // division value reads as a 0 to 1 fraction.
        Interval normalizeInterval = new Interval(0, 1);

        List<NurbsSurface> srfs = new List<NurbsSurface>();

        for (int i = 0; i < surfaces.Count; i++)
        {
          NurbsSurface nrbsSrf;
          // Surfaces of degree 2 or less in either direction are rebuilt as bicubic with three
          // times the control points per direction; a degree-1 surface with 2 by 2 points becomes
          // degree 3 with 6 by 6. Others are converted as they are.
          if (surfaces[i].Degree(0) <= 2 || surfaces[i].Degree(1) <= 2)
            nrbsSrf = surfaces[i].Rebuild(3, 3, surfaces[i].ToNurbsSurface().Points.CountU * 3, surfaces[i].ToNurbsSurface().Points.CountV * 3);
          else
            nrbsSrf = surfaces[i].ToNurbsSurface();

          // After this, PointAt(pu[u], pv[v]) addresses the same relative location on every
          // surface, whatever its native domain was.
          nrbsSrf.SetDomain(0, normalizeInterval);
          nrbsSrf.SetDomain(1, normalizeInterval);

          srfs.Add(nrbsSrf);
        }

        #endregion

        #region Curve Styles

        // Index k holds the knot style for interpolation type k + 1. Type 0 has no entry because
        // the degree-1 branch handles it.
        List<CurveKnotStyle> curveStyle = new List<CurveKnotStyle>();

        CurveKnotStyle chord = CurveKnotStyle.Chord;
        CurveKnotStyle chordSqrt = CurveKnotStyle.ChordSquareRoot;
        CurveKnotStyle uniform = CurveKnotStyle.Uniform;

        curveStyle.Add(chord);
        curveStyle.Add(chordSqrt);
        curveStyle.Add(uniform);

        #endregion

        // Pass t places boxes between surfaces t and t+1. Each pass rebuilds the full paths
        // through all surfaces and uses only piece t, so the curvature across the whole set shapes
        // each span.
        for (int t = 0; t < srfs.Count - 1; t++)
        {          
          #region Evaluate Sub Control Point Curves

          // aa to dd take a cell's lower w value and ee to hh its upper one. In u and v: aa and ee
          // use lower u and lower v; bb and ff use lower u and upper v; cc and gg use upper u and
          // upper v; dd and hh use upper u and lower v.
          List<Point3d> aa = new List<Point3d>();
          List<Point3d> bb = new List<Point3d>();
          List<Point3d> cc = new List<Point3d>();
          List<Point3d> dd = new List<Point3d>();
          List<Point3d> ee = new List<Point3d>();
          List<Point3d> ff = new List<Point3d>();
          List<Point3d> gg = new List<Point3d>();
          List<Point3d> hh = new List<Point3d>();

          #region Surface A

          // Loops run u, then v, then w, so a point lands at index (u * (pv.Count - 1) + v) *
          // (pw.Count - 1) + w. All eight regions share this order, so one index picks the same
          // cell from every list. With the defaults, cell u=1, v=2, w=1 is index (1*4+2)*2+1 = 13.
          for (int u = 0; u < pu.Count - 1; u++)
          {
            for (int v = 0; v < pv.Count - 1; v++)
            {
              List<Point3d> aa_ptsToCrv = new List<Point3d>();

              // One sample per surface at the same (u, v), giving path points in surface order.
              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                aa_ptsToCrv.Add(pt);
              }

              Curve aa_crv;

              // Type 0 or degree 1 gives a polyline through the samples; otherwise a curve of the
              // chosen odd degree with the chosen knot style.
              if (interpType == 0 || deg == 1)
                aa_crv = Curve.CreateInterpolatedCurve(aa_ptsToCrv, 1);
              else
                aa_crv = Curve.CreateInterpolatedCurve(aa_ptsToCrv, deg, curveStyle[interpType - 1]);

              aa_crv.Domain = normalizeInterval;

              List<double> aa_tsProjToCrv = new List<double>();
              // Each sample lies on the interpolated curve, so its closest-point parameter marks
              // where that surface sits along the path. These parameters become the split points.
              for (int xi = 0; xi < aa_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                aa_crv.ClosestPoint(aa_ptsToCrv[xi], out t0);

                aa_tsProjToCrv.Add(t0);
              }

              // The path is split at the surface positions, and piece t is used as the span from
              // surface t to surface t+1.
              Curve[] aa_crvSplit = aa_crv.Split(aa_tsProjToCrv);

              for (int w = 0; w < pw.Count - 1; w++)
              {
                // Piece t is reparameterized to 0 to 1 so the pw values apply directly as its
                // parameters.
                aa_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;

                // Weighted: PointAt spaces points by the piece's parameterization, which follows
                // knot style and curvature, so equal w steps need not give equal distances.
                // Unweighted: w is a fraction of arc length, so 0.5 gives the point halfway along
                // the piece.
                if (normalized)
                {
                  pt = aa_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  // The clamp writes back into pw, so later corner families and later surface
                  // pairs see the clamped values. In weighted mode nothing is clamped.
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = aa_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                aa.Add(pt);
              }
            }
          }

          #endregion

          #region Surface B

          // Same steps as region A, with v taken at the upper end of each cell.
          for (int u = 0; u < pu.Count - 1; u++)
          {
            for (int v = 1; v < pv.Count; v++)
            {
              List<Point3d> bb_ptsToCrv = new List<Point3d>();

              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                bb_ptsToCrv.Add(pt);
              }

              Curve bb_crv;

              if (interpType == 0 || deg == 1)
                bb_crv = Curve.CreateInterpolatedCurve(bb_ptsToCrv, 1);
              else
                bb_crv = Curve.CreateInterpolatedCurve(bb_ptsToCrv, deg, curveStyle[interpType - 1]);

              bb_crv.Domain = normalizeInterval;

              List<double> bb_tsProjToCrv = new List<double>();
              for (int xi = 0; xi < bb_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                bb_crv.ClosestPoint(bb_ptsToCrv[xi], out t0);

                bb_tsProjToCrv.Add(t0);
              }

              Curve[] bb_crvSplit = bb_crv.Split(bb_tsProjToCrv);


              for (int w = 0; w < pw.Count - 1; w++)
              {
                bb_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;
                if (normalized)
                {
                  pt = bb_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = bb_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                bb.Add(pt);
              }
            }
          }

          #endregion

          #region Surface C

          // Same steps as region A, with both u and v taken at the upper end of each cell.
          for (int u = 1; u < pu.Count; u++)
          {
            for (int v = 1; v < pv.Count; v++)
            {
              List<Point3d> cc_ptsToCrv = new List<Point3d>();
              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                cc_ptsToCrv.Add(pt);
              }

              Curve cc_crv;

              if (interpType == 0 || deg == 1)
                cc_crv = Curve.CreateInterpolatedCurve(cc_ptsToCrv, 1);
              else
                cc_crv = Curve.CreateInterpolatedCurve(cc_ptsToCrv, deg, curveStyle[interpType - 1]);

              cc_crv.Domain = normalizeInterval;

              List<double> cc_tsProjToCrv = new List<double>();
              for (int xi = 0; xi < cc_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                cc_crv.ClosestPoint(cc_ptsToCrv[xi], out t0);

                cc_tsProjToCrv.Add(t0);
              }

              Curve[] cc_crvSplit = cc_crv.Split(cc_tsProjToCrv);

              for (int w = 0; w < pw.Count - 1; w++)
              {
                cc_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;
                if (normalized)
                {
                  pt = cc_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = cc_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                cc.Add(pt);
              }
            }
          }

          #endregion

          #region Surface D

          // Same steps as region A, with u at the upper end and v at the lower end of each cell.
          for (int u = 1; u < pu.Count; u++)
          {
            for (int v = 0; v < pv.Count - 1; v++)
            {
              List<Point3d> dd_ptsToCrv = new List<Point3d>();

              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                dd_ptsToCrv.Add(pt);
              }

              Curve dd_crv;

              if (interpType == 0 || deg == 1)
                dd_crv = Curve.CreateInterpolatedCurve(dd_ptsToCrv, 1);
              else
                dd_crv = Curve.CreateInterpolatedCurve(dd_ptsToCrv, deg, curveStyle[interpType - 1]);

              dd_crv.Domain = normalizeInterval;

              List<double> dd_tsProjToCrv = new List<double>();
              for (int xi = 0; xi < dd_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                dd_crv.ClosestPoint(dd_ptsToCrv[xi], out t0);

                dd_tsProjToCrv.Add(t0);
              }

              Curve[] dd_crvSplit = dd_crv.Split(dd_tsProjToCrv);

              for (int w = 0; w < pw.Count - 1; w++)
              {
                dd_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;
                if (normalized)
                {
                  pt = dd_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = dd_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                dd.Add(pt);
              }
            }
          }

          #endregion

          #region Surface E

          // Repeats region A's u and v corners; only the w loop differs, giving each cell's upper
          // w point.
          for (int u = 0; u < pu.Count - 1; u++)
          {
            for (int v = 0; v < pv.Count - 1; v++)
            {
              List<Point3d> ee_ptsToCrv = new List<Point3d>();

              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                ee_ptsToCrv.Add(pt);
              }

              Curve ee_crv;

              if (interpType == 0 || deg == 1)
                ee_crv = Curve.CreateInterpolatedCurve(ee_ptsToCrv, 1);
              else
                ee_crv = Curve.CreateInterpolatedCurve(ee_ptsToCrv, deg, curveStyle[interpType - 1]);

              ee_crv.Domain = normalizeInterval;

              List<double> ee_tsProjToCrv = new List<double>();
              for (int xi = 0; xi < ee_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                ee_crv.ClosestPoint(ee_ptsToCrv[xi], out t0);

                ee_tsProjToCrv.Add(t0);
              }

              Curve[] ee_crvSplit = ee_crv.Split(ee_tsProjToCrv);

              // Starting at 1 pairs w index k here with k - 1 in region A, so index i in ee is the
              // same cell as index i in aa, one w step higher.
              for (int w = 1; w < pw.Count; w++)
              {
                ee_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;
                if (normalized)
                {
                  pt = ee_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = ee_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                ee.Add(pt);
              }
            }

          }

          #endregion

          #region Surface F

          // Upper-w counterpart of region B: lower u, upper v.
          for (int u = 0; u < pu.Count - 1; u++)
          {
            for (int v = 1; v < pv.Count; v++)
            {
              List<Point3d> ff_ptsToCrv = new List<Point3d>();

              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                ff_ptsToCrv.Add(pt);
              }

              Curve ff_crv;

              if (interpType == 0 || deg == 1)
                ff_crv = Curve.CreateInterpolatedCurve(ff_ptsToCrv, 1);
              else
                ff_crv = Curve.CreateInterpolatedCurve(ff_ptsToCrv, deg, curveStyle[interpType - 1]);

              ff_crv.Domain = normalizeInterval;

              List<double> ff_tsProjToCrv = new List<double>();
              for (int xi = 0; xi < ff_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                ff_crv.ClosestPoint(ff_ptsToCrv[xi], out t0);

                ff_tsProjToCrv.Add(t0);
              }

              Curve[] ff_crvSplit = ff_crv.Split(ff_tsProjToCrv);

              for (int w = 1; w < pw.Count; w++)
              {
                ff_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;
                if (normalized)
                {
                  pt = ff_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = ff_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                ff.Add(pt);
              }
            }
          }

          #endregion

          #region Surface G

          // Upper-w counterpart of region C: upper u, upper v.
          for (int u = 1; u < pu.Count; u++)
          {
            for (int v = 1; v < pv.Count; v++)
            {
              List<Point3d> gg_ptsToCrv = new List<Point3d>();

              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                gg_ptsToCrv.Add(pt);
              }

              Curve gg_crv;

              if (interpType == 0 || deg == 1)
                gg_crv = Curve.CreateInterpolatedCurve(gg_ptsToCrv, 1);
              else
                gg_crv = Curve.CreateInterpolatedCurve(gg_ptsToCrv, deg, curveStyle[interpType - 1]);

              gg_crv.Domain = normalizeInterval;

              List<double> gg_tsProjToCrv = new List<double>();
              for (int xi = 0; xi < gg_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                gg_crv.ClosestPoint(gg_ptsToCrv[xi], out t0);

                gg_tsProjToCrv.Add(t0);
              }

              Curve[] gg_crvSplit = gg_crv.Split(gg_tsProjToCrv);

              for (int w = 1; w < pw.Count; w++)
              {
                gg_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;
                if (normalized)
                {
                  pt = gg_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = gg_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                gg.Add(pt);
              }
            }
          }

          #endregion

          #region Surface H

          // Upper-w counterpart of region D: upper u, lower v.
          for (int u = 1; u < pu.Count; u++)
          {
            for (int v = 0; v < pv.Count - 1; v++)
            {
              List<Point3d> hh_ptsToCrv = new List<Point3d>();

              for (int w = 0; w < srfs.Count; w++)
              {
                Point3d pt = srfs[w].PointAt(pu[u], pv[v]);
                hh_ptsToCrv.Add(pt);
              }

              Curve hh_crv;

              if (interpType == 0 || deg == 1)
                hh_crv = Curve.CreateInterpolatedCurve(hh_ptsToCrv, 1);
              else
                hh_crv = Curve.CreateInterpolatedCurve(hh_ptsToCrv, deg, curveStyle[interpType - 1]);

              hh_crv.Domain = normalizeInterval;

              List<double> hh_tsProjToCrv = new List<double>();
              for (int xi = 0; xi < hh_ptsToCrv.Count; xi++)
              {
                double t0 = 0;
                hh_crv.ClosestPoint(hh_ptsToCrv[xi], out t0);

                hh_tsProjToCrv.Add(t0);
              }

              Curve[] hh_crvSplit = hh_crv.Split(hh_tsProjToCrv);

              for (int w = 1; w < pw.Count; w++)
              {
                hh_crvSplit[t].Domain = normalizeInterval;
                Point3d pt;
                if (normalized)
                {
                  pt = hh_crvSplit[t].PointAt(pw[w]);
                }
                else
                {
                  if (pw[w] < 0.0)
                    pw[w] = 0.0;
                  else if (pw[w] > 1.0)
                    pw[w] = 1.0;
                  pt = hh_crvSplit[t].PointAtNormalizedLength(pw[w]);
                }

                hh.Add(pt);
              }
            }
          }

          #endregion

          #endregion

          #region Combine Sub-Lists to Main Control Point List

          // The same index i selects the same cell from all eight lists, following the index
          // formula in region A.
          for (int i = 0; i < num; i++)
          {
            List<Point3d> pts = new List<Point3d>();

            #region Quad Indexing
            // The lower-w quad comes first as aa, dd, cc, bb (u0v0, u1v0, u1v1, u0v1). The upper-w
            // quad follows as ee, hh, gg, ff in the same winding, so point k and point k + 4 are
            // the same (u, v) corner one w step apart.
            pts.Add(aa[i]);
            pts.Add(dd[i]);
            pts.Add(cc[i]);
            pts.Add(bb[i]);
            pts.Add(ee[i]);
            pts.Add(hh[i]);
            pts.Add(gg[i]);
            pts.Add(ff[i]);
            #endregion

            // One box per cell, built from the eight ordered points.
            SquishyXMorphs.GH_TwistedBox tbox = new SquishyXMorphs.GH_TwistedBox(pts);
            output.Add(tbox);
          }

          #endregion
        }

        // With three surfaces and the default divisions this sends 2 * 32 = 64 boxes.
        DA.SetDataList(0, output);
      }

      /// <summary>
      /// Provides an Icon for every component that will be visible in the User Interface.
      /// Icons need to be 24x24 pixels.
      /// </summary>
      protected override System.Drawing.Bitmap Icon
      {
        get { return Braravel.Properties.Resources.PfTBoxConSrfsIcon; }
      }

      /// <summary>
      /// Hidden keeps the component off the Grasshopper toolbar; definitions that already contain
      /// it still find it through ComponentGuid.
      /// </summary>
      public override GH_Exposure Exposure
      {
        get { return GH_Exposure.hidden; }
      }

      /// <summary>
      /// Each component must have a unique Guid to identify it. 
      /// It is vital this Guid doesn't change otherwise old ghx files 
      /// that use the old ID will partially fail during loading.
      /// </summary>
      public override Guid ComponentGuid
      {
        get { return new Guid("682bbf44-045a-4c8f-8492-f208379763fb"); }
      }
    }
  }
}
