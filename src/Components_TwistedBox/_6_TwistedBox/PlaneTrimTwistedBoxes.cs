/*
 * Filters a list of twisted boxes by which side of a plane they lie on. SolveInstance reads the
 * boxes, plane, flip flag and keep mode, wraps each box in a TBoxInclusionParallel, and runs
 * Calculate on all wrappers in parallel. Each call sets only its own keep flag, and the flags are
 * read back in list order, so kept boxes and their input indices stay in input order. When nothing
 * or everything is kept, the full input set is returned and the Intersected output is false.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System.Threading.Tasks;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class PlaneTrimTwistedBoxes : GH_Component
    {
        public PlaneTrimTwistedBoxes()
            : base("Plane Trim Twisted Boxes", "PlnTrimTBoxs", "Trim (remove) the parts of a twisted box set on one side of a plane." +
              Environment.NewLine + Environment.NewLine + "[Multi-Threaded]", "Braravel", "Twisted Box") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs by index (0 boxes, 1 plane, 2 flip, 3 keep type), so this
            // registration order must match those GetData calls.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twsisted boxes to trim", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "Pl", "Plane to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
            // Keep type defaults to 1, and values outside 0 to 2 are reset to 1 in SolveInstance
            // with a warning.
            pManager.AddIntegerParameter("Keep Type", "K", "Determines how much of the trimmed twisted box set to keep" +
                  Environment.NewLine + Environment.NewLine + "0 = Complete (keep if twisted box is completely to the keep side of the plane)" +
                  Environment.NewLine + "1 = Halfway (keep if twisted box is atleast halfway to the keep side of the plane) (fastest)" +
                  Environment.NewLine + "2 = Partial (keep if twisted box is atleast partially to the keep side of the plane)", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs are written by index 0, 1 and 2 at the end of SolveInstance, so their order
            // here must stay in step with those calls.
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Trimmed", "T", "Resulting trimmed twisted box set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input twisted box set of the twisted boxes that remained after the trimming", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the plane trimmed the twisted box set, False if the plane did not trim the twisted box set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<SquishyXMorphs.GH_TwistedBox> boxes = new List<SquishyXMorphs.GH_TwistedBox>();
            DA.GetDataList(0, boxes);

            Plane Pl = new Plane();
            DA.GetData(1, ref Pl);

            bool F = false;
            DA.GetData(2, ref F);

            int K = 0;
            DA.GetData(3, ref K);

            //Place the twisted boxes in a list of an 'inclusion' class
            List<TBoxInclusionParallel> TBoxTestInclusionList = new List<TBoxInclusionParallel>();
            //Stores the trimmed onces
            List<SquishyXMorphs.GH_TwistedBox> trimmedSet;
            //Stores the indices of twisted boxes that remain
            List<int> indicies;
            //Return bool
            bool boolToReturn;

            //Add the twisted boxes into the 'inclusion' class
            for (int i = 0; i < boxes.Count; i++)
            {
                // Wrappers are added in input order, so a wrapper's position equals the box's
                // index in boxes, and the Kept Indicies output relies on this.
                SquishyXMorphs.GH_TwistedBox t = new SquishyXMorphs.GH_TwistedBox(boxes[i]);
                TBoxTestInclusionList.Add(new TBoxInclusionParallel(t));
            }

            //For output
            trimmedSet = new List<SquishyXMorphs.GH_TwistedBox>();
            indicies = new List<int>();
            boolToReturn = true;

            // With exactly one box its result is added here; the test still runs below, and the
            // no-trimming case then replaces the output with the input set.
            if (TBoxTestInclusionList.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot trim one twisted box.");
                trimmedSet.Add(TBoxTestInclusionList[0].TBoxTestInclusionParallel);
                boolToReturn = false;
            }

            // Calculate only has branches for 0, 1 and 2, so any other value would leave keep
            // false for every box.
            if (K < 0 || K>2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid keep values are 0,1,2. Halfway keep will be used because the current keep value is not in this range.");
                K = 1;
            }

            //Flip the frame if directed to
            if (F)
            { Pl.Flip(); }
            double tol = GH_Component.DocumentTolerance();

            //Set up the parallel for loop
            Parallel.ForEach(TBoxTestInclusionList, (tb) => tb.Calculate(Pl, F, K, tol));

            //Split up the twisted boxes into which ones you keep and which ones you don't 
            for (int i = 0; i < TBoxTestInclusionList.Count; i++)
            {
                // Parallel.ForEach blocks until every Calculate call has returned, so all keep
                // flags are final when read here.
                if (TBoxTestInclusionList[i].keep)
                {
                    trimmedSet.Add(TBoxTestInclusionList[i].TBoxTestInclusionParallel);
                    indicies.Add(i);
                }
            }

            if (trimmedSet == null || indicies.Count == 0 || indicies.Count == boxes.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Plane does not intersect the twisted box set, no trimming occured.");
                trimmedSet.Clear();
                trimmedSet.AddRange(boxes);
                boolToReturn = false;
            }

            //Define the outputs
            DA.SetDataList(0, trimmedSet);
            DA.SetDataList(1, indicies);
            DA.SetData(2, boolToReturn);
        }

        /// <summary>
        /// Pairs one box with the result of its side test. Each instance is handled by only one
        /// parallel Calculate call, so keep needs no locking.
        /// </summary>
        public class TBoxInclusionParallel
        {
            public SquishyXMorphs.GH_TwistedBox TBoxTestInclusionParallel;
            public bool keep;

            public TBoxInclusionParallel(SquishyXMorphs.GH_TwistedBox TBoxInclusionParallel)
            {
                this.TBoxTestInclusionParallel = TBoxInclusionParallel;
                this.keep = false;
            }

            /// <summary>
            /// Side is decided by the signed distance from Plane.DistanceTo, which is positive on
            /// the normal side, and zero counts as kept. The caller flips the plane beforehand when
            /// Flip is set, which moves the keep side to the other half space.
            /// </summary>
            public void Calculate(Plane Pl, bool F, int K, double tol)
            {
                if (K == 0)
                {
                    //Check for total inclusion
                    //Get all of the point possibilities, anything completely to the "keep" side is successful
                    List<Point3d> t = new List<Point3d>
                        {TBoxTestInclusionParallel.Corner(0),TBoxTestInclusionParallel.Corner(1),
                        TBoxTestInclusionParallel.Corner(2),TBoxTestInclusionParallel.Corner(3),
                        TBoxTestInclusionParallel.Corner(4),TBoxTestInclusionParallel.Corner(5),
                        TBoxTestInclusionParallel.Corner(6),TBoxTestInclusionParallel.Corner(7)};
                    // k records the last consecutive corner, counted from 0, whose distance is
                    // non-negative, and the loop stops at the first corner behind the plane. k
                    // reaches 7 only if all eight corners pass; a fail at corner 3 leaves k at 2
                    // and the box is dropped.
                    int k = 0;
                    for (int i = 0; i < t.Count; i++)
                    {
                        double distance = Pl.DistanceTo(t[i]);
                        if (distance >= 0.0) { k = i; }
                        else { break; }
                    }
                    if (k == 7) { keep = true; }
                }

                if (K == 1)
                {
                    //Check for mostly inclusion
                    Point3d point = new Point3d();
                    // Tests one point sampled at parameters 0.49 in each direction instead of the
                    // corners, so only one distance is computed per box.
                    point = TBoxTestInclusionParallel.PointAt(0.49, 0.49, 0.49);
                    double distance = Pl.DistanceTo(point);
                    if (distance >= 0.0) { keep = true; }
                }

                if (K == 2)
                {
                    //Check for partial inclusion
                    //Get all of the point possibilities, anything partially to the "keep" side is successful
                    List<Point3d> t = new List<Point3d>
                        {TBoxTestInclusionParallel.Corner(0),TBoxTestInclusionParallel.Corner(1),
                        TBoxTestInclusionParallel.Corner(2),TBoxTestInclusionParallel.Corner(3),
                        TBoxTestInclusionParallel.Corner(4),TBoxTestInclusionParallel.Corner(5),
                        TBoxTestInclusionParallel.Corner(6),TBoxTestInclusionParallel.Corner(7)};
                    // Keeps the box as soon as any corner is on or in front of the plane. Only a
                    // box with all eight corners behind it is dropped.
                    for (int i = 0; i < t.Count; i++)
                    {
                        double distance = Pl.DistanceTo(t[i]);
                        if (distance >= 0.0) { keep = true; break; }
                    }
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            { return Braravel.Properties.Resources.PfTrimTBoxsPlnIcon; }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("9da25f14-5360-4c71-92bf-ce5e619494b7"); }
        }
    }
}
