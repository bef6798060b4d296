/*
 * Hidden Grasshopper component that revolves one profile curve around an axis line over an angle
 * range given in degrees, and outputs the result as a single NURBS surface. SolveInstance reads
 * the profile through GH_Curve, then the axis and the revolution interval. It converts both
 * interval ends to radians and builds a RevSurface before converting it to NURBS. A null from
 * either step produces an error.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class RevolveUnsplitSurface_OBSOLETE : GH_Component
    {
        public RevolveUnsplitSurface_OBSOLETE()
          : base("Revolve Unsplit Surface", "RevUnsplit",
              "Create an untrimmed revolved surface from a profile curve or surface around an axis line which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to revolve", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "A", "Axis line to revolve around", GH_ParamAccess.item);
            // The default interval 0 to 360 gives a full revolution when the input is left empty.
            pManager.AddIntervalParameter("Revolution", "R", "Domain of revolution in degrees (0 = Revolve start, 360 = Revolve end)", GH_ParamAccess.item, new Interval(0, 360));
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit revolved surface" + Environment.NewLine +
                                        Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // A missing or invalid profile ends the solve without a message.
            GH_Curve profile_goo = null;
            if (!DA.GetData(0, ref profile_goo)) { return; }
            if (!profile_goo.IsValid) { return; }
            Curve profile = null; profile_goo.CastTo(out profile);
            DA.GetData(0, ref profile);
            Line axis_goo = new Line(); DA.GetData(1, ref axis_goo);
            // rev_goo takes the registered 0 to 360 default when the input is unconnected.
            Interval rev_goo = new Interval(); DA.GetData(2, ref rev_goo);

            NurbsSurface unsplitRev = null;
            
            //convert revolution domain from degrees to radians for construction
            double startRad = rev_goo[0] * System.Math.PI / 180;
            // For example, an interval of 90 to 180 degrees gives startRad ≈ 1.5708 and endRad ≈
            // 3.1416; the ends are passed on in the order the interval holds them.
            double endRad = rev_goo[1] * System.Math.PI / 180;

            RevSurface revolvedProfile = RevSurface.Create(profile, axis_goo, startRad, endRad);
            // ToNurbsSurface is called only when RevSurface.Create returned a surface.
            unsplitRev = revolvedProfile == null ? null : revolvedProfile.ToNurbsSurface();

            if (revolvedProfile == null || unsplitRev == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit revolved surface could not be made.");
                return;
            }
            DA.SetData(0, unsplitRev);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfRevUnsplitIcon;
            }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("8e603807-8ea0-438a-ac2c-d94fb1f2f2b3"); }
        }
    }
}
