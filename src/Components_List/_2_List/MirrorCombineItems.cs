/*
 * Builds a palindrome-style list by joining a list with a reversed copy of itself, placed either
 * after it or before it. An optional join removes one of the two equal items that meet in the
 * middle. A split index marking the seam is output only when no item was removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;


namespace Braravel.Components.Components_List._2_List
{
    public class MirrorCombineItems : GH_Component
    {
        public MirrorCombineItems()
            : base("Mirror Combine Items", "MirComItems", "Mirror a set of list items across its end or start and combine it with the original set.", "Braravel", "List")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Items", "L", "Set of list items to mirror combine", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = End of set, True = Start of set)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror combined list item set (removes the duplicate item in the middle of the set)", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Mirrored", "M", "Resulting mirror combined list item set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirrored combined list item set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Items are read as plain objects, so the list can hold any data type.
            List<object> itemList = new List<object>();
            DA.GetDataList(0, itemList);

            bool flip = false;
            DA.GetData(1, ref flip);

            bool join = false;
            DA.GetData(2, ref join);

            List<object> cItemList = new List<object>();
            List<object> mItemList = new List<object>();
            mItemList.AddRange(itemList);
            // mItemList is a reversed copy, while itemList keeps its order for the concatenation
            // below.
            mItemList.Reverse();

            if (!flip)
            {
                cItemList.AddRange(itemList);
                cItemList.AddRange(mItemList);
                // Example: [A,B,C] gives [A,B,C,C,B,A]. Count / 2 = 3 removes the second C,
                // leaving [A,B,C,B,A].
                if (join) { cItemList.RemoveAt(cItemList.Count / 2); }

            }
            else
            {
                cItemList.AddRange(mItemList);
                cItemList.AddRange(itemList);
                // Example: [A,B,C] gives [C,B,A,A,B,C]. (6 - 1) / 2 = 2 removes the first A,
                // leaving [C,B,A,B,C]. On the doubled, even count, either formula lands on one of
                // the middle pair.
                if (join) { cItemList.RemoveAt((cItemList.Count - 1) / 2); }
            }

            int? splitIndex = null;
            // Without a join the combined count is even, so half of it is the first index of the
            // mirrored half. For six items this is 3, which splits [A,B,C] from [C,B,A].
            splitIndex = cItemList.Count / 2;
            // After a join there is no seam to mark, so the output is set to null.
            if (join) { splitIndex = null; }

            DA.SetDataList(0, cItemList);
            DA.SetData(1, splitIndex);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfMirComListIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("4acc97aa-770e-49b8-8119-38e94afd01fb"); }
        }
    }
}
