/*
 * Divides a surface into a grid of four-sided cell outlines by evaluating it at every pairing of u
 * and v parameters, after setting both surface directions to the 0 to 1 range. SolveInstance reads
 * the surface and the two parameter lists, then evaluates one flat point list ordered by u and
 * then by v. It joins neighbouring points into closed polylines and copies the points and the
 * cells into data trees. Each tree is branched by the input's target path and index, plus a u
 * index. Cell edges are straight segments between surface points, so they don't follow the
 * surface's curvature.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using System.Linq;

namespace Braravel.Components.Components_Curve._4_Curve
{

  public class ParameterSurfaceGrid : GH_Component
  {

      public ParameterSurfaceGrid()
          : base("Parameter Surface Grid", "ParamSrfGrid",
              "Generate a grid of rectangular cells on a surface from domain dividing {u} and {v} parameters.",
              "Braravel", "Curve")
      {
      }

      protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
      {
          pManager.AddSurfaceParameter("Surface", "S", "Surface to divide", GH_ParamAccess.item);
          pManager.AddNumberParameter("Parameters U", "u", "Division parameters along surface {u} domain ({u}0.0 = Surface start, {u}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine +
              "For best results {u} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.5, 0.75, 1 });
          pManager.AddNumberParameter("Parameters V", "v", "Division parameters along surface {v} domain ({v}0.0 = Surface start, {v}1.0 = Surface end)" + Environment.NewLine + Environment.NewLine +
              "For best results {v} parameters should be between 0 and 1, in numerical order, and non duplicate", GH_ParamAccess.list, new List<double>() { 0, 0.25, 0.5, 0.75, 1 });
      }

      protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
      {
          pManager.AddCurveParameter("Cells", "C", "Resulting grid cell outlines on surface" + Environment.NewLine + Environment.NewLine + 
              "To pull the cells to the surfaces curvature use Grasshopper's Pull Curve component", GH_ParamAccess.tree);
          pManager.AddPointParameter("Points", "P", "Points at grid corners", GH_ParamAccess.tree);

          // Index 1 is the Points output, so its preview is hidden and only the cells draw by
          // default.
          pManager.HideParameter(1);  
      }

      protected override void SolveInstance(IGH_DataAccess DA)
      {
          GH_Surface insrf = null;
          // The solve stops without output when there is no surface or the surface is invalid.
          if (!DA.GetData(0, ref insrf) || !insrf.IsValid) return;

          Surface surface = null;
          insrf.CastTo(out surface);
          DA.GetData(0, ref surface);

          List<double> uParams = new List<double>();
          DA.GetDataList(1, uParams);

          List<double> vParams = new List<double>();
          DA.GetDataList(2, vParams);

          // A single parameter p becomes the list [0, p], so it still yields one span from the
          // surface start to p.
          if (uParams.Count == 1) { uParams.Insert(0, 0); }
          if (vParams.Count == 1) { vParams.Insert(0, 0); }

          // Reparameterizing both directions to 0 to 1 lets the inputs act as fractions of the
          // domain: 0.5 is mid-domain whatever the original interval was.
          Interval interval = new Interval(0, 1);
          surface.SetDomain(0, interval);
          surface.SetDomain(1, interval);

          // new list to store points
          List<Point3d> pts = new List<Point3d>();

          // Points are stored row by row, so the point for u index i and v index j sits at i *
          // vParams.Count + j. That layout is the rule the cell and tree loops below depend on.
          for (int i = 0; i < uParams.Count; i++)
          {
              for (int j = 0; j < vParams.Count; j++)
              {
                  Point3d tempPt = surface.PointAt(uParams[i], vParams[j]);
                  pts.Add(tempPt);
              }
          }

          List<Polyline> plyLines = new List<Polyline>();

          // The loop walks every point except the last u row, and each point becomes the lower
          // corner of a cell. With five v values, i = 4 is the end of row 0 and is skipped because
          // it has no next v. i = 5 then starts row 1.
          for (int i = 0; i < ((uParams.Count - 1) * vParams.Count); i++)
          {
              if ((i + 1) % vParams.Count == 0)
              {
                  continue;
              }
              else
              {
                  // The corners run (u_i, v_j), (u_i+1, v_j), (u_i+1, v_j+1), (u_i, v_j+1).
                  // Repeating pt1 at the end closes the outline.
                  Point3d pt1 = pts[i + 0];
                  Point3d pt2 = pts[i + vParams.Count];
                  Point3d pt3 = pts[i + vParams.Count + 1];
                  Point3d pt4 = pts[i + 1];

                  List<Point3d> plyPts = new List<Point3d> { pt1, pt2, pt3, pt4, pt1 };

                  Polyline ply = new Polyline(plyPts);
                  plyLines.Add(ply);
              }
          }

          GH_Structure<GH_Point> ghPts = new GH_Structure<GH_Point>();
          GH_Structure<GH_Curve> ghLines = new GH_Structure<GH_Curve>();

          // The branch path is the input's path plus its item index, so each surface gets its own
          // sub-tree.
          GH_Path targetPath1 = DA.ParameterTargetPath(0);
          targetPath1 = targetPath1.AppendElement(DA.ParameterTargetIndex(0));

          GH_Path targetPath2 = DA.ParameterTargetPath(0);
          targetPath2 = targetPath2.AppendElement(DA.ParameterTargetIndex(0));

          // populate point tree structure
          for (int i = 0; i < uParams.Count; i++)
          {
              List<GH_Point> endPtsTree = new List<GH_Point>();

              // Each u parameter gets its own branch, and each branch holds vParams.Count points.
              // The default 5 by 5 input gives 5 branches of 5.
              GH_Path indexedPath = targetPath1.AppendElement(i);

              ghPts.EnsurePath(indexedPath);

              for (int j = 0; j < vParams.Count; j++)
              {
                  Point3d tempPt = pts[(i * vParams.Count) + j];
                  GH_Point ghPt = new GH_Point();
                  ghPt.CastFrom(tempPt);
                  endPtsTree.Add(ghPt);
              }

              ghPts.AppendRange(endPtsTree, indexedPath);
          }

          // populate line tree structure
          for (int i = 0; i < uParams.Count - 1; i++)
          {
              List<GH_Curve> endGrid = new List<GH_Curve>();

              // Each u span gets one branch of vParams.Count - 1 cells. Cells are counted row by
              // row, so index i * (vParams.Count - 1) + j matches the order the skip loop produced
              // them. The defaults give 4 branches of 4.
              GH_Path indexedPath = targetPath2.AppendElement(i);

              ghPts.EnsurePath(indexedPath);

              for (int j = 0; j < vParams.Count - 1; j++)
              {
                  Polyline tempPly = plyLines[(i * (vParams.Count - 1)) + j];
                  GH_Curve ghPly = new GH_Curve();
                  ghPly.CastFrom(tempPly);
                  endGrid.Add(ghPly);
              }

              ghLines.AppendRange(endGrid, indexedPath);
          }

          DA.SetDataTree(0, ghLines);
          DA.SetDataTree(1, ghPts);

      }

      protected override System.Drawing.Bitmap Icon
      {
          get
          {
              return Properties.Resources.PfParamGridDivSrfIcon;
          }
      }

      /// <summary>
      /// Exposure override for what ribbon panel this component should be visible in.
      /// </summary>
      public override GH_Exposure Exposure
      {
          get
          {
              return GH_Exposure.quarternary;
          }
      }

      /// <summary>
      /// Each component must have a unique Guid to identify it. 
      /// It is vital this Guid doesn't change otherwise old ghx files 
      /// that use the old ID will partially fail during loading.
      /// </summary>
      public override Guid ComponentGuid
      {
          get { return new Guid("6fd9ea15-7805-467d-b3e3-c9a82ad1d7e5"); }
      }
  }
}
