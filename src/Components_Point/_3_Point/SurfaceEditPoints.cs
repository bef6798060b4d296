/*
 * Finds the edit points of a surface: the surface is converted to NURBS form and each control
 * point's Greville point (its knot average in parameter space) is evaluated on it. Each Greville
 * uv pair is collected first, and only afterwards are all of them evaluated into a 3D point and a
 * normal. This keeps the points, normals and uv outputs index-aligned. With Knots on, the second
 * and second-to-last indices in each direction are skipped, leaving the points at span ends. The
 * reported U and V counts are adjusted so the flat lists can be read as a grid.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Braravel.Components.Components_Point._3_Point
{
    public class SurfaceEditPoints : GH_Component
    {
        public SurfaceEditPoints()
            : base("Surface Edit Points", "SrfEditPts",
                 "Extract the edit points on a surface at knot averages, the points an interpolated surface interpolated through.",
                   "Braravel", "Point")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The surface is read as an item, so Grasshopper runs the component once per surface
            // in the input tree.
            pManager.AddSurfaceParameter("Surface", "S", "Surface to get the edit points of", GH_ParamAccess.item);

            // The default of true means the reduced span-end set is produced unless the user turns
            // it off.
            pManager.AddBooleanParameter("Knots", "K", "If True, only the edit points at knots (span ends) are extracted " +
            "(the points an interpolated surface interpolated through)" + System.Environment.NewLine +
            "If False, all edit points are extracted which equals the same amount as the surface control points", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Edit points on the surface", GH_ParamAccess.list);
            pManager.AddVectorParameter("Normals", "N", "Normal vectors at edit points", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count U", "U", "Number of edit points along the surface {u} direction", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Count V", "V", "Number of edit points along the surface {v} direction", GH_ParamAccess.item);
            // Each uv point stores a parameter pair as X and Y with Z set to 0. Hiding its preview
            // stops those parameter coordinates from being drawn as world-space points.
            pManager.AddPointParameter("Parameters", "uv", "Parameter coordinates at edit points", GH_ParamAccess.list);
            pManager.HideParameter(4);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Surface Srf = null;
            if (!DA.GetData(0, ref Srf)) { return; }
            if (!Srf.IsValid) { return; }
            Surface surface = null;
            Srf.CastTo(out surface);
            DA.GetData(0, ref surface);


            bool knots = false;
            DA.GetData(1, ref knots);


            List<Point3d> editPointsUV = new List<Point3d>();
            List<Point3d> editPoints = new List<Point3d>();
            List<Vector3d> normalPoints = new List<Vector3d>();

            // Converting to NURBS gives every surface type a control point grid and knot vectors.
            // The counts and Greville points below come from this converted form, not from the
            // input surface.
            NurbsSurface nurbsSurface = surface.ToNurbsSurface();

            int nU = nurbsSurface.Points.CountU;
            int nV = nurbsSurface.Points.CountV;

            if (knots == false)
            {
                // The u index is the outer loop, so the flat lists are u-major. The entry for (iu,
                // iv) sits at iu * CountV + iv, using the V count that is reported.
                for (int indexU = 0; indexU < nU; indexU++)
                {
                    for (int indexV = 0; indexV < nV; indexV++)
                    {
                        // The Greville point is returned as a (u, v) parameter pair, not a 3D
                        // location. It is evaluated on the surface further down.
                        Point2d grevillePointUV = nurbsSurface.Points.GetGrevillePoint(indexU, indexV);
                        Point3d parameterPointUV = new Point3d(grevillePointUV.X, grevillePointUV.Y, 0);
                        editPointsUV.Add(parameterPointUV);
                    }
                }
            }
            else
            {
                for (int indexU = 0; indexU < nU; indexU++)
                {
                    // Index 1 and index nU-2 are dropped so that only the points at span ends
                    // remain. With nU = 6, the kept u indices are 0, 2, 3, 5. The first and last
                    // are always kept.
                    if ((indexU == 1 || indexU == nU - 2) && indexU > 0 && indexU < nU - 1)
                    {
                        continue;
                    }

                    for (int indexV = 0; indexV < nV; indexV++)
                    {
                        if ((indexV == 1 || indexV == nV - 2) && indexV > 0 && indexV < nV - 1)
                        {
                            continue;
                        }

                        Point2d grevillePointUV = nurbsSurface.Points.GetGrevillePoint(indexU, indexV);
                        Point3d parameterPointUV = new Point3d(grevillePointUV.X, grevillePointUV.Y, 0);
                        editPointsUV.Add(parameterPointUV);
                    }
                }
                // The counts are reduced by two to match the skipped indices. With 6 by 5 control
                // points this reports a 4 by 3 grid. If there are fewer than four control points
                // in a direction, only the first and last are kept and counted.
                nU = Math.Max(2, nU - 2);
                nV = Math.Max(2, nV - 2);
            }


            // Every uv pair is evaluated on the NURBS form at the same index, so Points, Normals
            // and Parameters stay aligned one to one.
            for (int i = 0; i < editPointsUV.Count; i++)
            {
                Point3d editPoint = nurbsSurface.PointAt(editPointsUV[i].X, editPointsUV[i].Y);
                editPoints.Add(editPoint);
                // The normal's direction follows the surface's u and v orientation.
                Vector3d normalPoint = nurbsSurface.NormalAt(editPointsUV[i].X, editPointsUV[i].Y);
                normalPoints.Add(normalPoint);
            }


            DA.SetDataList(0, editPoints);
            DA.SetDataList(1, normalPoints);
            // Downstream code can use these counts to regroup the flat point list into rows of
            // CountV points, one row per u index.
            DA.SetData(2, nU);
            DA.SetData(3, nV);
            DA.SetDataList(4, editPointsUV);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.PfSrfEditPtsIcon; }
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        /// <summary>
        /// Grasshopper stores this identifier in saved definitions. Changing it stops existing
        /// files from finding this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("027c963c-2d77-4889-8a50-9dd6bf2ea9d3"); }
        }
    }
}
