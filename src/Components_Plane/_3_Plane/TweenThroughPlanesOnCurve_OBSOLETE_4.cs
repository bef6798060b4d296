/*
 * Places one plane on a curve for each factor by tweening through an ordered list of planes whose
 * origins are pulled to the curve. Each factor becomes a pair of neighbouring planes plus a local
 * 0–1 factor. The output origin is found on the curve for that pair, and the orientation is
 * blended between the pair by quaternion rotation or axis blending, as in the two-plane tween.
 * With Equalized off, the curve is trimmed separately between each pair. With it on, the curve is
 * cropped once between the outermost projections and factors run along that piece. Normalized only
 * changes how factors are rescaled before this.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace Braravel.Components.Components_Plane._3_Plane
{
public class TweenThroughPlanesOnCurve_OBSOLETE_4 : GH_Component
{
    public TweenThroughPlanesOnCurve_OBSOLETE_4()
        : base("Tween Through Planes On Curve", "TwnThruPlnsCrv",
            "Tween through a set of planes on a curve, if plane origins are not on the curve they will be pulled to it.",
            "Braravel", "Plane")
        { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
        pManager.AddPlaneParameter("Planes", "Pl", "Set of planes on curve to tween through", GH_ParamAccess.list);
        pManager.AddCurveParameter("Curve", "C", "Curve to tween plane on", GH_ParamAccess.item);
        pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Plane at Pl start, 1.0 = Plane at Pl end), unless Normalized is False", GH_ParamAccess.list, 0.5);
        pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Plane at index 0, Index number of last plane = Plane at last index)" + Environment.NewLine + Environment.NewLine +
            "The tween factor range from one plane to the next plane in the list is:" + Environment.NewLine +
            "Index number of a plane = the plane at that index, Index number of the next plane = the next plane in the list, factors between the plane index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +
            "For instance:" + Environment.NewLine +
            "A tween factor of 2.5 will result in a tween plane halfway between the plane at index 2 and the plane at index 3."
            , GH_ParamAccess.item, true);
        pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated along the curve between the plane extremes without considering the locations of the input plane set", GH_ParamAccess.item, false);
        pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
        pManager.AddBooleanParameter("Quaternion", "Q", "Interpolate with quaternion rotation", GH_ParamAccess.item, true);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
        pManager.AddPlaneParameter("Tween", "T", "Resulting tween plane on curve", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        // Input
        List<Plane> Pl = new List<Plane> { };
        DA.GetDataList(0, Pl);
        Grasshopper.Kernel.Types.GH_Curve IN_C = null;
        // A missing or invalid curve ends the solve with no output.
        if (!DA.GetData(1, ref IN_C)) { return; }
        if (!IN_C.IsValid) { return; }
        Curve C = null;
        IN_C.CastTo<Curve>(out C);
        DA.GetData(1, ref C);
        List<double> F = new List<double> { };
        DA.GetDataList(2, F);
        bool N = false;
        DA.GetData(3, ref N);
        bool E = false;
        DA.GetData(4, ref E);
        bool W = false;
        DA.GetData(5, ref W);
        bool qI = false;
        DA.GetData(6, ref qI);
        List<Plane?> T = new List<Plane?> { };
        Plane t = new Plane();
        // Code
        if (Pl.Count == 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Planes requires atleast two planes. Tweens will be null in lists containing only one plane."); }
        else
        {
            // Weighting a straight or degree-1 curve only raises a warning, and the solve still
            // runs weighted. A list of exactly one plane is rejected just above with an error and
            // no output.
            if((C.IsLinear() || C.Degree == 1) & W) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature."); }
            List<Point3d> pPts = new List<Point3d> { };
            Point3d pPt;
            // Every trimmed piece gets this 0–1 domain so raw parameters and length fractions
            // share one range.
            Interval pInterval = new Interval(0.0, 1.0);
            List<Point3d> planePoints = new List<Point3d> { };
            // The origins are cached once, and every closest-point query below uses them.
            for (int i = 0; i < Pl.Count; i++)
            {
                Point3d spC = Pl[i].Origin;
                planePoints.Add(spC);
            }
            if (!E)
            {
                if (N)
                {
                    // With Normalized on, factors are rescaled from 0–1 to 0…Count−1 so they read
                    // as plane indices. With 4 planes, 0.5 becomes 1.5, halfway between planes 1
                    // and 2.
                    double testA = 0;
                    double testB = 1;
                    double curveA = 0.0;
                    double curveB = Pl.Count - 1;
                    for (int i = 0; i < F.Count; i++)
                    {
                        F[i] = curveA + (F[i] - testA) * (curveB - curveA) / (testB - testA);
                    }
                }
                List<int> fIndex = new List<int> { }; // cache first indices of factors
                List<double> fModifiedT = new List<double> { }; // cache factors to be used int tween operation
                for (int i = 0; i < F.Count; i++)
                {
                    int fIndexN = 0;
                    double fModifiedTN = 0.0;
                    // Factors at or below 0 pin to the start of the first pair. Factors at or
                    // above the last index pin to the end of the last pair, so fIndex[i] + 1 stays
                    // a valid plane index whenever there are at least two planes.
                    if (F[i] <= 0.0)
                    {
                        fIndexN = 0;
                        fModifiedTN = 0.0;
                    }
                    else if (F[i] >= Pl.Count - 1)
                    {
                        fIndexN = Pl.Count - 2;
                        fModifiedTN = 1.0;
                    }
                    else
                    {
                        // Inside the range, the integer part picks the pair and the fraction is
                        // the local factor. For example, 2.5 gives the pair 2–3 with local factor
                        // 0.5.
                        fIndexN = (int)Math.Floor(F[i]);
                        fModifiedTN = F[i] % 1;
                    }
                    fIndex.Add(fIndexN);
                    fModifiedT.Add(fModifiedTN);
                }
                for (int i = 0; i < F.Count; i++)
                {
                    // Trim curve for equal spacing operations
                    double cPt;
                    C.ClosestPoint(planePoints[fIndex[i]], out cPt);
                    double cPt2;
                    C.ClosestPoint(planePoints[fIndex[i] + 1], out cPt2);
                    // Reverse changes C itself, so the new direction carries over into later
                    // factors. The closest parameters are queried again because reversing changes
                    // the parameterization.
                    if (cPt > cPt2)
                    {
                        C.Reverse();
                    }
                    double cPtA;
                    C.ClosestPoint(planePoints[fIndex[i]], out cPtA);
                    double cPtB;
                    C.ClosestPoint(planePoints[fIndex[i] + 1], out cPtB);
                    // The trimmed piece runs from the first plane of the pair to the second.
                    Curve Ct = C.Trim(cPtA, cPtB);
                    Ct.Domain = pInterval;
                    // Weighted mode evaluates at the raw parameter, so spacing follows the curve's
                    // parameterization rather than its length. The local factor is then replaced
                    // by the length fraction up to that point, so the orientation matches where
                    // the point sits. For example, if parameter 0.5 lies 30 units along a 40-unit
                    // piece, the factor becomes 0.75.
                    if (W)
                    {
                        pPt = Ct.PointAt(fModifiedT[i]);
                        Interval evalInterval = new Interval(0, fModifiedT[i]);
                        double evalLength = Ct.GetLength(evalInterval);
                        double oldMin = 0.0;
                        double oldMax = Ct.GetLength();
                        double newMin = 0.0;
                        double newMax = 1.0;
                        double newVal = newMin + (evalLength - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        fModifiedT[i] = (newVal);
                    }
                    else { pPt = Ct.PointAtNormalizedLength(fModifiedT[i]); }
                    pPts.Add(pPt);
                }
                // Orientation pass: each factor blends its pair of planes by its local factor and
                // places the result at the curve point found above, in the same list order.
                for (int i = 0; i < F.Count; i++)
                {
                    if (qI)
                    {
                        Plane Pl1 = new Plane(Pl[fIndex[i]]);
                        Plane Pl2 = new Plane(Pl[fIndex[i] + 1]);
                        Plane Tw = new Plane(Pl1);
                        double angle = 0.0;
                        Vector3d axis;
                        Quaternion q = Quaternion.Rotation(Pl1, Pl2);
                        q.GetRotation(out angle, out axis);
                        // Angles above π become their negative equivalent so the rotation takes
                        // the shorter way.
                        angle = angle > Math.PI ? angle - Math.PI * 2 : angle;
                        Tw.Rotate(fModifiedT[(i)] * angle, axis, Tw.Origin);
                        Plane qP = new Plane(pPts[i], Tw.XAxis, Tw.YAxis);
                        t = qP;
                        T.Add(qP);
                    }
                    else
                    {
                        var xTransform = Pl[fIndex[i]].XAxis;
                        var yTransform = (Pl[fIndex[i] + 1].XAxis - Pl[fIndex[i]].XAxis) * fModifiedT[i];
                        var qTransform = xTransform + yTransform;

                        var xTransformR = Pl[fIndex[i]].YAxis;
                        var yTransformR = (Pl[fIndex[i] + 1].YAxis - Pl[fIndex[i]].YAxis) * fModifiedT[i];
                        var qTransformR = xTransformR + yTransformR;
                        Plane tX = new Plane(pPts[i], qTransform, qTransformR);
                        qTransformR.Unitize(); tX.YAxis.Unitize();
                        // The plane is turned so its Y axis moves halfway toward the unitized
                        // blended Y direction.
                        var Unit = (qTransformR - tX.YAxis) * 0.5;
                        var qTransformRx = tX.YAxis + Unit;
                        tX.Transform(Transform.Rotation(tX.YAxis, qTransformRx, pPts[i]));
                        t = tX;
                        T.Add(t);
                    }
                }
            }
            else
            {
                // Equalized
                if (!N)
                {
                    // Equalized factors run 0–1 along the whole cropped curve, so with Normalized
                    // off they are rescaled down from 0…Count−1. With 4 planes, 1.5 becomes 0.5.
                    double testA = 0;
                    double testB = Pl.Count - 1;
                    double curveA = 0;
                    double curveB = 1;
                    for (int i = 0; i < F.Count; i++)
                    {
                        F[i] = curveA + (F[i] - testA) * (curveB - curveA) / (testB - testA);
                    }
                }
                List<double> normalParams = new List<double> { };
                for (int i = 0; i < Pl.Count; i++)
                {
                    double cPt;
                    C.ClosestPoint(planePoints[i], out cPt);
                    normalParams.Add(cPt);
                }
                // The curve is cropped between the lowest and highest closest parameters of all
                // origins. It is reversed when the first plane projects further along than the
                // last, so the piece runs from the first plane's side toward the last.
                Curve cropped = C.Trim(normalParams.Min(), normalParams.Max());
                if (normalParams[0] > normalParams[Pl.Count - 1]) { cropped.Reverse(); }
                cropped.Domain = pInterval;
                for (int i = 0; i < F.Count; i++)
                {
                    // Factors outside 0–1 are pinned to the ends of the cropped piece.
                    if (F[i] <= 0) { pPt = cropped.PointAtStart; }
                    else if (F[i] >= 1) { pPt = cropped.PointAtEnd; }
                    else
                    {
                        if (W) { pPt = cropped.PointAt(F[i]); }
                        else
                        {
                            // The length fraction is turned back into a curve parameter and stored
                            // in F, so the parameter-based pair lookup below finds the pair around
                            // the actual point. In weighted mode F is already a parameter.
                            pPt = cropped.PointAtNormalizedLength(F[i]); double lengthParam;
                            cropped.NormalizedLengthParameter(F[i], out lengthParam);
                            F[i] = lengthParam;
                        }
                    }
                    pPts.Add(pPt);
                }
                // Transfer Parameters
                List<double> tC = new List<double> { };
                // tC holds each plane's parameter on the cropped piece, with the ends fixed at 0
                // and 1. The lookup below takes the first entry at or above the factor, so it
                // expects these values to rise in list order.
                tC.Add(0.0);
                for (int i = 1; i < Pl.Count - 1; i++)
                {
                    double planeParam;
                    cropped.ClosestPoint(planePoints[i], out planeParam);
                    tC.Add(planeParam);
                }
                tC.Add(1.0);
                for (int i = 0; i < F.Count; i++)
                {
                    int j = 0;
                    // The pair j ends at the first tC entry at or above the factor. With tC = [0,
                    // 0.3, 0.7, 1] and F 0.5, k is 2, so j is 1.
                    if (F[i] <= 0.0) { j = 0; }
                    else if (F[i] >= 1.0) { j = Pl.Count - 2; }
                    else { for (int k = 0; k < tC.Count; k++) { if (F[i] <= tC[k]) { j = k - 1; break; } } }
                    double fT = 0.0;
                    double fC = tC[j];
                    double fD = tC[j + 1];
                    double fE = 0.0;
                    double fF = 1.0;
                    // The factor is remapped into the pair's local range and clamped to 0–1. With
                    // the numbers above, (0.5 − 0.3) / (0.7 − 0.3) gives 0.5.
                    fT = fE + (F[i] - fC) * (fF - fE) / (fD - fC);
                    if (fT <= 0) { fT = 0.0; }
                    if (fT >= 1) { fT = 1.0; }
                    if (qI)
                    {
                        Plane Pl1 = new Plane(Pl[j]);
                        Plane Pl2 = new Plane(Pl[j + 1]);
                        Plane Tw = new Plane(Pl1);
                        double angle = 0.0;
                        Vector3d axis;
                        Quaternion q = Quaternion.Rotation(Pl1, Pl2);
                        q.GetRotation(out angle, out axis);
                        angle = angle > Math.PI ? angle - Math.PI * 2 : angle;
                        Tw.Rotate(fT * angle, axis, Tw.Origin);
                        Plane qP = new Plane(pPts[i], Tw.XAxis, Tw.YAxis);
                        t = qP;
                        T.Add(qP);
                    }
                    else
                    {
                        var xTransform = Pl[j].XAxis;
                        var yTransform = (Pl[j + 1].XAxis - Pl[j].XAxis) * fT;
                        var qTransform = xTransform + yTransform;

                        var xTransformR = Pl[j].YAxis;
                        var yTransformR = (Pl[j + 1].YAxis - Pl[j].YAxis) * fT;
                        var qTransformR = xTransformR + yTransformR;
                        Plane tX = new Plane(pPts[i], qTransform, qTransformR);
                        qTransformR.Unitize(); tX.YAxis.Unitize();
                        var Unit = (qTransformR - tX.YAxis) * 0.5;
                        var qTransformRx = tX.YAxis + Unit;
                        tX.Transform(Transform.Rotation(tX.YAxis, qTransformRx, pPts[i]));
                        t = tX;
                        T.Add(t);
                    }
                }
            }
            // Output is set only in this branch, so a single-plane input leaves the output empty.
            DA.SetDataList(0, T);
        }
    }

    protected override Bitmap Icon
    {
        get { return Properties.Resources.PfTwnThruPlnsCrvIcon; }
    }
    public override GH_Exposure Exposure
    {
        get { return GH_Exposure.hidden; }
    }
    public override Guid ComponentGuid
    {
        get { return new Guid("275ea4db-f365-4d4a-808c-ad6db68a9700"); }
    }
}
}
