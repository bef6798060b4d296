/*
 * Interpolates between each neighbouring pair of input intervals at every given factor and outputs
 * the results as one flat list, ordered by pair and then by factor. SolveInstance splits every
 * interval into a list of starts and a list of ends. It then blends start with start and end with
 * end, so each end of a result moves independently of the other. Nothing wraps from the last
 * interval back to the first, so n intervals give n - 1 pairs.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Domain._2_Domain
{
    public class TweenConsecutiveDomains_OBSOLETE : GH_Component
    {
        public TweenConsecutiveDomains_OBSOLETE() : base("Tween Consecutive Domains", "TwnConDoms", "Tween consecutively between a set of domains.", "Braravel", "Domain") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains to tween between", GH_ParamAccess.list);
            // The factor list defaults to 0.5. Factors are not clamped, so a value such as 1.5
            // extrapolates past the second interval of each pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Domain at I, 1.0 = Domain at I +1)", GH_ParamAccess.list, 0.5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Tween", "T", "Resulting tween domains", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> intervals = new List<Interval>();
            List<double> factors = new List<double>();

            DA.GetDataList(0, intervals);
            DA.GetDataList(1, factors);

            List<Interval?> tweens = new List<Interval?>();

            // With only one interval there is no pair. The method returns before SetDataList, so
            // this solve leaves the output without data.
            if (intervals.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Consecutive Domains requires atleast two domains. Tweens will be null in lists containing only one domain.");
                tweens.Add(null);
                return;
            }

            List<double> intervalMins = new List<double>();
            List<double> intervalMaxs = new List<double>();

            // Starts and ends go into separate parallel lists, so index i in both lists always
            // refers to the same input interval.
            for (int i= 0; i < intervals.Count; i++)
            {
                double intervalMin = intervals[i].T0;
                double intervalMax = intervals[i].T1;
                intervalMins.Add(intervalMin);
                intervalMaxs.Add(intervalMax);
            }

            // i stops at Count - 2, so i + 1 stays in range. Example: starts 5 and 15, ends 10 and
            // 30, factor 0.5 give 5 + 10*0.5 = 10 and 10 + 20*0.5 = 20, so the interval from 10 to
            // 20.
            for (int i= 0; i < intervals.Count - 1; i++)
            {
                for (int j =0; j < factors.Count; j++)
                {
                    double middleMinProc = (intervalMins[i + 1] - intervalMins[i]) * factors[j] ;
                    double tweenMin = intervalMins[i] + middleMinProc;

                    double middleMaxProc = (intervalMaxs[i + 1] - intervalMaxs[i]) * factors[j];
                    double tweenMax = intervalMaxs[i] + middleMaxProc;

                    Interval tween = new Interval(tweenMin, tweenMax);

                    tweens.Add(tween);
                }
            }

            DA.SetDataList(0, tweens);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnConDomsIcon;
            }
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar. Placed instances are still matched
        /// through ComponentGuid.
        /// </summary>
        public override GH_Exposure Exposure =>
            GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            // Change GUID to avoid overwriting.
            get { return new Guid("f835ddea-34ab-4241-b7e5-f04ed36dabe1"); }
        }
    }
}
