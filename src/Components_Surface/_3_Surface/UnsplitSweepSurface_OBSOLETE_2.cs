/*
 * Sweeps section curves along one or two rails and outputs only the first surface of the first
 * Brep returned. If exactly one of the two rails is closed, the closed one is repeatedly trimmed
 * near its seam until it is open, before the two-rail sweep runs. With no second rail input, a
 * one-rail sweep is used. Taking one underlying surface means the output is not split at kinks the
 * way a Brep face would be.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class UnsplitSweepSurface_OBSOLETE_2 : GH_Component
    {
        public UnsplitSweepSurface_OBSOLETE_2() : base("Unsplit Sweep Surface", "UnsplitSwp",
          "Create an untrimmed swept surface through a set of section curves or surfaces along a rail curve (or optionally along two rail curves) which doesn't split into a polysurface(Brep) at kinks.",
          "Braravel", "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Sections", "S", "Section curves or surfaces to sweep through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve to sweep along (best if flowing from first Section in S to last Section in S)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Optional second rail curve to sweep along (best if flowing in the direction of Rail 1)", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit swept surface" + Environment.NewLine +
              Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component.",
              GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> sections = new List<Curve>();
            DA.GetDataList(0, sections);

            // Rail 1
            GH_Curve railGoo1 = null;
            // A missing or invalid first rail ends the solve with no message.
            if (!DA.GetData(1, ref railGoo1)) { return; }
            if (!railGoo1.IsValid) { return; }
            Curve rail1 = null;
            railGoo1.CastTo(out rail1);
            DA.GetData(1, ref rail1);

            // Rail 2
            GH_Curve railGoo2 = null;
            Curve rail2 = null;
            // Records whether the optional second rail input was supplied at all.
            bool rail2exists = DA.GetData(2, ref railGoo2);
            if (rail2exists)
            {
                // This re-reads the second rail that was just fetched. An invalid second rail ends
                // the solve silently.
                if (!DA.GetData(2, ref railGoo2)) { return; }
                if (!railGoo2.IsValid) { return; }
                railGoo2.CastTo(out rail2);
                DA.GetData(2, ref rail2);
            }

            Surface unsplit = null;

            // The two-rail path is chosen whenever a second rail input was supplied.
            if (rail2exists || rail2 != null)    // if rail2 exists as component input
            {
                Brep[] rail2BrepSwp;

                // When only rail 1 is closed, each pass trims rail 1 at distance tolerance times i
                // from both ends of its start point, then re-checks closure. For example, with a
                // tolerance of 0.01, the first pass keeps the part from length 0.01 to length L
                // minus 0.01. That is usually enough to open the curve.
                if (rail1.IsClosed && !rail2.IsClosed)
                {
                    int i = 1;
                    while (rail1.IsClosed)
                    {
                        Point3d p1 = rail1.PointAtLength(GH_Component.DocumentTolerance() * i);
                        Point3d p2 = rail1.PointAtLength(rail1.GetLength() - GH_Component.DocumentTolerance() * i);

                        double tOut;
                        rail1.ClosestPoint(p1, out tOut);
                        double tOut2;
                        rail1.ClosestPoint(p2, out tOut2);

                        Interval iv = new Interval(tOut, tOut2);
                        iv.MakeIncreasing();

                        rail1 = rail1.Trim(iv);

                        i++;

                        // This caps the loop at 999 trim passes, in case the rail stays closed.
                        if (i == 1000) { break; }
                    }
                }

                // Mirrors the trim above, for the case where only rail 2 is closed.
                if (rail2.IsClosed && !rail1.IsClosed)
                {
                    int i = 1;
                    while (rail2.IsClosed)
                    {
                        Point3d p1 = rail2.PointAtLength(GH_Component.DocumentTolerance() * i);
                        Point3d p2 = rail2.PointAtLength(rail2.GetLength() - GH_Component.DocumentTolerance() * i);

                        double tOut;
                        rail2.ClosestPoint(p1, out tOut);
                        double tOut2;
                        rail2.ClosestPoint(p2, out tOut2);

                        Interval iv = new Interval(tOut, tOut2);
                        iv.MakeIncreasing();

                        rail2 = rail2.Trim(iv);

                        i++;

                        if (i == 1000) { break; }
                    }
                }

                // The true argument is RhinoCommon's closed-sweep flag. The sweep is done at the
                // document tolerance.
                rail2BrepSwp = Brep.CreateFromSweep(rail1, rail2, sections, true, GH_Component.DocumentTolerance());
                // Only the first surface of the first Brep is kept. A null or empty result leaves
                // the output null.
                unsplit = rail2BrepSwp != null && rail2BrepSwp.Length > 0 ? rail2BrepSwp[0].Surfaces[0] : null;
            }

            else    // else if there is no valid rail 2 as input
            {
                // The one-rail sweep uses the same closed flag and tolerance, and keeps its result
                // the same way.
                Brep[] rail1BrepSwp = Brep.CreateFromSweep(rail1, sections, true, GH_Component.DocumentTolerance());
                unsplit = rail1BrepSwp != null && rail1BrepSwp.Length > 0 ? rail1BrepSwp[0].Surfaces[0] : null;
            }

            if (unsplit == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit swept surface could not be made.");
                return;
            }

            DA.SetData(0, unsplit);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfSwpUnsplitIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("6a60caea-d68c-4c8c-a929-46ebc523b1cd");
    }
}
