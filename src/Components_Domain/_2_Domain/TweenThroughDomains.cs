/*
 * Blends a list of intervals into one output interval per input factor. SolveInstance first reads
 * the inputs and, for Loopback, appends a copy of the first domain. It then splits every domain
 * into separate start and end lists. When Normalized is set, the factor list is rewritten in place
 * from 0..1 to index space 0..Count-1. One of two branches then builds the results. The first
 * interpolates between neighbouring domains by index. With Equalized, the second spreads starts
 * and ends linearly between their smallest and largest values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braravel.Properties;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Domain._2_Domain
{
    /// <summary>
    /// Defines the <see cref="TweenThroughDomains" />.
    /// </summary>
    public class TweenThroughDomains : GH_Component
    {
        /// <summary>
        /// Registers the component under the "Braravel" tab and "Domain" panel; the nickname and
        /// the GUID below identify it in saved definitions.
        /// </summary>
        public TweenThroughDomains()
          : base("Tween Through Domains", "TwnThruDoms", "Tween through a set of domains.", "Braravel", "Domain") { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains to tween through", GH_ParamAccess.list);
            // Factors arrive as a list, so one solve gives one tween per factor, in the same
            // order.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Domain at I start, 1.0 = Domain at I end), unless Normalized is False", GH_ParamAccess.list, 0.5);

            pManager.AddBooleanParameter("Normalized", "N", "If False, the rules for factor are (0.0 = Domain at index 0, Index number of last domain = Domain at last index)" +
            Environment.NewLine + Environment.NewLine +
            "The tween factor range from one domain to the next domain in the list is:" +
            Environment.NewLine +
            "Index number of a domain = the domain at that index, Index number of the next domain = the next domain in the list, factors between the domain index numbers will be the corresponding tweens." +
            Environment.NewLine + Environment.NewLine +
            "For instance:" +
            Environment.NewLine +
            "A tween factor of 2.5 will result in a tween domain halfway between the domain at index 2 and the domain at index 3.", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Equalized", "E", "If True, tween distribution is evaluated between the extremes of the input domain set without considering the locations of the input domain set", GH_ParamAccess.item, false);

            pManager.AddBooleanParameter("Loopback", "L", "If True, allow the tween path to continue from the end back to the start as a closed loop" + Environment.NewLine + "(if Normalized is False, increase the tween factor range maximum by 1)", GH_ParamAccess.item, false);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Tween", "T", "Resulting tween domain", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> domains = new List<Interval>();
            DA.GetDataList(0, domains);
            List<double> factor = new List<double>();
            DA.GetDataList(1, factor);
            bool normal = false;
            DA.GetData(2, ref normal);
            bool equal = false;
            DA.GetData(3, ref equal);
            bool loopback = false;
            DA.GetData(4, ref loopback);
            // Results are collected here. The list is sent to the output only from the else branch
            // below.
            List<Interval?> domaintween = new List<Interval?>();
            // A single domain has nothing to blend with, so only an error is raised and the output
            // is left unset.
            if (domains.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Tween Through Domains requires atleast two domains. Tweens will be null in lists containing only one domain.");
            }
            else
            {
                if (loopback == true)
                {
                    // The copy adds one more segment from the last domain back to the first. It is
                    // added before the count-based mapping, so the factor range grows by one.
                    domains.Add(domains[0]);
                }
                Interval u = new Interval();
                double x = 0.0;
                double y = 0.0;
                List<double> t0 = new List<double>();
                List<double> t1 = new List<double>();
                // Keeping starts (t0) and ends (t1) in parallel lists lets both branches move each
                // endpoint on its own. It also lets the Equalized branch take the min and max of
                // each list.
                for (int i = 0; i < domains.Count; i++)
                {
                    double it0 = domains[i].T0;
                    double it1 = domains[i].T1;
                    t0.Add(it0);
                    t1.Add(it1);
                }
                
                if (normal == true)
                {
                    double old0 = 0.0;
                    double old1 = 1.0;
                    double new0 = 0.0;
                    // Maps 0..1 onto 0..Count-1, with Count read after any loopback copy. With
                    // three domains, a factor of 0.75 becomes 1.5.
                    double new1 = domains.Count - 1;
                    for (int i = 0; i < factor.Count; i++)
                    {
                        factor[i] = new0 + (factor[i] - old0) * (new1 - new0) / (old1 - old0);
                    }
                }
                if (equal == false)
                {
                    for (int i = 0; i < factor.Count; i++)
                    {
                        int factIndx = 0;
                        double factPara = 0.0;
                        // Factors at or below zero pin to the first domain. Factors at or above
                        // the last index use segment Count-2 with parameter 1, which lands exactly
                        // on the last domain and keeps factIndx + 1 inside the lists.
                        if (factor[i] <= 0.0)
                        {
                            factIndx = 0;
                            factPara = 0.0;
                        }
                        else if (factor[i] >= domains.Count - 1)
                        {
                            factIndx = domains.Count - 2;
                            factPara = 1.0;
                        }
                        else
                        {
                            factIndx = (int)Math.Floor(factor[i]);
                            // For positive values the remainder is the fractional part, so 1.5
                            // gives index 1 and parameter 0.5.
                            factPara = factor[i] % 1.0;
                        }
                        // Each endpoint moves linearly toward the next domain. With domains
                        // [0,10], [5,20], [10,30] and factor 1.5, the start is 5 + (10 - 5) * 0.5
                        // = 7.5 and the end is 20 + (30 - 20) * 0.5 = 25, giving [7.5, 25].
                        double tw0x = (t0[factIndx + 1] - t0[factIndx]) * factPara;
                        x = t0[factIndx] + tw0x;
                        double tw0y = (t1[factIndx + 1] - t1[factIndx]) * factPara;
                        y = t1[factIndx] + tw0y;
                        u = new Interval(x, y);
                        domaintween.Add(u);
                    }
                }
                else
                {
                    double old0 = 0.0;
                    // This branch ignores where the middle domains sit. Across factors 0..Count-1,
                    // the start runs from the smallest T0 to the largest T0, and the end from the
                    // smallest T1 to the largest T1. A loopback copy leaves these extremes
                    // unchanged and only widens the factor range.
                    double new0 = domains.Count - 1;
                    double new1 = t0.Min();
                    double new2 = t0.Max();
                    double new3 = t1.Min();
                    double new4 = t1.Max();
                    for (int i = 0; i < factor.Count; i++)
                    {
                        // Take domains [0,10], [8,12], [10,30] and factor 1. The start is 0 + 1 *
                        // (10 - 0) / 2 = 5 and the end is 10 + 1 * (30 - 10) / 2 = 20. That gives
                        // [5, 20], where the index branch would return [8, 12].
                        x = new1 + (factor[i] - old0) * (new2 - new1) / (new0 - old0);
                        y = new3 + (factor[i] - old0) * (new4 - new3) / (new0 - old0);
                        // Clamp Domain Origin
                        if (x < t0.Min())
                        {
                            x = t0.Min();
                        }
                        if (x > t0.Max())
                        {
                            x = t0.Max();
                        }
                        // Clamp Domain Destination
                        if (y < t1.Min())
                        {
                            y = t1.Min();
                        }
                        if (y > t1.Max())
                        {
                            y = t1.Max();
                        }
                        u = new Interval(x, y);
                        domaintween.Add(u);
                    }
                }
                DA.SetDataList(0, domaintween);
            }
            
        }
        /// <summary>
        /// Gets the Icon.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfTwnThruDomsIcon;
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
                return new Guid("43f324c2-aaa1-4aeb-8efc-f6b2d69c9513");
            }
        }
    }
}
