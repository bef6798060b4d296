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
    public class TweenThroughPointsOnCurve_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenThroughPointsOnCurve class.
        /// </summary>
        public TweenThroughPointsOnCurve_OBSOLETE()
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
                "Factor", "F", "Tween factor (0.0 = Point at index 0, "+
                "Index number of last point = Point at last index)"+Environment.NewLine+Environment.NewLine+
                "The tween factor range from one point to the next point in the list is:"+Environment.NewLine+
                "Index number of a point = the point at that index, "+
                "Index number of the next point = the next point in the list, " +
                "numbers between the point index numbers will be the corresponding tweens."+Environment.NewLine+Environment.NewLine+

                "For instance:"+Environment.NewLine+
                "A tween factor of 2.5 will result in a tween point halfway between the point at index 2 and the point at index 3.",
                GH_ParamAccess.item, 0.5);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Tween", "T", "Resulting tween point on curve", GH_ParamAccess.item);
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
            double tFactor = 0;
            DA.GetData(2, ref tFactor);

            // Verify input lists
            if (basePts.Count == 0) { return; }
            if (basePts.Count == 1)
            {
                // With one point, no tween is computed and no output is set.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Points requires atleast two points. Tweens will be null in lists containing only one point.");
                
            }
            
  
           else
            {
                // Tween point container
                Point3d currPt = new Point3d();

                // Tween points
                int baseIndex = 0;
                // The factor is split into a segment start index and a fraction. Example: 2.5
                // gives index 2 and fraction 0.5. Values at or below 0 give the first point.
                // Values at or above count−1 use index count−2 with fraction 1, which is the last
                // point.
                double factor = 0;
                if (tFactor <= 0)
                {
                    baseIndex = 0;
                    factor = 0;
                }

                else if(tFactor >= (basePts.Count-1))
                {
                    baseIndex = basePts.Count - 2;
                    factor = 1;
                }

                else
                {
                    baseIndex = (int)Math.Floor(tFactor);

                    // For positive values, % 1 keeps only the fractional part.
                    factor = tFactor % 1;
                }

   
                // Every pass uses the same baseIndex pair, so currPt ends up holding that pair's
                // tween.
                for (int pt = 0; pt < basePts.Count - 1; pt ++ )
                    {               
                        // Orient curve
                        double basePar;
                        baseCurve.ClosestPoint(basePts[baseIndex],out basePar);
                        double toPar;
                        baseCurve.ClosestPoint(basePts[baseIndex + 1],out toPar);

                        if (basePar > toPar)
                        {
                            // Reverse works in place, so that topPar is below btmPar when the
                            // parameters are read again.
                            baseCurve.Reverse();
                        }

                        // Top point
                        double topPar;
                        // These parameters are read after any reversal, because reversing changes
                        // them.
                        baseCurve.ClosestPoint(basePts[baseIndex], out topPar);

                        // Bottom point
                        double btmPar;
                        baseCurve.ClosestPoint(basePts[baseIndex + 1], out btmPar);

                        // Trim curve
                        Curve trimCurve = baseCurve.Trim(topPar, btmPar);     

                        // Tween
                        Point3d tween = trimCurve == null ? baseCurve.PointAt(topPar) : trimCurve.PointAtNormalizedLength(factor);

                        currPt = tween;
                    }

                DA.SetData(0, currPt);
  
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
            // Hidden exposure keeps the component off the toolbar, while saved definitions can
            // still load it by its ID.
            get { return GH_Exposure.hidden; }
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
            get { return new Guid("c78a6105-c356-4f5d-b3bb-b490ead044e9"); }
        }
    }
}
