/*
 * Splits one generic list into two: the items picked by an index list, and the items left over.
 * The indices are first cut down to distinct values and then to the values inside the list bounds,
 * with a warning for each kind of culling. The remaining indices feed both outputs. The first
 * output follows the order of the index input, while the second keeps the leftover items in their
 * original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_List._1_List
{
    public class DispatchIndices : GH_Component
    {
        public DispatchIndices()
            : base("Dispatch Indices", "DispDexs", "Dispatch a list of items into two lists based on a set of indices, those that are at the indices and those which are not. Items which are at the indices will be ordered based on the input set of indices.", "Braravel", "List")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("List", "L", "List of items to dispatch", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Indices", "i", "Set of dispatching indices (should not have duplicate index values)", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("At i", "i=", "Resulting list of items at the dispatching indices", GH_ParamAccess.list);
            pManager.AddGenericParameter("Not i", "i≠", "Resulting list of items not at the dispatching indices", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Items are read as IGH_Goo so that any data type can be dispatched.
            List<IGH_Goo> items = new List<IGH_Goo>();
            DA.GetDataList(0, items);

            List<int> indices = new List<int>();
            DA.GetDataList(1, indices);


            List<IGH_Goo> outList1 = new List<IGH_Goo>();
            // The second output starts as a full copy of the items, and the dispatched items are
            // removed from it further down.
            List < IGH_Goo> outList2 = new List<IGH_Goo>(items);


            List<int> cullDupIndices = new List<int>(indices);
            // Repeated index values are dropped here, leaving one of each. This means no item
            // appears twice in the first output, and the removal loop never removes twice for one
            // index.
            cullDupIndices = cullDupIndices.Distinct().ToList();
            if (cullDupIndices.Count < indices.Count) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Dispatching indices set contains duplicate index values. An index can only be used once to dispatch, only the first instance of each duplicate index was used."); }


            int indexErrorCount = 0;
            List<int> cullBoundsIndices = new List<int>();
            for (int i = 0; i < cullDupIndices.Count; i++)
            {
                // Negative values count as out of range too; they do not wrap around from the end
                // of the list. For example, with 4 items, both -1 and 4 are dropped.
                if (cullDupIndices[i] > items.Count - 1 || cullDupIndices[i] < 0) { indexErrorCount++; }
                else { cullBoundsIndices.Add(cullDupIndices[i]); }
            }
            if (indexErrorCount > 0) { this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Dispatching indices set contains index values higher or lower than the bounds of the list of items to dispatch, only the index values within list bounds were used."); }


            // Picks follow the order of the index input: items [A,B,C,D] with indices [2,0] give
            // [C,A].
            for (int i = 0; i < cullBoundsIndices.Count; i++) { outList1.Add(items[cullBoundsIndices[i]]); }
            int[] sortedCullBoundsIndices = cullBoundsIndices.ToArray();
            // Removal runs from the highest index down so that each RemoveAt leaves the positions
            // still to be removed unshifted. For [2,0] on [A,B,C,D], removing 2 and then 0 gives
            // [B,D]. Removing 0 first would shift C to position 1 and remove D instead.
            Array.Sort(sortedCullBoundsIndices);
            List<int> descendIndices = sortedCullBoundsIndices.ToList();
            descendIndices.Reverse();
            for (int i = 0; i < cullBoundsIndices.Count; i++) { outList2.RemoveAt(descendIndices[i]); }


            DA.SetDataList(0, outList1);
            DA.SetDataList(1, outList2);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfDispDexIcon;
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
            get { return new Guid("d29c0a02-b333-4f94-81dc-cc96dd02c801"); }
        }
    }
}
