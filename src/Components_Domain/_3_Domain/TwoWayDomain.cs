/*
 * Builds an interval centred on zero from one number. The number's absolute value sets both
 * extents, and the Direction switch chooses whether the interval runs from negative to positive or
 * the reverse.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Domain._3_Domain
{
    public class TwoWayDomain : GH_Component
    {
        public TwoWayDomain()
            : base("Two Way Domain", "2WayDom", "Construct a domain from one number that becomes the negative and positive extents of the domain from zero.", "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // With nothing connected, the defaults give [-1,1].
            pManager.AddNumberParameter("Extent", "E", "Number which will be the negative and positive extents of the domain from zero", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter("Direction", "D", "If True, the domain is increasing (negative to positive)" + Environment.NewLine + "If False, the domain is decreasing (positive to negative)", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "I", "Resulting two way domain", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double twowayextent = 0.0;
            DA.GetData(0, ref twowayextent);
            bool positive = false;
            DA.GetData(1, ref positive);
            // Interval is a value type, so its ends can be set one after another on this local
            // before it is output.
            Interval twowaydomain = new Interval();
            if (positive)
            {
                // Math.Abs makes the input's sign irrelevant: an extent of -3 or 3 gives [-3,3]
                // here and [3,-3] in the other branch, and an extent of 0 gives [0,0] either way.
                twowaydomain.T0 = -Math.Abs(twowayextent);
                twowaydomain.T1 = Math.Abs(twowayextent);
            }
            else
            {
                twowaydomain.T0 = Math.Abs(twowayextent);
                twowaydomain.T1 = -Math.Abs(twowayextent);
            }
            DA.SetData(0, twowaydomain);
        }
        protected override Bitmap Icon
        {
            get { return Resources.Pf2WayDomIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("0a0bef6b-331a-46ec-9877-c60aa2744d99"); }
        }
    }
}
