/*
 * Builds an interval symmetric about zero from one extent and a direction flag. SolveInstance uses
 * the absolute value of the extent for both ends. Only the flag decides which end becomes T0, and
 * so whether the domain increases or decreases. The hidden exposure keeps it off the toolbar while
 * definitions that already use it still load.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Number._3_Number
{
    public class TwoWayDomain_OBSOLETE : GH_Component
    {
        public TwoWayDomain_OBSOLETE()
            : base("Two Way Domain", "2WayDom", "Construct a domain from one number that becomes the negative and positive extents of the domain from zero.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Extent", "E", "Number which will be the negative and positive extents of the domain from zero", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Direction", "D", "If True, the domain is increasing (negative to positive)" + Environment.NewLine + "If False, the domain is decreasing (positive to negative)", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "I", "Resulting two way domain", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double n = 0.0;
            DA.GetData(0, ref n);

            bool iD = false;
            DA.GetData(1, ref iD);

            // Interval is a struct, so its ends are set directly on this local value before it is
            // output.
            Interval interval = new Interval();
            // The sign of E is dropped: E = -3 gives -3 to 3 when D is true and 3 to -3 when D is
            // false. E = 0 gives a zero-length domain from 0 to 0.
            if (iD)
            {
                interval.T0 = -(Math.Abs(n));
                interval.T1 = Math.Abs(n);
            }
            else
            {
                interval.T0 = Math.Abs(n);
                interval.T1 = -(Math.Abs(n));
            }

            DA.SetData(0, interval);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.Pf2WayDomIcon; }
        }

        public override GH_Exposure Exposure
        {
            get 
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("fce70bc5-deec-4d89-a5b7-bcbe26d7354c"); }
        }
    }
}
