/*
 * Splits one twisted box into 8^R smaller twisted boxes by repeated octant subdivision, where R is
 * the absolute value of the resolution input. Each level replaces every box in the working list
 * with eight children. The children are built from the box's corners, edge midpoints, face centers
 * and centroid, all computed as plain averages of corner points. Each child puts the parent corner
 * it contains in the same slot that corner has in the parent and puts the centroid in the
 * diagonally opposite slot, so every level uses the parent's corner numbering. The working list
 * holds one level at a time and is output after the last level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

using SquishyXMorphs;

namespace Braravel.Components.Components_TwistedBox._6_TwistedBox
{
    public class SubdivideTwistedBox_OBSOLETE : GH_Component
    {
        public SubdivideTwistedBox_OBSOLETE()
            : base("Subdivide Twisted Box", "SubDivTBox",
                "Recursively subdivide a twisted box into smaller twisted boxes.",
                "Braravel", "Twisted Box")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Box", "TB", "Twisted Box to subdivide", GH_ParamAccess.item);
            // The default of 1 yields 8 boxes, and each extra level multiplies the count by 8.
            pManager.AddIntegerParameter("Resolution", "R", "Number of subdividing iterations for the twisted box" + Environment.NewLine + Environment.NewLine +
                "WARNING: resolution creates new twisted boxes in each twisted box at an exponetial level. Resolution values above 3 will create a lot of twisted boxes. Please be sure to save your work in case your computer freezes with higher resolution.", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Parameter_TwistedBox(), "Subdivided", "S", "Resulting subdivision twisted boxes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            GH_TwistedBox GTB = new GH_TwistedBox();
            DA.GetData(0, ref GTB);

            int res = 0;
            DA.GetData(1, ref res);
            // A negative resolution is used as its magnitude. Example: -2 becomes 2, giving 64
            // boxes.
            res = Math.Abs(res);
            // Fires at 3 or more, which already means 512 boxes; 4 gives 4096.
            if (res >= 3) AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Resolution values above 3 will create a lot of twisted boxes. " +
                "Please be sure to save your work in case your computer freezes.");

            // Holds exactly one subdivision level: the input box at first, then each level's
            // children.
            List<GH_TwistedBox> Stack_TB = new List<GH_TwistedBox>();
            // A resolution of 0 outputs the input box unchanged as a one-item list.
            if (res == 0)
            {
                Stack_TB.Add(GTB);
            }
            else
            {
                for (int r = 0; r < res; r++)
                {
                    // The input box is added only on the first pass; later passes start from the
                    // previous level's children.
                    if (r == 0) Stack_TB.Add(GTB);
                    // Children go into a separate list so Stack_TB is not changed while the loop
                    // below walks it.
                    List<GH_TwistedBox> Stack_SubTwistedBox = new List<GH_TwistedBox>();

                    for (int i = 0; i < Stack_TB.Count; i++)
                    {

                        // Points_pt holds the parent's corners in slots 0 to 7, and Point_cenpt
                        // accumulates their sum for the centroid.
                        List<Point3d> Points_pt = new List<Point3d>();
                        Point3d Point_cenpt = new Point3d(0, 0, 0);

                        List<Point3d> Points_exp = new List<Point3d>();
                        List<Point3d> Points_cen = new List<Point3d>();

                        Points_pt.Add(Stack_TB[i].Corner(0));
                        Points_pt.Add(Stack_TB[i].Corner(1));
                        Points_pt.Add(Stack_TB[i].Corner(2));
                        Points_pt.Add(Stack_TB[i].Corner(3));
                        Points_pt.Add(Stack_TB[i].Corner(4));
                        Points_pt.Add(Stack_TB[i].Corner(5));
                        Points_pt.Add(Stack_TB[i].Corner(6));
                        Points_pt.Add(Stack_TB[i].Corner(7));

                        for (int pt = 0; pt < 8; pt++)
                        {
                            Point_cenpt = Point_cenpt + Points_pt[pt];
                        }
                        // The centroid is the mean of the eight corners. Example: a cube from
                        // (0,0,0) to (2,2,2) gives (1,1,1).
                        Point_cenpt = Point_cenpt / 8.0;


                        // Midpoints of the twelve edges, in this order. Indices 0 to 3 run around
                        // the bottom loop 0-1, 1-2, 2-3, 3-0. Indices 4 to 7 run around the top
                        // loop 4-5, 5-6, 6-7, 7-4. Indices 8 to 11 are the vertical edges from
                        // corner i to corner i+4. Example: corners (0,0,0) and (2,0,0) give
                        // (1,0,0).
                        Point3d Point_expd1 = Stack_TB[i].Corner(0) + (Stack_TB[i].Corner(1) - Stack_TB[i].Corner(0)) * 0.5;
                        Point3d Point_expd2 = Stack_TB[i].Corner(1) + (Stack_TB[i].Corner(2) - Stack_TB[i].Corner(1)) * 0.5;
                        Point3d Point_expd3 = Stack_TB[i].Corner(2) + (Stack_TB[i].Corner(3) - Stack_TB[i].Corner(2)) * 0.5;
                        Point3d Point_expd4 = Stack_TB[i].Corner(3) + (Stack_TB[i].Corner(0) - Stack_TB[i].Corner(3)) * 0.5;
                        Point3d Point_expd5 = Stack_TB[i].Corner(4) + (Stack_TB[i].Corner(5) - Stack_TB[i].Corner(4)) * 0.5;
                        Point3d Point_expd6 = Stack_TB[i].Corner(5) + (Stack_TB[i].Corner(6) - Stack_TB[i].Corner(5)) * 0.5;
                        Point3d Point_expd7 = Stack_TB[i].Corner(6) + (Stack_TB[i].Corner(7) - Stack_TB[i].Corner(6)) * 0.5;
                        Point3d Point_expd8 = Stack_TB[i].Corner(7) + (Stack_TB[i].Corner(4) - Stack_TB[i].Corner(7)) * 0.5;
                        Point3d Point_expd9 = Stack_TB[i].Corner(0) + (Stack_TB[i].Corner(4) - Stack_TB[i].Corner(0)) * 0.5;
                        Point3d Point_expd10 = Stack_TB[i].Corner(1) + (Stack_TB[i].Corner(5) - Stack_TB[i].Corner(1)) * 0.5;
                        Point3d Point_expd11 = Stack_TB[i].Corner(2) + (Stack_TB[i].Corner(6) - Stack_TB[i].Corner(2)) * 0.5;
                        Point3d Point_expd12 = Stack_TB[i].Corner(3) + (Stack_TB[i].Corner(7) - Stack_TB[i].Corner(3)) * 0.5;

                        Points_exp.Add(Point_expd1);
                        Points_exp.Add(Point_expd2);
                        Points_exp.Add(Point_expd3);
                        Points_exp.Add(Point_expd4);
                        Points_exp.Add(Point_expd5);
                        Points_exp.Add(Point_expd6);
                        Points_exp.Add(Point_expd7);
                        Points_exp.Add(Point_expd8);
                        Points_exp.Add(Point_expd9);
                        Points_exp.Add(Point_expd10);
                        Points_exp.Add(Point_expd11);
                        Points_exp.Add(Point_expd12);

                        // The six faces as closed polylines. Their order sets the face-center
                        // indices used below: 0 is the bottom, 1 the top, and 2 to 5 are the sides
                        // starting on edges 0-1, 1-2, 2-3 and 3-0.
                        List<Polyline> Polys = new List<Polyline>();
                        Polys.Add(new Polyline(new List<Point3d> {
                        Stack_TB[i].Corner(0),
                        Stack_TB[i].Corner(1),
                        Stack_TB[i].Corner(2),
                        Stack_TB[i].Corner(3),
                        Stack_TB[i].Corner(0) }));
                        Polys.Add(new Polyline(new List<Point3d> {
                        Stack_TB[i].Corner(4),
                        Stack_TB[i].Corner(5),
                        Stack_TB[i].Corner(6),
                        Stack_TB[i].Corner(7),
                        Stack_TB[i].Corner(4) }));

                        Polys.Add(new Polyline(new List<Point3d> {
                        Stack_TB[i].Corner(0),
                        Stack_TB[i].Corner(1),
                        Stack_TB[i].Corner(5),
                        Stack_TB[i].Corner(4),
                        Stack_TB[i].Corner(0) }));
                        Polys.Add(new Polyline(new List<Point3d> {
                        Stack_TB[i].Corner(1),
                        Stack_TB[i].Corner(2),
                        Stack_TB[i].Corner(6),
                        Stack_TB[i].Corner(5),
                        Stack_TB[i].Corner(1) }));

                        Polys.Add(new Polyline(new List<Point3d> {
                        Stack_TB[i].Corner(2),
                        Stack_TB[i].Corner(3),
                        Stack_TB[i].Corner(7),
                        Stack_TB[i].Corner(6),
                        Stack_TB[i].Corner(2) }));
                        Polys.Add(new Polyline(new List<Point3d> {
                        Stack_TB[i].Corner(3),
                        Stack_TB[i].Corner(0),
                        Stack_TB[i].Corner(4),
                        Stack_TB[i].Corner(7),
                        Stack_TB[i].Corner(3) }));

                        // Each face center averages the polyline's first four vertices; the fifth
                        // repeats the first and is left out. Example: (0,0,0), (2,0,0), (2,2,0)
                        // and (0,2,0) give (1,1,0).
                        for (int pl = 0; pl < 6; pl++)
                        {
                            Point3d Point_expcen = new Point3d(0, 0, 0);
                            for (int a = 0; a < 4; a++)
                            {
                                Point_expcen = Point_expcen + Polys[pl].PointAt(a);
                            }
                            Point_expcen = Point_expcen / 4.0;
                            Points_cen.Add(Point_expcen);
                        }


                        // Child at parent corner 0. Slots 0 to 3 lie on the parent's bottom face:
                        // the corner, midpoint 0-1, bottom center and midpoint 3-0. Slots 4 to 7
                        // lie halfway up: midpoint 0-4, the two adjacent side centers and the
                        // centroid.
                        GH_TwistedBox GTB0 = new GH_TwistedBox();
                        GTB0.Corner(0, Points_pt[0]);
                        GTB0.Corner(1, Points_exp[0]);
                        GTB0.Corner(2, Points_cen[0]);
                        GTB0.Corner(3, Points_exp[3]);
                        GTB0.Corner(4, Points_exp[8]);
                        GTB0.Corner(5, Points_cen[2]);
                        GTB0.Corner(6, Point_cenpt);
                        GTB0.Corner(7, Points_cen[5]);
                        Stack_SubTwistedBox.Add(GTB0);

                        // Child at parent corner 1, which stays in slot 1, with the centroid in
                        // slot 7.
                        GH_TwistedBox GTB1 = new GH_TwistedBox();
                        GTB1.Corner(0, Points_exp[0]);
                        GTB1.Corner(1, Points_pt[1]);
                        GTB1.Corner(2, Points_exp[1]);
                        GTB1.Corner(3, Points_cen[0]);
                        GTB1.Corner(4, Points_cen[2]);
                        GTB1.Corner(5, Points_exp[9]);
                        GTB1.Corner(6, Points_cen[3]);
                        GTB1.Corner(7, Point_cenpt);
                        Stack_SubTwistedBox.Add(GTB1);

                        // Child at parent corner 3, which stays in slot 3, with the centroid in
                        // slot 5. Output order within each group of eight is therefore parent
                        // corners 0, 1, 3, 2, then 4, 5, 7, 6.
                        GH_TwistedBox GTB2 = new GH_TwistedBox();
                        GTB2.Corner(0, Points_exp[3]);
                        GTB2.Corner(1, Points_cen[0]);
                        GTB2.Corner(2, Points_exp[2]);
                        GTB2.Corner(3, Points_pt[3]);
                        GTB2.Corner(4, Points_cen[5]);
                        GTB2.Corner(5, Point_cenpt);
                        GTB2.Corner(6, Points_cen[4]);
                        GTB2.Corner(7, Points_exp[11]);
                        Stack_SubTwistedBox.Add(GTB2);

                        // Child at parent corner 2, which stays in slot 2, with the centroid in
                        // slot 4.
                        GH_TwistedBox GTB3 = new GH_TwistedBox();
                        GTB3.Corner(0, Points_cen[0]);
                        GTB3.Corner(1, Points_exp[1]);
                        GTB3.Corner(2, Points_pt[2]);
                        GTB3.Corner(3, Points_exp[2]);
                        GTB3.Corner(4, Point_cenpt);
                        GTB3.Corner(5, Points_cen[3]);
                        GTB3.Corner(6, Points_exp[10]);
                        GTB3.Corner(7, Points_cen[4]);
                        Stack_SubTwistedBox.Add(GTB3);


                        // The upper four children mirror the lower four. The centroid and side
                        // centers fill slots 0 to 3, and the top face supplies slots 4 to 7. This
                        // child holds parent corner 4 in slot 4 and the centroid in slot 2.
                        GH_TwistedBox GTB4 = new GH_TwistedBox();
                        GTB4.Corner(0, Points_exp[8]);
                        GTB4.Corner(1, Points_cen[2]);
                        GTB4.Corner(2, Point_cenpt);
                        GTB4.Corner(3, Points_cen[5]);
                        GTB4.Corner(4, Points_pt[4]);
                        GTB4.Corner(5, Points_exp[4]);
                        GTB4.Corner(6, Points_cen[1]);
                        GTB4.Corner(7, Points_exp[7]);
                        Stack_SubTwistedBox.Add(GTB4);

                        // Child at parent corner 5, with the centroid in slot 3.
                        GH_TwistedBox GTB5 = new GH_TwistedBox();
                        GTB5.Corner(0, Points_cen[2]);
                        GTB5.Corner(1, Points_exp[9]);
                        GTB5.Corner(2, Points_cen[3]);
                        GTB5.Corner(3, Point_cenpt);
                        GTB5.Corner(4, Points_exp[4]);
                        GTB5.Corner(5, Points_pt[5]);
                        GTB5.Corner(6, Points_exp[5]);
                        GTB5.Corner(7, Points_cen[1]);
                        Stack_SubTwistedBox.Add(GTB5);

                        // Child at parent corner 7, with the centroid in slot 1.
                        GH_TwistedBox GTB6 = new GH_TwistedBox();
                        GTB6.Corner(0, Points_cen[5]);
                        GTB6.Corner(1, Point_cenpt);
                        GTB6.Corner(2, Points_cen[4]);
                        GTB6.Corner(3, Points_exp[11]);
                        GTB6.Corner(4, Points_exp[7]);
                        GTB6.Corner(5, Points_cen[1]);
                        GTB6.Corner(6, Points_exp[6]);
                        GTB6.Corner(7, Points_pt[7]);
                        Stack_SubTwistedBox.Add(GTB6);


                        // Child at parent corner 6, with the centroid in slot 0.
                        GH_TwistedBox GTB7 = new GH_TwistedBox();
                        GTB7.Corner(0, Point_cenpt);
                        GTB7.Corner(1, Points_cen[3]);
                        GTB7.Corner(2, Points_exp[10]);
                        GTB7.Corner(3, Points_cen[4]);
                        GTB7.Corner(4, Points_cen[1]);
                        GTB7.Corner(5, Points_exp[5]);
                        GTB7.Corner(6, Points_pt[6]);
                        GTB7.Corner(7, Points_exp[6]);
                        Stack_SubTwistedBox.Add(GTB7);

                    }

                    // Replaces the current level with its children, so the next pass subdivides
                    // only the newest boxes.
                    Stack_TB.Clear();
                    Stack_TB.AddRange(Stack_SubTwistedBox);
                }
            }
            // Outputs 8^res boxes, or the single input box when res is 0.
            DA.SetDataList(0, Stack_TB);
        }

        protected override Bitmap Icon { get { return Properties.Resources.PfSubDivTBoxIcon; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }
        /// <summary>
        /// Grasshopper uses this Guid to identify the component in saved definitions, so it must
        /// stay unchanged for those files to load.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("87962fbe-eddc-4beb-b2dc-f57ff585627d"); } }
    }
}
