/*
 * Builds one surface between two input surfaces by sweeping matching cross-section curves of A and
 * B along one or two guide curves, then lofting one slice from each sweep. SolveInstance reads the
 * inputs and transposes both surfaces. It optionally resamples or refits them, sets their domains
 * to 0..1 and raises low-degree surfaces to degree 3. It then takes iso-curves of A and B at the
 * same normalized parameters, sweeps each pair along the guide(s) and keeps the curve at the tween
 * factor across that sweep. Those curves are lofted, and the loft is transposed back and output.
 * PrudeCurve rounds the corners of multi-segment guides before they are used as sweep rails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._2_Surface
{

    public class TweenTwoSurfacesAlongCurve : GH_Component
    {

      /// <summary>
      /// Sets the component's name, nickname, description and the tab and panel it appears under.
      /// </summary>
      public TweenTwoSurfacesAlongCurve() : base(
        "Tween Two Surfaces Along Curve",
        "Twn2SrfsCrv",
        "Tween between two surfaces along a guide curve (or optionally along two guide curves), trimmed surfaces will be treated as untrimmed.",
        "Braravel",
        "Surface") { }

      /// <summary>
      /// SolveInstance reads inputs by index: 0 Surface A, 1 Surface B, 2 Guide 1, 3 Guide 2, 4
      /// Factor, 5 Refit, 6 Point Sample, so reordering these registrations means changing those
      /// indices too.
      /// </summary>
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
        pManager.AddSurfaceParameter("Surface A", "A", "Surface along guide curve to tween from", GH_ParamAccess.item);
        pManager.AddSurfaceParameter("Surface B", "B", "Surface along guide curve to tween to", GH_ParamAccess.item);
        pManager.AddCurveParameter("Guide 1", "G¹", "Guide curve to tween along (best if flowing from Surface A to Surface B)", GH_ParamAccess.item);
        pManager.AddCurveParameter("Guide 2", "G²", "Optional second guide curve to tween along (best if flowing in the direction of Guide 1)", GH_ParamAccess.item);
        pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Surface A, 1.0 = Surface B)", GH_ParamAccess.item, 0.5);
        pManager.AddIntegerParameter("Refit", "R", "Optional Refit match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and surface degree of refit)" + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Refit match method is used if possible. When input surfaces are refit their control points are redistributed, added to, and removed from based on the surfaces curvature and the input integer degree, while trying to maintain their shapes. Refit results in tighter shaped tweens, with curvature based control point distribution.", GH_ParamAccess.item, 0);
        pManager.AddIntegerParameter("Point Sample", "P", "Optional Point Sample match method." + Environment.NewLine + "(No Integer or 0 = Off, Integer greater than 0 = On and amount of sample points) " + Environment.NewLine + Environment.NewLine + "If an integer greater than zero, Point Sample match method is used. When input surfaces are sampled their control points are recreated by equally dividing the surface by the input integer point count. Point Sample results in looser shaped tweens, with uniform control point distribution.", GH_ParamAccess.item, 0);
        // Only Guide 2 is marked optional; Factor, Refit and Point Sample carry defaults (0.5, 0,
        // 0), so they still supply values when nothing is connected.
        pManager[3].Optional = true;
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
        pManager.AddSurfaceParameter("Tween", "T", "Resulting tween surface along curve", GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
        GH_Surface inputSurfaceA = null;
        // Stops without output when A is missing or invalid; the same input is then read again
        // directly as a Surface.
        if (!DA.GetData(0, ref inputSurfaceA) || !inputSurfaceA.IsValid) return;
        Surface surfaceA = null; inputSurfaceA.CastTo<Surface>(out surfaceA); DA.GetData(0, ref surfaceA);
        GH_Surface inputSurfaceB = null;
        if (!DA.GetData(1, ref inputSurfaceB) || !inputSurfaceB.IsValid) return;
        Surface surfaceB = null; inputSurfaceB.CastTo<Surface>(out surfaceB); DA.GetData(1, ref surfaceB);
        GH_Curve inputCurve = null;
        if (!DA.GetData(2, ref inputCurve) || !inputCurve.IsValid) return;
        Curve curve = null; inputCurve.CastTo<Curve>(out curve); DA.GetData(2, ref curve);
        GH_Curve inputSecondCurve = null;
        Curve secondCurve = null;
        // The second guide is checked for validity only when something was supplied; otherwise
        // secondCurve stays null and the single-rail sweep is used.
        bool didinputSecondCurve = DA.GetData(3, ref inputSecondCurve);
        if (didinputSecondCurve)
        {
          if (!DA.GetData(3, ref inputSecondCurve) || !inputSecondCurve.IsValid) return;
          inputSecondCurve.CastTo<Curve>(out secondCurve); DA.GetData(3, ref secondCurve);
        }
        double tweenFactor = 0.0;
        // The factor is not clamped; it is used below as a normalized parameter across each sweep.
        DA.GetData(4, ref tweenFactor);
        int refit = 0;
        DA.GetData(5, ref refit);
        int pointCount = 0;
        DA.GetData(6, ref pointCount);
        Surface tweenedSurface = null;
        // Transposing swaps U and V, so the direction sampled below (direction 0) is the input
        // surfaces' V direction; the result is transposed back before output.
        surfaceA = surfaceA.Transpose();
        surfaceB = surfaceB.Transpose();
        if (pointCount > 0)
        {
          // Resampling keeps each surface's degree and sets the same point count in both
          // directions, so A and B end up with matching control grids. A surface whose degree is
          // too high for the point count keeps its current form.
          surfaceA = surfaceA.Rebuild(surfaceA.Degree(0), surfaceA.Degree(1), pointCount, pointCount) ?? surfaceA;
          surfaceB = surfaceB.Rebuild(surfaceB.Degree(0), surfaceB.Degree(1), pointCount, pointCount) ?? surfaceB;
        }

        // Refit runs after any resampling, so with both options set the fit starts from the
        // resampled surface; a null result from Fit leaves that surface unchanged.
        if (refit > 0)
        {
          Surface fittedA = surfaceA.Fit(refit, refit, GH_Component.DocumentTolerance());
          if (fittedA is object)
          {
            surfaceA = fittedA;
          }

          Surface fittedB = surfaceB.Fit(refit, refit, GH_Component.DocumentTolerance());
          if (fittedB is object)
          {
            surfaceB = fittedB;
          }
        }

        // Giving both directions of both surfaces the domain 0..1 lets one sample fraction address
        // corresponding places on A and B.
        Interval newDomain = new Interval(0.0, 1.0);
        surfaceA.SetDomain(0, newDomain);
        surfaceA.SetDomain(1, newDomain);
        surfaceB.SetDomain(0, newDomain);
        surfaceB.SetDomain(1, newDomain);
        NurbsSurface nurbSurfaceA;
        // A surface of degree 2 or lower in either direction is rebuilt as degree 3 with three
        // times as many control points each way, so a 4×5 grid becomes 12×15; other surfaces are
        // only converted to NURBS.
        if (surfaceA.Degree(0) <= 2 || surfaceA.Degree(1) <= 2)
        {
          nurbSurfaceA = surfaceA.Rebuild(3, 3, surfaceA.ToNurbsSurface().Points.CountU * 3, surfaceA.ToNurbsSurface().Points.CountV * 3);
        }
        else
        {
          nurbSurfaceA = surfaceA.ToNurbsSurface();
        }

        NurbsSurface nurbSurfaceB;
        if (surfaceB.Degree(0) <= 2 || surfaceB.Degree(1) <= 2)
        {
          nurbSurfaceB = surfaceB.Rebuild(3, 3, surfaceB.ToNurbsSurface().Points.CountU * 3, surfaceB.ToNurbsSurface().Points.CountV * 3);
        }
        else
        {
          nurbSurfaceB = surfaceB.ToNurbsSurface();
        }

        // The sample count follows the denser U control count: with 4 and 6 U points the counts
        // are 3 and 5, maxCount becomes 5*2-1 = 9, and the loop below takes 10 samples at
        // fractions 0, 1/9, …, 1.
        int countA = nurbSurfaceA.Points.CountU - 1;
        int countB = nurbSurfaceB.Points.CountU - 1;
        int maxCount = countA > countB ? countA : countB;
        maxCount = maxCount * 2 - 1;
        // When exactly one of the two rails is closed, that rail is trimmed repeatedly until it
        // reports open.
        if (secondCurve is object)
        {
          if (curve.IsClosed && !secondCurve.IsClosed)
          {
            int errorTimeOut = 1;
            while (curve.IsClosed)
            {
              // Each pass takes points a growing multiple of the document tolerance (1×, 2×, …) in
              // from both ends of the already trimmed curve and trims to the parameters between
              // them; the counter ends the loop after 999 passes even if the curve is still
              // closed.
              Point3d startPoints = curve.PointAtLength(GH_Component.DocumentTolerance() * errorTimeOut);
              Point3d endPoints = curve.PointAtLength(curve.GetLength() - GH_Component.DocumentTolerance() * errorTimeOut);
              double offsetStartPoints;
              curve.ClosestPoint(startPoints, out offsetStartPoints);
              double offsetEndPoints;
              curve.ClosestPoint(endPoints, out offsetEndPoints);
              Interval trimDom = new Interval(offsetStartPoints, offsetEndPoints);
              trimDom.MakeIncreasing();
              curve = curve.Trim(trimDom);
              errorTimeOut++;
              if (errorTimeOut == 1000)
              {
                break;
              }
            }
          }

          // Same trimming for the second guide when it alone is closed.
          if (secondCurve.IsClosed && !curve.IsClosed)
          {
            int errorTimeOut = 1;
            while (secondCurve.IsClosed)
            {
              Point3d startPoints = secondCurve.PointAtLength(GH_Component.DocumentTolerance() * errorTimeOut);
              Point3d endPoints = secondCurve.PointAtLength(secondCurve.GetLength() - GH_Component.DocumentTolerance() * errorTimeOut);
              double offsetStartPoints;
              secondCurve.ClosestPoint(startPoints, out offsetStartPoints);
              double offsetEndPoints;
              secondCurve.ClosestPoint(endPoints, out offsetEndPoints);
              Interval trimDom = new Interval(offsetStartPoints, offsetEndPoints);
              trimDom.MakeIncreasing();
              secondCurve = secondCurve.Trim(trimDom);
              errorTimeOut++;
              if (errorTimeOut == 1000)
              {
                break;
              }
            }
          }
        }

        List<Curve> intermediateCurves = new List<Curve>();
        double maxDom = 1.0 / maxCount;
        for (int i = 0; i < maxCount + 1; i++)
        {
          // Both surfaces are sampled at the same fraction of their first domain; IsoCurve with
          // direction 1 holds that parameter constant, so each section runs across the other
          // direction.
          double offsetA = nurbSurfaceA.Domain(0).ParameterAt(i * maxDom);
          double offsetB = nurbSurfaceB.Domain(0).ParameterAt(i * maxDom);
          Curve isoCurveA = nurbSurfaceA.IsoCurve(1, offsetA);
          Curve isoCurveB = nurbSurfaceB.IsoCurve(1, offsetB);
          List<Curve> sourceCurves = new List<Curve>() { isoCurveA, isoCurveB };
          Brep[] breps = null;
          if (secondCurve is object)
          {
            // A guide with more than one segment gets its joints rounded by PrudeCurve with a 0.01
            // cutback in model units; this is recomputed for every sample and yields the same rail
            // each time.
            NurbsCurve firstSegmentOne = curve.ToNurbsCurve();
            var firstSegmentOnesplitOne = curve.DuplicateSegments();
            if (firstSegmentOnesplitOne.Length > 1)
            {
              firstSegmentOne = PrudeCurve(firstSegmentOne, 0.01);
            }

            NurbsCurve firstSegmentTwo = secondCurve.ToNurbsCurve();
            var firstSegmentTwosplitTwo = secondCurve.DuplicateSegments();
            if (firstSegmentTwosplitTwo.Length > 1)
            {
              firstSegmentTwo = PrudeCurve(firstSegmentTwo, 0.01);
            }

            // Two-rail sweep of the A and B sections along both guides, using the document
            // tolerance.
            breps = Brep.CreateFromSweep(firstSegmentOne, firstSegmentTwo, sourceCurves, true, GH_Component.DocumentTolerance());
          }
          else
          {
            NurbsCurve firstSegment = curve.ToNurbsCurve();
            var firstSegmentsplit = curve.DuplicateSegments();
            if (firstSegmentsplit.Length > 1)
            {
              firstSegment = PrudeCurve(firstSegment, 0.01);
            }

            breps = Brep.CreateFromSweep(firstSegment, sourceCurves, true, GH_Component.DocumentTolerance());
          }

          // Only the first surface of the first Brep from the sweep is used; the tween factor
          // picks a normalized parameter in its first direction, and the iso-curve there becomes
          // one section of the final loft.
          Surface surface = breps[0].Surfaces[0];
          double surfaceOffset = surface.Domain(0).ParameterAt(tweenFactor);
          Curve intermediateCurve = surface.IsoCurve(1, surfaceOffset);
          intermediateCurves.Add(intermediateCurve);
        }

        // Exact factors 0 and 1 skip the loft and return the prepared A or B, which carries any
        // resampling, refit and domain change but not the degree raise applied to the NURBS
        // copies.
        if (tweenFactor == 0.0)
        {
          tweenedSurface = surfaceA;
        }
        else if (tweenFactor == 1.0)
        {
          tweenedSurface = surfaceB;
        }
        else if (nurbSurfaceA.IsClosed(0) && nurbSurfaceB.IsClosed(0))
        {
          intermediateCurves.RemoveAt(intermediateCurves.Count - 1);
          Brep[] loftBrep = Brep.CreateFromLoft(intermediateCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
          tweenedSurface = loftBrep[0].Surfaces[0];
        }
        else if (nurbSurfaceA.IsClosed(0) && tweenFactor < 0.001)
        {
          intermediateCurves.RemoveAt(intermediateCurves.Count - 1);
          Brep[] loftBrep = Brep.CreateFromLoft(intermediateCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
          tweenedSurface = loftBrep[0].Surfaces[0];
        }
        else if (nurbSurfaceB.IsClosed(0) && tweenFactor > 0.999)
        {
          intermediateCurves.RemoveAt(intermediateCurves.Count - 1);
          Brep[] loftBrep = Brep.CreateFromLoft(intermediateCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, true);
          tweenedSurface = loftBrep[0].Surfaces[0];
        }
        else
        {
          // Otherwise an open tight loft runs through all maxCount + 1 curves.
          Brep[] loftBrep = Brep.CreateFromLoft(intermediateCurves, Point3d.Unset, Point3d.Unset, LoftType.Tight, false);
          tweenedSurface = loftBrep[0].Surfaces[0];
        }

        // Restores the input orientation undone by the transposes at the start.
        tweenedSurface = tweenedSurface.Transpose();
        DA.SetData(0, tweenedSurface);
      }

      /// <summary>
      /// Rounds the joints of a multi-segment curve: each segment end at a joint is pulled back
      /// along the segment, consecutive segments are bridged by tangent blend curves, and
      /// everything is joined. Each cutback is the smallest of length, 49.9% of this segment and
      /// 49.9% of the neighbor across the joint, so the two cutbacks on one segment stay under its
      /// full length. Example: length 0.01 at a joint between segments 10 and 0.015 long gives
      /// min(4.99, 0.007485, 0.01) = 0.007485 on both sides. With a single segment or length ≤ 0
      /// the curve is returned unchanged as NURBS.
      /// </summary>
      public NurbsCurve PrudeCurve(NurbsCurve curve, double length)
      {
        NurbsCurve returnCurve = null;
        List<Curve> curveList = new List<Curve>();
        Curve[] duplicateCurves = curve.DuplicateSegments();
        List<Curve> curves = duplicateCurves.ToList();
        if (curves.Count > 1 && (length > 0.0))
        {
          // Lengths are taken before any segment is moved, so both cutbacks at a joint are based
          // on the original segment lengths.
          List<double> lengths = new List<double>();
          for (int i = 0; i < curves.Count; i++)
          {
            lengths.Add(curves[i].GetLength());
          }

          // On an open curve the first segment is cut only at its end and the last only at its
          // start, since their outer ends are not joints.
          if (!curve.IsClosed)
          {
            for (int i = 0; i < curves.Count; i++)
            {
              if (i == 0)
              {
                double comparisonOne = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                double prudeOne = Math.Min(comparisonOne, length);
                curves[i].SetEndPoint(curves[i].PointAtLength(curves[i].GetLength() - prudeOne));
                curveList.Add(curves[i]);
              }
              else if (i == curves.Count - 1)
              {
                double comparisonOne = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                double prudeOne = Math.Min(comparisonOne, length);
                curves[i].SetStartPoint(curves[i].PointAtLength(prudeOne));
                curveList.Add(curves[i]);
              }
              else
              {
                double comparisonOne = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                double prudeOne = Math.Min(comparisonOne, length);
                double comparisonTwo = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                double prudeTwo = Math.Min(comparisonTwo, length);
                // The end is moved first; the start point is then located along the already
                // shortened segment.
                curves[i].SetEndPoint(curves[i].PointAtLength(curves[i].GetLength() - prudeOne));
                curves[i].SetStartPoint(curves[i].PointAtLength(prudeTwo));
                curveList.Add(curves[i]);
              }
            }

            List<Curve> curvesToJoin = new List<Curve>();
            curvesToJoin.AddRange(curves);
            // Open curves get one blend between each pair of neighbors, one fewer than the segment
            // count.
            for (int i = 0; i < curves.Count - 1; i++)
            {
              Curve blendedCurve = Curve.CreateBlendCurve(curves[i], curves[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
              curvesToJoin.Add(blendedCurve);
            }

            // Only the first curve returned by JoinCurves is converted and returned.
            Curve[] joinedCurves = Curve.JoinCurves(curvesToJoin);
            returnCurve = joinedCurves[0].ToNurbsCurve();
          }
          else
          {
            // On a closed curve every segment is cut at both ends, and the first and last segments
            // use each other as neighbors because they meet at the seam.
            for (int i = 0; i < curves.Count; i++)
            {
              if (i == 0)
              {
                double comparisonOne = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                double prudeOne = Math.Min(comparisonOne, length);
                double comparisonTwo = Math.Min(lengths[i] * 0.499, lengths[curves.Count - 1] * 0.499);
                double prudeTwo = Math.Min(comparisonTwo, length);
                curves[i].SetEndPoint(curves[i].PointAtLength(curves[i].GetLength() - prudeOne));
                curves[i].SetStartPoint(curves[i].PointAtLength(prudeTwo));
                curveList.Add(curves[i]);
              }
              else if (i == curves.Count - 1)
              {
                double comparisonOne = Math.Min(lengths[i] * 0.499, lengths[0] * 0.499);
                double prudeOne = Math.Min(comparisonOne, length);
                double comparisonTwo = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                double prudeTwo = Math.Min(comparisonTwo, length);
                curves[i].SetEndPoint(curves[i].PointAtLength(curves[i].GetLength() - prudeOne));
                curves[i].SetStartPoint(curves[i].PointAtLength(prudeTwo));
                curveList.Add(curves[i]);
              }
              else
              {
                double comparisonOne = Math.Min(lengths[i] * 0.499, lengths[i + 1] * 0.499);
                double prudeOne = Math.Min(comparisonOne, length);
                double comparisonTwo = Math.Min(lengths[i] * 0.499, lengths[i - 1] * 0.499);
                double prudeTwo = Math.Min(comparisonTwo, length);
                curves[i].SetEndPoint(curves[i].PointAtLength(curves[i].GetLength() - prudeOne));
                curves[i].SetStartPoint(curves[i].PointAtLength(prudeTwo));
                curveList.Add(curves[i]);
              }
            }

            List<Curve> curvesToJoin = new List<Curve>();
            curvesToJoin.AddRange(curves);
            // listWrap repeats the first segment at the end so the final blend runs from the last
            // segment back to the first, closing the loop.
            List<Curve> listWrap = new List<Curve>();
            listWrap.AddRange(curves);
            listWrap.Add(curves[0]);
            for (int i = 0; i < curves.Count; i++)
            {
              Curve blendedCurve = Curve.CreateBlendCurve(listWrap[i], listWrap[i + 1], BlendContinuity.Tangency, 0.5, 0.5);
              curvesToJoin.Add(blendedCurve);
            }

            Curve[] joinedCurves = Curve.JoinCurves(curvesToJoin);
            returnCurve = joinedCurves[0].ToNurbsCurve();
          }
        }
        else
        {
          returnCurve = curve.ToNurbsCurve();
        }

        return returnCurve;
      }

      protected override Bitmap Icon
      {
        get
        {
          return Properties.Resources.PfTwn2SrfsCrvIcon;
        }
      }
      /// <summary>
      /// Places the component in the secondary group of its panel.
      /// </summary>
      public override GH_Exposure Exposure => GH_Exposure.secondary;
      public override Guid ComponentGuid
      {
        // Grasshopper identifies the component in saved definitions by this GUID, so changing it
        // stops existing files from finding this component.
        get { return new Guid("{c411f477-4d92-48bd-8c2f-f72d09145adf}"); }
      }
    }
}
