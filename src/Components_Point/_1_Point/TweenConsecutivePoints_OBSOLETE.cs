/*
 * Grasshopper component that places one tween point per factor between every consecutive pair of
 * input points and outputs them all as one flat list. SolveInstance reads the points, the factor
 * list and an interpolation type. Type 0, or fewer than three points, steps along straight lines
 * between the points. Types 1 to 3 instead build one degree-3 curve through all the points, split
 * it at the inner points, and measure each factor along the matching piece. Output runs pair by
 * pair, and within each pair the factors come in input order.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Point._1_Point
{
    public class TweenConsecutivePoints_OBSOLETE : GH_Component
    {
        public TweenConsecutivePoints_OBSOLETE() : base("Tween Consecutive Points", "TwnConPts", "Tween consecutively between a set of points.", "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to tween between", GH_ParamAccess.list);
            // Factors are not clamped, and each one is applied to every consecutive pair; the
            // default is a single 0.5.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at P, 1.0 = Point at P +1)", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> _points = new List<Point3d>();
            DA.GetDataList<Point3d>(0, _points);

            List<double> _factors = new List<double>();
            DA.GetDataList<double>(1, _factors);

            int _interpolationType = 0;
            DA.GetData<int>(2, ref _interpolationType);

            List<Point3d?> _tweenPoints = new List<Point3d?>();
            // A single point yields one null output entry, and the loops below then run zero times
            // because Count - 1 is 0. With no points the output list stays empty.
            if (_points.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");
                _tweenPoints.Add(null);
            }
            // Falling back to 0 here means _styles[type - 1] below is only reached with 1, 2 or 3.
            if (_interpolationType < 0 || _interpolationType > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                _interpolationType = 0;
            }
            // With two points there are no inner split points, so the straight-line path is used
            // whatever the type. Example: points (0,0,0) and (4,0,0) with factor 0.25 give
            // (1,0,0).
            if (_interpolationType == 0 || _points.Count < 3)
            {
                for (int i = 0; i < _points.Count - 1; i++)
                {
                    for (int a = 0; a < _factors.Count; a++)
                    {
                        Vector3d point = (_points[i + 1] - _points[i]) * _factors[a];
                        Point3d item = _points[i] + point;

                        _tweenPoints.Add(item);
                    }
                }
            }
            else
            {
                // Index type - 1 maps type 1 to Chord, 2 to ChordSquareRoot and 3 to Uniform knot
                // spacing.
                List<CurveKnotStyle> _styles = new List<CurveKnotStyle>();
                _styles.Add(CurveKnotStyle.Chord);
                _styles.Add(CurveKnotStyle.ChordSquareRoot);
                _styles.Add(CurveKnotStyle.Uniform);

                Curve _interpolatedCurve = Curve.CreateInterpolatedCurve(_points, 3, _styles[_interpolationType - 1]);
                // The curve parameters nearest each inner point mark where to split, so
                // segments[i] is read as the span from point i to point i + 1.
                List<double> _splitParams = new List<double>();
                for (int i = 1; i < _points.Count - 1; i++)
                {
                    double p = 0.0;
                    _interpolatedCurve.ClosestPoint(_points[i], out p);
                    _splitParams.Add(p);
                }

                Curve[] segments = _interpolatedCurve.Split(_splitParams);
                for (int i = 0; i < _points.Count - 1; i++)
                {
                    for (int a = 0; a < _factors.Count; a++)
                    {
                        Interval normalizedDomain = new Interval(0.0, 1.0);
                        segments[i].Domain = normalizedDomain;
                        
                        Point3d _tween;
                        // PointAtNormalizedLength works on arc length, so factor 0.5 lands halfway
                        // along the curved piece's length.
                        _tween = segments[i].PointAtNormalizedLength(_factors[a]);

                        _tweenPoints.Add(_tween);
                    }
                }
            }

            DA.SetDataList(0, _tweenPoints);
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConPtsIcon;
            }
        }

        /// <summary>
        /// Hidden keeps the component out of the ribbon panels. The fixed ComponentGuid is how
        /// saved documents identify this component type, so it must stay unchanged.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("3df33506-c352-4f0f-b1e1-a67fd2c32d9f"); }
        }
    }
}
