/*
 * Trims a list of twisted boxes against a closed Brep and keeps boxes either inside it
 * (intersection) or outside it (difference). SolveInstance wraps each box in a
 * TBoxInclusionParallel and checks that the Brep is solid. It then meshes the Brep into one
 * combined mesh and runs every wrapper's Calculate in parallel, using point-inside tests against
 * that mesh. The flagged boxes and their input indices are gathered in order. If none or all are
 * kept, the full input set is output with Intersected false. A Brep that is not solid produces an
 * error and no outputs.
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
    public class PolysurfaceBooleanTwistedBoxes_OBSOLETE : GH_Component
    {
        public PolysurfaceBooleanTwistedBoxes_OBSOLETE() : base("Polysurface Boolean Twisted Boxes", "PsrfBoolTBoxs", "Trim (remove) a set of twisted boxes by a boolean intersection or difference with a closed polysurface(Brep)." + System.Environment.NewLine + "Slower but more accurate than the Mesh Boolean Twisted Boxes component." + System.Environment.NewLine + System.Environment.NewLine + "[Multi-Threaded]" , "Braravel", "Twisted Box") { }
        
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            Parameter_TwistedBox param1 = new Parameter_TwistedBox();
            pManager.AddParameter(param1, "Twisted Boxes", "TB", "Set of twsisted boxes to trim", GH_ParamAccess.list);
            pManager.AddBrepParameter("Polysurface", "Ps", "Closed polysurface(Brep) to trim with", GH_ParamAccess.item);
            // B defaults to true, which keeps the boxes inside the Brep.
            pManager.AddBooleanParameter("Boolean Type", "B", "True for boolean intersection (Trim away twisted boxes outside of the polysurface(Brep))" + System.Environment.NewLine + "False for boolean difference (Trim away twisted boxes inside of the polysurface(Brep))", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Keep Type", "K", "Determines how much of the trimmed twisted box set to keep" + System.Environment.NewLine + System.Environment.NewLine + "0 = Complete (keep if twisted box is completely to the keep side of the polysurface(Brep))" + System.Environment.NewLine + "1 = Halfway (keep if twisted box is atleast halfway to the keep side of the polysurface(Brep)) (fastest)" + System.Environment.NewLine + "2 = Partial (keep if twisted box is atleast partially to the keep side of the polysurface(Brep))", GH_ParamAccess.item, 1);
            
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            Parameter_TwistedBox param1 = new Parameter_TwistedBox();
            pManager.AddParameter(param1, "Trimmed", "T", "Resulting trimmed twisted box set", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input twisted box set of the twisted boxes that remained after the trimming", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Intersected", "I", "True if the polysurface(Brep) trimmed the twisted box set, False if the polysurface(Brep) did not trim the twisted box set", GH_ParamAccess.item);
        }

        /// <summary>
        /// Holds one box and its result flag. Each parallel task writes only its own flag, which
        /// starts false and is only set to true.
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
            /// B picks the kept side: true keeps points inside the mesh, false keeps points outside
            /// it. tol is passed on as the inside-test tolerance.
            /// </summary>
            public void Calculate(Mesh M, bool B, int K, double tol)
            {
                // Complete: all eight corners must be on the kept side.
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

                    if (B)
                    {
                        // ins holds the last passing corner index, and the loop stops at the first
                        // failure. It reaches 7 only when all eight corners pass. For example, if
                        // corner 3 fails first, ins stays 2 and the box is dropped.
                        int ins = 0;

                        for (int j = 0; j < box_pts.Count; j++)
                        {
                            // strictlyIn is true, so a corner lying on the surface within tol
                            // counts as outside.
                            if (M.IsPointInside(box_pts[j], tol, true))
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

                    if (!B)
                    {

                        int ins = 0;

                        for (int j = 0; j < box_pts.Count; j++)
                        {
                            // Because of strictlyIn, a corner lying on the surface passes this
                            // outside test and counts toward keeping the box.
                            if (!M.IsPointInside(box_pts[j], tol, true))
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
                }

                // Halfway: a single point at parameter 0.49 in each box direction decides for the
                // whole box, giving one inside test instead of eight.
                if (K == 1)
                {
                    Point3d pt = new Point3d();
                    pt = TBoxTestInclusionParallel.PointAt(0.49, 0.49, 0.49);

                    if (B)
                    {
                        // strictlyIn is false here, so a point on the surface counts as inside.
                        // The intersection branch keeps it and the difference branch drops it.
                        if (M.IsPointInside(pt, tol, false))
                        {
                            keep = true;
                        }
                    }

                    if (!B)
                    {
                        if (!(M.IsPointInside(pt, tol, false)))
                        {
                            keep = true;
                        }
                    }
                }

                // Partial: the first corner found on the kept side sets keep and stops the loop.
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

                    if (B)
                    {
                        for (int j = 0; j < box_pts.Count; j++)
                        {
                            if (M.IsPointInside(box_pts[j], tol, true))
                            {
                                keep = true;
                                break;
                            }
                        }
                    }

                    if (!B)
                    {
                        for (int j = 0; j < box_pts.Count; j++)
                        {
                            if (!M.IsPointInside(box_pts[j], tol, true))
                            {
                                keep = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_TwistedBox> TBoxes = new List<GH_TwistedBox>();
            DA.GetDataList(0, TBoxes);

            Brep P = new Brep();
            DA.GetData(1, ref P);

            bool B = false;
            DA.GetData(2, ref B);

            int K = 0;
            DA.GetData(3, ref K);

            List<TBoxInclusionParallel> GH_TBoxListInclusion = new List<TBoxInclusionParallel>();

            // Wrappers are kept in input order, so wrapper index j equals the input index reported
            // in Kept Indicies.
            for (int i = 0; i < TBoxes.Count; i++)
            {
                GH_TwistedBox newTB = new GH_TwistedBox(TBoxes[i]);

                GH_TBoxListInclusion.Add(new TBoxInclusionParallel(newTB));
            }

            List<GH_TwistedBox> TBoxListTrim = new List<GH_TwistedBox>();
            List<int> indicies = new List<int>();

            bool Intersected = true;

            // With a single box, a warning is raised and the box is added to the output before the
            // normal test runs. The list is reset before the test results are collected.
            if (GH_TBoxListInclusion.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot trim one twisted box.");
                TBoxListTrim.Add(GH_TBoxListInclusion[0].TBoxTestInclusionParallel);
                Intersected = false;
            }

            // If the Brep is not solid, only the error is raised and no outputs are set.
            if (!P.IsSolid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Polysurface (Brep) must be closed for trimming.");
            }

            else
            {
                if (K < 0 || K > 2)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Valid keep values are 0,1,2. Halfway keep will be used because the current keep value is not in this range.");
                    K = 1;
                }

                // Each mesh from the Brep is appended into one mesh, so the inside tests run
                // against the whole closed shape rather than one face at a time.
                Mesh[] meshes = Mesh.CreateFromBrep(P);

                Mesh M = new Mesh();

                for (int i = 0; i < meshes.Length; i++)
                {
                    M.Append(meshes[i]);
                }

                double tol = GH_Component.DocumentTolerance();

                // Every task reads the same combined mesh, and each writes only its own keep flag.
                Parallel.ForEach(GH_TBoxListInclusion, tb => tb.Calculate(M, B, K, tol));

                // Clears the box added for the single-box case, so the list holds only the results
                // of the test.
                TBoxListTrim.Clear();
                for (int j = 0; j < GH_TBoxListInclusion.Count; j++)
                {
                    if (GH_TBoxListInclusion[j].keep)
                    {
                        TBoxListTrim.Add(GH_TBoxListInclusion[j].TBoxTestInclusionParallel);
                        indicies.Add(j);
                    }
                }

                // Either every box was dropped or every box was kept. For example, with 6 boxes
                // and 6 kept, the whole input set is output and Intersected is false. The
                // collected indices are still output.
                if (TBoxListTrim == null || TBoxListTrim.Count == 0 || TBoxListTrim.Count == TBoxes.Count)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Polysurface (Brep) does not intersect or it fully encloses the twisted box set, no trimming occured.");
                    TBoxListTrim.Clear();
                    TBoxListTrim.AddRange(TBoxes);
                    Intersected = false;
                }

                DA.SetDataList(0, TBoxListTrim);
                DA.SetDataList(1, indicies);
                DA.SetData(2, Intersected);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfBoolTBoxsPsrfIcon;
            }
        }
         public override GH_Exposure Exposure
        {
            // Hidden keeps the component off the toolbar, while definitions that already use it
            // still load through its Guid.
            get { return GH_Exposure.hidden; }
        }
        
        public override Guid ComponentGuid
        {
            get { return new Guid("55389e7f-e846-41f0-bc50-e9f7039bf4aa"); }
        }
    }
}
