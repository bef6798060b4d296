/*
 * Computes a weighted average of intervals: each domain's start and end are multiplied by its
 * weight divided by the total weight, and the products are summed into one interval. A single
 * domain is passed through with a warning, and its weights are ignored. Otherwise the weight count
 * must equal the domain count and the weights must not sum to zero, or an error is raised and no
 * output is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Domain._1_Domain
{
    public class WeightedAverageDomain : GH_Component
    {
        public WeightedAverageDomain()
            : base("Weighted Average Domain", "WavDom", "Solve the weighted arithmetic average for a set of domains.", "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains for averaging", GH_ParamAccess.list);
            // Weights pair with domains by index, so their order must match the Domains list.
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each domain", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input domains", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> arrDomain = new List<Interval>();
            DA.GetDataList(0, arrDomain);
            List<double> arrWeight = new List<double>();
            DA.GetDataList(1, arrWeight);
            Interval domainVal = new Interval();
            if (arrDomain.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Weighted Average Domain requires atleast two domains, the output domain will be the same as the input domain.");
                domainVal = arrDomain[0];
            }
            else
            {
                // The call stops here with an error when the counts differ, unless the domain list
                // is empty.
                if (!(arrDomain.Count == arrWeight.Count || arrDomain.Count == 0 || arrDomain.Count == 0))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply equal amounts of weights and domains.");
                    return;
                }
                // Weights are divided by their sum below, so a zero total is rejected. Negative
                // weights are accepted as long as the total is not zero.
                if (arrWeight.Sum() == 0 && arrWeight.Count!=0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The added weights of all domains equals zero, this is not valid.");
                    return;
                }
                double domainValT0 = 0;
                double domainValT1 = 0;
                for (int i = 0; i < arrDomain.Count; i++)
                {
                    // Example: domains [0,4] and [4,8] with weights 1 and 3 give fractions 0.25
                    // and 0.75, so T0 = 0*0.25 + 4*0.75 = 3 and T1 = 4*0.25 + 8*0.75 = 7, the
                    // result [3,7].
                    domainValT0 += arrDomain[i].T0 * (arrWeight[i] / arrWeight.Sum());
                    domainValT1 += arrDomain[i].T1 * (arrWeight[i] / arrWeight.Sum());
                }
                domainVal = new Interval(domainValT0, domainValT1);
            }
            DA.SetData(0, domainVal);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfWavDomIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("dd39e7da-e89f-4cea-ad26-290cb089f5d2"); }
        }
    }
}
