/*
 * Revolves a profile curve around an axis line while a rail curve guides its radius, and outputs
 * one untrimmed NURBS surface. The profile and rail are each checked for presence and validity
 * before use, and the optional Scale flag is forwarded to RhinoCommon's rail-revolve call. No Brep
 * is created, so the output is not split at kinks.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class UnsplitRailRevolveSurface : GH_Component
    {
        public UnsplitRailRevolveSurface() : base("Unsplit Rail Revolve Surface", "UnsplitRailRev",
          "Create an untrimmed revolved surface from a profile curve or surface guided by a rail curve around an axis line which doesn't split into a polysurface(Brep) at kinks.",
          "Braravel", "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to revolve", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "A", "Axis line to revolve around", GH_ParamAccess.item);
            pManager.AddCurveParameter("Rail", "R", "Rail curve that guides the profile curves revolution around the axis line", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Scale", "S", "Locally scale the revolution", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit rail revolved surface" + Environment.NewLine +
              Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component.",
              GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Profile
            GH_Curve profGoo = null;
            // A missing or invalid profile ends the solve with no message. The same applies to the
            // rail below.
            if (!DA.GetData(0, ref profGoo)) { return; }
            if (!profGoo.IsValid) { return; }
            Curve profile = null;
            profGoo.CastTo(out profile);
            // The profile is read again directly as a Curve, overwriting the cast result.
            DA.GetData(0, ref profile);

            //Axis
            Line axis = new Line();
            // The axis read is not checked. If nothing is supplied, the axis remains a default
            // Line with both endpoints at the origin.
            DA.GetData(1, ref axis);

            // Rail
            GH_Curve railGoo = null;
            if (!DA.GetData(2, ref railGoo)) { return; }
            if (!railGoo.IsValid) { return; }
            Curve rail = null;
            railGoo.CastTo(out rail);
            DA.GetData(2, ref rail);

            // Scale
            bool scale = false;
            // Scale defaults to false when it is left unset.
            DA.GetData(3, ref scale);

            // RhinoCommon returns a NurbsSurface directly here, so no conversion step is needed.
            NurbsSurface unsplit = NurbsSurface.CreateRailRevolvedSurface(profile, rail, axis, scale);

            // A null result means RhinoCommon could not revolve the profile, and the solve ends
            // with an error.
            if (unsplit == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit rail revolved surface could not be made.");
                return;
            }

            DA.SetData(0, unsplit);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfUnsplitRailRevIcon;
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("f95b6574-310f-47d3-87e7-6c729eba134c");
    }
}
