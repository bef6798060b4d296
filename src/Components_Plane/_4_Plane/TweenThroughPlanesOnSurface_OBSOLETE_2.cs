/*
 * Places planes on a surface at global factors along a chain of planes, where the whole part of a
 * factor picks a pair of consecutive planes and the fractional part the position between them.
 * Each factor is first split into a pair index and a 0 to 1 fraction, and these two parallel lists
 * drive everything after. They give an orientation blended between the pair's planes, then a
 * surface point found either by straight interpolation of the pair's closest surface parameters or
 * along a degree 3 curve interpolated through the parameters of all planes and split into one
 * piece per pair. Each result takes that surface point as origin and the blended axes, one plane
 * per factor in factor order.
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
    public class TweenThroughPlanesOnSurface_OBSOLETE_2 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughPlanesOnSurface class.
        /// </summary>
        public TweenThroughPlanesOnSurface_OBSOLETE_2()
          : base("Tween Through Planes On Surface", "TwnThruPlnsSrf",
              "Tween through a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.",
              "Braravel", "Plane")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween plane on", GH_ParamAccess.item);
            // With four planes, 2.5 gives the plane midway between planes 2 and 3; values at or
            // below 0 pin to plane 0 and values at or above 3 pin to plane 3.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine + "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine + "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, numbers between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.list, 0.5);
            // Values 1 to 3 index the knot style list at interpolation − 1; the curved path is
            // only built with three or more planes.
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on surface", GH_ParamAccess.list);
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
            if (!DA.GetData(1, ref S)) return;
            if (!S.IsValid) return;
            Surface surface = null;
            S.CastTo(out surface);
            DA.GetData(1, ref surface);

            List<double> tweenFactorList = new List<double>();
            DA.GetDataList(2, tweenFactorList);

            int interpolation = 0;
            DA.GetData(3, ref interpolation);

            bool quaternion = false;
            DA.GetData(4, ref quaternion);

            // Create Results Containers
            List<Plane?> resultPlanes = new List<Plane?>();

            // A single plane gives no pair to tween, so the method warns and returns without
            // setting any output.
            if (planes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");
                return;
            }
            else
            {
                // Check interpolation == valid 
                if (interpolation < 0 || interpolation > 3)
                {
                    // Out-of-range values do not stop the solve; the value is forced to 0 and the
                    // straight path is used.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolation = 0;
                }

                // Parse values for horizontal tween plane orientations
                Plane newH = new Plane();
                List<int> planeIndex = new List<int>();
                List<double> tweenFactor = new List<double>();

                for (int i = 0; i < tweenFactorList.Count; i++)
                {
                    int floor = 0;
                    double mod = 0.0;

                    // Factors at or below 0 clamp to the start of the first pair.
                    if (tweenFactorList[i] <= 0.0)
                    {
                        floor = 0;
                        mod = 0.0;
                    }
                    else if (tweenFactorList[i] >= planes.Count - 1)
                    {
                        // Factors at or above Count − 1 clamp to the end of the last pair: with
                        // four planes, 7.2 gives index 2 and fraction 1.0, which is plane 3.
                        floor = planes.Count - 2;
                        mod = 1.0;
                    }
                    else
                    {
                        // Otherwise the floor is the pair index and % 1.0 the fraction, e.g. 2.5
                        // gives 2 and 0.5; an exact integer such as 2 gives pair 2 at fraction 0,
                        // the start of that pair.
                        floor = (int)Math.Floor(tweenFactorList[i]);
                        mod = tweenFactorList[i] % 1.0;
                    }
                    planeIndex.Add(floor);
                    tweenFactor.Add(mod);
                }

                // Create tween origins and append
                List<Point3d> planeOrigins = new List<Point3d>();
                List<Plane> horizontalPlanes = new List<Plane>();

                for (int i = 0; i < tweenFactorList.Count; i++)
                {
                    Point3d tweenOrigin = new Point3d();

                    // Create tween origin
                    Point3d sourceOrigin = planes[planeIndex[i]].Origin;
                    Point3d targetOrigin = planes[planeIndex[i] + 1].Origin;
                    Vector3d travel = (targetOrigin - sourceOrigin) * tweenFactor[i];
                    tweenOrigin = sourceOrigin + travel;
                    planeOrigins.Add(tweenOrigin);

                    // Create tween horizontal orientation
                    if (quaternion)
                    {
                        // Calculate quaternions from source to target planes
                        Plane sourcePlane = new Plane(planes[planeIndex[i]]);
                        Plane targetPlane = new Plane(planes[planeIndex[i] + 1]);

                        Plane tweenPlane = new Plane(sourcePlane);

                        double angle = 0.0;
                        Vector3d axis = new Vector3d();
                        Quaternion.Rotation(sourcePlane, targetPlane).GetRotation(out angle, out axis);
                        // Angles above π are swapped for the equivalent negative angle so the
                        // partial rotation by the fraction turns the shorter way, e.g. 3π/2
                        // becomes −π/2.
                        angle = angle > Math.PI ? angle - (2.0 * Math.PI) : angle;

                        tweenPlane.Rotate(tweenFactor[i] * angle, axis, tweenPlane.Origin);
                        Plane oriented = new Plane(tweenOrigin, tweenPlane.XAxis, tweenPlane.YAxis);
                        newH = oriented;
                        horizontalPlanes.Add(newH);
                    }
                    else
                    {
                        // Create X axis line
                        Vector3d sourceX = planes[planeIndex[i]].XAxis;
                        Vector3d targetX = planes[planeIndex[i] + 1].XAxis;
                        // Axes are blended component-wise without renormalizing; the Plane
                        // constructor below builds its frame from these blended directions.
                        Vector3d travelX = (targetX - sourceX) * tweenFactor[i];
                        Vector3d tweenX = sourceX + travelX;

                        // Create Y axis line
                        Vector3d sourceY = planes[planeIndex[i]].YAxis;
                        Vector3d targetY = planes[planeIndex[i] + 1].YAxis;
                        Vector3d travelY = (targetY - sourceY) * tweenFactor[i];
                        Vector3d tweenY = sourceY + travelY;

                        Plane tweenPlane = new Plane(tweenOrigin, tweenX, tweenY);

                        tweenY.Unitize();
                        tweenPlane.YAxis.Unitize();
                        // half is the midpoint of the plane's Y axis and the unitized blended Y,
                        // so the rotation below turns the plane halfway toward the blended Y about
                        // the tween origin.
                        Vector3d diff = (tweenY - tweenPlane.YAxis) * 0.5;
                        Vector3d half = tweenPlane.YAxis + diff;

                        tweenPlane.Transform(Transform.Rotation(tweenPlane.YAxis, half, tweenOrigin));

                        newH = tweenPlane;
                        horizontalPlanes.Add(newH);
                    }
                }


                // Divide Curves 
                Point3d pullPoint = new Point3d();

                // Linear interpolation or 2 planes empty on surface
                if (interpolation == 0 || planes.Count < 3)
                {
                    // Straight case: each factor interpolates between the closest-point (u, v)
                    // parameters of its two planes, e.g. (0.1, 0.2) to (0.5, 0.2) at 0.5 gives
                    // (0.3, 0.2), and PointAt lifts that onto the surface.
                    for (int i = 0; i < tweenFactorList.Count; i++)
                    {
                        double x1 = 0.0;
                        double y1 = 0.0;

                        surface.ClosestPoint(planes[planeIndex[i]].Origin, out x1, out y1);

                        double x2 = 0.0;
                        double y2 = 0.0;

                        surface.ClosestPoint(planes[planeIndex[i] + 1].Origin, out x2, out y2);

                        double x3 = x1 + ((x2 - x1) * tweenFactor[i]);
                        double y3 = y1 + ((y2 - y1) * tweenFactor[i]);
                        pullPoint = surface.PointAt(x3, y3);
                        Plane tweenPlane = new Plane(pullPoint, horizontalPlanes[i].XAxis, horizontalPlanes[i].YAxis);
                        resultPlanes.Add(tweenPlane);
                    }
                }
                else
                {
                    // Create 2D points
                    // Grab knot type
                    List<CurveKnotStyle> curveKnotList = new List<CurveKnotStyle>();
                    // Interpolation 1, 2, 3 select chord, square-root chord and uniform knot
                    // spacing through index interpolation − 1.
                    CurveKnotStyle knot1 = CurveKnotStyle.Chord;
                    CurveKnotStyle knot2 = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle knot3 = CurveKnotStyle.Uniform;

                    curveKnotList.Add(knot1);
                    curveKnotList.Add(knot2);
                    curveKnotList.Add(knot3);

                    List<Point3d> points2D = new List<Point3d>();

                    // Extract 2D points
                    for (int i = 0; i < planes.Count; i++)
                    {
                        double x = 0.0;
                        double y = 0.0;

                        surface.ClosestPoint(planes[i].Origin, out x, out y);

                        // X and Y carry surface parameters rather than world coordinates, so the
                        // curve below is drawn in parameter space.
                        Point3d point = new Point3d(x, y, 0.0);
                        points2D.Add(point);
                    }

                    // Create 2D curve through points
                    Curve curveSrf = Curve.CreateInterpolatedCurve(points2D, 3, curveKnotList[interpolation - 1]);

                    // Grab parameters on curve for each interpolated 2D point
                    List<double> planeParams = new List<double>();
                    // Only interior points give split parameters, so pieces[k] is read below as
                    // the span from plane k to plane k + 1; the curve degree is fixed at 3
                    // regardless of inputs.
                    for (int i = 1; i < points2D.Count - 1; i++)
                    {
                        double param = 0.0;
                        curveSrf.ClosestPoint(points2D[i], out param);
                        planeParams.Add(param);
                    }

                    // Split curve at plane parameters
                    Curve[] pieces = curveSrf.Split(planeParams);

                    // Grab normalized parameters for each evaluated vector
                    for (int i = 0; i < tweenFactorList.Count; i++)
                    {
                        Interval normal = new Interval(0.0, 1.0);
                        // Normalizing the piece's domain lets the fraction address it;
                        // PointAtNormalizedLength reads the fraction as a share of arc length, so
                        // 0.5 lands at the piece's length midpoint.
                        pieces[planeIndex[i]].Domain = normal;
                        Point3d p = pieces[planeIndex[i]].PointAtNormalizedLength(tweenFactor[i]);

                        // Project 2D tween point onto surface
                        pullPoint = surface.PointAt(p.X, p.Y);
                        // The surface point supplies the origin and the earlier blended plane
                        // supplies the axes, matched by the shared factor index i.
                        Plane tweenPlane = new Plane(pullPoint, horizontalPlanes[i].XAxis, horizontalPlanes[i].YAxis);
                        resultPlanes.Add(tweenPlane);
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
                return Properties.Resources.PfTwnThruPlnsSrfIcon;
            }
        }

        /// <summary>
        /// Exposure for the display panel
        /// </summary>
        public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar while it can still load in saved
            // definitions.
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("0ac3a325-d10f-4fdb-8dec-a448dc3c3880"); }
        }
    }
}
