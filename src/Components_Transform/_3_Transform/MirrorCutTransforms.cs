/*
 * Builds a mirrored sequence from a list of transforms. It keeps the items on one side of an
 * index, then appends a reversed copy so the set runs out and back to the mirror item.
 * SolveInstance does this in one pass: it clamps the index to the list, fills two temporary lists
 * with the kept items, reverses one of them (or both, for a negative index), and concatenates
 * them. It can then drop one of the two middle copies. Besides the list, it outputs the midpoint
 * for splitting and whether the index fell inside the list.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Drawing;
using Braravel.Properties;

namespace Braravel.Components.Components_Transform._3_Transform
{
    public class MirrorCutTransforms : GH_Component
    {
        #region Name and Ids

        public MirrorCutTransforms()
          : base("Mirror Cut Transforms", "MirCutTrans", "Cut a set of transforms at an index, mirror the kept side of the cut across the index, and combine it with the kept side.", "Braravel", "Transform")
        { }

        #endregion

        #region Solution code

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transforms", "X", "Set of transforms to mirror cut", GH_ParamAccess.list);
            // Only the absolute value of this index picks the cut; its sign only decides whether
            // both halves are reversed afterwards.
            pManager.AddIntegerParameter("Mirror Index", "Mi", "Index that the kept side of the transform set cut gets mirrored across." + Environment.NewLine + "Negative index reverses the mirror set and removes from the top.", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = Mirror after index, True = Mirror before index)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut transform set (removes the duplicate transform in the middle of the set)", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Mirror Cut", "M", "Resulting mirror cut transform set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut transform set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mirror index intersected the transform set, False if the mirror index did not intersect the transform set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // standard input vars
            List<GH_Transform> gIN = new List<GH_Transform>();
            int mirIndx = 0;
            bool flipSide = false;
            bool joinOut = false;

            // collect input
            DA.GetDataList(0, gIN);
            DA.GetData(1, ref mirIndx);
            DA.GetData(2, ref flipSide);
            DA.GetData(3, ref joinOut);

            // standard output var(s)
            List<GH_Transform> tOUT1 = new List<GH_Transform>();
            List<GH_Transform> tempTList = new List<GH_Transform>();
            List<GH_Transform> tempTList2 = new List<GH_Transform>();
            bool cutMir = true;

            // extra instance vars
            int cutI = Math.Abs(mirIndx);

            // index checks
            if (gIN.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot mirror cut with one transform, it will be mirrored normally.");
                // With a single item the cut is at 0, so the output is that item twice, or once
                // when joined.
                cutI = 0;
            }
            else if (cutI > gIN.Count - 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mirror index is outside of the transform set range, transform set cannot be further mirror cut.");
                // An index past the end is clamped to the last item, e.g. 7 on a list of 5 becomes
                // 4, so the whole list is kept and mirrored and Intersected reports false.
                cutI = gIN.Count - 1;
                cutMir = false;
            }

            // make the set
            if (flipSide == false)
            {
                // Not flipped: keep items 0 to cutI. With [A,B,C,D,E] and index 2, tempTList is
                // [A,B,C] and its reversed copy is [C,B,A], giving A,B,C,C,B,A.
                for (int i = 0; i < cutI + 1; i++)
                {
                    tempTList.Add(gIN[i]);
                    tempTList2.Add(gIN[i]);
                }
                tempTList2.Reverse();
            }
            else
            {
                // Flipped: keep items cutI to the end and reverse the first copy instead, so index
                // 2 gives E,D,C,C,D,E and the mirror item still sits in the middle.
                for (int i = cutI; i < gIN.Count; i++)
                {
                    tempTList.Add(gIN[i]);
                    tempTList2.Add(gIN[i]);
                }
                tempTList.Reverse();
            }

            // For a negative index both halves are reversed, so the set runs from the mirror
            // outward and back, e.g. -2 unflipped gives C,B,A,A,B,C.
            if (mirIndx < 0)
            {
                tempTList.Reverse();
                tempTList2.Reverse();
            }
            tOUT1.AddRange(tempTList);
            tOUT1.AddRange(tempTList2);

            // Both halves have the same length, so the count is even and Count/2 is the first
            // index of the second half; 6 items give 3, which splits back into the two halves.
            int? outTempInt = (tOUT1.Count / 2);
            // The two middle entries, at (Count-1)/2 and Count/2, are both the mirror item, so
            // removing either leaves one copy: A,B,C,C,B,A becomes A,B,C,B,A.
            if (joinOut == true)
            {
                if (flipSide == false)
                {
                    if (mirIndx >= 0)
                    {
                        tOUT1.RemoveAt(tOUT1.Count / 2);
                    }
                    else
                    {
                        tOUT1.RemoveAt((tOUT1.Count - 1) / 2);
                        outTempInt = (tOUT1.Count - 1) / 2;
                    }
                }
                if (flipSide == true)
                {
                    if (mirIndx >= 0)
                    {
                        tOUT1.RemoveAt((tOUT1.Count - 1) / 2);
                        outTempInt = (tOUT1.Count - 1) / 2;
                    }
                    else
                    {
                        tOUT1.RemoveAt(tOUT1.Count / 2);
                    }
                }
                // Once joined there is no duplicate to split at, so the split index output is
                // null.
                outTempInt = null;
            }

            // set output
            DA.SetDataList(0, tOUT1);
            DA.SetData(1, outTempInt);
            // False only when the index was clamped for lying beyond the list.
            DA.SetData(2, cutMir);
        }

        #endregion

        #region icon


        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfMirCutTransIcon; }
        }
        #endregion icon

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("784f20df-5b6f-40b1-b6af-ef89b60aaf03"); }
        }
    }
}
