/*
 * Grasshopper component that places tween points along a path through an ordered point list, one
 * point per factor. SolveInstance reads seven inputs, corrects the interpolation type and degree,
 * and builds a NurbsCurve path when needed. The Equalized flag then chooses the route. Without it,
 * each factor becomes a segment index plus a 0..1 remainder, evaluated on the matching straight
 * segment or split curve piece. With it, the factor is a fraction of the whole path. Normalized
 * says whether incoming factors use a 0..1 scale or a 0..count-1 index scale, and each route
 * rescales them to the scale it needs.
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
  public class TweenThroughPoints_OBSOLETE_4 : GH_Component
  {
    public TweenThroughPoints_OBSOLETE_4() : base("Tween Through Points", "TwnThruPts", 
      "Tween through a set of points.",
      "Braravel", "Point"){}

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    { 
      pManager.AddPointParameter("Points", "P", "Set of points to tween through", GH_ParamAccess.list);
      
      pManager.AddNumberParameter("Factor", "F", 
        "Tween factor (0.0 = Point at P start, 1.0 = Point at P end), unless Normalized is False"
        , GH_ParamAccess.list, 0.5);
      
      pManager.AddBooleanParameter("Normalized", "N", 
        "If False, the rules for factor are (0.0 = Point at index 0, Index number of last point = Point at last index)" + 
          System.Environment.NewLine + System.Environment.NewLine + 
          "The tween factor range from one point to the next point in the list is:" + System.Environment.NewLine +
          "Index number of a point = the point at that index, " + 
          "Index number of the next point = the next point in the list, " + 
          "factors between the point index numbers will be the corresponding tweens." + System.Environment.NewLine + 
          System.Environment.NewLine + 
          "For instance:" + System.Environment.NewLine + 
          "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3."
        , GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("Equalized", "E", 
        "If True, tween distribution is evaluated along the tween path without considering the locations of the input point set", GH_ParamAccess.item, false);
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
      pManager.AddPointParameter("Tween", "T", "Resulting tween point", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Inputs
      List<Point3d> points = new List<Point3d>();
      DA.GetDataList(0, points);

      List<double> factor = new List<double>();
      DA.GetDataList(1, factor);
      
      bool normalized = false;
      DA.GetData(2, ref normalized);
      
      bool equalized = false;
      DA.GetData(3, ref equalized);
      
      bool weighted = false;
      DA.GetData(4, ref weighted);

      int degree = 0;
      DA.GetData(5, ref degree);

      int interpolationType = 0;
      DA.GetData(6, ref interpolationType);

      // Output
      List<Point3d?> tween = new List<Point3d?>();

      // Processing

      if (points.Count == 1)
      {
        // With exactly one point only this warning is raised, and no output list is set.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, 
          "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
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

        // Degree becomes a positive odd number: 0 becomes 1, 4 or -4 becomes 5, and odd values
        // stay.
        if (degree <= 0 || degree % 2 == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, 
            "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
          degree++;
        }

        // The remark is skipped when Equalized is on. In either case the weighted flag itself is
        // not changed.
        if ((interpolationType == 0 || points.Count < 3 || degree == 1) && weighted && !equalized)
          AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, 
            "Linear interpolation and degree 1 tween paths cannot be weighted, " + 
            "weighted distribution requires a tween path with curvature.");

        // Tween Algorithm

        Point3d tw = new Point3d();

        Interval tweenTDomain = new Interval(0, 1);

        NurbsCurve tweenPath = null;

        // Equalized forces a path even for two points with linear type, because the equalized
        // route always evaluates tweenPath. The split-curve route requires non-linear type, three
        // or more points and degree above 1, and each of those also satisfies this test.
        if (interpolationType != 0 || points.Count >= 3 || degree != 1 || equalized)
        {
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

        if (!equalized)
        {
          // Normalized factors are stretched from 0..1 to 0..count-1. With 4 points, 0.5 becomes
          // 1.5, which is halfway along the second segment.
          if (normalized)
          {
            double oldLowerBound = 0;
            double oldUpperBound = 1;
            double newLowerBound = 0;
            double newUpperBound = points.Count - 1;

            for (int i = 0; i < factor.Count; i++)
            {
              factor[i] = 
                newLowerBound + (factor[i] - oldLowerBound) *
                (newUpperBound - newLowerBound) / (oldUpperBound - oldLowerBound);
            }
          }

          List<int> indexesOfFactorToFloor = new List<int>();
          List<double> isolatedFactors = new List<double>();

          // Each factor is split into a segment index and a fraction within that segment. With 4
          // points: -2 gives segment 0 at 0, and 3 or more gives segment 2 at 1, which is the last
          // point. Clamping keeps the index within 0..count-2, so index+1 is always a valid point.
          for (int i = 0; i < factor.Count; i++)
          {
            int t_Int = 0;
            double t_Remainder = 0;

            if (factor[i] <= 0)
            {
              t_Int = 0;
              t_Remainder = 0;
            }
            else if (factor[i] >= points.Count - 1)
            {
              t_Int = points.Count - 2;
              t_Remainder = 1;
            }
            else
            {
              // Inside the open range, Floor and %1 split the value: 1.5 gives segment 1 at 0.5,
              // and an exact 2.0 gives segment 2 at 0, the start of that segment.
              t_Int = Convert.ToInt32(Math.Floor(factor[i]));
              t_Remainder = factor[i] % 1;
            }

            indexesOfFactorToFloor.Add(t_Int);
            isolatedFactors.Add(t_Remainder);
          }

          // Linear route: the remainder interpolates between the segment's two end points, so
          // segment 1 at 0.5 is the midpoint of points 1 and 2.
          if (interpolationType == 0 || points.Count < 3 || degree == 1)
          {
            for (int i = 0; i < factor.Count; i++)
            {
              Vector3d pointVector = 
                points[indexesOfFactorToFloor[i] + 1] - points[indexesOfFactorToFloor[i]];
              pointVector *= isolatedFactors[i];
              tw = points[indexesOfFactorToFloor[i]] + pointVector;
              tween.Add(tw);
            }
          }
          else
          {
            // Interior points are projected onto the path and the path is split there, so piece
            // indexes line up with the segment indexes computed above.
            List<double> tParam = new List<double>();

            for (int i = 1; i < points.Count - 1; i++)
            {
              double t = 0;
              tweenPath.ClosestPoint(points[i], out t);
              tParam.Add(t);
            }

            Curve[] tweenPieces = tweenPath.Split(tParam);

            for (int i = 0; i < factor.Count; i++)
            {
              // The chosen piece is reset to 0..1 so the remainder can be used directly. Weighted
              // reads it as a curve parameter; unweighted reads it as a fraction of the piece's
              // length.
              tweenPieces[indexesOfFactorToFloor[i]].Domain = tweenTDomain;

              if (weighted)
                tw = tweenPieces[indexesOfFactorToFloor[i]].PointAt(isolatedFactors[i]);
              else
                tw = tweenPieces[indexesOfFactorToFloor[i]].PointAtNormalizedLength(isolatedFactors[i]);

              tween.Add(tw);
            }
          }
        }
        else
        {
          // Equalized works on a 0..1 scale, so index-scale factors are shrunk. With 5 points, a
          // factor of 2 becomes 0.5.
          if (!normalized)
          {
            double oldLowerBound = 0;
            double oldUpperBound = points.Count - 1;
            double newLowerBound = 0;
            double newUpperBound = 1;

            for (int i = 0; i < factor.Count; i++)
            {
              factor[i] = 
                newLowerBound + (factor[i] - oldLowerBound) *
                (newUpperBound - newLowerBound) / (oldUpperBound - oldLowerBound);
            }
          }

          // Factors outside the open interval snap to the path's ends. Inside it, unweighted 0.5
          // is the point halfway along the whole path's length, wherever the input points sit.
          // Weighted reads the factor as a parameter of the 0..1 path domain.
          for (int i = 0; i < factor.Count; i++)
          {
            if (factor[i] <= 0)
              tw = tweenPath.PointAtStart;
            else if (factor[i] >= 1)
              tw = tweenPath.PointAtEnd;
            else
            {
              if (weighted)
                tw = tweenPath.PointAt(factor[i]);
              else
                tw = tweenPath.PointAtNormalizedLength(factor[i]);
            }

            tween.Add(tw);
          }
        }

        // Output
        DA.SetDataList(0, tween);
      }
    }

    protected override Bitmap Icon
    {get{return Resources.PfTwnThruPtsIcon;}}

    public override GH_Exposure Exposure // HIDDEN
    {get{return GH_Exposure.hidden;}}

    /// <summary>
    /// Grasshopper identifies this component in saved definitions by this Guid.
    /// </summary>
    public override Guid ComponentGuid
    {get{return new Guid("cf2a0d98-ac67-42e7-8bd1-eacd71bc01a3");}}
  }
}
