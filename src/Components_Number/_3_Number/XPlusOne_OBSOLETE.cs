/*
 * Adds one to a single number and outputs the sum. The hidden exposure keeps it off the toolbar,
 * while definitions that already use it still open.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;

namespace Braravel.Components.Components_Number._3_Number
{
    public class XPlusOne_OBSOLETE : GH_Component
    {
        public XPlusOne_OBSOLETE() 
            : base("X Plus One", "x+1", "Add one to x.", "Braravel", "Number") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number X", "x", "Number x to add one to", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Add One", "+1", "Result of x plus one", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double x = 0.0;
            DA.GetData(0, ref x);

            // For example, x = 2.5 gives 3.5 and x = -1 gives 0.
            double newX = x + 1;

            DA.SetData(0, newX);
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfXplus1Icon; }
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
            // Saved definitions find this component through this GUID, so it must not change.
            get { return new Guid("30336667-548f-420e-bc15-2e221f6ee713"); }
        }
    }
}
