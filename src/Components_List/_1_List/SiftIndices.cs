/*
 * Splits a generic list into two lists that both keep the input's length and order, with null in
 * each slot whose item went to the other list. Indices are culled to distinct in-range values,
 * with warnings. Nulls are then written into the "Not i" copy at those indices, and the "At i"
 * copy is nulled wherever the "Not i" copy still holds an item. Merging the two lists slot by slot
 * therefore gives back the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_List._1_List
{
    public class SiftIndices : GH_Component
    {
        public SiftIndices()
            : base("Sift Indices", "SiftDexs", "Sift a list of items into two lists based on a set of indices, those that are at the indices and those which are not. Each resulting list will have the same length and order as the input list but will be filled with null placeholders for items that went to the other list.", "Braravel", "List")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of items to sift", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "i", "Set of sifting indices (should not have duplicate index values)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("At i", "i=", "Resulting list of items at the sifting indices, with null placeholders representing the items in the 'Not i' list" + Environment.NewLine + Environment.NewLine + "Perform operations on this list then combine this list back together with the 'Not i' list using Grasshopper's Combine Data component which replaces nulls.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Not i", "i≠", "Resulting list of items not at the sifting indices, with null placeholders representing the items in the 'At i' list" + Environment.NewLine + Environment.NewLine + "Perform operations on this list then combine this list back together with the 'At i' list using Grasshopper's Combine Data component which replaces nulls.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<IGH_Goo> items = new List<IGH_Goo>();
            DA.GetDataList(0, items);

            List<int> indices = new List<int>();
            DA.GetDataList(1, indices);


            // Both outputs begin as full copies of the items. The steps below only replace slots
            // with null, so the lengths never change.
            List<IGH_Goo> outList1 = new List<IGH_Goo>(items);
            List<IGH_Goo> outList2 = new List<IGH_Goo>(items);


            List<int> cullDupIndices = new List<int>(indices);
            // Dropping repeats leaves one of each index value. For sifting, a repeated index would
            // only null the same slot again, but it still triggers the warning.
            cullDupIndices = cullDupIndices.Distinct().ToList();
            if (cullDupIndices.Count < indices.Count) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sifting indices set contains duplicate index values. An index can only be used once to sift, only the first instance of each duplicate index was used."); }



            int indexErrorCount = 0;
            List<int> cullBoundsIndices = new List<int>();
            for (int i = 0; i < cullDupIndices.Count; i++)
            {
                // The bounds test must run before outList2 is written by index, because an index
                // of -1 or of items.Count would fall outside the list.
                if (cullDupIndices[i] > items.Count - 1 || cullDupIndices[i] < 0) { indexErrorCount++; }
                else { cullBoundsIndices.Add(cullDupIndices[i]); }
            }
            if (indexErrorCount > 0) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Sifting indices set contains index values higher or lower than the bounds of the list of items to sift, only the index values within list bounds were used."); }


            // Example: items [A,B,C,D] with indices [3,1] make outList2 [A,null,C,null]. The order
            // of the indices has no effect on this output.
            for (int i = 0; i < cullBoundsIndices.Count; i++) { outList2[cullBoundsIndices[i]] = null; }
            // This pass relies on the one above: a slot still non-null in outList2 belongs to "Not
            // i", so the same slot is cleared in outList1. For the example above, outList1 becomes
            // [null,B,null,D].
            for (int i = 0; i < items.Count; i++) { if (outList2[i] != null) { outList1[i] = null; } }


            DA.SetDataList(0, outList1);
            DA.SetDataList(1, outList2);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfSiftDexIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("ba84217a-810c-4e99-b2f7-dc8df22f989e"); }
        }
    }
}
