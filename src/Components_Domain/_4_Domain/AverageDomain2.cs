/*
 * Averages a list of two-dimensional intervals by taking the mean of each of the four bounds
 * separately: U start, U end, V start and V end. The four means form the U and V intervals of the
 * result. A single input is passed through with a warning. The component is listed in the
 * quarternary group of the Domain panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Domain._4_Domain
{
    public class AverageDomain2 : GH_Component
    {
        public AverageDomain2()
            : base("Average Domain²", "AvrDom²", "Solve the arithmetic average for a set of domain²s.", "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Domain²s", "I²", "Set of domain²s for averaging", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input domain²s", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<UVInterval> arrDomain = new List<UVInterval>();
            DA.GetDataList(0, arrDomain);
            UVInterval domainVal = new UVInterval();
            Interval domainU = new Interval();
            Interval domainV = new Interval();
            // One domain² is copied to the output unchanged; the U and V locals are only filled in
            // the averaging branch.
            if (arrDomain.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Average Domain² requires atleast two domain²s, the output domain² will be the same as the input domain².");
                domainVal = arrDomain[0];
            }
            else
            {
                double domainUT0 = 0;
                double domainUT1 = 0;
                double domainVT0 = 0;
                double domainVT1 = 0;
                // Each bound is summed on its own, so a reversed U or V direction is averaged as
                // given rather than normalized.
                for (int i = 0; i < arrDomain.Count; i++)
                {
                    domainUT0 += arrDomain[i].U0;
                    domainUT1 += arrDomain[i].U1;
                    domainVT0 += arrDomain[i].V0;
                    domainVT1 += arrDomain[i].V1;
                }
                // Example: [0,2]x[0,4] and [2,4]x[2,6] give U sums of 2 and 6 and V sums of 2 and
                // 10; halved, these become U [1,3] and V [1,5].
                domainUT0 /= arrDomain.Count;
                domainUT1 /= arrDomain.Count;
                domainVT0 /= arrDomain.Count;
                domainVT1 /= arrDomain.Count;
                domainU = new Interval(domainUT0, domainUT1);
                domainV = new Interval(domainVT0, domainVT1);
                domainVal = new UVInterval(domainU, domainV);
            }
            DA.SetData(0, domainVal);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfAvrDom2Icon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("3ed0d984-1e35-4e79-9aa3-64622fc68b32"); }
        }
    }
}
