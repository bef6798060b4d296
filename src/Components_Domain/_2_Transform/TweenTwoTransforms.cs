/*
 * Blends two transforms into one by linear interpolation of each of their sixteen matrix entries
 * with a single factor. SolveInstance reads A, B and the factor, and converts both transforms to
 * Rhino Matrix objects. It computes A + (B - A) * factor per entry, and MatrixToTransform rebuilds
 * a Transform from the result for the single output.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Domain._2_Transform
{
    public class TweenTwoTransforms : GH_Component
    {
        public TweenTwoTransforms()
          : base("Tween Two Transforms", "Twn2Trans",
              "Tween between two transforms.",
              "Braravel", "Transform")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transform A", "A", "Transform to tween from", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform B", "B", "Transform to tween to", GH_ParamAccess.item);
            // Defaults to 0.5, the entry-wise midpoint; the factor is not clamped, so values past
            // 1 extrapolate beyond B and values below 0 beyond A.
            pManager.AddNumberParameter("Factor", "F", "Tween factor (0.0 = Transform A, 1.0 = Transform B)", GH_ParamAccess.item, 0.5d);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Tween", "T", "Resulting tween transform", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Transform xform_a = new Transform();
            DA.GetData(0, ref xform_a);
            Transform xform_b = new Transform();
            DA.GetData(1, ref xform_b);
            double tweenFactor = 0.0;
            DA.GetData(2, ref tweenFactor);
            Matrix xformAAsMatrix = new Matrix(xform_a);
            Matrix xformBAsMatrix = new Matrix(xform_b);
            Matrix tweenMatrix = new Matrix(4, 4);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Example: if A scales by 2 (M00 = 2) and B is the identity (M00 = 1), a
                    // factor of 0.5 gives 2 + (1 - 2) * 0.5 = 1.5. Because every entry is blended
                    // on its own, the translation column moves in a straight line, but a blended
                    // rotation part is generally not a pure rotation.
                    double substractedMatrixValue = (xformBAsMatrix[i, j] - xformAAsMatrix[i, j]) * tweenFactor;
                    double originalMatrixAValuePlusSubstractedMatrixValue = xformAAsMatrix[i, j] + substractedMatrixValue;
                    tweenMatrix[i, j] = originalMatrixAValuePlusSubstractedMatrixValue;
                }
            }
            Transform tweenXform = MatrixToTransform(tweenMatrix);
            DA.SetData(0, tweenXform);
        }
        /// <summary>
        /// Field-by-field copy into a new Transform; indices 0 through 3 are read on both axes, so
        /// the matrix must be at least 4x4.
        /// </summary>
        private Transform MatrixToTransform(Matrix matrix)
        {
            Transform xform = new Transform();
            xform.M00 = matrix[0, 0];
            xform.M01 = matrix[0, 1];
            xform.M02 = matrix[0, 2];
            xform.M03 = matrix[0, 3];
            xform.M10 = matrix[1, 0];
            xform.M11 = matrix[1, 1];
            xform.M12 = matrix[1, 2];
            xform.M13 = matrix[1, 3];
            xform.M20 = matrix[2, 0];
            xform.M21 = matrix[2, 1];
            xform.M22 = matrix[2, 2];
            xform.M23 = matrix[2, 3];
            xform.M30 = matrix[3, 0];
            xform.M31 = matrix[3, 1];
            xform.M32 = matrix[3, 2];
            xform.M33 = matrix[3, 3];
            return xform;
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.PfTwn2TransIcon;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by this GUID, so it must not change.
            get { return new Guid("39b2ff72-ae9e-43da-bcdd-18d8584d869f"); }
        }
    }
}
