/*
 * Scales one piece of geometry in two passes so that its area matches a target. The first pass
 * applies the x, y and z proportion factors about the input plane. The code then measures the area
 * of that result, picking a branch from its Grasshopper wrapper type. The second pass is a uniform
 * scale about the same plane by the square root of target area over measured area. The output is
 * the scaled geometry plus one transform that carries both passes in order. Unsupported types,
 * unmeasurable areas, and open or non-planar curves end the solve with a warning and no output.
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
    /// Scale geometry to an area with a proportion scale factor for each axis.
    /// </summary>
    public class ScaleToArea_OBSOLETE : GH_Component
    {
        public ScaleToArea_OBSOLETE()
            : base("Scale To Area", "Scale2Area",
                "Scale geometry to a specified area with {x}, {y}, and {z} proportion factors.",
                "Braravel", "Number")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to scale", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for center and orientation of scaling", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Area", "A", "Area to scale the geometry to", GH_ParamAccess.item, 100);
            // The factors default to 1, so with untouched factor inputs the first pass changes
            // nothing and only the uniform correction applies.
            pManager.AddNumberParameter("Factor X", "x", "Proportion scale factor in the plane {x} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion scale factor in the plane {y} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Z", "z", "Proportion scale factor in the plane {z} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Scaled", "S", "Resulting geometry scaled to area", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            DA.GetData(0, ref geo);
            Plane plane = new Plane(); DA.GetData(1, ref plane);
            double area = 0; DA.GetData(2, ref area);
            double scale_x = 0; DA.GetData(3, ref scale_x);
            double scale_y = 0; DA.GetData(4, ref scale_y);
            double scale_z = 0; DA.GetData(5, ref scale_z);

            // A zero target would collapse the geometry in the second pass, and a negative one
            // would make the square root below return NaN, so both are rejected before any
            // geometry work.
            if (area <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Area cannot be less than or equal to zero");
                return;
            }

            // 1. Declaring variables
            GH_Transform X = new GH_Transform();
            // Reads input 0 a second time to get its success flag. That flag, a non-null geometry
            // and a valid plane together gate the whole scaling block below.
            bool geo_boo = DA.GetData<IGH_GeometricGoo>(0, ref geo);
            IGH_GeometricGoo geo_out = null;
            IGH_GeometricGoo geo_out_scaled = null;
            double geoArea = 0;

            // 2. Scale geometry from plane, return scaled geometry AND all transformations
            if (geo_boo == true & geo != null && plane.IsValid)
            {
                // First pass: a possibly non-uniform scale about the plane origin along the plane
                // axes. The area measured below belongs to this pre-scaled shape, not to the
                // input.
                ITransform Xform = new Grasshopper.Kernel.Types.Transforms.Scale(plane, scale_x, scale_y, scale_z);
                // The transform is applied to a duplicate so the incoming goo is left unchanged.
                geo_out = geo.DuplicateGeometry();
                geo_out = geo_out.Transform(Xform.ToMatrix());

                // FIND AREA
                if (geo_out is GH_Surface)
                {
                    // Surface goo is cast to a Brep and measured through the Brep overload of
                    // AreaMassProperties.
                    Brep srf = null; geo_out.CastTo(out srf);
                    AreaMassProperties amp = AreaMassProperties.Compute(srf);
                    if (amp is null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Surface area mass properties could not be solved");
                        return;
                    }
                    geoArea = amp.Area;
                }
                else if (geo_out is GH_Box)
                {
                    // Box.Area is the total area of the box's faces, read directly without mass
                    // properties.
                    Box box; geo_out.CastTo(out box);
                    double area_ = box.Area;
                    if (area_ <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Box area mass properties could not be solved");
                        return;
                    }
                    geoArea = area_;
                }
                else if (geo_out is GH_Brep)
                {
                    Brep brep = null; geo_out.CastTo(out brep);
                    AreaMassProperties amp = AreaMassProperties.Compute(brep);
                    if (amp is null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Brep area mass properties could not be solved");
                        return;
                    }
                    geoArea = amp.Area;
                }
                else if (geo_out is GH_Mesh)
                {
                    Mesh mesh = null; geo_out.CastTo(out mesh);
                    AreaMassProperties amp = AreaMassProperties.Compute(mesh);
                    if (amp is null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh area mass properties could not be solved");
                        return;
                    }
                    geoArea = amp.Area;
                }
                else if (geo_out is GH_Circle)
                {
                    Circle circle; geo_out.CastTo(out circle);
                    // Computed directly from the radius. A radius of 2 gives about 12.566.
                    double area_ = Math.PI * circle.Radius * circle.Radius;
                    if (area_ <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Circle area mass properties could not be solved");
                        return;
                    }
                    geoArea = area_;
                }
                else if (geo_out is GH_Rectangle)
                {
                    Rectangle3d rec3d; geo_out.CastTo(out rec3d);
                    double area_ = rec3d.Area;
                    if (area_ <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Rectangle area mass properties could not be solved");
                        return;
                    }
                    geoArea = area_;
                }
                else if (geo_out is GH_Curve)
                {
                    Curve crv = null; geo_out.CastTo(out crv);
                    // AreaMassProperties of a curve needs a closed planar region, so closedness
                    // and planarity are checked first, each with its own warning.
                    if (!crv.IsClosed)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve must be closed for area calculation");
                        return;
                    }
                    // The planarity tolerance is ten times the document tolerance, looser than the
                    // document setting alone.
                    if (!crv.IsPlanar(10 * GH_Component.DocumentTolerance()))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve must be planar for area calculation");
                        return;
                    }
                    AreaMassProperties amp = AreaMassProperties.Compute(crv);
                    if (amp is null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve area mass properties could not be solved");
                        return;
                    }
                    geoArea = amp.Area;
                }
                else
                {
                    // Any wrapper type not matched above, such as a point or a line, ends here
                    // without output.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Area cannot be calculated for this type of geometry");
                    return;
                }

                // FIND SCALE AMOUNT AND CORRECT SCALE FACTOR
                if (geoArea == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Geometry was scaled into non existance");
                    return;
                }
                // Area grows with the square of a uniform factor, so the linear factor is the
                // square root of the area ratio. A target of 100 over a measured 25 gives a step
                // of 4 and a factor of 2, and scaling by 2 multiplies the area by 4 to reach 100.
                double scaleStep = area / geoArea;
                double scaleAmountSq = Math.Sqrt(scaleStep);
                // Uniform in all three directions, so the proportions set by the first pass are
                // kept while the size is corrected.
                ITransform XformSq = new Grasshopper.Kernel.Types.Transforms.Scale(plane, scaleAmountSq, scaleAmountSq, scaleAmountSq);
                geo_out_scaled = geo_out.DuplicateGeometry();
                geo_out_scaled = geo_out_scaled.Transform(XformSq.ToMatrix());

                // SETUP TRANSFORMATION COMPOUNDED DATA
                GH_Transform Xs = new GH_Transform(Xform);
                X = Xs;
                X.CompoundTransforms.Add(XformSq);
            }

            // Clears cached data on the transform goo after its compound list has changed.
            X.ClearCaches();

            // This branch catches the skipped block (no geometry or an invalid plane) as well as
            // an invalid result. In both cases only the warning is shown.
            if (geo_out_scaled == null || !geo_out_scaled.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Area cannot be calculated for this type of geometry");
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
                return Resources.PfScale2AreaIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar while definitions that
                // already use it can still load it.
                return GH_Exposure.hidden;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("a02ecad4-51a8-41fe-b257-0e14e2641434"); }
        }
    }
}
