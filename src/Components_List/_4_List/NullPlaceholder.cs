/*
 * Outputs a single null item. It has no inputs, and SolveInstance writes null to its one generic
 * output so the value can serve as a gap or placeholder inside a list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_List._4_List
{
    public class NullPlaceholder : GH_Component
    {
        public NullPlaceholder() : base("Null Placeholder", "Null", "Outputs a null item which can be used as a placeholder in lists.", "Braravel", "List") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Null", "N", "A null item placeholder" + Environment.NewLine + Environment.NewLine
                                                       + "To replace null items in a list use Grasshopper's Replace Nulls component.", GH_ParamAccess.item);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // Setting null directly gives an empty item at this output instead of a wrapped value.
            DA.SetData(0, null);
        }

        protected override System.Drawing.Bitmap Icon { get { return Resources.PfNullicon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        public override Guid ComponentGuid { get { return new Guid("74679380-efac-4de7-98c4-b05b793defd5"); } }
    }
}
