/*
 * Linearly interpolates between each neighbouring pair of input intervals, once per factor, and
 * outputs every result in one flat list. SolveInstance reads the interval list, the factor list
 * and the loopback flag. It optionally appends the first interval so the sequence closes, then
 * splits each interval into its start and end values. Finally it blends start with start and end
 * with end for every pair and factor. Output is ordered by pair, then by factor: all factors for
 * pair 0 to 1 come first, then all factors for pair 1 to 2, and so on.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Domain._2_Domain
{
    public class TweenConsecutiveDomains : GH_Component
    {
        public TweenConsecutiveDomains() : base("Tween Consecutive Domains", "TwnConDoms", "Tween consecutively between a set of domains.", "Braravel", "Domain") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains to tween between", GH_ParamAccess.list);
            // The factor list defaults to 0.5, so an unconnected input gives one midpoint per
            // pair. Factors are never clamped, so values outside 0 to 1 extrapolate beyond the
            // pair.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Domain at I, 1.0 = Domain at I +1)", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Tween", "T", "Resulting tween domains", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> intervals = new List<Interval>();
            List<double> factors = new List<double>();
            bool loopback = false;

            DA.GetDataList(0, intervals);
            DA.GetDataList(1, factors);
            DA.GetData(2, ref loopback);

            List<Interval?> tweens = new List<Interval?>();

            // A single interval has no pair to blend. The method returns before SetDataList, so
            // the output gets no data for this solve.
            if (intervals.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Consecutive Domains requires atleast two domains. Tweens will be null in lists containing only one domain.");
                tweens.Add(null);
                return;
            }

            // Appending a copy of the first interval adds one extra pair, from last to first. With
            // three intervals the pair loop then sees four entries and yields three pairs instead
            // of two.
            if (loopback)
            {
                intervals.Add(intervals[0]);
            }

            List<double> intervalMins = new List<double>();
            List<double> intervalMaxs = new List<double>();

            for (int i= 0; i < intervals.Count; i++)
            {
                double intervalMin = intervals[i].T0;
                double intervalMax = intervals[i].T1;
                intervalMins.Add(intervalMin);
                intervalMaxs.Add(intervalMax);
            }

            // i stops at Count - 2, so i + 1 is always a valid index. Example: starts 0 and 10,
            // ends 4 and 20, factor 0.25 give 0 + 10*0.25 = 2.5 and 4 + 16*0.25 = 8, so the
            // interval from 2.5 to 8.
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

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        /// <summary>
        /// Grasshopper identifies this component type in saved definitions by this value. It must
        /// stay unique within the plugin and must stay fixed for documents that already contain the
        /// component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Change GUID to avoid overwriting.
            get { return new Guid("4791a6a6-d4c4-4ed6-8b41-27fde3bf1905"); }
        }
    }
}
