/*
 * Revolves a profile curve around an axis line through a start and end angle given in degrees. The
 * result is output as one NURBS surface that is not split at kinks. The degree interval is
 * converted to radians before RevSurface.Create is called. A null revolution or a failed
 * conversion raises a warning instead of producing output.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class UnsplitRevolveSurface : GH_Component
    {
        public UnsplitRevolveSurface()
          : base("Unsplit Revolve Surface", "UnsplitRev",
              "Create an untrimmed revolved surface from a profile curve or surface around an axis line which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }       
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to revolve", GH_ParamAccess.item);
            pManager.AddLineParameter("Axis", "A", "Axis line to revolve around", GH_ParamAccess.item);
            // The default interval of 0 to 360 gives a full turn when the input is left
            // unconnected.
            pManager.AddIntervalParameter("Revolution", "R", "Domain of revolution in degrees around the axis line (0 = start, 360 = end)", GH_ParamAccess.item, new Interval(0, 360));
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", 
                "Resulting untrimmed single unsplit revolved surface" + System.Environment.NewLine + System.Environment.NewLine +
                "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component.", 
                GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Curve profileGoo = null;
            if (!DA.GetData(0, ref profileGoo) || !profileGoo.IsValid) { return; }

            Curve profileCurve = null;
            profileGoo.CastTo(out profileCurve);
            DA.GetData(0, ref profileCurve);

            Line axis = new Line();         
            // If the read fails, axis keeps the default Line made above.
            DA.GetData(1, ref axis);

            Interval rev = new Interval();
            DA.GetData(2, ref rev);

            NurbsSurface unsplitSurface = null;

            // Degrees become radians by multiplying by π/180, so an interval of 90 to 270 becomes
            // about 1.5708 to 4.7124. T0 and T1 are passed on as given, so a reversed interval
            // keeps its order.
            double startRevRad = rev.T0 * Math.PI / 180;
            double endRevRad = rev.T1 * Math.PI / 180;

            // RevSurface.Create takes its angles in radians, which is why the conversion above
            // must come first.
            RevSurface resultSurface = RevSurface.Create(profileCurve, axis, startRevRad, endRevRad);
            if (resultSurface != null)
            {
                unsplitSurface = resultSurface.ToNurbsSurface();
            }

            // Either a failed revolve or a failed NURBS conversion ends with a warning and no
            // output.
            if (resultSurface == null || unsplitSurface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unsplit revolved surface could not be made.");
                return;
            }
            else
            {
                DA.SetData(0, unsplitSurface);
                return;
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Braravel.Properties.Resources.PfRevUnsplitIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            // Tertiary exposure places the component in the third group of the Surface panel,
            // alongside the other unsplit components.
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("14801f92-4837-4791-b992-f3c8bab65c45");
            }
        }
    }
}
