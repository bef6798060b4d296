/*
 * Grasshopper component that splits a twisted box into eight smaller twisted boxes and repeats the
 * split on every result for the given number of steps. Each step takes every box in the working
 * list and averages its corners into a centroid, twelve edge midpoints and six face centres. These
 * points are combined into eight children, and each child keeps one of the parent's corners. The
 * children then replace the working list, so N steps yield 8^N boxes: 1 step gives 8, 2 give 64, 3
 * give 512. A step count of zero returns the input box unchanged.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class SubdivideTwistedBox : GH_Component
    {
        public SubdivideTwistedBox() : base("Subdivide Twisted Box", "SubDivTBox", "Recursively subdivide a twisted box into smaller twisted boxes.", "Braravel", "Twisted Box") { }

        protected override void RegisterInputParams (GH_InputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Twisted Box", "TB", "Twisted Box to subdivide", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Steps", "N", "Number of recursive subdivision steps" + Environment.NewLine + Environment.NewLine +
                "WARNING: Recursion creates new twisted boxes in each twisted box at an exponetial level. Step number values above 3 could create a lot of twisted boxes. Please be sure to save your work in case your computer freezes with higher step numbers.", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams (GH_OutputParamManager pManager)
        {
            SquishyXMorphs.Parameter_TwistedBox parameter_TwistedBox = new SquishyXMorphs.Parameter_TwistedBox();
            pManager.AddParameter(parameter_TwistedBox, "Subdivided", "S", "Resulting subdivision twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // Inputs
            SquishyXMorphs.GH_TwistedBox twistedBox = new SquishyXMorphs.GH_TwistedBox();
            DA.GetData(0, ref twistedBox);
            int steps = 0;
            DA.GetData(1, ref steps);

            // Variables
            steps = Math.Abs(steps);
            // The sign of the step count was dropped just above, so -2 behaves like 2. The notice
            // appears from 3 steps, where the output reaches 512 boxes. It uses the Blank level,
            // so the solve carries on.
            if (steps >= 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Step number values above 3 will potentially create a lot of twisted boxes. Please be sure to save your work in case your computer freezes.");
            }

            // Recursively subdivide twisted box along x, y, and z axis' then interpolating 
            // 4 points on each face back to the center axis

            List<SquishyXMorphs.GH_TwistedBox> twistedBoxes = new List<SquishyXMorphs.GH_TwistedBox>();
            // Zero is handled separately because the loop below would never run, nothing would be
            // seeded, and the output list would be empty.
            if (steps == 0) // If no subdivisions return original box
            {
                twistedBoxes.Add(twistedBox);
            }
            else
            {
                for (int step = 0; step < steps; step++)
                {
                    // The input box is seeded only on the first pass. Later passes split the
                    // children left in twistedBoxes by the previous pass.
                    if (step == 0) // For first step, run operation on input twisted box
                    {
                        twistedBoxes.Add(twistedBox);
                    }

                    // Children of this pass collect in their own list, so the loop over
                    // twistedBoxes never reaches boxes created in the same step.
                    List<SquishyXMorphs.GH_TwistedBox> subdivs = new List<SquishyXMorphs.GH_TwistedBox>();
                    for (int i = 0; i < twistedBoxes.Count; i++)
                    {
                        List<Point3d> corners = new List<Point3d>();
                        // Each box in the working list gets fresh centroid, edge and face point
                        // lists, so nothing carries over between siblings.
                        Point3d center = new Point3d(0, 0, 0);
                        List<Point3d> edgePts = new List<Point3d>();
                        List<Point3d> facePts = new List<Point3d>();

                        corners.Add(twistedBoxes[i].Corner(0));
                        corners.Add(twistedBoxes[i].Corner(1));
                        corners.Add(twistedBoxes[i].Corner(2));
                        corners.Add(twistedBoxes[i].Corner(3));
                        corners.Add(twistedBoxes[i].Corner(4));
                        corners.Add(twistedBoxes[i].Corner(5));
                        corners.Add(twistedBoxes[i].Corner(6));
                        corners.Add(twistedBoxes[i].Corner(7));
                        // The centroid is the plain average of the eight corners. It becomes the
                        // one corner shared by all eight children.
                        for (int j = 0; j < 8; j++)
                        {
                            center += corners[j];
                        }
                        center = center / 8;

                        // Edge midpoints are stored in edgePts in a fixed order. Indices 0 to 3
                        // hold the bottom ring 0-1, 1-2, 2-3, 3-0. Indices 4 to 7 hold the top
                        // ring 4-5, 5-6, 6-7, 7-4. Indices 8 to 11 hold the side edges 0-4, 1-5,
                        // 2-6, 3-7. Every child assignment below depends on this numbering.
                        Point3d ptE1 = twistedBoxes[i].Corner(0) + (twistedBoxes[i].Corner(1) - twistedBoxes[i].Corner(0)) * 0.5;
                        Point3d ptE2 = twistedBoxes[i].Corner(1) + (twistedBoxes[i].Corner(2) - twistedBoxes[i].Corner(1)) * 0.5;
                        Point3d ptE3 = twistedBoxes[i].Corner(2) + (twistedBoxes[i].Corner(3) - twistedBoxes[i].Corner(2)) * 0.5;
                        Point3d ptE4 = twistedBoxes[i].Corner(3) + (twistedBoxes[i].Corner(0) - twistedBoxes[i].Corner(3)) * 0.5;
                        Point3d ptE5 = twistedBoxes[i].Corner(4) + (twistedBoxes[i].Corner(5) - twistedBoxes[i].Corner(4)) * 0.5;
                        Point3d ptE6 = twistedBoxes[i].Corner(5) + (twistedBoxes[i].Corner(6) - twistedBoxes[i].Corner(5)) * 0.5;
                        Point3d ptE7 = twistedBoxes[i].Corner(6) + (twistedBoxes[i].Corner(7) - twistedBoxes[i].Corner(6)) * 0.5;
                        Point3d ptE8 = twistedBoxes[i].Corner(7) + (twistedBoxes[i].Corner(4) - twistedBoxes[i].Corner(7)) * 0.5;
                        Point3d ptE9 = twistedBoxes[i].Corner(0) + (twistedBoxes[i].Corner(4) - twistedBoxes[i].Corner(0)) * 0.5;
                        Point3d ptE10 = twistedBoxes[i].Corner(1) + (twistedBoxes[i].Corner(5) - twistedBoxes[i].Corner(1)) * 0.5;
                        Point3d ptE11 = twistedBoxes[i].Corner(2) + (twistedBoxes[i].Corner(6) - twistedBoxes[i].Corner(2)) * 0.5;
                        Point3d ptE12 = twistedBoxes[i].Corner(3) + (twistedBoxes[i].Corner(7) - twistedBoxes[i].Corner(3)) * 0.5;
                        edgePts.Add(ptE1);
                        edgePts.Add(ptE2);
                        edgePts.Add(ptE3);
                        edgePts.Add(ptE4);
                        edgePts.Add(ptE5);
                        edgePts.Add(ptE6);
                        edgePts.Add(ptE7);
                        edgePts.Add(ptE8);
                        edgePts.Add(ptE9);
                        edgePts.Add(ptE10);
                        edgePts.Add(ptE11);
                        edgePts.Add(ptE12);

                        List<Polyline> facePlines = new List<Polyline>();
                        // Face loops in facePts order are: 0 is corners 0-1-2-3, 1 is 4-5-6-7, 2
                        // is 0-1-5-4, 3 is 1-2-6-5, 4 is 2-3-7-6, 5 is 3-0-4-7. Each loop repeats
                        // its first corner at the end, so only vertices 0 to 3 are averaged.
                        facePlines.Add(new Polyline(new List<Point3d> { twistedBoxes[i].Corner(0), twistedBoxes[i].Corner(1), twistedBoxes[i].Corner(2), twistedBoxes[i].Corner(3), twistedBoxes[i].Corner(0) }));
                        facePlines.Add(new Polyline(new List<Point3d> { twistedBoxes[i].Corner(4), twistedBoxes[i].Corner(5), twistedBoxes[i].Corner(6), twistedBoxes[i].Corner(7), twistedBoxes[i].Corner(4) }));
                        facePlines.Add(new Polyline(new List<Point3d> { twistedBoxes[i].Corner(0), twistedBoxes[i].Corner(1), twistedBoxes[i].Corner(5), twistedBoxes[i].Corner(4), twistedBoxes[i].Corner(0) }));
                        facePlines.Add(new Polyline(new List<Point3d> { twistedBoxes[i].Corner(1), twistedBoxes[i].Corner(2), twistedBoxes[i].Corner(6), twistedBoxes[i].Corner(5), twistedBoxes[i].Corner(1) }));
                        facePlines.Add(new Polyline(new List<Point3d> { twistedBoxes[i].Corner(2), twistedBoxes[i].Corner(3), twistedBoxes[i].Corner(7), twistedBoxes[i].Corner(6), twistedBoxes[i].Corner(2) }));
                        facePlines.Add(new Polyline(new List<Point3d> { twistedBoxes[i].Corner(3), twistedBoxes[i].Corner(0), twistedBoxes[i].Corner(4), twistedBoxes[i].Corner(7), twistedBoxes[i].Corner(3) }));

                        for (int j = 0; j < 6; j++) // Loop through the six faces
                        {
                            Point3d midFace = new Point3d(0, 0, 0);
                            for (int k = 0; k < 4; k++) // Loop through the four corners on each face
                            {
                                // PointAt with a whole-number parameter k returns vertex k. The
                                // face centre is therefore the mean of the face's four corners,
                                // not an area centroid, which matters when a twisted face is not
                                // planar.
                                midFace += facePlines[j].PointAt(k);
                            }
                            midFace = midFace / 4;
                            facePts.Add(midFace);
                        }

                        // Add twisted boxes 
                        SquishyXMorphs.GH_TwistedBox subdiv1 = new SquishyXMorphs.GH_TwistedBox();
                        // Each child keeps one parent corner in the same slot and puts the
                        // centroid in the slot diagonally opposite, so every child has the
                        // parent's orientation. This child keeps corner 0 in slot 0 and the
                        // centroid in slot 6. Between them sit the midpoints of edges 0-1, 3-0 and
                        // 0-4, and the centres of faces 0, 2 and 5, which are the three faces
                        // meeting at corner 0.
                        subdiv1.Corner(0, corners[0]);
                        subdiv1.Corner(1, edgePts[0]);
                        subdiv1.Corner(2, facePts[0]);
                        subdiv1.Corner(3, edgePts[3]);
                        subdiv1.Corner(4, edgePts[8]);
                        subdiv1.Corner(5, facePts[2]);
                        subdiv1.Corner(6, center);
                        subdiv1.Corner(7, facePts[5]);
                        subdivs.Add(subdiv1);
                        SquishyXMorphs.GH_TwistedBox subdiv2 = new SquishyXMorphs.GH_TwistedBox();
                        // The child at parent corner 1 has the centroid in slot 7. It uses edge
                        // midpoints 0, 1 and 9 and the centres of faces 0, 2 and 3. It shares edge
                        // midpoint 0 and face centres 0 and 2 with the first child, so the two
                        // meet without a gap.
                        subdiv2.Corner(0, edgePts[0]);
                        subdiv2.Corner(1, corners[1]);
                        subdiv2.Corner(2, edgePts[1]);
                        subdiv2.Corner(3, facePts[0]);
                        subdiv2.Corner(4, facePts[2]);
                        subdiv2.Corner(5, edgePts[9]);
                        subdiv2.Corner(6, facePts[3]);
                        subdiv2.Corner(7, center);
                        subdivs.Add(subdiv2);
                        SquishyXMorphs.GH_TwistedBox subdiv3 = new SquishyXMorphs.GH_TwistedBox();
                        // The child at corner 3 is added third, before the child at corner 2.
                        // Children therefore appear in the order of parent corners 0, 1, 3, 2, 4,
                        // 5, 7, 6, not in slot order, and anything relying on output positions
                        // must follow that order.
                        subdiv3.Corner(0, edgePts[3]);
                        subdiv3.Corner(1, facePts[0]);
                        subdiv3.Corner(2, edgePts[2]);
                        subdiv3.Corner(3, corners[3]);
                        subdiv3.Corner(4, facePts[5]);
                        subdiv3.Corner(5, center);
                        subdiv3.Corner(6, facePts[4]);
                        subdiv3.Corner(7, edgePts[11]);
                        subdivs.Add(subdiv3);
                        SquishyXMorphs.GH_TwistedBox subdiv4 = new SquishyXMorphs.GH_TwistedBox();
                        // The child at corner 2 has the centroid in slot 4. It takes edge
                        // midpoints 1, 2 and 10 and the centres of faces 0, 3 and 4.
                        subdiv4.Corner(0, facePts[0]);
                        subdiv4.Corner(1, edgePts[1]);
                        subdiv4.Corner(2, corners[2]);
                        subdiv4.Corner(3, edgePts[2]);
                        subdiv4.Corner(4, center);
                        subdiv4.Corner(5, facePts[3]);
                        subdiv4.Corner(6, edgePts[10]);
                        subdiv4.Corner(7, facePts[4]);
                        subdivs.Add(subdiv4);
                        SquishyXMorphs.GH_TwistedBox subdiv5 = new SquishyXMorphs.GH_TwistedBox();
                        // The last four children mirror the first four on the top side. They use
                        // the top ring midpoints 4 to 7 and face centre 1 in place of face 0, and
                        // keep the same side edge midpoints and side face centres.
                        subdiv5.Corner(0, edgePts[8]);
                        subdiv5.Corner(1, facePts[2]);
                        subdiv5.Corner(2, center);
                        subdiv5.Corner(3, facePts[5]);
                        subdiv5.Corner(4, corners[4]);
                        subdiv5.Corner(5, edgePts[4]);
                        subdiv5.Corner(6, facePts[1]);
                        subdiv5.Corner(7, edgePts[7]);
                        subdivs.Add(subdiv5);
                        SquishyXMorphs.GH_TwistedBox subdiv6 = new SquishyXMorphs.GH_TwistedBox();
                        // The child at corner 5 has the centroid in slot 3. It uses edge midpoints
                        // 4, 5 and 9 and the centres of faces 1, 2 and 3.
                        subdiv6.Corner(0, facePts[2]);
                        subdiv6.Corner(1, edgePts[9]);
                        subdiv6.Corner(2, facePts[3]);
                        subdiv6.Corner(3, center);
                        subdiv6.Corner(4, edgePts[4]);
                        subdiv6.Corner(5, corners[5]);
                        subdiv6.Corner(6, edgePts[5]);
                        subdiv6.Corner(7, facePts[1]);
                        subdivs.Add(subdiv6);
                        SquishyXMorphs.GH_TwistedBox subdiv7 = new SquishyXMorphs.GH_TwistedBox();
                        // The child at corner 7 has the centroid in slot 1. It uses edge midpoints
                        // 6, 7 and 11 and the centres of faces 1, 4 and 5.
                        subdiv7.Corner(0, facePts[5]);
                        subdiv7.Corner(1, center);
                        subdiv7.Corner(2, facePts[4]);
                        subdiv7.Corner(3, edgePts[11]);
                        subdiv7.Corner(4, edgePts[7]);
                        subdiv7.Corner(5, facePts[1]);
                        subdiv7.Corner(6, edgePts[6]);
                        subdiv7.Corner(7, corners[7]);
                        subdivs.Add(subdiv7);
                        SquishyXMorphs.GH_TwistedBox subdiv8 = new SquishyXMorphs.GH_TwistedBox();
                        // The child at corner 6 has the centroid in slot 0, the last of the eight
                        // opposite pairs.
                        subdiv8.Corner(0, center);
                        subdiv8.Corner(1, facePts[3]);
                        subdiv8.Corner(2, edgePts[10]);
                        subdiv8.Corner(3, facePts[4]);
                        subdiv8.Corner(4, facePts[1]);
                        subdiv8.Corner(5, edgePts[5]);
                        subdiv8.Corner(6, corners[6]);
                        subdiv8.Corner(7, edgePts[6]);
                        subdivs.Add(subdiv8);
                    }
                    // The new children replace the working list, so only the deepest level is
                    // output and the boxes from earlier levels are discarded.
                    twistedBoxes.Clear();
                    twistedBoxes.AddRange(subdivs);
                }
            }

            // Outputs
            DA.SetDataList(0, twistedBoxes);
        }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.PfSubDivTBoxIcon; } }

        public override GH_Exposure Exposure => GH_Exposure.senary;

        public override Guid ComponentGuid => new Guid("ae8a17c1-bbda-4ed8-b591-84951ea5ba9d");
    }
}
