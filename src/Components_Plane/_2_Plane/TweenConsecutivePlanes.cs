/*
 * Grasshopper component that places planes between each consecutive pair of input planes, at every
 * given factor. SolveInstance reads the seven inputs by index and repairs the interpolation type
 * and degree. It can close the set by repeating the first plane and may build a path through the
 * plane origins, which it splits into one piece per pair. Each factor then gives a position on
 * that piece or on the straight segment, and an orientation from either a partial quaternion
 * rotation or a blend of X and Y axes. Tweens for all pairs come out in one flat list, pair by
 * pair.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace Braravel.Components.Components_Plane._2_Plane
{
    public class TweenConsecutivePlanes : Grasshopper.Kernel.GH_Component
    {
        public TweenConsecutivePlanes()
            : base("Tween Consecutive Planes", "TwnConPlns",
                   "Tween consecutively between a set of planes.",
                   "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Inputs are registered in the order SolveInstance reads them, by index 0 to 6, so any
        /// reordering here needs every DA.GetData index changed to match.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes to tween between", Grasshopper.Kernel.GH_ParamAccess.list);
            // Every factor in this list is applied to every consecutive pair; the default 0.5
            // gives one tween midway through each pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", Grasshopper.Kernel.GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature",
                Grasshopper.Kernel.GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop",
                Grasshopper.Kernel.GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number",
                Grasshopper.Kernel.GH_ParamAccess.item, 3);
            // SolveInstance uses the type minus one as an index into its knot style list, so 1, 2
            // and 3 must stay aligned with Chord, Square Root and Uniform there.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine +
                                                                    Environment.NewLine + "0 = Linear" + Environment.NewLine +
                                                                    "1 = Chord" + Environment.NewLine + "2 = Square Root" +
                                                                    Environment.NewLine + "3 = Uniform",
                                                                    Grasshopper.Kernel.GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation",
                Grasshopper.Kernel.GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Holds factor-count tweens for each pair, in pair order.
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween planes", Grasshopper.Kernel.GH_ParamAccess.list);
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);

            List<double> factors = new List<double>();
            DA.GetDataList<double>(1, factors);
            // Untouched copy of the factors; each pair restarts from it because clamping and
            // weighting overwrite entries of the working list.
            List<double> givenFactors = new List<double>(factors);

            bool weighted = false;
            DA.GetData(2, ref weighted);

            // Default to is loop false.
            bool isLoop = false;
            DA.GetData(3, ref isLoop);

            int degree = 0;
            DA.GetData(4, ref degree);

            int interpolationType = 0;
            DA.GetData(5, ref interpolationType);

            bool quaternion = false;
            DA.GetData(6, ref quaternion);

            List<Plane?> tweenPlanes = new List<Plane?>();

            if (planes.Count == 1)
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
                tweenPlanes.Add(null);
            }
            else
            {
                // An out-of-range type falls back to 0, which means a polyline path.
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }
                // A negative degree is mirrored first, then 0 or an even value is raised by one: 0
                // becomes 1, 2 becomes 3 and -4 becomes 5.
                degree = Math.Abs(degree);
                if (degree <= 0 || degree % 2 == 0)
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Blank, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree++;
                }
                // This only warns; the plane count here does not yet include the loopback copy
                // added just below.
                if ((!(interpolationType != 0 && planes.Count >= 3) || degree == 1) && weighted == true)
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }

                if (isLoop)
                {
                    // Repeating the first plane adds a closing pair from the last plane back to
                    // the first, so N planes give N pairs instead of N - 1.
                    planes.Add(planes[0]);
                }

                Interval _ii = new Interval(0, 1);
                Point3d point = new Point3d();

                List<Point3d> _points = new List<Point3d>();
                for (int h = 0; h < planes.Count; h++)
                {
                    Point3d pt = planes[h].Origin;
                    _points.Add(pt);
                }
                NurbsCurve c = null;
                Curve[] cs = null;

                // No path is built only for a linear, degree 1 tween with fewer than three planes;
                // the straight segment between origins is used below instead.
                if ((interpolationType != 0 || planes.Count >= 3) || degree > 1)
                {
                    // Set knot styles.
                    List<CurveKnotStyle> cks = new List<CurveKnotStyle>();
                    // In a loop, the periodic styles give a closed, smooth curve through the
                    // origins; in both lists the order matches interpolation types 1 to 3.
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
                        // Type 0 gives straight segments with a corner at each origin.
                        Polyline pl = new Polyline(_points);
                        c = pl.ToNurbsCurve();
                    }
                    else
                    {
                        Curve _c = Curve.CreateInterpolatedCurve(_points, degree, cks[interpolationType - 1]);
                        c = _c.ToNurbsCurve();
                    }
                    // A 0 to 1 domain puts the closest-point parameters and the factors on one
                    // scale.
                    c.Domain = _ii;

                    // Find planes and split the curve at their parameters.
                    List<double> _ps = new List<double>() { 0 };

                    // Only interior origins are searched, since the first and last origins sit at
                    // the curve's ends.
                    for (int h = 1; h < planes.Count - 1; h++)
                    {
                        double ts = 0;
                        c.ClosestPoint(_points[h], out ts);
                        _ps.Add(ts);
                    }
                    // Below, cs[i] is read as the piece between origin i and origin i + 1.
                    cs = c.Split(_ps);
                }

                for (int i = 0; i < planes.Count - 1; i++)
                {
                    factors = new List<double>(givenFactors);
                    for (int j = 0; j < factors.Count; j++)
                    {
                        // Pieces are evaluated only for a non-zero type, at least three planes
                        // counting the loopback copy, and degree above 1; otherwise the straight
                        // blend is used even if a path was built.
                        if ((interpolationType != 0 && planes.Count >= 3) && degree > 1)
                        {
                            // With the piece's domain reset to 0 to 1, a factor is a parameter
                            // fraction of that piece.
                            cs[i].Domain = _ii;
                            if (weighted == true)
                            {
                                // The point sits at parameter factor, following the curve's
                                // parameter spacing; the factor is then replaced by arc length up
                                // to that parameter over the piece length, since the other remap
                                // bounds are 0, 0 and 1. For example, parameter 0.5 reaching 3
                                // units of a 10 unit piece gives 0.3, which then drives the
                                // orientation.
                                point = cs[i].PointAt(factors[j]);
                                Interval _iiS = new Interval(0, factors[j]);
                                double splitLength = cs[i].GetLength(_iiS);
                                double inMSplitLength = 0;
                                double inMLength = cs[i].GetLength();
                                double outMSplitLength = 0;
                                double outMLength = 1;
                                double remapParam = outMSplitLength + (splitLength - inMSplitLength) * (outMLength - outMSplitLength) / (inMLength - inMSplitLength);
                                // This writes back into this pair's copy of the factor list.
                                factors[j] = remapParam;
                            }
                            else
                            {
                                // Normalized-length evaluation needs 0..1, so factors are clamped
                                // in place, in this pair's copy.
                                if (factors[j] < 0)
                                {
                                    factors[j] = 0;
                                }
                                else if (factors[j] > 1)
                                {
                                    factors[j] = 1;
                                }
                                // The point sits at that fraction of the piece's arc length, so
                                // the factors are spaced evenly along the curve.
                                point = cs[i].PointAtNormalizedLength(factors[j]);
                            }
                        }
                        else
                        {
                            // Factors are not clamped here: with origins (0,0,0) and (10,0,0),
                            // factor 0.25 gives (2.5,0,0) and 1.5 gives (15,0,0).
                            point = _points[i + 0] + (_points[i + 1] - _points[i + 0]) * factors[j];
                        }

                        if (quaternion == true)
                        {
                            Plane startPlane = new Plane(planes[i + 0]);
                            Plane endPlane = new Plane(planes[i + 1]);
                            Plane tweenPlane = new Plane(startPlane);
                            double angle = 0.0;
                            Vector3d axis = new Vector3d();
                            // The rotation carrying the start plane onto the end plane is split
                            // into an angle and an axis so that only a fraction of the angle is
                            // applied.
                            Quaternion q = Quaternion.Rotation(startPlane, endPlane);
                            q.GetRotation(out angle, out axis);
                            // An angle above pi becomes its negative equivalent so the tween turns
                            // the shorter way; 270 degrees becomes -90, and factor 0.5 then turns
                            // -45.
                            angle = (angle > Math.PI) ? angle - (2 * Math.PI) : angle;
                            tweenPlane.Rotate(factors[j] * angle, axis, tweenPlane.Origin);
                            // The rotated axes are kept, but the origin moves to the path point
                            // computed above.
                            tweenPlane = new Plane(point, tweenPlane.XAxis, tweenPlane.YAxis);
                            tweenPlanes.Add(tweenPlane);
                        }
                        else
                        {
                            // X and Y are each blended linearly between the two planes; for
                            // example, X axes (1,0,0) and (0,1,0) at factor 0.5 give (0.5,0.5,0).
                            Vector3d xStart = planes[i + 0].XAxis;
                            Vector3d xEnd = planes[i + 1].XAxis;
                            Vector3d xRange = xEnd - xStart;
                            Vector3d xScale = xRange * factors[j];
                            Vector3d xFinal = xStart + xScale;
                            Vector3d yStart = planes[i + 0].YAxis;
                            Vector3d yEnd = planes[i + 1].YAxis;
                            Vector3d yRange = yEnd - yStart;
                            Vector3d yScale = yRange * factors[j];
                            Vector3d yFinal = yStart + yScale;
                            // This constructor makes Y perpendicular to X, so the plane's Y
                            // differs from the blended Y.
                            Plane tweenPlane = new Plane(point, xFinal, yFinal);
                            yFinal.Unitize();
                            tweenPlane.YAxis.Unitize();
                            Vector3d planesDif = yFinal - tweenPlane.YAxis;
                            // The pivot lies halfway between the plane's Y axis and the unitized
                            // blended Y; rotating Y toward it about the tween point turns the
                            // plane partway back toward the blended Y.
                            Vector3d pivot = tweenPlane.YAxis + (planesDif * 0.5);
                            Transform rot = Transform.Rotation(tweenPlane.YAxis, pivot, point);
                            tweenPlane.Transform(rot);
                            tweenPlanes.Add(tweenPlane);
                        }
                    }
                }

                DA.SetDataList(0, tweenPlanes);
            }
        }

        /// <summary>
        /// Icon taken from the project resources and shown on the component's toolbar button.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConPlnsIcon;
            }
        }
        /// <summary>
        /// Secondary exposure places the component in the second group of its subcategory panel.
        /// </summary>
        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get { return Grasshopper.Kernel.GH_Exposure.secondary; }
        }
        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it has to
        /// stay the same.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("4bef6676-bb69-4304-b44e-22b8576c8440"); }
        }
    }
}
