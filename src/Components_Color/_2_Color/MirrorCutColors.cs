/*
 * Produces a color list made of a kept run of colors plus a mirrored copy of that run. Without
 * flip, the run goes from the start through the index; with flip, it goes from the index to the
 * end. A negative index uses its absolute value and reverses both halves at the end, so the copy
 * comes first. The copy is always the half in reversed order, and only that half gets the optional
 * alpha inversion and, for type 1, RGB inversion. Join then drops the copy's duplicate of the
 * middle color.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

using System.Drawing;

namespace Braravel.Components.Components_Color._2_Color
{
    public class MirrorCutColors : GH_Component
    {
        public MirrorCutColors()
          : base("Mirror Cut Colors", "MirCutCols",
              "Cut a set of colors at an index, mirror the kept side of the cut across the index, " +
                "and combine it with the kept side.",
              "Braravel", "Color")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Cl", "Set of colors to mirror cut", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Mirror Index", "Mi", "Index that the kept side of the color set cut gets mirrored across." +
                Environment.NewLine + "Negative index reverses the color set and removes from the top."
                , GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction " +
                "(False = Mirror after index, True = Mirror before index)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut color set " +
                "(removes the duplicate color in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the color set is mirrored" + Environment.NewLine + Environment.NewLine
                + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparencies (alpha values) " +
                "of the mirrored colors", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Mirror Cut", "M", "Resulting mirror cut color set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine +
                "To split the mirror cut color set at the mirror use this as the index input on Grasshopper's Split List component."
                , GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mirror index intersected the color set, " +
                "False if the mirror index did not intersect the color set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Color> colorSet = new List<Color>();
            DA.GetDataList(0, colorSet);

            int mirrorIndex = 0;
            DA.GetData(1, ref mirrorIndex);

            bool flip = false;
            DA.GetData(2, ref flip);

            bool join = false;
            DA.GetData(3, ref join);

            int mirrorType = 0;
            DA.GetData(4, ref mirrorType);

            bool invertAlpha = false;
            DA.GetData(5, ref invertAlpha);

            // Any mirror type other than 0 or 1 falls back to 0.
            if (mirrorType < 0 || mirrorType > 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    "Valid mirror type values are 0,1. " +
                    "Reflected mirror type will be used because the current mirror value is not in this range.");
                mirrorType = 0;
            }

            List<Color> mirrorCut = new List<Color>();
            List<Color> firstColorSet = new List<Color>();
            List<Color> secondColorSet = new List<Color>();

            // intersected stays true unless the index runs past the last color.
            bool intersected = true;
            int colorSetMidIndex = Math.Abs(mirrorIndex);

            // With one color, the index is forced to 0, so the result is that color plus its
            // mirrored copy: [a] gives [a, a'], where a' carries any inversions.
            if (colorSet.Count == 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    "Cannot mirror cut with one color, it will be mirrored normally.");
                colorSetMidIndex = 0;
            }

            else if (colorSetMidIndex > colorSet.Count - 1)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    "Mirror index is outside of the color set range, color set cannot be further mirror cut.");
                // An index past the end is clamped to the last color, so without flip the whole
                // list is mirrored. For example, index 9 on five colors acts as 4.
                colorSetMidIndex = colorSet.Count - 1;
                intersected = false;
            }

            if (!flip)
            {
                // Both halves hold colors 0 through the index, and reversing the second makes it
                // run back to the start. For example, index 2 on [a,b,c,d,e] gives [a,b,c] and
                // [c,b,a].
                for (int i = 0; i < colorSetMidIndex + 1; i++)
                {
                    firstColorSet.Add(colorSet[i]);
                    secondColorSet.Add(colorSet[i]);
                }
                secondColorSet.Reverse();

                if (invertAlpha)
                {

                    for (int i = 0; i < secondColorSet.Count; i++)
                    {

                        // With a non-negative index, the reversed second half is the copy. With a
                        // negative index, the first half is the copy, because the final reversal
                        // of both halves makes it the one running backward.
                        if (mirrorIndex >= 0)
                        {
                            // For values 0..255 this is 255 minus alpha, e.g. 200 becomes 55. Both
                            // halves have the same length, so index i is valid in either.
                            int newAlpha = Math.Abs(secondColorSet[i].A - 255);
                            secondColorSet[i] = Color.FromArgb(newAlpha, secondColorSet[i].R, secondColorSet[i].G, secondColorSet[i].B);
                        }

                        if (mirrorIndex < 0)
                        {
                            int newAlpha = Math.Abs(firstColorSet[i].A - 255);
                            firstColorSet[i] = Color.FromArgb(newAlpha, firstColorSet[i].R, firstColorSet[i].G, firstColorSet[i].B);
                        }
                    }
                }

                // Type 1 inverts R, G and B of that same half in the same way and keeps its alpha,
                // e.g. (255,100,0) becomes (0,155,255).
                if (mirrorType == 1)
                {
                    for (int i = 0; i < secondColorSet.Count; i++)
                    {
                        if (mirrorIndex >= 0)
                        {
                            int newR = Math.Abs(secondColorSet[i].R - 255);
                            int newG = Math.Abs(secondColorSet[i].G - 255);
                            int newB = Math.Abs(secondColorSet[i].B - 255);
                            secondColorSet[i] = Color.FromArgb(secondColorSet[i].A, newR, newG, newB);
                        }

                        else
                        {
                            int newR = Math.Abs(firstColorSet[i].R - 255);
                            int newG = Math.Abs(firstColorSet[i].G - 255);
                            int newB = Math.Abs(firstColorSet[i].B - 255);
                            firstColorSet[i] = Color.FromArgb(firstColorSet[i].A, newR, newG, newB);
                        }
                    }
                }
            }

            else
            {
                // Flip takes the index through the end and reverses the first half. For example,
                // index 2 on [a,b,c,d,e] gives [e,d,c] and [c,d,e], so here the first half is the
                // copy for a non-negative index.
                for (int i = colorSetMidIndex; i < colorSet.Count; i++)
                {
                    firstColorSet.Add(colorSet[i]);
                    secondColorSet.Add(colorSet[i]);
                }
                firstColorSet.Reverse();

                if (invertAlpha)
                {
                    for (int i = 0; i < secondColorSet.Count; i++)
                    {
                        if (mirrorIndex >= 0)
                        {
                            int newAlpha = Math.Abs(firstColorSet[i].A - 255);
                            firstColorSet[i] = Color.FromArgb(newAlpha, firstColorSet[i].R, firstColorSet[i].G, firstColorSet[i].B);
                        }

                        if (mirrorIndex < 0)
                        {
                            int newAlpha = Math.Abs(secondColorSet[i].A - 255);
                            secondColorSet[i] = Color.FromArgb(newAlpha, secondColorSet[i].R, secondColorSet[i].G, secondColorSet[i].B);
                        }
                    }
                }

                if (mirrorType == 1)
                {
                    for (int i = 0; i < firstColorSet.Count; i++)
                    {
                        if (mirrorIndex >= 0)
                        {
                            int newR = Math.Abs(firstColorSet[i].R - 255);
                            int newG = Math.Abs(firstColorSet[i].G - 255);
                            int newB = Math.Abs(firstColorSet[i].B - 255);
                            firstColorSet[i] = Color.FromArgb(firstColorSet[i].A, newR, newG, newB);
                        }
                        else
                        {
                            int newR = Math.Abs(secondColorSet[i].R - 255);
                            int newG = Math.Abs(secondColorSet[i].G - 255);
                            int newB = Math.Abs(secondColorSet[i].B - 255);
                            secondColorSet[i] = Color.FromArgb(secondColorSet[i].A, newR, newG, newB);
                        }
                    }
                }
            }

            // Reversing both halves in place before concatenating flips the direction for a
            // negative index. For example, without flip, index -2 on [a,b,c,d,e] gives
            // [c',b',a',a,b,c].
            if (mirrorIndex < 0)
            {
                firstColorSet.Reverse();
                secondColorSet.Reverse();
            }

            mirrorCut.AddRange(firstColorSet);
            mirrorCut.AddRange(secondColorSet);

            int? splittingIndex = null;
            // Both halves are equal in length, so Count / 2 is where the second half starts, e.g.
            // 6 gives 3.
            splittingIndex = mirrorCut.Count / 2;

            // The halves meet on two copies of the middle color, and join removes the one in the
            // copy half, so the unaltered middle color stays. Count is even here, so Count / 2 is
            // the second half's first item and (Count - 1) / 2 is the first half's last, e.g. 3
            // and 2 for six colors.
            if (join)
            {
                if (!flip)
                {
                    if (mirrorIndex >= 0)
                    {
                        mirrorCut.RemoveAt(mirrorCut.Count / 2);
                    }

                    else
                    {
                        mirrorCut.RemoveAt((mirrorCut.Count - 1) / 2);
                        splittingIndex = (mirrorCut.Count - 1) / 2;
                    }
                }

                if (flip)
                {
                    if (mirrorIndex >= 0)
                    {
                        mirrorCut.RemoveAt((mirrorCut.Count - 1) / 2);
                        splittingIndex = (mirrorCut.Count - 1) / 2;
                    }

                    else
                    {
                        mirrorCut.RemoveAt(mirrorCut.Count / 2);
                    }
                }

                splittingIndex = null;
            }

            DA.SetDataList(0, mirrorCut);
            // splittingIndex is null whenever join is set, so the Split Index output then gets
            // null.
            DA.SetData(1, splittingIndex);
            DA.SetData(2, intersected);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                //You can add image files to your project resources and access them like this:
                return Braravel.Properties.Resources.PfMirCutColsIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            // manages visibility state of the control on the toolbar
            get
            {
                // Secondary places the component in the second section of its toolbar panel.
                return GH_Exposure.secondary;
            }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it has to
            // stay fixed.
            get { return new Guid("9e451e7c-e305-4a29-b765-6eb124e51e16"); }
        }
    }
}
