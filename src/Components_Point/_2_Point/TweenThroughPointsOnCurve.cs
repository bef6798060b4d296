using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Linq;

namespace Braravel.Components.Components_Point._2_Point
{
    /// <summary>
    /// Creates a new tween between two points. This component also pulls points to a curve if they are
    /// off, so use at your own risk.
    /// </summary>
    public class TweenThroughPointsOnCurve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughPointsOnCurve class.
        /// </summary>
        public TweenThroughPointsOnCurve()
            : base("Tween Through Points On Curve", "TwnThruPtsCrv",
                "Tween through a set of points on a curve, if points are not on the curve they will be pulled to it.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter(
                "Points", "P", "Set of points on curve to tween through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween point on", GH_ParamAccess.item);
            pManager.AddNumberParameter(
                "Factor", "F", "Tween factor (0.0 = Point at P start, " +
                "1.0 = Point at P end), unless Normalized is False", GH_ParamAccess.list, 0.5);          

            pManager.AddBooleanParameter(
                "Normalized","N","If False, the rules for factor are (0.0 = Point at index 0, "+
                "Index number of last point = Point at last index)" + Environment.NewLine + Environment.NewLine +
                "The tween factor range from one point to the next point in the list is:" + Environment.NewLine +
                "Index number of a point = the point at that index, " +
                "Index number of the next point = the next point in the list, " +
                "factors between the point index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +

                "For instance:" + Environment.NewLine +
                "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.",
                GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized","E","If True, tween distribution is evaluated along the curve between the point extremes without considering the locations of the input point set",GH_ParamAccess.item,false);
            pManager.AddBooleanParameter("Weighted","W","If True, tween distribution is weighted by the input curves curvature",GH_ParamAccess.item,false);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on curve", GH_ParamAccess.list);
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

            // Normalized
            bool normalized = false;
            DA.GetData(3, ref normalized);

            bool equalized = false;
            DA.GetData(4, ref equalized);

            bool weighted = false;
            DA.GetData(5, ref weighted);
            // Verify input lists
            
            // New tween points
            var newPts = new List<Point3d?>();
            
            // With one point, nothing is computed and no output is set.
            if (basePts.Count == 0) { return; }
            if (basePts.Count == 1)
            {
                
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
                
            }

            else
            {
                // This is only a warning. Weighted evaluation still runs, using the raw parameter
                // of each trimmed piece.
                if ((baseCurve.IsLinear() || baseCurve.Degree == 1) & weighted)
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature.");
                }

                // Tween point container
                Point3d currPts = new Point3d();

                // Custom domain
                Interval crvDom = new Interval(0, 1);

                // Tween points
                
                // If the factor is NOT going to be evaluated along the normalized curve (in which case the point distribution is ignored) we are going to to the work of assigning
                // points to segments
                if (!equalized)
                {
                    // Rescale the tween factor to the full expected range if normalized is True. 
                    if (normalized)
                    {
                        // Normalized factors 0–1 are stretched to the index range 0 to count−1.
                        // Example: with 5 points, 0.5 becomes 2.0, which is the third point.
                        double oldMin = 0;
                        double oldMax = 1;
                        double newMin = 0;
                        double newMax = basePts.Count - 1;
                        for (int i = 0; i < tFactor.Count; i ++ )
                        {
                            tFactor[i] = newMin + (tFactor[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }
                    // Assign point combinations and factors to each point factor
                    List<int> baseIndices = new List<int>();
                    List<double> factorIndices = new List<double>();
                    for (int pt = 0; pt < tFactor.Count; pt++)
                    {
                        // Assign point combinations and factors to each reference point factor index
                        int currBaseIndex = 0;
                        double currFactor = 0;
                        // Each factor is split into a start index and a fraction within that pair.
                        // Example: 2.5 gives index 2 and fraction 0.5.
                        if (tFactor[pt] <= 0)
                        {
                            // 0.0 starts at index zero
                            currBaseIndex = 0;
                            currFactor = 0;
                        }

                        else if (tFactor[pt] >= (basePts.Count - 1))
                        {
                            // Factors at or beyond the last index use the end of the last segment
                            // (count of points-2 to stay within the index count)
                            currBaseIndex = basePts.Count - 2;
                            // With index count−2 and fraction 1, the last segment is evaluated at
                            // its end, so the result is the last point.
                            currFactor = 1;
                        }

                        else
                        {
                            currBaseIndex = (int)Math.Floor(tFactor[pt]);

                            // For factors between 0 and count−1, this is the fractional part,
                            // which always lies in 0–1.
                            currFactor = tFactor[pt] % 1;
                        }
                        // Add items to lists
                        baseIndices.Add(currBaseIndex);
                        factorIndices.Add(currFactor);
                    }
                    // This loop gives one output point per factor, unlike the consecutive
                    // component, which gives one per factor for every pair.
                    for (int pt = 0; pt < tFactor.Count; pt++)
                    {
                        // Orient curve
                        double basePar;
                        baseCurve.ClosestPoint(basePts[baseIndices[pt]], out basePar);
                        double toPar;
                        baseCurve.ClosestPoint(basePts[baseIndices[pt] + 1], out toPar);

                        if (basePar > toPar)
                        {
                            // Reverse changes baseCurve in place, and the new direction persists
                            // for later factors.
                            baseCurve.Reverse();
                        }

                        // The parameters are read again after any reversal, so Trim runs from the
                        // pair's first point towards its second.
                        double segPointA;
                        baseCurve.ClosestPoint(basePts[baseIndices[pt]], out segPointA);

                        double segPointB;
                        baseCurve.ClosestPoint(basePts[baseIndices[pt] + 1], out segPointB);

                        // Trim curve
                        Curve trimCurve = baseCurve.Trim(segPointA, segPointB);
                        if (trimCurve == null)
                        {
                            // Both points sit at the same curve parameter, so the tween is that point.
                            newPts.Add(baseCurve.PointAt(segPointA));
                            continue;
                        }

                        // FINALLY reparameterize the trim curve from 0-1
                        trimCurve.Domain = crvDom;

                        if (weighted)
                        {
                            // Weighted evaluation uses the raw parameter of the reparameterised
                            // piece, so spacing follows the parameterisation.
                            currPts = trimCurve.PointAt(factorIndices[pt]);
                        }
                        else
                        {
                            currPts = trimCurve.PointAtNormalizedLength(factorIndices[pt]);
                        }

                        // Add tween to output Point List
                        newPts.Add(currPts);
                    }
                }

                else
                {
                    // Change the factor range depending on wether we are looking for a tween factor 0-1 or 0 to 1 less than the count.
                    if (!normalized)
                    {
                        // Index factors are remapped into 0–1 across the whole span. Example: with
                        // 5 points, a factor of 2 becomes 0.5.
                        double oldMin = 0;
                        double oldMax = basePts.Count - 1;
                        double newMin = 0;
                        double newMax = 1;

                        for (int i = 0; i < tFactor.Count; i++)
                        {
                            tFactor[i] = newMin + (tFactor[i] - oldMin) * (newMax - newMin) / (oldMax - oldMin);
                        }
                    }

                    // Then we determine the order of the curve. Because we are getting the closest points we actually need to 
                    // do this with the base input (because we are evaluating from the CURVE LEFT to the RIGHT. But we are getting a remapped version of the closest points
                    // for the mapped curve!)
                    double basePt;
                    // Only the first two points decide the direction, so the curve is oriented
                    // from the first point towards the second.
                    baseCurve.ClosestPoint(basePts[0], out basePt);

                    double toPt;
                    baseCurve.ClosestPoint(basePts[1], out toPt);

                    if (basePt > toPt)
                    {
                        baseCurve.Reverse();
                    }
                    
                    // Now we can go back to normal procedures dropping the base curve to only
                    // encompass the extreme parameters of the base points insted of all the segments
                    // and then evaluating it through a Normalized factor to avoid too much manipulation
           

                    // Pull closest points to line
                    List<double> closestPoints = new List<double>();

                    // All points are projected so that the minimum and maximum parameters bound
                    // the trim, whatever order the points come in.
                    for (int pt = 0; pt < basePts.Count; pt ++ )
                    {
                        double closestPt;
                        baseCurve.ClosestPoint(basePts[pt], out closestPt);

                        closestPoints.Add(closestPt);
                    }

                    // Trim the base curve BY the extreme parameters. This should give us proper evaluation through the curve with the normalized values
                    Curve trimCrv = baseCurve.Trim(closestPoints.Min(), closestPoints.Max());
                    // After trimming, 0–1 covers only the stretch between the extreme points.
                    trimCrv.Domain = crvDom;

                    // Tween along the pt crv
                    for (int i=0; i<tFactor.Count; i ++)
                    {
                        // Weight evaluation to avoid angular deviations from point set
                        if (tFactor[i] <= 0)
                        {
                            // Out-of-range factors return the trimmed ends directly, which clamps
                            // them to the span.
                            currPts = trimCrv.PointAtStart;
                        }
                        else if (tFactor[i] >= 1)
                        {
                            currPts = trimCrv.PointAtEnd;
                        }

                        else
                        {
                            if (weighted)
                            {
                                // Weighted evaluation uses the raw parameter of the trimmed curve,
                                // so spacing follows the parameterisation instead of arc length.
                                currPts = trimCrv.PointAt(tFactor[i]);
                            }
                            else
                            {
                                currPts = trimCrv.PointAtNormalizedLength(tFactor[i]);
                            }
                        }

                        newPts.Add(currPts);
                    }
                }

                // There is one point per factor in both modes.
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
                return Properties.Resources.PfTwnThruPtsCrvIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("ec3a4ce1-7fb4-4cf1-a9bc-3cc2cc640191"); }
        }
    }
}
