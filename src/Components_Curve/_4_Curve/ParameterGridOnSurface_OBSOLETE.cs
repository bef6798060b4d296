using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Drawing;


namespace Braravel.Components.Components_Curve._4_Curve
{
    /// <summary>
    /// Divides a surface by u and v parameter lists into a grid of corner points and closed
    /// four-point cell outlines, with points grouped per u value and cells per u band.
    /// </summary>
    public class ParameterGridOnSurface_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the ParameterGridOnSurface_OBSOLETE class.
        /// </summary>
        public ParameterGridOnSurface_OBSOLETE()
          : base("Parameter Grid On Surface", "ParamGridSrf",
              "Generate a grid of rectangular cells on a surface from domain dividing {u} and {v} parameters.",
              "Braravel", "Curve")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface", "S", "Surface to divide", GH_ParamAccess.item);
            pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain (0.0 = {u}start, 1.0 = {u}end)" + Environment.NewLine + Environment.NewLine + "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list,
                new List<double>(){ 0.0, 0.25, 0.5, 0.75, 1.0 });

            pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain (0.0 = {v}start, 1.0 = {v}end)" + Environment.NewLine + Environment.NewLine + "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list,
                new List<double>() { 0.0, 0.25, 0.5, 0.75, 1.0 });
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Cells", "C", "Resulting grid cell outlines on surface", GH_ParamAccess.tree);
            pManager.AddPointParameter("Points", "P", "Points at grid corners", GH_ParamAccess.tree);
            pManager.HideParameter(1);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface ghSurface = null;
            // An invalid or missing surface ends the solve with no output rather than an error.
            if (!DA.GetData<GH_Surface>(0, ref ghSurface) || !ghSurface.IsValid) return;
            Surface srf = null;
            ghSurface.CastTo(out srf);
            // This re-reads input 0 straight into the Surface, replacing the CastTo result, so srf
            // is set by whichever succeeds last.
            DA.GetData<Surface>(0, ref srf);

            List<double> uValues = new List<double>();
            DA.GetDataList(1, uValues);
            List<double> vValues = new List<double>();
            DA.GetDataList(2, vValues);

            //if only one value, add a start value of 0.0 for the isocurve points to use
            if (uValues.Count == 1)
            {
                // With a single value there would be no band to form cells from, so 0.0 is
                // prepended. For u = {0.4} the list becomes {0.0, 0.4}, giving one band from the
                // start edge.
                uValues.Insert(0, 0.0);
            }
            //if only one value, add a start value of 0.0 for the isocurve points to use
            if (vValues.Count == 1)
            {
                vValues.Insert(0, 0.0);
            }

            Interval dominterval = new Interval(0, 1);
            // Reparameterizing both directions to 0..1 is what lets the inputs act as normalized
            // fractions; this changes the domain of the surface object itself.
            srf.SetDomain(0, dominterval);
            srf.SetDomain(1, dominterval);

            List<Point3d> pts = new List<Point3d>();

            //get points from every combination of input values
            for (int i = 0; i < uValues.Count; i++)
            {
                for (int j = 0; j < vValues.Count; j++)
                {
                    // Points are stored u-major: the point for (i, j) sits at index i * vCount +
                    // j, and later indexing depends on that order.
                    Point3d evalPt = srf.PointAt(uValues[i], vValues[j]);
                    pts.Add(evalPt);
                }
            }

            List<Polyline> crvs = new List<Polyline>();

            // Each index i is a lower-left corner in the first uCount - 1 rows of points. With 5 u
            // and 5 v values that is 20 corners, giving 4 x 4 = 16 cells.
            for (int i = 0; i < (((uValues.Count - 1) * (vValues.Count))); i++)
            {
                // The last point in each u row has no v neighbour above it, so it cannot start a
                // cell.
                if ((i + 1) % vValues.Count == 0)
                {
                    ;
                }
                else
                {
                    // The corners go (u, v), (u+1, v), (u+1, v+1), (u, v+1), then back to the
                    // first point to close the outline; they are straight segments between surface
                    // points, not curves on the surface.
                    Point3d crv0Pt = pts[i];
                    Point3d crv1Pt = pts[i + vValues.Count];
                    Point3d crv2Pt = pts[i + vValues.Count + 1];
                    Point3d crv3Pt = pts[i + 1];
                    List<Point3d> crvPts = new List<Point3d>() { crv0Pt, crv1Pt, crv2Pt, crv3Pt, crv0Pt };
                    Polyline tempcrv = new Polyline(crvPts);
                    crvs.Add(tempcrv);
                }
            }

            GH_Structure<GH_Point> ptTree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Curve> cellTree = new GH_Structure<GH_Curve>();

            GH_Path path = DA.ParameterTargetPath(0);
            // Both trees are rooted at the current input path plus the iteration index, so each
            // solve of a multi-surface input gets its own branch.
            path = path.AppendElement(DA.ParameterTargetIndex(0));

            GH_Path cellpath = DA.ParameterTargetPath(0);
            cellpath = cellpath.AppendElement(DA.ParameterTargetIndex(0));

            for (int i = 0; i < uValues.Count; i++)
            {
                List<GH_Point> ptList = new List<GH_Point>();
                GH_Path p = path.AppendElement(i);
                ptTree.EnsurePath(p);
                for (int j = 0; j < vValues.Count; j++)
                {
                    // Row i of the point tree takes the same u-major slice that the evaluation
                    // loop filled.
                    Point3d pt = pts[i * vValues.Count + j];
                    GH_Point ghPt = new GH_Point();
                    ghPt.CastFrom(pt);
                    ptList.Add(ghPt);
                }
                ptTree.AppendRange(ptList, p);
            }

            for (int i = 0; i < uValues.Count - 1; i++)
            {
                List<GH_Curve> cellList = new List<GH_Curve>();
                GH_Path p = cellpath.AppendElement(i);
                // This ensures the path on the point tree, not on the cell tree, so cell branches
                // are created only by the AppendRange call below.
                ptTree.EnsurePath(p);
                for (int j = 0; j < vValues.Count - 1; j++)
                {
                    // Skipping the last v in each row leaves vCount - 1 cells per row, so cell (i,
                    // j) is stored at i * (vCount - 1) + j.
                    Polyline cell = crvs[i * (vValues.Count - 1) + j];
                    GH_Curve ghCrv = new GH_Curve();
                    ghCrv.CastFrom(cell);
                    cellList.Add(ghCrv);
                }
                cellTree.AppendRange(cellList, p);
            }

            DA.SetDataTree(0, cellTree);
            DA.SetDataTree(1, ptTree);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfParamGridDivSrfIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("95ee2d9c-100b-49d3-8240-fd9aba9088ba"); }
        }
    }
}
