/*
 * Grasshopper component shown in the ribbon that builds an edge surface from 2 to 4 curves and
 * outputs only the first underlying surface of that Brep, not the Brep itself. It applies the same
 * count checks as AutomaticEdgeSurface: fewer than two curves is an error, and only the first four
 * of a longer list are used. Brep.CreateEdgeSurface does the construction, and a null Brep or
 * surface ends in an error.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class UnsplitEdgeSurface : GH_Component
    {
        public UnsplitEdgeSurface()
          : base("Unsplit Edge Surface", "UnsplitEdge",
              "Create an untrimmed edge surface between 2, 3, or 4 edge curves which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Edges", "E", "Set of 2, 3, or 4 edge curves to create the edge surface between", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit edge surface" + Environment.NewLine +
        Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // inputCurves is left intact; curves is the list actually passed to Rhino.
            List<Curve> inputCurves = new List<Curve>(); DA.GetDataList(0, inputCurves);
            List<Curve> curves = new List<Curve>();

            // Zero or one curve stops the solve with an error and no output.
            if (inputCurves.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not enough curves to create an edge surface, atleast 2 curves are required.");
                return;
            }
            // For example, with five curves, indices 0 to 3 are copied and index 4 is dropped with
            // a warning.
            if (inputCurves.Count > 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Too many curves in the set to create an edge surface, only the first 4 will be used.");
                curves.Add(inputCurves[0]);
                curves.Add(inputCurves[1]);
                curves.Add(inputCurves[2]);
                curves.Add(inputCurves[3]);
            }
            else
            {
                curves.AddRange(inputCurves);
            }

            // Unlike AutomaticEdgeSurface, no SplitKinkyFaces call follows, so the result is not
            // split at kinks here.
            Brep edgeBrep = Brep.CreateEdgeSurface(curves);
            // Surfaces[0] is read only when the Brep exists; that single surface is output in
            // place of the Brep.
            Surface unsplitEdge = edgeBrep == null ? null : edgeBrep.Surfaces[0];

            if (edgeBrep == null || unsplitEdge == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit edge surface could not be made.");
                return;
            }
            DA.SetData(0, unsplitEdge);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfEdgeUnsplitIcon;
            }
        }

        /// <summary>
        /// Tertiary exposure, the same as the automatic components, keeps this component visible in
        /// the ribbon.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("79f179c9-9460-47da-a35a-360365228be1"); }
        }
    }
}
