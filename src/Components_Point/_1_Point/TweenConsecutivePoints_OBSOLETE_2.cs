/*
 * Grasshopper component that returns in-between points for each consecutive pair in a point list,
 * one point per factor, grouped segment by segment. SolveInstance reads the five inputs and
 * corrects the interpolation type and degree. It then takes one of two routes. The first is a
 * straight interpolation between neighbours. The second builds a NurbsCurve through all points,
 * splits it at the interior points and evaluates each piece. The component is hidden from the
 * toolbar, and Grasshopper still matches saved definitions to it through its fixed Guid.
 */
using Grasshopper.Kernel;
using GrasshopperParams = Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Braravel.Properties;

namespace Braravel.Components.Components_Point._1_Point 
{
  public class TweenConsecutivePoints_OBSOLETE_2 : GH_Component
  {
    public TweenConsecutivePoints_OBSOLETE_2() : base("Tween Consecutive Points", "TwnConPts", 
      "Tween consecutively between a set of points.",
      "Braravel", "Point"){}

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    { 
      pManager.AddPointParameter("Points", "P", "Set of points to tween between", GH_ParamAccess.list);

      pManager.AddNumberParameter("Factor", "F", 
        "Tween factor (0.0 = Point at P, 1.0 = Point at P +1)", GH_ParamAccess.list, 0.5);

      pManager.AddBooleanParameter("Weighted", "W", 
        "If True, tween distribution is weighted by the input point set and the tween path curvature", GH_ParamAccess.item, false);
      pManager.AddIntegerParameter("Degree", "D", 
        "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
      pManager.AddIntegerParameter("Interpolation Type", "I", 
        "Determines how the tween path is interpolated" + System.Environment.NewLine + System.Environment.NewLine +
        "0 = Linear" + System.Environment.NewLine +
        "1 = Chord" + System.Environment.NewLine +
        "2 = Square Root" + System.Environment.NewLine +
        "3 = Uniform", GH_ParamAccess.item, 0);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Tween", "T", "Resulting tween points", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Inputs
      List<Point3d> points = new List<Point3d>();
      DA.GetDataList(0, points);

      List<double> factor = new List<double>();
      DA.GetDataList(1, factor);

      bool weighted = false;
      DA.GetData(2, ref weighted);

      int degree = 0;
      DA.GetData(3, ref degree);

      int interpolationType = 0;
      DA.GetData(4, ref interpolationType);

      // Output
      List<Point3d?> tween = new List<Point3d?>();

      // Processing

      if (points.Count == 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
          "Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");
        tween.Add(null);
      }
      else
      {
        // Invalid Inputs

        if (interpolationType < 0 || interpolationType > 3)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, 
            "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
          interpolationType = 0;
        }

        degree = Math.Abs(degree);

        // Degree is first made non-negative and then raised to the next odd number if needed: 0
        // becomes 1, 2 becomes 3, -4 becomes 5, and 7 stays 7. Afterwards it is always a positive
        // odd number.
        if (degree <= 0 || degree % 2 == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, 
            "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
          degree++;
        }

        // This remark only informs. The weighted flag is left unchanged, and the linear route
        // below does not read it.
        if ((interpolationType == 0 || points.Count < 3 || degree == 1) && weighted)
          AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, 
            "Linear interpolation and degree 1 tween paths cannot be weighted, " + 
            "weighted distribution requires a tween path with curvature.");

        // Tween Algorithm

        Point3d tw = new Point3d();

        Interval tweenTDomain = new Interval(0, 1);

        NurbsCurve tweenPath = null;

        // The curve route below runs only when the type is non-linear, there are at least three
        // points and the degree is above 1. Each of those also makes this test true, so tweenPath
        // is never null in that route.
        if (interpolationType != 0 || points.Count >= 3 || degree != 1)
        {
          // Interpolation types 1, 2 and 3 select entries 0, 1 and 2 of this list: Chord,
          // ChordSquareRoot and Uniform.
          List<CurveKnotStyle> knotStyles = new List<CurveKnotStyle>();
          CurveKnotStyle style1 = CurveKnotStyle.Chord;
          CurveKnotStyle style2 = CurveKnotStyle.ChordSquareRoot;
          CurveKnotStyle style3 = CurveKnotStyle.Uniform;
          knotStyles.Add(style1);
          knotStyles.Add(style2);
          knotStyles.Add(style3);

          if (interpolationType == 0)
          {
            Polyline pl = new Polyline(points);
            tweenPath = pl.ToNurbsCurve();
          }
          else
          {
            Curve tweenC = Curve.CreateInterpolatedCurve(points, degree, knotStyles[interpolationType - 1]);
            tweenPath = tweenC.ToNurbsCurve();
          }

          tweenPath.Domain = tweenTDomain;
        }

        if (interpolationType == 0 || points.Count < 3 || degree == 1)
        {
          // Straight tween within each segment. For P0=(0,0,0), P1=(10,0,0) and factor 0.25 the
          // result is (2.5,0,0). Factors are not clamped here, so 1.5 gives (15,0,0), beyond P1.
          for (int i = 0; i < points.Count - 1; i++)
          {
            for (int j = 0; j < factor.Count; j++)
            {
              Vector3d pointVector = points[i + 1] - points[i];
              pointVector *= factor[j];
              tw = points[i] + pointVector;
              tween.Add(tw);
            }
          }
        }
        else
        {
          List<double> tParam = new List<double>();

          // Only interior points are projected onto the path. Splitting there lines piece i up
          // with the segment from point i to point i+1.
          for (int i = 1; i < points.Count - 1; i++)
          {
            double t = 0;
            tweenPath.ClosestPoint(points[i], out t);
            tParam.Add(t);
          }

          Curve[] tweenPieces = tweenPath.Split(tParam);

          for (int i = 0; i < points.Count - 1; i++)
          {
            for (int j = 0; j < factor.Count; j++)
            {
              // Each piece is reset to 0..1 so that a factor means the same thing on every
              // segment.
              tweenPieces[i].Domain = tweenTDomain;

              // Weighted evaluation reads the factor as a curve parameter, so spacing follows the
              // curve's parameterization and the factor is not clamped.
              if (weighted)
                tw = tweenPieces[i].PointAt(factor[j]);
              else
              {
                // Unweighted factors are clamped in place in the shared factor list and then used
                // as a fraction of the piece's length: 0.5 gives the point halfway along the
                // piece. Clamping again leaves the value unchanged, so later segments see the same
                // values.
                if (factor[j] < 0.0)
                  factor[j] = 0.0;
                else if (factor[j] > 1.0)
                  factor[j] = 1.0;

                tw = tweenPieces[i].PointAtNormalizedLength(factor[j]);
              }

              tween.Add(tw);
            }
          }
        }

        // Output
        DA.SetDataList(0, tween);
      }
    }

    protected override Bitmap Icon
    {get{return Resources.PfTwnConPtsIcon;}}

    public override GH_Exposure Exposure // HIDDEN
    {get{return GH_Exposure.hidden;}}

    /// <summary>
    /// Grasshopper identifies this component in saved definitions by this Guid.
    /// </summary>
    public override Guid ComponentGuid
    {get{return new Guid("215da3c1-ea6a-4f3f-9bf0-16e7ea9b7f7b");}}
  }
}
