/*
 * Samples a path through an ordered list of 2D domains, producing one tweened domain per factor
 * rather than per pair. The U and V factor lists are first padded to equal length, then optionally
 * rescaled from 0 to 1 onto index positions 0 to n - 1. Without equalizing, each factor selects
 * the segment between two neighbouring domains and blends their endpoints by its fractional part.
 * With equalizing, each endpoint is blended between its smallest and largest value across all
 * domains, ignoring order. U and V are resolved separately, so one output may take its U part from
 * one segment and its V part from another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace Braravel.Components.Components_Domain._5_Domain
{
    public class TweenThroughDomains2_OBSOLETE : GH_Component
    {
        public TweenThroughDomains2_OBSOLETE()
          : base("Tween Through Domains²", "TwnThruDoms²",
              "Tween through a set of domain²s.",
              "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain²s", "I²", "Set of domain²s to tween through", GH_ParamAccess.list);
            pManager.AddNumberParameter("Factor U", "uF", "Tween factor {u} (0.0 = Domain² {u} at start, 1.0 = Domain² {u} at end), unless Normalized is False", GH_ParamAccess.list, 0.5d);
            pManager.AddNumberParameter("Factor V", "vF", "Tween factor {v} (0.0 = Domain² {v} at start, 1.0 = Domain² {v} at end), unless Normalized is False", GH_ParamAccess.list, 0.5d);
            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Domain² {u}{v} at index 0, Index number of last domain² {u}{v} = Domain² {u}{v} at last index)" + Environment.NewLine +
                Environment.NewLine + "The tween factor range from one domain² {u}{v} to the next domain² {u}{v} in the list is:" + Environment.NewLine + "Index number of a domain² {u}{v} = the domain² {u}{v} at that index, Index number of the next domain² {u}{v} = the next domain² {u}{v} in the list, " +
                "factors between the domain² {u}{v} index numbers will be the corresponding tweens." + Environment.NewLine + 
                Environment.NewLine + "For instance:" + Environment.NewLine + "A tween factor of 2.5 will result in a tween domain² {u}{v} halfway between the domain² {u}{v} at index 2 and the domain² {u}{v} at index 3.", GH_ParamAccess.item, true);
            // Equalizing uses only the minimum and maximum of each endpoint across the set, so
            // domain order and spacing no longer affect the result.
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated between the extremes of the input domain² set without considering the locations of the input domain² set", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Tween", "T", "Resulting tween domain²", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<UVInterval> uvis = new List<UVInterval>();
            DA.GetDataList(0, uvis);
            List<double> tfsOfI2s = new List<double>();
            DA.GetDataList(1, tfsOfI2s);
            List<double> tfsOfI2sV = new List<double>();
            DA.GetDataList(2, tfsOfI2sV);
            bool normalized = false;
            DA.GetData(3, ref normalized);
            bool equalized = false;
            DA.GetData(4, ref equalized);
            List<UVInterval?> tweenUVIs = new List<UVInterval?>();

            // Only a count of exactly one stops here; an error is reported and no output list is
            // set.
            if (uvis.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Domains² requires atleast two domain²s. Tweens will be null in lists containing only one domain².");
            }
            else
            {
                int tfCount = tfsOfI2s.Count;
                int tfCountV = tfsOfI2sV.Count;
                // The shorter factor list is extended with copies of its last value: uF {0.1, 0.9}
                // and vF {0.3} make vF {0.3, 0.3}, so both can be read up to adjCount - 1.
                double countDifference = Math.Abs(tfCount - tfCountV);
                if (tfCount > tfCountV)
                {
                    for (int p = 0; p < countDifference; p++)
                    {
                        tfsOfI2sV.Add(tfsOfI2sV[tfCountV - 1]);
                    }
                }
                if (tfCountV > tfCount)
                {
                    for (int v = 0; v < countDifference; v++)
                    {
                        tfsOfI2s.Add(tfsOfI2s[tfCount - 1]);
                    }
                }
                // One output domain is made per factor index, so this is also the output length.
                double adjCount = tfCount > tfCountV ? tfCount : tfCountV;

                // Scratch values shared by both branches; each iteration overwrites them before
                // adding a result.
                UVInterval tweenUVI = new UVInterval();
                Interval iU = new Interval();
                Interval iV = new Interval();
                double u0tween = 0;
                double u1tween = 0;
                double v0tween = 0;
                double v1tween = 0;

                List<double> u0s = new List<double>() { };
                List<double> u1s = new List<double>() { };
                List<double> v0s = new List<double>() { };
                List<double> v1s = new List<double>() { };

                // Index j in the four parallel lists holds the endpoints of domain j.
                for (int j = 0; j < uvis.Count; j++)
                {
                    double t0U = uvis[j].U.T0;
                    double t1U = uvis[j].U.T1;
                    double t0V = uvis[j].V.T0;
                    double t1V = uvis[j].V.T1;
                    u0s.Add(t0U);
                    u1s.Add(t1U);
                    v0s.Add(t0V);
                    v1s.Add(t1V);
                }

                if (normalized == true)
                {
                    // Maps factors from 0..1 onto 0..(n - 1): with 5 domains, 0.5 becomes 0 + (0.5
                    // - 0) * (4 - 0) / (1 - 0) = 2.0, the position of domain 2. The lists are
                    // rewritten in place, so both later branches read index positions.
                    double presumedFactorsOfI2sMinimum = 0.0;
                    double presumedFactorsOfI2sMaximum = 1.0;
                    double assumedFactorsOfI2sMinimum = 0.0;
                    double assumedFactorsOfI2sMaximum = (uvis.Count - 1);
                    for (int q = 0; q < adjCount; q++)
                    {
                        tfsOfI2s[q] = assumedFactorsOfI2sMinimum +
                        (
                        (tfsOfI2s[q] - presumedFactorsOfI2sMinimum)
                        * ((assumedFactorsOfI2sMaximum - assumedFactorsOfI2sMinimum)
                        /
                        (presumedFactorsOfI2sMaximum - presumedFactorsOfI2sMinimum))
                        );
                        tfsOfI2sV[q] = assumedFactorsOfI2sMinimum +
                        (
                        (tfsOfI2sV[q] - presumedFactorsOfI2sMinimum)
                        * ((assumedFactorsOfI2sMaximum - assumedFactorsOfI2sMinimum)
                        /
                        (presumedFactorsOfI2sMaximum - presumedFactorsOfI2sMinimum))
                        );
                    }
                }

                if (equalized == false)
                {
                    for (int p = 0; p < adjCount; p++)
                    {
                        int n = 0;
                        double d = 0.0;
                        // A factor at or below 0 pins to the first domain (segment 0, fraction 0).
                        // One at or above n - 1 pins to the last domain through segment n - 2 with
                        // fraction 1, keeping n + 1 in range. Inside, 2.5 gives n = 2 and d = 0.5,
                        // halfway between domains 2 and 3.
                        if (tfsOfI2s[p] <= 0.0)
                        {
                            n = 0;
                            d = 0.0;
                        }
                        else if (tfsOfI2s[p] >= uvis.Count - 1)
                        {
                            n = uvis.Count - 2;
                            d = 1.0;
                        }
                        else
                        {
                            n = (int) Math.Floor(tfsOfI2s[p]);
                            d = tfsOfI2s[p] % 1.0;
                        }
                        // The same segment choice is made for V with m and j, independent of U:
                        // with 4 domains, U at 0.5 blends domains 0 and 1, while V at 2.0 gives m
                        // = 2 and j = 0, taking domain 2 exactly.
                        int m = 0;
                        double j = 0.0;
                        if (tfsOfI2sV[p] <= 0.0)
                        {
                            m = 0;
                            j = 0.0;
                        }
                        else if (tfsOfI2sV[p] >= uvis.Count - 1)
                        {
                            m = uvis.Count - 2;
                            j = 1.0;
                        }
                        else
                        {
                            m = (int)Math.Floor(tfsOfI2sV[p]);
                            j = tfsOfI2sV[p] % 1.0;
                        }
                        // Each endpoint is a + (b - a) * fraction: U [0, 10] to [4, 20] at d =
                        // 0.25 gives [1, 12.5].
                        double u0diff = (u0s[n + 1] - u0s[n]) * d;
                        u0tween = u0s[n] + u0diff;
                        double u1diff = (u1s[n + 1] - u1s[n]) * d;
                        u1tween = u1s[n] + u1diff;
                        double v0diff = (v0s[m + 1] - v0s[m]) * j;
                        v0tween = v0s[m] + v0diff;
                        double v1diff = (v1s[m + 1] - v1s[m]) * j;
                        v1tween = v1s[m] + v1diff;
                        iU = new Interval(u0tween, u1tween);
                        iV = new Interval(v0tween, v1tween);
                        tweenUVI = new UVInterval(iU, iV);
                        tweenUVIs.Add(tweenUVI);
                    }
                }

                if (equalized == true)
                {
                    // Factors are read on the 0..(n - 1) scale here; after normalization, an
                    // original 0..1 therefore spans each endpoint's minimum to maximum.
                    double presumedFactorsOfI2sMinimum = 0.0;
                    double presumedFactorsOfI2sMaximum = (uvis.Count - 1);
                    // Minimum and maximum are taken per endpoint list, so a tween's T0 and T1 can
                    // stem from different domains: u0s {0, 5, 2} and u1s {10, 8, 12} give ranges
                    // [0, 5] and [8, 12].
                    double u0Min = u0s.Min(); double u1Min = u1s.Min();
                    double u0Max = u0s.Max(); double u1Max = u1s.Max();
                    double v0Min = v0s.Min(); double v1Min = v1s.Min();
                    double v0Max = v0s.Max(); double v1Max = v1s.Max();

                    for (int p = 0; p < adjCount; p++)
                    {
                        // With 3 domains and an index-scale factor of 1.0: u0 = 0 + (1.0 - 0) * (5
                        // - 0) / (2 - 0) = 2.5, using the ranges above.
                        u0tween = u0Min +
                        (
                        (tfsOfI2s[p] - presumedFactorsOfI2sMinimum)
                        * (u0Max - u0Min)
                        /
                        (presumedFactorsOfI2sMaximum - presumedFactorsOfI2sMinimum)
                        );
                        u1tween = u1Min +
                        (
                        (tfsOfI2s[p] - presumedFactorsOfI2sMinimum)
                        * (u1Max - u1Min)
                        /
                        (presumedFactorsOfI2sMaximum - presumedFactorsOfI2sMinimum)
                        );
                        v0tween = v0Min +
                        (
                        (tfsOfI2sV[p] - presumedFactorsOfI2sMinimum)
                        * (v0Max - v0Min)
                        /
                        (presumedFactorsOfI2sMaximum - presumedFactorsOfI2sMinimum)
                        );
                        v1tween = v1Min +
                        (
                        (tfsOfI2sV[p] - presumedFactorsOfI2sMinimum)
                        * (v1Max - v1Min)
                        /
                        (presumedFactorsOfI2sMaximum - presumedFactorsOfI2sMinimum)
                        );
                        // Clamping keeps each endpoint within its own observed range, so factors
                        // below 0 or above n - 1 stop at the extremes instead of extrapolating.
                        if (u0tween < u0s.Min())
                        {
                            u0tween = u0s.Min();
                        }
                        if (u0tween > u0s.Max())
                        {
                            u0tween = u0s.Max();
                        }
                        if (u1tween < u1s.Min())
                        {
                            u1tween = u1s.Min();
                        }
                        if (u1tween > u1s.Max())
                        {
                            u1tween = u1s.Max();
                        }
                        if (v0tween < v0s.Min())
                        {
                            v0tween = v0s.Min();
                        }
                        if (v0tween > v0s.Max())
                        {
                            v0tween = v0s.Max();
                        }
                        if (v1tween < v1s.Min())
                        {
                            v1tween = v1s.Min();
                        }
                        if (v1tween > v1s.Max())
                        {
                            v1tween = v1s.Max();
                        }
                        iU = new Interval(u0tween, u1tween);
                        iV = new Interval(v0tween, v1tween);
                        tweenUVI = new UVInterval(iU, iV);
                        tweenUVIs.Add(tweenUVI);
                    }
                }

                // Exactly one of the two branches runs, so the list holds one domain per factor
                // index.
                DA.SetDataList(0, tweenUVIs);
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwnThruDoms2;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden keeps this component off the toolbar; definitions saved with its GUID can
                // still load it.
                return GH_Exposure.hidden;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("3b49bf08-a41d-4b05-89b4-00dc3fc8f0ab"); }
        }
    }
}
