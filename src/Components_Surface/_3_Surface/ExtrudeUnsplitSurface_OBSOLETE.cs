/*
 * Hidden Grasshopper component that extrudes one profile curve into a single NURBS surface, with a
 * direction input that may be a vector, a curve or a point. SolveInstance fetches the profile
 * through a GH_Curve wrapper. It then tests the direction input in a fixed order: vector first,
 * then anything convertible to a curve, then point. A vector gives a straight extrusion, a curve
 * gives a sum surface of profile and path, and a point gives an extrusion that narrows to that
 * point. Each result is converted to NURBS, and a null at the end is reported as an error.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Braravel.Properties;

namespace Braravel.Components.Components_Surface._3_Surface
{
    public class ExtrudeUnsplitSurface_OBSOLETE : GH_Component
    {
        public ExtrudeUnsplitSurface_OBSOLETE()
          : base("Extrude Unsplit Surface", "ExtrUnsplit",
              "Create an untrimmed extruded surface from a profile curve or surface along a vector, curve, or to a point, which doesn't split into a polysurface(Brep) at kinks.",
              "Braravel", "Surface")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Profile", "P", "Profile curve or surface to extrude", GH_ParamAccess.item);
            // A generic parameter lets one input carry vectors, curves or points; the actual type
            // is resolved at solve time.
            pManager.AddGenericParameter("Direction", "D", "Extrusion direction vector, curve, or point" + Environment.NewLine +
                                        Environment.NewLine + "Input a vector to exrude along a vector" + Environment.NewLine + "Input a curve to exrude along a curve" + Environment.NewLine + "Input a point to extrude to a point", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Unsplit", "U", "Resulting untrimmed single unsplit extruded surface" + Environment.NewLine +
                                        Environment.NewLine + "When you bake this surface into Rhino it will become a usual polysurface(Brep) which is split at its kinks if it has kinks, unless you first run the command CreaseSplitting in Rhino's command line and turn it off by switching it to No. If this surface has kinks you can turn it into a polysurface(Brep) using Braravel's Split Kinky Surface component", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Reading through GH_Curve first lets a missing or invalid profile end the solve
            // silently, with no runtime message.
            GH_Curve profile_goo = null;
            if (!DA.GetData(0, ref profile_goo)) { return; }
            if (!profile_goo.IsValid) { return; }
            Curve profile = null; profile_goo.CastTo(out profile);
            DA.GetData(0, ref profile);

            // goo holds whatever type arrived on the Direction input; the three conversions below
            // decide which branch runs.
            IGH_Goo goo = null; DA.GetData(1, ref goo);

            NurbsSurface extrUnsplit = null;

            GH_Vector vector_goo = goo as GH_Vector;
            Curve curve_goo = null;
            // GH_Conversion.Both allows both primary and secondary conversions, so inputs that are
            // not already a GH_Curve can still become a curve.
            GH_Convert.ToCurve(goo, ref curve_goo, GH_Conversion.Both);
            GH_Point point_goo = goo as GH_Point;
            // Order matters: the vector test comes before the curve conversion result, and the
            // point test runs only when neither matched.
            if (vector_goo != null)
            {
                Vector3d vector = new Vector3d();
                vector_goo.CastTo(out vector);
                Surface extrudedProfile = Surface.CreateExtrusion(profile, vector);
                extrUnsplit = extrudedProfile.ToNurbsSurface();
            }
            else if (curve_goo != null)
            {
                // SumSurface.Create adds the points of profile and path, so the whole shape of the
                // direction curve, not just its end vector, shapes the surface.
                SumSurface extrudedProfile = SumSurface.Create(profile, curve_goo);
                extrUnsplit = extrudedProfile.ToNurbsSurface();
            }
            else if (point_goo != null)
            {
                Point3d point = new Point3d();
                point_goo.CastTo(out point);
                // Every profile point is carried straight toward the given point, so the surface
                // closes down to that point.
                Surface extrudedProfile = Surface.CreateExtrusionToPoint(profile, point);
                extrUnsplit = extrudedProfile.ToNurbsSurface();
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Extrusion direction must be a vector, curve, or point.");
                return;
            }

            if (extrUnsplit == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unsplit extruded surface could not be made.");
                return;
            }
            DA.SetData(0, extrUnsplit);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfExtrUnsplitIcon;
            }
        }

        /// <summary>
        /// GH_Exposure.hidden keeps the component out of the ribbon, while definitions that already
        /// use it still load.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("eb8379ab-8df2-4a27-ac6e-9eb52e5ee485"); }
        }
    }
}
