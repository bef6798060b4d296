/*
 * Grasshopper component that evaluates a list of index-based factors against one list of points
 * and returns one tween point per factor, in the same order; 2.5 means halfway from point 2 to
 * point 3. SolveInstance works in two passes. The first pass turns every factor into a span start
 * index and a fraction, stored at the same position in two parallel lists. The second pass
 * evaluates each pair, either on straight spans or, for types 1 to 3 with at least three points,
 * on pieces of one degree-3 interpolated curve. That curve and its split are built once and shared
 * by all factors.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Point._1_Point
{
    public class TweenThroughPoints_OBSOLETE_2 : GH_Component
    {
        public TweenThroughPoints_OBSOLETE_2() : base("Tween Through Points", "TwnThruPts", "Tween through a set of points.", "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to tween through", GH_ParamAccess.list);
            // The default is a single 0.5 factor; values outside 0 to Count - 1 are clamped below
            // rather than rejected.
            pManager.AddNumberParameter("Factor", "F",
                                        "Tween factor (0.0 = Point at index 0, Index number of last point = Point at last index)" + Environment.NewLine +
                                        Environment.NewLine +
                                        "The tween factor range from one point to the next point in the list is:" + Environment.NewLine +
                                        "Index number of a point = the point at that index, Index number of the next point = the next point in the list, numbers between the point index numbers will be the corresponding tweens." + Environment.NewLine +
                                        Environment.NewLine +
                                        "For instance:" + Environment.NewLine +
                                        "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.",
                                        GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point", GH_ParamAccess.list);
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
            // With one point no output list is set, and the processing below is skipped.
            if (_points.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
            }
            else
            {
                if (_interpolationType < 0 || _interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    _interpolationType = 0;
                }

                Point3d _tween = new Point3d();
                // _pointIndexes and _factorIndexes hold, at position i, the span start index and
                // the fraction for _factors[i]. Both end up with _factors.Count entries.
                List<int> _pointIndexes = new List<int>();
                List<double> _factorIndexes = new List<double>();

                for (int i = 0; i < _factors.Count; i++)
                {
                    int _currIndex = 0;
                    double _currFractional = 0.0;

                    // Example with 4 points: factors [-1, 1.25, 3] become index/fraction pairs (0,
                    // 0), (1, 0.25) and (2, 1.0). The last pair lands exactly on the final point.
                    if (_factors[i] <= 0.0)
                    {
                        _currIndex = 0;
                        _currFractional = 0.0;
                    }
                    else if (_factors[i] >= _points.Count - 1)
                    {
                        _currIndex = _points.Count - 2;
                        _currFractional = 1.0;
                    }
                    else
                    {
                        _currIndex = (int)Math.Floor(_factors[i]);
                        _currFractional = _factors[i] % 1;
                    }

                    _pointIndexes.Add(_currIndex);
                    _factorIndexes.Add(_currFractional);
                }

                // Each tween is start + (next - start) * fraction, so the pair (1, 0.25) lands a
                // quarter of the way from point 1 to point 2.
                if (_interpolationType == 0 || _points.Count < 3)
                {
                    for (int i = 0; i < _factors.Count; i++)
                    {
                        Vector3d point = (_points[_pointIndexes[i] + 1] - _points[_pointIndexes[i]]) * _factorIndexes[i];
                        _tween = _points[_pointIndexes[i]] + point;

                        _tweenPoints.Add(_tween);
                    }
                }
                else
                {
                    List<CurveKnotStyle> _styles = new List<CurveKnotStyle>();
                    _styles.Add(CurveKnotStyle.Chord);
                    _styles.Add(CurveKnotStyle.ChordSquareRoot);
                    _styles.Add(CurveKnotStyle.Uniform);

                    // Type 1, 2 or 3 selects Chord, ChordSquareRoot or Uniform through index type
                    // - 1.
                    Curve _interpolatedCurve = Curve.CreateInterpolatedCurve(_points, 3, _styles[_interpolationType - 1]);
                    List<double> _splitParams = new List<double>();
                    // The parameters nearest the inner points split the curve into one piece per
                    // span, so segments[k] is read as the span from point k to point k + 1.
                    for (int i = 1; i < _points.Count - 1; i++)
                    {
                        double p = 0.0;
                        _interpolatedCurve.ClosestPoint(_points[i], out p);
                        _splitParams.Add(p);
                    }

                    Curve[] segments = _interpolatedCurve.Split(_splitParams);
                    // Several factors can fall in the same span. Each one reuses that segment and
                    // takes the point at its fraction of the segment's arc length.
                    for (int i = 0; i < _factors.Count; i++)
                    {
                        Interval normalizedDomain = new Interval(0.0, 1.0);
                        segments[_pointIndexes[i]].Domain = normalizedDomain;

                        _tween = segments[_pointIndexes[i]].PointAtNormalizedLength(_factorIndexes[i]);

                        _tweenPoints.Add(_tween);
                    }
                }

                // The output order matches the input factor order, because both passes walk
                // _factors by index.
                DA.SetDataList(0, _tweenPoints);
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruPtsIcon;
            }
        }

        /// <summary>
        /// Hidden keeps the component out of the ribbon panels. The fixed ComponentGuid identifies
        /// this type in saved documents and must not change.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("73fc935c-7197-4bd4-8038-390811ab4c64"); }
        }
    }
}
