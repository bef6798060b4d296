/*
 * Averages a list of intervals end by end: every start value is summed and divided by the count,
 * and so is every end value, giving one interval. A single input is passed through unchanged with
 * a warning. The component is listed in the primary group of the Domain panel on the Braravel tab.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Domain._1_Domain
{
    public class AverageDomain : GH_Component
    {
        public AverageDomain()
            : base("Average Domain", "AvrDom", "Solve the arithmetic average for a set of domains.", "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access hands the whole collected list to one SolveInstance call, so the average
            // spans every domain in the list.
            pManager.AddIntervalParameter("Domains", "I", "Set of domains for averaging", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input domains", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> arrDomain = new List<Interval>();
            DA.GetDataList(0, arrDomain);
            Interval domainVal = new Interval();
            // With one domain there is nothing to average, so it is copied out as is and a warning
            // is raised; the output is still set.
            if (arrDomain.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Average Domain requires atleast two domains, the output domain will be the same as the input domain.");
                domainVal = arrDomain[0];
            }
            else
            {
                double domainValT0 = 0;
                double domainValT1 = 0;
                // Starts and ends are summed separately, so reversed domains (T0 greater than T1)
                // keep their direction in the result.
                for (int i = 0; i < arrDomain.Count; i++)
                {
                    domainValT0 += arrDomain[i].T0;
                    domainValT1 += arrDomain[i].T1;
                }
                // Example: [0,4] and [2,10] give a start sum of 0+2=2 and an end sum of 4+10=14,
                // which divided by 2 give [1,7].
                domainValT0 /= arrDomain.Count;
                domainValT1 /= arrDomain.Count;
                domainVal = new Interval(domainValT0, domainValT1);
            }
            DA.SetData(0, domainVal);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfAvrDomIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("ffabc9a3-7ccf-4070-a4e7-d0df696a33b5"); }
        }
    }
}
