/*
 * Cuts an interval list at an index and mirrors the kept part across it. Without Flip, the items
 * up to and including the index are kept and followed by their reversed copy. With Flip, the items
 * from the index to the end are kept and preceded by their reversed copy. A negative index uses
 * its absolute value and then reverses both halves. Join removes one middle duplicate, a split
 * index is output only when not joined, and a flag reports whether the index fell inside the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Domain._3_Domain
{
    public class MirrorCutDomains : GH_Component
    {
        public MirrorCutDomains()
            : base("Mirror Cut Domains", "MirCutDoms", "Cut a set of domains at an index, mirror the kept side of the cut across the index, and combine it with the kept side.", "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains to mirror cut", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Mirror Index", "Mi", "Index that the kept side of the domain set cut gets mirrored across." + Environment.NewLine + "Negative index reverses the domain set and removes from the top.", GH_ParamAccess.item ,0);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = Mirror after index, True = Mirror before index)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror cut domain set (removes the duplicate domain in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the domain set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Mirror Cut", "M", "Resulting mirror cut domain set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirror cut domain set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mirror index intersected the domain set, False if the mirror index did not intersect the domain set", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> domains = new List<Interval>();
            DA.GetDataList(0, domains);
            int mirrorindex = 0;
            DA.GetData(1, ref mirrorindex);
            bool flip = false;
            DA.GetData(2, ref flip);
            bool join = false;
            DA.GetData(3, ref join);
            int mirrortype = 0;
            DA.GetData(4, ref mirrortype);
            // Mirror type values outside 0 and 1 fall back to 0 with a warning.
            if (mirrortype < 0 || mirrortype > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                mirrortype = 0;
            }
            List<Interval> mirrored = new List<Interval>();
            // mirrored1 becomes the first half of the output and mirrored2 the second; the loops
            // below fill both with the same slice and then reverse one of them.
            List<Interval> mirrored1 = new List<Interval>();
            List<Interval> mirrored2 = new List<Interval>();
            bool intersect = true;
            int absMirrorIndex = Math.Abs(mirrorindex);
            // A single domain forces the index to 0, so the result is that domain followed by its
            // copy; Intersected stays true in this case.
            if(domains.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot mirror cut with one domain, it will be mirrored normally.");
                absMirrorIndex = 0;
            }
            else if (absMirrorIndex > domains.Count - 1)
            {
                // An index beyond the last position is clamped to Count-1, so the whole list is
                // mirrored and Intersected is reported false; with four domains an index of 10 or
                // -10 becomes 3.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mirror index is outside of the domain set range, domains set cannot be further mirror cut.");
                absMirrorIndex = domains.Count-1;
                intersect = false;
            }
            if (!flip)
            {
                // Example without Flip, with domains A,B,C,D and index 1: both lists get A,B and
                // the second is reversed, giving A,B,B,A with split index 2.
                for (int i = 0; i < absMirrorIndex + 1; i++)
                {
                    mirrored1.Add(domains[i]);
                    mirrored2.Add(domains[i]);
                }
                mirrored2.Reverse();
                if (mirrortype ==1)
                {
                    for (int j = 0; j < mirrored2.Count; j++)
                    {
                        // With a non-negative index the reversed copy is negated. With a negative
                        // index the forward slice is negated instead, and after both halves are
                        // reversed later the negated values sit in the first half.
                        if (mirrorindex >= 0)
                        {
                            mirrored2[j] = new Interval(-mirrored2[j].T0, -mirrored2[j].T1);
                        }
                        else
                        {
                            mirrored1[j] = new Interval(-mirrored1[j].T0, -mirrored1[j].T1);
                        }
                    }
                }
            }
            else
            {
                // Example with Flip, with domains A,B,C,D and index 1: both lists get B,C,D and
                // the first is reversed, giving D,C,B,B,C,D with split index 3.
                for (int i = absMirrorIndex; i < domains.Count; i++)
                {
                    mirrored1.Add(domains[i]);
                    mirrored2.Add(domains[i]);
                }
                mirrored1.Reverse();
                if (mirrortype == 1)
                {
                    for (int j = 0; j < mirrored1.Count; j++)
                    {
                        // The reversed slice is negated for a non-negative index and the forward
                        // slice for a negative one; after the later reversal, a negative index
                        // leaves the negated values in the second half.
                        if (mirrorindex >= 0)
                        {
                            mirrored1[j] = new Interval(-mirrored1[j].T0, -mirrored1[j].T1);
                        }
                        else
                        {
                            mirrored2[j] = new Interval(-mirrored2[j].T0, -mirrored2[j].T1);
                        }
                    }
                }
            }
            // Reversing both halves turns A,B,B,A (index -1, no Flip) into B,A,A,B, so a negative
            // index mirrors in the opposite direction.
            if (mirrorindex < 0)
            {
                mirrored1.Reverse();
                mirrored2.Reverse();
            }
            mirrored.AddRange(mirrored1);
            mirrored.AddRange(mirrored2);
            int? splitIndex = null;
            splitIndex = mirrored.Count / 2;
            // Join removes the middle element from the half that the inverted type negates:
            // Count/2 when that half comes second, (Count-1)/2 when it comes first. For example,
            // A,B,B,A loses index 2 and becomes A,B,A.
            if (join)
            {
                if (!flip)
                {
                    if (mirrorindex >= 0)
                    {
                        mirrored.RemoveAt(mirrored.Count / 2);
                    }
                    else
                    {
                        mirrored.RemoveAt((mirrored.Count - 1) / 2);
                        splitIndex = (mirrored.Count -1)/ 2;
                    }
                }
                if (flip)
                {
                    if (mirrorindex >= 0)
                    {
                        mirrored.RemoveAt((mirrored.Count-1)/2);
                        splitIndex = (mirrored.Count - 1) / 2;
                    }
                    else
                    {
                        mirrored.RemoveAt(mirrored.Count / 2);
                    }
                }
                // A joined list has an odd length and no equal halves, so the split index output
                // is null.
                splitIndex = null;
            }
            DA.SetDataList(0, mirrored);
            DA.SetData(1, splitIndex);
            // Intersected is false only when the index was clamped for lying beyond the last
            // position.
            DA.SetData(2, intersect);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfMirCutDomsIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("c75f746a-4d83-4588-9948-a1f8e49c6075"); }
        }
    }
}
