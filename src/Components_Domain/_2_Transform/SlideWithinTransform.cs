/*
 * Produces a transform partway between the identity (no change) and a given transform, blending
 * each of the sixteen 4x4 matrix entries linearly by one factor. SolveInstance reads the transform
 * and the factor. It builds the identity and the input as Rhino Matrix objects and blends them
 * entry by entry. MatrixToTransform then copies the blended matrix back into a Transform for the
 * single output.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Braravel.Components.Components_Domain._2_Transform
{
    public class SlideWithinTransform : GH_Component
    {
        public SlideWithinTransform()
          : base("Slide Within Transform", "SlideInTran",
              "Slide within the start and end of a transform to get a transformation state from inside the transform.",
              "Braravel", "Transform")
        {
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTransformParameter("Transform", "X", "Transform to slide within", GH_ParamAccess.item);
            // The 0.5 default applies when nothing is connected; the factor is not clamped, so 2.0
            // doubles the change and -1.0 reverses it.
            pManager.AddNumberParameter("Factor", "F", "Slide factor (0.0 = Transform Start, 1.0 = Transform End)", GH_ParamAccess.item, 0.5d);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTransformParameter("Slid", "S", "Resulting transformation state within transform", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Transform x = new Transform();
            DA.GetData(0, ref x);
            double slideFactor = 0.0;
            DA.GetData(1, ref slideFactor);
            // Matrices representing xform start and end
            Matrix startMatrix = new Matrix(4, 4);
            startMatrix[0, 0] = 1;
            startMatrix[0, 1] = 0;
            startMatrix[0, 2] = 0;
            startMatrix[0, 3] = 0;
            startMatrix[1, 0] = 0;
            startMatrix[1, 1] = 1;
            startMatrix[1, 2] = 0;
            startMatrix[1, 3] = 0;
            startMatrix[2, 0] = 0;
            startMatrix[2, 1] = 0;
            startMatrix[2, 2] = 1;
            startMatrix[2, 3] = 0;
            startMatrix[3, 0] = 0;
            startMatrix[3, 1] = 0;
            startMatrix[3, 2] = 0;
            startMatrix[3, 3] = 1;
            Matrix endMatrix = new Matrix(x);
            Matrix slideMatrix = new Matrix(4, 4);
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Each entry becomes start + (end - start) * factor; for a move of 10 along X
                    // (M03 = 10) at 0.25, M03 becomes 0 + 10 * 0.25 = 2.5 while the diagonal stays
                    // 1. Entries are blended independently, so rotation parts mix numerically
                    // rather than by angle: halfway to a 180-degree turn about Z gives M00 = M11 =
                    // 0.
                    double substractedMatrixValue = (endMatrix[i, j] - startMatrix[i, j]) * slideFactor;
                    double originalMatrixPlusSubstractedMatrixValue = startMatrix[i, j] + substractedMatrixValue;
                    slideMatrix[i, j] = originalMatrixPlusSubstractedMatrixValue;
                }
            }
            Transform slideXform = MatrixToTransform(slideMatrix);
            DA.SetData(0, slideXform);
        }
        /// <summary>
        /// Copies matrix[i, j] into the matching Mij field of a fresh Transform; it reads indices 0
        /// to 3 in both directions, so the matrix must be at least 4x4.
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
                return Properties.Resources.PfSlideInTranIcon;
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
            // Grasshopper matches this component in saved definitions by this GUID, so it must
            // stay fixed.
            get { return new Guid("ad544323-bead-40fe-880b-b9e1347567a3"); }
        }
    }
}
