/*
 * Tweens between two planes and places the result on a curve. The orientation is computed as in
 * the two-plane tween. The origin is replaced by the point at the factor's fraction of the curve's
 * length between the two origins' closest points. The curve must be supplied and valid, and a
 * failed trim ends the solve with a warning and no output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;

namespace Braravel.Components.Components_Plane._3_Plane
{
public class TweenTwoPlanesOnCurve_OBSOLETE : GH_Component
{
    public TweenTwoPlanesOnCurve_OBSOLETE()
        : base("Tween Two Planes On Curve", "Twn2PlnsCrv",
             "Tween between two planes on a curve, if plane origins are not on the curve they will be pulled to it.",
            "Braravel", "Plane")
        {}

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
        pManager.AddPlaneParameter("Plane A", "A", "Plane on curve to tween from", GH_ParamAccess.item);
        pManager.AddPlaneParameter("Plane B", "B", "Plane on curve to tween to", GH_ParamAccess.item);
        pManager.AddCurveParameter("Curve", "C", "Curve to tween plane on", GH_ParamAccess.item);
        pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane A, 1.0 = Plane B)", GH_ParamAccess.item, 0.5);
        pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
        pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on curve", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        // Input
        Plane A = new Plane();
        DA.GetData(0, ref A);
        Plane B = new Plane();
        DA.GetData(1, ref B);
        Grasshopper.Kernel.Types.GH_Curve IN_C = null;
        if (!DA.GetData(2, ref IN_C)) { return; }
        if (!IN_C.IsValid) { return; }
        Curve C = null;
        IN_C.CastTo<Curve>(out C);
        DA.GetData(2, ref C);
        double F = 0.0;
        DA.GetData(3, ref F);
        bool qI = false;
        DA.GetData(4, ref qI);
        Plane T = new Plane();

        // Code
        Point3d A_Point = A.Origin;
        Point3d B_Point = B.Origin;
        // This linear origin only positions the intermediate plane T, and the output origin comes
        // from the curve below.
        Vector3d vecT = (B_Point - A_Point) * F;
        Point3d T_origin = A_Point + vecT;

        // In quaternion mode, when the X axes are parallel within 1e-12 radians, B is turned by
        // 0.0001 degrees about its own Z axis at its origin. The quaternion step then never
        // receives exactly parallel X axes.
        double dot_XAxes = Vector3d.VectorAngle(A.XAxis, B.XAxis);
        if (qI && dot_XAxes <= 1e-12) { B.Transform(Transform.Rotation(0.0001 * (Math.PI / 180), B.ZAxis, B.Origin)); }
        if (qI)
        {
            Plane Tw = new Plane(A);
            double angle = 0.0;
            Vector3d axis;
            Quaternion q = Quaternion.Rotation(A, B);
            q.GetRotation(out angle, out axis);
            // Angles above π become their negative equivalent so the partial rotation goes the
            // shorter way.
            angle = angle  > Math.PI ? angle - Math.PI * 2 : angle;
            Tw.Rotate(F * angle, axis, Tw.Origin);
            Plane qP = new Plane(T_origin, Tw.XAxis, Tw.YAxis);
            T = qP;
        }
        else
        {
            var xTransform = A.XAxis;
            var yTransform = (B.XAxis - A.XAxis) * F;
            var qTransform = xTransform + yTransform;
            var xTransformR = A.YAxis;
            var yTransformR = (B.YAxis - A.YAxis) * F;
            var qTransformR = xTransformR + yTransformR;
            Plane Tp = new Plane(T_origin, qTransform, qTransformR);
            qTransformR.Unitize(); Tp.YAxis.Unitize();
            var Unit = (qTransformR - Tp.YAxis) * 0.5;
            var qTransformRx = Tp.YAxis + Unit;
            Tp.Transform(Transform.Rotation(Tp.YAxis, qTransformRx, T_origin));
            T = Tp;
        }
        double t, tt;
        C.ClosestPoint(A_Point, out t);
        C.ClosestPoint(B_Point, out tt);
        // The curve is reversed in place when A projects further along it than B. The parameters
        // are then taken again so the trimmed piece runs from A's projection to B's.
        if (t > tt) { C.Reverse(); }
        double tA, tB;
        C.ClosestPoint(A_Point, out tA);
        C.ClosestPoint(B_Point, out tB);
        Curve Ct = C.Trim(tA, tB);
        // A null trim, as when both origins project to the same curve point, stops the solve with
        // a warning.
        if (Ct == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane origins must project to different points on the curve."); return; }
        // F is a fraction of the trimmed piece's length, so 0.5 lands at its middle by length.
        // Only T's axes are kept and rebuilt at this point.
        Point3d t_org = Ct.PointAtNormalizedLength(F);
        Plane tPlane = new Plane(t_org, T.XAxis, T.YAxis);
        DA.SetData(0, tPlane);
    }

    protected override Bitmap Icon
    {
        get { return Properties.Resources.PfTwn2PlnsCrvIcon; }
    }
    public override GH_Exposure Exposure
    {
        get { return GH_Exposure.hidden; }
    }
    public override Guid ComponentGuid
    {
        get { return new Guid("3fde5dda-c1ed-4c0d-8c86-2492c14c7f42"); }
    }
}
}
