using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Plane._4_Plane
{
    /// <summary>
    /// Hidden legacy component. For each pair of neighbouring planes it blends once per factor, so
    /// the output count is (planes - 1) × factors.
    /// </summary>
    public class TweenConsecutivePlanesOnSurface_OBSOLETE : GH_Component
    {
        // Initialization
        public TweenConsecutivePlanesOnSurface_OBSOLETE()
            : base("Tween Consecutive Planes On Surface", "TwnConPlnsSrf",
                "Tween consecutively between a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.",
                "Braravel", "Plane"){}

        // Register Input Parameters
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween planes on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl, 1.0 = Plane at Pl +1)", GH_ParamAccess.list, 0.5);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        // Register Output Parameters
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween planes on surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input 
            List<Plane> planes = new List<Plane>();
            // The planes list can be empty or hold one item. Both cases skip the pair loop below.
            DA.GetDataList(0, planes);

            GH_Surface ghSrf = null;
            if (!DA.GetData(1, ref ghSrf)) return;
            if (!ghSrf.IsValid) return;
            Surface srf = null;
            ghSrf.CastTo<Surface>(out srf);
            // Reads input 1 again straight into a Surface, overwriting the result of the cast
            // above.
            DA.GetData(1, ref srf);

            List<double> tweenFactors = new List<double>();
            DA.GetDataList(2, tweenFactors);

            int i = 0;
            DA.GetData(3, ref i);

            bool qtf = false;
            DA.GetData(4, ref qtf);

            // If there are only one plane in Pl:

            List<Plane?> tweenPlanes_out = new List<Plane?>(); // Create a nullable list, tweens that return null will error in SetDataList()

            // With a single plane the pair loop does not run, so the output is one null entry
            // alongside the error message.
            if (planes.Count == 1) // If there is only one plane we can't tween anything
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");

                tweenPlanes_out.Add(null);
            }

            // Any index outside 0 to 3 falls back to linear sampling. Index i - 1 is used to pick
            // a knot style, so only 1 to 3 may reach the spline branch.
            if (i < 0 || i > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                i = 0;
            }

            // If there are more than one plane in Pl:

            for (int p = 0; p < planes.Count - 1; p++)
            {

                for (int tf = 0; tf < tweenFactors.Count; tf++)
                {
                    // Tween Focus Point

                    Point3d tweenOrigin = new Point3d();

                    Point3d plOrigin = planes[p].Origin;
                    Point3d plOriginNext = planes[p + 1].Origin;
                    // The origin is blended in a straight line through space. Surface placement
                    // happens later, and this point only carries the frame axes.
                    Vector3d tweenOriginVector = (plOriginNext - plOrigin) * tweenFactors[tf];
                    tweenOrigin = plOrigin + tweenOriginVector;


                    // If Quaternion Rotation
                    if(qtf)
                    {
                        // Tween Point Focus Rotation - Using quaternions to create a rotation axis

                        Plane plane0 = new Plane(planes[p]);
                        Plane plane1 = new Plane(planes[p + 1]);

                        Plane plane2 = new Plane(plane0); // Create a plane we will use to give us our rotation quaternion vectors and attribute them to later

                        double angle = 0;
                        Vector3d axis = new Vector3d();

                        // The rotation that takes plane0 onto plane1 is split into an angle and an
                        // axis. A fraction of that angle is then applied to a copy of plane0.
                        Quaternion quat = Quaternion.Rotation(plane0, plane1);
                        quat.GetRotation(out angle, out axis);

                        // Angles above π are rewritten as negative angles. Example: 3π/2 becomes
                        // -π/2, so the blend turns a quarter turn the short way round.
                        angle = (angle > Math.PI) ? angle - (Math.PI * 2) : angle; // Make sure the angle is rotating the shortest distance between planes

                        // The factor scales the angle. With F = 0.5 and a 90° turn, plane2 is
                        // rotated 45° about the axis.
                        plane2.Rotate(tweenFactors[tf] * angle, axis, plane2.Origin);

                        Plane tweenPoint = new Plane(tweenOrigin, plane2.XAxis, plane2.YAxis);

                        // Set the tween focus point on the surface

                        Point3d tween = new Point3d();
                        Plane tweenPlane;

                        if (i == 0 || planes.Count < 3) // Linear interpolation or if there are to few planes that it defaults to linear interpolation, but we have the Interpolation overloads in case we need to resample them later
                        {
                            // Get the closest orgin point param on the surface for the previous Pl plane

                            Double closestSrfU = 0.0;
                            Double closestSrfV = 0.0;

                            // The closest point is taken in surface parameter space. Origins that
                            // lie off the surface are pulled onto it here.
                            srf.ClosestPoint(plOrigin, out closestSrfU, out closestSrfV);

                            // Get the closest orgin point param on the surface for the next Pl plane

                            Double closestSrfUNext = 0.0;
                            Double closestSrfVNext = 0.0;

                            srf.ClosestPoint(plOriginNext, out closestSrfUNext, out closestSrfVNext);

                            // Linearly interpolate between the two orgin point params on the surface

                            Double tweenU = closestSrfU + ((closestSrfUNext - closestSrfU) * tweenFactors[tf]);
                            Double tweenV = closestSrfV + ((closestSrfVNext - closestSrfV) * tweenFactors[tf]);

                            tween = srf.PointAt(tweenU, tweenV);
                        }
                        else // Use another sample interpolation type
                        {
                            // Set a list of knot styles any knot design will return the two end knots then allow for each of the middle knots to define how the curve is drawn

                            List<CurveKnotStyle> knotStyle = new List<CurveKnotStyle>();
                            CurveKnotStyle knotChord = CurveKnotStyle.Chord;
                            CurveKnotStyle knotSqrt = CurveKnotStyle.ChordSquareRoot;
                            CurveKnotStyle knotUniform = CurveKnotStyle.Uniform;

                            knotStyle.Add(knotChord);
                            knotStyle.Add(knotSqrt);
                            knotStyle.Add(knotUniform);

                            // Get the closest orgin point param on the surface for the Pl planes

                            List<Point3d> t = new List<Point3d>();

                            for (int np = 0; np < planes.Count; np++)
                            {
                                Double closestSrfU = 0.0;
                                Double closestSrfV = 0.0;

                                srf.ClosestPoint(planes[np].Origin, out closestSrfU, out closestSrfV);
                                // The (u, v) pair is stored as X and Y with Z = 0, so the curve
                                // below lives in parameter space.
                                Point3d targetPoint = new Point3d(closestSrfU, closestSrfV, 0.0);

                                t.Add(targetPoint);
                            }

                            // Create a curve through the surface closest orgin points for the Pl planes, using number two for knots, Uniform, Chord, or Sqrt

                            Curve tCrv = Curve.CreateInterpolatedCurve(t, 3, knotStyle[i - 1]);

                            // Get the interpolation parameter for each of the T planes

                            List<double> tParam = new List<double>();

                            // Only interior points are used as split parameters, so n planes give
                            // n - 1 pieces. Piece p runs between plane p and plane p + 1.
                            for(int tp = 1; tp < t.Count - 1; tp ++)
                            {
                                Double tp_T = 0.0;

                                tCrv.ClosestPoint(t[tp], out tp_T);
                                tParam.Add(tp_T);
                            }

                            // Split the sample curve with the points

                            Curve[] splitCrv = tCrv.Split(tParam);

                            // Make sure the domains for the split curves are normalized 0.0 to 1.0

                            Interval domain = new Interval(0.0, 1.0);
                            // Piece p is given a 0 to 1 domain. The sampling below is done by
                            // normalized length, though, not by that domain.
                            splitCrv[p].Domain = domain;

                            // Get the value of the sample curve at the focus parameter

                            Point3d ut = splitCrv[p].PointAtNormalizedLength(tweenFactors[tf]);

                            // Get the point on the surface at the sampled parameters

                            tween = srf.PointAt(ut.X, ut.Y);

                            
                        }

                        // Create a plane on the surface

                        tweenPlane = new Plane(tween, tweenPoint.XAxis, tweenPoint.YAxis);

                        // Add to nullable list
                        tweenPlanes_out.Add(tweenPlane);
                    }
                    // If a linear tween
                    else // If we don't want to use quaternions to calculate the tween because of twisting issues we can just linearly interpolate between the XAxis and YAxis
                    {
                        // Here the axes are blended as plain vectors, with no rotation, so the
                        // result may be neither unit length nor at right angles.
                        Vector3d plXAxis = planes[p].XAxis;
                        Vector3d plXAxisNext = planes[p + 1].XAxis;
                        Vector3d tweenXAxisVector = (plXAxisNext - plXAxis) * tweenFactors[tf];
                        Vector3d tweenXAxis = plXAxis + tweenXAxisVector;

                        Vector3d plYAxis = planes[p].YAxis;
                        Vector3d plYAxisNext = planes[p + 1].YAxis;
                        Vector3d tweenYAxisVector = (plYAxisNext - plYAxis) * tweenFactors[tf];
                        Vector3d tweenYAxis = plYAxis + tweenYAxisVector;

                        Plane tweenPoint = new Plane(tweenOrigin, tweenXAxis, tweenYAxis);

                        // Flip YAxis perpendicular

                        tweenYAxis.Unitize();
                        // The Plane constructor has already rebuilt a Y axis at right angles to
                        // the blended X. Half the gap between that Y and the raw blended Y is
                        // found.
                        tweenPoint.YAxis.Unitize();

                        Vector3d tweenVector = (tweenYAxis - tweenPoint.YAxis) * 0.5;
                        Vector3d tweenFlip = tweenPoint.YAxis + tweenVector;

                        // The frame is rotated from its own Y toward the halfway vector, which
                        // shares the turn between the two Y directions.
                        tweenPoint.Transform(Transform.Rotation(tweenPoint.YAxis, tweenFlip, tweenOrigin));

                        // Set the tween focus point on the surface

                        Point3d tween = new Point3d();
                        Plane tweenPlane;

                        // This branch repeats the surface placement of the quaternion branch
                        // above, with the same rule: fewer than three planes forces linear
                        // sampling.
                        if (i == 0 || planes.Count < 3) // Linear interpolation or if there are to few planes that it defaults to linear interpolation, but we have the Interpolation overloads in case we need to resample them later
                        {
                            // Get the closest orgin point param on the surface for the previous Pl plane

                            Double closestSrfU = 0.0;
                            Double closestSrfV = 0.0;

                            srf.ClosestPoint(plOrigin, out closestSrfU, out closestSrfV);

                            // Get the closest orgin point param on the surface for the next Pl plane

                            Double closestSrfUNext = 0.0;
                            Double closestSrfVNext = 0.0;

                            srf.ClosestPoint(plOriginNext, out closestSrfUNext, out closestSrfVNext);

                            // Linearly interpolate between the two orgin point params on the surface

                            Double tweenU = closestSrfU + ((closestSrfUNext - closestSrfU) * tweenFactors[tf]);
                            Double tweenV = closestSrfV + ((closestSrfVNext - closestSrfV) * tweenFactors[tf]);

                            tween = srf.PointAt(tweenU, tweenV);
                        }
                        else // Use another sample interpolation type
                        {

                            // Set a list of knot styles any knot design will return the two end knots then allow for each of the middle knots to define how the curve is drawn

                            List<CurveKnotStyle> knotStyle = new List<CurveKnotStyle>();
                            CurveKnotStyle knotChord = CurveKnotStyle.Chord;
                            CurveKnotStyle knotSqrt = CurveKnotStyle.ChordSquareRoot;
                            CurveKnotStyle knotUniform = CurveKnotStyle.Uniform;

                            knotStyle.Add(knotChord);
                            knotStyle.Add(knotSqrt);
                            knotStyle.Add(knotUniform);

                            // Get the closest orgin point param on the surface for the Pl planes

                            List<Point3d> t = new List<Point3d>();

                            for (int np = 0; np < planes.Count; np++)
                            {
                                Double closestSrfU = 0.0;
                                Double closestSrfV = 0.0;

                                srf.ClosestPoint(planes[np].Origin, out closestSrfU, out closestSrfV);
                                Point3d targetPoint = new Point3d(closestSrfU, closestSrfV, 0.0);

                                t.Add(targetPoint);
                            }

                            // Create a curve through the surface closest orgin points for the Pl planes, using number two for knots, Uniform, Chord, or Sqrt

                            Curve tCrv = Curve.CreateInterpolatedCurve(t, 3, knotStyle[i - 1]);

                            // Get the interpolation parameter for each of the T planes

                            List<double> tParam = new List<double>();

                            for (int tp = 1; tp < t.Count - 1; tp++)
                            {
                                Double tp_T = 0.0;

                                tCrv.ClosestPoint(t[tp], out tp_T);
                                tParam.Add(tp_T);
                            }

                            // Split the sample curve with the points

                            Curve[] splitCrv = tCrv.Split(tParam);

                            // Make sure the domains for the split curves are normalized 0.0 to 1.0

                            Interval domain = new Interval(0.0, 1.0);
                            splitCrv[p].Domain = domain;

                            // Get the value of the sample curve at the focus parameter

                            Point3d ut = splitCrv[p].PointAtNormalizedLength(tweenFactors[tf]);

                            // Get the point on the surface at the sampled parameters

                            tween = srf.PointAt(ut.X, ut.Y);
                        }

                        // Create a plane on the surface

                        tweenPlane = new Plane(tween, tweenPoint.XAxis, tweenPoint.YAxis);

                        // Add to nullable list
                        tweenPlanes_out.Add(tweenPlane);
                    }
                }
            }

            // The list is nullable so that the one null entry added for a single plane can be
            // output.
            DA.SetDataList(0, tweenPlanes_out);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnConPlnsSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("20e91fe9-12c1-4377-afd1-5a2cade842c7"); }
        }
    }
}
