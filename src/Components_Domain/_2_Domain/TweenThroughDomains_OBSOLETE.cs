/*
 * Samples one interval per factor along the whole ordered list of input intervals, treating the
 * list as a piecewise-linear path. With Normalized on, factors from 0 to 1 are first rescaled to 0
 * to Count - 1. The integer part of a factor then picks a segment and the fractional part blends
 * within it. With Equalized on, segment boundaries are ignored. Each factor instead maps linearly
 * from the smallest to the largest start value and, separately, from the smallest to the largest
 * end value. Both branches clamp, so every output end stays within the range spanned by the
 * matching input ends.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Domain._2_Domain
{
    public class TweenThroughDomains_OBSOLETE : GH_Component
    {
        public TweenThroughDomains_OBSOLETE() : base("Tween Through Domains", "TwnThruDoms", "Tween through a set of domains.", "Braravel", "Domain") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Domain at I start, 1.0 = Domain at I end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            // When Normalized is off, factors are read directly as list positions: 0 is the first
            // interval and Count - 1 is the last.
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Domain at index 0, Index number of last domain = Domain at last index)" + Environment.NewLine + Environment.NewLine +

                "The tween factor range from one domain to the next domain in the list is:" + Environment.NewLine +

                "Index number of a domain = the domain at that index, Index number of the next domain = the next domain in the list, factors between the domain index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +

                "For instance:" + Environment.NewLine +

                "A tween factor of 2.5 will result in a tween domain halfway between the domain at index 2 and the domain at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated between the extremes of the input domain set without considering the locations of the input domain set", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Tween", "T", "Resulting tween domain", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> intervals = new List<Interval>();
            List<double> factors = new List<double>();
            bool normalized = false;
            bool equalized = false;

            DA.GetDataList(0, intervals);
            DA.GetDataList(1, factors);
            DA.GetData(2, ref normalized);
            DA.GetData(3, ref equalized);

            List<Interval?> tweens = new List<Interval?>();

            // A single interval cannot form a segment. The method returns before SetDataList, so
            // this solve leaves the output without data.
            if (intervals.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Domains requires atleast two domains. Tweens will be null in lists containing only one domain.");
                return;
            }

            Interval tween = new Interval();
            double tweenMin = 0.0;
            double tweenMax = 0.0;


            // Starts and ends go into parallel lists, so both branches can interpolate and take
            // minimums and maximums for each end on its own.
            List<double> intervalMins = new List<double>();
            List<double> intervalMaxs = new List<double>();

            for (int i = 0; i < intervals.Count; i++)
            {
                double intervalMin = intervals[i].T0;
                double intervalMax = intervals[i].T1;
                intervalMins.Add(intervalMin);
                intervalMaxs.Add(intervalMax);
            }

            // This branch maps each factor in place from 0..1 onto 0..Count - 1. With four
            // intervals, 0.5 becomes 1.5, which the segment search reads as halfway between index
            // 1 and index 2. Both later branches read the rescaled values.
            if (normalized)
            {
                double existingRangeMin = 0.0;
                double existingRangeMax = 1.0;
                double newRangeMin = 0.0;
                double newRangeMax = intervals.Count - 1;

                for (int i = 0; i < factors.Count; i++)
                {
                    factors[i] = newRangeMin + (factors[i] - existingRangeMin) * (newRangeMax - newRangeMin) / (existingRangeMax - existingRangeMin);
                }
            }

            if (equalized == false)
            {
                for (int i = 0; i < factors.Count; i++)
                {
                    int intervalAIndex = 0;
                    double reducedFactor = 0.0;

                    // Factors at or below zero pin to the first interval. Factors at or past the
                    // last index pin to the last interval by taking the final segment at blend 1.
                    // Both cases keep intervalAIndex + 1 inside the list.
                    if (factors[i] <= 0.0)
                    {
                        intervalAIndex = 0;
                        reducedFactor = 0.0;
                    }

                    else if (factors[i] >= intervals.Count - 1)
                    {
                        intervalAIndex = intervals.Count -2;
                        reducedFactor = 1.0;
                    }

                    else
                    {
                        // Floor gives the segment's starting index and % 1.0 gives the fraction
                        // inside it; for 2.5 that is index 2 with blend 0.5. Only positive values
                        // below Count - 1 reach this point, so the remainder is never negative.
                        intervalAIndex = (int)Math.Floor(factors[i]);
                        reducedFactor = factors[i] % 1.0;
                    }

                    // Start and end blend with the same fraction between the two intervals that
                    // bound the segment.
                    double middleMinProc = (intervalMins[intervalAIndex + 1] - intervalMins[intervalAIndex]) * reducedFactor;
                    tweenMin = intervalMins[intervalAIndex] + middleMinProc;

                    double middleMaxProc = (intervalMaxs[intervalAIndex + 1] - intervalMaxs[intervalAIndex]) * reducedFactor;
                    tweenMax = intervalMaxs[intervalAIndex] + middleMaxProc;

                    tween = new Interval(tweenMin, tweenMax);

                    tweens.Add(tween);
                }
            }


            //if equalized
            else
            {
                // The mapping divides by Count - 1, so factors are read on the same 0..Count - 1
                // scale as the segment branch, and normalization still applies first. Example:
                // starts 0, 10, 20 and ends 10, 30, 40 with a factor of 1 give 0 + 1*20/2 = 10 and
                // 10 + 1*30/2 = 25.
                double existingRangeMin = 0.0;
                double existingRangeMax = intervals.Count - 1;

                double newMin = intervalMins.Min();
                double newMax = intervalMins.Max();
                double oppositeMin = intervalMaxs.Min();
                double oppositeMax = intervalMaxs.Max();


                for (int i = 0; i < factors.Count; i++)
                {
                    tweenMin = newMin + (factors[i] - existingRangeMin) * (newMax - newMin) / (existingRangeMax - existingRangeMin);
                    tweenMax = oppositeMin + (factors[i] - existingRangeMin) * (oppositeMax - oppositeMin) / (existingRangeMax - existingRangeMin);

                    // Each end is clamped to the range of its own input column, so factors below 0
                    // or above Count - 1 stop at the extremes instead of extrapolating.
                    if (tweenMin < intervalMins.Min())
                    {
                        tweenMin = intervalMins.Min();
                    }

                    if (tweenMin > intervalMins.Max())
                    {
                        tweenMin = intervalMins.Max();
                    }

                    if (tweenMax < intervalMaxs.Min())
                    {
                        tweenMax = intervalMaxs.Min();
                    }

                    if (tweenMax > intervalMaxs.Max())
                    {
                        tweenMax = intervalMaxs.Max();
                    }

                    tween = new Interval(tweenMin, tweenMax);

                    tweens.Add(tween);
                }
            }
            
            DA.SetDataList(0, tweens);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruDomsIcon;
            }
        }

        public override GH_Exposure Exposure =>
        GH_Exposure.hidden;

        public override Guid ComponentGuid
        {
            // Change GUID to avoid overwriting.
            get { return new Guid("a97269f8-da64-4be4-bfb3-8a6d9f96c761"); }
        }
    }
}
