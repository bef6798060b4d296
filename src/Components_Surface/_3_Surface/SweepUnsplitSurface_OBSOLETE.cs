/*
 * Hidden Grasshopper component that sweeps section curves along one or two rails and outputs the
 * first surface of the swept Brep. SolveInstance reads the sections and rail 1 through GH_Curve,
 * and it reads rail 2 only when that optional input has data. With two rails, a closed rail paired
 * with an open one is trimmed at both ends, pass after pass, until it reports open or the pass
 * limit is reached. Brep.CreateFromSweep then runs, using the one-rail overload when there is no
 * second rail. A null or empty result ends in an error.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class SweepUnsplitSurface_OBSOLETE : GH_Component
    {
        public SweepUnsplitSurface_OBSOLETE()
          : base("Sweep Unsplit Surface", "SwpUnsplit",
              "Create an untrimmed swept surface through a set of section curves or surfaces along a rail curve (or optionally along two rail curves) which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Sections", "S", "Section curves or surfaces to sweep through", GH_ParamAccess.list);
            pManager.AddCurveParameter("Rail 1", "R¹", "Rail curve to sweep along (best if flowing from first Section in S to last Section in S)", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail 2", "R²", "Optional second rail curve to sweep along (best if flowing in the direction of Rail 1)", GH_ParamAccess.item);
            // Marking rail 2 optional lets the component solve with only one rail connected.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit swept surface" + Environment.NewLine +
        Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> sections = new List<Curve>(); DA.GetDataList(0, sections);
            GH_Curve rail1_goo = null;
            // A missing or invalid rail 1 ends the solve without a message.
            if (!DA.GetData(1, ref rail1_goo)) { return; }
            if (!rail1_goo.IsValid) { return; }
            Curve rail1 = null; rail1_goo.CastTo(out rail1);
            DA.GetData(1, ref rail1);

            GH_Curve rail2_goo = null;
            Curve rail2 = null;
            // haveRailTwo is true only when the optional input supplied data; otherwise rail2
            // stays null.
            bool haveRailTwo = DA.GetData(2, ref rail2_goo);
            if (haveRailTwo)
            {
                if (!DA.GetData(2, ref rail2_goo)) { return; }
                if (!rail2_goo.IsValid) { return; }
                rail2_goo.CastTo(out rail2);
                DA.GetData(2, ref rail2);
            }

            Surface sweptSurface = null;
            // This is the two-rail branch, taken whenever rail 2 was read.
            if (haveRailTwo || rail2 != null)
            {
                // Trimming applies only when exactly one rail is closed; two closed or two open
                // rails go to the sweep as they are.
                if (rail1.IsClosed && !rail2.IsClosed)
                {
                    // Each pass trims i times the document tolerance from each end of the current
                    // rail. With a tolerance of 0.01, pass 1 keeps lengths 0.01 to L-0.01, and
                    // pass 2 cuts a further 0.02 from each end of the already trimmed curve.
                    int i = 1;
                    while(rail1.IsClosed)
                    {
                        var startPoint = rail1.PointAtLength(DocumentTolerance() * i);
                        var endPoint = rail1.PointAtLength(rail1.GetLength() - (DocumentTolerance() * i));
                        // The arc-length points are turned back into curve parameters because Trim
                        // takes a parameter interval.
                        double startT; rail1.ClosestPoint(startPoint, out startT);
                        double endT; rail1.ClosestPoint(endPoint, out endT);
                        // MakeIncreasing orders the ends so that Trim always gets the smaller
                        // parameter first.
                        Interval t = new Interval(startT, endT); t.MakeIncreasing();
                        rail1 = rail1.Trim(t);
                        i++;
                        // The counter caps the loop at 999 passes in case the rail keeps reporting
                        // closed.
                        if (i == 1000) { break; }
                    }
                }
                // The same trimming is applied to rail 2 when it is the only closed rail.
                if (rail2.IsClosed && !rail1.IsClosed)
                {
                    int i = 1;
                    while (rail2.IsClosed)
                    {
                        var startPoint = rail2.PointAtLength(DocumentTolerance() * i);
                        var endPoint = rail2.PointAtLength(rail2.GetLength() - (DocumentTolerance() * i));
                        double startT; rail2.ClosestPoint(startPoint, out startT);
                        double endT; rail2.ClosestPoint(endPoint, out endT);
                        Interval t = new Interval(startT, endT); t.MakeIncreasing();
                        rail2 = rail2.Trim(t);
                        i++;
                        if (i == 1000) { break; }
                    }
                }

                // The boolean argument sets the sweep's closed flag to true, and the document
                // tolerance is used for fitting.
                Brep[] unsplitSwept = Brep.CreateFromSweep(rail1, rail2, sections, true, DocumentTolerance());
                // Only a non-empty sweep result is indexed; otherwise the error message below is
                // reported.
                if (unsplitSwept != null && unsplitSwept.Length > 0) { sweptSurface = unsplitSwept[0].Surfaces[0]; }
            }
            else
            {
                // The one-rail overload takes the same closed flag and tolerance, and the same
                // null or empty guard follows.
                Brep[] unsplitSwept = Brep.CreateFromSweep(rail1, sections, true, DocumentTolerance());
                if (unsplitSwept != null && unsplitSwept.Length > 0) { sweptSurface = unsplitSwept[0].Surfaces[0]; }
            }

            // sweptSurface stays null when either sweep returned nothing usable.
            if (sweptSurface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit swept surface could not be made.");
                return;
            }
            DA.SetData(0, sweptSurface);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfSwpUnsplitIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("f30e18c6-31a7-4b1c-bedf-ac61c92f1800"); }
        }
    }
}
