/*
 * Builds a palindromic list from one side of an input list and returns it with a split position
 * and a flag for whether the requested index fell inside the list. SolveInstance clamps the
 * absolute mirror index, copies the items before or after it (by Flip) into two lists, reverses
 * one of them, and concatenates them so the cut element appears twice in the middle. A negative
 * index reverses both halves afterwards, and Join drops one of the two middle copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_List._2_List
{
    public class MirrorCutItems : GH_Component
    {
        public MirrorCutItems() : base("Mirror Cut Items", "MirCutItems", "Cut a set of list items at an index, mirror the kept side of the cut across the index, and combine it with the kept side.", "Braravel", "List") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Items", "L", "Set of list items to mirror cut", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Mirror Index", "Mi", "Index that the kept side of the list item set cut gets mirrored across." + Environment.NewLine
                                                        + "Negative index reverses the mirror set and removes from the top.", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = Mirror after index, True = Mirror before index)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut list item set (removes the duplicate list item in the middle of the set)" , GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Mirror Cut", "M", "Resulting mirror cut list items set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine
                                                        + "To split the mirror cut list item set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mirror index intersected the list item set, False if the mirror index did not intersect the list item set", GH_ParamAccess.item);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // Declare variable for incoming data dump

            List<object> itemSet = new List<object>();
            int index = 0;
            bool flip = false;
            bool join = false;

            //Retrieve input list items

            DA.GetDataList(0, itemSet);
            DA.GetData(1, ref index);
            DA.GetData(2, ref flip);
            DA.GetData(3, ref join);

            List<object> sortSet = new List<object>();
            List<object> outSet = new List<object>();
            List<object> listHolder = new List<object>();

            bool intersected = true;
            // The sign of index is used again later to reverse the halves, so only its magnitude
            // picks the cut position here.
            int fixedIndex = Math.Abs(index);

            // With one item both halves hold that item, so the output is [A, A], or [A] when
            // joined.
            if (itemSet.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Cannot mirror cut with one list item, it will be mirrored normally.");
                fixedIndex = 0;
            }
            else if (fixedIndex > itemSet.Count -1)
            {
                // An index past the end is clamped to the last item, so the whole list is
                // mirrored; with five items and index 9 the cut lands on index 4.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Mirror index is outside of the list item set range, list item set cannot be further mirror cut.");
                fixedIndex = itemSet.Count - 1;
                intersected = false;
            }

            if (!flip)
            {
                // Example: items A B C D E with index 2 give sortSet A B C and listHolder C B A,
                // so the output is A B C C B A.
                for (int i = 0; i < fixedIndex + 1; i++)
                {
                    sortSet.Add(itemSet[i]);
                    listHolder.Add(itemSet[i]);
                }

                listHolder.Reverse();   
            }
            else 
            {
                // Example: items A B C D E with index 2 give sortSet E D C after the reverse and
                // listHolder C D E, so the output is E D C C D E.
                for (int i = fixedIndex; i < itemSet.Count; i++)
                {
                    sortSet.Add(itemSet[i]);
                    listHolder.Add(itemSet[i]);
                }

                sortSet.Reverse();
            }

            if (index < 0)
            {
                // Reversing both halves turns the non-flipped A B C C B A into C B A A B C, so the
                // mirrored copy now comes first.
                sortSet.Reverse();
                listHolder.Reverse();
            }

            outSet.AddRange(sortSet);
            outSet.AddRange(listHolder); 

            int? mirrorIndex = null;

            // Both halves always have the same length, so half the count is where the second half
            // starts; for A B C C B A it is 3.
            mirrorIndex = outSet.Count / 2;

            if (join)
            {
                if (!flip)
                {
                    if (index >= 0)
                    {
                        // The two middle items are the same element, so removing either copy gives
                        // one shared centre; A B C C B A becomes A B C B A.
                        outSet.RemoveAt(outSet.Count / 2);
                    }
                    else
                    {
                        outSet.RemoveAt((outSet.Count - 1) / 2);

                        mirrorIndex = (outSet.Count - 1) / 2;
                    }
                }

                if (flip)
                {
                    if (index >= 0)
                    {
                        outSet.RemoveAt((outSet.Count - 1) / 2);

                        mirrorIndex = (outSet.Count - 1) / 2;
                    }
                    else
                    {
                        outSet.RemoveAt(outSet.Count / 2);
                    }
                }

                // A joined list has no split point, so the Split Index output is set to null.
                mirrorIndex = null;
            }

            DA.SetDataList(0, outSet);
            DA.SetData(1, mirrorIndex);
            DA.SetData(2, intersected);



        }

        protected override System.Drawing.Bitmap Icon { get { return Resources.PfMirCutListIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        public override Guid ComponentGuid { get { return new Guid("ffbda2d7-2aa8-4214-b5b7-a1732104b7ad"); } }
    }
}
