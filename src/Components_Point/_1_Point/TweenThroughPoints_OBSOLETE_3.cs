/*
 * Grasshopper component that evaluates a list of tween factors against one list of points and
 * returns one point per factor, in factor order. A factor counts in point indexes, with 2.5
 * halfway from point 2 to point 3, or runs from 0 to 1 over the whole list when Normalized is
 * true. SolveInstance rescales the normalized factors first, then turns each factor into a clamped
 * span start index and a fraction kept in parallel lists. It then evaluates those pairs either on
 * straight spans or, for types 1 to 3 with at least three points, on pieces of one shared degree-3
 * interpolated curve.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Point._1_Point
{
    public class TweenThroughPoints_OBSOLETE_3 : GH_Component
    {
        public TweenThroughPoints_OBSOLETE_3() : base("Tween Through Points", "TwnThruPts", "Tween through a set of points.", "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F",
                                        "Tween factor (0.0 = Point at index 0, Index number of last point = Point at last index), unless Normalized is true" + Environment.NewLine +
                                        Environment.NewLine +
                                        "The tween factor range from one point to the next point in the list is:" + Environment.NewLine +
                                        "Index number of a point = the point at that index, Index number of the next point = the next point in the list, factors between the point index numbers will be the corresponding tweens." + Environment.NewLine +
                                        Environment.NewLine +
                                        "For instance:" + Environment.NewLine +
                                        "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.",
                                        GH_ParamAccess.list, 0.5);
            // Normalized takes input index 2, so SolveInstance reads the interpolation type from
            // index 3.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Point at P start, Factor 1.0 = Point at P end)", GH_ParamAccess.item, false);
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

            bool _normalized = false;
            DA.GetData<bool>(2, ref _normalized);

            int _interpolationType = 0;
            DA.GetData<int>(3, ref _interpolationType);

            List<Point3d?> _tweenPoints = new List<Point3d?>();
            if (_points.Count == 1)
            {
                // With one point no output list is set, and everything below is skipped.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
            }
            else
            {
                if (_interpolationType < 0 || _interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    _interpolationType = 0;
                }

                // Each factor is rescaled in place from 0..1 to 0..Count - 1 before the index
                // split. NormalizedParameterAt on 0..1 returns the value unchanged, and
                // ParameterAt then multiplies it by Count - 1, so with 5 points 0.625 becomes 2.5.
                // Values outside 0..1 map beyond that range and are clamped by the next loop.
                if (_normalized)
                {
                    Interval normalizedDomainF = new Interval(0.0, 1.0);
                    Interval normalizedDomainT = new Interval(0, _points.Count - 1);
                    for (int i = 0; i < _factors.Count; i++)
                    {
                        _factors[i] = normalizedDomainT.ParameterAt(normalizedDomainF.NormalizedParameterAt(_factors[i]));
                    }
                }

                Point3d _tween = new Point3d();
                // _pointIndexes[i] and _factorIndexes[i] hold the span start index and the
                // fraction for _factors[i], and both lists get one entry per factor.
                List<int> _pointIndexes = new List<int>();
                List<double> _factorIndexes = new List<double>();

                for (int i = 0; i < _factors.Count; i++)
                {
                    int _currIndex = 0;
                    double _currFractional = 0.0;

                    // Example with 4 points: factors [-1, 1.25, 3] give pairs (0, 0), (1, 0.25)
                    // and (2, 1.0). Clamping to Count - 2 with fraction 1 keeps index + 1 inside
                    // the list while still reaching the last point.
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
                        // Floor picks the span's start point and % 1 the part past it. This is
                        // valid because the factor here lies strictly between 0 and Count - 1.
                        _currIndex = (int)Math.Floor(_factors[i]);
                        _currFractional = _factors[i] % 1;
                    }

                    _pointIndexes.Add(_currIndex);
                    _factorIndexes.Add(_currFractional);
                }

                // Two points give no inner split points, so the straight path is taken whatever
                // the type. Example: start (0,0,0), next (4,0,0) and fraction 0.25 give (1,0,0).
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

                    // Index type - 1 maps 1 to Chord, 2 to ChordSquareRoot and 3 to Uniform knot
                    // spacing, and the curve passes through every input point.
                    Curve _interpolatedCurve = Curve.CreateInterpolatedCurve(_points, 3, _styles[_interpolationType - 1]);
                    List<double> _splitParams = new List<double>();
                    // The parameters nearest the inner points become the split positions, so
                    // segments[k] is read as the span from point k to point k + 1.
                    for (int i = 1; i < _points.Count - 1; i++)
                    {
                        double p = 0.0;
                        _interpolatedCurve.ClosestPoint(_points[i], out p);
                        _splitParams.Add(p);
                    }

                    Curve[] segments = _interpolatedCurve.Split(_splitParams);
                    // Factors in the same span share one segment, and each takes the point at its
                    // fraction of that segment's arc length.
                    for (int i = 0; i < _factors.Count; i++)
                    {
                        Interval normalizedDomain = new Interval(0.0, 1.0);
                        segments[_pointIndexes[i]].Domain = normalizedDomain;

                        _tween = segments[_pointIndexes[i]].PointAtNormalizedLength(_factorIndexes[i]);

                        _tweenPoints.Add(_tween);
                    }
                }

                // Output order follows input factor order, because every loop walks _factors by
                // index.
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
            get { return new Guid("53fb7447-ddf1-434c-b140-e7712b1be71b"); }
        }
    }
}
