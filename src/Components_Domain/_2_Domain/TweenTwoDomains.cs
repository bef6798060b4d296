/*
 * Interpolates between two intervals. Each endpoint of Domain A moves toward the matching endpoint
 * of Domain B by the factor, and the two results form the output interval.
 */
using System;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Domain._2_Domain
{
    /// <summary>
    /// Defines the <see cref="TweenTwoDomains" />.
    /// </summary>
    public class TweenTwoDomains : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TweenTwoDomains"/> class.
        /// </summary>
        public TweenTwoDomains()
          : base("Tween Two Domains", "Twn2Doms", "Tween between two domains.", "Braravel", "Domain") { }
        /// <summary>
        /// The RegisterInputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_InputParamManager"/>.</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain A", "A", "Domain to tween from", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain B", "B", "Domain to tween to", GH_ParamAccess.item);
            // The 0.5 default returns the halfway blend when Factor is left unconnected.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Domain A, 1.0 = Domain B)", GH_ParamAccess.item, 0.5);
        }
        /// <summary>
        /// The RegisterOutputParams.
        /// </summary>
        /// <param name="pManager">The pManager<see cref="GH_OutputParamManager"/>.</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Tween", "T", "Resulting tween domain", GH_ParamAccess.item);
        }
        /// <summary>
        /// The SolveInstance.
        /// </summary>
        /// <param name="DA">The DA<see cref="IGH_DataAccess"/>.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Interval doma = new Interval();
            DA.GetData(0, ref doma);
            Interval domb = new Interval();
            DA.GetData(1, ref domb);
            double factor = 0.0;
            DA.GetData(2, ref factor);

            double a_0 = doma.T0;
            double a_1 = doma.T1;
            double b_0 = domb.T0;
            double b_1 = domb.T1;
            // Start and end are blended separately. With A = [0,10], B = [20,40] and factor 0.25,
            // the start is 0 + (20 - 0) * 0.25 = 5 and the end is 10 + (40 - 10) * 0.25 = 17.5,
            // giving [5, 17.5].
            double twn0 = (b_0 - a_0) * factor;
            double twnfactor0 = a_0 + twn0;
            // The factor is not clamped, so values outside 0..1 extrapolate: factor 2 with the
            // same domains gives [40, 70]. Endpoints are never reordered, so a blend whose start
            // ends up past its end is returned that way.
            double twn1 = (b_1 - a_1) * factor;
            double twnfactor1 = a_1 + twn1;

            // The interval is built directly from the two blended endpoints in the order computed.
            Interval result = new Interval(twnfactor0, twnfactor1);
            DA.SetData(0, result);
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwn2DomsIcon;
            }
        }
        /// <summary>
        /// Gets the Exposure.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }
        /// <summary>
        /// Gets the ComponentGuid.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("994607f2-ba8b-4c98-9296-6b49d9b86b05");
            }
        }
    }
}
