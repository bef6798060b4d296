/*
 * Returns one point on a surface at a position given by a single factor, read as a fractional
 * index along the list of input points. The whole part of the factor picks the segment from point
 * k to point k+1, and the fractional part picks the position within that segment. Points are
 * pulled to their closest (u,v) surface parameters. The position is then either blended linearly
 * in (u,v) or taken along a degree-3 curve fitted through all the (u,v) points, and the surface
 * maps the result back to 3D.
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
    public class TweenThroughPointsOnSurface_OBSOLETE : GHK.GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public TweenThroughPointsOnSurface_OBSOLETE()
            : base("Tween Through Points On Surface", "TwnThruPtsSrf",
                @"Tween through a set of points on a surface, if points are not on the surface they will be pulled to it.",
                @"Braravel", @"Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GHK.GH_Component.GH_InputParamManager pManager)
        { 
		    pManager.AddPointParameter("Points", "P", @"Set of points on surface to tween between", GHK.GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", @"Surface to tween point on", GHK.GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", @"Tween factor (0.0 = Point at index 0, Index number of last point = Point at last index)" + 
                                        Environment.NewLine + Environment.NewLine +
                                        @"The tween factor range from one point to the next point in the list is:" + Environment.NewLine +
                                        @"Index number of a point = the point at that index, " +
                                        @"Index number of the next point = the next point in the list, " +
                                        @"numbers between the point index numbers will be the corresponding tweens." +
                                        Environment.NewLine + Environment.NewLine +
                                        @"For instance:" + Environment.NewLine +
                                        @"A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.", 
                                        GHK.GH_ParamAccess.item, 0.5);
            // Types 1 to 3 index the knot styles built in SolveInstance. Values outside 0..3 fall
            // back to 0.
            pManager.AddIntegerParameter("Interpolation Type", "I", @"0 = Linear" + Environment.NewLine +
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
            // Item access gives one tween point per solution.
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on surface", GHK.GH_ParamAccess.item);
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

            double Factor = 0.0;
            DA.GetData(2, ref Factor);

            int Interpolation = 0;
            DA.GetData(3, ref Interpolation);

            // With no points the solve ends and no output is assigned.
            if (Points.Count == 0) { return; }
            // One point gives no segment, so only an error is recorded and no output is set.
            if (Points.Count == 1)
            {
                AddRuntimeMessage(GHK.GH_RuntimeMessageLevel.Error, @"Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
            }

            else 
            {
                if (Interpolation < 0 || Interpolation > 3)
                {
                    AddRuntimeMessage(GHK.GH_RuntimeMessageLevel.Warning, @"Valid interpolation values are 0,1,2,3. Linear interpolation will be used because the current interpolation value is not in this range.");
                    Interpolation = 0;
                }
                            
                RH.Point3d tweenPoint = new RH.Point3d();

                int tempIntFactor = 0;
                double tweenFactor = 0.0;

                // Factor is clamped to the span of the list. At or below 0 it is the first point,
                // and at or beyond Count - 1 it is the end of the last segment. With 4 points,
                // factor 5 gives segment 2 at 1.0 and factor -1 gives segment 0 at 0.0.
                if (Factor <= 0.0)
                {
                    tempIntFactor = 0;
                    tweenFactor = 0.0;
                }
                else if (Factor >= Points.Count - 1)
                {
                    tempIntFactor = Points.Count - 2;
                    tweenFactor = 1.0;
                }
                else
                {
                    // Inside the range, the integer part is the segment index and the remainder is
                    // the local position: 1.75 gives segment 1 at 0.75.
                    tempIntFactor = (int)Math.Floor(Factor);
                    tweenFactor = Factor % 1.0;
                }

                // Fewer than three points also take the linear blend, whatever the interpolation
                // type.
                if (Interpolation == 0 || Points.Count < 3)
                {
                    double tempU1 = 0.0;
                    double tempV1 = 0.0;
                    surface.ClosestPoint(Points[tempIntFactor], out tempU1, out tempV1);

                    double tempU2 = 0.0;
                    double tempV2 = 0.0;
                    surface.ClosestPoint(Points[tempIntFactor + 1], out tempU2, out tempV2);

                    // Blends between the two closest (u,v) pairs: u 0.1 to 0.5 at 0.25 gives u
                    // 0.2. PointAt reads the surface's own domain, as ClosestPoint does.
                    double tempU = tempU1 + ((tempU2 - tempU1) * tweenFactor);
                    double tempV = tempV1 + ((tempV2 - tempV1) * tweenFactor);

                    tweenPoint = surface.PointAt(tempU, tempV);
                }

                else
                {
                    // The order matches interpolation types 1, 2 and 3, read with Interpolation -
                    // 1.
                    List<RH.CurveKnotStyle> knotStyle = new List<RH.CurveKnotStyle>();
                    RH.CurveKnotStyle chord = RH.CurveKnotStyle.Chord;
                    RH.CurveKnotStyle sqrt = RH.CurveKnotStyle.ChordSquareRoot;
                    RH.CurveKnotStyle uni = RH.CurveKnotStyle.Uniform;
                    knotStyle.Add(chord);
                    knotStyle.Add(sqrt);
                    knotStyle.Add(uni);

                    List<RH.Point3d> uvPoints = new List<RH.Point3d>();

                    for (int i = 0; i < Points.Count; i++)
                    {
                        double tempU = 0.0;
                        double tempV = 0.0;
                        surface.ClosestPoint(Points[i], out tempU, out tempV);

                        // The (u,v) pair is stored as X and Y with Z set to 0, so the curve is
                        // fitted in parameter space.
                        RH.Point3d tempPoint = new RH.Point3d(tempU, tempV, 0.0);
                        uvPoints.Add(tempPoint);
                    }

                    // Degree is fixed at 3 in this component.
                    RH.Curve tempCrv = RH.Curve.CreateInterpolatedCurve(uvPoints, 3, knotStyle[Interpolation - 1]);

                    // Splitting at each interior point's curve parameter yields one segment per
                    // point pair, so segment k runs from point k to point k+1, which matches
                    // tempIntFactor.
                    List<double> pointParams = new List<double>();
                    for (int i = 1; i < uvPoints.Count - 1; i++)
                    {
                        double tempParam = 0.0;
                        tempCrv.ClosestPoint(uvPoints[i], out tempParam);
                        pointParams.Add(tempParam);
                    }

                    RH.Curve[] crvSegments = tempCrv.Split(pointParams);
                    RH.Interval segmentDomain = new RH.Interval(0.0, 1.0);
                    // The chosen segment is set to 0..1, and the position is taken as a fraction
                    // of its arc length, so 0.5 is halfway along it.
                    crvSegments[tempIntFactor].Domain = segmentDomain;
                    RH.Point3d CurvePoint = crvSegments[tempIntFactor].PointAtNormalizedLength(tweenFactor);
                    // X and Y of the curve point are (u,v), which the surface maps back to 3D.
                    tweenPoint = surface.PointAt(CurvePoint.X, CurvePoint.Y);
                }
                            
                DA.SetData(0, tweenPoint);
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
                return Braravel.Properties.Resources.PfTwnThruPtsSrfIcon;
            }
        }

        /// <summary>
        /// Each component must have a unique Guid to identify it. 
        /// It is vital this Guid doesn't change otherwise old ghx files 
        /// that use the old ID will partially fail during loading.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("394d9769-5223-4720-b59b-d7423880ad28"); }
        }
        
        public override GHK.GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar while documents that use its Guid still
            // load.
            get { return GHK.GH_Exposure.hidden; }
        }
    }
}
