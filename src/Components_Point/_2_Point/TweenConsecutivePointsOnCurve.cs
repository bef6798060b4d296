using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Point._2_Point
{
    /// <summary>
    /// Creates a new tween between two points. This component also pulls points to a curve if they are
    /// off, so use at your own risk.
    /// </summary>
    public class TweenConsecutivePointsOnCurve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenConsecutivePointsOnCurve class.
        /// </summary>
        public TweenConsecutivePointsOnCurve()
            : base("Tween Consecutive Points On Curve", "TwnConPtsCrv",
                "Tween consecutively between a set of points on a curve, if points are not on the curve they will be pulled to it.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter(
                "Points", "P", "Set of points on curve to tween between", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween points on", GH_ParamAccess.item);
            pManager.AddNumberParameter(
                "Factor", "F", "Tween factor (0.0 = Point at P, " +
                "1.0 = Point at P +1)",
                GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Weighted", "W", "If True, tween distribution is weighted by the input curves curvature", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween points on curve", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Base point
            List<Point3d> basePts = new List<Point3d>();
            DA.GetDataList(0, basePts);

            // Curve parameters
            GH_Curve ghCurveBase = null;
            if (!DA.GetData(1, ref ghCurveBase) || !ghCurveBase.IsValid) return;

            Curve baseCurve = null;
            ghCurveBase.CastTo(out baseCurve);
            DA.GetData(1, ref baseCurve);

            // Tween factor
            List<double> tFactor = new List<double>();
            DA.GetDataList(2, tFactor);

            bool weighted = false;
            DA.GetData(3, ref weighted);
            // New tween points
            var newPts = new List<Point3d?>();
            
            // This is only a warning. Weighted evaluation still runs, using the raw parameter of
            // the trimmed piece.
            if ((baseCurve.IsLinear() || baseCurve.Degree == 1) & weighted)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature.");
            }

            Point3d currPts = new Point3d();

            // Every trimmed piece is reparameterised to 0–1, so a factor can be passed straight to
            // PointAt.
            Interval crvDom = new Interval(0, 1);

            

            // Verify input lists
            if (basePts.Count == 1)
            {
                // A single point has no pair. A null is added, but this branch never calls
                // SetDataList, so the output stays empty.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Consecutive Points requires atleast two points. Tweens will be null in lists containing only one point.");

                // Add null point to list
                newPts.Add(null);

            }


            else
            {
                // Tween points
                for (int pt = 0; pt < basePts.Count - 1; pt ++ )
                {
                    // Each factor gives one point for every consecutive pair, so the output holds
                    // (points − 1) × factors points, grouped pair by pair. Example: 4 points and 2
                    // factors give 6 points.
                    for (int t = 0; t < tFactor.Count; t ++ )
                    {
                        // Orient curve
                        double basePar;
                        baseCurve.ClosestPoint(basePts[pt], out basePar);
                        double toPar;
                        baseCurve.ClosestPoint(basePts[pt+1], out toPar);

                        if (basePar > toPar)
                        {
                            // Reverse changes baseCurve in place, and the new direction carries
                            // over into later iterations. Parameters read before this call are no
                            // longer valid afterwards.
                            baseCurve.Reverse();
                        }

                        // Trim curve

                        // Get the closet points to each base point. This number is used to trim the base curve to the proper 
                        // location. 
                        double segPointA;
                        // The parameters are read again after any reversal, so segPointA is below
                        // segPointB and Trim runs from the first point towards the second.
                        baseCurve.ClosestPoint(basePts[pt], out segPointA);

                        double segPointB;
                        baseCurve.ClosestPoint(basePts[pt + 1], out segPointB);
                        
                        // Duplicate and trim the base curve.
                        Curve trimCurve = baseCurve.Trim(segPointA, segPointB);
                        if (trimCurve == null)
                        {
                            // Both points sit at the same curve parameter, so the tween is that point.
                            newPts.Add(baseCurve.PointAt(segPointA));
                            continue;
                        }

                        // FINALLY reparameterize the trim curve from 0-1 so we can pull points from it. 
                        trimCurve.Domain = crvDom;

                        // Evaluate intersect using factor FROM the paramterized domain.
                        if (weighted)
                        {
                            // The weighted path evaluates by parameter, so spacing follows the
                            // parameterisation rather than arc length. The factor is not clamped
                            // on this path.
                            currPts = trimCurve.PointAt(tFactor[t]);
                        }

                        else
                        {
                            // The unweighted path clamps the factor to 0–1. The clamped value is
                            // written back into tFactor, so it stays clamped for every later pair.
                            if (tFactor[t] < 0)
                            {
                                tFactor[t] = 0;
                            }

                            else if (tFactor[t] > 1)
                            {
                                tFactor[t] = 1;
                            }

                            // The factor is a fraction of the trimmed piece's arc length: 0.5 is
                            // its midpoint by length.
                            currPts = trimCurve.PointAtNormalizedLength(tFactor[t]);
                        }
                        
                        // Add tween to output Point List
                        newPts.Add(currPts);
                    }
                }

                DA.SetDataList(0, newPts);
  
            }
        }
   

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnConPtsCrvIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("fe180741-9480-49e4-af95-5f86ce4777ac"); }
        }
    }
}
