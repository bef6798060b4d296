/*
 * Produces planes that step between each consecutive pair of input planes while staying on a
 * surface. Each plane origin is pulled to its closest surface parameters, and those (u, v) pairs
 * are treated as 2D points through which a polyline or interpolated NURBS path is built in
 * parameter space and split into one span per pair. For every span and every factor, a point on
 * that span is mapped back onto the surface and given an orientation blended between the span's
 * two planes, either by quaternion rotation or by blending axes. For two or more planes, results
 * come out span by span with the whole factor list repeated inside each span, so the output holds
 * (plane count − 1) × factor count planes, with one more span when loopback is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_Plane._4_Plane
{
    public class TweenConsecutivePlanesOnSurface : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutivePlanesOnSurface class.
        /// </summary>
        public TweenConsecutivePlanesOnSurface()
          : base("Tween Consecutive Planes On Surface", "TwnConPlnsSrf",
              "Tween consecutively between a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.",
              "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween points on", GH_ParamAccess.item);
            // Each factor is applied once per consecutive pair, so the default 0.5 alone yields
            // one midway plane per pair. In the straight-line branch the value is not clamped, so
            // factors beyond 0 to 1 extrapolate past the pair's points.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input plane set and the tween path curvature", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "D", "Curvature degree of the tween path, degree should be a positive odd number", GH_ParamAccess.item, 3);
            // Values 1 to 3 are used as an index into the knot style list at interpolation − 1; 0
            // skips curve interpolation and joins the pulled points with straight segments.
            pManager.AddIntegerParameter("Interpolation Type", "I", "Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine + "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween planes on surface", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input Data
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);

            GH_Surface S = null;
            // An empty or invalid surface ends the solve before any other input is read, with no
            // output set.
            if (!DA.GetData(1, ref S)) return;
            if (!S.IsValid) return;
            Surface surface = null;
            S.CastTo(out surface);
            DA.GetData(1, ref surface);

            List<double> tweenFactorList = new List<double>();
            DA.GetDataList(2, tweenFactorList);

            bool isWeighted = false;
            DA.GetData(3, ref isWeighted);

            bool isLoop = false;
            DA.GetData(4, ref isLoop);

            int degree = 0;
            DA.GetData(5, ref degree);

            int interpolation = 0;
            DA.GetData(6, ref interpolation);

            bool quaternion = false;
            DA.GetData(7, ref quaternion);

            // Create Results Containers
            List<Plane?> resultPlanes = new List<Plane?>();

            // A single plane has no pair to tween between, so the method warns and returns before
            // setting any output.
            if (planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
                resultPlanes.Add(null);
                return;
            }
            else
            {
                // Check interpolation == valid 
                if (interpolation < 0 || interpolation > 3)
                {
                    // Out-of-range values do not stop the solve; the value is forced to 0 and the
                    // straight-line path is used.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolation = 0;
                }
                // Check degree != 0 and odd
                degree = Math.Abs(degree);
                // After Math.Abs only zero can fail the first test; adding one turns zero into 1
                // and any even degree into the next odd one, e.g. -4 becomes 4 and then 5.
                if (degree <= 0 || degree % 2 == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    degree = degree + 1;
                }
                // Check weighting
                if ((!(interpolation != 0 && planes.Count >= 3) || degree == 1) && isWeighted)
                {
                    // Only a message is raised here. The straight-line evaluation below tests the
                    // same condition and never reads isWeighted, so these cases produce unweighted
                    // output.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }
                // Check loopback
                if (isLoop)
                {
                    // Repeating the first plane adds a final span from the last plane back to the
                    // first; it also switches the knot styles below to their periodic forms.
                    planes.Add(planes[0]);
                }

                // Parse values for horizontal tween plane orientations
                Interval normal = new Interval(0.0, 1.0);
                List<Point3d> planeOrigins = new List<Point3d>();

                // Isolate origins
                for (int i = 0; i < planes.Count; i++)
                {
                    Point3d planeOrigin = planes[i].Origin;
                    planeOrigins.Add(planeOrigin);
                }

                // Pull points onto surface
                List<Point3d> pullPoints = new List<Point3d>();

                for (int i = 0; i < planes.Count; i++)
                {
                    double x = 0.0;
                    double y = 0.0;

                    // ClosestPoint returns the surface's own u and v parameters, so X and Y of
                    // each point are parameters in the surface domain rather than world
                    // coordinates; the path below lives in that parameter plane and
                    // surface.PointAt maps it back.
                    surface.ClosestPoint(planeOrigins[i], out x, out y);
                    Point3d uv = new Point3d(x, y, 0.0);
                    pullPoints.Add(uv);
                }

                // Create tween curve
                NurbsCurve tweenCurve = null;
                Curve[] pieces = null;
                // The curve is skipped only when interpolation is 0, there are fewer than three
                // planes and the degree is 1; in every skipped case the evaluation loop takes the
                // straight-line branch, so pieces is not read there.
                if (!(interpolation == 0 && planes.Count < 3) || degree != 1)
                {
                    // Grab knot settings
                    List<CurveKnotStyle> curveKnotList = new List<CurveKnotStyle>();
                    // Without loopback the open knot styles are used; with loopback the periodic
                    // styles close the path through the repeated first point.
                    if (!isLoop)
                    {
                        CurveKnotStyle knot1 = CurveKnotStyle.Chord;
                        CurveKnotStyle knot2 = CurveKnotStyle.ChordSquareRoot;
                        CurveKnotStyle knot3 = CurveKnotStyle.Uniform;

                        curveKnotList.Add(knot1);
                        curveKnotList.Add(knot2);
                        curveKnotList.Add(knot3);
                    }
                    else
                    {
                        CurveKnotStyle knot1 = CurveKnotStyle.ChordPeriodic;
                        CurveKnotStyle knot2 = CurveKnotStyle.ChordSquareRootPeriodic;
                        CurveKnotStyle knot3 = CurveKnotStyle.UniformPeriodic;

                        curveKnotList.Add(knot1);
                        curveKnotList.Add(knot2);
                        curveKnotList.Add(knot3);
                    }

                    // Create normal NURBS curve
                    if (interpolation == 0)
                    {
                        // Interpolation 0 joins the pulled points with straight segments, and the
                        // degree input has no effect on this path.
                        Polyline poly = new Polyline(pullPoints);
                        tweenCurve = poly.ToNurbsCurve();
                    }
                    else
                    {
                        // Index interpolation − 1 maps 1, 2, 3 to chord, square-root chord and
                        // uniform knot spacing, or their periodic variants under loopback.
                        Curve normalCurve = Curve.CreateInterpolatedCurve(pullPoints, degree, curveKnotList[interpolation - 1]);
                        tweenCurve = normalCurve.ToNurbsCurve();
                    }
                    // Curve domain
                    tweenCurve.Domain = normal;

                    // Grab parameters on curve for each interpolated 2D point
                    List<double> isoParams = new List<double>() { 0.0 };
                    // Only interior points supply split parameters, after a leading 0.0; pieces[i]
                    // is then read below as the span from pullPoints[i] to pullPoints[i + 1].
                    for (int i = 1; i < pullPoints.Count - 1; i++)
                    {
                        double param = 0.0;
                        tweenCurve.ClosestPoint(pullPoints[i], out param);
                        isoParams.Add(param);
                    }
                    // Split curve at plane parameters
                    pieces = tweenCurve.Split(isoParams);
                }

                // Generate tween points
                for (int i = 0; i < planes.Count - 1; i++)
                {
                    for (int j = 0; j < tweenFactorList.Count; j++)
                    {
                        double factor = tweenFactorList[j];
                        Point3d plot = new Point3d();

                        // Evaluate 2D point
                        if (!(interpolation != 0 && planes.Count >= 3) || degree == 1)
                        {
                            // Straight branch: linear interpolation in (u, v) between the two
                            // pulled points, e.g. (0.2, 0.4) and (0.6, 0.4) at factor 0.25 give
                            // (0.3, 0.4). It runs when interpolation is 0, fewer than three planes
                            // remain after loopback, or the degree is 1.
                            Point3d plotA = pullPoints[i];
                            Point3d plotB = pullPoints[i + 1];
                            Vector3d travel = (plotB - plotA) * factor;
                            plot = plotA + travel;
                        }
                        else
                        {
                            // Each piece gets a 0 to 1 domain so factor can be used directly as a
                            // curve parameter; repeating the assignment for every factor leaves
                            // the same domain.
                            pieces[i].Domain = normal;
                            if (isWeighted)
                            {
                                // Weighted: the point comes from the raw curve parameter, so
                                // spacing follows the curve's parameterization; factor is then
                                // replaced by the arc-length fraction up to that parameter, which
                                // changes only the rotation blend below.
                                plot = pieces[i].PointAt(factor);

                                Interval line = new Interval(0.0, factor);
                                double eval_tween = pieces[i].GetLength(line);
                                double eval_mLow = 0.0;
                                double eval_mHigh = pieces[i].GetLength();
                                double mLow = 0.0;
                                double mHigh = 1.0;
                                // With mLow 0 and mHigh 1 this reduces to eval_tween / eval_mHigh;
                                // for a piece 10 long whose part up to parameter 0.5 measures 3,
                                // factor 0.5 becomes 0.3.
                                double param = mLow + ((eval_tween - eval_mLow) * (mHigh - mLow) / (eval_mHigh - eval_mLow));
                                factor = param;
                            }
                            else
                            {
                                // Normalize parameters for normalized evaluation
                                if (factor < 0.0)
                                {
                                    factor = 0.0;
                                }
                                else if (factor > 1.0)
                                {
                                    factor = 1.0;
                                }
                                // Unweighted: factor is clamped to 0..1 and read as a fraction of
                                // the piece's length, so 0.5 lands at the arc-length midpoint; the
                                // clamped value is also the one the rotation uses.
                                plot = pieces[i].PointAtNormalizedLength(factor);
                            }
                        }
                        // Project 2D tween point onto surface
                        Point3d pullPoint = surface.PointAt(plot.X, plot.Y);

                        if (quaternion)
                        {
                            // Calculate quaternions from source to target planes
                            Plane sourcePlane = new Plane(planes[i]);
                            Plane targetPlane = new Plane(planes[i + 1]);

                            Plane tweenPlane = new Plane(sourcePlane);

                            double angle = 0.0;
                            Vector3d axis = new Vector3d();
                            // GetRotation reports an angle from 0 to 2π; anything above π is
                            // replaced by its negative equivalent so the blend turns the short
                            // way, e.g. 3π/2 becomes −π/2 and factor 0.5 then turns −π/4.
                            Quaternion.Rotation(sourcePlane, targetPlane).GetRotation(out angle, out axis);
                            angle = angle > Math.PI ? angle - (2.0 * Math.PI) : angle;

                            // The rotation happens about the source origin and the plane is
                            // rebuilt at pullPoint, so only the blended axes are kept.
                            tweenPlane.Rotate(factor * angle, axis, tweenPlane.Origin);
                            Plane oriented = new Plane(pullPoint, tweenPlane.XAxis, tweenPlane.YAxis);
                            resultPlanes.Add(oriented);
                        }
                        else
                        {
                            // Create X axis line
                            Vector3d sourceX = planes[i].XAxis;
                            Vector3d targetX = planes[i + 1].XAxis;
                            // Axes are blended component-wise without renormalizing; the Plane
                            // constructor below builds its frame from these blended directions.
                            Vector3d travelX = (targetX - sourceX) * factor;
                            Vector3d tweenX = sourceX + travelX;

                            // Create Y axis line
                            Vector3d sourceY = planes[i].YAxis;
                            Vector3d targetY = planes[i + 1].YAxis;
                            Vector3d travelY = (targetY - sourceY) * factor;
                            Vector3d tweenY = sourceY + travelY;

                            Plane tweenPlane = new Plane(pullPoint, tweenX, tweenY);

                            tweenY.Unitize();
                            tweenPlane.YAxis.Unitize();
                            // diff is half the gap, so half is the midpoint of the plane's Y axis
                            // and the blended Y; for unit vectors that midpoint bisects their
                            // angle, so the plane turns halfway toward the blended Y, e.g. 20°
                            // when they are 40° apart.
                            Vector3d diff = (tweenY - tweenPlane.YAxis) * 0.5;
                            Vector3d half = tweenPlane.YAxis + diff;

                            // The rotation centre is pullPoint so the origin on the surface stays
                            // fixed.
                            tweenPlane.Transform(Transform.Rotation(tweenPlane.YAxis, half, pullPoint));
                            resultPlanes.Add(tweenPlane);
                        }
                    }
                }
                // Send data to output
                DA.SetDataList(0, resultPlanes);
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConPlnsSrfIcon;
            }
        }

        /// <summary>
        /// Exposure for the display panel
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1c06a874-a8a3-4546-a8e4-c5816c78bdcb"); }
        }
    }
}
