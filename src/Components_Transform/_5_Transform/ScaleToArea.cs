/*
 * Scales one piece of geometry about a plane until its area reaches a target, while keeping chosen
 * proportions along the plane's axes. SolveInstance first applies a non-uniform scale by the x, y
 * and z factors to a copy. It then measures the copy's area with a method suited to its
 * Grasshopper type. Finally it applies a uniform scale about the same plane by the square root of
 * target over measured area. The result of both scales is output together with a compound
 * transform holding the two scales in that order. Input that cannot be measured ends the solve
 * with an error and no output.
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
    public class ScaleToArea : GH_Component
    {
        #region Name and ID

        public ScaleToArea()
          : base("Scale To Area", "Scale2Area", "Scale geometry to a specified area with {x}, {y}, and {z} proportion factors.", "Braravel", "Transform")
        { }

        #endregion

        #region Ins and Outs

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Geometry to scale", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for center and orientation of scaling", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Area", "A", "Area to scale the geometry to", GH_ParamAccess.item, 100);
            pManager.AddNumberParameter("Factor X", "x", "Proportion scale factor in the plane {x} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion scale factor in the plane {y} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Factor Z", "z", "Proportion scale factor in the plane {z} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Scaled", "S", "Resulting geometry scaled to area", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        #endregion

        #region Solution

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // standard input vars
            IGH_GeometricGoo gIN = null;
            Plane basePln = new Plane();
            double area = 0;
            double factor_x = 0, factor_y = 0, factor_z = 0;

            // collect input
            DA.GetData(0, ref gIN);
            DA.GetData(1, ref basePln);
            DA.GetData(2, ref area);
            DA.GetData(3, ref factor_x);
            DA.GetData(4, ref factor_y);
            DA.GetData(5, ref factor_z);

            // A zero or negative target cannot be reached by the square-root scale below, so the
            // solve stops before any geometry is touched.
            if (area <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Area cannot be less than or equal to zero");
                return;
            }


            // Factors at or below 0.001 are raised to 0.001, so zero or negative input never
            // flattens or mirrors the geometry; e.g. -2 becomes 0.001.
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
            IGH_GeometricGoo gAreaGeo = null;

            // The geometry input is read again here. The block runs only when geometry is present
            // and the plane is valid; otherwise gAreaGeo stays null and the check after the block
            // reports an error.
            if (DA.GetData(0, ref gIN) == true && gIN != null && basePln.IsValid == true)
            {
                // The proportion scale is applied to a duplicate, so the input goo is left as it
                // was; the area of this scaled copy is what the uniform scale then corrects.
                ITransform pfScaleTrans = new Scale(basePln, factor_x, factor_y, factor_z);
                IGH_GeometricGoo gScaleGeo = gIN.DuplicateGeometry();
                gScaleGeo = gScaleGeo.Transform(pfScaleTrans.ToMatrix());

                // area calc
                double tempArea = 0;
                // Surfaces are measured through a Brep cast. As in the Brep, mesh and curve
                // branches, a null result or a non-positive area from AreaMassProperties ends the
                // solve.
                if (gScaleGeo is GH_Surface)
                {
                    Brep temp = null;
                    gScaleGeo.CastTo(out temp);
                    AreaMassProperties amp = AreaMassProperties.Compute(temp);
                    if (amp == null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface area mass properties could not be solved");
                        return;
                    }
                    tempArea = amp.Area;
                }
                else if (gScaleGeo is GH_Box)
                {
                    // Box.Area is the total area of the box's six faces, taken directly without
                    // mass properties.
                    Box temp;
                    gScaleGeo.CastTo(out temp);
                    double sArea = temp.Area;
                    if (sArea <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Box area mass properties could not be solved");
                        return;
                    }
                    tempArea = sArea;
                }
                else if (gScaleGeo is GH_Brep)
                {
                    Brep temp = null;
                    gScaleGeo.CastTo(out temp);
                    AreaMassProperties amp = AreaMassProperties.Compute(temp);
                    if (amp == null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Brep area mass properties could not be solved");
                        return;
                    }
                    tempArea = amp.Area;
                }
                else if (gScaleGeo is GH_Mesh)
                {
                    Mesh temp = null;
                    gScaleGeo.CastTo(out temp);
                    AreaMassProperties amp = AreaMassProperties.Compute(temp);
                    if (amp == null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh area mass properties could not be solved");
                        return;
                    }
                    tempArea = amp.Area;
                }
                else if (gScaleGeo is GH_Circle)
                {
                    Circle temp;
                    gScaleGeo.CastTo(out temp);
                    // Circle area is pi times the radius squared; radius 2 gives about 12.57.
                    var cArea = Math.PI * temp.Radius * temp.Radius;
                    if (cArea <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Circle area mass properties could not be solved");
                        return;
                    }
                    tempArea = cArea;
                }
                else if (gScaleGeo is GH_Rectangle)
                {
                    Rectangle3d temp;
                    gScaleGeo.CastTo(out temp);
                    // Rectangle3d gives its area directly, with no mass-property solve.
                    var rArea = temp.Area;
                    if (rArea <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Rectangle area mass properties could not be solved");
                        return;
                    }
                    tempArea = rArea;
                }
                else if (gScaleGeo is GH_Curve)
                {
                    Curve temp = null;
                    gScaleGeo.CastTo(out temp);

                    // A curve encloses an area only when it is closed and planar. Planarity is
                    // tested at ten times the document tolerance, so curves that are very slightly
                    // uneven still pass.
                    if (temp.IsClosed == false)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve must be closed for area calculation");
                        return;
                    }
                    if (temp.IsPlanar(10.0 * GH_Component.DocumentTolerance()) == false)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve must be planar for area calculation");
                        return;
                    }

                    AreaMassProperties amp = AreaMassProperties.Compute(temp);
                    if (amp == null || amp.Area <= 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve area mass properties could not be solved");
                        return;
                    }
                    tempArea = amp.Area;
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Area cannot be calculated for this type of geometry");
                    return;
                }

                // Guards the division below against a zero measured area.
                if (tempArea == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Geometry was scaled into non existance");
                    return;
                }

                // Area grows with the square of a uniform factor, so the linear factor is the
                // square root of the area ratio. A measured 25 with a target of 100 gives a ratio
                // of 4 and a factor of 2, and 2 squared times 25 is 100.
                double aScale = area / tempArea;
                double aScaleFinal = Math.Sqrt(aScale);
                // The scale is uniform in all three axes, so the proportions set by the first
                // scale are kept. It is taken about the same plane as the first scale.
                ITransform pfAreaTrans = new Scale(basePln, aScaleFinal, aScaleFinal, aScaleFinal);
                gAreaGeo = gScaleGeo.DuplicateGeometry();
                gAreaGeo = gAreaGeo.Transform(pfAreaTrans.ToMatrix());

                // The output transform starts as the proportion scale and then gets the area scale
                // appended, matching the order in which both were applied to the geometry.
                GH_Transform tempTrans = new GH_Transform(pfScaleTrans);
                tOUT1 = tempTrans;
                tOUT1.CompoundTransforms.Add(pfAreaTrans);
            }

            // clear transforms for standardization, good for memory otherwise too much data is being shared around
            tOUT1.ClearCaches();

            // Null here means the main block was skipped for missing geometry or an invalid plane;
            // the scaled result is also checked for validity before output.
            if (gAreaGeo == null || gAreaGeo.IsValid == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Area cannot be calculated for this type of geometry");
                return;
            }
            // set output
            DA.SetData(0, gAreaGeo);
            DA.SetData(1, tOUT1);
        }

        #endregion

        protected override Bitmap Icon
        {
            get { return Properties.Resources.PfScale2AreaIcon; }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("837d1e3e-b8a5-4f15-9823-f9f9bb8b6d35"); }
        }
    }
}
