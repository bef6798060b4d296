/*
 * Extrudes a profile curve into a single untrimmed NURBS surface, steered by what the Direction
 * input holds. A vector gives a straight extrusion, anything convertible to a curve gives a sum
 * surface of profile and path, and a point gives an extrusion tapering to that point. Those cases
 * are tried in exactly that order, and any other input is rejected with an error.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class ExtrudeUnsplitSurface_OBSOLETE_2 : GH_Component
    {
        public ExtrudeUnsplitSurface_OBSOLETE_2() : base("Extrude Unsplit Surface", "ExtrUnsplit",
          "Create an untrimmed extruded surface from a profile curve or surface along a vector, curve, or to a point, which doesn't split into a polysurface(Brep) at kinks.",
          "Braravel", "Surface")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to extrude", GH_ParamAccess.item);
            pManager.AddGenericParameter("Direction", "D", "Extrusion direction vector, curve, or point" + Environment.NewLine +
              Environment.NewLine + "Input a vector to exrude along a vector" + Environment.NewLine + "Input a curve to exrude along a curve" +
              Environment.NewLine + "Input a point to extrude to a point", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit extruded surface" + Environment.NewLine +
              Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component",
              GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Profile
            GH_Curve profGoo = null;
            // A missing or invalid profile ends the solve silently, with no runtime message.
            if (!DA.GetData(0, ref profGoo)) { return; }
            if (!profGoo.IsValid) { return; }
            Curve profile = null;
            profGoo.CastTo(out profile);
            // The profile is read again straight into a Curve, which replaces the value produced
            // by the cast above.
            DA.GetData(0, ref profile);

            // Direction
            IGH_Goo DirGoo = null;
            DA.GetData(1, ref DirGoo);
            NurbsSurface unsplit = null;

            GH_Vector vectorGoo = DirGoo as GH_Vector;
            Curve curve = null;
            // The curve conversion is attempted for any direction input, but its result is used
            // only if the input is not a vector.
            GH_Convert.ToCurve(DirGoo, ref curve, GH_Conversion.Both);
            GH_Point pointGoo = DirGoo as GH_Point;

            if (vectorGoo != null)
            {
                Vector3d vector = new Vector3d();
                vectorGoo.CastTo(out vector);

                // A zero-length vector is rejected before extruding.
                if (vector.Length == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot extrude zero length.");
                    return;
                }

                Surface extrUnsplit = Surface.CreateExtrusion(profile, vector);
                unsplit = extrUnsplit.ToNurbsSurface();
            }

            else if (curve != null)
            {
                // A sum surface of profile and path curve stands in for a sweep along the curve.
                SumSurface sumSwp = SumSurface.Create(profile, curve); // creates standard Rhino surface which is not a polysurface (Brep), wouldn't recognize trimmedness, thus converting
                unsplit = sumSwp.ToNurbsSurface();
            }

            else if (pointGoo != null)
            {
                Point3d point = new Point3d();
                pointGoo.CastTo(out point);

                // Builds a surface from the profile to the apex point.
                Surface extrUnsplit = Surface.CreateExtrusionToPoint(profile, point);
                unsplit = extrUnsplit.ToNurbsSurface();
            }

            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Extrusion direction must be a vector, curve, or point.");
                return;
            }

            // Reports an error if no NURBS surface resulted from the chosen branch.
            if (unsplit == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit extruded surface could not be made.");
                return;
            }

            DA.SetData(0, unsplit);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.PfExtrUnsplitIcon;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("263c70cf-d09f-46bc-8e37-964fda85c153");
    }
}
