/*
 * Scales a curve in two stages so that its final length equals the requested Length. First, a
 * non-uniform scale about the input plane applies the x, y and z proportion factors. Then the
 * length of that intermediate curve is measured, and a uniform scale about the same plane, by
 * Length divided by that measured length, brings the curve to the target. Both scales are output
 * together as one compound transform beside the scaled curve. A length of zero or less stops with
 * an error, and each factor is raised to at least 0.001.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;

namespace Braravel.Components.Components_Transform._5_Transform
{
    public class ScaleToLength : GH_Component
    {
        public ScaleToLength()
            : base("Scale To Length", "Scale2Len", "Scale a curve to a specified length with {x}, {y}, and {z} proportion factors.", "Braravel", "Transform")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Curve to scale", GH_ParamAccess.item);
            // The plane's origin is the fixed point of both scales, and its axes set the
            // directions of the x, y and z factors.
            pManager.AddPlaneParameter("Plane", "Pl", "Base plane for center and orientation of scaling", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddNumberParameter("Length", "L", "Length to scale the curve to", GH_ParamAccess.item, 100.0);
            pManager.AddNumberParameter("Factor X", "x", "Proportion scale factor in the plane {x} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Factor Y", "y", "Proportion scale factor in the plane {y} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Factor Z", "z", "Proportion scale factor in the plane {z} direction (use the same value for {x},{y}, and {z} for uniform scaling)", GH_ParamAccess.item, 1.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Scaled", "S", "Resulting curve scaled to length", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Input

            // Curve
            IGH_GeometricGoo obj = null;
            DA.GetData(0, ref obj);
            // Scale
            Plane plane = new Plane();
            DA.GetData(1, ref plane);
            double length = 0;
            DA.GetData(2, ref length);
            double factorX = 0;
            DA.GetData(3, ref factorX);
            double factorY = 0;
            DA.GetData(4, ref factorY);
            double factorZ = 0;
            DA.GetData(5, ref factorZ);

            // Calc
            if (length <= 0.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Length cannot be less than or equal to zero");
                return;
            }
            // Factors at or below 0.001, including zero and negative values, are raised to 0.001.
            // This keeps the proportion scale from flattening the curve to nothing or mirroring
            // it. For example, a factor of 0 or -2 becomes 0.001.
            if (factorX <= 0.001) { factorX = 0.001; }
            if (factorY <= 0.001) { factorY = 0.001; }
            if (factorZ <= 0.001) { factorZ = 0.001; }
            GH_Transform ghTrans = new GH_Transform();
            // Input 0 is read a second time here, and the success flag it returns decides whether
            // any scaling happens.
            bool validGeometryInput = DA.GetData(0, ref obj);
            IGH_GeometricGoo tempResultantGeometry = null;
            IGH_GeometricGoo resultantGeometry = null;
            double curveLength = 0.0;
            // A missing curve or an invalid plane skips all scaling. resultantGeometry then stays
            // null, and the output check below reports an error.
            if ((validGeometryInput) && (obj != null) && plane.IsValid)
            {
                ITransform itrans1 = new Scale(plane, factorX, factorY, factorZ);
                tempResultantGeometry = obj.DuplicateGeometry();
                // The proportion scale works on a duplicate, so the input curve is left as it was.
                tempResultantGeometry = tempResultantGeometry.Transform(itrans1.ToMatrix());
                Curve crv = null;
                tempResultantGeometry.CastTo(out crv);                
                curveLength = crv.GetLength();
                // A zero-length intermediate curve would make the ratio below a division by zero,
                // so it stops with an error instead.
                if (curveLength == 0.0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve was scaled into non existance");
                    return;
                }
                double scaleLength = (length / curveLength);
                // The second scale is uniform, so the proportions set by the first scale are kept
                // while the overall size changes.
                ITransform itrans2 = new Scale(plane, scaleLength, scaleLength, scaleLength);
                resultantGeometry = tempResultantGeometry.DuplicateGeometry();
                resultantGeometry = resultantGeometry.Transform(itrans2.ToMatrix());
                // The output transform holds the proportion scale first and the length scale
                // second, the same order in which they were applied to the curve.
                GH_Transform ghTrans2 = new GH_Transform(itrans1);
                ghTrans = ghTrans2;
                ghTrans.CompoundTransforms.Add(itrans2);
            }

            // ghTrans is the empty default when the scaling was skipped, so the transform output
            // is only meaningful when geometry is also produced.
            ghTrans.ClearCaches();

            // Output
            if (resultantGeometry == null || !resultantGeometry.IsValid)
            {
                // Reached when the curve or plane input was unusable or the scaled result is
                // invalid. Neither output is set.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Length cannot be calculated");
                return;
            }
            DA.SetData(0, resultantGeometry);
            DA.SetData(1, ghTrans);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfScale2LenIcon;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                // quinary places the component in the fifth section of its ribbon tab.
                return GH_Exposure.quinary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("f7662b9e-8035-4869-ae2a-d06f759b8451");
            }
        }
    }
}
