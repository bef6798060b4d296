/*
 * Splits a list of twisted boxes by which side of a mesh they lie on, keeping the boxes on the
 * chosen side and dropping the rest. SolveInstance wraps each box in a TBoxInclusionParallel,
 * cleans the mesh and reorients its normals, and then runs every wrapper's Calculate in parallel.
 * Afterwards it gathers the flagged boxes and their input indices in order. If no box or every box
 * is kept, the whole input set is output instead and Intersected is false.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Rhino.Geometry;
using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class MeshTrimTwistedBoxes : GH_Component
    {
        public MeshTrimTwistedBoxes() : base("Mesh Trim Twisted Boxes", "MshTrimTBoxs", "Trim (remove) the parts of a twisted box set on one side of a mesh." + System.Environment.NewLine + System.Environment.NewLine + "[Multi-Threaded]" , "Braravel", "Twisted Box") { }
        
        /// <summary>
        /// Registration order fixes the indices 0 to 3 that SolveInstance reads. Flip defaults to
        /// false and Keep Type defaults to 1.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox param1 = new Parameter_TwistedBox();
            pManager.AddParameter(param1, "Twisted Boxes", "TB", "Set of twsisted boxes to trim", GH_ParamAccess.list);
            pManager.AddMeshParameter("Mesh", "M", "Mesh to trim with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Flip", "F", "Flip the trim direction", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Keep Type", "K", "Determines how much of the trimmed twisted box set to keep" + System.Environment.NewLine + System.Environment.NewLine + "0 = Complete (keep if twisted box is completely to the keep side of the mesh)" + System.Environment.NewLine + "1 = Halfway (keep if twisted box is atleast halfway to the keep side of the mesh) (fastest)" + System.Environment.NewLine + "2 = Partial (keep if twisted box is atleast partially to the keep side of the mesh)", GH_ParamAccess.item, 1);
            
        }

        /// <summary>
        /// Outputs 0 to 2 match the SetDataList and SetData calls at the end of SolveInstance.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param1 = new Parameter_TwistedBox();
            pManager.AddParameter(param1, "Trimmed", "T", "Resulting trimmed twisted box set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input twisted box set of the twisted boxes that remained after the trimming", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the mesh trimmed the twisted box set, False if the mesh did not trim the twisted box set", GH_ParamAccess.item);
        }

        /// <summary>
        /// Pairs one box with its test result, so each parallel task writes only its own flag. keep
        /// starts false and is only ever set to true.
        /// </summary>
        public class TBoxInclusionParallel
        {
            public GH_TwistedBox TBoxTestInclusionParallel;
            public bool keep;

            public TBoxInclusionParallel(GH_TwistedBox TBoxInclusionParallel)
            {
                TBoxTestInclusionParallel = TBoxInclusionParallel;
                keep = false;
            }

            /// <summary>
            /// Each branch takes the mesh's closest point to a test point and builds a plane
            /// through it with that point's normal. The sign of the test point's distance to this
            /// plane tells the side, judged against the nearest part of the mesh. A distance &gt;=
            /// 0 counts as the keep side, so a point lying on the mesh is kept.
            /// </summary>
            public void Calculate(Mesh M, bool F, int K, double tol)
            {
                // Complete: all eight corners must lie on the keep side.
                if (K == 0)
                {
                    List<Point3d> box_pts = new List<Point3d>();
                    box_pts.Add(TBoxTestInclusionParallel.Corner(0));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(1));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(2));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(3));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(4));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(5));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(6));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(7));

                    // ins holds the last corner index that passed, and the loop stops at the first
                    // failure. It reaches 7 only when all eight corners pass. For example, if
                    // corners 0 to 5 pass and corner 6 fails, ins stays 5 and the box is dropped.
                    int ins = 0;

                    for (int j = 0; j < box_pts.Count; j++)
                    {
                        Point3d P = new Point3d();
                        Vector3d V = new Vector3d();
                        // A maxDistance of 0.0 sets no search limit, so every corner gets a
                        // closest point however far it is from the mesh.
                        M.ClosestPoint(box_pts[j], out P, out V, 0.0);
                        Plane plane = new Plane(P, V);

                        // Flipping the plane reverses its normal, which swaps the side that gives
                        // a positive distance.
                        if (F)
                        {
                            plane.Flip();
                        }

                        double distance = plane.DistanceTo(box_pts[j]);
                        
                        if (distance >= 0)
                        {
                            ins = j;
                        }

                        else
                        {
                            break;
                        }
                    }

                    if (ins == 7)
                    {
                        keep = true;
                    }
                }

                // Halfway: one closest-point query per box instead of eight.
                if (K == 1)
                {
                    Point3d pt = new Point3d();
                    // A single test point at parameter 0.49 in each of the box's three directions
                    // stands in for the whole box.
                    pt = TBoxTestInclusionParallel.PointAt(0.49, 0.49, 0.49);
                    
                    Point3d P = new Point3d();
                    Vector3d V = new Vector3d();
                    M.ClosestPoint(pt, out P, out V, 0.0);
                    Plane plane = new Plane(P, V);

                    if (F)
                    {
                        plane.Flip();
                    }

                    double distance = plane.DistanceTo(pt);

                    if (distance >= 0)
                    {
                        keep = true;
                    }
                }

                // Partial: the first corner found on the keep side sets keep and ends the loop. A
                // box is dropped only when all eight corners fail.
                if (K == 2)
                {
                    List<Point3d> box_pts = new List<Point3d>();
                    box_pts.Add(TBoxTestInclusionParallel.Corner(0));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(1));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(2));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(3));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(4));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(5));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(6));
                    box_pts.Add(TBoxTestInclusionParallel.Corner(7));

                    for (int j = 0; j < box_pts.Count; j++)
                    {
                        Point3d P = new Point3d();
                        Vector3d V = new Vector3d();
                        M.ClosestPoint(box_pts[j], out P, out V, 0.0);
                        Plane plane = new Plane(P, V);

                        if (F)
                        {
                            plane.Flip();
                        }

                        double distance = plane.DistanceTo(box_pts[j]);

                        if (distance >= 0)
                        {
                            keep = true;
                            break;
                        }
                    }
                }
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_TwistedBox> TBoxes = new List<GH_TwistedBox>();
            DA.GetDataList(0, TBoxes);

            Mesh M = new Mesh();
            DA.GetData(1, ref M);

            bool F = false;
            DA.GetData(2, ref F);

            int K = 0;
            DA.GetData(3, ref K);

            List<TBoxInclusionParallel> GH_TBoxListInclusion = new List<TBoxInclusionParallel>();

            // Wrappers are added in input order, so wrapper index j is also the input index later
            // reported in Kept Indicies.
            for (int i = 0; i < TBoxes.Count; i++)
            {
                GH_TwistedBox newTB = new GH_TwistedBox(TBoxes[i]);

                GH_TBoxListInclusion.Add(new TBoxInclusionParallel(newTB));
            }

            List<GH_TwistedBox> TBoxListTrim = new List<GH_TwistedBox>();
            List<int> indicies = new List<int>();

            bool Intersected = true;

            // With a single box, a warning is raised and the box is output before the normal test
            // runs. The whole-set output below then replaces the list, so it appears once.
            if (GH_TBoxListInclusion.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot trim one twisted box.");
                TBoxListTrim.Add(GH_TBoxListInclusion[0].TBoxTestInclusionParallel);
                Intersected = false;
            }

            // An out-of-range value is replaced before the parallel run, so Calculate only ever
            // sees 0, 1 or 2.
            if (K < 0 || K > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid keep values are 0,1,2. Halfway keep will be used because the current keep value is not in this range.");
                K = 1;
            }

            // The mesh is cleaned before any test runs. Degenerate faces, unused vertices and
            // duplicate vertices are removed.
            M.Normals.ComputeNormals();
            M.FaceNormals.ComputeFaceNormals();
            M.Faces.CullDegenerateFaces();
            M.Vertices.CullUnused();
            M.Vertices.CombineIdentical(true, true);
            // UnifyNormals orients the faces consistently, so the side sign does not flip between
            // neighbouring faces. Normals are computed again after this, because reorienting can
            // change them.
            M.UnifyNormals();
            M.Normals.ComputeNormals();
            M.FaceNormals.ComputeFaceNormals();
            M.Compact();

            double tol = GH_Component.DocumentTolerance();

            // The mesh is fully prepared before this point, and every task shares it. Each task
            // writes only its own wrapper's keep flag.
            Parallel.ForEach(GH_TBoxListInclusion, tb => tb.Calculate(M, F, K, tol));

            // Results are collected one after another in wrapper order, so the indices come out
            // ascending.
            for (int j = 0; j < GH_TBoxListInclusion.Count; j++)
            {
                if (GH_TBoxListInclusion[j].keep)
                {
                    TBoxListTrim.Add(GH_TBoxListInclusion[j].TBoxTestInclusionParallel);
                    indicies.Add(j);
                }
            }

            // Trimming counts only when the kept count is strictly between none and all. For
            // example, with 10 boxes and 4 kept, those 4 are output and Intersected stays true.
            // With 0 or 10 kept, the full input set is output. The collected indices are still
            // output either way.
            if (TBoxListTrim == null || TBoxListTrim.Count == 0 || TBoxListTrim.Count >= TBoxes.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh does not intersect the twisted box set, no trimming occured.");
                TBoxListTrim.Clear();
                TBoxListTrim.AddRange(TBoxes);
                Intersected = false;
            }

            DA.SetDataList(0, TBoxListTrim);
            DA.SetDataList(1, indicies);
            DA.SetData(2, Intersected);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfMshTrimTBoxsIcon;
            }
        }
         public override GH_Exposure Exposure
        {
            get { return GH_Exposure.senary; }
        }
        
        public override Guid ComponentGuid
        {
            // Grasshopper uses this fixed Guid to identify the component in saved definitions.
            get { return new Guid("bc8faa9a-5ce6-43b7-b637-95bf7deb51b5"); }
        }
    }
}
