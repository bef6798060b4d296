/*
 * Grasshopper component that returns one point, placed by a single factor counted in point indexes
 * along a list of points, so 2.5 means halfway from point 2 to point 3. SolveInstance first turns
 * the factor into a span start index and a fraction, clamping it to the first and last point. Type
 * 0, or fewer than three points, evaluates the straight span between those two points. Types 1 to
 * 3 instead evaluate the matching piece of a degree-3 curve through all the points. With exactly
 * one point only a remark is shown and no output is set.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Point._1_Point
{
    public class TweenThroughPoints_OBSOLETE : GH_Component
    {
        public TweenThroughPoints_OBSOLETE() : base("Tween Through Points", "TwnThruPts", "Tween through a set of points.", "Braravel", "Point")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F",
                                        "Tween factor (0.0 = Point at index 0, Index number of last point = Point at last index)" + Environment.NewLine +
                                        Environment.NewLine +
                                        "The tween factor range from one point to the next point in the list is:" + Environment.NewLine +
                                        "Index number of a point = the point at that index, Index number of the next point = the next point in the list, numbers between the point index numbers will be the corresponding tweens." + Environment.NewLine +
                                        Environment.NewLine +
                                        "For instance:" + Environment.NewLine +
                                        "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.",
                                        GH_ParamAccess.item, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> _points = new List<Point3d>();
            DA.GetDataList<Point3d>(0, _points);

            double _factor = 0.0;
            DA.GetData<double>(1, ref _factor);

            int _interpolationType = 0;
            DA.GetData<int>(2, ref _interpolationType);

            // With one point nothing is written to the output, and everything below runs only in
            // the else branch.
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
                int _indexFrom = 0;
                double _fractional = 0.0;

                // Clamping sends factors at or below 0 to point 0, and factors at or above Count -
                // 1 to the last point. The last point is reached as fraction 1 of the final span.
                // Example with 5 points: 7.0 gives index 3 and fraction 1.0, while 2.5 gives index
                // 2 and fraction 0.5.
                if (_factor <= 0.0)
                {
                    _indexFrom = 0;
                    _fractional = 0.0;
                }
                else if (_factor >= _points.Count - 1)
                {
                    _indexFrom = _points.Count - 2;
                    _fractional = 1.0;
                }
                else
                {
                    // Floor gives the span's start point and % 1 gives the fractional part. Both
                    // are in range because this branch only sees factors strictly between 0 and
                    // Count - 1.
                    _indexFrom = (int)Math.Floor(_factor);
                    _fractional = _factor % 1;
                }

                // Linear case: P[i] + (P[i+1] - P[i]) * fraction. With P2 = (2,0,0), P3 = (4,2,0)
                // and fraction 0.5, the tween is (3,1,0).
                if (_interpolationType == 0 || _points.Count < 3)
                {
                    Vector3d point = (_points[_indexFrom + 1] - _points[_indexFrom]) * _fractional;
                    _tween = _points[_indexFrom] + point;
                }
                else
                {
                    List<CurveKnotStyle> _styles = new List<CurveKnotStyle>();
                    _styles.Add(CurveKnotStyle.Chord);
                    _styles.Add(CurveKnotStyle.ChordSquareRoot);
                    _styles.Add(CurveKnotStyle.Uniform);

                    // Type 1, 2 or 3 selects Chord, ChordSquareRoot or Uniform through index type
                    // - 1, and the resulting curve passes through every input point.
                    Curve _interpolatedCurve = Curve.CreateInterpolatedCurve(_points, 3, _styles[_interpolationType - 1]);
                    List<double> _splitParams = new List<double>();
                    // Splitting at the parameters nearest the inner points leaves one piece per
                    // span, so segments[_indexFrom] is read as the span from point _indexFrom to
                    // the next point.
                    for (int i = 1; i < _points.Count - 1; i++)
                    {
                        double p = 0.0;
                        _interpolatedCurve.ClosestPoint(_points[i], out p);
                        _splitParams.Add(p);
                    }

                    Curve[] segments = _interpolatedCurve.Split(_splitParams);

                    Interval normalizedDomain = new Interval(0.0, 1.0);
                    segments[_indexFrom].Domain = normalizedDomain;

                    // The fraction is applied to arc length, so 0.5 gives the point halfway along
                    // the curved span's length.
                    _tween = segments[_indexFrom].PointAtNormalizedLength(_fractional);
                }
                DA.SetData(0, _tween);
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
            get { return new Guid("7c5fa96f-8fd6-450e-92d5-77be7ae64450"); }
        }
    }
}
