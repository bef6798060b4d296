/*
 * Produces points on a surface between each consecutive pair of input points, one point per tween
 * factor, by working in the surface's (u,v) parameter space. Every input point is pulled to its
 * closest surface parameters. Then either the parameters of each pair are blended linearly, or an
 * interpolated curve is built through all the (u,v) pairs, split at the interior points and
 * sampled one segment at a time. Sampled (u,v) values are turned back into 3D by the surface's
 * PointAt, so every tween lies on the surface. Output is ordered segment by segment, with factors
 * in input order within each segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GH = Grasshopper;
using GHK = Grasshopper.Kernel;
using GHP = Grasshopper.Kernel.Parameters;
using GHT = Grasshopper.Kernel.Types;
using RH = Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_Point._3_Point
{
    public class TweenConsecutivePointsOnSurface : GHK.GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TweenConsecutivePointsOnSurface()
            : base("Tween Consecutive Points On Surface", "TwnConPtsSrf",
                @"Tween consecutively between a set of points on a surface, if points are not on the surface they will be pulled to it.",
                @"Braravel", @"Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GHK.GH_Component.GH_InputParamManager pManager)
        { 
		    pManager.AddPointParameter("Points", "P", @"Set of points on surface to tween between", GHK.GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", @"Surface to tween points on", GHK.GH_ParamAccess.item);
            // Factor is a list, and each factor yields one point in every segment, so the output
            // holds (segment count × factor count) points.
            pManager.AddNumberParameter("Factor", "F", @"Tween factor (0.0 = Point at P, 1.0 = Point at P +1)", GHK.GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", @"If True, tween distribution is weighted by the input point set and the tween path curvature", GHK.GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Loopback", "L", @"If True, allow the tween path to continue from the end back to the start as a closed loop", GHK.GH_ParamAccess.item, false);
            // Even or non-positive degrees are adjusted in SolveInstance rather than rejected, and
            // the degree is only used when the interpolation type is 1 to 3.
            pManager.AddIntegerParameter("Degree", "D", @"Curvature degree of the tween path, degree should be a positive odd number", GHK.GH_ParamAccess.item, 3);
            // The value selects a knot style by index. Type 0 skips curve sampling and blends
            // parameters straight between point pairs.
            pManager.AddIntegerParameter("Interpolation Type", "I", @"Determines how the tween path is interpolated" + Environment.NewLine + Environment.NewLine +
                                         @"0 = Linear" + Environment.NewLine +
                                         @"1 = Chord" + Environment.NewLine +
                                         @"2 = Square Root" + Environment.NewLine +
                                         @"3 = Uniform",
                                         GHK.GH_ParamAccess.item, 0);
            
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GHK.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween points on surface", GHK.GH_ParamAccess.list);
        }
        
        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(GHK.IGH_DataAccess DA)
        {
            List<RH.Point3d> Points = new List<RH.Point3d>();
            DA.GetDataList(0, Points);

            GHT.GH_Surface gh_srf = null;
            if (!DA.GetData(1, ref gh_srf) || !gh_srf.IsValid) { return; }
            RH.Surface surface = null;
            gh_srf.CastTo(out surface);
            DA.GetData(1, ref surface);

            List<double> Factors = new List<double>();
            DA.GetDataList(2, Factors);

            bool Weighted = false;
            DA.GetData(3, ref Weighted);

            bool Loopback = false;
            DA.GetData(4, ref Loopback);

            int Degree = 0;
            DA.GetData(5, ref Degree);

            int Interpolation = 0;
            DA.GetData(6, ref Interpolation);

            // Nullable points let the single-point case hold a null placeholder.
            List<RH.Point3d?> TweenPoints = new List<RH.Point3d?>();

            // With no points the output is set to an empty list and nothing else runs.
            if (Points.Count == 0) { DA.SetDataList(0, TweenPoints); return; }
            if (Points.Count == 1)
            {
                AddRuntimeMessage(GHK.GH_RuntimeMessageLevel.Error, @"Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");
                TweenPoints.Add(null);
            }

            else
            {
                if (Interpolation < 0 || Interpolation > 3) 
                {
                    AddRuntimeMessage(GHK.GH_RuntimeMessageLevel.Warning, @"Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    Interpolation = 0;
                }
                // Negative degrees are made positive first, then any even result (including 0) is
                // raised by one: -4 becomes 4 then 5, 0 becomes 1, and 7 stays 7.
                Degree = Math.Abs(Degree);
                if (Degree <= 0 || Degree % 2 == 0)
                {
                    AddRuntimeMessage(GHK.GH_RuntimeMessageLevel.Remark, @"Degree cannot be less than or equal to 0 and must be an odd number. The next highest positive odd number will be used.");
                    Degree++;
                }
                // Weighted is only read in the curve-segment branch below. This warning tests the
                // point count before Loopback appends a point.
                if ((Interpolation == 0 || Points.Count < 3 || Degree == 1) && Weighted)
                {
                    AddRuntimeMessage(GHK.GH_RuntimeMessageLevel.Warning, @"Linear interpolation and degree 1 tween paths cannot be weighted, weighted distribution requires a tween path with curvature.");
                }
                if (Loopback)
                {
                    // Repeating the first point at the end adds a closing segment from the last
                    // point back to the first, so n points give n segments instead of n - 1.
                    Points.Add(Points[0]);
                }

                RH.Point3d tempTweenPoint = new RH.Point3d();
                RH.Point3d tweenPoint = new RH.Point3d();
                RH.Interval unitDomain = new RH.Interval(0.0, 1.0);
                RH.NurbsCurve tempCrv = null;

                // Holds the closest-point (u,v) parameters of every point as X and Y with Z set to
                // 0, so curves can be fitted in the surface's parameter plane.
                List<RH.Point3d> uvPoints = new List<RH.Point3d>();

                // Whenever the segment branch below runs, Interpolation is nonzero, so this block
                // has already filled uvPoints and built tempCrv.
                if (!(Interpolation == 0 && Points.Count < 3 && Degree == 1))
                {
                    for (int i = 0; i < Points.Count; i++)
                    {
                        double tempU = 0.0;
                        double tempV = 0.0;
                        // Parameters come back in the surface's own domain, which is not reset
                        // here. PointAt later reads them in the same domain, so the round trip
                        // stays consistent.
                        surface.ClosestPoint(Points[i], out tempU, out tempV);

                        RH.Point3d tempPoint = new RH.Point3d(tempU, tempV, 0.0);
                        uvPoints.Add(tempPoint);
                    }

                    List<RH.CurveKnotStyle> knotStyle = new List<RH.CurveKnotStyle>();

                    // For a loop, periodic knot styles let the fitted curve close through the
                    // repeated first point. In both lists the order matches interpolation types 1,
                    // 2 and 3.
                    if (!Loopback)
                    {
                        RH.CurveKnotStyle chord = RH.CurveKnotStyle.Chord;
                        RH.CurveKnotStyle sqrt = RH.CurveKnotStyle.ChordSquareRoot;
                        RH.CurveKnotStyle uni = RH.CurveKnotStyle.Uniform;
                        knotStyle.Add(chord);
                        knotStyle.Add(sqrt);
                        knotStyle.Add(uni);
                    }
                    else
                    {
                        RH.CurveKnotStyle chord = RH.CurveKnotStyle.ChordPeriodic;
                        RH.CurveKnotStyle sqrt = RH.CurveKnotStyle.ChordSquareRootPeriodic;
                        RH.CurveKnotStyle uni = RH.CurveKnotStyle.UniformPeriodic;
                        knotStyle.Add(chord);
                        knotStyle.Add(sqrt);
                        knotStyle.Add(uni);
                    }

                    if (Interpolation == 0)
                    {
                        // Type 0 builds a polyline through the 3D points. The segment branch below
                        // never runs for type 0, so sampling there only uses a curve fitted
                        // through the (u,v) points.
                        RH.Polyline polyline = new RH.Polyline(Points);
                        tempCrv = polyline.ToNurbsCurve();
                    }

                    else
                    {
                        // Interpolation is 1 to 3 here, so Interpolation - 1 picks chord,
                        // square-root chord or uniform from knotStyle.
                        RH.Curve tempCrv2 = RH.Curve.CreateInterpolatedCurve(uvPoints, Degree, knotStyle[Interpolation - 1]);
                        tempCrv = tempCrv2.ToNurbsCurve();
                    }

                    // Reparametrizing to 0..1 makes the closest-point parameters found below
                    // fractions along the whole path.
                    tempCrv.Domain = unitDomain;
                }

                if ((Interpolation != 0 && Points.Count >= 3) && Degree != 1)
                {
                    // The split parameters are the start of the path plus the curve parameter of
                    // each interior (u,v) point, so segment i runs from point i to point i+1.
                    List<double> pointParams = new List<double>() { 0.0 };
                    for (int i = 1; i < uvPoints.Count - 1; i++)
                    {
                        double tempParam = 0.0;
                        tempCrv.ClosestPoint(uvPoints[i], out tempParam);
                        pointParams.Add(tempParam);
                    }

                    RH.Curve[] crvSegments = tempCrv.Split(pointParams);
                    for (int i = 0; i < Points.Count - 1; i++)
                    {
                        for (int j = 0; j < Factors.Count; j++)
                        {
                            // Each segment is set to 0..1, so a factor of 0 is its start and 1 is
                            // its end.
                            crvSegments[i].Domain = unitDomain;

                            // When weighted, the factor is read as a curve parameter, so spacing
                            // follows the curve's parameterization and shifts with curvature and
                            // point spacing. Factors are not clamped on this path.
                            if (Weighted)
                            {
                                tempTweenPoint = crvSegments[i].PointAt(Factors[j]);
                            }
                            else
                            {
                                // Unweighted factors are clamped to 0..1 and read as a fraction of
                                // the segment's arc length, so 0.5 gives the point halfway along
                                // it. The clamped value is written back into Factors, so later
                                // segments reuse it.
                                if (Factors[j] < 0.0)
                                {
                                    Factors[j] = 0.0;
                                }
                                else if (Factors[j] > 1.0)
                                {
                                    Factors[j] = 1.0;
                                }
                                tempTweenPoint = crvSegments[i].PointAtNormalizedLength(Factors[j]);
                            }                        

                            // The sampled curve point holds (u,v) in X and Y, which the surface
                            // maps back to 3D.
                            tweenPoint = surface.PointAt(tempTweenPoint.X, tempTweenPoint.Y);
                            TweenPoints.Add(tweenPoint);
                        }
                    }
                }

                else
                {
                    // On the linear path each tween blends the closest (u,v) of the two points: u
                    // 0.2 to 0.6 at factor 0.5 gives u 0.4. Factors outside 0..1 are not clamped
                    // here.
                    for (int i = 0; i < Points.Count - 1; i++)
                    {
                        for (int j = 0; j < Factors.Count; j++)
                        {                        
                            double tempU1 = 0.0;
                            double tempV1 = 0.0;
                            surface.ClosestPoint(Points[i], out tempU1, out tempV1);

                            double tempU2 = 0.0;
                            double tempV2 = 0.0;
                            surface.ClosestPoint(Points[i + 1], out tempU2, out tempV2);

                            double tempU = tempU1 + ((tempU2 - tempU1) * Factors[j]);
                            double tempV = tempV1 + ((tempV2 - tempV1) * Factors[j]);

                            tweenPoint = surface.PointAt(tempU, tempV);
                            TweenPoints.Add(tweenPoint);
                        }
                    } 
                }

                // The list is ordered by segment first. With three points and factors 0.25 and
                // 0.75, the order is segment 0 at 0.25, segment 0 at 0.75, segment 1 at 0.25, then
                // segment 1 at 0.75.
                DA.SetDataList(0, TweenPoints);
            }
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConPtsSrfIcon;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("fcdf7f2f-3d33-4e28-ae6c-6444eaec6fd3"); }
        }
        
        public override GHK.GH_Exposure Exposure
        {
            // Tertiary places the component in the third group of its panel.
            get { return GHK.GH_Exposure.tertiary; }
        }
    }
}
