using System;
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
    public class TweenTwoPointsOnCurve : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the TweenTwoPointsOnCurve class.
        /// </summary>
        public TweenTwoPointsOnCurve()
            : base("Tween Two Points On Curve", "Twn2PtsCrv",
                "Tween between two points on a curve, if points are not on the curve they will be pulled to it.",
                "Braravel", "Point")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point A", "A", "Point on curve to tween from", GH_ParamAccess.item);
            pManager.AddPointParameter("Point B", "B", "Point on curve to tween to", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve", "C", "Curve to tween point on", GH_ParamAccess.item);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Point A, 1.0 = Point B)", GH_ParamAccess.item, 0.5);
            pManager.AddBooleanParameter("Weighted","W","If True, tween distribution is weighted by the input curves curvature",GH_ParamAccess.item,false);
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
            // Point A
            Point3d pointA = new Point3d();
            // If an input is not connected, its point stays at the default Point3d, which is the
            // origin.
            DA.GetData(0,ref pointA);

            // Point B
            Point3d pointB = new Point3d();
            DA.GetData(1,ref pointB);

            // Curve parameters
            GH_Curve ghBaseCurve = null;
            if (!DA.GetData(2,ref ghBaseCurve) || !ghBaseCurve.IsValid) return;
                               
            Curve baseCurve = null;
            ghBaseCurve.CastTo(out baseCurve);
            DA.GetData(2, ref baseCurve);

            // Tween factor
            double tFactor = 0;
            DA.GetData(3, ref tFactor);

            // Weighted
            bool weighted = false;
            DA.GetData(4, ref weighted);

            // Initialize tween to overwrite with a subsequent project of each point list list
            Point3d tween = new Point3d();

            // This is only a warning. Weighted evaluation still runs below.
            if ((baseCurve.IsLinear() || baseCurve.Degree == 1) & weighted)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Linear and degree 1 curves cannot be weighted, weighted distribution requires a curve with curvature.");
            }

            // Orient curve
            double basePar;
            baseCurve.ClosestPoint(pointA, out basePar);
            double toPar;
            baseCurve.ClosestPoint(pointB, out toPar);

            if (basePar > toPar)
            {
                // Reverse changes baseCurve in place, so that A's parameter is below B's when they
                // are read again.
                baseCurve.Reverse();
            }

            // Trim curve
            double segPointA;
            // The parameters are read again after any reversal, because reversing changes them.
            baseCurve.ClosestPoint(pointA, out segPointA);

            double segPointB;
            baseCurve.ClosestPoint(pointB, out segPointB);

            Curve trimCurve = baseCurve.Trim(segPointA, segPointB);
            if (trimCurve == null)
            {
                // Both points sit at the same curve parameter, so the tween is that point.
                DA.SetData(0, baseCurve.PointAt(segPointA));
                return;
            }

            // Reparameterized the trim curve range
            Interval crvDom = new Interval(0, 1);

            // The piece is reparameterised so that factor 0 is point A and factor 1 is point B.
            trimCurve.Domain = crvDom;

            // Tween points
            if (weighted)
            {
                // Weighted evaluation uses the raw parameter, so spacing follows the
                // parameterisation. The factor is not clamped here.
                tween = trimCurve.PointAt(tFactor);

            }

            else
            {
                // The factor is a fraction of the trimmed arc length: 0.5 is the midpoint by
                // length between A and B.
                tween = trimCurve.PointAtNormalizedLength(tFactor);

            }

                        DA.SetData(0,tween);          
       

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
                return Properties.Resources.PfTwn2PtsCrvIcon;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("a674a82a-d791-424b-8c5d-acd3dc1cee43"); }
        }
    }
}
