/*
 * Finds edit points on a surface from the Greville parameters of its NURBS control net, either one
 * per control point or a reduced grid. It outputs their positions, normals and uv parameters.
 * SolveInstance converts the surface to NURBS and collects Greville uv pairs into a list of points
 * whose X and Y hold u and v. It then evaluates each pair for a position and a normal. The uv list
 * is output unchanged, so the three lists stay index-aligned, and the counts per direction are
 * output alongside them.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
namespace Braravel.Components.Components_Point._3_Point
{
    public class SurfaceEditPoints_OBSOLETE : GH_Component

    {
        public SurfaceEditPoints_OBSOLETE()
          : base("Surface Edit Points", "SrfEditPts",
              "Extract the edit points on a surface at knot averages, the points an interpolated surface interpolated through.",
              "Braravel", "Point")
        { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to get the edit points of", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Knots", "K", "If True, only the edit points at knots (span ends) are extracted (the points an interpolated surface interpolated through)" +
                Environment.NewLine + "If False, all edit points are extracted which equals the same amount as the surface control points", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Edit points on the surface", GH_ParamAccess.list);
            pManager.AddVectorParameter("Normals", "N", "Normal vectors at edit points", GH_ParamAccess.list);
            pManager.AddPointParameter("Parameters", "uv", "Parameter coordinates at edit points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count U", "U", "Number of edit points along the surface {u} direction", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count V", "V", "Number of edit points along the surface {v} direction", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface Surface = null;
            if (!DA.GetData(0, ref Surface))
                return;
            if (!Surface.IsValid)
                return;
            Rhino.Geometry.Surface surface = null;
            Surface.CastTo(out surface);
            DA.GetData(0, ref surface);
            bool Knots = false;
            DA.GetData(1, ref Knots);
            var points1 = new List<Point3d>();
            var points2 = new List<Point3d>();
            var normals = new List<Vector3d>();
            // Control point counts give the size of the Greville grid, one parameter pair per
            // control point; a 5 by 4 net yields 20 pairs in the full mode.
            var NurbsSurface = surface.ToNurbsSurface();
            int U = NurbsSurface.Points.CountU;
            int V = NurbsSurface.Points.CountV;
            if (!Knots)
            {
                // The outer loop walks {u} and the inner loop walks {v}, so each run of V
                // consecutive entries shares one {u} index.
                for (int n = 0; n < U; n++)
                {
                    for (int i = 0; i < V; i++)
                    {
                        var GrevillePoint = NurbsSurface.Points.GetGrevillePoint(n, i);
                        // Point3d only carries parameters here: X is the {u} parameter, Y is the
                        // {v} parameter and Z is fixed at 0.
                        Point3d Point = new Point3d(GrevillePoint.X, GrevillePoint.Y, 0);
                        points1.Add(Point);
                    }
                }
            }
            else
            {
                for (int n = 0; n < U; n++)
                {
                    // Drops the second and second-to-last Greville rows and columns, keeping the
                    // rest as knot points. A 6x6 grid keeps rows 0, 2, 3 and 5, giving 4x4. The
                    // first and last rows and columns are always kept.
                    if ((n == 1 || n == U - 2) && n > 0 && n < U - 1)
                    {
                        continue;
                    }
                    for (int i = 0; i < V; i++)
                    {
                        if ((i == 1 || i == V - 2) && i > 0 && i < V - 1)
                        {
                            continue;
                        }
                        var GrevillePoint = NurbsSurface.Points.GetGrevillePoint(n, i);
                        Point3d Point = new Point3d(GrevillePoint.X, GrevillePoint.Y, 0);
                        points1.Add(Point);
                    }
                }
                // Matches the rows and columns skipped per direction; at least two always remain.
                U = Math.Max(2, U - 2);
                V = Math.Max(2, V - 2);
            }
            // Each stored uv pair is evaluated on the NURBS form, so position i and normal i
            // belong to parameter entry i.
            for (int i = 0; i < points1.Count; i++)
            {
                var Point2 = NurbsSurface.PointAt(points1[i].X, points1[i].Y);
                points2.Add(Point2);
                var normal = NurbsSurface.NormalAt(points1[i].X, points1[i].Y);
                normals.Add(normal);
            }
            DA.SetDataList(0, points2);
            DA.SetDataList(1, normals);
            // The Parameters output holds the raw uv pairs, not 3D positions.
            DA.SetDataList(2, points1);
            // In the full mode these are the control point counts; in the knot mode they are the
            // reduced counts set after the loop.
            DA.SetData(3, U);
            DA.SetData(4, V);
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfSrfEditPtsIcon;
            }
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while existing definitions can
        /// still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid
        {
            get { return new Guid("4c65ab43-8f27-47bd-939b-1181d68689eb"); }
        }
    }
}
