/*
 * Scales one solid about a plane to a target volume while holding chosen axis proportions.
 * SolveInstance applies a non-uniform scale by the x, y and z factors to a copy of the input. It
 * measures that copy's volume according to its Grasshopper type: surface, box, Brep or mesh. It
 * then scales the copy uniformly about the same plane by the cube root of target over measured
 * volume. The final geometry is output with a compound transform holding both scales in the order
 * applied. Input that cannot be measured ends the solve with an error and no output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using System.Drawing;
using Braravel.Properties;

namespace Braravel.Components.Components_Transform._5_Transform
{
    public class ScaleToVolume : GH_Component
    {
        #region Name and ID

        public ScaleToVolume()
          : base("Scale To Volume", "Scale2Vol", "Scale geometry to a specified volume with {x}, {y}, and {z} proportion factors.", "Braravel", "Transform")
        { }

        #endregion

        #region Ins and Outs

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to scale", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for center and orientation of scaling", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Volume", "V", "Volume to scale the geometry to", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Factor X", "x", "Proportion scale factor in the plane {x} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion scale factor in the plane {y} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Z", "Z", "Proportion scale factor in the plane {z} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Scaled", "S", "Resulting geometry scaled to volume", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        #endregion

        #region Solution

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // standard input vars
            IGH_GeometricGoo gIN = null;
            Plane basePln = new Plane();
            double volume = 0;
            double factor_x = 0, factor_y = 0, factor_z = 0;

            // collect input
            DA.GetData(0, ref gIN);
            DA.GetData(1, ref basePln);
            DA.GetData(2, ref volume);
            DA.GetData(3, ref factor_x);
            DA.GetData(4, ref factor_y);
            DA.GetData(5, ref factor_z);

            // A zero or negative target cannot be reached by a positive uniform scale, so the
            // solve stops before the geometry is touched.
            if (volume <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Volume cannot be less than or equal to zero");
                return;
            }


            // Factors at or below 0.001 are raised to 0.001, which keeps the first scale from
            // collapsing or mirroring the geometry; e.g. 0 becomes 0.001.
            if (factor_x <= 0.001)
            {
                factor_x = 0.001;
            }
            if (factor_y <= 0.001)
            {
                factor_y = 0.001;
            }
            if (factor_z <= 0.001)
            {
                factor_z = 0.001;
            }


            // instance vars
            GH_Transform tOUT1 = new GH_Transform();
            IGH_GeometricGoo gVolGeo = null;


            // Runs only when geometry is present and the plane is valid; otherwise gVolGeo stays
            // null and the check after the block reports an error.
            if (DA.GetData(0, ref gIN) == true && gIN != null && basePln.IsValid == true)
            {
                ITransform pfScaleTrans = new Scale(basePln, factor_x, factor_y, factor_z);
                IGH_GeometricGoo gScaleGeo = gIN.DuplicateGeometry();
                gScaleGeo = gScaleGeo.Transform(pfScaleTrans.ToMatrix());

                // volume calc
                double tempVol = 0;
                // Surfaces are measured through a Brep cast. As in the Brep and mesh branches, a
                // null result or a non-positive volume from VolumeMassProperties ends the solve.
                if (gScaleGeo is GH_Surface)
                {
                    Brep temp = null;
                    gScaleGeo.CastTo(out temp);
                    VolumeMassProperties vmp = VolumeMassProperties.Compute(temp);
                    if (vmp == null || vmp.Volume <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface volume mass properties could not be solved");
                        return;
                    }
                    tempVol = vmp.Volume;
                }
                else if (gScaleGeo is GH_Box)
                {
                    Box temp;
                    gScaleGeo.CastTo(out temp);
                    // Box.Volume is computed from the box's own dimensions, without mass
                    // properties.
                    double boxVol = temp.Volume;
                    if (boxVol <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Box volume mass properties could not be solved");
                        return;
                    }
                    tempVol = boxVol;
                }
                else if (gScaleGeo is GH_Brep)
                {
                    Brep temp = null;
                    gScaleGeo.CastTo(out temp);
                    VolumeMassProperties vmp = VolumeMassProperties.Compute(temp);
                    if (vmp == null || vmp.Volume <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep volume mass properties could not be solved");
                        return;
                    }
                    // An open Brep still passes once its computed volume is positive; the value is
                    // used but flagged with a warning.
                    if (temp.IsSolid == false)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Brep is not closed, volume results are not to be trusted");
                        tempVol = vmp.Volume;
                    }
                    else
                    {
                        tempVol = vmp.Volume;
                    }
                }
                else if (gScaleGeo is GH_Mesh)
                {
                    Mesh temp = null;
                    gScaleGeo.CastTo(out temp);
                    VolumeMassProperties vmp = VolumeMassProperties.Compute(temp);
                    if (vmp == null || vmp.Volume <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh volume mass properties could not be solved");
                        return;
                    }
                    // Likewise, an open mesh keeps its computed volume, with a warning instead of
                    // an error.
                    if (temp.IsClosed == false)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mesh is not closed, volume results are not to be trusted");
                        tempVol = vmp.Volume;
                    }
                    else
                    {
                        tempVol = vmp.Volume;
                    }
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Volume cannot be calculated for this type of geometry");
                    return;
                }

                if (tempVol == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Geometry was scaled into non existance");
                    return;
                }
                // Volume grows with the cube of a uniform factor, so the linear factor is the cube
                // root of the ratio. A measured 80 with a target of 10 gives a ratio of 0.125,
                // whose cube root is 0.5; scaling by 0.5 multiplies the volume by 0.125, giving
                // 10.
                double vScale = Math.Pow(volume / tempVol, 1.0 / 3.0);
                // The scale is uniform on all axes and taken about the same plane, so the
                // proportions from the first scale survive.
                ITransform pfVolTrans = new Scale(basePln, vScale, vScale, vScale);
                gVolGeo = gScaleGeo.DuplicateGeometry();
                gVolGeo = gVolGeo.Transform(pfVolTrans.ToMatrix());

                // Both scales are duplicated before being stored in the output transform,
                // proportion scale first and volume scale appended, matching the order in which
                // they were applied to the geometry.
                GH_Transform tempTrans = new GH_Transform(pfScaleTrans.Duplicate());
                tOUT1 = tempTrans;
                tOUT1.CompoundTransforms.Add(pfVolTrans.Duplicate());
            }

            // clear transforms for standardization, good for memory otherwise too much data is being shared around
            tOUT1.ClearCaches();

            // Null here means the main block was skipped for missing geometry or an invalid plane;
            // the scaled result is also checked for validity before output.
            if (gVolGeo == null || gVolGeo.IsValid == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Volume cannot be calculated for this type of geometry");
                return;
            }
            // set output
            DA.SetData(0, gVolGeo);
            DA.SetData(1, tOUT1);
        }

        #endregion

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfScale2VolIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("7b3c094e-a9aa-4074-aeab-01e9ddcbba15"); }
        }
    }
}
