/*
 * Produces one plane between two input planes. The origin moves in a straight line from A's origin
 * toward B's by the factor. The axes come from one of two places: a partial quaternion rotation of
 * A toward B, or a linear blend of A's and B's X and Y axes.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Linq;

namespace Braravel.Components.Components_Plane._2_Plane
{
public class TweenTwoPlanes : GH_Component
{
    public TweenTwoPlanes()
        : base("Tween Two Planes", "Twn2Plns",
            "Tween between two planes.",
            "Braravel", "Plane")
        {}

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
        pManager.AddPlaneParameter("Plane A", "A", "Plane to tween from", GH_ParamAccess.item);
        pManager.AddPlaneParameter("Plane B", "B", "Plane to tween to", GH_ParamAccess.item);
        pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane A, 1.0 = Plane B)", GH_ParamAccess.item, 0.5);
        pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
        pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        // Input
        Plane A = new Plane();
        DA.GetData(0, ref A);
        Plane B = new Plane();
        DA.GetData(1, ref B);
        double F = 0.0;
        DA.GetData(2, ref F);
        bool qI = false;
        DA.GetData(3, ref qI);
        Plane T = new Plane();
        // Code
        Point3d A_Point = A.Origin;
        Point3d B_Point = B.Origin;
        // The factor is not clamped. With A at (0,0,0), B at (10,0,0) and F 0.5 the origin is
        // (5,0,0), while F 2 gives (20,0,0).
        Vector3d vecT = (B_Point - A_Point) * F;
        Point3d T_origin = A_Point + vecT;
        if (qI)
        {
            Plane Tw = new Plane(A);
            double angle = 0.0;
            Vector3d axis;
            Quaternion q = Quaternion.Rotation(A, B);
            q.GetRotation(out angle, out axis);
            // Angles above π are turned into the equivalent negative angle so the partial rotation
            // goes the shorter way. For example, 3π/2 becomes -π/2, and F 0.5 then turns A by
            // -π/4.
            angle = angle > Math.PI ? angle - Math.PI * 2 : angle;
            Tw.Rotate(F * angle, axis, Tw.Origin);
            // Only the rotated axes are kept, and the origin is replaced by the interpolated one.
            Plane qP = new Plane(T_origin, Tw.XAxis, Tw.YAxis);
            T = qP;
        }
        else
        {
            var xTransform = A.XAxis;
            // Each axis is blended as A + (B − A)·F, so at F 0 it equals A's axis and at F 1 it
            // equals B's. Between those values the blended vectors are not unit length.
            var yTransform = (B.XAxis - A.XAxis) * F;
            var qTransform = xTransform + yTransform;
            var xTransformR = A.YAxis;
            var yTransformR = (B.YAxis - A.YAxis) * F;
            var qTransformR = xTransformR + yTransformR;
            Plane Tp = new Plane(T_origin, qTransform, qTransformR);
            qTransformR.Unitize(); Tp.YAxis.Unitize();
            // Unit is half the difference, so qTransformRx lies halfway between the plane's Y axis
            // and the unitized blended Y. The rotation about the new origin turns the plane toward
            // that midpoint.
            var Unit = (qTransformR - Tp.YAxis) * 0.5;
            var qTransformRx = Tp.YAxis + Unit;
            Tp.Transform(Transform.Rotation(Tp.YAxis, qTransformRx, T_origin));
            T = Tp;
        }
        DA.SetData(0, T);
    }

    protected override Bitmap Icon
    {
        get { return Properties.Resources.PfTwn2PlnsIcon; }
    }
    public override GH_Exposure Exposure
    {
        get { return GH_Exposure.secondary; }
    }
    public override Guid ComponentGuid
    {
        get { return new Guid("6ea4c4c7-ddef-4313-a21f-8b445c20220c"); }
    }
}
}
