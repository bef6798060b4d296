/*
 * Filters a list of twisted boxes against a closed mesh and reports which boxes are kept. A box is
 * kept when it lies on the chosen side of the mesh under one of three containment tests.
 * SolveInstance wraps each box in a TBoxInclusionParallel and runs every wrapper's Calculate in
 * parallel against the same mesh, tolerance and settings. Each wrapper writes only its own keep
 * flag, so the results are gathered afterwards by walking the wrapper list in input order. When no
 * box or every box is kept, the whole input set is returned and the trimmed flag is false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using SquishyXMorphs;
using System.Threading.Tasks;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class MeshBooleanTwistedBoxes_OBSOLETE : GH_Component
    {
        public MeshBooleanTwistedBoxes_OBSOLETE()
            : base("Mesh Boolean Twisted Boxes", "MshBoolTBoxs",
                "Trim (remove) a set of twisted boxes by a boolean intersection or difference with a closed mesh." + Environment.NewLine + "Faster but less accurate than the " +
                "Polysurface Boolean Twisted Boxes component." + Environment.NewLine + Environment.NewLine + "[Multi-Threaded]",
                "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // List access, so SolveInstance receives the whole set in one call and kept indices
            // can refer to positions in this list.
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Boxes", "TB", "Set of twsisted boxes to trim", GH_ParamAccess.list);
            pManager.AddMeshParameter("Mesh", "M", "Closed mesh to trim with", GH_ParamAccess.item);
            // The default of true means an unconnected input gives a boolean intersection, keeping
            // boxes inside the mesh.
            pManager.AddBooleanParameter("Boolean Type", "B", "True for boolean intersection (Trim away twisted boxes outside of the mesh)" + Environment.NewLine +
                "False for boolean difference (Trim away twisted boxes inside of the mesh)", GH_ParamAccess.item, true);
            // Defaults to 1, the halfway test. Values outside 0 to 2 are replaced by 1 in
            // SolveInstance.
            pManager.AddIntegerParameter("Keep Type", "K", "Determines how much of the trimmed twisted box set to keep" + Environment.NewLine +
                Environment.NewLine + "0 = Complete (keep if twisted box is completely to the keep side of the mesh)" +
                Environment.NewLine + "1 = Halfway (keep if twisted box is atleast halfway to the keep side of the mesh) (fastest)" +
                Environment.NewLine + "2 = Partial (keep if twisted box is atleast partially to the keep side of the mesh)", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Parameter_TwistedBox(), "Trimmed", "T", "Resulting trimmed twisted box set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input twisted box set of the twisted boxes that remained after the trimming", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mesh trimmed the twisted box set, False if the mesh did not trim the twisted box set", GH_ParamAccess.item);
        }
        /// <summary>
        /// Pairs one box with its keep verdict. There is one instance per input box, so parallel
        /// iterations never write to the same field.
        /// </summary>
        public class TBoxInclusionParallel
        {
            public GH_TwistedBox TBoxTestInclusionParallel;
            /// <summary>
            /// Starts false and is only ever set to true by Calculate, never reset.
            /// </summary>
            public bool keep;

            public TBoxInclusionParallel(GH_TwistedBox TBoxInclusionParallel)
            {
                this.TBoxTestInclusionParallel = TBoxInclusionParallel;
                keep = false;
            }

            /// <summary>
            /// Sets keep from the test chosen by K. B true keeps boxes inside M and false keeps
            /// boxes outside it. A K outside 0 to 2 runs no branch and leaves keep false.
            /// </summary>
            public void Calculate(Mesh M, bool B, int K, double tol)
            {
                if (K == 0)
                {
                    // Complete test: all eight corners must pass. IsPointInside is called with
                    // strictlyIn true, so a corner lying on the mesh within tol counts as outside.
                    List<Point3d> Points_TB = new List<Point3d>();
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(0));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(1));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(2));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(3));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(4));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(5));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(6));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(7));
                    if (B)
                    {
                        // cnt ends as the index of the last passing corner before the first
                        // failure, and the loop stops at that failure. Example: corners 0 to 4
                        // pass and corner 5 fails, so cnt is 4 and the box is not kept. Only a run
                        // through all eight corners reaches 7.
                        int cnt = 0;
                        for (int i = 0; i < Points_TB.Count; i++)
                        {
                            if (M.IsPointInside(Points_TB[i], tol, true))
                            {
                                cnt = i;
                            }
                            else break;
                        }
                        if (cnt == 7) keep = true;
                    }
                    if (!B)
                    {
                        // Same walk with the test inverted, so every corner must be outside the
                        // mesh.
                        int cnt = 0;
                        for (int i = 0; i < Points_TB.Count; i++)
                        {

                            if (!M.IsPointInside(Points_TB[i], tol, true))
                            {
                                cnt = i;
                            }
                            else break;
                        }
                        if (cnt == 7) keep = true;
                    }
                }
                if (K == 1)
                {
                    Point3d p = new Point3d();
                    // Halfway test: the verdict rests on one point at parameter 0.49 in each
                    // direction. strictlyIn is false here, so a point on the mesh counts as
                    // inside.
                    p = TBoxTestInclusionParallel.PointAt(0.49, 0.49, 0.49);

                    if (B)
                    {
                        if (M.IsPointInside(p, tol, false))
                        {
                            keep = true;
                        }

                    }
                    // With B false, a sample point lying on the mesh counts as inside and the box
                    // is not kept.
                    if (!B)
                    {
                        if (!M.IsPointInside(p, tol, false))
                        {
                            keep = true;
                        }
                    }
                }
                if (K == 2)
                {
                    // Partial test: the first corner that passes sets keep and stops the loop. As
                    // in the complete test, a corner on the mesh counts as outside.
                    List<Point3d> Points_TB = new List<Point3d>();
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(0));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(1));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(2));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(3));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(4));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(5));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(6));
                    Points_TB.Add(TBoxTestInclusionParallel.Corner(7));
                    if (B)
                    {
                        for (int i = 0; i < Points_TB.Count; i++)
                        {

                            if (M.IsPointInside(Points_TB[i], tol, true))
                            {
                                keep = true;
                                break;
                            }
                        }
                    }

                    if (!B)
                    {
                        for (int i = 0; i < Points_TB.Count; i++)
                        {

                            if (!M.IsPointInside(Points_TB[i], tol, true))
                            {
                                keep = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the inputs, runs the keep tests in parallel and writes the three outputs. An open
        /// mesh ends the solve with an error and no outputs set.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_TwistedBox> TBoxesInput = new List<GH_TwistedBox>();
            DA.GetDataList(0, TBoxesInput);

            Mesh M_trimmer = new Mesh();
            DA.GetData(1, ref M_trimmer);

            bool TrimType = false;
            DA.GetData(2, ref TrimType);

            int KeepType = 0;
            DA.GetData(3, ref KeepType);

            List<TBoxInclusionParallel> TBoxTestInclusionParallelAll = new List<TBoxInclusionParallel>();

            // The wrapper at position i comes from input box i, which lets the kept indices below
            // be reported as input indices.
            for (int i = 0; i < TBoxesInput.Count; i++)
            {
                GH_TwistedBox TBoxTestInclusion = new GH_TwistedBox(TBoxesInput[i]);
                TBoxTestInclusionParallelAll.Add(new TBoxInclusionParallel(TBoxTestInclusion));

            }

            List<GH_TwistedBox> TBoxesOutput = new List<GH_TwistedBox>();
            List<int> KeptIndices = new List<int>();
            // Stays true unless the single-box case or the no-change fallback clears it.
            bool WasTrimmed = true;

            // A single box gives a warning and is added to the output; the output is cleared
            // before the keep tests below, so it is not added twice.
            if (TBoxTestInclusionParallelAll.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot trim one twisted box.");
                TBoxesOutput.Add(TBoxTestInclusionParallelAll[0].TBoxTestInclusionParallel);
                WasTrimmed = false;

            }

            // Containment tests need a closed mesh, so an open one ends the solve here.
            if (!M_trimmer.IsClosed)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh must be closed for trimming.");
            }
            else
            {
                if (KeepType < 0 || KeepType > 2)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid keep values are 0,1,2. Halfway keep will be used because the current keep value is not in this range.");
                    KeepType = 1;
                }

                // The document tolerance is read once on this thread and passed to every parallel
                // test.
                double Tol = DocumentTolerance();
                // Parallel.ForEach returns only after every iteration has finished, so all keep
                // flags are final when the loop below reads them.
                Parallel.ForEach(TBoxTestInclusionParallelAll, tb => tb.Calculate(M_trimmer, TrimType, KeepType, Tol));
                TBoxesOutput.Clear();

                // A sequential walk, so the kept boxes and indices come out in input order
                // whatever order the threads ran in.
                for (int i = 0; i < TBoxTestInclusionParallelAll.Count; i++)
                {
                    if (TBoxTestInclusionParallelAll[i].keep)
                    {
                        TBoxesOutput.Add(TBoxTestInclusionParallelAll[i].TBoxTestInclusionParallel);
                        KeptIndices.Add(i);
                    }
                }

                // Example: with 10 input boxes, keeping 0 or 10 takes this branch. A single input
                // box always lands here, because its kept count is 0 or 1. KeptIndices is not
                // cleared, so it holds every index when all boxes were kept and is empty when none
                // were.
                if (TBoxesOutput == null || TBoxesOutput.Count == 0 || TBoxesOutput.Count == TBoxesInput.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh does not intersect or it fully encloses the twisted box set, no trimming occured.");
                    TBoxesOutput.Clear();
                    TBoxesOutput.AddRange(TBoxesInput);
                    WasTrimmed = false;
                }

                DA.SetDataList(0, TBoxesOutput);
                DA.SetDataList(1, KeptIndices);
                DA.SetData(2, WasTrimmed);
            }
        }
        protected override Bitmap Icon { get { return Properties.Resources.PfBoolTBoxsMshIcon; } }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while existing definitions that use
        /// it still load.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// Grasshopper uses this Guid to identify the component in saved definitions, so changing
        /// it would stop existing files from finding it.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("2724b87f-4be7-4712-9f09-32f3ed63dde1"); } }
    }
}
