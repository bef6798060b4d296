/*
 * Computes the same rectangle grid as ParameterRectangleGrid: the rectangle becomes a NURBS
 * surface with a 0 to 1 domain, a point is evaluated for each x,y pair, and neighbouring points
 * form rectangular cells. Points and cells are then split into data trees, with branches per x
 * value. It differs from that component in its display name, its hidden exposure and its GUID. All
 * lists and trees share the x-major order where point (i, j) is stored at i * y count + j.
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
    /// OBSOLETE COMPONENT, MIGRATED TO PARAMETER RECTANGLE GRID
    /// </summary>
    public class ParameterRectangularGrid_OBSOLETE : GH_Component
    {
        public ParameterRectangularGrid_OBSOLETE() : base("Parameter Rectangular Grid", "ParamRecGrid", "Generate a grid of rectangular cells in a rectangle from domain dividing {x} and {y} parameters.", "Braravel", "Curve") { }

        /// <summary>
        /// Input panel
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // When the input is empty the default is a 10 by 10 rectangle from the world origin.
            pManager.AddRectangleParameter("Rectangle", "R", "Rectangle to divide", GH_ParamAccess.item, new Rectangle3d(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10)));
            // 0, 0.25, 0.5, 0.75 and 1 give four equal divisions, because the surface domain is
            // forced to 0 to 1 below.
            pManager.AddNumberParameter("Parameters X", "x", "Division parameters along rectangle {x} domain (0.0 = {x}start, 1.0 = {x}end)" + Environment.NewLine + Environment.NewLine + "For best results {x} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.50, 0.75, 1.0 });
            pManager.AddNumberParameter("Parameters Y", "y", "Division parameters along rectangle {y} domain (0.0 = {y}start, 1.0 = {y}end)" + Environment.NewLine + Environment.NewLine + "For best results {y} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0.0, 0.25, 0.50, 0.75, 1.0 });

            // Only the input preview of the rectangle is switched off; the cell output is still
            // drawn.
            pManager.HideParameter(0);
        }

        /// <summary>
        /// Output panel
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddRectangleParameter("Cells", "C", "Resulting grid cell outlines in rectangle", GH_ParamAccess.tree);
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

            // One value alone would give no interval, so 0.0 is put at the start: y = {0.3}
            // becomes {0.0, 0.3}, one row of cells covering 30% of the height.
            if (input_x.Count == 1)
            { input_x.Insert(0, 0.0); }
            if (input_y.Count == 1)
            { input_y.Insert(0, 0.0); }



            //Algorithm
            //The grid is built from a surface and division of the surface domain/grids.
            //Create a nurbs surface that represents the rectangle  
            NurbsSurface nurbs_grid = NurbsSurface.CreateFromCorners(init_rect.Corner(0), init_rect.Corner(1), init_rect.Corner(2), init_rect.Corner(3));

            // Forcing both surface directions to 0 to 1 lets PointAt take the inputs directly as
            // fractions; on an 8 long side, 0.5 evaluates 4 units along.
            Interval grid_domain_ref = new Interval(0.0, 1.0);
            nurbs_grid.SetDomain(0, grid_domain_ref); //set the surface u domain
            nurbs_grid.SetDomain(1, grid_domain_ref); //set the surface v domain

            //Find all the surface points from the domain divisions
            List<Point3d> def_grid_pts = new List<Point3d>();
            // With 3 x and 4 y values this yields 12 points, grouped as four y points per x value
            // in x order.
            for (int i = 0; i < input_x.Count; i++)
            {
                for (int j = 0; j < input_y.Count; j++)
                {
                    Point3d surface_pt = nurbs_grid.PointAt(input_x[i], input_y[j]);
                    def_grid_pts.Add(surface_pt);
                }
            }

            //Return rectangles by connecting the corners and making a rectangle
            List<Rectangle3d> def_grid_cells = new List<Rectangle3d>();

            // Only the first x count - 1 columns can start a cell, because each needs the point
            // one column further on at i + y count; with 3 by 4 values i runs 0 to 7.
            for (int i = 0; i < ((input_x.Count - 1) * input_y.Count); i++)
            {
                // The last point in each column has no point above it in the same column, so it
                // starts no cell; with 4 y values i = 3 and 7 are skipped, leaving 6 cells.
                if (((i + 1) % input_y.Count) == 0)
                { /*If point is at only +x length in list, do not add rectangle */ }
                else
                {
                    // p1 to p4 walk around one cell, across in x and then up in y, and p1 closes
                    // the loop so the polyline outlines the cell.
                    Point3d p1 = def_grid_pts[i];
                    Point3d p2 = def_grid_pts[(i + input_y.Count)];
                    Point3d p3 = def_grid_pts[(i + (input_y.Count + 1))];
                    Point3d p4 = def_grid_pts[(i + 1)];

                    List<Point3d> pt_loop = new List<Point3d>() { p1, p2, p3, p4, p1 };

                    Polyline rect_to_poly = new Polyline(pt_loop);
                    // The cell rectangle is built from the closed four point outline.
                    Rectangle3d rect_from_poly = Rectangle3d.CreateFromPolyline(rect_to_poly);

                    def_grid_cells.Add(rect_from_poly);
                }
            }

            //Convert to list items to a grasshopper data tree for organization
            GH_Structure<GH_Point> output_des_grid_pts = new GH_Structure<GH_Point>();
            GH_Structure<GH_Rectangle> output_des_grid_cells = new GH_Structure<GH_Rectangle>();

            //Create different path item tracks
            GH_Path gh_pt_trunk = DA.ParameterTargetPath(0);
            // Appending the iteration index to the output path keeps results from separate
            // rectangles in separate branches.
            gh_pt_trunk = gh_pt_trunk.AppendElement(DA.ParameterTargetIndex(0));

            GH_Path gh_r_trunk = DA.ParameterTargetPath(0);
            gh_r_trunk = gh_r_trunk.AppendElement(DA.ParameterTargetIndex(0));

            //Loop through points
            for (int a = 0; a < input_x.Count; a++)
            {
                List<GH_Point> gh_pt_list = new List<GH_Point>();
                // Branch a holds the y count points that share x[a].
                GH_Path branch_path = gh_pt_trunk.AppendElement(a);
                output_des_grid_pts.EnsurePath(branch_path);

                for (int b = 0; b < input_y.Count; b++)
                {
                    Point3d pt = def_grid_pts[(a * input_y.Count + b)];
                    GH_Point gh_pt = new GH_Point();
                    gh_pt.CastFrom(pt);
                    gh_pt_list.Add(gh_pt);
                }
                output_des_grid_pts.AppendRange(gh_pt_list, branch_path);
            }

            //Loop through cells
            for (int c = 0; c < input_x.Count - 1; c++)
            {
                List<GH_Rectangle> gh_rect_list = new List<GH_Rectangle>();
                // Branch c holds the y count - 1 cells lying between x[c] and x[c + 1].
                GH_Path branch_path = gh_r_trunk.AppendElement(c);
                output_des_grid_pts.EnsurePath(branch_path);

                for (int d = 0; d < input_y.Count - 1; d++)
                {
                    // Cells were stored y count - 1 per column, so c * (y count - 1) + d picks
                    // cell d of column c.
                    Rectangle3d rec = def_grid_cells[(c * (input_y.Count - 1) + d)];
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
            // A hidden exposure keeps the component off the toolbar, while documents that already
            // contain it still load it by its GUID.
            get { return GH_Exposure.hidden; }
        }
        public override Guid ComponentGuid
        {
            // Existing definitions locate this component by this GUID.
            get { return new Guid("440d4e41-8da2-41c1-a9ab-ed927d2dacbd"); }
        }
    }
}
