/*
 * Filters a list of twisted boxes against one or more closed meshes, keeping or dropping whole
 * boxes rather than cutting them. SolveInstance gathers the closed meshes, then calls
 * TBoxInOutParallel once per mesh. That method tests every box in parallel against that one mesh,
 * by corners or by a near-centre point as the keep type sets, and returns a keep flag per box.
 * SolveInstance merges the per-mesh flags: for intersection, a box kept by any mesh survives; for
 * difference with several meshes, it must pass every mesh. It then outputs the kept boxes, their
 * input indices and whether the set changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Grasshopper.Kernel;
using Rhino.Geometry;

using Braravel.Properties;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class MeshBooleanTwistedBoxes : GH_Component
    {
        public MeshBooleanTwistedBoxes() : base("Mesh Boolean Twisted Boxes", "MshBoolTBoxs", "Trim (remove) a set of twisted boxes by a boolean intersection or difference with one or multiple closed meshes." + Environment.NewLine + "Faster but less accurate than the Boolean Twisted Boxes With Polysurface component." + Environment.NewLine + Environment.NewLine + "[Multi-Threaded]", "Braravel", "Twisted Box")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBoxes = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBoxes, "Twisted Boxes", "TB", "Set of twsisted boxes to trim", GH_ParamAccess.list);

            pManager.AddMeshParameter("Meshes", "M", "Closed mesh or meshes to trim with", GH_ParamAccess.list);

            // Defaults to true (intersection), and K below defaults to 1. An unconnected component
            // therefore keeps boxes whose near-centre point lies inside the meshes.
            pManager.AddBooleanParameter("Boolean Type", "B", "True for boolean intersection (Trim away twisted boxes outside of the mesh or meshes)" + Environment.NewLine + "False for boolean difference (Trim away twisted boxes inside of the mesh or meshes)", GH_ParamAccess.item, true);

            pManager.AddIntegerParameter("Keep Type", "K", "Determines how much of the trimmed twisted box set to keep" + Environment.NewLine + Environment.NewLine + "0 = Complete (keep if twisted box is completely to the keep side of the mesh)" + Environment.NewLine + "1 = Halfway (keep if twisted box is atleast halfway to the keep side of the mesh) (fastest)" + Environment.NewLine + "2 = Partial (keep if twisted box is atleast partially to the keep side of the mesh)", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBoxes = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBoxes, "Trimmed", "T", "Resulting trimmed twisted box set", GH_ParamAccess.list);

            pManager.AddIntegerParameter("Kept Indicies", "i", "Indices from the input twisted box set of the twisted boxes that remained after the trimming", GH_ParamAccess.list);

            pManager.AddBooleanParameter("Intersected", "I", "True if the twisted box set was trimmed, False if the twisted box set was not trimmed", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<SquishyXMorphs.GH_TwistedBox> squishy_twisted_boxes = new List<SquishyXMorphs.GH_TwistedBox>();
            DA.GetDataList(0, squishy_twisted_boxes);

            List<Mesh> meshes = new List<Mesh>();
            DA.GetDataList(1, meshes);

            bool boolType = false;
            DA.GetData(2, ref boolType);

            int keepType = 0;
            DA.GetData(3, ref keepType);

            List<SquishyXMorphs.GH_TwistedBox> trimmed_twisted_boxes = new List<SquishyXMorphs.GH_TwistedBox>();
            List<int> kept_indicies = new List<int>();

            bool intersected = true;

            //check if meshes are closed
            List<Mesh> closed_meshes = new List<Mesh>();
            // Open meshes are dropped here because the inside test is only run on closed meshes.
            // If every mesh is open, the solve stops below with an error.
            for (int m = 0; m < meshes.Count; m++)
            {
                if (meshes[m].IsClosed)
                {
                    closed_meshes.Add(meshes[m]);
                }
            }

            // A single box is passed straight through with an empty index list and Intersected
            // false. This happens before any mesh check, so open or missing meshes give no error
            // here.
            if (squishy_twisted_boxes.Count == 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Cannot trim one twisted box.");
                trimmed_twisted_boxes.Add(squishy_twisted_boxes[0]);
                intersected = false;

                DA.SetDataList(0, trimmed_twisted_boxes);
                DA.SetDataList(1, kept_indicies);
                DA.SetData(2, intersected);
            }

            else
            {
                // The error leaves all three outputs unset. An empty box list with closed meshes
                // still goes on and ends in the no-trimming branch with empty outputs.
                if (closed_meshes.Count == 0 || closed_meshes == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Meshes must be closed for trimming.");
                }

                else
                {

                    if (closed_meshes.Count > 0 && closed_meshes.Count < meshes.Count)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Meshes must be closed for trimming, opened meshes will be ignored.");
                    }

                    // Out-of-range keep values such as 5 fall back to Halfway (1), which is also
                    // the input default.
                    if (keepType < 0 || keepType > 2)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Valid keep values are 0,1,2. Halfway keep will be used because the current keep value is not in this range.");
                        keepType = 1;
                    }

                    double tol = GH_Component.DocumentTolerance();

                    // Index t in this array matches index t in squishy_twisted_boxes, which the
                    // kept-index output relies on.
                    SquishyXMorphs.GH_TwistedBox[] twisted_boxes_array = squishy_twisted_boxes.ToArray();

                    // inouts holds the final keep flag per box and starts all false.
                    // false_counters counts, per box, how many meshes it passed in the multi-mesh
                    // difference case.
                    bool[] inouts = new bool[twisted_boxes_array.Length];

                    int[] false_counters = new int[twisted_boxes_array.Length];

                    for (int m = 0; m < closed_meshes.Count; m++)
                    {
                        bool[] inouts_m = TBoxInOutParallel(closed_meshes[m], twisted_boxes_array, boolType, keepType, tol);

                        // Intersection, and difference against a single mesh, merge by OR: a box
                        // flagged by any mesh is kept. With one mesh this just copies that mesh's
                        // flags.
                        if (boolType || (!boolType && closed_meshes.Count == 1))
                        {
                            for (int t = 0; t < inouts_m.Length; t++)
                            {
                                if (inouts_m[t])
                                {
                                    inouts[t] = true;
                                }
                            }
                        }

                        else
                        {
                            // Difference with two or more meshes cannot use OR, since a box
                            // outside one mesh may sit inside another. Instead, each pass is
                            // counted.
                            for (int t = 0; t < inouts_m.Length; t++)
                            {
                                if (inouts_m[t])
                                {
                                    false_counters[t]++;
                                }
                            }
                        }

                    }

                    // A box is kept only if it passed for every closed mesh. E.g. with 3 meshes, a
                    // box outside 2 of them has counter 2, not 3, and is dropped.
                    if (!boolType && closed_meshes.Count > 1)
                    {
                        for (int f = 0; f < false_counters.Length; f++)
                        {
                            if (false_counters[f] == closed_meshes.Count)
                            {
                                inouts[f] = true;
                            }
                        }
                    }
                    // Collect the kept boxes in input order, together with their original indices.
                    for (int t = 0; t < twisted_boxes_array.Length; t++)
                    {
                        if (inouts[t])
                        {
                            trimmed_twisted_boxes.Add(squishy_twisted_boxes[t]);
                            kept_indicies.Add(t);
                        }
                    }

                    //edge case where trimming did nothing

                    if (trimmed_twisted_boxes == null || trimmed_twisted_boxes.Count == 0 || trimmed_twisted_boxes.Count == squishy_twisted_boxes.Count)
                    {
                        // Keeping none or keeping all counts as no trimming: the output falls back
                        // to the full input list and Intersected becomes false. The kept indices
                        // stay as gathered, so they list every index when all boxes passed and are
                        // empty when none did.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Meshes do not intersect or fully enclose the twisted box set, no trimming occured.");
                        trimmed_twisted_boxes.Clear();
                        trimmed_twisted_boxes.AddRange(squishy_twisted_boxes);
                        intersected = false;
                    }

                    DA.SetDataList(0, trimmed_twisted_boxes);
                    DA.SetDataList(1, kept_indicies);
                    DA.SetData(2, intersected);
                }

            }
        }

        /// <summary>
        /// Returns one flag per box, true when the box should be kept for this single mesh.
        /// boolType true keeps what is inside; false keeps what is outside. keepType 0 needs all 8
        /// corners on the keep side, 1 tests one near-centre point, and 2 needs any one corner.
        /// With keepType outside 0-2, every flag stays false.
        /// </summary>
        public static bool[] TBoxInOutParallel(Mesh mesh, SquishyXMorphs.GH_TwistedBox[] twistedBoxes, bool boolType, int keepType, double tolerance)
        {
            bool[] insouts = new bool[twistedBoxes.Length];

            // Each iteration writes only to its own slot insouts[i], and the array is returned
            // only after Parallel.For has finished all iterations.
            Parallel.For(0, twistedBoxes.Length, i =>
            {
                if (keepType == 0) //complete keep type
                {
                    List<Point3d> corners = new List<Point3d>();
                    corners.Add(twistedBoxes[i].Corner(0));
                    corners.Add(twistedBoxes[i].Corner(1));
                    corners.Add(twistedBoxes[i].Corner(2));
                    corners.Add(twistedBoxes[i].Corner(3));
                    corners.Add(twistedBoxes[i].Corner(4));
                    corners.Add(twistedBoxes[i].Corner(5));
                    corners.Add(twistedBoxes[i].Corner(6));
                    corners.Add(twistedBoxes[i].Corner(7));

                    if (boolType)
                    {
                        // inscore records the index of the last corner that passed, and the loop
                        // stops at the first failure, so it reaches 7 only if all eight corners
                        // pass. E.g. corners 0-5 inside and corner 6 outside leaves inscore 5, and
                        // the box is dropped.
                        int inscore = 0;
                        for (int c = 0; c < corners.Count; c++)
                        {
                            // strictlyIn is true, so a corner lying on the mesh within tolerance
                            // does not count as inside.
                            if (mesh.IsPointInside(corners[c], tolerance, true))
                            {
                                inscore = c;
                                continue;
                            }
                            else
                            {
                                break;
                            }

                        }

                        if (inscore == 7)
                        {
                            insouts[i] = true;
                        }

                        else
                        {
                            insouts[i] = false;
                        }
                    }

                    if (!boolType)
                    {
                        int inscore = 0;
                        for (int c = 0; c < corners.Count; c++)
                        {
                            // The same count with the test negated, so here a corner on the mesh
                            // surface counts as being on the outside keep side.
                            if (!mesh.IsPointInside(corners[c], tolerance, true))
                            {
                                inscore = c;
                                continue;
                            }
                            else
                            {
                                break;
                            }

                        }

                        if (inscore == 7)
                        {
                            insouts[i] = true;
                        }

                        else
                        {
                            insouts[i] = false;
                        }

                    }
                }

                if (keepType == 1) //halfway keep type
                {
                    Point3d centroid = new Point3d();

                    // One inside test per box, at parameter 0.49 in each direction, just short of
                    // the box's parametric middle. strictlyIn is false here, so a point on the
                    // mesh counts as inside.
                    centroid = twistedBoxes[i].PointAt(0.49, 0.49, 0.49);
                    if (boolType)
                    {
                        if (mesh.IsPointInside(centroid, tolerance, false))
                        {
                            insouts[i] = true;
                        }

                        else
                        {
                            insouts[i] = false;
                        }
                    }

                    if (!boolType)
                    {
                        if (!mesh.IsPointInside(centroid, tolerance, false))
                        {
                            insouts[i] = true;
                        }

                        else
                        {
                            insouts[i] = false;
                        }
                    }
                }

                if (keepType == 2) //partial keep type
                {
                    List<Point3d> corners = new List<Point3d>();
                    corners.Add(twistedBoxes[i].Corner(0));
                    corners.Add(twistedBoxes[i].Corner(1));
                    corners.Add(twistedBoxes[i].Corner(2));
                    corners.Add(twistedBoxes[i].Corner(3));
                    corners.Add(twistedBoxes[i].Corner(4));
                    corners.Add(twistedBoxes[i].Corner(5));
                    corners.Add(twistedBoxes[i].Corner(6));
                    corners.Add(twistedBoxes[i].Corner(7));

                    if (boolType)
                    {
                        // The loop stops at the first passing corner and sets true. Each failing
                        // corner writes false first, so the flag ends false only when none of the
                        // eight pass.
                        for (int c = 0; c < corners.Count; c++)
                        {
                            if (mesh.IsPointInside(corners[c], tolerance, true))
                            {
                                insouts[i] = true;
                                break;
                            }
                            else
                            {
                                insouts[i] = false;
                            }

                        }
                    }

                    if (!boolType)
                    {
                        for (int c = 0; c < corners.Count; c++)
                        {
                            if (!mesh.IsPointInside(corners[c], tolerance, true))
                            {
                                insouts[i] = true;
                                break;
                            }
                            else
                            {
                                insouts[i] = false;
                            }

                        }
                    }
                }
            }
            );
            return insouts;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfBoolTBoxsMshIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Places the component in the sixth section of its toolbar panel.
                return GH_Exposure.senary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("3f3bc792-6174-4a09-bba8-575602e2bf0c");
            }
        }
    }
}
