/*
 * Builds a sum surface from two curves, with curve A giving the u edges and curve B the v edges,
 * and outputs it as a single untrimmed NURBS surface. Each curve is required and must be valid,
 * otherwise the solve ends without a message. Because no Brep is made, the surface is not split
 * into faces at kinks.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class UnsplitSumSurface : GH_Component
    {
        public UnsplitSumSurface() : base("Unsplit Sum Surface", "UnsplitSum",
          "Create an untrimmed sum surface from two edge curves which doesn't split into a polysurface(Brep) at kinks.",
          "Braravel", "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve A", "A", "Edge curve that defines the sum surface {u} edges", GH_ParamAccess.item);
            pManager.AddCurveParameter("Curve B", "B", "Edge curve that defines the sum surface {v} edges", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit sum surface" + Environment.NewLine +
              Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component.",
              GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Curve A
            GH_Curve curveAGoo = null;
            // A missing or invalid curve A ends the solve silently. Curve B is handled the same
            // way below.
            if (!DA.GetData(0, ref curveAGoo)) { return; }
            if (!curveAGoo.IsValid) { return; }
            Curve curveA = null;
            curveAGoo.CastTo(out curveA);
            // Curve A is read again directly as a Curve, replacing the value from the cast.
            DA.GetData(0, ref curveA);

            // Curve B
            GH_Curve curveBGoo = null;
            if (!DA.GetData(1, ref curveBGoo)) { return; }
            if (!curveBGoo.IsValid) { return; }
            Curve curveB = null;
            curveBGoo.CastTo(out curveB);
            DA.GetData(1, ref curveB);

            NurbsSurface unsplit = null;

            SumSurface sumSrf = SumSurface.Create(curveA, curveB); // creates standard Rhino surface which is not a polysurface (Brep), wouldn't recognize trimmedness, thus converting
            // The NURBS conversion turns the sum surface into the single surface that is output.
            unsplit = sumSrf.ToNurbsSurface();

            // A null conversion reports an error and sets no output.
            if (unsplit == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit sum surface could not be made.");
                return;
            }

            DA.SetData(0, unsplit);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfUnsplitSumIcon;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("2a202b04-e4fe-4aa9-8d7a-d0c97652353c");
    }
}
