/*
 * Divides a rectangle into a grid of rectangular cells at fractional x and y positions and outputs
 * the cells and their corner points as Grasshopper data trees. SolveInstance rebuilds the
 * rectangle as a NURBS surface with a 0 to 1 domain in both directions and evaluates a point for
 * every x,y pair. It then joins each block of four neighbouring points into a cell and regroups
 * both results into branches per x value. The point list, the cell list and both trees rely on the
 * same x-major order, where point (i, j) sits at index i * y count + j, so changing one loop order
 * means changing all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Curve._5_Curve
{
    /// <summary>
    /// NEW! APPLICABLE TO RECTANGLES (NO LONGER NESTED WITH RECTANGULAR GRID)...
    /// </summary>
    public class ParameterRectangleGrid : GH_Component
    {
        public ParameterRectangleGrid() : base("Parameter Rectangle Grid", "ParamRecGrid", "Generate a grid of rectangular cells in a rectangle from domain dividing {x} and {y} parameters.", "Braravel", "Curve") { }

        /// <summary>
        /// Input panel
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Defaults to a 10 by 10 rectangle on world XY, used whenever nothing is connected.
            pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to divide", GH_ParamAccess.item, new Rectangle3d(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10)));
            // The default list cuts the side into four equal strips; the values are read as
            // fractions of the 0 to 1 surface domain set below.
            pManager.AddNumberParameter("Parameters X", "x", "Division parameters along rectangle {x} domain ({x}0.0 = Rectangle start, {x}1.0 = Rectangle end)" + Environment.NewLine + Environment.NewLine + "For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.50, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters Y", "y", "Division parameters along rectangle {y} domain ({y}0.0 = Rectangle start, {y}1.0 = Rectangle end)" + Environment.NewLine + Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.50, 0.75, 1.0 });

            pManager.HideParameter(0);
        }

        /// <summary>
        /// Output panel
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("Cells", "C", "Resulting grid cell outlines in rectangle", GH_ParamAccess.tree);
            // Points get one branch per x parameter, and cells get one branch per interval between
            // neighbouring x parameters.
            pManager.AddPointParameter("Points", "P", "Points at grid corners", GH_ParamAccess.tree);

            pManager.HideParameter(1);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input variables
            Rectangle3d init_rect = new Rectangle3d();
            DA.GetData(0, ref init_rect);

            List<double> input_x = new List<double>();
            DA.GetDataList(1, input_x);
            List<double> input_y = new List<double>();
            DA.GetDataList(2, input_y);

            // A single value gets 0.0 inserted in front so at least one interval exists: x = {0.6}
            // becomes {0.0, 0.6}, giving cells from the rectangle start to 60% of its width.
            if (input_x.Count == 1)
            { input_x.Insert(0, 0.0); }
            if (input_y.Count == 1)
            { input_y.Insert(0, 0.0); }



            //Algorithm
            //The grid is built from a surface and division of the surface domain/grids.
            //Create a nurbs surface that represents the rectangle  
            NurbsSurface nurbs_grid = NurbsSurface.CreateFromCorners(init_rect.Corner(0), init_rect.Corner(1), init_rect.Corner(2), init_rect.Corner(3));

            // With both directions reparameterized to 0 to 1, each input is a fraction of the side
            // length whatever the rectangle's size; on a 10 wide rectangle x = 0.25 lands 2.5
            // units from the start.
            Interval grid_domain_ref = new Interval(0.0, 1.0);
            nurbs_grid.SetDomain(0, grid_domain_ref); //set the surface u domain
            nurbs_grid.SetDomain(1, grid_domain_ref); //set the surface v domain

            //Find all the surface points from the domain divisions
            List<Point3d> def_grid_pts = new List<Point3d>();
            // x is the outer loop, so all y points for x[0] come first; with 5 x and 5 y values
            // there are 25 points and point (i, j) is at i * 5 + j.
            for (int i=0; i<input_x.Count; i++)
            {
                for (int j=0; j<input_y.Count; j++)
                {
                    Point3d surface_pt = nurbs_grid.PointAt(input_x[i], input_y[j]);
                    def_grid_pts.Add(surface_pt);
                }
            }

            //Return rectangles by connecting the corners and making a rectangle
            List<Rectangle3d> def_grid_cells = new List<Rectangle3d>();

            // Each i is the first corner of a candidate cell; the range stops one x column early
            // so i + y count stays a valid index. With 5 by 5 values it scans i = 0 to 19.
            for (int i=0; i<((input_x.Count - 1) * input_y.Count); i++)
            {
                // Skips the last y position of each x column, where i + 1 would wrap into the next
                // column; with 5 y values i = 4, 9, 14 and 19 are skipped, leaving 16 cells in the
                // order c * (y count - 1) + d.
                if (((i + 1) % input_y.Count) == 0)
                {/*If point is at only +x length in list, do not add rectangle */ }
                else
                {
                    // Corners run (x[a], y[b]), (x[a+1], y[b]), (x[a+1], y[b+1]), (x[a], y[b+1]),
                    // and the first is repeated to close the loop.
                    Point3d p1 = def_grid_pts[i];
                    Point3d p2 = def_grid_pts[(i + input_y.Count)];
                    Point3d p3 = def_grid_pts[(i + (input_y.Count + 1))];
                    Point3d p4 = def_grid_pts[(i + 1)];

                    List<Point3d> pt_loop = new List<Point3d>() { p1, p2, p3, p4, p1};

                    Polyline rect_to_poly = new Polyline(pt_loop);
                    Rectangle3d rect_from_poly = Rectangle3d.CreateFromPolyline(rect_to_poly);

                    def_grid_cells.Add(rect_from_poly);
                }
            }

            //Convert to list items to a grasshopper data tree for organization
            GH_Structure<GH_Point> output_des_grid_pts = new GH_Structure<GH_Point>();
            GH_Structure<GH_Rectangle> output_des_grid_cells = new GH_Structure<GH_Rectangle>();

            //Create different path item tracks
            GH_Path gh_pt_trunk = DA.ParameterTargetPath(0);
            // Both trunks are the output path plus the current iteration index, so each rectangle
            // processed in one solution gets its own sub-branches.
            gh_pt_trunk = gh_pt_trunk.AppendElement(DA.ParameterTargetIndex(0));

            GH_Path gh_r_trunk = DA.ParameterTargetPath(0);
            gh_r_trunk = gh_r_trunk.AppendElement(DA.ParameterTargetIndex(0));

            //Loop through points
            for (int a=0; a< input_x.Count; a++)
            {
                List<GH_Point> gh_pt_list = new List<GH_Point>();
                GH_Path branch_path = gh_pt_trunk.AppendElement(a);
                output_des_grid_pts.EnsurePath(branch_path);

                for (int b=0; b < input_y.Count; b++)
                {
                    // Reads back with the same i * y count + j order used when the points were
                    // created.
                    Point3d pt = def_grid_pts[(a*input_y.Count + b)];
                    GH_Point gh_pt = new GH_Point();
                    gh_pt.CastFrom(pt);
                    gh_pt_list.Add(gh_pt);
                }
                output_des_grid_pts.AppendRange(gh_pt_list, branch_path);
            }

            //Loop through cells
            for (int c=0; c< input_x.Count - 1; c++)
            {
                List<GH_Rectangle> gh_rect_list = new List<GH_Rectangle>();
                GH_Path branch_path = gh_r_trunk.AppendElement(c);
                output_des_grid_pts.EnsurePath(branch_path);

                for (int d=0; d < input_y.Count - 1; d++)
                {
                    // c * (y count - 1) + d matches the order in which cells were added, since
                    // skipped indices added nothing.
                    Rectangle3d rec = def_grid_cells[(c * (input_y.Count -1) + d)];
                    GH_Rectangle gh_rec = new GH_Rectangle();
                    gh_rec.CastFrom(rec);
                    gh_rect_list.Add(gh_rec);
                }

                output_des_grid_cells.AppendRange(gh_rect_list, branch_path);
            }

            DA.SetDataTree(0, output_des_grid_cells);
            DA.SetDataTree(1, output_des_grid_pts);
        }

        /// <summary>
        /// Specific properties
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfParamRecGridIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }
        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved Grasshopper files, so existing
            // definitions only find it while it stays unchanged.
            get { return new Guid("20beb40d-2f50-4cdf-83c7-289dec05ab47"); }
        }
    }
}
