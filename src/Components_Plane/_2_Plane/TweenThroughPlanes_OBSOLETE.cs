/*
 * Three Grasshopper components that share the main tween component's name, nickname and category,
 * each with hidden exposure and its own GUID. Each one reads planes and factors and splits every
 * factor into a segment index and a fraction. It then places a point either by straight
 * interpolation between origins or on a degree-3 interpolated curve split at the interior origins,
 * and orients the plane with a quaternion rotation or axis blending. TweenThroughPlanes_OBSOLETE_3
 * takes a factor list and a Normalized flag, TweenThroughPlanes_OBSOLETE_2 takes a factor list
 * without normalizing, and TweenThroughPlanes_OBSOLETE takes one factor and outputs one plane.
 * None of them has loop, degree, equalized or weighted options.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Plane._2_Plane
{
  /// <summary>
  /// List-based tween with an optional 0..1 factor mode and a fixed cubic curve.
  /// </summary>
  public class TweenThroughPlanes_OBSOLETE_3 : GH_Component
  {
    public TweenThroughPlanes_OBSOLETE_3()
      : base("Tween Through Planes", "TwnThruPlns", "Tween through a set of planes.", "Braravel", "Plane")
    { }

    /// <summary>
    /// Inputs are read by index: 0 planes, 1 factors, 2 normalized, 3 interpolation type, 4
    /// quaternion.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween through", GH_ParamAccess.list);
      // List access: each factor yields one output plane.
      pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.list, 0.5);
      pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Plane at Pl start, Factor 1.0 = Plane at Pl end)", GH_ParamAccess.item, false);
      pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
      pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane", GH_ParamAccess.list);
    }

    /// <summary>
    /// Factors are decomposed, points are placed, then planes are oriented, in three passes indexed
    /// in step.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //inputs from grasshopper
      List<Plane> planes = new List<Plane>();
      DA.GetDataList(0, planes);
      List<double> ts_input = new List<double>();
      DA.GetDataList(1, ts_input);
      bool normalized_t_value = false;
      DA.GetData(2, ref normalized_t_value);
      int interpNbr = 0;
      DA.GetData(3, ref interpNbr);
      bool quaternion_On = false;
      DA.GetData(4, ref quaternion_On);

      //outputs to grasshopper
      List<Plane?> tween_planes = new List<Plane?>();

      //if there is only one plane in the plane list, return a null value
      if (planes.Count == 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane."); }
      else
      {
        // An out-of-range type is reported as an error and still falls back to linear.
        if (interpNbr < 0 || interpNbr > 3) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range."); interpNbr = 0; }

        // Normalized factors are scaled from 0..1 to 0..planes.Count-1: with 4 planes, 0.5 becomes
        // 1.5.
        if (normalized_t_value == true)
        {
          double oldMin = 0;
          double oldMax = 1;
          double newMin = 0;
          double newMax = planes.Count - 1;
          for (int i = 0; i < ts_input.Count; i++)
          {
            ts_input[i] = newMin + (ts_input[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
          }
        }

        //logic
        Plane tween_plane = new Plane();
        // whole_nbrs is the segment start index for each factor, and remainders the fraction
        // within it.
        List<int> whole_nbrs = new List<int>();
        List<double> remainders = new List<double>();
        for (int i = 0; i < ts_input.Count; i++)
        {
          int whole_nbr = 0;
          double remainder = 0;
          // Clamps low factors to plane 0, and high ones to the end of the last segment (index
          // planes.Count - 2, fraction 1); otherwise 2.5 gives 2 and 0.5.
          if (ts_input[i] <= 0) { whole_nbr = 0; remainder = 0; }
          else if (ts_input[i] >= planes.Count - 1) { whole_nbr = planes.Count - 2; remainder = 1; }
          else { whole_nbr = (int)Math.Floor(ts_input[i]); remainder = ts_input[i] % 1; }

          whole_nbrs.Add(whole_nbr);
          remainders.Add(remainder);
        }

        //get tween points
        List<Point3d> tween_points = new List<Point3d>();
        Point3d tween_pt = new Point3d();
        // Straight blend of origins for type 0, or when there are too few points for a curve.
        if (interpNbr == 0 || planes.Count < 3)
        {
          for (int i = 0; i < ts_input.Count; i++)
          {
            Point3d pt_0 = planes[whole_nbrs[i]].Origin;
            Point3d pt_1 = planes[whole_nbrs[i] + 1].Origin;
            Vector3d vectorBetweenPts = (pt_1 - pt_0) * remainders[i];
            tween_pt = pt_0 + vectorBetweenPts;
            tween_points.Add(tween_pt);
          }
        }

        else
        {
          List<Point3d> ptList = new List<Point3d>();
          for (int i = 0; i < planes.Count; i++)
          {
            Point3d pt = planes[i].Origin;
            ptList.Add(pt);
          }

          // Types 1 to 3 pick knotList[interpNbr - 1]: Chord, ChordSquareRoot or Uniform.
          List<CurveKnotStyle> knotList = new List<CurveKnotStyle>();
          CurveKnotStyle chord = CurveKnotStyle.Chord;
          CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
          CurveKnotStyle uniform = CurveKnotStyle.Uniform;
          knotList.Add(chord);
          knotList.Add(sqrt);
          knotList.Add(uniform);

          // The curve degree is fixed at 3 here.
          Curve interpolatedCurve = Curve.CreateInterpolatedCurve(ptList, 3, knotList[interpNbr - 1]);
          List<double> ts = new List<double>();
          // Curve parameters nearest each interior origin are the split points between consecutive
          // planes.
          for (int i = 1; i < planes.Count - 1; i++)
          {
            double t = 0;
            interpolatedCurve.ClosestPoint(ptList[i], out t);
            ts.Add(t);
          }
          // The pieces are looked up by whole_nbrs, one for each consecutive pair of planes.
          Curve[] segments = interpolatedCurve.Split(ts);
          for (int i = 0; i < ts_input.Count; i++)
          {
            Interval currentSegmentDom = new Interval(0, 1);
            segments[whole_nbrs[i]].Domain = currentSegmentDom;
            
            // The remainder is taken as an arc-length fraction of the piece, so equal steps give
            // equal distances.
            tween_pt = segments[whole_nbrs[i]].PointAtNormalizedLength(remainders[i]);

            tween_points.Add(tween_pt);
          }
        }

        //get rotation
        for (int i = 0; i < ts_input.Count; i++)
        {
          //get quaternion slerp rotation axis
          if (quaternion_On)
          {
            Plane currentPlane_quat = new Plane(planes[whole_nbrs[i]]);
            Plane nextPlane_quat = new Plane(planes[whole_nbrs[i] + 1]);

            Plane tweenPlane_quat = new Plane(currentPlane_quat);
            double axisAngle_quat = 0;
            Vector3d axis_quat = new Vector3d();
            // Angle and axis of the rotation that takes the current plane onto the next one.
            Quaternion.Rotation(currentPlane_quat, nextPlane_quat).GetRotation(out axisAngle_quat, out axis_quat);

            // Angles above pi are replaced by the negative equivalent so the turn is the shorter
            // one: 300 degrees becomes -60.
            axisAngle_quat = axisAngle_quat > Math.PI ? axisAngle_quat - 2 * Math.PI : axisAngle_quat; //see "The Folly of Using Quaternions for Interpolation"
            // Rotates a copy of the current plane by the fraction of the angle about its own
            // origin, then moves it to the tween point keeping its axes.
            tweenPlane_quat.Rotate(remainders[i] * axisAngle_quat, axis_quat, tweenPlane_quat.Origin);
            Plane tween_plane_quat = new Plane(tween_points[i], tweenPlane_quat.XAxis, tweenPlane_quat.YAxis);
            tween_plane = tween_plane_quat;
            tween_planes.Add(tween_plane);
          }

          //get flip average xAxis / yAxis angle rotation
          else
          {
            Vector3d xAxisStart = planes[whole_nbrs[i]].XAxis;
            Vector3d xAxisEnd = planes[whole_nbrs[i] + 1].XAxis;
            // Linear blend of the X axes, and below of the Y axes, by the remainder.
            Vector3d vectorBetweenXAxes = (xAxisEnd - xAxisStart) * remainders[i];
            Vector3d averageXAxis = xAxisStart + vectorBetweenXAxes;

            Vector3d yAxisStart = planes[whole_nbrs[i]].YAxis;
            Vector3d yAxisEnd = planes[whole_nbrs[i] + 1].YAxis;
            Vector3d vectorBetweenYAxes = (yAxisEnd - yAxisStart) * remainders[i];
            Vector3d averageYAxis = yAxisStart + vectorBetweenYAxes;

            // The plane constructor makes the Y axis perpendicular to the blended X, which can
            // pull it off the blended Y.
            Plane averageAxesPlane = new Plane(tween_points[i], averageXAxis, averageYAxis);
            averageYAxis.Unitize();
            averageAxesPlane.YAxis.Unitize();
            // Rotates the plane's Y toward a point halfway between it and the blended Y, about the
            // tween point.
            Vector3d vectorBetweenYAxisAndAverage = (averageYAxis - averageAxesPlane.YAxis) * 0.5;
            Vector3d estimatedAverageYAxis = averageAxesPlane.YAxis + vectorBetweenYAxisAndAverage; //this is dependent on angles always being 90 degrees between xAxis and yAxis.
            averageAxesPlane.Transform(Transform.Rotation(averageAxesPlane.YAxis, estimatedAverageYAxis, tween_points[i]));

            tween_plane = averageAxesPlane;
            tween_planes.Add(tween_plane);
          }
        }

        //send variables to grasshopper
        DA.SetDataList(0, tween_planes);
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      // Same icon as the main tween component.
      get { return Braravel.Properties.Resources.PfTwnThruPlnsIcon; }
    }

    public override GH_Exposure Exposure
    {
      // Hidden exposure keeps the component off the panels while its GUID still resolves for saved
      // files.
      get { return GH_Exposure.hidden; }
    }

    public override Guid ComponentGuid
    {
      // Distinct GUID so definitions that reference this component type keep loading.
      get { return new Guid("030cbdab-1744-4e2d-88d7-94933998e156"); }
    }
  }

  /// <summary>
  /// List-based tween where factors are always plane indices and the curve is fixed at cubic.
  /// </summary>
  public class TweenThroughPlanes_OBSOLETE_2 : GH_Component
  {
    public TweenThroughPlanes_OBSOLETE_2()
      : base("Tween Through Planes", "TwnThruPlns", "Tween through a set of planes.", "Braravel", "Plane")
    { }

    /// <summary>
    /// Inputs: 0 planes, 1 factors, 2 interpolation type, 3 quaternion; there is no normalized
    /// option.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween through", GH_ParamAccess.list);
      pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, numbers between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.list, 0.5);
      pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
      pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane", GH_ParamAccess.list);
    }

    /// <summary>
    /// Same three passes as the component above, but factors are used as given.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      //inputs from grasshopper
      List<Plane> planes = new List<Plane>();
      DA.GetDataList(0, planes);
      List<double> ts_input = new List<double>();
      DA.GetDataList(1, ts_input);
      int interpNbr = 0;
      DA.GetData(2, ref interpNbr);
      bool quaternion_On = false;
      DA.GetData(3, ref quaternion_On);

      //outputs to grasshopper
      List<Plane?> tween_planes = new List<Plane?>();

      //if there is only one plane in the plane list, return a null value
      if (planes.Count == 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane."); }
      else
      {
        // Out-of-range types fall back to linear after an error message.
        if (interpNbr < 0 || interpNbr > 3) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range."); interpNbr = 0; }

        //logic
        Plane tween_plane = new Plane();
        // Segment index and fraction for each factor; 0.5 gives segment 0 at its midpoint.
        List<int> whole_nbrs = new List<int>();
        List<double> remainders = new List<double>();
        for (int i = 0; i < ts_input.Count; i++)
        {
          int whole_nbr = 0;
          double remainder = 0;
          // Clamping keeps both whole_nbr and whole_nbr + 1 within the plane list for any factor,
          // however large or negative.
          if (ts_input[i] <= 0) { whole_nbr = 0; remainder = 0; }
          else if (ts_input[i] >= planes.Count - 1) { whole_nbr = planes.Count - 2; remainder = 1; }
          else { whole_nbr = (int)Math.Floor(ts_input[i]); remainder = ts_input[i] % 1; }

          whole_nbrs.Add(whole_nbr);
          remainders.Add(remainder);
        }

        //get tween points
        List<Point3d> tween_points = new List<Point3d>();
        Point3d tween_pt = new Point3d();
        // Linear placement between origins when the type is 0 or there are fewer than three
        // planes.
        if (interpNbr == 0 || planes.Count < 3)
        {
          for (int i = 0; i < ts_input.Count; i++)
          {
            Point3d pt_0 = planes[whole_nbrs[i]].Origin;
            Point3d pt_1 = planes[whole_nbrs[i] + 1].Origin;
            Vector3d vectorBetweenPts = (pt_1 - pt_0) * remainders[i];
            tween_pt = pt_0 + vectorBetweenPts;
            tween_points.Add(tween_pt);
          }
        }

        else
        {
          List<Point3d> ptList = new List<Point3d>();
          for (int i = 0; i < planes.Count; i++)
          {
            Point3d pt = planes[i].Origin;
            ptList.Add(pt);
          }

          List<CurveKnotStyle> knotList = new List<CurveKnotStyle>();
          CurveKnotStyle chord = CurveKnotStyle.Chord;
          CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
          CurveKnotStyle uniform = CurveKnotStyle.Uniform;
          knotList.Add(chord);
          knotList.Add(sqrt);
          knotList.Add(uniform);

          // Cubic interpolated curve through all origins with the chosen knot style.
          Curve interpolatedCurve = Curve.CreateInterpolatedCurve(ptList, 3, knotList[interpNbr - 1]);
          List<double> ts = new List<double>();
          // Interior origin parameters, where the curve is split into per-segment pieces.
          for (int i = 1; i < planes.Count - 1; i++)
          {
            double t = 0;
            interpolatedCurve.ClosestPoint(ptList[i], out t);
            ts.Add(t);
          }
          Curve[] segments = interpolatedCurve.Split(ts);
          for (int i = 0; i < ts_input.Count; i++)
          {
            Interval currentSegmentDom = new Interval(0, 1);
            segments[whole_nbrs[i]].Domain = currentSegmentDom;

            // Point at the remainder's share of the piece's arc length.
            tween_pt = segments[whole_nbrs[i]].PointAtNormalizedLength(remainders[i]);

            tween_points.Add(tween_pt);
          }
        }

        //get rotation
        for (int i = 0; i < ts_input.Count; i++)
        {
          //get quaternion slerp rotation axis
          if (quaternion_On)
          {
            Plane currentPlane_quat = new Plane(planes[whole_nbrs[i]]);
            Plane nextPlane_quat = new Plane(planes[whole_nbrs[i] + 1]);

            Plane tweenPlane_quat = new Plane(currentPlane_quat);
            double axisAngle_quat = 0;
            Vector3d axis_quat = new Vector3d();
            // Angle and axis taking the segment's start plane onto its end plane.
            Quaternion.Rotation(currentPlane_quat, nextPlane_quat).GetRotation(out axisAngle_quat, out axis_quat);

            // Folds the angle into the shorter turn before scaling it by the remainder.
            axisAngle_quat = axisAngle_quat > Math.PI ? axisAngle_quat - 2 * Math.PI : axisAngle_quat; //see "The Folly of Using Quaternions for Interpolation"
            tweenPlane_quat.Rotate(remainders[i] * axisAngle_quat, axis_quat, tweenPlane_quat.Origin);
            Plane tween_plane_quat = new Plane(tween_points[i], tweenPlane_quat.XAxis, tweenPlane_quat.YAxis);
            tween_plane = tween_plane_quat;
            tween_planes.Add(tween_plane);
          }

          //get flip average xAxis / yAxis angle rotation
          else
          {
            // Axis blend used when quaternion rotation is off.
            Vector3d xAxisStart = planes[whole_nbrs[i]].XAxis;
            Vector3d xAxisEnd = planes[whole_nbrs[i] + 1].XAxis;
            Vector3d vectorBetweenXAxes = (xAxisEnd - xAxisStart) * remainders[i];
            Vector3d averageXAxis = xAxisStart + vectorBetweenXAxes;

            Vector3d yAxisStart = planes[whole_nbrs[i]].YAxis;
            Vector3d yAxisEnd = planes[whole_nbrs[i] + 1].YAxis;
            Vector3d vectorBetweenYAxes = (yAxisEnd - yAxisStart) * remainders[i];
            Vector3d averageYAxis = yAxisStart + vectorBetweenYAxes;

            Plane averageAxesPlane = new Plane(tween_points[i], averageXAxis, averageYAxis);
            averageYAxis.Unitize();
            averageAxesPlane.YAxis.Unitize();
            // Half the gap between the normalized blended Y and the plane's Y sets the rotation
            // target.
            Vector3d vectorBetweenYAxisAndAverage = (averageYAxis - averageAxesPlane.YAxis) * 0.5;
            Vector3d estimatedAverageYAxis = averageAxesPlane.YAxis + vectorBetweenYAxisAndAverage; //this is dependent on angles always being 90 degrees between xAxis and yAxis.
            averageAxesPlane.Transform(Transform.Rotation(averageAxesPlane.YAxis, estimatedAverageYAxis, tween_points[i]));

            tween_plane = averageAxesPlane;
            tween_planes.Add(tween_plane);
          }
        }

        //send variables to grasshopper
        DA.SetDataList(0, tween_planes);
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return Braravel.Properties.Resources.PfTwnThruPlnsIcon; }
    }

    public override GH_Exposure Exposure
    {
      // Not shown on the panels.
      get { return GH_Exposure.hidden; }
    }

    public override Guid ComponentGuid
    {
      // Distinct GUID for this component type.
      get { return new Guid("bf1f1bf9-7959-4c4e-ad0b-20e8e66f9900"); }
    }
  }
  
    /// <summary>
    /// Single-factor tween that returns one plane per solve.
    /// </summary>
    public class TweenThroughPlanes_OBSOLETE : GH_Component
    {
      public TweenThroughPlanes_OBSOLETE()
        : base("Tween Through Planes", "TwnThruPlns", "Tween through a set of planes.", "Braravel", "Plane")
      { }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
        pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween through", GH_ParamAccess.list);
        // Item access: a single factor, read as a plane index with its fractional part as the
        // blend.
        pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, numbers between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.item, 0.5);
        pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
        // Single plane output, matching the single factor input.
        pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane", GH_ParamAccess.item);
      }

      /// <summary>
      /// Computes one segment index and fraction, one point and one orientation for the single
      /// factor.
      /// </summary>
      protected override void SolveInstance(IGH_DataAccess DA)
      {
        //inputs from grasshopper
        List<Plane> planes = new List<Plane>();
        DA.GetDataList(0, planes);
        double t_input = 0;
        DA.GetData(1, ref t_input);
        int interpNbr = 0;
        DA.GetData(2, ref interpNbr);
        bool quaternion_On = false;
        DA.GetData(3, ref quaternion_On);

        //if there is only one plane in the plane list, return a null value
        if (planes.Count == 1) 
        { 
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane."); 
        }
 
        else
        {
          // Invalid types are reported and replaced with linear.
          if (interpNbr < 0 || interpNbr > 3)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range."); interpNbr = 0; 
          }

          //logic
          Plane temp_plane = new Plane();
          int whole_nbr = 0;
          double remainder = 0;
          // For example, with 3 planes a factor of 5 clamps to segment 1 at fraction 1, which is
          // the last plane.
          if (t_input <= 0) { whole_nbr = 0; remainder = 0; }
          else if (t_input >= planes.Count - 1) { whole_nbr = planes.Count - 2; remainder = 1; }
          else { whole_nbr = (int)Math.Floor(t_input); remainder = t_input % 1; }

          //get tween points
          Point3d temp_point = new Point3d();
          // Straight blend between the two neighbouring origins.
          if (interpNbr == 0 || planes.Count < 3)
          {
            Point3d pt_0 = planes[whole_nbr].Origin;
            Point3d pt_1 = planes[whole_nbr + 1].Origin;
            Vector3d vectorBetweenPts = (pt_1 - pt_0) * remainder;
            temp_point = pt_0 + vectorBetweenPts;
          }
          
          else
          {
            List<Point3d> ptList = new List<Point3d>();
            for (int i = 0; i < planes.Count; i++) 
            { 
              Point3d pt = planes[i].Origin;
              ptList.Add(pt);
            }
            
            List<CurveKnotStyle> knotList = new List<CurveKnotStyle>();
            CurveKnotStyle chord = CurveKnotStyle.Chord;
            CurveKnotStyle sqrt = CurveKnotStyle.ChordSquareRoot;
            CurveKnotStyle uniform = CurveKnotStyle.Uniform;
            knotList.Add(chord);
            knotList.Add(sqrt);
            knotList.Add(uniform);

            // Cubic curve through every origin; the knot style comes from the type.
            Curve interpolatedCurve = Curve.CreateInterpolatedCurve(ptList, 3, knotList[interpNbr-1]);
            List<double> ts = new List<double>();
            for (int i = 1; i < planes.Count - 1; i++)
            {
              double t = 0;
              interpolatedCurve.ClosestPoint(ptList[i], out t);
              ts.Add(t);
            }
            // Splits at the interior origins and resets the selected piece's domain to 0..1.
            Curve[] segments = interpolatedCurve.Split(ts);
            Interval currentSegmentDom = new Interval(0, 1);
            segments[whole_nbr].Domain = currentSegmentDom;
            // The remainder is an arc-length fraction along the piece.
            temp_point = segments[whole_nbr].PointAtNormalizedLength(remainder);
          }

          //get rotation
          if (quaternion_On)
          {
            //get quaternion slerp rotation axis
            Plane currentPlane_quat = new Plane(planes[whole_nbr]);
            Plane nextPlane_quat = new Plane(planes[whole_nbr + 1]);

            Plane tweenPlane_quat = new Plane(currentPlane_quat);
            double axisAngle_quat = 0;
            Vector3d axis_quat = new Vector3d();
            // Rotation between the neighbouring planes as an angle and an axis.
            Quaternion.Rotation(currentPlane_quat, nextPlane_quat).GetRotation(out axisAngle_quat, out axis_quat);

            // Takes the shorter turn, so a 270-degree rotation becomes -90 and a fraction of 0.5
            // gives -45.
            axisAngle_quat = axisAngle_quat > Math.PI ? axisAngle_quat - 2 * Math.PI : axisAngle_quat; //see "The Folly of Using Quaternions for Interpolation"
            // Turns the copy about its own origin before moving the result to the computed point.
            tweenPlane_quat.Rotate(remainder * axisAngle_quat, axis_quat, tweenPlane_quat.Origin);
            Plane tween_plane_quat = new Plane(temp_point, tweenPlane_quat.XAxis, tweenPlane_quat.YAxis);
            temp_plane = tween_plane_quat;
          }
          
          //get flip average xAxis / yAxis angle rotation
          else
          {
            Vector3d xAxisStart = planes[whole_nbr].XAxis;
            Vector3d xAxisEnd = planes[whole_nbr + 1].XAxis;
            // Linear blend of the X and Y axes by the remainder.
            Vector3d vectorBetweenXAxes = (xAxisEnd - xAxisStart) * remainder;
            Vector3d averageXAxis = xAxisStart + vectorBetweenXAxes;

            Vector3d yAxisStart = planes[whole_nbr].YAxis;
            Vector3d yAxisEnd = planes[whole_nbr + 1].YAxis;
            Vector3d vectorBetweenYAxes = (yAxisEnd - yAxisStart) * remainder;
            Vector3d averageYAxis = yAxisStart + vectorBetweenYAxes;

            // Builds the plane from the blended axes, then rotates its Y halfway toward the
            // normalized blended Y about the point.
            Plane averageAxesPlane = new Plane(temp_point, averageXAxis, averageYAxis);
            averageYAxis.Unitize();
            averageAxesPlane.YAxis.Unitize();
            Vector3d vectorBetweenYAxisAndAverage = (averageYAxis - averageAxesPlane.YAxis) * 0.5;
            Vector3d estimatedAverageYAxis = averageAxesPlane.YAxis + vectorBetweenYAxisAndAverage;
            averageAxesPlane.Transform(Transform.Rotation(averageAxesPlane.YAxis, estimatedAverageYAxis, temp_point));

            temp_plane = averageAxesPlane;
          }

          //send variables to grasshopper
          DA.SetData(0, temp_plane);
        }
      }

      protected override System.Drawing.Bitmap Icon
      {
        get { return Braravel.Properties.Resources.PfTwnThruPlnsIcon; }
      }

      public override GH_Exposure Exposure
      {
        // Hidden from the panels.
        get { return GH_Exposure.hidden; }
      }

      public override Guid ComponentGuid
      {
        // Fixed GUID identifying this component type in saved definitions.
        get { return new Guid("e8f52457-1d3c-4f1a-8f84-88a6bea1c10d"); }
      }
    }
}
