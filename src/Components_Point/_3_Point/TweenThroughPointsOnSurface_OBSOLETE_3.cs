/*
 * Creates tween points along a chain of input points on a surface, one output point per factor. A
 * factor can be given either in index units or normalized over the whole chain. Normalized factors
 * are first rescaled into index units. Every factor is then split into a segment index and a
 * fraction, with values past either end clamped. Each pair is turned into a surface (u, v) either
 * by a linear blend between the two pulled ends or by arc length along an interpolated curve in
 * parameter space. The resulting pairs are evaluated on the surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Point._3_Point
{
    public class TweenThroughPointsOnSurface_OBSOLETE_3 : GH_Component
    {
        public TweenThroughPointsOnSurface_OBSOLETE_3()
            : base("Tween Through Points On Surface", "TwnThruPtsSrf",
                 "Tween through a set of points on a surface, if points " +
                 "are not on the surface they will be pulled to it.",
                   "Braravel", "Point")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of points on surface to tween between", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to tween point on", GH_ParamAccess.item);
            // In index units, 2.5 picks the segment from points[2] to points[3] at fraction 0.5.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point at index 0, Index number of last point = Point at last index), " +
            "unless Normalized is true" + System.Environment.NewLine + System.Environment.NewLine +
            "The tween factor range from one point to the next point in the list is:" + System.Environment.NewLine +
            "Index number of a point = the point at that index, Index number of the next point = the next point in the list, factors between the point index numbers will be the corresponding tweens." + System.Environment.NewLine + System.Environment.NewLine +
            "For instance:" + System.Environment.NewLine + "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.", GH_ParamAccess.list, 0.5);
            // When true, 0 maps to the first point and 1 to the last, through the rescaling in
            // SolveInstance.
            pManager.AddBooleanParameter("Normalized", "N", "If True, use a normalized tween factor (Factor 0.0 = Point at P start, Factor 1.0 = Point at P end)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Interpolation Type", "I", "0 = Linear" + System.Environment.NewLine + "1 = Chord" + System.Environment.NewLine + "2 = Square Root" + System.Environment.NewLine + "3 = Uniform", GH_ParamAccess.item, 0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on surface", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            /////////////////////////////////////////////////
            // -INPUT DATA PROCESSING -
            /////////////////////////////////////////////////

            // Input 0 : Points

            List<Point3d> points = new List<Point3d>();
            DA.GetDataList(0, points);


            // Input 1 : Surface

            GH_Surface Srf = null;
            if (!DA.GetData(1, ref Srf)) { return; }
            if (!Srf.IsValid) { return; }
            Surface surface = null;
            Srf.CastTo(out surface);
            DA.GetData(1, ref surface);

            // Input 2 : Factor

            List<double> factor = new List<double>();
            DA.GetDataList(2, factor);

            // Input 3: Normalized Factor

            bool normalized = false;
            DA.GetData(3, ref normalized);

            // Input 4: Interpolation Type

            int interpolationType = 0;
            DA.GetData(4, ref interpolationType);

            /////////////////////////////////////////////////
            // -FUNCTION-
            /////////////////////////////////////////////////

            List<Point3d?> normalTween = new List<Point3d?>();
            // An empty point list produces an empty output and stops early.
            if (points.Count == 0) { DA.SetDataList(0, normalTween); return; }
            // With one point only an error message is set. The output-setting call sits in the
            // else branch, so no list is written here.
            if (points.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
            }
            else
            {
                // Falling back to 0 also keeps the later index interpolationType - 1 inside the
                // three-entry style list.
                if (interpolationType < 0 || interpolationType > 3)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    interpolationType = 0;
                }

                // The rescaling writes over the factor list in place, so all steps after it see
                // index units only.
                if (normalized == true)
                {
                    double originalLow = 0;
                    double originalHigh = 1;
                    double updatedLow = 0;
                    double updatedHigh = points.Count - 1;

                    for (int j = 0; j < factor.Count; j++)
                    {
                        // This is a linear remap from 0..1 to 0..points.Count - 1. With 5 points,
                        // 0.5 becomes 2.0, which is segment 2 at fraction 0, namely points[2].
                        // Values outside 0..1 are rescaled too and then clamped below.
                        factor[j] = updatedLow + ((factor[j] - originalLow) * ((updatedHigh - updatedLow) / (originalHigh - originalLow)));
                    }
                }

                Point3d tweenPoint3d = new Point3d();

                List<int> tweenFactorInteger = new List<int>();
                List<double> tweenFactorFraction = new List<double>();
                // Entry j of the integer and fraction lists always describes factor j. Both later
                // branches read them by that index.
                for (int i = 0; i < factor.Count; i++)
                {
                    int numbersBeforeTheDecimalDot = 0;
                    double numbersAfterTheDecimalDot = 0;

                    // Factors at or below zero are clamped to the first point (segment 0, fraction
                    // 0).
                    if (factor[i] <= 0)
                    {
                        numbersBeforeTheDecimalDot = 0;
                        numbersAfterTheDecimalDot = 0;
                    }
                    else if (factor[i] >= points.Count - 1)
                    {
                        numbersBeforeTheDecimalDot = points.Count - 2;
                        numbersAfterTheDecimalDot = 1;
                    }
                    else
                    {
                        // Floor plus modulo splits a factor strictly inside the range. For
                        // example, 0.75 gives segment 0 and fraction 0.75.
                        numbersBeforeTheDecimalDot = (int)Math.Floor(factor[i]); // floor to make sure that the integer ends up in the correct category in the case of tween factors between two points.
                        numbersAfterTheDecimalDot = (factor[i] % 1);
                    }

                    tweenFactorInteger.Add(numbersBeforeTheDecimalDot);
                    tweenFactorFraction.Add(numbersAfterTheDecimalDot);
                }

                // With two points every factor has been clamped to segment 0, so the linear blend
                // always has a valid pair.
                if (interpolationType == 0 || points.Count < 3) // if interpolation type is 0 (linear) or there are only two points do a simple tween.
                {
                    for (int j = 0; j < factor.Count; j++)
                    {
                        double u1 = 0;
                        double v1 = 0;
                        // Both segment ends are pulled to the surface by closest point, and their
                        // (u, v) pairs are blended linearly by the fraction.
                        surface.ClosestPoint(points[tweenFactorInteger[j]], out u1, out v1);

                        double u2 = 0;
                        double v2 = 0;
                        surface.ClosestPoint(points[tweenFactorInteger[j] + 1], out u2, out v2);

                        // The blend is linear in parameter space. With u1 = 1, u2 = 3 and fraction
                        // 0.25 the tween uses u = 1.5.
                        double t1 = u1 + ((u2 - u1) * tweenFactorFraction[j]);
                        double t2 = v1 + ((v2 - v1) * tweenFactorFraction[j]);

                        tweenPoint3d = surface.PointAt(t1, t2);
                        normalTween.Add(tweenPoint3d);
                    }
                }

                else // for three or more points and an interpolation type other than 0 (linear) use a seperate way of tweening.
                {
                    // The list index is interpolationType - 1, so 1 gives Chord, 2 gives
                    // ChordSquareRoot and 3 gives Uniform.
                    List<CurveKnotStyle> curveKnotStyles = new List<CurveKnotStyle>();

                    CurveKnotStyle chord = CurveKnotStyle.Chord;
                    CurveKnotStyle sqrrt = CurveKnotStyle.ChordSquareRoot;
                    CurveKnotStyle uniform = CurveKnotStyle.Uniform;
                    curveKnotStyles.Add(chord);
                    curveKnotStyles.Add(sqrrt);
                    curveKnotStyles.Add(uniform);

                    List<Point3d> tweenPointsUV = new List<Point3d>();
                    for (int i = 0; i < points.Count; i++)
                    {
                        double u = 0;
                        double v = 0;
                        surface.ClosestPoint(points[i], out u, out v);
                        Point3d pointsUV = new Point3d(u, v, 0);
                        tweenPointsUV.Add(pointsUV);
                    }

                    // A degree-3 curve is interpolated through all the pulled uv pairs. It lies in
                    // the z = 0 plane, so its X and Y are surface parameters.
                    Curve curveUV = Curve.CreateInterpolatedCurve(tweenPointsUV, 3, curveKnotStyles[interpolationType - 1]);

                    List<double> knotParametersUV = new List<double>();
                    // The curve parameters of the interior points become the split locations. With
                    // n points this gives n - 1 segments, indexed like the factor's integer part.
                    for (int i = 1; i < tweenPointsUV.Count - 1; i++)
                    {
                        double tOut = 0;
                        curveUV.ClosestPoint(tweenPointsUV[i], out tOut);
                        knotParametersUV.Add(tOut);
                    }
                    Curve[] curveSegments = curveUV.Split(knotParametersUV);

                    for (int j = 0; j < factor.Count; j++)
                    {
                        Interval domain = new Interval(0, 1);
                        // The domain is reset to 0..1 on the chosen segment.
                        // PointAtNormalizedLength then reads the fraction as a share of that
                        // segment's arc length in parameter space.
                        curveSegments[tweenFactorInteger[j]].Domain = domain;
                        Point3d tweenPointUV = curveSegments[tweenFactorInteger[j]].PointAtNormalizedLength(tweenFactorFraction[j]);

                        // Evaluating the surface at the curve point's X and Y turns the uv tween
                        // back into a 3D point on the surface.
                        tweenPoint3d = surface.PointAt(tweenPointUV.X, tweenPointUV.Y);
                        normalTween.Add(tweenPoint3d);
                    }
                }
                /////////////////////////////////////////////////
                // -OUTPUT-
                /////////////////////////////////////////////////

                DA.SetDataList(0, normalTween);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfTwnThruPtsSrfIcon; }
        }
        public override GH_Exposure Exposure
        {
            // Hidden exposure keeps the component off the toolbar, while saved definitions that
            // use it still load.
            get { return GH_Exposure.hidden; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper stores this identifier in saved definitions. Changing it stops existing
            // files from finding this component.
            get { return new Guid("d4368061-dfca-4635-8817-42238f874813"); }
        }
    }
}
