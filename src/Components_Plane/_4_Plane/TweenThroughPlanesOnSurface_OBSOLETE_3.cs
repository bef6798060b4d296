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
    /// Hidden legacy component. It blends along the whole chain of planes, producing one output
    /// plane per factor.
    /// </summary>
    public class TweenThroughPlanesOnSurface_OBSOLETE_3 : GH_Component
    {
        // Initialization
        public TweenThroughPlanesOnSurface_OBSOLETE_3()
            : base("Tween Through Planes On Surface", "TwnThruPlnsSrf",
                "Tween through a set of planes on a surface, if plane origins are not on the surface they will be pulled to it.",
                "Braravel", "Plane"){}

        // Register Input Parameters
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on surface to tween through", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween plane on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F",
                "Tween factor (0.0 = Plane at index 0, Index number of last plane = Plane at last index), unless Normalized is true" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine +
                "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
                "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3.", GH_ParamAccess.list, 0.5);
            // When Normalized is on, F from 0 to 1 is mapped to plane indices 0 to n - 1.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Plane at Pl start, Factor 1.0 = Plane at Pl end)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + Environment.NewLine + "1 = Chord" + Environment.NewLine + "2 = Square Root" + Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
        }

        // Register Output Parameters
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Input 
            List<Plane> planes = new List<Plane>();
            DA.GetDataList(0, planes);

            GH_Surface ghSrf = null;
            if (!DA.GetData(1, ref ghSrf)) return;
            if (!ghSrf.IsValid) return;
            Surface srf = null;
            ghSrf.CastTo<Surface>(out srf);
            DA.GetData(1, ref srf);

            List<double> tweenFactors = new List<double>();
            DA.GetDataList(2, tweenFactors);

            bool normal = false;
            DA.GetData(3, ref normal);

            int i = 0;
            DA.GetData(4, ref i);

            bool qtf = false;
            DA.GetData(5, ref qtf);

            // If there are only one plane in Pl:

            List<Plane?> tweenPlanes_out = new List<Plane?>(); // Create a nullable list, tweens that return null will error in SetDataList()

            // A single plane gives the error and no output. An empty plane list goes on to the
            // later steps with a negative index range.
            if (planes.Count == 1) // If there is only one plane we can't tween anything
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane.");

                return;
            }
            else
            {
                if (i < 0 || i > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    i = 0;
                }

                // Normal Range mapping

                if(normal) // If we are using the normalized tween factor we should map the tween factor to the plane index range
                {
                    double t_In_Max = 1.0;
                    double t_In_Min = 0.0;
                    double t_Out_Max = planes.Count - 1;
                    double t_Out_Min = 0.0;

                    for (int tf = 0; tf < tweenFactors.Count; tf++)
                    {
                        // This is a linear remap from 0..1 to 0..(n - 1). Example: with 5 planes,
                        // F = 0.5 becomes 2.0.
                        tweenFactors[tf] = t_Out_Min + (tweenFactors[tf] - t_In_Min) * (t_Out_Max - t_Out_Min) / (t_In_Max - t_In_Min);
                    }
                }

                // Sample Planes for Tween on Surface

                List<int> tp_Index = new List<int>(); ;
                List<double> tp_Factor = new List<double>(); ;

                // For each tween factor we should use

                for (int tf = 0; tf < tweenFactors.Count; tf++)
                {
                    // Get the plane indexes and interpolation factors we are using

                    int tp_I = 0;
                    double tp_F = 0;

                    // Factors at or below 0 clamp to the start of the first pair.
                    if(tweenFactors[tf] <= 0.0) // If the tween factor is at the beginning of the range sample the beginning
                    {
                        tp_I = 0;
                        tp_F = 0.0;
                    }
                    else if (tweenFactors[tf] >= (planes.Count - 1)) // If the tween factor is at the end of the range sample the end
                            {
                                // Factors at or past the last index clamp to the end of the last
                                // pair. Index n - 2 with F = 1 means the last plane itself.
                                tp_I = planes.Count - 2;
                                tp_F = 1.0;
                            }
                    else // If the factor is in the middle of the range interpolate between the two nearest planes and assign the factor to the tween
                            {
                                // The integer part picks the pair and the fraction gives the blend
                                // within it. Example: 2.5 gives pair 2 to 3 at 0.5.
                                tp_I = (int)Math.Floor(tweenFactors[tf]);
                                tp_F = tweenFactors[tf] % 1;
                            }

                    tp_Index.Add(tp_I);
                    tp_Factor.Add(tp_F);
                }


                // If there are more than one plane in Pl:

                List<Point3d> tweenPointOnSurface = new List<Point3d>();
                List<Plane> tweenInterp = new List<Plane>();

                for (int tf = 0; tf < tweenFactors.Count; tf++)
                {
                    // Tween Focus Point - sample the interpolated point between two planes

                    Point3d tweenOrigin = new Point3d();

                    Point3d plOrigin = planes[tp_Index[tf]].Origin;
                    Point3d plOriginNext = planes[tp_Index[tf] + 1].Origin;
                    // The origin is blended in a straight line between the two planes of the pair.
                    // Only the axes of this frame are kept for the output.
                    Vector3d tweenOriginVector = (plOriginNext - plOrigin) * tp_Factor[tf];
                    tweenOrigin = plOrigin + tweenOriginVector;

                    tweenPointOnSurface.Add(tweenOrigin);

                    // If Quaternion Rotation
                    if (qtf)
                    {
                        // Tween Point Focus Rotation - Using quaternions to create a rotation axis

                        Plane plane0 = new Plane(planes[tp_Index[tf]]);
                        Plane plane1 = new Plane(planes[tp_Index[tf] + 1]);

                        Plane plane2 = new Plane(plane0); // Create a plane we will use to give us our rotation quaternion vectors and attribute them to later

                        double angle = 0;
                        Vector3d axis = new Vector3d();

                        Quaternion quat = Quaternion.Rotation(plane0, plane1);
                        quat.GetRotation(out angle, out axis);

                        // Angles above π become negative so the rotation goes the short way.
                        // Example: 3π/2 becomes -π/2.
                        angle = (angle > Math.PI) ? angle - (Math.PI * 2) : angle; // Make sure the angle is rotating the shortest distance between planes

                        plane2.Rotate(tp_Factor[tf] * angle, axis, plane2.Origin);

                        Plane tweenPoint = new Plane(tweenOrigin, plane2.XAxis, plane2.YAxis);

                        tweenInterp.Add(tweenPoint);

                    }
                    // If a linear tween
                    else // If we don't want to use quaternions to calculate the tween because of twisting issues we can just linearly interpolate between the XAxis and YAxis
                    {
                        Vector3d plXAxis = planes[tp_Index[tf]].XAxis;
                        Vector3d plXAxisNext = planes[tp_Index[tf] + 1].XAxis;
                        Vector3d tweenXAxisVector = (plXAxisNext - plXAxis) * tp_Factor[tf];
                        Vector3d tweenXAxis = plXAxis + tweenXAxisVector;

                        Vector3d plYAxis = planes[tp_Index[tf]].YAxis;
                        Vector3d plYAxisNext = planes[tp_Index[tf] + 1].YAxis;
                        Vector3d tweenYAxisVector = (plYAxisNext - plYAxis) * tp_Factor[tf];
                        Vector3d tweenYAxis = plYAxis + tweenYAxisVector;

                        Plane tweenPoint = new Plane(tweenOrigin, tweenXAxis, tweenYAxis);

                        // Flip YAxis perpendicular

                        tweenYAxis.Unitize();
                        tweenPoint.YAxis.Unitize();

                        // Half the gap between the re-orthogonalized Y and the raw blended Y is
                        // found. The frame is then turned toward that midpoint.
                        Vector3d tweenVector = (tweenYAxis - tweenPoint.YAxis) * 0.5;
                        Vector3d tweenFlip = tweenPoint.YAxis + tweenVector;

                        tweenPoint.Transform(Transform.Rotation(tweenPoint.YAxis, tweenFlip, tweenOrigin));

                        tweenInterp.Add(tweenPoint);
                    }
                }


                // Set the points from each of the tween focus points on the surface in the same order as the tween focal points

                Point3d tween2 = new Point3d();
                Plane tweenPlane2;

                if (i == 0 || planes.Count < 3) // Linear interpolation or if there are to few planes that it defaults to linear interpolation, but we have the Interpolation overloads in case we need to resample them later
                {
                    for (int tf = 0; tf < tweenFactors.Count; tf++)
                    {
                        // Get the closest orgin point param on the surface for plane indexes of each tween

                        Double closestSrfU = 0.0;
                        Double closestSrfV = 0.0;

                        srf.ClosestPoint(planes[tp_Index[tf]].Origin, out closestSrfU, out closestSrfV);

                        // Get the closest orgin point param on the surface for the next Pl plane

                        Double closestSrfUNext = 0.0;
                        Double closestSrfVNext = 0.0;

                        srf.ClosestPoint(planes[tp_Index[tf] + 1].Origin, out closestSrfUNext, out closestSrfVNext);

                        // Linearly interpolate between the two orgin point params on the surface

                        Double tweenU = closestSrfU + ((closestSrfUNext - closestSrfU) * tp_Factor[tf]);
                        Double tweenV = closestSrfV + ((closestSrfVNext - closestSrfV) * tp_Factor[tf]);

                        tween2 = srf.PointAt(tweenU, tweenV);

                        // Create a plane on the surface

                        tweenPlane2 = new Plane(tween2, tweenInterp[tf].XAxis, tweenInterp[tf].YAxis);

                        // Add the plane for this tween factor
                        tweenPlanes_out.Add(tweenPlane2);
                    }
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
                        // The (u, v) pair is stored as X and Y, so the spline below runs through
                        // parameter space.
                        Point3d targetPoint = new Point3d(closestSrfU, closestSrfV, 0.0);

                        t.Add(targetPoint);
                    }

                    // Create a curve through the surface closest origin points for the Pl planes, using number two for knots, Uniform, Chord, or Sqrt

                    Curve tCrv = Curve.CreateInterpolatedCurve(t, 3, knotStyle[i - 1]);

                    // Get the interpolation parameter for each of the T planes

                    List<double> tParam = new List<double>();

                    // The interior points split the curve into n - 1 pieces, and piece k runs from
                    // plane k to plane k + 1.
                    for (int tp = 1; tp < t.Count - 1; tp++)
                    {
                        Double tp_T = 0.0;

                        tCrv.ClosestPoint(t[tp], out tp_T);
                        tParam.Add(tp_T);
                    }

                    // Split the sample curve with the points

                    Curve[] splitCrv = tCrv.Split(tParam);

                    // Make sure the domains for the split curves are normalized 0.0 to 1.0
                    for (int tf = 0; tf < tweenFactors.Count; tf++)
                    {
                        Interval domain = new Interval(0.0, 1.0);
                        // Piece tp_Index[tf] is given a 0 to 1 domain. Sampling below uses
                        // normalized arc length, not that domain.
                        splitCrv[tp_Index[tf]].Domain = domain;

                        // Get the value of the sample curve at the focus parameter

                        Point3d ut = splitCrv[tp_Index[tf]].PointAtNormalizedLength(tp_Factor[tf]);

                        // Get the point on the surface at the sampled parameters

                        tween2 = srf.PointAt(ut.X, ut.Y);

                        // Create a plane on the surface with the new interpolation type
                        tweenPlane2 = new Plane(tween2, tweenInterp[tf].XAxis, tweenInterp[tf].YAxis);

                        // Add the plane for this tween factor
                        tweenPlanes_out.Add(tweenPlane2);
                    }
                }

                DA.SetDataList(0, tweenPlanes_out);
            }

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnThruPlnsSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("4b565e8f-c702-48db-b640-03c4c3a3c94c"); }
        }
    }
}
