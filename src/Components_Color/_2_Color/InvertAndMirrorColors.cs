/*
 * Grasshopper components that invert one color or mirror a list of colors, either around a chosen
 * index (mirror cut) or around the list's end or start (mirror combine). Each SolveInstance reads
 * its inputs and builds a kept half and a reversed half as separate lists. It can tint the half
 * that acts as the mirror image by inverting its alpha or RGB channels as 255 minus the channel,
 * then joins the halves and can drop the duplicated color at the seam. The components share no
 * state, and every call works only on lists it creates itself. The two mirror-cut classes run the
 * same steps, and so do the two mirror-combine classes.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_Color._2_Color
{
    /// <summary>
    /// Mirror-cut component with hidden exposure. It keeps the colors on one side of the mirror
    /// index, including the color at the index, and pairs them with a reversed copy. One of the two
    /// halves can be tinted.
    /// </summary>
    public class MirrorCutColors_OBSOLETE_2 : GH_Component
    {
        //Class.
        public MirrorCutColors_OBSOLETE_2()
            : base("Mirror Cut Colors", "MirCutCols",
                "Cut a set of colors at an index, mirror the kept side of the cut across the index, and combine it with the kept side.",
                "Braravel", "Color")
        { }

        /// <summary>
        /// SolveInstance reads inputs by position, so this order fixes the indices 0 to 5 used
        /// there.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to mirror cut", GH_ParamAccess.list);
            // The sign matters as well as the size: SolveInstance uses the sign to choose which
            // half is tinted and whether both halves are reversed at the end.
            pManager.AddIntegerParameter("Mirror Index", "Mi", "Index that the kept side of the color set cut gets mirrored across." + Environment.NewLine + "Negative index reverses the color set and removes from the top.", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (false = Mirror after index, true = Mirror before index)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut color set (removes the duplicate color in the middle of the set)", GH_ParamAccess.item, false);
            // SolveInstance warns on values outside 0..1 and falls back to 0.
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the color set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparencies (alpha values) of the mirrored colors", GH_ParamAccess.item, false);
        }

        /// <summary>
        /// The output order must match the SetData indices 0, 1 and 2 at the end of SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Mirror Cut", "M", "Resulting mirror cut color set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut color set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mirror index intersected the color set, False if the mirror index did not intersect the color set", GH_ParamAccess.item);
        }

        /// <summary>
        /// Builds two equal-length halves from the cut and tints the one that reads as the
        /// reflection. It reverses both halves for a negative index, joins them, and can remove the
        /// tinted copy of the seam color. Example with A B C D E, index 2 and no flip: kept A B C,
        /// copy C B A, result A B C C' B' A', where primes mark tinted colors.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Constructors.
            List<Color> inCols = new List<Color>();
            int mirInd = 0;
            bool flip = false;
            bool join = false;
            int mType = 0;
            bool alpha = false;

            // Inputs.
            DA.GetDataList(0, inCols);
            // The signed value is kept beside its absolute value because the later branches test
            // mirInd's sign, not mirIndAbs.
            DA.GetData(1, ref mirInd);
            DA.GetData(2, ref flip);
            DA.GetData(3, ref join);
            DA.GetData(4, ref mType);
            DA.GetData(5, ref alpha);

            // Check mType value.
            if (mType < 0 || mType > 1)
            {
                // Covers values such as 2 or -1.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                mType = 0;
            }

            // Sub-Constructors.
            List<Color> mirCols = new List<Color>();
            List<Color> kepCols = new List<Color>();
            List<Color> revCols = new List<Color>();
            // Stays true unless the index is clamped below.
            bool intersect = true;
            // The cut position is the magnitude, so 2 and -2 cut at the same color. Math.Abs
            // throws OverflowException for int.MinValue.
            int mirIndAbs = Math.Abs(mirInd);

            // Special cases.
            if (inCols.Count == 1)
            {
                // One color forces the cut to 0 whatever the index is, and Intersected stays true.
                // The result is that color followed by its mirrored copy, or the color alone when
                // joined.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot mirror cut with one color, it will be mirrored normally.");
                mirIndAbs = 0;
            }
            else if (mirIndAbs > inCols.Count - 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mirror index is outside of the color set range, color set cannot be further mirror cut.");
                // Clamps to the last index. For example, with 5 colors an index of 7 or -7 becomes
                // 4, so the whole set is kept.
                mirIndAbs = inCols.Count - 1;
                intersect = false;
            }

            // Remap colors based on the flip option and the mirror index.
            if (flip == false)
            {
                // Without flip, indices 0 through mirIndAbs are kept inclusively, so each half
                // holds mirIndAbs + 1 colors.
                for (int i = 0; i < mirIndAbs + 1; i++)
                {
                    kepCols.Add(inCols[i]);
                    revCols.Add(inCols[i]);
                }
                // Reversing the copy puts the cut color first in revCols, so for a non-negative
                // index the two halves meet at that color.
                revCols.Reverse();

                if (alpha == true)
                {
                    // For a non-negative index the reversed copy is tinted. For a negative index
                    // the kept half is tinted instead, because after the final reversal it becomes
                    // the first half and reads as the reflection. Both lists have the same length,
                    // so bounding by revCols.Count keeps kepCols indices in range.
                    for (int j = 0; j < revCols.Count; j++)
                    {
                        if (mirInd >= 0)
                        {
                            // For a channel in 0..255, |x - 255| equals 255 - x. For example,
                            // alpha 200 becomes 55, and 255 (opaque) becomes 0.
                            int newAlpha = Math.Abs(revCols[j].A - 255);
                            revCols[j] = Color.FromArgb(newAlpha, revCols[j].R, revCols[j].G, revCols[j].B);
                        }
                        if (mirInd < 0)
                        {
                            int newAlpha = Math.Abs(kepCols[j].A - 255);
                            kepCols[j] = Color.FromArgb(newAlpha, kepCols[j].R, kepCols[j].G, kepCols[j].B);
                        }
                    }
                }

                // Uses the same choice of half as the alpha step. RGB inversion keeps whatever
                // alpha that step left, e.g. (A 55, R 10, G 20, B 30) becomes (A 55, R 245, G 235,
                // B 225).
                if (mType == 1)
                {
                    for (int k = 0; k < revCols.Count; k++)
                    {
                        if (mirInd >= 0)
                        {
                            int newR = Math.Abs(revCols[k].R - 255);
                            int newG = Math.Abs(revCols[k].G - 255);
                            int newB = Math.Abs(revCols[k].B - 255);
                            revCols[k] = Color.FromArgb(revCols[k].A, newR, newG, newB);
                        }
                        else
                        {
                            int newR = Math.Abs(kepCols[k].R - 255);
                            int newG = Math.Abs(kepCols[k].G - 255);
                            int newB = Math.Abs(kepCols[k].B - 255);
                            kepCols[k] = Color.FromArgb(kepCols[k].A, newR, newG, newB);
                        }
                    }
                }
            }
            else
            {
                // With flip, the colors from mirIndAbs to the last color are kept. With A B C D E
                // and index 2 this keeps C D E, so each half holds count - mirIndAbs colors.
                for (int i = mirIndAbs; i < inCols.Count; i++)
                {
                    kepCols.Add(inCols[i]);
                    revCols.Add(inCols[i]);
                }
                // Here the kept half is reversed instead of the copy, giving E D C then C D E, so
                // the cut color again sits where the halves meet.
                kepCols.Reverse();

                if (alpha == true)
                {
                    // With flip, the reversed kept half comes first and reads as the mirror image,
                    // so it is tinted for a non-negative index. The copy is tinted for a negative
                    // one. The bound uses revCols.Count, which equals kepCols.Count.
                    for (int j = 0; j < revCols.Count; j++)
                    {
                        if (mirInd >= 0)
                        {
                            int newAlpha = Math.Abs(kepCols[j].A - 255);
                            kepCols[j] = Color.FromArgb(newAlpha, kepCols[j].R, kepCols[j].G, kepCols[j].B);
                        }
                        if (mirInd < 0)
                        {
                            int newAlpha = Math.Abs(revCols[j].A - 255);
                            revCols[j] = Color.FromArgb(newAlpha, revCols[j].R, revCols[j].G, revCols[j].B);
                        }
                    }
                }

                // Uses the same half selection as the alpha step above, so alpha and RGB inversion
                // always land on the same list.
                if (mType == 1)
                {
                    for (int k = 0; k < kepCols.Count; k++)
                    {
                        if (mirInd >= 0)
                        {
                            int newR = Math.Abs(kepCols[k].R - 255);
                            int newG = Math.Abs(kepCols[k].G - 255);
                            int newB = Math.Abs(kepCols[k].B - 255);
                            kepCols[k] = Color.FromArgb(kepCols[k].A, newR, newG, newB);
                        }
                        else
                        {
                            int newR = Math.Abs(revCols[k].R - 255);
                            int newG = Math.Abs(revCols[k].G - 255);
                            int newB = Math.Abs(revCols[k].B - 255);
                            revCols[k] = Color.FromArgb(revCols[k].A, newR, newG, newB);
                        }
                    }
                }
            }

            // Reverses both halves in place without swapping them. On A B C D E with index -2, no
            // flip gives C' B' A' A B C and flip gives C D E E' D' C'. For negative indices the
            // seam therefore falls at the first or the last input color rather than at the cut
            // color.
            if (mirInd < 0)
            {
                kepCols.Reverse();
                revCols.Reverse();
            }

            // Combine color sets. Kept side can have join applied.
            mirCols.AddRange(kepCols);
            mirCols.AddRange(revCols);

            // Splitting index data. (mirCols.Count / 2) is the index regardless of join or flip value.
            int? splitInd = mirCols.Count / 2;

            // Apply join.
            if (join == true)
            {
                // Each branch removes the tinted copy of the seam color. It uses index Count/2
                // when the tinted half is second and (Count−1)/2 when it is first. Traces with A B
                // C D E: index 2, no flip, A B C C' B' A' loses index 3 (C'). Index -2, no flip,
                // C' B' A' A B C loses index 2 (A'). Index 2, flip, E' D' C' C D E loses index 2
                // (C'). Index -2, flip, C D E E' D' C' loses index 3 (E').
                if (flip == false)
                {
                    if (mirInd >= 0)
                    {
                        mirCols.RemoveAt(mirCols.Count / 2);
                    }
                    else
                    {
                        mirCols.RemoveAt((mirCols.Count - 1) / 2);
                        splitInd = (mirCols.Count - 1) / 2;
                    }
                }
                if (flip == true)
                {
                    if (mirInd >= 0)
                    {
                        mirCols.RemoveAt((mirCols.Count - 1) / 2);
                        splitInd = (mirCols.Count - 1) / 2;
                    }
                    else
                    {
                        mirCols.RemoveAt(mirCols.Count / 2);
                    }
                }
            }

            // If join is true the splitInd has no purpose.
            if (join == true)
            {
                splitInd = null;
            }

            DA.SetDataList(0, mirCols);
            DA.SetData(1, splitInd);
            // False only when the index exceeded the last index of a list with more than one
            // color.
            DA.SetData(2, intersect);
        }

        /// <summary>
        /// The same icon resource as the other mirror-cut class.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfMirCutColsIcon;

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar tabs.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// The fixed GUID is how Grasshopper identifies this component type, so changing it
        /// detaches existing placed instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("e1b1344a-44b7-42d7-bfde-1f5d2f815be1");
    }

    /// <summary>
    /// Single-item component that replaces each RGB channel with 255 minus its value and, if asked,
    /// does the same to alpha.
    /// </summary>
    public class InvertColor : GH_Component
    {
        //Class.
        public InvertColor()
            : base("Invert Color", "InvCol",
                "Invert a color.",
                "Braravel", "Color")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Color", "Cl", "Color to invert", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparency (alpha value) of the color", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Inverted", "I", "Resulting inverted color", GH_ParamAccess.item);
        }

        /// <summary>
        /// Example: (A 255, R 10, G 20, B 30) becomes (255, 245, 235, 225). With Alpha true, A
        /// becomes 0.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Constructors.
            Color inCol = new Color();
            bool alpha = false;
            Color invCol = new Color();

            // Inputs.
            DA.GetData(0, ref inCol);
            DA.GetData(1, ref alpha);

            // Remap the color.
            int newAlpha = inCol.A;
            if (alpha == true)
            {
                newAlpha = Math.Abs(inCol.A - 255);
            }
            // Channels are bytes in 0..255, so each result stays in range for Color.FromArgb.
            int newR = Math.Abs(inCol.R - 255);
            int newG = Math.Abs(inCol.G - 255);
            int newB = Math.Abs(inCol.B - 255);
            invCol = Color.FromArgb(newAlpha, newR, newG, newB);

            DA.SetData(0, invCol);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfInvColIcon;

        /// <summary>
        /// Secondary exposure places it in the second group of its tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Fixed identifier for this component type; it must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("21de06ee-21b1-4248-b041-09d8a39f2d2e");
    }

    /// <summary>
    /// Hidden mirror-combine variant. It runs the same steps as MirrorCombineColors; only the first
    /// input's nickname, the exposure and the GUID differ.
    /// </summary>
    public class MirrorCombineColors_OBSOLETE : GH_Component
    {
        //Class.
        public MirrorCombineColors_OBSOLETE()
            : base("Mirror Combine Colors", "MirComCols",
                "Mirror a set of colors across its end or start and combine it with the original set.",
                "Braravel", "Color")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to mirror combine", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (false = End of set, true = Start of set)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror combined color set (removes the duplicate color in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the color set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparencies (alpha values) of the mirrored colors", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Mirrored", "M", "Resulting mirror combined color set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror combined color set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reverses a copy of the whole list and tints that copy. The copy goes after the original
        /// (no flip) or before it (flip). Join can then drop the tinted copy of the seam color.
        /// Example A B C without flip gives A B C C' B' A'.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Constructors.
            List<Color> inCols = new List<Color>();
            bool flip = false;
            bool join = false;
            int mType = 0;
            bool alpha = false;

            // Inputs.
            DA.GetDataList(0, inCols);
            DA.GetData(1, ref flip);
            DA.GetData(2, ref join);
            DA.GetData(3, ref mType);
            DA.GetData(4, ref alpha);

            // Check mType value.
            if (mType < 0 || mType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                mType = 0;
            }

            // Sub-Constructors.
            List<Color> mirCols = new List<Color>();
            List<Color> revCols = new List<Color>();

            // Remap alpha values.
            revCols.AddRange(inCols);
            revCols.Reverse();
            if (alpha == true)
            {
                for (int i = 0; i < revCols.Count; i++)
                {
                    // Same 255 − x inversion as the mirror-cut components, e.g. alpha 255 becomes
                    // 0.
                    int newAlpha = Math.Abs(revCols[i].A - 255);
                    revCols[i] = Color.FromArgb(newAlpha, revCols[i].R, revCols[i].G, revCols[i].B);
                }
            }

            // Remap colors based on the mirror type option.
            if (mType == 1)
            {
                for (int i = 0; i < revCols.Count; i++)
                {
                    // Keeps the alpha from the previous step, so Alpha and Mirror Type can be
                    // combined.
                    int newR = Math.Abs(revCols[i].R - 255);
                    int newG = Math.Abs(revCols[i].G - 255);
                    int newB = Math.Abs(revCols[i].B - 255);
                    revCols[i] = Color.FromArgb(revCols[i].A, newR, newG, newB);
                }
            }

            // Combine color sets based on flip and join options.
            if (flip == false)
            {
                // Gives 2n colors for n inputs. Join removes index n, the tinted copy of the last
                // color, so A B C C' B' A' becomes A B C B' A'.
                mirCols.AddRange(inCols);
                mirCols.AddRange(revCols);
                if (join == true)
                {
                    mirCols.RemoveAt(mirCols.Count / 2);
                }
            }
            else
            {
                // The tinted copy comes first, e.g. C' B' A' A B C. Here (6 − 1) / 2 = 2 removes
                // A', leaving the original first color at the seam.
                mirCols.AddRange(revCols);
                mirCols.AddRange(inCols);
                if (join == true)
                {
                    mirCols.RemoveAt((mirCols.Count - 1) / 2);
                }
            }

            // Stays null when joined, because the odd-length joined list has no two equal halves.
            int? splitInd = null;
            if (join == false)
            {
                // Equals the input count n, e.g. 6 / 2 = 3.
                splitInd = mirCols.Count / 2;
            }

            DA.SetDataList(0, mirCols);
            DA.SetData(1, splitInd);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfMirComColsIcon;

        /// <summary>
        /// Hidden exposure keeps this variant off the toolbar tabs.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid => new Guid("45040ebf-8ce5-443e-bf26-05d71d8c4f45");
    }

    /// <summary>
    /// Toolbar version of mirror combine; its first input has nickname "Cl".
    /// </summary>
    public class MirrorCombineColors : GH_Component
    {
        //Class.
        public MirrorCombineColors()
            : base("Mirror Combine Colors", "MirComCols",
                "Mirror a set of colors across its end or start and combine it with the original set.",
                "Braravel", "Color")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "Cl", "Set of colors to mirror combine", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = End of set, True = Start of set)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror combined color set (removes the duplicate color in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the color set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparencies (alpha values) of the mirrored colors", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Mirrored", "M", "Resulting mirror combined color set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror combined color set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
        }

        /// <summary>
        /// Same steps as the hidden mirror-combine variant: reverse a copy, tint it, place it after
        /// or before the original, and optionally remove the tinted seam color.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Constructors.
            List<Color> inCols = new List<Color>();
            bool flip = false;
            bool join = false;
            int mType = 0;
            bool alpha = false;

            // Inputs.
            DA.GetDataList(0, inCols);
            DA.GetData(1, ref flip);
            DA.GetData(2, ref join);
            DA.GetData(3, ref mType);
            DA.GetData(4, ref alpha);

            // Check mType value.
            if (mType < 0 || mType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                mType = 0;
            }

            // Sub-Constructors.
            List<Color> mirCols = new List<Color>();
            List<Color> revCols = new List<Color>();

            // Remap alpha values.
            revCols.AddRange(inCols);
            revCols.Reverse();
            if (alpha == true)
            {
                for (int i = 0; i < revCols.Count; i++)
                {
                    int newAlpha = Math.Abs(revCols[i].A - 255);
                    revCols[i] = Color.FromArgb(newAlpha, revCols[i].R, revCols[i].G, revCols[i].B);
                }
            }

            // Remap colors based on the mirror type option.
            if (mType == 1)
            {
                for (int i = 0; i < revCols.Count; i++)
                {
                    int newR = Math.Abs(revCols[i].R - 255);
                    int newG = Math.Abs(revCols[i].G - 255);
                    int newB = Math.Abs(revCols[i].B - 255);
                    revCols[i] = Color.FromArgb(revCols[i].A, newR, newG, newB);
                }
            }

            // Combine color sets based on flip and join options.
            if (flip == false)
            {
                mirCols.AddRange(inCols);
                mirCols.AddRange(revCols);
                if (join == true)
                {
                    // The removed index n is the tinted copy of the last input color. With 4
                    // inputs, index 4 leaves a 7-color result.
                    mirCols.RemoveAt(mirCols.Count / 2);
                }
            }
            else
            {
                mirCols.AddRange(revCols);
                mirCols.AddRange(inCols);
                if (join == true)
                {
                    // The removed index (2n − 1) / 2, which is n − 1, is the tinted copy of the
                    // first input color.
                    mirCols.RemoveAt((mirCols.Count - 1) / 2);
                }
            }

            int? splitInd = null;
            if (join == false)
            {
                // Half of 2n, so the split falls exactly where the reversed copy starts or ends.
                splitInd = mirCols.Count / 2;
            }

            DA.SetDataList(0, mirCols);
            DA.SetData(1, splitInd);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfMirComColsIcon;

        /// <summary>
        /// Secondary exposure places it in the second group of the Color tab.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("2ee92adc-2106-46eb-9abf-9857cd43d496");
    }
    #region Obsolete Components

    /// <summary>
    /// Another hidden mirror-cut variant. Its inputs, outputs and SolveInstance steps match
    /// MirrorCutColors_OBSOLETE_2; only the GUID differs.
    /// </summary>
    public class MirrorCutColors_OBSOLETE : GH_Component
    {
        //Class.
        public MirrorCutColors_OBSOLETE()
            : base("Mirror Cut Colors", "MirCutCols",
                "Cut a set of colors at an index, mirror the kept side of the cut across the index, and combine it with the kept side.",
                "Braravel", "Color")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddColourParameter("Colors", "C", "Set of colors to mirror cut", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Mirror Index", "Mi", "Index that the kept side of the color set cut gets mirrored across." + Environment.NewLine + "Negative index reverses the color set and removes from the top.", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (false = Mirror after index, true = Mirror before index)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut color set (removes the duplicate color in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the color set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Alpha", "a", "Invert the transparencies (alpha values) of the mirrored colors", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddColourParameter("Mirror Cut", "M", "Resulting mirror cut color set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut color set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mirror index intersected the color set, False if the mirror index did not intersect the color set", GH_ParamAccess.item);
        }

        /// <summary>
        /// Identical to the other mirror-cut SolveInstance. With A B C D E and index 2, flip gives
        /// E' D' C' C D E, and join then drops C'.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Constructors.
            List<Color> inCols = new List<Color>();
            int mirInd = 0;
            bool flip = false;
            bool join = false;
            int mType = 0;
            bool alpha = false;

            // Inputs.
            DA.GetDataList(0, inCols);
            DA.GetData(1, ref mirInd);
            DA.GetData(2, ref flip);
            DA.GetData(3, ref join);
            DA.GetData(4, ref mType);
            DA.GetData(5, ref alpha);

            // Check mType value.
            if (mType < 0 || mType > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                mType = 0;
            }

            // Sub-Constructors.
            List<Color> mirCols = new List<Color>();
            List<Color> kepCols = new List<Color>();
            List<Color> revCols = new List<Color>();
            bool intersect = true;
            // The magnitude is the cut position; the sign is read later from mirInd itself.
            int mirIndAbs = Math.Abs(mirInd);

            // Special cases.
            if (inCols.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot mirror cut with one color, it will be mirrored normally.");
                // One color forces a cut at 0, giving the color and its copy.
                mirIndAbs = 0;
            }
            else if (mirIndAbs > inCols.Count - 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mirror index is outside of the color set range, color set cannot be further mirror cut.");
                // Clamping keeps the whole list, and Intersected becomes false.
                mirIndAbs = inCols.Count - 1;
                intersect = false;
            }

            // Remap colors based on the flip option and the mirror index.
            if (flip == false)
            {
                for (int i = 0; i < mirIndAbs + 1; i++)
                {
                    kepCols.Add(inCols[i]);
                    revCols.Add(inCols[i]);
                }
                // Puts the cut color first in the copy so the two halves meet at it.
                revCols.Reverse();

                if (alpha == true)
                {
                    // The tinted list depends on mirInd's sign: the copy for non-negative, the
                    // kept half for negative.
                    for (int j = 0; j < revCols.Count; j++)
                    {
                        if (mirInd >= 0)
                        {
                            int newAlpha = Math.Abs(revCols[j].A - 255);
                            revCols[j] = Color.FromArgb(newAlpha, revCols[j].R, revCols[j].G, revCols[j].B);
                        }
                        if (mirInd < 0)
                        {
                            int newAlpha = Math.Abs(kepCols[j].A - 255);
                            kepCols[j] = Color.FromArgb(newAlpha, kepCols[j].R, kepCols[j].G, kepCols[j].B);
                        }
                    }
                }

                if (mType == 1)
                {
                    for (int k = 0; k < revCols.Count; k++)
                    {
                        if (mirInd >= 0)
                        {
                            int newR = Math.Abs(revCols[k].R - 255);
                            int newG = Math.Abs(revCols[k].G - 255);
                            int newB = Math.Abs(revCols[k].B - 255);
                            revCols[k] = Color.FromArgb(revCols[k].A, newR, newG, newB);
                        }
                        else
                        {
                            int newR = Math.Abs(kepCols[k].R - 255);
                            int newG = Math.Abs(kepCols[k].G - 255);
                            int newB = Math.Abs(kepCols[k].B - 255);
                            kepCols[k] = Color.FromArgb(kepCols[k].A, newR, newG, newB);
                        }
                    }
                }
            }
            else
            {
                for (int i = mirIndAbs; i < inCols.Count; i++)
                {
                    kepCols.Add(inCols[i]);
                    revCols.Add(inCols[i]);
                }
                // With flip, the kept half is reversed and leads the result.
                kepCols.Reverse();

                if (alpha == true)
                {
                    for (int j = 0; j < revCols.Count; j++)
                    {
                        if (mirInd >= 0)
                        {
                            int newAlpha = Math.Abs(kepCols[j].A - 255);
                            kepCols[j] = Color.FromArgb(newAlpha, kepCols[j].R, kepCols[j].G, kepCols[j].B);
                        }
                        if (mirInd < 0)
                        {
                            int newAlpha = Math.Abs(revCols[j].A - 255);
                            revCols[j] = Color.FromArgb(newAlpha, revCols[j].R, revCols[j].G, revCols[j].B);
                        }
                    }
                }

                if (mType == 1)
                {
                    for (int k = 0; k < kepCols.Count; k++)
                    {
                        if (mirInd >= 0)
                        {
                            int newR = Math.Abs(kepCols[k].R - 255);
                            int newG = Math.Abs(kepCols[k].G - 255);
                            int newB = Math.Abs(kepCols[k].B - 255);
                            kepCols[k] = Color.FromArgb(kepCols[k].A, newR, newG, newB);
                        }
                        else
                        {
                            int newR = Math.Abs(revCols[k].R - 255);
                            int newG = Math.Abs(revCols[k].G - 255);
                            int newB = Math.Abs(revCols[k].B - 255);
                            revCols[k] = Color.FromArgb(revCols[k].A, newR, newG, newB);
                        }
                    }
                }
            }

            // For a negative index both halves are reversed in place, moving the seam to the first
            // or last input color.
            if (mirInd < 0)
            {
                kepCols.Reverse();
                revCols.Reverse();
            }

            // Combine color sets. Kept side can have join applied.
            mirCols.AddRange(kepCols);
            mirCols.AddRange(revCols);

            // Splitting index data. (mirCols.Count / 2) is the index regardless of join or flip value.
            int? splitInd = mirCols.Count / 2;

            // Apply join.
            if (join == true)
            {
                // Removes the tinted duplicate at the seam, at Count/2 or (Count−1)/2 depending on
                // which half is tinted.
                if (flip == false)
                {
                    if (mirInd >= 0)
                    {
                        mirCols.RemoveAt(mirCols.Count / 2);
                    }
                    else
                    {
                        mirCols.RemoveAt((mirCols.Count - 1) / 2);
                        splitInd = (mirCols.Count - 1) / 2;
                    }
                }
                if (flip == true)
                {
                    if (mirInd >= 0)
                    {
                        mirCols.RemoveAt((mirCols.Count - 1) / 2);
                        splitInd = (mirCols.Count - 1) / 2;
                    }
                    else
                    {
                        mirCols.RemoveAt(mirCols.Count / 2);
                    }
                }
            }

            // If join is true the splitInd has no purpose.
            if (join == true)
            {
                splitInd = null;
            }

            DA.SetDataList(0, mirCols);
            DA.SetData(1, splitInd);
            // False only after clamping an out-of-range index.
            DA.SetData(2, intersect);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfMirCutColsIcon;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// This GUID differs from the other mirror-cut class, so Grasshopper treats the two as
        /// separate component types.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("1d244c0c-4278-44bb-aac0-9e28cdf13d24"); }
        }
    }
    #endregion
}
