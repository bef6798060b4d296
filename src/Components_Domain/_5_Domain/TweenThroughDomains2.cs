/*
 * Samples two-dimensional domains along an ordered list of them, using separate factor lists for
 * the u and v directions. SolveInstance optionally appends the first domain to close the path and
 * pads the shorter factor list by repeating its last value. It splits every domain into four start
 * and end lists and optionally rescales factors into index space. It then either blends within the
 * segment each factor selects, or maps across the overall extremes. u and v are handled
 * independently, so one output can combine a u range from one segment with a v range from another.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Braravel.Components.Components_Domain._5_Domain
{
    public class TweenThroughDomains2 : GH_Component
    {
        public TweenThroughDomains2() : base("Tween Through Domains\u00B2", "TwnThruDoms\u00B2", "Tween through a set of domain\u00B2s.", "Braravel", "Domain") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain\u00B2s", "I\u00B2", "Set of domain\u00B2s to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor U", "uF", "Tween factor {u} (0.0 = Domain\u00B2 {u} at start, 1.0 = Domain\u00B2 {u} at end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddNumberParameter("Factor V", "vF", "Tween factor {v} (0.0 = Domain\u00B2 {v} at start, 1.0 = Domain\u00B2 {v} at end), unless Normalized is False", GH_ParamAccess.list, 0.5);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Domain\u00B2 {u}{v} at index 0, Index number of last domain\u00B2 {u}{v} = Domain\u00B2 {u}{v} at last index)" + Environment.NewLine + Environment.NewLine +

                "The tween factor range from one domain\u00B2 {u}{v} to the next domain\u00B2 {u}{v} in the list is:" + Environment.NewLine +

                "Index number of a domain\u00B2 {u}{v} = the domain\u00B2 {u}{v} at that index, Index number of the next domain\u00B2 {u}{v} = the next domain\u00B2 {u}{v} in the list, factors between the domain\u00B2 {u}{v} index numbers will be the corresponding tweens." + Environment.NewLine + Environment.NewLine +

                "For instance:" + Environment.NewLine +

                "A tween factor of 2.5 will result in a tween domain\u00B2 {u}{v} halfway between the domain\u00B2 {u}{v} at index 2 and the domain\u00B2 {u}{v} at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated between the extremes of the input domain\u00B2 set without considering the locations of the input domain\u00B2 set", GH_ParamAccess.item, false);
            // With Normalized off, factors are list positions, so closing the loop adds one to the
            // largest meaningful factor.
            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Tween", "T", "Resulting tween domain\u00B2", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<UVInterval> interval2ds = new List<UVInterval>();
            List<double> uFactors = new List<double>();
            List<double> vFactors = new List<double>();
            bool normalized = false;
            bool equalized = false;
            bool loopback = false;

            DA.GetDataList(0, interval2ds);
            DA.GetDataList(1, uFactors);
            DA.GetDataList(2, vFactors);
            DA.GetData(3, ref normalized);
            DA.GetData(4, ref equalized);
            DA.GetData(5, ref loopback);

            List<UVInterval?> tweens2d = new List<UVInterval?>();

            // A single domain cannot form a segment. The method returns before SetDataList, so
            // this solve leaves the output without data.
            if (interval2ds.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Tween Through Domains\u00B2 requires atleast two domain\u00B2s. Tweens will be null in lists containing only one domain\u00B2.");
                return;
            }

            // The copy of the first domain is added before normalization, so Count - 1 grows by
            // one and a normalized factor of 1 lands on the copy. With three domains, factor 1
            // becomes 3 instead of 2.
            if (loopback)
            {
                interval2ds.Add(interval2ds[0]);
            }

            int uFNrC = uFactors.Count;
            int vFNrC = vFactors.Count;
            // The shorter factor list is padded by repeating its last value, so both lists can be
            // read with the same index. Example: three u factors and one v factor give three v
            // factors, all equal to the first. uFNrC and vFNrC keep the counts from before
            // padding.
            double lengthDiff = Math.Abs(uFNrC - vFNrC);

            if (uFNrC > vFNrC)
            {
                for (int i = 0; i < lengthDiff; i++)
                {
                    vFactors.Add(vFactors[vFNrC - 1]);
                }
            }

            if (vFNrC > uFNrC)
            {
                for (int i = 0; i < lengthDiff; i++)
                {
                    uFactors.Add(uFactors[uFNrC - 1]);
                }
            }

            // loopCount is the larger of the two original counts, which after padding equals the
            // length of both lists.
            double loopCount = uFNrC > vFNrC ? uFNrC : vFNrC;
            UVInterval tween2d = new UVInterval();
            Interval tweenUInterval = new Interval();
            Interval tweenVInterval = new Interval();
            double tweenUMin = 0.0;
            double tweenUMax = 0.0;
            double tweenVMin = 0.0;
            double tweenVMax = 0.0;

            // Four parallel lists hold each domain's u start, u end, v start and v end, so index i
            // refers to the same input domain in all four.
            List<double> interval2dUMins = new List<double>();
            List<double> interval2dUMaxs = new List<double>();
            List<double> interval2dVMins = new List<double>();
            List<double> interval2dVMaxs = new List<double>();

            for (int i= 0; i < interval2ds.Count; i++)
            {
                double interval2dUMin = interval2ds[i].U0;
                double interval2dUMax = interval2ds[i].U1;
                double interval2dVMin = interval2ds[i].V0;
                double interval2dVMax = interval2ds[i].V1;

                interval2dUMins.Add(interval2dUMin);
                interval2dUMaxs.Add(interval2dUMax);
                interval2dVMins.Add(interval2dVMin);
                interval2dVMaxs.Add(interval2dVMax);
            }

            // Maps every u and v factor in place from 0..1 onto 0..Count - 1, using the count
            // after loopback. With five domains, 0.25 becomes 1.0, which selects exactly the
            // domain at index 1.
            if (normalized)
            {
                double existingRangeMin = 0.0;
                double existingRangeMax = 1.0;
                double newRangeMin = 0.0;
                double newRangeMax = interval2ds.Count - 1;

                for (int i = 0; i < loopCount; i++)
                {
                    uFactors[i] = newRangeMin + (uFactors[i] - existingRangeMin) * (newRangeMax - newRangeMin) / (existingRangeMax - existingRangeMin);
                    vFactors[i] = newRangeMin + (vFactors[i] - existingRangeMin) * (newRangeMax - newRangeMin) / (existingRangeMax - existingRangeMin);
                }
            }

            if (equalized == false)
            {
                for (int i = 0; i < loopCount; i++)
                {
                    int uInt2dIndex = 0;
                    double uReduFactor = 0.0;

                    // Factors at or below zero pin to the first domain. Factors at or past the
                    // last index pin to the last domain through the final segment at blend 1. Both
                    // cases keep uInt2dIndex + 1 inside the lists.
                    if (uFactors[i] <= 0.0)
                    {
                        uInt2dIndex = 0;
                        uReduFactor = 0.0;
                    }

                    else if (uFactors[i] >= interval2ds.Count - 1)
                    {
                        uInt2dIndex = interval2ds.Count - 2;
                        uReduFactor = 1.0;
                    }

                    else
                    {
                        // Floor picks the segment and % 1.0 the fraction inside it; 2.5 gives
                        // index 2 with blend 0.5. Only positive values below Count - 1 reach this
                        // point, so the remainder is never negative.
                        uInt2dIndex = (int)Math.Floor(uFactors[i]);
                        uReduFactor = uFactors[i] % 1.0;
                    }

                    int vInt2dIndex = 0;
                    double vReduFactor = 0.0;

                    // The v factor is classified on its own, so it can select a different segment
                    // than the u factor for the same output.
                    if (vFactors[i] <= 0.0)
                    {
                        vInt2dIndex = 0;
                        vReduFactor = 0.0;
                    }

                    else if (vFactors[i] >= interval2ds.Count - 1)
                    {
                        vInt2dIndex = interval2ds.Count - 2;
                        vReduFactor = 1.0;
                    }

                    else
                    {
                        vInt2dIndex = (int)Math.Floor(vFactors[i]);
                        vReduFactor = vFactors[i] % 1.0;
                    }

                    // u values are interpolated using the u segment and v values using the v
                    // segment. Example: two domains with u ranges 0..10 and 10..30 and a
                    // normalized u factor of 0.5 give 0 + 10*0.5 = 5 and 10 + 20*0.5 = 15, so u
                    // from 5 to 20.
                    double middleUMinProc = (interval2dUMins[uInt2dIndex + 1] - interval2dUMins[uInt2dIndex]) * uReduFactor;
                    tweenUMin = interval2dUMins[uInt2dIndex] + middleUMinProc;
                    double middleUMaxProc = (interval2dUMaxs[uInt2dIndex + 1] - interval2dUMaxs[uInt2dIndex]) * uReduFactor;
                    tweenUMax = interval2dUMaxs[uInt2dIndex] + middleUMaxProc;

                    double middleVMinProc = (interval2dVMins[vInt2dIndex + 1] - interval2dVMins[vInt2dIndex]) * vReduFactor;
                    tweenVMin = interval2dVMins[vInt2dIndex] + middleVMinProc;
                    double middleVMaxProc = (interval2dVMaxs[vInt2dIndex + 1] - interval2dVMaxs[vInt2dIndex]) * vReduFactor;
                    tweenVMax = interval2dVMaxs[vInt2dIndex] + middleVMaxProc;


                    tweenUInterval = new Interval(tweenUMin, tweenUMax);
                    tweenVInterval = new Interval(tweenVMin, tweenVMax);
                    tween2d = new UVInterval(tweenUInterval, tweenVInterval);

                    tweens2d.Add(tween2d);
                }
            }


            //Equalized
            else
            {
                // Factors are read on the 0..Count - 1 scale and mapped from the smallest to the
                // largest value of each of the four columns. Example: u starts 0, 10, 20 with a
                // factor of 1 give 0 + 1*20/2 = 10.
                double existingRangeMin = 0.0;
                double existingRangeMax = interval2ds.Count - 1;

                double newUMin = interval2dUMins.Min();
                double newUMax = interval2dUMins.Max();
                double newVMin = interval2dVMins.Min();
                double newVMax = interval2dVMins.Max();
                double oppUMin = interval2dUMaxs.Min();
                double oppUMax = interval2dUMaxs.Max();
                double oppVMin = interval2dVMaxs.Min();
                double oppVMax = interval2dVMaxs.Max();


                for (int i = 0; i < loopCount; i++)
                {
                    tweenUMin = newUMin + (uFactors[i] - existingRangeMin) * (newUMax - newUMin) / (existingRangeMax - existingRangeMin);
                    tweenVMin = newVMin + (vFactors[i] - existingRangeMin) * (newVMax - newVMin) / (existingRangeMax - existingRangeMin);
                    tweenUMax = oppUMin + (uFactors[i] - existingRangeMin) * (oppUMax - oppUMin) / (existingRangeMax - existingRangeMin);
                    tweenVMax = oppVMin + (vFactors[i] - existingRangeMin) * (oppVMax - oppVMin) / (existingRangeMax - existingRangeMin);


                    // Each of the four values is clamped to the range of its own input column, so
                    // factors outside 0..Count - 1 stop at the extremes instead of extrapolating.
                    if (tweenUMin < interval2dUMins.Min())
                    {
                        tweenUMin = interval2dUMins.Min();
                    }

                    if (tweenUMin > interval2dUMins.Max())
                    {
                        tweenUMin = interval2dUMins.Max();
                    }

                    if (tweenVMin < interval2dVMins.Min())
                    {
                        tweenVMin = interval2dVMins.Min();
                    }

                    if (tweenVMin > interval2dVMins.Max())
                    {
                        tweenVMin = interval2dVMins.Max();
                    }

                    if (tweenUMax < interval2dUMaxs.Min())
                    {
                        tweenUMax = interval2dUMaxs.Min();
                    }

                    if (tweenUMax > interval2dUMaxs.Max())
                    {
                        tweenUMax = interval2dUMaxs.Max();
                    }

                    if (tweenVMax < interval2dVMaxs.Min())
                    {
                        tweenVMax = interval2dVMaxs.Min();
                    }

                    if (tweenVMax > interval2dVMaxs.Max())
                    {
                        tweenVMax = interval2dVMaxs.Max();
                    }

                    tweenUInterval = new Interval(tweenUMin, tweenUMax);
                    tweenVInterval = new Interval(tweenVMin, tweenVMax);
                    tween2d = new UVInterval(tweenUInterval, tweenVInterval);

                    tweens2d.Add(tween2d);
                }
            }

            // All tweens are set at once after the chosen branch. The list holds one domain per
            // padded factor index, in factor order.
            DA.SetDataList(0, tweens2d);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfTwnThruDoms2;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override Guid ComponentGuid
        {
            // Change GUID to avoid overwriting.
            get { return new Guid("9d971235-45ed-4f6c-acb3-9602b3a143f1"); }
        }
    }
}
