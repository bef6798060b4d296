using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Threading.Tasks;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    /// <summary>
    /// Grasshopper component that keeps the twisted boxes lying on one side of a surface, judged
    /// per box by its corners or a near-centre point against the surface frame at the closest
    /// point.
    /// </summary>
    public class SurfaceTrimTwistedBoxes : GH_Component
    {
        public SurfaceTrimTwistedBoxes()
            : base("Surface Trim Twisted Boxes", "SrfTrimTBoxs", "Trim (remove) the parts of a twisted box set on one side of a surface." +
              Environment.NewLine + Environment.NewLine + "[Multi-Threaded]", "Braravel", "Twisted Box") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twsisted boxes to trim", GH_ParamAccess.list);
            pManager.AddSurfaceParameter("Surface", "S", "Surface to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Keep Type", "K", "Determines how much of the trimmed twisted box set to keep" +
                  Environment.NewLine + Environment.NewLine + "0 = Complete (keep if twisted box is completely to the keep side of the surface)" +
                  Environment.NewLine + "1 = Halfway (keep if twisted box is atleast halfway to the keep side of the surface) (fastest)" +
                  Environment.NewLine + "2 = Partial (keep if twisted box is atleast partially to the keep side of the surface)", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new SquishyXMorphs.Parameter_TwistedBox(), "Trimmed", "T", "Resulting trimmed twisted box set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input twisted box set of the twisted boxes that remained after the trimming", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the surface trimmed the twisted box set, False if the surface did not trim the twisted box set", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<SquishyXMorphs.GH_TwistedBox> boxes = new List<SquishyXMorphs.GH_TwistedBox>();
            DA.GetDataList(0, boxes);

            // A missing or invalid surface ends the solve with no outputs set.
            GH_Surface gh_S = null; if (!DA.GetData(1, ref gh_S)) { return; } if (!gh_S.IsValid) { return; }
            Surface S = null; gh_S.CastTo(out S);
            // Reads input 1 a second time straight into S, so S holds whatever that call yields
            // even after the cast above.
            DA.GetData(1, ref S);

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
                // Each box is wrapped in a new GH_TwistedBox built from the input, so the list
                // being tested is separate from the input list.
                SquishyXMorphs.GH_TwistedBox newTB = new SquishyXMorphs.GH_TwistedBox(boxes[i]);
                TBoxTestInclusionList.Add(new TBoxInclusionParallel(newTB));
            }

            //For output
            trimmedSet = new List<SquishyXMorphs.GH_TwistedBox>();
            indicies = new List<int>();
            boolToReturn = true;

            // With exactly one box its result is added here, and the test still runs below; the
            // no-trimming check afterwards replaces the set with the input so it appears once.
            if (TBoxTestInclusionList.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot trim one twisted box.");
                trimmedSet.Add(TBoxTestInclusionList[0].TBoxTestInclusionParallel);
                boolToReturn = false;
            }

            // Out-of-range keep types fall back to halfway (1), the same value the input defaults
            // to.
            if (K < 0 || K>2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid keep values are 0,1,2. Halfway keep will be used because the current keep value is not in this range.");
                K = 1;
            }

            // tol is passed into Calculate but the surface test compares signed distance against
            // zero without using it.
            double tol = GH_Component.DocumentTolerance();
            //Set up the parallel for loop
            Parallel.ForEach(TBoxTestInclusionList, (tb) => tb.Calculate(S, F, K, tol));

            //Split up the twisted boxes into which ones you keep and which ones you don't 
            for (int i = 0; i < TBoxTestInclusionList.Count; i++)
            {
                //Y we set up the bool to determine if we keep, we can't just return here...
                if (TBoxTestInclusionList[i].keep)
                {
                    trimmedSet.Add(TBoxTestInclusionList[i].TBoxTestInclusionParallel);
                    indicies.Add(i);
                }
            }

            // Keeping none or all of the boxes counts as no trimming: the whole input set is
            // output instead, while the index list stays as it was built.
            if (trimmedSet == null || trimmedSet.Count == 0 || trimmedSet.Count >= boxes.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Surface does not intersect the twisted box set, no trimming occured.");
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
        /// Per-box holder for the parallel test; keep starts false and is set true only by
        /// Calculate.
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
            /// K selects the test: 0 needs all eight corners on the keep side, 1 tests one point
            /// near the centre, 2 needs any one corner on the keep side. A point exactly on the
            /// surface (distance 0) counts as kept.
            /// </summary>
            public void Calculate(Surface S, bool F, int K, double tol)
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
                    // k records the last corner index that passed; the loop breaks at the first
                    // failure, so k reaches 7 only when all eight corners pass.
                    int k = 0;
                    for (int i = 0; i < t.Count; i++)
                    {
                        //First get the closest point on the surface
                        double u; double v; S.ClosestPoint(t[i], out u, out v);
                        // The side is taken from the surface frame at the closest point, so it
                        // follows the local normal, which the Flip input reverses.
                        Plane plane; S.FrameAt(u, v, out plane);
                        //Flip the frame if directed to, this gives the normal side of the surface
                        if (F)
                        { plane.Flip(); }
                        //Get the distance between the surface and the point
                        double distance = plane.DistanceTo(t[i]);
                        if (distance >= 0.0) { k = i; }
                        else { break; }
                    }
                    // If only corner 0 passes and corner 1 fails, k stays 0, so the box is
                    // rejected.
                    if (k == 7) { keep = true; }
                }

                if (K == 1)
                {
                    // 0.49 rather than 0.5 in each box parameter moves the test point slightly off
                    // the exact centre.
                    Point3d point = new Point3d();
                    //Check for mostly inclusion
                    point = TBoxTestInclusionParallel.PointAt(0.49, 0.49, 0.49);
                    //Inclusion test
                    double x; double y; S.ClosestPoint(point, out x, out y);
                    Plane newPlane; S.FrameAt(x, y, out newPlane);
                    //Flip the frame if directed to
                    if (F)
                    { newPlane.Flip(); }

                    //Get the distance between the surface and the point
                    double distance = newPlane.DistanceTo(point);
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
                    for (int i = 0; i < t.Count; i++)
                    {
                        //First get the closest point on the surface
                        double u; double v; S.ClosestPoint(t[i], out u, out v);
                        Plane plane; S.FrameAt(u, v, out plane);
                        //Flip the frame if directed to, this gives the normal side of the surface
                        if (F)
                        { plane.Flip(); }
                        //Get the distance between the surface and the point
                        double distance = plane.DistanceTo(t[i]);
                        // One corner on the keep side is enough, so the loop stops at the first
                        // hit.
                        if (distance >= 0.0) { keep = true; break; }
                    }
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            { return Braravel.Properties.Resources.PfTrimTBoxsSrfIcon; }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.senary; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("51d11f25-a220-4cd6-89d4-4ba4e3f95b60"); }
        }
    }
}
