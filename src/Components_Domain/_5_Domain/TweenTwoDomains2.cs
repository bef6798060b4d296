/*
 * Blends two-dimensional domain A toward domain B, using one factor for the u direction and
 * another for v. SolveInstance unpacks both domains into their eight start and end values. It then
 * interpolates each start with the matching start and each end with the matching end, and builds
 * one domain from the four results.
 */
using System;
using Grasshopper.Kernel;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Domain._5_Domain
{
    public class TweenTwoDomains2 : GH_Component
    {
        public TweenTwoDomains2() : base("Tween Two Domains\u00B2", "Twn2Doms\u00B2", "Tween between two domain\u00B2s.", "Braravel", "Domain") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain\u00B2 A", "A", "Domain\u00B2 to tween from", GH_ParamAccess.item);
            pManager.AddInterval2DParameter("Domain\u00B2 B", "B", "Domain\u00B2 to tween to", GH_ParamAccess.item);
            // Both factors default to 0.5, so with no factors connected the result is the midway
            // domain in both directions.
            pManager.AddNumberParameter("Factor U", "uF", "Tween factor {u} (0.0 = Domain\u00B2 {u} A, 1.0 = Domain\u00B2 {u} B)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Factor V", "vF", "Tween factor {v} (0.0 = Domain\u00B2 {v} A, 1.0 = Domain\u00B2 {v} B)", GH_ParamAccess.item, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Tween", "T", "Resulting tween domain\u00B2", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            UVInterval a = new UVInterval();
            UVInterval b = new UVInterval();
            double uFactor = 0.0;
            double vFactor = 0.0;

            DA.GetData(0, ref a);
            DA.GetData(1, ref b);
            DA.GetData(2, ref uFactor);
            DA.GetData(3, ref vFactor);

            double aUMin = a.U0;
            double aUMax = a.U1;
            double aVMin = a.V0;
            double aVMax = a.V1;
            double bUMin = b.U0;
            double bUMax = b.U1;
            double bVMin = b.V0;
            double bVMax = b.V1;

            // Each value is computed as a + (b - a) * factor. A factor of 0 returns A's value, 1
            // returns B's, and nothing clamps values outside that range. Example: A u 0..10, B u
            // 20..40 and a u factor of 0.5 give 0 + 20*0.5 = 10 and 10 + 30*0.5 = 25.
            double middleUMinProc = (bUMin - aUMin) * uFactor;
            double tweenUMin = aUMin + middleUMinProc;
            double middleUMaxProc = (bUMax - aUMax) * uFactor;
            double tweenUMax = aUMax + middleUMaxProc;
            // The v values use only vFactor, so the two directions can be blended by different
            // amounts.
            double middleVMinProc = (bVMin - aVMin) * vFactor;
            double tweenVMin = aVMin + middleVMinProc;
            double middleVMaxProc = (bVMax - aVMax) * vFactor;
            double tweenVMax = aVMax + middleVMaxProc;

            // The u and v results are first rebuilt as one-dimensional intervals, because
            // UVInterval is constructed from a u interval and a v interval.
            Interval tweenUInterval = new Interval(tweenUMin, tweenUMax);
            Interval tweenVInterval = new Interval(tweenVMin, tweenVMax);
            UVInterval tween2d = new UVInterval(tweenUInterval, tweenVInterval);

            DA.SetData(0, tween2d);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwn2Doms2Icon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        /// <summary>
        /// Grasshopper matches saved instances to this component type by this value, so it must
        /// stay fixed and unique within the plugin.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Change GUID to avoid overwriting.
            get { return new Guid("6556fcfa-b9ff-4222-889a-496a44338afc"); }
        }
    }
}
