/*
 * Scales one piece of geometry in two passes so that its volume matches a target. The first pass
 * applies the x, y and z proportion factors about the input plane. The code then measures the
 * volume of that result, picking a branch from its Grasshopper wrapper type. The second pass is a
 * uniform scale about the same plane by the cube root of target over measured volume. Surfaces,
 * boxes, Breps and meshes are handled; other types and unmeasurable volumes end with a warning and
 * no output. Open Breps and meshes are still scaled but get a remark.
 */
using System;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Braravel.Properties;

namespace Braravel.Components.Components_Number._3_Number
{
    /// <summary>
    /// Scale geometry to a specified volume.
    /// </summary>
    public class ScaleToVolume_OBSOLETE : GH_Component
    {
        public ScaleToVolume_OBSOLETE()
            : base("Scale To Volume", "Scale2Vol",
                  "Scale geometry to a specified volume with {x}, {y}, and {z} proportion factors.",
                  "Braravel", "Number")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to scale", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for center and orientation of scaling", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Volume", "V", "Volume to scale the geometry to", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Factor X", "x", "Proportion scale factor in the plane {x} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion scale factor in the plane {y} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Z", "Z", "Proportion scale factor in the plane {z} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Scaled", "S", "Resulting geometry scaled to volume", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_GeometricGoo geo = null;
            DA.GetData(0, ref geo);
            Plane plane = new Plane(); DA.GetData(1, ref plane);
            double volume = 0; DA.GetData(2, ref volume);
            double scale_x = 0; DA.GetData(3, ref scale_x);
            double scale_y = 0; DA.GetData(4, ref scale_y);
            double scale_z = 0; DA.GetData(5, ref scale_z);

            // A zero target would collapse the geometry, and a negative one would make Math.Pow
            // with a fractional exponent return NaN, so both are rejected up front.
            if (volume <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Volume cannot be less than or equal to zero");
                return;
            }

            // 1. Declaring variables
            GH_Transform X = new GH_Transform();
            // The success flag from this second read of input 0 gates the scaling block, together
            // with a non-null geometry and a valid plane.
            bool geo_boo = DA.GetData<IGH_GeometricGoo>(0, ref geo);
            IGH_GeometricGoo geo_out = null;
            IGH_GeometricGoo geo_out_scaled = null;
            double geoVolume = 0;

            // 2. Scale geometry from plane, return scaled geometry AND all transformations
            if (geo_boo == true && geo != null && plane.IsValid)
            {
                // First pass about the plane. The volume measured below belongs to this pre-scaled
                // shape, not to the input.
                ITransform Xform = new Grasshopper.Kernel.Types.Transforms.Scale(plane, scale_x, scale_y, scale_z);
                geo_out = geo.DuplicateGeometry();
                geo_out = geo_out.Transform(Xform.ToMatrix());

                // FIND VOLUME OF GEOMETRY
                if (geo_out is GH_Surface)
                {
                    // Surface goo is cast to a Brep and measured through the Brep overload of
                    // VolumeMassProperties.
                    Brep srf = null; geo_out.CastTo(out srf);
                    VolumeMassProperties vmp = VolumeMassProperties.Compute(srf);
                    if (vmp is null || vmp.Volume <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Surface volume mass properties could not be solved");
                        return;
                    }
                    geoVolume = vmp.Volume;
                }
                else if (geo_out is GH_Box)
                {
                    Box box; geo_out.CastTo(out box);
                    // Box volume is read directly from the box, without mass properties.
                    double volume_ = box.Volume;
                    if (volume_ <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Box volume mass properties could not be solved");
                        return;
                    }
                    geoVolume = volume_;
                }
                else if (geo_out is GH_Brep)
                {
                    Brep brep = null; geo_out.CastTo(out brep);
                    VolumeMassProperties vmp = VolumeMassProperties.Compute(brep);
                    // Volume must be positive before the solidity test runs, so an open Brep
                    // reaches the remark only when a positive volume was still computed.
                    if (vmp is null || vmp.Volume <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Brep volume mass properties could not be solved");
                        return;
                    }
                    // Both branches keep the same volume. An open Brep only adds a Remark, which
                    // does not stop the solve.
                    if (!brep.IsSolid)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Brep is not closed, volume results are not to be trusted");
                        geoVolume = vmp.Volume;
                    }
                    else
                    {
                        geoVolume = vmp.Volume;
                    }
                }
                else if (geo_out is GH_Mesh)
                {
                    Mesh mesh = null; geo_out.CastTo(out mesh);
                    VolumeMassProperties vmp = VolumeMassProperties.Compute(mesh);
                    if (vmp is null || vmp.Volume <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh volume mass properties could not be solved");
                        return;
                    }
                    // Same rule as for Breps: an open mesh with a positive volume is still scaled
                    // and only gets a Remark.
                    if (!mesh.IsClosed)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Mesh is not closed, volume results are not to be trusted");
                        geoVolume = vmp.Volume;
                    }
                    else
                    {
                        geoVolume = vmp.Volume;
                    }
                }
                else
                {
                    // Curves, points and any other wrapper types end here, since no volume branch
                    // matches them.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Volume cannot be calculated for this type of geometry");
                    return;
                }

                // FIND SCALE AMOUNT AND CORRECT SCALE FACTOR
                if (geoVolume == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Geometry was scaled into non existance");
                    return;
                }
                double scaleStep = volume / geoVolume;
                // Volume grows with the cube of a uniform factor. A target of 10 over a measured
                // 80 gives 0.125, whose cube root is 0.5, and 0.5 × 0.5 × 0.5 × 80 = 10.
                double scaleAmountSq = Math.Pow(scaleStep, 1.0 / 3.0); // Cube root
                // Uniform in all three directions, so the proportions from the first pass are kept
                // while the size is corrected.
                ITransform XformSq = new Grasshopper.Kernel.Types.Transforms.Scale(plane, scaleAmountSq, scaleAmountSq, scaleAmountSq);
                geo_out_scaled = geo_out.DuplicateGeometry();
                geo_out_scaled = geo_out_scaled.Transform(XformSq.ToMatrix());

                // SETUP TRANSFORMATION COMPOUNDED DATA
                GH_Transform Xs = new GH_Transform(Xform.Duplicate());
                X = Xs;
                X.CompoundTransforms.Add(XformSq.Duplicate());
            }

            // Clears cached data on the transform goo after its compound list has changed.
            X.ClearCaches();

            // Covers the skipped block (no geometry or an invalid plane) and an invalid result.
            // Only the warning is shown and no outputs are set.
            if (geo_out_scaled == null || !geo_out_scaled.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Volume cannot be calculated for this type of geometry");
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
                return Resources.PfScale2VolIcon;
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
            get { return new Guid("d8695ac3-1b6b-4cb8-9c25-f6edcfcec203"); }
        }
    }
}
