/*
 * Grasshopper component that places planes along a path through the origins of an input plane
 * list, one output plane for each tween factor. SolveInstance reads nine inputs, corrects the
 * interpolation type and degree, and can append the first plane to close a loop. When a curved or
 * equalized path is needed, it builds a NurbsCurve through the origins, either a polyline or an
 * interpolated curve, with its domain reset to 0..1. In the default mode each factor becomes a
 * segment index plus a fraction, which is evaluated on that segment alone; in equalized mode the
 * factor is a position along the whole curve, and the segment is found afterwards from curve
 * breakpoints. Orientation comes from a quaternion rotation between the two neighbouring planes or
 * from blending their axes, and every plane goes to the single list output.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Plane._2_Plane
{
    /// <summary>
    /// Component that tweens through a plane list with loop, degree, knot style, equalized and
    /// weighted options.
    /// </summary>
    public class TweenThroughPlanes : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Registers the display name, nickname, description, the "Braravel" category and the
        /// "Plane" subcategory.
        /// </summary>
        public TweenThroughPlanes()
            : base("Tween Through Planes", "TwnThruPlns",
                   "Tween through a set of planes.",
                   "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registration order sets the indices SolveInstance reads: 0 planes, 1 factors, 2
        /// normalized, 3 equalized, 4 weighted, 5 loopback, 6 degree, 7 interpolation type, 8
        /// quaternion.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween through", Grasshopper.Kernel.GH_ParamAccess.list);
            // List access: each factor produces one output plane, and the default 0.5 gives a
            // single plane.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl start, 1.0 = Plane at Pl end), unless Normalized is False", Grasshopper.Kernel.GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" +
                                                            Environment.NewLine + Environment.NewLine +
                                                            "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." +
                                                            Environment.NewLine + Environment.NewLine +
                                                            "For instance:" + Environment.NewLine +
                                                            "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.",
                                                            Grasshopper.Kernel.GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the tween path without considering the locations of the input plane set", Grasshopper.Kernel.GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature",
                Grasshopper.Kernel.GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine +
                                                    "(if Normalized is False, increase the tween factor range maximum by 1)",
                Grasshopper.Kernel.GH_ParamAccess.item, false);
            // Any integer is accepted here; SolveInstance makes it positive and odd before use.
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number",
                Grasshopper.Kernel.GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine +
                                                                    Environment.NewLine + "0 = Linear" + Environment.NewLine +
                                                                    "1 = Chord" + Environment.NewLine + "2 = Square Root" +
                                                                    Environment.NewLine + "3 = Uniform",
                                                                    Grasshopper.Kernel.GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", Grasshopper.Kernel.GH_ParamAccess.item, true);
        }

        /// <summary>
        /// One list output, in the same order as the factor list.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane", Grasshopper.Kernel.GH_ParamAccess.list);
        }

        /// <summary>
        /// Reads the inputs, builds the path, maps each factor to a point and a segment, then
        /// orients a plane there.
        /// </summary>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);

            List<double> factors = new List<double>();
            DA.GetDataList<double>(1, factors);

            bool normalized = false;
            DA.GetData(2, ref normalized);

            bool equalized = false;
            DA.GetData(3, ref equalized);

            bool weighted = false;
            DA.GetData(4, ref weighted);

            // Default to is loop false.
            bool isLoop = false;
            DA.GetData(5, ref isLoop);

            int degree = 0;
            DA.GetData(6, ref degree);

            int interpolationType = 0;
            DA.GetData(7, ref interpolationType);

            bool quaternion = false;
            DA.GetData(8, ref quaternion);

            // Collects the results; one entry is added for each factor in either mode.
            List<Plane?> tweenPlanes = new List<Plane?>();
            Plane tweenPlane = new Plane();

            // Exactly one plane stops the solve with an error and sets no output.
            if (planes.Count == 1)
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
            }
            else
            {
                // An out-of-range interpolation type falls back to 0, the polyline path.
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }
                // Makes negative degrees positive, then bumps even values by one: -3 gives 3, 4
                // gives 5, 0 gives 1.
                degree = Math.Abs(degree);
                if (degree <= 0 || degree % 2 == 0)
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree++;
                }
                // True when the path will be straight (type 0, fewer than three points, or degree
                // 1) and weighting is asked for without equalizing; this only warns, and the solve
                // continues.
                if ((!(interpolationType != 0 && planes.Count >= 3) || degree == 1) && (equalized == false && weighted == true))
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                // Closing the loop appends a copy of the first plane, so the last segment returns
                // to the start, and every count taken from planes or _points includes it: 4 planes
                // become 5 entries with a factor range of 0..4.
                if (isLoop)
                {
                    planes.Add(planes[0]);
                }

                List<Point3d> points = new List<Point3d>();
                Point3d point = new Point3d();

                // Shared 0..1 interval, used both for the whole curve's domain and for each split
                // piece.
                Interval _ii = new Interval(0, 1);

                List<Point3d> _points = new List<Point3d>();
                // Only the origins shape the path; orientation is handled later from the planes
                // themselves.
                for (int h = 0; h < planes.Count; h++)
                {
                    Point3d pt = planes[h].Origin;
                    _points.Add(pt);
                }
                NurbsCurve c = null;
                // Same fall-through as the consecutive component: with degree 1, linear
                // interpolation and two points, c stays null unless equalized mode needs it.
                if ((interpolationType != 0 || _points.Count >= 3) || degree > 1 || equalized)
                {
                    // Set knot styles.
                    List<CurveKnotStyle> cks = new List<CurveKnotStyle>();
                    // The knot style is picked as cks[interpolationType - 1], so types 1, 2 and 3
                    // map to Chord, ChordSquareRoot and Uniform, or to their periodic variants
                    // when looping.
                    if (isLoop == false)
                    {
                        cks.Add(CurveKnotStyle.Chord);
                        cks.Add(CurveKnotStyle.ChordSquareRoot);
                        cks.Add(CurveKnotStyle.Uniform);
                    }
                    else if (isLoop == true)
                    {
                        cks.Add(CurveKnotStyle.ChordPeriodic);
                        cks.Add(CurveKnotStyle.ChordSquareRootPeriodic);
                        cks.Add(CurveKnotStyle.UniformPeriodic);
                    }

                    // Create the interpolated curve.
                    if (interpolationType == 0)
                    {
                        // Type 0 makes a polyline through the origins, converted to NURBS so the
                        // same curve calls work on it.
                        Polyline pl = new Polyline(_points);
                        c = pl.ToNurbsCurve();
                    }
                    else
                    {
                        // Interpolates through the origins with the corrected odd degree.
                        Curve _c = Curve.CreateInterpolatedCurve(_points, degree, cks[interpolationType - 1]);
                        c = _c.ToNurbsCurve();
                    }
                    // With the domain at 0..1, equalized factors can be used directly as curve
                    // parameters, and the breakpoint list can end at 1.
                    c.Domain = _ii;
                }

                // Default mode: a factor selects a segment between consecutive planes and a
                // fraction within it.
                if (equalized == false)
                {
                    List<int> sink;
                    List<double> tween;

                    // Rescales normalized factors from 0..1 to 0..n-1, where n is the point count:
                    // with 5 points, 0.5 becomes 2.
                    if (normalized == true)
                    {
                        double oldMin = 0;
                        double oldMax = 1;
                        double newMin = 0;
                        double newMax = _points.Count - 1;
                        for (int j = 0; j < factors.Count; j++)
                        {
                            factors[j] = newMin + (factors[j] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    // sink holds each factor's segment start index; tween holds the fraction
                    // within that segment.
                    sink = new List<int>();
                    tween = new List<double>();
                    for (int j = 0; j < factors.Count; j++)
                    {
                        int activeIndex = 0;
                        double activeTween = 0;
                        // Factors at or below 0 pin to the first plane.
                        if (factors[j] <= 0)
                        {
                            activeIndex = 0;
                            activeTween = 0;
                        }
                        else if (factors[j] >= _points.Count - 1)
                        {
                            // Factors at or past the last index pin to the end of the last
                            // segment: with 5 points, 7 gives index 3 and tween 1.
                            activeIndex = _points.Count - 2;
                            activeTween = 1;
                        }
                        else
                        {
                            // Whole part picks the segment and the remainder the fraction: 2.5
                            // gives index 2 and tween 0.5.
                            activeIndex = (int)(Math.Floor(factors[j]));
                            activeTween = factors[j] % 1;
                        }
                        sink.Add(activeIndex);
                        tween.Add(activeTween);
                    }

                    // Straight path: used for type 0, fewer than three points, or degree 1; the
                    // same test as the warning above.
                    if (!(interpolationType != 0 && _points.Count >= 3) || degree == 1)
                    {
                        for (int j = 0; j < factors.Count; j++)
                        {
                            // Linear blend between the two neighbouring origins by the tween
                            // fraction.
                            point = _points[sink[j] + 0] + (_points[sink[j] + 1] - _points[sink[j] + 0]) * tween[j];
                            points.Add(point);
                        }
                    }
                    else
                    {
                        // Breakpoints: 0, then the curve parameter nearest each interior origin.
                        List<double> _ps = new List<double>() { 0 };
                        for (int h = 1; h < _points.Count - 1; h++)
                        {
                            double ts = 0;
                            c.ClosestPoint(_points[h], out ts);
                            _ps.Add(ts);
                        }
                        // The curve is cut at the breakpoints, and the pieces are looked up by
                        // segment index.
                        Curve[] cs = c.Split(_ps);
                        for (int j = 0; j < factors.Count; j++)
                        {
                            // Resetting the piece's domain to 0..1 lets tween[j] serve directly as
                            // its parameter.
                            cs[sink[j]].Domain = _ii;
                            if (weighted == true)
                            {
                                // Weighted: the point sits at the raw parameter, so spacing
                                // follows the curve's parameterisation rather than its length.
                                point = cs[sink[j]].PointAt(tween[j]);
                                Interval _iiS = new Interval(0, tween[j]);
                                // The arc length from the piece start to that parameter, divided
                                // by the piece length, replaces tween, so rotation follows the
                                // same share of distance: for a piece of length 10 whose first
                                // half-domain is 4 long, tween 0.5 becomes 0.4.
                                double splitLength = cs[sink[j]].GetLength(_iiS);
                                double inMSplitLength = 0;
                                double inMLength = cs[sink[j]].GetLength();
                                double outMSplitLength = 0;
                                double outMLength = 1;
                                double remapParam = outMSplitLength + (splitLength - inMSplitLength) * (outMLength - outMSplitLength) / (inMLength - inMSplitLength);
                                tween[j] = remapParam;
                            }
                            else
                            {
                                // Unweighted: tween is an arc-length fraction, so equal factor
                                // steps give equal distances along the piece.
                                point = cs[sink[j]].PointAtNormalizedLength(tween[j]);
                            }
                            points.Add(point);
                        }
                    }

                    // Orientation pass; points[j], sink[j] and tween[j] line up with factor j.
                    for (int j = 0; j < factors.Count; j++)
                    {
                        if (quaternion == true)
                        {
                            Plane startPlane = new Plane(planes[sink[j] + 0]);
                            Plane endPlane = new Plane(planes[sink[j] + 1]);
                            Plane _tweenPlane = new Plane(startPlane);
                            double angle = 0.0;
                            Vector3d axis = new Vector3d();
                            // Rotation taking the start plane onto the end plane, read back as an
                            // angle and an axis.
                            Quaternion q = Quaternion.Rotation(startPlane, endPlane);
                            q.GetRotation(out angle, out axis);
                            // Angles above pi become their negative equivalent so the turn goes
                            // the shorter way: 270 degrees becomes -90, and tween 0.5 turns -45.
                            angle = (angle > Math.PI) ? angle - (2 * Math.PI) : angle;
                            // Turns a copy of the start plane by the fraction of the angle about
                            // its own origin, then rebuilds the plane at the path point with those
                            // axes.
                            _tweenPlane.Rotate(tween[j] * angle, axis, _tweenPlane.Origin);
                            tweenPlane = new Plane(points[j], _tweenPlane.XAxis, _tweenPlane.YAxis);
                            tweenPlanes.Add(tweenPlane);
                        }
                        else
                        {
                            // Axis blend: X and Y axes are each interpolated linearly between the
                            // neighbouring planes by tween.
                            Vector3d xStart = planes[sink[j] + 0].XAxis;
                            Vector3d xEnd = planes[sink[j] + 1].XAxis;
                            Vector3d xRange = xEnd - xStart;
                            Vector3d xScale = xRange * tween[j];
                            Vector3d xFinal = xStart + xScale;
                            Vector3d yStart = planes[sink[j] + 0].YAxis;
                            Vector3d yEnd = planes[sink[j] + 1].YAxis;
                            Vector3d yRange = yEnd - yStart;
                            Vector3d yScale = yRange * tween[j];
                            Vector3d yFinal = yStart + yScale;
                            // The plane constructor derives its normal and a perpendicular Y from
                            // the blended axes.
                            tweenPlane = new Plane(points[j], xFinal, yFinal);
                            yFinal.Unitize();
                            tweenPlane.YAxis.Unitize();
                            // The pivot is the plane's Y plus half the gap to the blended Y; the
                            // plane is rotated from its Y toward that pivot about the path point.
                            Vector3d planesDif = yFinal - tweenPlane.YAxis;
                            Vector3d pivot = tweenPlane.YAxis + (planesDif * 0.5);
                            Transform rot = Transform.Rotation(tweenPlane.YAxis, pivot, points[j]);
                            tweenPlane.Transform(rot);
                            tweenPlanes.Add(tweenPlane);
                        }
                    }
                }
                else
                {
                    // Equalized mode uses 0..1 over the whole curve, so non-normalized factors are
                    // divided by n-1: with 5 points, 2 becomes 0.5.
                    if (normalized == false)
                    {
                        double oldMin = 0;
                        double oldMax = _points.Count - 1;
                        double newMin = 0;
                        double newMax = 1;
                        for (int j = 0; j < factors.Count; j++)
                        {
                            factors[j] = newMin + (factors[j] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    for (int j = 0; j < factors.Count; j++)
                    {
                        if (factors[j] <= 0)
                        {
                            // Factors at or past either end take the curve's endpoints and stay
                            // unchanged for the segment search.
                            point = c.PointAtStart;
                            points.Add(point);
                        }
                        else if (factors[j] >= 1)
                        {
                            point = c.PointAtEnd;
                            points.Add(point);
                        }
                        else
                        {
                            if (weighted == true)
                            {
                                // Weighted: the factor is used as the curve parameter itself.
                                point = c.PointAt(factors[j]);
                            }
                            else
                            {
                                // Unweighted: the factor is an arc-length fraction, and the
                                // matching parameter overwrites it so it can be compared with the
                                // breakpoints below.
                                point = c.PointAtNormalizedLength(factors[j]);
                                double t = 0;
                                c.NormalizedLengthParameter(factors[j], out t);
                                factors[j] = t;
                            }
                            points.Add(point);
                        }
                    }

                    // Breakpoints as curve parameters: 0, the parameter nearest each interior
                    // origin, then 1, giving one entry per plane.
                    List<double> _ps = new List<double>();
                    _ps.Add(0);
                    for (int h = 1; h < planes.Count - 1; h++)
                    {
                        double ts = 0;
                        c.ClosestPoint(_points[h], out ts);
                        _ps.Add(ts);
                    }
                    _ps.Add(1);

                    for (int j = 0; j < factors.Count; j++)
                    {
                        int indexS = 0;
                        if (factors[j] <= 0)
                        {
                            indexS = 0;
                        }
                        else if (factors[j] >= 1)
                        {
                            // The last segment starts at planes.Count - 2.
                            indexS = planes.Count - 2;
                        }
                        else
                        {
                            // The first breakpoint at or above the factor closes its segment: with
                            // breakpoints {0, 0.3, 0.7, 1}, 0.5 stops at h = 2, giving indexS 1.
                            for (int h = 0; h < _ps.Count; h++)
                            {
                                if (factors[j] <= _ps[h])
                                {
                                    indexS = h - 1;
                                    break;
                                }
                            }
                        }
                        double wValue = 0;
                        double aa = _ps[indexS];
                        double bb = _ps[indexS + 1];
                        double cc = 0;
                        double dd = 1;
                        // Position within the segment rescaled to 0..1: (0.5 - 0.3) / (0.7 - 0.3)
                        // = 0.5 in the example above.
                        wValue = cc + (factors[j] - aa) * (dd - cc) / (bb - aa);
                        // Clamps the fraction so the rotation never leaves the two neighbouring
                        // planes.
                        if (wValue <= 0)
                        {
                            wValue = 0;
                        }
                        if (wValue >= 1)
                        {
                            wValue = 1;
                        }

                        // Same quaternion turn as the default mode, driven by wValue instead of
                        // tween.
                        if (quaternion == true)
                        {
                            Plane startPlane = new Plane(planes[indexS]);
                            Plane endPlane = new Plane(planes[indexS + 1]);
                            Plane _tweenPlane = new Plane(startPlane);
                            double angle = 0.0;
                            Vector3d axis = new Vector3d();
                            Quaternion q = Quaternion.Rotation(startPlane, endPlane);
                            q.GetRotation(out angle, out axis);
                            angle = (angle > Math.PI) ? angle - (2 * Math.PI) : angle;
                            _tweenPlane.Rotate(wValue * angle, axis, _tweenPlane.Origin);
                            tweenPlane = new Plane(points[j], _tweenPlane.XAxis, _tweenPlane.YAxis);

                            tweenPlanes.Add(tweenPlane);
                        }
                        else
                        {
                            // Same axis blend as the default mode, driven by wValue.
                            Vector3d xStart = planes[indexS].XAxis;
                            Vector3d xEnd = planes[indexS + 1].XAxis;
                            Vector3d xRange = xEnd - xStart;
                            Vector3d xScale = xRange * wValue;
                            Vector3d xFinal = xStart + xScale;
                            Vector3d yStart = planes[indexS].YAxis;
                            Vector3d yEnd = planes[indexS + 1].YAxis;
                            Vector3d yRange = yEnd - yStart;
                            Vector3d yScale = yRange * wValue;
                            Vector3d yFinal = yStart + yScale;
                            tweenPlane = new Plane(points[j], xFinal, yFinal);
                            yFinal.Unitize();
                            tweenPlane.YAxis.Unitize();
                            Vector3d planesDif = yFinal - tweenPlane.YAxis;
                            Vector3d pivot = tweenPlane.YAxis + (planesDif * 0.5);
                            Transform rot = Transform.Rotation(tweenPlane.YAxis, pivot, points[j]);
                            tweenPlane.Transform(rot);
                            tweenPlanes.Add(tweenPlane);
                        }
                    }
                }

                // Written only on the multi-plane path.
                DA.SetDataList(0, tweenPlanes);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruPlnsIcon;
            }
        }
        /// <summary>
        /// Places the component in the secondary section of its panel.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get { return Grasshopper.Kernel.GH_Exposure.secondary; }
        }
        /// <summary>
        /// Fixed identifier that saved definitions use to find this component type, so it has to
        /// stay constant.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("d5911722-1374-4ec6-81fd-81a8f838e8cc"); }
        }
    }
}
