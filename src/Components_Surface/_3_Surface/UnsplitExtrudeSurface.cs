/*
 * Builds one extruded NURBS surface from a profile curve and a direction input that can be a
 * vector, a curve or a point. The direction is tested in that order. A vector gives a straight
 * extrusion, a curve gives a sum surface, and a point gives an extrusion that narrows to that
 * point. Each case ends in a NURBS surface, and the output is registered as a surface rather than
 * a Brep, so the result stays a single face even across kinks. Failures raise a warning and leave
 * the output empty.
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
    public class UnsplitExtrudeSurface : GH_Component
    {
        public UnsplitExtrudeSurface()
          : base("Unsplit Extrude Surface", "UnsplitExtr",
              "Create an untrimmed extruded surface from a profile curve or surface along a vector, curve, or to a point, which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }       
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to extrude", GH_ParamAccess.item);
            // Generic access lets this one input accept three kinds of data; the type is sorted
            // out in SolveInstance.
            pManager.AddGenericParameter("Direction", "D", 
                "Extrusion direction vector, curve, or point" + System.Environment.NewLine + System.Environment.NewLine +
                "Input a vector to exrude along a vector" + System.Environment.NewLine +
                "Input a curve to exrude along a curve" + System.Environment.NewLine + 
                "Input a point to extrude to a point", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", 
                "Resulting untrimmed single unsplit extruded surface" + System.Environment.NewLine + System.Environment.NewLine +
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

            IGH_Goo directionGeneric = null;
            DA.GetData(1, ref directionGeneric);

            NurbsSurface unsplitSurface = null;

            // All three readings of the direction are prepared before branching. The if chain
            // below sets the priority, so the vector test is checked before the curve and point
            // tests.
            GH_Vector directionVector = directionGeneric as GH_Vector;
            Curve directionCurve = null;
            GH_Convert.ToCurve(directionGeneric, ref directionCurve, GH_Conversion.Both);
            GH_Point point = directionGeneric as GH_Point;

            if (directionVector != null)
            {
                Vector3d direction = new Vector3d();
                directionVector.CastTo(out direction);

                // A zero vector would give a zero-height extrusion, so it is rejected with a
                // warning before any geometry is made.
                if (direction.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot extrude zero length.");
                    return;
                }

                Surface resultSurface = Surface.CreateExtrusion(profileCurve, direction);

                unsplitSurface = resultSurface.ToNurbsSurface();
            }
            else if (directionCurve != null)
            {
                // The sum surface adds the direction curve's shape to the profile, so the profile
                // is carried along that curve by translation.
                SumSurface resultSurface = SumSurface.Create(profileCurve, directionCurve);

                unsplitSurface = resultSurface.ToNurbsSurface();
            }
            else if (point != null)
            {
                Point3d p = new Point3d();
                point.CastTo(out p);

                // Every point of the profile is joined by straight lines to p, giving a surface
                // that narrows to that point.
                Surface resultSurface = Surface.CreateExtrusionToPoint(profileCurve, p);

                unsplitSurface = resultSurface.ToNurbsSurface();
            }
            else
            {
                // Reached when the direction input is none of the three accepted types.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Extrusion direction must be a vector, curve, or point.");
                return;
            }

            // Catches a NURBS conversion that returned null in any of the three branches.
            if (unsplitSurface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Unsplit extruded surface could not be made.");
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
                return Braravel.Properties.Resources.PfExtrUnsplitIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.tertiary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("6c42b144-8403-4c2b-9331-247c11f63c6a");
            }
        }
    }
}
