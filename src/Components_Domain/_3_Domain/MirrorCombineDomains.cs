/*
 * Builds a mirrored list of intervals. The input order is reversed to form a mirror copy,
 * optionally with each interval negated, and the copy is placed after the originals or, with Flip,
 * before them. Join drops one of the two middle elements so the mirror point appears once. When
 * not joined, a split index of half the length marks where the second half begins; when joined the
 * index output is null.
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
    public class MirrorCombineDomains : GH_Component
    {
        public MirrorCombineDomains()
            : base("Mirror Combine Domains", "MirComDoms", "Mirror a set of domains across its end or start and combine it with the original set.", "Braravel", "Domain")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "I", "Set of domains to mirror combine", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Flip", "F", "Flip the mirror direction (False = End of set, True = Start of set)", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Join", "J", "Join the mirror combined domain set (removes the duplicate domain in the middle of the set)", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Mirror Type", "T", "Determines how the domain set is mirrored" + Environment.NewLine + Environment.NewLine + "0 = Reflected" + Environment.NewLine + "1 = Inverted", GH_ParamAccess.item, 0);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Mirrored", "M", "Resulting mirror combined domain set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Split Index", "i", "The splitting index (only if Join is false)" + Environment.NewLine + Environment.NewLine + "To split the mirrored combined domain set at the mirror use this as the index input on Grasshopper's Split List component.", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Interval> domains = new List<Interval>();
            DA.GetDataList(0, domains);
            bool flip =  false;
            DA.GetData(1, ref flip);
            bool join = false;
            DA.GetData(2, ref join);
            int mirrortype = 0;
            DA.GetData(3, ref mirrortype);
            // Mirror type values other than 0 or 1 fall back to 0 with a warning instead of
            // stopping the solve.
            if (mirrortype < 0 || mirrortype > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid mirror type values are 0,1. Reflected mirror type will be used because the current mirror value is not in this range.");
                mirrortype = 0;
            }
            List<Interval> mirrored = new List<Interval>();
            // The mirror copy is built in its own list, so reversing and negating it leaves the
            // input list untouched for the original half.
            List<Interval> tempmir = new List<Interval>();
            tempmir.AddRange(domains);
            tempmir.Reverse();
            if (mirrortype == 1)
            {
                for (int i = 0; i < tempmir.Count; i++)
                {
                    // The inverted type negates both ends, so [2,5] becomes [-2,-5]; both the
                    // direction and the sign flip.
                    tempmir[i] = new Interval(-tempmir[i].T0, -tempmir[i].T1);
                }
            }
            if (!flip)
            {
                mirrored.AddRange(domains);
                mirrored.AddRange(tempmir);
                if (join)
                {
                    // For A,B,C the combined list is A,B,C,C',B',A'; Count/2 = 3 removes C', the
                    // first mirrored element, leaving A,B,C,B',A'.
                    mirrored.RemoveAt(mirrored.Count / 2);
                }
            }
            else
            {
                mirrored.AddRange(tempmir);
                mirrored.AddRange(domains);
                if (join)
                {
                    // For A,B,C the combined list is C',B',A',A,B,C; (Count-1)/2 = 2 removes A',
                    // the last mirrored element, so the original middle is kept here as well.
                    mirrored.RemoveAt((mirrored.Count - 1) / 2);
                }
            }
            int? splitIndex = null;
            // Unjoined halves are equal in length, so Count/2 marks the start of the second half,
            // e.g. 3 for six domains.
            splitIndex = mirrored.Count / 2;
            if (join)
            {
                splitIndex = null;
            }
            DA.SetDataList(0, mirrored);
            DA.SetData(1, splitIndex);
        }
        protected override Bitmap Icon
        {
            get { return Resources.PfMirComDomsIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("a6a1b481-d4a8-4354-93f2-9959fdf83baf"); }
        }
    }
}
