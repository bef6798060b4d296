/*
 * Builds a single untrimmed surface from two to four edge curves. Curves beyond the fourth are
 * dropped with a remark. Rhino's edge-surface construction makes a Brep, and only that Brep's
 * first underlying surface is output, so the result stays one surface and is not split into faces.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class EdgeUnsplitSurface_OBSOLETE : GH_Component
    {
        public EdgeUnsplitSurface_OBSOLETE() : base("Edge Unsplit Surface", "EdgeUnsplit",
          "Create an untrimmed edge surface between 2, 3, or 4 edge curves which doesn't split into a polysurface(Brep) at kinks.",
          "Braravel", "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Set of 2, 3, or 4 edge curves to create the edge surface between", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit edge surface" + Environment.NewLine +
              Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component",
              GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> edgesValid = new List<Curve>();
            DA.GetDataList(0, edgesValid);

            List<Curve> edgesCrvs = new List<Curve>();

            // With fewer than two curves, the component reports an error and sets no output.
            if (edgesValid.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not enough curves to create an edge surface, atleast 2 curves are required.");
            }
            else
            {
                // Only the first four curves are kept, in input order.
                if (edgesValid.Count > 4)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Too many curves in the set to create an edge surface, only the first 4 will be used.");

                    edgesCrvs.Add(edgesValid[0]);
                    edgesCrvs.Add(edgesValid[1]);
                    edgesCrvs.Add(edgesValid[2]);
                    edgesCrvs.Add(edgesValid[3]);
                }

                else
                { edgesCrvs.AddRange(edgesValid); }

                // The Brep's first underlying surface is taken instead of the Brep itself. This
                // keeps the result as one untrimmed surface, not a polysurface split at kinks.
                Brep edgeBrep = Brep.CreateEdgeSurface(edgesCrvs);
                Surface unsplit = edgeBrep == null ? null : edgeBrep.Surfaces[0];

                // A failed Brep, or a Brep with no surface, ends the solve with an error and no
                // output.
                if (edgeBrep == null || unsplit == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit edge surface could not be made.");
                    return;
                }

                DA.SetData(0, unsplit);
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfEdgeUnsplitIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("e79833d3-72c7-443a-bc26-d35d2c87597b");
    }
}
