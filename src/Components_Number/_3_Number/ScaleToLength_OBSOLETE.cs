/*
 * Scales a curve in two passes so that its length matches a target. The first pass applies the x,
 * y and z proportion factors about the input plane, and the length of that result is then
 * measured. The second pass is a uniform scale about the same plane by target length over measured
 * length, which brings the curve to size. The output is the scaled curve plus one transform that
 * holds both passes in order. A non-positive target or a zero measured length stops the solve with
 * a warning.
 */
using System;
using System.Linq;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Braravel.Properties;

namespace Braravel.Components.Components_Number._3_Number
{
    /// <summary>
    /// Scale a curve to a specified length with proportional scaling factors.
    /// </summary>
    public class ScaleToLength_OBSOLETE : GH_Component
    {
        public ScaleToLength_OBSOLETE()
            : base("Scale To Length", "Scale2Len",
                "Scale a curve to a specified length with {x}, {y}, and {z} proportion factors.",
                "Braravel", "Number")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to scale", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for center and orientation of scaling", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Length", "L", "Length to scale the curve to", GH_ParamAccess.item, 100);
            pManager.AddNumberParameter("Factor X", "x", "Proportion scale factor in the plane {x} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion scale factor in the plane {y} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Z", "z", "Proportion scale factor in the plane {z} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Scaled", "S", "Resulting curve scaled to length", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            DA.GetData(0, ref geo);
            Plane plane = new Plane(); DA.GetData(1, ref plane);
            double length = 0; DA.GetData(2, ref length);
            double scale_x = 0; DA.GetData(3, ref scale_x);
            double scale_y = 0; DA.GetData(4, ref scale_y);
            double scale_z = 0; DA.GetData(5, ref scale_z);

            // A zero target would collapse the curve, and a negative one would flip it through the
            // plane origin, so both are rejected.
            if (length <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Length cannot be less than or equal to zero");
                return;
            }

            // 1. Declaring variables
            GH_Transform X = new GH_Transform();
            // The success flag from this second read of input 0 gates the scaling block, together
            // with a non-null curve and a valid plane.
            bool geo_boo = DA.GetData<IGH_GeometricGoo>(0, ref geo);
            IGH_GeometricGoo geo_out = null;
            IGH_GeometricGoo geo_out_scaled = null;
            double geoLength = 0;

            // 2. Scale geometry from plane, return scaled geometry AND all transformations
            if (geo_boo == true & geo != null && plane.IsValid)
            {
                // First pass about the plane. The length measured below belongs to this pre-scaled
                // curve, not to the input.
                ITransform Xform = new Grasshopper.Kernel.Types.Transforms.Scale(plane, scale_x, scale_y, scale_z);
                geo_out = geo.DuplicateGeometry();
                geo_out = geo_out.Transform(Xform.ToMatrix());

                // FIND LENGTH
                Curve crv = null; geo_out.CastTo(out crv);
                geoLength = crv.GetLength();

                // FIND SCALE AMOUNT AND CORRECT SCALE FACTOR
                if (geoLength == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve was scaled into non existance");
                    return;
                }
                // Length scales linearly with a uniform factor, so the ratio is used directly with
                // no root. A target of 100 over a measured 40 gives 2.5.
                double scaleAmount = length / geoLength;
                // Uniform in all three directions, so the proportions from the first pass are
                // kept.
                ITransform XformSq = new Grasshopper.Kernel.Types.Transforms.Scale(plane, scaleAmount, scaleAmount, scaleAmount);
                geo_out_scaled = geo_out.DuplicateGeometry();
                geo_out_scaled = geo_out_scaled.Transform(XformSq.ToMatrix());

                // SETUP TRANSFORMATION COMPOUNDED DATA
                GH_Transform Xs = new GH_Transform(Xform);
                X = Xs;
                X.CompoundTransforms.Add(XformSq);
            }

            X.ClearCaches();

            // Reached with a null result when the scaling block was skipped, so no outputs are
            // set.
            if (geo_out_scaled == null || !geo_out_scaled.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Length cannot be calculated");
            }
            else
            {
                DA.SetData(0, geo_out_scaled);
                DA.SetData(1, X);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.PfScale2LenIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("c112fdc5-7e5e-444a-a4d5-e4bb0c7af852"); }
        }
    }
}
